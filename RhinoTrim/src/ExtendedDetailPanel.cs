/*
 * Builds a hole editor form with the same seven sections, in the same sequence, as DetailPanel,
 * all sharing one ToolpathHoleForm view model.
 */
using Eto.Forms;

internal class ExtendedDetailPanel : HoleEditorForm {
	protected ToolpathHoleForm ViewModel {
		get {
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

	internal ExtendedDetailPanel(ToolpathHoleForm ViewModel) : base(ViewModel) {
		// Only this title lookup sets it apart from DetailPanel; the string table key here is
		// 12278.
		Title = StringTable.gyy(12278);
	}
}
