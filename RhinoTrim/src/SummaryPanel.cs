/*
 * Builds a shorter hole editor form holding only the five settings sections of DetailPanel,
 * without the frame and status sections, all sharing one ToolpathHoleForm view model.
 */
using Eto.Forms;

internal class SummaryPanel : HoleEditorForm {
	protected ToolpathHoleForm ViewModel {
		get {
			return model as ToolpathHoleForm;
		}
		set {
			model = value;
		}
	}

	protected override void FillPanel() {
		sections.AddItem(new ToolSelectorPanel(ViewModel));
		sections.AddItem(new DimensionPanel(ViewModel));
		sections.AddItem(new SafetyGeometryPanel(ViewModel));
		sections.AddItem(new CurveOptionsPanel(ViewModel));
		sections.AddItem(new HoleSettingsView(ViewModel));
	}

	internal SummaryPanel(ToolpathHoleForm ViewModel) : base(ViewModel) {
		Title = StringTable.gyy(12230);
	}
}
