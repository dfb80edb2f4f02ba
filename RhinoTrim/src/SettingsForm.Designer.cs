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
            this.DoubleValueBox = WidgetFactory.CreateDecimalInput(true, false);
            this.DoubleValueBox.ValueBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcMinAngle, DualBindingMode.TwoWay);
            this.FirstTextBox = WidgetFactory.CreateTextBox();
            this.FirstTextBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcCodeCW, DualBindingMode.TwoWay);
            this.SecondTextBox = WidgetFactory.CreateTextBox();
            this.SecondTextBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcCodeCCW, DualBindingMode.TwoWay);
            this.EnabledCheck = WidgetFactory.CreateCheckBox();
            this.EnabledCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm m) => m.IsArcCodeModal, DualBindingMode.TwoWay, null, null);
            this.FlagCheck = WidgetFactory.CreateCheckBox();
            this.FlagCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm m) => m.IsArcPlaneModal, DualBindingMode.TwoWay, null, null);
            this.SixthTextBox = WidgetFactory.CreateWideTextBox();
            this.SixthTextBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcPlaneBlock, DualBindingMode.TwoWay);
            this.NotesArea = new TextArea
            {
                SpellCheck = false,
                Width = 200,
                Height = 150
            };
            this.NotesArea.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcMotion, DualBindingMode.TwoWay);
            this.LabelBox = WidgetFactory.CreateWideTextBox();
            this.LabelBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcMotionCodeBlock, DualBindingMode.TwoWay);
            this.ThirdTextBox = WidgetFactory.CreateTextBox();
            this.ThirdTextBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcXYPlaneCode, DualBindingMode.TwoWay);
            this.FourthTextBox = WidgetFactory.CreateTextBox();
            this.FourthTextBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcZXPlaneCode, DualBindingMode.TwoWay);
            this.FifthTextBox = WidgetFactory.CreateTextBox();
            this.FifthTextBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcYZPlaneCode, DualBindingMode.TwoWay);
            this.ChoiceList = new RadioButtonList
            {
                Orientation = Orientation.Horizontal,
                Spacing = new Size(5, 5)
            };
            this.ChoiceList.Items.Add(new ListItem
            {
                Key = StringTable.Get(24),
                Text = StringTable.Get(24)
            });
            this.ChoiceList.Items.Add(new ListItem
            {
                Key = StringTable.Get(17),
                Text = StringTable.Get(39)
            });
            this.ChoiceList.Items.Add(new ListItem
            {
                Key = StringTable.Get(55),
                Text = StringTable.Get(197)
            });
            this.ChoiceList.SelectedKeyBinding.BindDataContext(Binding.Property((PostSettingsForm m) => m.ArcCenterFormat).Convert(a => a.ToString(), (string r) => (ArcCenterFormat)Enum.Parse(typeof(ArcCenterFormat), r)), DualBindingMode.TwoWay, null, null);
            this.OptionCheck = WidgetFactory.CreateCheckBox();
            this.OptionCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm m) => m.IsArcCenterModal, DualBindingMode.TwoWay, null, null);
            this.IntValueBox = WidgetFactory.CreateIntegerInput(false, false);
            this.IntValueBox.ValueBinding.BindDataContext<PostSettingsForm>((PostSettingsForm m) => m.ArcCenterCoordinateDecimalPlaces, DualBindingMode.TwoWay);
            this.ActiveCheck = WidgetFactory.CreateCheckBox();
            this.ActiveCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm r) => r.ArcCenterCoordinateTrailingZeroes, DualBindingMode.TwoWay, null, null);
            this.SeventhTextBox = WidgetFactory.CreateWideTextBox();
            this.SeventhTextBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm r) => r.IBlock, DualBindingMode.TwoWay);
            this.EighthTextBox = WidgetFactory.CreateWideTextBox();
            this.EighthTextBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm r) => r.JBlock, DualBindingMode.TwoWay);
            this.NinthTextBox = WidgetFactory.CreateWideTextBox();
            this.NinthTextBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm r) => r.KBlock, DualBindingMode.TwoWay);
            this.CountValueBox = WidgetFactory.CreateIntegerInput(false, false);
            this.CountValueBox.ValueBinding.BindDataContext<PostSettingsForm>((PostSettingsForm r) => r.ArcRadiusCoordinateDecimalPlaces, DualBindingMode.TwoWay);
            this.VisibleCheck = WidgetFactory.CreateCheckBox();
            this.VisibleCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm r) => r.ArcRadiusCoordinateTrailingZeroes, DualBindingMode.TwoWay, null, null);
            this.LockedCheck = WidgetFactory.CreateCheckBox();
            this.LockedCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm r) => r.IsArcRadiusSigned, DualBindingMode.TwoWay, null, null);
            this.ReadOnlyCheck = WidgetFactory.CreateCheckBox();
            this.ReadOnlyCheck.BindDataContext((CheckBox c) => c.Checked, (PostSettingsForm r) => r.IsArcRadiusModal, DualBindingMode.TwoWay, null, null);
            this.ModeList = WidgetFactory.CreateRadioList(Orientation.Horizontal);
            this.ModeList.Items.Add(new ListItem
            {
                Text = StringTable.Get(213),
                Key = StringTable.Get(213)
            });
            this.ModeList.Items.Add(new ListItem
            {
                Text = StringTable.Get(208),
                Key = StringTable.Get(208)
            });
            this.ModeList.SelectedKeyBinding.BindDataContext(Binding.Property((PostSettingsForm m) => m.ArcRadiusNegativeOrientation).Convert(a => a.ToString(), (string r) => (ArcRadiusOrientation)Enum.Parse(typeof(ArcRadiusOrientation), r)), DualBindingMode.TwoWay, null, null);
            this.TailTextBox = WidgetFactory.CreateWideTextBox();
            this.TailTextBox.TextBinding.BindDataContext<PostSettingsForm>((PostSettingsForm r) => r.RBlock, DualBindingMode.TwoWay);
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
                                new TableRow(StringTable.Get(228), DoubleValueBox),
                                new TableRow(StringTable.Get(244), FirstTextBox),
                                new TableRow(StringTable.Get(138), SecondTextBox),
                                new TableRow(StringTable.Get(153), EnabledCheck),
                                new TableRow(StringTable.Get(165), TableLayout.AutoSized(ThirdTextBox, null, false)),
                                new TableRow(StringTable.Get(177), TableLayout.AutoSized(FourthTextBox, null, false)),
                                new TableRow(StringTable.Get(349), TableLayout.AutoSized(FifthTextBox, null, false)),
                                new TableRow(StringTable.Get(361), FlagCheck)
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
                                LabelBox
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
                                SixthTextBox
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
                                new StackLayout(ChoiceList),
                                new TableRow(StringTable.Get(482), OptionCheck),
                                new TableRow(StringTable.Get(413), TableLayout.AutoSized(IntValueBox, null, false)),
                                new TableRow(StringTable.Get(443), ActiveCheck)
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
                                SeventhTextBox,
                                new Label
                                {
                                    Text = StringTable.Get(1651),
                                    ToolTip = StringTable.Get(292) + string.Join(StringTable.Get(306), ArcHelpTexts.JBlockSnippets)
                                },
                                EighthTextBox,
                                new Label
                                {
                                    Text = StringTable.Get(1541),
                                    ToolTip = StringTable.Get(292) + string.Join(StringTable.Get(306), ArcHelpTexts.KBlockSnippets)
                                },
                                NinthTextBox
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
                                new TableRow(StringTable.Get(1554), ReadOnlyCheck),
                                new TableRow(StringTable.Get(1587), TableLayout.AutoSized(CountValueBox, null, false)),
                                new TableRow(StringTable.Get(1769), VisibleCheck),
                                new TableRow(StringTable.Get(1674), LockedCheck),
                                new TableRow(StringTable.Get(1681), ModeList)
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
                                TailTextBox
                            }
                        }
                    },
                    new Label
                    {
                        Text = StringTable.Get(1903),
                        ToolTip = StringTable.Get(292) + string.Join(StringTable.Get(306), ArcHelpTexts.ArcMotionSnippets)
                    },
                    NotesArea,
                    null
                }
            };
        }
    }
}
