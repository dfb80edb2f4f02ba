/*
 * Builds the context menus and icon button strips used with the frame list and the tool list of
 * the RhinoTrim panel, each kept as a lazily created, process-wide single instance. Every widget
 * is wired in its constructor: a click calls straight into RhinoTrimDocument.RFrames or
 * RhinoTrimDocument.Tools, and most widgets have their Enabled state bound one way to a flag read
 * from the data context. That data context is taken from the document once, when an instance is
 * built, so GetInstance keeps returning that first object until ResetInstance builds a
 * replacement. Callers that kept an earlier instance keep using the old one.
 */
using Eto.Forms;
using Rhino.UI;

namespace RhinoTrim.UI.Panels
{
    public partial class RhinoTrimPanel : Panel, IPanel
    {
        /// <summary>
        /// Right-click menu for the frame list as a whole, with new-frame, delete-all and file
        /// items; only the delete-all item gets an Enabled binding here.
        /// </summary>
        internal class RFramesContextMenu : ContextMenu
        {
            /// <summary>
            /// Shared by all callers of GetInstance; null until the first call.
            /// </summary>
            static RFramesContextMenu instance = null;

            ButtonMenuItem newRFrameItem;
            ButtonMenuItem deleteAllRFramesItem;
            ButtonMenuItem exportRFramesItem;

            private RFramesContextMenu()
            {
                // Captured once, so the bindings below resolve against this object and do not
                // follow a later value of RhinoTrimDocument.RFrames.
                this.DataContext = RhinoTrimDocument.RFrames;

                newRFrameItem = WidgetFactory.CreateMenuItemWithIconThree(RhinoTrimPanelLanguage.ContextMenuCopy);
                // The handler looks up RhinoTrimDocument.RFrames when clicked, unlike the data
                // context, which was fixed above, so clicks and enable flags can refer to
                // different objects if RFrames changes.
                newRFrameItem.Click += (sender, e) => RhinoTrimDocument.RFrames.BeginNewFrame();
                deleteAllRFramesItem = WidgetFactory.CreateMenuItemWithIconTwo(RhinoTrimPanelLanguage.ContextMenuDelete);
                deleteAllRFramesItem.Click += (sender, e) => RhinoTrimDocument.RFrames.DeleteToolpathFrames();
                // OneWay lets the flag drive Enabled but never writes Enabled back; the lambda
                // reads the data context as a FrameListPanel.
                deleteAllRFramesItem.BindDataContext(t => t.Enabled, (FrameListPanel c) => c.IsDeleteAllRFramesEnabled, DualBindingMode.OneWay);
                exportRFramesItem = WidgetFactory.CreateMenuItemWithIconSix(RhinoTrimPanelLanguage.ContextMenuEdit);
                exportRFramesItem.Click += (sender, e) => RhinoTrimDocument.RFrames.ImportFrameFromFile();
                // Items appear in the menu in the order they are added here.
                this.Items.Add(newRFrameItem);
                this.Items.Add(deleteAllRFramesItem);
                this.Items.Add(exportRFramesItem);
            }

            internal static RFramesContextMenu GetInstance()
            {
                // Built only on first use, so handlers and bindings are attached once and every
                // later call gets the same menu.
                if(instance == null)
                {
                    instance = new RFramesContextMenu();
                }
                return instance;
            }

            internal static void ResetInstance()
            {
                // Replaces the instance even when one exists, so the new menu takes the current
                // RFrames as its data context; the previous menu is left as it was for anyone
                // still holding it.
                instance = new RFramesContextMenu();
            }
        }

        /// <summary>
        /// Horizontal strip of three icon buttons calling the same RFrames methods as the
        /// frame-list menu.
        /// </summary>
        internal class RFramesButtonPanel : Panel
        {
            static RFramesButtonPanel instance = null;

            ImageView newRFrameButton;
            ImageView deleteAllRFramesButton;
            ImageView exportRFramesButton;

            private RFramesButtonPanel()
            {
                // Icon size is the panel row height less 4; for example, a row height of 24 gives
                // 20.
                var img = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;

                DataContext = RhinoTrimDocument.RFrames;

                newRFrameButton = WidgetFactory.IconButton.CreateIconButtonOne(RhinoTrimPanelLanguage.NewRFrameButtonAdd, () => RhinoTrimDocument.RFrames.BeginNewFrame(), img);

                deleteAllRFramesButton = WidgetFactory.IconButton.CreateIconButtonTwo(RhinoTrimPanelLanguage.DeleteButtonToolTip, () => RhinoTrimDocument.RFrames.DeleteToolpathFrames(), img);
                // Same flag as the delete-all menu item, so the button and the item enable
                // together while both are bound to the same RFrames object.
                deleteAllRFramesButton.BindDataContext(t => t.Enabled, (FrameListPanel c) => c.IsDeleteAllRFramesEnabled, DualBindingMode.OneWay);

                exportRFramesButton = WidgetFactory.IconButton.CreateIconButtonFive(RhinoTrimPanelLanguage.NewTestRFrameButton, () => RhinoTrimDocument.RFrames.ImportFrameFromFile(), img);

                // Buttons are laid out left to right with 5 of padding around the strip and 5
                // between buttons, centred vertically.
                var stacklayout = new StackLayout
                {
                    Padding = 5,
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items =
                    {
                        newRFrameButton,
                        deleteAllRFramesButton,
                        exportRFramesButton,
                        null
                    }
                };
                Content = stacklayout;
            }

            internal static RFramesButtonPanel GetInstance()
            {
                if (instance == null)
                {
                    instance = new RFramesButtonPanel();
                }
                return instance;
            }

            internal static void ResetInstance()
            {
                // Unconditional rebuild, which picks up the current RFrames and row height; the
                // old panel is not removed from wherever it was placed.
                instance = new RFramesButtonPanel();
            }
        }

        /// <summary>
        /// Right-click menu for individual frames: edit, delete, duplicate and export, each enabled
        /// by its own FrameListPanel flag.
        /// </summary>
        internal class RFrameContextMenu : ContextMenu
        {
            static RFrameContextMenu instance = null;

            ButtonMenuItem editRFrameItem;
            ButtonMenuItem deleteRFrameItem;
            ButtonMenuItem duplicateRFrameItem;
            ButtonMenuItem exportRFrameItem;

            private RFrameContextMenu()
            {
                // Fixed at construction, as in the frame-list menu; all four bindings below read
                // this object.
                this.DataContext = RhinoTrimDocument.RFrames;

                editRFrameItem = WidgetFactory.CreateMenuItemWithIconFive(RhinoTrimPanelLanguage.RecordContextMenuEdit);
                editRFrameItem.Click += (sender, e) => RhinoTrimDocument.RFrames.EditFrame();
                editRFrameItem.BindDataContext(t => t.Enabled, (FrameListPanel c) => c.IsEditRFrameEnabled, DualBindingMode.OneWay);
                deleteRFrameItem = WidgetFactory.CreateMenuItemWithIconTwo(RhinoTrimPanelLanguage.RecordContextMenuDelete);
                deleteRFrameItem.Click += (sender, e) => RhinoTrimDocument.RFrames.DeleteFrames();
                deleteRFrameItem.BindDataContext(t => t.Enabled, (FrameListPanel c) => c.IsDeleteRFramesEnabled, DualBindingMode.OneWay);
                duplicateRFrameItem = WidgetFactory.CreateMenuItemWithIconFour(RhinoTrimPanelLanguage.RecordContextMenuDuplicate);
                duplicateRFrameItem.Click += (sender, e) => RhinoTrimDocument.RFrames.DuplicateFrames();
                duplicateRFrameItem.BindDataContext(t => t.Enabled, (FrameListPanel c) => c.IsDuplicateRFramesEnabled, DualBindingMode.OneWay);
                exportRFrameItem = WidgetFactory.CreateMenuItemWithIconSeven(RhinoTrimPanelLanguage.RecordContextMenuExport);
                exportRFrameItem.Click += (sender, e) => RhinoTrimDocument.RFrames.ExportFrame();
                exportRFrameItem.BindDataContext(t => t.Enabled, (FrameListPanel c) => c.IsExportRFrameEnabled, DualBindingMode.OneWay);

                // Menu order is edit, delete, duplicate, export, following the order of these
                // calls.
                this.Items.Add(editRFrameItem);
                this.Items.Add(deleteRFrameItem);
                this.Items.Add(duplicateRFrameItem);
                this.Items.Add(exportRFrameItem);
            }


            internal static RFrameContextMenu GetInstance()
            {
                if (instance == null)
                {
                    instance = new RFrameContextMenu();
                }
                return instance;
            }

            internal static void ResetInstance()
            {
                instance = new RFrameContextMenu();
            }
        }

        /// <summary>
        /// Button strip for the tool list; its bindings read the data context as a ToolGroup
        /// instead of a FrameListPanel.
        /// </summary>
        internal class ToolsButtonPanel : Panel
        {
            static ToolsButtonPanel instance = null;

            ImageView deleteToolsButton;
            ImageView duplicateToolsButton;

            private ToolsButtonPanel()
            {
                // Same sizing rule as the frame button strip, so both strips use icons of equal
                // size.
                var img = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;

                // Captured once; the two bindings below follow this ToolGroup object only.
                this.DataContext = RhinoTrimDocument.Tools;

                deleteToolsButton = WidgetFactory.IconButton.CreateIconButtonTwo(RhinoTrimPanelLanguage.ToolToolTipBackup, () => RhinoTrimDocument.Tools.DeleteSelectedTools(), img);
                deleteToolsButton.BindDataContext(t => t.Enabled, (ToolGroup c) => c.IsDeleteToolsEnabled, DualBindingMode.OneWay);
                duplicateToolsButton = WidgetFactory.IconButton.CreateIconButtonThree(RhinoTrimPanelLanguage.NewToolButtonAdd, () => RhinoTrimDocument.Tools.DuplicateSelectedTools(), img);
                duplicateToolsButton.BindDataContext(t => t.Enabled, (ToolGroup c) => c.IsDuplicateToolsEnabled, DualBindingMode.OneWay);

                var stacklayout = new StackLayout
                {
                    Padding = 5,
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items =
                    {
                        deleteToolsButton,
                        duplicateToolsButton,
                        null
                    }
                };
                Content = stacklayout;
            }

            internal static ToolsButtonPanel GetInstance()
            {
                if (instance == null)
                {
                    instance = new ToolsButtonPanel();
                }
                return instance;
            }

            internal static void ResetInstance()
            {
                // Unconditional rebuild, like the other ResetInstance methods, picking up the
                // current Tools object.
                instance = new ToolsButtonPanel();
            }
        }

        internal partial class SpareContextMenu : ContextMenu
        {
            /// <summary>
            /// Menu counterpart of ToolsButtonPanel, with the same two Tools calls and the same
            /// ToolGroup enable flags.
            /// </summary>
            private SpareContextMenu()
            {
                this.DataContext = RhinoTrimDocument.Tools;

                deleteToolsItem = WidgetFactory.CreateMenuItemWithIconTwo(RhinoTrimPanelLanguage.ContextMenuDelete);
                deleteToolsItem.Click += (sender, e) => RhinoTrimDocument.Tools.DeleteSelectedTools();
                deleteToolsItem.BindDataContext(t => t.Enabled, (ToolGroup c) => c.IsDeleteToolsEnabled, DualBindingMode.OneWay);
                duplicateToolsItem = WidgetFactory.CreateMenuItemWithIconFour(RhinoTrimPanelLanguage.ContextMenuDuplicate);
                duplicateToolsItem.Click += (sender, e) => RhinoTrimDocument.Tools.DuplicateSelectedTools();
                duplicateToolsItem.BindDataContext(t => t.Enabled, (ToolGroup c) => c.IsDuplicateToolsEnabled, DualBindingMode.OneWay);

                // Delete is listed before duplicate, matching the order of the button strip.
                this.Items.Add(deleteToolsItem);
                this.Items.Add(duplicateToolsItem);
            }

            internal static SpareContextMenu GetInstance()
            {
                if (instance == null)
                {
                    instance = new SpareContextMenu();
                }
                return instance;
            }

            internal static void ResetInstance()
            {
                // Replaces any existing menu unconditionally, so the new one binds to the current
                // Tools object.
                instance = new SpareContextMenu();
            }
        }

        internal partial class RFrameToolbarPanel : Panel
        {
            /// <summary>
            /// Static, so one value is shared by every caller in the process.
            /// </summary>
            private static RFrameToolbarPanel cachedInstance;
            private ImageView editImage;
            private ImageView deleteImage;
            private ImageView duplicateImage;
            private ImageView exportImage;
        }
    }
}
