/*
 * Builds the right-click menus and icon button strips for the frame list and the machine list.
 * Each class wires its items to actions on the shared RhinoTrimDocument.RFrames or
 * RhinoTrimDocument.Machines object and sets that same object as its DataContext, so the Enabled
 * bindings follow its flags. Each class keeps one cached instance behind a private constructor.
 * GetInstance builds that instance on first use and returns it afterwards, while ResetInstance
 * always replaces it with a freshly built one. Icon sizes come from the document row height when
 * an instance is built, so a later height change only appears after a reset.
 */
using Eto.Forms;
using Eto.Drawing;

using Rhino.UI;

namespace RhinoTrim.UI.Panels
{
    public partial class RhinoTrimPanel : Panel, IPanel
    {

        /// <summary>
        /// Context menu offering delete and duplicate for frames, with both items' enabled states
        /// driven by the frame data context.
        /// </summary>
        internal class RFrameContextMenu2 : ContextMenu
        {
            /// <summary>
            /// Shared instance handed out by GetInstance; it is null until the first call.
            /// </summary>
            static RFrameContextMenu2 cachedInstance;
            ButtonMenuItem deleteMenuItem;
            ButtonMenuItem duplicateMenuItem;

            /// <summary>
            /// Private, so instances come only from GetInstance or ResetInstance.
            /// </summary>
            RFrameContextMenu2()
            {
                // CONTEXT BINDINGS
                this.DataContext = RhinoTrimDocument.RFrames;

                // CONTEXT MENU ITEMS
                deleteMenuItem = WidgetFactory.CreateMenuItemWithIconTwo("DRF_DELETE");
                // The lambda reads RhinoTrimDocument.RFrames when the item is clicked, not when
                // the menu is built, so it targets whatever object that property holds at click
                // time.
                deleteMenuItem.Click += (sender, e) => { RhinoTrimDocument.RFrames.DeleteFrames(); };
                // Enabled mirrors IsDeleteRFramesEnabled on the data context, which the binding
                // treats as a FrameListPanel.
                deleteMenuItem.BindDataContext(m => m.Enabled, (FrameListPanel m) => m.IsDeleteRFramesEnabled);

                duplicateMenuItem = WidgetFactory.CreateMenuItemWithIconFour("DRF_DUPLICATE");
                duplicateMenuItem.Click += (sender, e) => { RhinoTrimDocument.RFrames.DuplicateFrames(); };
                duplicateMenuItem.BindDataContext(m => m.Enabled, (FrameListPanel m) => m.IsDuplicateRFramesEnabled);

                // Items appear in the order they are added, so delete is shown above duplicate.
                this.Items.Add(deleteMenuItem);
                this.Items.Add(duplicateMenuItem);

            }

            /// <summary>
            /// The first call constructs the menu, and later calls return that same object, so
            /// handlers and bindings are attached only once per instance.
            /// </summary>
            internal static RFrameContextMenu2 GetInstance()
            {
                if (cachedInstance == null)
                {
                    cachedInstance = new RFrameContextMenu2();
                }
                return cachedInstance;
            }
            /// <summary>
            /// Builds a new menu even when one already exists; references obtained earlier keep
            /// pointing at the previous menu.
            /// </summary>
            internal static void ResetInstance()
            {
                cachedInstance = new RFrameContextMenu2();
            }
        }

        internal partial class RFrameToolbarPanel : Panel
        {
            /// <summary>
            /// Toolbar of four frame icon buttons, laid out left to right as edit, delete,
            /// duplicate and export.
            /// </summary>
            RFrameToolbarPanel()
            {
                // PANEL BINDINGS
                this.DataContext = RhinoTrimDocument.RFrames;

                // Holds the document row height minus 4; for example, a row height of 24 gives 20.
                // This value is passed to every icon factory call below.
                var imgPath = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;

                // Each button pairs an icon key, an action on RFrames and an Enabled binding on
                // the following line; export uses its own flag, IsExportRFrameEnabled.
                editImage = WidgetFactory.IconButton.CreateIconButtonFour("DRF_EDIT", () => { RhinoTrimDocument.RFrames.EditFrame(); }, imgPath);
                editImage.BindDataContext(m => m.Enabled, (FrameListPanel m) => m.IsEditRFrameEnabled);

                deleteImage = WidgetFactory.IconButton.CreateIconButtonTwo("DRF_DELETE", () => { RhinoTrimDocument.RFrames.DeleteFrames(); }, imgPath);
                deleteImage.BindDataContext(m => m.Enabled, (FrameListPanel m) => m.IsDeleteRFramesEnabled);

                duplicateImage = WidgetFactory.IconButton.CreateIconButtonThree("DRF_DUPLICATE", () => { RhinoTrimDocument.RFrames.DuplicateFrames(); }, imgPath);
                duplicateImage.BindDataContext(m => m.Enabled, (FrameListPanel m) => m.IsDuplicateRFramesEnabled);

                exportImage = WidgetFactory.IconButton.CreateIconButtonSix("ADJUSTABLE_PLANE_EXPORT", () => { RhinoTrimDocument.RFrames.ExportFrame(); }, imgPath);
                exportImage.BindDataContext(m => m.Enabled, (FrameListPanel m) => m.IsExportRFrameEnabled);

                // PANEL LAYOUT
                this.Content = new StackLayout()
                {
                    Padding = 5,
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Top,
                    Items = {
                        editImage,
                        deleteImage,
                        duplicateImage,
                        exportImage,
                        null
                    }
                };

            }

            /// <summary>
            /// Same lazy pattern as the context menu: the toolbar is built once and reused until
            /// ResetInstance runs.
            /// </summary>
            internal static RFrameToolbarPanel GetInstance()
            {
                if (cachedInstance == null)
                {
                    cachedInstance = new RFrameToolbarPanel();
                }
                return cachedInstance;
            }
            /// <summary>
            /// Swaps in a newly built toolbar, which rereads the current row height and RFrames
            /// object.
            /// </summary>
            internal static void ResetInstance()
            {
                cachedInstance = new RFrameToolbarPanel();

                return;
            }

        }

        /// <summary>
        /// Smaller strip with only delete and duplicate, bound to the same flags as the frame
        /// context menu so both stay in step.
        /// </summary>
        internal class RFrameActionPanel : Panel
        {
            static RFrameActionPanel cachedInstance;

            ImageView deleteImage;
            ImageView duplicateImage;

            RFrameActionPanel()
            {
                // PANEL BINDINGS
                this.DataContext = RhinoTrimDocument.RFrames;

                // Same row-height-minus-4 value as the toolbar, e.g. 24 becomes 20.
                var imgPath = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;

                deleteImage = WidgetFactory.IconButton.CreateIconButtonTwo("DRF_DELETE", () => { RhinoTrimDocument.RFrames.DeleteFrames(); }, imgPath);
                deleteImage.BindDataContext(m => m.Enabled, (FrameListPanel m) => m.IsDeleteRFramesEnabled);

                duplicateImage = WidgetFactory.IconButton.CreateIconButtonThree("DRF_DUPLICATE", () => { RhinoTrimDocument.RFrames.DuplicateFrames(); }, imgPath);
                duplicateImage.BindDataContext(m => m.Enabled, (FrameListPanel m) => m.IsDuplicateRFramesEnabled);

                // PANEL LAYOUT
                this.Content = new StackLayout()
                {
                    Padding = 5,
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Top,
                    Items = {
                        deleteImage,
                        duplicateImage,
                        null
                    }
                };
            }

            /// <summary>
            /// Builds the strip on the first call and returns the cached one afterwards.
            /// </summary>
            internal static RFrameActionPanel GetInstance()
            {
                if (cachedInstance == null)
                {
                    cachedInstance = new RFrameActionPanel();
                }
                return cachedInstance;
            }
            /// <summary>
            /// Unconditionally replaces the cached strip; holders of the old instance are not
            /// updated.
            /// </summary>
            internal static void ResetInstance()
            {
                cachedInstance = new RFrameActionPanel();
            }
        }

        #region MT5

        /// <summary>
        /// Context menu for the machine list with three items: add, remove unused, and a third item
        /// using the export icon key.
        /// </summary>
        internal class MachineContextMenu : ContextMenu
        {
            static MachineContextMenu cachedInstance;
            ButtonMenuItem addMenuItem;
            ButtonMenuItem deleteAllMenuItem;

            ButtonMenuItem exportMenuItem;

            /// <summary>
            /// Sets Machines as the DataContext so the remove-unused binding resolves against the
            /// machine collection.
            /// </summary>
            MachineContextMenu()
            {
                // CONTEXT BINDINGS
                this.DataContext = RhinoTrimDocument.Machines;

                // CONTEXT MENU ITEMS
                addMenuItem = WidgetFactory.CreateMenuItemWithIconThree("DRF_ADD");
                addMenuItem.Click += (sender, e) => { RhinoTrimDocument.Machines.AddMachine(); };

                deleteAllMenuItem = WidgetFactory.CreateMenuItemWithIconTwo("DRF_DELETE");
                // The delete-labelled item calls RemoveUnusedMachines, not a removal of the
                // current selection.
                deleteAllMenuItem.Click += (sender, e) => { RhinoTrimDocument.Machines.RemoveUnusedMachines(); };
                // This is the only bound item here, so add and the third item stay enabled
                // whatever the machine state.
                deleteAllMenuItem.BindDataContext(m => m.Enabled, (MachineCategoryCell m) => m.IsDeleteAllMachinesEnabled);

                exportMenuItem = WidgetFactory.CreateMenuItemWithIconSix("ADJUSTABLE_PLANE_EXPORT");
                exportMenuItem.Click += (sender, e) => { RhinoTrimDocument.Machines.ImportMachine(); };

                this.Items.Add(addMenuItem);
                this.Items.Add(deleteAllMenuItem);
                this.Items.Add(exportMenuItem);

            }

            /// <summary>
            /// Lazily creates the machine menu on the first call and reuses it afterwards.
            /// </summary>
            internal static MachineContextMenu GetInstance()
            {
                if (cachedInstance == null)
                {
                    cachedInstance = new MachineContextMenu();
                }
                return cachedInstance;
            }
            internal static void ResetInstance()
            {
                // Rebuilds the menu, so its handlers and bindings are attached to a fresh set of
                // items.
                cachedInstance = new MachineContextMenu();
            }
        }

        /// <summary>
        /// Button strip mirroring the machine context menu, with the same three actions in the same
        /// order.
        /// </summary>
        internal class MachinePanel : Panel
        {
            static MachinePanel cachedInstance;

            ImageView addImage;
            ImageView deleteAllImage;
            ImageView exportImage;

            MachinePanel()
            {
                // Computed before the DataContext is set; the icon size does not depend on it.
                var imgPath = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;

                // PANEL BINDINGS
                this.DataContext = RhinoTrimDocument.Machines;

                // The add button has no Enabled binding and is always clickable.
                addImage = WidgetFactory.IconButton.CreateIconButtonOne("DRF_ADD", () => { RhinoTrimDocument.Machines.AddMachine(); }, imgPath);

                deleteAllImage = WidgetFactory.IconButton.CreateIconButtonTwo("DRF_DELETE", () => { RhinoTrimDocument.Machines.RemoveUnusedMachines(); }, imgPath);
                // Shares IsDeleteAllMachinesEnabled with the context menu item, so both enable and
                // disable together.
                deleteAllImage.BindDataContext(m => m.Enabled, (MachineCategoryCell m) => m.IsDeleteAllMachinesEnabled);

                exportImage = WidgetFactory.IconButton.CreateIconButtonFive("ADJUSTABLE_PLANE_EXPORT", () => { RhinoTrimDocument.Machines.ImportMachine(); }, imgPath);

                // PANEL LAYOUT
                this.Content = new StackLayout()
                {
                    Padding = 5,
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Top,
                    Items = {
                        addImage,
                        deleteAllImage,
                        exportImage,
                        null
                    }
                };
            }
            /// <summary>
            /// Builds the strip once and returns the cached instance on later calls.
            /// </summary>
            internal static MachinePanel GetInstance()
            {
                if (cachedInstance == null)
                {
                    cachedInstance = new MachinePanel();
                }
                return cachedInstance;
            }
            internal static void ResetInstance()
            {
                // Replaces the cached strip with a new one, rereading the row height and Machines.
                cachedInstance = new MachinePanel();
                return;
            }
        }
        #endregion
    }
}
