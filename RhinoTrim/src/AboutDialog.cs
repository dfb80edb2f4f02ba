/*
 * Shows a small topmost dialog with version text from the executing assembly and two buttons. It
 * returns true for the first button, Enter or Y, and false for the second button, Delete, Escape
 * or N. Both buttons and the key handler end the dialog through Close, so its bool result comes
 * from those paths or from the default when the window is closed some other way.
 */
using System;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;

internal class AboutDialog : Dialog<bool>
{
    /// <summary>
    /// Built anew on each read, so every caller gets its own 50 by 24 Size.
    /// </summary>
    private static Size ButtonSize => new Size(50, 24);

    internal AboutDialog()
    {
        Title = StringTable.gyy(12898);
        this.Width = 300;
        Topmost = true;

        Button okButton = new Button { Text = StringTable.gyy(12915), Width = 50 };
        okButton.Click += OnOkButtonClicked;

        Button closeButton = new Button { Text = StringTable.gyy(12815), Size = ButtonSize };
        closeButton.Click += OnCloseButtonClicked;

        KeyUp += OnKeyUp;

        // Each step is null-conditional, so a missing name or version gives null and the fallback
        // string table entry is shown instead of the concatenated text.
        string version = Assembly.GetExecutingAssembly().GetName()?.Version?.ToString();
        string text = string.IsNullOrEmpty(version)
            ? StringTable.gyy(12821)
            : string.Concat(StringTable.gyy(12810), version, StringTable.gyy(12827));

        Content = new TableLayout
        {
            Padding = 15,
            Spacing = new Size(15, 15),
            Rows =
            {
                // Primary content
                text,
                // Button row
                new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 15,
                    Items =
                    {
                        null, okButton, closeButton
                    }
                }
            }
        };
    }

    private void OnOkButtonClicked(object sender, EventArgs e)
    {
        Close(true);
    }

    private void OnCloseButtonClicked(object sender, EventArgs e)
    {
        Close(false);
    }

    private void OnKeyUp(object sender, KeyEventArgs e)
    {
        // Any other key is ignored and the dialog stays open.
        if (e.Key == Keys.Enter || e.Key == Keys.Y)
        {
            Close(true);
        }
        else if (e.Key == Keys.Delete || e.Key == Keys.Escape || e.Key == Keys.N)
        {
            Close(false);
        }
    }
}
