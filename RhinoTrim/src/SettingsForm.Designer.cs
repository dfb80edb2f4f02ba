using System;
using Eto.Drawing;
using Eto.Forms;

internal partial class SettingsForm : Eto.Forms.Form
{
    private partial class ArcSettingsPanel : ScrollableSection
    {
        internal ArcSettingsPanel(PostSettingsForm settings) : base(StringTable.Get(9), null)
        {
            this.DataContext = settings;
            this.ArcMinAngleBox = WidgetFactory.CreateDecimalInput(true, false);
            this.ArcMinAngleBox.ValueBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcMinAngle, DualBindingMode.TwoWay);
            this.ArcCodeCWBox = WidgetFactory.CreateTextBox();
            this.ArcCodeCWBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcCodeCW, DualBindingMode.TwoWay);
            this.ArcCodeCCWBox = WidgetFactory.CreateTextBox();
            this.ArcCodeCCWBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcCodeCCW, DualBindingMode.TwoWay);
            this.ArcCodeModalCheck = WidgetFactory.CreateCheckBox();
            this.ArcCodeModalCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm m) => m.IsArcCodeModal, DualBindingMode.TwoWay, null, null);
            this.ArcPlaneModalCheck = WidgetFactory.CreateCheckBox();
            this.ArcPlaneModalCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm m) => m.IsArcPlaneModal, DualBindingMode.TwoWay, null, null);
            this.ArcPlaneBlockBox = WidgetFactory.CreateWideTextBox();
            this.ArcPlaneBlockBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcPlaneBlock, DualBindingMode.TwoWay);
            this.ArcMotionArea = new TextArea
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            this.ArcMotionArea.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcMotion, DualBindingMode.TwoWay);
            this.ArcMotionCodeBlockBox = WidgetFactory.CreateWideTextBox();
            this.ArcMotionCodeBlockBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcMotionCodeBlock, DualBindingMode.TwoWay);
            this.ArcXYPlaneCodeBox = WidgetFactory.CreateTextBox();
            this.ArcXYPlaneCodeBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcXYPlaneCode, DualBindingMode.TwoWay);
            this.ArcZXPlaneCodeBox = WidgetFactory.CreateTextBox();
            this.ArcZXPlaneCodeBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcZXPlaneCode, DualBindingMode.TwoWay);
            this.ArcYZPlaneCodeBox = WidgetFactory.CreateTextBox();
            this.ArcYZPlaneCodeBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcYZPlaneCode, DualBindingMode.TwoWay);
            this.ArcCenterFormatList = new RadioButtonList
            {
                Orientation = Orientation.Horizontal,
                Spacing = new Size(5, 5)
            };
            this.ArcCenterFormatList.Items.Add(new ListItem
            {
                Key = StringTable.Get(24),
                Text = StringTable.Get(24)
            });
            this.ArcCenterFormatList.Items.Add(new ListItem
            {
                Key = StringTable.Get(17),
                Text = StringTable.Get(39)
            });
            this.ArcCenterFormatList.Items.Add(new ListItem
            {
                Key = StringTable.Get(55),
                Text = StringTable.Get(197)
            });
            this.ArcCenterFormatList.SelectedKeyBinding.BindDataContext(Binding.Property((PostSettingsForm m) => m.ArcCenterFormat).Convert(a => a.ToString(), (string r) => (ArcCenterFormat)Enum.Parse(typeof(ArcCenterFormat), r)), DualBindingMode.TwoWay, null, null);
            this.ArcCenterModalCheck = WidgetFactory.CreateCheckBox();
            this.ArcCenterModalCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm m) => m.IsArcCenterModal, DualBindingMode.TwoWay, null, null);
            this.ArcCenterDecimalPlacesBox = WidgetFactory.CreateIntegerInput(false, false);
            this.ArcCenterDecimalPlacesBox.ValueBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcCenterCoordinateDecimalPlaces, DualBindingMode.TwoWay);
            this.ArcCenterTrailingZeroesCheck = WidgetFactory.CreateCheckBox();
            this.ArcCenterTrailingZeroesCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm r) => r.ArcCenterCoordinateTrailingZeroes, DualBindingMode.TwoWay, null, null);
            this.IBlockBox = WidgetFactory.CreateWideTextBox();
            this.IBlockBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm r) => r.IBlock, DualBindingMode.TwoWay);
            this.JBlockBox = WidgetFactory.CreateWideTextBox();
            this.JBlockBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm r) => r.JBlock, DualBindingMode.TwoWay);
            this.KBlockBox = WidgetFactory.CreateWideTextBox();
            this.KBlockBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm r) => r.KBlock, DualBindingMode.TwoWay);
            this.ArcRadiusDecimalPlacesBox = WidgetFactory.CreateIntegerInput(false, false);
            this.ArcRadiusDecimalPlacesBox.ValueBinding.BindDataContext<PostSettingsForm>((PostSettingsForm r) => r.ArcRadiusCoordinateDecimalPlaces, DualBindingMode.TwoWay);
            this.ArcRadiusTrailingZeroesCheck = WidgetFactory.CreateCheckBox();
            this.ArcRadiusTrailingZeroesCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm r) => r.ArcRadiusCoordinateTrailingZeroes, DualBindingMode.TwoWay, null, null);
            this.ArcRadiusSignedCheck = WidgetFactory.CreateCheckBox();
            this.ArcRadiusSignedCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm r) => r.IsArcRadiusSigned, DualBindingMode.TwoWay, null, null);
            this.ArcRadiusModalCheck = WidgetFactory.CreateCheckBox();
            this.ArcRadiusModalCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm r) => r.IsArcRadiusModal, DualBindingMode.TwoWay, null, null);
            this.ArcRadiusNegativeOrientationList = WidgetFactory.CreateRadioList(Orientation.Horizontal);
            this.ArcRadiusNegativeOrientationList.Items.Add(new ListItem
            {
                Text = StringTable.Get(213),
                Key = StringTable.Get(213)
            });
            this.ArcRadiusNegativeOrientationList.Items.Add(new ListItem
            {
                Text = StringTable.Get(208),
                Key = StringTable.Get(208)
            });
            this.ArcRadiusNegativeOrientationList.SelectedKeyBinding.BindDataContext(Binding.Property((PostSettingsForm m) => m.ArcRadiusNegativeOrientation).Convert(a => a.ToString(), (string r) => (ArcRadiusOrientation)Enum.Parse(typeof(ArcRadiusOrientation), r)), DualBindingMode.TwoWay, null, null);
            this.RBlockBox = WidgetFactory.CreateWideTextBox();
            this.RBlockBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm r) => r.RBlock, DualBindingMode.TwoWay);
            this.Content = new TableLayout
            {
                Padding = 10,
                Spacing = new Size(10, 10),
                Rows =
                {
                    TableLayout.AutoSized(new GroupBox
                    {
                        Text = StringTable.Get(236),
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5, 5),
                            Rows =
                            {
                                new TableRow(StringTable.Get(228), ArcMinAngleBox),
                                new TableRow(StringTable.Get(244), ArcCodeCWBox),
                                new TableRow(StringTable.Get(138), ArcCodeCCWBox),
                                new TableRow(StringTable.Get(153), ArcCodeModalCheck),
                                new TableRow(StringTable.Get(165), TableLayout.AutoSized(ArcXYPlaneCodeBox, null, false)),
                                new TableRow(StringTable.Get(177), TableLayout.AutoSized(ArcZXPlaneCodeBox, null, false)),
                                new TableRow(StringTable.Get(349), TableLayout.AutoSized(ArcYZPlaneCodeBox, null, false)),
                                new TableRow(StringTable.Get(361), ArcPlaneModalCheck)
                            }
                        }
                    }, null, false),
                    new GroupBox
                    {
                        Text = StringTable.Get(374),
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5, 5),
                            Rows =
                            {
                                new Label
                                {
                                    Text = StringTable.Get(284),
                                    ToolTip = StringTable.Get(292) + string.Join(StringTable.Get(306), ArcHelpTexts.MotionCodeBlockSnippets)
                                },
                                ArcMotionCodeBlockBox
                            }
                        }
                    },
                    new GroupBox
                    {
                        Text = StringTable.Get(461),
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5, 5),
                            Rows =
                            {
                                new Label
                                {
                                    Text = StringTable.Get(477),
                                    ToolTip = StringTable.Get(292) + string.Join(StringTable.Get(306), ArcHelpTexts.PlaneBlockSnippets)
                                },
                                ArcPlaneBlockBox
                            }
                        }
                    },
                    TableLayout.AutoSized(new GroupBox
                    {
                        Text = StringTable.Get(495),
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5, 5),
                            Rows =
                            {
                                new StackLayout(ArcCenterFormatList),
                                new TableRow(StringTable.Get(482), ArcCenterModalCheck),
                                new TableRow(StringTable.Get(413), TableLayout.AutoSized(ArcCenterDecimalPlacesBox, null, false)),
                                new TableRow(StringTable.Get(443), ArcCenterTrailingZeroesCheck)
                            }
                        }
                    }, null, false),
                    new GroupBox
                    {
                        Text = StringTable.Get(1620),
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5, 5),
                            Rows =
                            {
                                new Label
                                {
                                    Text = StringTable.Get(1657),
                                    ToolTip = StringTable.Get(292) + string.Join(StringTable.Get(306), ArcHelpTexts.IBlockSnippets)
                                },
                                IBlockBox,
                                new Label
                                {
                                    Text = StringTable.Get(1651),
                                    ToolTip = StringTable.Get(292) + string.Join(StringTable.Get(306), ArcHelpTexts.JBlockSnippets)
                                },
                                JBlockBox,
                                new Label
                                {
                                    Text = StringTable.Get(1541),
                                    ToolTip = StringTable.Get(292) + string.Join(StringTable.Get(306), ArcHelpTexts.KBlockSnippets)
                                },
                                KBlockBox
                            }
                        }
                    },
                    TableLayout.AutoSized(new GroupBox
                    {
                        Text = StringTable.Get(1567),
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5, 5),
                            Rows =
                            {
                                new TableRow(StringTable.Get(1554), ArcRadiusModalCheck),
                                new TableRow(StringTable.Get(1587), TableLayout.AutoSized(ArcRadiusDecimalPlacesBox, null, false)),
                                new TableRow(StringTable.Get(1769), ArcRadiusTrailingZeroesCheck),
                                new TableRow(StringTable.Get(1674), ArcRadiusSignedCheck),
                                new TableRow(StringTable.Get(1681), ArcRadiusNegativeOrientationList)
                            }
                        }
                    }, null, false),
                    new GroupBox
                    {
                        Text = StringTable.Get(1713),
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5, 5),
                            Rows =
                            {
                                new Label
                                {
                                    Text = StringTable.Get(1877),
                                    ToolTip = StringTable.Get(292) + string.Join(StringTable.Get(306), ArcHelpTexts.RBlockSnippets)
                                },
                                RBlockBox
                            }
                        }
                    },
                    new Label
                    {
                        Text = StringTable.Get(1903),
                        ToolTip = StringTable.Get(292) + string.Join(StringTable.Get(306), ArcHelpTexts.ArcMotionSnippets)
                    },
                    ArcMotionArea,
                    null
                }
            };
        }
    }
}
