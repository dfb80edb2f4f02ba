/*
 * Backs the editor page of a two-axis profile toolpath by viewing the base panel's toolpath as a
 * TwoAxisProfileToolpath, opening an OffsetCurvePage and filling the curve tree with one node per
 * curve. The step-down and step-over properties read and write the toolpath's CutParameters3
 * directly. Each setter raises a change notice and marks the item dirty only when the value really
 * changes. A static section index is shared by every instance of this class and saved on close and
 * on unlock, so the next page opens where the last one was left. After Unlock the tree is rebuilt,
 * and the button bars and context menu follow the current curve selection kind.
 */
using Eto.Forms;
using System;
using RhinoTrim.Models;
using Rhino;

/// <summary>
/// A <c>ViewModel</c> class for a <see cref="TwoAxisProfileToolpath"/> item.
/// </summary>
internal class CurveOffsetViewModel : ProfileToolpathPanel
{
    /// <summary>
    /// Starts at 0 and is written only in OnClosed and Unlock, while initForm reads it; a page
    /// closed on section 2 makes the next page open on section 2.
    /// </summary>
    private static int lastSectionIndex;
    /// <summary>
    /// Hides the base field with a typed view: the setter writes through to base.toolpath, and the
    /// as-cast in the getter yields null if the base holds another toolpath type, so the members
    /// below rely on this panel being built for a TwoAxisProfileToolpath.
    /// </summary>
    protected new TwoAxisProfileToolpath toolpath
    {
        get { return base.toolpath as TwoAxisProfileToolpath; }
        set { base.toolpath = value; }
    }
    /// <summary>
    /// Same pattern over Form: this is null until initForm has run or if Form holds another page
    /// type, which is why OnClosed and Unlock read it with ?. .
    /// </summary>
    protected OffsetCurvePage EditorForm { get { return Form as OffsetCurvePage; } set { Form = value; } }
    /// <summary>
    /// The page must exist before it is told which section to show; on first use lastSectionIndex
    /// is still 0.
    /// </summary>
    protected override void initForm()
    {
        EditorForm = new OffsetCurvePage(this);
        EditorForm.SelectSection(lastSectionIndex);
    }
    /// <summary>
    /// The checks short-circuit left to right, so with no tool chosen the curve list is not even
    /// read.
    /// </summary>
    protected override bool areParametersValid()
    {
        // A two-axis toolpath is cut on the world XY plane and needs no machine: a tool, at least
        // one curve and a tolerance above zero.
        return (ToolId != Guid.Empty) && (toolpath.Curves.Count > 0) && (Tolerance > 0);
    }
    /// <summary>
    /// <c>ViewModel</c> constructor.
    /// </summary>
    internal CurveOffsetViewModel(ToolpathCell toolpath) : base(toolpath)
    {
        // base(toolpath) has already stored the toolpath here, so this.toolpath returns its typed
        // view; the tree store is built from the curves before the panel is asked to refresh.
        CurvesRootNode = new ToolpathRootNode(this.toolpath, this);
        HoleEditorForm.CurveTreePanel.RefreshTree();
    }
    internal override void OnClosed()
    {
        // If no page was ever created, EditorForm is null and the index falls back to 0, the first
        // section.
        lastSectionIndex = EditorForm?.FormSectionIndex ?? 0;
        base.OnClosed();
    }
    /// <summary>
    /// The base unlock edits a new duplicate of the toolpath, so the tree is rebuilt from its
    /// curves.
    /// </summary>
    internal override void Unlock()
    {
        // Taken before base.Unlock runs, from the page as it stands at that moment, with the same
        // fallback to 0.
        lastSectionIndex = EditorForm?.FormSectionIndex ?? 0;
        base.Unlock();
        // After base.Unlock the typed getter returns the duplicate, so the new root wraps the
        // duplicate's curves, not the old toolpath's.
        CurvesRootNode = new ToolpathRootNode(toolpath, this);
        HoleEditorForm.CurveTreePanel.RefreshTree();
        // With no active document the ?. skips the redraw instead of throwing.
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }
    /// <summary>
    /// With StepDown at 2.0, setting 2.0 does nothing at all; setting 1.5 stores it, raises a
    /// change for StepDown and then marks the item dirty.
    /// </summary>
    internal double StepDown
    {
        get { return toolpath.CutParameters3.StepDownIncrement; }
        set
        {
            var oldVal = toolpath.CutParameters3.StepDownIncrement;
            if (oldVal != value)
            {
                toolpath.CutParameters3.StepDownIncrement = value;
                OnPropertyChanged(nameof(StepDown));
                MarkDirty();
            }
        }
    }
    /// <summary>
    /// Same guard for the count: assigning the value it already holds sends no notice and leaves
    /// the dirty state alone.
    /// </summary>
    internal int StepDownCount
    {
        get { return toolpath.CutParameters3.StepDownCount; }
        set
        {
            var oldVal = toolpath.CutParameters3.StepDownCount;
            if (oldVal != value)
            {
                toolpath.CutParameters3.StepDownCount = value;
                OnPropertyChanged(nameof(StepDownCount));
                MarkDirty();
            }
        }
    }
    internal double StepDownFinish
    {
        get { return toolpath.CutParameters3.StepDownFinish; }
        set
        {
            var oldVal = toolpath.CutParameters3.StepDownFinish;
            if (oldVal != value)
            {
                toolpath.CutParameters3.StepDownFinish = value;
                OnPropertyChanged(nameof(StepDownFinish));
                MarkDirty();
            }
        }
    }
    internal bool UseStraightStepDownLinks
    {
        get { return toolpath.CutParameters3.UseStraightStepDownLinks; }
        set
        {
            var oldVal = toolpath.CutParameters3.UseStraightStepDownLinks;
            if (oldVal != value)
            {
                toolpath.CutParameters3.UseStraightStepDownLinks = value;
                OnPropertyChanged(nameof(UseStraightStepDownLinks));
                MarkDirty();
            }
        }
    }
    /// <summary>
    /// The new value is stored before OnPropertyChanged, so a handler that reads StepOver back sees
    /// it; MarkDirty runs last.
    /// </summary>
    internal double StepOver
    {
        get { return toolpath.CutParameters3.StepOverIncrement; }
        set
        {
            var oldVal = toolpath.CutParameters3.StepOverIncrement;
            if (oldVal != value)
            {
                toolpath.CutParameters3.StepOverIncrement = value;
                OnPropertyChanged(nameof(StepOver));
                MarkDirty();
            }
        }
    }
    internal int StepOverCount
    {
        get { return toolpath.CutParameters3.StepOverCount; }
        set
        {
            var oldVal = toolpath.CutParameters3.StepOverCount;
            if (oldVal != value)
            {
                toolpath.CutParameters3.StepOverCount = value;
                OnPropertyChanged(nameof(StepOverCount));
                MarkDirty();
            }
        }
    }
    internal double StepOverFinish
    {
        get { return toolpath.CutParameters3.StepOverFinish; }
        set
        {
            var oldVal = toolpath.CutParameters3.StepOverFinish;
            if (oldVal != value)
            {
                toolpath.CutParameters3.StepOverFinish = value;
                OnPropertyChanged(nameof(StepOverFinish));
                MarkDirty();
            }
        }
    }
    internal bool UseStraightStepOverLinks
    {
        get { return toolpath.CutParameters3.UseStraightStepOverLinks; }
        set
        {
            var oldVal = toolpath.CutParameters3.UseStraightStepOverLinks;
            if (oldVal != value)
            {
                toolpath.CutParameters3.UseStraightStepOverLinks = value;
                OnPropertyChanged(nameof(UseStraightStepOverLinks));
                MarkDirty();
            }
        }
    }
    /// <summary>
    /// Only the two two-axis selection kinds give a bar (single curve gives the edit toolbar,
    /// several curves give the curves toolbar); every other kind gives null.
    /// </summary>
    internal override Panel ItemButtonBarContent
    {
        get
        {
            switch (curveSelectionType)
            {
                case CurveSelectionKind.TwoAxisSingle: return OffsetCurvePage.CurveEditToolbar.GetInstance(this);
                case CurveSelectionKind.TwoAxisMultiple: return OffsetCurvePage.CurvesToolbar.GetInstance(this);
                default: return null;
            }
        }
    }
    /// <summary>
    /// Unlike the item bar and the context menu, this bar does not depend on the selection kind.
    /// </summary>
    internal override Panel TreeButtonBarContent { get { return OffsetCurvePage.CurveClearToolbar.GetInstance(this); } }
    /// <summary>
    /// Mirrors ItemButtonBarContent: one menu for a single curve, another for several, null for any
    /// other kind.
    /// </summary>
    internal override ContextMenu ContextMenu
    {
        get
        {
            switch (curveSelectionType)
            {
                case CurveSelectionKind.TwoAxisSingle: return OffsetCurvePage.CurveContextMenu.GetInstance(this);
                case CurveSelectionKind.TwoAxisMultiple: return OffsetCurvePage.CurvesContextMenu.GetInstance(this);
                default: return null;
            }
        }
    }

    /// <summary>
    /// A <see cref="CurveTreeStore"/> subclass for a root node of <see cref="TwoAxisProfileCurve"/> objects.
    /// </summary>
    internal class ToolpathRootNode : CurveTreeStore
    {
        /// <summary>
        /// One node per curve, in list order; a curve that is not a TwoAxisProfileCurve reaches the
        /// node as null through the as-cast.
        /// </summary>
        public ToolpathRootNode(TwoAxisProfileToolpath toolpath, CurveOffsetViewModel viewmodel) : base(toolpath, viewmodel)
        {
            foreach (var pc in toolpath.Curves)
                nodes.Add(new TwoAxisProfileNode(this, pc as TwoAxisProfileCurve));
        }
    }

    /// <summary>
    /// Child class for each <see cref="TwoAxisProfileCurve"/> (the 'Curve Node'); it has no children.
    /// </summary>
    internal class TwoAxisProfileNode : CurveNode
    {
        internal TwoAxisProfileNode(CurveTreeStore parent, TwoAxisProfileCurve profileCurve) : base(parent, false, profileCurve)
        {
        }
    }
}
