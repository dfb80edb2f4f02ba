using Eto.Forms;


class ToolListPanel : ScrollableSection
{
    WidgetFactory.IconButton addButton;
    WidgetFactory.IconButton removeButton;
    WidgetFactory.IconButton clearButton;
    NumericMaskedTextBox<double> overhangBox;
    TreeGridView componentGrid;
    ToolEditor editor;
    private static int RowHeight = 24; // altura en píxeles para el dibujo de cada fila

    /// <summary>
    /// Lists the holder parts of the edited tool, with the overhang that places the holder above
    /// the tool tip. Adding, removing, clearing and editing (double click) go through the editor; a
    /// new selection is drawn highlighted in the preview.
    /// </summary>
    internal ToolListPanel(ToolEditor toolEditor, Drawable preview) : base("Holder", null)
    {
        editor = toolEditor;
        DataContext = editor;

        overhangBox = WidgetFactory.CreateDecimalInput(true, false);
        overhangBox.ValueBinding.BindDataContext((ToolEditor m) => m.Overhang, DualBindingMode.TwoWay);

        addButton = WidgetFactory.IconButton.CreateIconButtonOne("Add holder part", editor.AddHolderComponent, 24);
        removeButton = WidgetFactory.IconButton.CreateIconButtonTwo("Remove holder part", editor.RemoveSelectedHolder, 24);
        clearButton = WidgetFactory.IconButton.CreateIconButtonTwo("Remove all holder parts", editor.ClearHolder, 24);
        clearButton.Enabled = editor.IsClearHolderButtonEnabled;

        componentGrid = ToolEditor.CreateComponentGrid(editor.Holder, RowHeight, new Eto.Drawing.Size(250, 270),
            part => editor.SelectedHolderComponent = part, editor.EditSelectedHolder, preview);

        Content = new TableLayout
        {
            Padding = 5,
            Spacing = new Eto.Drawing.Size(5, 5),
            Rows =
            {
                new TableRow("Overhang (mm):", overhangBox, null),
                new StackLayout { Orientation = Orientation.Horizontal, Spacing = 5, Items = { addButton, removeButton, clearButton } },
                new TableRow(componentGrid) { ScaleHeight = true }
            }
        };
    }

    /// <summary>
    /// Clears the selection before reloading, so no stale row stays selected once the panel is
    /// hidden.
    /// </summary>
    internal override void OnHide()
    {
        base.OnHide();
        componentGrid.SelectedItem = null;
        componentGrid.ReloadData();
    }
    internal void RefreshTree()
    {
        // Skipped while the grid is still null.
        componentGrid?.ReloadData();
        if (clearButton != null)
            clearButton.Enabled = editor.IsClearHolderButtonEnabled;
    }
}
