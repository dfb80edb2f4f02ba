/*
 * Builds a fixed-size editor window whose controls are bound to a ToolpathForm view model. The
 * name box, the buttons' enabled states and the whole form's enabled state follow model
 * properties, and each button click calls a model method. The scrolling section list is created
 * empty, and a page fills it through FillPanel. ToolSelectorPanel is one such section: it shows a
 * tool combo box two-way bound to the model's ToolId. DimensionPanel declares the controls and
 * model for a section of feed and spindle settings.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;
using System;
using Tool = RhinoTrim.Models.Tool;

internal partial class HoleEditorForm : Form
{
  /// <summary>
  /// Also set as the DataContext, so every BindDataContext call below resolves against this same
  /// object.
  /// </summary>
  protected ToolpathForm model;

  private TextBox nameTextBox;
  private Button unlockButton;
  private Button calculateButton;
  private Button saveButton;
  private Button closeButton;

  protected ItemListPanel sections;
  // Each page adds its sections here; the constructor calls it once the section list exists.
  protected virtual void FillPanel() { }
  /// <summary>
  /// Ignores negative indexes, a null section list and indexes past the end: with 3 items, index 2
  /// selects the last one and index 3 does nothing.
  /// </summary>
  internal void SelectSection(int index)
  {
    if (index <= -1)
      return;

    if (index < (sections?.items?.Count ?? 0))
      sections.SelectedIndex = index;
  }
  /// <summary>
  /// Reports 0 while the section list is null, so callers cannot tell "no list" from "first
  /// section".
  /// </summary>
  internal int FormSectionIndex => sections?.SelectedIndex ?? 0;
  public HoleEditorForm(ToolpathForm part)
  {
    model = part;
    // Lets the model react when the window closes, whether through the close button or the window
    // frame.
    this.Closed += (s, e) => model.OnClosed();
    DataContext = model;

    this.BindDataContext(f => f.Enabled, (ToolpathForm vm) => vm.IsFormEnabled);

    Size = new Size(500, 650);
    Resizable = false;
    Maximizable = false;

    nameTextBox = WidgetFactory.CreateTextBox(300, 24);
    nameTextBox.TextBinding.BindDataContext<ToolpathForm>(f => f.Name, DualBindingMode.TwoWay);
    unlockButton = WidgetFactory.CreateButton(Images.padlock);
    // Enabled only while the model reports IsLocked, so unlocking is offered only for a locked
    // toolpath.
    unlockButton.BindDataContext(b => b.Enabled, (ToolpathForm vm) => vm.IsLocked);

    unlockButton.Click += (s, e) => model.Unlock();

    calculateButton = WidgetFactory.CreateButton(Images.calculate_format);
    calculateButton.BindDataContext(b => b.Enabled, (ToolpathForm vm) => vm.IsCalculateButtonEnabled);
    calculateButton.Click += (s, e) => model.Calculate();

    saveButton = WidgetFactory.CreateButton(Images.save);
    saveButton.BindDataContext(f => f.Enabled, (ToolpathForm vm) => vm.IsSaveButtonEnabled);
    saveButton.Click += (s, e) => model.CommitToolpath();

    closeButton = WidgetFactory.CreateButton(Images.exit);

    closeButton.Click += (s, e) => this.Close();

    sections = new ItemListPanel()
    {
      Size = new Eto.Drawing.Size(490, 550)
    };
    // The list must exist before this call. A derived override runs before the derived
    // constructor's body, so fields that body assigns are still unset inside FillPanel.
    FillPanel();

    TableLayout layout = new TableLayout();
    layout.Spacing = new Size(5, 5);
    layout.Padding = 5;
    layout.Rows.Add(new TableRow(TableLayout.AutoSized(nameTextBox)));
    layout.Rows.Add(new TableRow() { ScaleHeight = true, Cells = { TableLayout.AutoSized(sections) } });
    layout.Rows.Add(new TableRow(new StackLayout()
    {
      Spacing = 5,
      Orientation = Orientation.Horizontal,
      Items =
      {
        null,
        calculateButton,
        saveButton,
        unlockButton,
        closeButton
      }
    }));
    Content = layout;
  }

  internal class ToolSelectorPanel : ScrollableSection
  {
    /// <summary>
    /// Holds the most recently constructed panel, and RefreshToolList updates only that one.
    /// </summary>
    internal static ToolSelectorPanel Instance { get; private set; }

    ComboBox toolComboBox;
    ImageView clearIcon;
    ToolpathForm toolModel;

    internal static void RefreshToolList()
    {
      if (Instance != null)
        Instance.toolComboBox.DataStore = RhinoTrimDocument.Tools.GetTools();
    }
    internal ToolSelectorPanel(ToolpathForm part) : base(Names.TOOLS, Names.TOOLS_TOOLTIP)
    {
      Instance = this;
      toolModel = part;
      DataContext = toolModel;

      // The inverse of the unlock button: tool choice is editable only while the toolpath is
      // unlocked.
      this.BindDataContext(f => f.Enabled, Binding.Property((ToolpathForm vm) => vm.IsLocked).Convert(val => !val));

      this.Size = new Size(365, -1);

      toolComboBox = WidgetFactory.CreateComboBox(true);
      toolComboBox.Width = 150;
      toolComboBox.DataStore = RhinoTrimDocument.Tools.GetTools();
      // Maps ToolId to a Tool object for display, and a chosen tool back to its ToolId.
      toolComboBox.SelectedValueBinding.BindDataContext(
        Binding.Property((ToolpathForm vm) => vm.ToolId).Convert<object>(
          id => RhinoTrimDocument.Tools.FindTool(id),
          value => value != null ? (value as Tool).Id : Guid.Empty),
        DualBindingMode.TwoWay);
      // Seeds the selection and text before HandleToolChanged is attached, so this initial
      // assignment does not run the handler.
      toolComboBox.SelectedValue = toolModel.Tool;
      toolComboBox.Text = toolComboBox.SelectedValue?.ToString() ?? "";
      toolComboBox.SelectedValueChanged += HandleToolChanged;

      // Clearing sets ToolId to Guid.Empty, which the binding above turns into no selection; the
      // icon is enabled only while a tool is chosen.
      clearIcon = WidgetFactory.IconButton.CreateIconButtonTwo(null, () => toolModel.ToolId = Guid.Empty, 24);
      clearIcon.BindDataContext(f => f.Enabled, Binding.Property((ToolpathForm vm) => vm.ToolId).Convert(val => val != Guid.Empty));

      Content = new TableLayout()
      {
        Padding = 5,
        Spacing = new Size(5, 5),
        Rows =
        {
          TableLayout.AutoSized(new GroupBox()
          {
            Text = Names.TOOLS,
            Padding = 5,
            Content = new StackLayout()
            {
              Spacing = 2,
              Orientation = Orientation.Horizontal,
              VerticalContentAlignment = VerticalAlignment.Center,
              HorizontalContentAlignment = HorizontalAlignment.Center,
              Items =
              {
                clearIcon,
                toolComboBox
              }
            }
          }),
          null
        }
      };
    }

    /// <summary>
    /// Keeps the editable combo's text matching the selected tool, or blank when the selection is
    /// null.
    /// </summary>
    private void HandleToolChanged(object sender, EventArgs e)
    {
      toolComboBox.Text = toolComboBox.SelectedValue?.ToString() ?? "";
    }
  }

  internal partial class DimensionPanel : ScrollableSection
  {
    private RadioButtonList spindleDirectionList;
    private MaskedTextBox<double> spindleRateBox;
    private MaskedTextBox<double> cuttingRateBox;
    private MaskedTextBox<double> plungingRateBox;
    private MaskedTextBox<double> leadsRateBox;
    private MaskedTextBox<double> transferRateBox;
    private Label transferRateLabel;
    private CheckBox rapidTransferCheckBox;
    private ToolpathForm model;
  }
}
