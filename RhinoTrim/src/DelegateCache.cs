using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;

/// <summary>
/// Cached converters, cell factories and handlers for the bindings of the tree views, one
/// instance per view.
/// </summary>
internal static class DelegateCache
{
    internal static readonly PanelTree PanelTreeDelegates = new PanelTree();
    internal static readonly HoleGrid HoleGridDelegates = new HoleGrid();

    /// <summary>
    /// For the RhinoTrim panel's tree of GridTreeItem rows.
    /// </summary>
    internal sealed class PanelTree
    {
        /// <summary>
        /// The button bar is ten units taller than a tree row.
        /// </summary>
        internal int OffsetByTen(int rowHeight) => rowHeight + 10;

        internal Control CreateCellControl(CellEventArgs args) => ((GridTreeItem)args.Item).CreateCellContent(args);

        /// <summary>
        /// The cell's panel binds to its row, so it shows the row's content.
        /// </summary>
        internal void BindCellContext(CellEventArgs args, Control control) => control.DataContext = args.Item;

        internal ITreeGridItem ToTreeGridItem(GridTreeItem item) => item;

        internal GridTreeItem ToDataItem(ITreeGridItem item) => item as GridTreeItem;

        internal IEnumerable<object> ToObjectEnumerable(GridTreeItem[] items) => items;

        internal GridTreeItem[] ToDataArray(IEnumerable<object> items) => items?.OfType<GridTreeItem>().ToArray();

        internal Guid GetItemId(GridTreeItem item) => item.Id;
    }

    /// <summary>
    /// For the hole list of the drilling editor.
    /// </summary>
    internal sealed class HoleGrid
    {
        internal bool Negate(bool value) => !value;

        internal Control CreateCellControl(CellEventArgs args) => ((ToolpathHoleForm.HoleTreeItem)args.Item).CreateCellControl(args);

        internal ITreeGridItem AsTreeItem(ToolpathHoleForm.HoleTreeItem item) => item;

        internal ToolpathHoleForm.HoleTreeItem AsHoleItem(ITreeGridItem item) => item as ToolpathHoleForm.HoleTreeItem;

        internal IEnumerable<object> AsObjects(ToolpathHoleForm.HoleTreeItem[] items) => items;

        internal ToolpathHoleForm.HoleTreeItem[] ToHoleArray(IEnumerable<object> items) => items?.OfType<ToolpathHoleForm.HoleTreeItem>().ToArray();

        /// <summary>
        /// Redraws the views so the selected holes are highlighted.
        /// </summary>
        internal void RedrawViews(object sender, EventArgs e) => RhinoDoc.ActiveDoc?.Views.Redraw();

        internal string FormatVector(Vector3d axis) => string.Format(CultureInfo.InvariantCulture, "{0:F3}, {1:F3}, {2:F3}", axis.X, axis.Y, axis.Z);
    }
}

/// <summary>
/// Cached converters of the lead settings page: Instance holds them, and IsUnlockedConverter,
/// IsRampAngleUsedConverter and IsRampAngleLeadOutUsedConverter cache them as delegates.
/// </summary>
internal sealed class CachedPredicates
{
    internal static readonly CachedPredicates Instance = new CachedPredicates();
    internal static Func<bool, bool> IsUnlockedConverter;
    internal static Func<bool, bool> IsRampAngleUsedConverter;
    internal static Func<bool, bool> IsRampAngleLeadOutUsedConverter;

    /// <summary>
    /// The page is enabled while the toolpath is not locked.
    /// </summary>
    internal bool IsUnlocked(bool isLocked) => !isLocked;

    /// <summary>
    /// The lead-in ramp angle is used (and editable) while the ramp height is not.
    /// </summary>
    internal bool IsRampAngleUsed(bool useRampHeight) => !useRampHeight;

    /// <summary>
    /// The lead-out ramp angle is used while the lead-out ramp height is not.
    /// </summary>
    internal bool IsRampAngleLeadOutUsed(bool useRampHeightLeadOut) => !useRampHeightLeadOut;
}
