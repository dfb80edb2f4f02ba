/*
 * A tree row that wraps one Tool model, with Id, Name and Type all read from that tool. Its cell
 * shows a type icon followed by a panel. That panel swaps between a label and a text box according
 * to IsTextBoxActive, and releasing the mouse on the label sets Editing.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

internal class ToolItem : EditableTreeItem
{
    /// <summary>
    /// The wrapped model, which every property of the row reads through.
    /// </summary>
    internal RhinoTrim.Models.Tool Tool;

    private Panel contentPanel;

    private Label nameLabel;
    private TextBox nameTextBox;
    private ImageView typeImage;

    internal ToolItem(RhinoTrim.Models.Tool tool) : base(2, false, RhinoTrimDocument.Tools)
    {
        Tool = tool;
        OnPropertyChanged(StringTable.gyy(44961));
    }

    internal override Guid Id => Tool.Id;

    /// <summary>
    /// A change notification is raised only when the value differs, which avoids redundant binding
    /// updates.
    /// </summary>
    internal string Name 
    { 
        set
        {
            if (Tool.Name != value)
            {
                Tool.Name = value;
                OnPropertyChanged(StringTable.gyy(44978));
            }
        }
        get
        {
            return Tool.Name;
        }
    }

    /// <summary>
    /// A null tool falls back to the EndMill icon.
    /// </summary>
    internal RhinoTrim.Models.ToolType Type => Tool != null ? Tool.Kind : RhinoTrim.Models.ToolType.EndMill;

    protected override void InitializeCellContent(CellEventArgs e)
    {
        int rowHeight = e.Grid.RowHeight;
        typeImage = new ImageView
        {
            Size = new Size(rowHeight - 4, rowHeight - 4),
        };
        typeImage.BindDataContext(
            (ImageView view) => view.Image,
            Binding.Property((ToolItem item) => item.Type).Convert<Image>(ImageForToolType));

        nameTextBox = new TextBox
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont,
        };
        // The text box is read-only whenever the row is not selected.
        nameTextBox.BindDataContext(
            (TextBox box) => box.ReadOnly,
            Binding.Property((ToolItem item) => item.IsSelected).Convert<bool>(selected => !selected));
        
        nameTextBox.TextBinding.BindDataContext((ToolItem item) => item.Name);

        nameLabel = new Label
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont,
            Cursor = Cursors.IBeam
        };
        nameLabel.TextBinding.BindDataContext((ToolItem item) => item.Name);
        nameLabel.MouseUp += OnNameMouseUp;

        contentPanel = new Panel();
        // One-way binding, so the panel's content follows IsTextBoxActive and is never written
        // back.
        contentPanel.BindDataContext(
            (Panel panel) => panel.Content,
            Binding.Property((ToolItem item) => item.IsTextBoxActive).Convert<Control>(SelectNameControl),
            DualBindingMode.OneWay);

        contentControl = new StackLayout
        {
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Center,
            Spacing = 5,
            Items =
            {
                typeImage,
                contentPanel,
                null
            }
        };
    }

    private void OnNameMouseUp(object sender, MouseEventArgs e)
    {
        Editing = true;
    }

    private Control SelectNameControl(bool textBoxActive)
    {
        return textBoxActive ? (Control)nameTextBox : nameLabel;
    }

    /// <summary>
    /// An unlisted tool type leaves the cell with no icon.
    /// </summary>
    private static Image ImageForToolType(RhinoTrim.Models.ToolType type)
    {
        switch (type)
        {
            case RhinoTrim.Models.ToolType.EndMill:
                return WidgetFactory.LoadIcon(StringTable.gyy(44111));
            case RhinoTrim.Models.ToolType.BallEndMill:
                return WidgetFactory.LoadIcon(StringTable.gyy(44103));
            case RhinoTrim.Models.ToolType.Disc:
                return WidgetFactory.LoadIcon(StringTable.gyy(44120));
            case RhinoTrim.Models.ToolType.Drill:
                return WidgetFactory.LoadIcon(StringTable.gyy(44117));
            default:
                return null;
        }
    }
}
