/*
 * Builds the controls for the tool list: two context menus and two horizontal icon toolbars. One
 * menu and one toolbar offer the list-wide commands (new, delete all, import), and the other pair
 * offers the commands for selected tools (edit, delete, duplicate, export). Each widget sets its
 * DataContext to RhinoTrimDocument.Tools once, in its constructor, and binds each item's Enabled
 * flag to a ToolGroup property. Click handlers, by contrast, read RhinoTrimDocument.Tools again
 * every time they run. Every class keeps one shared instance behind GetInstance, and ResetInstance
 * replaces that instance with a freshly built one.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;

namespace RhinoTrim.UI.Panels
{
    public partial class RhinoTrimPanel : Panel, IPanel
    {
        #region Context Menus
        // Context menu for workflow tools
        internal partial class EmptyContextMenu2 : ContextMenu
        {
            /// <summary>
            /// The constructor adds the items in the order New, Delete All, Import, and the menu
            /// shows them in that order.
            /// </summary>
            private EmptyContextMenu2()
            {
                // DataContext holds the Tools object that exists at construction time. The Enabled
                // bindings keep following that object even if RhinoTrimDocument.Tools later refers
                // to another one, until ResetInstance builds a new menu.
                DataContext = RhinoTrimDocument.Tools;

                itemOne = WidgetFactory.CreateMenuItemWithIconThree("New Tool");
                itemOne.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsNewToolEnabled);
                itemOne.Click += (sender, e) => RhinoTrimDocument.Tools.AddNewTool();
                deleteAllMenuItem = WidgetFactory.CreateMenuItemWithIconTwo("Delete All Tools?");
                deleteAllMenuItem.Click += (sender, e) => RhinoTrimDocument.Tools.DeleteUnusedTools();
                deleteAllMenuItem.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsDeleteAllToolsEnabled);
                // Import gets no Enabled binding, so no ToolGroup flag controls whether it is
                // enabled.
                itemThree = WidgetFactory.CreateMenuItemWithIconSix("Import Tool");
                itemThree.Click += (sender, e) => RhinoTrimDocument.Tools.ImportTool();

                Items.Add(itemOne);
                Items.Add(deleteAllMenuItem);
                Items.Add(itemThree);
            }
            /// <summary>
            /// Builds the menu on the first call and returns that same object afterwards, so its
            /// handlers and bindings are attached only once.
            /// </summary>
            internal static EmptyContextMenu2 GetInstance()
            {
                if (instance == null) instance = new EmptyContextMenu2();
                return instance;
            }
            /// <summary>
            /// Replaces the shared menu even when one already exists. Later GetInstance calls
            /// return the new menu, while a caller still holding the old menu keeps its old
            /// DataContext and bindings.
            /// </summary>
            internal static void ResetInstance()
            {
                instance = new EmptyContextMenu2();
            }
        }
        // Context menu for tool actions (edit, delete, duplicate, export)
        internal class ItemContextMenu : ContextMenu
        {
            private static ItemContextMenu instance;

            private ButtonMenuItem editMenuItem;
            private ButtonMenuItem deleteMenuItem;
            private ButtonMenuItem duplicateMenuItem;
            private ButtonMenuItem exportMenuItem;

            /// <summary>
            /// Each of the four items binds Enabled to its own ToolGroup flag, so the items can be
            /// disabled one by one rather than as a group.
            /// </summary>
            private ItemContextMenu()
            {
                // The DataContext is captured once, as in the list menu, while the click lambdas
                // look up RhinoTrimDocument.Tools whenever an item is clicked.
                DataContext = RhinoTrimDocument.Tools;

                editMenuItem = WidgetFactory.CreateMenuItemWithIconFive("Edit");
                editMenuItem.Click += (sender, e) => RhinoTrimDocument.Tools.BeginEditTool();
                editMenuItem.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsEditToolEnabled);
                deleteMenuItem = WidgetFactory.CreateMenuItemWithIconTwo("Delete");
                deleteMenuItem.Click += (sender, e) => RhinoTrimDocument.Tools.DeleteSelectedTools();
                deleteMenuItem.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsDeleteToolsEnabled);
                duplicateMenuItem = WidgetFactory.CreateMenuItemWithIconFour("Duplicate");
                duplicateMenuItem.Click += (sender, e) => RhinoTrimDocument.Tools.DuplicateSelectedTools();
                duplicateMenuItem.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsDuplicateToolsEnabled);
                exportMenuItem = WidgetFactory.CreateMenuItemWithIconSeven("Export");
                exportMenuItem.Click += (sender, e) => RhinoTrimDocument.Tools.ExportSelectedTool();
                exportMenuItem.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsExportToolEnabled);

                Items.Add(editMenuItem);
                Items.Add(deleteMenuItem);
                Items.Add(duplicateMenuItem);
                Items.Add(exportMenuItem);
            }
            /// <summary>
            /// Creates the menu only when none exists yet, and otherwise hands back the cached one.
            /// </summary>
            internal static ItemContextMenu GetInstance()
            {
                if (instance == null) instance = new ItemContextMenu();
                return instance;
            }
            /// <summary>
            /// Always builds a new menu, discarding the cached reference without checking it.
            /// </summary>
            internal static void ResetInstance()
            {
                instance = new ItemContextMenu();
            }
        }
        internal partial class SpareContextMenu : ContextMenu
        {
            private static SpareContextMenu instance;

            private ButtonMenuItem deleteToolsItem;
            private ButtonMenuItem duplicateToolsItem;
        }
        #endregion

        #region Panel
        /// <summary>
        /// A horizontal strip of icon buttons that runs the same three list-wide commands as
        /// EmptyContextMenu2, with the same Enabled bindings.
        /// </summary>
        internal class ToolbarPanel : Panel
        {
            private static ToolbarPanel instance;


            private ImageView newImageView, deleteAllImageView, utilityImageView;

            private ToolbarPanel()
            {
                // The value is four less than the panel row height and is passed as the last
                // argument to every icon-button call here. For example, a row height of 24 gives
                // 20.
                int x = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;
                DataContext = RhinoTrimDocument.Tools;

                newImageView = WidgetFactory.IconButton.CreateIconButtonOne("RTAddToolPanel+lt", () => RhinoTrimDocument.Tools.AddNewTool(), x);
                newImageView.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsNewToolEnabled);
                deleteAllImageView = WidgetFactory.IconButton.CreateIconButtonTwo("RTToolDeleteAllPanel", () => RhinoTrimDocument.Tools.DeleteUnusedTools(), x);
                deleteAllImageView.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsDeleteAllToolsEnabled);
                // Import has no Enabled binding here either, matching the context menu entry.
                utilityImageView = WidgetFactory.IconButton.CreateIconButtonFive("RTToolImportPanel", () => RhinoTrimDocument.Tools.ImportTool(), x);
                // The buttons are laid out left to right with 5 units of spacing and padding and
                // are centred vertically. The trailing null adds one empty entry after the
                // buttons.
                Content = new StackLayout()
                {
                    Items = {
                             new StackLayoutItem(newImageView),
                             new StackLayoutItem(deleteAllImageView),
                             new StackLayoutItem(utilityImageView),
                             null,
                         },
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    Padding = 5,
                    VerticalContentAlignment = VerticalAlignment.Center,
                };
            }

            /// <summary>
            /// Builds the toolbar lazily on the first call, so RhinoTrimDocument.Instance and Tools
            /// must already be available at that point.
            /// </summary>
            internal static ToolbarPanel GetInstance()
            {
                if (instance == null) instance = new ToolbarPanel();
                return instance;
            }
            /// <summary>
            /// Swaps in a newly built toolbar. Any copy already placed in a layout stays bound to
            /// the Tools object it captured.
            /// </summary>
            internal static void ResetInstance()
            {
                instance = new ToolbarPanel();
            }
        }

        // Panel for tool actions
        internal class ItemToolbarPanel : Panel
        {
            private static ItemToolbarPanel instance;


            private ImageView editImageView, deleteImageView, duplicateImageView, exportImageView;

            /// <summary>
            /// The buttons mirror ItemContextMenu item for item, so a change to one command's flag
            /// affects both the toolbar button and the menu entry.
            /// </summary>
            private ItemToolbarPanel()
            {
                // Uses the same row-height-minus-four size rule as ToolbarPanel, so both toolbars
                // pass equal values.
                int x = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;
                DataContext = RhinoTrimDocument.Tools;

                editImageView = WidgetFactory.IconButton.CreateIconButtonFour("RTToolEditPanel", () => RhinoTrimDocument.Tools.BeginEditTool(), x);
                editImageView.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsEditToolEnabled);
                deleteImageView = WidgetFactory.IconButton.CreateIconButtonTwo("RTToolDeletePanel", () => RhinoTrimDocument.Tools.DeleteSelectedTools(), x);
                deleteImageView.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsDeleteToolsEnabled);
                duplicateImageView = WidgetFactory.IconButton.CreateIconButtonThree("RTToolDuplicatePanel", () => RhinoTrimDocument.Tools.DuplicateSelectedTools(), x);
                duplicateImageView.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsDuplicateToolsEnabled);
                exportImageView = WidgetFactory.IconButton.CreateIconButtonSix("RTToolExportPanel", () => RhinoTrimDocument.Tools.ExportSelectedTool(), x);
                exportImageView.BindDataContext(c => c.Enabled, (ToolGroup _) => _.IsExportToolEnabled);

                // The four buttons keep the order edit, delete, duplicate, export, with the same
                // spacing, padding and trailing null entry as the list toolbar.
                Content = new StackLayout()
                {
                    Items = {
                             new StackLayoutItem(editImageView),
                             new StackLayoutItem(deleteImageView),
                             new StackLayoutItem(duplicateImageView),
                             new StackLayoutItem(exportImageView),
                             null,
                        },
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    Padding = 5,
                    VerticalContentAlignment = VerticalAlignment.Center,
                };
            }

            internal static ItemToolbarPanel GetInstance()
            {
                if (instance == null) instance = new ItemToolbarPanel();
                return instance;
            }
            /// <summary>
            /// Creates the replacement immediately rather than on the next GetInstance call.
            /// </summary>
            internal static void ResetInstance()
            {
                instance = new ItemToolbarPanel();
            }
        }
        #endregion
    }
}
