/*
 * Builds the Configuration page of the settings form, in which each text box, integer input,
 * checkbox and template area is two-way bound to one property of a PostSettingsForm. The
 * constructor first creates and binds every control, then arranges them in a single vertical
 * TableLayout of grouped sections followed by four template editors. The bindings name their
 * source only through lambdas and resolve against the page's DataContext, so the controls show and
 * store values only once a PostSettingsForm is the DataContext here or on a parent container. Most
 * captions and every tooltip prefix come from StringTable lookups by number.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using System.Linq;


partial class SettingsForm
{
	partial class DetailsPage : ScrollableSection
	{
		internal DetailsPage(PostSettingsForm machine)
			: base("Configuration", null)
		{
			// linear motion

			this.linearMotionCodeBlockBox = WidgetFactory.CreateTextBox();
			// BindDataContext binds to whatever object Eto finds as DataContext, walking up
			// through parent containers, and by default writes edits back as well as reading. The
			// lambda names the PostSettingsForm property on both sides of that link, so renaming a
			// model property means updating it here.
			this.linearMotionCodeBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.LinearMotionCodeBlock);
			this.linearMotionCodeModalCheck = WidgetFactory.CreateCheckBox();
			// For checkboxes the first lambda selects the control property (Checked) and the
			// second selects the model property, since CheckBox has no ready-made binding property
			// like TextBinding.
			this.linearMotionCodeModalCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsLinearMotionCodeModal);

			this.linearCoordinateDecimalPlacesBox = WidgetFactory.CreateIntegerInput(false, false);
			// Integer inputs bind through ValueBinding rather than text, so the model property
			// receives a number and not a string.
			this.linearCoordinateDecimalPlacesBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.LinearCoordinateDecimalPlaces);
			this.linearCoordinateTrailingZeroesCheck = WidgetFactory.CreateCheckBox();
			this.linearCoordinateTrailingZeroesCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.LinearCoordinateTrailingZeroes);

			// X linear motion

			this.xBlockBox = WidgetFactory.CreateWideTextBox();
			// The X, Y and Z block boxes are not shown beside their modal checkboxes: the boxes go
			// into the StringTable.Get(962) group, while the checkboxes are rows of the Linear
			// Motion group.
			this.xBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.XBlock);
			// This box is the X row in the Linear Motion group; the Y and Z checkboxes below
			// follow the same pattern.
			this.xModalCheck = WidgetFactory.CreateCheckBox();
			this.xModalCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsXModal);

			// Y linear motion

			this.yBlockBox = WidgetFactory.CreateWideTextBox();
			this.yBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.YBlock);
			this.yModalCheck = WidgetFactory.CreateCheckBox();
			this.yModalCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsYModal);

			// Z linear motion

			this.zBlockBox = WidgetFactory.CreateWideTextBox();
			this.zBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.ZBlock);
			this.zModalCheck = WidgetFactory.CreateCheckBox();
			this.zModalCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsZModal);

			// linear rapid motion

			this.rapidMotionCodeBlockBox = WidgetFactory.CreateTextBox();
			this.rapidMotionCodeBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.RapidMotionCodeBlock);
			this.rapidMotionCodeModalCheck = WidgetFactory.CreateCheckBox();
			// The two motion-code boxes created above are laid out in the Arc Motion group under
			// "Behavior:" and "Direction Representation:", while their modal checkboxes sit in the
			// Linear Motion and Rapid Motion groups.
			this.rapidMotionCodeModalCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsRapidMotionCodeModal);
			this.rapidMotionOnRotaryOnlyLinearMovesCheck = WidgetFactory.CreateCheckBox();
			// This checkbox is placed in the Rotary Axis group rather than in Rapid Motion, as the
			// row "Rapid on rotary only motion:".
			this.rapidMotionOnRotaryOnlyLinearMovesCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.RapidMotionOnRotaryOnlyLinearMoves);

			// linear rotary coordinate value motion

			this.rotaryCoordinateDecimalPlacesBox = WidgetFactory.CreateIntegerInput(false, false);
			this.rotaryCoordinateDecimalPlacesBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.RotaryCoordinateDecimalPlaces);
			this.rotaryCoordinateTrailingZeroesCheck = WidgetFactory.CreateCheckBox();
			this.rotaryCoordinateTrailingZeroesCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.RotaryCoordinateTrailingZeroes);

			this.primaryRotaryAxisModalCheck = WidgetFactory.CreateCheckBox();
			// The primary and secondary rotary checks appear in the layout as the "A axis mode:"
			// and "C axis mode:" rows.
			this.primaryRotaryAxisModalCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsPrimaryRotaryAxisModal);
			this.secondaryRotaryAxisModalCheck = WidgetFactory.CreateCheckBox();
			this.secondaryRotaryAxisModalCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => m.IsSecondaryRotaryAxisModal);

			// P block

			this.pBlockBox = WidgetFactory.CreateWideTextBox();
			this.pBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.PBlock);

			// S block

			this.sBlockBox = WidgetFactory.CreateWideTextBox();
			this.sBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.SBlock);

			// Each of the four template areas gets a fixed 200 by 150 size and has spell checking
			// turned off, so keyword text in the templates is not underlined as misspelt.
			this.linearMotionArea = new TextArea
			{
				SpellCheck = false,
				Width = 200,
				Height = 150
			};
			this.linearMotionArea.TextBinding.BindDataContext((PostSettingsForm m) => m.LinearMotion);

			this.rotaryMotionArea = new TextArea
			{
				SpellCheck = false,
				Width = 200,
				Height = 150
			};
			this.rotaryMotionArea.TextBinding.BindDataContext((PostSettingsForm m) => m.RotaryMotion);

			this.linearRapidMotionArea = new TextArea
			{
				SpellCheck = false,
				Width = 200,
				Height = 150
			};
			this.linearRapidMotionArea.TextBinding.BindDataContext((PostSettingsForm m) => m.LinearRapidMotion);

			this.rotaryRapidMotionArea = new TextArea
			{
				SpellCheck = false,
				Width = 200,
				Height = 150
			};
			this.rotaryRapidMotionArea.TextBinding.BindDataContext((PostSettingsForm m) => m.RotaryRapidMotion);

			// Rows stack top to bottom in the order written. Wrapping a group in
			// TableLayout.AutoSized keeps it at its natural width instead of stretching it across
			// the page; the Arc Motion group, the StringTable.Get(962) group, the labels and the
			// template areas are added bare and so fill the width. A control placed directly in
			// Rows becomes its own one-cell row. The final null row is an empty, scaling row that
			// takes up leftover height, which keeps the content packed at the top.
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
								new TableRow("Modal:", this.linearMotionCodeModalCheck),
								new TableRow("Decimal Places:", TableLayout.AutoSized(this.linearCoordinateDecimalPlacesBox)),
								new TableRow("Trailing Zeroes:", this.linearCoordinateTrailingZeroesCheck),
								new TableRow(StringTable.Get(612), this.xModalCheck),
								new TableRow(StringTable.Get(631), this.yModalCheck),
								new TableRow(StringTable.Get(514), this.zModalCheck),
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
								new TableRow(StringTable.Get(571), this.rapidMotionCodeModalCheck),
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
								new TableRow("Decimal places:", this.rotaryCoordinateDecimalPlacesBox),
								new TableRow("Trailing Zeroes:", this.rotaryCoordinateTrailingZeroesCheck),
								new TableRow("Rapid on rotary only motion:", this.rapidMotionOnRotaryOnlyLinearMovesCheck),
								new TableRow("A axis mode:", this.primaryRotaryAxisModalCheck),
								new TableRow("C axis mode:", this.secondaryRotaryAxisModalCheck),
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
									// Each tooltip is the StringTable.Get(786) text followed by
									// the matching keyword list from ArcHelpTexts joined with ",
									// "; for a list of two keywords K1 and K2 this gives the
									// prefix followed directly by "K1, K2", with no separator
									// added after the prefix.
									Text = "Behavior:",
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.LinearMotionCodeKeywords)
								},
								this.linearMotionCodeBlockBox,
								new Label
								{
									Text = "Direction Representation:",
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.RapidMotionCodeKeywords)
								},
								this.rapidMotionCodeBlockBox,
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
									// Label captions in this group and their order match the boxes
									// that follow them: X, Y, Z, P, then S, with each label placed
									// as its own row directly above its box.
									Text = StringTable.Get(982),
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.XBlockKeywords)
								},
								this.xBlockBox,
								new Label
								{
									Text = StringTable.Get(1006),
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.YBlockKeywords)
								},
								this.yBlockBox,
								new Label
								{
									Text = StringTable.Get(998),
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.ZBlockKeywords)
								},
								this.zBlockBox,
								new Label
								{
									Text = StringTable.Get(1022),
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.PBlockKeywords)
								},
								this.pBlockBox,
								new Label
								{
									Text = StringTable.Get(896),
									ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.SBlockKeywords)
								},
								this.sBlockBox,
							}
						}
					},

					new Label
					{ 
						Text = "Linear Motion Template:",
						ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.LinearMotionTemplateKeywords) 
					},
					this.linearMotionArea,

					new Label
					{ 
						Text = "Rotary Motion Template:",
						ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.RotaryMotionTemplateKeywords)
					},
					this.rotaryMotionArea,

					new Label
					{
						Text = "Linear Rapid Motion Template:",
						ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.RapidLinearMotionTemplateKeywords)
					},
					this.linearRapidMotionArea,

					new Label
					{
						Text = "Rotary Rapid Motion Template:",
						ToolTip = StringTable.Get(786) + string.Join(", ", ArcHelpTexts.RapidRotaryMotionTemplateKeywords)
					},
					this.rotaryRapidMotionArea,

					null,
				}
			};
		}
	}
}
