/*
 * Collects one masked text entry and returns it as a string. OK stays disabled until the text,
 * with certain characters stripped, matches a pattern from the string table, and Cancel returns an
 * empty string. The mask, the pattern and the characters removed before checking and before
 * returning all come from string table entries.
 */
using System;
using System.Text.RegularExpressions;
using Eto.Drawing;
using Eto.Forms;

internal class MaskedInputDialog : Dialog<string>
{
    /// <summary>
    /// Kept as fields because the handlers below read the box text and toggle the OK button after
    /// construction.
    /// </summary>
    private MaskedTextBox inputBox;
    private Button okButton;
    private Button cancelButton;

    internal MaskedInputDialog()
    {
        Title = StringTable.gyy(11769);

        // Starts disabled, so OK can't be used until a text change passes the pattern check.
        okButton = new Button { Text = StringTable.gyy(11652), Size = new Size(50, 24), Enabled = false };
        okButton.Click += OnOkButtonClicked;

        cancelButton = new Button { Text = StringTable.gyy(11655), Size = new Size(50, 24) };
        cancelButton.Click += OnCancelButtonClicked;

        inputBox = new MaskedTextBox
        {
            Provider = new FixedMaskedTextProvider(StringTable.gyy(11678), null, true, false),
            Size = new Size(300, 24)
        };
        inputBox.TextChanged += OnInputTextChanged;

        Content = new TableLayout
        {
            Padding = 15,
            Spacing = new Size(10, 10),
            Rows =
            {
                // Input row
                new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 5,
                    Items =
                    {
                        StringTable.gyy(11702), null, inputBox
                    }
                },
                // Button row
                new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 5,
                    Items =
                    {
                        null, okButton, cancelButton
                    }
                }
            }
        };
    }

    private void OnOkButtonClicked(object sender, EventArgs e)
    {
        // Two string table entries are stripped from the masked text before it becomes the dialog
        // result.
        Close(inputBox.Text.Replace(StringTable.gyy(12894), "").Replace(StringTable.gyy(12888), ""));
    }

    private void OnCancelButtonClicked(object sender, EventArgs e)
    {
        // Returns string.Empty instead of null; closing the window by other means leaves the
        // default, null.
        Close(string.Empty);
    }

    private void OnInputTextChanged(object sender, EventArgs e)
    {
        string text = inputBox.Text.Replace(StringTable.gyy(12890), "").Replace(StringTable.gyy(12884), "");
        okButton.Enabled = Regex.IsMatch(text, StringTable.gyy(12886));
    }
}
