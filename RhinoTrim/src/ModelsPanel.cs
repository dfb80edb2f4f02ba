/*
 * Builds the "Models in Batch" section for a ThreeAxisMachineEditor. A Show button calls the
 * editor's AddModels, a Hide button calls ClearModels, and a Preview checkbox is bound two-way to
 * PreviewModels. The Hide button is enabled only while ModelCount is positive, and the section's
 * hide hook switches the preview off.
 */
using Eto.Forms;
using System;

class ModelsPanel : ScrollableSection
{
    private CheckBox previewCheckBox;
    private Button addModelsButton;
    private Button clearModelsButton;
    private readonly ThreeAxisMachineEditor editor;

    internal ModelsPanel(ThreeAxisMachineEditor machineEditor) : base("Models in Batch", null)
    {
        editor = machineEditor;
        DataContext = editor;
        previewCheckBox = WidgetFactory.CreateCheckBox();
        previewCheckBox.BindDataContext(c => c.Checked, (ThreeAxisMachineEditor e) => (bool?)e.PreviewModels, DualBindingMode.TwoWay, default(bool?), default(bool?));
        addModelsButton = WidgetFactory.CreateButton("Show", new Action(editor.AddModels));
        clearModelsButton = WidgetFactory.CreateButton("Hide", new Action(editor.ClearModels));
        // The converter turns ModelCount into a bool. With 0 models the button is disabled; with 3
        // it is enabled.
        clearModelsButton.BindDataContext(b => b.Enabled, Binding.Property((ThreeAxisMachineEditor e) => e.ModelCount).Convert(count => count > 0, null), DualBindingMode.TwoWay, false, false);
        TableLayout tableLayout = new TableLayout();
        tableLayout.Padding = new Eto.Drawing.Padding(5);
        tableLayout.Spacing = new Eto.Drawing.Size(5, 5);
        GroupBox groupBox = new GroupBox();
        groupBox.Text = "Models in Batch";
        groupBox.Padding = new Eto.Drawing.Padding(5);
        groupBox.Content = new TableLayout
        {
            Spacing = new Eto.Drawing.Size(3, 3),
            Rows = {
				new TableRow(new TableCell[]
				{
				  addModelsButton,
				  clearModelsButton
				}),
				new TableRow(new TableCell[]
				{
				  "Preview",
				  previewCheckBox
				})
			}
        };
        tableLayout.Rows.Add(TableLayout.AutoSized(groupBox, null, false));
        // The null row absorbs spare height so the group stays at the top of the scrollable area.
        tableLayout.Rows.Add(null);
        base.Content = tableLayout;
    }

    internal override void OnHide()
    {
        // The preview flag is reset to false each time this hook runs, whatever the checkbox
        // showed before.
        editor.PreviewModels = false;
    }
}
