/*
 * Builds a scrollable settings page that edits one shared RenderSettings object through two-way
 * Eto data bindings. The constructor first makes that object the data context. It then creates,
 * for each gizmo group, a color picker plus decimal boxes and an integer stepper, and binds each
 * control to one settings property. Finally it lays the controls out as six auto-sized group boxes
 * stacked in one table. Typed edits flow back through the bindings into the same RenderSettings
 * instance the caller passed in. Stepper clicks take a second path: each Step handler adds or
 * subtracts one directly on that instance.
 */
using Eto.Drawing;
using Eto.Forms;
using Color = Eto.Drawing.Color;

/// <summary>
/// Keeps no values of its own beyond the controls and the settings reference; every edited value
/// lives in RenderSettings, so another reader of that object sees changes made here.
/// </summary>
internal class GizmoSettingsPanel : ScrollableSection
{
    /// <summary>
    /// The same instance used as DataContext. The Step handlers write through this reference rather
    /// than through a binding, so both paths change one object.
    /// </summary>
    private RenderSettings settings;

    /// <summary>
    /// Tool axis controls; each field is created and bound once in the constructor and kept so the
    /// layout at the end of the constructor can place it.
    /// </summary>
    private ColorPicker toolAxisColorPicker;
    private NumericMaskedTextBox<double> toolAxisArrowLengthBox;
    private NumericMaskedTextBox<double> toolAxisArrowSizeBox;
    private NumericMaskedTextStepper<int> toolAxisArrowThicknessStepper;

    private ColorPicker orientationAxisColorPicker;
    private NumericMaskedTextBox<double> orientationAxisArrowLengthBox;
    private NumericMaskedTextBox<double> orientationAxisArrowSizeBox;
    private NumericMaskedTextStepper<int> orientationAxisArrowThicknessStepper;

    private ColorPicker curveSideColorPicker;
    private NumericMaskedTextBox<double> curveSideArrowLengthBox;
    private NumericMaskedTextBox<double> curveSideArrowSizeBox;
    private NumericMaskedTextStepper<int> curveSideArrowThicknessStepper;

    private ColorPicker curveDirectionColorPicker;
    private NumericMaskedTextBox<double> curveDirectionArrowLengthBox;
    private NumericMaskedTextBox<double> curveDirectionArrowSizeBox;
    private NumericMaskedTextStepper<int> curveDirectionArrowThicknessStepper;

    /// <summary>
    /// The reference frame group has one color picker per axis but shares one length, one size and
    /// one thickness setting among all three axes.
    /// </summary>
    private ColorPicker rFrameXAxisColorPicker;
    private ColorPicker rFrameYAxisColorPicker;
    private ColorPicker rFrameZAxisColorPicker;
    private NumericMaskedTextBox<double> rFrameAxisArrowLengthBox;
    private NumericMaskedTextBox<double> rFrameAxisArrowSizeBox;
    private NumericMaskedTextStepper<int> rFrameAxisArrowThicknessStepper;

    /// <summary>
    /// The preview group has only a color and a thickness, with no length or size boxes.
    /// </summary>
    private ColorPicker curvePreviewColorPicker;
    private NumericMaskedTextStepper<int> curvePreviewThicknessStepper;

    /// <summary>
    /// Every control must be bound before Content is assigned at the end, because the layout only
    /// places controls that already exist in these fields.
    /// </summary>
    internal GizmoSettingsPanel(RenderSettings renderSettings) : base("视图样式设置", null)
    {
        this.settings = renderSettings;
        // BindDataContext bindings resolve against this context, and the child controls inherit it
        // once they are placed into Content below. As a result, every binding in this constructor
        // reads and writes renderSettings.
        base.DataContext = this.settings;

        #region 第二个GroupBox的控件

        this.toolAxisColorPicker = new ColorPicker(); // 颜色选择器
        // RenderSettings stores System.Drawing colors while the Eto picker works in Eto colors, so
        // the binding converts both ways. Going out it uses Rhino's ToEto; coming back it
        // round-trips through a 32-bit ARGB integer, which keeps alpha. For example, opaque red
        // 0xFFFF0000 returns as the same value.
        this.toolAxisColorPicker.ValueBinding.BindDataContext(
            Binding.Property((RenderSettings s) => s.ToolAxisColor).Convert<Color>(
                (System.Drawing.Color c) => Rhino.UI.EtoExtensions.ToEto(c),
                (Color c) => System.Drawing.Color.FromArgb(c.ToArgb())),
            DualBindingMode.TwoWay);

        // TwoWay: a value typed into the box is written to ToolAxisArrowLength, and the box shows
        // that property's value when bound.
        this.toolAxisArrowLengthBox = WidgetFactory.CreateDecimalInput(true, false);
        this.toolAxisArrowLengthBox.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.ToolAxisArrowLength, DualBindingMode.TwoWay);
        this.toolAxisArrowSizeBox = WidgetFactory.CreateDecimalInput(true, false);
        this.toolAxisArrowSizeBox.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.ToolAxisArrowSize, DualBindingMode.TwoWay);
        // The stepper's text is bound like the boxes, but its arrow buttons do not go through the
        // binding.
        this.toolAxisArrowThicknessStepper = WidgetFactory.CreateIntegerStepper();
        this.toolAxisArrowThicknessStepper.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.ToolAxisArrowThickness, DualBindingMode.TwoWay);
        // Each arrow click raises Step, and the handler changes the settings property by one
        // directly.
        this.toolAxisArrowThicknessStepper.Step += this.OnToolAxisArrowThicknessStep;

        #endregion

        #region 第三个GroupBox的控件

        // Same pattern as the tool axis group: a converted color binding, two decimal boxes and
        // one stepper with its own Step handler.
        this.orientationAxisColorPicker = new ColorPicker();
        this.orientationAxisColorPicker.ValueBinding.BindDataContext(
            Binding.Property((RenderSettings s) => s.OrientationAxisColor).Convert<Color>(
                (System.Drawing.Color c) => Rhino.UI.EtoExtensions.ToEto(c),
                (Color c) => System.Drawing.Color.FromArgb(c.ToArgb())),
            DualBindingMode.TwoWay);

        this.orientationAxisArrowLengthBox = WidgetFactory.CreateDecimalInput(true, false);
        this.orientationAxisArrowLengthBox.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.OrientationAxisArrowLength, DualBindingMode.TwoWay);
        this.orientationAxisArrowSizeBox = WidgetFactory.CreateDecimalInput(true, false);
        this.orientationAxisArrowSizeBox.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.OrientationAxisArrowSize, DualBindingMode.TwoWay);
        this.orientationAxisArrowThicknessStepper = WidgetFactory.CreateIntegerStepper();
        this.orientationAxisArrowThicknessStepper.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.OrientationAxisArrowThickness,
            DualBindingMode.TwoWay);
        // Each stepper gets its own handler because each handler targets a different settings
        // property.
        this.orientationAxisArrowThicknessStepper.Step += this.OnOrientationAxisArrowThicknessStep;

        #endregion

        #region 第四个GroupBox的控件

        // Curve side arrows follow the same control set and binding pattern, bound to the
        // CurveSideArrow properties.
        this.curveSideColorPicker = new ColorPicker();
        this.curveSideColorPicker.ValueBinding.BindDataContext(
            Binding.Property((RenderSettings s) => s.CurveSideArrowColor).Convert<Color>(
                (System.Drawing.Color c) => Rhino.UI.EtoExtensions.ToEto(c),
                (Color c) => System.Drawing.Color.FromArgb(c.ToArgb())),
            DualBindingMode.TwoWay);

        this.curveSideArrowLengthBox = WidgetFactory.CreateDecimalInput(true, false);
        this.curveSideArrowLengthBox.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.CurveSideArrowLength, DualBindingMode.TwoWay);
        this.curveSideArrowSizeBox = WidgetFactory.CreateDecimalInput(true, false);
        this.curveSideArrowSizeBox.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.CurveSideArrowSize, DualBindingMode.TwoWay);
        this.curveSideArrowThicknessStepper = WidgetFactory.CreateIntegerStepper();
        this.curveSideArrowThicknessStepper.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.CurveSideArrowThickness, DualBindingMode.TwoWay);
        // Unsubscribing is not done anywhere here; the panel and its steppers share a lifetime, so
        // the handler stays attached as long as the stepper exists.
        this.curveSideArrowThicknessStepper.Step += this.OnCurveSideArrowThicknessStep;

        #endregion

        #region 第五个GroupBox的控件

        // Curve direction arrows follow the same pattern, bound to the CurveDirectionArrow
        // properties.
        this.curveDirectionColorPicker = new ColorPicker();
        this.curveDirectionColorPicker.ValueBinding.BindDataContext(
            Binding.Property((RenderSettings s) => s.CurveDirectionArrowColor).Convert<Color>(
                (System.Drawing.Color c) => Rhino.UI.EtoExtensions.ToEto(c),
                (Color c) => System.Drawing.Color.FromArgb(c.ToArgb())),
            DualBindingMode.TwoWay);
        this.curveDirectionArrowLengthBox = WidgetFactory.CreateDecimalInput(true, false);
        this.curveDirectionArrowLengthBox.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.CurveDirectionArrowLength, DualBindingMode.TwoWay);
        this.curveDirectionArrowSizeBox = WidgetFactory.CreateDecimalInput(true, false);
        this.curveDirectionArrowSizeBox.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.CurveDirectionArrowSize, DualBindingMode.TwoWay);
        this.curveDirectionArrowThicknessStepper = WidgetFactory.CreateIntegerStepper();
        this.curveDirectionArrowThicknessStepper.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.CurveDirectionArrowThickness, DualBindingMode.TwoWay);
        this.curveDirectionArrowThicknessStepper.Step += this.OnCurveDirectionArrowThicknessStep;

        #endregion

        #region 第一个GroupBox的控件

        // Built after the other groups but placed first in the layout. Only the Rows order in
        // Content decides where a control appears; the order of creation here does not.
        this.rFrameXAxisColorPicker = new ColorPicker();
        this.rFrameXAxisColorPicker.ValueBinding.BindDataContext(
            Binding.Property((RenderSettings s) => s.RFrameXAxisColor).Convert<Color>(
                (System.Drawing.Color c) => Rhino.UI.EtoExtensions.ToEto(c),
                (Color c) => System.Drawing.Color.FromArgb(c.ToArgb())),
            DualBindingMode.TwoWay);

        this.rFrameYAxisColorPicker = new ColorPicker();
        this.rFrameYAxisColorPicker.ValueBinding.BindDataContext(
            Binding.Property((RenderSettings s) => s.RFrameYAxisColor).Convert<Color>(
                (System.Drawing.Color c) => Rhino.UI.EtoExtensions.ToEto(c),
                (Color c) => System.Drawing.Color.FromArgb(c.ToArgb())),
            DualBindingMode.TwoWay);

        this.rFrameZAxisColorPicker = new ColorPicker();
        // Each axis color uses the same conversion pair, so alpha survives the round trip for X, Y
        // and Z alike.
        this.rFrameZAxisColorPicker.ValueBinding.BindDataContext(
            Binding.Property((RenderSettings s) => s.RFrameZAxisColor).Convert<Color>(
                (System.Drawing.Color c) => Rhino.UI.EtoExtensions.ToEto(c),
                (Color c) => System.Drawing.Color.FromArgb(c.ToArgb())),
            DualBindingMode.TwoWay);

        // One length, size and thickness value is shared by all three frame axes.
        this.rFrameAxisArrowLengthBox = WidgetFactory.CreateDecimalInput(true, false);
        this.rFrameAxisArrowLengthBox.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.RFrameAxisArrowLength, DualBindingMode.TwoWay);
        this.rFrameAxisArrowSizeBox = WidgetFactory.CreateDecimalInput(true, false);
        this.rFrameAxisArrowSizeBox.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.RFrameAxisArrowSize, DualBindingMode.TwoWay);
        this.rFrameAxisArrowThicknessStepper = WidgetFactory.CreateIntegerStepper();
        this.rFrameAxisArrowThicknessStepper.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.RFrameAxisArrowThickness, DualBindingMode.TwoWay);
        this.rFrameAxisArrowThicknessStepper.Step += this.OnRFrameAxisArrowThicknessStep;

        #endregion

        #region 第六个GroupBox的控件

        // The preview color uses the same conversion as the arrow colors.
        this.curvePreviewColorPicker = new ColorPicker();
        this.curvePreviewColorPicker.ValueBinding.BindDataContext(
            Binding.Property((RenderSettings s) => s.CurvePreviewColor).Convert<Color>(
                (System.Drawing.Color c) => Rhino.UI.EtoExtensions.ToEto(c),
                (Color c) => System.Drawing.Color.FromArgb(c.ToArgb())),
            DualBindingMode.TwoWay);

        // The only numeric setting in this group; its stepper uses the same plus-or-minus-one
        // handler pattern as the arrow steppers.
        this.curvePreviewThicknessStepper = WidgetFactory.CreateIntegerStepper();
        this.curvePreviewThicknessStepper.ValueBinding.BindDataContext<RenderSettings>((RenderSettings s) => s.CurvePreviewThickness, DualBindingMode.TwoWay);
        this.curvePreviewThicknessStepper.Step += this.OnCurvePreviewThicknessStep;

        #endregion

        // Each group box is wrapped in TableLayout.AutoSized with no extra padding and centering
        // off, so it keeps its natural size instead of stretching. The boxes appear top to bottom
        // in the order listed here.
        base.Content = (Control)new TableLayout
        {
            // Outer padding and spacing apply between the group boxes; each box sets its own inner
            // padding and spacing below.
            Padding = (Padding)10,
            Spacing = new Size(5, 5),
            Rows =
            {
                (TableRow)TableLayout.AutoSized((Control)new GroupBox
                {
                    // First box on screen; it holds the reference frame controls created near the
                    // end of the constructor.
                    Text = "工具坐标系",
                    Padding = (Padding)5,
                    Content = (Control)new TableLayout
                    {
                        // Each row pairs a text label cell, converted implicitly from a string,
                        // with one bound control; the label is not tied to the binding, so moving
                        // a control between rows changes only what the user sees next to it.
                        Spacing = new Size(2, 2),
                        Rows =
                        {
                            new TableRow((TableCell)"坐标轴色彩", (Control)this.rFrameXAxisColorPicker),
                            new TableRow((TableCell)"小箭头色彩", (Control)this.rFrameYAxisColorPicker),
                            new TableRow((TableCell)"小箭头颜色", (Control)this.rFrameZAxisColorPicker),
                            new TableRow((TableCell)"小箭头长度", (Control)this.rFrameAxisArrowLengthBox),
                            new TableRow((TableCell)"小箭头粗细", (Control)this.rFrameAxisArrowSizeBox),
                            new TableRow((TableCell)"小箭头数量", (Control)this.rFrameAxisArrowThicknessStepper)
                        }
                    }
                }, new Padding?(), false),

                (TableRow)TableLayout.AutoSized((Control)new GroupBox
                {
                    // Holds the tool axis controls.
                    Text = "修剪面方向",
                    Padding = (Padding)5,
                    Content = (Control)new TableLayout
                    {
                        Spacing = new Size(2, 2),
                        Rows =
                        {
                            new TableRow((TableCell)"坐标轴颜色", (Control)this.toolAxisColorPicker),
                            new TableRow((TableCell)"箭头长度", (Control)this.toolAxisArrowLengthBox),
                            new TableRow((TableCell)"箭头粗细", (Control)this.toolAxisArrowSizeBox),
                            new TableRow((TableCell)"箭头数量", (Control)this.toolAxisArrowThicknessStepper)
                        }
                    }
                }, new Padding?(), false),

                (TableRow)TableLayout.AutoSized((Control)new GroupBox
                {
                    // Holds the orientation axis controls, laid out in the same four rows as the
                    // previous box.
                    Text = "修剪面方向2",
                    Padding = (Padding)5,
                    Content = (Control)new TableLayout
                    {
                        Spacing = new Size(2, 2),
                        Rows =
                        {
                            new TableRow((TableCell)"坐标轴颜色", (Control)this.orientationAxisColorPicker),
                            new TableRow((TableCell)"箭头长度", (Control)this.orientationAxisArrowLengthBox),
                            new TableRow((TableCell)"箭头粗细", (Control)this.orientationAxisArrowSizeBox),
                            new TableRow((TableCell)"箭头数量", (Control)this.orientationAxisArrowThicknessStepper)
                        }
                    }
                }, new Padding?(), false),

                (TableRow)TableLayout.AutoSized((Control)new GroupBox
                {
                    // Holds the curve side controls.
                    Text = "轮廓侧面方向",
                    Padding = (Padding)5,
                    Content = (Control)new TableLayout
                    {
                        Spacing = new Size(2, 2),
                        Rows =
                        {
                            new TableRow((TableCell)"坐标轴颜色", (Control)this.curveSideColorPicker),
                            new TableRow((TableCell)"箭头长度", (Control)this.curveSideArrowLengthBox),
                            new TableRow((TableCell)"箭头粗细", (Control)this.curveSideArrowSizeBox),
                            new TableRow((TableCell)"箭头数量", (Control)this.curveSideArrowThicknessStepper)
                        }
                    }
                }, new Padding?(), false),

                (TableRow)TableLayout.AutoSized((Control)new GroupBox
                {
                    // Holds the curve direction controls.
                    Text = "轮廓回路方向",
                    Padding = (Padding)5,
                    Content = (Control)new TableLayout
                    {
                        Spacing = new Size(2, 2),
                        Rows =
                        {
                            new TableRow((TableCell)"坐标轴颜色", (Control)this.curveDirectionColorPicker),
                            new TableRow((TableCell)"箭头长度", (Control)this.curveDirectionArrowLengthBox),
                            new TableRow((TableCell)"箭头粗细", (Control)this.curveDirectionArrowSizeBox),
                            new TableRow((TableCell)"箭头数量", (Control)this.curveDirectionArrowThicknessStepper)
                        }
                    }
                }, new Padding?(), false),

                (TableRow)TableLayout.AutoSized((Control)new GroupBox
                {
                    // Last box; it holds only the two preview controls.
                    Text = "刀轨预览",
                    Padding = (Padding)5,
                    Content = (Control)new TableLayout
                    {
                        Spacing = new Size(2, 2),
                        Rows =
                        {
                            new TableRow((TableCell)"预览铣刀色彩", (Control)this.curvePreviewColorPicker),
                            new TableRow((TableCell)"显示粗细", (Control)this.curvePreviewThicknessStepper)
                        }
                    }
                }, new Padding?(), false)
            }
        };
    }

    /// <summary>
    /// Runs on each arrow click of the tool axis stepper.
    /// </summary>
    private void OnToolAxisArrowThicknessStep(object sender, StepperEventArgs e)
    {
        // Up adds one and any other direction subtracts one. The handler applies no bounds itself:
        // starting at 1, two Down clicks give 0 and then -1 unless the RenderSettings setter
        // limits the value.
        this.settings.ToolAxisArrowThickness += e.Direction == StepperDirection.Up ? 1 : -1;
    }

    /// <summary>
    /// Same plus-or-minus-one rule for the orientation axis thickness.
    /// </summary>
    private void OnOrientationAxisArrowThicknessStep(object sender, StepperEventArgs e)
    {
        // The write goes straight to the settings object; the stepper's text updates only if the
        // binding picks up the new property value.
        this.settings.OrientationAxisArrowThickness += e.Direction == StepperDirection.Up ? 1 : -1;
    }

    /// <summary>
    /// Same rule for the curve side arrow thickness.
    /// </summary>
    private void OnCurveSideArrowThicknessStep(object sender, StepperEventArgs e)
    {
        this.settings.CurveSideArrowThickness += e.Direction == StepperDirection.Up ? 1 : -1;
    }

    /// <summary>
    /// Same rule for the curve direction arrow thickness.
    /// </summary>
    private void OnCurveDirectionArrowThicknessStep(object sender, StepperEventArgs e)
    {
        this.settings.CurveDirectionArrowThickness += e.Direction == StepperDirection.Up ? 1 : -1;
    }

    /// <summary>
    /// Same rule for the single thickness shared by all three reference frame axes.
    /// </summary>
    private void OnRFrameAxisArrowThicknessStep(object sender, StepperEventArgs e)
    {
        // A single click changes the thickness of the X, Y and Z frame arrows together, since they
        // share this one property.
        this.settings.RFrameAxisArrowThickness += e.Direction == StepperDirection.Up ? 1 : -1;
    }

    /// <summary>
    /// Same rule for the preview thickness.
    /// </summary>
    private void OnCurvePreviewThicknessStep(object sender, StepperEventArgs e)
    {
        // Values are plain ints, so repeated Down clicks keep decreasing with no floor in this
        // handler.
        this.settings.CurvePreviewThickness += e.Direction == StepperDirection.Up ? 1 : -1;
    }
}
