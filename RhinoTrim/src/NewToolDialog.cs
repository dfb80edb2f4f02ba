/*
 * Lets the user pick one of four tool kinds, returning a new EndMill, BallEndMill, Disc or Drill,
 * or null on Cancel. Like the machine dialog, it opens at the location stored in the shared
 * RhinoTrimDocument and stores its own location back on close, so the position carries over
 * between openings.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;
using Tool = RhinoTrim.Models.Tool;
using Rhino.UI;

internal class NewToolDialog : Dialog<Tool>
{
    /// <summary>
    /// The buttons are stacked vertically in the order created, and each click handler closes with
    /// a freshly constructed tool, so no tool instance is reused between openings.
    /// </summary>
    private Button endMillButton;
    private Button ballEndMillButton;
    private Button discButton;
    private Button drillButton;
    private Button cancelButton;
    internal NewToolDialog()
    {
        Closed += OnClosed;
        
        endMillButton = new Button { Text = "End Mill" };
        endMillButton.Click += OnEndMill;
        
        ballEndMillButton = new Button { Text = "Ball End Mill" };
        ballEndMillButton.Click += OnBallEndMill;
        
        discButton = new Button { Text = "Disc" };
        discButton.Click += OnDisc;
        
        drillButton = new Button { Text = "Drill" };
        drillButton.Click += OnDrill;

        cancelButton = new Button { Text = "Cancel" };
        cancelButton.Click += OnCancel;
        
        Title = "New Tool";
        this.Width = 200;
        
        Content = new StackLayout
        {
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Orientation = Orientation.Vertical,
            Padding = 10,
            Spacing = 5,
            Items =
            {
                endMillButton, ballEndMillButton, discButton, drillButton, cancelButton
            }
        };
        
        // Set window position
        WidgetFactory.PlaceWindow(this, RhinoTrimDocument.Instance.NewToolDialogLocation.ToPoint());
    }

    /// <summary>
    /// Location is read at close time, after any moving by the user.
    /// </summary>
    private void OnClosed(object sender, EventArgs e)
    {
       RhinoTrimDocument.Instance.NewToolDialogLocation = new WindowLocation(Location); 
    }

    void OnEndMill(object sender, EventArgs e)
    {
        Close(new EndMill());
    }

    void OnBallEndMill(object sender, EventArgs e)
    {
        Close(new BallEndMill());
    }

    void OnDisc(object sender, EventArgs e)
    {
        Close(new Disc());
    }

    void OnDrill(object sender, EventArgs e)
    {
        Close(new Drill());
    }

    void OnCancel(object sender, EventArgs e)
    {
        // Null means no tool was chosen; closing the window without a button gives the same
        // default.
        Close(null);
    }
}
