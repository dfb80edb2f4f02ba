/*
 * Builds an Eto form for transforming objects. Every control is bound to a TransformTool view
 * model set as the form's DataContext, so user edits flow into the view model and its property
 * changes flow back. The three nested tab pages pick up that DataContext from the form and cover
 * grid copies, rotation and mirroring, and the selected tab is kept in step with the view model's
 * Type. A static reference to the latest dialog lets RefreshFrameList repopulate the RFrame combo
 * box from outside. Closing the form releases the tool, and the Transform button starts
 * RunTransformAsync.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;
using System;

class TransformDialog : Form
{
    /// <summary>
    /// Set by each constructor, so when a second dialog is built it replaces the first as the
    /// target of RefreshFrameList.
    /// </summary>
    static TransformDialog _form;
    TransformTool _vm;
    ComboBox _ddlRFrames;
    Button _btnAddRFrame;
    CheckBox _chkIncludeOriginal;
    CheckBox _chkPreview;
    TabControl _tabControl;
    GridTab _transformationsTab;
    RotateTab _rotationTab;
    MirrorTab _mirrorTab;
    Button _btnTransform;

    /// <summary>
    /// Replaces the combo box's whole DataStore with a fresh list from GetFrames. It does nothing
    /// until some dialog has been constructed.
    /// </summary>
    internal static void RefreshFrameList()
    {
        if(_form != null)
        {
            _form._ddlRFrames.DataStore = RhinoTrimDocument.RFrames.GetFrames();
        }
    }

    internal TransformDialog(TransformTool vm)
    {
        _form = this;
        _vm = vm;
        this.DataContext = _vm;
        // The view model is told to release its tool whenever the form closes, whatever closed it.
        this.Closed += (s, e) => _vm.ReleaseTool();

        // One-way binding: the view model can disable the whole form, and with it every child
        // control, by clearing IsFormEnabled.
        this.BindDataContext(c => c.Enabled, (TransformTool m) => m.IsFormEnabled, DualBindingMode.OneWay);
        _ddlRFrames = WidgetFactory.CreateComboBox(true);
        _ddlRFrames.DataStore = RhinoTrimDocument.RFrames.GetFrames();
        // The combo box holds RFrame objects while the view model holds Guids; an unmatched id
        // goes through FindFrame, and a null selection maps back to Guid.Empty.
        _ddlRFrames.SelectedValueBinding.BindDataContext(Binding.Property((TransformTool m) => m.RFrameId).Convert<object>(
           id => RhinoTrimDocument.RFrames.FindFrame(id),
           rf => rf != null ? (rf as RFrame).Id : Guid.Empty
        ), DualBindingMode.TwoWay);
        _btnAddRFrame = WidgetFactory.CreateButton("+",24,24);
        // The "+" button is enabled only while a frame id is set. Its click clears RFrameId to
        // Guid.Empty, and through this binding that also disables the button itself.
        _btnAddRFrame.BindDataContext(c => c.Enabled, Binding.Property((TransformTool m) => m.RFrameId).Convert(
           id => id != Guid.Empty
        ), DualBindingMode.OneWay);
        _btnAddRFrame.Click += (s, e) => _vm.RFrameId = Guid.Empty;

        _chkIncludeOriginal = WidgetFactory.CreateCheckBox();
        _chkIncludeOriginal.BindDataContext(c => c.Checked, (TransformTool m) => m.IncludeOriginal, DualBindingMode.TwoWay);
        _chkPreview = WidgetFactory.CreateCheckBox();
        _chkPreview.BindDataContext(c => c.Checked, (TransformTool m) => m.Preview, DualBindingMode.TwoWay);

        _transformationsTab = new GridTab(_vm);
        _rotationTab = new RotateTab();
        _mirrorTab = new MirrorTab(_vm);

        _tabControl = new TabControl
        {
            Pages =
            {
                _transformationsTab,
                _rotationTab,
                _mirrorTab
            }
        };
        // Converts between Type and tab index in the same order as Pages: Copy 0, Rotate 1, Mirror
        // 2. Any other Type gives -1, meaning no tab is selected. Any other index maps back to
        // None. Reordering Pages needs both switches changed to match.
        _tabControl.BindDataContext(c => c.SelectedIndex, Binding.Property((TransformTool m) => m.Type).Convert(
            t =>
            {
                switch (t)
                {
                    case TransformType.Copy:
                        return 0;
                    case TransformType.Rotate:
                        return 1;
                    case TransformType.Mirror:
                        return 2;
                    default:
                        return -1;
                }
            },
            i =>
            {
                switch (i)
                {
                    case 0:
                        return TransformType.Copy;
                    case 1:
                        return TransformType.Rotate;
                    case 2:
                        return TransformType.Mirror;
                    default:
                        return TransformType.None;
                }
            }
        ), DualBindingMode.TwoWay);

        _btnTransform = WidgetFactory.CreateWideButton("Transform");
        // Enabled follows IsTransformBtnEnabled, so the view model decides when a transform can
        // run.
        _btnTransform.BindDataContext(c => c.Enabled, (TransformTool m) => m.IsTransformBtnEnabled, DualBindingMode.TwoWay);
        // The returned task is not awaited, so the click handler returns at once while the
        // transform continues.
        _btnTransform.Click += (s, e) => _vm.RunTransformAsync();

        // Each AddSeparateRow gets its own table. Trailing nulls act as spacers that take the
        // spare width, so controls keep their natural size. The final empty row takes the spare
        // height and pushes everything to the top.
        var layout = WidgetFactory.CreateSpacedLayout(2, 2);
        layout.AddSeparateRow("RFrames", _ddlRFrames, _btnAddRFrame, null);
        layout.AddSeparateRow("Include Original", _chkIncludeOriginal, null);
        layout.AddSeparateRow("Preview", _chkPreview, null);
        layout.AddSeparateRow(_tabControl, null);
        layout.AddSeparateRow(null, _btnTransform);
        layout.AddSeparateRow(null);
        this.Content = layout;
    }

    /// <summary>
    /// The grid-copy tab edits counts and spacing in X and Y. It keeps the view model only for the
    /// reset icon.
    /// </summary>
    class GridTab : TabPage
    {
        TransformTool _vm;
        NumericMaskedTextBox<int> _txtXCount;
        NumericMaskedTextBox<int> _txtYCount;
        NumericMaskedTextBox<double> _txtXSpacing;
        NumericMaskedTextBox<double> _txtYSpacing;
        ImageView _imgReset;

        internal GridTab(TransformTool vm)
        {
            this.Text = "Transformations";
            _vm = vm;
            CreateControls();
            CreateLayout();
        }

        void CreateControls()
        {
            //X & Y Count
            _txtXCount = WidgetFactory.CreateIntegerInput(false, false);
            // Counts use integer inputs and spacings use decimal inputs, each bound two-way to its
            // own view model property.
            _txtXCount.ValueBinding.BindDataContext((TransformTool m) => m.XCount, DualBindingMode.TwoWay);
            _txtYCount = WidgetFactory.CreateIntegerInput(false, false);
            _txtYCount.ValueBinding.BindDataContext((TransformTool m) => m.YCount, DualBindingMode.TwoWay);

            //X & Y Spacing
            _txtXSpacing = WidgetFactory.CreateDecimalInput(true, true);
            _txtXSpacing.ValueBinding.BindDataContext((TransformTool m) => m.XSpacing, DualBindingMode.TwoWay);
            _txtYSpacing = WidgetFactory.CreateDecimalInput(true, true);
            _txtYSpacing.ValueBinding.BindDataContext((TransformTool m) => m.YSpacing, DualBindingMode.TwoWay);

            // The 24-pixel icon button runs ResetSettings when clicked.
            _imgReset = WidgetFactory.IconButton.CreateIconButtonSeven(ResourceFinder.Icon_Reset, ResetSettings, 24);

        }
        void CreateLayout()
        {
            DynamicLayout layout = WidgetFactory.CreateSpacedLayout(2, 2);
            layout.AddRow("X direction count:", _txtXCount);
            layout.AddRow("Y direction count:", _txtYCount);
            layout.AddRow("X spacing:", _txtXSpacing);
            layout.AddRow("Y spacing:", _txtYSpacing);
            // AutoSized keeps the icon at its own size instead of stretching it across the column.
            layout.AddRow(null, TableLayout.AutoSized(_imgReset));
            this.Content = layout;
        }
        /// <summary>
        /// Delegates to the view model's PickSpacing; the new spacing values reach the text boxes
        /// through their bindings.
        /// </summary>
        void ResetSettings()
        {
            _vm.PickSpacing();
        }

    }

    /// <summary>
    /// This tab holds no view model reference; its bindings resolve through the DataContext
    /// inherited from the form.
    /// </summary>
    class RotateTab : TabPage
    {
        NumericMaskedTextBox<int> _txtRotCount;
        NumericMaskedTextBox<double> _txtAngle;
        internal RotateTab()
        {
            this.Text = "Rotation";
            CreateControls();
            CreateLayout();
        }
        void CreateControls()
        {
            _txtRotCount = WidgetFactory.CreateIntegerInput(false, false);
            // RotCount is the number of rotated cuts and AngleDegrees the angle entered in
            // degrees, both bound two-way.
            _txtRotCount.ValueBinding.BindDataContext((TransformTool m) => m.RotCount, DualBindingMode.TwoWay);
            _txtAngle = WidgetFactory.CreateDecimalInput(true, true);
            _txtAngle.ValueBinding.BindDataContext((TransformTool m) => m.AngleDegrees, DualBindingMode.TwoWay);
        }
        void CreateLayout()
        {
            DynamicLayout layout = WidgetFactory.CreateSpacedLayout(2, 2);
            layout.AddRow("Amount of cuts:", _txtRotCount);
            layout.AddRow("Angle of rotation:", _txtAngle);
            // An empty row fills the remaining height so the two inputs sit at the top.
            layout.AddRow(null, null);
            this.Content = layout;
        }
    }
    /// <summary>
    /// The mirror tab picks a world plane or a custom plane and sets cut-direction and RFrame
    /// options. It keeps the view model for the custom-plane button.
    /// </summary>
    class MirrorTab : TabPage
    {
        TransformTool _vm;
        RadioButtonList _rdoMirrorPlane;
        Button _btnSetCustom;
        CheckBox _chkReverseCutDirection;
        CheckBox _chkMirrorRFrame;
        internal MirrorTab(TransformTool vm)
        {
            _vm = vm;
            this.Text = "Mirror";
            CreateControls();
            CreateLayout();
        }
        void CreateControls()
        {
            _rdoMirrorPlane = new RadioButtonList();
            _rdoMirrorPlane.Orientation = Orientation.Horizontal;
            // Items are added in the order XY, YZ, ZX, None. The converter below relies on these
            // positions, with the item text and key taken from the enum names.
            _rdoMirrorPlane.Items.Add(WidgetFactory.CreateListItem(WorldPlane.XY.ToString(), WorldPlane.XY.ToString()));
            _rdoMirrorPlane.Items.Add(WidgetFactory.CreateListItem(WorldPlane.YZ.ToString(), WorldPlane.YZ.ToString()));
            _rdoMirrorPlane.Items.Add(WidgetFactory.CreateListItem(WorldPlane.ZX.ToString(), WorldPlane.ZX.ToString()));
            _rdoMirrorPlane.Items.Add(WidgetFactory.CreateListItem(WorldPlane.None.ToString(), WorldPlane.None.ToString()));
            // Maps XY to 0, YZ to 1 and ZX to 2; every other plane, None included, selects the
            // last item, 3. Going back, 3 and any other index, such as -1 when nothing is
            // selected, become None.
            _rdoMirrorPlane.BindDataContext(c => c.SelectedIndex, Binding.Property((TransformTool m) => m.MirrorPlane).Convert(
            p =>
            {
                switch (p)
                {
                    case WorldPlane.XY:
                        return 0;
                    case WorldPlane.YZ:
                        return 1;
                    case WorldPlane.ZX:
                        return 2;
                    default:
                        return 3;
                }
            },
            i =>
            {
                switch (i)
                {
                    case 0:
                        return WorldPlane.XY;
                    case 1:
                        return WorldPlane.YZ;
                    case 2:
                        return WorldPlane.ZX;
                    default:
                        return WorldPlane.None;
                }
            }
            ), DualBindingMode.TwoWay);

            _btnSetCustom = WidgetFactory.CreateButton("Set from origin");
            // Hands plane picking to the view model's PickMirrorPlane. The radio list shows the
            // result only through the MirrorPlane binding.
            _btnSetCustom.Click += (s, e) => _vm.PickMirrorPlane();

            _chkReverseCutDirection = WidgetFactory.CreateCheckBox();
            _chkReverseCutDirection.BindDataContext(
                c => c.Checked,
                (TransformTool m) => m.ReverseCutDirection,
                DualBindingMode.TwoWay);

            _chkMirrorRFrame = WidgetFactory.CreateCheckBox();
            // Both option checkboxes bind two-way, so the view model always holds the current
            // checked state.
            _chkMirrorRFrame.BindDataContext(
                c => c.Checked,
                (TransformTool m) => m.MirrorRFrame,
                DualBindingMode.TwoWay);
        }
        void CreateLayout()
        {
            DynamicLayout layout = WidgetFactory.CreateSpacedLayout(2, 2);
            layout.AddSeparateRow("Mirror plane:", _rdoMirrorPlane, null);
            layout.AddSeparateRow(_btnSetCustom, null);
            layout.AddSeparateRow("Reverse cut direction:", _chkReverseCutDirection, null);
            layout.AddSeparateRow("Mirror RFrame:", _chkMirrorRFrame, null);
            // A trailing empty row takes the spare height, keeping the mirror options at the top
            // of the tab.
            layout.AddSeparateRow(null);
            this.Content = layout;
        }

    }
}
