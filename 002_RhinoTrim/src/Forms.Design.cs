using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;
using RhinoTrim.Models;

internal partial class HoleEditorForm : Form
{
    internal partial class CurveTreePanel : ScrollableSection
    {
        /// <summary>
        /// Builds the panel's controls, binds each to the ProfileToolpathPanel passed in as
        /// DataContext, then arranges them in the layout; the layout step must come last because it
        /// references every control created above.
        /// </summary>
        internal CurveTreePanel(ProfileToolpathPanel cModel) : base(ProfileToolpathPanel.ToolTitle, ProfileToolpathPanel.DialogInstructions)
        {
            // Instance is set before any binding is made, so it already points at this panel while
            // the constructor runs.
            Instance = this;
            this.curveModel = cModel;

            DataContext = cModel;
            // The whole panel is disabled while IsLocked is true; the last two arguments make a
            // null or missing context read as disabled rather than enabled.
            this.BindDataContext(ctl => ctl.Enabled, Binding.Property((ToolpathForm d) => d.IsLocked).Convert((bool b) => !b), DualBindingMode.OneWay, false, false);

            // A height of -1 leaves the height to the layout while fixing the width at 365.
            this.Size = new Size(365, -1);


            nameColumn = new GridColumn
            {
                AutoSize = true,
                Editable = true,
                Resizable = false,
                Sortable = false,
                DataCell = new CustomCell
                {
                    CreateCell = (CellEventArgs args) =>
                    {
                        // Each row is drawn by CurveCell, so the column shows whatever that method
                        // builds for the item.
                        return CurveCell(args);
                    }
                },
                Width = -1
            };

            // The grid's own AllowDrop stays false; dragging is driven by the mouse and drag
            // handlers attached below.
            treeGrid = new TreeGridView()
            {
                AllowDrop = false,
                AllowEmptySelection = true,
                AllowMultipleSelection = true,
                DataStore = cModel.CurvesRootNode,
                ShowHeader = false,
                Size = new Size(300, 275),
                RowHeight = cModel.CurvesTreeRowHeight
            };
            treeGrid.Columns.Add(nameColumn);
            treeGrid.SizeChanged += OnTreeSizeChanged;

            // The single-selection binding casts between ITreeGridItem and CurveTreeItem in both
            // directions; a node of any other type in the data store would make the cast throw.
            treeGrid.BindDataContext(ctl => ctl.SelectedItem, Binding.Property((ProfileToolpathPanel d) => d.SelectedCurveNode).Convert((ProfileToolpathPanel.CurveTreeItem item) => (ITreeGridItem)item, (ITreeGridItem item) => (ProfileToolpathPanel.CurveTreeItem)item), DualBindingMode.TwoWay, null, null);
            // Selected items are converted to a CurveTreeItem array on the way back, so every
            // selected row must be a CurveTreeItem.
            treeGrid.BindDataContext(ctl => ctl.SelectedItems, Binding.Property((ProfileToolpathPanel d) => d.SelectedCurveNodes).Convert((ProfileToolpathPanel.CurveTreeItem[] items) => (IEnumerable<object>)items, (IEnumerable<object> items) => items.Select(i => (ProfileToolpathPanel.CurveTreeItem)i).ToArray()), DualBindingMode.TwoWay, null, null);
            treeGrid.BindDataContext(ctl => ctl.ContextMenu, (ProfileToolpathPanel d) => d.ContextMenu, DualBindingMode.TwoWay, null, null);

            // Selection changes go straight to the model as well as through the bindings above.
            treeGrid.SelectionChanged += cModel.OnCurvesSelectionChanged;
            treeGrid.MouseDown += OnTreeMouseDown;
            treeGrid.MouseMove += OnTreeMouseMove;
            treeGrid.MouseUp += OnTreeMouseUp;
            treeGrid.DragOver += OnTreeDragOver;
            treeGrid.DragDrop += OnTreeDragDrop;

            // objectOptions uses ColumnWidthOffset as its height and treeOptions as its width: one
            // bar sits above the tree, the other beside it.
            objectOptions = new Panel
            {
                Padding = 2,
                Height = ColumnWidthOffset
            };
            objectOptions.BindDataContext(ctl => ctl.Content, (ProfileToolpathPanel d) => d.ItemButtonBarContent, DualBindingMode.OneWay, null, null);

            treeOptions = new Panel
            {
                Padding = 2,
                Width = ColumnWidthOffset
            };
            treeOptions.BindDataContext(ctl => ctl.Content, (ProfileToolpathPanel d) => d.TreeButtonBarContent, DualBindingMode.OneWay, null, null);

            driveCenterOfTool = WidgetFactory.CreateCheckBox();
            driveCenterOfTool.BindDataContext(ctl => ctl.Checked, (ProfileToolpathPanel d) => (bool?)d.DriveCenterOfTool, DualBindingMode.TwoWay);
            specifyCurveSide = WidgetFactory.CreateCheckBox(dm.SpecifyTrimCurveSideText);
            specifyCurveSide.BindDataContext(ctl => ctl.Checked, (ProfileToolpathPanel d) => (bool?)d.SpecifyCurveSide, DualBindingMode.TwoWay);
            // When IsSpecifySideEnabled is false, or no context is set, the checkbox is disabled.
            specifyCurveSide.BindDataContext(ctl => ctl.Enabled, (ProfileToolpathPanel d) => d.IsSpecifySideEnabled, DualBindingMode.TwoWay, false, false);

            cCurveSide = WidgetFactory.CreateRadioList(Eto.Forms.Orientation.Horizontal);
            cCurveSide.Items.Add(WidgetFactory.CreateListItem(dm.SideLeftText, dm.SideLeftText));
            cCurveSide.Items.Add(WidgetFactory.CreateListItem(dm.SideRightText, dm.SideRightText));
            // Side maps to the radio index by its enum value, so item order must match: Left is 0,
            // Right is 1. An unset context falls back to index 0.
            cCurveSide.SelectedIndexBinding.BindDataContext(Binding.Property((ProfileToolpathPanel d) => d.Side).Convert((CurveSide side) => (int)side, (int id) => (CurveSide)id), DualBindingMode.TwoWay, 0, 0);
            cCurveSide.BindDataContext(ctl => ctl.Enabled, (ProfileToolpathPanel d) => d.IsSideListEnabled, DualBindingMode.TwoWay, false, false);

            specifyClosedCurveSide = WidgetFactory.CreateCheckBox(dm.SpecifyClosedCurveSideText);
            specifyClosedCurveSide.BindDataContext(ctl => ctl.Checked, (ProfileToolpathPanel d) => (bool?)d.SpecifyClosedCurveSide, DualBindingMode.TwoWay);
            specifyClosedCurveSide.BindDataContext(ctl => ctl.Enabled, (ProfileToolpathPanel d) => d.IsSpecifyClosedSideEnabled, DualBindingMode.TwoWay, false, false);

            cClosedCurveSide = WidgetFactory.CreateRadioList(Eto.Forms.Orientation.Horizontal);
            cClosedCurveSide.Items.Add(WidgetFactory.CreateListItem(dm.ClosedSideOutSideText, dm.ClosedSideOutSideText));
            cClosedCurveSide.Items.Add(WidgetFactory.CreateListItem(dm.ClosedSideInSideText, dm.ClosedSideInSideText));
            // The same index mapping applies here: outside is 0 and inside is 1, matching the
            // order the items were added.
            cClosedCurveSide.SelectedIndexBinding.BindDataContext(Binding.Property((ProfileToolpathPanel d) => d.ClosedSide).Convert((ClosedCurveSide side) => (int)side, (int id) => (ClosedCurveSide)id), DualBindingMode.TwoWay, 0, 0);
            cClosedCurveSide.BindDataContext(ctl => ctl.Enabled, (ProfileToolpathPanel d) => d.IsClosedSideListEnabled, DualBindingMode.TwoWay, false, false);

            cBestPointAsStart = WidgetFactory.CreateCheckBox(dm.StartAtBestPointText);
            // This checkbox, labelled for the start point, is bound to
            // EnforceCutDirectionEveryPass.
            cBestPointAsStart.CheckedBinding.BindDataContext((ProfileToolpathPanel d) => (bool?)d.EnforceCutDirectionEveryPass, DualBindingMode.TwoWay);
            // Uses an exact type match, so a subclass of FiveAxisProfileViewModel keeps the
            // checkbox enabled. The value is set once and not re-evaluated.
            cBestPointAsStart.Enabled = (cModel.GetType() != typeof(FiveAxisProfileViewModel));

            tabWidth = WidgetFactory.CreateDecimalInput(true, false);
            tabWidth.ValueBinding.BindDataContext((ProfileToolpathPanel d) => d.TabLength, DualBindingMode.TwoWay);
            tabHeight = WidgetFactory.CreateDecimalInput(true, false);
            tabHeight.ValueBinding.BindDataContext((ProfileToolpathPanel d) => d.TabHeight, DualBindingMode.TwoWay);

            objectsPanel = new GroupBox {
                Text = dm.Object2DSectionText
            };
            // Side options are disabled while DriveCenterOfTool is checked, since the tool centre
            // follows the curve and no side applies.
            objectsPanel.BindDataContext(ctl => ctl.Enabled, Binding.Property((ProfileToolpathPanel d) => d.DriveCenterOfTool).Convert((bool b) => !b), DualBindingMode.OneWay, false, false);

            specifyClosedCurveSidePanel = new GroupBox
            {
                Text = dm.SpecifyCurveSideText,
            };
            // The tab size group is enabled only when AreTabsEnabled is true.
            specifyClosedCurveSidePanel.BindDataContext(ctl => ctl.Enabled, (ProfileToolpathPanel d) => d.AreTabsEnabled, DualBindingMode.OneWay, false, false);

            objectsPanel.Content = new TableLayout()
            {
                Spacing = new Size(2, 2),
                Padding = 5,
                Rows = {
                    specifyCurveSide,
                    cCurveSide,
                    specifyClosedCurveSide,
                    cClosedCurveSide,
                    cBestPointAsStart
                }
            };

            specifyClosedCurveSidePanel.Content = new TableLayout
            {
                Spacing = new Size(2, 2),
                Padding = 5,
                Rows = {
                    new TableRow(dm.DimensionHeightText, tabHeight),
                    new TableRow(dm.DimensionWidthText, tabWidth)
                }
            };
            Content = new TableLayout
            {
                Padding = 5,
                Spacing = new Size(5, 5),
                Rows = {
                    {
                        objectOptions
                    },
                    {
                        new TableRow {
                        // Only the tree row scales vertically, so extra dialog height goes to the
                        // tree and not to the option groups.
                        ScaleHeight = true, Cells = { new StackLayout { Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Stretch, Spacing = 5,
                                    Items = { treeOptions, treeGrid } } }
                        }
                    },
                    new StackLayout { Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Center, Spacing = 5,
                Items = { dm.ObjectsText, driveCenterOfTool, null } },
                    { 
                        new TableLayout {
                            // Both groups are auto-sized, so they sit side by side at their
                            // natural widths.
                            Spacing = new Size(5, 5),
                                Rows = {
                                   { new TableRow((TableCell)TableLayout.AutoSized(objectsPanel), (TableCell)TableLayout.AutoSized(specifyClosedCurveSidePanel)) }
                                }
                            }
                        }
                }
            };
        }
    }
}
