/*
 * Builds the toolbars and context menus that drive the program tree held in
 * RhinoTrimDocument.Programs. Each constructor sets that PostProcessorNode as the DataContext and
 * binds every control's Enabled to one of the node's Boolean flags, so the node decides which
 * actions are available while clicks call the node's methods directly. PostProcessorToolbar,
 * ProgramToolbar, PanelContextMenu and ProgramContextMenu each keep one shared instance that
 * GetInstance creates on first use and ResetInstance replaces with a freshly bound one.
 */
using System;
using System.Threading;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.UI;

using Button = Eto.Forms.Button;
using DropDown = Eto.Forms.DropDown;
using Label = Eto.Forms.Label;
using StringResources = RhinoTrim.Properties.Resources;
using TableLayout = Eto.Forms.TableLayout;
using TextBox = Eto.Forms.TextBox;
using Timer = System.Timers.Timer;

namespace RhinoTrim.UI.Panels
{
    public partial class RhinoTrimPanel : Panel, IPanel
    {
        /// <summary>
        /// Horizontal icon strip for actions on the post-processor as a whole: create one, open it,
        /// or remove all programs.
        /// </summary>
        internal class PostProcessorToolbar : Panel
        {
            /// <summary>
            /// Shared by every caller of GetInstance; ResetInstance overwrites it.
            /// </summary>
            private static PostProcessorToolbar _Instance;

            private ImageView ButtonNewPostProcessor;
            private ImageView ButtonOpenPostProcessor;
            private ImageView ButtonClearAll;

            private PostProcessorToolbar()
            {
                // Icons are sized 4 less than the panel row height, so a row height of 24 gives
                // 20-sized icons that fit inside a row.
                Int32 imageSize = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;
                // The Enabled bindings resolve against the node read here, whereas the click
                // lambdas read RhinoTrimDocument.Programs again at each click; if that property
                // later points to another node, only ResetInstance brings the enabled states in
                // line with it.
                DataContext = RhinoTrimDocument.Programs;

                // The button calls ClearChildren on the node and is enabled only while the node
                // reports IsDeleteAllProgramsEnabled.
                ButtonClearAll = WidgetFactory.IconButton.CreateIconButtonTwo(StringResources.Image_New, () => RhinoTrimDocument.Programs.ClearChildren(), imageSize);
                ButtonClearAll.BindDataContext<ImageView, PostProcessorNode, Boolean>(
                    r => r.Enabled,
                    (PostProcessorNode m) => m.IsDeleteAllProgramsEnabled);
                // Gated by IsEditPostProcessorEnabled.
                ButtonOpenPostProcessor = WidgetFactory.IconButton.CreateIconButtonFour(StringResources.Image_Delete, () => RhinoTrimDocument.Programs.OpenPostProcessor(), imageSize);
                ButtonOpenPostProcessor.BindDataContext<ImageView, PostProcessorNode, Boolean>(
                    r => r.Enabled,
                    (PostProcessorNode m) => m.IsEditPostProcessorEnabled);
                // Gated by IsNewPostProcessorEnabled.
                ButtonNewPostProcessor = WidgetFactory.IconButton.CreateIconButtonOne(StringResources.Image_Setup, () => RhinoTrimDocument.Programs.CreatePostProcessor(), imageSize);
                ButtonNewPostProcessor.BindDataContext<ImageView, PostProcessorNode, Boolean>(
                    r => r.Enabled,
                    (PostProcessorNode m) => m.IsNewPostProcessorEnabled);

                // Buttons appear left to right in this order, which differs from the order they
                // are created above.
                Content = new StackLayout
                {
                    Padding = 5,
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items =
                    {
                        ButtonNewPostProcessor,
                        ButtonOpenPostProcessor,
                        ButtonClearAll,
                        null,
                    },
                };
            }

            /// <summary>
            /// Creates the toolbar on the first call and returns that same object on every later
            /// call, so all callers share one control.
            /// </summary>
            internal static PostProcessorToolbar GetInstance()
            {
                if (_Instance is null)
                {
                    _Instance = new PostProcessorToolbar();
                }

                return _Instance;
            }

            /// <summary>
            /// Always builds a new toolbar, even if one exists; the previous object is neither
            /// disposed nor detached here, so whoever placed it keeps showing it.
            /// </summary>
            internal static void ResetInstance()
            {
                _Instance = new PostProcessorToolbar();
            }
        }

        /// <summary>
        /// Horizontal icon strip for actions on the programs currently selected in the node: edit,
        /// delete and duplicate.
        /// </summary>
        internal class ProgramToolbar : Panel
        {
            private static ProgramToolbar _Instance;

            private ImageView ButtonDelete;
            private ImageView ButtonDuplicate;
            private ImageView ButtonEdit;

            private ProgramToolbar()
            {
                // Same sizing rule as the post-processor toolbar: row height minus 4.
                Int32 imageSize = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;
                DataContext = RhinoTrimDocument.Programs;

                // Edit is enabled only while IsEditProgramEnabled holds on the node.
                ButtonEdit = WidgetFactory.IconButton.CreateIconButtonFour(StringResources.Image_New, () => RhinoTrimDocument.Programs.EditProgram(), imageSize);
                ButtonEdit.BindDataContext<ImageView, PostProcessorNode, Boolean>(
                    r => r.Enabled,
                    (PostProcessorNode m) => m.IsEditProgramEnabled);
                // Deleting and duplicating act on the node's current selection, each gated by its
                // own flag.
                ButtonDelete = WidgetFactory.IconButton.CreateIconButtonTwo(StringResources.Image_Delete, () => RhinoTrimDocument.Programs.DeleteSelectedPrograms(), imageSize);
                ButtonDelete.BindDataContext<ImageView, PostProcessorNode, Boolean>(
                    r => r.Enabled,
                    (PostProcessorNode m) => m.IsDeleteProgramsEnabled);
                ButtonDuplicate = WidgetFactory.IconButton.CreateIconButtonThree(StringResources.Image_Duplicate, () => RhinoTrimDocument.Programs.DuplicateSelectedPrograms(), imageSize);
                ButtonDuplicate.BindDataContext<ImageView, PostProcessorNode, Boolean>(
                    r => r.Enabled,
                    (PostProcessorNode m) => m.IsDuplicateProgramsEnabled);

                // Shown left to right as edit, delete, duplicate.
                Content = new StackLayout
                {
                    Padding = 5,
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items =
                    {
                        ButtonEdit,
                        ButtonDelete,
                        ButtonDuplicate,
                        null,
                    },
                };
            }

            /// <summary>
            /// Lazily creates the single shared toolbar and then keeps returning it.
            /// </summary>
            internal static ProgramToolbar GetInstance()
            {
                if (_Instance is null)
                {
                    _Instance = new ProgramToolbar();
                }

                return _Instance;
            }

            /// <summary>
            /// Replaces the shared toolbar unconditionally with one bound to the current
            /// RhinoTrimDocument.Programs.
            /// </summary>
            internal static void ResetInstance()
            {
                _Instance = new ProgramToolbar();
            }
        }

        internal partial class PanelContextMenu : ContextMenu
        {
            /// <summary>
            /// Menu for the panel background, offering the post-processor level actions that the
            /// PostProcessorToolbar also offers, each bound to the same node flag as its toolbar
            /// button.
            /// </summary>
            private PanelContextMenu()
            {
                DataContext = RhinoTrimDocument.Programs;

                deleteAllItem = WidgetFactory.CreateMenuItemWithIconTwo(StringResources.MenuItemText_DeleteAllPrograms);
                deleteAllItem.Click += (s, e) => RhinoTrimDocument.Programs.ClearChildren();
                deleteAllItem.BindDataContext((ButtonMenuItem r) => r.Enabled, (PostProcessorNode m) => m.IsDeleteAllProgramsEnabled);

                newPostProcessorItem = WidgetFactory.CreateMenuItemWithIconThree(StringResources.MenuItemText_NewPostProcessor);
                newPostProcessorItem.Click += (s, e) => RhinoTrimDocument.Programs.CreatePostProcessor();
                newPostProcessorItem.BindDataContext((ButtonMenuItem r) => r.Enabled, (PostProcessorNode m) => m.IsNewPostProcessorEnabled);

                editPostProcessorItem = WidgetFactory.CreateMenuItemWithIconFive(StringResources.MenuItemText_EditPostProcessor);
                editPostProcessorItem.Click += (s, e) => RhinoTrimDocument.Programs.OpenPostProcessor();
                editPostProcessorItem.BindDataContext((ButtonMenuItem r) => r.Enabled, (PostProcessorNode m) => m.IsEditPostProcessorEnabled);

                // Items show top to bottom as new, edit, delete all, regardless of the order they
                // were built.
                Items.Add(newPostProcessorItem);
                Items.Add(editPostProcessorItem);
                Items.Add(deleteAllItem);
            }

            /// <summary>
            /// Builds the menu once on first request and hands back that same menu afterwards.
            /// </summary>
            internal static PanelContextMenu GetInstance()
            {
                if (instance is null)
                {
                    instance = new PanelContextMenu();
                }

                return instance;
            }

            /// <summary>
            /// Always replaces the shared menu, so the next GetInstance returns a new one bound to
            /// the node current at this call.
            /// </summary>
            internal static void ResetInstance()
            {
                instance = new PanelContextMenu();
            }
        }

        /// <summary>
        /// Menu for a program entry, mirroring the ProgramToolbar's edit, delete and duplicate
        /// actions and their enabling flags.
        /// </summary>
        internal class ProgramContextMenu : ContextMenu
        {
            private static ProgramContextMenu _Instance;

            private ButtonMenuItem Delete;
            private ButtonMenuItem Duplicate;
            private ButtonMenuItem Edit;

            /// <summary>
            /// Each item's Click goes to the node's method and its Enabled follows the matching
            /// flag, so the menu and the toolbar stay consistent.
            /// </summary>
            private ProgramContextMenu()
            {
                DataContext = RhinoTrimDocument.Programs;

                Edit = WidgetFactory.CreateMenuItemWithIconFive(StringResources.MenuItemText_EditProgram);
                Edit.Click += (s, e) => RhinoTrimDocument.Programs.EditProgram();
                Edit.BindDataContext((ButtonMenuItem r) => r.Enabled, (PostProcessorNode m) => m.IsEditProgramEnabled);

                Delete = WidgetFactory.CreateMenuItemWithIconTwo(StringResources.MenuItemText_DeletePrograms);
                Delete.Click += (s, e) => RhinoTrimDocument.Programs.DeleteSelectedPrograms();
                Delete.BindDataContext((ButtonMenuItem r) => r.Enabled, (PostProcessorNode m) => m.IsDeleteProgramsEnabled);

                Duplicate = WidgetFactory.CreateMenuItemWithIconFour(StringResources.MenuItemText_DuplicatePrograms);
                Duplicate.Click += (s, e) => RhinoTrimDocument.Programs.DuplicateSelectedPrograms();
                Duplicate.BindDataContext((ButtonMenuItem r) => r.Enabled, (PostProcessorNode m) => m.IsDuplicateProgramsEnabled);

                // Display order is edit, delete, duplicate.
                Items.Add(Edit);
                Items.Add(Delete);
                Items.Add(Duplicate);
            }

            /// <summary>
            /// Creates the menu on first call; later calls return the same object.
            /// </summary>
            internal static ProgramContextMenu GetInstance()
            {
                if (_Instance is null)
                {
                    _Instance = new ProgramContextMenu();
                }

                return _Instance;
            }

            /// <summary>
            /// Unconditionally swaps in a new menu.
            /// </summary>
            internal static void ResetInstance()
            {
                _Instance = new ProgramContextMenu();
            }
        }

        internal partial class EmptyContextMenu : ContextMenu
        {
            /// <summary>
            /// Static, so one value is shared across every use of the type.
            /// </summary>
            private static EmptyContextMenu instance;

            private ButtonMenuItem deleteItem;
            private ButtonMenuItem duplicateItem;
        }
    }
}
