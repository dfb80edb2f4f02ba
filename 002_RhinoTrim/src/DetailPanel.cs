using Eto.Forms;

internal class DetailPanel : HoleEditorForm {
	protected ToolpathHoleForm ViewModel {
		get {
			return model as ToolpathHoleForm;
		}
		set {
			model = value;
		}
	}

	/// <summary>
	/// Sections appear in the order they are added, so the reference-frame and status sections come
	/// before the five shared ones.
	/// </summary>
	protected override void FillPanel() {
		sections.btf(new RFrameDialog(ViewModel));
		sections.btf(new StatusSection(ViewModel));

		sections.btf(new ToolSelectorPanel(ViewModel));
		sections.btf(new DimensionPanel(ViewModel));
		sections.btf(new SafetyGeometryPanel(ViewModel));
		sections.btf(new CurveOptionsPanel(ViewModel));
		sections.btf(new HoleSettingsView(ViewModel));
	}

	/// <summary>
	/// Differs from ExtendedDetailPanel only in the string-table entry used for the title.
	/// </summary>
	internal DetailPanel(ToolpathHoleForm ViewModel) : base(ViewModel) {
		Title = StringTable.gyy(12269);
	}
}
