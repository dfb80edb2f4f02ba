/*
 * Edits one `ToolEditor.ComponentNode`, which serves as the dialog's `DataContext`, through
 * bindings. The name and size fields write back to the node, and the button enabled states follow
 * node properties. While the dialog is open, the node holds it in `Dialog`, and `OnClosed` clears
 * that reference. The geometry buttons hand work to the node, and Load and Save move the node's
 * component to and from a tool file. Update closes the dialog with Ok, but `OnClosing` turns any
 * close into Cancel when the component is invalid.
 */
using System;
using System.ComponentModel;

using Eto.Forms;
using Eto.Drawing;

using Rhino.Geometry;

using RhinoTrim;
using RhinoTrim.Models;
using RhinoTrim.References;

using Binding = Eto.Forms.Binding;

class ToolpathPropertiesDialog : Dialog<DialogResult>
{
    /// <summary>
    /// This node is the one source and target of every binding in the dialog.
    /// </summary>
    readonly ToolEditor.ComponentNode _comp;

    readonly TextBox _name;

    readonly NumericMaskedTextBox<double> _lowerRadius;
    readonly NumericMaskedTextBox<double> _upperRadius;
    readonly NumericMaskedTextBox<double> _length;

    readonly Button _generateButton;
    readonly Button _generateRev;
    readonly Button _setCurvePointsButton;

    readonly Button _loadFromFileButton;
    readonly Button _saveToFileButton;
    readonly Button _updateButton;

    internal ToolpathPropertiesDialog(ToolEditor.ComponentNode comp)
    {
        _comp = comp;
        // The node keeps this back-reference until `OnClosed` sets it to null.
        _comp.Dialog = this;

        DataContext = _comp;

        // One-way binding: the whole dialog's enabled state follows the node's `IsDialogEnabled`,
        // and the dialog never writes it back.
        this.BindDataContext(c => c.Enabled, (ToolEditor.ComponentNode m) => m.IsDialogEnabled, DualBindingMode.OneWay);

        _name = WidgetFactory.CreateWideTextBox();
        // The bindings are two-way, so typing in these fields writes the name and sizes back to the
        // node, and a pick or a file load shows up here.
        _name.TextBinding.BindDataContext<ToolEditor.ComponentNode>(m => m.Text, DualBindingMode.TwoWay);

        _lowerRadius = WidgetFactory.CreateDecimalInput(true, false);
        _lowerRadius.ValueBinding.BindDataContext<ToolEditor.ComponentNode>(c => c.LowerDiameter, DualBindingMode.TwoWay);

        _upperRadius = WidgetFactory.CreateDecimalInput(true, false);
        _upperRadius.ValueBinding.BindDataContext<ToolEditor.ComponentNode>(c => c.UpperDiameter, DualBindingMode.TwoWay);

        _length = WidgetFactory.CreateDecimalInput(true, false);
        _length.ValueBinding.BindDataContext<ToolEditor.ComponentNode>(c => c.Length, DualBindingMode.TwoWay);

        _generateButton = WidgetFactory.CreateWideButton(Localization.GetString(StringId.ToolDialog_GenerateButton1));
        _generateButton.Click += Comms_GenerateButton;

        _generateRev = WidgetFactory.CreateWideButton(Localization.GetString(StringId.ToolDialog_RevolveButton));
        // Revolve is enabled only while `CurvePoints` is not null.
        _generateRev.BindDataContext(c => c.Enabled, Binding.Property((ToolEditor.ComponentNode m) => m.CurvePoints).Convert(p => p != null), DualBindingMode.OneWay);
        _generateRev.Click += Comms_GenerateRevButton;

        _setCurvePointsButton = WidgetFactory.CreateWideButton(Localization.GetString(StringId.ToolDialog_SetCurvePointsButton));
        // Set Curve Points uses the same condition, and its click sets `CurvePoints` to null. That
        // click therefore disables both this button and Revolve until the node sets curve points
        // again.
        _setCurvePointsButton.BindDataContext(c => c.Enabled, Binding.Property((ToolEditor.ComponentNode m) => m.CurvePoints).Convert(p => p != null), DualBindingMode.OneWay);
        _setCurvePointsButton.Click += Comms_SetCurvePointsButton;

        _loadFromFileButton = WidgetFactory.CreateButton(Localization.GetString(StringId.ToolDialog_LoadFileButton));
        _loadFromFileButton.Click += Comms_LoadFromFileButton;

        _saveToFileButton = WidgetFactory.CreateButton(Localization.GetString(StringId.ToolDialog_SaveFileButton));
        _saveToFileButton.Click += Comms_SaveToFileButton;

        _updateButton = WidgetFactory.CreateButton(Localization.GetString(StringId.ToolDialog_UpdateButton));
        _updateButton.Click += Comms_UpdateButton;

        Content = new TableLayout
        {
            Padding = 10,
            Spacing = new Size(5, 5),
            Rows =
            {
                new TableRow(_name),
                new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Top,
                    Spacing = 5,

                    Items =
                    {
                        new GroupBox
                        {
                            Text = Localization.GetString(StringId.ToolDialog_Geometry),
                            Content = new TableLayout
                            {
                                Padding = 2,
                                Spacing = new Size(2, 2),
                                Rows =
                                {
                                    new TableRow(Localization.GetString(StringId.ToolDialog_Geometry_LowerDiameter), _lowerRadius),
                                    new TableRow(Localization.GetString(StringId.ToolDialog_Geometry_UpperDiameter), _upperRadius),
                                    new TableRow(Localization.GetString(StringId.ToolDialog_Geometry_Length), _length)
                                }
                            }
                        },
                        new GroupBox
                        {
                            Text = Localization.GetString(StringId.ToolDialog_Meshing),
                            Content = new StackLayout
                            {
                                Padding = 2,
                                Spacing = 2,
                                Orientation = Orientation.Vertical,
                                Items =
                                {
                                    _generateButton,
                                    _setCurvePointsButton,
                                    _generateRev
                                }
                            }
                        }
                    }
                },
                new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 5,
                    Items =
                    {
                        null,
                        _loadFromFileButton,
                        _saveToFileButton,
                        _updateButton
                    }
                }
            }
        };
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        // The validity check runs after the base handling on every close path, whether Update or
        // the window's close button. An invalid component forces `Result` to Cancel, even after
        // Update set Ok, and a message is written to the Rhino command line.
        if (!_comp.Component.IsValid())
        {
            Rhino.RhinoApp.WriteLine(Localization.GetString(StringId.ToolDialog_ToolIDInvalid));
            Result = DialogResult.Cancel;
        }
    }
    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        // Clearing the back-reference pairs with the assignment in the constructor, so the node no
        // longer holds a closed dialog.
        _comp.Dialog = null;
    }

    void LoadComponentFromFile()
    {
        // The default location is used only if it parses as an absolute URI. Otherwise the open
        // dialog keeps its own starting directory.
        var hasToolLocation = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultToolLocation, UriKind.Absolute, out var toolLocationUri);
        var openDialog = new OpenFileDialog()
        {
            Title = Localization.GetString(StringId.ToolDialog_LoadFileWindowTitle),

            CheckFileExists = true,
            Filters =
            {
                new FileFilter
                (
                    Localization.GetString(StringId.ToolDialog_FileFilter),
                    RFileTypes.ToolComponent.AsFile()
                )
            }
        };
        if (hasToolLocation) openDialog.Directory = toolLocationUri;
        // When the file dialog is cancelled, the node is left unchanged.
        if (openDialog.ShowDialog(this) != DialogResult.Ok) return;

        // When `ReadFile` gives null, the user sees a message and the node keeps its current
        // component.
        var newComp = DocumentResourceFiles.ReadFile<ToolComponent>(openDialog.FileName, true);
        if (newComp == null)
        {
            MessageBox.Show(Localization.GetString(StringId.ToolDialog_FileLoadError), MessageBoxType.Information);
            return;
        }

        // The loaded values go into the existing node through `Assign`, so the `DataContext`
        // object stays the same.
        _comp.Assign(newComp);
    }
    void SaveComponentToFile()
    {
        var hasToolLocation = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultToolLocation, UriKind.Absolute, out var toolLocationUri);
        // The suggested file name comes from the node's text after sanitizing. When that yields an
        // empty string, for example because the name is blank, the suggestion falls back to
        // "tool.json".
        var fileName = DocumentResourceFiles.SanitizeFileName(_comp.Text);
        var saveDialog = new SaveFileDialog()
        {
            FileName = !string.IsNullOrEmpty(fileName) ? fileName + ".json" : "tool.json",
            Filters =
            {
                new FileFilter
                (
                    Localization.GetString(StringId.ToolDialog_FileFilter),
                    RFileTypes.ToolComponent.AsFile()
                )
            }
        };
        if (hasToolLocation) saveDialog.Directory = toolLocationUri;
        if (saveDialog.ShowDialog(this) != DialogResult.Ok) return;

        // The chosen path is trimmed, and what gets written is the node's `Component`, not the
        // node itself.
        DocumentResourceFiles.WriteFile(saveDialog.FileName.Trim(), _comp.Component, true);
    }

    void Comms_GenerateButton(object sender, EventArgs e)
    {
        // Picking a curve is left entirely to the node.
        _comp.PickCurve();
    }
    void Comms_GenerateRevButton(object sender, EventArgs e)
    {
        _comp.ShowProfile();
    }
    void Comms_SetCurvePointsButton(object sender, EventArgs e)
    {
        // Clearing `CurvePoints` is all this handler does; the enabled-state bindings react to the
        // change.
        _comp.CurvePoints = null;
    }

    void Comms_LoadFromFileButton(object sender, EventArgs e)
    {
        LoadComponentFromFile();
    }
    void Comms_SaveToFileButton(object sender, EventArgs e)
    {
        SaveComponentToFile();
    }
    void Comms_UpdateButton(object sender, EventArgs e)
    {
        // This Ok result still passes through `OnClosing`, which may replace it with Cancel.
        Close(DialogResult.Ok);
    }
}
