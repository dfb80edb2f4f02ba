using Eto.Forms;
using System;
using RhinoTrim.Models;
using Rhino;

/// <summary>
/// A <c>ViewModel</c> class for a <see cref="DiscProfileToolpath"/> item.
/// </summary>
internal class CurveOffsetViewModel2 : ProfileToolpathPanel
{
    /// <summary>
    /// Static, so the section chosen last is shared by every instance of this panel and is reopened
    /// in the next one.
    /// </summary>
    private static int lastSectionIndex;
    protected new DiscProfileToolpath toolpath
    {
        get { return base.toolpath as DiscProfileToolpath; }
        set { base.toolpath = value; }
    }
    protected CurveOffsetPage2 EditorForm { get { return Form as CurveOffsetPage2; } set { Form = value; } }
    protected override void initForm()
    {
        EditorForm = new CurveOffsetPage2(this);
        EditorForm.SelectSection(lastSectionIndex);
    }
    protected override bool areParametersValid()
    {
        // A disc toolpath needs a tool, a machine to convert its moves for, at least one
        // curve and a tolerance above zero.
        return (ToolId != Guid.Empty) && (Machine != null) && (toolpath.Curves.Count > 0) && (Tolerance > 0);
    }
    /// <summary>
    /// <c>ViewModel</c> constructor.
    /// </summary>
    internal CurveOffsetViewModel2(ToolpathCell toolpath) : base(toolpath)
    {
        CurvesRootNode = new ToolpathRootNode(this.toolpath, this);
        HoleEditorForm.CurveTreePanel.RefreshTree();
    }
    internal override void OnClosed()
    {
        lastSectionIndex = EditorForm?.FormSectionIndex ?? 0;
        base.OnClosed();
    }
    /// <summary>
    /// The base unlock edits a new duplicate of the toolpath, so the tree is rebuilt from its
    /// curves.
    /// </summary>
    internal override void Unlock()
    {
        lastSectionIndex = EditorForm?.FormSectionIndex ?? 0;
        base.Unlock();
        CurvesRootNode = new ToolpathRootNode(toolpath, this);
        HoleEditorForm.CurveTreePanel.RefreshTree();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }
    internal override Panel ItemButtonBarContent
    {
        get
        {
            // The toolbar follows the selection kind. Any other kind, including no selection,
            // shows no item toolbar.
            switch (curveSelectionType)
            {
                case CurveSelectionKind.DiscSingle: return CurveOffsetPage2.CurveEditPanel.ForViewModel(this);
                case CurveSelectionKind.DiscMultiple: return CurveOffsetPage2.CurveBulkPanel.ForViewModel(this);
                default: return null;
            }
        }
    }
    internal override Panel TreeButtonBarContent { get { return CurveOffsetPage2.CurveToolbarPanel.ForViewModel(this); } }
    internal override ContextMenu ContextMenu
    {
        get
        {
            switch (curveSelectionType)
            {
                case CurveSelectionKind.DiscSingle: return CurveOffsetPage2.CurveEditContextMenu.ForViewModel(this);
                case CurveSelectionKind.DiscMultiple: return CurveOffsetPage2.CurveBulkContextMenu.ForViewModel(this);
                default: return null;
            }
        }
    }

    /// <summary>
    /// A <see cref="CurveTreeStore"/> subclass for a root node of <see cref="DiscProfileCurve"/> objects.
    /// </summary>
    internal class ToolpathRootNode : CurveTreeStore
    {
        public ToolpathRootNode(DiscProfileToolpath toolpath, CurveOffsetViewModel2 viewmodel) : base(toolpath, viewmodel)
        {
            // One child node is made per curve, in the toolpath's curve order.
            foreach (var pc in toolpath.Curves)
                nodes.Add(new DiscProfileNode(this, pc as DiscProfileCurve));
        }
    }

    /// <summary>
    /// Child class for each <see cref="DiscProfileCurve"/> (the 'Curve Node'); it has no children.
    /// </summary>
    internal class DiscProfileNode : CurveNode
    {
        internal DiscProfileNode(CurveTreeStore parent, DiscProfileCurve profileCurve) : base(parent, false, profileCurve)
        {
        }
    }
}
