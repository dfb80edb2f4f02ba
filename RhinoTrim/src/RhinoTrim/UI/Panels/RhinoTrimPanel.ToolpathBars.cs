/*
 * Builds the toolpath context menu and a row of toolbar icon buttons that both trigger the same
 * seven toolpath operations on RhinoTrimDocument.Toolpaths, and declares fields for a second
 * context menu. Each menu item or button calls one Toolpaths method when clicked. All but the
 * send-to-simulator entry also bind their Enabled state one-way to a flag on the ToolpathGrid set
 * as DataContext, so the grid's flags decide which actions are available. The menu and the panel
 * are each cached in a static field. The Get method creates the instance on first use, and the
 * Reset method always rebuilds it, so the new instance binds to whatever Toolpaths returns at that
 * moment.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;

namespace RhinoTrim.UI.Panels
{
    public partial class RhinoTrimPanel : Panel, IPanel
    {
        internal partial class ToolpathContextMenu : ContextMenu
        {
            /// <summary>
            /// Private, so instances come only from GetMenu and ResetMenu.
            /// </summary>
            private ToolpathContextMenu()
            {
                // DataContext is read once here, while each Click lambda re-reads
                // RhinoTrimDocument.Toolpaths at click time. If Toolpaths is replaced, clicks
                // reach the new object, but the Enabled bindings keep tracking the old one until
                // ResetMenu builds a fresh menu.
                base.DataContext = RhinoTrimDocument.Toolpaths;
                editItem = WidgetFactory.CreateMenuItemWithIconFive(StringTable.Get(61473));
                editItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.SimulateToolpath();
                // OneWay means only the view model's flag drives the item; setting item.Enabled in
                // code does not write back to IsEditToolpathEnabled.
                editItem.BindDataContext((ButtonMenuItem item) => item.Enabled, (ToolpathGrid vm) => vm.IsEditToolpathEnabled, DualBindingMode.OneWay, false, false);
                extraItemTwo = WidgetFactory.CreateIconMenuItem(StringTable.Get(61491), StringTable.Get(61637));
                extraItemTwo.Click += (sender, e) => RhinoTrimDocument.Toolpaths.TransformToolpaths();
                extraItemTwo.BindDataContext((ButtonMenuItem item) => item.Enabled, (ToolpathGrid vm) => vm.IsTransformToolpathsEnabled, DualBindingMode.OneWay, false, false);
                deleteItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(61663));
                deleteItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.DeleteSelected();
                deleteItem.BindDataContext((ButtonMenuItem item) => item.Enabled, (ToolpathGrid vm) => vm.IsDeleteToolpathsEnabled, DualBindingMode.OneWay, false, false);
                duplicateItem = WidgetFactory.CreateMenuItemWithIconFour(StringTable.Get(61679));
                duplicateItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.DuplicateSelected();
                duplicateItem.BindDataContext((ButtonMenuItem item) => item.Enabled, (ToolpathGrid vm) => vm.IsDuplicateToolpathsEnabled, DualBindingMode.OneWay, false, false);
                extraItemFive = WidgetFactory.CreateIconMenuItem(StringTable.Get(61690), StringTable.Get(61683));
                extraItemFive.Click += (sender, e) => RhinoTrimDocument.Toolpaths.PreviewToolpath();
                extraItemFive.BindDataContext((ButtonMenuItem item) => item.Enabled, (ToolpathGrid vm) => vm.IsSimulateToolpathEnabled, DualBindingMode.OneWay, false, false);
                exportItem = WidgetFactory.CreateMenuItemWithIconSeven(StringTable.Get(61572));
                exportItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.ExportToolpath();
                exportItem.BindDataContext((ButtonMenuItem item) => item.Enabled, (ToolpathGrid vm) => vm.IsExportToolpathEnabled, DualBindingMode.OneWay, false, false);
                extraItem = WidgetFactory.CreateMenuItemWithIconThree(StringTable.Get(61588));
                // Gets no Enabled binding, so this entry keeps its initial enabled state whatever
                // the grid's flags say.
                extraItem.Click += (sender, e) => RhinoTrimDocument.Toolpaths.SendToolpathToSimulator();
                // Display order comes from these Add calls, not from creation order; for example,
                // the transform item is built second but listed sixth.
                base.Items.Add(editItem);
                base.Items.Add(deleteItem);
                base.Items.Add(duplicateItem);
                base.Items.Add(exportItem);
                base.Items.Add(extraItemFive);
                base.Items.Add(extraItemTwo);
                base.Items.Add(extraItem);
            }

            /// <summary>
            /// Lazy creation: the first call builds the menu and later calls return the same
            /// object, so the click handlers and bindings are attached only once.
            /// </summary>
            internal static ToolpathContextMenu GetMenu()
            {
                if (instance == null)
                {
                    instance = new ToolpathContextMenu();
                }
                return instance;
            }

            /// <summary>
            /// Always replaces the cached menu, even when none existed yet. Any caller still
            /// holding the old menu keeps a separate object whose bindings point at the old
            /// DataContext.
            /// </summary>
            internal static void ResetMenu()
            {
                instance = new ToolpathContextMenu();
            }
        }

        internal class ToolpathToolbarPanel : Panel
        {
            /// <summary>
            /// Shared by every caller of GetPanel and replaced only through ResetPanel.
            /// </summary>
            private static ToolpathToolbarPanel panelInstance;

            private ImageView editImage;

            private ImageView transformImage;

            private ImageView deleteImage;

            private ImageView duplicateImage;

            private ImageView simulateImage;

            private ImageView exportImage;

            private ImageView extraImage;

            private ToolpathToolbarPanel()
            {
                // Buttons are 4 units smaller than a panel row; for example, a row height of 24
                // gives 20-unit buttons.
                int buttonSize = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;
                base.DataContext = RhinoTrimDocument.Toolpaths;
                editImage = WidgetFactory.IconButton.CreateIconButtonFour(StringTable.Get(61628), () => RhinoTrimDocument.Toolpaths.SimulateToolpath(), buttonSize);
                editImage.BindDataContext((ImageView view) => view.Enabled, (ToolpathGrid vm) => vm.IsEditToolpathEnabled, DualBindingMode.OneWay, false, false);
                // Unlike the single-string factory helpers used for the other buttons, this
                // constructor takes three strings plus the action and the size.
                transformImage = new WidgetFactory.IconButton(StringTable.Get(61774), StringTable.Get(61760), StringTable.Get(61779), () => RhinoTrimDocument.Toolpaths.TransformToolpaths(), buttonSize);
                transformImage.BindDataContext((ImageView view) => view.Enabled, (ToolpathGrid vm) => vm.IsTransformToolpathsEnabled, DualBindingMode.OneWay, false, false);
                deleteImage = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.Get(61822), () => RhinoTrimDocument.Toolpaths.DeleteSelected(), buttonSize);
                deleteImage.BindDataContext((ImageView view) => view.Enabled, (ToolpathGrid vm) => vm.IsDeleteToolpathsEnabled, DualBindingMode.OneWay, false, false);
                duplicateImage = WidgetFactory.IconButton.CreateIconButtonThree(StringTable.Get(61710), () => RhinoTrimDocument.Toolpaths.DuplicateSelected(), buttonSize);
                duplicateImage.BindDataContext((ImageView view) => view.Enabled, (ToolpathGrid vm) => vm.IsDuplicateToolpathsEnabled, DualBindingMode.OneWay, false, false);
                simulateImage = new WidgetFactory.IconButton(StringTable.Get(61721), StringTable.Get(61714), StringTable.Get(61756), () => RhinoTrimDocument.Toolpaths.PreviewToolpath(), buttonSize);
                simulateImage.BindDataContext((ImageView view) => view.Enabled, (ToolpathGrid vm) => vm.IsSimulateToolpathEnabled, DualBindingMode.OneWay, false, false);
                exportImage = WidgetFactory.IconButton.CreateIconButtonSix(StringTable.Get(61902), () => RhinoTrimDocument.Toolpaths.ExportToolpath(), buttonSize);
                exportImage.BindDataContext((ImageView view) => view.Enabled, (ToolpathGrid vm) => vm.IsExportToolpathEnabled, DualBindingMode.OneWay, false, false);
                extraImage = WidgetFactory.IconButton.CreateIconButtonOne(StringTable.Get(61918), () => RhinoTrimDocument.Toolpaths.SendToolpathToSimulator(), buttonSize);
                // Buttons run left to right with 5 units of padding and spacing, top-aligned, in
                // the same order as the context menu's items.
                base.Content = new StackLayout
                {
                    Padding = 5,
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Top,
                    Items = { editImage, deleteImage, duplicateImage, exportImage, simulateImage, transformImage, extraImage, null }
                };
            }

            /// <summary>
            /// Same lazy caching as GetMenu: the panel is built on the first call and reused
            /// afterwards.
            /// </summary>
            internal static ToolpathToolbarPanel GetPanel()
            {
                if (panelInstance == null)
                {
                    panelInstance = new ToolpathToolbarPanel();
                }
                return panelInstance;
            }

            /// <summary>
            /// Always builds a new panel; a previous panel already placed in a layout is not
            /// removed by this call.
            /// </summary>
            internal static void ResetPanel()
            {
                panelInstance = new ToolpathToolbarPanel();
            }
        }

        internal partial class SecondaryContextMenu : ContextMenu
        {
            /// <summary>
            /// Static, so one reference is shared by every use of the class rather than held per
            /// menu.
            /// </summary>
            private static SecondaryContextMenu instance;

            private ButtonMenuItem primaryItem;

            private ButtonMenuItem deleteItem;

            private ButtonMenuItem duplicateItem;
        }
    }
}
