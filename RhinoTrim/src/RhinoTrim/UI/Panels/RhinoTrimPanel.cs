using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
using Binding = Eto.Forms.Binding;
using System.Runtime.InteropServices;
using System.Text;

namespace RhinoTrim.UI.Panels
{
    /// <summary>
    /// Represents the root panel of RhinoTrim.
    /// </summary>
    [Guid("0E7780CA-F004-4AE7-B918-19E655F7C7B3")]
    public partial class RhinoTrimPanel : Panel, IPanel
    {
        private static RhinoTrimPanel currentPanel;
        private bool dragStarted;
        private PointF? mouseDownPoint; // used for drag and drop
        private Panel buttonBarPanel; // hosts the button bar above the tree
        private GridColumn treeColumn;
        private TreeGridView treeView;

        ///<summary>Gets the panel id.</summary>
        internal static Guid PanelId => typeof(RhinoTrimPanel).GUID;

        /// <summary>
        /// Gets the singleton instance of the <see cref="RhinoTrimPanel"/>.
        /// </summary>
        internal static RhinoTrimPanel Instance
        {
            get { return currentPanel; }
            private set { currentPanel = value; }
        }

        /// <summary>Initializes a new instance of the <see cref="RhinoTrimPanel"/> class.</summary> 
        public RhinoTrimPanel()
        {
            // The most recently constructed panel becomes the instance returned by Instance.
            Instance = this;

            DataContext = RhinoTrimDocument.Instance;
            buttonBarPanel = new Panel();
            // The button bar height follows the row height through a converter. It updates only
            // from the model to the view.
            buttonBarPanel.BindDataContext(p => p.Height, Binding.Property((RhinoTrimDocument m) => m.RhinoTrimPanelRowHeight).Convert<int>(DelegateCache.PanelTreeDelegates.OffsetByTen, null), DualBindingMode.OneWay);
            buttonBarPanel.BindDataContext(c => c.Content, (RhinoTrimDocument m) => m.ButtonBarContent, DualBindingMode.OneWay);

            treeColumn = new GridColumn { AutoSize = true, Editable = false, Resizable = false, Sortable = false, DataCell = new CustomCell
            {
                CreateCell = DelegateCache.PanelTreeDelegates.CreateCellControl,
                ConfigureCell = DelegateCache.PanelTreeDelegates.BindCellContext
            } };

            // Multiple selection is needed because a drag carries every selected item.
            treeView = new TreeGridView { AllowDrop = true, AllowEmptySelection = true, AllowMultipleSelection = true, DataStore = RhinoTrimDocument.Instance, ShowHeader = false, GridLines = GridLines.None };
            treeView.Columns.Add(treeColumn);
            treeView.SizeChanged += OnTreeSizeChanged;

            // standard tree gridview settings
            treeView.BindDataContext(c => c.RowHeight, (RhinoTrimDocument m) => m.RhinoTrimPanelRowHeight, DualBindingMode.OneWay);
            treeView.BindDataContext(c => c.ContextMenu, (RhinoTrimDocument m) => m.ContextMenu, DualBindingMode.OneWay);
            // The selected item binds both ways. The converters map between tree grid items and
            // model items in each direction.
            treeView.BindDataContext(c => c.SelectedItem, Binding.Property((RhinoTrimDocument m) => m.SelectedItem).Convert<ITreeGridItem>(DelegateCache.PanelTreeDelegates.ToTreeGridItem, DelegateCache.PanelTreeDelegates.ToDataItem), DualBindingMode.TwoWay);
            // OneWayToSource means the view pushes the selection into the model, but model changes
            // do not reselect rows.
            treeView.BindDataContext(c => c.SelectedItems, Binding.Property((RhinoTrimDocument m) => m.SelectedItems).Convert<IEnumerable<object>>(DelegateCache.PanelTreeDelegates.ToObjectEnumerable, DelegateCache.PanelTreeDelegates.ToDataArray), DualBindingMode.OneWayToSource);

            treeView.MouseDown += OnTreeMouseDown;
            treeView.MouseUp += OnTreeMouseUp;
            treeView.MouseMove += OnTreeMouseMove;
            treeView.DragOver += OnTreeDragOver;
            treeView.DragDrop += OnTreeDragDrop;
            treeView.CellDoubleClick += OnTreeCellDoubleClick;

            Content = new TableLayout
            {
                Rows =
                {
                    buttonBarPanel,
                    new TableRow(treeView),
                }
            };
        }

        /// <summary>Reloads the display of the specified item.</summary>
        internal void RefreshItem(GridTreeItem item)
        {
            // Does nothing if the tree has not been created.
            treeView?.ReloadItem((ITreeGridItem)item);
        }

        /// <summary>Reloads the underlying tree grid view data.</summary>
        internal void RefreshData() { treeView?.ReloadData(); }

        /// <summary>Generates a string that describes the type of an item in the explorer tree for dragging and dropping.</summary>
        /// <returns>A string that can be used to synchronize with the drag and drop system.</returns>
        private static string GetItemKind(Type type)
        {
            // A null type, and any type not listed below, yields "". That empty kind has no case
            // of its own in the drag handlers.
            if (type == null) { return ""; }
            if (type == typeof(ToolpathCell)) { return "Toolpath"; }
            if (type == typeof(ToolpathFolderCell)) { return "Setup"; }
            if (type == typeof(ProgramNode)) { return "Program"; }
            if (type == typeof(ToolItem)) { return "Tool"; }
            if (type == typeof(MachineCell)) { return "Kinematics"; }
            if (type == typeof(FrameCell)) { return "RFrame"; }
            return "";
        }

        /// <summary>Checks whether an item in the explorer tree is of the given drag kind.</summary>
        /// <returns>True if the item matches the kind, false otherwise.</returns>
        private static bool IsItemOfKind(object itemTarget, string dragCode)
        {
            // The match is an ordinal comparison that is case-sensitive, so the kind must equal
            // the string produced by GetItemKind exactly.
            return string.Compare(dragCode, GetItemKind(itemTarget?.GetType())) == 0;
        }

        public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
        {
            try
            {
                // Records which dock bar holds the panel. Any exception here is swallowed, so
                // closing the panel never fails because of it.
                RhinoTrimDocument.Instance.RhinoTrimPanelDockId = Rhino.UI.Panels.PanelDockBar(PanelId);
            }
            catch (Exception)
            {
            }
        }

        public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
        {
            try
            {
                // Same as on closing. The dock bar id is refreshed whenever the panel is hidden.
                RhinoTrimDocument.Instance.RhinoTrimPanelDockId = Rhino.UI.Panels.PanelDockBar(PanelId);
            }
            catch (Exception)
            {
            }
        }

        public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
        {
            try
            {
                // Pending toolpath moves and program restores are applied here, and the view is
                // redrawn only when one of the lists had entries.
                if (global::RhinoTrim.RhinoTrim.failedToolpaths.Count > 0 || global::RhinoTrim.RhinoTrim.failedPrograms.Count > 0)
                {
                    foreach (Models.Toolpath toolpath in global::RhinoTrim.RhinoTrim.failedToolpaths)
                    {
                        toolpath.ApplyPendingMoves();
                    }
                    // The lists are cleared after each loop rather than inside it. Removing items
                    // while enumerating them with foreach would throw.
                    global::RhinoTrim.RhinoTrim.failedToolpaths.Clear();
                    foreach (Models.Program program in global::RhinoTrim.RhinoTrim.failedPrograms)
                    {
                        program.RestoreToolpathMoves();
                    }
                    global::RhinoTrim.RhinoTrim.failedPrograms.Clear();
                    RhinoDoc.ActiveDoc?.Views.Redraw();
                }
            }
            catch (Exception)
            {
            }
            // This is a separate try block, so the dock bar id is still recorded even if
            // reapplying the moves throws.
            try
            {
                RhinoTrimDocument.Instance.RhinoTrimPanelDockId = Rhino.UI.Panels.PanelDockBar(PanelId);
            }
            catch (Exception)
            {
            }
        }

        #region context menu things

        /// <summary>An interop class that binds the context menu to the instance of this tree.</summary>
        internal partial class PanelContextMenu : ContextMenu
        {
            private static PanelContextMenu instance;
            private ButtonMenuItem deleteAllItem;
            private ButtonMenuItem newPostProcessorItem;
            private ButtonMenuItem editPostProcessorItem;
        }

        #endregion

        #region event handlers

        #region drag and drop support

        /// <summary>Records the press location and adds the clicked item to the selection on right click, without deselecting.</summary>
        private void OnTreeMouseDown(object sender, MouseEventArgs e)
        {
            // Each press resets the drag state. The recorded point is later used to measure drag
            // distance and to check that the pointer stayed on the same row.
            mouseDownPoint = e.Location;
            dragStarted = false;
            if (e.Buttons == MouseButtons.Alternate)
            {
                // A right click adds the row under the pointer to the selection without clearing
                // what is already selected, so the context menu acts on all of them.
                RhinoTrimDocument.Instance.SelectOnly(treeView.GetCellAt(e.Location)?.Item as GridTreeItem);
            }
        }

        /// <summary>Mouse up handler for tree grid view item clicks.</summary>
        /// <param name="sender">the tree grid view</param>
        /// <param name="e">the mouse event args</param>
        private void OnTreeMouseUp(object sender, MouseEventArgs e)
        {
            // removes the point to prevent a drag event
            mouseDownPoint = null;
            // sets the drag condition to false so that a new drag event may occur
            dragStarted = false;
        }

        /// <summary>Mouse move handler for tree grid view item clicks.</summary>
        /// <param name="sender">the tree grid view.</param>
        /// <param name="e">the mouse event args</param>
        private void OnTreeMouseMove(object sender, MouseEventArgs e)
        {
            // abort if already in a drag, or if this is not a drag event
            if (dragStarted || e.Buttons != MouseButtons.Primary || !mouseDownPoint.HasValue || !(mouseDownPoint.Value.Distance(e.Location) >= 4f)) { return; }

            // To get here, the primary button must be held and the pointer must have moved at
            // least 4 units since the press, with no drag already started for this press.
            object item = treeView.GetCellAt(e.Location)?.Item;
            // abort if the item is being edited
            if (item is EditableTreeItem editable && editable.Editing) { return; }
            // Both editable item types are checked, so a drag never starts while a row's text is
            // being edited.
            if (item is EditableTreeItem2 editable2 && editable2.Editing) { return; }
            // abort unless we're clicking and dragging the same tree node
            if (item == null || item != treeView.GetCellAt(mouseDownPoint.Value)?.Item)
            {
                // The pointer left the pressed row, or the press was not on a row. The event is
                // consumed so that no drag starts from another row.
                e.Handled = true;
                return;
            }
            // Every selected item must be of the same kind as the item under the pointer. A mixed
            // selection, such as a tool together with a toolpath, never starts a drag.
            ItemKindFilter filter = new ItemKindFilter();
            filter.FilterText = GetItemKind(item.GetType());
            if (RhinoTrimDocument.Instance.SelectedItems.Any(filter.IsUnmatched))
            {
                e.Handled = true;
                return;
            }
            // create a drag data object
            DataObject dt = new DataObject();
            // first item in data object is used to constrain drops
            dt.SetData(Encoding.UTF8.GetBytes(filter.FilterText), "item_text");
            // second item in data object is a guid collection of what was dragged
            dt.SetData(DocumentResourceFiles.SerializeGuids(RhinoTrimDocument.Instance.SelectedItems.Select<GridTreeItem, Guid>(DelegateCache.PanelTreeDelegates.GetItemId).ToArray()), "item_guids");

            // dragStarted is set only after DoDragDrop returns. Until the next mouse down or mouse
            // up clears it, further moves in the same press do not start a second drag.
            treeView.DoDragDrop(dt, DragEffects.Move);
            dragStarted = true;

            // The event is marked handled, so the tree does not also treat this move as a
            // selection gesture.
            e.Handled = true;
        }
        #endregion
        #region drag and drop event handlers

        /// <summary>this is executed after the drag and drop request is initiated.</summary>
        private void OnTreeDragOver(object sender, DragEventArgs e)
        {
            TreeGridViewDragInfo info = treeView.GetDragInfo(e);
            if (info == null) { return; }
            object target = info.Item;
            // The kind is the "item_text" string written by OnTreeMouseMove. It decides which
            // targets accept the drop.
            byte[] kindData = e.Data.GetData("item_text");
            if (kindData == null) { e.Effects = DragEffects.None; return; }
            string itemKind = Encoding.UTF8.GetString(kindData);
            switch (itemKind)
            {
                case "Toolpath":
                    // A toolpath dropped on a toolpath can only go between rows, not into it. A
                    // folder target is left unrestricted, so a toolpath can also be dropped into
                    // it.
                    if (target is ToolpathCell)
                    {
                        info.RestrictToInsert();
                        // Move is the only effect offered, and it matches the DragEffects.Move
                        // passed to DoDragDrop.
                        e.Effects = DragEffects.Move;
                    }
                    else if (target is ToolpathFolderCell)
                    {
                        e.Effects = DragEffects.Move;
                    }
                    else
                    {
                        e.Effects = DragEffects.None;
                    }
                    break;
                case "Setup":
                    if (target is ToolpathFolderCell)
                    {
                        info.RestrictToInsert();
                        e.Effects = DragEffects.Move;
                    }
                    else if (target is ToolpathCell level && level.Level == 2)
                    {
                        info.RestrictToInsert();
                        e.Effects = DragEffects.Move;
                    }
                    else
                    {
                        e.Effects = DragEffects.None;
                    }
                    break;
                default:
                    // Other kinds can only be reordered among items of their own kind. Here an
                    // unknown target type maps to "", so it matches only an empty kind.
                    if (IsItemOfKind(target, itemKind))
                    {
                        info.RestrictToInsert();
                        e.Effects = DragEffects.Move;
                    }
                    else
                    {
                        e.Effects = DragEffects.None;
                    }
                    break;
            }
        }

        /// <summary>This runs after the mouse click is released during the drag motion, and initiates the reordering on the application model.</summary>
        private void OnTreeDragDrop(object sender, DragEventArgs e)
        {
            TreeGridViewDragInfo info = treeView.GetDragInfo(e);
            if (info == null) { return; }
            GridTreeItem target = info.Item as GridTreeItem;
            byte[] kindData = e.Data.GetData("item_text");
            if (kindData == null) { return; }
            string itemKind = Encoding.UTF8.GetString(kindData);
            // These guids are the whole selection at drag start, not just the row under the
            // pointer.
            Guid[] guids = DocumentResourceFiles.DeserializeGuids(e.Data.GetData("item_guids"));
            switch (itemKind)
            {
                case "Toolpath":
                    if (target is ToolpathFolderCell || target is ToolpathCell)
                    {
                        // Toolpaths use both the insert index and the child index, so they can
                        // move into a folder. Setups below use only the insert index.
                        RhinoTrimDocument.Toolpaths.MoveItems(info.InsertIndex, info.ChildIndex, target, guids);
                    }
                    break;
                case "Setup":
                    if (target is ToolpathFolderCell || target is ToolpathCell)
                    {
                        RhinoTrimDocument.Toolpaths.MoveToolpaths(info.InsertIndex, guids);
                    }
                    break;
                default:
                    // check constraints to set equality
                    if (IsItemOfKind(target, itemKind))
                    {
                        switch (itemKind)
                        {
                            case "Program":
                                RhinoTrimDocument.Programs.MovePrograms(info.InsertIndex, guids);
                                break;
                            case "Tool":
                                RhinoTrimDocument.Tools.MoveTools(info.InsertIndex, guids);
                                break;
                            case "RFrame":
                                RhinoTrimDocument.RFrames.MoveFrames(info.InsertIndex, guids);
                                break;
                            case "Kinematics":
                                RhinoTrimDocument.Machines.MoveMachines(info.InsertIndex, guids);
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>Handler for tree grid view cell double click events. Toggle expansion of a folder node / edit a selected item.</summary>
        /// <param name="sender">the tree grid view.</param>
        /// <param name="e">the mouse event args</param>
        private void OnTreeCellDoubleClick(object sender, GridCellMouseEventArgs e)
        {
            GridTreeItem item = e.Item as GridTreeItem;
            if (item == null) { return; }
            // A double click on an item being edited is left to the editor.
            if (e.Item is EditableTreeItem editable && editable.Editing) { return; }

            if (item is ProgramNode)
            {
                // Each edit command runs only when its enabled flag allows it. Otherwise the
                // double click does nothing.
                if (RhinoTrimDocument.Programs.IsEditProgramEnabled) { RhinoTrimDocument.Programs.EditProgram(); }
                return;
            }
            if (item is ToolpathCell)
            {
                if (RhinoTrimDocument.Toolpaths.IsEditToolpathEnabled) { RhinoTrimDocument.Toolpaths.SimulateToolpath(); }
                return;
            }
            if (item is ToolpathFolderCell folder)
            {
                // Folders toggle instead of editing. The row is then reloaded so that the new
                // expansion state is shown.
                folder.Expanded = !folder.Expanded;
                RefreshItem(folder);
                return;
            }
            if (item is ToolItem)
            {
                if (RhinoTrimDocument.Tools.IsEditToolEnabled) { RhinoTrimDocument.Tools.BeginEditTool(); }
                return;
            }
            if (item is FrameCell)
            {
                if (RhinoTrimDocument.RFrames.IsEditRFrameEnabled) { RhinoTrimDocument.RFrames.EditFrame(); }
                return;
            }
            if (item is MachineCell)
            {
                if (RhinoTrimDocument.Machines.IsEditMachineEnabled) { RhinoTrimDocument.Machines.EditMachine(); }
            }
        }

        /// <summary>Keeps the column and the button bar as wide as the tree.</summary>
        private void OnTreeSizeChanged(object sender, EventArgs e)
        {
            // Keeps the column and the button bar 25 units narrower than the tree. For example, a
            // tree 300 wide gives a column and a button bar 275 wide.
            treeColumn.Width = treeView.Width - 25;
            buttonBarPanel.Width = treeView.Width - 25;
        }

        #endregion event handlers

        #endregion
    }
}
