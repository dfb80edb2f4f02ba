/*
 * Builds the Drill/Tap options panel of the hole editor, a scrollable section whose controls are
 * bound through Eto data binding to the ToolpathHoleForm passed to the constructor. The model is
 * made the DataContext first, and the controls placed into Content at the end inherit it, which is
 * what their BindDataContext calls resolve against. Converters on OperationRules.Default turn the
 * model's OperationType into the Enabled state of the operation-specific controls and groups, so a
 * change of operation in the combo box re-gates them. The whole panel is disabled while IsLocked
 * is true, and the controls are stacked as group boxes in one vertical table.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;

internal partial class HoleEditorForm : Form
{
    internal partial class CurveOptionsPanel : ScrollableSection
    {
        internal CurveOptionsPanel(ToolpathHoleForm v) : base("7253656d-4c76-4cd4-8da2-c0dc7cea4530", "Drill/Tap")
        {
            // The model is kept in a field as well as set as DataContext, so the constructor's own
            // code, such as the initial selection switch, can read it directly.
            optionsModel = v;
            DataContext = optionsModel;
            // One-way only: the panel's Enabled is the negation of IsLocked, read here through a
            // ToolpathForm expression, and toggling Enabled never writes back to the model.
            this.BindDataContext(s => s.Enabled, Binding.Property((ToolpathForm m) => m.IsLocked).Convert<bool>(OperationRules.Default.Negate), DualBindingMode.OneWay);
            // A height of -1 leaves the height to the layout, while the width stays fixed at 365.
            Size = new Size(365, -1);
            operationComboBox = WidgetFactory.CreateComboBox(true);
            // Each item uses the same string as key and text, and these keys are the values that
            // the SelectedKey assignments and the SelectedKey binding below must match.
            operationComboBox.Items.AddRange(new IListItem[] { WidgetFactory.CreateListItem("Drill", "Drill"), WidgetFactory.CreateListItem("Counter Sink", "Counter Sink"), WidgetFactory.CreateListItem("Peck Drill", "Peck Drill"), WidgetFactory.CreateListItem("Ream", "Ream"), WidgetFactory.CreateListItem("Tap", "Tap") });
            // The handler is attached before the initial key is set, so that first selection can
            // also reach OnOperationChanged if the combo raises the event for changes made in
            // code.
            operationComboBox.SelectedValueChanged += OnOperationChanged;

            // The starting key is set straight from the model; an OperationType outside these five
            // cases leaves the combo box with no selection.
            switch(optionsModel.OperationType)
            {
                case DrillTapOperation.Drill: operationComboBox.SelectedKey="Drill";break;
                case DrillTapOperation.CounterSink: operationComboBox.SelectedKey = "Counter Sink"; break;
                case DrillTapOperation.PeckDrill: operationComboBox.SelectedKey = "Peck Drill"; break;
                case DrillTapOperation.Ream: operationComboBox.SelectedKey = "Ream"; break;
                case DrillTapOperation.Tap: operationComboBox.SelectedKey = "Tap"; break;
            }
            // Two-way binding: GetOperationLabel maps the model's operation to a key for display,
            // and ParseOperation maps a chosen key back into OperationType, which in turn drives
            // every OperationType-based Enabled binding in this panel.
            operationComboBox.BindDataContext(c => c.SelectedKey, Binding.Property((ToolpathHoleForm m) => m.OperationType).Convert<string>(OperationRules.Default.GetOperationLabel, OperationRules.Default.ParseOperation));
            outputCycleCheckBox = WidgetFactory.CreateCheckBox();
            // The generic arguments are spelled out because CheckBox.Checked is a nullable bool,
            // so the model property is bound as bool?.
            outputCycleCheckBox.BindDataContext<CheckBox, ToolpathHoleForm, bool?>(c => c.Checked, m => m.OutputCycle);
            // Output Cycle can be edited only while the model reports IsOutputCycleEnabled; the
            // binding never writes back.
            outputCycleCheckBox.BindDataContext((CheckBox c) => c.Enabled, (ToolpathHoleForm m) => m.IsOutputCycleEnabled, DualBindingMode.OneWay);
            diameterFilterCheckBox = WidgetFactory.CreateCheckBox();
            diameterFilterCheckBox.BindDataContext<CheckBox, ToolpathHoleForm, bool?>(c => c.Checked, m => m.DiameterFilter);
            diameterFilterCheckBox.ToolTip = "When true, tools with a diameter outside the nominal rate will not be considered.";
            // Enabled here is IsDrillOrPeck applied to OperationType, so switching the operation
            // in the combo box re-evaluates it.
            diameterFilterCheckBox.BindDataContext(c => c.Enabled, Binding.Property((ToolpathHoleForm m) => m.OperationType).Convert<bool>(OperationRules.Default.IsDrillOrPeck), DualBindingMode.OneWay);
            clearanceBox = WidgetFactory.CreateDecimalInput(true, false);
            clearanceBox.BindDataContext(c=>c.Value, (ToolpathHoleForm m)=>m.Clearance);
            clearanceBox.ToolTip = "Distance above the hole where to perform rapid move engage";
            startDistanceBox = WidgetFactory.CreateDecimalInput(true, false);
            startDistanceBox.BindDataContext(c => c.Value, (ToolpathHoleForm m) => m.Start);
            startDistanceBox.ToolTip = "When engaging for a cutting operation, distance above where to transition from rapid move to feed rate move";
            dwellBox = WidgetFactory.CreateDecimalInput(true, false);
            dwellBox.BindDataContext(c => c.Value, (ToolpathHoleForm m) => m.Dwell);


            relativeToHoleDepthCheckBox = WidgetFactory.CreateCheckBox();
            relativeToHoleDepthCheckBox.BindDataContext<CheckBox, ToolpathHoleForm, bool?>(c => c.Checked, m => m.RelativeToHoleDepth);


            // Unlike the other decimal inputs, depth is created with true as its second argument.
            depthBox = WidgetFactory.CreateDecimalInput(true, true);
            depthBox.BindDataContext(c => c.Value, (ToolpathHoleForm m) => m.Depth);
            // Depth is editable only while IsNotCounterSink returns true for the current
            // operation.
            depthBox.BindDataContext(c => c.Enabled, Binding.Property((ToolpathHoleForm m) => m.OperationType).Convert<bool>(OperationRules.Default.IsNotCounterSink), DualBindingMode.OneWay);

			depthLabel = new Label();
			// The depth row's caption is not fixed text: GetFlagLabel derives it from
			// RelativeToHoleDepth, so ticking that checkbox changes the label. No back conversion
			// is given, so the text never updates the model.
			depthLabel.BindDataContext(c=>c.Text, Binding.Property((ToolpathHoleForm m) => m.RelativeToHoleDepth).Convert<string>(OperationRules.Default.GetFlagLabel));
            peckBox = WidgetFactory.CreateDecimalInput(true, false);
            peckBox.BindDataContext(c => c.Value, (ToolpathHoleForm m) => m.Peck);
            peckReductionFactorBox = WidgetFactory.CreateDecimalInput(true, false);
            peckReductionFactorBox.BindDataContext(c => c.Value, (ToolpathHoleForm m) => m.PeckReductionFactor);
            peckReductionFactorBox.ToolTip = "The peck reduction factor to a multiplier based on the Fanuc convention, e.g 0 means no reduction (peck depths are static) and .11 leads to an increase in speed each peck";
            minimumPeckBox = WidgetFactory.CreateDecimalInput(true, false);
            minimumPeckBox.BindDataContext(c => c.Value, (ToolpathHoleForm m) => m.MinimumPeck);
            peckRetractDistanceBox = WidgetFactory.CreateDecimalInput(true, false);
            peckRetractDistanceBox.BindDataContext(c => c.Value, (ToolpathHoleForm m) => m.PeckRetractDistance);
            peckRetractDistanceBox.ToolTip = "After each peck, the tool will retract by this length into the hole to create a path for cutter evacuation";
            peckApproachDistanceBox = WidgetFactory.CreateDecimalInput(true, false);
            peckApproachDistanceBox.BindDataContext(c => c.Value, (ToolpathHoleForm m) => m.PeckApproachDistance);
            peckApproachDistanceBox.ToolTip = "After each retraction, the tool will rapid move this distance towards the hole before transitioning to feed rate move";
            // J is taken as an integer, unlike the other numeric settings in the peck group, which
            // use decimal inputs.
            jBox = WidgetFactory.CreateIntegerInput(false, false);
            jBox.BindDataContext(c=>c.Value, (ToolpathHoleForm m)=>m.J );
            jBox.ToolTip = "J is the 'depth of first peck / reduced peck depth' parameter for G83 Peck Drilling. J fires once at the very first drill-down move after the rapid approach — it is a special 'first peck memory' value, not a per-peck override. If 0, the control defaults to using Q (incremental shallow peck) while descending. ";
            peckGroup = new GroupBox()
            {
                Text = "Drill, Tap, Peck and Ream settings",
                Padding = 5,
                Content = new TableLayout()
                {
                     Spacing =new Size(2,2),

                    Rows =
                    {
                        new TableRow("Peck Distance (mm)", peckBox),
                        new TableRow("Min Peck (mm)", minimumPeckBox),
                        new TableRow("Reduction Factor (mm)", peckReductionFactorBox),
                        new TableRow("Retract Distance (mm)", peckRetractDistanceBox),
                        new TableRow("Appraoch Distance (mm)", peckApproachDistanceBox),
                        new TableRow("J (see tooltip)", jBox)
                    }
                }
            };
            // The whole peck group's Enabled follows IsPeckDrill on OperationType, so its six rows
            // are gated together rather than one by one.
            peckGroup.BindDataContext(s => s.Enabled, Binding.Property((ToolpathHoleForm m) => m.OperationType).Convert<bool>(OperationRules.Default.IsPeckDrill), DualBindingMode.OneWay);

            counterSinkDiameterBox = WidgetFactory.CreateDecimalInput(true, false);
            counterSinkDiameterBox.BindDataContext(c => c.Value, (ToolpathHoleForm m) => m.CounterSinkDiameter);
			counterSinkGroup = new GroupBox()
			{
				Text = "Counter Sink",
				Padding = 5,
				Content = new TableLayout()
				{   Spacing =new Size(2,2),
					Rows =
					{
						new TableRow("Counter Sink Diameter (mm)", counterSinkDiameterBox),
					}
				}
			};
			// Only the counter-sink group follows IsCounterSink, while the depth box above follows
			// IsNotCounterSink, so a counter-sink operation edits the diameter in place of the
			// depth.
			counterSinkGroup.BindDataContext(s => s.Enabled, Binding.Property((ToolpathHoleForm m) => m.OperationType).Convert<bool>(OperationRules.Default.IsCounterSink), DualBindingMode.OneWay);

			rigidTappingCheckBox = WidgetFactory.CreateCheckBox();
			rigidTappingCheckBox.BindDataContext<CheckBox, ToolpathHoleForm, bool?>(s=>s.Checked, m=>m.RigidTapping);

			spindleOrientationBox = WidgetFactory.CreateDecimalInput(true, false);
			// The orientation passes through ClampAngle both ways, so an entered value is
			// written back to SpindleOrientation capped at 360.
			spindleOrientationBox.BindDataContext(s => s.Value, Binding.Property((ToolpathHoleForm m) => m.SpindleOrientation).Convert<double>(OperationRules.Default.ClampAngle, OperationRules.Default.ClampAngle));
			// The tooltip adds that the sign's direction depends on the tap, so this value can be
			// either handedness.
			spindleOrientationBox.ToolTip = "Orientation in degrees from +X to the drill tip - positive can be right or left hand depending on your tap";
			tapGroup = new GroupBox()
			{
				Text = "Tap/Thread settings",
				Padding = 5,
				Content = new TableLayout()
				{
					Spacing =new Size(2,2),
					Rows =
					{
						new TableRow("Use Rigid Thread Tapping (rigid tap)", rigidTappingCheckBox),
						new TableRow("Spindle Orientation (degrees)", spindleOrientationBox)
					}
				}
			};
			// The tap group's Enabled follows IsTap on the current OperationType.
			tapGroup.BindDataContext(s => s.Enabled, Binding.Property((ToolpathHoleForm m) => m.OperationType).Convert<bool>(OperationRules.Default.IsTap), DualBindingMode.OneWay);

			// Every row is auto-sized, and the trailing null row takes up the remaining height, so
			// the groups stay packed at the top as the section grows taller.
			Content = new TableLayout()
			{
				Padding = 5,
				Spacing = new Size(5,5),
				Rows={ TableLayout.AutoSized(new GroupBox()
					{
						Text = "Output Options",
						Padding = 5,
						Content = new TableLayout()
						{
							Spacing = new Size(2,2),
							Rows =
							{
								new TableRow("Operation", TableLayout.AutoSized(operationComboBox)),
								new TableRow("Output Cycle", TableLayout.AutoSized(outputCycleCheckBox)),
								new TableRow("Diameter Filter", TableLayout.AutoSized(diameterFilterCheckBox)),
								new TableRow("Dwell time (ms)", TableLayout.AutoSized(dwellBox)),
								new TableRow("Clearance Distance (mm)", TableLayout.AutoSized(clearanceBox)),
								new TableRow("Start Distance (mm)", TableLayout.AutoSized(startDistanceBox)),
								new TableRow(depthLabel, TableLayout.AutoSized(depthBox)),
								new TableRow("Relative to hole depth", relativeToHoleDepthCheckBox)
							}
						}
					}),
					TableLayout.AutoSized(peckGroup),
					TableLayout.AutoSized(counterSinkGroup),TableLayout.AutoSized(tapGroup),
					null
				} };
		}
	}
}
