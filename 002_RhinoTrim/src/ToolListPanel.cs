using Eto.Forms;


class ToolListPanel : ScrollableSection
{
    WidgetFactory.IconButton addButton;
    WidgetFactory.IconButton removeButton;
    WidgetFactory.IconButton clearButton;
    NumericMaskedTextBox<double> valueField;
    TreeGridView componentGrid;
    ToolEditor editor;
    private static int RowHeight = 24; // altura en píxeles para el dibujo de cada fila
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
    }
}
