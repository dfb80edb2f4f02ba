/*
 * Builds the cached pop-up menus and icon-button strips for the machine and script rows of
 * RhinoTrimPanel. Each of the five nested classes is a lazily created, per-class static instance.
 * GetInstance returns it and ResetInstance rebuilds it. The machine widgets take
 * RhinoTrimDocument.Machines as their DataContext, route every click to a method on that object,
 * and bind each item's Enabled state one way to a matching flag. The menus and the icon panels
 * call the same four actions, so the full and compact variants stay consistent as long as each
 * action uses the same flag everywhere. The script panel instead runs Rhino command scripts.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using static Eto.Forms.BindableExtensions;

namespace RhinoTrim.UI.Panels
{
    #region Panel UI

    public partial class RhinoTrimPanel : Panel,  IPanel
    {
        #region Panel Components

        /// <summary>
        /// Full right-click menu for machines, with edit, delete, duplicate and export items in
        /// that order.
        /// </summary>
        internal class MachineMenu : ContextMenu
        {
            /// <summary>
            /// Holds the single menu shared by all callers. It stays null until GetInstance first
            /// runs.
            /// </summary>
            private static MachineMenu cachedInstance;

            private ButtonMenuItem editItem;
            private ButtonMenuItem deleteItem;
            private ButtonMenuItem duplicateItem;
            private ButtonMenuItem exportItem;

            /// <summary>
            /// Private so that instances only come from GetInstance or ResetInstance.
            /// RhinoTrimDocument.Machines must already be available when this runs.
            /// </summary>
            private MachineMenu()
            {
                // The value is read once, not bound. If RhinoTrimDocument.Machines is later
                // replaced, this menu keeps the old object until ResetInstance builds a new menu.
                DataContext = RhinoTrimDocument.Machines;

                editItem = WidgetFactory.CreateMenuItemWithIconFive(StringTable.gyy(62727));
                editItem.Click += delegate { RhinoTrimDocument.Machines.EditMachine(); };
                // The binding casts the DataContext to MachineCategoryCell and copies
                // IsEditMachineEnabled into Enabled in one direction only. The widget never writes
                // back, and it updates only when the source reports a property change.
                editItem.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsEditMachineEnabled, DualBindingMode.OneWay);

                deleteItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.gyy(62736));
                deleteItem.Click += delegate { RhinoTrimDocument.Machines.DeleteMachines(); };
                deleteItem.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsDeleteMachinesEnabled, DualBindingMode.OneWay);

                duplicateItem = WidgetFactory.CreateMenuItemWithIconFour(StringTable.gyy(62759));
                duplicateItem.Click += delegate { RhinoTrimDocument.Machines.DuplicateMachines(); };
                duplicateItem.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsDuplicateMachinesEnabled, DualBindingMode.OneWay);

                exportItem = WidgetFactory.CreateMenuItemWithIconSeven(StringTable.gyy(62769));
                exportItem.Click += delegate { RhinoTrimDocument.Machines.ExportMachine(); };
                exportItem.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsExportMachineEnabled, DualBindingMode.OneWay);

                // The insertion order here is the order the items appear in the menu.
                Items.Add(editItem);
                Items.Add(deleteItem);
                Items.Add(duplicateItem);
                Items.Add(exportItem);
            }

            /// <summary>
            /// Creates the menu on the first call and returns that same object on every later call,
            /// until ResetInstance replaces it.
            /// </summary>
            internal static MachineMenu GetInstance()
            {
                if (cachedInstance is null)
                {
                    cachedInstance = new MachineMenu();
                }

                return cachedInstance;
            }

            /// <summary>
            /// Builds a new menu whether or not one exists, so the next GetInstance returns the new
            /// object. Any reference taken earlier still points to the previous menu.
            /// </summary>
            internal static void ResetInstance()
            {
                cachedInstance = new MachineMenu();
            }
        }

        /// <summary>
        /// Horizontal strip of four icon buttons that does the same four machine actions as
        /// MachineMenu. Each button uses the same enabled flag as the matching menu item.
        /// </summary>
        internal class MachineActionsPanel : Panel
        {
            private static MachineActionsPanel sharedInstance;

            private ImageView editImage;

            private ImageView deleteImage;

            private ImageView duplicateImage;

            private ImageView exportImage;

            private MachineActionsPanel()
            {
                // Icons are 4 pixels smaller than a panel row, so a row height of 24 gives
                // 20-pixel icons. The value is sampled once at construction, so a later row-height
                // change needs ResetInstance to take effect.
                int ImageSize = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;

                DataContext = RhinoTrimDocument.Machines;

                // The factory gets the text from StringTable, the click handler and the size. The
                // handler reaches Machines through RhinoTrimDocument at click time rather than
                // through the DataContext captured above.
                editImage = WidgetFactory.IconButton.CreateIconButtonFour(StringTable.gyy(62912),
                                                                          delegate { RhinoTrimDocument.Machines.EditMachine(); },
                                                                          ImageSize);
                editImage.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsEditMachineEnabled, DualBindingMode.OneWay);
                
                deleteImage = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.gyy(62929),
                                                                           delegate { RhinoTrimDocument.Machines.DeleteMachines(); },
                                                                           ImageSize);
                deleteImage.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsDeleteMachinesEnabled, DualBindingMode.OneWay);
                
                duplicateImage = WidgetFactory.IconButton.CreateIconButtonThree(StringTable.gyy(62944),
                                                                                delegate { RhinoTrimDocument.Machines.DuplicateMachines(); },
                                                                                ImageSize);
                duplicateImage.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsDuplicateMachinesEnabled, DualBindingMode.OneWay);
                
                exportImage = WidgetFactory.IconButton.CreateIconButtonSix(StringTable.gyy(62962),
                                                                           delegate { RhinoTrimDocument.Machines.ExportMachine(); },
                                                                           ImageSize);
                exportImage.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsExportMachineEnabled, DualBindingMode.OneWay);

                // The trailing null in Items acts as an Eto stack spacer that takes up the
                // leftover width. This keeps the buttons packed at the left edge instead of spread
                // across the panel.
                Content = new StackLayout()
                {
                    Padding = 5,
                    Spacing = 5,

                    Orientation = Orientation.Horizontal,

                    VerticalContentAlignment = VerticalAlignment.Center,

                    Items =
                    {
                        editImage,
                        deleteImage,
                        duplicateImage,
                        exportImage,

                        null
                    }
                };
            }

            /// <summary>
            /// Lazily creates the shared panel on first use. A control can only have one parent, so
            /// every caller receives this one instance.
            /// </summary>
            internal static MachineActionsPanel GetInstance()
            {
                if (sharedInstance is null)
                {
                    sharedInstance = new MachineActionsPanel();
                }

                return sharedInstance;
            }

            /// <summary>
            /// Always builds a new panel, for example after the row height or Machines has changed.
            /// Earlier references keep the old panel.
            /// </summary>
            internal static void ResetInstance()
            {
                sharedInstance = new MachineActionsPanel();
            }
        }

        /// <summary>
        /// Smaller machine menu offering only delete and duplicate. It is bound to the same flags
        /// as the matching items in MachineMenu.
        /// </summary>
        internal class CompactMachinesMenu : ContextMenu
        {
            private static CompactMachinesMenu sharedInstance;

            private ButtonMenuItem deleteItem;
            private ButtonMenuItem duplicateItem;

            /// <summary>
            /// Like MachineMenu, it captures RhinoTrimDocument.Machines once as its DataContext.
            /// </summary>
            private CompactMachinesMenu()
            {
                DataContext = RhinoTrimDocument.Machines;

                deleteItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.gyy(62849));
                deleteItem.Click += delegate { RhinoTrimDocument.Machines.DeleteMachines(); };
                deleteItem.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsDeleteMachinesEnabled, DualBindingMode.OneWay);

                duplicateItem = WidgetFactory.CreateMenuItemWithIconFour(StringTable.gyy(62893));
                duplicateItem.Click += delegate { RhinoTrimDocument.Machines.DuplicateMachines(); };
                duplicateItem.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsDuplicateMachinesEnabled, DualBindingMode.OneWay);

                // Delete comes first, then duplicate, which matches the order in the full menu.
                Items.Add(deleteItem);
                Items.Add(duplicateItem);
            }

            internal static CompactMachinesMenu GetInstance()
            {
                if (sharedInstance is null)
                {
                    sharedInstance = new CompactMachinesMenu();
                }

                return sharedInstance;
            }

            internal static void ResetInstance()
            {
                sharedInstance = new CompactMachinesMenu();
            }
        }

        /// <summary>
        /// Two-button counterpart of MachineActionsPanel with only delete and duplicate. It uses
        /// the same icon size rule and the same left-packed layout.
        /// </summary>
        internal class CompactMachineActionsPanel : Panel
        {
            private static CompactMachineActionsPanel sharedInstance;

            private ImageView deleteImage;

            private ImageView duplicateImage;

            private CompactMachineActionsPanel() 
            {
                // Row height minus 4, as in MachineActionsPanel, so both strips show icons of the
                // same size.
                int ImageSize = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;

                DataContext = RhinoTrimDocument.Machines;

                deleteImage = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.gyy(62904),
                                                                           delegate { RhinoTrimDocument.Machines.DeleteMachines(); },
                                                                           ImageSize);
                deleteImage.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsDeleteMachinesEnabled, DualBindingMode.OneWay);
                
                duplicateImage = WidgetFactory.IconButton.CreateIconButtonThree(StringTable.gyy(64068),
                                                                                delegate { RhinoTrimDocument.Machines.DuplicateMachines(); },
                                                                                ImageSize);
                duplicateImage.BindDataContext(c => c.Enabled, (MachineCategoryCell m) => m.IsDuplicateMachinesEnabled, DualBindingMode.OneWay);

                // The null spacer again holds the two buttons at the left.
                Content = new StackLayout()
                {
                    Padding = 5,
                    Spacing = 5,

                    Orientation = Orientation.Horizontal,

                    VerticalContentAlignment = VerticalAlignment.Center,

                    Items =
                    {
                        deleteImage,
                        duplicateImage,

                        null
                    }
                };
            }

            /// <summary>
            /// Returns the cached compact panel, creating it on the first call.
            /// </summary>
            internal static CompactMachineActionsPanel GetInstance()
            {
                if (sharedInstance is null)
                {
                    sharedInstance = new CompactMachineActionsPanel();
                }

                return sharedInstance;
            }

            /// <summary>
            /// Replaces the cached compact panel with a freshly built one.
            /// </summary>
            internal static void ResetInstance()
            {
                sharedInstance = new CompactMachineActionsPanel();
            }
        }

        /// <summary>
        /// Strip of two buttons that each run a fixed Rhino command script. It has no DataContext
        /// and no bindings, so both buttons are always enabled.
        /// </summary>
        internal class ScriptActionsPanel : Panel
        {
            private static ScriptActionsPanel sharedInstance;

            private ImageView firstScriptImage;

            private ImageView secondScriptImage;

            /// <summary>
            /// Depends only on RhinoTrimDocument.Instance for the row height. It does not depend on
            /// Machines.
            /// </summary>
            private ScriptActionsPanel()
            {
                int ImageSize = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;

                // The click passes the script text from StringTable to RhinoApp.RunScript with
                // echo set to false, so the command is not echoed to the command line. The bool
                // result of RunScript is ignored.
                firstScriptImage = WidgetFactory.IconButton.CreateIconButtonFour(StringTable.gyy(64087),
                                                                                 delegate { RhinoApp.RunScript(StringTable.gyy(64123), false); },
                                                                                 ImageSize);

                // Same pattern as the first button, but with its own tooltip text and its own
                // script text.
                secondScriptImage = WidgetFactory.IconButton.CreateIconButtonFour(StringTable.gyy(64099),
                                                                                  delegate { RhinoApp.RunScript(StringTable.gyy(64040), false); },
                                                                                  ImageSize);

                // Same padded horizontal layout as the machine panels, with a trailing null
                // spacer.
                Content = new StackLayout()
                {
                    Padding = 5,
                    Spacing = 5,

                    Orientation = Orientation.Horizontal,

                    VerticalContentAlignment = VerticalAlignment.Center,

                    Items =
                    {
                        firstScriptImage,
                        secondScriptImage,

                        null
                    }
                };
            }

            /// <summary>
            /// Creates the script panel on the first call and then always returns that instance.
            /// </summary>
            internal static ScriptActionsPanel GetInstance()
            {
                if (sharedInstance is null)
                {
                    sharedInstance = new ScriptActionsPanel();
                }

                return sharedInstance;
            }

            /// <summary>
            /// Rebuilds the script panel, which picks up the current row height for its icons.
            /// </summary>
            internal static void ResetInstance()
            {
                sharedInstance = new ScriptActionsPanel();
            }
        }

        #endregion Panel Components
    }
    #endregion Panel UI
}
