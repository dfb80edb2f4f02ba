/*
 * Builds an Eto.Forms editor page for curve-offset toolpaths, with several sections that all share
 * one CurveOffsetViewModel. OffsetSettingsPanel sets that view model as its DataContext, so its
 * inputs write straight back to the model through two-way bindings and its enable states follow
 * one-way bindings. The toolbars and context menus run their clicks through a static view-model
 * field that GetInstance sets. Each toolbar keeps a single instance and just repoints that field
 * on every call. Each context menu is rebuilt whenever a different view model is passed in.
 */
using Eto.Forms;

/// <summary>
/// Page form whose sections edit one CurveOffsetViewModel. The view model is handed to the
/// HoleEditorForm base, which stores it in model, and the ViewModel property reads it back.
/// </summary>
internal class OffsetCurvePage : HoleEditorForm {

    internal OffsetCurvePage(CurveOffsetViewModel vm) : base(vm) {
        // The window title comes from the localized string table by numeric key, like every
        // visible text in this file.
        Title = StringTable.Get(7146);
    }

    protected CurveOffsetViewModel ViewModel {
        // The `as` cast yields null, not an exception, when model holds something other than a
        // CurveOffsetViewModel. Every section built in FillPanel would then receive null.
        get => model as CurveOffsetViewModel;
        set => model = value;
    }

    /// <summary>
    /// Sections are added in this order and are assumed to appear in that order. Each section gets
    /// the same ViewModel instance, so an edit in one is seen by the others through the shared
    /// model.
    /// </summary>
    protected override void FillPanel() {
        sections.AddItem(new ToolSelectorPanel(ViewModel));
        sections.AddItem(new DimensionPanel(ViewModel));
        sections.AddItem(new SafetyGeometryPanel(ViewModel));
        sections.AddItem(new LeadSettingsPanel(ViewModel));
        sections.AddItem(new OffsetSettingsPanel(ViewModel));
        sections.AddItem(new CurveTreePanel(ViewModel));
    }

    /// <summary>
    /// Scrollable section with the numeric milling, step-down and step-over settings. It has no
    /// code-behind state: each control is bound to a view-model property and reads and writes
    /// through that binding.
    /// </summary>
    internal class OffsetSettingsPanel : ScrollableSection {

        /// <summary>
        /// Kept separately from DataContext so that Help can call the view model directly.
        /// </summary>
        private CurveOffsetViewModel viewModel;
        private Eto.Forms.NumericMaskedTextBox<double> toleranceBox;
        private Eto.Forms.NumericMaskedTextBox<double> thicknessBox;
        private Eto.Forms.NumericMaskedTextBox<double> axialOffsetBox;
        private Eto.Forms.CheckBox outputArcsCheckBox;
        private Eto.Forms.ImageView helpIcon;
        private Eto.Forms.RadioButtonList cornerStyleList;
        private Eto.Forms.NumericMaskedTextBox<double> stepDownBox;
        private Eto.Forms.NumericMaskedTextBox<int> stepDownCountBox;
        private Eto.Forms.NumericMaskedTextBox<double> stepDownFinishBox;
        private Eto.Forms.CheckBox straightStepDownCheckBox;
        private Eto.Forms.NumericMaskedTextBox<double> stepOverBox;
        private Eto.Forms.NumericMaskedTextBox<int> stepOverCountBox;
        private Eto.Forms.NumericMaskedTextBox<double> stepOverFinishBox;
        private Eto.Forms.CheckBox straightStepOverCheckBox;
        private Eto.Forms.Label thicknessLabel;

        /// <summary>
        /// The two base arguments are string-table texts passed to ScrollableSection. DataContext
        /// is assigned before any binding below is created, so each BindDataContext call resolves
        /// against this view model.
        /// </summary>
        internal OffsetSettingsPanel(CurveOffsetViewModel vm) : base(StringTable.Get(7152), StringTable.Get(7051)) {
            viewModel = vm;
            DataContext = viewModel;

            // Enabled is the logical inverse of IsLocked read from the data context, one way only.
            // The whole panel and its children grey out while the form is locked, and nothing here
            // ever writes IsLocked.
            this.BindDataContext((OffsetSettingsPanel panel) => panel.Enabled, Binding.Property((ToolpathForm form) => form.IsLocked).Convert(locked => !locked), DualBindingMode.OneWay);

            // 전체 레이아웃
            Size = new Eto.Drawing.Size(365, -1);

            // 공구 수치 입력 영역
            toleranceBox = WidgetFactory.CreateDecimalInput(true, false);
            // Two-way: typing updates Tolerance, and a model change refreshes the box.
            toleranceBox.ValueBinding.BindDataContext((CurveOffsetViewModel x) => x.Tolerance, DualBindingMode.TwoWay);

            // Created with different factory flags from toleranceBox, as are axialOffsetBox and
            // the step boxes further down.
            thicknessBox = WidgetFactory.CreateDecimalInput(true, true);
            thicknessBox.ValueBinding.BindDataContext((CurveOffsetViewModel x) => x.Thickness, DualBindingMode.TwoWay);
            // Thickness is editable only when DriveCenterOfTool is false. When the tool drives
            // along its center, the box is disabled but keeps its bound value.
            thicknessBox.BindDataContext((NumericMaskedTextBox<double> tb) => tb.Enabled, Binding.Property((CurveOffsetViewModel x) => x.DriveCenterOfTool).Convert(value => !value), DualBindingMode.OneWay);

            thicknessLabel = WidgetFactory.CreateLabel(StringTable.Get(7070));
            // Its label uses the same inverted DriveCenterOfTool binding, so label and box always
            // grey out together.
            thicknessLabel.BindDataContext((Eto.Forms.Label label) => label.Enabled, Binding.Property((CurveOffsetViewModel x) => x.DriveCenterOfTool).Convert(value => !value), DualBindingMode.OneWay);

            outputArcsCheckBox = WidgetFactory.CreateCheckBox();
            // Two-way binding of the check state to an OutputArcs property on the data context.
            outputArcsCheckBox.CheckedBinding.BindDataContext((ProfileToolpathPanel x) => x.OutputArcs, DualBindingMode.TwoWay);

            axialOffsetBox = WidgetFactory.CreateDecimalInput(true, true);
            axialOffsetBox.ValueBinding.BindDataContext((CurveOffsetViewModel x) => x.AxialOffset, DualBindingMode.TwoWay);

            // The icon's click runs Help, which asks the view model to show its offset display. It
            // sits beside axialOffsetBox in the layout below.
            helpIcon = WidgetFactory.IconButton.CreateIconButtonSeven(null, () => Help(), 24);

            cornerStyleList = WidgetFactory.CreateRadioList(Orientation.Horizontal);
            // Each item uses the same string-table text for both arguments. Item 0 is the first
            // added and item 1 the second; the index binding below depends on this order.
            cornerStyleList.Items.Add(WidgetFactory.CreateListItem(StringTable.Get(7058), StringTable.Get(7058)));
            cornerStyleList.Items.Add(WidgetFactory.CreateListItem(StringTable.Get(7080), StringTable.Get(7080)));
            // Maps corner style to radio index. Round gives 0 and any other style gives 1; going
            // back, index 0 gives Round and any nonzero index gives Sharp. For example, a model
            // value of Sharp selects item 1, and clicking item 0 writes Round. A style other than
            // Round or Sharp would show as item 1 and be saved back as Sharp once the user touches
            // the list. The trailing 0, 0 are the default control and context values, so a missing
            // context shows item 0.
            cornerStyleList.SelectedIndexBinding.BindDataContext(
                Binding.Property((CurveOffsetViewModel x) => x.CornerStyle).Convert(
                    style => style != Rhino.Geometry.CurveOffsetCornerStyle.Round ? 1 : 0,
                    index => index != 0 ? Rhino.Geometry.CurveOffsetCornerStyle.Sharp : Rhino.Geometry.CurveOffsetCornerStyle.Round),
                DualBindingMode.TwoWay, 0, 0);

            // The four step-down controls bind to StepDown, StepDownCount, StepDownFinish and
            // UseStraightStepDownLinks. The step-over set that follows mirrors them exactly.
            stepDownBox = WidgetFactory.CreateDecimalInput(true, false);
            stepDownBox.ValueBinding.BindDataContext((CurveOffsetViewModel x) => x.StepDown, DualBindingMode.TwoWay);

            // Counts use an integer input, so the bound StepDownCount is an int.
            stepDownCountBox = WidgetFactory.CreateIntegerInput(false, false);
            stepDownCountBox.ValueBinding.BindDataContext((CurveOffsetViewModel x) => x.StepDownCount, DualBindingMode.TwoWay);

            stepDownFinishBox = WidgetFactory.CreateDecimalInput(true, false);
            stepDownFinishBox.ValueBinding.BindDataContext((CurveOffsetViewModel x) => x.StepDownFinish, DualBindingMode.TwoWay);

            straightStepDownCheckBox = WidgetFactory.CreateCheckBox();
            straightStepDownCheckBox.CheckedBinding.BindDataContext((CurveOffsetViewModel x) => x.UseStraightStepDownLinks, DualBindingMode.TwoWay);

            stepOverBox = WidgetFactory.CreateDecimalInput(true, false);
            stepOverBox.ValueBinding.BindDataContext((CurveOffsetViewModel x) => x.StepOver, DualBindingMode.TwoWay);

            stepOverCountBox = WidgetFactory.CreateIntegerInput(false, false);
            stepOverCountBox.ValueBinding.BindDataContext((CurveOffsetViewModel x) => x.StepOverCount, DualBindingMode.TwoWay);

            stepOverFinishBox = WidgetFactory.CreateDecimalInput(true, false);
            stepOverFinishBox.ValueBinding.BindDataContext((CurveOffsetViewModel x) => x.StepOverFinish, DualBindingMode.TwoWay);

            straightStepOverCheckBox = WidgetFactory.CreateCheckBox();
            straightStepOverCheckBox.CheckedBinding.BindDataContext((CurveOffsetViewModel x) => x.UseStraightStepOverLinks, DualBindingMode.TwoWay);

            // Step Down and Step Over panels
            Eto.Forms.GroupBox stepDownGroup = new Eto.Forms.GroupBox {
                Text = StringTable.Get(6267),
                Content = new Eto.Forms.TableLayout {
                    Rows = {
                        new Eto.Forms.TableRow {
                            // In each row a string-table text becomes the label cell and the bound
                            // control the value cell. Row order here sets the visual order only;
                            // the bindings are unaffected.
                            Cells = { StringTable.Get(6257), stepDownBox },
                        },
                        new Eto.Forms.TableRow {
                            Cells = { StringTable.Get(6149), stepDownCountBox },
                        },
                        new Eto.Forms.TableRow {
                            Cells = { StringTable.Get(6167), stepDownFinishBox },
                        },
                        new Eto.Forms.TableRow {
                            Cells = { StringTable.Get(6182), straightStepDownCheckBox },
                        },
                    },
                    Spacing = new Eto.Drawing.Size(2, 2),
                },
                Padding = 5,
            };

            // Same four-row layout as stepDownGroup, holding the step-over controls.
            Eto.Forms.GroupBox stepOverGroup = new Eto.Forms.GroupBox {
                Text = StringTable.Get(6345),
                Content = new Eto.Forms.TableLayout {
                    Rows = {
                        new Eto.Forms.TableRow {
                            Cells = { StringTable.Get(6343), stepOverBox },
                        },
                        new Eto.Forms.TableRow {
                            Cells = { StringTable.Get(6363), stepOverCountBox },
                        },
                        new Eto.Forms.TableRow {
                            Cells = { StringTable.Get(6373), stepOverFinishBox },
                        },
                        new Eto.Forms.TableRow {
                            Cells = { StringTable.Get(6395), straightStepOverCheckBox },
                        },
                    },
                    Spacing = new Eto.Drawing.Size(2, 2),
                },
                Padding = 5,
            };

            // Layout Attachment
            GroupBox millingInfoGroup = new Eto.Forms.GroupBox {
                Text = StringTable.Get(7092),
                Content = new Eto.Forms.TableLayout {
                    Rows = {
                        new Eto.Forms.TableRow {
                            // AutoSized keeps the box at its natural width instead of stretching
                            // to fill the cell. The thickness row below uses thicknessLabel, not a
                            // plain string, so its bound Enabled state takes effect.
                            Cells = { StringTable.Get(7090), TableLayout.AutoSized(toleranceBox) },
                        },
                        new Eto.Forms.TableRow {
                            Cells = { thicknessLabel, TableLayout.AutoSized(thicknessBox) },
                        },
                        new Eto.Forms.TableRow {
                            Cells = { StringTable.Get(6214), outputArcsCheckBox },
                        },
                        new Eto.Forms.TableRow {
                            Cells = {
                                StringTable.Get(6235),
                                TableLayout.AutoSized(new Eto.Forms.StackLayout {
                                    Spacing = 2,
                                    Orientation = Orientation.Horizontal,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Items = {
                                        axialOffsetBox,
                                        helpIcon, null
                                    }
                                })
                            }
                        },
                        new Eto.Forms.TableRow {
                            Cells = { StringTable.Get(6244), TableLayout.AutoSized(cornerStyleList) },
                        },
                    },
                    Spacing = new Eto.Drawing.Size(2, 2),
                },
                Padding = 5,
            };

            // The three groups are stacked at their natural size. The trailing null row takes up
            // any leftover height, so the groups stay packed at the top of the scroll area.
            Content = new Eto.Forms.TableLayout {
                Padding = 5,
                Spacing = new Eto.Drawing.Size(5, 5),
                Rows = {
                    TableLayout.AutoSized(millingInfoGroup),
                    TableLayout.AutoSized(stepDownGroup),
                    TableLayout.AutoSized(stepOverGroup),
                    null,
                }
            };
        }

        /// <summary>
        /// Runs from helpIcon's click and only forwards to the view model's ShowOffset.
        /// </summary>
        private void Help() {
            viewModel.ShowOffset();
        }
    }

    /// <summary>
    /// Vertical column of buttons for picking, clearing, reversing all and toggling the sides of
    /// all curves. One shared instance exists per process. Its click handlers read the static
    /// _dataContext when clicked, so they act on the view model given to the most recent
    /// GetInstance call.
    /// </summary>
    internal class CurveClearToolbar : Eto.Forms.Panel {
        private static CurveClearToolbar _instance;
        /// <summary>
        /// Static, so it is shared by the single instance. GetInstance overwrites it every time.
        /// </summary>
        private static CurveOffsetViewModel _dataContext;

        Eto.Forms.ImageView layPick;
        Eto.Forms.ImageView layClear;
        Eto.Forms.ImageView layReverseAll;
        Eto.Forms.ImageView layToggleAll;

        private CurveClearToolbar() {
            // The lambda reads _dataContext at click time rather than capturing a view model.
            // Every button is sized to CurveTreePanel.ColumnWidthOffset - 4.
            layPick = WidgetFactory.IconButton.CreateIconButtonOne(StringTable.Get(6300), () => _dataContext.PickCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            layClear = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.Get(6290), () => _dataContext.ClearCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            // The toolbar sets no DataContext of its own, so this one-way Enabled binding resolves
            // against whatever data context the toolbar inherits from its container.
            layClear.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsClearCurvesEnabled, DualBindingMode.OneWay);

            // Built with the three-text IconButton constructor; the handler and width follow the
            // same pattern as the factory-made buttons.
            layReverseAll = new WidgetFactory.IconButton(StringTable.Get(6307), StringTable.Get(6331), StringTable.Get(6468), () => _dataContext.ReverseAllCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            layReverseAll.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsReverseAllCurvesEnabled, DualBindingMode.OneWay);

            layToggleAll = new WidgetFactory.IconButton(StringTable.Get(6488), StringTable.Get(6483), StringTable.Get(6527), () => _dataContext.ToggleAllCurveSides(), CurveTreePanel.ColumnWidthOffset - 4);
            layToggleAll.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsToggleAllCurvesEnabled, DualBindingMode.OneWay);

            Content =
                new Eto.Forms.StackLayout {
                    Spacing = 3,
                    Orientation = Orientation.Vertical,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Items = {
                            layPick,
                            layClear,
                            layReverseAll,
                            layToggleAll, null
                        }
                };
        }

        /// <summary>
        /// Creates the toolbar lazily on the first call and reuses it afterwards. _dataContext is
        /// replaced on every call. For example, GetInstance(A) then GetInstance(B) returns the same
        /// panel both times, and its buttons then act on B.
        /// </summary>
        internal static CurveClearToolbar GetInstance(CurveOffsetViewModel vm) {
            if (_instance == null) {
                _instance = new CurveClearToolbar();
            }
            _dataContext = vm;
            return _instance;
        }
    }

    /// <summary>
    /// Horizontal row of buttons for actions on a single curve: remove, reverse, toggle side, set
    /// start, tabs, find duplicates and add to document. Like CurveClearToolbar, it is one shared
    /// instance whose clicks go to the view model from the latest GetInstance call.
    /// </summary>
    internal class CurveEditToolbar : Eto.Forms.Panel {
        private static CurveEditToolbar _instance;
        private static CurveOffsetViewModel _dataContext;

        Eto.Forms.ImageView layRemove;
        Eto.Forms.ImageView layReverse;
        Eto.Forms.ImageView layToggle;
        Eto.Forms.ImageView layStart;
        Eto.Forms.ImageView layTabs;
        Eto.Forms.ImageView layFindDuplicates;
        Eto.Forms.ImageView layAddToDocument;

        private CurveEditToolbar() {
            // Removes only the selected curve. CurvesToolbar handles removal of a multi-selection.
            layRemove = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.Get(6514), () => _dataContext.RemoveSelectedCurve(), CurveTreePanel.ColumnWidthOffset - 4);

            layRemove.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsRemoveCurveEnabled, DualBindingMode.OneWay);

            layReverse = new WidgetFactory.IconButton(StringTable.Get(6403), StringTable.Get(6427), StringTable.Get(6436), () => _dataContext.ReverseCurve(), CurveTreePanel.ColumnWidthOffset - 4);
            layReverse.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsReverseCurveEnabled, DualBindingMode.OneWay);

            layToggle = new WidgetFactory.IconButton(StringTable.Get(6458), StringTable.Get(6605), StringTable.Get(6617), () => _dataContext.ToggleCurveSide(), CurveTreePanel.ColumnWidthOffset - 4);
            layToggle.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsToggleCurveSideEnabled, DualBindingMode.OneWay);

            // Starts the view model's interactive start-point picking when clicked.
            layStart = new WidgetFactory.IconButton(
                StringTable.Get(6635),
                StringTable.Get(6649),
                StringTable.Get(6528),
                () => _dataContext.SetStartPointInteractively(),
                CurveTreePanel.ColumnWidthOffset - 4
            );
            // Each edit button except the last has its own Is...Enabled flag on the inherited data
            // context.
            layStart.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsSetStartPointEnabled, DualBindingMode.OneWay);

            layTabs = new WidgetFactory.IconButton(StringTable.Get(6544), StringTable.Get(6568), StringTable.Get(6585), () => _dataContext.EditTabsInteractively(), CurveTreePanel.ColumnWidthOffset - 4);
            layTabs.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsSetTabsEnabled, DualBindingMode.OneWay);

            layFindDuplicates = new WidgetFactory.IconButton(StringTable.Get(6578), StringTable.Get(7748), StringTable.Get(7767), () => _dataContext.FindDuplicateCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            layFindDuplicates.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsFindDuplicatesEnabled, DualBindingMode.OneWay);

            // Unlike the other buttons in this row, this one gets no Enabled binding.
            layAddToDocument = WidgetFactory.IconButton.CreateIconButtonOne(StringTable.Get(7783), () => _dataContext.AddCurveToDocument(), CurveTreePanel.ColumnWidthOffset - 4);

            Content =
                new Eto.Forms.StackLayout {
                    Spacing = 3,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items = {
                            layRemove,
                            layReverse,
                            layToggle,
                            layStart,
                            layTabs,
                            layFindDuplicates,
                            layAddToDocument, null
                        }
                };
        }

        /// <summary>
        /// Same lazy-single-instance pattern as CurveClearToolbar.GetInstance. The view model is
        /// swapped on every call, never the panel.
        /// </summary>
        internal static CurveEditToolbar GetInstance(CurveOffsetViewModel vm) {
            if (_instance == null) {
                _instance = new CurveEditToolbar();
            }
            _dataContext = vm;
            return _instance;
        }
    }

    /// <summary>
    /// Right-click menu offering the same single-curve actions as CurveEditToolbar. Unlike the
    /// toolbars, it sets its own DataContext and is rebuilt when the view model changes.
    /// </summary>
    internal class CurveContextMenu : Eto.Forms.ContextMenu {
        private static CurveContextMenu _instance;
        private static CurveOffsetViewModel _dataContext;

        Eto.Forms.ButtonMenuItem removeCurveMenu;
        Eto.Forms.ButtonMenuItem reverseMenu;
        Eto.Forms.ButtonMenuItem toggleSideMenu;
        Eto.Forms.ButtonMenuItem setStartMenu;
        Eto.Forms.ButtonMenuItem addTabMenu;
        Eto.Forms.ButtonMenuItem findDuplicateMenu;
        Eto.Forms.ButtonMenuItem addToDocumentMenu;

        private CurveContextMenu() {
            // Reads the static field, which GetInstance assigns before calling this constructor.
            // If those two steps were swapped, the menu's bindings would use the previous view
            // model or null.
            DataContext = _dataContext;

            removeCurveMenu = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(7693));
            // Like the toolbar buttons, the click handler reads _dataContext when the menu item is
            // clicked.
            removeCurveMenu.Click += (sender, e) => _dataContext.RemoveSelectedCurve();
            removeCurveMenu.BindDataContext((Eto.Forms.ButtonMenuItem label) => label.Enabled, (ProfileToolpathPanel x) => x.IsRemoveCurveEnabled, DualBindingMode.OneWay);

            reverseMenu = WidgetFactory.CreateIconMenuItem(StringTable.Get(7710), StringTable.Get(7702));
            reverseMenu.Click += (sender, e) => _dataContext.ReverseCurve();
            reverseMenu.BindDataContext((Eto.Forms.ButtonMenuItem label) => label.Enabled, (ProfileToolpathPanel x) => x.IsReverseCurveEnabled, DualBindingMode.OneWay);

            toggleSideMenu = WidgetFactory.CreateIconMenuItem(StringTable.Get(7716), StringTable.Get(7743));
            toggleSideMenu.Click += (sender, e) => _dataContext.ToggleCurveSide();
            toggleSideMenu.BindDataContext((Eto.Forms.ButtonMenuItem label) => label.Enabled, (ProfileToolpathPanel x) => x.IsToggleCurveSideEnabled, DualBindingMode.OneWay);

            setStartMenu = WidgetFactory.CreateIconMenuItem(StringTable.Get(7881), StringTable.Get(7903));
            setStartMenu.Click += (sender, e) => _dataContext.SetStartPointInteractively();
            setStartMenu.BindDataContext((Eto.Forms.ButtonMenuItem label) => label.Enabled, (ProfileToolpathPanel x) => x.IsSetStartPointEnabled, DualBindingMode.OneWay);

            addTabMenu = WidgetFactory.CreateIconMenuItem(StringTable.Get(7919), StringTable.Get(7911));
            addTabMenu.Click += (sender, e) => _dataContext.EditTabsInteractively();
            addTabMenu.BindDataContext((Eto.Forms.ButtonMenuItem label) => label.Enabled, (ProfileToolpathPanel x) => x.IsSetTabsEnabled, DualBindingMode.OneWay);

            findDuplicateMenu = WidgetFactory.CreateMenuItemWithIconFour(StringTable.Get(7928));
            findDuplicateMenu.Click += (sender, e) => _dataContext.FindDuplicateCurves();
            findDuplicateMenu.BindDataContext((Eto.Forms.ButtonMenuItem label) => label.Enabled, (ProfileToolpathPanel x) => x.IsFindDuplicatesEnabled, DualBindingMode.OneWay);

            addToDocumentMenu = WidgetFactory.CreateMenuItemWithIconOne(StringTable.Get(7816));
            // As in CurveEditToolbar, the add-to-document entry gets no Enabled binding.
            addToDocumentMenu.Click += (sender, e) => _dataContext.AddCurveToDocument();

            // Menu entries appear in this array order.
            Items.AddRange(new[] { removeCurveMenu, reverseMenu, toggleSideMenu, setStartMenu, addTabMenu, findDuplicateMenu, addToDocumentMenu });
        }

        /// <summary>
        /// Rebuilds the menu whenever the view model differs by reference, so the menu's
        /// DataContext always matches the view model it acts on. For example, calls with A, A, B
        /// create a menu, return the same one, then create a new one bound to B. The earlier menu
        /// is no longer held by this field.
        /// </summary>
        internal static CurveContextMenu GetInstance(CurveOffsetViewModel vm) {
            if ((_instance == null) || (_dataContext != vm)) {
                _dataContext = vm;
                _instance = new CurveContextMenu();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Horizontal row of buttons acting on all selected curves: remove, reverse and toggle sides.
    /// It shares the toolbar pattern of one instance whose target view model is replaced by each
    /// GetInstance call.
    /// </summary>
    internal class CurvesToolbar : Eto.Forms.Panel {
        private static CurvesToolbar _instance;
        private static CurveOffsetViewModel _dataContext;

        Eto.Forms.ImageView layRemoveSelected;
        Eto.Forms.ImageView layReverseSelected;
        Eto.Forms.ImageView layToggleSelected;

        private CurvesToolbar() {
            // Calls the plural RemoveSelectedCurves, and its enabled flag is
            // IsRemoveCurvesEnabled, which is separate from the single-curve flag.
            layRemoveSelected = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.Get(7830), () => _dataContext.RemoveSelectedCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            layRemoveSelected.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsRemoveCurvesEnabled, DualBindingMode.OneWay);

            layReverseSelected = new WidgetFactory.IconButton(StringTable.Get(7847), StringTable.Get(7871), StringTable.Get(8008), () => _dataContext.ReverseSelectedCurves(), CurveTreePanel.ColumnWidthOffset - 4);
            layReverseSelected.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsReverseCurvesEnabled, DualBindingMode.OneWay);

            layToggleSelected = new WidgetFactory.IconButton(StringTable.Get(8030), StringTable.Get(8017), StringTable.Get(8061), () => _dataContext.ToggleSelectedCurveSides(), CurveTreePanel.ColumnWidthOffset - 4);
            layToggleSelected.BindDataContext((Eto.Forms.ImageView label) => label.Enabled, (ProfileToolpathPanel x) => x.IsToggleCurvesEnabled, DualBindingMode.OneWay);

            Content =
                new Eto.Forms.StackLayout {
                    Spacing = 3,
                    Orientation = Orientation.Horizontal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items = {
                            layRemoveSelected,
                            layReverseSelected,
                            layToggleSelected, null
                        }
                };
        }

        /// <summary>
        /// Lazily creates the single panel and then repoints _dataContext on every call.
        /// </summary>
        internal static CurvesToolbar GetInstance(CurveOffsetViewModel vm) {
            if (_instance == null) {
                _instance = new CurvesToolbar();
            }
            _dataContext = vm;
            return _instance;
        }
    }

    /// <summary>
    /// Right-click menu with the multi-selection actions that CurvesToolbar also offers. It is
    /// rebuilt per view model in the same way as CurveContextMenu.
    /// </summary>
    internal class CurvesContextMenu : Eto.Forms.ContextMenu {
        private static CurvesContextMenu _instance;
        private static CurveOffsetViewModel _dataContext;

        Eto.Forms.ButtonMenuItem removeCurvesMenu;
        Eto.Forms.ButtonMenuItem reverseCurvesMenu;
        Eto.Forms.ButtonMenuItem toggleCurvesMenu;

        private CurvesContextMenu() {
            // Depends on GetInstance assigning _dataContext before construction, as in
            // CurveContextMenu.
            DataContext = _dataContext;

            removeCurvesMenu = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.Get(7951));
            removeCurvesMenu.Click += (sender, e) => _dataContext.RemoveSelectedCurves();
            removeCurvesMenu.BindDataContext((Eto.Forms.ButtonMenuItem label) => label.Enabled, (ProfileToolpathPanel x) => x.IsRemoveCurvesEnabled, DualBindingMode.OneWay);

            reverseCurvesMenu = WidgetFactory.CreateIconMenuItem(StringTable.Get(7960), StringTable.Get(7952));
            reverseCurvesMenu.Click += (sender, e) => _dataContext.ReverseSelectedCurves();
            reverseCurvesMenu.BindDataContext((Eto.Forms.ButtonMenuItem label) => label.Enabled, (ProfileToolpathPanel x) => x.IsReverseCurvesEnabled, DualBindingMode.OneWay);

            toggleCurvesMenu = WidgetFactory.CreateIconMenuItem(StringTable.Get(7974), StringTable.Get(7993));
            toggleCurvesMenu.Click += (sender, e) => _dataContext.ToggleSelectedCurveSides();
            toggleCurvesMenu.BindDataContext((Eto.Forms.ButtonMenuItem label) => label.Enabled, (ProfileToolpathPanel x) => x.IsToggleCurvesEnabled, DualBindingMode.OneWay);

            // Entries appear in this order: remove, reverse, toggle.
            Items.AddRange(new[] { removeCurvesMenu, reverseCurvesMenu, toggleCurvesMenu });
        }

        /// <summary>
        /// A new menu is built only when none exists yet or when vm is a different reference from
        /// the stored one. Otherwise the cached menu is returned unchanged.
        /// </summary>
        internal static CurvesContextMenu GetInstance(CurveOffsetViewModel vm) {
            if ((_instance == null) || (_dataContext != vm)) {
                _dataContext = vm;
                _instance = new CurvesContextMenu();
            }
            return _instance;
        }
    }
}
