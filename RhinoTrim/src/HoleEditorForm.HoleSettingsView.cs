/*
 * Builds a scrollable settings section for a drilling toolpath's holes: a tree grid of holes with
 * two button bars, and a group of override controls for axis, depth and diameter. Almost every
 * control is bound to the ToolpathHoleForm passed in, so the model supplies grid contents,
 * selection, context menu, button bar contents and enabled states, and two-way bindings write
 * selection and user edits back to it. Grid mouse and drag events and the two buttons go to
 * handler methods of this class, while selection changes also trigger a view redraw.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;

internal partial class HoleEditorForm : Form
{
    internal partial class HoleSettingsView : ScrollableSection
    {
        internal HoleSettingsView(ToolpathHoleForm holeModel)
        : base(StringTable.Get(5220),
               StringTable.Get(5218))
        {
            Instance = this;
            this.holeModel = holeModel;
            // DataContext is set before the bindings below, and every BindDataContext call
            // resolves its lambda against holeModel, which child controls inherit through this
            // section.
            DataContext = this.holeModel;

            // Locks the whole section while the model reports IsLocked, with Negate turning
            // IsLocked true into Enabled false. Because this is one-way, the view never changes
            // the lock.
            this.BindDataContext(view => view.Enabled,
                                 Binding.Property((ToolpathForm dm) => dm.IsLocked)
                                        .Convert(DelegateCache.HoleGridDelegates.Negate),
                                 DualBindingMode.OneWay);

            // A height of -1 leaves the height to the layout, so only the width is fixed at 365.
            this.Size     = new Size(365, -1);
            // Both bars are ScrollbarWidth thick (a height here and a width for the tree bar), and
            // their content is bound one-way, so the model can replace the buttons shown without
            // the view rebuilding anything.
            this.itemButtonBar = new Panel {Padding = 2, Height = ScrollbarWidth};
            this.itemButtonBar.BindDataContext(panel => panel.Content, (ToolpathHoleForm dm) => dm.ItemButtonBarContent,
                                           DualBindingMode.OneWay);
            this.treeButtonBar = new Panel {Padding = 2, Width = ScrollbarWidth};
            this.treeButtonBar.BindDataContext(panel => panel.Content, (ToolpathHoleForm dm) => dm.TreeButtonBarContent,
                                             DualBindingMode.OneWay);
            // The grid's only column, which is not sortable or resizable. Cells are built by
            // CreateCellControl rather than a plain text cell, and the column is editable.
            this.nameColumn = new GridColumn
            {
                AutoSize  = true,
                Editable  = true,
                Resizable = false,
                Sortable  = false,
                DataCell  = new CustomCell {CreateCell = DelegateCache.HoleGridDelegates.CreateCellControl}
            };

            // DataStore is the model's RootNode, so the tree mirrors the model's node hierarchy.
            // Multiple selection and an empty selection are both allowed.
            this.holeGrid = new TreeGridView
            {
                AllowEmptySelection = true, AllowMultipleSelection = true,
                DataStore = holeModel.RootNode,
                ShowHeader = false,
                Size       = new Size(300, 275),
                RowHeight = 24
            };
            this.holeGrid.Columns.Add(this.nameColumn);
            this.holeGrid.SizeChanged += OnGridSizeChanged;
            // Two-way selection sync: AsTreeItem maps the model's SelectedHole to a grid item for
            // display, and AsHoleItem maps a grid item the user picks back to a hole.
            this.holeGrid.BindDataContext(tgv => tgv.SelectedItem,
                                          Binding.Property((ToolpathHoleForm dm) => dm.SelectedHole)
                                                 .Convert(DelegateCache.HoleGridDelegates.AsTreeItem,
                                                          DelegateCache.HoleGridDelegates.AsHoleItem),
                                          DualBindingMode.TwoWay);
            // Multi-selection uses the same pattern: AsObjects turns SelectedHoles into grid
            // items, and ToHoleArray converts the grid's selection back into an array for the
            // model.
            this.holeGrid.BindDataContext(tgv => tgv.SelectedItems,
                                          Binding.Property((ToolpathHoleForm dm) => dm.SelectedHoles)
                                                 .Convert(DelegateCache.HoleGridDelegates.AsObjects,
                                                          DelegateCache.HoleGridDelegates.ToHoleArray),
                                          DualBindingMode.TwoWay);
            this.holeGrid.BindDataContext(tgv => tgv.ContextMenu, (ToolpathHoleForm dm) => dm.ContextMenu,
                                          DualBindingMode.OneWay);
            // Redraws on every selection change, so the displayed hole highlight follows the grid.
            this.holeGrid.SelectedItemsChanged += DelegateCache.HoleGridDelegates.RedrawViews;
            // Press, move and release are handled together, and DragOver and DragDrop complete the
            // drag handling inside the tree.
            this.holeGrid.MouseDown            += OnTreeMouseDown;
            this.holeGrid.MouseMove            += OnTreeMouseMove;
            this.holeGrid.MouseUp              += OnTreeMouseUp;
            this.holeGrid.DragOver             += OnTreeDragOver;
            this.holeGrid.DragDrop             += OnTreeDragDrop;

            this.pickHolesButton = WidgetFactory.CreateButton(StringTable.Get(5238));
            this.pickHolesButton.Click += OnPickHolesClicked;
            this.clearAllHolesButton = WidgetFactory.CreateButton(StringTable.Get(5133));
            this.clearAllHolesButton.Click += OnClearAllHolesClicked;

            this.singleHoleDepthCheck = WidgetFactory.CreateCheckBox();
            // CheckBox.Checked is a nullable bool, hence the cast; two-way binding lets the box
            // both show and set UseSingleHoleDepth.
            this.singleHoleDepthCheck.BindDataContext(cb => cb.Checked, (ToolpathHoleForm dm) => (bool?) dm.UseSingleHoleDepth,
                                                 DualBindingMode.TwoWay);
            this.singleHoleAxisCheck = WidgetFactory.CreateCheckBox();
            this.singleHoleAxisCheck.BindDataContext(cb => cb.Checked, (ToolpathHoleForm dm) => (bool?) dm.UseSingleHoleAxis,
                                              DualBindingMode.TwoWay);
            // The axis override checkbox can be switched off independently of its checked state
            // through IsUseSingleHoleAxisEnabled.
            this.singleHoleAxisCheck.BindDataContext(cb => cb.Enabled, (ToolpathHoleForm dm) => dm.IsUseSingleHoleAxisEnabled,
                                              DualBindingMode.OneWay);
            this.singleHoleDiameterCheck = WidgetFactory.CreateCheckBox();
            this.singleHoleDiameterCheck.BindDataContext(cb => cb.Checked, (ToolpathHoleForm dm) => (bool?) dm.UseSingleHoleDiameter,
                                               DualBindingMode.TwoWay);

            // The depth field is editable only while UseSingleHoleDepth is true, so ticking the
            // depth checkbox is what unlocks this value.
            this.holeDepthBox = WidgetFactory.CreateDecimalInput(true, false);
            this.holeDepthBox.ValueBinding.BindDataContext((ToolpathHoleForm dm) => dm.HoleDepth, DualBindingMode.TwoWay);
            this.holeDepthBox.BindDataContext(ndt => ndt.Enabled,
                                          Binding.Property((ToolpathHoleForm dm) => dm.UseSingleHoleDepth),
                                          DualBindingMode.OneWay);
            // Same pairing as depth: the diameter field is enabled only while
            // UseSingleHoleDiameter is true.
            this.holeDiameterBox = WidgetFactory.CreateDecimalInput(true, false);
            this.holeDiameterBox.ValueBinding.BindDataContext((ToolpathHoleForm dm) => dm.HoleDiameter, DualBindingMode.TwoWay);
            this.holeDiameterBox.BindDataContext(ndt => ndt.Enabled,
                                                Binding.Property((ToolpathHoleForm dm) => dm.UseSingleHoleDiameter),
                                                DualBindingMode.OneWay);

            this.holeAxisLabel = new Label();
            // The axis is shown as text produced by FormatVector from the model's HoleAxis vector.
            this.holeAxisLabel.TextBinding.BindDataContext(Binding.Property((ToolpathHoleForm dm) => dm.HoleAxis)
                                                                .Convert(DelegateCache.HoleGridDelegates.FormatVector),
                                                         DualBindingMode.TwoWay);
            this.holeAxisLabel.BindDataContext(ctrl => ctrl.Enabled, (ToolpathHoleForm dm) => dm.UseSingleHoleAxis,
                                             DualBindingMode.OneWay);
            // This assignment replaces the value the binding just set, so the label starts enabled
            // only for a MultiAxisDrillingToolpath. The binding writes Enabled again when
            // UseSingleHoleAxis next changes.
            this.holeAxisLabel.Enabled = holeModel.Host.Toolpath is MultiAxisDrillingToolpath;

            // The icon button calls PickHoleAxis. Its enabled state follows IsDrawHoleAxisEnabled.
            this.pickHoleAxisButton = WidgetFactory.IconButton.CreateIconButtonSeven(StringTable.Get(5131), PickHoleAxis, 24);
            this.pickHoleAxisButton.BindDataContext(iv => iv.Enabled, (ToolpathHoleForm dm) => dm.IsDrawHoleAxisEnabled,
                                              DualBindingMode.OneWay);

            // Three rows: the item button bar on top, a middle row with ScaleHeight that takes any
            // extra height for the tree, and an auto-sized group box whose rows pair a label text
            // with each override control.
            Content = new TableLayout
                      {
                          Padding = 5, Spacing = new Size(5, 5),
                          Rows =
                                 {
                                     new TableRow(this.itemButtonBar),
                                     new TableRow
                                     {
                                         ScaleHeight = true,
                                         Cells =
                                         {
                                             new StackLayout
                                             {
                                                 // Horizontal stack with stretched alignment, so the
                                                 // tree button bar runs the full height of the grid
                                                 // beside it.
                                                 Orientation              = Orientation.Horizontal,
                                                 VerticalContentAlignment = VerticalAlignment.Stretch,
                                                 Spacing = 5,
                                                 Items =
                                                 {
                                                     this.treeButtonBar, this.holeGrid
                                                 }
                                             }
                                         }
                                     },
                                     TableLayout.AutoSized(new GroupBox
                                     {
                                         Padding = 5,
                                         Text    = StringTable.Get(5149),
                                         Content = new TableLayout
                                         {
                                             Spacing = new Size(2, 2),
                                             Rows =
                                             {
                                                 new TableRow(StringTable.Get(5162),
                                                              this.singleHoleAxisCheck),
                                                 TableLayout.AutoSized(new StackLayout
                                                 {
                                                     Orientation =
                                                         Orientation.Horizontal,
                                                     VerticalContentAlignment =
                                                         VerticalAlignment.Center,
                                                     Spacing = 2,
                                                     Items =
                                                     {
                                                         StringTable.Get(5172), this.holeAxisLabel, this.pickHoleAxisButton
                                                     }
                                                 }),
                                                 new TableRow(StringTable.Get(5171), this.singleHoleDepthCheck),
                                                 new TableRow(StringTable.Get(5342), this.holeDepthBox),
                                                 new TableRow(StringTable.Get(5334), this.singleHoleDiameterCheck),
                                                 new TableRow(StringTable.Get(5372), this.holeDiameterBox)
                                             }
                                         }
                                     })
                                 }
                      };
        }
    }
}
