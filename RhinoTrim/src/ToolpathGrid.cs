/*
 * Keeps the toolpath tree shown in the RhinoTrim panel and handles every action on it. The tree
 * holds top-level toolpath cells and folder cells, and each folder holds its own cells. Three
 * session fields track the open ToolpathForm, the open TransformTool and the running
 * SimulationController. The Is…Enabled properties read those fields together with the selection
 * that SetSelectedItems caches. Actions change the item list, call OnPropertyChanged so that bound
 * commands re-read those properties, and ask the panel to refresh. A nested DisplayConduit draws
 * the stored preview curves in Rhino's viewports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using RhinoTrim.Models;

/// <summary>
/// Root node of the toolpath tree. Its items list mixes ToolpathCell and ToolpathFolderCell
/// entries, and the enumeration helpers look inside folders only one level deep.
/// </summary>
internal class ToolpathGrid : ChildItemStore
{
    /// <summary>
    /// Holds the conduit for the lifetime of the grid. The conduit turns itself on when it is
    /// constructed, so it draws as long as it stays enabled.
    /// </summary>
    private PreviewConduit _conduit;
    /// <summary>
    /// Set while a ToolpathForm is open on a cell. While it is set, the Delete All, Edit, Export
    /// and Transform checks can fail, and the form's Host cell counts as busy.
    /// </summary>
    private ToolpathForm _currentExecutor;
    /// <summary>
    /// Set while a transform is open. Its ToolpathCells are the cells that ReplaceToolpaths writes
    /// into by index.
    /// </summary>
    private TransformTool _currentSimulation;
    /// <summary>
    /// The single running preview. Its Source cell is left out of the conduit's drawing, and it is
    /// shut down when that cell is removed or its preview is cleared.
    /// </summary>
    private SimulationController _activePreview;
    /// <summary>
    /// The document selection reduced to cells and folders, or null when the document reports no
    /// selection. It can be an empty list when the selection holds only other item kinds.
    /// </summary>
    private List<GridTreeItem> _selectedItems;

    /// <summary>
    /// Draws the PreviewCurves of every enabled cell that has a preview. The cell driven by
    /// _activePreview is skipped.
    /// </summary>
    private sealed class PreviewConduit : Rhino.Display.DisplayConduit
    {
        private ToolpathGrid _parentObject;
        /// <summary>
        /// Enabling the conduit here means that no separate call is needed to start drawing.
        /// </summary>
        internal PreviewConduit(ToolpathGrid o) { this._parentObject = o; this.Enabled = true; }
        /// <summary>
        /// Applies the same filter as PostDrawObjects, so the viewport bounds take in exactly the
        /// curves that get drawn and none of them are clipped.
        /// </summary>
        protected override void CalculateBoundingBox(Rhino.Display.CalculateBoundingBoxEventArgs e)
        {
            // Null when no preview is running. In that case every cell passes the inequality test
            // below.
            ToolpathCell currentTP = this._parentObject._activePreview?.Source;
            foreach (ToolpathCell tpCell in this._parentObject.GetAllTokens())
            {
                if (tpCell.Toolpath.IsEnabled && tpCell.Toolpath.HasPreview && currentTP != tpCell && (tpCell.Toolpath.PreviewCurves != null))
                    foreach (ColoredCurve trimmingCurves in tpCell.Toolpath.PreviewCurves)
                        e.IncludeBoundingBox(((Rhino.Geometry.GeometryBase)trimmingCurves.curve).GetBoundingBox(false));
            }
        }
        /// <summary>
        /// Uses the same filter as CalculateBoundingBox. Each passing curve is drawn with its own
        /// stored colour through DrawPreviewCurve.
        /// </summary>
        protected override void PostDrawObjects(Rhino.Display.DrawEventArgs e)
        {
            // Skips the cell whose preview is running, so its static curves are not drawn under
            // it.
            ToolpathCell currentTP = this._parentObject._activePreview?.Source;
            foreach (ToolpathCell tpCell in this._parentObject.GetAllTokens())
            {
                if (tpCell.Toolpath.IsEnabled && tpCell.Toolpath.HasPreview && currentTP != tpCell && (tpCell.Toolpath.PreviewCurves != null))
                    foreach (ColoredCurve trimmingCurves in tpCell.Toolpath.PreviewCurves)
                        PipelineDrawingExtensions.DrawPreviewCurve(e.Display, trimmingCurves);
            }
        }
    }

    /// <summary>
    /// Creates the conduit and registers the grid with the document singleton through the base
    /// constructor.
    /// </summary>
    internal ToolpathGrid() : base(1, RhinoTrimDocument.Instance) => this._conduit = new ToolpathGrid.PreviewConduit(this);

    protected override void InitializeCellContent(Eto.Forms.CellEventArgs e)
    {
        // The icon is sized four pixels smaller than the row in each direction. A 24-pixel row
        // gives a 20 by 20 icon, which leaves a margin inside the row.
        int rowHeight = e.Grid.RowHeight;
        ImageView imageView = new ImageView()
        {
            Image = WidgetFactory.LoadIcon(StringTable.Get(41212)),
            Size = new Eto.Drawing.Size(rowHeight - 4, rowHeight - 4)
        };
        Label label = new Label();
        label.Font = RhinoTrimDocument.Instance.RhinoTrimCategoryFont;
        label.Text = StringTable.Get(41206);
        // Header content for the root row: the icon, then the label, then an empty trailing item,
        // laid out horizontally and centred vertically.
        this.contentControl = new StackLayout()
        {
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Center,
            Spacing = 5,
            Items = {
      (StackLayoutItem) imageView,
      (StackLayoutItem) label,
      (StackLayoutItem) null
    }
        };
    }

    /// <summary>
    /// Only drops the reference to the open form; it does not close it. The notifications make the
    /// bound enabled states re-read now that no form is open.
    /// </summary>
    internal void ResetActiveSession()
    {
        this._currentExecutor = null;
        this.OnPropertyChanged(StringTable.Get(41096));
        this.OnPropertyChanged(StringTable.Get(41110));
        this.OnPropertyChanged(StringTable.Get(41150));
        this.OnPropertyChanged(StringTable.Get(41282));
        this.OnPropertyChanged(StringTable.Get(41323));
    }

    /// <summary>
    /// Drops the transform reference without closing anything. Transform-dependent commands are
    /// then re-evaluated.
    /// </summary>
    internal void ResetToolpathSet()
    {
        this._currentSimulation = null;
        this.OnPropertyChanged(StringTable.Get(41231));
        this.OnPropertyChanged(StringTable.Get(41237));
        this.OnPropertyChanged(StringTable.Get(41277));
        this.OnPropertyChanged(StringTable.Get(41414));
    }

    /// <summary>
    /// Only forgets the controller and redraws; unlike ClearPreviewFor, it does not call Shutdown.
    /// The redraw lets the conduit draw the former source cell's curves again.
    /// </summary>
    internal void ClearPreview()
    {
        this._activePreview = null;
        this.OnPropertyChanged(StringTable.Get(41450));
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Stops the running preview only when its source is this cell. The notifications and the
    /// redraw happen in every case, so callers also use this after a cell's toolpath has changed or
    /// been cleared.
    /// </summary>
    internal void ClearPreviewFor(ToolpathCell cell)
    {
        ToolpathCell currentTP = this._activePreview?.Source;
        // Reference comparison. When the preview is null, currentTP is null, and a non-null cell
        // never matches it.
        if (currentTP == cell)
        {
            this._activePreview.Shutdown();
            this._activePreview = null;
        }
        this.OnPropertyChanged(StringTable.Get(41356));
        this.OnPropertyChanged(StringTable.Get(41366));
        this.OnPropertyChanged(StringTable.Get(41402));
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Marks the cell visible and redraws the viewports so the change shows at once.
    /// </summary>
    internal void ShowCell(ToolpathCell cell)
    {
        cell.Visible = true;
        this.OnPropertyChanged(StringTable.Get(42561));
        this.OnPropertyChanged(StringTable.Get(42603));
        this.OnPropertyChanged(StringTable.Get(42510));
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Forwards to the static tool selector panel so its list picks up changes to the tool library.
    /// </summary>
    internal void RefreshTools()
    {
        HoleEditorForm.ToolSelectorPanel.RefreshToolList();
    }

    /// <summary>
    /// Both the frame dialog and the transform dialog keep frame lists, so both are refreshed.
    /// </summary>
    internal void RefreshRFrames()
    {
        HoleEditorForm.RFrameDialog.RefreshRFrames();
        TransformDialog.RefreshFrameList();
    }

    /// <summary>
    /// Forwards to the status section so its machine list is rebuilt.
    /// </summary>
    internal void RefreshMachines()
    {
        HoleEditorForm.StatusSection.RefreshMachines();
    }

    /// <summary>
    /// Called before a tool is removed or changed, for cells whose StartId equals the tool's Id. It
    /// returns false only when the user cancels the confirmation, and in that case nothing is
    /// changed. When clear is true, the matching ids are set to Guid.Empty; when clear is false,
    /// only the stored previews are dropped.
    /// </summary>
    internal bool ClearToolReferences(RhinoTrim.Models.Tool tool, bool clear)
    {
        IEnumerable<ToolpathCell> enumerable = this.GetAllTokens().Where(toolpath => toolpath.Toolpath.StartId == tool.Id);
        // A confirmation appears only when at least one matching cell has a preview. Cells without
        // one have nothing to discard, so they are handled silently.
        if (enumerable.Any(o => o.Toolpath.HasPreview))
        {
            // Every matching name is listed, including cells without a preview, because all of
            // them lose the reference when clear is true.
            if (!new ConfirmListDialog(enumerable.Select(o => o.Name).ToArray(), clear, typeof(RhinoTrim.Models.Tool)).ShowModal())
                return false;
            foreach (ToolpathCell o2 in enumerable)
            {
                if (o2.Toolpath.HasPreview)
                {
                    o2.Toolpath.Clear();
                    this.ClearPreviewFor(o2);
                }
                // The reference is cleared for every match. The preview is cleared only where one
                // exists.
                if (clear)
                    o2.Toolpath.StartId = Guid.Empty;
            }
        }
        else if (clear)
        {
            // No match has a preview, so the ids can be reset without asking.
            foreach (ToolpathCell o in enumerable)
                o.Toolpath.StartId = Guid.Empty;
        }
        return true;
    }

    /// <summary>
    /// Same flow as ClearToolReferences, but matches on EndId against the frame's Id and resets
    /// EndId.
    /// </summary>
    internal bool ClearRFrameReferences(RhinoTrim.Models.RFrame rFrame, bool clear)
    {
        IEnumerable<ToolpathCell> enumerable = this.GetAllTokens().Where(toolpath => toolpath.Toolpath.EndId == rFrame.Id);
        if (enumerable.Any(o => o.Toolpath.HasPreview))
        {
            if (!new ConfirmListDialog(enumerable.Select(o => o.Name).ToArray(), clear, typeof(RhinoTrim.Models.RFrame)).ShowModal())
                return false;
            foreach (ToolpathCell o2 in enumerable)
            {
                if (o2.Toolpath.HasPreview)
                {
                    o2.Toolpath.Clear();
                    this.ClearPreviewFor(o2);
                }
                if (clear)
                    o2.Toolpath.EndId = Guid.Empty;
            }
        }
        else if (clear)
        {
            foreach (ToolpathCell o in enumerable)
                o.Toolpath.EndId = Guid.Empty;
        }
        return true;
    }

    /// <summary>
    /// Same flow as ClearToolReferences, but matches ToolId against the machine's Id and resets
    /// ToolId.
    /// </summary>
    internal bool ClearMachineReferences(RhinoTrim.Models.Machine machine, bool clear)
    {
        IEnumerable<ToolpathCell> enumerable = this.GetAllTokens().Where(toolpath => toolpath.Toolpath.ToolId == machine.Id);
        if (enumerable.Any(o => o.Toolpath.HasPreview))
        {
            if (!new ConfirmListDialog(enumerable.Select(o => o.Name).ToArray(), clear, typeof(RhinoTrim.Models.Machine)).ShowModal())
                return false;
            foreach (ToolpathCell o2 in enumerable)
            {
                if (o2.Toolpath.HasPreview)
                {
                    o2.Toolpath.Clear();
                    this.ClearPreviewFor(o2);
                }
                if (clear)
                    o2.Toolpath.ToolId = Guid.Empty;
            }
        }
        else if (clear)
        {
            foreach (ToolpathCell o in enumerable)
                o.Toolpath.ToolId = Guid.Empty;
        }
        return true;
    }

    /// <summary>
    /// Appends each toolpath as a new top-level cell in array order, with no check for duplicate
    /// ids.
    /// </summary>
    internal void AddToolpaths(RhinoTrim.Models.Toolpath[] toolpaths)
    {
        foreach (RhinoTrim.Models.Toolpath toolpath in toolpaths)
        {
            this.items.Add(new ToolpathCell(toolpath, this));
        }
        // Asks the panel to rebuild this node so the new rows appear.
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
        this.OnPropertyChanged(StringTable.Get(42517));
    }

    /// <summary>
    /// The transform's results take the place of the toolpaths of the cells it holds, in the same
    /// order.
    /// </summary>
    internal void ReplaceToolpaths(RhinoTrim.Models.Toolpath[] toolpaths)
    {
        // The loop is driven by the argument's length. It expects an open transform whose
        // ToolpathCells has at least that many entries, matched by index.
        for (int i = 0; i < toolpaths.Length; i++)
        {
            this._currentSimulation.ToolpathCells[i].Toolpath = toolpaths[i];
            // Stops any running preview on the replaced cell and redraws, because its curves now
            // belong to the new toolpath.
            this.ClearPreviewFor(this._currentSimulation.ToolpathCells[i]);
        }
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    /// <summary>
    /// Merges a mixed array of Toolpath and ToolpathFolder models into the tree, skipping any whose
    /// Id is already present. It returns the toolpaths that were newly brought in: one per new
    /// top-level cell, plus every toolpath inside each new folder. GetToolpathObjects produces
    /// input of this shape.
    /// </summary>
    internal IEnumerable<RhinoTrim.Models.Toolpath> GetOrAddToolpaths(
      object[] objects)
    {
        List<RhinoTrim.Models.Toolpath> toolpathList = new List<RhinoTrim.Models.Toolpath>();
        // The duplicate checks compare against the cells and folders present before the loop.
        // Items added during the loop are not in these snapshots.
        List<ToolpathCell> allTokens = this.GetAllTokens();
        // Only top-level folders are collected, and folder ids are compared only with these.
        ToolpathFolderCell[] layers = this.items.Where(o => o is ToolpathFolderCell).Cast<ToolpathFolderCell>().ToArray();
        foreach (object o in objects)
        {
            RhinoTrim.Models.Toolpath toolpath = o as RhinoTrim.Models.Toolpath;
            // A toolpath whose Id already exists falls through to the folder branch. The folder
            // cast then yields null, so the toolpath is skipped.
            if (toolpath != null && !allTokens.Any(TP => TP.Id == toolpath.Id))
            {
                this.items.Add(new ToolpathCell(toolpath, this));
                toolpathList.Add(toolpath);
            }
            else
            {
                RhinoTrim.Models.ToolpathFolder toolpathCol = o as RhinoTrim.Models.ToolpathFolder;
                if (toolpathCol != null && !layers.Any(layer => layer.Id == toolpathCol.Id))
                {
                    ToolpathFolderCell folderCell = new ToolpathFolderCell(toolpathCol);
                    // A folder model that is marked active opens expanded.
                    folderCell.Expanded = toolpathCol.IsActive;
                    this.items.Add(folderCell);
                    // The whole folder's toolpath list goes into the result, so callers receive
                    // the contents of a folder just as they receive a lone toolpath.
                    toolpathList.AddRange((IEnumerable<RhinoTrim.Models.Toolpath>)toolpathCol.Toolpaths);
                }
            }
        }
        this.OnPropertyChanged(StringTable.Get(42553));
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
        return toolpathList;
    }

    /// <summary>
    /// Closes the open form, stops the preview and closes the transform window before emptying the
    /// tree. The null-conditional calls make each step a no-op when that session is not running.
    /// </summary>
    internal void ClearAll()
    {
        this._currentExecutor?.CloseForm(true);
        this._activePreview?.Shutdown();
        this._currentSimulation?.CloseWindow();
        this.items.Clear();
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Linear search over top-level cells and the cells of folders. Returns null when no cell has
    /// the id.
    /// </summary>
    internal RhinoTrim.Models.Toolpath FindToolpath(Guid guid)
    {
        foreach (ToolpathCell tpCell in this.GetAllTokens())
        {
            if (tpCell.Id == guid)
                return tpCell.Toolpath;
        }
        return null;
    }

    /// <summary>
    /// Flattens the cached selection: selected cells as they are, plus every cell of each selected
    /// folder. A cell that is selected both alone and through its folder appears twice. With no
    /// selection the result is an empty list.
    /// </summary>
    private IEnumerable<ToolpathCell> GetAllTPs()
    {
        List<ToolpathCell> tokenList = new List<ToolpathCell>();
        if (this._selectedItems != null)
        {
            foreach (GridTreeItem selectedItem in this._selectedItems)
            {
                ToolpathCell cell = selectedItem as ToolpathCell;
                if (cell != null)
                    tokenList.Add(cell);
                else
                {
                    ToolpathFolderCell folder = selectedItem as ToolpathFolderCell;
                    if (folder != null)
                        tokenList.AddRange(folder.ToolpathCells.ToArray());
                }
            }
        }
        return tokenList;
    }

    /// <summary>
    /// Flattens the whole tree in display order: each top-level cell, or a folder's cells in place
    /// of the folder.
    /// </summary>
    private List<ToolpathCell> GetAllTokens()
    {
        List<ToolpathCell> tokenList = new List<ToolpathCell>();
        foreach (GridTreeItem tpChild in this.items)
        {
            ToolpathCell cell = tpChild as ToolpathCell;
            if (cell != null)
                tokenList.Add(cell);
            else
            {
                ToolpathFolderCell folder = tpChild as ToolpathFolderCell;
                if (folder != null)
                    tokenList.AddRange(folder.ToolpathCells.ToArray());
            }
        }
        return tokenList;
    }

    /// <summary>
    /// Must run whenever the document selection changes, because every selection-based property and
    /// action reads only this cache.
    /// </summary>
    internal void SetSelectedItems()
    {
        GridTreeItem[] selectedItems = RhinoTrimDocument.Instance.SelectedItems;
        // Items of other kinds are dropped, so a selection of only other items becomes an empty
        // list rather than null.
        this._selectedItems = selectedItems != null ? selectedItems.Where(o => o is ToolpathCell || o is ToolpathFolderCell).ToList() : null;
        this.OnPropertyChanged(StringTable.Get(42717));
        this.OnPropertyChanged(StringTable.Get(42721));
        this.OnPropertyChanged(StringTable.Get(42635));
        this.OnPropertyChanged(StringTable.Get(42669));
        this.OnPropertyChanged(StringTable.Get(42683));
        this.OnPropertyChanged(StringTable.Get(42819));
        this.OnPropertyChanged(StringTable.Get(42855));
        this.OnPropertyChanged(StringTable.Get(42760));
        this.OnPropertyChanged(StringTable.Get(42796));
        this.OnPropertyChanged(StringTable.Get(42806));
    }

    /// <summary>
    /// Builds the persisted form of the tree in display order: a Toolpath for each top-level cell
    /// and a folder model for each folder.
    /// </summary>
    internal object[] GetToolpathObjects()
    {
        List<object> objectList = new List<object>();
        foreach (GridTreeItem tpChild in this.items)
        {
            ToolpathCell cell = tpChild as ToolpathCell;
            if (cell != null)
                objectList.Add(cell.Toolpath);
            else
            {
                ToolpathFolderCell folder = tpChild as ToolpathFolderCell;
                if (folder != null)
                    objectList.Add(folder.ToFolder());
            }
        }
        return objectList.ToArray();
    }

    /// <summary>
    /// Gates toolpath types by license tier. Two-axis types are always allowed, the three-axis and
    /// disc types need standard features, and the five-axis and multi-axis types need professional
    /// features.
    /// </summary>
    private bool CheckCompatibility(Toolpath tp)
    {
        switch (tp.Type)
        {
            case ToolpathType.TwoAxisProfile:
            case ToolpathType.TwoAxisDrilling:
                return true;
            case ToolpathType.ThreeAxisProfile:
            case ToolpathType.DiscProfile:
            case ToolpathType.ThreeAxisDrilling:
                return RhinoTrimDocument.License.AllowsStandardFeatures();
            case ToolpathType.FiveAxisProfile:
            case ToolpathType.MultiAxisDrilling:
                return RhinoTrimDocument.License.AllowsProfessionalFeatures();
            // Types not listed above are allowed without a license check.
            default:
                return true;
        }
    }

    /// <summary>
    /// Opens the picker, checks the license, appends the new toolpath as a top-level cell and opens
    /// a ToolpathForm on it. A cancelled picker returns null and leaves the tree unchanged.
    /// </summary>
    internal void AddToolpath()
    {
        Toolpath tp = new ToolpathPickerDialog().ShowModal();
        if (tp == null)
            return;
        if (!this.CheckCompatibility(tp))
        {
            MessageBox.Show(StringTable.Get(42973), MessageBoxType.Information);
            return;
        }
        ToolpathCell tokenCell = new ToolpathCell(tp, this);
        this.items.Add(tokenCell);
        // Opening the form makes this cell busy, so delete, duplicate and transform are restricted
        // for it until ResetActiveSession runs.
        this._currentExecutor = ToolpathForm.CreateForm(tokenCell);
        this.OnPropertyChanged(StringTable.Get(42890));
        this.OnPropertyChanged(StringTable.Get(42896));
        this.OnPropertyChanged(StringTable.Get(42936));
        this.OnPropertyChanged(StringTable.Get(42076));
        this.OnPropertyChanged(StringTable.Get(42085));
        this.OnPropertyChanged(StringTable.Get(42896));
        this.OnPropertyChanged(StringTable.Get(42098));
        this.Expanded = true;
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    /// <summary>
    /// Adds a newly picked toolpath into the first selected item. This happens only when that item
    /// is a folder; otherwise, or when the picker is cancelled or the license check fails, nothing
    /// changes. The new cell is then opened in a ToolpathForm.
    /// </summary>
    internal void EditToolpath()
    {
        List<GridTreeItem> selectedItems = this._selectedItems;
        // Only the first selected item is considered, and a selected cell makes the method return
        // at once.
        ToolpathFolderCell folder = (selectedItems != null ? selectedItems.First() : null) as ToolpathFolderCell;
        if (folder == null)
            return;
        Toolpath toolpath = new ToolpathPickerDialog().ShowModal();
        if (toolpath == null)
            return;
        if (!this.CheckCompatibility(toolpath))
        {
            MessageBox.Show(StringTable.Get(42006), MessageBoxType.Information);
            return;
        }
        // The folder, not the grid, is passed as the parent, so the new cell sits inside the
        // folder.
        ToolpathCell newToken = new ToolpathCell(toolpath, folder);
        folder.AttachCell(newToken, true);
        this._currentExecutor = ToolpathForm.CreateForm(newToken);
        this.OnPropertyChanged(StringTable.Get(42179));
        this.OnPropertyChanged(StringTable.Get(42217));
        this.OnPropertyChanged(StringTable.Get(42225));
        this.OnPropertyChanged(StringTable.Get(42133));
        this.OnPropertyChanged(StringTable.Get(42174));
        this.OnPropertyChanged(StringTable.Get(42217));
        this.OnPropertyChanged(StringTable.Get(42315));
    }

    /// <summary>
    /// Appends an empty folder at the top level and refreshes both the root and the new folder row.
    /// Expanding the root keeps the new folder in view.
    /// </summary>
    internal void AddFolder()
    {
        ToolpathFolderCell folder = new ToolpathFolderCell(new RhinoTrim.Models.ToolpathFolder());
        this.items.Add(folder);
        this.Expanded = true;
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(folder);
    }

    /// <summary>
    /// Requires at least one item, and no open form and no open transform, because deleting all
    /// items would remove the cells those sessions are working on.
    /// </summary>
    internal bool IsDeleteAllToolpathsEnabled
    {
        get
        {
            int count = this.items.Count;
            if (count <= 0 || this._currentExecutor != null)
                return false;
            return this._currentSimulation == null;
        }
    }

    /// <summary>
    /// Enabled whenever the tree has any item, including a tree that holds only empty folders.
    /// </summary>
    internal bool IsShowAllToolpathsEnabled => this.items.Count > 0;

    internal bool IsHideAllToolpathsEnabled => this.items.Count > 0;

    /// <summary>
    /// Stops the preview before clearing so the controller does not keep its source cell alive. The
    /// form and transform fields are left untouched, which is why the enabled check requires both
    /// of them to be null.
    /// </summary>
    internal void DeleteAllToolpaths()
    {
        this._activePreview?.Shutdown();
        this._activePreview = null;
        this.items.Clear();
        this.OnPropertyChanged(StringTable.Get(42351));
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Top-level cells are set directly and folders are asked to show their own cells. Items of
    /// other kinds are skipped by the null-conditional call.
    /// </summary>
    internal void ShowAllToolpaths()
    {
        foreach (GridTreeItem tpChild in this.items)
        {
            ToolpathCell cell;
            if ((cell = tpChild as ToolpathCell) != null)
                cell.Visible = true;
            else
                (tpChild as ToolpathFolderCell)?.ShowToolpaths();
        }
    }

    /// <summary>
    /// Mirror of ShowAllToolpaths, setting every cell hidden.
    /// </summary>
    internal void HideAllToolpaths()
    {
        foreach (GridTreeItem tpChild in this.items)
        {
            ToolpathCell cell;
            if ((cell = tpChild as ToolpathCell) != null)
                cell.Visible = false;
            else
                (tpChild as ToolpathFolderCell)?.HideToolpaths();
        }
    }

    /// <summary>
    /// Imports one toolpath file as a new top-level cell. An unreadable file or an id already in
    /// the tree ends with a message. References to a tool, frame or machine that the document lacks
    /// are reset to Guid.Empty.
    /// </summary>
    internal void OpenToolpath()
    {
        Uri directory;
        // The dialog starts in the default toolpath location only when that location parses as an
        // absolute URI. Otherwise the dialog keeps its own starting folder.
        bool hasDirectory = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultToolpathLocation, UriKind.Absolute, out directory);
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Title = StringTable.Get(42355);
        dialog.Filters.Add(new FileFilter(StringTable.Get(42266), new string[2]
        {
    StringTable.Get(42277),
    StringTable.Get(42273)
        }));
        dialog.CheckFileExists = true;
        if (hasDirectory)
            dialog.Directory = directory;
        if (dialog.ShowDialog(RhinoTrim.UI.Panels.RhinoTrimPanel.Instance) != DialogResult.Ok)
            return;
        string fileName = dialog.FileName;
        RhinoTrim.Models.Toolpath toolpath = DocumentResourceFiles.ReadFile<RhinoTrim.Models.Toolpath>(fileName, true);
        if (toolpath == null)
        {
            MessageBox.Show(StringTable.Get(42301), MessageBoxType.Information);
            return;
        }
        // Rejects a file whose toolpath Id matches any cell, including cells inside folders, so
        // ids stay unique in the tree.
        if (this.GetAllTokens().Any(cell => cell.Id == toolpath.Id))
        {
            MessageBox.Show(StringTable.Get(42452), MessageBoxType.Information);
            return;
        }
        // Each dangling reference also drops a stored preview, because that preview was computed
        // with the missing object.
        if (RhinoTrimDocument.Tools.FindTool(toolpath.StartId) == null)
        {
            if (toolpath.HasPreview)
                toolpath.Clear();
            toolpath.StartId = Guid.Empty;
        }
        // Unlike the tool and machine checks, an EndId that is already Guid.Empty is not treated
        // as missing here.
        if (RhinoTrimDocument.RFrames.FindFrame(toolpath.EndId) == null && toolpath.EndId != Guid.Empty)
        {
            if (toolpath.HasPreview)
                toolpath.Clear();
            toolpath.EndId = Guid.Empty;
        }
        if (RhinoTrimDocument.Machines.FindMachine(toolpath.ToolId) == null)
        {
            if (toolpath.HasPreview)
                toolpath.Clear();
            toolpath.ToolId = Guid.Empty;
        }
        ToolpathCell tokenCell = new ToolpathCell(toolpath, this);
        this.items.Add(tokenCell);
        // Runs only after the cell has been added to the tree.
        toolpath.ApplyPendingMoves();
        this.OnPropertyChanged(StringTable.Get(42428));
        this.Expanded = true;
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    /// <summary>
    /// Disabled while a form is open. While a transform is open, it is disabled only when the first
    /// selected item is one of the transform's cells. With no selection the compared item is null.
    /// </summary>
    internal bool IsEditToolpathEnabled
    {
        get
        {
            List<GridTreeItem> selectedItems = this._selectedItems;
            bool hasSelection = selectedItems != null && selectedItems.Any();
            GridTreeItem treeGridSelectedItem = null;
            if (hasSelection)
                treeGridSelectedItem = this._selectedItems.First();
            if (this._currentExecutor != null)
                return false;
            // The cast picks the IEnumerable Contains overload so that a GridTreeItem can be
            // looked up in the cell array.
            return this._currentSimulation == null || !((IEnumerable<GridTreeItem>)this._currentSimulation.ToolpathCells).Contains(treeGridSelectedItem);
        }
    }

    /// <summary>
    /// Same rule as IsEditToolpathEnabled.
    /// </summary>
    internal bool IsExportToolpathEnabled
    {
        get
        {
            List<GridTreeItem> selectedItems = this._selectedItems;
            bool hasSelection = selectedItems != null && selectedItems.Any();
            GridTreeItem treeGridSelectedItem = null;
            if (hasSelection)
                treeGridSelectedItem = this._selectedItems.First();
            if (this._currentExecutor != null)
                return false;
            return this._currentSimulation == null || !((IEnumerable<GridTreeItem>)this._currentSimulation.ToolpathCells).Contains(treeGridSelectedItem);
        }
    }

    /// <summary>
    /// Disabled while a transform is already open. Every selected cell must have a preview, and
    /// none may be the host of the open form. An empty selection passes both checks.
    /// </summary>
    internal bool IsTransformToolpathsEnabled
    {
        get
        {
            if (this._currentSimulation != null)
                return false;
            IEnumerable<ToolpathCell> allTPs = this.GetAllTPs();
            // Transforming works on the stored results, so a single cell without a preview blocks
            // the whole set.
            if (allTPs.Any(o => !o.Toolpath.HasPreview))
                return false;
            if (this._currentExecutor == null)
                return true;
            // Only the form's Host is compared, so an open form on a cell outside the selection
            // still allows the transform.
            return !allTPs.Any(o => this._currentExecutor.Host == o);
        }
    }

    /// <summary>
    /// Needs a non-empty selection. When a form or a transform is open, the selection must not
    /// reach, directly or through a selected folder, any cell that IsCellBusy reports.
    /// </summary>
    internal bool IsDeleteToolpathsEnabled
    {
        get
        {
            IEnumerable<ToolpathCell> allTPs = this.GetAllTPs();
            List<GridTreeItem> selectedItems = this._selectedItems;
            int num = selectedItems != null ? selectedItems.Count() : 0;
            if (num <= 0)
                return false;
            if (this._currentExecutor == null && this._currentSimulation == null)
                return true;
            // A selection of only empty folders yields no cells, so Any is false and deletion is
            // allowed.
            return !allTPs.Any(this.IsCellBusy);
        }
    }

    internal bool IsDuplicateToolpathsEnabled
    {
        get
        {
            // DuplicateSelected relies on _selectedItems being non-null, so the action is disabled
            // without a selection.
            if (this._selectedItems == null)
                return false;
            // With no session open, no cell can be busy, so the per-cell check is skipped.
            if (this._currentExecutor == null && this._currentSimulation == null)
                return true;
            return !this.GetAllTPs().Any(this.IsCellBusy);
        }
    }

    /// <summary>
    /// True only when the first selected item is a cell that has a preview. Folders and cells
    /// without a preview make it false.
    /// </summary>
    internal bool IsSimulateToolpathEnabled
    {
        get
        {
            List<GridTreeItem> selectedItems = this._selectedItems;
            bool hasSelection = selectedItems != null && selectedItems.Any();
            ToolpathCell cell = null;
            if (hasSelection)
                cell = this._selectedItems.First() as ToolpathCell;
            return cell != null && cell.Toolpath.HasPreview;
        }
    }

    /// <summary>
    /// Opens a ToolpathForm on the first selected cell after the license check. The checks here are
    /// the cell and license checks, not the preview that the enabled property tests.
    /// </summary>
    internal void SimulateToolpath()
    {
        List<GridTreeItem> selectedItems = this._selectedItems;
        ToolpathCell cell = (selectedItems != null ? selectedItems.First() : null) as ToolpathCell;
        if (cell == null)
            return;
        if (!this.CheckCompatibility(cell.Toolpath))
        {
            MessageBox.Show(StringTable.Get(43584), MessageBoxType.Information);
            return;
        }
        // Any earlier form reference is overwritten without being closed.
        this._currentExecutor = ToolpathForm.CreateForm(cell);
        this.OnPropertyChanged(StringTable.Get(43533));
        this.OnPropertyChanged(StringTable.Get(43547));
        this.OnPropertyChanged(StringTable.Get(43555));
        this.OnPropertyChanged(StringTable.Get(43716));
        this.OnPropertyChanged(StringTable.Get(43752));
        this.OnPropertyChanged(StringTable.Get(43660));
    }

    /// <summary>
    /// Captures the flattened selection into a new TransformTool. When results come back,
    /// ReplaceToolpaths writes them into these cells in this same order.
    /// </summary>
    internal void TransformToolpaths()
    {
        IEnumerable<ToolpathCell> allTPs = this.GetAllTPs();
        // A cell reached both directly and through its folder is passed twice.
        this._currentSimulation = new TransformTool(allTPs.ToArray());
        this.OnPropertyChanged(StringTable.Get(43664));
        this.OnPropertyChanged(StringTable.Get(43700));
        this.OnPropertyChanged(StringTable.Get(43842));
        this.OnPropertyChanged(StringTable.Get(43882));
        this.OnPropertyChanged(StringTable.Get(43891));
        this.OnPropertyChanged(StringTable.Get(43799));
    }

    /// <summary>
    /// Folders go first: each is removed from the top level, and the preview is stopped when its
    /// source lies inside. Cells are removed from wherever they sit, except cells whose folder was
    /// also selected, which left with that folder.
    /// </summary>
    internal void DeleteSelected()
    {
        List<ToolpathFolderCell> folders = this._selectedItems.Where(o => o is ToolpathFolderCell).Cast<ToolpathFolderCell>().ToList();
        List<ToolpathCell> cells = this._selectedItems.Where(o => o is ToolpathCell).Cast<ToolpathCell>().ToList();
        // The running preview is stopped before its source folder leaves the tree, so the
        // controller never runs on a removed cell.
        foreach (ToolpathFolderCell folder in folders)
        {
            if (this._activePreview != null && folder.ToolpathCells.Contains(this._activePreview.Source))
            {
                this._activePreview.Shutdown();
                this._activePreview = null;
            }
            this.items.Remove(folder);
        }
        foreach (ToolpathCell cell in cells)
        {
            // Top-level cells are removed from the root list; cells inside folders are handled by
            // their folder below.
            if (cell.Parent == this)
            {
                if (this._activePreview != null && this._activePreview.Source == cell)
                {
                    this._activePreview.Shutdown();
                    this._activePreview = null;
                }
                this.items.Remove(cell);
            }
            else if (!((IEnumerable<Eto.Forms.ITreeGridItem>)folders).Contains(cell.Parent))
            {
                // This branch runs only for cells inside a folder that was not selected.
                if (this._activePreview != null && this._activePreview.Source == cell)
                {
                    this._activePreview.Shutdown();
                    this._activePreview = null;
                }
                (cell.Parent as ToolpathFolderCell).RemoveCell(cell, true);
            }
        }
        // The root stays expanded so the remaining rows stay visible after the refresh.
        this.Expanded = true;
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Copies each selected folder as a new top-level folder with the same name and duplicated
    /// cells. Each selected cell is duplicated next to its original: at the top level or in its own
    /// folder. Cells whose folder is also selected are copied once, through the folder.
    /// </summary>
    internal void DuplicateSelected()
    {
        List<ToolpathFolderCell> folders = this._selectedItems.Where(o => o is ToolpathFolderCell).Cast<ToolpathFolderCell>().ToList();
        List<ToolpathCell> cells = this._selectedItems.Where(o => o is ToolpathCell).Cast<ToolpathCell>().ToList();
        foreach (ToolpathFolderCell folder in folders)
        {
            // A fresh folder model is created, so the copy does not share its identity with the
            // source folder.
            ToolpathFolderCell copy = new ToolpathFolderCell(new RhinoTrim.Models.ToolpathFolder(folder.Name));
            this.items.Add(copy);
            foreach (ToolpathCell cell in folder.ToolpathCells)
                copy.AttachCell(new ToolpathCell(cell.Toolpath.Duplicate(true, true), copy), false);
        }
        // Loose top-level copies are appended at the end of the root list. Copies inside a folder
        // are attached through AttachCell.
        foreach (ToolpathCell cell in cells)
        {
            if (cell.Parent == this)
                this.items.Add(new ToolpathCell(cell.Toolpath.Duplicate(true, true), this));
            else if (!((IEnumerable<Eto.Forms.ITreeGridItem>)folders).Contains(cell.Parent))
                (cell.Parent as ToolpathFolderCell).AttachCell(new ToolpathCell(cell.Toolpath.Duplicate(true, true), cell.Parent as ChildItemStore), false);
        }
        this.Expanded = true;
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Replaces any running preview with one for the first selected cell, shutting the old one down
    /// first, so at most one controller runs. The conduit then skips this cell's static curves.
    /// </summary>
    internal void PreviewToolpath()
    {
        List<GridTreeItem> selectedItems = this._selectedItems;
        ToolpathCell cell = (selectedItems != null ? selectedItems.First() : null) as ToolpathCell;
        if (cell == null)
            return;
        // Shutdown runs before the field is replaced, so the old controller is never left running
        // without a reference.
        this._activePreview?.Shutdown();
        this._activePreview = new SimulationController(cell);
        this.OnPropertyChanged(StringTable.Get(43835));
    }

    /// <summary>
    /// Saves the first selected cell's toolpath to a file the user chooses. A folder or an empty
    /// selection makes it return without a dialog.
    /// </summary>
    internal void ExportToolpath()
    {
        List<GridTreeItem> selectedItems = this._selectedItems;
        // FirstOrDefault means an empty non-null selection returns here instead of throwing.
        ToolpathCell cell = (selectedItems != null ? selectedItems.FirstOrDefault() : null) as ToolpathCell;
        if (cell == null)
            return;
        Uri directory;
        bool hasDirectory = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultToolpathLocation, UriKind.Absolute, out directory);
        string name = DocumentResourceFiles.SanitizeFileName(cell.Toolpath.Name);
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        // The suggested name is the sanitized toolpath name plus the file extension. A name that
        // sanitizes to empty gets a fixed default instead.
        saveFileDialog.FileName = string.IsNullOrEmpty(name) ? StringTable.Get(43993) : name + StringTable.Get(43997);
        saveFileDialog.Filters.Add(new FileFilter(StringTable.Get(44013), new string[2]
        {
    StringTable.Get(44024),
    StringTable.Get(43997)
        }));
        if (hasDirectory)
            saveFileDialog.Directory = directory;
        if (saveFileDialog.ShowDialog(RhinoTrim.UI.Panels.RhinoTrimPanel.Instance) != DialogResult.Ok)
            return;
        // The chosen path is trimmed before writing, so spaces around the name do not end up in
        // the path.
        DocumentResourceFiles.WriteFile<RhinoTrim.Models.Toolpath>(saveFileDialog.FileName.Trim(), cell.Toolpath, true);
    }

    /// <summary>
    /// Hands the first selected cell's toolpath to the simulator.
    /// </summary>
    internal void SendToolpathToSimulator()
    {
        List<GridTreeItem> selectedItems = this._selectedItems;
        ToolpathCell cell = (selectedItems != null ? selectedItems.First() : null) as ToolpathCell;
        if (cell == null)
            return;
        // A duplicate is sent, so the simulator does not share an object with the tree.
        RhinoTrim.RhinoTrim.AddCustomToolpath(cell.Toolpath.Duplicate(true, false));
    }

    /// <summary>
    /// True only when the first selected item is a folder that holds at least one cell and every
    /// one of its cells has a preview, because CreateProgram converts those stored results.
    /// </summary>
    internal bool IsCreateProgramEnabled
    {
        get
        {
            List<GridTreeItem> selectedItems = this._selectedItems;
            bool hasSelection = selectedItems != null && selectedItems.Any();
            ToolpathFolderCell folder = null;
            if (hasSelection)
                folder = this._selectedItems.First() as ToolpathFolderCell;
            return folder != null && folder.Count > 0 && !folder.ToolpathCells.Any(o => !o.Toolpath.HasPreview);
        }
    }

    /// <summary>
    /// Builds a program from the first selected folder's cells in folder order. All non-empty
    /// ToolIds must agree, and that shared id picks the machine. A disagreement shows a message and
    /// creates nothing.
    /// </summary>
    internal void CreateProgram()
    {
        List<GridTreeItem> selectedItems = this._selectedItems;
        ToolpathFolderCell folder = (selectedItems != null ? selectedItems.First() : null) as ToolpathFolderCell;
        if (folder == null)
            return;
        RhinoTrim.Models.Toolpath[] array = folder.ToolpathCells.Select(o => o.Toolpath).ToArray();
        ProgramToolpath[] programToolpathArray = new ProgramToolpath[array.Length];
        Guid guid = Guid.Empty;
        bool machineMismatch = false;
        // Guid.Empty ids are ignored. For ids [Empty, X, X] the machine is X; for [X, Y] the loop
        // stops at index 1 with a mismatch. When every id is empty, guid stays Guid.Empty for the
        // lookup below.
        for (int index = 0; index < array.Length; ++index)
        {
            RhinoTrim.Models.Toolpath toolpath = array[index];
            if (toolpath.ToolId != Guid.Empty)
            {
                if (guid == Guid.Empty)
                    guid = toolpath.ToolId;
                else if (toolpath.ToolId != guid)
                {
                    machineMismatch = true;
                    break;
                }
            }
            // The array is filled as the loop goes. A mismatch leaves it partly filled, but it is
            // then discarded.
            programToolpathArray[index] = toolpath.ToProgram();
        }
        if (machineMismatch)
        {
            MessageBox.Show(StringTable.Get(44020), MessageBoxType.Information);
        }
        else
        {
            // Uses the folder's name and the machine found for the shared id.
            RhinoTrim.Models.Program content = new RhinoTrim.Models.Program(folder.Name, programToolpathArray, RhinoTrimDocument.Machines.FindMachine(guid));
            RhinoTrimDocument.Programs.AddProgram(content);
        }
    }

    /// <summary>
    /// Moves the top-level folders named by guids so that they sit together at position, an index
    /// in the list as it was before the move. Every guid is expected to name a top-level folder, so
    /// that every slot of the two arrays gets filled.
    /// </summary>
    internal void MoveToolpaths(int position, Guid[] guids)
    {
        // Parallel arrays: slot k pairs a folder with its current index.
        ToolpathFolderCell[] folders = new ToolpathFolderCell[guids.Length];
        int[] indices = new int[guids.Length];
        int count = 0;
        for (int index = 0; index < this.items.Count; index++)
        {
            ToolpathFolderCell folder = this.items[index] as ToolpathFolderCell;
            if (folder != null && guids.Contains(folder.Id))
            {
                indices[count] = index;
                folders[count++] = folder;
            }
        }
        // Sorts the indices and carries each folder with its index, so the two arrays stay paired
        // in tree order.
        Array.Sort(indices, folders);
        // Removal runs from the highest index down, so the lower indices still point at the right
        // items. Each removal below position moves the target back one. For items [A,F1,B,F2,C],
        // moving F1 and F2 to 4 removes 3 (position 3), then 1 (position 2), leaving [A,B,C].
        for (int index = indices.Length - 1; index > -1; index--)
        {
            this.items.RemoveAt(indices[index]);
            if (indices[index] < position)
                position--;
        }
        // Inserting from the last folder to the first at the same index keeps their order. In the
        // example, F2 then F1 are inserted at 2, giving [A,B,F1,F2,C].
        for (int index = folders.Length - 1; index > -1; index--)
            this.items.Insert(position, folders[index]);
        RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    /// <summary>
    /// Moves the cells named by guids. A position of -1 drops them into the folder item. A level-2
    /// folder item means they go into the root list at position. Otherwise they go into the folder
    /// item's parent folder at position. In every branch the cells are first taken from wherever
    /// they sit, in flattened tree order.
    /// </summary>
    internal void MoveItems(
      int position,
      int childPosition,
      GridTreeItem folder,
      Guid[] guids)
    {
        // Cells are detached before any is attached, so the target folder can be the one they came
        // from.
        if (position == -1)
        {
            List<ToolpathCell> list = new List<ToolpathCell>();
            foreach (ToolpathCell allToken in this.GetAllTokens())
            {
                if (guids.Contains(allToken.Id))
                {
                    if (allToken.Parent == this)
                        this.items.Remove(allToken);
                    else
                        (allToken.Parent as ToolpathFolderCell).RemoveCell(allToken, false);
                    list.Add(allToken);
                }
            }
            // When the item is not a folder cell, target is null and the collected cells are not
            // attached anywhere.
            ToolpathFolderCell target = folder as ToolpathFolderCell;
            foreach (ToolpathCell item in list)
                target?.AttachCell(item, false);
            RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
        }
        else if (folder.Level == 2)
        {
            // Each top-level cell removed before position moves the target back one. IndexOf runs
            // after the earlier removals, so it matches the shrinking list. For [A,B,C,D], moving
            // A and C to 3 gives position 2, then 1, leaving [B,D]; inserting gives [B,A,C,D].
            List<ToolpathCell> allTokenList = new List<ToolpathCell>();
            foreach (ToolpathCell allToken in this.GetAllTokens())
            {
                if (guids.Contains(allToken.Id))
                {
                    if (allToken.Parent == this)
                    {
                        if (this.items.IndexOf(allToken) < position)
                            --position;
                        this.items.Remove(allToken);
                        allTokenList.Add(allToken);
                    }
                    else
                    {
                        (allToken.Parent as ToolpathFolderCell).RemoveCell(allToken, false);
                        allTokenList.Add(allToken);
                    }
                }
            }
            // Every cell is inserted at the same position, going backwards, so the moved cells
            // keep their tree order. Level and Parent are reset because the cell may have come
            // from inside a folder.
            for (int index = allTokenList.Count - 1; index > -1; index--)
            {
                ToolpathCell item = allTokenList[index];
                item.Level = 2;
                item.Parent = this;
                this.items.Insert(position, item);
            }
            RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
        }
        else
        {
            // The destination folder is the parent of the item that was dropped on, and position
            // is an index inside that folder.
            ToolpathFolderCell parent = folder.Parent as ToolpathFolderCell;
            List<ToolpathCell> movedCells = new List<ToolpathCell>();
            foreach (ToolpathCell allToken in this.GetAllTokens())
            {
                if (guids.Contains(allToken.Id))
                {
                    if (allToken.Parent == this)
                    {
                        this.items.Remove(allToken);
                        movedCells.Add(allToken);
                    }
                    else
                    {
                        // Only cells leaving the destination folder from before the insertion
                        // point shift that index. Cells from the root or from other folders do not
                        // touch it.
                        if (allToken.Parent == parent && parent.IndexOfCell(allToken) < position)
                            --position;
                        (allToken.Parent as ToolpathFolderCell).RemoveCell(allToken, false);
                        movedCells.Add(allToken);
                    }
                }
            }
            // Each cell is inserted at the same index, going backwards, so the moved cells keep
            // their tree order.
            for (int index = movedCells.Count - 1; index > -1; index--)
                parent.InsertCell(movedCells[index], position, false);
            RhinoTrim.UI.Panels.RhinoTrimPanel.Instance?.RefreshItem(this);
        }
    }

    /// <summary>
    /// A cell is busy when it is the host of the open form or one of the open transform's cells.
    /// Delete and duplicate use this to protect cells that a session is working on.
    /// </summary>
    private bool IsCellBusy(ToolpathCell ePanel)
    {
        ToolpathCell hostCell = this._currentExecutor?.Host;
        if (hostCell == ePanel)
            return true;
        ToolpathCell[] transformCells = this._currentSimulation?.ToolpathCells;
        return transformCells != null && transformCells.Contains(ePanel);
    }
}
