/*
 * Specializes the shared settings form for a HeadMachineEditor. It shows the full set of sections,
 * including orientation and the two axis sections.
 */
using Eto.Forms;
using Eto.Drawing;

internal class ExtendedSettingsForm : SettingsFormBase
{
  protected HeadMachineEditor ViewModel
  {
    // The cast gives null if ViewModel2 holds another editor type. The constructor accepts only
    // HeadMachineEditor, so it is non-null unless ViewModel2 is reassigned.
    get { return ViewModel2 as HeadMachineEditor; }
    set { ViewModel2 = value; }
  }

  /// <summary>
  /// This runs from inside the base constructor, before this class's constructor body. It can rely
  /// only on ViewModel2, which the base assigns first.
  /// </summary>
  protected override void FillMultiPanel()
  {
    MultiPanel.AddItem(new ToolAttachmentPanel(ViewModel));
    MultiPanel.AddItem(new OrientationPanel(ViewModel));
    MultiPanel.AddItem(new BoundsPanel(ViewModel));
    MultiPanel.AddItem(new StaticMachinePanel(ViewModel));
    MultiPanel.AddItem(new AxisSettingsDialog(ViewModel));
    MultiPanel.AddItem(new SecondaryAxisPanel(ViewModel));
  }

  internal ExtendedSettingsForm(HeadMachineEditor vm) : base(vm)
  {
    Title = "Редактирование траектории";
  }
}
