/*
 * Builds the editor window for a curve offset operation. The page fills a column of sections that
 * are all constructed around the same OffsetOperation. Its nested settings panel lays out numeric
 * boxes, check boxes and a radio list, each bound two-way to that operation's tolerance,
 * thickness, step-down and step-over settings. The other nested types are toolbars and context
 * menus whose buttons and items call curve-editing methods on the operation and take their enabled
 * state from one-way bindings. Each of those is obtained through a static ForViewModel method that
 * keeps one shared instance and builds a new one only when none exists or a different operation is
 * passed in.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Geometry;

/// <summary>
/// Editor page whose model is an OffsetOperation. The constructor hands the operation to the base
/// and sets the title, while FillPanel supplies the sections that make up the page body.
/// </summary>
internal class CurveOffsetPage : HoleEditorForm
{
    /// <summary>
    /// Typed view of the base's model field. The getter uses an as-cast, so it yields null whenever
    /// model holds an object that is not an OffsetOperation. The setter stores any value straight
    /// into model.
    /// </summary>
    protected OffsetOperation ViewModel
    {
        get { return model as OffsetOperation; }
        set { model = value; }
    }

    /// <summary>
    /// Adds eight sections to the shared sections container, each constructed with the same
    /// ViewModel, so they all work on one operation object. ViewModel is read afresh on every line,
    /// so it must already return the operation when this runs; otherwise every section receives
    /// null.
    /// </summary>
    protected override void FillPanel()
    {
        sections.AddItem(new RFrameDialog(ViewModel));
        sections.AddItem(new StatusSection(ViewModel));
        sections.AddItem(new ToolSelectorPanel(ViewModel));
        sections.AddItem(new DimensionPanel(ViewModel));
        sections.AddItem(new SafetyGeometryPanel(ViewModel));
        sections.AddItem(new LeadSettingsPanel(ViewModel));
        // The settings panel defined below in this class, holding the fields specific to curve
        // offsetting.
        sections.AddItem(new CurveOffsetPanel(ViewModel));
        sections.AddItem(new CurveTreePanel(ViewModel));
    }

    internal CurveOffsetPage(OffsetOperation viewModel) : base(viewModel)
    {
        // The title is looked up in the string table by numeric key rather than written as a
        // literal.
        Title = StringTable.Get(8139);
    }

    /// <summary>
    /// Scrollable section that shows the offset settings in three titled groups: center cut path,
    /// step down and step over. All wiring happens in the constructor, so after construction the
    /// panel has no behaviour of its own; value changes flow through the bindings into the
    /// operation.
    /// </summary>
    internal class CurveOffsetPanel : ScrollableSection
    {
        /// <summary>
        /// The operation passed to the constructor. It is also assigned as DataContext, and that is
        /// what every BindDataContext call in the constructor resolves against.
        /// </summary>
        private OffsetOperation ViewModel;
        private NumericMaskedTextBox<double> toleranceBox;
        private NumericMaskedTextBox<double> axialOffsetBox;
        private NumericMaskedTextBox<double> thicknessBox;
        private NumericMaskedTextBox<double> planarCutToleranceBox;
        private CheckBox outputArcsCheckBox;
        private RadioButtonList cornerStyleList;
        private NumericMaskedTextBox<double> stepOverBox;
        private NumericMaskedTextBox<int> stepOverCountBox;
        private NumericMaskedTextBox<double> stepOverFinishBox;
        private CheckBox straightStepDownCheckBox;
        private NumericMaskedTextBox<double> stepDownBox;
        private NumericMaskedTextBox<int> stepDownCountBox;
        private NumericMaskedTextBox<double> stepDownFinishBox;
        private CheckBox straightStepOverCheckBox;
        private Label thicknessLabel;
        private GroupBox toolPathGroup;

        /// <summary>
        /// The constructor first creates and binds every control, then builds the tables that place
        /// them. Controls must exist before the rows that refer to them are added.
        /// </summary>
        internal CurveOffsetPanel(OffsetOperation viewModel) : base("Curve Offset", StringTable.Get(8166))
        {
            ViewModel = viewModel;
            // The child controls below bind through DataContext rather than to the object
            // directly. Once they are placed inside this section they pick up this context from
            // their parent.
            DataContext = ViewModel;
            // The whole section is enabled only while IsLocked is false, so locked true gives
            // Enabled false. The binding is one-way, from model to control. The two false
            // arguments are the values used for the control and the context when no data context
            // is available.
            this.BindDataContext(c => c.Enabled,
                Binding.Property((ToolpathForm f) => f.IsLocked).Convert(locked => !locked),
                DualBindingMode.OneWay, false, false);
            // Fixed width of 365. A height of -1 leaves the height to be worked out from the
            // content.
            Size = new Size(365, -1);
            toleranceBox = WidgetFactory.CreateDecimalInput(true, false);
            // Two-way binding: editing the box writes Tolerance, and the box shows the Tolerance
            // value read from the operation.
            toleranceBox.ValueBinding.BindDataContext((OffsetOperation w) => w.Tolerance, DualBindingMode.TwoWay);
            thicknessBox = WidgetFactory.CreateDecimalInput(true, true);
            thicknessBox.ValueBinding.BindDataContext((OffsetOperation w) => w.Thickness, DualBindingMode.TwoWay);
            // The box is disabled while DriveCenterOfTool is true and enabled while it is false.
            // The label built next uses the identical binding so the caption and the box always
            // change state together.
            thicknessBox.BindDataContext(c => c.Enabled,
                Binding.Property((OffsetOperation w) => w.DriveCenterOfTool).Convert(driveCenter => !driveCenter),
                DualBindingMode.OneWay, false, false);
            thicknessLabel = WidgetFactory.CreateLabel("Thickness");
            thicknessLabel.BindDataContext(c => c.Enabled,
                Binding.Property((OffsetOperation w) => w.DriveCenterOfTool).Convert(driveCenter => !driveCenter),
                DualBindingMode.OneWay, false, false);
            outputArcsCheckBox = WidgetFactory.CreateCheckBox();
            // CheckBox.Checked is a bool?, so the bool property is cast to bool? to match the
            // binding type. Converting from a plain bool never yields the indeterminate null
            // state.
            outputArcsCheckBox.CheckedBinding.BindDataContext((ProfileToolpathPanel w) => (bool?)w.OutputArcs, DualBindingMode.TwoWay);
            axialOffsetBox = WidgetFactory.CreateDecimalInput(true, true);
            axialOffsetBox.ValueBinding.BindDataContext((OffsetOperation w) => w.AxialOffset, DualBindingMode.TwoWay);
            planarCutToleranceBox = WidgetFactory.CreateDecimalInput(true, false);
            planarCutToleranceBox.ToolTip = "Minimum distance between cutter edge and cut in direction of projection";
            planarCutToleranceBox.ValueBinding.BindDataContext((OffsetOperation w) => w.PlanarCutTolerance, DualBindingMode.TwoWay);
            // The list gets two entries, so the selected index the binding sees is 0 for Fillet
            // and 1 for Extend.
            cornerStyleList = WidgetFactory.CreateRadioList(Orientation.Horizontal);
            cornerStyleList.Items.Add(WidgetFactory.CreateListItem("Fillet", "Fillet"));
            cornerStyleList.Items.Add(WidgetFactory.CreateListItem("Extend", "Extend"));
            // Converts the enum to a list index and back. Round shows as 0 (Fillet) and any other
            // style shows as 1 (Extend). Choosing index 0 stores Round and any non-zero index
            // stores Sharp. For example, picking Extend writes Sharp, which then reads back as
            // index 1. The trailing zeros are the defaults used when there is no data context.
            cornerStyleList.SelectedIndexBinding.BindDataContext(Binding
                .Property((OffsetOperation w) => w.CornerStyle)
                .Convert(
                    style => style != CurveOffsetCornerStyle.Round ? 1 : 0,
                    index => index != 0 ? CurveOffsetCornerStyle.Sharp : CurveOffsetCornerStyle.Round),
                DualBindingMode.TwoWay, 0, 0);
            // The step-down group has a distance, a count, a finishing distance and a links flag.
            // Each is bound two-way to its own property on the operation.
            stepDownBox = WidgetFactory.CreateDecimalInput(true, false);
            stepDownBox.ValueBinding.BindDataContext((OffsetOperation w) => w.StepDown, DualBindingMode.TwoWay);
            // The count uses an integer input, unlike the decimal inputs around it, because
            // StepDownCount is bound as an int.
            stepDownCountBox = WidgetFactory.CreateIntegerInput(false, false);
            stepDownCountBox.ValueBinding.BindDataContext((OffsetOperation w) => w.StepDownCount, DualBindingMode.TwoWay);
            stepDownFinishBox = WidgetFactory.CreateDecimalInput(true, false);
            stepDownFinishBox.ValueBinding.BindDataContext((OffsetOperation w) => w.StepDownFinish, DualBindingMode.TwoWay);
            straightStepDownCheckBox = WidgetFactory.CreateCheckBox();
            straightStepDownCheckBox.CheckedBinding.BindDataContext((OffsetOperation w) => (bool?)w.UseStraightStepDownLinks, DualBindingMode.TwoWay);
            // The step-over controls mirror the step-down set one for one: a distance, an integer
            // count, a finishing distance and a straight-links check box.
            stepOverBox = WidgetFactory.CreateDecimalInput(true, false);
            stepOverBox.ValueBinding.BindDataContext((OffsetOperation w) => w.StepOver, DualBindingMode.TwoWay);
            stepOverCountBox = WidgetFactory.CreateIntegerInput(false, false);
            stepOverCountBox.ValueBinding.BindDataContext((OffsetOperation w) => w.StepOverCount, DualBindingMode.TwoWay);
            stepOverFinishBox = WidgetFactory.CreateDecimalInput(true, false);
            stepOverFinishBox.ValueBinding.BindDataContext((OffsetOperation w) => w.StepOverFinish, DualBindingMode.TwoWay);
            straightStepOverCheckBox = WidgetFactory.CreateCheckBox();
            straightStepOverCheckBox.CheckedBinding.BindDataContext((OffsetOperation w) => (bool?)w.UseStraightStepOverLinks, DualBindingMode.TwoWay);
            // Disabled whenever DriveCenterOfTool is true, through the same negated binding used
            // for the thickness box and label.
            toolPathGroup = new GroupBox { Text = "ToolPath" };
            toolPathGroup.BindDataContext(c => c.Enabled,
                Binding.Property((OffsetOperation w) => w.DriveCenterOfTool).Convert(driveCenter => !driveCenter),
                DualBindingMode.OneWay, false, false);
            // The outer table stacks the three groups vertically. Each group holds its own
            // two-column table of captions and controls.
            TableLayout layout = new TableLayout();
            layout.Padding = new Padding(5);
            layout.Spacing = new Size(5, 5);
            GroupBox sectionGroup = new GroupBox { Text = "Center Cut Path" };
            sectionGroup.Padding = new Padding(5);
            TableLayout sectionLayout = new TableLayout();
            sectionLayout.Spacing = new Size(2, 2);
            // Plain strings in a TableCell array become label cells. AutoSized wraps the control
            // so it keeps its natural size instead of stretching to the column width.
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Tolerance", TableLayout.AutoSized(toleranceBox)
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                thicknessLabel,
                TableLayout.AutoSized(thicknessBox)
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Output Arc Moves", outputArcsCheckBox
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Offset Distance",
                TableLayout.AutoSized(axialOffsetBox)
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Planar Cut Tolerance",
                TableLayout.AutoSized(planarCutToleranceBox)
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Link Transition",
                TableLayout.AutoSized(cornerStyleList)
            }));
            // Content must be assigned before sectionGroup is reassigned on the next group, or this
            // table is lost.
            sectionGroup.Content = sectionLayout;
            // AutoSized keeps the group at its natural size within the outer table.
            layout.Rows.Add(TableLayout.AutoSized(sectionGroup));
            // The Step Down group is built with the same sequence as the first group: a new group
            // box, padding, a new table with 2-pixel spacing, then rows.
            sectionGroup = new GroupBox { Text = "Step Down" };
            sectionGroup.Padding = new Padding(5);
            sectionLayout = new TableLayout();
            sectionLayout.Spacing = new Size(2, 2);
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Step Down", stepDownBox
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Step Down Count", stepDownCountBox
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Finish Step Down Distance",
                stepDownFinishBox
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Use Straight Step Down Links",
                straightStepDownCheckBox
            }));
            // The table is attached before the variables are reused for the Step Over group.
            sectionGroup.Content = sectionLayout;
            layout.Rows.Add(TableLayout.AutoSized(sectionGroup));
            sectionGroup = new GroupBox { Text = "Step Over" };
            sectionGroup.Padding = new Padding(5);
            sectionLayout = new TableLayout();
            sectionLayout.Spacing = new Size(2, 2);
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Step Over", stepOverBox
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Step Over Count", stepOverCountBox
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Finish Step Over Distance",
                stepOverFinishBox
            }));
            sectionLayout.Rows.Add(new TableRow(new TableCell[]
            {
                "Use Straight Step Over Links",
                straightStepOverCheckBox
            }));
            sectionGroup.Content = sectionLayout;
            layout.Rows.Add(TableLayout.AutoSized(sectionGroup));
            // A null row in an Eto TableLayout is an empty row that takes up the spare height,
            // which keeps the three groups packed at the top.
            layout.Rows.Add(null);
            // Assigned last, once all three groups are in the outer table.
            Content = layout;
        }
    }

    /// <summary>
    /// Vertical column of five icon buttons that act on the operation's whole curve set: picking
    /// curves, clearing them, reversing all, toggling all sides and clearing all orientations.
    /// </summary>
    internal class CurveOrientationPanel : Panel
    {
        /// <summary>
        /// The single shared instance, reused by ForViewModel until a different operation is
        /// requested.
        /// </summary>
        private static CurveOrientationPanel instance;
        /// <summary>
        /// The operation the shared instance serves. The button handlers read this static field at
        /// click time instead of capturing a value, so they act on whichever operation ForViewModel
        /// last stored.
        /// </summary>
        private static OffsetOperation currentViewModel;
        private ImageView btnSelectCurves;
        private ImageView btnClearCurves;
        private ImageView btnReverseAll;
        private ImageView btnToggleAllSides;
        private ImageView btnClearAllOrientations;

        /// <summary>
        /// Private, so instances come only from ForViewModel, which sets currentViewModel before
        /// calling this. This constructor sets no DataContext; the enabled flags resolve against
        /// whatever data context the panel ends up with.
        /// </summary>
        private CurveOrientationPanel()
        {
            // Every button in these panels passes the same final argument, the tree panel's
            // ColumnWidthOffset less 4, so changing that constant changes all of them at once. The
            // select button gets no Enabled binding, so nothing here disables it.
            btnSelectCurves = WidgetFactory.IconButton.CreateIconButtonOne(StringTable.Get(7538),
                () => currentViewModel.PickCurves(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnClearCurves = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.Get(7424),
                () => currentViewModel.ClearCurves(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            // One-way from model to control: the button follows IsClearCurvesEnabled and never
            // writes it.
            btnClearCurves.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsClearCurvesEnabled, DualBindingMode.OneWay, false, false);
            btnReverseAll = new WidgetFactory.IconButton(StringTable.Get(7441), StringTable.Get(7465), StringTable.Get(7482),
                () => currentViewModel.ReverseAllCurves(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnReverseAll.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsReverseAllCurvesEnabled, DualBindingMode.OneWay, false, false);
            btnToggleAllSides = new WidgetFactory.IconButton(StringTable.Get(7630), StringTable.Get(7617), StringTable.Get(7661),
                () => currentViewModel.ToggleAllCurveSides(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnToggleAllSides.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsToggleAllCurvesEnabled, DualBindingMode.OneWay, false, false);
            btnClearAllOrientations = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.Get(7648),
                () => currentViewModel.ClearAllCurveOrientations(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnClearAllOrientations.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsClearAllCurveOrientationsEnabled, DualBindingMode.OneWay, false, false);
            // The buttons are stacked top to bottom and centred horizontally, in the order listed.
            // The final null adds an empty item after them.
            Content = new StackLayout
            {
                Spacing = 3,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Items =
                {
                    btnSelectCurves,
                    btnClearCurves,
                    btnReverseAll,
                    btnToggleAllSides,
                    btnClearAllOrientations,
                    null
                }
            };
        }

        /// <summary>
        /// Returns the cached panel when the operation equals the stored one under !=. Otherwise it
        /// stores the new operation first and then builds a fresh panel. For example, a call with A
        /// creates P1, A again returns P1, and B creates P2 and sets currentViewModel to B.
        /// </summary>
        internal static CurveOrientationPanel ForViewModel(OffsetOperation viewModel)
        {
            if (instance == null || currentViewModel != viewModel)
            {
                currentViewModel = viewModel;
                instance = new CurveOrientationPanel();
            }

            return instance;
        }
    }

    /// <summary>
    /// Horizontal toolbar of eight buttons acting on the single selected curve. The actions are
    /// remove, reverse, toggle side, set start point, edit tabs, find duplicates, pick tool
    /// orientation and add to document.
    /// </summary>
    internal class CurveEditPanel : Panel
    {
        /// <summary>
        /// Shared instance and its operation, following the same static caching pattern as the
        /// orientation panel.
        /// </summary>
        private static CurveEditPanel instance;
        private static OffsetOperation currentViewModel;
        private ImageView btnReverseCurve;
        private ImageView btnToggleSide;
        private ImageView btnSetTabs;
        private ImageView btnSetStartPoint;
        private ImageView btnRemoveCurve;
        private ImageView btnFindDuplicates;
        private ImageView btnSetOrientation;
        private ImageView btnAddToDocument;

        /// <summary>
        /// Each button is built from string-table entries and a lambda that calls one
        /// OffsetOperation method through the static currentViewModel. Seven of them also bind
        /// Enabled one-way to a matching flag.
        /// </summary>
        private CurveEditPanel()
        {
            btnRemoveCurve = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.Get(7667),
                () => currentViewModel.RemoveSelectedCurve(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnRemoveCurve.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsRemoveCurveEnabled, DualBindingMode.OneWay, false, false);
            btnReverseCurve = new WidgetFactory.IconButton(StringTable.Get(7580), StringTable.Get(7572), StringTable.Get(7589),
                () => currentViewModel.ReverseCurve(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnReverseCurve.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsReverseCurveEnabled, DualBindingMode.OneWay, false, false);
            btnToggleSide = new WidgetFactory.IconButton(StringTable.Get(7611), StringTable.Get(8782), StringTable.Get(8794),
                () => currentViewModel.ToggleCurveSide(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnToggleSide.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsToggleCurveSideEnabled, DualBindingMode.OneWay, false, false);
            btnSetStartPoint = new WidgetFactory.IconButton(StringTable.Get(8804), StringTable.Get(8826), StringTable.Get(8705),
                () => currentViewModel.SetStartPointInteractively(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnSetStartPoint.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsSetStartPointEnabled, DualBindingMode.OneWay, false, false);
            btnSetTabs = new WidgetFactory.IconButton(StringTable.Get(8721), StringTable.Get(8745), StringTable.Get(8762),
                () => currentViewModel.EditTabsInteractively(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnSetTabs.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsSetTabsEnabled, DualBindingMode.OneWay, false, false);
            btnFindDuplicates = new WidgetFactory.IconButton(StringTable.Get(8755), StringTable.Get(8901), StringTable.Get(8912),
                () => currentViewModel.FindDuplicateCurves(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnFindDuplicates.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsFindDuplicatesEnabled, DualBindingMode.OneWay, false, false);
            btnSetOrientation = new WidgetFactory.IconButton(StringTable.Get(8928), StringTable.Get(8951), StringTable.Get(8863),
                () => currentViewModel.PickToolOrientation(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnSetOrientation.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsSetOrientationEnabled, DualBindingMode.OneWay, false, false);
            // Add to document is the only button here without an Enabled binding.
            btnAddToDocument = WidgetFactory.IconButton.CreateIconButtonOne(StringTable.Get(8871),
                () => currentViewModel.AddCurveToDocument(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            // The buttons are laid out left to right and vertically centred, in the same order the
            // context menu below uses.
            Content = new StackLayout
            {
                Spacing = 3,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items =
                {
                    btnRemoveCurve,
                    btnReverseCurve,
                    btnToggleSide,
                    btnSetStartPoint,
                    btnSetTabs,
                    btnFindDuplicates,
                    btnSetOrientation,
                    btnAddToDocument,
                    null
                }
            };
        }

        /// <summary>
        /// Same caching rule as the orientation panel: a new panel is built only on the first call
        /// or when the operation differs from the stored one.
        /// </summary>
        internal static CurveEditPanel ForViewModel(OffsetOperation viewModel)
        {
            if (instance == null || currentViewModel != viewModel)
            {
                currentViewModel = viewModel;
                instance = new CurveEditPanel();
            }

            return instance;
        }
    }

    /// <summary>
    /// Right-click menu offering the same eight single-curve actions as CurveEditPanel, with the
    /// same enabled flags and target methods.
    /// </summary>
    internal class CurveContextMenu : ContextMenu
    {
        private static CurveContextMenu instance;
        private static OffsetOperation currentViewModel;
        private ButtonMenuItem reverseItem;
        private ButtonMenuItem toggleSideItem;
        private ButtonMenuItem setTabsItem;
        private ButtonMenuItem setStartPointItem;
        private ButtonMenuItem removeItem;
        private ButtonMenuItem findDuplicatesItem;
        private ButtonMenuItem setOrientationItem;
        private ButtonMenuItem addToDocumentItem;

        private CurveContextMenu()
        {
            // The DataContext comes from the static field, so ForViewModel must assign
            // currentViewModel before calling this constructor. Built any earlier, the menu would
            // bind to the previous operation, or to null on the first call.
            DataContext = currentViewModel;
            removeItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(9037));
            // Click handlers are lambdas that read the static field when clicked, so they call
            // into the operation most recently passed to ForViewModel.
            removeItem.Click += (sender, e) => currentViewModel.RemoveSelectedCurve();
            removeItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel b) => b.IsRemoveCurveEnabled, DualBindingMode.OneWay, false, false);
            reverseItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(9054), StringTable.Get(9046));
            reverseItem.Click += (sender, e) => currentViewModel.ReverseCurve();
            reverseItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel b) => b.IsReverseCurveEnabled, DualBindingMode.OneWay, false, false);
            toggleSideItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(9060), StringTable.Get(9087));
            toggleSideItem.Click += (sender, e) => currentViewModel.ToggleCurveSide();
            toggleSideItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel b) => b.IsToggleCurveSideEnabled, DualBindingMode.OneWay, false, false);
            setStartPointItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(8969), StringTable.Get(8991));
            setStartPointItem.Click += (sender, e) => currentViewModel.SetStartPointInteractively();
            setStartPointItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel b) => b.IsSetStartPointEnabled, DualBindingMode.OneWay, false, false);
            setTabsItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(9007), StringTable.Get(8999));
            setTabsItem.Click += (sender, e) => currentViewModel.EditTabsInteractively();
            setTabsItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel b) => b.IsSetTabsEnabled, DualBindingMode.OneWay, false, false);
            findDuplicatesItem = WidgetFactory.CreateMenuItemWithIconFour(StringTable.Get(9016));
            findDuplicatesItem.Click += (sender, e) => currentViewModel.FindDuplicateCurves();
            findDuplicatesItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel b) => b.IsFindDuplicatesEnabled, DualBindingMode.OneWay, false, false);
            setOrientationItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(9160), StringTable.Get(9183));
            setOrientationItem.Click += (sender, e) => currentViewModel.PickToolOrientation();
            setOrientationItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel b) => b.IsSetOrientationEnabled, DualBindingMode.OneWay, false, false);
            addToDocumentItem = WidgetFactory.CreateMenuItemWithIconThree(StringTable.Get(9191));
            // Add to document gets a Click handler but no Enabled binding, matching its toolbar
            // button.
            addToDocumentItem.Click += (sender, e) => currentViewModel.AddCurveToDocument();
            // Added in one batch, in the same order as the edit toolbar's buttons.
            Items.AddRange(new ButtonMenuItem[]
            {
                removeItem, reverseItem, toggleSideItem, setStartPointItem, setTabsItem, findDuplicatesItem, setOrientationItem, addToDocumentItem
            });
        }

        /// <summary>
        /// Returns the shared menu, building a new one only for a first call or a different
        /// operation. The field is set before construction because the constructor reads it for
        /// DataContext.
        /// </summary>
        internal static CurveContextMenu ForViewModel(OffsetOperation viewModel)
        {
            if (instance == null || currentViewModel != viewModel)
            {
                currentViewModel = viewModel;
                instance = new CurveContextMenu();
            }

            return instance;
        }
    }

    /// <summary>
    /// Three-button toolbar acting on several selected curves at once: remove, reverse and toggle
    /// sides. It uses the plural methods and flags, such as RemoveSelectedCurves and
    /// IsRemoveCurvesEnabled, in place of the single-curve ones.
    /// </summary>
    internal class CurveBatchPanel : Panel
    {
        private static CurveBatchPanel instance;
        private static OffsetOperation currentViewModel;
        private ImageView btnRemoveCurves;
        private ImageView btnReverseCurves;
        private ImageView btnToggleCurves;

        /// <summary>
        /// Same construction as the other toolbars. Each button pairs a handler that reads the
        /// static operation with a one-way Enabled binding.
        /// </summary>
        private CurveBatchPanel()
        {
            btnRemoveCurves = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.Get(9101),
                () => currentViewModel.RemoveSelectedCurves(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnRemoveCurves.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsRemoveCurvesEnabled, DualBindingMode.OneWay, false, false);
            btnReverseCurves = new WidgetFactory.IconButton(StringTable.Get(9118), StringTable.Get(9110), StringTable.Get(9127),
                () => currentViewModel.ReverseSelectedCurves(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnReverseCurves.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsReverseCurvesEnabled, DualBindingMode.OneWay, false, false);
            btnToggleCurves = new WidgetFactory.IconButton(StringTable.Get(9141), StringTable.Get(8264), StringTable.Get(8276),
                () => currentViewModel.ToggleSelectedCurveSides(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
            btnToggleCurves.BindDataContext(c => c.Enabled, (ProfileToolpathPanel b) => b.IsToggleCurvesEnabled, DualBindingMode.OneWay, false, false);
            Content = new StackLayout
            {
                Spacing = 3,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items =
                {
                    btnRemoveCurves,
                    btnReverseCurves,
                    btnToggleCurves,
                    null
                }
            };
        }

        /// <summary>
        /// A new panel is built only on the first call or when the operation differs; otherwise the
        /// cached one is returned.
        /// </summary>
        internal static CurveBatchPanel ForViewModel(OffsetOperation viewModel)
        {
            if (instance == null || currentViewModel != viewModel)
            {
                currentViewModel = viewModel;
                instance = new CurveBatchPanel();
            }

            return instance;
        }
    }

    /// <summary>
    /// Context-menu counterpart of CurveBatchPanel, with the same three actions and enabled flags.
    /// </summary>
    internal class BatchCurveContextMenu : ContextMenu
    {
        private static BatchCurveContextMenu instance;
        private static OffsetOperation currentViewModel;
        private ButtonMenuItem removeItem;
        private ButtonMenuItem reverseItem;
        private ButtonMenuItem toggleItem;

        private BatchCurveContextMenu()
        {
            // As in CurveContextMenu, the DataContext comes from the static field that
            // ForViewModel has just set.
            DataContext = currentViewModel;
            removeItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(8294));
            removeItem.Click += (sender, e) => currentViewModel.RemoveSelectedCurves();
            removeItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel b) => b.IsRemoveCurvesEnabled, DualBindingMode.OneWay, false, false);
            reverseItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(8311), StringTable.Get(8207));
            reverseItem.Click += (sender, e) => currentViewModel.ReverseSelectedCurves();
            reverseItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel b) => b.IsReverseCurvesEnabled, DualBindingMode.OneWay, false, false);
            toggleItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(8221), StringTable.Get(8208));
            toggleItem.Click += (sender, e) => currentViewModel.ToggleSelectedCurveSides();
            toggleItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel b) => b.IsToggleCurvesEnabled, DualBindingMode.OneWay, false, false);
            // Added in the same remove, reverse, toggle order as the batch toolbar.
            Items.AddRange(new ButtonMenuItem[] { removeItem, reverseItem, toggleItem });
        }

        /// <summary>
        /// Caching works as in the other menus: the operation is stored first and the menu rebuilt,
        /// unless the same operation is passed again.
        /// </summary>
        internal static BatchCurveContextMenu ForViewModel(OffsetOperation viewModel)
        {
            if (instance == null || currentViewModel != viewModel)
            {
                currentViewModel = viewModel;
                instance = new BatchCurveContextMenu();
            }

            return instance;
        }
    }
}
