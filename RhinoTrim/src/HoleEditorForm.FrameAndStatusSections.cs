/*
 * Builds two panel sections for a ToolpathForm: one chooses a reference frame and shows its origin
 * and Z axis, the other chooses a machine. It also declares the input fields of a lead settings
 * panel. Each section takes the form as its DataContext and greys itself out while the form's
 * IsLocked is true. Each combo box binds a Guid id on the form two-way to a model object, found
 * through FindFrame or FindMachine. The icon buttons call back into the form, and each constructor
 * stores itself in a static slot so other code can reach the newest instance.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.Geometry;

using System;

internal partial class HoleEditorForm : Form
{
    internal partial class RFrameDialog : ScrollableSection
    {
        internal RFrameDialog(ToolpathForm form) : base(StringTable.Get(3558), StringTable.Get(3581))
        {
            // Each new instance overwrites this static slot, so it always refers to the most
            // recently built frame section.
            Instance24 = this;

            frame = form;

            // DataContext
            DataContext = frame;

            // Binding Enabled to the negation of IsLocked disables the whole section, and every
            // control in it, whenever the form is locked.
            BindableExtensions.BindDataContext
            (
                this,
                x => x.Enabled,
                Binding.Property<ToolpathForm, bool>(x => x.IsLocked)
                .Convert(x => !x)
            );

            // Size
            Size = new Size(365, -1);

            // Controls
            RFrameComboBox = WidgetFactory.CreateComboBox(true);
            RFrameComboBox.Width = 150;
            // The frame list is read once here. Nothing in this class reassigns DataStore
            // afterwards, unlike the machine section, which has RefreshMachines.
            RFrameComboBox.DataStore = RhinoTrimDocument.RFrames.GetFrames();

            // A change to RFrameId updates the combo box, and picking an item writes its Id (or
            // Guid.Empty for null) back to RFrameId.
            RFrameComboBox.SelectedValueBinding.BindDataContext
            (
                Binding.Property<ToolpathForm, Guid>(x => x.RFrameId)
                .Convert<object>
                (
                    value => RhinoTrimDocument.RFrames.FindFrame(value),
                    value => value != null ? (value as RhinoTrim.Models.RFrame).Id : Guid.Empty
                ),
                DualBindingMode.TwoWay
            );
            // The initial selection and text are set by hand before the SelectedValueChanged
            // handler is attached. If FindFrame returns null for an unknown or empty id, the box shows
            // an empty string.
            RFrameComboBox.SelectedValue = RhinoTrimDocument.RFrames.FindFrame(frame.RFrameId);
            RFrameComboBox.Text = RFrameComboBox.SelectedValue?.ToString() ?? "";

            // From here on, every selection change rewrites the displayed text from the selected
            // item's ToString(), or an empty string when the selection is null.
            RFrameComboBox.SelectedValueChanged += OnFrameSelectionChanged;

            // The button runs ClearFrameId, which empties RFrameId.
            RFrameIcon = WidgetFactory.IconButton.CreateIconButtonTwo(null, ClearFrameId, 24);

            // The clear button is enabled only while RFrameId is not Guid.Empty, so it is inactive
            // when no frame is chosen.
            RFrameIcon.BindDataContext
            (
                c => c.Enabled,
                Binding.Property<ToolpathForm, Guid>(x => x.RFrameId).Convert(value => value != Guid.Empty)
            );

            OriginXBox = WidgetFactory.CreateTextBox(65, 24);

            // Shows the X component of Origin with at most four decimals and no trailing zeros.
            // For example, 12.5 gives "12.5" and 3.14159 gives "3.1416". ToString without a
            // culture uses the current culture's decimal separator.
            OriginXBox.TextBinding.BindDataContext
            (
                Binding.Property<ToolpathForm, Point3d>(x => x.Origin)
                .Convert(value => value[0].ToString("0.####"))
            );

            // Same formatting as the X box, applied to the Y component of Origin.
            OriginYBox = WidgetFactory.CreateTextBox(65, 24);

            OriginYBox.TextBinding.BindDataContext
            (
                Binding.Property<ToolpathForm, Point3d>(x => x.Origin)
                .Convert(value => value[1].ToString("0.####"))
            );

            // Same formatting, applied to the Z component of Origin.
            OriginZBox = WidgetFactory.CreateTextBox(65, 24);

            OriginZBox.TextBinding.BindDataContext
            (
                Binding.Property<ToolpathForm, Point3d>(x => x.Origin)
                .Convert(value => value[2].ToString("0.####"))
            );

            // This button calls ResetOrigin, which hands off to the form's PickOrigin.
            RFrameAddIcon = WidgetFactory.IconButton.CreateIconButtonSeven(null, ResetOrigin, 24);

            // Unlike the origin boxes, the axis boxes are created read-only, so ZAxis can only
            // change through the form.
            AxisXBox = WidgetFactory.CreateReadOnlyTextBox(65, 24);

            AxisXBox.TextBinding.BindDataContext
            (
                Binding.Property<ToolpathForm, Vector3d>(x => x.ZAxis)
                .Convert(value => value[0].ToString("0.####"))
            );

            AxisYBox = WidgetFactory.CreateReadOnlyTextBox(65, 24);

            AxisYBox.TextBinding.BindDataContext
            (
                Binding.Property<ToolpathForm, Vector3d>(x => x.ZAxis)
                .Convert(value => value[1].ToString("0.####"))
            );

            AxisZBox = WidgetFactory.CreateReadOnlyTextBox(65, 24);

            AxisZBox.TextBinding.BindDataContext
            (
                Binding.Property<ToolpathForm, Vector3d>(x => x.ZAxis)
                .Convert(value => value[2].ToString("0.####"))
            );

            // This button calls ResetZAxis, which hands off to the form's PickZAxis.
            RFrameRemoveIcon = WidgetFactory.IconButton.CreateIconButtonSeven(null, ResetZAxis, 24);

            // Each row holds a label, three component boxes, an icon button and a final null cell.
            // In an Eto TableLayout the null cell takes up the spare width, which keeps the
            // controls packed to the left.
            var group = new GroupBox
            {
                Text = StringTable.Get(3568),
                Padding = 5,
                Content = new TableLayout
                {
                    Spacing = new Size(5, 5),
                    Rows =
                    {
                        new TableRow(
                            StringTable.Get(3462),
                            OriginXBox,
                            OriginYBox,
                            OriginZBox,
                            RFrameAddIcon,
                            null
                        ),
                        new TableRow(
                            StringTable.Get(3487),
                            AxisXBox,
                            AxisYBox,
                            AxisZBox,
                            RFrameRemoveIcon,
                            null
                        )
                    }
                }
            };

            RFrameGroup = group;

            // The group also depends on IsOneTimeRFrameEnabled. Editing the origin and axis
            // therefore needs both an unlocked section and that flag set to true.
            RFrameGroup.BindDataContext(
                g => g.Enabled,
                (ToolpathForm x) => x.IsOneTimeRFrameEnabled
            );

            // Two auto-sized rows: the frame picker group on top and the origin/axis group below
            // it.
            Content = new TableLayout
            {
                Padding = 5,
                Spacing = new Size(5, 5),
                Rows =
                {
                    TableLayout.AutoSized
                    (
                        new GroupBox
                        {
                            Text = StringTable.Get(3558),
                            Padding = 5,
                            Content = new StackLayout
                            {
                                Spacing = 2,
                                Orientation = Orientation.Horizontal,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                HorizontalContentAlignment = HorizontalAlignment.Center,
                                Items =
                                {
                                    RFrameIcon,
                                    RFrameComboBox
                                }
                            }
                        }
                    ),
                    TableLayout.AutoSized(RFrameGroup)
                }
            };
        }

        #region Control Action Events
        /// <summary>
        /// Keeps the editable text in step with the selection after the two-way binding changes it.
        /// </summary>
        void OnFrameSelectionChanged(object sender, EventArgs e)
        {
            RFrameComboBox.Text = RFrameComboBox.SelectedValue?.ToString() ?? "";
        }

        void ClearFrameId()
        {
            // Setting the id through the form lets the bindings update the combo box and disable
            // the clear button. The control is never changed directly here.
            frame.RFrameId = Guid.Empty;
        }

        void ResetOrigin()
        {
            frame.PickOrigin();
        }

        void ResetZAxis()
        {
            frame.PickZAxis();
        }
        #endregion
    }

    /// <summary>
    /// Machine picker section. It follows the same binding pattern as the frame section and adds a
    /// static refresh hook.
    /// </summary>
    internal class StatusSection : ScrollableSection
    {
        /// <summary>
        /// Holds the most recently constructed section. RefreshMachines acts only on this one
        /// instance.
        /// </summary>
        internal static StatusSection Instance { get; set; }

        ComboBox machineSelector;

        ImageView clearMachineButton;

        ToolpathForm machine;

        /// <summary>
        /// Does nothing if no section has been built yet. Otherwise it replaces the combo box's
        /// item list with a fresh GetMachines() result.
        /// </summary>
        internal static void RefreshMachines()
        {
            if (Instance != null)
            {
                Instance.machineSelector.DataStore = RhinoTrimDocument.Machines.GetMachines();
            }
        }

        internal StatusSection(ToolpathForm form) : base(StringTable.Get(4683), StringTable.Get(4675))
        {
            // Set before anything else, so RefreshMachines can reach this section once
            // construction finishes.
            Instance = this;

            machine = form;

            // DataContext
            DataContext = machine;

            // As in the frame section, the section is disabled while the form is locked.
            BindableExtensions.BindDataContext
            (
                this,
                t => t.Enabled,
                Binding.Property<ToolpathForm, bool>(x => x.IsLocked)
                .Convert(x => !x)
            );

            // Size
            Size = new Size(365, -1);

            // Controls
            machineSelector = WidgetFactory.CreateComboBox(true);
            machineSelector.Width = 150;
            // This initial list can later be replaced by RefreshMachines.
            machineSelector.DataStore = RhinoTrimDocument.Machines.GetMachines();

            // Like the frame combo box, MachineId drives the selection, and choosing a machine
            // writes its MachineId back.
            machineSelector.SelectedValueBinding.BindDataContext
            (
                Binding.Property<ToolpathForm, Guid>(x => x.MachineId)
                .Convert<object>
                (
                    value => RhinoTrimDocument.Machines.FindMachine(value),
                    value => value != null ? (value as RhinoTrim.Models.Machine).Id : Guid.Empty
                ),
                DualBindingMode.TwoWay
            );
            // Sets the initial selection and text by hand before the change handler is attached.
            // An id that FindMachine cannot resolve leaves the text empty.
            machineSelector.SelectedValue = RhinoTrimDocument.Machines.FindMachine(machine.MachineId);
            machineSelector.Text = machineSelector.SelectedValue?.ToString() ?? "";

            // Attached only after the initial setup, so the handler runs only on later selection
            // changes.
            machineSelector.SelectedValueChanged += OnMachineSelectionChanged;

            // The clear button calls ResetMachine.
            clearMachineButton = WidgetFactory.IconButton.CreateIconButtonTwo(null, ResetMachine, 24);

            // The binding is explicitly one-way, and the button is enabled only while MachineId is
            // not Guid.Empty.
            clearMachineButton.BindDataContext
            (
                c => c.Enabled,
                Binding.Property<ToolpathForm, Guid>(x => x.MachineId).Convert(value => value != Guid.Empty),
                DualBindingMode.OneWay
            );

            var group = new GroupBox
            {
                Text = StringTable.Get(4683),
                Padding = 5,
                Content = new StackLayout
                {
                    Spacing = 2,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Items =
                    {
                        clearMachineButton,
                        machineSelector
                    }
                }
            };

            // The trailing null row takes up the remaining height, which keeps the machine group
            // at the top.
            Content = new TableLayout
            {
                Padding = 5,
                Spacing = new Size(5, 5),
                Rows =
                {
                    TableLayout.AutoSized(group),
                    null
                }
            };
        }

        #region Control Action Events
        void OnMachineSelectionChanged(object sender, EventArgs e)
        {
            // Mirrors the frame section's handler: the text becomes the item's ToString(), or
            // empty when nothing is selected.
            machineSelector.Text = machineSelector.SelectedValue?.ToString() ?? "";
        }

        void ResetMachine()
        {
            // Clearing goes through the form's ClearMachine instead of writing MachineId directly,
            // as the frame section does for its id.
            machine.ClearMachine();
        }
        #endregion
    }

    internal partial class LeadSettingsPanel : ScrollableSection
    {
        /// <summary>
        /// Numeric entry boxes for the lead-in extension distance and angle, followed by the
        /// lead-in arc radius and angle.
        /// </summary>
        private NumericMaskedTextBox<double> leadInExtendDistanceBox;
        private NumericMaskedTextBox<double> leadInExtendAngleBox;
        private NumericMaskedTextBox<double> leadInArcRadBox;
        private NumericMaskedTextBox<double> leadInArcAngleBox;
        /// <summary>
        /// A check box paired with ramp height and ramp angle boxes on the lead-in side.
        /// </summary>
        private CheckBox useRampHeightCheckBox;
        private NumericMaskedTextBox<double> rampHeightBox;
        private NumericMaskedTextBox<double> rampAngleBox;
        /// <summary>
        /// The lead-out fields repeat the lead-in set: extension distance and angle, arc radius and
        /// angle, and a ramp check box with ramp height and angle.
        /// </summary>
        private NumericMaskedTextBox<double> leadOutExtendDistanceBox;
        private NumericMaskedTextBox<double> leadOutExtendAngleBox;
        private NumericMaskedTextBox<double> leadOutArcRadBox;
        private NumericMaskedTextBox<double> leadOutArcAngleBox;
        private CheckBox useRampHeightLeadOutCheckBox;
        private NumericMaskedTextBox<double> rampHeightLeadOutBox;
        private NumericMaskedTextBox<double> rampAngleLeadOutBox;
        /// <summary>
        /// A single overlap distance value that sits apart from the lead-in and lead-out groups.
        /// </summary>
        private NumericMaskedTextBox<double> overlapDistanceBox;

        /// <summary>
        /// Icon buttons whose names point to swapping, clearing and turning lead syncing on or off.
        /// Their handlers are not part of this file.
        /// </summary>
        ImageView swapLeadsButton;
        ImageView clearLeadsButton;
        ImageView syncLeadsOnButton;
        ImageView syncLeadsOffButton;

        /// <summary>
        /// A reference to the owning profile toolpath panel. This part of the class declares it but
        /// does not assign it.
        /// </summary>
        ProfileToolpathPanel toolpathPanel;
    }
}
