/*
 * Exposes one profile toolpath's settings and curve list to an Eto form and runs the Rhino prompts
 * that edit that curve list. Each parameter property reads the current ProfileToolpath, and its
 * setter writes the model, raises change notifications through OnPropertyChanged and calls
 * MarkDirty. CurveTreeStore holds one tree node per profile curve and keeps that node list in the
 * same order as toolpath.Curves. The selected nodes are tracked, sorted into a CurveSelectionKind,
 * and drawn by SelectionPreviewConduit. Each interactive command calls SuspendForm, turns the
 * preview conduit off, runs a GetObject, GetPoint or GetOption prompt, then resumes the form and
 * refreshes the tree and the views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTrim.Models;

/// <summary>
/// Subclasses supply only the two button bars and the context menu. Every other member works
/// through the toolpath property, so the panel expects CurrentToolpath to hold a ProfileToolpath;
/// with any other value, toolpath is null and the parameter getters throw.
/// </summary>
internal abstract class ProfileToolpathPanel : ToolpathForm
{
    /// <summary>
    /// Created and enabled in the constructor, and disabled in OnClosed. Each interactive command
    /// turns it off before its prompt and back on afterwards.
    /// </summary>
    private SelectionPreviewConduit previewConduit;
    /// <summary>
    /// Null until a caller assigns CurvesRootNode. The enabled-state getters check for null; the
    /// curve commands dereference it directly.
    /// </summary>
    private CurveTreeStore curvesRootNode;
    /// <summary>
    /// Backing field of CurveSelectionType; only UpdateSelectionType writes a value derived from
    /// the selection.
    /// </summary>
    protected CurveSelectionKind curveSelectionType;
    /// <summary>
    /// The single focus node that the one-curve commands act on. In this class only SelectCurveNode
    /// sets it, and clearing SelectedCurveNodes leaves it unchanged.
    /// </summary>
    protected CurveTreeItem selectedCurveNode;
    /// <summary>
    /// Null or empty means nothing is selected. The multi-curve commands and
    /// SelectionPreviewConduit read this array directly.
    /// </summary>
    protected CurveTreeItem[] selectedCurveNodes;
    /// <summary>
    /// Default height in pixels of a curve tree row; the setter notifies only when the value
    /// changes.
    /// </summary>
    private int curvesTreeRowHeight = 22;
    // Title and icon name of the curves section (HoleEditorForm.CurveTreePanel); like the resource
    // holders, each reads as its own name.
    internal static string ToolTitle => nameof(ToolTitle);
    internal static string DialogInstructions => nameof(DialogInstructions);

    /// <summary>
    /// The 'as' cast gives null for any toolpath that is not a ProfileToolpath. The setter writes
    /// straight through to CurrentToolpath without any notification of its own.
    /// </summary>
    protected ProfileToolpath toolpath { get => CurrentToolpath as ProfileToolpath; set => CurrentToolpath = value; }
    internal SelectionPreviewConduit CurvePreviewConduit { get => previewConduit; set => previewConduit = value; }
    #region Constructors and Destructor
    /// <summary>
    /// The base constructor has to leave a ProfileToolpath in CurrentToolpath, because the
    /// CornerStyle check below reads toolpath.CurveParameters.
    /// </summary>
    internal ProfileToolpathPanel(ToolpathCell cell)
        : base(cell)
    {
        CurvePreviewConduit = new SelectionPreviewConduit(this);
        CurvePreviewConduit.Enabled = true;
        // A stored None is replaced by Round through the property setter. Opening a panel on such
        // a toolpath therefore raises a notification and calls MarkDirty before the user changes
        // anything.
        if (CornerStyle == CurveOffsetCornerStyle.None)
        {
            CornerStyle = CurveOffsetCornerStyle.Round;
        }
    }

    internal override void OnClosed()
    {
        // Turned off before the base close so that the selection highlight stops drawing once the
        // panel is gone.
        CurvePreviewConduit.Enabled = false;
        base.OnClosed();
    }
    #endregion

    /// <summary>
    /// Only forwards to the base implementation.
    /// </summary>
    internal override void Unlock()
    {
        base.Unlock();
    }

    #region IsXXXXEnabled
    /// <summary>
    /// Two-axis profiles disable these four transfer and safety options; every other profile kind
    /// keeps them enabled.
    /// </summary>
    internal override bool IsUseRFrameForTransferHeightEnabled
    { get => !(toolpath is TwoAxisProfileToolpath); }
    internal override bool IsApproachDistanceEnabled
    { get => !(toolpath is TwoAxisProfileToolpath); }
    internal override bool IsRetractDistanceEnabled
    { get => !(toolpath is TwoAxisProfileToolpath); }
    internal override bool IsSafetyGeometryTypeEnabled
    { get => !(toolpath is TwoAxisProfileToolpath); }
    #endregion

    #region Methods
    /// <summary>
    /// Many enabled states read this flag: the side lists, the reverse and toggle buttons, and the
    /// orientation offset in PickToolOrientation. The setter therefore raises a whole group of
    /// notifications. It also redraws because SelectionPreviewConduit passes this flag to
    /// ProfileCurve.Draw.
    /// </summary>
    internal bool DriveCenterOfTool
    {
        get => toolpath.CurveParameters.DriveCenterOfTool;
        set
        {
            // Every setter in this class follows the same pattern. It reads the old value, returns
            // quietly when the new value is equal, and otherwise writes the model, notifies and
            // calls MarkDirty. Assigning the same value again has no effect at all.
            var h = toolpath.CurveParameters.DriveCenterOfTool;
            if (h != value)
            {
                toolpath.CurveParameters.DriveCenterOfTool = value;
                OnPropertyChanged(StringTable.Get(48574));
                OnPropertyChanged(StringTable.Get(49736));
                OnPropertyChanged(StringTable.Get(49749));
                OnPropertyChanged(StringTable.Get(49784));
                OnPropertyChanged(StringTable.Get(49674));
                OnPropertyChanged(StringTable.Get(49682));
                OnPropertyChanged(StringTable.Get(49716));
                OnPropertyChanged(StringTable.Get(49885));
                OnPropertyChanged(StringTable.Get(49899));
                OnPropertyChanged(StringTable.Get(49804));
                OnPropertyChanged(StringTable.Get(49819));

                MarkDirty();

                RhinoDoc.ActiveDoc?.Views.Redraw();
            }
        }
    }

    /// <summary>
    /// Stored on CurveParameters; the panel only records the choice and does not apply it to
    /// individual curves.
    /// </summary>
    internal bool EnforceCutDirectionEveryPass
    {
        get => toolpath.CurveParameters.EnforceCutDirectionEveryPass;
        set
        {
            var h = toolpath.CurveParameters.EnforceCutDirectionEveryPass;
            if (h != value)
            {
                toolpath.CurveParameters.EnforceCutDirectionEveryPass = value;
                OnPropertyChanged(StringTable.Get(49825));

                MarkDirty();
            }
        }
    }

    /// <summary>
    /// Turning this on pushes the current ClosedSide onto every closed curve. Turning it off leaves
    /// the curves as they are. Unlike DriveCenterOfTool, the redraw here uses ActiveDoc without a
    /// null check.
    /// </summary>
    internal bool SpecifyClosedCurveSide
    {
        get => toolpath.CurveParameters.SpecifyClosedCurveSide;
        set
        {
            var h = toolpath.CurveParameters.SpecifyClosedCurveSide;
            if (h != value)
            {
                toolpath.CurveParameters.SpecifyClosedCurveSide = value;

                // Runs before the notifications, so any handler that reads the curves already sees
                // the new sides.
                if (value) CurvesRootNode.SetClosedSideOfAll(ClosedSide);
                OnPropertyChanged(StringTable.Get(49990));
                OnPropertyChanged(StringTable.Get(50029));
                OnPropertyChanged(StringTable.Get(50037));
                OnPropertyChanged(StringTable.Get(49951));
                OnPropertyChanged(StringTable.Get(49952));
                OnPropertyChanged(StringTable.Get(50126));
                OnPropertyChanged(StringTable.Get(50135));
                OnPropertyChanged(StringTable.Get(50174));

                MarkDirty();

                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }
    }

    /// <summary>
    /// Turning this on applies the current Side to every node, open and closed. Turning it off
    /// keeps each curve's own side.
    /// </summary>
    internal bool SpecifyCurveSide
    {
        get => toolpath.CurveParameters.SpecifyCurveSide;
        set
        {
            var h = toolpath.CurveParameters.SpecifyCurveSide;
            if (h != value)
            {
                toolpath.CurveParameters.SpecifyCurveSide = value;

                // SetSideOfAll calls SetSide on every node without checking IsClosed.
                if (value) CurvesRootNode.SetSideOfAll(Side);
                OnPropertyChanged(StringTable.Get(50052));
                OnPropertyChanged(StringTable.Get(50069));
                OnPropertyChanged(StringTable.Get(50087));
                OnPropertyChanged(StringTable.Get(49224));
                OnPropertyChanged(StringTable.Get(49234));
                OnPropertyChanged(StringTable.Get(49272));
                OnPropertyChanged(StringTable.Get(49153));
                OnPropertyChanged(StringTable.Get(49192));

                MarkDirty();

                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }
    }

    /// <summary>
    /// Unlike the specify flags, a new value is always applied to every node, whether or not
    /// SpecifyCurveSide is on.
    /// </summary>
    internal CurveSide Side
    {
        get => toolpath.CurveParameters.Side;
        set
        {
            var h = toolpath.CurveParameters.Side;
            if (h != value)
            {
                toolpath.CurveParameters.Side = value;

                CurvesRootNode.SetSideOfAll(value);
                OnPropertyChanged(StringTable.Get(49206));

                MarkDirty();

                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }
    }

    /// <summary>
    /// Applied only to closed curves, using the panel's RFrame Z axis as the reference direction
    /// for each curve.
    /// </summary>
    internal ClosedCurveSide ClosedSide
    {
        get => toolpath.CurveParameters.ClosedSide;
        set
        {
            var h = toolpath.CurveParameters.ClosedSide;
            if (h != value)
            {
                toolpath.CurveParameters.ClosedSide = value;

                CurvesRootNode.SetClosedSideOfAll(value);
                OnPropertyChanged(StringTable.Get(49203));

                MarkDirty();

                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }
    }

    /// <summary>
    /// Picking a side means nothing while the tool center drives the curve, so all four side
    /// switches turn off with DriveCenterOfTool.
    /// </summary>
    internal bool IsSpecifySideEnabled => !DriveCenterOfTool;

    internal bool IsSpecifyClosedSideEnabled => !DriveCenterOfTool;

    /// <summary>
    /// For example, DriveCenterOfTool false and SpecifyCurveSide true enable the list; turning on
    /// DriveCenterOfTool disables it whatever SpecifyCurveSide holds.
    /// </summary>
    internal bool IsSideListEnabled => !DriveCenterOfTool && SpecifyCurveSide;

    internal bool IsClosedSideListEnabled => !DriveCenterOfTool && SpecifyClosedCurveSide;

    /// <summary>
    /// Stored on CurveParameters. The constructor replaces None with Round, so a new panel never
    /// leaves None stored.
    /// </summary>
    internal CurveOffsetCornerStyle CornerStyle
    {
        get => toolpath.CurveParameters.CornerStyle;
        set
        {
            var h = toolpath.CurveParameters.CornerStyle;
            if (h != value)
            {
                toolpath.CurveParameters.CornerStyle = value;
                OnPropertyChanged(StringTable.Get(49350));

                MarkDirty();
            }
        }
    }

    /// <summary>
    /// The comparison is an exact double comparison, so even the smallest numeric difference counts
    /// as a change and calls MarkDirty.
    /// </summary>
    internal double Tolerance
    {
        get => toolpath.CutParameters.Tolerance;
        set
        {
            var h = toolpath.CutParameters.Tolerance;
            if (h != value)
            {
                toolpath.CutParameters.Tolerance = value;
                OnPropertyChanged(StringTable.Get(49370));

                MarkDirty();
            }
        }
    }

    internal double Thickness
    {
        get => toolpath.CutParameters.Thickness;
        set
        {
            var h = toolpath.CutParameters.Thickness;
            if (h != value)
            {
                toolpath.CutParameters.Thickness = value;
                OnPropertyChanged(StringTable.Get(49388));

                MarkDirty();
            }
        }
    }

    internal double AxialOffset
    {
        get => toolpath.CutParameters.AxialOffset;
        set
        {
            var h = toolpath.CutParameters.AxialOffset;
            if (h != value)
            {
                toolpath.CutParameters.AxialOffset = value;
                OnPropertyChanged(StringTable.Get(49382));

                MarkDirty();
            }
        }
    }

    /// <summary>
    /// Kept separately from Tolerance on CutParameters; the panel does not relate the two values.
    /// </summary>
    internal double PlanarCutTolerance
    {
        get => toolpath.CutParameters.PlanarCutTolerance;
        set
        {
            var h = toolpath.CutParameters.PlanarCutTolerance;
            if (h != value)
            {
                toolpath.CutParameters.PlanarCutTolerance = value;
                OnPropertyChanged(StringTable.Get(49402));

                MarkDirty();
            }
        }
    }

    internal bool OutputArcs
    {
        get => toolpath.CutParameters.OutputArcs;
        set
        {
            var h = toolpath.CutParameters.OutputArcs;
            if (h != value)
            {
                toolpath.CutParameters.OutputArcs = value;
                OnPropertyChanged(StringTable.Get(49285));

                MarkDirty();
            }
        }
    }

    /// <summary>
    /// Tab settings live on TabParameters, while the tab points themselves sit on each ProfileCurve
    /// and are edited through EditTabs.
    /// </summary>
    internal double TabHeight
    {
        get => toolpath.TabParameters.TabHeight;
        set
        {
            var h = toolpath.TabParameters.TabHeight;
            if (h != value)
            {
                toolpath.TabParameters.TabHeight = value;
                OnPropertyChanged(StringTable.Get(49304));

                MarkDirty();
            }
        }
    }

    internal double TabLength
    {
        get => toolpath.TabParameters.TabLength;
        set
        {
            var h = toolpath.TabParameters.TabLength;
            if (h != value)
            {
                toolpath.TabParameters.TabLength = value;
                OnPropertyChanged(StringTable.Get(49298));

                MarkDirty();
            }
        }
    }

    /// <summary>
    /// Disc profiles have no tabs; IsSetTabsEnabled excludes DiscProfileNode for the same case.
    /// </summary>
    internal bool AreTabsEnabled => !(toolpath is DiscProfileToolpath);

    /// <summary>
    /// Each lead value raises two notifications, one for the value and one for a state that depends
    /// on it.
    /// </summary>
    internal double LeadInExtendDistance
    {
        get => toolpath.LeadInOut.LeadInExtendDistance;
        set
        {
            var h = toolpath.LeadInOut.LeadInExtendDistance;
            if (h != value)
            {
                toolpath.LeadInOut.LeadInExtendDistance = value;
                OnPropertyChanged(StringTable.Get(49316));
                OnPropertyChanged(StringTable.Get(49329));

                MarkDirty();
            }
        }
    }

    internal double LeadInExtendAngle
    {
        get => toolpath.LeadInOut.LeadInExtendAngle;
        set
        {
            var h = toolpath.LeadInOut.LeadInExtendAngle;
            if (h != value)
            {
                toolpath.LeadInOut.LeadInExtendAngle = value;
                OnPropertyChanged(StringTable.Get(49496));
                OnPropertyChanged(StringTable.Get(49514));

                MarkDirty();
            }
        }
    }

    internal double LeadOutExtendDistance
    {
        get => toolpath.LeadInOut.LeadOutExtendDistance;
        set
        {
            var h = toolpath.LeadInOut.LeadOutExtendDistance;
            if (h != value)
            {
                toolpath.LeadInOut.LeadOutExtendDistance = value;
                OnPropertyChanged(StringTable.Get(49521));
                OnPropertyChanged(StringTable.Get(49439));

                MarkDirty();
            }
        }
    }

    internal double LeadOutExtendAngle
    {
        get => toolpath.LeadInOut.LeadOutExtendAngle;
        set
        {
            var h = toolpath.LeadInOut.LeadOutExtendAngle;
            if (h != value)
            {
                toolpath.LeadInOut.LeadOutExtendAngle = value;
                OnPropertyChanged(StringTable.Get(49446));
                OnPropertyChanged(StringTable.Get(49457));

                MarkDirty();
            }
        }
    }

    internal double LeadInArcRad
    {
        get => toolpath.LeadInOut.LeadInArcRad;
        set
        {
            var h = toolpath.LeadInOut.LeadInArcRad;
            if (h != value)
            {
                toolpath.LeadInOut.LeadInArcRad = value;
                OnPropertyChanged(StringTable.Get(49624));
                OnPropertyChanged(StringTable.Get(49645));

                MarkDirty();
            }
        }
    }

    internal double LeadInArcAngle
    {
        get => toolpath.LeadInOut.LeadInArcAngle;
        set
        {
            var h = toolpath.LeadInOut.LeadInArcAngle;
            if (h != value)
            {
                toolpath.LeadInOut.LeadInArcAngle = value;
                OnPropertyChanged(StringTable.Get(49652));
                OnPropertyChanged(StringTable.Get(49547));

                MarkDirty();
            }
        }
    }

    internal double LeadOutArcRad
    {
        get => toolpath.LeadInOut.LeadOutArcRad;
        set
        {
            var h = toolpath.LeadInOut.LeadOutArcRad;
            if (h != value)
            {
                toolpath.LeadInOut.LeadOutArcRad = value;
                OnPropertyChanged(StringTable.Get(49554));
                OnPropertyChanged(StringTable.Get(49568));

                MarkDirty();
            }
        }
    }

    internal double LeadOutArcAngle
    {
        get => toolpath.LeadInOut.LeadOutArcAngle;
        set
        {
            var h = toolpath.LeadInOut.LeadOutArcAngle;
            if (h != value)
            {
                toolpath.LeadInOut.LeadOutArcAngle = value;
                OnPropertyChanged(StringTable.Get(50767));
                OnPropertyChanged(StringTable.Get(50783));

                MarkDirty();
            }
        }
    }

    /// <summary>
    /// OverlapDistance is cleared by ClearLeads, but neither SwapLeadInOut nor SyncLeads copies it
    /// between the two sides.
    /// </summary>
    internal double OverlapDistance
    {
        get => toolpath.LeadInOut.OverlapDistance;
        set
        {
            var h = toolpath.LeadInOut.OverlapDistance;
            if (h != value)
            {
                toolpath.LeadInOut.OverlapDistance = value;
                OnPropertyChanged(StringTable.Get(50790));
                OnPropertyChanged(StringTable.Get(50806));

                MarkDirty();
            }
        }
    }

    /// <summary>
    /// Only ClearLeads leaves this flag and UseRampHeightLeadOut unchanged; the swap and sync
    /// methods copy it like the numeric lead values.
    /// </summary>
    internal bool UseRampHeight
    {
        get => toolpath.LeadInOut.UseRampHeight;
        set
        {
            var h = toolpath.LeadInOut.UseRampHeight;
            if (h != value)
            {
                toolpath.LeadInOut.UseRampHeight = value;
                OnPropertyChanged(StringTable.Get(50717));
                OnPropertyChanged(StringTable.Get(50707));

                MarkDirty();
            }
        }
    }

    internal double RampHeight
    {
        get => toolpath.LeadInOut.RampHeight;
        set
        {
            var h = toolpath.LeadInOut.RampHeight;
            if (h != value)
            {
                toolpath.LeadInOut.RampHeight = value;
                OnPropertyChanged(StringTable.Get(50746));
                OnPropertyChanged(StringTable.Get(50893));

                MarkDirty();
            }
        }
    }

    internal double RampAngle
    {
        get => toolpath.LeadInOut.RampAngle;
        set
        {
            var h = toolpath.LeadInOut.RampAngle;
            if (h != value)
            {
                toolpath.LeadInOut.RampAngle = value;
                OnPropertyChanged(StringTable.Get(50900));
                OnPropertyChanged(StringTable.Get(50926));

                MarkDirty();
            }
        }
    }

    internal bool UseRampHeightLeadOut
    {
        get => toolpath.LeadInOut.UseRampHeightLeadOut;
        set
        {
            var h = toolpath.LeadInOut.UseRampHeightLeadOut;
            if (h != value)
            {
                toolpath.LeadInOut.UseRampHeightLeadOut = value;
                OnPropertyChanged(StringTable.Get(50933));
                OnPropertyChanged(StringTable.Get(50818));

                MarkDirty();
            }
        }
    }

    internal double RampHeightLeadOut
    {
        get => toolpath.LeadInOut.RampHeightLeadOut;
        set
        {
            var h = toolpath.LeadInOut.RampHeightLeadOut;
            if (h != value)
            {
                toolpath.LeadInOut.RampHeightLeadOut = value;
                OnPropertyChanged(StringTable.Get(50857));
                OnPropertyChanged(StringTable.Get(50875));

                MarkDirty();
            }
        }
    }

    internal double RampAngleLeadOut
    {
        get => toolpath.LeadInOut.RampAngleLeadOut;
        set
        {
            var h = toolpath.LeadInOut.RampAngleLeadOut;
            if (h != value)
            {
                toolpath.LeadInOut.RampAngleLeadOut = value;
                OnPropertyChanged(StringTable.Get(51010));
                OnPropertyChanged(StringTable.Get(51027));

                MarkDirty();
            }
        }
    }

    /// <summary>
    /// LeadInOut is a struct, so leadInOut is a copy that keeps the old values while each property
    /// setter writes the toolpath's own; the lead-out side receives the old lead-in values.
    /// </summary>
    internal void SwapLeadInOut()
    {
        var leadInOut = toolpath.LeadInOut;

        // Each assignment goes through its property setter, so only values that really change are
        // notified and marked dirty. OverlapDistance has no in and out pair and keeps its value.
        LeadInExtendDistance = leadInOut.LeadOutExtendDistance;
        LeadInExtendAngle = leadInOut.LeadOutExtendAngle;
        LeadInArcRad = leadInOut.LeadOutArcRad;
        LeadInArcAngle = leadInOut.LeadOutArcAngle;
        UseRampHeight = leadInOut.UseRampHeightLeadOut;
        RampHeight = leadInOut.RampHeightLeadOut;
        RampAngle = leadInOut.RampAngleLeadOut;

        LeadOutExtendDistance = leadInOut.LeadInExtendDistance;
        LeadOutExtendAngle = leadInOut.LeadInExtendAngle;
        LeadOutArcRad = leadInOut.LeadInArcRad;
        LeadOutArcAngle = leadInOut.LeadInArcAngle;
        UseRampHeightLeadOut = leadInOut.UseRampHeight;
        RampHeightLeadOut = leadInOut.RampHeight;
        RampAngleLeadOut = leadInOut.RampAngle;
    }

    /// <summary>
    /// Sets the thirteen numeric lead and ramp values to zero through their setters; the two
    /// ramp-height flags keep their values.
    /// </summary>
    internal void ClearLeads()
    {
        LeadInExtendDistance = 0;
        LeadInExtendAngle = 0;
        LeadOutExtendDistance = 0;
        LeadOutExtendAngle = 0;
        LeadInArcRad = 0;
        LeadInArcAngle = 0;
        LeadOutArcRad = 0;
        LeadOutArcAngle = 0;
        OverlapDistance = 0;
        RampHeight = 0;
        RampAngle = 0;
        RampHeightLeadOut = 0;
        RampAngleLeadOut = 0;
    }

    /// <summary>
    /// Copies the seven lead values of one side onto the other: true copies lead-in onto lead-out,
    /// false does the reverse. The source side is left untouched.
    /// </summary>
    internal void SyncLeads(bool leadInToLeadOut)
    {
        if (leadInToLeadOut)
        {
            LeadOutExtendDistance = LeadInExtendDistance;
            LeadOutExtendAngle = LeadInExtendAngle;
            LeadOutArcRad = LeadInArcRad;
            LeadOutArcAngle = LeadInArcAngle;
            UseRampHeightLeadOut = UseRampHeight;
            RampHeightLeadOut = RampHeight;
            RampAngleLeadOut = RampAngle;
        }
        else
        {
            LeadInExtendDistance = LeadOutExtendDistance;
            LeadInExtendAngle = LeadOutExtendAngle;
            LeadInArcRad = LeadOutArcRad;
            LeadInArcAngle = LeadOutArcAngle;
            UseRampHeight = UseRampHeightLeadOut;
            RampHeight = RampHeightLeadOut;
            RampAngle = RampAngleLeadOut;
        }
    }

    /// <summary>
    /// An arc counts only when both its radius and its angle are positive: radius 5 with angle 0
    /// counts as no lead. Ramp heights and angles are not checked here.
    /// </summary>
    internal bool IsClearLeadsBtnEnabled
    {
        get
        {
            if (LeadInExtendDistance != 0) return true;
            if (LeadInExtendAngle != 0) return true;
            if (LeadOutExtendDistance != 0) return true;
            if (LeadOutExtendAngle != 0) return true;
            if (LeadInArcRad > 0 && LeadInArcAngle > 0) return true;
            if (LeadOutArcRad > 0 && LeadOutArcAngle > 0) return true;
            if (OverlapDistance != 0) return true;
            return false;
        }
    }

    /// <summary>
    /// Notifies on every assignment, even when the same store is assigned again, and does not call
    /// MarkDirty, since swapping the store does not edit the toolpath.
    /// </summary>
    internal CurveTreeStore CurvesRootNode
    {
        get => curvesRootNode;

        set
        {
            curvesRootNode = value;
            OnPropertyChanged(StringTable.Get(51066));
            OnPropertyChanged(StringTable.Get(50951));
            OnPropertyChanged(StringTable.Get(50985));
        }
    }

    internal int CurvesTreeRowHeight
    {
        get => curvesTreeRowHeight;

        set
        {
            if (curvesTreeRowHeight != value)
            {
                curvesTreeRowHeight = value;
                OnPropertyChanged(StringTable.Get(50994));
            }
        }
    }

    #region SelectedCurvesState
    /// <summary>
    /// Maps the selection to a kind by exact runtime type. Null or empty gives None, and so does a
    /// mix of node types. Two ThreeAxisProfileNode items give ThreeAxisMultiple, and one gives
    /// ThreeAxisSingle. A subclass of these node types also falls through to None.
    /// </summary>
    protected void UpdateSelectionType()
    {
        if (selectedCurveNodes == null || selectedCurveNodes.Length == 0) { CurveSelectionType = CurveSelectionKind.None; return; }

        // With a one-element array whose item is null, firstType is null, no branch matches, and
        // the kind becomes None.
        var firstType = selectedCurveNodes[0]?.GetType();
        var isOnlyOneTypeSelected = true;
        var multiple = selectedCurveNodes.Length > 1;

        // Starts at 1 because element 0 supplied firstType; the loop stops at the first node of
        // another type.
        for (var i = 1; i < selectedCurveNodes.Length; i++)
        {
            if (selectedCurveNodes[i].GetType() != firstType)
            {
                isOnlyOneTypeSelected = false;
                break;
            }
        }

        if (isOnlyOneTypeSelected)
        {
            if (firstType == typeof(CurveOffsetViewModel.TwoAxisProfileNode))
            {
                CurveSelectionType = multiple ? CurveSelectionKind.TwoAxisMultiple : CurveSelectionKind.TwoAxisSingle;
            }
            else if (firstType == typeof(OffsetOperation.ThreeAxisProfileNode))
            {
                CurveSelectionType = multiple ? CurveSelectionKind.ThreeAxisMultiple : CurveSelectionKind.ThreeAxisSingle;
            }
            else if (firstType == typeof(CurveOffsetViewModel2.DiscProfileNode))
            {
                CurveSelectionType = multiple ? CurveSelectionKind.DiscMultiple : CurveSelectionKind.DiscSingle;
            }
            else if (firstType == typeof(FiveAxisProfileViewModel.ProfileCurveNode))
            {
                CurveSelectionType = multiple ? CurveSelectionKind.FiveAxisMultiple : CurveSelectionKind.FiveAxisSingle;
            }
            else if (firstType == typeof(FiveAxisProfileViewModel.ToolAxisNode))
            {
                CurveSelectionType = multiple ? CurveSelectionKind.ToolAxisMultiple : CurveSelectionKind.ToolAxisSingle;
            }
            else
            {
                CurveSelectionType = CurveSelectionKind.None;
            }
        }
        else CurveSelectionType = CurveSelectionKind.None;
    }

    /// <summary>
    /// Backing store for the selection kind; assigning the same kind raises nothing.
    /// </summary>
    internal CurveSelectionKind CurveSelectionType
    {
        get => curveSelectionType;
        set
        {
            if (curveSelectionType != value)
            {
                curveSelectionType = value;
                OnPropertyChanged(StringTable.Get(51166));
            }
        }
    }

    /// <summary>
    /// Compared by reference. Reselecting the same node object raises nothing.
    /// </summary>
    internal CurveTreeItem SelectedCurveNode
    {
        get => selectedCurveNode;
        set
        {
            if (selectedCurveNode != value)
            {
                selectedCurveNode = value;
                OnPropertyChanged(StringTable.Get(51177));
            }
        }
    }

    /// <summary>
    /// Compared by array reference, so a new array with the same nodes still counts as a change.
    /// Assigning null from several commands clears the highlight.
    /// </summary>
    internal CurveTreeItem[] SelectedCurveNodes
    {
        get => selectedCurveNodes;
        set
        {
            if (selectedCurveNodes != value)
            {
                selectedCurveNodes = value;

                // Runs before the notifications, so bindings that read CurveSelectionType during
                // them see the kind of the new selection.
                UpdateSelectionType();
                OnPropertyChanged(StringTable.Get(51195));
                OnPropertyChanged(StringTable.Get(51078));
                OnPropertyChanged(StringTable.Get(51091));
                OnPropertyChanged(StringTable.Get(51128));
                OnPropertyChanged(StringTable.Get(50252));
                OnPropertyChanged(StringTable.Get(50265));
                OnPropertyChanged(StringTable.Get(50275));
                OnPropertyChanged(StringTable.Get(50180));
                OnPropertyChanged(StringTable.Get(50215));
                OnPropertyChanged(StringTable.Get(50380));
                OnPropertyChanged(StringTable.Get(50394));
                OnPropertyChanged(StringTable.Get(50403));
                OnPropertyChanged(StringTable.Get(50314));
                OnPropertyChanged(StringTable.Get(50331));
                OnPropertyChanged(StringTable.Get(50339));
                OnPropertyChanged(StringTable.Get(50507));
                OnPropertyChanged(StringTable.Get(50512));
                OnPropertyChanged(StringTable.Get(50559));
                OnPropertyChanged(StringTable.Get(50458));
                OnPropertyChanged(StringTable.Get(50464));
                OnPropertyChanged(StringTable.Get(50639));
                OnPropertyChanged(StringTable.Get(50645));
                OnPropertyChanged(StringTable.Get(50657));
                OnPropertyChanged(StringTable.Get(50675));
                OnPropertyChanged(StringTable.Get(50589));
                OnPropertyChanged(StringTable.Get(50601));
                OnPropertyChanged(StringTable.Get(50612));
                OnPropertyChanged(StringTable.Get(51800));

                // SelectionPreviewConduit reads this array while it draws, so a redraw is all the
                // highlight needs to follow the new selection.
                RhinoDoc.ActiveDoc?.Views.Redraw();
            }
        }
    }

    /// <summary>
    /// The bar above the curve tree, the bar beside it and the tree's context menu. Each profile
    /// kind returns the bars and menus of its own page for the current selection kind.
    /// </summary>
    internal abstract Panel ItemButtonBarContent { get; }
    internal abstract Panel TreeButtonBarContent { get; }
    internal abstract ContextMenu ContextMenu { get; }

    /// <summary>
    /// The curve tree's selection handler. The item bar and the context menu follow the selection
    /// kind, so their bindings read them again.
    /// </summary>
    internal void OnCurvesSelectionChanged(object sender, EventArgs e)
    {
        // The values are not cached here; raising the names makes the subclass getters build the
        // bar and menu again.
        OnPropertyChanged(nameof(ItemButtonBarContent));
        OnPropertyChanged(nameof(ContextMenu));
    }
    #endregion

    #region Model
    /// <summary>
    /// If the node is already part of the current selection, nothing changes, so a multi-selection
    /// survives a click on one of its members. Otherwise the node becomes the only selection and
    /// the focus node.
    /// </summary>
    internal void SelectCurveNode(CurveTreeItem node)
    {
        if (selectedCurveNodes == null || !selectedCurveNodes.Contains(node))
        {
            // The array is assigned first, which computes the selection kind and redraws, and only
            // then the focus node is set.
            SelectedCurveNodes = new CurveTreeItem[] { node };
            SelectedCurveNode = node;
        }
    }

    internal bool IsClearCurvesEnabled { get => CurvesRootNode != null && CurvesRootNode.Count > 0; }
    /// <summary>
    /// Open curves can always be reversed. With any closed curve, reversing is also allowed when
    /// the tool center drives or no closed side is specified. Example: a closed curve with both
    /// specify flags on and center drive off gives false.
    /// </summary>
    internal bool IsReverseAllCurvesEnabled
    {
        get
        {
            if (CurvesRootNode == null) return false;
            if (CurvesRootNode.Count == 0) return false;
            if (!CurvesRootNode.nodes.Any(X => X.IsClosed)) return true;
            if (DriveCenterOfTool) return true;
            if (SpecifyClosedCurveSide) return !SpecifyCurveSide;
            return true;
        }
    }
    /// <summary>
    /// Toggling sides is meaningless while the tool center drives or a side is fixed for all
    /// curves. With closed curves present, a fixed closed side also blocks it.
    /// </summary>
    internal bool IsToggleAllCurvesEnabled
    {
        get
        {
            if (CurvesRootNode == null) return false;
            if (CurvesRootNode.Count == 0) return false;
            if (DriveCenterOfTool || SpecifyCurveSide) return false;
            if (CurvesRootNode.nodes.Any(X => X.IsClosed))
            {
                return !SpecifyClosedCurveSide;
            }
            return true;
        }
    }
    internal bool IsRemoveCurveEnabled { get => CurvesRootNode != null && CurvesRootNode.Count > 0; }
    /// <summary>
    /// Single-curve version of the reverse rule; it uses only the focus node and ignores any
    /// multi-selection.
    /// </summary>
    internal bool IsReverseCurveEnabled
    {
        get
        {
            var node = SelectedCurveNode as CurveNode;
            if (node == null) return false;
            if (DriveCenterOfTool) return true;
            if (!node.IsClosed) return true;
            if (SpecifyClosedCurveSide) return !SpecifyCurveSide;
            return true;
        }
    }
    /// <summary>
    /// Same rule as IsToggleAllCurvesEnabled, applied only to the focus node's own open or closed
    /// state.
    /// </summary>
    internal bool IsToggleCurveSideEnabled
    {
        get
        {
            var node = SelectedCurveNode as CurveNode;
            if (node == null) return false;
            if (DriveCenterOfTool) return false;
            if (SpecifyCurveSide) return false;
            if (node.IsClosed == false) return true;
            return !SpecifyClosedCurveSide;
        }
    }
    /// <summary>
    /// Start points can be set only on closed curves; a null or non-curve selection gives false
    /// through the null-coalescing default.
    /// </summary>
    internal bool IsSetStartPointEnabled { get => (SelectedCurveNode as CurveNode)?.IsClosed ?? false; }
    internal bool IsSetTabsEnabled { get => SelectedCurveNode is CurveNode && !(SelectedCurveNode is CurveOffsetViewModel2.DiscProfileNode); }
    internal bool IsFindDuplicatesEnabled { get => SelectedCurveNode is CurveNode; }
    /// <summary>
    /// Needs a three-axis or disc focus node and a Machine whose IsMultiAxis returns true; without
    /// a Machine the button stays off.
    /// </summary>
    internal bool IsSetOrientationEnabled
    {
        get
        {
            if (selectedCurveNode is OffsetOperation.ThreeAxisProfileNode || selectedCurveNode is CurveOffsetViewModel2.DiscProfileNode)
            {
                if (Machine != null) return Machine.IsMultiAxis();
                return false;
            }
            return false;
        }
    }
    /// <summary>
    /// Only three-axis and disc curves hold an orientation; Vector3d.Unset means none is set.
    /// </summary>
    internal bool IsClearAllCurveOrientationsEnabled
    {
        get => CurvesRootNode != null && CurvesRootNode.nodes.Any(X =>
            (X.ProfileCurve is ThreeAxisProfileCurve h && h.Orientation != Vector3d.Unset) ||
            (X.ProfileCurve is DiscProfileCurve H && H.Orientation != Vector3d.Unset));
    }

    /// <summary>
    /// Reads the field, not the property; an empty array counts as no selection.
    /// </summary>
    internal bool IsRemoveCurvesEnabled { get => selectedCurveNodes != null && selectedCurveNodes.Length > 0; }
    internal bool IsReverseCurvesEnabled
    {
        get
        {
            if (selectedCurveNodes == null) return false;
            if (DriveCenterOfTool) return true;
            // All is true for an empty array, so a non-null empty selection enables the button.
            // Non-CurveNode items make this test false and fall through to the closed-side rule.
            if (selectedCurveNodes.All(X => X is CurveNode Y && !Y.IsClosed)) return true;
            if (SpecifyClosedCurveSide) return !SpecifyCurveSide;
            return true;
        }
    }
    internal bool IsToggleCurvesEnabled
    {
        get
        {
            if (selectedCurveNodes == null) return false;
            if (DriveCenterOfTool) return false;
            if (SpecifyCurveSide) return false;
            // One closed curve in the selection is enough to apply the closed-side restriction to
            // the whole group.
            if (selectedCurveNodes.Any(X => X is CurveNode Y && Y.IsClosed))
            {
                return !SpecifyClosedCurveSide;
            }
            return true;
        }
    }

    /// <summary>
    /// The selection is cleared before the prompt so the highlight does not draw over the pick.
    /// GetMultiple(0, 0) lets the user pick any number of curves. ResumeForm runs whether or not
    /// anything was added.
    /// </summary>
    internal void PickCurves()
    {
        SuspendForm();
        SelectedCurveNodes = null;

        var getObject = new GetObject();
        getObject.SetCommandPrompt("Select curves in RhinoCommon curves; choose closed curves opposite direction in red arrows");
        getObject.GeometryFilter = ObjectType.Curve;
        getObject.GetMultiple(0, 0);

        // AddCurvesFromObjects returns false when every picked curve is already in the list, so
        // picking only existing curves leaves the toolpath clean and the tree untouched.
        if (getObject.CommandResult() == Result.Success && CurvesRootNode.AddCurvesFromObjects(new List<ObjRef>(getObject.Objects())))
        {
            MarkDirty();

            HoleEditorForm.CurveTreePanel.RefreshTree();

            RhinoDoc.ActiveDoc.Views.Redraw();

            OnPropertyChanged(StringTable.Get(51834));
            OnPropertyChanged(StringTable.Get(51719));
            OnPropertyChanged(StringTable.Get(51753));
        }

        ResumeForm();
    }

    /// <summary>
    /// Empties the model list and the node list together, then drops the selection so the conduit
    /// no longer draws removed nodes.
    /// </summary>
    internal void ClearCurves()
    {
        CurvesRootNode.ClearNodes();
        MarkDirty();
        SelectedCurveNodes = null;

        HoleEditorForm.CurveTreePanel.RefreshTree();
        RhinoDoc.ActiveDoc?.Views.Redraw();
        OnPropertyChanged(StringTable.Get(51762));
        OnPropertyChanged(StringTable.Get(51935));
        OnPropertyChanged(StringTable.Get(51937));
        OnPropertyChanged(StringTable.Get(51850));
    }

    /// <summary>
    /// Each node receives both specify flags so that it can decide on its own whether reversing
    /// should also flip its side.
    /// </summary>
    internal void ReverseAllCurves()
    {
        CurvesRootNode.ReverseCurves(SpecifyCurveSide, SpecifyClosedCurveSide);
        MarkDirty();
        HoleEditorForm.CurveTreePanel.RefreshTree();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    internal void ToggleAllCurveSides()
    {
        CurvesRootNode.ToggleCurveSides();
        MarkDirty();
        HoleEditorForm.CurveTreePanel.RefreshTree();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Acts only on the focus node, even when several nodes are selected; the whole selection is
    /// then cleared.
    /// </summary>
    internal void RemoveSelectedCurve()
    {
        if (selectedCurveNode is CurveNode node)
        {
            CurvesRootNode.RemoveCurve(node);
            MarkDirty();
            SelectedCurveNodes = null;
            HoleEditorForm.CurveTreePanel.RefreshTree();

            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }

    /// <summary>
    /// Only this node's row is reloaded instead of the whole tree.
    /// </summary>
    internal void ReverseCurve()
    {
        if (SelectedCurveNode is CurveNode node)
        {
            node.Reverse(SpecifyCurveSide, SpecifyClosedCurveSide);
            HoleEditorForm.CurveTreePanel.ReloadChild(node);
            MarkDirty();
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }

    /// <summary>
    /// Changes only the side shown in the viewport, so it redraws without touching the tree.
    /// </summary>
    internal void ToggleCurveSide()
    {
        if (SelectedCurveNode is CurveNode node)
        {
            node.ToggleSide();
            MarkDirty();

            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }

    /// <summary>
    /// The conduit is switched off and the views redrawn before the prompt so that only the plain
    /// curve shows while picking. MarkDirty runs even when the pick is cancelled.
    /// </summary>
    internal void SetStartPointInteractively()
    {
        if (SelectedCurveNode is CurveNode node)
        {
            SuspendForm();
            CurvePreviewConduit.Enabled = false;
            RhinoDoc.ActiveDoc?.Views.Redraw();
            node.SetStartPoint();
            CurvePreviewConduit.Enabled = true;
            ResumeForm();
            MarkDirty();
            HoleEditorForm.CurveTreePanel.RefreshTree();
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }

    /// <summary>
    /// Same bracketing as SetStartPointInteractively; the node's EditTabs loop runs between the two
    /// conduit switches.
    /// </summary>
    internal void EditTabsInteractively()
    {
        if (SelectedCurveNode is CurveNode node)
        {
            SuspendForm();
            CurvePreviewConduit.Enabled = false;
            RhinoDoc.ActiveDoc?.Views.Redraw();
            node.EditTabs();
            CurvePreviewConduit.Enabled = true;
            ResumeForm();
            MarkDirty();
            HoleEditorForm.CurveTreePanel.RefreshTree();
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }

    /// <summary>
    /// Adds the profile's Curve object to the active document as a new object; without an active
    /// document nothing happens.
    /// </summary>
    internal void AddCurveToDocument()
    {
        if (SelectedCurveNode is CurveNode node)
        {
            RhinoDoc.ActiveDoc?.Objects.Add(node.ProfileCurve.Curve);
        }
    }

    /// <summary>
    /// Builds a filter for document objects. It rejects hidden objects, non-curves, and curves
    /// geometrically equal to one already in the toolpath. Any other curve is shallow-duplicated,
    /// moved so that its bounding box center lands on basePoint, and compared with geometry. Only
    /// translated copies match: a shape centered at (10,5,0) is moved by (-10,-5,0) and matched,
    /// but a rotated copy is not.
    /// </summary>
    internal Func<RhinoObject, bool> CreateObjectMatcher(GeometryBase geometry, Point3d basePoint)
    {
        return delegate (RhinoObject rhinoObject)
        {
            if (rhinoObject.Visible && rhinoObject.ObjectType == ObjectType.Curve)
            {
                // The selected curve itself is in toolpath.Curves, so this check stops it from
                // matching itself.
                if (toolpath.Curves.Any(X => GeometryBase.GeometryEquals(X.Curve, rhinoObject.Geometry)))
                {
                    return false;
                }
                var duplicate = rhinoObject.Geometry.DuplicateShallow();
                var box = duplicate.GetBoundingBox(true);
                duplicate.Translate(basePoint - box.Center);
                return GeometryBase.GeometryEquals(geometry, duplicate);
            }
            return false;
        };
    }

    /// <summary>
    /// For each matching document curve, the selected profile is copied with Translate2 by the
    /// offset between the two box centers. Example: centers (0,0,0) and (20,0,0) give a copy moved
    /// by (20,0,0) that keeps the original's settings.
    /// </summary>
    internal void FindDuplicateCurves()
    {
        if (SelectedCurveNode is CurveNode node)
        {
            Curve curve = node.ProfileCurve.Curve;
            var center = curve.GetBoundingBox(true).Center;

            var duplicates = new List<ProfileCurve>();
            // ToList runs the whole match before any curve is added, so the query does not see
            // curves added in this call.
            foreach (var rhinoObject in RhinoDoc.ActiveDoc.Objects.Where(CreateObjectMatcher(curve, center)).ToList())
            {
                var objectCenter = ((Curve)rhinoObject.Geometry).GetBoundingBox(true).Center;
                duplicates.Add(node.ProfileCurve.Translate2(objectCenter - center));
            }

            if (duplicates.Count > 0)
            {
                CurvesRootNode.AddProfileCurves(duplicates.ToArray());
                MarkDirty();
                OnPropertyChanged(StringTable.Get(51877));
                OnPropertyChanged(StringTable.Get(52047));
                HoleEditorForm.CurveTreePanel.RefreshTree();
                RhinoDoc.ActiveDoc?.Views.Redraw();
            }
        }
    }

    /// <summary>
    /// Shows every curve moved by AxialOffset along the frame Z axis, with an arrow along that
    /// axis at the first curve's start, until the prompt is answered with Enter or Esc.
    /// </summary>
    internal void ShowOffset()
    {
        // Works on duplicates, so the toolpath curves stay where they are.
        var frame = RFrame;
        var axis = frame.ZDirection;
        var preview = new OrientationPreviewConduit();
        preview.geometry = toolpath.Curves.Select(X =>
        {
            var curve = X.Curve.DuplicateCurve();
            curve.Translate(AxialOffset * axis);
            return (GeometryBase)curve;
        }).ToArray();
        // With no curves, the arrow starts at the frame origin instead.
        preview.origin = toolpath.Curves.Count > 0 ? toolpath.Curves[0].StartPoint : frame.Origin;
        preview.direction = axis;

        SuspendForm();
        CurvePreviewConduit.Enabled = false;
        preview.Enabled = true;
        RhinoDoc.ActiveDoc?.Views.Redraw();

        var getOption = new GetOption();
        getOption.SetCommandPrompt("Axial offset preview, press Enter to return");
        // AcceptNothing lets Enter end the prompt; any result ends the preview in the same way.
        getOption.AcceptNothing(true);
        getOption.Get();

        preview.Enabled = false;
        CurvePreviewConduit.Enabled = true;
        ResumeForm();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Asks the machine for solutions of the tool axis at the curve start. If the orientation is
    /// free, the user picks a horizontal direction with the mouse; otherwise the user cycles
    /// through the fixed solutions. The result is stored on the focus node. Machine must be a
    /// ThreePlusTwoAxisMachine, since the 'as' cast below gives null for any other machine and
    /// GetSolutions is then called on it.
    /// </summary>
    internal void PickToolOrientation()
    {
        if (!(selectedCurveNode is CurveNode node)) return;

        var machine = Machine as ThreePlusTwoAxisMachine;
        var profileCurve = node.ProfileCurve;

        var curveStart = profileCurve.StartPoint;
        var axis = RFrame.ZDirection;
        var origin = curveStart;

        // When the tool edge drives the curve, the axis point is moved sideways at the start point
        // by tool radius plus stock thickness. A curve whose Direction is false is reversed first
        // so that the tangent follows the cutting direction.
        if (Tool != null && !DriveCenterOfTool)
        {
            var curve = profileCurve.Curve.DuplicateCurve();
            if (!profileCurve.Direction) curve.Reverse();
            curve.ClosestPoint(curveStart, out var curveT);
            var toolOffset = CurveGeometryHelpers.CrossOnSide(curve.TangentAt(curveT), axis, profileCurve.Side, Tool.ToolRadius() + Thickness);
            origin += toolOffset;
        }
        // Then the point is raised along the frame Z axis. With AxialOffset 2 and total tool
        // length 50, the point ends up 52 above the shifted start point.
        origin += AxialOffset * axis;

        if (Tool != null)
        {
            origin += Tool.GetTotalLength() * axis;
        }

        var solutions = machine.GetSolutions(new ToolAxis { Point = origin, Axis = axis, Orientation = Vector3d.Unset });
        // Returns before SuspendForm, so the form and conduit stay as they were when no workspace
        // is found.
        if (solutions == null)
        {
            RhinoApp.WriteLine("There are no found workspace of a 2 axis rotation table worksytem machine");
            return;
        }
        // Only the first solution decides between the free and the fixed branch.
        var freeOrientation = solutions[0].FreeOrientation;

        SuspendForm();
        CurvePreviewConduit.Enabled = false;
        RhinoDoc.ActiveDoc?.Views.Redraw();

        var addedOrientationVector = false;

        if (freeOrientation)
        {
            var getPoint = new GetPoint();
            getPoint.SetCommandPrompt("Please press W key and then press enter key for set just Z axis orientation if you want otherwise move mouse cursor and then left click for set the orientation");
            getPoint.AddOption("ZAxisOnly");

            getPoint.SetBasePoint(origin, false);
            // Picks are held to the world XY-parallel plane through origin, and the Z part is
            // dropped as well. The stored direction is therefore always horizontal in world
            // coordinates.
            getPoint.Constrain(new Plane(origin, Vector3d.ZAxis), false);
            getPoint.DynamicDraw += (object sender, GetPointDrawEventArgs e) =>
            {
                var direction = e.CurrentPoint - origin;
                direction = new Vector3d(direction[0], direction[1], 0);
                direction.Unitize();

                var toolAxis = new ToolAxis { Point = origin, Axis = axis, Orientation = direction };
                GeometryBase[] geometry = null;
                var drawSolutions = machine.GetSolutions(toolAxis);
                // Directions the machine cannot reach draw nothing while the mouse moves.
                if (drawSolutions == null) return;
                drawSolutions[0].TryGetGeometry(machine, out geometry);

                if (geometry != null)
                {
                    PipelineDrawingExtensions.DrawOrientationAxis(e.Display, curveStart, direction);
                    PipelineDrawingExtensions.DrawMachineGeometry(e.Display, geometry, false);
                }
            };

            var res = getPoint.Get();
            if (res == GetResult.Point)
            {
                var direction = getPoint.Point() - origin;
                direction = new Vector3d(direction[0], direction[1], 0);
                direction.Unitize();
                node.SetOrientation(direction);
                addedOrientationVector = true;
            }
            else if (res == GetResult.Option)
            {
                node.SetOrientation(Vector3d.Unset);
                addedOrientationVector = true;
            }
        }
        else
        {
            // The fixed solutions are shown one at a time, starting with solution 0 and drawn at
            // the curve start.
            var index = 0;
            var solution = solutions[index];

            var confirmDirectionOption = new GetOption();
            confirmDirectionOption.AcceptNothing(true);

            confirmDirectionOption.SetCommandPrompt("Please choose available a machine settings with moving mouse wheel, then press enter key. If you want set direction by clicking left mouse button, press the newly created direction option in advance " +
                solution.GetMachineLabel(machine));
            confirmDirectionOption.AddOption("Direction");
            confirmDirectionOption.AddOption("NewDirection");

            var previewConduit = new OrientationPreviewConduit();
            previewConduit.origin = curveStart;
            solution.TryGetGeometry(machine, out previewConduit.geometry);
            previewConduit.direction = solution.Orientation;

            previewConduit.Enabled = true;

            RhinoDoc.ActiveDoc.Views.Redraw();
            GetResult res;
            while (true)
            {
                res = confirmDirectionOption.Get();
                if (res != GetResult.Option) break;

                // NewDirection clears the orientation and leaves the loop; the Direction option
                // advances to the next solution.
                if (confirmDirectionOption.Option().EnglishName == "NewDirection")
                {
                    node.SetOrientation(Vector3d.Unset);
                    addedOrientationVector = true;
                    break;
                }

                previewConduit.Enabled = false;
                // Cycles through the solutions: with three solutions, index 2 wraps to 0.
                index = index == solutions.Length - 1 ? 0 : index + 1;

                solution = solutions[index];

                confirmDirectionOption.SetCommandPrompt("Please choose available a machine settings with moving mouse wheel, then press enter key. If you want set direction by clicking left mouse button, press the newly created direction option in advance " +
                    solution.GetMachineLabel(machine));

                solution.TryGetGeometry(machine, out previewConduit.geometry);
                previewConduit.direction = solution.Orientation;
                previewConduit.Enabled = true;

                RhinoDoc.ActiveDoc?.Views.Redraw();
            }

            // Enter accepts the solution currently shown; a cancel leaves the loop without storing
            // anything.
            if (res == GetResult.Nothing)
            {
                node.SetOrientation(solution.Orientation);
                addedOrientationVector = true;
            }

            previewConduit.Enabled = false;

            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        // The form always resumes. The tree refreshes and MarkDirty is called only when an
        // orientation, even Unset, was written.
        ResumeForm();

        if (addedOrientationVector)
        {
            MarkDirty();
            HoleEditorForm.CurveTreePanel.RefreshTree();
        }

        CurvePreviewConduit.Enabled = true;
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Writes Vector3d.Unset, the same value as the ZAxisOnly option, onto every curve.
    /// </summary>
    internal void ClearAllCurveOrientations()
    {
        // SetOrientation does nothing for node types other than three-axis and disc, so those
        // nodes are skipped without an error.
        foreach (var node in CurvesRootNode.nodes)
        {
            node.SetOrientation(Vector3d.Unset);
        }
        MarkDirty();
        // Raised so that the clear button re-reads its state, which is now false.
        OnPropertyChanged(nameof(IsClearAllCurveOrientationsEnabled));
        HoleEditorForm.CurveTreePanel.RefreshTree();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Expects a non-null selection; foreach over a null array throws. Items that are not CurveNode
    /// are skipped.
    /// </summary>
    internal void RemoveSelectedCurves()
    {
        foreach (var h in selectedCurveNodes)
        {
            if (h is CurveNode node)
            {
                CurvesRootNode.RemoveCurve(node);
            }
        }
        MarkDirty();
        // The selection is cleared only after the loop, so the array being enumerated is not
        // replaced during the removal.
        SelectedCurveNodes = null;
        HoleEditorForm.CurveTreePanel.RefreshTree();

        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Each selected curve follows the same side rule as ReverseCurve; non-curve items are skipped.
    /// </summary>
    internal void ReverseSelectedCurves()
    {
        foreach (var h in selectedCurveNodes)
        {
            if (h is CurveNode node)
            {
                node.Reverse(SpecifyCurveSide, SpecifyClosedCurveSide);
            }
        }
        MarkDirty();
        HoleEditorForm.CurveTreePanel.RefreshTree();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    internal void ToggleSelectedCurveSides()
    {
        foreach (var h in selectedCurveNodes)
        {
            if (h is CurveNode node)
            {
                node.ToggleSide();
            }
        }
        MarkDirty();
        HoleEditorForm.CurveTreePanel.RefreshTree();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Moves the nodes with these ids to index. The moved nodes become the new selection, in list
    /// order.
    /// </summary>
    internal void ReorderSelectedCurves(Guid[] array, int index)
    {
        var selected = CurvesRootNode.ReorderNodes(array, index);
        SelectedCurveNodes = selected;
        MarkDirty();
        HoleEditorForm.CurveTreePanel.RefreshTree();
    }
    #endregion
    #endregion

    /// <summary>
    /// Eto tree store for the curve list, and at the same time the root item of the tree. Its node
    /// list must stay index-aligned with ownerToolpath.Curves: ClearNodes, RemoveCurve, the Add
    /// methods and ReorderNodes change both lists, and ReorderNodes relies on the alignment.
    /// </summary>
    internal class CurveTreeStore : ITreeGridStore<ITreeGridItem>, ITreeGridItem
    {
        protected ProfileToolpath ownerToolpath;
        protected ProfileToolpathPanel ownerPanel;
        private List<CurveNode> curveNodes;
        private bool expanded;
        private ITreeGridItem parent;
        internal List<CurveNode> nodes { get => curveNodes; set => curveNodes = value; }
        #region Constructors and Destructor
        internal CurveTreeStore(ProfileToolpath toolpath, ProfileToolpathPanel panel)
        {
            // Starts empty; nodes for existing toolpath curves are added only through
            // AddCurvesFromObjects or AddProfileCurves.
            ownerToolpath = toolpath; ownerPanel = panel; nodes = new List<CurveNode>();
        }
        #endregion

        #region IDataStore implementation
        public ITreeGridItem this[int index] { get { return nodes[index]; } }
        #endregion
        #region ITreeItem implementation
        public bool Expanded { get => expanded; set => expanded = value; }

        /// <summary>
        /// The root is never expandable; it serves only as the parent of the curve nodes.
        /// </summary>
        public bool Expandable { get { return false; } }

        public ITreeGridItem Parent { get => parent; set => parent = value; }
        #endregion

        #region Implementation
        /// <summary>
        /// Row count reported to the tree; it counts nodes, not toolpath.Curves.
        /// </summary>
        public int Count { get { return nodes.Count; } }

        internal void SetSideOfAll(CurveSide side)
        {
            foreach (var h in nodes)
            {
                h.SetSide(side);
            }
        }

        internal void SetClosedSideOfAll(ClosedCurveSide side)
        {
            // The frame axis is read from the panel at call time, so a changed RFrame applies on
            // the next call.
            var axis = ownerPanel.RFrame.ZDirection;
            foreach (var h in nodes.Where(X => X.IsClosed))
            {
                h.SetClosedSide(side, axis);
            }
        }

        /// <summary>
        /// Drops refs whose ObjectId matches an existing node Id; this also empties the caller's
        /// list of those refs. Each remaining object is looked up in the active document, and its
        /// curve is turned into a profile curve in the panel's RFrame. Returns true only when at
        /// least one curve was added.
        /// </summary>
        internal bool AddCurvesFromObjects(List<ObjRef> objRefs)
        {
            objRefs.RemoveAll(ContainsObject);
            if (objRefs.Count > 0)
            {
                var curves = new List<ProfileCurve>();
                foreach (var item in objRefs)
                {
                    var n = RhinoDoc.ActiveDoc.Objects.FindId(item.ObjectId)?.Geometry as Curve;

                    if (n != null)
                    {
                        curves.Add(ownerToolpath.CreateCurve(n, ownerPanel.RFrame));
                    }
                }

                if (curves.Count > 0)
                {
                    // Model curves are appended before the nodes, so for each type handled below
                    // both lists grow in the same order.
                    ownerToolpath.Curves.AddRange(curves);

                    // The node class is chosen by the toolpath type; each curve is cast to the
                    // matching profile curve class.
                    switch (ownerToolpath.Type)
                    {
                        case ToolpathType.TwoAxisProfile:
                            {
                                foreach (var item in curves)
                                {
                                    nodes.Add(new CurveOffsetViewModel.TwoAxisProfileNode(this, item as TwoAxisProfileCurve));
                                }
                                break;
                            }
                        case ToolpathType.ThreeAxisProfile:
                            {
                                foreach (var item in curves)
                                {
                                    nodes.Add(new OffsetOperation.ThreeAxisProfileNode(this, item as ThreeAxisProfileCurve));
                                }
                                break;
                            }
                        case ToolpathType.DiscProfile:
                            {
                                foreach (var item in curves)
                                {
                                    nodes.Add(new CurveOffsetViewModel2.DiscProfileNode(this, item as DiscProfileCurve));
                                }
                                break;
                            }
                        case ToolpathType.FiveAxisProfile:
                            {
                                foreach (var item in curves)
                                {
                                    nodes.Add(new FiveAxisProfileViewModel.ProfileCurveNode(this, item as FiveAxisProfileCurve));
                                }
                                break;
                            }
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the node and its model curve together for each item, so the two lists stay aligned
        /// after every step.
        /// </summary>
        internal void AddProfileCurves(ProfileCurve[] curves)
        {
            switch (ownerToolpath.Type)
            {
                case ToolpathType.TwoAxisProfile:
                    {
                        foreach (var item in curves)
                        {
                            nodes.Add(new CurveOffsetViewModel.TwoAxisProfileNode(this, item as TwoAxisProfileCurve));

                            ownerToolpath.Curves.Add(item);
                        }
                        return;
                    }
                case ToolpathType.ThreeAxisProfile:
                    {
                        foreach (var item in curves)
                        {
                            nodes.Add(new OffsetOperation.ThreeAxisProfileNode(this, item as ThreeAxisProfileCurve));

                            ownerToolpath.Curves.Add(item);
                        }
                        return;
                    }
                case ToolpathType.DiscProfile:
                    {
                        foreach (var item in curves)
                        {
                            nodes.Add(new CurveOffsetViewModel2.DiscProfileNode(this, item as DiscProfileCurve));

                            ownerToolpath.Curves.Add(item);
                        }
                        return;
                    }
                case ToolpathType.FiveAxisProfile:
                    {
                        foreach (var item in curves)
                        {
                            nodes.Add(new FiveAxisProfileViewModel.ProfileCurveNode(this, item as FiveAxisProfileCurve));

                            ownerToolpath.Curves.Add(item);
                        }
                        return;
                    }
            }
        }

        /// <summary>
        /// Ids in tree order, which is also the order of toolpath.Curves.
        /// </summary>
        internal Guid[] GetCurveIds()
        {
            return nodes.Select(X => X.Id).ToArray();
        }

        /// <summary>
        /// Clears the model list first and then the nodes; both end empty.
        /// </summary>
        internal void ClearNodes()
        {
            ownerToolpath.Curves.Clear();
            nodes.Clear();
        }

        internal void ReverseCurves(bool specifyCurveSide, bool specifyClosedCurveSide)
        {
            foreach (var item in nodes)
            {
                item.Reverse(specifyCurveSide, specifyClosedCurveSide);
            }
        }

        internal void ToggleCurveSides()
        {
            foreach (var item in nodes)
            {
                item.ToggleSide();
            }
        }

        /// <summary>
        /// Removes the node by reference, then the first model curve with the same Id. A node that
        /// is not in the list leaves the model untouched.
        /// </summary>
        internal void RemoveCurve(CurveNode node)
        {
            var removed = nodes.Remove(node);

            var index = -1;
            if (removed)
            {
                for (var i = 0; i < ownerToolpath.Curves.Count; i++)
                {
                    if (ownerToolpath.Curves[i].Id == node.Id)
                    {
                        index = i;
                        break;
                    }
                }

                if (index > -1) ownerToolpath.Curves.RemoveAt(index);
            }
        }

        /// <summary>
        /// Expects each guid to match exactly one node, and index to be a position in the list
        /// before removal. Example: [A,B,C,D,E], ids of D and B, index 4. Collecting gives indices
        /// [1,3] and nodes [B,D]. Removing 3, then 1 brings index down to 2 and leaves [A,C,E].
        /// Inserting D and then B at 2 gives [A,C,B,D,E].
        /// </summary>
        internal CurveNode[] ReorderNodes(Guid[] array_guids, int index)
        {
            var array = new CurveNode[array_guids.Length];

            var arrIndices = new int[array_guids.Length];

            var hashIndex = 0;
            for (var i = 0; i < nodes.Count; i++)
            {
                var h = nodes[i];
                if (array_guids.Contains(h.Id))
                {
                    arrIndices[hashIndex] = i;
                    array[hashIndex++] = h;
                }
            }

            // Sorts the nodes together with their indices. Collection already runs in ascending
            // list order, so this keeps array in list order.
            Array.Sort(arrIndices, array);

            // Removes from the highest index down so that the lower indices stay valid. Each
            // removal before the target shifts the target left by one.
            for (var i = arrIndices.Length - 1; i > -1; i--)
            {
                nodes.RemoveAt(arrIndices[i]);
                ownerToolpath.Curves.RemoveAt(arrIndices[i]);
                if (arrIndices[i] < index) index--;
            }

            // Inserts back to front at the same index, so the moved block ends up in array order.
            // The model list receives the same inserts.
            for (var i = array.Length - 1; i > -1; i--)
            {
                nodes.Insert(index, array[i]);
                ownerToolpath.Curves.Insert(index, array[i].ProfileCurve);
            }

            return array;
        }

        /// <summary>
        /// Used as the RemoveAll predicate in AddCurvesFromObjects.
        /// </summary>
        private bool ContainsObject(ObjRef objRef)
        {
            return nodes.Any(X => X.Id == objRef.ObjectId);
        }
        #endregion
    }

    /// <summary>
    /// Base for every row of the curve tree. The constructor calls the virtual initCellContent, so
    /// an override runs before the derived constructor body and must not rely on fields set there.
    /// </summary>
    internal class CurveTreeItem : ITreeGridItem, INotifyPropertyChanged
    {
        private bool expanded;
        protected bool expandable;
        private ITreeGridItem parent;
        protected Control cellContent;

        #region Constructors and Destructor
        internal CurveTreeItem(bool expandable, ITreeGridItem parent)
        {
            this.expandable = expandable; Parent = parent; initCellContent();
        }
        #endregion

        #region ITreeItem implementation
        public bool Expanded { get => expanded; set => expanded = value; }

        public bool Expandable { get { return expandable; } }

        public ITreeGridItem Parent { get => parent; set => parent = value; }
        #endregion

        #region INPC implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Raises its own notification so that a bound cell Panel replaces its content.
        /// </summary>
        internal Control CellContent { get => cellContent; set { if (cellContent != value) { cellContent = value; RaisePropertyChanged("CellContent"); } } }

        protected virtual void initCellContent()
        {
        }

        #region ICurveCellView
        /// <summary>
        /// Rebuilds cellContent on every call. initCellContent writes the field directly, without a
        /// notification. The returned Panel binds its Content to CellContent through its data
        /// context, so it shows the item's content once the grid sets that context.
        /// </summary>
        internal Control CreateCellControl(CellEventArgs e)
        {
            initCellContent();

            var W = new Panel();
            W.BindDataContext((Panel X) => X.Content, (CurveTreeItem X) => X.CellContent);
            return W;
        }

        /// <summary>
        /// A horizontal, top-aligned row with 2 pixels between items that accepts drops; items are
        /// added in the order given.
        /// </summary>
        internal static StackLayout CreateStackLayout(params StackLayoutItem[] items)
        {
            var W = new StackLayout();
            W.AllowDrop = true;
            W.Orientation = Orientation.Horizontal;
            W.VerticalContentAlignment = VerticalAlignment.Top;
            W.Spacing = 2;

            foreach (var h in items) W.Items.Add(h);

            return W;
        }
        #endregion
    }

    /// <summary>
    /// Tree row for one ProfileCurve. IsClosed and Id come from that curve, so the node's Id is the
    /// one RemoveCurve and ReorderNodes match against toolpath.Curves.
    /// </summary>
    internal class CurveNode : CurveTreeItem
    {
        private ProfileCurve profileCurve;
        internal ProfileCurve ProfileCurve { get => profileCurve; set => profileCurve = value; }
        #region Constructors and Destructor
        internal CurveNode(CurveTreeStore store, bool expandable, ProfileCurve curve) : base(expandable, store) { ProfileCurve = curve; }
        #endregion

        #region Properties
        internal bool IsClosed { get => ProfileCurve.IsClosed; }

        internal Guid Id { get => ProfileCurve.Id; }
        #endregion

        #region Methods
        /// <summary>
        /// Lets ProfileCurve.SetDirectionTo handle the side, instead of writing Side directly as
        /// ToggleSide does.
        /// </summary>
        internal void SetSide(CurveSide side)
        {
            ProfileCurve.SetDirectionTo(side);
        }

        internal void SetClosedSide(ClosedCurveSide side, Vector3d axis)
        {
            ProfileCurve.UpdateDirection(side, axis);
        }

        /// <summary>
        /// Left becomes Right; any other value becomes Left.
        /// </summary>
        internal void ToggleSide()
        {
            if (ProfileCurve.Side == CurveSide.Left)
            {
                ProfileCurve.Side = CurveSide.Right;
                return;
            }
            ProfileCurve.Side = CurveSide.Left;
        }

        /// <summary>
        /// Always flips Direction. An open curve also flips its side unless a side is fixed for all
        /// curves. A closed curve keeps its side only when SpecifyCurveSide is on and
        /// SpecifyClosedCurveSide is off; the other three combinations flip it.
        /// </summary>
        internal virtual void Reverse(bool specifyCurveSide, bool specifyClosedCurveSide)
        {
            ProfileCurve.Direction = !ProfileCurve.Direction;
            if (!IsClosed)
            {
                if (!specifyCurveSide) ToggleSide();
                return;
            }
            if ((!specifyCurveSide && !specifyClosedCurveSide) || specifyClosedCurveSide)
            {
                ToggleSide();
            }
        }

        /// <summary>
        /// Loops on point picks constrained to the curve. A click within model absolute tolerance
        /// of a tab removes that tab; any other click adds one. The loop ends when the command
        /// result is not Success, and only then are the points written to Tabs.
        /// </summary>
        internal void EditTabs()
        {
            var get_point = new GetPoint();
            get_point.SetCommandPrompt("Create tabs on a curve or remove it. Click undo to remove the last tab. Click again to remove all tabs.");
            get_point.Constrain(ProfileCurve.Curve, false);
            get_point.AddOption("Undo");
            get_point.AddConstructionPoints(ProfileCurve.Tabs);
            var tpcc = new TabPointsConduit(ProfileCurve.Tabs);
            tpcc.Enabled = true;
            RhinoDoc.ActiveDoc?.Views.Redraw();

            // Working copy; tpcc.points and the construction points are kept in step with it on
            // every change.
            var points = new List<Point3d>(ProfileCurve.Tabs);

            while (true)
            {
                var res = get_point.Get();

                if (get_point.CommandResult() != Result.Success) break;

                if (res == GetResult.Point)
                {
                    var res_point = get_point.Point();
                    var added = true;
                    Point3d handle = Point3d.Unset;

                    foreach (var p in points)
                    {
                        if (p.DistanceTo(res_point) <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            added = false;
                            handle = p;
                            break;
                        }
                    }

                    if (added)
                    {
                        points.Add(res_point);
                        tpcc.points.Add(res_point);
                        get_point.AddConstructionPoint(res_point);
                    }
                    else
                    {
                        // Construction points have no single-point removal, so they are cleared
                        // and rebuilt from the remaining points.
                        points.Remove(handle);
                        tpcc.points.Remove(handle);
                        get_point.ClearConstructionPoints();
                        get_point.AddConstructionPoints(points.ToArray());
                    }
                    continue;
                }

                // Any option, Undo included, clears every tab point collected so far.
                if (res != GetResult.Option) continue;

                points.Clear();
                tpcc.points.Clear();
                get_point.ClearConstructionPoints();
            }

            ProfileCurve.Tabs = points.ToArray();
            tpcc.Enabled = false;
        }

        /// <summary>
        /// Virtual so that node types can pick start points differently; a cancelled pick leaves
        /// StartPoint unchanged.
        /// </summary>
        internal virtual void SetStartPoint()
        {
            var get_point = new GetPoint();
            get_point.SetCommandPrompt("Let your cursor pick a startpoint");
            get_point.Constrain(ProfileCurve.Curve, false);
            get_point.Get();
            if (get_point.CommandResult() == Result.Success)
            {
                ProfileCurve.StartPoint = get_point.Point();
            }
        }

        /// <summary>
        /// Only three-axis and disc curves carry an orientation; for other curve types the call
        /// changes nothing.
        /// </summary>
        internal void SetOrientation(Vector3d orientation)
        {
            if (ProfileCurve is ThreeAxisProfileCurve h) h.Orientation = orientation;
            else if (ProfileCurve is DiscProfileCurve H) H.Orientation = orientation;
        }
        #endregion

        #region CellView
        /// <summary>
        /// Called by the base constructor and again by CreateCellControl; each call builds a new
        /// layout holding a fixed label.
        /// </summary>
        protected override void initCellContent()
        {
            cellContent = CreateStackLayout(
                new Label { Text = "Toolpath Curve" },
                null);

            cellContent.AllowDrop = true;
        }
        #endregion
    }

    /// <summary>
    /// Copies the tab array into its own list, which EditTabs changes while the prompt runs; a null
    /// array starts an empty list.
    /// </summary>
    internal class TabPointsConduit : DisplayConduit
    {
        internal List<Point3d> points;
        internal TabPointsConduit(Point3d[] tabPoints)
        {
            if (tabPoints == null) points = new List<Point3d>();
            else points = new List<Point3d>(tabPoints);
        }

        protected override void DrawForeground(DrawEventArgs e)
        {
            base.DrawForeground(e);

            foreach (var H in points)
            {
                // Drawn in the foreground, so the blue tab points stay visible on top of the
                // curve.
                e.Display.DrawPoint(H, System.Drawing.Color.Blue);
            }
        }
    }

    /// <summary>
    /// Draws a set of tool axes together with a green start point, plus a red end point unless it
    /// is hidden. The axes are copied into a list when the conduit is built.
    /// </summary>
    internal class ToolAxesConduit : DisplayConduit
    {
        internal List<ToolAxis> toolAxes;
        internal Point3d startPoint;
        internal Point3d endPoint;
        internal bool endPointHidden;

        internal ToolAxesConduit(ToolAxis[] toolAxes, Point3d startPoint, Point3d endPoint, bool endPointHidden)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            this.endPointHidden = endPointHidden;

            this.toolAxes = new List<ToolAxis>(toolAxes);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            // BoundingBox is a struct, so the copy is grown by 1.0 on every side and then
            // included; the event's own box is not changed in place.
            var bb = e.BoundingBox;
            bb.Inflate(1.0);
            e.IncludeBoundingBox(bb);
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            foreach (var i in toolAxes)
            {
                i.Draw(e.Display);
            }
            e.Display.DrawPoint(startPoint, System.Drawing.Color.Green);

            if (!endPointHidden)
                e.Display.DrawPoint(endPoint, System.Drawing.Color.Red);
        }
    }

    /// <summary>
    /// Draws the owner's current selection, read again on every pass, so a view redraw is all it
    /// needs to follow selection changes.
    /// </summary>
    internal class SelectionPreviewConduit : DisplayConduit
    {
        private ProfileToolpathPanel owner;

        internal SelectionPreviewConduit(ProfileToolpathPanel owner)
        {
            this.owner = owner;
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            var items = owner.SelectedCurveNodes;
            if (items == null) return;

            foreach (var item in items)
            {
                if (item is CurveNode node)
                {
                    // Each curve's box is grown by 2.0 on every side before it is included.
                    var box = node.ProfileCurve.Curve.GetBoundingBox(false);
                    box.Inflate(2.0);
                    e.IncludeBoundingBox(box);
                }
                else if (item is FiveAxisProfileViewModel.ToolAxisNode axisNode)
                {
                    // A tool axis contributes the segment from its point along Axis, plus the
                    // orientation segment when an orientation is set.
                    var toolAxis = axisNode.AxisData;
                    var box = new Line(toolAxis.Point, toolAxis.Point + toolAxis.Axis).BoundingBox;
                    if (toolAxis.Orientation != Vector3d.Unset)
                    {
                        box.Union(new Line(toolAxis.Point, toolAxis.Point + toolAxis.Orientation).BoundingBox);
                    }
                    e.IncludeBoundingBox(box);
                }
            }
        }

        /// <summary>
        /// Runs before the document objects are drawn. Each curve is drawn with the panel's
        /// center-drive flag and frame Z axis, which is why changing either of them triggers a
        /// redraw.
        /// </summary>
        protected override void PreDrawObjects(DrawEventArgs e)
        {
            var items = owner.SelectedCurveNodes;
            if (items == null) return;

            foreach (var item in items)
            {
                if (item is CurveNode node)
                {
                    node.ProfileCurve.Draw(e.Display, owner.DriveCenterOfTool, owner.RFrame.ZDirection);
                }
                else if (item is FiveAxisProfileViewModel.ToolAxisNode axisNode)
                {
                    axisNode.DrawAxis(e.Display);
                }
            }
        }
    }

    /// <summary>
    /// The caller fills the fields and then sets Enabled. geometry may stay null when
    /// TryGetGeometry produces nothing, and only the orientation axis is then drawn.
    /// </summary>
    protected class OrientationPreviewConduit : DisplayConduit
    {
        internal GeometryBase[] geometry;
        internal Point3d origin;
        internal Vector3d direction;

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            // The box always covers the segment from origin to origin plus direction, even when no
            // geometry is set.
            e.IncludeBoundingBox(new BoundingBox(new Point3d[] { origin, origin + direction }));
            if (geometry != null)
            {
                foreach (var i in geometry) e.IncludeBoundingBox(i.GetBoundingBox(false));
            }
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            if (geometry != null)
            {
                PipelineDrawingExtensions.DrawMachineGeometry(e.Display, geometry, false);
            }
            PipelineDrawingExtensions.DrawOrientationAxis(e.Display, origin, direction);
        }
    }

    /// <summary>
    /// Set by UpdateSelectionType: each node type has a Single and a Multiple kind, and None covers
    /// an empty, mixed or unrecognised selection.
    /// </summary>
    internal enum CurveSelectionKind
    {
        None,
        TwoAxisSingle,
        TwoAxisMultiple,
        ThreeAxisSingle,
        ThreeAxisMultiple,
        DiscSingle,
        DiscMultiple,
        FiveAxisSingle,
        FiveAxisMultiple,
        ToolAxisSingle,
        ToolAxisMultiple
    }
}
