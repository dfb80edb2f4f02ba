/*
 * Builds the "Machine Setup" section with a Show button that calls the editor's AddStaticGeometry,
 * a Hide button that calls ClearStaticGeometry, and a Preview checkbox bound two-way to
 * PreviewStaticMachine. Both the Hide button and the checkbox take their enabled state one-way
 * from StaticMachineCount, so they are disabled while there is no static geometry. The buttons are
 * wired through named Click handlers rather than actions passed to the factory.
 */
using Eto.Forms;
using System;

class StaticMachinePanel : ScrollableSection
{
    private Button addStaticGeometryButton;
    private Button clearStaticGeometryButton;
    private CheckBox previewCheckBox;
    private readonly MachineEditor editor;

    internal StaticMachinePanel(MachineEditor machineEditor) : base("Machine Setup", null)
    {
        editor = machineEditor;
        DataContext = editor;
        addStaticGeometryButton = WidgetFactory.CreateButton("Show");
        addStaticGeometryButton.Click += new EventHandler<EventArgs>(OnAddStaticGeometryClick);
        clearStaticGeometryButton = WidgetFactory.CreateButton("Hide");
        clearStaticGeometryButton.Click += new EventHandler<EventArgs>(OnClearStaticGeometryClick);
        // This binding is one-way: the count drives the enabled state and the button never writes
        // back. A count of 0 disables it; a count of 2 enables it.
        clearStaticGeometryButton.BindDataContext(b => b.Enabled, Binding.Property((MachineEditor e) => e.StaticMachineCount).Convert(count => count > 0, null), DualBindingMode.OneWay, false, false);
        previewCheckBox = WidgetFactory.CreateCheckBox();
        previewCheckBox.BindDataContext(c => c.Checked, (MachineEditor e) => (bool?)e.PreviewStaticMachine, DualBindingMode.TwoWay, default(bool?), default(bool?));
        // The same count test gates the checkbox, so preview cannot be ticked from the UI until
        // static geometry exists. A flag that is already true stays true, since only Enabled is
        // affected.
        previewCheckBox.BindDataContext(c => c.Enabled, Binding.Property((MachineEditor e) => e.StaticMachineCount).Convert(count => count > 0, null), DualBindingMode.OneWay, false, false);
        base.Content = new TableLayout
        {
            Padding = new Eto.Drawing.Padding(10),
            Spacing = new Eto.Drawing.Size(5, 5),
            Rows = {
				TableLayout.AutoSized(new GroupBox
				{
					Text = "Machine Setup",
					Padding = new Eto.Drawing.Padding(10),
					Content = new TableLayout
					{
						Spacing = new Eto.Drawing.Size(5, 5),
						Rows = {
							new StackLayout
							{
								// Each horizontal row ends with a null item that acts as a
								// stretching spacer, keeping the buttons, label and checkbox
								// left-aligned at their natural widths.
								Orientation = Orientation.Horizontal,
								VerticalContentAlignment = VerticalAlignment.Center,
								Spacing = 2,
								Items = {
									addStaticGeometryButton,
									clearStaticGeometryButton,
									null
								}
							},
							new StackLayout
							{
								Orientation = Orientation.Horizontal,
								VerticalContentAlignment = VerticalAlignment.Center,
								Spacing = 2,
								Items = {
									"Preview",
									previewCheckBox,
									null
								}
							}
						}
					}
				}, null, false)
			}
        };
    }

    internal override void OnHide()
    {
        // As in the models section, the preview flag is forced off every time this hook runs.
        editor.PreviewStaticMachine = false;
    }

    private void OnAddStaticGeometryClick(object sender, EventArgs e)
    {
        // This delegates straight to the editor. The enabled state of Hide and of the checkbox
        // then follows from whatever value StaticMachineCount takes.
        editor.AddStaticGeometry();
    }

    private void OnClearStaticGeometryClick(object sender, EventArgs e)
    {
        editor.ClearStaticGeometry();
    }
}
