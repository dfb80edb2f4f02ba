/*
 * Builds a fixed-size settings window where every widget is bound through Eto data binding to one
 * PostSettingsForm object. The constructor binds the window title and the enabled state of two
 * buttons to that object. It adds ten pages to an ItemListPanel navigator and places the navigator
 * above a row holding the buttons. Button clicks, the Closing event and the Closed event are all
 * passed to the same object, so saving and window-location storage happen there. The nested
 * FormatPage binds character text boxes and a three-choice radio list to that object's properties.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using System;
using System.Runtime.CompilerServices;

internal partial class SettingsForm : Form
{
	/// <summary>
	/// The one settings instance shared by the form, its event handlers and every page created in
	/// the constructor.
	/// </summary>
	private PostSettingsForm configuration;
	private Button saveButton;
	private Button saveAsButton;
	private ItemListPanel pageNavigator;

	internal SettingsForm(PostSettingsForm settings)
	{
		configuration = settings;
		// Set before the bindings below so they resolve against this object; each page is also
		// given the same instance as its own DataContext.
		base.DataContext = configuration;
		Closed += OnFormClosed;
		// Closing goes straight to the settings object, while Closed goes through OnFormClosed;
		// Eto raises Closing before Closed.
		Closing += configuration.HandleClosing;
		this.BindDataContext((SettingsForm lhs) => lhs.Title, (PostSettingsForm context) => context.FormTitle);
		saveButton = WidgetFactory.CreateButton(StringTable.gyy(63665));
		// The button's Enabled state comes from the settings object, so the form never toggles it
		// directly.
		saveButton.BindDataContext((Button lhs) => lhs.Enabled, (PostSettingsForm context) => context.IsSaveButtonEnabled);
		saveButton.Click += OnSaveClicked;
		saveAsButton = WidgetFactory.CreateButton(StringTable.gyy(63816));
		saveAsButton.BindDataContext((Button lhs) => lhs.Enabled, (PostSettingsForm context) => context.IsSaveAsButtonEnabled);
		saveAsButton.Click += OnSaveAsClicked;
		// Pages are listed in the navigator in the order they are added here.
		pageNavigator = new ItemListPanel();
		pageNavigator.AddItem(new FormatPage(configuration));
		pageNavigator.AddItem(new GridPage(configuration));
		pageNavigator.AddItem(new ProgramTextPage(configuration));
		pageNavigator.AddItem(new ToolListPage(configuration));
		pageNavigator.AddItem(new ExtraTextPage(configuration));
		pageNavigator.AddItem(new MachineParametersPage(configuration));
		pageNavigator.AddItem(new DetailsPage(configuration));
		pageNavigator.AddItem(new ArcSettingsPanel(configuration));
		pageNavigator.AddItem(new ReconfigureTextPage(configuration));
		pageNavigator.AddItem(new CannedCycleEditor(configuration));
		// Fixed panel and window sizes, together with Resizable set to false, keep the page layout
		// from reflowing; -1 leaves that height dimension unspecified.
		pageNavigator.GridSize = new Size(125, -1);
		pageNavigator.PanelSize = new Size(500, 475);
		Size = new Size(650, 550);
		Resizable = false;
		TableLayout tableLayout = new TableLayout();
		tableLayout.Spacing = new Size(5, 5);
		tableLayout.Padding = new Padding(5);
		// ScaleHeight gives this row all extra vertical space, so the button row below keeps its
		// natural height.
		tableLayout.Rows.Add(new TableRow
		{
			ScaleHeight = true,
			Cells = { TableLayout.AutoSized(pageNavigator) }
		});
		tableLayout.Rows.Add(new TableRow(new TableCell[1]
		{
			new StackLayout
			{
				Spacing = 5,
				Orientation = Orientation.Horizontal,
				Items = { null, saveButton, saveAsButton }
			}
		}));
		Content = tableLayout;
	}

	/// <summary>
	/// Runs once the window has closed, so the stored location is the window's final position.
	/// </summary>
	private void OnFormClosed(object sender, EventArgs e)
	{
		configuration.SaveWindowLocation();
	}

	/// <summary>
	/// Only forwards to the settings object; whether saving is possible is governed by the
	/// IsSaveButtonEnabled binding above.
	/// </summary>
	private void OnSaveClicked(object sender, EventArgs e)
	{
		configuration.Save();
	}

	private void OnSaveAsClicked(object sender, EventArgs e)
	{
		configuration.SaveAs();
	}

	private class FormatPage : ScrollableSection
	{
		private TextBox startCharBox;
		private TextBox endCharBox;
		private TextBox commentStartBox;
		private TextBox commentEndBox;
		private TextBox delimiterCharBox;
		private RadioButtonList delimiterList;

		internal FormatPage(PostSettingsForm settings)
			: base(StringTable.gyy(63808), null)
		{
			base.DataContext = settings;
			startCharBox = WidgetFactory.CreateTextBox();
			// Two-way char binding: the char is shown with ToString, and on edit only the first
			// character is kept, so "AB" stores 'A'. Empty or null text stores a space.
			startCharBox.TextBinding.BindDataContext(Binding.Property((PostSettingsForm context) => context.ProgramStartChar).Convert((char value) => value.ToString(), (string text) => (!string.IsNullOrEmpty(text)) ? text.ToCharArray()[0] : ' '));
			endCharBox = WidgetFactory.CreateTextBox();
			endCharBox.TextBinding.BindDataContext(Binding.Property((PostSettingsForm context) => context.ProgramEndChar).Convert((char value) => value.ToString(), (string text) => (!string.IsNullOrEmpty(text)) ? text.ToCharArray()[0] : ' '));
			commentStartBox = WidgetFactory.CreateTextBox();
			commentStartBox.TextBinding.BindDataContext(Binding.Property((PostSettingsForm context) => context.CommentStartChar).Convert((char value) => value.ToString(), (string text) => (!string.IsNullOrEmpty(text)) ? text.ToCharArray()[0] : ' '));
			commentEndBox = WidgetFactory.CreateTextBox();
			commentEndBox.TextBinding.BindDataContext(Binding.Property((PostSettingsForm context) => context.CommentEndChar).Convert((char value) => value.ToString(), (string text) => (!string.IsNullOrEmpty(text)) ? text.ToCharArray()[0] : ' '));
			delimiterList = new RadioButtonList
			{
				Spacing = new Size(5, 5),
				Orientation = Orientation.Vertical
			};
			delimiterList.Items.Add(new ListItem
			{
				Key = StringTable.gyy(63829),
				Text = StringTable.gyy(63829)
			});
			delimiterList.Items.Add(new ListItem
			{
				Key = StringTable.gyy(63827),
				Text = StringTable.gyy(63827)
			});
			delimiterList.Items.Add(new ListItem
			{
				Key = StringTable.gyy(63855),
				Text = StringTable.gyy(63855)
			});
			// Each radio item's key and text are the same string, so the selected key is converted
			// to a DelimiterKind by comparing strings. Any enum value not covered falls back to
			// the first item's key.
			delimiterList.SelectedKeyBinding.BindDataContext(Binding.Property((PostSettingsForm context) => context.Delimiter).Convert((DelimiterKind kind) => kind switch
			{
				DelimiterKind.Comma => StringTable.gyy(63829), 
				DelimiterKind.Space => StringTable.gyy(63827), 
				DelimiterKind.Char => StringTable.gyy(63855), 
				_ => StringTable.gyy(63829), 
			}, delegate(string key)
			{
				// A null key, for example when nothing is selected, or an unmatched key both fall
				// through to Comma.
				if (key != null)
				{
					if (key == StringTable.gyy(63829))
					{
						return DelimiterKind.Comma;
					}
					if (key == StringTable.gyy(63827))
					{
						return DelimiterKind.Space;
					}
					if (key == StringTable.gyy(63855))
					{
						return DelimiterKind.Char;
					}
				}
				return DelimiterKind.Comma;
			}));
			delimiterCharBox = WidgetFactory.CreateTextBox();
			delimiterCharBox.TextBinding.BindDataContext(Binding.Property((PostSettingsForm context) => context.DelimiterChar).Convert((char value) => value.ToString(), (string text) => (!string.IsNullOrEmpty(text)) ? text.ToCharArray()[0] : ' '));
			// The custom delimiter character can only be edited while Delimiter is Char; it
			// becomes editable as soon as that radio choice is made.
			delimiterCharBox.BindDataContext((TextBox lhs) => lhs.Enabled, Binding.Property((PostSettingsForm context) => context.Delimiter).Convert((DelimiterKind kind) => kind == DelimiterKind.Char));
			// The first row places the program-character and comment-character groups side by
			// side. The second row holds the delimiter group plus a null cell that takes up the
			// remaining width.
			base.Content = new TableLayout
			{
				Padding = 5,
				Spacing = new Size(5, 5),
				Rows = 
				{
					new TableRow
					{
						Cells = 
						{
							TableLayout.AutoSized(new GroupBox
							{
								Text = StringTable.gyy(63840),
								Padding = 3,
								Content = new TableLayout
								{
									Spacing = new Size(3, 3),
									Rows = 
									{
										new TableRow(StringTable.gyy(63752), startCharBox),
										new TableRow(StringTable.gyy(63765), endCharBox)
									}
								}
							}),
							TableLayout.AutoSized(new GroupBox
							{
								Text = StringTable.gyy(63776),
								Padding = 3,
								Content = new TableLayout
								{
									Spacing = new Size(3, 3),
									Rows = 
									{
										new TableRow(StringTable.gyy(63944), commentStartBox),
										new TableRow(StringTable.gyy(63957), commentEndBox)
									}
								}
							})
						}
					},
					new TableRow
					{
						Cells = 
						{
							TableLayout.AutoSized(new GroupBox
							{
								Text = StringTable.gyy(63968),
								Padding = 3,
								Content = new TableLayout
								{
									Spacing = new Size(3, 3),
									Rows = 
									{
										new TableRow(new TableCell[1] { delimiterList }),
										new TableRow(new TableCell[1] { delimiterCharBox })
									}
								}
							}),
							null
						}
					}
				}
			};
		}
	}

	private partial class GridPage : ScrollableSection
	{
		private CheckBox printLineNumbersBox;
		private TextBox lineNumberBlockBox;
		/// <summary>
		/// Integer-typed masked boxes for the line-number start, step and digit count.
		/// </summary>
		private NumericMaskedTextBox<int> firstLineNumberBox;
		private NumericMaskedTextBox<int> lineNumberIncrementBox;
		private NumericMaskedTextBox<int> lineNumberDigitsBox;
		private CheckBox addLeadingZeroesBox;
	}
}
