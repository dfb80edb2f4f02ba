/*
 * Builds the feed-and-speed section of the hole editor. It binds a spindle-direction radio list,
 * five decimal rate boxes and a rapid-transfer checkbox to a ToolpathForm set as the panel's
 * DataContext, so edits flow straight back into that model. The whole panel follows the model's
 * lock flag, and the transfer-rate row follows the rapid-transfer flag. A second panel declares
 * the controls and model reference used for safety geometry, plane and sphere transfer settings
 * and plunge, approach and retract distances.
 */
using Eto.Forms;
using Eto.Drawing;
using RhinoTrim.Models;

partial class HoleEditorForm : Form
{
    internal partial class DimensionPanel : ScrollableSection
    {
        internal DimensionPanel(ToolpathForm toolpath) : base("ThicknessAdjustForm", "ThicknessAdjustTip")
        {
            model = toolpath;
            // Every BindDataContext call below resolves its property path against this
            // ToolpathForm, so the model must be the DataContext for the controls to show and
            // write its values.
            DataContext = model;
            // One-way inverted binding: when IsLocked is true the panel and all its child controls
            // are disabled, and editing returns as soon as the lock clears.
            this.BindDataContext(c => c.Enabled, Binding.Property((ToolpathForm m) => m.IsLocked).Convert(l => !l), DualBindingMode.OneWay);
            // A height of -1 leaves the height to the layout while fixing the width at 365.
            Size = new Size(365, -1);
            spindleDirectionList = WidgetFactory.CreateRadioList(Orientation.Horizontal);
            spindleDirectionList.Items.Add(WidgetFactory.CreateListItem("CCW", "CCW"));
            spindleDirectionList.Items.Add(WidgetFactory.CreateListItem("CW", "CW"));
            // Two-way key mapping: SpindleDirection.CCW shows as "CCW" and every other direction
            // as "CW"; going back, only the key "CCW" yields CCW and any other key yields CW.
            spindleDirectionList.SelectedKeyBinding.BindDataContext(Binding.Property((ToolpathForm m) => m.SpindleDir).Convert(
                     d => d == SpindleDirection.CCW ? "CCW" : "CW",
                     y => y == "CCW" ? SpindleDirection.CCW : SpindleDirection.CW), DualBindingMode.TwoWay);
            spindleRateBox = WidgetFactory.CreateDecimalInput(true, false);
            spindleRateBox.ValueBinding.BindDataContext((ToolpathForm m) => m.SpindleRate, DualBindingMode.TwoWay);
            cuttingRateBox = WidgetFactory.CreateDecimalInput(true, false);
            cuttingRateBox.ValueBinding.BindDataContext((ToolpathForm m) => m.CuttingRate, DualBindingMode.TwoWay);
            plungingRateBox = WidgetFactory.CreateDecimalInput(true, false);
            plungingRateBox.ValueBinding.BindDataContext((ToolpathForm m) => m.PlungingRate, DualBindingMode.TwoWay);
            leadsRateBox = WidgetFactory.CreateDecimalInput(true, false);
            leadsRateBox.ValueBinding.BindDataContext((ToolpathForm m) => m.LeadsRate, DualBindingMode.TwoWay);
            transferRateBox = WidgetFactory.CreateDecimalInput(true, false);
            transferRateBox.ValueBinding.BindDataContext((ToolpathForm m) => m.TransferRate, DualBindingMode.TwoWay);
            // When RapidTransfer is true the transfer rate is not used for input, so the box is
            // disabled; the label below gets the same inverted binding so the row greys out as a
            // unit.
            transferRateBox.BindDataContext(c => c.Enabled, Binding.Property((ToolpathForm m) => m.RapidTransfer).Convert(r => !r), DualBindingMode.OneWay);
            transferRateLabel = WidgetFactory.CreateLabel("TransferRate");
            transferRateLabel.BindDataContext(c => c.Enabled, Binding.Property((ToolpathForm m) => m.RapidTransfer).Convert(r => !r), DualBindingMode.OneWay);
            rapidTransferCheckBox = WidgetFactory.CreateCheckBox();
            // The cast to bool? matches the nullable type of CheckedBinding, letting the checkbox
            // write RapidTransfer back two-way.
            rapidTransferCheckBox.CheckedBinding.BindDataContext((ToolpathForm m) => (bool?)m.RapidTransfer, DualBindingMode.TwoWay);
            rapidTransferCheckBox.ToolTip = "RapidTransferTip";
            var mainLayout = new TableLayout();
            mainLayout.Padding = new Padding(5);
            mainLayout.Spacing = new Size(5, 5);
            mainLayout.Rows.Add(TableLayout.AutoSized(new GroupBox
            {
                Text = "ThicknessAdjustForm",
                Padding = 5,
                Content = new TableLayout
                {
                    Spacing = new Size(2, 2),
                    Rows =
                    {
                        new TableRow("SpindleDir", spindleDirectionList),
                        new TableRow("SpindleRate", spindleRateBox),
                        new TableRow("CuttingRate", cuttingRateBox),
                        new TableRow("PlungingRate", plungingRateBox),
                        new TableRow("LeadsRate", leadsRateBox),
                        new TableRow(transferRateLabel, transferRateBox),
                        new TableRow("Rapid", rapidTransferCheckBox),
                    }
                }
            }));
            // A null row takes up the leftover vertical space, which keeps the group box pinned to
            // the top of the scrollable section.
            mainLayout.Rows.Add(null);
            Content = mainLayout;
        }
    }

    internal partial class SafetyGeometryPanel : ScrollableSection
    {
        private ComboBox SafetyGeometryCombo;
        private CheckBox ClearanceConduitCheckBox;
        private GroupBox SafetyGroup;
        private Layout PlaneLayout;
        private CheckBox UseRFrameCheckBox;
        private NumericMaskedTextBox<double> TransferPlaneHeightBox;
        private ImageView PlaneCaptureButton;
        private ImageView PlaneResetButton;
        private Layout SphereLayout;
        private ImageView SphereCaptureButton;
        private ImageView SphereResetButton;
        private Label TransferSphereCenterLabel;
        private ImageView SphereCenterButton;
        private CheckBox LockSphereCenterCheckBox;
        private NumericMaskedTextBox<double> TransferSphereRadiusBox;
        private NumericMaskedTextBox<double> PlungeDistanceBox;
        private NumericMaskedTextBox<double> ApproachDistanceBox;
        private NumericMaskedTextBox<double> RetractDistanceBox;
        /// <summary>
        /// The ToolpathForm whose safety and transfer settings these controls represent.
        /// </summary>
        private ToolpathForm machineModel;
    }
}
