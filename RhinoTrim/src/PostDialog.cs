/*
 * Builds an Eto form for sending a curve. Its controls are bound to a ProgramWindowPresenter that
 * serves as the DataContext, and its buttons hand their work to that presenter. Text, checkbox and
 * enabled states flow through data bindings. Browsing for settings, picking the origin, exporting
 * and the close handling are direct presenter calls.
 */
using Eto.Forms;
using System;
using System.Text;
using System.IO;
using Eto.Drawing;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.Geometry;

#pragma warning disable CS0618 // Type or member is obsolete
class PostDialog: Form
{
    TextBox ControlPostName;
    TextBox ControlPostPath;
    Button ControlPostBtnSelectPath;
    Button ControlBtnSend;

    Label ControlPostOrigin;
    Button ControlBtnSelectOrigin;
    CheckBox ControlIgnoreMachineLinearLimits;

    ProgramWindowPresenter ModelContext;

    internal PostDialog(ProgramWindowPresenter model)
    {
        ModelContext = model;
        // The DataContext is set before any BindDataContext call below, so every binding resolves
        // against this presenter.
        DataContext = ModelContext;

        // The whole form follows IsFormEnabled, and OneWay means the form never writes that value
        // back.
        this.BindDataContext((Control m) => m.Enabled, (ProgramWindowPresenter r) => r.IsFormEnabled, DualBindingMode.OneWay);

        Title = "Send Curve";

        Closed += TriggerCloseEvent;

        ControlPostName = WidgetFactory.CreateTextBox(150, 24);
        ControlPostName.TextBinding.BindDataContext<ProgramWindowPresenter>((m) => m.Name, DualBindingMode.TwoWay);

        ControlPostPath = WidgetFactory.CreateTextBox(150, 24);
        ControlPostPath.ReadOnly = true;

        // Shows only the file name of PostSettingsPath, so a path ending in mill.xml displays
        // mill.xml. The box is read-only, and the browse button is the route offered for changing
        // it.
        ControlPostPath.TextBinding.BindDataContext(Binding.Property((ProgramWindowPresenter m) => m.PostSettingsPath).Convert(p => Path.GetFileName(p)));

        ControlPostBtnSelectPath = WidgetFactory.CreateButton("...", 24, 24);
        ControlPostBtnSelectPath.Click += TriggerPostSelectPath;

        ControlPostOrigin = new Label() { Size = new Size(150, 24) };

        // PostOrigin must be indexable with at least three numbers, each printed with three
        // decimals, so (1, 2.5, 0) reads 1.000, 2.500, 0.000.
        ControlPostOrigin.TextBinding.BindDataContext(Binding.Property((ProgramWindowPresenter m) => m.PostOrigin)
            .Convert(p => string.Format(
            "{0:F3}, {1:F3}, {2:F3}",
            p[0],
            p[1],
            p[2]
            )), DualBindingMode.OneWay);

        ControlBtnSelectOrigin = WidgetFactory.CreateButton("Select");
        ControlBtnSelectOrigin.Click += TriggerPostSelectOrigin;

        ControlIgnoreMachineLinearLimits = WidgetFactory.CreateCheckBox();
        ControlIgnoreMachineLinearLimits.BindDataContext((CheckBox c) => c.Checked, (ProgramWindowPresenter m) => m.IgnoreMachineLinearLimits); // TwoWay

        ControlBtnSend = WidgetFactory.CreateButton("Send");
        // Send is clickable only while the presenter reports IsPostButtonEnabled.
        ControlBtnSend.BindDataContext((Button c) => c.Enabled, (ProgramWindowPresenter m) => m.IsPostButtonEnabled);
        ControlBtnSend.Click += TriggerDoSendPost;

        var layout = new DynamicLayout
        {
            Spacing = new Eto.Drawing.Size(5,5),
            Padding = new Eto.Drawing.Padding(10),
        };
        layout.AddSeparateRow(new TableLayout
        {
            Spacing = new Eto.Drawing.Size(5, 5),
            Padding = new Eto.Drawing.Padding(10),
            Rows =
            {
                new TableRow(new TableCell("Post Name"), ControlPostName, null),
                new TableRow(new TableCell("Post Settings"), ControlPostPath, TableLayout.AutoSized(ControlPostBtnSelectPath)),
                new TableRow(new TableCell("Post Origin"), ControlPostOrigin, ControlBtnSelectOrigin),
                new TableRow(new TableCell("Ignore Machine Linear Limits"), ControlIgnoreMachineLinearLimits),
            }
        });
        // A row holding only null stretches as a spacer and pushes the button row down. The
        // leading null in the next row pushes Send to the right.
        layout.AddSeparateRow(null);
        layout.AddSeparateRow(null, ControlBtnSend);
        Content = layout;
    }

    private void TriggerCloseEvent(object sender, EventArgs e)
    {
        // Fires on Closed and asks the presenter to save the form location.
        ModelContext.SaveFormLocation();
    }

    private void TriggerPostSelectPath(object sender, EventArgs e)
    {
        ModelContext.BrowsePostProcessor();
    }

    private void TriggerPostSelectOrigin(object sender, EventArgs e)
    {
        ModelContext.PickPostOrigin();
    }

    private void TriggerDoSendPost(object sender, EventArgs e)
    {
        ModelContext.ExportProgram();
    }
}
