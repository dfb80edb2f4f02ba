/*
 * Builds a scrollable "Transfer Plane" section whose single numeric input edits the
 * TransferPlaneHeight of the RenderSettings passed in. The settings object becomes the section's
 * data context, and the input binds to it.
 */
using Eto.Drawing;
using Eto.Forms;

internal class TransferPlaneHeightPanel : ScrollableSection
{
    private RenderSettings _settings;
    private NumericMaskedTextBox<double> _heightInput;

    internal TransferPlaneHeightPanel(RenderSettings settings)
        : base("Transfer Plane", null)
    {
        this._settings = settings;
        // Set before the binding below so that BindDataContext resolves against these settings,
        // which the input inherits once placed in this section.
        base.DataContext = this._settings;

        _heightInput = WidgetFactory.CreateDecimalInput(true, false);
        // Two-way, so values typed into the box are written back to the shared settings object.
        _heightInput.ValueBinding.BindDataContext((RenderSettings r) => r.TransferPlaneHeight, DualBindingMode.TwoWay);

        // One auto-sized "Settings" group holding a single label-and-input row.
        TableLayout all = new TableLayout
            {
                Padding = new Padding(10),
                Spacing = new Size(5, 5),
                Rows =
                {
                    TableLayout.AutoSized(new GroupBox
                    {
                        Text = "Settings",
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(2, 2),
                            Rows =
                            {
                                new TableRow(
                                    "Height",
                                    _heightInput
                                    )
                            }
                        }
                    })
                }
            };
        this.Content = all;
    }
}
