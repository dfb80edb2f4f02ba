/*
 * Presents a Machine as a tree row: an icon next to its name, shown either as a label or as an
 * editable text box. InitializeCellContent builds the controls. A panel swaps between the label
 * and the text box as the bound IsTextBoxActive value changes, and releasing the mouse on the
 * label sets Editing. Name writes through to the wrapped machine and raises a change notification
 * only when the value differs.
 */
using System;
using System.Text;
using RhinoTrim.Models;
using Eto.Forms;

class MachineCell : EditableTreeItem
{
    internal Machine machine;

    private Panel contentPanel;

    TextBox nameTextBox;
    Label nameLabel;
    ImageView iconView;


    internal MachineCell(Machine machine) : base(2, false, RhinoTrimDocument.Machines)
    {
        this.machine = machine;
    }

    protected override void InitializeCellContent(CellEventArgs e)
    {
        // The icon is 8 pixels smaller than the row height, so a 24-pixel row gives a 16x16 icon.
        var size = e.Grid.RowHeight;
        iconView = new ImageView
        {
            Size = new Eto.Drawing.Size(size - 8, size - 8),
            Image = WidgetFactory.LoadIcon("RhinoTrim.Resources.IconWorkEnvelop16.png")
        };
        nameTextBox = new TextBox
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont
        };
        // The converter inverts IsSelected, so the text box is read-only whenever the bound item
        // is not selected.
        nameTextBox.BindDataContext(c => c.ReadOnly, Binding.Property((ToolItem m) => m.IsSelected).Convert(s => !s), DualBindingMode.OneWay);
        nameTextBox.TextBinding.BindDataContext((FrameCell m) => m.Name, DualBindingMode.TwoWay);
        //lbl name
        nameLabel = new Label
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont,
            Cursor = Eto.Forms.Cursors.IBeam
        };
        nameLabel.TextBinding.BindDataContext((FrameCell m) => m.Name, DualBindingMode.OneWay);
        nameLabel.MouseUp += (sender, e1) => { Editing = true; };
        contentPanel = new Panel();
        contentPanel.BindDataContext(c => c.Content, Binding.Property((FrameCell m) => m.IsTextBoxActive).Convert(state => GetNameControl(state)), DualBindingMode.TwoWay);
        contentControl = new StackLayout
        {
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Top,
            Spacing = 5,
            Items = { iconView, contentPanel, null }
        };
    }
    Control GetNameControl(bool state)
    {
        return state ? nameTextBox : nameLabel;
    }


    internal override Guid Id{get {return machine.Id;}}

    internal string Name
    {
        get
        {
            return machine.Name;
        }
        set
        {
            // Comparing first avoids raising a notification when the same name is assigned again.
            if (machine.Name != value)
            {
                machine.Name = value;
                this.OnPropertyChanged("Name");
            }
        }
    }
}
