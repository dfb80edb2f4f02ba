/*
 * Builds a panel that lists four settings pages, each given the same settings object, so edits on
 * any page land in one shared instance.
 */
using Eto.Forms;

class SettingsPanel2 : Panel
{
	RenderSettings settings;
	ItemListPanel handlePanel;

	internal SettingsPanel2(RenderSettings settings)
	{
		this.settings = settings;
		DataContext = settings;

		handlePanel = new ItemListPanel();
		handlePanel.PanelSize = new Eto.Drawing.Size(400, 500);
		handlePanel.AddItem(new RowHeightPage(settings));
		handlePanel.AddItem(new ToolColorPanel(settings));
		handlePanel.AddItem(new GizmoSettingsPanel(settings));
		handlePanel.AddItem(new TransferPlaneHeightPanel(settings));
		Content = handlePanel;

	}

}
