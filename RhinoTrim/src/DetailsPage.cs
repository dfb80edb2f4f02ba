using System;
using Eto.Drawing;
using Eto.Forms;
using System.Linq;


partial class SettingsForm
{
	partial class DetailsPage : ScrollableSection
	{
		/// <summary>
		/// Builds the configuration page. Every control binds through the DataContext to a
		/// PostSettingsForm, so values appear only once a PostSettingsForm is set as the
		/// DataContext; the machine parameter itself is not read here.
		/// </summary>
		internal DetailsPage(PostSettingsForm machine)
			: base("Configuration", null)
		{
			// linear motion

			this.titleBox = WidgetFactory.CreateTextBox();
			// This box is shown under the Arc Motion group as "Behavior:", yet it edits
			// LinearMotionCodeBlock, and its tooltip lists the linear motion code keywords to
			// match that property.
			this.titleBox.TextBinding.BindDataContext((PostSettingsForm m) => m.LinearMotionCodeBlock);
			this.enabledCheck = WidgetFactory.CreateCheckBox();
			this.enabledCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsLinearMotionCodeModal);

			// Both boolean arguments are passed as false for decimal places here and for rotary
			// places below, so the two inputs are built the same way.
			this.precisionBox = WidgetFactory.CreateIntegerInput(false, false);
			this.precisionBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.LinearCoordinateDecimalPlaces);
			this.optionCheckOne = WidgetFactory.CreateCheckBox();
			this.optionCheckOne.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.LinearCoordinateTrailingZeroes);

			// X linear motion

			this.codeBox = WidgetFactory.CreateWideTextBox();
			this.codeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.XBlock);
			// Despite the field name, this box edits IsXModal and is the X row in the Linear
			// Motion group; the Y and Z checkboxes below follow the same pattern.
			this.useLeadingZeroesCheck = WidgetFactory.CreateCheckBox();
			this.useLeadingZeroesCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsXModal);

			// Y linear motion

			this.valueBox = WidgetFactory.CreateWideTextBox();
			this.valueBox.TextBinding.BindDataContext((PostSettingsForm m) => m.YBlock);
			this.showUnitsCheck = WidgetFactory.CreateCheckBox();
			this.showUnitsCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsYModal);

			// Z linear motion

			this.unitBox = WidgetFactory.CreateWideTextBox();
			this.unitBox.TextBinding.BindDataContext((PostSettingsForm m) => m.ZBlock);
			this.enableDecimalCheck = WidgetFactory.CreateCheckBox();
			this.enableDecimalCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsZModal);

			// linear rapid motion

			this.nameBox = WidgetFactory.CreateTextBox();
			// Shown under Arc Motion as "Direction Representation:", but it edits
			// RapidMotionCodeBlock, with the rapid motion code keywords in its tooltip.
			this.nameBox.TextBinding.BindDataContext((PostSettingsForm m) => m.RapidMotionCodeBlock);
			this.flagCheck = WidgetFactory.CreateCheckBox();
			this.flagCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsRapidMotionCodeModal);
			// This checkbox belongs to the rapid settings in the model but is laid out in the
			// Rotary Axis group, not the Rapid Motion group; moving it changes only where it
			// shows, not what it edits.
			this.optionCheckFive = WidgetFactory.CreateCheckBox();
			this.optionCheckFive.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.RapidMotionOnRotaryOnlyLinearMoves);

			// linear rotary coordinate value motion

			this.countBox = WidgetFactory.CreateIntegerInput(false, false);
			this.countBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.RotaryCoordinateDecimalPlaces);
			this.optionCheckFour = WidgetFactory.CreateCheckBox();
			this.optionCheckFour.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.RotaryCoordinateTrailingZeroes);

			// Labelled "A axis mode:" on the page while bound to the primary rotary axis; the next
			// checkbox, "C axis mode:", is bound to the secondary one.
			this.optionCheckTwo = WidgetFactory.CreateCheckBox();
			this.optionCheckTwo.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsPrimaryRotaryAxisModal);
			this.optionCheckThree = WidgetFactory.CreateCheckBox();
			this.optionCheckThree.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsSecondaryRotaryAxisModal);

			// P block

			this.limitBox = WidgetFactory.CreateWideTextBox();
			this.limitBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PBlock);

			// S block

			this.offsetBox = WidgetFactory.CreateWideTextBox();
			this.offsetBox.TextBinding.BindDataContext((PostSettingsForm m) => m.SBlock);

			// The four template areas share a fixed 200 by 150 size, and spell check is off
			// because template keywords are not dictionary words and would otherwise be
			// underlined.
			this.noteTextArea = new TextArea
			{
				SpellCheck = false,
				Width = 200,
				Height = 150
			};
			this.noteTextArea.TextBinding.BindDataContext((PostSettingsForm m) => m.LinearMotion);

			this.commentTextArea = new TextArea
			{
				SpellCheck = false,
				Width = 200,
				Height = 150
			};
			this.commentTextArea.TextBinding.BindDataContext((PostSettingsForm m) => m.RotaryMotion);

			this.descriptionTextArea = new TextArea
			{
				SpellCheck = false,
				Width = 200,
				Height = 150
			};
			this.descriptionTextArea.TextBinding.BindDataContext((PostSettingsForm m) => m.LinearRapidMotion);

			this.remarksTextArea = new TextArea
			{
				SpellCheck = false,
				Width = 200,
				Height = 150
			};
			this.remarksTextArea.TextBinding.BindDataContext((PostSettingsForm m) => m.RotaryRapidMotion);

			// Only the first three group boxes are AutoSized rows; the remaining rows take the
			// default sizing, and the trailing null row absorbs the spare height so the content
			// stays packed at the top.
			this.Content = new TableLayout
			{
				Padding = 10,
				Spacing = new Size(10, 10),
				Rows =
				{
					TableLayout.AutoSized(new GroupBox
					{
						Text = "Linear Motion",
						Padding = 5,
						Content = new TableLayout
						{
							Spacing = new Size(5, 5),
							Rows =
							{
								new TableRow("Modal:", this.enabledCheck),
								new TableRow("Decimal Places:", TableLayout.AutoSized(this.precisionBox)),
								new TableRow("Trailing Zeroes:", this.optionCheckOne),
								new TableRow(StringTable.Get(612), this.useLeadingZeroesCheck),
								new TableRow(StringTable.Get(631), this.showUnitsCheck),
								new TableRow(StringTable.Get(514), this.enableDecimalCheck),
							}
						}
					}),

					TableLayout.AutoSized(new GroupBox
					{
						Text = "Rapid Motion",
						Padding = 5,
						Content = new TableLayout
						{
							Spacing = new Size(5, 5),
							Rows =
							{
								new TableRow(StringTable.Get(571), this.flagCheck),
							}
						}
					}),

					TableLayout.AutoSized(new GroupBox
					{
						Text = "Rotary Axis",
						Padding = 5,
						Content = new TableLayout
						{
							Spacing = new Size(5, 5),
							Rows =
							{
								new TableRow("Decimal places:", this.countBox),
								new TableRow("Trailing Zeroes:", this.optionCheckFour),
								new TableRow("Rapid on rotary only motion:", this.optionCheckFive),
								new TableRow("A axis mode:", this.optionCheckTwo),
								new TableRow("C axis mode:", this.optionCheckThree),
							}
						}
					}),

					new GroupBox
					{
						Text = "Arc Motion",
						Padding = 5,
						Content = new TableLayout
						{
							Spacing = new Size(5, 5),
							Rows =
							{
								new Label
								{
									// Every tooltip is the same StringTable entry followed by the
									// keyword list joined with ", ". An empty keyword list leaves
									// just that prefix text.
									Text = "Behavior:",
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.LinearMotionCodeKeywords)
								},
								this.titleBox,
								new Label
								{
									Text = "Direction Representation:",
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.RapidMotionCodeKeywords)
								},
								this.nameBox,
							}
						}
					},

					new GroupBox
					{
						Text = StringTable.Get(962),
						Padding = 5,
						Content = new TableLayout
						{
							Spacing = new Size(5, 5),
							Rows =
							{
								new Label
								{
									// Labels in this group come from StringTable ids rather than
									// literals, so changing the text means changing the table
									// entry, not this file.
									Text = StringTable.Get(982),
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.XBlockKeywords)
								},
								this.codeBox,
								new Label
								{
									Text = StringTable.Get(1006),
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.YBlockKeywords)
								},
								this.valueBox,
								new Label
								{
									Text = StringTable.Get(998),
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.ZBlockKeywords)
								},
								this.unitBox,
								new Label
								{
									Text = StringTable.Get(1022),
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.PBlockKeywords)
								},
								this.limitBox,
								new Label
								{
									Text = StringTable.Get(896),
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.SBlockKeywords)
								},
								this.offsetBox,
							}
						}
					},

					new Label
					{ 
						Text = "Linear Motion Template:",
						ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.LinearMotionTemplateKeywords) 
					},
					this.noteTextArea,

					new Label
					{ 
						Text = "Rotary Motion Template:",
						ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.RotaryMotionTemplateKeywords)
					},
					this.commentTextArea,

					new Label
					{
						Text = "Linear Rapid Motion Template:",
						ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.RapidLinearMotionTemplateKeywords)
					},
					this.descriptionTextArea,

					new Label
					{
						Text = "Rotary Rapid Motion Template:",
						ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.RapidRotaryMotionTemplateKeywords)
					},
					this.remarksTextArea,

					null,
				}
			};
		}
	}
}
