/*
 * Builds the options dialog for a five-axis profile toolpath and the controls that edit its curves
 * and tool axes. FillPanel stacks eight sections, all built from the same view model, so they read
 * and write one shared state. The nested types supply the tolerance section plus toolbars and
 * context menus for one curve, several curves, the whole curve list, one tool axis and several
 * tool axes. Each toolbar and menu class caches one static instance together with the view model
 * it was built for. Its click lambdas call methods on that static model, and Enabled is bound
 * one-way to flags resolved through the data context.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;

/// <summary>
/// Dialog on the HoleEditorForm base that fills its sections list with the five-axis profile
/// panels. The base keeps the model in its protected model field, which ViewModel exposes with the
/// concrete type.
/// </summary>
class ToolpathOptionsDialog : HoleEditorForm {
    /// <summary>
    /// The getter casts with `as`, so it yields null instead of throwing when the stored model is
    /// some other type. The setter writes straight into the base field, so both names always refer
    /// to the same object.
    /// </summary>
    protected FiveAxisProfileViewModel ViewModel { get { return model as FiveAxisProfileViewModel; } set { this.model = value; } }

    /// <summary>
    /// The order of the AddItem calls is the order of the entries in the sections list. Every
    /// section receives the same ViewModel instance, so an edit in one section is visible to the
    /// others through the shared model. If the stored model is not a FiveAxisProfileViewModel, each
    /// section is handed null.
    /// </summary>
    protected override void FillPanel() {
        this.sections.AddItem(new RFrameDialog(ViewModel));
        this.sections.AddItem(new StatusSection(ViewModel));
        this.sections.AddItem(new ToolSelectorPanel(ViewModel));
        this.sections.AddItem(new DimensionPanel(ViewModel));
        this.sections.AddItem(new SafetyGeometryPanel(ViewModel));
        this.sections.AddItem(new LeadSettingsPanel(ViewModel));
        this.sections.AddItem(new ToleranceSettingsPanel(ViewModel));
        this.sections.AddItem(new CurveTreePanel(ViewModel));
    }

    /// <summary>
    /// The model is passed to the base constructor first, so it is already stored when the base
    /// uses it. Only the window title is set here.
    /// </summary>
    internal ToolpathOptionsDialog(FiveAxisProfileViewModel dataModel) : base(dataModel) {
        Title = RG.Get(RG.UI_NAME);
    }

    #region embedded types

    /// <summary>
    /// Section holding the numeric tolerances and toolpath switches. Every control binds through
    /// DataContext rather than holding its own reference to the model, so replacing the DataContext
    /// rebinds all of them at once.
    /// </summary>
    internal class ToleranceSettingsPanel : ScrollableSection {
        NumericMaskedTextBox<double> Tolerance_Textbox;
        NumericMaskedTextBox<double> Thickness_Textbox;
        NumericMaskedTextBox<double> AxialOffset_Textbox;
        NumericMaskedTextBox<double> PlanarCutTolerance_Textbox;
        NumericMaskedTextBox<double> OffsetRegionAngleTolerance_Textbox;
        CheckBox IgnoreToolpathErrors_CheckBox;
        CheckBox UseV2Solver_CheckBox;
        Slider CurveSampleRatio_Slider;
        Label DriveCenterOfTool_Label;
        /// <summary>
        /// Kept so the constructor can assign it to DataContext; the controls are bound through the
        /// data context, not through this field.
        /// </summary>
        FiveAxisProfileViewModel dataModel;

        /// <summary>
        /// The base section receives two StringTable entries. DataContext is assigned before any
        /// BindDataContext call, so each binding below resolves against this model as soon as it is
        /// created.
        /// </summary>
        internal ToleranceSettingsPanel(FiveAxisProfileViewModel dataModel) : base(StringTable.Get(9319), StringTable.Get(9338)) {
            this.dataModel = dataModel;
            DataContext = this.dataModel;
            // One-way and inverted: when the model reports IsLocked true, the whole section is
            // disabled, and it re-enables as soon as IsLocked turns false. The section never
            // writes IsLocked back.
            this.BindDataContext(p => p.Enabled, Binding.Property((ToolpathForm m) => m.IsLocked).Convert(locked => !locked), DualBindingMode.OneWay);
            // The width is fixed at 365, and in Eto a height of -1 leaves the height to the
            // layout.
            Size = new Size(365, -1);

            // Each decimal input binds its ValueBinding to one double property on the model, so
            // the typed number and the model value stay linked. The boolean pair given to
            // CreateDecimalInput differs between fields: Tolerance, PlanarCutTolerance and
            // OffsetRegionAngleTolerance use (true, false), while Thickness and AxialOffset use
            // (true, true).
            Tolerance_Textbox = WidgetFactory.CreateDecimalInput(true, false);
            Tolerance_Textbox.ValueBinding.BindDataContext((FiveAxisProfileViewModel m) => m.Tolerance);
            Thickness_Textbox = WidgetFactory.CreateDecimalInput(true, true);
            Thickness_Textbox.ValueBinding.BindDataContext((FiveAxisProfileViewModel m) => m.Thickness);
            // This label stands beside the Thickness input in the layout, so it acts as that row's
            // caption.
            DriveCenterOfTool_Label = WidgetFactory.CreateLabel(RG.Get(RG.UI_TOOL_OFFSET_DRIVE_CENTER));
            // The label is enabled only while DriveCenterOfTool is false; for example,
            // DriveCenterOfTool = true converts to Enabled = false. Only the label is bound here,
            // so the Thickness input itself keeps the section's enabled state.
            DriveCenterOfTool_Label.BindDataContext(l => l.Enabled, Binding.Property((FiveAxisProfileViewModel m) => m.DriveCenterOfTool).Convert(driveCenter => !driveCenter), DualBindingMode.OneWay);
            AxialOffset_Textbox = WidgetFactory.CreateDecimalInput(true, true);
            AxialOffset_Textbox.ValueBinding.BindDataContext((FiveAxisProfileViewModel m) => m.AxialOffset);
            PlanarCutTolerance_Textbox = WidgetFactory.CreateDecimalInput(true, false);
            // This input and the offset-region angle input are the only decimal inputs in this
            // section that get a tooltip.
            PlanarCutTolerance_Textbox.ToolTip = RG.Get(RG.UI_PLANAR_CUT_TOLERANCE_TOOLTIP);
            PlanarCutTolerance_Textbox.ValueBinding.BindDataContext((OffsetOperation m) => m.PlanarCutTolerance);
            OffsetRegionAngleTolerance_Textbox = WidgetFactory.CreateDecimalInput(true, false);
            OffsetRegionAngleTolerance_Textbox.ValueBinding.BindDataContext((FiveAxisProfileViewModel m) => m.OffsetRegionAngleTolerance);
            OffsetRegionAngleTolerance_Textbox.ToolTip = RG.Get(RG.UI_OFFSET_REGION_ANGLE_TOLERANCE_TOOLTIP);
            // A range of 0 to 100 with a tick every 5 gives 21 tick positions: 0, 5, 10 and so on
            // up to 100.
            CurveSampleRatio_Slider = new Slider { Orientation = Orientation.Horizontal, MinValue = 0, MaxValue = 100, TickFrequency = 5 };
            // Two-way binding: moving the slider writes CurveSampleRatio, and a change to
            // CurveSampleRatio in the model moves the slider. The slider's integer Value is cast
            // to double so both sides of the binding have the same type.
            CurveSampleRatio_Slider.BindDataContext(t => (double)t.Value, Binding.Property((FiveAxisProfileViewModel m) => m.CurveSampleRatio), DualBindingMode.TwoWay);
            CurveSampleRatio_Slider.ToolTip = StringTable.Get(9511);
            IgnoreToolpathErrors_CheckBox = WidgetFactory.CreateCheckBox();
            IgnoreToolpathErrors_CheckBox.ToolTip = StringTable.Get(10778);
            // CheckBox.Checked is a nullable bool in Eto, so the model's bool is cast to bool? to
            // match the control's property type.
            IgnoreToolpathErrors_CheckBox.BindDataContext(t => t.Checked, (FiveAxisProfileViewModel m) => (bool?)m.IgnoreToolpathErrors);
            UseV2Solver_CheckBox = WidgetFactory.CreateCheckBox();
            // No tooltip is set on this checkbox, unlike the one above it.
            UseV2Solver_CheckBox.BindDataContext(t => t.Checked, (FiveAxisProfileViewModel m) => (bool?)m.UseV2Solver);

            // The outer table holds two group boxes plus a final empty row. The padding and
            // spacing of 5 put 5 pixels around and between the groups.
            TableLayout layout = new TableLayout();
            layout.Padding = 5;
            layout.Spacing = new Size(5, 5);
            // First group box: each TableRow pairs a caption, which is either a string or the
            // DriveCenterOfTool label, with its input. Only the planar-cut input is wrapped in
            // AutoSized, so its cell uses the control's own size instead of stretching.
            layout.Rows.Add(TableLayout.AutoSized(new GroupBox { Text = RG.Get(RG.UI_SIMULATION_SETTINGS), Padding = 5, Content = new TableLayout { Spacing = new Size(2, 2), Rows = {
                new TableRow(StringTable.Get(10912), Tolerance_Textbox),
                new TableRow(DriveCenterOfTool_Label, Thickness_Textbox),
                new TableRow(StringTable.Get(10932), AxialOffset_Textbox),
                new TableRow(RG.Get(RG.UI_PLANAR_CUT_TOLERANCE), TableLayout.AutoSized(PlanarCutTolerance_Textbox)),
            } } }));
            // Second group box: the angle tolerance, the sampling-ratio slider and the two
            // checkboxes, each on its own captioned row.
            layout.Rows.Add(TableLayout.AutoSized(new GroupBox { Text = "Toolpath Settings", Padding = 5, Content = new TableLayout { Spacing = new Size(2, 2), Rows = {
                new TableRow(RG.Get(RG.UI_OFFSET_REGION_ANGLE_TOLERANCE), OffsetRegionAngleTolerance_Textbox),
                new TableRow(RG.Get(RG.UI_CURVE_SAMPLING_RATIO), CurveSampleRatio_Slider),
                new TableRow("Ignore toolpath errors", IgnoreToolpathErrors_CheckBox),
                new TableRow("Use V2 solver", UseV2Solver_CheckBox)
            } } }));

            // In an Eto TableLayout a null row scales to take the leftover height, which keeps
            // both group boxes packed at the top when the section is taller than its content.
            layout.Rows.Add(null);

            Content = layout;

        }
    }

    /// <summary>
    /// Vertical column of actions that apply to the whole curve list: pick, clear, reverse all and
    /// toggle all sides.
    /// </summary>
    internal class CurveToolbar : Panel {
        /// <summary>
        /// Static, so one cached toolbar is shared across every dialog. It is paired with the
        /// static model below and replaced by GetOrCreate.
        /// </summary>
        static CurveToolbar instance;
        static FiveAxisProfileViewModel dataModel;

        ImageView PickCurvesButton;
        ImageView ClearCurvesButton;
        ImageView ReverseAllCurvesButton;
        ImageView ToggleAllCurvesButton;
        /// <summary>
        /// Private, so GetOrCreate is the only way to build the toolbar. The lambdas read the
        /// static dataModel when clicked, not when created, so GetOrCreate must set that field
        /// before calling this constructor.
        /// </summary>
        CurveToolbar() {
            // Every icon button in these toolbars is sized as CurveTreePanel.ColumnWidthOffset
            // minus 4, so all the buttons share one width derived from the curve tree's column.
            PickCurvesButton = WidgetFactory.IconButton.CreateIconButtonOne(StringTable.Get(11050), () => dataModel.PickCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            ClearCurvesButton = WidgetFactory.IconButton.CreateIconButtonTwo($"da4a3f32-bbc4-41d4-994c-0397c5b4f52d", () => dataModel.ClearCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            // Enabled follows the model's IsClearCurvesEnabled one way, so clearing is greyed out
            // whenever the model reports it unavailable. The Pick button above has no such
            // binding.
            ClearCurvesButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsClearCurvesEnabled, DualBindingMode.OneWay);
            ReverseAllCurvesButton = new WidgetFactory.IconButton($"2585a1e4-a134-43ff-9fc6-591ac8a65034", "ReverseAllCurves", RG.Get(RG.UI_REVERSE_ALL_CURVES_TOOLTIP), () => dataModel.ReverseAllCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            ReverseAllCurvesButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsReverseAllCurvesEnabled, DualBindingMode.OneWay);
            ToggleAllCurvesButton = new WidgetFactory.IconButton($"14817986-5757-4FEE-BF88-730853D2729C", "ToggleAllCurves", RG.Get(RG.UI_TOGGLE_ALL_CURVES_TOOLTIP), () => dataModel.ToggleAllCurveSides(), CurveTreePanel.ColumnWidthOffset - 4);
            ToggleAllCurvesButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsToggleAllCurvesEnabled, DualBindingMode.OneWay);

            // A vertical stack with 3 pixels between buttons, each button centred horizontally.
            Content = new StackLayout {
                Spacing = 3,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Items = { PickCurvesButton, ClearCurvesButton, ReverseAllCurvesButton, ToggleAllCurvesButton, null }
            };
        }
        /// <summary>
        /// Returns the cached toolbar when it was built for the same model, and otherwise stores
        /// the new model and builds a fresh toolbar. For example, calls with A, then A, then B,
        /// then A build three toolbars, because only the latest pair is kept. The click lambdas
        /// read the static field, so an older toolbar that is still on screen sends its clicks to
        /// whichever model was passed last.
        /// </summary>
        internal static CurveToolbar GetOrCreate(FiveAxisProfileViewModel dataModel) {
            if (instance == null || dataModel != CurveToolbar.dataModel) {
                CurveToolbar.dataModel = dataModel;
                instance = new CurveToolbar();
            }
            return instance;
        }
    }

    /// <summary>
    /// Horizontal row of actions on the single selected curve, listed in the same order as
    /// CurveContextMenu, which offers the same nine actions.
    /// </summary>
    internal class CurveEditToolbar : Panel {
        static CurveEditToolbar instance;
        static FiveAxisProfileViewModel dataModel;

        ImageView RemoveCurveButton;
        ImageView ReverseCurveButton;
        ImageView ToggleCurveJoinButton;
        ImageView SetStartPointButton;
        ImageView SetTabsButton;
        ImageView AddToolAxesButton;
        ImageView ClearToolAxesButton;
        ImageView ClearOrientationsButton;
        ImageView AddCurveToDocumentButton;
        /// <summary>
        /// The first five buttons bind Enabled to flags in the profile-panel binding expressions.
        /// The three tool-axis buttons bind to FiveAxisProfileViewModel flags instead.
        /// </summary>
        CurveEditToolbar() {
            RemoveCurveButton = WidgetFactory.IconButton.CreateIconButtonTwo($"2f20c5ef-67a5-44f2-a48a-b551388e4823", () => dataModel.RemoveSelectedCurve(), CurveTreePanel.ColumnWidthOffset - 4);
            RemoveCurveButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsRemoveCurveEnabled, DualBindingMode.OneWay);
            ReverseCurveButton = new WidgetFactory.IconButton($"929c2c57-60cb-4fa0-ba3e-29e051279849", "ReverseCurves", RG.Get(RG.UI_REVERSE_CURVES_TOOLTIP), () => dataModel.ReverseCurve(), CurveTreePanel.ColumnWidthOffset - 4);
            ReverseCurveButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsReverseCurveEnabled, DualBindingMode.OneWay);
            ToggleCurveJoinButton = new WidgetFactory.IconButton($"3a6a96ce-ff71-46b0-a70b-24441fe9f69c", "ToggleCurveSide", RG.Get(RG.UI_TOGGLE_CURVE_SIDE_TOOLTIP), () => dataModel.ToggleCurveSide(), CurveTreePanel.ColumnWidthOffset - 4);
            ToggleCurveJoinButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsToggleCurveSideEnabled, DualBindingMode.OneWay);
            SetStartPointButton = new WidgetFactory.IconButton($"30ff3fcf-d550-4009-abb6-b6f92ac3067a", "SetCurveStartPoint", RG.Get(RG.UI_SET_CURVE_START_POINT_TOOLTIP), () => dataModel.SetStartPointInteractively(), CurveTreePanel.ColumnWidthOffset - 4);
            SetStartPointButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsSetStartPointEnabled, DualBindingMode.OneWay);
            SetTabsButton = new WidgetFactory.IconButton($"3AA48628-61C0-4EFF-9CC2-75AA9B140371", "SetTabs", RG.Get(RG.UI_SET_TABS_TOOLTIP), () => dataModel.EditTabsInteractively(), CurveTreePanel.ColumnWidthOffset - 4);
            SetTabsButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsSetTabsEnabled, DualBindingMode.OneWay);
            AddToolAxesButton = WidgetFactory.IconButton.CreateIconButtonOne($"b4b8aa5a-af33-4af7-87f6-be1fbcefa792", () => dataModel.EditProfileCurve(), CurveTreePanel.ColumnWidthOffset - 4);
            AddToolAxesButton.BindDataContext(c => c.Enabled, (FiveAxisProfileViewModel m) => m.IsAddToolAxesEnabled, DualBindingMode.OneWay);
            ClearToolAxesButton = WidgetFactory.IconButton.CreateIconButtonTwo($"4e1b4607-7fc2-4c23-8a25-2385dcc38f08", () => dataModel.ClearToolAxes(), CurveTreePanel.ColumnWidthOffset - 4);
            ClearToolAxesButton.BindDataContext(c => c.Enabled, (FiveAxisProfileViewModel m) => m.IsClearToolAxesEnabled, DualBindingMode.OneWay);
            ClearOrientationsButton = WidgetFactory.IconButton.CreateIconButtonTwo($"9CF2971E-4A56-4E2F-B68B-47411D244535", () => dataModel.ResetToolAxisOrientations(), CurveTreePanel.ColumnWidthOffset - 4);
            ClearOrientationsButton.BindDataContext(c => c.Enabled, (FiveAxisProfileViewModel m) => m.IsClearToolAxesOrientationsEnabled, DualBindingMode.OneWay);
            // This button has no Enabled binding, so the model never disables it.
            AddCurveToDocumentButton = WidgetFactory.IconButton.CreateIconButtonOne(StringTable.Get(10377), () => dataModel.AddCurveToDocument(), CurveTreePanel.ColumnWidthOffset - 4);

            Content = new StackLayout {
                Spacing = 3,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items = { RemoveCurveButton, ReverseCurveButton, ToggleCurveJoinButton, SetStartPointButton, SetTabsButton, AddToolAxesButton, ClearToolAxesButton, ClearOrientationsButton, AddCurveToDocumentButton, null }
            };
        }
        /// <summary>
        /// Same caching rule as CurveToolbar.GetOrCreate: rebuilt only on the first call or when a
        /// different model is passed.
        /// </summary>
        internal static CurveEditToolbar GetOrCreate(FiveAxisProfileViewModel dataModel) {
            if (instance == null || dataModel != CurveEditToolbar.dataModel) {
                CurveEditToolbar.dataModel = dataModel;
                instance = new CurveEditToolbar();
            }
            return instance;
        }
    }

    /// <summary>
    /// Right-click counterpart of CurveEditToolbar. Each item calls the same model method and binds
    /// to the same enabled flag as the matching button.
    /// </summary>
    internal class CurveContextMenu : ContextMenu {
        static CurveContextMenu instance;
        static FiveAxisProfileViewModel dataModel;

        ButtonMenuItem ReverseCurveItem;
        ButtonMenuItem ToggleSideItem;
        ButtonMenuItem SetTabsItem;
        ButtonMenuItem SetStartPointItem;
        ButtonMenuItem RemoveCurveItem;
        ButtonMenuItem AddToolAxesItem;
        ButtonMenuItem ClearToolAxesItem;
        ButtonMenuItem ClearOrientationsItem;
        ButtonMenuItem AddCurveToDocumentItem;
        CurveContextMenu() {
            // The cached model becomes this menu's DataContext before any binding is made, so the
            // Enabled bindings below resolve against it. The toolbars set no DataContext of their
            // own.
            DataContext = dataModel;
            RemoveCurveItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(10391));
            // Handlers use the static field at click time, so they act on the model given to the
            // latest GetOrCreate call.
            RemoveCurveItem.Click += (sender, e) => dataModel.RemoveSelectedCurve();
            RemoveCurveItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel m) => m.IsRemoveCurveEnabled, DualBindingMode.OneWay);
            ReverseCurveItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(10400), StringTable.Get(10424));
            ReverseCurveItem.Click += (sender, e) => dataModel.ReverseCurve();
            ReverseCurveItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel m) => m.IsReverseCurveEnabled, DualBindingMode.OneWay);
            ToggleSideItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(10574), StringTable.Get(10561));
            ToggleSideItem.Click += (sender, e) => dataModel.ToggleCurveSide();
            ToggleSideItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel m) => m.IsToggleCurveSideEnabled, DualBindingMode.OneWay);
            SetStartPointItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(10579), StringTable.Get(10593));
            SetStartPointItem.Click += (sender, e) => dataModel.SetStartPointInteractively();
            SetStartPointItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel m) => m.IsSetStartPointEnabled, DualBindingMode.OneWay);
            SetTabsItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(10609), StringTable.Get(10505));
            SetTabsItem.Click += (sender, e) => dataModel.EditTabsInteractively();
            SetTabsItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel m) => m.IsSetTabsEnabled, DualBindingMode.OneWay);
            AddToolAxesItem = WidgetFactory.CreateMenuItemWithIconOne(StringTable.Get(10498));
            AddToolAxesItem.Click += (sender, e) => dataModel.EditProfileCurve();
            AddToolAxesItem.BindDataContext(i => i.Enabled, (FiveAxisProfileViewModel m) => m.IsAddToolAxesEnabled, DualBindingMode.OneWay);
            ClearToolAxesItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(10512));
            ClearToolAxesItem.Click += (sender, e) => dataModel.ClearToolAxes();
            ClearToolAxesItem.BindDataContext(i => i.Enabled, (FiveAxisProfileViewModel m) => m.IsClearToolAxesEnabled, DualBindingMode.OneWay);
            ClearOrientationsItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(10528));
            ClearOrientationsItem.Click += (sender, e) => dataModel.ResetToolAxisOrientations();
            ClearOrientationsItem.BindDataContext(i => i.Enabled, (FiveAxisProfileViewModel m) => m.IsClearToolAxesOrientationsEnabled, DualBindingMode.OneWay);
            AddCurveToDocumentItem = WidgetFactory.CreateMenuItemWithIconOne(StringTable.Get(10547));
            // Like its toolbar counterpart, AddCurveToDocumentItem has no Enabled binding and
            // stays selectable.
            AddCurveToDocumentItem.Click += (sender, e) => dataModel.AddCurveToDocument();

            // The array order sets the order of the menu entries, which matches the edit toolbar's
            // button order.
            Items.AddRange(new MenuItem[] { RemoveCurveItem, ReverseCurveItem, ToggleSideItem, SetStartPointItem, SetTabsItem, AddToolAxesItem, ClearToolAxesItem, ClearOrientationsItem, AddCurveToDocumentItem });
        }
        /// <summary>
        /// Same caching rule as the toolbars: a menu is kept until a different model is requested.
        /// </summary>
        internal static CurveContextMenu GetOrCreate(FiveAxisProfileViewModel dataModel) {
            if (instance == null || dataModel != CurveContextMenu.dataModel) {
                CurveContextMenu.dataModel = dataModel;
                instance = new CurveContextMenu();
            }
            return instance;
        }
    }

    /// <summary>
    /// Row of actions for several selected curves at once: remove, reverse and toggle sides. Each
    /// is enabled by its plural flag, such as IsRemoveCurvesEnabled, not the single-curve one.
    /// </summary>
    internal class MultiCurveToolbar : Panel {
        static MultiCurveToolbar instance;
        static FiveAxisProfileViewModel dataModel;

        ImageView RemoveCurvesButton;
        ImageView ReverseCurvesButton;
        ImageView ToggleCurvesButton;
        /// <summary>
        /// Here the icon and text arguments come from StringTable entries, while the single-curve
        /// toolbar passes literal identifiers to the same IconButton constructor.
        /// </summary>
        MultiCurveToolbar() {
            RemoveCurvesButton = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.Get(10713), () => dataModel.RemoveSelectedCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            RemoveCurvesButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsRemoveCurvesEnabled, DualBindingMode.OneWay);
            ReverseCurvesButton = new WidgetFactory.IconButton(StringTable.Get(10730), StringTable.Get(10722), StringTable.Get(10739), () => dataModel.ReverseSelectedCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            ReverseCurvesButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsReverseCurvesEnabled, DualBindingMode.OneWay);
            ToggleCurvesButton = new WidgetFactory.IconButton(StringTable.Get(10625), StringTable.Get(10644), StringTable.Get(10656), () => dataModel.ToggleSelectedCurveSides(), CurveTreePanel.ColumnWidthOffset - 4);
            ToggleCurvesButton.BindDataContext(c => c.Enabled, (ProfileToolpathPanel m) => m.IsToggleCurvesEnabled, DualBindingMode.OneWay);

            Content = new StackLayout {
                Spacing = 3,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items = { RemoveCurvesButton, ReverseCurvesButton, ToggleCurvesButton, null }
            };
        }
        /// <summary>
        /// Rebuilt only on the first call or when a different model is passed.
        /// </summary>
        internal static MultiCurveToolbar GetOrCreate(FiveAxisProfileViewModel dataModel) {
            if (instance == null || dataModel != MultiCurveToolbar.dataModel) {
                MultiCurveToolbar.dataModel = dataModel;
                instance = new MultiCurveToolbar();
            }
            return instance;
        }
    }

    /// <summary>
    /// Context-menu counterpart of MultiCurveToolbar, with the same three actions, the same order
    /// and the same enabled flags.
    /// </summary>
    internal class MultiCurveContextMenu : ContextMenu {
        static MultiCurveContextMenu instance;
        static FiveAxisProfileViewModel dataModel;

        ButtonMenuItem RemoveCurvesItem;
        ButtonMenuItem ReverseCurvesItem;
        ButtonMenuItem ToggleCurvesItem;
        MultiCurveContextMenu() {
            // Set first so the three Enabled bindings resolve against the cached model.
            DataContext = dataModel;
            RemoveCurvesItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(10674));
            RemoveCurvesItem.Click += (sender, e) => dataModel.RemoveSelectedCurves();
            RemoveCurvesItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel m) => m.IsRemoveCurvesEnabled, DualBindingMode.OneWay);
            ReverseCurvesItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(11843), StringTable.Get(11867));
            ReverseCurvesItem.Click += (sender, e) => dataModel.ReverseSelectedCurves();
            ReverseCurvesItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel m) => m.IsReverseCurvesEnabled, DualBindingMode.OneWay);
            ToggleCurvesItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(11881), StringTable.Get(11900));
            ToggleCurvesItem.Click += (sender, e) => dataModel.ToggleSelectedCurveSides();
            ToggleCurvesItem.BindDataContext(i => i.Enabled, (ProfileToolpathPanel m) => m.IsToggleCurvesEnabled, DualBindingMode.OneWay);

            Items.AddRange(new MenuItem[] { RemoveCurvesItem, ReverseCurvesItem, ToggleCurvesItem });
        }
        /// <summary>
        /// Same model-keyed caching as the other menus.
        /// </summary>
        internal static MultiCurveContextMenu GetOrCreate(FiveAxisProfileViewModel dataModel) {
            if (instance == null || dataModel != MultiCurveContextMenu.dataModel) {
                MultiCurveContextMenu.dataModel = dataModel;
                instance = new MultiCurveContextMenu();
            }
            return instance;
        }
    }

    /// <summary>
    /// Row of actions on one selected tool axis. The field declaration order differs from the
    /// display order, and the order users see comes from the Items list at the end of the
    /// constructor.
    /// </summary>
    internal class AxisToolbar : Panel {
        static AxisToolbar instance;
        static FiveAxisProfileViewModel dataModel;

        ImageView MoveToolAxes;
        ImageView RemoveToolAxes;
        ImageView CopyToolAxes;
        ImageView RotateToolAxes;
        ImageView AlignToolAxes;
        ImageView SetToolAxesOrientations;
        /// <summary>
        /// All six buttons bind Enabled to FiveAxisProfileViewModel flags. The Move button invokes
        /// AddToolAxisOnCurve and the Copy button invokes AddToolAxisOffCurve.
        /// </summary>
        AxisToolbar() {
            RemoveToolAxes = WidgetFactory.IconButton.CreateIconButtonTwo($"36db9304-44ef-4b36-b58f-57c3615072c7", () => dataModel.RemoveSelectedAxis(), CurveTreePanel.ColumnWidthOffset - 4);
            RemoveToolAxes.BindDataContext(c => c.Enabled, (FiveAxisProfileViewModel m) => m.IsRemoveAxisEnabled, DualBindingMode.OneWay);
            MoveToolAxes = new WidgetFactory.IconButton($"12D9C21E-1444-4620-B1B8-37889A532054", "MoveToolAxes", RG.Get(RG.UI_MOVE_TOOL_AXES_TOOLTIP), () => dataModel.AddToolAxisOnCurve(), CurveTreePanel.ColumnWidthOffset - 4);
            MoveToolAxes.BindDataContext(c => c.Enabled, (FiveAxisProfileViewModel m) => m.IsMoveAxisEnabled, DualBindingMode.OneWay);
            CopyToolAxes = new WidgetFactory.IconButton($"05E886B1-E9A0-4162-B8E8-0BD996E50670", "CopyToolAxes", RG.Get(RG.UI_COPY_TOOL_AXES_TOOLTIP), () => dataModel.AddToolAxisOffCurve(), CurveTreePanel.ColumnWidthOffset - 4);
            CopyToolAxes.BindDataContext(c => c.Enabled, (FiveAxisProfileViewModel m) => m.IsCopyAxisEnabled, DualBindingMode.OneWay);
            RotateToolAxes = new WidgetFactory.IconButton($"b1abb2f1-edb5-4f10-b1d6-08a3ce9008e6", "RotateToolAxes", RG.Get(RG.UI_ROTATE_TOOL_AXES_TOOLTIP), () => dataModel.RotateToolAxis(), CurveTreePanel.ColumnWidthOffset - 4);
            RotateToolAxes.BindDataContext(c => c.Enabled, (FiveAxisProfileViewModel m) => m.IsRotateAxisEnabled, DualBindingMode.OneWay);
            AlignToolAxes = new WidgetFactory.IconButton($"440ddffb-5cfb-475e-8fdc-f6d2ed99ff02", "AlignToolAxes", RG.Get(RG.UI_ALIGN_TOOL_AXES_TOOLTIP), () => dataModel.SetToolAxisDirection(), CurveTreePanel.ColumnWidthOffset - 4);
            AlignToolAxes.BindDataContext(c => c.Enabled, (FiveAxisProfileViewModel m) => m.IsAlignAxisEnabled, DualBindingMode.OneWay);
            // This button calls PlaceToolAxisOnMachine and is enabled by
            // IsSetAxisOrientationEnabled.
            SetToolAxesOrientations = new WidgetFactory.IconButton($"30ef1710-a8c8-48b3-bf63-a4890ebae1d2", "SetToolAxesOrientations", RG.Get(RG.UI_SET_TOOL_AXES_ORIENTATION_TOOLTIP), () => dataModel.PlaceToolAxisOnMachine(), CurveTreePanel.ColumnWidthOffset - 4);
            SetToolAxesOrientations.BindDataContext(c => c.Enabled, (FiveAxisProfileViewModel m) => m.IsSetAxisOrientationEnabled, DualBindingMode.OneWay);

            // Buttons appear in the order remove, move, copy, rotate, align, set orientation,
            // which is also the order of AxisContextMenu.
            Content = new StackLayout {
                Spacing = 3,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items = {
                    RemoveToolAxes,
                    MoveToolAxes,
                    CopyToolAxes,
                    RotateToolAxes,
                    AlignToolAxes,
                    SetToolAxesOrientations,
                    null }
            };
        }
        /// <summary>
        /// Returns the cached toolbar unless this is the first call or the model differs from the
        /// one stored.
        /// </summary>
        internal static AxisToolbar GetOrCreate(FiveAxisProfileViewModel dataModel) {
            if (instance == null || dataModel != AxisToolbar.dataModel) {
                AxisToolbar.dataModel = dataModel;
                instance = new AxisToolbar();
            }
            return instance;
        }
    }

    /// <summary>
    /// Right-click counterpart of AxisToolbar, with the same six actions, model methods and enabled
    /// flags.
    /// </summary>
    internal class AxisContextMenu : ContextMenu {
        static AxisContextMenu instance;
        static FiveAxisProfileViewModel dataModel;

        ButtonMenuItem MoveAxisItem;
        ButtonMenuItem RemoveAxisItem;
        ButtonMenuItem CopyAxisItem;
        ButtonMenuItem RotateAxisItem;
        ButtonMenuItem AlignAxisItem;
        ButtonMenuItem SetAxisOrientationItem;
        /// <summary>
        /// Unlike the toolbar, this menu sets its own DataContext to the cached model before
        /// binding. Only the copy and set-orientation items get icons; the move, rotate and align
        /// items are plain menu items.
        /// </summary>
        AxisContextMenu() {
            DataContext = dataModel;
            RemoveAxisItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(12124));
            RemoveAxisItem.Click += (sender, e) => dataModel.RemoveSelectedAxis();
            RemoveAxisItem.BindDataContext(i => i.Enabled, (FiveAxisProfileViewModel m) => m.IsRemoveAxisEnabled, DualBindingMode.OneWay);
            MoveAxisItem = WidgetFactory.CreateMenuItem(StringTable.Get(12140));
            MoveAxisItem.Click += (sender, e) => dataModel.AddToolAxisOnCurve();
            MoveAxisItem.BindDataContext(i => i.Enabled, (FiveAxisProfileViewModel m) => m.IsMoveAxisEnabled, DualBindingMode.OneWay);
            CopyAxisItem = WidgetFactory.CreateMenuItemWithIconFour(StringTable.Get(12134));
            CopyAxisItem.Click += (sender, e) => dataModel.AddToolAxisOffCurve();
            CopyAxisItem.BindDataContext(i => i.Enabled, (FiveAxisProfileViewModel m) => m.IsCopyAxisEnabled, DualBindingMode.OneWay);
            RotateAxisItem = WidgetFactory.CreateMenuItem(StringTable.Get(12152));
            RotateAxisItem.Click += (sender, e) => dataModel.RotateToolAxis();
            RotateAxisItem.BindDataContext(i => i.Enabled, (FiveAxisProfileViewModel m) => m.IsRotateAxisEnabled, DualBindingMode.OneWay);
            AlignAxisItem = WidgetFactory.CreateMenuItem(StringTable.Get(12044));
            AlignAxisItem.Click += (sender, e) => dataModel.SetToolAxisDirection();
            AlignAxisItem.BindDataContext(i => i.Enabled, (FiveAxisProfileViewModel m) => m.IsAlignAxisEnabled, DualBindingMode.OneWay);
            SetAxisOrientationItem = WidgetFactory.CreateIconMenuItem(StringTable.Get(12039), StringTable.Get(12054));
            SetAxisOrientationItem.Click += (sender, e) => dataModel.PlaceToolAxisOnMachine();
            SetAxisOrientationItem.BindDataContext(i => i.Enabled, (FiveAxisProfileViewModel m) => m.IsSetAxisOrientationEnabled, DualBindingMode.OneWay);

            // The array order gives remove, move, copy, rotate, align and set orientation,
            // matching AxisToolbar.
            Items.AddRange(new MenuItem[] { RemoveAxisItem, MoveAxisItem, CopyAxisItem, RotateAxisItem, AlignAxisItem, SetAxisOrientationItem });
        }
        /// <summary>
        /// The same one-instance-per-model cache as every other menu here.
        /// </summary>
        internal static AxisContextMenu GetOrCreate(FiveAxisProfileViewModel dataModel) {
            if (instance == null || dataModel != AxisContextMenu.dataModel) {
                AxisContextMenu.dataModel = dataModel;
                instance = new AxisContextMenu();
            }
            return instance;
        }
    }

    /// <summary>
    /// Single-button toolbar for removing several selected tool axes. It is enabled by
    /// IsRemoveAxesEnabled, separate from the single-axis IsRemoveAxisEnabled.
    /// </summary>
    internal class RemoveAxesToolbar : Panel {
        static RemoveAxesToolbar instance;
        static FiveAxisProfileViewModel dataModel;

        ImageView RemoveAxesButton;
        /// <summary>
        /// The only button calls RemoveSelectedAxes on the static model at click time.
        /// </summary>
        RemoveAxesToolbar() {
            RemoveAxesButton = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.Get(12070), () => dataModel.RemoveSelectedAxes(), CurveTreePanel.ColumnWidthOffset - 4);
            RemoveAxesButton.BindDataContext(c => c.Enabled, (FiveAxisProfileViewModel m) => m.IsRemoveAxesEnabled, DualBindingMode.OneWay);

            Content = new StackLayout {
                Spacing = 3,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items = { RemoveAxesButton, null }
            };
        }
        /// <summary>
        /// Rebuilt only on the first call or when a different model is passed.
        /// </summary>
        internal static RemoveAxesToolbar GetOrCreate(FiveAxisProfileViewModel dataModel) {
            if (instance == null || dataModel != RemoveAxesToolbar.dataModel) {
                RemoveAxesToolbar.dataModel = dataModel;
                instance = new RemoveAxesToolbar();
            }
            return instance;
        }
    }

    /// <summary>
    /// Context-menu counterpart of RemoveAxesToolbar, with one item bound to the same model method
    /// and enabled flag.
    /// </summary>
    internal class RemoveAxesContextMenu : ContextMenu {
        static RemoveAxesContextMenu instance;
        static FiveAxisProfileViewModel dataModel;

        ButtonMenuItem RemoveAxesItem;
        /// <summary>
        /// DataContext is assigned before the binding so that IsRemoveAxesEnabled is read from the
        /// cached model.
        /// </summary>
        RemoveAxesContextMenu() {
            DataContext = dataModel;
            RemoveAxesItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(12086));
            RemoveAxesItem.Click += (sender, e) => dataModel.RemoveSelectedAxes();
            RemoveAxesItem.BindDataContext(i => i.Enabled, (FiveAxisProfileViewModel m) => m.IsRemoveAxesEnabled, DualBindingMode.OneWay);

            Items.Add(RemoveAxesItem);
        }
        /// <summary>
        /// Same model-keyed single-instance cache as the other toolbars and menus in this dialog.
        /// </summary>
        internal static RemoveAxesContextMenu GetOrCreate(FiveAxisProfileViewModel dataModel) {
            if (instance == null || dataModel != RemoveAxesContextMenu.dataModel) {
                RemoveAxesContextMenu.dataModel = dataModel;
                instance = new RemoveAxesContextMenu();
            }
            return instance;
        }
    }

    #endregion
}
