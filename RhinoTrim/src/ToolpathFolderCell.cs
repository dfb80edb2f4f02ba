/*
 * Presents a toolpath folder as an expandable tree row whose children are ToolpathCell rows, one
 * per toolpath in the wrapped ToolpathFolder. The constructor builds those child cells, and the
 * attach, insert and remove methods change the child list, optionally asking the panel to refresh
 * this row. ToFolder writes the current child order and expanded state back into the folder model.
 * The row shows a fixed visibility icon and a name that switches between label and text box in the
 * same way as a toolpath row.
 */
using Eto.Drawing;
using Eto.Forms;

using RhinoTrim.Models;
using RhinoTrim.UI.Panels;
using System;
using System.Collections.Generic;
using System.Linq;

internal class ToolpathFolderCell : EditableTreeItem2
{
    internal ToolpathFolder Folder;

    Panel overlay;


    Label lblName;
    TextBox txtName;
    ImageView visibilityButton;
    
    internal ToolpathFolderCell(ToolpathFolder path) : base(2, RhinoTrimDocument.Toolpaths)
    {
        Folder = path;

        // A folder with no toolpath array starts with no child cells.
        if (path.Toolpaths == null) return;
        foreach (var toolpath in path.Toolpaths)
        {
            // Each child receives this folder as parent, so its level is this cell's Level plus
            // one.
            items.Add(new ToolpathCell(toolpath, this));
        }
    }

    protected override void InitializeCellContent(CellEventArgs e)
    {
        var rowHeight = e.Grid.RowHeight;
        // This icon is set once and is not bound to the children's visibility.
        visibilityButton = new ImageView()
        {
            Size = new Size(rowHeight - 4, rowHeight - 4),
            Image = WidgetFactory.LoadIcon("TrimVisibility.Selected_24x24.png")
        };
        txtName = new TextBox()
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont
        };
        // The folder name is read-only unless the folder row is selected.
        txtName.BindDataContext(c => c.ReadOnly, Binding.Property((ToolpathFolderCell g) => g.IsSelected).Convert(b => !b), DualBindingMode.OneWay);
        txtName.TextBinding.BindDataContext((ToolpathFolderCell g) => g.Name, DualBindingMode.TwoWay);
        
        lblName = new Label()
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont,
            Cursor = Cursors.IBeam,
        };
        lblName.TextBinding.BindDataContext((ToolpathFolderCell g) => g.Name, DualBindingMode.OneWay);
        lblName.MouseUp += LblName_MouseUp;

        overlay = new Panel();
        overlay.BindDataContext(c => c.Content, Binding.Property((ToolpathFolderCell g) => g.IsTextBoxActive).Convert(new Func<bool, Control>(ShowLabelOrTextBox)), DualBindingMode.TwoWay);

        contentControl = new StackLayout()
        {
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Top,
            Spacing = 5,
            Items =
            {
                visibilityButton,
                new StackLayoutItem(overlay, true),
            }
        };
    }

    /// <summary>
    /// The cast runs lazily, so enumeration throws if items holds anything other than a
    /// ToolpathCell.
    /// </summary>
    internal IEnumerable<ToolpathCell> ToolpathCells => items.Cast<ToolpathCell>();

    /// <summary>
    /// Each assignment goes through ToolpathCell.Visible, which notifies and redraws Rhino views
    /// only for cells whose state actually changes.
    /// </summary>
    internal void ShowToolpaths()
    {
        foreach (var cell in ToolpathCells)
        {
            cell.Visible = true;
        }
    }

    internal void HideToolpaths()
    {
        foreach (var cell in ToolpathCells)
        {
            cell.Visible = false;
        }
    }

    internal void AttachCell(ToolpathCell cell, bool refresh)
    {
        if (cell.Parent != null)
        {
            cell.Parent = this;
        }
        // Children are placed at level 3, and the folder expands so the added row is visible.
        cell.Level = 3;
        items.Add(cell);
        Expanded = true;
        if (refresh)
        {
            RhinoTrimPanel.Instance?.RefreshItem(this);
        }
    }

    /// <summary>
    /// Places the cell at the given position among the children, for example 0 puts it first, then
    /// relevels it and expands the folder like AttachCell.
    /// </summary>
    internal void InsertCell(ToolpathCell cell, int index, bool refresh)
    {
        if (cell.Parent != this)
        {
            cell.Parent = this;
        }
        cell.Level = 3;
        items.Insert(index, cell);
        Expanded = true;
        if (refresh)
        {
            RhinoTrimPanel.Instance?.RefreshItem(this);
        }
    }

    internal void RemoveCell(ToolpathCell cell, bool refresh)
    {
        // Expansion and refresh happen only when the cell was found and removed and a refresh was
        // requested.
        if (items.Remove(cell) && refresh)
        {
            Expanded = true;
            RhinoTrimPanel.Instance?.RefreshItem(this);
        }
    }

    internal int IndexOfCell(ToolpathCell cell)
    {
        return items.IndexOf(cell);
    }

    /// <summary>
    /// Rebuilds the folder's Toolpaths array from the current child order and stores the expanded
    /// state as IsActive, so reordering done in the tree carries back to the model.
    /// </summary>
    internal ToolpathFolder ToFolder()
    {
        var folder = Folder;
        folder.Toolpaths = items.Cast<ToolpathCell>().Select(c => c.Toolpath).ToArray();
        folder.IsActive = Expanded;
        return folder;
    }

    /// <summary>
    /// Gets or sets the name of the tool path folder.
    /// </summary>
    /// <value>The name of the tool path folder.</value>
    internal string Name
    {
        get => Folder.Name;
        set
        {
            // Equal names are ignored, so no notification fires when the text binding writes back
            // an unchanged value.
            if (Folder.Name != value)
            {
                Folder.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }

    internal override Guid Id => Folder.Id;

    private void LblName_MouseUp(object sender, MouseEventArgs e)
    {
        // Clicking the name label switches the folder row into edit mode.
        Editing = true;
    }

    private Control ShowLabelOrTextBox(bool active)
    {
        return active ? (Control)txtName : (Control)lblName;
    }
}
