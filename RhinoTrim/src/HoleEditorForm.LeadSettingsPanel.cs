/*
 * Builds the lead settings section of the hole editor: two side-by-side groups of numeric inputs
 * for lead-in and lead-out, an overlap distance input, and a row of four icon buttons. Every input
 * is bound two-way to a property of the ProfileToolpathPanel passed to the constructor. That same
 * object is the DataContext every binding here resolves against. Enabled states follow model
 * flags: the panel follows IsLocked, the ramp inputs follow their use-ramp-height flags, and the
 * clear and swap buttons follow IsClearLeadsBtnEnabled. Clicks go to handler methods of this
 * class.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.ObjectModel;

internal partial class HoleEditorForm : Eto.Forms.Form
{
    internal partial class LeadSettingsPanel : ScrollableSection
    {
        /// <summary>
        /// The constructor does all the work: it stores the model, wires each control to it, then
        /// lays the controls out. No model value is read directly here; values reach the controls
        /// only through the bindings.
        /// </summary>
        internal LeadSettingsPanel(ProfileToolpathPanel toolpathPanel) : base(StringTable.gyy(4695), StringTable.gyy(4717))
        {
            this.toolpathPanel = toolpathPanel;
            // DataContext must be set before the BindDataContext calls below, because each of them
            // reads its ProfileToolpathPanel property from it. The field keeps a typed reference
            // to the same object.
            base.DataContext = this.toolpathPanel;
            // The panel's Enabled is derived from IsLocked through the delegate stored in
            // CachedPredicates.IsUnlockedConverter. The ?? assignment builds that delegate from
            // CachedPredicates.Instance for the first panel constructed, and every later panel
            // reuses it.
            Eto.Forms.BindableExtensions.BindDataContext<LeadSettingsPanel, bool>(this, (LeadSettingsPanel m) => m.Enabled, Binding.Property((ToolpathForm m) => m.IsLocked).Convert<bool>(CachedPredicates.IsUnlockedConverter ?? (CachedPredicates.IsUnlockedConverter = CachedPredicates.Instance.IsUnlocked), null), DualBindingMode.OneWay, false, false);
            // Width is fixed at 365. A height of -1 leaves the height to Eto's automatic sizing.
            base.Size = new Size(365, -1);
            // Each numeric input is made by the same factory call and then bound two-way. An edit
            // in the box writes the matching model property, and model changes show in the box.
            this.leadInExtendDistanceBox = WidgetFactory.CreateDecimalInput(true, false);   // leadinExtendDist 
            this.leadInExtendDistanceBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadInExtendDistance, DualBindingMode.TwoWay);

            // The second flag of CreateDecimalInput is true only for the two extension-angle
            // inputs, this one and leadOutExtendAngleBox. Every other numeric input passes false.
            this.leadInExtendAngleBox = WidgetFactory.CreateDecimalInput(true, true);    // leadinExtendAngle
            this.leadInExtendAngleBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadInExtendAngle, DualBindingMode.TwoWay);

            this.leadInArcRadBox = WidgetFactory.CreateDecimalInput(true, false);   //leadinArcRad
            this.leadInArcRadBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadInArcRad, DualBindingMode.TwoWay);

            this.leadInArcAngleBox = WidgetFactory.CreateDecimalInput(true, false);    // leadinArcAngle
            this.leadInArcAngleBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadInArcAngle, DualBindingMode.TwoWay);

            this.useRampHeightCheckBox = WidgetFactory.CreateCheckBox();
            // CheckBox.Checked is bool?, so the bool model property is cast to bool? for the
            // two-way binding.
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.CheckBox, ProfileToolpathPanel, bool?>(this.useRampHeightCheckBox, (Eto.Forms.CheckBox m) => m.Checked, (ProfileToolpathPanel m) => (bool?)m.UseRampHeight, DualBindingMode.TwoWay, null, null);

            this.rampHeightBox = WidgetFactory.CreateDecimalInput(true, false);
            this.rampHeightBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.RampHeight, DualBindingMode.TwoWay);
            // rampHeightBox is enabled one way from UseRampHeight. Toggling useRampHeightCheckBox
            // writes that flag, and the flag in turn decides whether this box can be edited.
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.NumericMaskedTextBox<double>, ProfileToolpathPanel, bool>(this.rampHeightBox, (Eto.Forms.NumericMaskedTextBox<double> m) => m.Enabled, (ProfileToolpathPanel m) => m.UseRampHeight, DualBindingMode.OneWay, false, false);

            this.rampAngleBox = WidgetFactory.CreateDecimalInput(true, false);
            this.rampAngleBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.RampAngle, DualBindingMode.TwoWay);
            // rampAngleBox is tied to the same UseRampHeight flag, but through the cached
            // IsRampAngleUsed converter rather than directly, so its Enabled state is whatever
            // that converter returns for the flag. Keep both lead-in ramp inputs on UseRampHeight
            // so one checkbox governs the pair.
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.NumericMaskedTextBox<double>, bool>(this.rampAngleBox, (Eto.Forms.NumericMaskedTextBox<double> m) => m.Enabled, Binding.Property((ProfileToolpathPanel m) => m.UseRampHeight).Convert<bool>(CachedPredicates.IsRampAngleUsedConverter ?? (CachedPredicates.IsRampAngleUsedConverter = CachedPredicates.Instance.IsRampAngleUsed), null), DualBindingMode.TwoWay, false, false);

            // The lead-out inputs repeat the lead-in ones against the LeadOut model properties.
            // Keep both sets in the same order so the rows of the two group boxes line up.
            this.leadOutExtendDistanceBox = WidgetFactory.CreateDecimalInput(true, false);   // leadOutExtendDist
            this.leadOutExtendDistanceBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadOutExtendDistance, DualBindingMode.TwoWay);
            this.leadOutExtendAngleBox = WidgetFactory.CreateDecimalInput(true, true);    // leadOutExtendAngle
            this.leadOutExtendAngleBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadOutExtendAngle, DualBindingMode.TwoWay);
            this.leadOutArcRadBox = WidgetFactory.CreateDecimalInput(true, false);    // leadOutArcRad
            this.leadOutArcRadBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadOutArcRad, DualBindingMode.TwoWay);
            this.leadOutArcAngleBox = WidgetFactory.CreateDecimalInput(true, false);    // leadOutArcAngle
            this.leadOutArcAngleBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadOutArcAngle, DualBindingMode.TwoWay);
            this.useRampHeightLeadOutCheckBox = WidgetFactory.CreateCheckBox();
            // useRampHeightLeadOutCheckBox writes UseRampHeightLeadOut, the flag both lead-out
            // ramp inputs below take their Enabled state from.
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.CheckBox, ProfileToolpathPanel, bool?>(this.useRampHeightLeadOutCheckBox, (Eto.Forms.CheckBox m) => m.Checked, (ProfileToolpathPanel m) => (bool?)m.UseRampHeightLeadOut, DualBindingMode.TwoWay, null, null);
            this.rampHeightLeadOutBox = WidgetFactory.CreateDecimalInput(true, false);
            this.rampHeightLeadOutBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.RampHeightLeadOut, DualBindingMode.TwoWay);
            // Lead-out mirrors the lead-in pairing. rampHeightLeadOutBox follows
            // UseRampHeightLeadOut directly.
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.NumericMaskedTextBox<double>, ProfileToolpathPanel, bool>(this.rampHeightLeadOutBox, (Eto.Forms.NumericMaskedTextBox<double> m) => m.Enabled, (ProfileToolpathPanel m) => m.UseRampHeightLeadOut, DualBindingMode.OneWay, false, false);
            this.rampAngleLeadOutBox = WidgetFactory.CreateDecimalInput(true, false);
            this.rampAngleLeadOutBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.RampAngleLeadOut, DualBindingMode.TwoWay);
            // rampAngleLeadOutBox follows UseRampHeightLeadOut through the cached converter in
            // IsRampAngleLeadOutUsedConverter. It must stay tied to the same flag as
            // rampHeightLeadOutBox so the lead-out checkbox controls both ramp inputs.
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.NumericMaskedTextBox<double>, bool>(this.rampAngleLeadOutBox, (Eto.Forms.NumericMaskedTextBox<double> m) => m.Enabled, Binding.Property((ProfileToolpathPanel m) => m.UseRampHeightLeadOut).Convert<bool>(CachedPredicates.IsRampAngleLeadOutUsedConverter ?? (CachedPredicates.IsRampAngleLeadOutUsedConverter = CachedPredicates.Instance.IsRampAngleLeadOutUsed), null), DualBindingMode.TwoWay, false, false);
            // Overlap distance is the one numeric input outside the lead-in and lead-out groups,
            // and it gets its own row beneath them.
            this.overlapDistanceBox = WidgetFactory.CreateDecimalInput(true, false);    // overlapDistance
            this.overlapDistanceBox.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.OverlapDistance, DualBindingMode.TwoWay);

            // clearLeadsButton and swapLeadsButton are both gated by IsClearLeadsBtnEnabled.
            // Renaming or splitting that property affects both buttons.
            this.clearLeadsButton = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.gyy(4711), new Action(this.ClearLeadsButtonClick), 24);
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.ImageView, ProfileToolpathPanel, bool>(this.clearLeadsButton, (Eto.Forms.ImageView m) => m.Enabled, (ProfileToolpathPanel m) => m.IsClearLeadsBtnEnabled, DualBindingMode.OneWay, false, false);
            // swapLeadsButton and the two sync buttons use the IconButton constructor with three
            // looked-up strings, while clearLeadsButton comes from CreateIconButtonTwo with one.
            // All four pass 24 as the last argument and wire a handler method of this class as
            // their action.
            this.swapLeadsButton = new WidgetFactory.IconButton(StringTable.gyy(4731), StringTable.gyy(4723), StringTable.gyy(4636), new Action(this.SwapLeadInOutButtonClick), 24);
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.ImageView, ProfileToolpathPanel, bool>(this.swapLeadsButton, (Eto.Forms.ImageView m) => m.Enabled, (ProfileToolpathPanel m) => m.IsClearLeadsBtnEnabled, DualBindingMode.OneWay, false, false);
            // syncLeadsOnButton and syncLeadsOffButton have no Enabled binding of their own, so they
            // are disabled only when the whole panel is disabled.
            this.syncLeadsOnButton = new WidgetFactory.IconButton(StringTable.gyy(4631), StringTable.gyy(4655), StringTable.gyy(4664), new Action(this.OnSyncLeadsButtonClick), 24);
            this.syncLeadsOffButton = new WidgetFactory.IconButton(StringTable.gyy(4803), StringTable.gyy(4824), StringTable.gyy(4846), new Action(this.OffSyncLeadsButtonClick), 24);
            // The outer TableLayout stacks four rows from top to bottom: the two lead groups, the
            // overlap row, the button row and an empty trailing row.
            Eto.Forms.TableLayout tableLayout = new Eto.Forms.TableLayout();
            tableLayout.Padding = 5;
            tableLayout.Spacing = new Size(5, 5);
            // rows is the same collection as tableLayout.Rows, so adding through either one keeps
            // the order of the Add calls below.
            Collection<Eto.Forms.TableRow> rows = tableLayout.Rows;
            // Each group box is wrapped in TableLayout.AutoSized so it keeps the size of its
            // content inside the horizontal stack. The lead-in group comes first, then the
            // lead-out group. Both groups reuse the same caption numbers for extend distance,
            // extend angle, arc radius, arc angle, the checkbox and ramp height, but the last row
            // uses 4952 in the lead-in group and 4966 in the lead-out group. Each caption string
            // becomes a label cell beside its control.
            Eto.Forms.StackLayout stackLayout = new Eto.Forms.StackLayout
            {
                Spacing = 5,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = Eto.Forms.VerticalAlignment.Center,
                Items =
                {
                    Eto.Forms.TableLayout.AutoSized(new Eto.Forms.GroupBox
                    {
                        Text = StringTable.gyy(4849),
                        Content = new Eto.Forms.TableLayout
                        {
                            Padding = 5,
                            Spacing = new Size(2, 2),
                            Rows =
                            {
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4745),
                                    this.leadInExtendDistanceBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4766),
                                    this.leadInExtendAngleBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4754),
                                    this.leadInArcRadBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4775),
                                    this.leadInArcAngleBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4795),
                                    this.useRampHeightCheckBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4938),
                                    this.rampHeightBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4952),
                                    this.rampAngleBox
                                })
                            }
                        }
                    }, null, false),
                    Eto.Forms.TableLayout.AutoSized(new Eto.Forms.GroupBox
                    {
                        Text = StringTable.gyy(4973),
                        Content = new Eto.Forms.TableLayout
                        {
                            Padding = 5,
                            Spacing = new Size(2, 2),
                            Rows =
                            {
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4745),
                                    this.leadOutExtendDistanceBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4766),
                                    this.leadOutExtendAngleBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4754),
                                    this.leadOutArcRadBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4775),
                                    this.leadOutArcAngleBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4795),
                                    this.useRampHeightLeadOutCheckBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4938),
                                    this.rampHeightLeadOutBox
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4966),
                                    this.rampAngleLeadOutBox
                                })
                            }
                        }
                    }, null, false)
                }
            };

            // Adding the StackLayout makes it a single-cell row holding both groups side by side.
            rows.Add(stackLayout);
            // The overlap row holds a looked-up caption, the input and a trailing null item, laid
            // out horizontally and centred vertically like the groups above.
            tableLayout.Rows.Add(new Eto.Forms.StackLayout
            {
                Spacing = 5,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = Eto.Forms.VerticalAlignment.Center,
                Items = { StringTable.gyy(4986), this.overlapDistanceBox, null }
            });
            // Buttons appear left to right in this order: clear, swap, sync on, sync off.
            // AutoSized keeps the row at the buttons' own size.
            tableLayout.Rows.Add(Eto.Forms.TableLayout.AutoSized(new Eto.Forms.StackLayout
            {
                Spacing = 5,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = Eto.Forms.VerticalAlignment.Center,
                Items = { this.clearLeadsButton, this.swapLeadsButton, this.syncLeadsOnButton, this.syncLeadsOffButton }
            }, null, false));
            // The empty last row takes any leftover height, which keeps the rows above packed at
            // the top when the section is taller than its content.
            tableLayout.Rows.Add(null);
            base.Content = tableLayout;
        }
    }
}
