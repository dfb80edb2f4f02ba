/*
 * Presents one toolpath as a row in the trim tree, wrapping a Toolpath model and exposing its
 * name, type and enabled state as properties that the row's controls bind to. When the grid builds
 * the cell, InitializeCellContent creates a type icon, a clickable visibility icon and a panel
 * that swaps between a label and a text box according to IsTextBoxActive. The property setters
 * write straight into the wrapped Toolpath and raise a change notification only when the value
 * differs, which updates the bound controls.
 */
using Eto.Drawing;
using Eto.Forms;

using RhinoTrim.Models;
using System;

internal class ToolpathCell : EditableTreeItem
{
    internal Toolpath Toolpath;
    Panel overlay;
    Label lblName;
    TextBox txtName;
    ImageView imgVisibility;
    ImageView imgType;

    /// <summary>
    /// Passes the parent's Level plus one to the base, so the row sits one step below its folder;
    /// the Type notification is raised only after Toolpath is assigned.
    /// </summary>
    internal ToolpathCell(Toolpath toolpath, ChildItemStore parent) : base(parent.Level + 1, false, parent)
    {
        Toolpath = toolpath;
        OnPropertyChanged("Type");
    }

    protected override void InitializeCellContent(CellEventArgs e)
    {
        // Icon sizes follow the grid's row height: with a 24-pixel row the type icon is 20 by 20
        // and the visibility icon 16 by 16.
        var rowHeight = e.Grid.RowHeight;
        imgType = new ImageView()
        {
            Size = new Size(rowHeight - 4, rowHeight - 4),
        };
        // Maps each listed toolpath type to its icon; any other type yields no image.
        imgType.BindDataContext((ImageView v) => v.Image, Binding.Property((ToolpathCell t) => t.Type).Convert(new Func<ToolpathType, Image>((t) =>
        {
            switch (t)
            {
                case ToolpathType.TwoAxisProfile:
                    return WidgetFactory.LoadIcon("Trim2LineProfiling_24x24.png");
                case ToolpathType.ThreeAxisProfile:
                    return WidgetFactory.LoadIcon("Trim3LineProfiling_24x24.png");
                case ToolpathType.DiscProfile:
                    return WidgetFactory.LoadIcon("Trim2LineCircular_24x24.png");
                case ToolpathType.FiveAxisProfile:
                    return WidgetFactory.LoadIcon("Trim5LineProfiling_24x24.png");
                case ToolpathType.TwoAxisDrilling:
                    return WidgetFactory.LoadIcon("Trim2LineDrilling_24x24.png");
                case ToolpathType.ThreeAxisDrilling:
                    return WidgetFactory.LoadIcon("Trim3LineDrilling_24x24.png");
                case ToolpathType.MultiAxisDrilling:
                    return WidgetFactory.LoadIcon("Trim5LineDrilling_24x24.png");
                default:
                    return null;
            }
        })), DualBindingMode.OneWay);
        imgVisibility = new ImageView()
        {
            Size = new Size(rowHeight - 8, rowHeight - 8),
            BackgroundColor = Colors.Transparent,
            Cursor = Cursors.Pointer
        };
        // The icon is chosen from Visible and updates whenever Visible raises its change, so
        // toggling through the setter needs no direct access to the control.
        imgVisibility.BindDataContext((ImageView v) => v.Image, Binding.Property((ToolpathCell t) => t.Visible).Convert(new Func<bool, Image>((v) =>
        {
            if (v) return WidgetFactory.LoadIcon("TrimVisibility.Unselected_24x24.png");
            else return WidgetFactory.LoadIcon("TrimVisibility.Selected_24x24.png");
        })), DualBindingMode.OneWay);
        imgVisibility.MouseUp += ImgVisibility_MouseUp;

        txtName = new TextBox()
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont
        };
        // The name box is read-only unless the row is selected.
        txtName.BindDataContext(c => c.ReadOnly, Binding.Property((ToolpathCell t) => t.IsSelected).Convert(b => !b), DualBindingMode.OneWay);
        // Two-way binding sends edits through the Name setter into the wrapped Toolpath.
        txtName.TextBinding.BindDataContext((ToolpathCell c) => c.Name, DualBindingMode.TwoWay);
        

        lblName = new Label()
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont,
            Cursor = Cursors.IBeam,
        };
        lblName.TextBinding.BindDataContext((ToolpathCell g) => g.Name, DualBindingMode.OneWay);


        lblName.MouseUp += LblName_MouseUp;
        overlay = new Panel();
        // Shows the text box while IsTextBoxActive is true and the label otherwise.
        overlay.BindDataContext(c => c.Content, Binding.Property((ToolpathCell t) => t.IsTextBoxActive).Convert(new Func<bool, Control>(ShowLabelOrTextBox)), DualBindingMode.TwoWay);
        
        contentControl = new StackLayout()
        {
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Top,
            Spacing = 5,
            Items =
            {
                imgType,
                imgVisibility,
                new StackLayoutItem(overlay, true),
            }
        };

        // A click on the row content ends editing, while a click on the name label starts it.
        contentControl.MouseUp += Control_MouseUp;
    }

    private void Control_MouseUp(object sender, MouseEventArgs e)
    {
        Editing = false;
    }

    /// <summary>
    /// Gets or sets the name of the tool path.
    /// </summary>
    /// <value>The name of the tool path.</value>
    internal string Name
    {
        get => Toolpath.Name;
        set
        {
            // Skipping equal values avoids a redundant notification when the two-way text binding
            // writes back an unchanged name.
            if (Toolpath.Name != value)
            {
                Toolpath.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }
    internal override Guid Id => Toolpath.Id;
    /// <summary>
    /// Falls back to TwoAxisProfile when no Toolpath is set.
    /// </summary>
    internal ToolpathType Type => Toolpath?.Type ?? ToolpathType.TwoAxisProfile;

    internal bool Visible
    {
        get => Toolpath.IsEnabled;
        set
        {
            if (Toolpath.IsEnabled != value)
            {
                Toolpath.IsEnabled = value;
                OnPropertyChanged(nameof(Visible));
                // Redraws the active Rhino document's views so the change in enabled state shows
                // at once; nothing is redrawn when no document is active.
                Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
            }
        }
    }

    private void ImgVisibility_MouseUp(object sender, MouseEventArgs e)
    {
        // Flipping through the property, rather than the model, keeps the icon and the viewport
        // redraw in step.
        Visible = !Visible;
    }

    private void LblName_MouseUp(object sender, MouseEventArgs e)
    {
        Editing = true;
        // Marks the click handled after switching the row into edit mode.
        e.Handled = true;
    }

    private Control ShowLabelOrTextBox(bool active)
    {
        return active ? (Control)txtName : (Control)lblName;
    }
}
