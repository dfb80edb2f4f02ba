/*
 * Builds a scrollable settings section that edits cycle codes and NC block templates held on a
 * PostSettingsForm object. The constructor makes that object the section's DataContext and creates
 * one input control per setting. It binds each control to its matching property and arranges the
 * controls in two group boxes. The first group sets short code fields beside their labels. The
 * second stacks each template label above its field, and the label's tooltip lists the help
 * entries for that template. The section keeps no state of its own beyond the bound controls, so
 * values are read and saved through the settings object.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Properties;

internal partial class SettingsForm : Form
{
    #region Nested Types
    private partial class CannedCycleEditor : ScrollableSection
    {
        /// <summary>
        /// Takes the settings object that every binding below reads and writes; the section title
        /// comes from the localized string passed to the base constructor.
        /// </summary>
        internal CannedCycleEditor(PostSettingsForm mdc) : base(Strings.UserSettingsDialogCannedCyclesSectionLabel, null)
        {
            // The DataContext is set before any control is built, so the bindings made below have
            // an object to resolve against. The child controls take this DataContext from their
            // parent once they are placed in Content, since Eto controls inherit DataContext down
            // the control tree.
            DataContext = mdc;

            // Every field in this constructor is bound TwoWay. An edit writes straight back to the
            // settings object, and changes to that object show up in the control.
            cycleStopCodeBox = WidgetFactory.CreateTextBox();
            // Each binding names its property through a typed lambda, so renaming a
            // PostSettingsForm property without updating the matching expression here fails at
            // compile time rather than silently unbinding the field.
            cycleStopCodeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleStopCode, DualBindingMode.TwoWay);

            cycleStopBlockBox = WidgetFactory.CreateWideTextBox();
            // The wide box is bound exactly like the short code boxes. Only the factory method
            // differs, so the width choice has no effect on the value that is stored.
            cycleStopBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleStopBlock, DualBindingMode.TwoWay);

            // Multi-line templates use a TextArea instead of a text box. Spell checking is off so
            // template tokens are not underlined as misspellings.
            nextCycleLocationBlockArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            // A TextArea's text binding carries the whole multi-line string, line breaks included,
            // to the bound property.
            nextCycleLocationBlockArea.TextBinding.BindDataContext((PostSettingsForm m) => m.NextCycleLocationBlock, DualBindingMode.TwoWay);

            // There are seven TextAreas in this constructor, and each one repeats the same 200 by
            // 150, no-spell-check initializer, so a size change must be made in every one.
            lastCycleLocationBlockArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            lastCycleLocationBlockArea.TextBinding.BindDataContext((PostSettingsForm m) => m.LastCycleLocationBlock, DualBindingMode.TwoWay);

            // The starting-plane and reference-plane retract codes are separate settings. Each has
            // its own short box and its own label row in the command group.
            startingPlaneRetractCodeBox = WidgetFactory.CreateTextBox();
            startingPlaneRetractCodeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.StartingPlaneRetractCode, DualBindingMode.TwoWay);

            referencePlaneRetractCodeBox = WidgetFactory.CreateTextBox();
            referencePlaneRetractCodeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.ReferencePlaneRetractCode, DualBindingMode.TwoWay);

            // The reference-plane, depth and dwell templates use wide boxes and land in the
            // template group, each under a label whose tooltip lists that template's help entries.
            cycleReferencePlaneBlockBox = WidgetFactory.CreateWideTextBox();
            cycleReferencePlaneBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleReferencePlaneBlock, DualBindingMode.TwoWay);

            cycleDepthBlockBox = WidgetFactory.CreateWideTextBox();
            cycleDepthBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleDepthBlock, DualBindingMode.TwoWay);

            cycleDwellBlockBox = WidgetFactory.CreateWideTextBox();
            cycleDwellBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleDwellBlock, DualBindingMode.TwoWay);

            // This numeric field binds through ValueBinding rather than TextBinding, so the
            // property is tied to the control's value instead of its text.
            cycleDwellCoordinatePlacesBox = WidgetFactory.CreateIntegerInput(false, false);
            cycleDwellCoordinatePlacesBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.CycleDwellCoordinatePlaces, DualBindingMode.TwoWay);

            cycleDwellTrailingZeroesCheck = WidgetFactory.CreateCheckBox();
            // A check box offers no TextBinding, so the binding is made on the control itself
            // through its Checked property. Checked is a nullable bool, and the cast makes the
            // model expression match that type.
            cycleDwellTrailingZeroesCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => (bool?)m.CycleDwellTrailingZeroes, DualBindingMode.TwoWay);

            // Each cycle type with a code field gets a short code box here and a separate template
            // field. The code boxes go in the command group and the templates in the template
            // group.
            drillCycleCodeBox = WidgetFactory.CreateTextBox();
            drillCycleCodeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.DrillCycleCode, DualBindingMode.TwoWay);

            // The drill template is a multi-line area, unlike the single-line code box above it.
            drillCycleBlockArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            drillCycleBlockArea.TextBinding.BindDataContext((PostSettingsForm m) => m.DrillCycleBlock, DualBindingMode.TwoWay);

            // The peck-drill code and template follow the same pairing as drill: a short box for
            // the code and a multi-line area for the block.
            peckDrillCycleCodeBox = WidgetFactory.CreateTextBox();
            peckDrillCycleCodeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckDrillCycleCode, DualBindingMode.TwoWay);

            peckDrillCycleBlockArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            peckDrillCycleBlockArea.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckDrillCycleBlock, DualBindingMode.TwoWay);

            // Six peck-related template boxes follow: peck, minimum peck, reduction factor,
            // approach distance, retract distance and exit count. In the layout they sit between
            // the drill and peck-drill templates, not after peck drill as they are built here.
            peckBlockBox = WidgetFactory.CreateWideTextBox();
            peckBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckBlock, DualBindingMode.TwoWay);

            minimumPeckBlockBox = WidgetFactory.CreateWideTextBox();
            minimumPeckBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.MinimumPeckBlock, DualBindingMode.TwoWay);

            // The reduction factor is kept as a text template like its neighbours, not as a
            // numeric input, so whatever is typed is stored as text.
            peckReductionFactorBlockBox = WidgetFactory.CreateWideTextBox();
            peckReductionFactorBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckReductionFactorBlock, DualBindingMode.TwoWay);

            peckApproachDistanceBlockBox = WidgetFactory.CreateWideTextBox();
            peckApproachDistanceBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckApproachDistanceBlock, DualBindingMode.TwoWay);

            peckRetractDistanceBlockBox = WidgetFactory.CreateWideTextBox();
            peckRetractDistanceBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckRetractDistanceBlock, DualBindingMode.TwoWay);

            // The exit-count template is the last of the six peck boxes in the layout as well as
            // here.
            peckExitCountBlockBox = WidgetFactory.CreateWideTextBox();
            peckExitCountBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckExitCountBlock, DualBindingMode.TwoWay);

            // The ream code box is placed in the command group between the peck-drill and tap
            // codes.
            reamCycleCodeBox = WidgetFactory.CreateTextBox();
            reamCycleCodeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.ReamCycleCode, DualBindingMode.TwoWay);

            reamCycleBlockArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            reamCycleBlockArea.TextBinding.BindDataContext((PostSettingsForm m) => m.ReamCycleBlock, DualBindingMode.TwoWay);

            // The tap code box is the last row of the command group.
            tapCycleCodeBox = WidgetFactory.CreateTextBox();
            tapCycleCodeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.TapCycleCode, DualBindingMode.TwoWay);

            tapCycleBlockArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            tapCycleBlockArea.TextBinding.BindDataContext((PostSettingsForm m) => m.TapCycleBlock, DualBindingMode.TwoWay);

            // The rigid-tap template is bound like the other areas and is placed as the final row
            // of the template group.
            rigidTapCycleBlockArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            rigidTapCycleBlockArea.TextBinding.BindDataContext((PostSettingsForm m) => m.RigidTapCycleBlock, DualBindingMode.TwoWay);

            // The spindle-orientation template is built last but is placed in the layout between
            // the ream and tap templates, so creation order here does not set display order.
            cycleSpindleOrientationBlockBox = WidgetFactory.CreateWideTextBox();
            cycleSpindleOrientationBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleSpindleOrientationBlock, DualBindingMode.TwoWay);

            // The outer layout has three rows: the command group, auto-sized so it takes only the
            // height its fields need; the template group; and a trailing null, which is an empty
            // row. In the command group each TableRow gets a localized string and a control,
            // giving a label column beside the field column. The template group lists each label
            // and each control as its own row, so every label sits above its field. Each tooltip
            // is the shared NC-block tip followed by that template's help entries joined with
            // Strings.Comma; entries A, B, C give tip, A, comma, B, comma, C.
            Content = new TableLayout
            {
                Padding = 10,
                Spacing = new Size(5, 5),
                Rows =
                {
                    TableLayout.AutoSized(new GroupBox
                    {
                        Text = Strings.UserSettingsDialogCommandSequenceGroupBoxLabel,
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5,5),
                            Rows =
                            {
                                new TableRow(Strings.UserSettingsDialogCycleStopCodeTextBoxLabel, cycleStopCodeBox),
                                new TableRow(Strings.UserSettingsDialogStartingPlaneRetractCodeTextBoxLabel, startingPlaneRetractCodeBox),
                                new TableRow(Strings.UserSettingsDialogReferencePlaneRetractCodeTextBoxLabel, referencePlaneRetractCodeBox),
                                new TableRow(Strings.UserSettingsDialogCycleDwellCoordinatePlacesNumericUpDownLabel, cycleDwellCoordinatePlacesBox),
                                new TableRow(Strings.UserSettingsDialogCycleDwellTrailingZeroesCheckBoxLabel, cycleDwellTrailingZeroesCheck),
                                new TableRow(Strings.UserSettingsDialogDrillCycleCodeTextBoxLabel, drillCycleCodeBox),
                                new TableRow(Strings.UserSettingsDialogPeckDrillCycleCodeTextBoxLabel, peckDrillCycleCodeBox),
                                new TableRow(Strings.UserSettingsDialogReamCycleCodeTextBoxLabel, reamCycleCodeBox),
                                new TableRow(Strings.UserSettingsDialogTapCycleCodeTextBoxLabel, tapCycleCodeBox)
                            }
                        }
                    }),
                    new GroupBox
                    {
                        Text = "Block templates:",
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5,5),
                            Rows =
                            {
                                new Label { Text = Strings.UserSettingsDialogCycleStopBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.CycleStopBlock))},
                                cycleStopBlockBox,
                                new Label { Text = Strings.UserSettingsDialogNextCycleLocationBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.NextCycleLocationBlock))},
                                nextCycleLocationBlockArea,
                                new Label { Text = Strings.UserSettingsDialogLastCycleLocationBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.LastCycleLocationBlock))},
                                lastCycleLocationBlockArea,
                                new Label { Text = Strings.UserSettingsDialogCycleReferencePlaneBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.CycleReferencePlaneBlock))},
                                cycleReferencePlaneBlockBox,
                                new Label { Text = Strings.UserSettingsDialogCycleDepthBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.CycleDepthBlock))},
                                cycleDepthBlockBox,
                                new Label { Text = Strings.UserSettingsDialogCycleDwellBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.CycleDwellBlock))},
                                cycleDwellBlockBox,
                                new Label { Text = Strings.UserSettingsDialogDrillCycleBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.DrillCycleBlock))},
                                drillCycleBlockArea,
                                new Label { Text = Strings.UserSettingsDialogPeckBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckBlock))},
                                peckBlockBox,
                                new Label { Text = Strings.UserSettingsDialogMinimumPeckBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.MinimumPeckBlock))},
                                minimumPeckBlockBox,
                                new Label { Text = Strings.UserSettingsDialogPeckReductionFactorBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckReductionFactorBlock))},
                                peckReductionFactorBlockBox,
                                new Label { Text = Strings.UserSettingsDialogPeckApproachDistanceBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckApproachDistanceBlock))},
                                peckApproachDistanceBlockBox,
                                new Label { Text = Strings.UserSettingsDialogPeckRetractDistanceBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckRetractDistanceBlock))},
                                peckRetractDistanceBlockBox,
                                new Label { Text = Strings.UserSettingsDialogPeckExitCountBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckExitCountBlock))},
                                peckExitCountBlockBox,
                                new Label { Text = Strings.UserSettingsDialogPeckDrillCycleBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckDrillCycleBlock))},
                                peckDrillCycleBlockArea,
                                new Label { Text = Strings.UserSettingsDialogReamCycleBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.ReamCycleBlock))},
                                reamCycleBlockArea,
                                new Label { Text = Strings.UserSettingsDialogCycleSpindleOrientationBlockLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.CycleSpindleOrientationBlock))},
                                cycleSpindleOrientationBlockBox,
                                new Label { Text = Strings.UserSettingsDialogTapCycleBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.TapCycleBlock))},
                                tapCycleBlockArea,
                                new Label { Text = Strings.UserSettingsDialogRigidTapCycleBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.RigidTapCycleBlock))},
                                rigidTapCycleBlockArea
                            }
                        }
                    },
                    null
                }
            };
        }
    }

    #endregion
}
