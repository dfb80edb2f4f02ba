using Rhino.UI;

internal class ToolColorPanel : ScrollableSection {
    private RenderSettings settings;
    private Eto.Forms.ColorPicker cutColorPicker;
    private Eto.Forms.ColorPicker plungeColorPicker;
    private Eto.Forms.ColorPicker leadInColorPicker;
    private Eto.Forms.ColorPicker leadOutColorPicker;
    private Eto.Forms.ColorPicker transferColorPicker;
    private Eto.Forms.ColorPicker linkColorPicker;
    private Eto.Forms.ColorPicker drillColorPicker;
    private Eto.Forms.ColorPicker drillPointColorPicker;
    private Eto.Forms.ColorPicker cutterColorPicker;
    private Eto.Forms.ColorPicker shankColorPicker;
    private Eto.Forms.ColorPicker holderColorPicker;
    private Eto.Forms.ColorPicker machineColorPicker;
    private Eto.Forms.ColorPicker collisionColorPicker;
    private Eto.Forms.ColorPicker reconfigureColorPicker;
    private Eto.Forms.ColorPicker holeColorPicker;
    private Eto.Forms.ColorPicker holePointColorPicker;
    private Eto.Forms.ColorPicker transformPreviewColorPicker;

    internal ToolColorPanel( RenderSettings renderSettings )
		: base ( StringTable.gyy(60509), null )
    {
        this.settings = renderSettings;
        this.DataContext = this.settings;
        this.cutColorPicker = new Eto.Forms.ColorPicker();
        this.cutColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.CutColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.plungeColorPicker = new Eto.Forms.ColorPicker();
        this.plungeColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.PlungeColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.leadInColorPicker = new Eto.Forms.ColorPicker();
        this.leadInColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.LeadInColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.leadOutColorPicker = new Eto.Forms.ColorPicker();
        this.leadOutColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.LeadOutColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.transferColorPicker = new Eto.Forms.ColorPicker();
        this.transferColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.TransferColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.linkColorPicker = new Eto.Forms.ColorPicker();
        this.linkColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.LinkColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.drillColorPicker = new Eto.Forms.ColorPicker();
        this.drillColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.DrillColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.drillPointColorPicker = new Eto.Forms.ColorPicker();
        this.drillPointColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.DrillPointColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.cutterColorPicker = new Eto.Forms.ColorPicker();
        this.cutterColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.CutterColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.shankColorPicker = new Eto.Forms.ColorPicker();
        this.shankColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.ShankColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.holderColorPicker = new Eto.Forms.ColorPicker();
        this.holderColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.HolderColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.machineColorPicker = new Eto.Forms.ColorPicker();
        this.machineColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.MachineColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.collisionColorPicker = new Eto.Forms.ColorPicker();
        this.collisionColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.CollisionColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.reconfigureColorPicker = new Eto.Forms.ColorPicker();
        this.reconfigureColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.ReconfigureColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.holeColorPicker = new Eto.Forms.ColorPicker();
        this.holeColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.HoleColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.holePointColorPicker = new Eto.Forms.ColorPicker();
        this.holePointColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.HolePointColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        this.transformPreviewColorPicker = new Eto.Forms.ColorPicker();
        this.transformPreviewColorPicker.ValueBinding.BindDataContext(Eto.Forms.Binding.Property<RenderSettings, System.Drawing.Color>(s => s.TransformPreviewColor).Convert(c => c.ToEto(), c => System.Drawing.Color.FromArgb(c.ToArgb())));
        var tt = new Eto.Forms.TableLayout { Padding = new Eto.Drawing.Padding(10), Spacing = new Eto.Drawing.Size(5, 5) };
        tt.Rows.Add( // group
            Eto.Forms.TableLayout.AutoSized(new Eto.Forms.GroupBox { Text = StringTable.gyy(60502), Padding = new Eto.Drawing.Padding(5), Content =
                new Eto.Forms.TableLayout { Spacing = new Eto.Drawing.Size(5, 5), Rows = {
                        // label ↝ horizontal control

                        new Eto.Forms.TableRow(
                            StringTable.gyy(60518), this.cutColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60540), this.plungeColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60533), this.leadInColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60430), this.leadOutColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60416), this.transferColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60443), this.linkColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60434), this.drillColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60458), this.drillPointColorPicker
                        )
                } }
            })
        );
        tt.Rows.Add( // group
            Eto.Forms.TableLayout.AutoSized(new Eto.Forms.GroupBox { Text = StringTable.gyy(60473), Padding = new Eto.Drawing.Padding(5), Content =
                new Eto.Forms.TableLayout { Spacing = new Eto.Drawing.Size(5, 5), Rows = {
                        // label ↝ horizontal control

                        new Eto.Forms.TableRow(
                            StringTable.gyy(60613), this.cutterColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60638), this.shankColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60630), this.holderColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60655), this.machineColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60641), this.collisionColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60661), this.reconfigureColorPicker
                        )
                } }
            })
        );
        tt.Rows.Add( // group
            Eto.Forms.TableLayout.AutoSized(new Eto.Forms.GroupBox { Text = StringTable.gyy(60555), Padding = new Eto.Drawing.Padding(5), Content =
                new Eto.Forms.TableLayout { Spacing = new Eto.Drawing.Size(5, 5), Rows = {
                        // label ↝ horizontal control

                        new Eto.Forms.TableRow(
                            StringTable.gyy(60575), this.holeColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60566), this.holePointColorPicker
                        ),
                        new Eto.Forms.TableRow(
                            StringTable.gyy(60587), this.transformPreviewColorPicker
                        )
                } }
            })
        );
        this.Content = tt;
    }
}
