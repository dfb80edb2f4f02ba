/*
 * Builds two scrollable settings sections that edit a MachineEditor's tool positioning and path
 * orientation. Each numeric box is bound two-way to a matching editor property through the
 * DataContext, so typed values go straight into the editor and editor-side changes show in the
 * boxes. The "Получить" buttons hold no logic of their own and only call the editor's Pick
 * methods. When the editor is a ThreeAxisMachineEditor, the tool-axis inputs and their button are
 * disabled.
 */
using Eto.Forms;
using Eto.Drawing;
using System;

internal class ToolAttachmentPanel : ScrollableSection
{
  MachineEditor ViewModel;

  protected NumericMaskedTextBox<double> ToolAttachXBox, ToolAttachYBox, ToolAttachZBox;
  protected Button ToolAttachButton;
  protected NumericMaskedTextBox<double> ModelXBox, ModelYBox, ModelZBox, ModelToolAxisXBox, ModelToolAxisYBox, ModelToolAxisZBox;
  protected Button ToolAxisButton;

  internal ToolAttachmentPanel(MachineEditor vm) : base("Позиционирование", null)
  {
    ViewModel = vm;
    // The BindDataContext calls below look up their MachineEditor properties on this context, so
    // it has to point at the editor.
    DataContext = ViewModel;

    // Every coordinate box in this panel gets the same arguments (55, 24, true, true), which gives
    // all nine boxes one shared size and set of input options. Change them together to keep the
    // grids aligned.
    ToolAttachXBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
    ToolAttachXBox.ValueBinding.BindDataContext((MachineEditor r) => r.ToolAttachX, DualBindingMode.TwoWay);

    ToolAttachYBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
    ToolAttachYBox.ValueBinding.BindDataContext((MachineEditor r) => r.ToolAttachY, DualBindingMode.TwoWay);

    ToolAttachZBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
    ToolAttachZBox.ValueBinding.BindDataContext((MachineEditor r) => r.ToolAttachZ, DualBindingMode.TwoWay);

    ToolAttachButton = WidgetFactory.CreateButton("Получить");
    ToolAttachButton.Click += ToolAttachButton_Click;

    ModelXBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
    ModelXBox.ValueBinding.BindDataContext((MachineEditor r) => r.ModelX, DualBindingMode.TwoWay);

    ModelYBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
    ModelYBox.ValueBinding.BindDataContext((MachineEditor r) => r.ModelY, DualBindingMode.TwoWay);

    ModelZBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
    ModelZBox.ValueBinding.BindDataContext((MachineEditor r) => r.ModelZ, DualBindingMode.TwoWay);

    ModelToolAxisXBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
    ModelToolAxisXBox.ValueBinding.BindDataContext((MachineEditor r) => r.ModelToolAxisX, DualBindingMode.TwoWay);
    // The axis inputs are enabled only for editors that are not ThreeAxisMachineEditor. This check
    // runs once at construction and is not bound, so it reflects the type of editor passed in, not
    // any later state.
    ModelToolAxisXBox.Enabled = !(ViewModel is ThreeAxisMachineEditor);

    ModelToolAxisYBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
    ModelToolAxisYBox.ValueBinding.BindDataContext((MachineEditor r) => r.ModelToolAxisY, DualBindingMode.TwoWay);
    ModelToolAxisYBox.Enabled = !(ViewModel is ThreeAxisMachineEditor);

    ModelToolAxisZBox = WidgetFactory.CreateDecimalInput(55, 24, true, true);
    ModelToolAxisZBox.ValueBinding.BindDataContext((MachineEditor r) => r.ModelToolAxisZ, DualBindingMode.TwoWay);
    ModelToolAxisZBox.Enabled = !(ViewModel is ThreeAxisMachineEditor);

    ToolAxisButton = WidgetFactory.CreateButton("Получить");
    ToolAxisButton.Click += ToolAxisButton_Click;
    // The pick button follows the same rule, so a three-axis editor cannot set the axis by picking
    // either.
    ToolAxisButton.Enabled = !(ViewModel is ThreeAxisMachineEditor);

    var layout = new TableLayout();
    layout.Spacing = new Size(5, 5);
    layout.Padding = 5;


    {
      var gbox = new GroupBox() {Text = "Ось ротации столе в системе модели"};
      gbox.Padding = 3;
      gbox.Content = new TableLayout()
      {
        Spacing = new Size(3,3),
        Rows = {
          new TableRow("X", ModelToolAxisXBox),
          new TableRow("Y", ModelToolAxisYBox),
          new TableRow("Z", ModelToolAxisZBox),
          new TableRow(null, TableLayout.AutoSized(ToolAxisButton))
        }
      };
      // AutoSized keeps each group box at its natural size instead of stretching it across the
      // section.
      layout.Rows.Add(TableLayout.AutoSized(gbox));
    }

    {
      var gbox = new GroupBox() { Text = "Точка крепления оснастки в системе инструмента" };
      gbox.Padding = 3;
      gbox.Content = new TableLayout()
      {
        Spacing = new Size(3, 3),
        Rows = {
          new TableRow("X", ToolAttachXBox),
          new TableRow("Y", ToolAttachYBox),
          new TableRow("Z", ToolAttachZBox),
          new TableRow(null, TableLayout.AutoSized(ToolAttachButton))
        }
      };
      layout.Rows.Add(TableLayout.AutoSized(gbox));
    }

    {
      // This group has no pick button, so the model-space point changes only by typing or when the
      // editor itself updates ModelX, ModelY or ModelZ.
      var gbox = new GroupBox() { Text = "Точка крепления оснастки в системе модели" };
      gbox.Padding = 3;
      gbox.Content = new TableLayout()
      {
        Spacing = new Size(3, 3),
        Rows = {
          new TableRow("X", ModelXBox),
          new TableRow("Y", ModelYBox),
          new TableRow("Z", ModelZBox)
        }
      };
      layout.Rows.Add(TableLayout.AutoSized(gbox));
    }

    // The trailing empty row absorbs leftover height, which keeps the groups packed at the top
    // when the section is taller than its content.
    layout.Rows.Add(null);

    Content = layout;
  }

  private void ToolAttachButton_Click(object sender, EventArgs e)
  {
    // The click handlers keep no state; all picking work and the resulting value changes belong to
    // the editor.
    ViewModel.PickToolAttachPoint();
  }

  private void ToolAxisButton_Click(object sender, EventArgs e)
  {
    ViewModel.PickToolAxis();
  }
}

internal class OrientationPanel : ScrollableSection
{
  protected MachineEditor settings;

  protected NumericMaskedTextBox<double> OrientationXBox, OrientationYBox, OrientationZBox;
  protected Button OrientationButton;

  internal OrientationPanel(MachineEditor vm) : base("Ориентация траектории", null)
  {
    settings = vm;
    DataContext = settings;

    // This overload passes no size, unlike the 55 by 24 positioning inputs.
    OrientationXBox = WidgetFactory.CreateDecimalInput(true, true);
    OrientationXBox.ValueBinding.BindDataContext((MachineEditor r) => r.OrientationX, DualBindingMode.TwoWay);

    OrientationYBox = WidgetFactory.CreateDecimalInput(true, true);
    OrientationYBox.ValueBinding.BindDataContext((MachineEditor r) => r.OrientationY, DualBindingMode.TwoWay);

    OrientationZBox = WidgetFactory.CreateDecimalInput(true, true);
    OrientationZBox.ValueBinding.BindDataContext((MachineEditor r) => r.OrientationZ, DualBindingMode.TwoWay);

    OrientationButton = WidgetFactory.CreateButton("Получить");
    OrientationButton.Click += OrientationButton_Click;

    var layout = new TableLayout();
    layout.Spacing = new Size(5, 5);
    layout.Padding = 5;

    layout.Rows.Add(
      TableLayout.AutoSized(
        new GroupBox()
        {
          Text = "Ориентация траектории",
          Padding = 3,
          Content = new TableLayout()
          {
            Spacing = new Size(3,3),
            Rows = {
              new TableRow("X", OrientationXBox),
              new TableRow("Y", OrientationYBox),
              new TableRow("Z", OrientationZBox),
              new TableRow(null, TableLayout.AutoSized(OrientationButton))
            }
          }
        }
      )
    );

    layout.Rows.Add(null);

    Content = layout;
  }

  private void OrientationButton_Click(object sender, EventArgs e)
  {
    // Unlike the positioning buttons, this button is never disabled, so orientation can be picked
    // for any editor type, including three-axis ones.
    settings.PickOrientation();
  }
}
