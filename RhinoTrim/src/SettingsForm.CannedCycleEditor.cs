using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Properties;

internal partial class SettingsForm : Form
{
    #region Nested Types
    private partial class CannedCycleEditor : ScrollableSection
    {
        /// <summary>
        /// The section receives the settings object and uses it as the data context for every
        /// control it builds. The base call passes null as its second argument.
        /// </summary>
        internal CannedCycleEditor(PostSettingsForm mdc) : base(Strings.UserSettingsDialogCannedCyclesSectionLabel, null)
        {
            // This is set first so each BindDataContext call below has a context to resolve
            // against. The child controls inherit it once they are placed in Content at the end of
            // the constructor.
            DataContext = mdc;

            // Every field in this constructor is bound TwoWay. An edit writes straight back to the
            // settings object, and changes to that object show up in the control. Field names do
            // not follow the setting they edit, so check the lambda before moving a control.
            titleBox = WidgetFactory.CreateTextBox();
            // The stop code goes in a narrow box. Block templates further down use
            // CreateWideTextBox or a TextArea because they hold longer text.
            titleBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleStopCode, DualBindingMode.TwoWay);

            subtitleBox = WidgetFactory.CreateWideTextBox();
            subtitleBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleStopBlock, DualBindingMode.TwoWay);

            // Multi-line templates use a fixed 200 by 150 TextArea with spell checking turned off.
            // G-code words and placeholders would otherwise be flagged as misspelled.
            descriptionArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            // The text is bound as one string, line breaks included. Any splitting into lines
            // happens wherever NextCycleLocationBlock is read.
            descriptionArea.TextBinding.BindDataContext((PostSettingsForm m) => m.NextCycleLocationBlock, DualBindingMode.TwoWay);

            notesArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            notesArea.TextBinding.BindDataContext((PostSettingsForm m) => m.LastCycleLocationBlock, DualBindingMode.TwoWay);

            pathBox = WidgetFactory.CreateTextBox();
            pathBox.TextBinding.BindDataContext((PostSettingsForm m) => m.StartingPlaneRetractCode, DualBindingMode.TwoWay);

            urlBox = WidgetFactory.CreateTextBox();
            urlBox.TextBinding.BindDataContext((PostSettingsForm m) => m.ReferencePlaneRetractCode, DualBindingMode.TwoWay);

            userBox = WidgetFactory.CreateWideTextBox();
            userBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleReferencePlaneBlock, DualBindingMode.TwoWay);

            // This box is bound to CycleDepthBlock, whatever its name suggests.
            passwordBox = WidgetFactory.CreateWideTextBox();
            passwordBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleDepthBlock, DualBindingMode.TwoWay);

            hostBox = WidgetFactory.CreateWideTextBox();
            hostBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleDwellBlock, DualBindingMode.TwoWay);

            // The dwell coordinate places setting is an integer, so it is bound through
            // ValueBinding rather than TextBinding.
            portBox = WidgetFactory.CreateIntegerInput(false, false);
            portBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.CycleDwellCoordinatePlaces, DualBindingMode.TwoWay);

            enabledCheck = WidgetFactory.CreateCheckBox();
            // CheckBox.Checked is a bool?, so the bool setting is cast to bool? to match the
            // property type in the binding. In a TwoWay binding, the value written back is the
            // checked state converted back to the setting's type.
            enabledCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => (bool?)m.CycleDwellTrailingZeroes, DualBindingMode.TwoWay);

            // The cycle codes from here on (drill, peck, ream, tap) are short codes. Each has a
            // matching block template TextArea bound to the *CycleBlock setting with the same
            // prefix.
            tagBox = WidgetFactory.CreateTextBox();
            tagBox.TextBinding.BindDataContext((PostSettingsForm m) => m.DrillCycleCode, DualBindingMode.TwoWay);

            summaryArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            summaryArea.TextBinding.BindDataContext((PostSettingsForm m) => m.DrillCycleBlock, DualBindingMode.TwoWay);

            locationBox = WidgetFactory.CreateTextBox();
            locationBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckDrillCycleCode, DualBindingMode.TwoWay);

            remarksArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            remarksArea.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckDrillCycleBlock, DualBindingMode.TwoWay);

            // The peck parameter templates (peck, minimum peck, reduction factor, approach,
            // retract, exit count) each use a single wide line.
            keyBox = WidgetFactory.CreateWideTextBox();
            keyBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckBlock, DualBindingMode.TwoWay);

            valueBox = WidgetFactory.CreateWideTextBox();
            valueBox.TextBinding.BindDataContext((PostSettingsForm m) => m.MinimumPeckBlock, DualBindingMode.TwoWay);

            ownerBox = WidgetFactory.CreateWideTextBox();
            ownerBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckReductionFactorBlock, DualBindingMode.TwoWay);

            regionBox = WidgetFactory.CreateWideTextBox();
            regionBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckApproachDistanceBlock, DualBindingMode.TwoWay);

            codeBox = WidgetFactory.CreateWideTextBox();
            codeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckRetractDistanceBlock, DualBindingMode.TwoWay);

            labelBox = WidgetFactory.CreateWideTextBox();
            labelBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PeckExitCountBlock, DualBindingMode.TwoWay);

            sourceBox = WidgetFactory.CreateTextBox();
            sourceBox.TextBinding.BindDataContext((PostSettingsForm m) => m.ReamCycleCode, DualBindingMode.TwoWay);

            bodyArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            bodyArea.TextBinding.BindDataContext((PostSettingsForm m) => m.ReamCycleBlock, DualBindingMode.TwoWay);

            aliasBox = WidgetFactory.CreateTextBox();
            aliasBox.TextBinding.BindDataContext((PostSettingsForm m) => m.TapCycleCode, DualBindingMode.TwoWay);

            headerArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            headerArea.TextBinding.BindDataContext((PostSettingsForm m) => m.TapCycleBlock, DualBindingMode.TwoWay);

            footerArea = new TextArea()
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            // RigidTapCycleBlock has a template area but no separate cycle code field in this
            // section.
            footerArea.TextBinding.BindDataContext((PostSettingsForm m) => m.RigidTapCycleBlock, DualBindingMode.TwoWay);

            extraBox = WidgetFactory.CreateWideTextBox();
            // In the layout, the spindle orientation template is placed between the ream and tap
            // templates, not in the order it is created here.
            extraBox.TextBinding.BindDataContext((PostSettingsForm m) => m.CycleSpindleOrientationBlock, DualBindingMode.TwoWay);

            // The first group is AutoSized so it takes only the height it needs. The trailing null
            // row takes up the leftover space, which keeps both groups packed at the top. Row
            // order in this layout is the order the user sees, and it differs from the order the
            // controls are created above. Each template label's tooltip is the shared NC block tip
            // followed by that block's ArcHelpTexts entries joined with Strings.Comma. If a list
            // is empty, the tooltip is just the shared tip. To add a template, add a label with
            // its tooltip, then the bound control, so each label stays directly above its field.
            // The "Block templates:" caption is a literal, not taken from Strings, so it is not
            // localized along with the other labels.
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
                                new TableRow(Strings.UserSettingsDialogCycleStopCodeTextBoxLabel, titleBox),
                                new TableRow(Strings.UserSettingsDialogStartingPlaneRetractCodeTextBoxLabel, pathBox),
                                new TableRow(Strings.UserSettingsDialogReferencePlaneRetractCodeTextBoxLabel, urlBox),
                                new TableRow(Strings.UserSettingsDialogCycleDwellCoordinatePlacesNumericUpDownLabel, portBox),
                                new TableRow(Strings.UserSettingsDialogCycleDwellTrailingZeroesCheckBoxLabel, enabledCheck),
                                new TableRow(Strings.UserSettingsDialogDrillCycleCodeTextBoxLabel, tagBox),
                                new TableRow(Strings.UserSettingsDialogPeckDrillCycleCodeTextBoxLabel, locationBox),
                                new TableRow(Strings.UserSettingsDialogReamCycleCodeTextBoxLabel, sourceBox),
                                new TableRow(Strings.UserSettingsDialogTapCycleCodeTextBoxLabel, aliasBox)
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
                                subtitleBox,
                                new Label { Text = Strings.UserSettingsDialogNextCycleLocationBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.NextCycleLocationBlock))},
                                descriptionArea,
                                new Label { Text = Strings.UserSettingsDialogLastCycleLocationBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.LastCycleLocationBlock))},
                                notesArea,
                                new Label { Text = Strings.UserSettingsDialogCycleReferencePlaneBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.CycleReferencePlaneBlock))},
                                userBox,
                                new Label { Text = Strings.UserSettingsDialogCycleDepthBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.CycleDepthBlock))},
                                passwordBox,
                                new Label { Text = Strings.UserSettingsDialogCycleDwellBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.CycleDwellBlock))},
                                hostBox,
                                new Label { Text = Strings.UserSettingsDialogDrillCycleBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.DrillCycleBlock))},
                                summaryArea,
                                new Label { Text = Strings.UserSettingsDialogPeckBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckBlock))},
                                keyBox,
                                new Label { Text = Strings.UserSettingsDialogMinimumPeckBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.MinimumPeckBlock))},
                                valueBox,
                                new Label { Text = Strings.UserSettingsDialogPeckReductionFactorBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckReductionFactorBlock))},
                                ownerBox,
                                new Label { Text = Strings.UserSettingsDialogPeckApproachDistanceBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckApproachDistanceBlock))},
                                regionBox,
                                new Label { Text = Strings.UserSettingsDialogPeckRetractDistanceBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckRetractDistanceBlock))},
                                codeBox,
                                new Label { Text = Strings.UserSettingsDialogPeckExitCountBlockTextBoxLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckExitCountBlock))},
                                labelBox,
                                new Label { Text = Strings.UserSettingsDialogPeckDrillCycleBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.PeckDrillCycleBlock))},
                                remarksArea,
                                new Label { Text = Strings.UserSettingsDialogReamCycleBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.ReamCycleBlock))},
                                bodyArea,
                                new Label { Text = Strings.UserSettingsDialogCycleSpindleOrientationBlockLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.CycleSpindleOrientationBlock))},
                                extraBox,
                                new Label { Text = Strings.UserSettingsDialogTapCycleBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.TapCycleBlock))},
                                headerArea,
                                new Label { Text = Strings.UserSettingsDialogRigidTapCycleBlockTextAreaLabel,
                                            ToolTip = string.Concat(Strings.UserSettingsDialogNCBlockTextBoxTip,  string.Join(Strings.Comma, ArcHelpTexts.RigidTapCycleBlock))},
                                footerArea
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
