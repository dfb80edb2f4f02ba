/*
 * Builds two scrollable sections of a tool editor. ToolEditorPanel binds a drill tool's number,
 * diameter, length and taper angle to input widgets through the data context. ToolTreePanel shows
 * the edited tool's shank parts in a grid from ToolEditor.CreateComponentGrid, with add, remove
 * and clear buttons wired to the editor's methods. The clear button's enabled state is read from
 * the editor at construction and again only in RefreshTree, so callers refresh after the shank
 * changes.
 */
using Eto.Forms;
using Eto.Drawing;


// Clase para la información básica de la herramienta
class ToolEditorPanel : ScrollableSection
{
    DrillTool tool;
    NumericMaskedTextStepper<int> stepper;
    NumericMaskedTextBox<double> diameter;
    NumericMaskedTextBox<double> length;
    NumericMaskedTextBox<double> taperAngle;

    internal ToolEditorPanel(DrillTool data) : base("Tool Info", null)
    {
        tool = data;
        // The data context is set before the bindings below, which read their values from it.
        DataContext = tool;
        stepper = WidgetFactory.CreateIntegerStepper();
        ((TextStepper)stepper).Step += (s, e) =>
        {
            // Each arrow click changes ToolNumber by one: 5 becomes 6 on Up and 4 on Down. No
            // range check is made here.
            if (e.Direction == StepperDirection.Up)
                tool.ToolNumber++;
            else
                tool.ToolNumber--;
        };
        stepper.ValueBinding.BindDataContext((EndMillTool m) => m.ToolNumber);
        diameter = WidgetFactory.CreateDecimalInput(true, false);
        diameter.ValueBinding.BindDataContext((EndMillTool m) => m.Diameter);

        length = WidgetFactory.CreateDecimalInput(true, false);
        length.ValueBinding.BindDataContext((EndMillTool m) => m.Length);

        taperAngle = WidgetFactory.CreateDecimalInput(true, false);
        taperAngle.ValueBinding.BindDataContext((DrillTool m) => m.TaperAngleDegrees);



        // Layout que contiene un GroupBox con nuestros campos
        var layout = new TableLayout
        {
            Padding = 10,
            Spacing = new Eto.Drawing.Size(5, 5),
            Rows =
            {
                TableLayout.AutoSized(new GroupBox
                {
                    Text = "Tool Info",
                    Padding = 5,
                    Content = new TableLayout
                    {
                        Spacing = new Eto.Drawing.Size(5, 5),
                        Rows =
                        {
                            new TableRow("Tool Number:", TableLayout.AutoSized(stepper)),
                            new TableRow("Diameter:", TableLayout.AutoSized(diameter)),
                            new TableRow("Length:", TableLayout.AutoSized(length)),
                            new TableRow("Taper Angle:", TableLayout.AutoSized(taperAngle)),
                            null
                        }
                    }
                })
            }
        };
        Content = layout;
    }
}

class ToolTreePanel : ScrollableSection
{
    WidgetFactory.IconButton addButton;
    WidgetFactory.IconButton removeButton;
    WidgetFactory.IconButton clearButton;
    TreeGridView RadialGrid;
    ToolEditor editor;
    private static int RowHeight = 24; // altura en píxeles para el dibujo de cada fila

    /// <summary>
    /// Lists the shank parts of the edited tool. Adding, removing, clearing and editing (double
    /// click) go through the editor; a new selection is drawn highlighted in the preview.
    /// </summary>
    internal ToolTreePanel(ToolEditor toolEditor, Drawable preview) : base("Shank", null)
    {
        editor = toolEditor;
        DataContext = editor;

        addButton = WidgetFactory.IconButton.CreateIconButtonOne("Add shank part", editor.AddShankComponent, 24);
        removeButton = WidgetFactory.IconButton.CreateIconButtonTwo("Remove shank part", editor.RemoveSelectedShank, 24);
        clearButton = WidgetFactory.IconButton.CreateIconButtonTwo("Remove all shank parts", editor.ClearShank, 24);
        // This panel sets the enabled state again only in RefreshTree.
        clearButton.Enabled = editor.IsClearShankButtonEnabled;

        // The grid lists editor.Shank in a 250 by 300 area, with rows RowHeight pixels tall.
        // Changing the selection writes the part to editor.SelectedShankComponent. The preview
        // drawable is passed in so the selected part can be highlighted.
        RadialGrid = ToolEditor.CreateComponentGrid(editor.Shank, RowHeight, new Size(250, 300),
            part => editor.SelectedShankComponent = part, editor.EditSelectedShank, preview);

        Content = new TableLayout
        {
            Padding = 5,
            Spacing = new Size(5, 5),
            Rows =
            {
                new StackLayout { Orientation = Orientation.Horizontal, Spacing = 5, Items = { addButton, removeButton, clearButton } },
                new TableRow(RadialGrid) { ScaleHeight = true }
            }
        };
    }

    internal override void OnHide()
    {
        base.OnHide();
        // Clearing the selection and then reloading leaves the grid with no selected row when the
        // panel is shown again.
        RadialGrid.SelectedItem = null;
        RadialGrid.ReloadData();
    }
    internal void RefreshTree()
    {
        // The null checks keep this from throwing when the grid or the clear button field is
        // unset.
        RadialGrid?.ReloadData();
        if (clearButton != null)
            clearButton.Enabled = editor.IsClearShankButtonEnabled;
    }
}
