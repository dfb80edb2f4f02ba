/*
 * Builds a warning dialog that lists where a Frame, Tool or Composite Action is referenced and
 * asks the user to confirm, returning true on Accept and false on Cancel. The message text is
 * assembled in the constructor from the object type, the confirm flag and the reference list. The
 * dialog is owned by the RhinoTrim panel's parent window.
 */
using System;
using System.Text;
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;
using Tool = RhinoTrim.Models.Tool;

internal class ConfirmListDialog : Dialog<bool>
{
    internal ConfirmListDialog(string[] references, bool confirm, System.Type objectType)
    {
        // Only RFrame and Tool are matched, by exact type; any other type, including subclasses of
        // these, is labelled Composite Action.
        string description = objectType == typeof(RFrame) ? "Frame" 
                           : objectType == typeof(Tool)   ? "Tool" : "Composite Action";
        
        string verb = confirm ? "Can't" : "Can";

        StringBuilder sb = new StringBuilder();
        // For example, confirm false, a Tool and references A and B give the lines "Can delete
        // Tool, references found in:", A, B, "Confirm?".
        sb.AppendLine($"{verb} delete {description}, references found in:");

        foreach (string reference in references)
        {
            sb.AppendLine(reference);
        }

        sb.AppendLine("Confirm?");

        Button ok = WidgetFactory.CreateButton("Accept");
        ok.Click += OnAcceptButtonClicked;

        Button closeButton = WidgetFactory.CreateButton("Cancel");
        closeButton.Click += OnCancelButtonClicked;

        Content = new TableLayout
        {
            Padding = 15,
            Spacing = new Size(5, 5),
            Rows =
            {
                // Primary content
                sb.ToString(), 
                // Button row
                new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Spacing = 5,
                    Items =
                    {
                        null, ok, closeButton
                    }
                }
            }
        };

        Title = "Warning";
        Resizable = false;
        Maximizable = false;
        Minimizable = false;
        // Reads the panel's shared instance, so that instance must exist before this dialog is
        // built.
        Owner = RhinoTrimPanel.Instance.ParentWindow;
    }

    private void OnAcceptButtonClicked(object sender, EventArgs eventArgs)
    {
        Close(true);
    }

    private void OnCancelButtonClicked(object sender, EventArgs eventArgs)
    {
        Close(false);
    }
}
