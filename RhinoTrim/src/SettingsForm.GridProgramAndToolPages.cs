/*
 * Builds the settings pages for line numbering, program start and end G-code, and tool-load
 * G-code, plus text area fields for the extra text page. Each constructor takes the shared
 * PostSettingsForm, makes it the page's DataContext and binds every input to one of its properties
 * through Eto data binding. Edits in the controls are written straight back into that object, and
 * no page keeps a copy of the values. Tooltips on the labels list the available expressions, taken
 * from ArcHelpTexts arrays and joined with newlines.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Threading.Tasks;
using Eto.Forms; using Eto.Drawing;

partial class SettingsForm: Form
{
	#region form to edit line number options
	partial class GridPage: ScrollableSection
	{
		/// <summary>
		/// Builds the line number editor. The PrintLineNumbers check box drives the Enabled state
		/// of the other five inputs, so they grey out while line numbers are off.
		/// </summary>
		internal GridPage(PostSettingsForm @as): base("Line Numbers", null)
		{
			// The bindings below resolve against this context, and child controls inherit it once
			// they are placed in Content, so each widget ends up reading and writing @as.
			this.DataContext = @as;
			printLineNumbersBox = WidgetFactory.CreateCheckBox();
			// This overload with two property expressions gives a two-way binding, so toggling the
			// box sets PrintLineNumbers and a change to PrintLineNumbers updates the box.
			printLineNumbersBox.BindDataContext((CheckBox m) => m.Checked, (PostSettingsForm m) => m.PrintLineNumbers);
			lineNumberBlockBox = WidgetFactory.CreateTextBox();
			lineNumberBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.LineNumberBlock);
			// The Enabled binding is built with Binding.Property and only follows
			// PrintLineNumbers. The block text stays stored even while it is disabled.
			lineNumberBlockBox.BindDataContext((TextBox m) => m.Enabled, Binding.Property((PostSettingsForm m) => m.PrintLineNumbers));
			firstLineNumberBox = WidgetFactory.CreateIntegerInput(false, false);
			firstLineNumberBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.FirstLineNumber);
			firstLineNumberBox.BindDataContext((NumericMaskedTextBox<int> m) => m.Enabled, Binding.Property((PostSettingsForm m) => m.PrintLineNumbers));
			// Only the first line number input gets a fixed width. The increment and digits inputs
			// keep the factory's default size.
			firstLineNumberBox.Width                            = 75;
			lineNumberIncrementBox                              = WidgetFactory.CreateIntegerInput(false, false);
			lineNumberIncrementBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.LineNumberIncrement);
			lineNumberIncrementBox.BindDataContext((NumericMaskedTextBox<int> m) => m.Enabled, Binding.Property((PostSettingsForm m) => m.PrintLineNumbers));
			lineNumberDigitsBox = WidgetFactory.CreateIntegerInput(false, false);
			lineNumberDigitsBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.LineNumberDigits);
			lineNumberDigitsBox.BindDataContext((NumericMaskedTextBox<int> m) => m.Enabled, Binding.Property((PostSettingsForm m) => m.PrintLineNumbers));
			addLeadingZeroesBox = WidgetFactory.CreateCheckBox();
			// The Checked binding is two-way. The Enabled binding on the next line only follows
			// PrintLineNumbers, matching the numeric inputs.
			addLeadingZeroesBox.BindDataContext((CheckBox m) => m.Checked, (PostSettingsForm m) => m.LineNumberAddLeadingZeroes);
			addLeadingZeroesBox.BindDataContext((CheckBox m) => m.Enabled, Binding.Property((PostSettingsForm m) => m.PrintLineNumbers));
			// The options group is AutoSized so it keeps its natural height. The trailing null
			// row, as the last row, takes the spare vertical space and keeps the groups pinned to
			// the top of the page.
			Content = new TableLayout
			          {
				          Padding = new Padding(5),
				          Spacing = new Size(5, 5),
				          Rows =
				          {
					          TableLayout.AutoSized(new GroupBox
					                                {
						                                Text    = "Line Numbers",
						                                Padding = new Padding(3),
						                                Content = new TableLayout
						                                          {
							                                          Spacing = new Size(3, 3),
							                                          Rows =
							                                          {
								                                          new TableRow("Print Line Numbers:", printLineNumbersBox),
								                                          new TableRow("First Line Number:",  firstLineNumberBox),
								                                          new TableRow("Increment:",          lineNumberIncrementBox),
								                                          new TableRow("Digits:",             lineNumberDigitsBox),
								                                          new TableRow("Add Leading Zeroes:", addLeadingZeroesBox)
							                                          }
						                                          }
					                                }),
					          new GroupBox
					          {
							Text = "Block", Padding = new Padding(3),
								Content = new TableLayout
								{
									Spacing = new Size(2, 2),
									Rows =
									{
										new Label
										{
											// The label shows a sample block format. The tooltip
											// lists the expressions from ArcHelpTexts.gpa, one per
											// line.
											Text    = "Line Number Block: (e.g.   N$F $I)",
											ToolTip = "Expressions:\n" + string.Join("\n", ArcHelpTexts.gpa)
										},
										lineNumberBlockBox,
										null
									}
								}
					          },
					          null
				          }
			          };
		}
	}
	#endregion
	#region form to edit program start and end gcode
	/// <summary>
	/// Edits the text emitted at the start and end of the program, with one multi-line area for
	/// each, bound to StartOfProgram and EndOfProgram.
	/// </summary>
	class ProgramTextPage: ScrollableSection
	{
		/// <summary>
		/// The doubled ampersand keeps Eto from reading &amp; as a mnemonic marker, so the title
		/// shows a single ampersand.
		/// </summary>
		internal ProgramTextPage(PostSettingsForm @as): base("Start && End GCode", null)
		{
			this.DataContext = @as;
			// Spell checking is off because the area holds G-code and expressions rather than
			// prose. The fixed 200 by 150 size gives the area a usable starting size.
			startOfProgramArea                             = new TextArea{SpellCheck = false, Width = 200, Height = 150};
			startOfProgramArea.TextBinding.BindDataContext((PostSettingsForm m) => m.StartOfProgram);
			endOfProgramArea                               = new TextArea {SpellCheck = false, Width = 200, Height = 150};
			endOfProgramArea.TextBinding.BindDataContext((PostSettingsForm m) => m.EndOfProgram);
			Content = new TableLayout
			          {
				          Padding = new Padding(10),
				          Spacing = new Size(5, 5),
				          Rows =
				          {
					          new Label
					          {
						          // Each label carries its own expression list, ArcHelpTexts.gof
						          // here and ArcHelpTexts.gog for the end area.
						          Text    = "Start of Program:",
						          ToolTip = "Expressions:\n" + string.Join("\n", ArcHelpTexts.gof)
					          },
					          startOfProgramArea,
					          new Label
					          {
						          Text    = "End of Program:",
						          ToolTip = "Expressions:\n" + string.Join("\n", ArcHelpTexts.gog)
					          },
					          endOfProgramArea,
					          null
				          }
			          };
		}

		/// <summary>
		/// The fields are filled once in the constructor and are never replaced, so the bindings
		/// stay attached to the same controls.
		/// </summary>
		TextArea startOfProgramArea;
		TextArea endOfProgramArea;
	}
	#endregion
	#region form to edit tool load gcode
	/// <summary>
	/// Edits the text emitted when the first tool and later tools are loaded, along with two flags
	/// for tool list output.
	/// </summary>
	class ToolListPage: ScrollableSection
	{
		internal ToolListPage(PostSettingsForm @as): base("Tools", null)
		{
			loadFirstToolArea = new TextArea
			      {
				      SpellCheck = false, Width = 200, Height = 150
			      };
			// LoadFirstTool and LoadTool are bound separately, so the first tool change can differ
			// from all later tool changes.
			loadFirstToolArea.TextBinding.BindDataContext((PostSettingsForm m) => m.LoadFirstTool);
			loadToolArea = new TextArea
			      {
				      SpellCheck = false, Width = 200, Height = 150
			      };
			loadToolArea.TextBinding.BindDataContext((PostSettingsForm m) => m.LoadTool);
			printToolListBox = WidgetFactory.CreateCheckBox();
			// Both check boxes bind two-way to boolean properties of PostSettingsForm. Unlike the
			// line number page, no Enabled binding ties them to another setting.
			printToolListBox.BindDataContext((CheckBox m) => m.Checked, (PostSettingsForm m) => m.PrintToolList);
			useTwoDigitToolNumberBox = WidgetFactory.CreateCheckBox();
			useTwoDigitToolNumberBox.BindDataContext((CheckBox m) => m.Checked, (PostSettingsForm m) => m.UseTwoDigitToolNumberFormat);
			// Padding = 10 uses Eto's implicit conversion from int, which applies 10 on every
			// side.
			Content = new TableLayout
			          {
				          Padding = 10,
				          Spacing = new Size(5, 5),
				          Rows =
				          {
					          new Label
					          {
						          Text    = "Load First Tool (after M6):",
						          ToolTip = "Expressions:\n" + string.Join("\n", ArcHelpTexts.gok)
					          },
					          loadFirstToolArea,
					          new Label
					          {
						          Text    = "Load Tool (after M6):",
						          ToolTip = "Expressions:\n" + string.Join("\n", ArcHelpTexts.goj)
					          },
					          loadToolArea,
					          TableLayout.AutoSized(new GroupBox
					                                {
						                                Text    = "Debugging",
						                                Padding = new Padding(3),
						                                Content = new TableLayout
						                                          {
							                                          Spacing = new Size(3, 3),
							                                          Rows =
							                                          {
								                                          new TableRow("Print Tool List:", printToolListBox),
								                                          new TableRow("Print Two-Digit Tool Numbers:", useTwoDigitToolNumberBox)
							                                          }
						                                          }
					                                }),
					          null
				          }
			          };
		}

		/// <summary>
		/// All four fields are assigned in the constructor, and their values live only in the bound
		/// PostSettingsForm.
		/// </summary>
		TextArea loadFirstToolArea;
		TextArea loadToolArea;
		CheckBox printToolListBox;
		CheckBox useTwoDigitToolNumberBox;
	}
	#endregion
	#region form to edit extra text
	partial class ExtraTextPage: ScrollableSection
	{
		/// <summary>
		/// The two fields are declared without initializers, so they stay null until code assigns
		/// them.
		/// </summary>
		TextArea startOfToolpathArea;
		TextArea endOfToolpathArea;
	}
	#endregion
}
