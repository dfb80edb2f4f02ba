/*
 * Builds a scrollable section of Eto controls that edits the secondary rotary axis settings held
 * by a HeadMachineEditor, which acts as the data context. Nine numeric inputs and one text box
 * bind to the editor's SecondaryAxis properties: origin, direction, label, model angle and angle
 * limits. The buttons and the preview checkbox hand their work to editor members, so the panel
 * keeps no state beyond its controls and the editor reference. Hiding the section turns off the
 * preview of saved models.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Text;

/// <summary>
/// Defines a panel and a set of controls that allow setup of a secondary transformation for rotary axis calibration.
/// </summary>
class SecondaryAxisPanel : ScrollableSection
{
  /// <summary>
  /// Despite its name, this text box holds the axis label and is bound to SecondaryAxisLabel, not
  /// to any origin coordinate.
  /// </summary>
  private TextBox     labelSecondoriginx;
  private NumericMaskedTextBox<double> textboxSecondoriginx;
  private NumericMaskedTextBox<double> textboxSecondoriginy;
  private NumericMaskedTextBox<double> textboxSecondoriginz;
  private Button      buttonGetoriginfrompoint;
  private NumericMaskedTextBox<double> textboxSecondaryx;
  private NumericMaskedTextBox<double> textboxSecondaryy;
  private NumericMaskedTextBox<double> textboxSecondaryz;
  private Button      buttonGetaxisfromline;
  private NumericMaskedTextBox<double> textboxModelangle;
  private NumericMaskedTextBox<double> textboxMinangle;
  private NumericMaskedTextBox<double> textboxMaxangle;
  private CheckBox    checkboxShowpreview;
  private Button buttonAddMachinePos;
  private Button buttonClearSettings;
  /// <summary>
  /// The editor passed to the constructor; every binding, button action and pick request goes
  /// through it.
  /// </summary>
  private HeadMachineEditor Model;
  /// <summary>
  /// Construct a <see cref="SecondaryAxisPanel"/> given a <see cref="HeadMachineEditor"/> that serves as data context.
  /// </summary>
  internal SecondaryAxisPanel(HeadMachineEditor model) : base("Secondary axis setup", null)
  {
    Model = model;
    // The data context is set on the panel so that the BindDataContext expressions below resolve
    // against the editor once the controls become part of this panel's content.
    this.DataContext = Model;

    labelSecondoriginx = WidgetFactory.CreateTextBox();
    // Only this binding states TwoWay explicitly, so edits to the label text are written back into
    // SecondaryAxisLabel.
    labelSecondoriginx.TextBinding.BindDataContext((HeadMachineEditor m) => m.SecondaryAxisLabel, DualBindingMode.TwoWay);

    // All nine numeric inputs are created with the same factory arguments and differ only in the
    // editor property they bind.
    textboxSecondoriginx = WidgetFactory.CreateDecimalInput(true, true);
    textboxSecondoriginx.ValueBinding.BindDataContext((HeadMachineEditor m) => m.SecondaryAxisOriginX);

    textboxSecondoriginy = WidgetFactory.CreateDecimalInput(true, true);
    textboxSecondoriginy.ValueBinding.BindDataContext((HeadMachineEditor m) => m.SecondaryAxisOriginY);

    textboxSecondoriginz = WidgetFactory.CreateDecimalInput(true, true);
    textboxSecondoriginz.ValueBinding.BindDataContext((HeadMachineEditor m) => m.SecondaryAxisOriginZ);

    buttonGetoriginfrompoint = WidgetFactory.CreateButton("Pick axis origin");
    // The pick buttons route through private handlers that call the editor's pick methods.
    buttonGetoriginfrompoint.Click += ButtonGetoriginfrompoint_Click;

    textboxSecondaryx = WidgetFactory.CreateDecimalInput(true, true);
    textboxSecondaryx.ValueBinding.BindDataContext((HeadMachineEditor m) => m.SecondaryAxisX);

    textboxSecondaryy = WidgetFactory.CreateDecimalInput(true, true);
    textboxSecondaryy.ValueBinding.BindDataContext((HeadMachineEditor m) => m.SecondaryAxisY);

    textboxSecondaryz = WidgetFactory.CreateDecimalInput(true, true);
    textboxSecondaryz.ValueBinding.BindDataContext((HeadMachineEditor m) => m.SecondaryAxisZ);

    buttonGetaxisfromline = WidgetFactory.CreateButton("Pick axis direction");
    buttonGetaxisfromline.Click += ButtonGetaxisfromline_Click;
    
    textboxModelangle = WidgetFactory.CreateDecimalInput(true, true);
    textboxModelangle.ValueBinding.BindDataContext((HeadMachineEditor m) => m.SecondaryAxisModelAngle);
    textboxMinangle = WidgetFactory.CreateDecimalInput(true, true);
    textboxMinangle.ValueBinding.BindDataContext((HeadMachineEditor m) => m.SecondaryAxisMinAngle);
    textboxMaxangle = WidgetFactory.CreateDecimalInput(true, true);
    textboxMaxangle.ValueBinding.BindDataContext((HeadMachineEditor m) => m.SecondaryAxisMaxAngle);

    checkboxShowpreview = WidgetFactory.CreateCheckBox();
    // CheckBox.Checked is a nullable bool, so the editor's preview flag is cast to bool? to match
    // the binding type.
    checkboxShowpreview.BindDataContext(m => m.Checked, (HeadMachineEditor M) => (bool?)M.PreviewSecondaryAxisModels);

    // This factory overload takes the editor method as the click action directly, with no handler
    // method in this class.
    buttonAddMachinePos = WidgetFactory.CreateButton("Add machine position", Model.AddSecondaryAxisModels);
    buttonClearSettings = WidgetFactory.CreateButton("Delete all", Model.ClearSecondaryAxisModels);
    // Delete all is enabled only while the editor reports saved models: a count of 0 disables it,
    // and a count of 3 enables it.
    buttonClearSettings.BindDataContext(b => b.Enabled, Binding.Property((HeadMachineEditor m) => m.SecondaryAxisModelCount).Convert(v => v > 0));

    TableLayout layout = new TableLayout();
    layout.Padding = new Padding(5);
    layout.Spacing = new Size(5, 5);

    //start the rows of the table
    layout.Rows.Add(new StackLayout
    {
      Orientation = Orientation.Horizontal,
      VerticalContentAlignment = VerticalAlignment.Top,
      Spacing = 5,
      Items =
      {
        new GroupBox
        {
          // The origin and direction groups share one horizontal stack, top-aligned so that groups
          // of unequal height are not stretched to match.
          Text = "Axis Origin",
          Padding = new Padding(5),
          Content = new TableLayout
          {
            Spacing = new Size(3, 3),
            Rows =
            {
              new TableRow("X[mm]", textboxSecondoriginx),
              new TableRow("Y[mm]", textboxSecondoriginy),
              new TableRow("Z[mm]", textboxSecondoriginz),
              new TableRow(null, buttonGetoriginfrompoint)
            }
          }
        },
        new GroupBox
        {
          Text = "Axis Direction",
          Padding = new Padding(5),
          Content = new TableLayout
          {
            Spacing = new Size(3, 3),
            Rows =
            {
              new TableRow("X", textboxSecondaryx),
              new TableRow("Y", textboxSecondaryy),
              new TableRow("Z", textboxSecondaryz),
              new TableRow(null, buttonGetaxisfromline)
            }
          }
        },
      }
    });

    // AutoSized keeps each group at its natural size instead of stretching it across the table
    // width.
    layout.Rows.Add(TableLayout.AutoSized(new GroupBox
    {
      Text = "Axis Label",
      Padding = new Padding(5),
      Content = new TableLayout
      {
        Spacing = new Size(3, 3),
        Rows =
        {
          new TableRow("Label", labelSecondoriginx),
          new TableRow("Model angle", textboxModelangle)
        }
      }
    }));
    // Min and max share a single row, followed by a trailing units label that applies to both.
    layout.Rows.Add(TableLayout.AutoSized(new GroupBox
    {
      Text = "Axis Limits",
      Padding = new Padding(5),
      Content = new TableLayout
      {
        Spacing = new Size(3, 3),
        Rows =
        {
          new TableRow("Min angle", textboxMinangle, "Max angle", textboxMaxangle, "[degrees]")
        }
      }
    }));
    layout.Rows.Add(TableLayout.AutoSized(new GroupBox
    {
      Text = "Model",
      Padding = new Padding(5),
      Content = new TableLayout
      {
        Spacing = new Size(3, 3),
        Rows =
        {
          new TableRow(buttonAddMachinePos, buttonClearSettings),
          new TableRow("Preview saved models", checkboxShowpreview),
        }
      }
    }));

    // A trailing null row takes up the leftover vertical space, which keeps the groups packed at
    // the top.
    layout.Rows.Add(null);
    this.Content = layout;
  }

  /// <summary>
  /// Runs when the section is hidden.
  /// </summary>
  internal override void OnHide()
  {
    // Resets the same property that the preview checkbox binds to, so saved models are no longer
    // previewed once the section is closed.
    Model.PreviewSecondaryAxisModels = false;
  }

  private void ButtonGetaxisfromline_Click(object sender, EventArgs e)
  {
    // The axis direction comes from the editor's own picking routine; this handler only starts it.
    Model.PickSecondaryAxis();
  }

  private void ButtonGetoriginfrompoint_Click(object sender, EventArgs e)
  {
    // Starts the editor's origin picking routine; the panel reads nothing back directly.
    Model.PickSecondaryAxisOrigin();
  }
}
