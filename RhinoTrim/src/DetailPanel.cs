/*
 * Builds a hole editor form whose seven sections all share one ToolpathHoleForm view model, and
 * titles it from the string table.
 */
using Eto.Forms;

internal class DetailPanel : HoleEditorForm {
	protected ToolpathHoleForm ViewModel {
		get {
			// Yields null when model is not a ToolpathHoleForm; each section is then built with
			// that null.
			return model as ToolpathHoleForm;
		}
		set {
			model = value;
		}
	}

	protected override void FillPanel() {
		sections.AddItem(new RFrameDialog(ViewModel));
		sections.AddItem(new StatusSection(ViewModel));

		sections.AddItem(new ToolSelectorPanel(ViewModel));
		sections.AddItem(new DimensionPanel(ViewModel));
		sections.AddItem(new SafetyGeometryPanel(ViewModel));
		sections.AddItem(new CurveOptionsPanel(ViewModel));
		sections.AddItem(new HoleSettingsView(ViewModel));
	}

	internal DetailPanel(ToolpathHoleForm ViewModel) : base(ViewModel) {
		Title = StringTable.gyy(12269);
	}
}
