/*
 * Base window that hosts a MachineEditor. It binds the name box, the form's enablement and the
 * Save button state to the editor, fills a list panel with settings sections, and sends save,
 * cancel and close events back to the editor.
 */
using Eto.Forms;
using Eto.Drawing;
using System;

internal class SettingsFormBase : Form
{
  protected TextBox NameBox;
  protected ItemListPanel MultiPanel;
  protected Button SaveButton;
  protected Button CloseButton;

  protected MachineEditor ViewModel2;

  protected virtual void FillMultiPanel()
  {
    MultiPanel.AddItem(new ToolAttachmentPanel(ViewModel2));
    MultiPanel.AddItem(new OrientationPanel(ViewModel2));
    MultiPanel.AddItem(new BoundsPanel(ViewModel2));
    MultiPanel.AddItem(new StaticMachinePanel(ViewModel2));
  }

  internal SettingsFormBase(MachineEditor vm)
  {
    // ViewModel2 must be set before FillMultiPanel runs below, because overrides in derived
    // classes are called from this constructor and build their panels from it.
    ViewModel2 = vm;
    DataContext = ViewModel2;

    // These bindings are one-way: the editor decides when the whole form and the Save button are
    // usable, and the form never writes these flags back.
    this.BindDataContext(t => t.Enabled, (MachineEditor r) => r.IsFormEnabled, DualBindingMode.OneWay);

    Closed += OnClosed;
    // Closing goes to the editor's handler and Closed to its OnClosed, so the editor is told of
    // both the close request and the finished close.
    Closing += ViewModel2.HandleClosing;

    NameBox = WidgetFactory.CreateTextBox(350, 24);
    NameBox.TextBinding.BindDataContext((MachineEditor r) => r.Name, DualBindingMode.TwoWay);

    SaveButton = WidgetFactory.CreateButton("Сохранить");
    SaveButton.BindDataContext(t => t.Enabled, (MachineEditor r) => r.IsSaveButtonEnabled, DualBindingMode.OneWay);
    SaveButton.Click += OkButton_Click;
    CloseButton = WidgetFactory.CreateButton("Отменить");
    CloseButton.Click += CancelButton_Click;

    MultiPanel = new ItemListPanel();
    FillMultiPanel();
    MultiPanel.GridSize = new Size(125, -1);
    MultiPanel.PanelSize = new Size(-1, -1);



    Size = new Size(500, 650);

    Resizable = true;
    Maximizable = false;

    var layout = new TableLayout();
    layout.Spacing = new Size(5, 5);
    layout.Padding = 5;

    layout.Rows.Add(new TableRow(TableLayout.AutoSized(NameBox)));
    layout.Rows.Add(new TableRow(TableLayout.AutoSized(MultiPanel)) { ScaleHeight = true });
    layout.Rows.Add(new TableRow(new StackLayout
    {
      Spacing = 5,
      Orientation = Orientation.Horizontal,
      Items = { null, SaveButton, CloseButton }
    }));
    Content = layout;


  }

  private void OnClosed(object sender, EventArgs e)
  {
    ViewModel2.OnClosed();
  }

  private void OkButton_Click(object sender, EventArgs e)
  {
    // Saving leaves the window open.
    ViewModel2.Save();
  }

  private void CancelButton_Click(object sender, EventArgs e)
  {
    // Cancel only closes the window. Closing it still raises Closing and Closed, so the editor's
    // handlers run as they do for any other close.
    this.Close();
  }
}
