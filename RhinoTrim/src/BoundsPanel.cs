/*
 * Builds a "Work Area" section with six numeric inputs, a minimum and a maximum for each of the X,
 * Y and Z axes, each bound to the matching bound property of the MachineEditor passed in. The
 * editor is made the panel's DataContext, and the bindings set up in the constructor resolve
 * against it. Each axis pair sits in its own titled group box with "min" and "max" labels and a
 * "mm" unit, and the three boxes are stacked in one outer table.
 */
using Eto.Forms;

class BoundsPanel : ScrollableSection
{
    protected NumericMaskedTextBox<double> minXBox;
    protected NumericMaskedTextBox<double> maxXBox;
    protected NumericMaskedTextBox<double> minYBox;
    protected NumericMaskedTextBox<double> maxYBox;
    protected NumericMaskedTextBox<double> minZBox;
    protected NumericMaskedTextBox<double> maxZBox;
    /// <summary>
    /// Held for the panel's lifetime; in the code shown it is only used to set DataContext.
    /// </summary>
    private readonly MachineEditor editor;

    internal BoundsPanel(MachineEditor machineEditor) : base("Work Area", null)
    {
        editor = machineEditor;
        // Child controls inherit this context, and each BindDataContext call below binds against
        // it. Each box must be paired with the property of the same axis and end, or a minimum
        // would be written into a maximum.
        DataContext = editor;
        // All six boxes use identical factory arguments so they look and behave alike; a change to
        // one call should normally be mirrored in the other five.
        minXBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
        minXBox.ValueBinding.BindDataContext<MachineEditor>(e => e.MinX);
        maxXBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
        maxXBox.ValueBinding.BindDataContext<MachineEditor>(e => e.MaxX);
        minYBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
        minYBox.ValueBinding.BindDataContext<MachineEditor>(e => e.MinY);
        maxYBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
        maxYBox.ValueBinding.BindDataContext<MachineEditor>(e => e.MaxY);
        minZBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
        minZBox.ValueBinding.BindDataContext<MachineEditor>(e => e.MinZ);
        maxZBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
        maxZBox.ValueBinding.BindDataContext<MachineEditor>(e => e.MaxZ);
        TableLayout tableLayout = new TableLayout();
        tableLayout.Spacing = new Eto.Drawing.Size(5, 5);
        tableLayout.Padding = new Eto.Drawing.Padding(5);
        // Rows land in order X, Y, Z.
        GroupBox groupBox = new GroupBox();
        groupBox.Text = "X length";
        groupBox.Padding = new Eto.Drawing.Padding(3);
        groupBox.Content = new TableLayout
        {
            Spacing = new Eto.Drawing.Size(3, 3),
            Rows = {
				new TableRow(new TableCell[]
				{
				  "min",
				  minXBox,
				  "max",
				  maxXBox,
				  "mm"
				})
			}
        };
        // AutoSized keeps the group box at its natural size instead of stretching it across the
        // full width of the row.
        tableLayout.Rows.Add(TableLayout.AutoSized(groupBox, null, false));
        groupBox = new GroupBox();
        groupBox.Text = "Y length";
        groupBox.Padding = new Eto.Drawing.Padding(3);
        groupBox.Content = new TableLayout
        {
            Spacing = new Eto.Drawing.Size(3, 3),
            Rows = {
				new TableRow(new TableCell[]
				{
				  "min",
				  minYBox,
				  "max",
				  maxYBox,
				  "mm"
				})
			}
        };
        tableLayout.Rows.Add(TableLayout.AutoSized(groupBox, null, false));
        groupBox = new GroupBox();
        groupBox.Text = "Z length";
        groupBox.Padding = new Eto.Drawing.Padding(3);
        groupBox.Content = new TableLayout
        {
            Spacing = new Eto.Drawing.Size(3, 3),
            Rows = {
				new TableRow(new TableCell[]
				{
				  "min",
				  minZBox,
				  "max",
				  maxZBox,
				  "mm"
				})
			}
        };
        tableLayout.Rows.Add(TableLayout.AutoSized(groupBox, null, false));
        // A null row becomes a scaling row that absorbs leftover height, so the three groups stay
        // packed at the top rather than spreading out.
        tableLayout.Rows.Add(null);
        base.Content = tableLayout;
    }
}
