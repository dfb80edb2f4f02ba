/*
 * Shows one program model as an editable tree row: an icon beside a panel that holds either a
 * read-only label or a text box. The panel's content is bound one-way to IsTextBoxActive through
 * OnTextActiveConvert, and both controls bind their text to Name. Name reads and writes the
 * model's name directly.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

internal class ProgramNode : EditableTreeItem
{
    internal RhinoTrim.Models.Program ProgramModel;
    private Panel _cellPanel;
    private Label _text;
    private TextBox _textBox;
    private ImageView _image;

    /// <summary>
    /// Creates the tree item showing the given program
    /// </summary>
    internal ProgramNode(RhinoTrim.Models.Program p)
        : base(2, false, RhinoTrimDocument.Programs)
    {
        ProgramModel = p;
    }

    protected override void InitializeCellContent(CellEventArgs e)
    {
        var rowHeight = e.Grid.RowHeight;

        _image = new ImageView
        {
            Image = WidgetFactory.LoadIcon(StringTable.Get(41169)),
            Size = new Size(rowHeight - 4, rowHeight - 4)
        };

        _textBox = new TextBox
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont,
        };

        // The text box is read-only whenever IsSelected is false, so text can be typed only on the
        // selected row.
        _textBox.BindDataContext(c => c.ReadOnly, Binding.Property<ProgramNode, bool>(s => s.IsSelected).Convert(i => !i));
        _textBox.TextBinding.BindDataContext<ProgramNode>(s => s.Name);

        _text = new Label
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont,
            Cursor = Cursors.IBeam,
        };

        _text.TextBinding.BindDataContext<ProgramNode>(s => s.Name);
        // Releasing the mouse over the label sets Editing to true.
        _text.MouseUp += (_, _) => { Editing = true; };

        _cellPanel = new Panel();

        // Runs after the text box and label are created, since the converter hands back those
        // instances.
        _cellPanel.BindDataContext(p => p.Content,
            Binding.Property<ProgramNode, bool>(s => s.IsTextBoxActive).Convert(OnTextActiveConvert),
            DualBindingMode.OneWay);

        contentControl = new StackLayout
        {
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Center,
            Spacing = 5,
            Items =
            {
                _image,
                _cellPanel,
                (StackLayoutItem)null
            }
        };
    }

    internal string Name
    {
        get => ProgramModel.Name;
        set
        {
            // Skipping equal values avoids raising a change notification when nothing changed, for
            // example when the same text is written back.
            if (ProgramModel.Name == value)
            {
                return;
            }

            ProgramModel.Name = value;

            OnPropertyChanged(StringTable.Get(41191));
        }
    }

    /// <summary>
    /// The Id comes from the model, so every node for a given program reports that program's id.
    /// </summary>
    internal override Guid Id => ProgramModel.Id;

    /// <summary>
    /// When the label text is clicked switch out with textbox.
    /// </summary>
    private Control OnTextActiveConvert(bool arg)
    {
        // true returns the text box and false the label, and the same two instances are reused on
        // each switch.
        return arg ? _textBox : _text;
    }
}
