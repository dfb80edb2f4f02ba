/*
 * Builds the icon strips and right-click menus through which the user acts on the document's
 * programs and toolpaths. Four nested classes follow one lazy single-instance pattern: GetInstance
 * builds the object on its first call and returns that same object afterwards, while ResetInstance
 * always replaces it with a new one. Each of the four constructors sets DataContext to
 * RhinoTrimDocument.Programs or RhinoTrimDocument.Toolpaths as they stand at that moment. It then
 * wires clicks straight to methods on that collection and binds Enabled one-way to the
 * collection's Is...Enabled flags. State therefore flows from the collection into the controls,
 * and commands flow back through the click handlers.
 */
using System;

using Rhino.UI;

using Eto.Forms;
using Eto.Drawing;

using Version = System.Version;
using Newtonsoft.Json;

namespace RhinoTrim.UI.Panels
{
    public partial class RhinoTrimPanel : Panel, IPanel
    {
        internal partial class EmptyContextMenu : ContextMenu
        {
            /// <summary>
            /// The constructor is private, so instances come only from GetInstance or
            /// ResetInstance. Its two items run the same Programs methods as the two icons of
            /// ProgramsPanel.
            /// </summary>
            private EmptyContextMenu()
            {
                this.DataContext = RhinoTrimDocument.Programs;
                this.deleteItem = WidgetFactory.CreateMenuItemWithIconTwo("MenuItemOpenVerb");
                // The handler reads RhinoTrimDocument.Programs at click time, not the DataContext
                // captured above. If the document replaces that object, clicks reach the new one
                // while Enabled keeps following the old one until ResetInstance runs.
                this.deleteItem.Click += (sender, e) => RhinoTrimDocument.Programs.DeleteSelectedPrograms();
                // The binding is typed against PostProcessorNode and is OneWay: Enabled follows
                // IsDeleteProgramsEnabled, and disabling the item never writes back to the flag.
                this.deleteItem.BindDataContext<ButtonMenuItem, PostProcessorNode, bool>((m) => m.Enabled, (v) => v.IsDeleteProgramsEnabled, DualBindingMode.OneWay);
                this.duplicateItem = WidgetFactory.CreateMenuItemWithIconFour("MenuItemRename");
                this.duplicateItem.Click += (sender, e) => RhinoTrimDocument.Programs.DuplicateSelectedPrograms();
                this.duplicateItem.BindDataContext<ButtonMenuItem, PostProcessorNode, bool>((m) => m.Enabled, (v) => v.IsDuplicateProgramsEnabled, DualBindingMode.OneWay);
                this.Items.Add(this.deleteItem);
                this.Items.Add(this.duplicateItem);
            }
            /// <summary>
            /// The first call builds the menu and later calls return that same object, so its
            /// handlers and bindings are attached only once.
            /// </summary>
            internal static EmptyContextMenu GetInstance()
            {
                if (instance is null)
                {
                    instance = new EmptyContextMenu();
                }

                return instance;
            }

            /// <summary>
            /// Builds a new menu even when one exists, which re-reads RhinoTrimDocument.Programs
            /// into DataContext. Code still holding the previous instance keeps the old menu and
            /// its old bindings.
            /// </summary>
            internal static void ResetInstance()
            {
                instance = new EmptyContextMenu();
            }
        }

        /// <summary>
        /// A horizontal strip with delete and duplicate icons for the selected programs, offering
        /// the same two actions as EmptyContextMenu.
        /// </summary>
        internal class ProgramsPanel : Panel
        {
            private static ProgramsPanel instance;
            private ImageView deleteIcon;
            private ImageView duplicateIcon;
            private ProgramsPanel()
            {
                // Icons are 4 less than a panel row, so a row height of 24 gives icons sized 20.
                int rowHeight = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;
                this.DataContext = RhinoTrimDocument.Programs;

                this.deleteIcon = WidgetFactory.IconButton.CreateIconButtonTwo("", () => RhinoTrimDocument.Programs.DeleteSelectedPrograms(), rowHeight);
                this.deleteIcon.BindDataContext<ImageView, PostProcessorNode, bool>((m) => m.Enabled, (v) => v.IsDeleteProgramsEnabled, DualBindingMode.OneWay);

                this.duplicateIcon = WidgetFactory.IconButton.CreateIconButtonThree("", () => RhinoTrimDocument.Programs.DuplicateSelectedPrograms(), rowHeight);
                this.duplicateIcon.BindDataContext<ImageView, PostProcessorNode, bool>((m) => m.Enabled, (v) => v.IsDuplicateProgramsEnabled, DualBindingMode.OneWay);

                // Items appear left to right in the order listed.
                this.Content = new StackLayout
                {
                    Padding = 5,
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items =
                    {
                        this.deleteIcon,
                        this.duplicateIcon,
                        null
                    }
                };
            }
            internal static ProgramsPanel GetInstance()
            {
                if (instance is null)
                {
                    instance = new ProgramsPanel();
                }

                return instance;
            }

            /// <summary>
            /// Replaces the panel unconditionally. The old panel is not removed from any layout
            /// that already holds it, so callers must place the new one themselves.
            /// </summary>
            internal static void ResetInstance()
            {
                instance = new ProgramsPanel();
            }
        }

        /// <summary>
        /// A context menu offering the same six toolpath commands, in the same order, as
        /// ToolpathsPanel.
        /// </summary>
        internal class ToolpathsMenu : ContextMenu
        {
            private static ToolpathsMenu instance;
            private ButtonMenuItem firstItem;
            private ButtonMenuItem secondItem;
            private ButtonMenuItem deleteAllItem;
            private ButtonMenuItem showAllItem;
            private ButtonMenuItem hideAllItem;
            private ButtonMenuItem thirdItem;
            private ToolpathsMenu()
            {
                // Only deleteAll, showAll and hideAll get bindings below. The add, folder and open
                // items get no binding here and keep whatever Enabled state they were created
                // with.
                this.DataContext = RhinoTrimDocument.Toolpaths;
                this.firstItem = WidgetFactory.CreateMenuItemWithIconThree("MenuItemDelete");
                this.firstItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.AddToolpath();
                this.secondItem = WidgetFactory.CreateMenuItemWithIconThree("MenuItemDuplicate");
                this.secondItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.AddFolder();
                this.deleteAllItem = WidgetFactory.CreateMenuItemWithIconTwo("MenuItemDeleteAll");
                this.deleteAllItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.DeleteAllToolpaths();
                // The binding is typed against ToolpathGrid, so the Toolpaths object is read
                // through that type's flags.
                this.deleteAllItem.BindDataContext<ButtonMenuItem, ToolpathGrid, bool>((m) => m.Enabled, (v) => v.IsDeleteAllToolpathsEnabled, DualBindingMode.OneWay);
                this.showAllItem = WidgetFactory.CreateIconMenuItem("MenuItemShowAll", "Separator");
                this.showAllItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.ShowAllToolpaths();
                this.showAllItem.BindDataContext<ButtonMenuItem, ToolpathGrid, bool>((m) => m.Enabled, (v) => v.IsShowAllToolpathsEnabled, DualBindingMode.OneWay);
                this.hideAllItem = WidgetFactory.CreateIconMenuItem("MenuItemHideAll", "Separator");
                this.hideAllItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.HideAllToolpaths();
                this.hideAllItem.BindDataContext<ButtonMenuItem, ToolpathGrid, bool>((m) => m.Enabled, (v) => v.IsHideAllToolpathsEnabled, DualBindingMode.OneWay);
                this.thirdItem = WidgetFactory.CreateMenuItemWithIconSix("MenuItemFlip");
                this.thirdItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.OpenToolpath();
                // The add order differs from the field order: thirdItem goes between deleteAllItem
                // and showAllItem. This matches the icon order in ToolpathsPanel, so the two lists
                // should be changed together.
                this.Items.Add(this.firstItem);
                this.Items.Add(this.secondItem);
                this.Items.Add(this.deleteAllItem);
                this.Items.Add(this.thirdItem);
                this.Items.Add(this.showAllItem);
                this.Items.Add(this.hideAllItem);
            }
            internal static ToolpathsMenu GetInstance()
            {
                if (instance is null)
                {
                    instance = new ToolpathsMenu();
                }

                return instance;
            }

            internal static void ResetInstance()
            {
                instance = new ToolpathsMenu();
            }
        }

        /// <summary>
        /// The icon-bar counterpart of ToolpathsMenu, with the same commands, the same enabled
        /// flags and the same order.
        /// </summary>
        internal class ToolpathsPanel : Panel
        {
            private static ToolpathsPanel instance;
            private ImageView firstIcon;
            private ImageView secondIcon;
            private ImageView deleteAllIcon;
            private ImageView showAllIcon;
            private ImageView hideAllIcon;
            private ImageView thirdIcon;
            private ToolpathsPanel()
            {
                // Uses the same row-height offset as ProgramsPanel, which keeps both strips the
                // same icon size.
                int rowHeight = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;
                this.DataContext = RhinoTrimDocument.Toolpaths;

                // Both add icons come from the same factory method and differ only in the action
                // they run.
                this.firstIcon = WidgetFactory.IconButton.CreateIconButtonOne("", () => RhinoTrimDocument.Toolpaths.AddToolpath(), rowHeight);
                this.secondIcon = WidgetFactory.IconButton.CreateIconButtonOne("", () => RhinoTrimDocument.Toolpaths.AddFolder(), rowHeight);
                
                this.deleteAllIcon = WidgetFactory.IconButton.CreateIconButtonTwo("", () => RhinoTrimDocument.Toolpaths.DeleteAllToolpaths(), rowHeight);
                this.deleteAllIcon.BindDataContext<ImageView, ToolpathGrid, bool>((m) => m.Enabled, (v) => v.IsDeleteAllToolpathsEnabled, DualBindingMode.OneWay);
                
                // Built through the IconButton constructor rather than a factory method. It is
                // still assignable to an ImageView field, so it binds the same way as the other
                // icons.
                this.showAllIcon = new WidgetFactory.IconButton("", "", "", () => RhinoTrimDocument.Toolpaths.ShowAllToolpaths(), rowHeight);
                this.showAllIcon.BindDataContext<ImageView, ToolpathGrid, bool>((m) => m.Enabled, (v) => v.IsShowAllToolpathsEnabled, DualBindingMode.OneWay);
                
                this.hideAllIcon = new WidgetFactory.IconButton("", "", "", () => RhinoTrimDocument.Toolpaths.HideAllToolpaths(), rowHeight);
                this.hideAllIcon.BindDataContext<ImageView, ToolpathGrid, bool>((m) => m.Enabled, (v) => v.IsHideAllToolpathsEnabled, DualBindingMode.OneWay);

                this.thirdIcon = WidgetFactory.IconButton.CreateIconButtonFive("", () => RhinoTrimDocument.Toolpaths.OpenToolpath(), rowHeight);

                // The icons run left to right in the same sequence as ToolpathsMenu's items.
                this.Content = new StackLayout
                {
                    Padding = 5,
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items =
                    {
                        this.firstIcon,
                        this.secondIcon,
                        this.deleteAllIcon,
                        this.thirdIcon,
                        this.showAllIcon,
                        this.hideAllIcon,
                        null
                    }
                };
            }
            internal static ToolpathsPanel GetInstance()
            {
                if (instance is null)
                {
                    instance = new ToolpathsPanel();
                }

                return instance;
            }

            /// <summary>
            /// Like the other ResetInstance methods, it rebuilds from the document's current
            /// Toolpaths object and leaves any previously placed panel untouched.
            /// </summary>
            internal static void ResetInstance()
            {
                instance = new ToolpathsPanel();
            }
        }

        internal partial class ToolpathContextMenu : ContextMenu
        {
            /// <summary>
            /// Static, like the instance fields above, so one menu object is shared process-wide
            /// across every RhinoTrimPanel.
            /// </summary>
            private static ToolpathContextMenu instance;
            private ButtonMenuItem editItem;
            private ButtonMenuItem extraItemTwo;
            private ButtonMenuItem deleteItem;
            private ButtonMenuItem duplicateItem;
            private ButtonMenuItem extraItemFive;
            private ButtonMenuItem exportItem;
            private ButtonMenuItem extraItem;
        }
    }
}
