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

	/// <summary>
	/// Adds the same sections in the same order as DetailPanel.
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
	/// Differs from DetailPanel only in the string-table entry used for the title.
	/// </summary>
	internal ExtendedDetailPanel(ToolpathHoleForm ViewModel) : base(ViewModel) {
		Title = StringTable.gyy(12278);
	}
}
