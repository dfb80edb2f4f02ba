/*
 * Builds the Trim page of a hole editor form and the curve-editing controls it uses. The page
 * fills its section list with eight panels that all get the same curve offset view model. The
 * options panel binds tolerance, gap, arc output, extra offset and corner style to that model. The
 * nested toolbar, edit strip, bulk strip and two context menus turn clicks into view model calls
 * and bind most controls' Enabled state to flags on the data context. Each of those five classes
 * keeps one static instance with the view model it was built for, and rebuilds both when a
 * different model is asked for.
 */
using System;
using System.Linq.Expressions;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;

class CurveOffsetPage2 : HoleEditorForm
{
  /// <summary>
  /// Reads the base field through an `as` cast, so it yields null when the stored model is not a
  /// CurveOffsetViewModel2; the setter writes the same base field.
  /// </summary>
  protected CurveOffsetViewModel2 ViewModel { get => model as CurveOffsetViewModel2; set => model = value; }

  /// <summary>
  /// Adds eight sections to the base form's section list in this order, each built around the same
  /// view model instance read through the property above.
  /// </summary>
  protected override void FillPanel()
  {
    sections.AddItem(new RFrameDialog(ViewModel));
    sections.AddItem(new StatusSection(ViewModel));
    sections.AddItem(new ToolSelectorPanel(ViewModel));
    sections.AddItem(new DimensionPanel(ViewModel));
    sections.AddItem(new SafetyGeometryPanel(ViewModel));
    sections.AddItem(new LeadSettingsPanel(ViewModel));
    sections.AddItem(new OffsetOptionsPanel(ViewModel));
    sections.AddItem(new CurveTreePanel(ViewModel));
  }

  /// <summary>
  /// The view model goes to the base constructor first; the title is set only after the base
  /// constructor has finished.
  /// </summary>
  internal CurveOffsetPage2(CurveOffsetViewModel2 viewmodel) : base(viewmodel)
  {
    Title = "Trim";
  }

  /// <summary>
  /// Options group for tolerance, thickness (labelled "gap"), arc output, extra offset and corner
  /// style.
  /// </summary>
  internal class OffsetOptionsPanel : ScrollableSection
  {
    /// <summary>
    /// The panel stores the view model and also makes it the DataContext, so the DataContext
    /// bindings below resolve against it.
    /// </summary>
    internal OffsetOptionsPanel(CurveOffsetViewModel2 viewmodel)
    : base("Options", "Options")
    {
      viewModel = viewmodel;
      DataContext = viewModel;

      // One-way inverted binding: when IsLocked becomes true the whole panel, and so every input
      // in it, turns disabled; the panel never writes back.
      this.BindDataContext(r => r.Enabled, Binding.Property((ToolpathForm r) => r.IsLocked).Convert(v => !v), DualBindingMode.OneWay);

      // Width is fixed at 365; a height of -1 leaves the height to Eto's automatic sizing.
      Size = new Eto.Drawing.Size(365, -1);

      // Tolerance and thickness share the same decimal input factory; the second flag differs, so
      // thickness and offset are built with it set while tolerance is not.
      toleranceBox = WidgetFactory.CreateDecimalInput(true, false);
      toleranceBox.ValueBinding.BindDataContext((CurveOffsetViewModel2 r) => r.Tolerance);

      thicknessBox = WidgetFactory.CreateDecimalInput(true, true);
      thicknessBox.ValueBinding.BindDataContext((CurveOffsetViewModel2 r) => r.Thickness);
      // The thickness input and its label are disabled while the tool is driven on its center, since
      // the thickness value does not apply then; both use the same inverted binding so they stay in
      // step.
      thicknessBox.BindDataContext(r => r.Enabled, Binding.Property((CurveOffsetViewModel2 r) => r.DriveCenterOfTool).Convert(v => !v), DualBindingMode.OneWay);

      thicknessLabel = WidgetFactory.CreateLabel("gap");
      thicknessLabel.BindDataContext(r => r.Enabled, Binding.Property((CurveOffsetViewModel2 r) => r.DriveCenterOfTool).Convert(v => !v), DualBindingMode.OneWay);

      outputArcsCheckBox = WidgetFactory.CreateCheckBox();
      // The cast to bool? is needed because Eto's CheckBox binds a nullable checked state.
      outputArcsCheckBox.CheckedBinding.BindDataContext((ProfileToolpathPanel r) => (bool?)r.OutputArcs);

      axialOffsetBox = WidgetFactory.CreateDecimalInput(true, true);
      axialOffsetBox.ValueBinding.BindDataContext((CurveOffsetViewModel2 r) => r.AxialOffset);

      // The icon button opens the offset preview through the view model; it is placed both beside
      // the offset input and in its own row, and each layout holds its own control instance.
      showOffsetButton = WidgetFactory.IconButton.CreateIconButtonSeven(null, ShowOffset, 24);

      // The horizontal radio list holds exactly two items, so their indices are 0 for "Arc" and 1
      // for "Extend".
      cornerStyleList = WidgetFactory.CreateRadioList(Orientation.Horizontal);
      cornerStyleList.Items.Add(WidgetFactory.CreateListItem("Arc", "Arc"));
      cornerStyleList.Items.Add(WidgetFactory.CreateListItem("Extend", "Extend"));
      // Round maps to index 0 and any other corner style maps to index 1. In the other direction,
      // index 0 writes Round and any other index writes Sharp, including -1 when nothing is
      // selected. For example, a model value of Sharp selects "Extend", and clicking "Arc" stores
      // Round.
      cornerStyleList.SelectedIndexBinding.BindDataContext(
        Binding.Property((CurveOffsetViewModel2 r) => r.CornerStyle).Convert(
          v => v == CurveOffsetCornerStyle.Round ? 0 : 1,
          index => index == 0 ? CurveOffsetCornerStyle.Round : CurveOffsetCornerStyle.Sharp),
        DualBindingMode.TwoWay);

      // Outer layout: one auto-sized group box followed by a null row, which takes up the leftover
      // height so the group stays at the top.
      Content = new TableLayout
      {
        Padding = 5, Spacing = new Eto.Drawing.Size(5, 5), Rows =
        {
          TableLayout.AutoSized(new GroupBox
          {
            Padding = 5,
            Text = "Options",
            Content = new TableLayout
            {
              Spacing = new Eto.Drawing.Size(2, 2), Rows =
              {
                new TableRow( "Tolerance", TableLayout.AutoSized(toleranceBox)),
                new TableRow( thicknessLabel, TableLayout.AutoSized(thicknessBox)),
                new TableRow( "", outputArcsCheckBox),
                new TableRow( "Add Offset", TableLayout.AutoSized(new StackLayout
                {
                  Spacing = 2, Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Center,
                  Items =
                  {
                    axialOffsetBox, showOffsetButton, null
                  }
                })),
                new TableRow( TableLayout.AutoSized(WidgetFactory.IconButton.CreateIconButtonSeven(null, ShowOffset, 24)), null),
                new TableRow( "Corner Options", cornerStyleList)
              }
            }
          }),
          null
        }
      };
    }

    /// <summary>
    /// Used as the click callback for both icon buttons in the layout and forwards straight to the
    /// view model.
    /// </summary>
    void ShowOffset()
    {
      viewModel.ShowOffset();
    }

    /// <summary>
    /// Same view model as the DataContext, held so that ShowOffset can call it without a cast.
    /// </summary>
    CurveOffsetViewModel2 viewModel;
    NumericMaskedTextBox<double> toleranceBox;
    NumericMaskedTextBox<double> thicknessBox;
    NumericMaskedTextBox<double> axialOffsetBox;
    CheckBox outputArcsCheckBox;
    ImageView showOffsetButton;
    RadioButtonList cornerStyleList;
    /// <summary>
    /// Kept as a field because its Enabled state is bound the same way as the thickness box.
    /// </summary>
    Label thicknessLabel;
  }

  /// <summary>
  /// Vertical column of whole-list curve actions. The click lambdas read the static view model
  /// field when they run, not when the button is built.
  /// </summary>
  internal class CurveToolbarPanel : Eto.Forms.Panel
  {
    /// <summary>
    /// Shared single instance together with the view model it was built for; ForViewModel replaces
    /// both together.
    /// </summary>
    static CurveToolbarPanel m_toolbar;
    static CurveOffsetViewModel2 m_viewmodel;
    ImageView pick;
    ImageView clear;
    ImageView reverse;
    ImageView toggle;
    ImageView clearOrientations;

    CurveToolbarPanel()
    {
      // The pick button gets no Enabled binding, so it stays enabled whatever the data context
      // says.
      pick = WidgetFactory.IconButton.CreateIconButtonOne("offset.ico", () => m_viewmodel.PickCurves(), CurveTreePanel.ColumnWidthOffset - 4);

      clear = WidgetFactory.IconButton.CreateIconButtonTwo("delete_big.ico", () => m_viewmodel.ClearCurves(), CurveTreePanel.ColumnWidthOffset - 4);
      clear.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsClearCurvesEnabled, DualBindingMode.OneWay);

      // Every button in this column is 4 less than the tree panel's offset column width, so the
      // column fits inside it.
      reverse = new WidgetFactory.IconButton("flip.ico", "Flip All", "Reverses the direction of all curves", () => m_viewmodel.ReverseAllCurves(), CurveTreePanel.ColumnWidthOffset - 4);
      reverse.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsReverseAllCurvesEnabled, DualBindingMode.OneWay);

      toggle = new WidgetFactory.IconButton("toggle.png", "Toggle All", "Toggle offset side of all curves", () => m_viewmodel.ToggleAllCurveSides(), CurveTreePanel.ColumnWidthOffset - 4);
      toggle.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsToggleAllCurvesEnabled, DualBindingMode.OneWay);

      clearOrientations = WidgetFactory.IconButton.CreateIconButtonTwo("orientation.ico", () => m_viewmodel.ClearAllCurveOrientations(), CurveTreePanel.ColumnWidthOffset - 4);
      clearOrientations.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsClearAllCurveOrientationsEnabled, DualBindingMode.OneWay);

      // The trailing null item fills the rest of the vertical space, so the buttons stay packed at
      // the top.
      Content = new StackLayout
      {
        Spacing = 3, Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Items = { pick, clear, reverse, toggle, clearOrientations, null }
      };
    }

    /// <summary>
    /// Returns the cached toolbar when it was built for this same view model. Otherwise it stores
    /// the new model first and then builds a new toolbar, so lambdas run later read the new model.
    /// Only one toolbar exists at a time, so asking for a different model discards the previous
    /// one.
    /// </summary>
    internal static CurveToolbarPanel ForViewModel(CurveOffsetViewModel2 datacontext)
    {
      if (m_toolbar is null || datacontext != m_viewmodel)
      {
        m_viewmodel = datacontext;
        m_toolbar = new CurveToolbarPanel();
      }
      return m_toolbar;
    }
  }

  /// <summary>
  /// Horizontal strip of actions on the single selected curve. The shared instance and rebuild rule
  /// are the same as in the toolbar above.
  /// </summary>
  internal class CurveEditPanel : Eto.Forms.Panel
  {
    static CurveEditPanel m_strip;
    static CurveOffsetViewModel2 m_viewmodel;
    ImageView reverse;
    ImageView toggle;
    ImageView setStartPoint;
    ImageView remove;
    ImageView findDuplicates;
    ImageView orientation;
    ImageView addToDocument;

    CurveEditPanel()
    {
      this.remove = WidgetFactory.IconButton.CreateIconButtonTwo("delete_big.ico", () => m_viewmodel.RemoveSelectedCurve(), CurveTreePanel.ColumnWidthOffset - 4);
      this.remove.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsRemoveCurveEnabled, DualBindingMode.OneWay);

      this.toggle = new WidgetFactory.IconButton("toggle.png", "Toggle Side", "Toggle offset curve direction", () => m_viewmodel.ToggleCurveSide(), CurveTreePanel.ColumnWidthOffset - 4);
      this.toggle.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsToggleCurveSideEnabled, DualBindingMode.OneWay);

      this.reverse = new WidgetFactory.IconButton("flip.ico", "Flip", "Reverses the direction of the curve", () => m_viewmodel.ReverseCurve(), CurveTreePanel.ColumnWidthOffset - 4);
      this.reverse.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsReverseCurveEnabled, DualBindingMode.OneWay);

      this.setStartPoint = new WidgetFactory.IconButton("view.png", "Select Point", "Set start point", () => m_viewmodel.SetStartPointInteractively(), CurveTreePanel.ColumnWidthOffset - 4);
      this.setStartPoint.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsSetStartPointEnabled, DualBindingMode.OneWay);

      this.findDuplicates = new WidgetFactory.IconButton("surface.png", "From Surface", "Create curve from surface UV curve", () => m_viewmodel.FindDuplicateCurves(), CurveTreePanel.ColumnWidthOffset - 4);
      this.findDuplicates.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsFindDuplicatesEnabled, DualBindingMode.OneWay);

      this.orientation = new WidgetFactory.IconButton("box_select.ico", "From Points", "Create curve from points", () => m_viewmodel.PickToolOrientation(), CurveTreePanel.ColumnWidthOffset - 4);
      this.orientation.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsSetOrientationEnabled, DualBindingMode.OneWay);

      // Add-to-document has no Enabled binding, unlike the six buttons before it.
      this.addToDocument = WidgetFactory.IconButton.CreateIconButtonOne("magnet.png", () => m_viewmodel.AddCurveToDocument(), CurveTreePanel.ColumnWidthOffset - 4);

      // Items run remove, reverse, toggle and so on, which is not the order the fields were
      // created in; a trailing null takes up the leftover width.
      this.Content = new StackLayout
      {
        Spacing = 3, Orientation = Orientation.Horizontal,
        VerticalContentAlignment = VerticalAlignment.Center,
        Items = { remove, reverse, toggle, setStartPoint, findDuplicates, orientation, addToDocument, null }
      };
    }

    /// <summary>
    /// Rebuilds when no strip exists yet or when the requested model differs from the stored one;
    /// otherwise it hands back the same control.
    /// </summary>
    internal static CurveEditPanel ForViewModel(CurveOffsetViewModel2 datacontext)
    {
      if (m_strip is null || datacontext != m_viewmodel)
      {
        m_viewmodel = datacontext;
        m_strip = new CurveEditPanel();
      }
      return m_strip;
    }
  }

  /// <summary>
  /// Context menu for a single curve. It offers the same actions as the edit strip, plus a Tabs
  /// item that calls EditTabsInteractively.
  /// </summary>
  internal class CurveEditContextMenu : Eto.Forms.ContextMenu
  {
    static CurveEditContextMenu m_menu;
    static CurveOffsetViewModel2 m_viewmodel;
    private Eto.Forms.ButtonMenuItem reverse;
    private Eto.Forms.ButtonMenuItem toggle;
    private Eto.Forms.ButtonMenuItem tabs;
    private Eto.Forms.ButtonMenuItem setStart;
    Eto.Forms.ButtonMenuItem remove;
    private Eto.Forms.ButtonMenuItem duplicates;
    private Eto.Forms.ButtonMenuItem orientation;
    private Eto.Forms.ButtonMenuItem addToDocument;
    CurveEditContextMenu()
    {
      // Reads the static field, which ForViewModel assigns before calling this constructor; that
      // ordering is what gives the menu the right DataContext.
      DataContext = m_viewmodel;
      remove = WidgetFactory.CreateIconMenuItem("Remove", "Remove this curve from input curves");
      remove.Click += (sender,e) => m_viewmodel.RemoveSelectedCurve();
      remove.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsRemoveCurveEnabled, DualBindingMode.OneWay);
      reverse = WidgetFactory.CreateIconMenuItem("Flip", "Reverses the direction of the curve");
      reverse.Click += (sender, e) => m_viewmodel.ReverseCurve();
      reverse.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsReverseCurveEnabled, DualBindingMode.OneWay);
      toggle = WidgetFactory.CreateIconMenuItem("Toggle Side", "Toggle offset curve direction");
      toggle.Click += (sender, e) => m_viewmodel.ToggleCurveSide();
      toggle.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsToggleCurveSideEnabled, DualBindingMode.OneWay);
      setStart = WidgetFactory.CreateIconMenuItem("Select Point", "Set start point");
      setStart.Click += (sender, e) => m_viewmodel.SetStartPointInteractively();
      setStart.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsSetStartPointEnabled, DualBindingMode.OneWay);
      tabs = WidgetFactory.CreateIconMenuItem("Tabs", "Edit tabs");
      tabs.Click += (sender, e) => m_viewmodel.EditTabsInteractively();
      tabs.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsSetTabsEnabled, DualBindingMode.OneWay);
      duplicates = WidgetFactory.CreateIconMenuItem("Find Duplicates", "Find duplicate curves");
      duplicates.Click += (sender, e) => m_viewmodel.FindDuplicateCurves();
      duplicates.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsFindDuplicatesEnabled, DualBindingMode.OneWay);
      orientation = WidgetFactory.CreateIconMenuItem("Tool Orientation", "Pick tool orientation");
      orientation.Click += (sender, e) => m_viewmodel.PickToolOrientation();
      orientation.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsSetOrientationEnabled, DualBindingMode.OneWay);
      // This item has no Enabled binding, so it can be clicked whatever the data context flags
      // are.
      addToDocument = WidgetFactory.CreateMenuItemWithIconOne("Add to Document");
      addToDocument.Click += (sender, e) => m_viewmodel.AddCurveToDocument();

      // The menu order differs from the edit strip: Tabs comes after Select Point.
      Items.AddRange(new Eto.Forms.ButtonMenuItem[] { remove, reverse, toggle, setStart, tabs, duplicates, orientation, addToDocument });
    }

    /// <summary>
    /// One cached menu at a time, rebuilt whenever the requested view model is not the one stored.
    /// </summary>
    internal static CurveEditContextMenu ForViewModel(CurveOffsetViewModel2 datacontext)
    {
      if (m_menu is null || datacontext != m_viewmodel)
      {
        m_viewmodel = datacontext;
        m_menu = new CurveEditContextMenu();
      }
      return m_menu;
    }
  }

  /// <summary>
  /// Horizontal strip for multi-curve selections; each button calls the plural form of the view
  /// model method, such as RemoveSelectedCurves.
  /// </summary>
  internal class CurveBulkPanel : Eto.Forms.Panel
  {
    static CurveBulkPanel m_toolbar;
    static CurveOffsetViewModel2 m_viewmodel;
    ImageView remove;
    ImageView reverse;
    ImageView toggle;

    CurveBulkPanel()
    {
      remove = WidgetFactory.IconButton.CreateIconButtonTwo("delete_big.ico", () => m_viewmodel.RemoveSelectedCurves(), CurveTreePanel.ColumnWidthOffset - 4);
      remove.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsRemoveCurvesEnabled, DualBindingMode.OneWay);

      reverse = new WidgetFactory.IconButton("flip.ico", "Flip", "Reverses the direction of this curve and the rest of curves", () => m_viewmodel.ReverseSelectedCurves(), CurveTreePanel.ColumnWidthOffset - 4);
      reverse.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsReverseCurvesEnabled, DualBindingMode.OneWay);

      toggle = new WidgetFactory.IconButton("toggle.png", "Toggle Side", "Toggle offset side for this curve and the rest of curves", () => m_viewmodel.ToggleSelectedCurveSides(), CurveTreePanel.ColumnWidthOffset - 4);
      toggle.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsToggleCurvesEnabled, DualBindingMode.OneWay);

      // The trailing null keeps the three buttons left-aligned.
      Content = new StackLayout
      {
        Spacing = 3, Orientation = Orientation.Horizontal,
        VerticalContentAlignment = VerticalAlignment.Center,
        Items = { remove, reverse, toggle, null }
      };
    }

    /// <summary>
    /// Uses the same cache rule as the other panels: it stores the model before constructing, and
    /// rebuilds only when no instance exists or the model has changed.
    /// </summary>
    internal static CurveBulkPanel ForViewModel(CurveOffsetViewModel2 datacontext)
    {
      if (m_toolbar is null || datacontext != m_viewmodel)
      {
        m_viewmodel = datacontext;
        m_toolbar = new CurveBulkPanel();
      }
      return m_toolbar;
    }
  }

  /// <summary>
  /// Context menu with the same three multi-curve actions as the bulk strip, bound to the same
  /// enable flags.
  /// </summary>
  internal class CurveBulkContextMenu : Eto.Forms.ContextMenu
  {
    static CurveBulkContextMenu m_menu;
    static CurveOffsetViewModel2 m_viewmodel;
    Eto.Forms.ButtonMenuItem remove;
    private Eto.Forms.ButtonMenuItem reverse;
    private Eto.Forms.ButtonMenuItem toggle;
    CurveBulkContextMenu()
    {
      // Set from the static model before the items are bound; ForViewModel must assign that field
      // before constructing.
      DataContext = m_viewmodel;
      remove = WidgetFactory.CreateIconMenuItem("Remove", "Remove this curve from curve list");
      remove.Click += (sender, e) => m_viewmodel.RemoveSelectedCurves();
      remove.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsRemoveCurvesEnabled, DualBindingMode.OneWay);
      reverse = WidgetFactory.CreateIconMenuItem("Flip", "Reverses the direction of this curve and the rest of curves");
      reverse.Click += (sender, e) => m_viewmodel.ReverseSelectedCurves();
      reverse.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsReverseCurvesEnabled, DualBindingMode.OneWay);
      toggle = WidgetFactory.CreateIconMenuItem("Toggle Side", "Toggle offset side for this curve and the rest of curves");
      toggle.Click += (sender, e) => m_viewmodel.ToggleSelectedCurveSides();
      toggle.BindDataContext(c => c.Enabled, (ProfileToolpathPanel r) => r.IsToggleCurvesEnabled, DualBindingMode.OneWay);

      Items.AddRange(new Eto.Forms.ButtonMenuItem[] { remove, reverse, toggle });
    }

    /// <summary>
    /// Returns the one shared bulk menu, replacing it and its stored model when a different view
    /// model is passed in.
    /// </summary>
    internal static CurveBulkContextMenu ForViewModel(CurveOffsetViewModel2 datacontext)
    {
      if (m_menu is null || datacontext != m_viewmodel)
      {
        m_viewmodel = datacontext;
        m_menu = new CurveBulkContextMenu();
      }
      return m_menu;
    }
  }
}
