/*
 * Builds the hole editor's safety-geometry panel, whose plunge, clearance and retract distance
 * inputs, plane-or-sphere type selector and type-specific inputs are all bound through Eto data
 * binding to a ToolpathForm model set as the DataContext. Changing the type swaps one group box
 * between two layouts built up front, and the capture, reset and sphere-center buttons call
 * picking and prompting methods on that model. Hiding the panel turns off the model's clearance
 * plane conduit and redraws the active Rhino view. A second nested section keeps a static instance
 * so RefreshRFrames can reload its R frame combo from the document's frame list.
 */
using Eto.Forms;
using Rhino;
using RhinoTrim.Models;
using System;

internal partial class HoleEditorForm : Form
{
    internal partial class SafetyGeometryPanel : ScrollableSection
    {
        /// <summary>
        /// Runs when the section is hidden, so the clearance plane preview does not stay on screen
        /// for a panel the user can no longer see.
        /// </summary>
        internal override void OnHide()
        {
            machineModel.ClearancePlaneConduit.Enabled = false;

            // The redraw makes viewports drop the disabled conduit's drawing at once; with no
            // active document the null-conditional skips it.
            RhinoDoc.ActiveDoc?.Views.Redraw();

            base.OnHide();
        }

        /// <summary>
        /// Creates every control, binds each to the model, and puts them into three stacked groups;
        /// the order matters only in that the fields used by OnSafetyGeometryChanged and OnHide are
        /// all set before the constructor returns.
        /// </summary>
        internal SafetyGeometryPanel(ToolpathForm model) : base(StringTable.gyy(3758), StringTable.gyy(3744))
        {
            machineModel = model;
            // The model becomes the DataContext before any BindDataContext call, and the child
            // controls read it once they join this section's content tree.
            DataContext = machineModel;

            // The binding inverts IsLocked and runs one way, so locking the model greys out the
            // whole panel and the panel never writes to IsLocked.
            this.BindDataContext(c => c.Enabled, Binding.Property((ToolpathForm vm) => vm.IsLocked).Convert(m => !m), DualBindingMode.OneWay);

            // Only the width is fixed; a height of -1 lets Eto size the height from the content.
            Size = new Eto.Drawing.Size(365, -1); // Width, Height

            PlungeDistanceBox = WidgetFactory.CreateDecimalInput(true, false);
            PlungeDistanceBox.BindDataContext(c => c.Value, (ToolpathForm vm) => vm.PlungeDistance);
            PlungeDistanceBox.ToolTip = "A distance of how far away from the source point the \"Source Plane\" is created.";

            ApproachDistanceBox = WidgetFactory.CreateDecimalInput(true, false);
            ApproachDistanceBox.BindDataContext(c => c.Enabled, (ToolpathForm vm) => vm.IsApproachDistanceEnabled);
            ApproachDistanceBox.BindDataContext(c => c.Value, (ToolpathForm vm) => vm.ApproachDistance);
            ApproachDistanceBox.ToolTip = string.Concat("A clearance distance from the \"Source\" point which\n",
                                              "the robot travels up to after reaching the \"Safe\" point.\n",
                                              "This allows the robot to move away from obstructions.");

            RetractDistanceBox = WidgetFactory.CreateDecimalInput(true, false);
            RetractDistanceBox.BindDataContext(c => c.Enabled, (ToolpathForm vm) => vm.IsRetractDistanceEnabled);
            RetractDistanceBox.BindDataContext(c => c.Value, (ToolpathForm vm) => vm.RetractDistance);
            RetractDistanceBox.ToolTip = string.Concat("A clearance distance from the \"Target\" point which\n",
                                               "the robot travels to before reaching the \"Release\" point.\n",
                                                "This allows the robot to move away from the target point.");


            SafetyGeometryCombo = WidgetFactory.CreateComboBox(true);
            SafetyGeometryCombo.Items.Add(WidgetFactory.CreateListItem(StringTable.gyy(3141), StringTable.gyy(3141)));
            SafetyGeometryCombo.Items.Add(WidgetFactory.CreateListItem(StringTable.gyy(3139), StringTable.gyy(3139)));

            // Sets the first selection straight from the model, before the two-way binding is
            // attached; Plane selects the 3141 key and any other value selects the 3139 key.
            SafetyGeometryCombo.SelectedKey = machineModel.SafetyGeometryType == SafetyGeometry.Plane ?
                StringTable.gyy(3141) : StringTable.gyy(3139);

            SafetyGeometryCombo.BindDataContext(c => c.Enabled, (ToolpathForm vm) => vm.IsSafetyGeometryTypeEnabled, DualBindingMode.OneWay);
            // Two-way conversion between the SafetyGeometry enum and the combo's string key; the
            // model-to-key and key-to-model directions use different strings, as written.
            SafetyGeometryCombo.BindDataContext(c => c.SelectedKey,
                Binding.Property((ToolpathForm vm) => vm.SafetyGeometryType)
                    .Convert(
                        geometry => {
                            // Any enum value other than Sphere, including values added later, is
                            // shown with the plane key.
                            switch (geometry)
                            {
                                case SafetyGeometry.Plane:
                                    return StringTable.gyy(3364);
                                case SafetyGeometry.Sphere:
                                    return StringTable.gyy(3362);
                                default:
                                    return StringTable.gyy(3364);
                            }
                        },
                        key => {
                            // Matches only the literal keys "Plane" and "Sphere", case-sensitive;
                            // any other key, null included, is written back to the model as Plane.
                            switch (key)
                            {
                                case "Plane":
                                    return SafetyGeometry.Plane;
                                case "Sphere":
                                    return SafetyGeometry.Sphere;
                                default:
                                    return SafetyGeometry.Plane;
                            }
                        }
                    ));

            // Subscribed after the bindings, so the initial SelectedKey assignment above does not
            // call the handler while SafetyGroup is still null.
            SafetyGeometryCombo.SelectedIndexChanged += OnSafetyGeometryChanged;

            ClearanceConduitCheckBox = WidgetFactory.CreateCheckBox();
            ClearanceConduitCheckBox.BindDataContext(c => c.Checked, (ToolpathForm vm) => vm.IsClearanceConduitEnabled);

            TransferPlaneHeightBox = WidgetFactory.CreateDecimalInput(true, true);
            TransferPlaneHeightBox.BindDataContext(c => c.Value, (ToolpathForm vm) => vm.TransferPlaneHeight);

            UseRFrameCheckBox = WidgetFactory.CreateCheckBox();
            UseRFrameCheckBox.BindDataContext(c => c.Enabled, (ToolpathForm vm) => vm.IsUseRFrameForTransferHeightEnabled);
            UseRFrameCheckBox.BindDataContext(c => c.Checked, (ToolpathForm vm) => vm.UseRFrameForTransferHeight);
            UseRFrameCheckBox.ToolTip = "This is an optional feature.\n" +
                                                     "It will use the R frame geometry plane to place the safety geometry.";

            // Both plane buttons pass a parameterless callback and a size of 24; the reset button
            // uses the IconButton constructor with string-table text instead of the factory
            // method.
            PlaneCaptureButton = WidgetFactory.IconButton.CreateIconButtonSeven("higherSafetyGeometryButton_Click", OnPlaneCaptureClicked, 24);
            PlaneResetButton = new WidgetFactory.IconButton(StringTable.gyy(3744), StringTable.gyy(3744), "lowerSafetyGeometryButton_Click", OnPlaneResetClicked, 24);

            var layout_clearance_plane_height = new TableLayout();
            layout_clearance_plane_height.Spacing = new Eto.Drawing.Size(5, 5);
            layout_clearance_plane_height.Rows.Add(new TableRow(new TableCell("Use R Frame:"), UseRFrameCheckBox));
            layout_clearance_plane_height.Rows.Add(new TableRow(new TableCell("Clearance Plane Height:"), TableLayout.AutoSized(TransferPlaneHeightBox)));
            layout_clearance_plane_height.Rows.Add(TableLayout.AutoSized(new StackLayout
            {
                Spacing = 5,
                Items =
                {
                    PlaneCaptureButton,
                    PlaneResetButton,
                },
                Orientation = Orientation.Horizontal
            }));

            // Kept in a field so OnSafetyGeometryChanged can put it back into SafetyGroup after
            // the sphere layout has been shown.
            PlaneLayout = layout_clearance_plane_height;

            TransferSphereCenterLabel = new Label();
            // One-way display of the sphere center with three decimals, e.g. a point (1.5, 0,
            // 12.25) shows as "X: 1.500, Y: 0.000, Z: 12.250".
            TransferSphereCenterLabel.BindDataContext(
                c => c.Text,
                Binding.Property((ToolpathForm vm) => vm.TransferSphereCenter)
                    .Convert(point => string.Format("X: {0:f3}, Y: {1:f3}, Z: {2:f3}", point.X, point.Y, point.Z))
            );

            SphereCenterButton = WidgetFactory.IconButton.CreateIconButtonSeven("setTransferSphereCenterButton_Click", OnSphereCenterClicked, 24);

            LockSphereCenterCheckBox = WidgetFactory.CreateCheckBox("Lock");
            LockSphereCenterCheckBox.BindDataContext(c => c.Checked, (ToolpathForm vm) => vm.IsTransferSphereCenterLocked);

            TransferSphereRadiusBox = WidgetFactory.CreateDecimalInput(true, false);
            TransferSphereRadiusBox.BindDataContext(c => c.Value, (ToolpathForm vm) => vm.TransferSphereRadius);

            SphereCaptureButton = WidgetFactory.IconButton.CreateIconButtonSeven("higherSafetyGeometryButton_Click", OnSphereCaptureClicked, 24);
            SphereResetButton = WidgetFactory.IconButton.CreateIconButtonSeven("lowerSafetyGeometryButton_Click", OnSphereResetClicked, 24);

            var layout_clearance_sphere_radius = new TableLayout();
            layout_clearance_sphere_radius.Spacing = new Eto.Drawing.Size(5, 5);
            layout_clearance_sphere_radius.Rows.Add(
                TableLayout.AutoSized(
                    new StackLayout
                    {
                        Spacing = 5,
                        Orientation = Orientation.Horizontal,
                        Items =
                        {
                            TransferSphereCenterLabel,
                            LockSphereCenterCheckBox,
                            SphereCenterButton
                        }
                    }
                )
            );
            layout_clearance_sphere_radius.Rows.Add(new TableRow(new TableCell("Radius:"), TableLayout.AutoSized(TransferSphereRadiusBox)));
            layout_clearance_sphere_radius.Rows.Add(
                TableLayout.AutoSized(
                    new StackLayout
                    {
                        Spacing = 5,
                        Orientation = Orientation.Horizontal,
                        Items =
                        {
                            SphereCaptureButton,
                            SphereResetButton
                        }
                    }
                )
            );

            // Like PlaneLayout, built once and reused; swapping never rebuilds controls or their
            // bindings.
            SphereLayout = layout_clearance_sphere_radius;

            // The first content follows the model's type: Plane gives the plane layout and any
            // other value gives the sphere layout.
            SafetyGroup = new GroupBox
            {
                Text = "Safety Geometry Display",
                Padding = 10,
                Content = machineModel.SafetyGeometryType == SafetyGeometry.Plane ? PlaneLayout : SphereLayout
            };

            // Rows from top to bottom: type selection, the swappable display group, then the three
            // safety distances; only the middle row is not wrapped in AutoSized.
            var mainStackLayout = new TableLayout();
            mainStackLayout.Padding = 5;
            mainStackLayout.Spacing = new Eto.Drawing.Size(5, 5);
            mainStackLayout.Rows.Add(TableLayout.AutoSized(new GroupBox
            {
                Text = "Safety Geometry",
                Padding = 10,
                Content = new TableLayout
                {
                    Spacing = new Eto.Drawing.Size(5, 5),
                    Rows =
                    {
                        new TableRow(new TableCell("Geometry Type:"), SafetyGeometryCombo),
                        new TableRow(new TableCell("Not in R Frame Direction:"), ClearanceConduitCheckBox),
                    }
                }
            }));
            mainStackLayout.Rows.Add(SafetyGroup);
            mainStackLayout.Rows.Add(
                TableLayout.AutoSized(
                    new GroupBox
                    {
                        Text = "Safety Positions",
                        Content = new TableLayout
                        {
                            Spacing = new Eto.Drawing.Size(2, 2),
                            Padding = 5,
                            Rows =
                            {
                                new TableRow(new TableCell("Plunge Distance:"), PlungeDistanceBox),
                                new TableRow(new TableCell("Clearance Distance:"), ApproachDistanceBox),
                                new TableRow(new TableCell("Retract Distance:"), RetractDistanceBox)
                            }
                        }
                    }
                )
            );
            Content = mainStackLayout;
        }

        /// <summary>
        /// Reads the type from the model rather than from the combo, so the layout follows whatever
        /// value the binding has written; an enum value other than Plane or Sphere leaves the
        /// current layout in place.
        /// </summary>
        private void OnSafetyGeometryChanged(object o, EventArgs e)
        {
            switch (machineModel.SafetyGeometryType)
            {
                case SafetyGeometry.Plane:
                    SafetyGroup.Content = PlaneLayout;
                    break;
                case SafetyGeometry.Sphere:
                    SafetyGroup.Content = SphereLayout;
                    break;
            }
        }

        /// <summary>
        /// The plane and sphere capture buttons both call the same model method, so any difference
        /// between the two modes has to come from the model's own SafetyGeometryType.
        /// </summary>
        private void OnPlaneCaptureClicked()
        {
            machineModel.PickSafetyGeometry();
        }

        /// <summary>
        /// Both reset buttons likewise share PromptSafetyDistances; the panel shows the results
        /// only through its bindings.
        /// </summary>
        private void OnPlaneResetClicked()
        {
            machineModel.PromptSafetyDistances();
        }

        /// <summary>
        /// The sphere center label and its Lock check box update only through their bindings to the
        /// model after this pick.
        /// </summary>
        private void OnSphereCenterClicked()
        {
            machineModel.PickSphereCenter();
        }

        private void OnSphereCaptureClicked()
        {
            machineModel.PickSafetyGeometry();
        }

        private void OnSphereResetClicked()
        {
            machineModel.PromptSafetyDistances();
        }
    }

    internal partial class RFrameDialog : ScrollableSection
    {
        /// <summary>
        /// Static handle that RefreshRFrames goes through; while it is null a refresh request does
        /// nothing.
        /// </summary>
        internal static RFrameDialog Instance24;

        /// <summary>
        /// A new list from RFrames.GetFrames() replaces the combo's data store. It is rebuilt in full,
        /// not updated item by item.
        /// </summary>
        internal static void RefreshRFrames()
        {
            // Checking for null lets callers request a refresh at any time, even before the dialog
            // exists.
            if (Instance24 != null)
            {
                // Setting DataStore again makes the combo show the frame list as it is at the time
                // of this call.
                Instance24.RFrameComboBox.DataStore = RhinoTrimDocument.RFrames.GetFrames();
            }
        }

        /// <summary>
        /// The R frame selector, origin and axis text boxes, and icons making up this section's
        /// controls.
        /// </summary>
        private ComboBox RFrameComboBox;
        private ImageView RFrameIcon;
        private TextBox OriginXBox;
        private TextBox OriginYBox;
        private TextBox OriginZBox;
        private ImageView RFrameAddIcon;
        private TextBox AxisXBox;
        private TextBox AxisYBox;
        private TextBox AxisZBox;
        private ImageView RFrameRemoveIcon;
        private GroupBox RFrameGroup;
        /// <summary>
        /// Holds a ToolpathForm, the same model type that SafetyGeometryPanel binds to.
        /// </summary>
        private ToolpathForm frame;
    }
}
