/*
 * Shows a picker that returns a `Toolpath` to its caller, or null when it is cancelled. Seven
 * buttons each return a freshly constructed toolpath of one kind. The grid lists
 * `RhinoTrim.CustomToolpaths`: Use, or a double-click, returns a duplicate of a listed entry, and
 * Delete removes the entry from that list. Use and Delete are enabled only while a row is
 * selected. The window position is saved when the dialog closes and applied by the constructor the
 * next time it opens.
 */
using Eto.Drawing;
using Eto.Forms;

using System;
using System.Text;

using Rhino;
using RhinoTrim;
using RhinoTrim.Models;
using RhinoTrim.References;

class ToolpathPickerDialog : Dialog<Toolpath>
{
    Button _new2axisToolpath;
    Button _new3axisToolpath;
    Button _new5axisToolpath;
    Button _newDiscToolpath;
    Button _new2axisDrilling;
    Button _new3axisDrilling;
    Button _new5axisDrilling;
    Button _cancelButton;
    GridView grid;
    Button _deleteItem;
    Button _useItem;


    public ToolpathPickerDialog()
    {
        // Every creation button follows the same pattern: its click closes the dialog with a new
        // toolpath of one kind, and that object becomes the dialog's result.
        _new2axisToolpath = new Button { Text = Localization.GetString(StringId.ToolpathDialog_New2AxisToolpathButton) };
        _new2axisToolpath.Click += (sender, e) => Comms_2Axis();

        _new3axisToolpath = new Button { Text = Localization.GetString(StringId.ToolpathDialog_New3AxisToolpathButton) };
        _new3axisToolpath.Click += (sender, e) => Comms_3Axis();

        _new5axisToolpath = new Button { Text = Localization.GetString(StringId.ToolpathDialog_New5AxisToolpathButton) };
        _new5axisToolpath.Click += (sender, e) => Comms_5Axis();

        _newDiscToolpath = new Button { Text = Localization.GetString(StringId.ToolpathDialog_NewDiscToolpathButton) };
        _newDiscToolpath.Click += (sender, e) => Comms_Disc();

        _new2axisDrilling = new Button { Text = Localization.GetString(StringId.ToolpathDialog_New2AxisDrillingToolpathButton) };
        _new2axisDrilling.Click += (sender, e) => Comms_2AxisDrill();
        
        _new3axisDrilling = new Button { Text = Localization.GetString(StringId.ToolpathDialog_New3AxisDrillingToolpathButton) };
        _new3axisDrilling.Click += (sender, e) => Comms_3AxisDrill();

        _new5axisDrilling = new Button { Text = Localization.GetString(StringId.ToolpathDialog_New5AxisDrillingToolpathButton) };
        _new5axisDrilling.Click += (sender, e) => Comms_5AxisDrill();     

        _cancelButton = new Button { Text = Localization.GetString(StringId.ToolpathDialog_CancelButton) };
        _cancelButton.Click += (sender, e) => Comms_Cancel();

        // The grid is bound straight to the shared custom toolpath list, so it shows whatever that
        // list holds. It allows at most one row to be selected, and it allows none, which is why
        // Use and Delete start out disabled.
        grid = new GridView()
        {
            AllowEmptySelection = true,
            AllowMultipleSelection = false,
            RowHeight = 24,
            ShowHeader = false,
            DataStore = RhinoTrim.RhinoTrim.CustomToolpaths,
            Height = 150
        };

        var col = new GridColumn()
        {
            Resizable = false,
            DataCell = new TextBoxCell(nameof(Toolpath.Name))
        };
        // Keeps the only column 25 units narrower than the grid; for example, a grid 275 wide gets
        // a column 250 wide.
        grid.SizeChanged += (s, e) => col.Width = grid.Width - 25;

        grid.Columns.Add(col);
        // A double-click goes to the `GridCellMouseEventArgs` overload of `Comms_Use`, which picks
        // the row under the mouse rather than the selected row.
        grid.CellDoubleClick += Comms_Use;

        // Delete and Use start disabled, and only `Comms_SelectionChange` enables them.
        _deleteItem = new Button()
        {
            Text = Localization.GetString(StringId.ToolpathDialog_DeleteButton),
            Enabled = false
        };
        _deleteItem.Click += Comms_Delete;

        _useItem = new Button()
        {
            Text = Localization.GetString(StringId.ToolpathDialog_UseButton),
            Enabled = false
        };
        _useItem.Click += Comms_Use;

        grid.SelectionChanged += Comms_SelectionChange;
        // Saving the location in `Closed` covers every way the dialog can close, including the
        // window's own close button.
        Closed += Comms_Closed;

        Title = Localization.GetString(StringId.ToolpathDialog_Title);
        Width = 300;
        Resizable = false;
        Content = new TableLayout
        {
            Padding = 10,
            Spacing = new Size(3, 3),
            Rows =
            {
                new StackLayout
                {
                    Orientation = Orientation.Vertical,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    Spacing = 3,
                    Items =
                    {
                        _new2axisToolpath,
                        _new3axisToolpath,
                        _new5axisToolpath,
                        _newDiscToolpath,
                        _new2axisDrilling,
                        _new3axisDrilling,
                        _new5axisDrilling
                    }
                },
                grid,
                new StackLayout
                {
                    Spacing = 3,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items =
                    {
                        null,
                        _useItem,
                        _deleteItem,
                        _cancelButton
                    }
                },
                null
            }
        };

        // The picker opens where Comms_Closed stored it last.
        WidgetFactory.PlaceWindow(this, RhinoTrimDocument.Instance.NewToolpathDialogLocation.ToPoint());            
    }

    #region Toolpath Crap
    /// <summary>
    /// The result is a new default toolpath, so nothing from the grid is reused.
    /// </summary>
    private void Comms_2Axis()
    {
        Close(new TwoAxisProfileToolpath());
    }
    private void Comms_3Axis()
    {
        Close(new ThreeAxisProfileToolpath());
    }
    private void Comms_5Axis()
    {
        Close(new FiveAxisProfileToolpath());
    }
    private void Comms_Disc()
    {
        Close(new DiscProfileToolpath());
    }
    private void Comms_2AxisDrill()
    {
        Close(new TwoAxisDrillingToolpath());
    }
    private void Comms_3AxisDrill()
    {
        Close(new ThreeAxisDrillingToolpath());
    }
    private void Comms_5AxisDrill()
    {
        Close(new MultiAxisDrillingToolpath());
    }
    private void Comms_Cancel()
    {
        // A null result tells the caller that nothing was chosen.
        Close(null);
    }
    private void Comms_Use(object sender, GridCellMouseEventArgs e)
    {
        // `GetCellAt` can return null, or an item that is not a `Toolpath`, when the click lands
        // outside a row. Either way the handler returns and the dialog stays open.
        var sourceToolpath = grid.GetCellAt(e.Location)?.Item as Toolpath;
        if (sourceToolpath == null) return;
        // The dialog returns the result of `Duplicate`, not the list item itself.
        var newToolpath = sourceToolpath.Duplicate(true, false);

        // Each of the three ids is checked with a document lookup. When the lookup finds nothing,
        // the id is set to `Guid.Empty`, so the returned toolpath carries no id that the current
        // document cannot resolve.
        if (RhinoTrimDocument.RFrames.FindFrame(newToolpath.EndId) == null) newToolpath.EndId = Guid.Empty;
        if (RhinoTrimDocument.Machines.FindMachine(newToolpath.ToolId) == null) newToolpath.ToolId = Guid.Empty;
        if (RhinoTrimDocument.Tools.FindTool(newToolpath.StartId) == null) newToolpath.StartId = Guid.Empty;
        Close(newToolpath);
    }
    private void Comms_Delete(object sender, EventArgs e)
    {
        // With no selection, Delete does nothing.
        if (!(grid.SelectedItem is Toolpath selected)) return;
        RhinoTrim.RhinoTrim.RemoveCustomToolpath(selected);
        // Reassigning the `DataStore` makes the grid reload from the list, so the removed entry
        // disappears.
        grid.DataStore = RhinoTrim.RhinoTrim.CustomToolpaths;
    }
    private void Comms_Use(object sender, EventArgs e)
    {
        // This does the same as the double-click handler, but it takes the selected row rather
        // than the row under the mouse.
        if (!(grid.SelectedItem is Toolpath selected)) return;
        var newToolpath = selected.Duplicate(true, false);

        if (RhinoTrimDocument.RFrames.FindFrame(newToolpath.EndId) == null) newToolpath.EndId = Guid.Empty;
        if (RhinoTrimDocument.Machines.FindMachine(newToolpath.ToolId) == null) newToolpath.ToolId = Guid.Empty;
        if (RhinoTrimDocument.Tools.FindTool(newToolpath.StartId) == null) newToolpath.StartId = Guid.Empty;
        Close(newToolpath);
    }
    private void Comms_SelectionChange(object sender, EventArgs e)
    {
        // Use and Delete are enabled together, and only when a `Toolpath` row is selected.
        if (!(grid.SelectedItem is Toolpath selected))
        {
            _useItem.Enabled = false;
            _deleteItem.Enabled = false;
            return;
        }
        _useItem.Enabled = true;
        _deleteItem.Enabled = true;
    }
    void Comms_Closed(object sender, EventArgs e)
    {
        // The constructor reads this stored location to place the next picker.
        RhinoTrimDocument.Instance.NewToolpathDialogLocation = new WindowLocation(Location);
    }
    #endregion
}
