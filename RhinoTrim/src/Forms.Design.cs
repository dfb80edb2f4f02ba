/*
 * Builds the curve section of a hole editor form: a tree of curve items with two button bars, and
 * options for curve side, closed-curve side, cut direction and tab size. The constructor creates
 * each control, binds it to the ProfileToolpathPanel model it is given, and then arranges
 * everything in nested tables. Nearly all state lives in the model, including the selection, the
 * side choices, the tab dimensions and which controls are enabled, and it reaches the controls
 * through one-way or two-way bindings. The nested dm class supplies the label strings.
 */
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
        /// The section's title and instructions come from static members of ProfileToolpathPanel,
        /// so they are not specific to the model instance passed in.
        /// </summary>
        internal CurveTreePanel(ProfileToolpathPanel cModel) : base(ProfileToolpathPanel.ToolTitle, ProfileToolpathPanel.DialogInstructions)
        {
            // Instance is set to this panel before any control is built.
            Instance = this;
            this.curveModel = cModel;

            // DataContext is set before the bindings below, so each of them, including those on
            // child controls once they sit in Content, resolves against cModel.
            DataContext = cModel;
            // The whole panel is disabled while IsLocked is true; the two false arguments are the
            // fallback values the binding uses.
            this.BindDataContext(ctl => ctl.Enabled, Binding.Property((ToolpathForm d) => d.IsLocked).Convert((bool b) => !b), DualBindingMode.OneWay, false, false);

            // Only the width is fixed at 365; the -1 height lets Eto size the height from the
            // content.
            this.Size = new Size(365, -1);


            // AutoSize with Width -1 lets the single column follow its content; the header is
            // hidden on the grid, so no title is needed.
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
                        // Each row is drawn by its item's CreateCellControl, so the column shows
                        // whatever that method builds for the item.
                        return (args.Item as ProfileToolpathPanel.CurveTreeItem)?.CreateCellControl(args);
                    }
                },
                Width = -1
            };

            // The rows come straight from the model's CurvesRootNode, and RowHeight is also taken
            // from the model so it fits the controls each item builds.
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
            // Size changes go to the panel's own handler.
            treeGrid.SizeChanged += OnTreeSizeChanged;

            // The model holds CurveTreeItem while the grid uses ITreeGridItem, so each direction
            // casts; the reverse cast expects every selected row to be a CurveTreeItem.
            treeGrid.BindDataContext(ctl => ctl.SelectedItem, Binding.Property((ProfileToolpathPanel d) => d.SelectedCurveNode).Convert((ProfileToolpathPanel.CurveTreeItem item) => (ITreeGridItem)item, (ITreeGridItem item) => (ProfileToolpathPanel.CurveTreeItem)item), DualBindingMode.TwoWay, null, null);
            // Going back to the model, the selected rows are cast one by one and copied into a new
            // CurveTreeItem array.
            treeGrid.BindDataContext(ctl => ctl.SelectedItems, Binding.Property((ProfileToolpathPanel d) => d.SelectedCurveNodes).Convert((ProfileToolpathPanel.CurveTreeItem[] items) => (IEnumerable<object>)items, (IEnumerable<object> items) => items.Select(i => (ProfileToolpathPanel.CurveTreeItem)i).ToArray()), DualBindingMode.TwoWay, null, null);
            treeGrid.BindDataContext(ctl => ctl.ContextMenu, (ProfileToolpathPanel d) => d.ContextMenu, DualBindingMode.TwoWay, null, null);

            // Selection changes go straight to the model's handler, while the mouse and drag
            // events below go to the panel's own handlers.
            treeGrid.SelectionChanged += cModel.OnCurvesSelectionChanged;
            treeGrid.MouseDown += OnTreeMouseDown;
            treeGrid.MouseMove += OnTreeMouseMove;
            treeGrid.MouseUp += OnTreeMouseUp;
            treeGrid.DragOver += OnTreeDragOver;
            treeGrid.DragDrop += OnTreeDragDrop;

            // itemButtonBar uses ColumnWidthOffset as its height and treeButtonBar as its width: one
            // bar sits above the tree, the other beside it.
            itemButtonBar = new Panel
            {
                Padding = 2,
                Height = ColumnWidthOffset
            };
            // Both bars take their content from the model one-way, so the model decides which
            // buttons appear.
            itemButtonBar.BindDataContext(ctl => ctl.Content, (ProfileToolpathPanel d) => d.ItemButtonBarContent, DualBindingMode.OneWay, null, null);

            treeButtonBar = new Panel
            {
                Padding = 2,
                Width = ColumnWidthOffset
            };
            treeButtonBar.BindDataContext(ctl => ctl.Content, (ProfileToolpathPanel d) => d.TreeButtonBarContent, DualBindingMode.OneWay, null, null);

            // This check box is created without text; its label is the ObjectsText entry placed
            // beside it in the layout.
            driveCenterOfToolCheck = WidgetFactory.CreateCheckBox();
            driveCenterOfToolCheck.BindDataContext(ctl => ctl.Checked, (ProfileToolpathPanel d) => (bool?)d.DriveCenterOfTool, DualBindingMode.TwoWay);
            specifyCurveSideCheck = WidgetFactory.CreateCheckBox(dm.SpecifyTrimCurveSideText);
            specifyCurveSideCheck.BindDataContext(ctl => ctl.Checked, (ProfileToolpathPanel d) => (bool?)d.SpecifyCurveSide, DualBindingMode.TwoWay);
            // Whether side can be specified is also decided by the model, with false used as the
            // fallback.
            specifyCurveSideCheck.BindDataContext(ctl => ctl.Enabled, (ProfileToolpathPanel d) => d.IsSpecifySideEnabled, DualBindingMode.TwoWay, false, false);

            sideList = WidgetFactory.CreateRadioList(Eto.Forms.Orientation.Horizontal);
            sideList.Items.Add(WidgetFactory.CreateListItem(dm.SideLeftText, dm.SideLeftText));
            sideList.Items.Add(WidgetFactory.CreateListItem(dm.SideRightText, dm.SideRightText));
            // The selected index is the enum's numeric value cast in both directions, so the item
            // order must match those values: index 1 maps to (CurveSide)1, and 0 is the fallback.
            sideList.SelectedIndexBinding.BindDataContext(Binding.Property((ProfileToolpathPanel d) => d.Side).Convert((CurveSide side) => (int)side, (int id) => (CurveSide)id), DualBindingMode.TwoWay, 0, 0);
            sideList.BindDataContext(ctl => ctl.Enabled, (ProfileToolpathPanel d) => d.IsSideListEnabled, DualBindingMode.TwoWay, false, false);

            specifyClosedCurveSideCheck = WidgetFactory.CreateCheckBox(dm.SpecifyClosedCurveSideText);
            specifyClosedCurveSideCheck.BindDataContext(ctl => ctl.Checked, (ProfileToolpathPanel d) => (bool?)d.SpecifyClosedCurveSide, DualBindingMode.TwoWay);
            specifyClosedCurveSideCheck.BindDataContext(ctl => ctl.Enabled, (ProfileToolpathPanel d) => d.IsSpecifyClosedSideEnabled, DualBindingMode.TwoWay, false, false);

            closedSideList = WidgetFactory.CreateRadioList(Eto.Forms.Orientation.Horizontal);
            closedSideList.Items.Add(WidgetFactory.CreateListItem(dm.ClosedSideOutSideText, dm.ClosedSideOutSideText));
            closedSideList.Items.Add(WidgetFactory.CreateListItem(dm.ClosedSideInSideText, dm.ClosedSideInSideText));
            // Same scheme as the side list: index and ClosedCurveSide value are cast to each
            // other.
            closedSideList.SelectedIndexBinding.BindDataContext(Binding.Property((ProfileToolpathPanel d) => d.ClosedSide).Convert((ClosedCurveSide side) => (int)side, (int id) => (ClosedCurveSide)id), DualBindingMode.TwoWay, 0, 0);
            closedSideList.BindDataContext(ctl => ctl.Enabled, (ProfileToolpathPanel d) => d.IsClosedSideListEnabled, DualBindingMode.TwoWay, false, false);

            enforceCutDirectionCheck = WidgetFactory.CreateCheckBox(dm.StartAtBestPointText);
            enforceCutDirectionCheck.CheckedBinding.BindDataContext((ProfileToolpathPanel d) => (bool?)d.EnforceCutDirectionEveryPass, DualBindingMode.TwoWay);
            // Set once and not bound, so it will not change later; it is false only when the
            // model's runtime type is exactly FiveAxisProfileViewModel, and a subclass of that
            // type would leave it enabled.
            enforceCutDirectionCheck.Enabled = (cModel.GetType() != typeof(FiveAxisProfileViewModel));

            tabLengthBox = WidgetFactory.CreateDecimalInput(true, false);
            // Tab length and height are both bound two-way to the model through each input's
            // ValueBinding.
            tabLengthBox.ValueBinding.BindDataContext((ProfileToolpathPanel d) => d.TabLength, DualBindingMode.TwoWay);
            tabHeightBox = WidgetFactory.CreateDecimalInput(true, false);
            tabHeightBox.ValueBinding.BindDataContext((ProfileToolpathPanel d) => d.TabHeight, DualBindingMode.TwoWay);

            sideOptionsGroup = new GroupBox {
                Text = dm.Object2DSectionText
            };
            // The side options are enabled only while DriveCenterOfTool is false, so checking that
            // box disables the whole group.
            sideOptionsGroup.BindDataContext(ctl => ctl.Enabled, Binding.Property((ProfileToolpathPanel d) => d.DriveCenterOfTool).Convert((bool b) => !b), DualBindingMode.OneWay, false, false);

            tabSizeGroup = new GroupBox
            {
                Text = dm.SpecifyCurveSideText,
            };
            // The tab size group follows AreTabsEnabled one-way.
            tabSizeGroup.BindDataContext(ctl => ctl.Enabled, (ProfileToolpathPanel d) => d.AreTabsEnabled, DualBindingMode.OneWay, false, false);

            sideOptionsGroup.Content = new TableLayout()
            {
                Spacing = new Size(2, 2),
                Padding = 5,
                Rows = {
                    specifyCurveSideCheck,
                    sideList,
                    specifyClosedCurveSideCheck,
                    closedSideList,
                    enforceCutDirectionCheck
                }
            };

            tabSizeGroup.Content = new TableLayout
            {
                Spacing = new Size(2, 2),
                Padding = 5,
                Rows = {
                    new TableRow(dm.DimensionHeightText, tabHeightBox),
                    new TableRow(dm.DimensionWidthText, tabLengthBox)
                }
            };
            // Rows from top to bottom: the item button bar, the tree with its side button bar, the
            // ObjectsText label with the drive-center check box, and the two option groups.
            Content = new TableLayout
            {
                Padding = 5,
                Spacing = new Size(5, 5),
                Rows = {
                    {
                        itemButtonBar
                    },
                    {
                        new TableRow {
                        // ScaleHeight makes this row take any extra vertical space, so resizing
                        // the section grows the tree rather than the option rows.
                        ScaleHeight = true, Cells = { new StackLayout { Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Stretch, Spacing = 5,
                                    Items = { treeButtonBar, treeGrid } } }
                        }
                    },
                    new StackLayout { Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Center, Spacing = 5,
                Items = { dm.ObjectsText, driveCenterOfToolCheck, null } },
                    { 
                        new TableLayout {
                            // A nested table puts the two groups side by side in one row, each
                            // AutoSized so it keeps its natural size instead of stretching.
                            Spacing = new Size(5, 5),
                                Rows = {
                                   { new TableRow((TableCell)TableLayout.AutoSized(sideOptionsGroup), (TableCell)TableLayout.AutoSized(tabSizeGroup)) }
                                }
                            }
                        }
                }
            };
        }

        /// <summary>
        /// Labels of this section. Like the other resource holders, each reads as its own name.
        /// </summary>
        static class dm
        {
            /// <summary>
            /// nameof gives the property's own identifier, so SideLeftText returns "SideLeftText";
            /// the list items use that same string for both their text and their key.
            /// </summary>
            internal static string SpecifyTrimCurveSideText => nameof(SpecifyTrimCurveSideText);
            internal static string SideLeftText => nameof(SideLeftText);
            internal static string SideRightText => nameof(SideRightText);
            internal static string SpecifyClosedCurveSideText => nameof(SpecifyClosedCurveSideText);
            internal static string ClosedSideOutSideText => nameof(ClosedSideOutSideText);
            internal static string ClosedSideInSideText => nameof(ClosedSideInSideText);
            internal static string StartAtBestPointText => nameof(StartAtBestPointText);
            internal static string Object2DSectionText => nameof(Object2DSectionText);
            internal static string SpecifyCurveSideText => nameof(SpecifyCurveSideText);
            internal static string DimensionHeightText => nameof(DimensionHeightText);
            internal static string DimensionWidthText => nameof(DimensionWidthText);
            internal static string ObjectsText => nameof(ObjectsText);
        }
    }
}
