/*
 * Shows text in a read-only text area that undoes any selection the user makes.
 */
using Eto.Forms;
using System;
using Eto.Drawing;
using Rhino.UI;
using Rhino.UI.Forms;

#pragma warning disable CS0618 // Type or member is obsolete
class TextViewerDialog: Form
{
    TextArea ControlResults;

    internal TextViewerDialog(string results)
    {
        ControlResults = new TextArea()
        {
            ReadOnly = true,
            Width = 600,
            Height = 450,
            Text = results,
            Font = new Font(SystemFont.Default, 12),
        };
        ControlResults.SelectionChanged += TriggerSelectionChanged;

        Title = "Post Results";
        Content = ControlResults;
    }

    private void TriggerSelectionChanged(object sender, EventArgs e)
    {
        if (ControlResults.Selection.Length() > 0)
        {
            // Collapses the selection to an empty range just after its old end, so 3..7 becomes
            // Start 8, End 7, length 0. Setting it raises this event again, but the length check
            // then fails, so it does not loop.
            ControlResults.Selection = new Eto.Forms.Range<int>(
                ControlResults.Selection.End + 1,
                ControlResults.Selection.End
                );
        }
    }
}
