/*
 * Builds a scrollable Eto panel that edits a HeadMachineEditor's primary-axis settings: a label,
 * origin X/Y/Z, a spacing value, a min/max pair and a preview flag. Each input is created by its
 * own Add method and bound through the panel's DataContext to one property of the shared context,
 * so edits land on that object rather than being kept here. The buttons hand their work to the
 * context: picking the origin, adding models and clearing them. The constructor must run every Add
 * method before building the layout, because the layout places the fields those methods assign.
 * Hiding the panel switches the preview off.
 */
using Rhino.Geometry;

using Eto.Drawing;
using Eto.Forms;

using Panel = Eto.Forms.Panel;

using System;
using System.Text;

class AxisSettingsDialog : ScrollableSection
{
    TextBox primaryAxisLabelTextBox;
    NumericMaskedTextBox< double > primaryAxisOriginXTextBox;
    NumericMaskedTextBox< double > primaryAxisOriginYTextBox;
    NumericMaskedTextBox< double > primaryAxisOriginZTextBox;
    Button fabPlanGetOriginPointButton;
    NumericMaskedTextBox< double > primaryAxisModelAngleTextBox;
    NumericMaskedTextBox< double > primaryAxisMinAngleTextBox;
    NumericMaskedTextBox< double > primaryAxisMaxAngleTextBox;
    CheckBox previewPrimaryAxisModelsCheckBox;
    Button fabPlanClearAllPlansButton;
    Button fabPlanAddPrimaryAxisModelsButton;

    /// <summary>
    /// Editor that owns every value shown here; all bindings and button actions target it.
    /// </summary>
    HeadMachineEditor context;
    
    internal AxisSettingsDialog( HeadMachineEditor context )
    : base( "FabPlan Axis Drilling 😎", null )
    {
        this.context = context;

        // Eto controls inherit the DataContext of their parent, which is what lets each
        // BindDataContext call below resolve against context once the control sits inside this
        // section.
        DataContext = context;

        // These calls must come before the layout code: the rows below read the fields they
        // assign, and a field not yet assigned would put null into its cell.
        this.AddPrimaryAxisLabelTextBox();
        this.AddPrimaryAxisOriginXTextBox();
        this.AddPrimaryAxisOriginYTextBox();
        this.AddPrimaryAxisOriginZTextBox();
        this.AddFabPlanPatternOriginGoToPickButton();

        this.AddPrimaryAxisModelAngleTextBox();
        this.AddPrimaryAxisMinAngleTextBox();
        this.AddPrimaryAxisMaxAngleTextBox();
        this.AddPreviewFabPlanPrimaryAxisModelsCheckbox();
        this.AddClearAllFabPlansButton();
        this.AddFabPlanPrimaryAxisModelsButton();

        var layout = new TableLayout();

        layout.Padding = new Padding( 5 );
        layout.Spacing = new Size( 5, 5 );

        layout.Rows.Add( new StackLayout
        {
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Stretch,
            Spacing = 5,
            Items =
            {
                new GroupBox
                {
                    Text = "Model Orgin",
                    Padding = new Padding( 5 ),
                    Content = new TableLayout
                    (
                        new TableRow( "X", primaryAxisOriginXTextBox ),
                        new TableRow( "Y", primaryAxisOriginYTextBox ),
                        new TableRow( "Z", primaryAxisOriginZTextBox ),

                        new TableRow( null, fabPlanGetOriginPointButton )
                    )
                    {
                        Spacing = new Size( 3, 3 )
                    }
                }
            }
        } );

        // AutoSized keeps each group at its natural size instead of stretching it across the
        // table.
        layout.Rows.Add( TableLayout.AutoSized( new GroupBox
        {
            Text = "Hole Settings",
            Padding = new Padding( 5 ),
            Content = new TableLayout
            (
                new TableRow( "Label", primaryAxisLabelTextBox ),
                new TableRow( "Spacing (mm)", primaryAxisModelAngleTextBox )
            )
            {
                Spacing = new Size( 3, 3 )
            }
        } ) );

        layout.Rows.Add( TableLayout.AutoSized( new GroupBox
        {
            Text = "Domain",
            Padding = new Padding( 5 ),
            Content = new TableLayout
            (
                new TableRow( "U0", primaryAxisMinAngleTextBox, "V0", primaryAxisMaxAngleTextBox, "V1" )
            )
            {
                Spacing = new Size( 3, 3 )
            }
        } ) );

        layout.Rows.Add( TableLayout.AutoSized( new GroupBox
        {
            Text = "Create",
            Padding = new Padding( 5 ),
            Content = new TableLayout
            (
                new TableRow( fabPlanAddPrimaryAxisModelsButton, fabPlanClearAllPlansButton ),
                new TableRow( "Enable Holes", previewPrimaryAxisModelsCheckBox )
            )
            {
                Spacing = new Size( 3, 3 )
            }
        } ) );

        // A null row scales to take the leftover height, so the groups stay packed at the top when
        // the section is taller than its content.
        layout.Rows.Add( null );

        this.Content = layout;
    }

    /// <summary>
    /// Runs whenever the section is hidden, so the preview flag does not stay on after the user
    /// leaves this panel.
    /// </summary>
    internal override void OnHide() {
        context.PreviewPrimaryAxisModels = false;
    }

    void AddPrimaryAxisLabelTextBox()
    {
        primaryAxisLabelTextBox = WidgetFactory.CreateTextBox();

        primaryAxisLabelTextBox.TextBinding.BindDataContext( ( HeadMachineEditor context ) => context.PrimaryAxisLabel );
    }

    void AddPrimaryAxisOriginXTextBox()
    {
        primaryAxisOriginXTextBox = WidgetFactory.CreateDecimalInput( true, true );

        primaryAxisOriginXTextBox.ValueBinding.BindDataContext( ( HeadMachineEditor context ) => context.PrimaryAxisOriginX );
    }

    void AddPrimaryAxisOriginYTextBox()
    {
        primaryAxisOriginYTextBox = WidgetFactory.CreateDecimalInput( true, true );

        primaryAxisOriginYTextBox.ValueBinding.BindDataContext( ( HeadMachineEditor context ) => context.PrimaryAxisOriginY );
    }

    void AddPrimaryAxisOriginZTextBox()
    {
        primaryAxisOriginZTextBox = WidgetFactory.CreateDecimalInput( true, true );

        primaryAxisOriginZTextBox.ValueBinding.BindDataContext( ( HeadMachineEditor context ) => context.PrimaryAxisOriginZ );
    }

    void AddFabPlanPatternOriginGoToPickButton()
    {
        fabPlanGetOriginPointButton = WidgetFactory.CreateButton( "Pick Origin" );

        fabPlanGetOriginPointButton.Click += OnFabPlanGetPrimaryAxisOriginPointButtonClicked;
    }

    void AddPrimaryAxisModelAngleTextBox()
    {
        // This is the box the layout labels "Spacing (mm)"; its value goes to
        // PrimaryAxisModelAngle.
        primaryAxisModelAngleTextBox = WidgetFactory.CreateDecimalInput( true, true );

        primaryAxisModelAngleTextBox.ValueBinding.BindDataContext( ( HeadMachineEditor context ) => context.PrimaryAxisModelAngle );
    }

    void AddPrimaryAxisMinAngleTextBox()
    {
        primaryAxisMinAngleTextBox = WidgetFactory.CreateDecimalInput( true, true );

        primaryAxisMinAngleTextBox.ValueBinding.BindDataContext( ( HeadMachineEditor context ) => context.PrimaryAxisMinAngle );
    }

    void AddPrimaryAxisMaxAngleTextBox()
    {
        primaryAxisMaxAngleTextBox = WidgetFactory.CreateDecimalInput( true, true );

        primaryAxisMaxAngleTextBox.ValueBinding.BindDataContext( ( HeadMachineEditor context ) => context.PrimaryAxisMaxAngle );
    }

    void AddPreviewFabPlanPrimaryAxisModelsCheckbox()
    {
        previewPrimaryAxisModelsCheckBox = WidgetFactory.CreateCheckBox();

        // Ties Checked to PreviewPrimaryAxisModels, the same flag OnHide clears.
        previewPrimaryAxisModelsCheckBox.BindDataContext
        (
            c => c.Checked,
            ( HeadMachineEditor context ) => context.PreviewPrimaryAxisModels
        );
    }

    void AddFabPlanPrimaryAxisModelsButton()
    {
        // The click runs context.AddPrimaryAxisModels directly, with no handler in this class in
        // between.
        fabPlanAddPrimaryAxisModelsButton = WidgetFactory.CreateButton( "Drill holes", context.AddPrimaryAxisModels );
    }

    void AddClearAllFabPlansButton()
    {
        fabPlanClearAllPlansButton = WidgetFactory.CreateButton( "Clear Holes", context.ClearPrimaryAxisModels );

        // Enabled follows PrimaryAxisModelCount through a converter: a count of 0 gives false and
        // greys the button out, a count of 3 gives true.
        fabPlanClearAllPlansButton.BindDataContext
        (
            c => c.Enabled,
            Binding.Property( ( HeadMachineEditor context ) => context.PrimaryAxisModelCount )
                .Convert( i => i > 0 )
        );
    }

    /// <summary>
    /// Only forwards to the context; the origin boxes show a picked point only through their
    /// bindings to the context's origin properties.
    /// </summary>
    void OnFabPlanGetPrimaryAxisOriginPointButtonClicked( object sender, EventArgs e )
    {
        context.PickPrimaryAxisOrigin();
    }
}
