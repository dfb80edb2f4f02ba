/*
 * Builds a fixed-size Eto form for editing a coordinate frame held by a FrameEditor, which is the
 * form's DataContext and the only state the controls share. The name, the origin coordinates and
 * the Save button's enabled state are bound to editor properties. The three axis vectors are shown
 * read-only, one component per box. Every button click calls one editor method, and any change the
 * editor makes flows back into the boxes through the bindings. The whole form is disabled while
 * the editor reports IsBusy, and closing the window hands control back to the editor.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Geometry;

internal class CoordinateFrameDialog : Form
{
	/// <summary>
	/// The one source of state for the dialog: every binding resolves against it and every click
	/// calls into it, so the form holds no frame values of its own.
	/// </summary>
	private FrameEditor editor;

	/// <summary>
	/// Both widths are set to 45 in the constructor; buttonWidth sizes only the Save button, and
	/// axisBoxWidth sizes all nine axis component boxes.
	/// </summary>
	private int buttonWidth;

	private int axisBoxWidth;

	private TextBox nameBox;

	private Button saveButton;

	private NumericMaskedTextBox<double> originXBox;

	private NumericMaskedTextBox<double> originYBox;

	private NumericMaskedTextBox<double> originZBox;

	private ImageView pickOriginButton;

	private TextBox xAxisXBox;

	private TextBox xAxisYBox;

	private TextBox xAxisZBox;

	private ImageView rotateXButton;

	private ImageView rotateXAngleButton;

	private TextBox yAxisXBox;

	private TextBox yAxisYBox;

	private TextBox yAxisZBox;

	private ImageView rotateYButton;

	private ImageView rotateYAngleButton;

	private TextBox zAxisXBox;

	private TextBox zAxisYBox;

	private TextBox zAxisZBox;

	private ImageView rotateZButton;

	private ImageView rotateZAngleButton;

	private Button alignToLineButton;

	private Button alignToCurveStartButton;

	private Button alignToCurvePointButton;

	private Button alignToSurfacePointButton;

	internal CoordinateFrameDialog(FrameEditor frameEditor)
	{
		buttonWidth = 45;
		axisBoxWidth = 45;
		base.Title = StringTable.gyy(2896);
		editor = frameEditor;
		base.Resizable = false;
		base.Maximizable = false;
		// The DataContext must be set before the BindDataContext calls below, because those
		// bindings resolve against it; child controls pick it up once they are placed in Content.
		base.DataContext = editor;
		// The editor's Closing handler gets the event while the window is still open, and
		// ConfirmAndClose runs only after Closed, so the editor both sees the close request and
		// finishes up after it.
		base.Closing += editor.OnWindowClosing;
		base.Closed += delegate
		{
			editor.ConfirmAndClose();
		};
		// One-way inverse binding: when IsBusy becomes true, Enabled becomes false, which blocks
		// input across the form; when IsBusy returns to false, the form is enabled again.
		this.BindDataContext<CoordinateFrameDialog, bool>((CoordinateFrameDialog dialog) => dialog.Enabled, Binding.Property((FrameEditor context) => context.IsBusy).Convert((bool busy) => !busy), DualBindingMode.OneWay, false, false);
		nameBox = WidgetFactory.CreateWideTextBox();
		// Two-way binding, so typed text updates Name and any change the editor makes to Name is
		// shown here.
		nameBox.TextBinding.BindDataContext<FrameEditor>((FrameEditor context) => context.Name, DualBindingMode.TwoWay);
		saveButton = WidgetFactory.CreateButton(StringTable.gyy(2912), buttonWidth, 24);
		// Save is enabled only while IsSaveButtonEnabled is true; the dialog never sets Enabled on
		// it directly.
		saveButton.BindDataContext<Button, FrameEditor, bool>((Button button) => button.Enabled, (FrameEditor context) => context.IsSaveButtonEnabled, DualBindingMode.OneWay, false, false);
		saveButton.Click += delegate
		{
			editor.ApplyChanges();
		};
		// Each origin box is bound two-way to one coordinate, so typing a value updates the editor
		// and moving the origin in the editor, for example through PickOrigin, refreshes the box.
		originXBox = WidgetFactory.CreateDecimalInput(75, 24, true, true);
		originXBox.ValueBinding.BindDataContext<FrameEditor>((FrameEditor context) => context.OriginX, DualBindingMode.TwoWay);
		originYBox = WidgetFactory.CreateDecimalInput(75, 24, true, true);
		originYBox.ValueBinding.BindDataContext<FrameEditor>((FrameEditor context) => context.OriginY, DualBindingMode.TwoWay);
		originZBox = WidgetFactory.CreateDecimalInput(75, 24, true, true);
		originZBox.ValueBinding.BindDataContext<FrameEditor>((FrameEditor context) => context.OriginZ, DualBindingMode.TwoWay);
		pickOriginButton = WidgetFactory.IconButton.CreateIconButtonSeven(StringTable.gyy(2943), delegate
		{
			editor.PickOrigin();
		}, 24);
		// Axis boxes are read-only, so the axes cannot be typed in; they change only through the
		// rotate and align calls. Index 0, 1 and 2 pick the X, Y and Z components of the Vector3d,
		// and each component is formatted with a format string taken from StringTable.
		xAxisXBox = WidgetFactory.CreateReadOnlyTextBox(axisBoxWidth, 24);
		xAxisXBox.TextBinding.BindDataContext(Binding.Property((FrameEditor context) => context.XAxis).Convert((Vector3d axis) => axis[0].ToString(StringTable.gyy(2159))), DualBindingMode.OneWay);
		xAxisYBox = WidgetFactory.CreateReadOnlyTextBox(axisBoxWidth, 24);
		xAxisYBox.TextBinding.BindDataContext(Binding.Property((FrameEditor context) => context.XAxis).Convert((Vector3d axis) => axis[1].ToString(StringTable.gyy(2149))), DualBindingMode.OneWay);
		xAxisZBox = WidgetFactory.CreateReadOnlyTextBox(axisBoxWidth, 24);
		xAxisZBox.TextBinding.BindDataContext(Binding.Property((FrameEditor context) => context.XAxis).Convert((Vector3d axis) => axis[2].ToString(StringTable.gyy(2147))), DualBindingMode.OneWay);
		rotateXButton = WidgetFactory.IconButton.CreateIconButtonSeven(StringTable.gyy(2931), delegate
		{
			editor.RotateAroundXAxis();
		}, 24);
		// Built directly rather than through CreateIconButtonSeven; the X, Y and Z angle buttons
		// share their first two strings and differ only in the third.
		rotateXAngleButton = new WidgetFactory.IconButton(StringTable.gyy(2816), StringTable.gyy(2847), StringTable.gyy(2863), delegate
		{
			editor.RotateAngleAroundX();
		}, 24);
		// The Y axis row repeats the X pattern, bound to YAxis, with its own format strings.
		yAxisXBox = WidgetFactory.CreateReadOnlyTextBox(axisBoxWidth, 24);
		yAxisXBox.TextBinding.BindDataContext(Binding.Property((FrameEditor context) => context.YAxis).Convert((Vector3d axis) => axis[0].ToString(StringTable.gyy(2169))), DualBindingMode.OneWay);
		yAxisYBox = WidgetFactory.CreateReadOnlyTextBox(axisBoxWidth, 24);
		yAxisYBox.TextBinding.BindDataContext(Binding.Property((FrameEditor context) => context.YAxis).Convert((Vector3d axis) => axis[1].ToString(StringTable.gyy(2167))), DualBindingMode.OneWay);
		yAxisZBox = WidgetFactory.CreateReadOnlyTextBox(axisBoxWidth, 24);
		yAxisZBox.TextBinding.BindDataContext(Binding.Property((FrameEditor context) => context.YAxis).Convert((Vector3d axis) => axis[2].ToString(StringTable.gyy(2061))), DualBindingMode.OneWay);
		rotateYButton = WidgetFactory.IconButton.CreateIconButtonSeven(StringTable.gyy(2875), delegate
		{
			editor.RotateAroundYAxis();
		}, 24);
		rotateYAngleButton = new WidgetFactory.IconButton(StringTable.gyy(2816), StringTable.gyy(2847), StringTable.gyy(3016), delegate
		{
			editor.RotateAngleAroundY();
		}, 24);
		// The Z axis row repeats the same pattern, bound to ZAxis.
		zAxisXBox = WidgetFactory.CreateReadOnlyTextBox(axisBoxWidth, 24);
		zAxisXBox.TextBinding.BindDataContext(Binding.Property((FrameEditor context) => context.ZAxis).Convert((Vector3d axis) => axis[0].ToString(StringTable.gyy(2059))), DualBindingMode.OneWay);
		zAxisYBox = WidgetFactory.CreateReadOnlyTextBox(axisBoxWidth, 24);
		zAxisYBox.TextBinding.BindDataContext(Binding.Property((FrameEditor context) => context.ZAxis).Convert((Vector3d axis) => axis[1].ToString(StringTable.gyy(2049))), DualBindingMode.OneWay);
		zAxisZBox = WidgetFactory.CreateReadOnlyTextBox(axisBoxWidth, 24);
		zAxisZBox.TextBinding.BindDataContext(Binding.Property((FrameEditor context) => context.ZAxis).Convert((Vector3d axis) => axis[2].ToString(StringTable.gyy(2079))), DualBindingMode.OneWay);
		rotateZButton = WidgetFactory.IconButton.CreateIconButtonSeven(StringTable.gyy(3028), delegate
		{
			editor.RotateAroundZAxis();
		}, 24);
		rotateZAngleButton = new WidgetFactory.IconButton(StringTable.gyy(2816), StringTable.gyy(2847), StringTable.gyy(3049), delegate
		{
			editor.RotateAngleAroundZ();
		}, 24);
		// The four align buttons are 24 by 24 with a tooltip each, and each one forwards its click
		// to a single editor method.
		alignToLineButton = WidgetFactory.CreateButton(StringTable.gyy(3061), 24, 24);
		alignToLineButton.ToolTip = StringTable.gyy(3063);
		alignToLineButton.Click += delegate
		{
			editor.AlignToLine();
		};
		alignToCurveStartButton = WidgetFactory.CreateButton(StringTable.gyy(2953), 24, 24);
		alignToCurveStartButton.ToolTip = StringTable.gyy(2955);
		alignToCurveStartButton.Click += delegate
		{
			editor.AlignToCurveStart();
		};
		alignToCurvePointButton = WidgetFactory.CreateButton(StringTable.gyy(2968), 24, 24);
		alignToCurvePointButton.ToolTip = StringTable.gyy(2970);
		alignToCurvePointButton.Click += delegate
		{
			editor.AlignToCurvePoint();
		};
		alignToSurfacePointButton = WidgetFactory.CreateButton(StringTable.gyy(2980), 24, 24);
		alignToSurfacePointButton.ToolTip = StringTable.gyy(2982);
		alignToSurfacePointButton.Click += delegate
		{
			editor.AlignToSurfacePoint();
		};
		// Layout from top to bottom: the name box, an origin group, an axes group with one
		// labelled row per axis, and the align buttons with Save at the end. The trailing null row
		// takes up any extra height, and AutoSized keeps each group box at its natural size
		// instead of stretching it.
		base.Content = new TableLayout
		{
			Padding = 5,
			Spacing = new Size(2, 2),
			Rows =
			{
				new TableRow(nameBox),
				new TableLayout
				{
					Padding = new Padding(0, 10),
					Spacing = new Size(5, 5),
					Rows =
					{
						TableLayout.AutoSized(new GroupBox
						{
							Text = StringTable.gyy(2992),
							Padding = 5,
							Content = new StackLayout
							{
								Orientation = Orientation.Horizontal,
								VerticalContentAlignment = VerticalAlignment.Center,
								Spacing = 3,
								Items = { originXBox, originYBox, originZBox, pickOriginButton }
							}
						}, null),
						TableLayout.AutoSized(new GroupBox
						{
							Text = StringTable.gyy(2127),
							Padding = 5,
							Content = new TableLayout
							{
								Spacing = new Size(3, 3),
								Rows =
								{
									new TableRow(StringTable.gyy(2116), xAxisXBox, xAxisYBox, xAxisZBox, rotateXButton, rotateXAngleButton),
									new TableRow(StringTable.gyy(2141), yAxisXBox, yAxisYBox, yAxisZBox, rotateYButton, rotateYAngleButton),
									new TableRow(StringTable.gyy(2134), zAxisXBox, zAxisYBox, zAxisZBox, rotateZButton, rotateZAngleButton)
								}
							}
						}, null)
					}
				},
				new StackLayout
				{
					Orientation = Orientation.Horizontal,
					VerticalContentAlignment = VerticalAlignment.Center,
					Spacing = 2,
					Items = { alignToLineButton, alignToCurveStartButton, alignToCurvePointButton, alignToSurfacePointButton, null, saveButton }
				},
				null
			}
		};
	}
}
