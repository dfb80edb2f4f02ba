/*
 * Asks the user to accept or cancel a caller-supplied message, closing with true for accept and
 * false for cancel. The alternateText flag only changes which string table entry labels the accept
 * button; the rest of the layout is fixed.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

internal class ConfirmDialog : Dialog<bool>
{
    internal ConfirmDialog(string message, bool alternateText)
    {
        Title = StringTable.gyy(11713);

        Button acceptButton = new Button
        {
            Text = alternateText ? StringTable.gyy(11753) : StringTable.gyy(11735),
            Size = new Size(75, 24)
        };
        // Accept and cancel are the only ways this dialog sets a result; closing the window
        // otherwise leaves the bool default, false.
        acceptButton.Click += OnAcceptButtonClicked;

        Button cancelButton = new Button { Text = StringTable.gyy(11774), Size = new Size(75, 24) };
        cancelButton.Click += OnCancelButtonClicked;

        Content = new TableLayout
        {
            Padding = 25,
            Spacing = new Size(10, 10),
            Rows =
            {
                // Primary content
                TableLayout.AutoSized(message),
                // Button row
                new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Spacing = 5,
                    Items =
                    {
                        null, acceptButton, cancelButton
                    }
                }
            }
        };
    }

    private void OnAcceptButtonClicked(object sender, EventArgs e)
    {
        Close(true);
    }

    private void OnCancelButtonClicked(object sender, EventArgs e)
    {
        Close(false);
    }
}
