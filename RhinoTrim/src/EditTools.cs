/*
 * Builds a fixed-size tool-editing window whose widgets are bound to a ToolEditor model: a name
 * box, a list of parameter panels, a black preview canvas and a Save button. The form's
 * DataContext is the model, so each BindDataContext call resolves against it unless a child panel
 * sets its own DataContext. Edits flow back through two-way bindings, and each PropertyChanged
 * from the model invalidates the canvas, whose Paint handler calls back into the model to draw.
 * The model's concrete type picks which parameter panel heads the list, and each panel class binds
 * a stepper and decimal inputs to that tool's fields.
 */
using Eto.Drawing;
using Eto.Forms;

class ToolEditorForm : Form
{
    private TextBox _name;
    private Button _okButton;
    private ScrollableSection _toolParams;
    private ToolTreePanel _geomPanel;
    private ToolListPanel _extraParams;
    private ItemListPanel _panelList;
    /// <summary>
    /// Passed to the tree and list panels and left internal, so code outside the form can reach the
    /// same preview canvas.
    /// </summary>
    internal Drawable previewDrawable;

    /// <summary>
    /// The model every binding, event and panel here is wired to; it is assigned first because
    /// every later step reads it.
    /// </summary>
    private ToolEditor _eModel;
    internal ToolEditorForm(ToolEditor model)
    {
        _eModel = model;
        // Setting DataContext before any BindDataContext call lets the lambdas typed on ToolEditor
        // resolve against this model, and child controls inherit it.
        DataContext = _eModel;

        // One-way: the model's IsFormEnabled drives Enabled on the whole form, and the form never
        // writes the value back.
        this.BindDataContext((ToolEditorForm f) => f.Enabled, (ToolEditor f) => f.IsFormEnabled, DualBindingMode.OneWay);

        // Closed forwards to OnClose with no arguments, while Closing hands the model's handler
        // over directly, so the model receives the sender and event arguments.
        Closed += (_, __) => _eModel.OnClose();
        Closing += _eModel.OnClosing;

        // With Resizable off this 725 by 450 size is final, so the 300-wide panel list and the 300
        // by 400 preview must fit inside it after padding and spacing.
        this.Size = new Size(725, 450);

        Resizable = false;
        Title = "Edit Tool";

        // fields 
        _name = WidgetFactory.CreateWideTextBox();
        // Two-way: typing updates the model's Name, and changes to Name on the model appear in the
        // box.
        _name.TextBinding.BindDataContext((ToolEditor f) => f.Name, DualBindingMode.TwoWay);

        // save 
        _okButton = WidgetFactory.CreateButton("Save");
        // Enabled follows IsSaveButtonEnabled, and Click calls Save with no further check here, so
        // the binding alone decides when Save can be clicked.
        _okButton.BindDataContext((Button b) => b.Enabled, (ToolEditor f) => f.IsSaveButtonEnabled, DualBindingMode.TwoWay);
        _okButton.Click += (sender, e) => _eModel.Save();

        // preview
        previewDrawable = new Drawable
        {
            Size = new Size(300, 400),
            DataContext = _eModel,
            BackgroundColor = Colors.Black,
        };

        // The canvas draws nothing itself; the model's Paint receives the sender and paint
        // arguments and does all the drawing.
        previewDrawable.Paint += (sender, e) => _eModel.Paint(sender, e);
        // Any property change on the model, whatever its name, forces a repaint, so each bound
        // edit shows in the preview on the next paint.
        _eModel.PropertyChanged += (sender, e) => previewDrawable.Invalidate();

        // The type tests run in order and the first match picks the parameter panel; if none
        // match, _toolParams stays null and is still passed to AddItem below.
        if (_eModel is EndMillTool em)
        {
            _toolParams = new MillingToolPanel(em);
        }
        else if (_eModel is BallEndMillTool dm)
        {
            _toolParams = new DrillToolPanel(dm);
        }
        else if (_eModel is DiscTool cm)
        {
            _toolParams = new ShankedToolPanel(cm);
        }
        else if (_eModel is DrillTool rm)
        {
            _toolParams = new ToolEditorPanel(rm);
        }

        // Both panels get the model and the same preview canvas; RefreshProfileView and
        // RefreshSectionView below ask them to rebuild their trees.
        _geomPanel = new ToolTreePanel(_eModel, previewDrawable);
        _extraParams = new ToolListPanel(_eModel, previewDrawable);

        _panelList = new ItemListPanel();
        // Items are added in this order, so the chosen parameter panel comes first, then the tree
        // panel, then the list panel.
        _panelList.AddItem(_toolParams);
        _panelList.AddItem(_geomPanel);
        _panelList.AddItem(_extraParams);
        _panelList.GridSize = new Size(100, 200);
        _panelList.PanelSize = new Size(300, 400);

        // The middle row has ScaleHeight, so it takes all spare height; inside it the auto-sized
        // panel list keeps its own width and the preview takes the rest. In the button row the
        // leading null item is an expanding spacer that pushes Save to the right.
        TableLayout content = new TableLayout
        {
            Padding = (Padding)5,
            Spacing = new Size(5, 5),
            Rows = {
                // Row 1: Tool label text 
                new TableRow(_name),
                // Row 2: Tool panels and Drawable side by side
                new TableRow {
                    ScaleHeight = true,
                    Cells = { 
                        new TableLayout {Spacing = new Size(5,5), Rows = {new TableRow(TableLayout.AutoSized(_panelList), previewDrawable) } },
                    },
                },
                // Row 3: Buttons aligned to the right
                new TableRow(new StackLayout
                {
                    Spacing = 5,
                    Orientation = Orientation.Horizontal,
                    Items = { null, _okButton }
                })
            }
        };

        Content = content;
    }

    /// <summary>
    /// Refreshes only the list panel's tree; the tree panel needs RefreshProfileView separately.
    /// </summary>
    internal void RefreshSectionView()
    {
        _extraParams.RefreshTree();
    }

    internal void RefreshProfileView()
    {
        _geomPanel.RefreshTree();
    }

}

/// <summary>
/// Parameter panel for an EndMillTool: a tool-number stepper plus diameter and length inputs, all
/// bound to the tool passed in.
/// </summary>
class MillingToolPanel : ScrollableSection
{
    internal MillingToolPanel(EndMillTool tool) : base("Shank", null)
    {
        // The panel's own DataContext replaces the one inherited from the form, so the bindings in
        // this class resolve against the tool object.
        DataContext = tool;

        var toolStepper = WidgetFactory.CreateIntegerStepper();
        // Each Step changes ToolNumber on the tool by exactly one: Up at 3 sets 4, Down at 3 sets
        // 2. No bound is applied here, and the two-way ValueBinding then shows the new number.
        toolStepper.Step += (sender, text) =>
        {
            if (text.Direction == StepperDirection.Up) { tool.ToolNumber += 1; return; }
            tool.ToolNumber -= 1;
        };
        toolStepper.ValueBinding.BindDataContext((ToolEditor t) => t.ToolNumber, DualBindingMode.TwoWay);

        var diameter = WidgetFactory.CreateDecimalInput(true, false);
        diameter.ValueBinding.BindDataContext((EndMillTool t) => t.Diameter, DualBindingMode.TwoWay);

        var length = WidgetFactory.CreateDecimalInput(true, false);
        length.ValueBinding.BindDataContext((EndMillTool t) => t.Length, DualBindingMode.TwoWay);

        // The trailing null row is an empty row that takes spare height, so the three labeled rows
        // stay packed at the top of the group box.
        TableLayout endmillParams = new TableLayout
        {
            Padding = (Padding)10,
            Spacing = new Size(5, 5),
            Rows = {

                // Panel with controls for a single Endmill tool. Each control is on its own row.
                TableLayout.AutoSized( // Group panel for Endmill-specific controls
                    new GroupBox {
                        Text = "Shank",
                        Padding = 5,
                        Content = new TableLayout {
                            Spacing = new Size (5, 5),
                            Rows = {
                                new TableRow("Tool:", TableLayout.AutoSized(toolStepper)),
                                new TableRow("Diameter (mm):", TableLayout.AutoSized(diameter)),
                                new TableRow("Length (mm):", TableLayout.AutoSized(length)),
                                null
                            }
                        },
                    }
                ),
            }
        };

        Content = endmillParams;
    }
}

/// <summary>
/// Parameter panel built from a BallEndMillTool, with the same Shank heading and the same tool,
/// diameter and length rows as MillingToolPanel.
/// </summary>
class DrillToolPanel : ScrollableSection
{
    internal DrillToolPanel(BallEndMillTool tool) : base("Shank", null)
    {
        DataContext = tool;

        var toolStepper = WidgetFactory.CreateIntegerStepper();
        // Same one-step rule as the milling panel: Up adds one to ToolNumber and Down subtracts
        // one.
        toolStepper.Step += (sender, text) =>
        {
            if (text.Direction == StepperDirection.Up) { tool.ToolNumber += 1; return; }
            tool.ToolNumber -= 1;
        };
        toolStepper.ValueBinding.BindDataContext((EndMillTool t) => t.ToolNumber, DualBindingMode.TwoWay);

        var diameter = WidgetFactory.CreateDecimalInput(true, false);
        diameter.ValueBinding.BindDataContext((EndMillTool t) => t.Diameter, DualBindingMode.TwoWay);

        var length = WidgetFactory.CreateDecimalInput(true, false);
        length.ValueBinding.BindDataContext((EndMillTool t) => t.Length, DualBindingMode.TwoWay);

        TableLayout drillParams = new TableLayout
        {
            Padding = (Padding)10,
            Spacing = new Size(5, 5),
            Rows = {

                // Panel with controls for a single tool. Each control is on its own row.
                TableLayout.AutoSized(
                    new GroupBox {
                        Text = "Shank",
                        Padding = 5,
                        Content = new TableLayout {
                            Spacing = new Size (5, 5),
                            Rows = {
                                new TableRow("Tool:", TableLayout.AutoSized(toolStepper)),
                                new TableRow("Diameter (mm):", TableLayout.AutoSized(diameter)),
                                new TableRow("Length (mm):", TableLayout.AutoSized(length)),
                                null
                            }
                        },
                    }
                ),
            }
        };

        Content = drillParams;
    }
}


/// <summary>
/// Parameter panel for a DiscTool, headed Drag Knife, with five rows: tool number, tip diameter,
/// effective cut length, shank diameter and shank length.
/// </summary>
class ShankedToolPanel : ScrollableSection
{
    internal ShankedToolPanel(DiscTool tool) : base("Drag Knife", null)
    {
        DataContext = tool;

        var toolStepper = WidgetFactory.CreateIntegerStepper();
        // Same one-step rule as the other panels: Up adds one to ToolNumber and Down subtracts
        // one.
        toolStepper.Step += (sender, text) =>
        {
            if (text.Direction == StepperDirection.Up) { tool.ToolNumber += 1; return; }
            tool.ToolNumber -= 1;
        };
        toolStepper.ValueBinding.BindDataContext((EndMillTool t) => t.ToolNumber, DualBindingMode.TwoWay);

        var diameter = WidgetFactory.CreateDecimalInput(true, false);
        // The labels differ from the property names: Diameter is shown as tip diameter, Width as
        // effective cut length, and the UnderShank pair as shank diameter and shank length.
        diameter.ValueBinding.BindDataContext((DiscTool t) => t.Diameter, DualBindingMode.TwoWay);

        var width = WidgetFactory.CreateDecimalInput(true, false);
        width.ValueBinding.BindDataContext((DiscTool t) => t.Width, DualBindingMode.TwoWay);

        var underShankDiameter = WidgetFactory.CreateDecimalInput(true, false);
        underShankDiameter.ValueBinding.BindDataContext((DiscTool t) => t.UnderShankDiameter, DualBindingMode.TwoWay);

        var underShankLength = WidgetFactory.CreateDecimalInput(true, false);
        underShankLength.ValueBinding.BindDataContext((DiscTool t) => t.UnderShankLength, DualBindingMode.TwoWay);

        // As in the other panels, a trailing null row absorbs spare height so the five labeled
        // rows stay at the top.
        TableLayout endmillParams = new TableLayout
        {
            Padding = (Padding)10,
            Spacing = new Size(5, 5),
            Rows = {

                // Panel with controls for a single tool. Each control is on its own row.
                TableLayout.AutoSized(
                    new GroupBox {
                        Text = "Drag Knife",
                        Padding = 5,
                        Content = new TableLayout {
                            Spacing = new Size (5, 5),
                            Rows = {
                                new TableRow("Tool:", TableLayout.AutoSized(toolStepper)),
                                new TableRow("Tip Diameter (mm):", TableLayout.AutoSized(diameter)),
                                new TableRow("Effective Cut Length (mm):", TableLayout.AutoSized(width)),
                                new TableRow("Shank Diameter (mm):", TableLayout.AutoSized(underShankDiameter)),
                                new TableRow("Shank Length (mm):", TableLayout.AutoSized(underShankLength)),
                                null
                            }
                        },
                    }
                ),
            }
        };

        Content = endmillParams;
    }
}
