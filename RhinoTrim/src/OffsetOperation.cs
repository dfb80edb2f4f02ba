/*
 * Backs the editor page of a three-axis profile toolpath by viewing the base panel's toolpath as a
 * ThreeAxisProfileToolpath, opening a CurveOffsetPage and building a curve tree with one node per
 * curve. The step-down and step-over properties forward to the toolpath's CutParameters2, and each
 * setter notifies and marks the item dirty only on a real change. A static section index, shared
 * by every instance of this class, is saved on close and on unlock and restored when the next page
 * is created. Unlock is followed by a tree rebuild and a redraw, and the button bars and context
 * menu are chosen by the current curve selection kind.
 */
using Eto.Forms;
using System;
using RhinoTrim.Models;
using Rhino;

/// <summary>
/// A <c>ViewModel</c> class for a <see cref="ThreeAxisProfileToolpath"/> item.
/// </summary>
internal class OffsetOperation : ProfileToolpathPanel
{
    /// <summary>
    /// Initially 0; written in OnClosed and Unlock and read by initForm, so closing on section 3
    /// makes the next page open on section 3.
    /// </summary>
    private static int lastSectionIndex;
    /// <summary>
    /// Typed view over the base field; writes go to base.toolpath, and reads give null when the
    /// base holds a different toolpath type.
    /// </summary>
    protected new ThreeAxisProfileToolpath toolpath
    {
        get { return base.toolpath as ThreeAxisProfileToolpath; }
        set { base.toolpath = value; }
    }
    /// <summary>
    /// Null until initForm assigns a CurveOffsetPage, or when Form holds some other page, hence the
    /// ?. reads below.
    /// </summary>
    protected CurveOffsetPage EditorForm { get { return Form as CurveOffsetPage; } set { Form = value; } }
    /// <summary>
    /// Builds the page, then selects the remembered section; the selection needs the page to exist
    /// first.
    /// </summary>
    protected override void initForm()
    {
        EditorForm = new CurveOffsetPage(this);
        EditorForm.SelectSection(lastSectionIndex);
    }
    /// <summary>
    /// Unlike the two-axis panel this also needs a Machine; for example a valid tool, curves and
    /// tolerance 0.01 still fail while Machine is null.
    /// </summary>
    protected override bool areParametersValid()
    {
        // A three-axis toolpath needs a tool, a machine to convert its moves for, at least one
        // curve and a tolerance above zero.
        return (ToolId != Guid.Empty) && (Machine != null) && (toolpath.Curves.Count > 0) && (Tolerance > 0);
    }
    /// <summary>
    /// <c>ViewModel</c> constructor.
    /// </summary>
    internal OffsetOperation(ToolpathCell toolpath) : base(toolpath)
    {
        // The base constructor has stored the toolpath, so this typed getter returns it; the tree
        // store is built before the panel refresh is requested.
        CurvesRootNode = new ToolpathRootNode(this.toolpath, this);
        HoleEditorForm.CurveTreePanel.RefreshTree();
    }
    internal override void OnClosed()
    {
        // With no page ever created the index resets to 0 rather than keeping the older value.
        lastSectionIndex = EditorForm?.FormSectionIndex ?? 0;
        base.OnClosed();
    }
    /// <summary>
    /// The base unlock edits a new duplicate of the toolpath, so the tree is rebuilt from its
    /// curves.
    /// </summary>
    internal override void Unlock()
    {
        // Read before base.Unlock runs, from the page as it is now.
        lastSectionIndex = EditorForm?.FormSectionIndex ?? 0;
        base.Unlock();
        // base.Unlock has replaced the toolpath with a duplicate, so this root node reads the
        // duplicate's curves.
        CurvesRootNode = new ToolpathRootNode(toolpath, this);
        HoleEditorForm.CurveTreePanel.RefreshTree();
        // Skipped without an active document, with no exception.
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }
    /// <summary>
    /// Exact comparison: re-entering the same number raises nothing and leaves the dirty flag
    /// untouched; a different value is stored, announced, then marked dirty.
    /// </summary>
    internal double StepDown
    {
        get { return toolpath.CutParameters2.StepDownIncrement; }
        set
        {
            var oldVal = toolpath.CutParameters2.StepDownIncrement;
            if (oldVal != value)
            {
                toolpath.CutParameters2.StepDownIncrement = value;
                OnPropertyChanged(nameof(StepDown));
                MarkDirty();
            }
        }
    }
    /// <summary>
    /// Same guard for the count; writing the current count is a no-op.
    /// </summary>
    internal int StepDownCount
    {
        get { return toolpath.CutParameters2.StepDownCount; }
        set
        {
            var oldVal = toolpath.CutParameters2.StepDownCount;
            if (oldVal != value)
            {
                toolpath.CutParameters2.StepDownCount = value;
                OnPropertyChanged(nameof(StepDownCount));
                MarkDirty();
            }
        }
    }
    internal double StepDownFinish
    {
        get { return toolpath.CutParameters2.StepDownFinish; }
        set
        {
            var oldVal = toolpath.CutParameters2.StepDownFinish;
            if (oldVal != value)
            {
                toolpath.CutParameters2.StepDownFinish = value;
                OnPropertyChanged(nameof(StepDownFinish));
                MarkDirty();
            }
        }
    }
    internal bool UseStraightStepDownLinks
    {
        get { return toolpath.CutParameters2.UseStraightStepDownLinks; }
        set
        {
            var oldVal = toolpath.CutParameters2.UseStraightStepDownLinks;
            if (oldVal != value)
            {
                toolpath.CutParameters2.UseStraightStepDownLinks = value;
                OnPropertyChanged(nameof(UseStraightStepDownLinks));
                MarkDirty();
            }
        }
    }
    /// <summary>
    /// Storing before notifying means listeners that read StepOver get the new value.
    /// </summary>
    internal double StepOver
    {
        get { return toolpath.CutParameters2.StepOverIncrement; }
        set
        {
            var oldVal = toolpath.CutParameters2.StepOverIncrement;
            if (oldVal != value)
            {
                toolpath.CutParameters2.StepOverIncrement = value;
                OnPropertyChanged(nameof(StepOver));
                MarkDirty();
            }
        }
    }
    internal int StepOverCount
    {
        get { return toolpath.CutParameters2.StepOverCount; }
        set
        {
            var oldVal = toolpath.CutParameters2.StepOverCount;
            if (oldVal != value)
            {
                toolpath.CutParameters2.StepOverCount = value;
                OnPropertyChanged(nameof(StepOverCount));
                MarkDirty();
            }
        }
    }
    internal double StepOverFinish
    {
        get { return toolpath.CutParameters2.StepOverFinish; }
        set
        {
            var oldVal = toolpath.CutParameters2.StepOverFinish;
            if (oldVal != value)
            {
                toolpath.CutParameters2.StepOverFinish = value;
                OnPropertyChanged(nameof(StepOverFinish));
                MarkDirty();
            }
        }
    }
    internal bool UseStraightStepOverLinks
    {
        get { return toolpath.CutParameters2.UseStraightStepOverLinks; }
        set
        {
            var oldVal = toolpath.CutParameters2.UseStraightStepOverLinks;
            if (oldVal != value)
            {
                toolpath.CutParameters2.UseStraightStepOverLinks = value;
                OnPropertyChanged(nameof(UseStraightStepOverLinks));
                MarkDirty();
            }
        }
    }
    /// <summary>
    /// A single three-axis curve gives the edit panel and several give the batch panel; any other
    /// selection kind, including those of other toolpath types, gives null.
    /// </summary>
    internal override Panel ItemButtonBarContent
    {
        get
        {
            switch (curveSelectionType)
            {
                case CurveSelectionKind.ThreeAxisSingle: return CurveOffsetPage.CurveEditPanel.ForViewModel(this);
                case CurveSelectionKind.ThreeAxisMultiple: return CurveOffsetPage.CurveBatchPanel.ForViewModel(this);
                default: return null;
            }
        }
    }
    /// <summary>
    /// Returned regardless of the selection kind.
    /// </summary>
    internal override Panel TreeButtonBarContent { get { return CurveOffsetPage.CurveOrientationPanel.ForViewModel(this); } }
    /// <summary>
    /// Follows the same single/multiple split as ItemButtonBarContent, null otherwise.
    /// </summary>
    internal override ContextMenu ContextMenu
    {
        get
        {
            switch (curveSelectionType)
            {
                case CurveSelectionKind.ThreeAxisSingle: return CurveOffsetPage.CurveContextMenu.ForViewModel(this);
                case CurveSelectionKind.ThreeAxisMultiple: return CurveOffsetPage.BatchCurveContextMenu.ForViewModel(this);
                default: return null;
            }
        }
    }

    /// <summary>
    /// A <see cref="CurveTreeStore"/> subclass for a root node of <see cref="ThreeAxisProfileCurve"/> objects.
    /// </summary>
    internal class ToolpathRootNode : CurveTreeStore
    {
        /// <summary>
        /// Adds nodes in the order of toolpath.Curves; an item that is not a ThreeAxisProfileCurve
        /// is passed on as null by the as-cast.
        /// </summary>
        public ToolpathRootNode(ThreeAxisProfileToolpath toolpath, OffsetOperation viewmodel) : base(toolpath, viewmodel)
        {
            foreach (var pc in toolpath.Curves)
                nodes.Add(new ThreeAxisProfileNode(this, pc as ThreeAxisProfileCurve));
        }
    }

    /// <summary>
    /// Child class for each <see cref="ThreeAxisProfileCurve"/> (the 'Curve Node'); it has no children.
    /// </summary>
    internal class ThreeAxisProfileNode : CurveNode
    {
        internal ThreeAxisProfileNode(CurveTreeStore parent, ThreeAxisProfileCurve profileCurve) : base(parent, false, profileCurve)
        {
        }
    }
}
