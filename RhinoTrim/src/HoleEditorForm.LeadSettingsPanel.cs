using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.ObjectModel;

internal partial class HoleEditorForm : Eto.Forms.Form
{
    internal partial class LeadSettingsPanel : ScrollableSection
    {
        /// <summary>
        /// Panel for lead-in and lead-out settings. It binds every control to the
        /// ProfileToolpathPanel passed in, and that object is also the DataContext, so each binding
        /// expression below must name a property that exists on it.
        /// </summary>
        internal LeadSettingsPanel(ProfileToolpathPanel @as) : base(StringTable.gyy(4695), StringTable.gyy(4717))
        {
            this.data = @as;
            // Every BindDataContext call below resolves against this DataContext. Replacing it
            // later rebinds all the controls to the new object at once.
            base.DataContext = this.data;
            // The whole panel's Enabled state follows IsLocked through a converter. The converter
            // sits in a static cache field, so it is created on first use and shared by every
            // instance of this panel.
            Eto.Forms.BindableExtensions.BindDataContext<LeadSettingsPanel, bool>(this, (LeadSettingsPanel m) => m.Enabled, Binding.Property((ToolpathForm m) => m.IsLocked).Convert<bool>(CachedPredicates.dvg ?? (CachedPredicates.dvg = CachedPredicates.dvf.dvj), null), DualBindingMode.OneWay, false, false);
            // Width is fixed at 365. A height of -1 leaves the height to the layout.
            base.Size = new Size(365, -1);
            this.numberBox1 = WidgetFactory.CreateDecimalInput(true, false);   // leadinExtendDist 
            this.numberBox1.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadInExtendDistance, DualBindingMode.TwoWay);

            // The second flag of CreateDecimalInput is true only for the two extension-angle
            // inputs, this one and numberBox8. Every other numeric input passes false.
            this.numberBox2 = WidgetFactory.CreateDecimalInput(true, true);    // leadinExtendAngle
            this.numberBox2.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadInExtendAngle, DualBindingMode.TwoWay);

            this.numberBox3 = WidgetFactory.CreateDecimalInput(true, false);   //leadinArcRad
            this.numberBox3.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadInArcRad, DualBindingMode.TwoWay);

            this.numberBox4 = WidgetFactory.CreateDecimalInput(true, false);    // leadinArcAngle
            this.numberBox4.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadInArcAngle, DualBindingMode.TwoWay);

            this.checkBox1 = WidgetFactory.CreateCheckBox();
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.CheckBox, ProfileToolpathPanel, bool?>(this.checkBox1, (Eto.Forms.CheckBox m) => m.Checked, (ProfileToolpathPanel m) => (bool?)m.UseRampHeight, DualBindingMode.TwoWay, null, null);

            this.numberBox5 = WidgetFactory.CreateDecimalInput(true, false);
            this.numberBox5.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.RampHeight, DualBindingMode.TwoWay);
            // The ramp-height box is editable only while UseRampHeight is true. This is one-way,
            // so the checkbox drives the box and the box never writes back.
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.NumericMaskedTextBox<double>, ProfileToolpathPanel, bool>(this.numberBox5, (Eto.Forms.NumericMaskedTextBox<double> m) => m.Enabled, (ProfileToolpathPanel m) => m.UseRampHeight, DualBindingMode.OneWay, false, false);

            this.numberBox6 = WidgetFactory.CreateDecimalInput(true, false);
            this.numberBox6.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.RampAngle, DualBindingMode.TwoWay);
            // The ramp-angle box takes its Enabled state from the same UseRampHeight flag as the
            // ramp-height box, passed through another cached converter. Changing that converter
            // changes which of the two ramp inputs the checkbox unlocks.
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.NumericMaskedTextBox<double>, bool>(this.numberBox6, (Eto.Forms.NumericMaskedTextBox<double> m) => m.Enabled, Binding.Property((ProfileToolpathPanel m) => m.UseRampHeight).Convert<bool>(CachedPredicates.dvh ?? (CachedPredicates.dvh = CachedPredicates.dvf.dvk), null), DualBindingMode.TwoWay, false, false);

            this.numberBox7 = WidgetFactory.CreateDecimalInput(true, false);   // leadOutExtendDist
            this.numberBox7.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadOutExtendDistance, DualBindingMode.TwoWay);
            this.numberBox8 = WidgetFactory.CreateDecimalInput(true, true);    // leadOutExtendAngle
            this.numberBox8.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadOutExtendAngle, DualBindingMode.TwoWay);
            this.numberBox9 = WidgetFactory.CreateDecimalInput(true, false);    // leadOutArcRad
            this.numberBox9.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadOutArcRad, DualBindingMode.TwoWay);
            this.numberBox10 = WidgetFactory.CreateDecimalInput(true, false);    // leadOutArcAngle
            this.numberBox10.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.LeadOutArcAngle, DualBindingMode.TwoWay);
            this.checkBox2 = WidgetFactory.CreateCheckBox();
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.CheckBox, ProfileToolpathPanel, bool?>(this.checkBox2, (Eto.Forms.CheckBox m) => m.Checked, (ProfileToolpathPanel m) => (bool?)m.UseRampHeightLeadOut, DualBindingMode.TwoWay, null, null);
            this.numberBox11 = WidgetFactory.CreateDecimalInput(true, false);
            this.numberBox11.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.RampHeightLeadOut, DualBindingMode.TwoWay);
            // Lead-out mirrors the lead-in pairing. numberBox11 follows UseRampHeightLeadOut
            // directly.
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.NumericMaskedTextBox<double>, ProfileToolpathPanel, bool>(this.numberBox11, (Eto.Forms.NumericMaskedTextBox<double> m) => m.Enabled, (ProfileToolpathPanel m) => m.UseRampHeightLeadOut, DualBindingMode.OneWay, false, false);
            this.numberBox12 = WidgetFactory.CreateDecimalInput(true, false);
            this.numberBox12.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.RampAngleLeadOut, DualBindingMode.TwoWay);
            // numberBox12 follows UseRampHeightLeadOut through the cached converter in dvi. It
            // must stay tied to the same flag as numberBox11 so the lead-out checkbox controls
            // both ramp inputs.
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.NumericMaskedTextBox<double>, bool>(this.numberBox12, (Eto.Forms.NumericMaskedTextBox<double> m) => m.Enabled, Binding.Property((ProfileToolpathPanel m) => m.UseRampHeightLeadOut).Convert<bool>(CachedPredicates.dvi ?? (CachedPredicates.dvi = CachedPredicates.dvf.dvl), null), DualBindingMode.TwoWay, false, false);
            this.numberBox13 = WidgetFactory.CreateDecimalInput(true, false);    // overlapDistance
            this.numberBox13.ValueBinding.BindDataContext((ProfileToolpathPanel m) => m.OverlapDistance, DualBindingMode.TwoWay);

            // imageView2 and imageView1 are both gated by IsClearLeadsBtnEnabled. Renaming or
            // splitting that property affects both buttons.
            this.imageView2 = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.gyy(4711), new Action(this.ClearLeadsButtonClick), 24);
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.ImageView, ProfileToolpathPanel, bool>(this.imageView2, (Eto.Forms.ImageView m) => m.Enabled, (ProfileToolpathPanel m) => m.IsClearLeadsBtnEnabled, DualBindingMode.OneWay, false, false);
            this.imageView1 = new WidgetFactory.IconButton(StringTable.gyy(4731), StringTable.gyy(4723), StringTable.gyy(4636), new Action(this.SwapLeadInOutButtonClick), 24);
            Eto.Forms.BindableExtensions.BindDataContext<Eto.Forms.ImageView, ProfileToolpathPanel, bool>(this.imageView1, (Eto.Forms.ImageView m) => m.Enabled, (ProfileToolpathPanel m) => m.IsClearLeadsBtnEnabled, DualBindingMode.OneWay, false, false);
            // imageView3 and imageView4 have no Enabled binding of their own, so they are disabled
            // only when the whole panel is disabled.
            this.imageView3 = new WidgetFactory.IconButton(StringTable.gyy(4631), StringTable.gyy(4655), StringTable.gyy(4664), new Action(this.OnSyncLeadsButtonClick), 24);
            this.imageView4 = new WidgetFactory.IconButton(StringTable.gyy(4803), StringTable.gyy(4824), StringTable.gyy(4846), new Action(this.OffSyncLeadsButtonClick), 24);
            Eto.Forms.TableLayout tableLayout = new Eto.Forms.TableLayout();
            tableLayout.Padding = 5;
            tableLayout.Spacing = new Size(5, 5);
            // rows is the same collection as tableLayout.Rows, so the Add calls through either
            // name append to one list in order.
            Collection<Eto.Forms.TableRow> rows = tableLayout.Rows;
            // The lead-in and lead-out group boxes sit side by side. Their rows use the same
            // labels in the same order, so a row added to one group should be added to the other
            // to keep them aligned.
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
                                    this.numberBox1
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4766),
                                    this.numberBox2
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4754),
                                    this.numberBox3
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4775),
                                    this.numberBox4
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4795),
                                    this.checkBox1
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4938),
                                    this.numberBox5
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4952),
                                    this.numberBox6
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
                                    this.numberBox7
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4766),
                                    this.numberBox8
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4754),
                                    this.numberBox9
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4775),
                                    this.numberBox10
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4795),
                                    this.checkBox2
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4938),
                                    this.numberBox11
                                }),
                                new Eto.Forms.TableRow(new Eto.Forms.TableCell[]
                                {
                                    StringTable.gyy(4966),
                                    this.numberBox12
                                })
                            }
                        }
                    }, null, false)
                }
            };

            rows.Add(stackLayout);
            // The overlap distance row is the only setting outside the two groups, and it applies
            // to both leads.
            tableLayout.Rows.Add(new Eto.Forms.StackLayout
            {
                Spacing = 5,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = Eto.Forms.VerticalAlignment.Center,
                Items = { StringTable.gyy(4986), this.numberBox13, null }
            });
            // The button row is auto-sized so the icon buttons keep their natural size instead of
            // stretching across the table.
            tableLayout.Rows.Add(Eto.Forms.TableLayout.AutoSized(new Eto.Forms.StackLayout
            {
                Spacing = 5,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = Eto.Forms.VerticalAlignment.Center,
                Items = { this.imageView2, this.imageView1, this.imageView3, this.imageView4 }
            }, null, false));
            // A null row in an Eto TableLayout takes up the leftover height, which keeps the rows
            // above it packed at the top when the section grows.
            tableLayout.Rows.Add(null);
            base.Content = tableLayout;
        }
    }
}
