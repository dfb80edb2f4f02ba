/*
 * Shows one frame as a tree row with a visibility icon and an editable name, and binds both to
 * this object so that changes go straight into the wrapped RFrame. Clicking the icon flips
 * Visible, and clicking the label sets Editing. The centre of the row swaps between a label and a
 * text box according to IsTextBoxActive.
 */
using System;
using System.Drawing;
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;
using text = RhinoTrim.Resources.StringResources;

internal class FrameCell : EditableTreeItem
{
    /// <summary>
    /// The frame this row edits; Id, Visible and Name all read from it and write to it.
    /// </summary>
    internal RFrame Frame;
    private Panel centerPanel;
    private Label nameLabel;
    private TextBox nameTextBox;
    private ImageView visibilityImage;

    internal FrameCell(RFrame frame) : base(2, false, RhinoTrimDocument.RFrames)
    {
        Frame = frame;
    }

    protected override void InitializeCellContent(CellEventArgs cellEventArgs)
    {
        // Child sizes follow the grid's row height: a 24-pixel row gives a 16 by 16 icon.
        int num = cellEventArgs.Grid.RowHeight;

        visibilityImage = new ImageView()
        {
            Size = new Eto.Drawing.Size(num - 8, num - 8),
            BackgroundColor = Colors.Transparent,
            Cursor = Cursors.Pointer,
        };
        // One-way binding: the icon is chosen again whenever Visible changes, RmMagentaIcon when
        // true and RmRedIcon when false.
        visibilityImage.BindDataContext((ImageView m) => m.Image, Binding.Property((FrameCell m) => m.Visible).Convert<Eto.Drawing.Image>(visible => visible ? WidgetFactory.LoadIcon(text.RmMagentaIcon) : WidgetFactory.LoadIcon(text.RmRedIcon)), DualBindingMode.OneWay);

        visibilityImage.MouseUp += UnhideIconClick;

        nameTextBox = new TextBox()
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont
        };

        // The data context is read as a ToolItem here, so the text box is read-only whenever
        // IsSelected is false.
        nameTextBox.BindDataContext((TextBox m) => m.ReadOnly, Binding.Property((ToolItem m) => m.IsSelected).Convert<bool>(selected => !selected), DualBindingMode.OneWay, false, false);
        nameTextBox.TextBinding.BindDataContext((FrameCell m) => m.Name, DualBindingMode.TwoWay);

        nameLabel = new Label()
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimItemFont,
            Cursor = Cursors.IBeam
        };
        nameLabel.TextBinding.BindDataContext((FrameCell m) => m.Name, DualBindingMode.OneWay);

        nameLabel.MouseUp += NameLabelClick;

        centerPanel = new Panel();

        // Shows nameTextBox when IsTextBoxActive is true and nameLabel otherwise; both controls
        // are built once above and reused on every switch.
        centerPanel.BindDataContext((Panel m) => m.Content, Binding.Property((FrameCell m) => m.IsTextBoxActive).Convert<Control>(GetCenterContent), DualBindingMode.TwoWay, null, null);

        contentControl = new StackLayout()
        {
            Orientation = Eto.Forms.Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Center,
            Spacing = 5,
            Items = { visibilityImage, centerPanel, null }
        };
    }

    internal override Guid Id
    {
        get
        {
            return Frame.Id;
        }
    }

    internal bool Visible
    {
        get
        {
            return Frame.IsDefault;
        }
        set
        {
            // Only a real change writes Frame.IsDefault, notifies the icon binding and redraws the
            // active Rhino document, if there is one.
            if (Frame.IsDefault != value)
            {
                Frame.IsDefault = value;

                OnPropertyChanged(nameof(Visible));

                Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
            }
        }
    }

    internal string Name
    {
        get
        {
            return Frame.Label;
        }
        set
        {
            if (Frame.Label != value)
            {
                Frame.Label = value;

                OnPropertyChanged(nameof(Name));
            }
        }
    }

    #region Events

    private void UnhideIconClick(object sender, MouseEventArgs mouseEventArgs)
    {
        Visible = !Visible;
    }

    private void NameLabelClick(object sender, MouseEventArgs mouseEventArgs)
    {
        Editing = true;
    }

    #endregion
    #region Gets

    private Control GetCenterContent(bool isTextBoxActive)
    {
        return isTextBoxActive ? nameTextBox : (Control)nameLabel;
    }
    #endregion
}
