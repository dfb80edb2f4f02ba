/*
 * Shows a caller-supplied message in a fixed-size dialog owned by Rhino's main window. A Simulate
 * button opens an address from the string table before closing, and a Cancel button just closes.
 * Both buttons close with DialogResult.Ok.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

internal class MessageDialog : Dialog<DialogResult>
{
    internal MessageDialog(string message)
    {
        Title = "Run Simulation";
        Maximizable = false;
        Resizable = false;
        Owner = Rhino.UI.RhinoEtoApp.MainWindow;

        Button simulateButton = new Button { Text = "Simulate", Width = 100};
        simulateButton.Click += OnSimulateButtonClicked;

        Button cancelButton = new Button { Text = "Cancel", Width = 75};
        cancelButton.Click += OnCancelButtonClicked;

        Content = new TableLayout
        {
            Padding = 25,
            Spacing = new Size(15, 15),
            Rows =
            {
                // Primary content
                message, null,
                // Button row
                new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 10,
                    Items =
                    {
                        null, simulateButton, cancelButton
                    }
                }
            }
        };
    }

    private void OnSimulateButtonClicked(object sender, EventArgs e)
    {
        // The address is opened before Close, so the dialog stays up until OpenUrl returns.
        WebRequests.OpenUrl(StringTable.gyy(11439));
        Close(DialogResult.Ok);
    }

    private void OnCancelButtonClicked(object sender, EventArgs e)
    {
        Close(DialogResult.Ok);
    }
}
