/*
 * Specializes the shared settings form for a ThreeAxisMachineEditor. It leaves out the orientation
 * and axis sections and adds a models section, and the shared positioning panel disables its
 * tool-axis inputs for this editor.
 */
using Eto.Drawing;
using Eto.Forms;

internal class PrimarySettingsForm : SettingsFormBase
{
  protected ThreeAxisMachineEditor ViewModel
  {
    get { return ViewModel2 as ThreeAxisMachineEditor; }
    set { ViewModel2 = value; }
  }

  protected override void FillMultiPanel()
  {
    MultiPanel.AddItem(new ToolAttachmentPanel(ViewModel));
    MultiPanel.AddItem(new BoundsPanel(ViewModel));
    MultiPanel.AddItem(new StaticMachinePanel(ViewModel));
    MultiPanel.AddItem(new ModelsPanel(ViewModel));
  }

  internal PrimarySettingsForm(ThreeAxisMachineEditor vm) : base(vm)
  {
    Title = "Редактирование оси контура";
  }
}
