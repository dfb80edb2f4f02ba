using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTrim.Models;

/// <summary>
/// Defines the form to edit drilling toolpaths.
/// </summary>
internal class ToolpathHoleForm : ToolpathForm
{
  #region Form members

  /// <summary>
  /// The holes conduit used to display selected holes.
  /// </summary>
  private HoleDisplayConduit holesConduit;

  /// <summary>
  /// The section shown when the form is opened again.
  /// </summary>
  private static int drillingSectionIndex;

  private HoleTreeStore rootNode;
  protected HoleTreeItem selectedHole;
  protected HoleTreeItem[] selectedHoles;
  protected SelectionKind selectionType;

  /// <summary>
  /// Gets the current drilling toolpath object.
  /// </summary>
  protected DrillingToolpath toolpath
  {
    get { return CurrentToolpath as DrillingToolpath; }
    set { CurrentToolpath = value; }
  }

  /// <summary>
  /// Adjusts the form for the type of toolpath.
  /// </summary>
  protected override void initForm()
  {
    switch (toolpath)
    {
      case TwoAxisDrillingToolpath tat: Form = new SummaryPanel(this); break;
      case ThreeAxisDrillingToolpath tat: Form = new DetailPanel(this); break;
      default: Form = new ExtendedDetailPanel(this); break;
    }

    // The section that was open when the form was last closed is restored. It is stored in a
    // static field shared by all instances.
    Form.SelectSection(drillingSectionIndex);
  }

  /// <summary>
  /// Checks the validity of the form parameters.
  /// </summary>
  /// <returns>True, if parameters are valid, otherwise false.</returns>
  protected override bool areParametersValid()
  {
    if (toolpath.Holes.Count > 0 && ToolId != Guid.Empty)
    {
      switch (toolpath)
      {
        case TwoAxisDrillingToolpath tat:
          return HasValidOperationParameters();
        case ThreeAxisDrillingToolpath tat:
          return (Machine?.IsMultiAxis() ?? false) && HasValidOperationParameters();
        default:
          return (Machine?.IsFiveAxis() ?? false) && HasValidOperationParameters();
      }
    }
    else
      return false;
  }

  /// <summary>
  /// Checks if drilling parameters are valid.
  /// </summary>
  /// <returns>True, if drilling parameters are valid, otherwise false.</returns>
  protected bool HasValidOperationParameters()
  {
    // The depth must be positive unless the operation is Tap or the depth is taken relative to the
    // hole depth.
    if (OperationType != DrillTapOperation.Tap && !RelativeToHoleDepth && Depth <= 0)
      return false;

    switch (OperationType)
    {
      case DrillTapOperation.PeckDrill:
        return Peck > 0 && PeckApproachDistance > 0 && PeckRetractDistance > 0;
      case DrillTapOperation.CounterSink: return CounterSinkDiameter > 0;
    }
    return true;
  }

  /// <summary>
  /// Called when the form is closed, here it is used to
  /// memorize the shown section between different invocations.
  /// </summary>
  internal override void OnClosed()
  {
    drillingSectionIndex = Form?.FormSectionIndex ?? 0;
    holesConduit.Enabled = false;
    base.OnClosed();
  }

  /// <summary>
  /// Tries to unlock the toolpath object.
  /// </summary>
  internal override void Unlock()
  {
    base.Unlock();

    // The store is rebuilt from toolpath.Holes, because the holes may have changed while the
    // toolpath was locked.
    RootNode = new HoleTreeStore(this);
    HoleEditorForm.HoleSettingsView.RefreshDataStore();

    RhinoDoc.ActiveDoc?.Views.Redraw();
  }
  #endregion

  /// <summary>
  /// Initializes a new instance of the ToolpathHoleForm class.
  /// </summary>
  internal ToolpathHoleForm(ToolpathCell cell)
    : base(cell)
  {
    RootNode = new HoleTreeStore(this);
    HoleEditorForm.HoleSettingsView.RefreshDataStore();
    HoleEditorForm.HoleSettingsView.ReloadTree();

    holesConduit = new HoleDisplayConduit(this);
    holesConduit.Enabled = true;

    switch (toolpath)
    {
      case TwoAxisDrillingToolpath tat:
        // Two-axis and three-axis toolpaths always use one common axis. For two-axis toolpaths
        // this axis is forced to Z.
        UseSingleHoleAxis = true;
        HoleAxis = Vector3d.ZAxis;
        break;
      case ThreeAxisDrillingToolpath tat: UseSingleHoleAxis = true; break;
    }

    OnPropertyChanged(StringTable.gyy(52390));
    OnPropertyChanged(StringTable.gyy(52415));
    OnPropertyChanged(StringTable.gyy(52546));
    OnPropertyChanged(StringTable.gyy(52587));
  }

  #region HoleParameters properties

  /// <summary>
  /// Gets a value indicating whether the drilling toolpath
  /// is approachable by retract move along its rotated Z-axis.
  /// </summary>
  internal override bool IsUseRFrameForTransferHeightEnabled
  {
    get { return !(toolpath is TwoAxisDrillingToolpath); }
  }

  /// <summary>
  /// Gets a value indicating whether the drilling toolpath
  /// is approachable by lead-in move.
  /// </summary>
  internal override bool IsApproachDistanceEnabled
  {
    get { return !(toolpath is TwoAxisDrillingToolpath); }
  }

  /// <summary>
  /// Gets a value indicating whether the drilling toolpath
  /// is approachable by retract move.
  /// </summary>
  internal override bool IsRetractDistanceEnabled
  {
    get { return !(toolpath is TwoAxisDrillingToolpath); }
  }

  /// <summary>
  /// Gets a value indicating whether the drilling toolpath has safety geometry.
  /// </summary>
  internal override bool IsSafetyGeometryTypeEnabled
  {
    get { return !(toolpath is TwoAxisDrillingToolpath); }
  }

  #endregion

  #region HolesParameters properties

  /// <summary>
  /// Gets or sets a value indicating whether to use the same hole depth for all holes.
  /// </summary>
  internal bool UseSingleHoleDepth
  {
    get { return toolpath.HoleSettings.UseSingleHoleDepth; }
    set
    {
      if (toolpath.HoleSettings.UseSingleHoleDepth != value)
      {
        toolpath.HoleSettings.UseSingleHoleDepth = value;
        OnPropertyChanged(StringTable.gyy(52592));
        OnPropertyChanged(StringTable.gyy(52483));
        OnPropertyChanged(StringTable.gyy(52521));
        MarkDirty();
        RhinoDoc.ActiveDoc?.Views.Redraw();
      }
    }
  }

  /// <summary>
  /// Gets or sets a value indicating whether to use the same hole axis for all holes.
  /// </summary>
  internal bool UseSingleHoleAxis
  {
    get { return toolpath.HoleSettings.UseSingleHoleAxis; }
    set
    {
      if (toolpath.HoleSettings.UseSingleHoleAxis != value)
      {
        toolpath.HoleSettings.UseSingleHoleAxis = value;
        OnPropertyChanged(StringTable.gyy(52528));
        OnPropertyChanged(StringTable.gyy(52674));
        OnPropertyChanged(StringTable.gyy(52719));
        OnPropertyChanged(StringTable.gyy(52725));
        MarkDirty();
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }

  /// <summary>
  /// Gets a value indicating whether the UseSingleHoleAxis property can be changed.
  /// </summary>
  internal bool IsUseSingleHoleAxisEnabled
  {
    get { return toolpath is MultiAxisDrillingToolpath; }
  }

  /// <summary>
  /// Gets a value indicating whether the DrawHoleAxis property can be changed.
  /// </summary>
  internal bool IsDrawHoleAxisEnabled
  {
    get { return UseSingleHoleAxis && !(toolpath is TwoAxisDrillingToolpath); }
  }

  /// <summary>
  /// Gets or sets a value indicating whether to use the same hole diameter for all holes.
  /// </summary>
  internal bool UseSingleHoleDiameter
  {
    get { return toolpath.HoleSettings.UseSingleHoleDiameter; }
    set
    {
      if (toolpath.HoleSettings.UseSingleHoleDiameter != value)
      {
        toolpath.HoleSettings.UseSingleHoleDiameter = value;
        OnPropertyChanged(StringTable.gyy(52611));
        OnPropertyChanged(StringTable.gyy(52649));
        OnPropertyChanged(StringTable.gyy(52658));
        MarkDirty();
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }

  /// <summary>
  /// Gets or sets the hole depth.
  /// </summary>
  internal double HoleDepth
  {
    get { return toolpath.HoleSettings.HoleDepth; }
    set
    {
      if (toolpath.HoleSettings.HoleDepth != value)
      {
        toolpath.HoleSettings.HoleDepth = value;
        OnPropertyChanged(StringTable.gyy(53844));
        MarkDirty();
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }

  /// <summary>
  /// Gets or sets the hole axis.
  /// </summary>
  internal Vector3d HoleAxis
  {
    get { return toolpath.HoleSettings.HoleAxis; }
    set
    {
      if (toolpath.HoleSettings.HoleAxis != value)
      {
        toolpath.HoleSettings.HoleAxis = value;
        OnPropertyChanged(StringTable.gyy(53870));
        // Drill cycles are switched off for axes that are not axis-aligned, since
        // IsOutputCycleEnabled also reports false for such axes.
        if (!CurveGeometryHelpers.IsAxisAligned(value))
        {
          OutputCycle = false;
          OnPropertyChanged(StringTable.gyy(53863));
        }
        OnPropertyChanged(StringTable.gyy(53883));
        MarkDirty();
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }

  /// <summary>
  /// Sets the axis value as vector between two picked points.
  /// </summary>
  internal void PickHoleAxis()
  {
    // Temporarily hide this form and pick two points.
    SuspendForm();
    Form.Minimize();

    GetPoint gp0 = new GetPoint();
    const string requestStringPrefix = "Pick ";
    gp0.SetCommandPrompt(requestStringPrefix + "the feature axis starting point");

    gp0.AddOption("RestoreZAxis");
    switch (gp0.Get())
    {
      case GetResult.Option:
        HoleAxis = Vector3d.ZAxis;
        break;
      case GetResult.Point:
        {
          Point3d basePoint = gp0.Point();
          gp0.SetCommandPrompt("Pick " + "the feature axis end point");
          gp0.SetBasePoint(basePoint, false);
          gp0.DynamicDraw += (sender, e) => e.Display.DrawLine(new Line(basePoint, e.CurrentPoint), System.Drawing.Color.Black);
          GetResult result = gp0.Get();
          if (result == GetResult.Option)
          {
            HoleAxis = Vector3d.ZAxis;
            break;
          }
          else if (result == GetResult.Point)
          {
            Vector3d drawingAxis = gp0.Point() - basePoint;
            if (!drawingAxis.IsZero)
            {
              drawingAxis.Unitize();
              HoleAxis = drawingAxis;
            }
          }
        }
        break;
    }

    ResumeForm();
  }

  /// <summary>
  /// Gets or sets the hole diameter.
  /// </summary>
  internal double HoleDiameter
  {
    get { return toolpath.HoleSettings.HoleDiameter; }
    set
    {
      if (toolpath.HoleSettings.HoleDiameter != value)
      {
        toolpath.HoleSettings.HoleDiameter = value;
        OnPropertyChanged(StringTable.gyy(53965));
        MarkDirty();
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }
  #endregion

  #region DrillingParameters properties

  /// <summary>
  /// Gets or sets the operation type (drill, tap..)
  /// </summary>
  internal DrillTapOperation OperationType
  {
    get { return toolpath.DrillTapSettings.OperationType; }
    set
    {
      if (toolpath.DrillTapSettings.OperationType != value)
      {
        toolpath.DrillTapSettings.OperationType = value;
        // Tapping disables depth relative to the hole. HasValidOperationParameters skips the depth
        // check only for Tap.
        if (value == DrillTapOperation.Tap)
        {
          RelativeToHoleDepth = false;
          OnPropertyChanged(StringTable.gyy(53954));
        }
        OnPropertyChanged(StringTable.gyy(53998));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets a value indicating whether to generate drill cycle.
  /// </summary>
  internal bool OutputCycle
  {
    get { return toolpath.DrillTapSettings.OutputCycle; }
    set
    {
      if (toolpath.DrillTapSettings.OutputCycle != value)
      {
        toolpath.DrillTapSettings.OutputCycle = value;
        OnPropertyChanged(StringTable.gyy(54012));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets a value indicating whether the property OutputCycle can be changed.
  /// </summary>
  internal bool IsOutputCycleEnabled
  {
    get
    {
      switch (toolpath)
      {
        case TwoAxisDrillingToolpath tat: return true;
        case ThreeAxisDrillingToolpath tat: return CurveGeometryHelpers.IsAxisAligned(HoleAxis);
        default: return false;
      }
    }
  }

  /// <summary>
  /// Gets or sets a value whether to filter toolpaths which have been generated
  /// for holes which diameter doesn't match the tool's diameter.
  /// </summary>
  internal bool DiameterFilter
  {
    get { return toolpath.DrillTapSettings.DiameterFilter; }
    set
    {
      if (toolpath.DrillTapSettings.DiameterFilter != value)
      {
        toolpath.DrillTapSettings.DiameterFilter = value;
        OnPropertyChanged(StringTable.gyy(54000));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the clearance height.
  /// </summary>
  internal double Clearance
  {
    get { return toolpath.DrillTapSettings.Clearance; }
    set
    {
      if (toolpath.DrillTapSettings.Clearance != value)
      {
        toolpath.DrillTapSettings.Clearance = value;
        OnPropertyChanged(StringTable.gyy(53895));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the start depth.
  /// </summary>
  internal double Start
  {
    get { return toolpath.DrillTapSettings.Start; }
    set
    {
      if (toolpath.DrillTapSettings.Start != value)
      {
        toolpath.DrillTapSettings.Start = value;
        OnPropertyChanged(StringTable.gyy(53913));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the dwell.
  /// </summary>
  internal double Dwell
  {
    get { return toolpath.DrillTapSettings.Dwell; }
    set
    {
      if (toolpath.DrillTapSettings.Dwell != value)
      {
        toolpath.DrillTapSettings.Dwell = value;
        OnPropertyChanged(StringTable.gyy(53911));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the depth.
  /// </summary>
  internal double Depth
  {
    get { return toolpath.DrillTapSettings.Depth; }
    set
    {
      if (toolpath.DrillTapSettings.Depth != value)
      {
        toolpath.DrillTapSettings.Depth = value;
        OnPropertyChanged(StringTable.gyy(53933));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets a value which specifies if the drill depth is given
  /// relative to the hole depth or relative to the part stock depth.
  /// </summary>
  internal bool RelativeToHoleDepth
  {
    get { return toolpath.DrillTapSettings.RelativeToHoleDepth; }
    set
    {
      if (toolpath.DrillTapSettings.RelativeToHoleDepth != value)
      {
        toolpath.DrillTapSettings.RelativeToHoleDepth = value;
        OnPropertyChanged(StringTable.gyy(53931));
        MarkDirty();
      }
    }
  }

  /// <summary>Sets or gets the peck parameter.</summary>
  internal double Peck
  {
    get { return toolpath.PeckDrillSettings.Peck; }
    set
    {
      if (toolpath.PeckDrillSettings.Peck != value)
      {
        toolpath.PeckDrillSettings.Peck = value;
        OnPropertyChanged(StringTable.gyy(53943));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the peck reduction factor; values outside (0, 1] are replaced by 1.
  /// </summary>
  internal double PeckReductionFactor
  {
    get { return toolpath.PeckDrillSettings.PeckReductionFactor; }
    set
    {
      // Values above 1, or 0 and below, are replaced by 1. For example, 1.5 becomes 1.0 and 0.8
      // stays 0.8.
      double v = value > 1.0 || value <= 0.0 ? 1.0 : value;
      if (toolpath.PeckDrillSettings.PeckReductionFactor != v)
      {
        toolpath.PeckDrillSettings.PeckReductionFactor = v;
        OnPropertyChanged(StringTable.gyy(54092));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the minimum peck depth for Peck Drill cycle.
  /// </summary>
  internal double MinimumPeck
  {
    get { return toolpath.PeckDrillSettings.MinimumPeck; }
    set
    {
      if (toolpath.PeckDrillSettings.MinimumPeck != value)
      {
        toolpath.PeckDrillSettings.MinimumPeck = value;
        OnPropertyChanged(StringTable.gyy(54104));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the PeckRetractDistance value.
  /// </summary>
  internal double PeckRetractDistance
  {
    get { return toolpath.PeckDrillSettings.RetractDistance; }
    set
    {
      if (toolpath.PeckDrillSettings.RetractDistance != value)
      {
        toolpath.PeckDrillSettings.RetractDistance = value;
        OnPropertyChanged(StringTable.gyy(54124));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the PeckApproachDistance property.
  /// </summary>
  internal double PeckApproachDistance
  {
    get { return toolpath.PeckDrillSettings.PeckApproachDistance; }
    set
    {
      if (toolpath.PeckDrillSettings.PeckApproachDistance != value)
      {
        toolpath.PeckDrillSettings.PeckApproachDistance = value;
        OnPropertyChanged(StringTable.gyy(54136));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the J parameter of the peck drill cycle.
  /// </summary>
  internal int J
  {
    get { return toolpath.PeckDrillSettings.PeckCount; }
    set
    {
      if (toolpath.PeckDrillSettings.PeckCount != value)
      {
        toolpath.PeckDrillSettings.PeckCount = value;
        OnPropertyChanged(StringTable.gyy(54021));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the counter sink diameter.
  /// </summary>
  internal double CounterSinkDiameter
  {
    get { return toolpath.CounterSinkSettings.CounterSinkDiameter; }
    set
    {
      if (toolpath.CounterSinkSettings.CounterSinkDiameter != value)
      {
        toolpath.CounterSinkSettings.CounterSinkDiameter = value;
        OnPropertyChanged(StringTable.gyy(54023));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets a value indicating whether to use rigid tapping or no.
  /// </summary>
  internal bool RigidTapping
  {
    get { return toolpath.TapSettings.RigidTapping; }
    set
    {
      if (toolpath.TapSettings.RigidTapping != value)
      {
        toolpath.TapSettings.RigidTapping = value;
        OnPropertyChanged(StringTable.gyy(54035));
        MarkDirty();
      }
    }
  }

  /// <summary>
  /// Gets or sets the spindle stop angle.
  /// </summary>
  internal double SpindleOrientation
  {
    get { return toolpath.TapSettings.SpindleOrientation; }
    set
    {
      if (toolpath.TapSettings.SpindleOrientation != value)
      {
        toolpath.TapSettings.SpindleOrientation = value;
        OnPropertyChanged(StringTable.gyy(54048));
        MarkDirty();
      }
    }
  }
  #endregion

  #region Hole list

  /// <summary>
  /// Gets or sets the store of the hole list.
  /// </summary>
  internal HoleTreeStore RootNode
  {
    get { return rootNode; }
    set
    {
      if (rootNode != value)
      {
        rootNode = value;
        OnPropertyChanged(StringTable.gyy(54067));
      }
    }
  }

  /// <summary>
  /// Selects the given hole unless it is already part of the selection.
  /// </summary>
  /// <param name="item">The hole item.</param>
  internal void SelectHole(HoleTreeItem item)
  {
    // Clicking a hole that is already in the selection leaves a multiple selection as it is.
    if (selectedHoles == null || !selectedHoles.Contains(item))
    {
      SelectedHoles = new HoleTreeItem[] { item };
      SelectedHole = item;
    }
  }

  /// <summary>
  /// Represents the selected item in the hole list.
  /// This is used to highlight the hole in viewport.
  /// </summary>
  internal HoleTreeItem SelectedHole
  {
    get
    {
      return selectedHole;
    }
    set
    {
      if (selectedHole != value)
      {
        selectedHole = value;
        OnPropertyChanged(StringTable.gyy(54239));
      }
    }
  }

  /// <summary>
  /// Represents all selected hole items (highlight in viewport).
  /// </summary>
  internal HoleTreeItem[] SelectedHoles
  {
    get
    {
      return selectedHoles;
    }
    set
    {
      if (selectedHoles != value)
      {
        selectedHoles = value;
        UpdateSelectionType();
        OnPropertyChanged(StringTable.gyy(54252));
        OnPropertyChanged(StringTable.gyy(54242));
        OnPropertyChanged(StringTable.gyy(54159));
        OnPropertyChanged(StringTable.gyy(54164));
        OnPropertyChanged(StringTable.gyy(54184));
        OnPropertyChanged(StringTable.gyy(54196));
        OnPropertyChanged(StringTable.gyy(53312));
        OnPropertyChanged(StringTable.gyy(53357));
        OnPropertyChanged(StringTable.gyy(53371));
        OnPropertyChanged(StringTable.gyy(53276));
        OnPropertyChanged(StringTable.gyy(53288));
        OnPropertyChanged(StringTable.gyy(53306));
        OnPropertyChanged(StringTable.gyy(53444));
        OnPropertyChanged(StringTable.gyy(53484));
        OnPropertyChanged(StringTable.gyy(53497));
        OnPropertyChanged(StringTable.gyy(53383));
        OnPropertyChanged(StringTable.gyy(53422));
        OnPropertyChanged(StringTable.gyy(53424));
        OnPropertyChanged(StringTable.gyy(53571));
        OnPropertyChanged(StringTable.gyy(53614));
      }
    }
  }

  /// <summary>
  /// Updates the selection kind from the selected holes.
  /// </summary>
  protected void UpdateSelectionType()
  {
    // A selection that contains any null entry counts as no selection at all.
    if (selectedHoles == null || selectedHoles.Length == 0 || selectedHoles.Contains(null))
      SelectionType = SelectionKind.None;
    else if (selectedHoles.Length == 1)
      SelectionType = SelectionKind.Single;
    else
      SelectionType = SelectionKind.Multiple;
  }

  /// <summary>
  /// Gets or sets the kind of the current hole selection.
  /// </summary>
  internal SelectionKind SelectionType
  {
    get { return selectionType; }
    set
    {
      if (selectionType != value)
      {
        selectionType = value;
        OnPropertyChanged(StringTable.gyy(53518));
      }
    }
  }

  /// <summary>
  /// Gets the button bar for the current selection.
  /// </summary>
  internal Panel ItemButtonBarContent
  {
    get
    {
      switch (selectionType)
      {
        case SelectionKind.Single: return HoleEditorForm.HoleButtonPanel.GetInstance(this);
        case SelectionKind.Multiple: return HoleEditorForm.HoleActionPanel.GetInstance(this);
      }
      return null;
    }
  }

  /// <summary>
  /// Gets the button bar of the hole list.
  /// </summary>
  internal Panel TreeButtonBarContent
  {
    get { return HoleEditorForm.ClearHolesPanel.GetInstance(this); }
  }

  /// <summary>
  /// Gets the context menu for the current selection.
  /// </summary>
  internal ContextMenu ContextMenu
  {
    get
    {
      switch (selectionType)
      {
        case SelectionKind.Single: return HoleEditorForm.HoleContextMenu.GetInstance(this);
        case SelectionKind.Multiple: return HoleEditorForm.HoleContextMenu2.GetInstance(this);
      }
      return null;
    }
  }

  /// <summary>
  /// Gets a value indicating whether all holes can be removed.
  /// </summary>
  internal bool IsClearHolesEnabled => RootNode != null && RootNode.Count > 0;

  /// <summary>
  /// Gets a value indicating whether selected hole can be removed.
  /// </summary>
  internal bool IsRemoveHoleEnabled => SelectedHole != null;

  /// <summary>
  /// Gets a value indicating whether the hole axis of the selected hole can be changed.
  /// </summary>
  internal bool IsSetHoleAxisEnabled
  {
    get { return !UseSingleHoleAxis && SelectedHole != null; }
  }

  /// <summary>
  /// Gets a value indicating whether the hole depth of the selected hole can be changed.
  /// </summary>
  internal bool IsSetHoleDepthEnabled
  {
    get { return !UseSingleHoleDepth && SelectedHole != null; }
  }

  /// <summary>
  /// Gets a value indicating whether the selected hole diameter can be changed.
  /// </summary>
  internal bool IsSetHoleDiameterEnabled
  {
    get { return !UseSingleHoleDiameter && SelectedHole != null; }
  }

  /// <summary>
  /// Gets a value indicating whether the hole top of the selected hole can be changed.
  /// </summary>
  internal bool IsSetHoleTopEnabled => SelectedHole != null;

  /// <summary>
  /// Gets a value indicating whether the selected hole can be moved.
  /// </summary>
  internal bool IsMoveHoleEnabled => SelectedHole != null;

  /// <summary>
  /// Gets a value indicating whether the selected hole can be copied.
  /// </summary>
  internal bool IsCopyHoleEnabled => SelectedHole != null;

  /// <summary>
  /// Gets a value indicating whether hole orientation of the selected hole can be set on 5-axis machine.
  /// </summary>
  internal bool IsSetOrientationEnabled
  {
    get
    {
      HoleTreeItem item = SelectedHole;
      // The toolpath type is read here through Host.Toolpath, not through the toolpath property.
      return item != null && !(Host.Toolpath is TwoAxisDrillingToolpath) && (Machine?.IsMultiAxis() ?? false);
    }
  }

  /// <summary>
  /// Gets a value indicating whether all selected holes can be removed.
  /// </summary>
  internal bool IsRemoveHolesEnabled => SelectedHoles != null && SelectedHoles.Length != 0;

  /// <summary>
  /// Gets a value indicating whether the hole axes of the selected holes can be changed.
  /// </summary>
  internal bool IsSetHolesAxisEnabled
  {
    get
    {
      return toolpath is MultiAxisDrillingToolpath && !UseSingleHoleAxis && SelectedHoles != null && SelectedHoles.Length != 0;
    }
  }

  /// <summary>
  /// Gets a value indicating whether the hole depths of the selected holes can be changed.
  /// </summary>
  internal bool IsSetHolesDepthEnabled
  {
    get
    {
      return !UseSingleHoleDepth && SelectedHoles != null && SelectedHoles.Length != 0;
    }
  }

  /// <summary>
  /// Gets a value indicating whether the hole diameters of the selected holes can be changed.
  /// </summary>
  internal bool IsSetHolesDiameterEnabled
  {
    get
    {
      return !UseSingleHoleDiameter && SelectedHoles != null && SelectedHoles.Length != 0;
    }
  }

  /// <summary>
  /// Gets a value indicating whether the selected holes can be moved.
  /// </summary>
  internal bool IsMoveHolesEnabled => SelectedHoles != null && SelectedHoles.Length != 0;

  /// <summary>
  /// Gets a value indicating whether the selected holes can be copied.
  /// </summary>
  internal bool IsCopyHolesEnabled => SelectedHoles != null && SelectedHoles.Length != 0;

  /// <summary>
  /// Gets a value indicating whether the hole orientations of the selected holes can be reset.
  /// </summary>
  internal bool IsClearHolesOrientationsEnabled
  {
    get
    {
      HoleTreeItem[] items = SelectedHoles;
      return items != null && SelectedHoles.Length != 0
        && SelectedHoles.Any(hi => hi.HoleData.orientation != Vector3d.Unset)
        && !(toolpath is TwoAxisDrillingToolpath);
    }
  }
  #endregion

  #region Hole commands

  /// <summary>
  /// Adds holes by picking points or circular curves.
  /// </summary>
  internal void PickHoles()
  {
    SuspendForm();
    holesConduit.Enabled = false;

    bool needRedraw = false;
    GetObject picker = new GetObject();
    const string requestStringPrefix = "Add ";
    picker.SetCommandPrompt(requestStringPrefix + "holes by pick");

    string RefreshOption = "HoleSelection";
    picker.AddOptionList(RefreshOption, new string[] { "Curves", "Points" }, 0);

    const int engravingCruvesOptionIndex = 0;
    const int pointsOptionIndex = 1;
    int option = 0;
    picker.GeometryFilter = ObjectType.Curve;
    GetResult pickerResult;

    // Choosing an option only switches the geometry filter and asks again. The loop ends on an
    // object pick or on cancel. The two constants below give the positions in the option list.
    while ((pickerResult = picker.GetMultiple(0, 0)) == GetResult.Option)
    {
      option = picker.Option().CurrentListOptionIndex;
      switch (option)
      {
        case engravingCruvesOptionIndex: picker.GeometryFilter = ObjectType.Curve; break;
        case pointsOptionIndex: picker.GeometryFilter = ObjectType.Point; break;
      }
    }

    if (pickerResult == GetResult.Object)
    {
      // A value of 0 means no shared value is in use. For curves, a zero depth falls back to the
      // circle or arc diameter. For points, the hole keeps 0.
      double tmpDepth = UseSingleHoleDepth ? HoleDepth : 0;
      double tmpDiameter = UseSingleHoleDiameter ? HoleDiameter : 0;
      Vector3d tmpAxis = UseSingleHoleAxis ? HoleAxis : RFrame.ZDirection;
      Hole tmp = new Hole();
      switch (option)
      {
        case engravingCruvesOptionIndex:
          {
            Curve[] curves = picker.Objects().Select(p => p.Geometry() as Curve).ToArray();
            // Segments are joined first so that a circle drawn as several arcs can be recognised
            // as a single closed curve.
            curves = Curve.JoinCurves(curves);

            for (int i = 0; i < curves.Length; i++)
              curves[i] = CurveGeometryHelpers.ToPolyCurve(curves[i]);

            foreach (Curve curve in curves)
            {
              if (curve.TryGetCircle(out Circle circle))
              {
                Vector3d axis = circle.Normal;
                // The normal is flipped into the same half-space as RFrame.ZDirection, so the axis
                // direction does not depend on how the curve was drawn.
                if (axis * RFrame.ZDirection < 0)
                  axis.Reverse();
                axis.Unitize();

                // Two-axis and three-axis toolpaths use one common axis, which replaces the axis
                // taken from the curve.
                if (toolpath is TwoAxisDrillingToolpath || toolpath is ThreeAxisDrillingToolpath)
                  axis = tmpAxis;

                // Circles are added without the duplicate-center check that arcs and points
                // receive.
                RootNode.AddHole(new Hole(circle.Center, tmpDepth != 0 ? tmpDepth : circle.Diameter, circle.Diameter, axis));
                needRedraw = true;
              }
              else if (curve.TryGetArc(out Arc arc))
              {
                Vector3d axis = arc.Plane.Normal;
                if (axis * RFrame.ZDirection < 0)
                  axis.Reverse();
                axis.Unitize();

                if (toolpath is TwoAxisDrillingToolpath || toolpath is ThreeAxisDrillingToolpath)
                  axis = tmpAxis;

                tmp = new Hole(arc.Center, tmpDepth != 0 ? tmpDepth : arc.Diameter, arc.Diameter, axis);

                // A hole is skipped when another hole already has exactly the same center. The
                // comparison is exact, with no tolerance.
                if (!toolpath.Holes.Any(p => p.center == tmp.center))
                {
                  RootNode.AddHole(tmp);
                  needRedraw = true;
                }
                else
                  RhinoApp.WriteLine(StringTable.gyy(53708));
              }
              else if (curve.TryGetEllipse(out Ellipse ellipse))
              {
                RhinoApp.WriteLine(StringTable.gyy(53734));
              }
              else
                RhinoApp.WriteLine(StringTable.gyy(53669));
            }
          }
          break;
        case pointsOptionIndex:
          foreach (Point3d point in picker.Objects().Select(p => p.Point().Location).ToArray())
          {
            tmp = new Hole(point, tmpDepth, tmpDiameter, tmpAxis);
            if (!toolpath.Holes.Any(p => p.center == tmp.center))
            {
              RootNode.AddHole(tmp);
              needRedraw = true;
            }
            else
              RhinoApp.WriteLine(StringTable.gyy(53708));
          }
          break;
      }
    }

    if (needRedraw)
    {
      OnPropertyChanged(StringTable.gyy(54892));
      MarkDirty();
      HoleEditorForm.HoleSettingsView.ReloadTree();
      RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    // The conduit was disabled during picking so the preview of selected holes does not get in the
    // way. It is turned back on whatever the outcome.
    holesConduit.Enabled = true;
    ResumeForm();
  }

  /// <summary>
  /// Clears the hole list.
  /// </summary>
  internal void ClearAllHoles()
  {
    if (RootNode.Count > 0)
    {
      RootNode.Clear();
      // The selection is cleared because the items it refers to are no longer in the store.
      SelectedHoles = null;
      MarkDirty();
      HoleEditorForm.HoleSettingsView.ReloadTree();
      RhinoDoc.ActiveDoc?.Views.Redraw();
    }
  }

  /// <summary>
  /// Removes the selected hole.
  /// </summary>
  internal void RemoveSelectedHole()
  {
    if (SelectedHole != null)
    {
      RootNode.RemoveItem(SelectedHole);
      SelectedHoles = null;
      MarkDirty();
      HoleEditorForm.HoleSettingsView.ReloadTree();
      RhinoDoc.ActiveDoc?.Views.Redraw();
    }
  }

  /// <summary>
  /// Removes the selected holes.
  /// </summary>
  internal void RemoveSelectedHoles()
  {
    // This throws if nothing is selected; callers check IsRemoveHolesEnabled first.
    foreach (HoleTreeItem item in selectedHoles)
      RootNode.RemoveItem(item);
    SelectedHoles = null;
    MarkDirty();
    HoleEditorForm.HoleSettingsView.ReloadTree();
    RhinoDoc.ActiveDoc?.Views.Redraw();
  }

  /// <summary>
  /// Sets the hole axis of the selected hole by two picked points.
  /// </summary>
  internal void SetSelectedHoleAxis()
  {
    if (selectedHole != null && setHoleAxis(new HoleTreeItem[] { selectedHole }))
      MarkDirty();
  }

  /// <summary>
  /// Sets the hole axis of the selected holes by two picked points.
  /// </summary>
  internal void SetSelectedHolesAxis()
  {
    if (selectedHoles != null && setHoleAxis(selectedHoles))
      MarkDirty();
  }

  /// <summary>
  /// Sets the hole depth of the selected hole.
  /// </summary>
  internal void SetSelectedHoleDepth()
  {
    if (selectedHole != null && setHoleDepth(new HoleTreeItem[] { selectedHole }))
      MarkDirty();
  }

  /// <summary>
  /// Sets the hole depth of the selected holes.
  /// </summary>
  internal void SetSelectedHolesDepth()
  {
    if (selectedHoles != null && setHoleDepth(selectedHoles))
      MarkDirty();
  }

  /// <summary>
  /// Sets the hole diameter of the selected hole.
  /// </summary>
  internal void SetSelectedHoleDiameter()
  {
    if (selectedHole != null && setHoleDiameter(new HoleTreeItem[] { selectedHole }))
      MarkDirty();
  }

  /// <summary>
  /// Sets the hole diameter of the selected holes.
  /// </summary>
  internal void SetSelectedHolesDiameter()
  {
    if (selectedHoles != null && setHoleDiameter(selectedHoles))
      MarkDirty();
  }

  /// <summary>
  /// Sets the top point of the selected hole.
  /// </summary>
  internal void SetSelectedHoleTop()
  {
    if (selectedHole != null && setHoleTop(selectedHole))
      MarkDirty();
  }

  /// <summary>
  /// Moves the selected hole by an offset.
  /// </summary>
  internal void MoveSelectedHole()
  {
    if (selectedHole != null && moveHole(new HoleTreeItem[] { selectedHole }))
      MarkDirty();
  }

  /// <summary>
  /// Moves the selected holes by an offset.
  /// </summary>
  internal void MoveSelectedHoles()
  {
    if (selectedHoles != null && moveHole(selectedHoles))
      MarkDirty();
  }

  /// <summary>
  /// Places copies of the selected hole.
  /// </summary>
  internal void PlaceSelectedHoleCopies()
  {
    if (selectedHole != null && copyHoles(new HoleTreeItem[] { selectedHole }))
    {
      MarkDirty();
      HoleEditorForm.HoleSettingsView.ReloadTree();
    }
  }

  /// <summary>
  /// Places copies of the selected holes.
  /// </summary>
  internal void PlaceSelectedHolesCopies()
  {
    if (selectedHoles != null && copyHoles(selectedHoles))
    {
      MarkDirty();
      HoleEditorForm.HoleSettingsView.ReloadTree();
    }
  }

  /// <summary>
  /// Sets the orientation of the selected hole on 5-axis machines.
  /// </summary>
  internal void SetSelectedHoleOrientation()
  {
    if (selectedHole != null && setOrientation(selectedHole))
    {
      MarkDirty();
      HoleEditorForm.HoleSettingsView.ReloadTree();
      OnPropertyChanged(StringTable.gyy(54904));
    }
  }

  /// <summary>
  /// Resets the orientations of the selected holes.
  /// </summary>
  internal void ClearHoleOrientations()
  {
    if (selectedHoles != null)
    {
      RootNode.ReplaceHoles(h =>
      {
        h.orientation = Vector3d.Unset;
        return h;
      }, selectedHoles);
      MarkDirty();
      RhinoDoc.ActiveDoc?.Views.Redraw();
      OnPropertyChanged(StringTable.gyy(54808));
    }
  }

  /// <summary>
  /// Moves the given holes to the given position of the list.
  /// </summary>
  /// <param name="selectedIndices">Indices of the holes.</param>
  /// <param name="n">Target position.</param>
  internal void ReorderHoles(int[] selectedIndices, int n)
  {
    RootNode.ReorderHoleItems(selectedIndices, n);
    MarkDirty();
    HoleEditorForm.HoleSettingsView.ReloadTree();
    RhinoDoc.ActiveDoc?.Views.Redraw();
  }

  /// <summary>
  /// Sets the axis of the holes as direction between two picked points.
  /// </summary>
  private bool setHoleAxis(HoleTreeItem[] items)
  {
    bool result = false;
    SuspendForm();

    GetPoint getPoint = new GetPoint();
    getPoint.SetCommandPrompt(StringTable.gyy(54840));
    if (getPoint.Get() == GetResult.Point)
    {
      holesConduit.Enabled = false;
      RhinoDoc.ActiveDoc?.Views.Redraw();

      Point3d startPoint = getPoint.Point();
      getPoint.SetCommandPrompt(StringTable.gyy(55016));
      getPoint.DynamicDraw += (sender, e) =>
      {
        Vector3d direction = e.CurrentPoint - startPoint;
        direction.Unitize();
        e.Display.DrawLine(new Line(startPoint, e.CurrentPoint), System.Drawing.Color.Black);
        foreach (HoleTreeItem item in items)
        {
          Hole hole = item.HoleData;
          hole.DrawHole(e.Display, UseSingleHoleDepth ? HoleDepth : hole.depth, direction, UseSingleHoleDiameter ? HoleDiameter : hole.diameter);
        }
      };

      if (getPoint.Get() == GetResult.Point)
      {
        Vector3d axis = getPoint.Point() - startPoint;
        if (!axis.IsZero)
        {
          axis.Unitize();
          RootNode.ReplaceHoles(h =>
          {
            h.axis = axis;
            return h;
          }, items);
          result = true;
        }
      }
    }

    ResumeForm();
    holesConduit.Enabled = true;
    RhinoDoc.ActiveDoc?.Views.Redraw();
    return result;
  }

  /// <summary>
  /// Asks for a depth and applies it to the holes.
  /// </summary>
  private bool setHoleDepth(HoleTreeItem[] items)
  {
    bool result = false;
    SuspendForm();

    double depth = 0;
    if (RhinoGet.GetNumber(StringTable.gyy(55031), true, ref depth) == Rhino.Commands.Result.Success)
    {
      if (depth > 0)
      {
        RootNode.ReplaceHoles(h =>
        {
          h.depth = depth;
          return h;
        }, items);
        result = true;
        RhinoDoc.ActiveDoc?.Views.Redraw();
      }
      else
        RhinoApp.WriteLine(StringTable.gyy(54940));
    }

    ResumeForm();
    return result;
  }

  /// <summary>
  /// Sets the top point of the hole, optionally changing its depth.
  /// </summary>
  private bool setHoleTop(HoleTreeItem item)
  {
    bool result = false;
    SuspendForm();
    holesConduit.Enabled = false;
    RhinoDoc.ActiveDoc.Views.Redraw();

    Hole hole = item.HoleData;
    Point3d directionPoint = item.HoleData.center;
    Vector3d axis = UseSingleHoleAxis ? HoleAxis : hole.axis;
    double diameter = UseSingleHoleDiameter ? HoleDiameter : hole.diameter;
    double depth = UseSingleHoleDepth ? HoleDepth : hole.depth;
    // The bottom stays fixed while the top is moved, so it is computed from the current top, depth
    // and axis. For example, a center at z=10, depth 4 and axis +Z give a bottom at z=6.
    Point3d bottom = item.HoleData.center - depth * axis;

    GetPoint getPoint = new GetPoint();
    OptionToggle constrainToHoleAxisToggle = new OptionToggle(true, "No", "Yes");
    getPoint.AddOptionToggle("Constrain", ref constrainToHoleAxisToggle);
    getPoint.SetBasePoint(directionPoint, false);
    getPoint.SetCommandPrompt("Select the absolute position of the new hole ");
    // The line is 100 units long in the hole's own axis direction. This is the stored axis, even
    // when a shared axis is in use.
    getPoint.Constrain(new Line(directionPoint, directionPoint + 100 * item.HoleData.axis));

    getPoint.DynamicDraw += (sender, e) =>
    {
      Hole preview = item.HoleData;
      preview.center = e.CurrentPoint;
      if (constrainToHoleAxisToggle.CurrentValue)
        preview.DrawHole(e.Display, depth, axis, diameter);
      else
      {
        Vector3d betweenVector = e.CurrentPoint - bottom;
        double tmpHoleDepth = depth;
        // While the constraint is off, the preview depth follows the cursor only when the cursor
        // is above the bottom.
        if (betweenVector * axis > 0)
          tmpHoleDepth = bottom.DistanceTo(e.CurrentPoint);
        preview.DrawHole(e.Display, tmpHoleDepth, axis, diameter);
      }
    };

    GetResult getResult;
    // Toggling the option re-enters Get, so the user can switch the constraint any number of times
    // before picking.
    do
    {
      getResult = getPoint.Get();
    } while (getResult == GetResult.Option);

    if (getResult == GetResult.Point)
    {
      Point3d top = getPoint.Point();
      Vector3d betweenVector = top - bottom;
      // Depth changes only when the constraint is off and the new top lies above the bottom along
      // the hole axis. Otherwise the old depth is kept. For example, with the bottom at z=0, the
      // axis +Z and the top picked at z=7, the depth becomes 7.
      double newDepth = constrainToHoleAxisToggle.CurrentValue || betweenVector * item.HoleData.axis < 0
        ? item.HoleData.depth
        : bottom.DistanceTo(top);
      RootNode.ReplaceHoles(h =>
      {
        h.depth = newDepth;
        h.center = top;
        return h;
      }, new HoleTreeItem[] { item });
      result = true;
    }

    ResumeForm();
    holesConduit.Enabled = true;
    RhinoDoc.ActiveDoc?.Views.Redraw();
    return result;
  }

  /// <summary>
  /// Asks for a diameter and applies it to the holes.
  /// </summary>
  private bool setHoleDiameter(HoleTreeItem[] items)
  {
    bool result = false;
    SuspendForm();

    double diameter = 0;
    if (RhinoGet.GetNumber(StringTable.gyy(55127), true, ref diameter) == Rhino.Commands.Result.Success)
    {
      if (diameter > 0)
      {
        RootNode.ReplaceHoles(h =>
        {
          h.diameter = diameter;
          return h;
        }, items);
        result = true;
        RhinoDoc.ActiveDoc?.Views.Redraw();
      }
      else
        RhinoApp.WriteLine(StringTable.gyy(55167));
    }

    ResumeForm();
    return result;
  }

  /// <summary>
  /// Moves the holes by the vector between two picked points.
  /// </summary>
  private bool moveHole(HoleTreeItem[] items)
  {
    bool result = false;
    SuspendForm();

    GetPoint getPoint = new GetPoint();
    getPoint.SetCommandPrompt("Start point");

    if (items.Length == 1)
      getPoint.AddOption("UseCenter");

    GetResult getResult = getPoint.Get();

    if (getResult == GetResult.Point || getResult == GetResult.Option)
    {
      getPoint.ClearCommandOptions();
      holesConduit.Enabled = false;
      RhinoDoc.ActiveDoc.Views.Redraw();

      // The UseCenter option is offered only for a single hole. When it is chosen, the start point
      // is that hole's center.
      Point3d startingPoint = getResult == GetResult.Point ? getPoint.Point() : items[0].HoleData.center;
      getPoint.SetCommandPrompt("Second point");

      getPoint.DynamicDraw += (sender, e) =>
      {
        foreach (HoleTreeItem item in items)
        {
          Hole hole = item.HoleData;
          // The preview shifts a local copy of the hole, which is a value type. The stored hole is
          // not changed until the second pick.
          hole.center += e.CurrentPoint - startingPoint;
          hole.Draw(e.Display, toolpath.HoleSettings);
        }
      };

      if (getPoint.Get() == GetResult.Point)
      {
        Vector3d vector = getPoint.Point() - startingPoint;
        if (!vector.IsZero)
        {
          RootNode.ReplaceHoles(h =>
          {
            h.center += vector;
            return h;
          }, items);
          result = true;
        }
      }
    }

    ResumeForm();
    holesConduit.Enabled = true;
    RhinoDoc.ActiveDoc?.Views.Redraw();
    return result;
  }

  /// <summary>
  /// Places copies of the holes at the picked points.
  /// </summary>
  private bool copyHoles(HoleTreeItem[] items)
  {
    bool result = false;
    SuspendForm();

    GetPoint getPoint = new GetPoint();
    getPoint.SetCommandPrompt(StringTable.gyy(55263));

    if (items.Length == 1)
      getPoint.AddOption(StringTable.gyy(55288));

    GetResult getResult = getPoint.Get();

    if (getResult == GetResult.Point || getResult == GetResult.Option)
    {
      getPoint.ClearCommandOptions();
      List<Hole> holes = new List<Hole>();

      Point3d startingPoint = getResult == GetResult.Point ? getPoint.Point() : items[0].HoleData.center;
      getPoint.SetCommandPrompt(StringTable.gyy(55283));

      getPoint.DynamicDraw += (sender, e) =>
      {
        foreach (HoleTreeItem item in items)
        {
          Hole hole = item.HoleData;
          hole.center = hole.center + (e.CurrentPoint - startingPoint);
          hole.Draw(e.Display, toolpath.HoleSettings);
        }
        foreach (Hole copy in holes)
          copy.Draw(e.Display, toolpath.HoleSettings);
      };

      // Each picked point places one more set of copies, measured from the same start point.
      // Picking ends on anything other than a point. Copies are added only after the loop ends, so
      // cancelling partway through still keeps the copies already placed.
      while (getPoint.Get() == GetResult.Point)
      {
        Vector3d vector = getPoint.Point() - startingPoint;
        if (!vector.IsZero)
        {
          foreach (HoleTreeItem item in items)
          {
            Hole hole = item.HoleData;
            // The copy is a value-type copy of the hole, so changing its center leaves the source
            // hole as it was.
            hole.center += vector;
            holes.Add(hole);
          }
        }
      }

      if (holes.Count > 0)
      {
        RootNode.AddHoles(holes.ToArray());
        HoleEditorForm.HoleSettingsView.ReloadTree();
        result = true;
      }
    }

    ResumeForm();
    RhinoDoc.ActiveDoc?.Views.Redraw();
    return result;
  }

  /// <summary>
  /// Sets the spindle orientation of the hole on 5-axis machines.
  /// </summary>
  private bool setOrientation(HoleTreeItem item)
  {
    bool result = false;
    // The cast result is used without a null check. The caller is expected to enable this only for
    // 3+2 machines.
    ThreePlusTwoAxisMachine machine = Machine as ThreePlusTwoAxisMachine;
    Point3d origin = item.HoleData.center;
    Vector3d toolAxis = UseSingleHoleAxis ? HoleAxis : item.HoleData.axis;
    Point3d toolPoint = origin;
    // The tool point is moved along the tool axis by the value Tool.GetTotalLength(). Without a tool, the
    // hole center is used.
    if (Tool != null)
      toolPoint = toolPoint + Tool.GetTotalLength() * toolAxis;

    // Orientation Unset asks the machine for its solutions without any fixed spindle orientation.
    // A null result means the hole is not reachable.
    FiveAxisMachineSolution[] solutions = machine.GetSolutions(new ToolAxis() { Point = toolPoint, Axis = toolAxis, Orientation = Vector3d.Unset });
    if (solutions == null)
    {
      RhinoApp.WriteLine(StringTable.gyy(55189));
      return false;
    }

    // When the first solution reports free orientation, the user picks a direction in the XY
    // plane. Otherwise the user cycles through the discrete solutions.
    bool freeOrientation = solutions[0].FreeOrientation;
    SuspendForm();
    holesConduit.Enabled = false;
    RhinoDoc.ActiveDoc?.Views.Redraw();

    if (freeOrientation)
    {
      GetPoint getPoint = new GetPoint();
      getPoint.AddOption(StringTable.gyy(54344));
      getPoint.SetCommandPrompt(StringTable.gyy(54362));
      getPoint.SetBasePoint(toolPoint, false);
      getPoint.Constrain(new Plane(toolPoint, Vector3d.ZAxis), false);
      getPoint.DynamicDraw += (sender, e) =>
      {
        Vector3d direction = e.CurrentPoint - toolPoint;
        // The orientation is projected onto the XY plane to match the plane constraint set above.
        direction = new Vector3d(direction.X, direction.Y, 0);
        direction.Unitize();

        GeometryBase[] geometry = null;
        FiveAxisMachineSolution[] previewSolutions = machine.GetSolutions(new ToolAxis() { Point = toolPoint, Axis = toolAxis, Orientation = direction });
        if (previewSolutions == null)
          return;
        previewSolutions[0].TryGetGeometry(machine, out geometry);
        if (geometry == null)
          return;

        PipelineDrawingExtensions.DrawOrientationAxis(e.Display, origin, direction);
        PipelineDrawingExtensions.DrawMachineGeometry(e.Display, geometry, false);
      };

      GetResult getResult = getPoint.Get();
      if (getResult == GetResult.Option)
      {
        RootNode.ReplaceHoles(h =>
        {
          h.orientation = Vector3d.Unset;
          return h;
        }, new HoleTreeItem[] { item });
        result = true;
      }
      else if (getResult == GetResult.Point)
      {
        Vector3d orientation = getPoint.Point() - toolPoint;
        orientation = new Vector3d(orientation.X, orientation.Y, 0);
        orientation.Unitize();
        RootNode.ReplaceHoles(h =>
        {
          h.orientation = orientation;
          return h;
        }, new HoleTreeItem[] { item });
        result = true;
      }
    }
    else
    {
      // The index wraps around, so Next cycles through all solutions without end.
      int index = 0;
      FiveAxisMachineSolution solution = solutions[index];

      GetOption getOption = new GetOption();
      getOption.AcceptNothing(true);
      getOption.SetCommandPrompt(StringTable.gyy(54398) + solution.GetMachineLabel(machine));
      getOption.AddOption(StringTable.gyy(54283));
      getOption.AddOption(StringTable.gyy(54344));

      PreviewConduit preview = new PreviewConduit();
      preview.startPoint = origin;
      solution.TryGetGeometry(machine, out preview.geometry);
      preview.direction = solution.Orientation;
      preview.Enabled = true;
      RhinoDoc.ActiveDoc?.Views.Redraw();

      GetResult getResult;
      while ((getResult = getOption.Get()) == GetResult.Option)
      {
        // Options are matched by their English name. The other option advances to the next
        // solution.
        if (getOption.Option().EnglishName == StringTable.gyy(54344))
        {
          RootNode.ReplaceHoles(h =>
          {
            h.orientation = Vector3d.Unset;
            return h;
          }, new HoleTreeItem[] { item });
          result = true;
          break;
        }
        else
        {
          preview.Enabled = false;
          index = index == solutions.Length - 1 ? 0 : index + 1;
          solution = solutions[index];
          getOption.SetCommandPrompt(StringTable.gyy(54398) + solution.GetMachineLabel(machine));
          solution.TryGetGeometry(machine, out preview.geometry);
          preview.direction = solution.Orientation;
          preview.Enabled = true;
          RhinoDoc.ActiveDoc?.Views.Redraw();
        }
      }

      // Pressing Enter, which is accepted because AcceptNothing is set, keeps the solution
      // currently shown.
      if (getResult == GetResult.Nothing)
      {
        RootNode.ReplaceHoles(h =>
        {
          h.orientation = solution.Orientation;
          return h;
        }, new HoleTreeItem[] { item });
        result = true;
      }

      preview.Enabled = false;
      RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    ResumeForm();
    holesConduit.Enabled = true;
    RhinoDoc.ActiveDoc?.Views.Redraw();
    return result;
  }
  #endregion

  #region HoleTreeStore class definition

  /// <summary>
  /// Defines the store of the hole list.
  /// </summary>
  internal class HoleTreeStore : ITreeGridStore<ITreeGridItem>, ITreeGridItem
  {
    protected ToolpathHoleForm owner;
    protected List<HoleTreeItem> items;
    private bool expanded;
    private ITreeGridItem parent;

    /// <summary>
    /// Gets a reference to the toolpath.
    /// </summary>
    protected DrillingToolpath toolpath
    {
      get { return owner.toolpath; }
    }

    /// <summary>
    /// Gets the child item with the specified index.
    /// </summary>
    /// <param name="index">Index of the child to get</param>
    public ITreeGridItem this[int index]
    {
      get { return items[index]; }
    }

    /// <summary>
    /// Gets the number of child items in the collection.
    /// </summary>
    public int Count
    {
      get { return items.Count; }
    }

    /// <summary>
    /// Gets or sets the value whether the item is currently expanded.
    /// </summary>
    public bool Expanded
    {
      get { return expanded; }
      set { expanded = value; }
    }

    /// <summary>
    /// Gets a value indicating if the item can be expanded.
    /// </summary>
    public bool Expandable
    {
      get { return false; }
    }

    /// <summary>
    /// Gets or sets the parent of this item.
    /// </summary>
    public ITreeGridItem Parent
    {
      get { return parent; }
      set { parent = value; }
    }

    /// <summary>
    /// Initializes a new instance of the HoleTreeStore class.
    /// </summary>
    /// <param name="owner">The drilling toolpath form.</param>
    internal HoleTreeStore(ToolpathHoleForm owner)
    {
      this.owner = owner;
      items = new List<HoleTreeItem>();
      foreach (Hole hole in toolpath.Holes)
        items.Add(new HoleTreeItem(this, hole));
    }

    /// <summary>
    /// Adds a hole to the store and the toolpath.
    /// </summary>
    /// <param name="hole">The hole to be added.</param>
    internal void AddHole(Hole hole)
    {
      // Items and toolpath holes are always appended together, so index i in items matches index i
      // in toolpath.Holes.
      items.Add(new HoleTreeItem(this, hole));
      toolpath.Holes.Add(hole);
    }

    /// <summary>
    /// Adds a series of holes to the store and the toolpath.
    /// </summary>
    /// <param name="holes">The holes to be added.</param>
    internal void AddHoles(Hole[] holes)
    {
      foreach (Hole hole in holes)
      {
        items.Add(new HoleTreeItem(this, hole));
        toolpath.Holes.Add(hole);
      }
    }

    /// <summary>
    /// Removes all holes from the store and the toolpath.
    /// </summary>
    internal void Clear()
    {
      // The toolpath list and the item list are cleared together so their indices stay aligned.
      toolpath.Holes.Clear();
      items.Clear();
    }

    /// <summary>
    /// Removes an item from the store and its hole from the toolpath.
    /// </summary>
    /// <param name="item">The item of the hole to be removed</param>
    internal void RemoveItem(HoleTreeItem item)
    {
      // The hole is removed from the toolpath only if the item belonged to this store. This keeps
      // the two lists the same length.
      if (items.Remove(item))
        toolpath.Holes.Remove(item.HoleData);
    }

    /// <summary>
    /// Applies the function on the given holes.
    /// </summary>
    /// <param name="function">The function returning the changed hole.</param>
    /// <param name="holeItems">The items of the holes.</param>
    internal void ReplaceHoles(Func<Hole, Hole> function, HoleTreeItem[] holeItems)
    {
      foreach (HoleTreeItem item in holeItems)
      {
        Hole hole = item.HoleData;
        // The index is looked up before the function runs because Hole is compared by value. Once
        // the function has changed the copy, IndexOf would no longer find it. If two holes are
        // equal, the first match is the one replaced.
        int i = toolpath.Holes.IndexOf(hole);
        hole = function(hole);
        Hole tmp = hole;
        // Hole is copied by value, so both the tree item and the toolpath list must receive the
        // changed copy. Without this, one of them would keep the old hole.
        item.HoleData = tmp;
        toolpath.Holes[i] = hole;
      }
    }

    /// <summary>
    /// Applies the function on all holes.
    /// </summary>
    /// <param name="function">The function returning the changed hole.</param>
    internal void ReplaceAllHoles(Func<Hole, Hole> function)
    {
      foreach (HoleTreeItem item in items)
      {
        Hole hole = item.HoleData;
        // The index is looked up before the function changes the hole, for the same reason as in
        // ReplaceHoles.
        int i = toolpath.Holes.IndexOf(hole);
        hole = function(hole);
        Hole tmp = hole;
        item.HoleData = tmp;
        toolpath.Holes[i] = hole;
      }
    }

    /// <summary>
    /// Moves the sorted selected items to the specified position.
    /// </summary>
    /// <param name="selectedIndices">Indices of the selected items.</param>
    /// <param name="n">Target position.</param>
    internal void ReorderHoleItems(int[] selectedIndices, int n)
    {
      // The indices are sorted ascending so that removing from the highest index down keeps the
      // lower indices valid. Note that Array.Sort reorders the caller's array in place.
      Array.Sort(selectedIndices);

      HoleTreeItem[] selectedItems = new HoleTreeItem[selectedIndices.Length];
      // The selected items are collected in reverse order because each one is inserted at the same
      // position n. Inserting them in reverse restores their original relative order. For example,
      // with indices {1,3} the array is [item3, item1]; item3 goes in at n, then item1 goes in at
      // n and pushes item3 one place down.
      for (int i = selectedIndices.Length - 1; i > -1; i--)
        selectedItems[selectedIndices.Length - 1 - i] = items[selectedIndices[i]];

      for (int i = selectedIndices.Length - 1; i > -1; i--)
      {
        items.RemoveAt(selectedIndices[i]);
        toolpath.Holes.RemoveAt(selectedIndices[i]);

        // Each removed item that sat before the target shifts the target one slot left. For
        // example, with n = 5 and indices {1,3}, both removals come before the target, so n
        // becomes 3.
        if (selectedIndices[i] < n)
          n--;
      }

      foreach (HoleTreeItem item in selectedItems)
      {
        // The store list and toolpath.Holes are changed with the same indices. This relies on both
        // lists holding the holes in the same order; if they drift apart, reordering corrupts the
        // toolpath.
        items.Insert(n, item);
        toolpath.Holes.Insert(n, item.HoleData);
      }
    }
  }
  #endregion

  #region HoleTreeItem class definition

  /// <summary>
  /// Defines a tree item to represent a hole in lists.
  /// </summary>
  internal class HoleTreeItem : ITreeGridItem, INotifyPropertyChanged
  {
    private bool expanded;
    private ITreeGridItem parent;
    internal Hole HoleData;
    private event PropertyChangedEventHandler propertyChanged;
    protected Control cellContent;
    protected string text;

    /// <summary>
    /// Gets or sets a value indicating whether this item is expanded.
    /// </summary>
    public bool Expanded
    {
      get { return expanded; }
      set { expanded = value; }
    }

    /// <summary>
    /// Gets a value indicating whether this item can be expanded.
    /// </summary>
    public bool Expandable
    {
      get { return false; }
    }

    /// <summary>
    /// Gets or sets the parent item.
    /// </summary>
    public ITreeGridItem Parent
    {
      get { return parent; }
      set { parent = value; }
    }

    /// <summary>
    /// Initializes a new instance of the HoleTreeItem class.
    /// </summary>
    /// <param name="holeGroup">The parent store.</param>
    /// <param name="hole">The hole.</param>
    internal HoleTreeItem(HoleTreeStore holeGroup, Hole hole)
    {
      this.Parent = holeGroup;
      this.HoleData = hole;
      this.text = "Synchronize";
      initCellContent();
    }

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add { propertyChanged += value; }
      remove { propertyChanged -= value; }
    }

    /// <summary>
    /// Raises the PropertyChanged event.
    /// </summary>
    /// <param name="propertyName"></param>
    public void RaisePropertyChanged([CallerMemberName] string propertyName = "")
    {
      this.propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Gets or sets the cell content.
    /// </summary>
    internal Control CellContent
    {
      get { return cellContent; }
      set
      {
        if (cellContent != value)
        {
          cellContent = value;
          RaisePropertyChanged("CellContent");
        }
      }
    }

    /// <summary>
    /// Gets or sets the text shown in the cell.
    /// </summary>
    internal string Text
    {
      get { return text; }
      set
      {
        if (text != value)
        {
          text = value;
          RaisePropertyChanged("Text");
        }
      }
    }

    /// <summary>
    /// Initializes the control that shows the text.
    /// </summary>
    protected virtual void initCellContent()
    {
      Label label = new Label();
      label.TextBinding.BindDataContext((HoleTreeItem c) => c.Text);

      this.cellContent =
        new StackLayout
        {
          Spacing = 2,
          Orientation = Orientation.Horizontal,
          VerticalContentAlignment = VerticalAlignment.Center,
          Items = { label }
        };
    }

    /// <summary>
    /// Creates the control of the cell.
    /// </summary>
    /// <param name="cellEventArgs"></param>
    /// <returns>A panel bound to the cell content.</returns>
    internal Control CreateCellControl(CellEventArgs cellEventArgs)
    {
      // The content is rebuilt for each cell control, so a cell does not share one control
      // instance with another.
      initCellContent();

      Panel panel = new Panel();
      panel.BindDataContext(c => c.Content, (HoleTreeItem c) => c.CellContent);

      return panel;
    }
  }
  #endregion

  #region HoleDisplayConduit class definition

  /// <summary>
  /// Defines the conduit class to display the selected holes.
  /// </summary>
  internal class HoleDisplayConduit : Rhino.Display.DisplayConduit
  {
    private ToolpathHoleForm owner;

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="owner">ToolpathHoleForm object.</param>
    internal HoleDisplayConduit(ToolpathHoleForm owner)
    {
      this.owner = owner;
    }

    /// <summary>
    /// Calculates the total bounding box of all objects in this conduit.
    /// </summary>
    /// <param name="e">The event arguments.</param>
    protected override void CalculateBoundingBox(Rhino.Display.CalculateBoundingBoxEventArgs e)
    {
      if (owner.SelectedHoles != null)
        foreach (HoleTreeItem hole in owner.SelectedHoles)
          if (hole != null)
            e.IncludeBoundingBox(hole.HoleData.GetBoundingBox(owner.toolpath.HoleSettings));
    }

    /// <summary>
    /// Notifies that post-object drawing has started.
    /// </summary>
    /// <param name="e">The event arguments.</param>
    protected override void PostDrawObjects(Rhino.Display.DrawEventArgs e)
    {
      if (owner.SelectedHoles != null)
        foreach (HoleTreeItem hole in owner.SelectedHoles)
          if (hole != null)
            hole.HoleData.Draw(e.Display, owner.toolpath.HoleSettings);
    }
  }
  #endregion

  #region PreviewConduit

  /// <summary>
  /// Defines the conduit class to preview the machine for a tool orientation.
  /// </summary>
  protected class PreviewConduit : Rhino.Display.DisplayConduit
  {
    internal GeometryBase[] geometry;
    internal Point3d startPoint;
    internal Vector3d direction;

    internal PreviewConduit() { }

    /// <summary>
    /// Calculates the total bounding box of all objects in this conduit.
    /// </summary>
    /// <param name="e">The event arguments.</param>
    protected override void CalculateBoundingBox(Rhino.Display.CalculateBoundingBoxEventArgs e)
    {
      e.IncludeBoundingBox(new BoundingBox(new Point3d[] { startPoint, startPoint + direction }));

      if (geometry != null)
        foreach (GeometryBase item in geometry)
          e.IncludeBoundingBox(item.GetBoundingBox(false));
    }

    /// <summary>
    /// Notifies that post-object drawing has started.
    /// </summary>
    /// <param name="e">The event arguments.</param>
    protected override void PostDrawObjects(Rhino.Display.DrawEventArgs e)
    {
      if (geometry != null)
        PipelineDrawingExtensions.DrawMachineGeometry(e.Display, geometry, false);
      PipelineDrawingExtensions.DrawOrientationAxis(e.Display, startPoint, direction);
    }
  }
  #endregion

  /// <summary>
  /// Defines the kinds of hole selection.
  /// </summary>
  public enum SelectionKind : int
  {
    None = 0,
    Single = 1,
    Multiple = 2,
  }
}
