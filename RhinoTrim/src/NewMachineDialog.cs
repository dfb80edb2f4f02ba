/*
 * Lets the user pick a new machine type, returning a ThreeAxisMachine, a HeadHeadMachine (labelled
 * Waterjet) or null on Cancel. The window opens at a position stored in the shared
 * RhinoTrimDocument and writes its position back there when closed, so the next dialog reopens
 * where this one was left.
 */
using RhinoTrim.Models;
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

internal class NewMachineDialog : Dialog<Machine>
{
    private Button ThreeAxisButton;
    private Button HeadHeadButton;
    private Button CancelButton;

    public NewMachineDialog()
    {
        // Closed fires however the dialog ends, including Cancel, so the position is saved on
        // every close.
        Closed += OnClosed;

        ThreeAxisButton = new Button { Text = "3-Axis" };
        ThreeAxisButton.Click += On3Axis;

        HeadHeadButton = new Button { Text = "Waterjet" };
        HeadHeadButton.Click += OnHeadHead;

        CancelButton = new Button { Text = "Cancel" };
        CancelButton.Click += OnCancel;

        Title = "New Machine";
        this.Width = 300;
        
        Content = new StackLayout
        {
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Orientation = Orientation.Vertical,
            Padding = 10,
            Spacing = 5,
            Items =
            {
                ThreeAxisButton, HeadHeadButton, CancelButton
            }
        };

        // Set window position
        WidgetFactory.PlaceWindow(this, RhinoTrimDocument.Instance.NewMachineDialogLocation.ToPoint());
    }

    private void OnClosed(object sender, EventArgs e)
    {
       RhinoTrimDocument.Instance.NewMachineDialogLocation = new WindowLocation(Location); 
    }

    void On3Axis(object sender, EventArgs e)
    {
        Close(new ThreeAxisMachine());
    }
    void OnHeadHead(object sender, EventArgs e)
    {
        Close(new HeadHeadMachine());
    }
    void OnCancel(object sender, EventArgs e)
    {
        Close(null);
    }
}
