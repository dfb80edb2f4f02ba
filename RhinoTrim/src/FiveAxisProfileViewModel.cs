/*
 * Backs the editing panel for a five-axis profile toolpath. It exposes toolpath settings as
 * change-notifying properties and builds a tree of curve nodes, each holding one child node per
 * tool axis. It also runs interactive Rhino prompts that add, move, rotate, redirect, orient or
 * remove tool axes. Most interactive commands follow one sequence: suspend the form, hide the
 * curve preview conduit, prompt, then resume the form; on success they mark the toolpath dirty,
 * select the resulting node and reload its parent branch before re-enabling the preview and
 * redrawing. Axis edits go through ProfileCurveNode, which changes the model's ToolAxes list and
 * rebuilds its child nodes in that list's order. A static section index is saved when the panel
 * closes or unlocks and restored when the form is created.
 */
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using RhinoTrim.Models;
using Rhino;
using Rhino.Display;
using Rhino.Input.Custom;
using Rhino.Input;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.DocObjects;

/// <summary>
/// A <c>ViewModel</c> class for a <see cref="FiveAxisProfileToolpath"/> item.
/// </summary>
internal class FiveAxisProfileViewModel : ProfileToolpathPanel
{
    /// <summary>
    /// Static, so it is shared by every instance of this view model: the form section last shown is
    /// remembered across panel openings and restored in initForm.
    /// </summary>
    private static int lastSectionIndex;
    /// <summary>
    /// Hides the base field with a typed view; the getter yields null if the base toolpath is not a
    /// FiveAxisProfileToolpath.
    /// </summary>
    protected new FiveAxisProfileToolpath toolpath
    {
        get { return base.toolpath as FiveAxisProfileToolpath; }
        set { base.toolpath = value; }
    }
    protected new ToolpathOptionsDialog EditorForm { get { return Form as ToolpathOptionsDialog; } set { Form = value; } }
    /// <summary>
    /// Override to create the main form panel for the UI of this view model class.
    /// Sets the section index for the current form as well (to the saved value).
    /// </summary>
    protected override void initForm()
    {
        // The dialog must exist before SelectSection can restore the saved section index.
        EditorForm = new ToolpathOptionsDialog(this);
        EditorForm.SelectSection(lastSectionIndex);
    }
    protected override bool areParametersValid()
    {
        // Valid only when a tool is chosen, a machine is set and reports five-axis, at least one
        // curve exists and the tolerance is strictly positive; a zero tolerance fails.
        return (ToolId != Guid.Empty) && (Machine != null) && Machine.IsFiveAxis() &&
            (toolpath.Curves.Count > 0) && (Tolerance > 0);
    }
    /// <summary>
    /// <c>ViewModel</c> constructor.
    /// </summary>
    internal FiveAxisProfileViewModel(ToolpathCell toolpath) : base(toolpath)
    {
        // Builds the node tree from the toolpath's curves before the tree panel is refreshed, so
        // the refresh shows the current curves.
        CurvesRootNode = new ToolpathRootNode(this.toolpath, this);
        HoleEditorForm.CurveTreePanel.RefreshTree();
        OnPropertyChanged(StringTable.Get(52836));
    }
    /// <summary>
    /// Overridded to allow for cleanup, including saving the current section index.
    /// </summary>
    internal override void OnClosed()
    {
        // Falls back to section 0 when no editor form exists.
        lastSectionIndex = EditorForm?.FormSectionIndex ?? 0;
        base.OnClosed();
    }
    /// <summary>
    /// Override to refresh/recreate the node tree appropriately.
    /// Saves the section index of the current form.
    /// </summary>
    internal override void Unlock()
    {
        // Saves the section before the base unlock runs, as OnClosed does.
        lastSectionIndex = EditorForm?.FormSectionIndex ?? 0;
        base.Unlock();
        // Rebuilds the root node from toolpath.Curves so the tree matches the curves after
        // unlocking, then refreshes the panel and viewports.
        CurvesRootNode = new ToolpathRootNode(toolpath, this);
        HoleEditorForm.CurveTreePanel.RefreshTree();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }
    internal double CurveSampleRatio
    {
        get { return toolpath.CurveSampleRatio; }
        set
        {
            // The notification and MarkDirty run only when the value actually differs; assigning
            // the same ratio is a no-op.
            var oldVal = toolpath.CurveSampleRatio;
            if (oldVal != value)
            {
                toolpath.CurveSampleRatio = value;
                OnPropertyChanged(StringTable.Get(52749));
                MarkDirty();
            }
        }
    }
    internal double OffsetRegionAngleTolerance
    {
        get { return toolpath.OffsetRegionAngleTolerance; }
        set
        {
            // Same change check as CurveSampleRatio: exact inequality of the doubles decides
            // whether listeners are told and the toolpath is marked dirty.
            var oldVal = toolpath.OffsetRegionAngleTolerance;
            if (oldVal != value)
            {
                toolpath.OffsetRegionAngleTolerance = value;
                OnPropertyChanged(StringTable.Get(52766));
                MarkDirty();
            }
        }
    }
    internal bool IgnoreToolpathErrors
    {
        get { return toolpath.IgnoreToolpathErrors; }
        set
        {
            // Only a real change of the flag raises the notification and marks the toolpath dirty.
            var oldVal = toolpath.IgnoreToolpathErrors;
            if (oldVal != value)
            {
                toolpath.IgnoreToolpathErrors = value;
                OnPropertyChanged(StringTable.Get(52769));
                MarkDirty();
            }
        }
    }
    internal bool UseV2Solver
    {
        get { return toolpath.UseV2Solver; }
        set
        {
            // Only a real change of the flag raises the notification and marks the toolpath dirty.
            var oldVal = toolpath.UseV2Solver;
            if (oldVal != value)
            {
                toolpath.UseV2Solver = value;
                OnPropertyChanged(StringTable.Get(52942));
                MarkDirty();
            }
        }
    }
    internal override Panel ItemButtonBarContent
    {
        get
        {
            // Picks the item toolbar from the current selection kind: single or multiple curves,
            // single or multiple tool axes; any other kind gives no toolbar.
            switch (curveSelectionType)
            {
                case CurveSelectionKind.FiveAxisSingle: return ToolpathOptionsDialog.CurveEditToolbar.GetOrCreate(this);
                case CurveSelectionKind.FiveAxisMultiple: return ToolpathOptionsDialog.MultiCurveToolbar.GetOrCreate(this);
                case CurveSelectionKind.ToolAxisSingle: return ToolpathOptionsDialog.AxisToolbar.GetOrCreate(this);
                case CurveSelectionKind.ToolAxisMultiple: return ToolpathOptionsDialog.RemoveAxesToolbar.GetOrCreate(this);
                default: return null;
            }
        }
    }
    /// <summary>
    /// The tree toolbar does not depend on the selection.
    /// </summary>
    internal override Panel TreeButtonBarContent { get { return ToolpathOptionsDialog.CurveToolbar.GetOrCreate(this); } }
    internal override ContextMenu ContextMenu
    {
        get
        {
            // Mirrors ItemButtonBarContent: the same selection kinds choose the matching context
            // menu, and other kinds give null.
            switch (curveSelectionType)
            {
                case CurveSelectionKind.FiveAxisSingle: return ToolpathOptionsDialog.CurveContextMenu.GetOrCreate(this);
                case CurveSelectionKind.FiveAxisMultiple: return ToolpathOptionsDialog.MultiCurveContextMenu.GetOrCreate(this);
                case CurveSelectionKind.ToolAxisSingle: return ToolpathOptionsDialog.AxisContextMenu.GetOrCreate(this);
                case CurveSelectionKind.ToolAxisMultiple: return ToolpathOptionsDialog.RemoveAxesContextMenu.GetOrCreate(this);
                default: return null;
            }
        }
    }

    internal bool IsAddToolAxesEnabled => selectedCurveNode is ProfileCurveNode;
    /// <summary>
    /// With no ProfileCurveNode selected the null-conditional yields a null count, and the lifted
    /// comparison null &gt; 0 is false.
    /// </summary>
    internal bool IsClearToolAxesEnabled => (selectedCurveNode as ProfileCurveNode)?.ProfileCurve.ToolAxes.Count > 0;
    /// <summary>
    /// True when at least one axis of the selected curve has an orientation other than
    /// Vector3d.Unset; the ?? false covers the case where no curve node is selected.
    /// </summary>
    internal bool IsClearToolAxesOrientationsEnabled => (selectedCurveNode as ProfileCurveNode)?.ProfileCurve.ToolAxes.Any((ta) => { return ta.Orientation != Vector3d.Unset; }) ?? false;

    internal bool IsRemoveAxisEnabled => selectedCurveNode is ToolAxisNode;
    internal bool IsMoveAxisEnabled => selectedCurveNode is ToolAxisNode;
    internal bool IsCopyAxisEnabled => selectedCurveNode is ToolAxisNode;
    internal bool IsRotateAxisEnabled => selectedCurveNode is ToolAxisNode;
    internal bool IsAlignAxisEnabled => selectedCurveNode is ToolAxisNode;
    /// <summary>
    /// Setting an orientation needs a five-axis machine as well as a selected axis node.
    /// </summary>
    internal bool IsSetAxisOrientationEnabled => ((selectedCurveNode as ToolAxisNode) != null) && (Machine != null) && Machine.IsFiveAxis();
    /// <summary>
    /// True only if every selected node is a ToolAxisNode; a null selection gives false, while an
    /// empty, non-null selection gives true.
    /// </summary>
    internal bool IsRemoveAxesEnabled { get { if (selectedCurveNodes == null) return false; foreach (var ni in selectedCurveNodes) { if (!(ni is ToolAxisNode)) return false; } return true; } }
    internal void EditProfileCurve()
    {
        // Does nothing unless the single selected node is a curve node.
        if (selectedCurveNode is ProfileCurveNode nodeParent)
        {
            SuspendForm();
            // The preview conduit is disabled while EditCurve runs its own conduit and prompts,
            // then re-enabled afterwards.
            CurvePreviewConduit.Enabled = false;
            RhinoDoc.ActiveDoc?.Views.Redraw();
            nodeParent.EditCurve();
            CurvePreviewConduit.Enabled = true;
            ResumeForm();
            OnPropertyChanged(StringTable.Get(52930));
            // MarkDirty and the tree refresh run whether or not EditCurve changed anything.
            MarkDirty();
            HoleEditorForm.CurveTreePanel.RefreshTree();
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }
    internal void ClearToolAxes()
    {
        if (selectedCurveNode is ProfileCurveNode nodeParent)
        {
            // ClearAxes empties both the model's ToolAxes and the child nodes.
            nodeParent.ClearAxes();
            OnPropertyChanged(StringTable.Get(52969));
            MarkDirty();
            HoleEditorForm.CurveTreePanel.RefreshTree();
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }
    internal void ResetToolAxisOrientations()
    {
        if (selectedCurveNode is ProfileCurveNode nodeParent)
        {
            // Resets orientations in the model and in the child nodes' copies.
            nodeParent.ResetOrientations();
            OnPropertyChanged(StringTable.Get(52976));
            MarkDirty();
            HoleEditorForm.CurveTreePanel.RefreshTree();
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }
    internal void RemoveSelectedAxis()
    {
        if (selectedCurveNode is ToolAxisNode nodeItem)
        {
            var parent = nodeItem.ParentNode;
            // RemoveAxisNode removes the node only if the model list held its axis data.
            parent.RemoveAxisNode(nodeItem);
            MarkDirty();
            // The removed node can no longer be selected, so the selection is cleared before its
            // parent branch is reloaded.
            SelectedCurveNodes = null;
            HoleEditorForm.CurveTreePanel.ReloadChild(parent);
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }
    /// <summary>
    /// Despite adding nothing new, this moves the selected axis: ReplaceAxisNode swaps it for an
    /// axis with the same Axis and Orientation at a picked point on the curve.
    /// </summary>
    internal void AddToolAxisOnCurve()
    {
        if (selectedCurveNode is ToolAxisNode nodeItem)
        {
            SuspendForm();
            CurvePreviewConduit.Enabled = false;
            RhinoDoc.ActiveDoc?.Views.Redraw();
            bool result = false;
            ToolAxisNode newNodeItem = null;
            var toolAxis = nodeItem.AxisData;
            var parent = nodeItem.ParentNode;
            var profileCurve = parent.ProfileCurve;
            GetPoint point = new GetPoint();
            point.SetCommandPrompt(StringTable.Get(52883));
            // Constrains the pick to the profile curve.
            point.Constrain(profileCurve.Curve, false);
            point.DynamicDraw += (sender, e) =>
            {
                // The preview skips any axis within model tolerance of the axis being moved, so
                // the old position is hidden while the new one follows the cursor.
                foreach (var ta in profileCurve.ToolAxes)
                    if (ta.Point.DistanceTo(toolAxis.Point) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        ta.Draw(e.Display);
                var newTemp = new ToolAxis() { Axis = toolAxis.Axis, Point = e.CurrentPoint, Orientation = toolAxis.Orientation };
                newTemp.Draw(e.Display);
            };
            if (point.Get() == GetResult.Point)
            {
                var newStartPoint = point.Point();
                // A pick within model tolerance of any existing axis, including the original
                // position, is ignored and leaves the curve unchanged.
                if (!profileCurve.ToolAxes.Any((ta) => { return ta.Point.DistanceTo(newStartPoint) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance; }))
                {
                    newNodeItem = parent.ReplaceAxisNode(nodeItem, new ToolAxis() { Point = newStartPoint, Axis = toolAxis.Axis,
                        Orientation = toolAxis.Orientation });
                    result = true;
                }
            }
            // The form is resumed on every path, including a cancelled or rejected pick.
            ResumeForm();
            if (result)
            {
                MarkDirty();
                // Selects the replacement node that ReplaceAxisNode returned, so the tree shows
                // the moved axis selected.
                SelectedCurveNodes = new CurveTreeItem[] { newNodeItem };
                HoleEditorForm.CurveTreePanel.ReloadChild(parent);
            }
            CurvePreviewConduit.Enabled = true;
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }
    /// <summary>
    /// Like AddToolAxisOnCurve but keeps the selected axis: AddAxis inserts a copy of its Axis and
    /// Orientation at the picked point on the curve.
    /// </summary>
    public void AddToolAxisOffCurve()
    {
        if (selectedCurveNode is ToolAxisNode nodeItem)
        {
            SuspendForm();
            CurvePreviewConduit.Enabled = false;
            RhinoDoc.ActiveDoc?.Views.Redraw();
            bool result = false;
            ToolAxisNode newNodeItem = null;
            var toolAxis = nodeItem.AxisData;
            var parent = nodeItem.ParentNode;
            var profileCurve = parent.ProfileCurve;
            GetPoint point = new GetPoint();
            point.SetCommandPrompt(StringTable.Get(52919));
            point.Constrain(profileCurve.Curve, false);
            point.DynamicDraw += (sender, e) =>
            {
                // Every existing axis is drawn, since none is being moved.
                foreach (var ta in profileCurve.ToolAxes)
                    ta.Draw(e.Display);
                var newTemp = new ToolAxis() { Axis = toolAxis.Axis, Point = e.CurrentPoint, Orientation = toolAxis.Orientation };
                newTemp.Draw(e.Display);
            };
            if (point.Get() == GetResult.Point)
            {
                var newStartPoint = point.Point();
                // Rejects a point within model tolerance of an existing axis, so no two axes share
                // a position.
                if (!profileCurve.ToolAxes.Any((ta) => { return ta.Point.DistanceTo(newStartPoint) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance; }))
                {
                    newNodeItem = parent.AddAxis(new ToolAxis() { Point = newStartPoint, Axis = toolAxis.Axis, Orientation = toolAxis.Orientation });
                    result = true;
                }
            }
            ResumeForm();
            if (result)
            {
                MarkDirty();
                SelectedCurveNodes = new CurveTreeItem[] { newNodeItem };
                HoleEditorForm.CurveTreePanel.ReloadChild(parent);
            }
            CurvePreviewConduit.Enabled = true;
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }
    /// <summary>
    /// Handle this command in the context of being a <see cref="FiveAxisProfileCurve"/> child node.
    /// </summary>
    internal void RotateToolAxis()
    {
        // Rotates the selected axis about its point, either about the curve tangent or about the
        // cross product of tangent and axis; the user switches between the two with options.
        if (selectedCurveNode is ToolAxisNode nodeItem)
        {
            SuspendForm();
            CurvePreviewConduit.Enabled = false;
            RhinoDoc.ActiveDoc?.Views.Redraw();
            bool result = false;
            ToolAxisNode newToolAxisNode = null;
            var toolAxis = nodeItem.AxisData;
            var parent = nodeItem.ParentNode;
            var profileCurve = parent.ProfileCurve;
            // Works on a duplicate, reversed when Direction is false, so the tangent follows the
            // machining direction without altering the model's curve.
            var curve = profileCurve.Curve.DuplicateCurve();
            if (!profileCurve.Direction)
                curve.Reverse();
            curve.ClosestPoint(toolAxis.Point, out double t);
            var tangent = curve.TangentAt(t);
            // This plane has the tangent as its normal, so picks constrained to it lie
            // perpendicular to the curve and rotation happens about the tangent.
            var tangentPlane = new Plane(toolAxis.Point, tangent);
            // The cross vector is perpendicular to both tangent and axis, so the plane built on it
            // contains both; rotating about it tilts the axis forwards or backwards along the
            // curve.
            var cross = Vector3d.CrossProduct(tangent, toolAxis.Axis);
            var crossPlane = new Plane(toolAxis.Point, cross);
            var getPoint = new GetPoint();
            getPoint.AddOption(StringTable.Get(53083));
            getPoint.AddOption(StringTable.Get(53102));
            getPoint.Constrain(tangentPlane, false);
            getPoint.SetCommandPrompt(StringTable.Get(53095));
            // A typed number is taken as an angle in degrees; zero is not accepted.
            getPoint.AcceptNumber(true, false);
            // Tangent-plane preview: the signed in-plane angle from the projected axis to the
            // cursor direction gives the rotation applied to the shown axis.
            EventHandler<GetPointDrawEventArgs> gp0 = (sender, e) =>
            {
                toolAxis.Draw(e.Display);
                e.Display.DrawLineArrow(new Line(toolAxis.Point, toolAxis.Point + tangent), System.Drawing.Color.Yellow, 1, 0.2);
                e.Display.DrawPoint(e.CurrentPoint, System.Drawing.Color.Red);
                var projected = toolAxis.Axis;
                projected.Transform(Transform.PlanarProjection(tangentPlane));
                var previewAngle = Vector3d.VectorAngle(projected, e.CurrentPoint - toolAxis.Point, tangentPlane);
                var rotated = toolAxis.Axis;
                rotated.Rotate(previewAngle, tangent);
                var showedAxis = new ToolAxis { Axis = rotated, Point = toolAxis.Point, Orientation = Vector3d.Unset };
                showedAxis.Draw(e.Display);
            };
            // Cross-plane preview, built the same way as gp0 but projecting onto crossPlane and
            // rotating about the cross vector.
            EventHandler<GetPointDrawEventArgs> gp1 = (sender, e) =>
            {
                toolAxis.Draw(e.Display);
                e.Display.DrawPoint(e.CurrentPoint, System.Drawing.Color.Red);
                e.Display.DrawLineArrow(new Line(toolAxis.Point, toolAxis.Point + cross), System.Drawing.Color.Yellow, 1, 0.2);
                var projected = toolAxis.Axis;
                projected.Transform(Transform.PlanarProjection(crossPlane));
                var previewAngle = Vector3d.VectorAngle(projected, e.CurrentPoint - toolAxis.Point, crossPlane);
                var rotated = toolAxis.Axis;
                rotated.Rotate(previewAngle, cross);
                var showedAxis = new ToolAxis { Axis = rotated, Point = toolAxis.Point, Orientation = Vector3d.Unset };
                showedAxis.Draw(e.Display);
            };
            getPoint.DynamicDraw += gp0;
            // Records which plane is active: 1 for tangentPlane, 2 for crossPlane. The tangent
            // plane and gp0 start active.
            int planeToggle = 1;
            bool pointPicked = false;

            while (true)
            {
                getPoint.Get();
                // Escape or any other non-success result ends the loop with result still false, so
                // the axis is unchanged.
                if (getPoint.CommandResult() != Result.Success)
                    break;
                var getResult = getPoint.Result();
                if (getResult == GetResult.Option)
                {
                    // Option index 1 is the first option added and selects the tangent plane; any
                    // other index selects the cross plane.
                    if (getPoint.OptionIndex() == 1)
                    {
                        getPoint.ClearConstraints();
                        getPoint.Constrain(tangentPlane, false);
                        // The handler swap only happens on a real plane change, so picking the
                        // same option twice never subscribes a handler twice.
                        if (planeToggle != 1)
                        {
                            getPoint.DynamicDraw -= gp1;
                            getPoint.DynamicDraw += gp0;
                        }
                        planeToggle = 1;
                    }
                    else
                    {
                        getPoint.ClearConstraints();
                        getPoint.Constrain(crossPlane, false);
                        if (planeToggle != 2)
                        {
                            getPoint.DynamicDraw -= gp0;
                            getPoint.DynamicDraw += gp1;
                        }
                        planeToggle = 2;
                    }
                    RhinoDoc.ActiveDoc?.Views.Redraw();
                }
                else if (getResult == GetResult.Number)
                {
                    // A typed angle is measured in degrees and converted: 90 becomes about 1.5708
                    // radians about the active plane's normal, i.e. the tangent or the cross
                    // vector.
                    var thePlane = planeToggle == 1 ? tangentPlane : crossPlane;
                    var degrees = getPoint.Number();
                    var axis = toolAxis.Axis;
                    axis.Rotate(RhinoMath.ToRadians(degrees), thePlane.Normal);
                    newToolAxisNode = parent.ReplaceAxisNode(nodeItem, new ToolAxis() { Point = toolAxis.Point, Axis = axis, Orientation = toolAxis.Orientation });
                    result = true;
                    break;
                }
                else if (getResult == GetResult.Point)
                {
                    pointPicked = true;
                    break;
                }
            }
            // The final angle is computed the same way as the preview: if the projected axis and
            // the picked direction are a quarter turn apart in the plane, the axis is rotated by
            // π/2 about that plane's normal.
            if (pointPicked)
            {
                var pt = getPoint.Point();
                var viewedPlane = planeToggle == 1 ? tangentPlane : crossPlane;
                var projectedAxis = toolAxis.Axis;
                projectedAxis.Transform(Transform.PlanarProjection(viewedPlane));
                var angle = Vector3d.VectorAngle(projectedAxis, (pt - toolAxis.Point), viewedPlane);
                var axis2 = toolAxis.Axis;
                axis2.Rotate(angle, viewedPlane.Normal);
                newToolAxisNode = parent.ReplaceAxisNode(nodeItem, new ToolAxis() { Point = toolAxis.Point, Axis = axis2, Orientation = toolAxis.Orientation });
                result = true;
            }
            ResumeForm();
            if (result)
            {
                MarkDirty();
                SelectedCurveNodes = new CurveTreeItem[] { newToolAxisNode };
                HoleEditorForm.CurveTreePanel.ReloadChild(parent);
            }
            CurvePreviewConduit.Enabled = true;
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }
    internal void SetToolAxisDirection()
    {
        if (selectedCurveNode is ToolAxisNode nodeItem)
        {
            SuspendForm();
            CurvePreviewConduit.Enabled = false;
            RhinoDoc.ActiveDoc?.Views.Redraw();
            bool result = false;
            ToolAxisNode newNodeItem = null;
            var toolAxis = nodeItem.AxisData;
            var parent = nodeItem.ParentNode;
            // Redirects the selected axis to point from its base point towards a picked point, or
            // along the view direction through the option.
            var point = new GetPoint();
            point.SetBasePoint(toolAxis.Point, false);
            point.SetCommandPrompt(StringTable.Get(53000));
            point.DynamicDraw += (sender, e) =>
            {
                e.Display.DrawLine(new Line(toolAxis.Point, e.CurrentPoint), RhinoTrimDocument.Instance.ToolAxisColor);
            };
            point.AddOption(StringTable.Get(53030));
            point.Get();
            if (point.CommandResult() == Result.Success)
            {
                if (point.Result() == GetResult.Point)
                {
                    // The new axis is the unit vector from the axis point towards the picked
                    // point; for a pick 3 units along X it becomes (1,0,0).
                    var direction = point.Point() - toolAxis.Point;
                    direction.Unitize();
                    newNodeItem = parent.ReplaceAxisNode(nodeItem, new ToolAxis() { Point = toolAxis.Point, Axis = direction, Orientation = toolAxis.Orientation });
                    result = true;
                }
                else
                {
                    // The option branch uses the normal of the active viewport's camera frame; if
                    // the frame cannot be obtained, nothing changes.
                    if (RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.GetCameraFrame(out Plane cameraFrame))
                    {
                        newNodeItem = parent.ReplaceAxisNode(nodeItem, new ToolAxis() { Point = toolAxis.Point, Axis = cameraFrame.Normal, Orientation = toolAxis.Orientation });
                        result = true;
                    }
                }
            }
            ResumeForm();
            if (result)
            {
                MarkDirty();
                SelectedCurveNodes = new CurveTreeItem[] { newNodeItem };
                HoleEditorForm.CurveTreePanel.ReloadChild(parent);
            }
            CurvePreviewConduit.Enabled = true;
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }
    /// <summary>
    /// Sets the orientation of the selected tool axis, either freely in the XY plane when the machine
    /// allows any orientation, or by cycling through the machine's valid solutions.
    /// </summary>
    internal void PlaceToolAxisOnMachine()
    {
        if (selectedCurveNode is ToolAxisNode nodeItem)
        {
            var toolAxis = nodeItem.AxisData;
            var parent = nodeItem.ParentNode;
            var profileCurve = parent.ProfileCurve;

            // Only a ThreePlusTwoAxisMachine is asked for solutions; the rest of the method relies
            // on this cast.
            var machine3plus2 = Machine as ThreePlusTwoAxisMachine;
            // Starts at the axis point and is shifted to the point the machine must reach, which
            // then serves for solving and previewing.
            var axintoolpoint = toolAxis.Point;
            // When the tool edge rather than its centre follows the curve, the point is shifted
            // sideways using CrossOnSide of the tangent and axis, the curve's side and
            // ToolRadius() + Thickness; a 5 radius with 0.5 thickness passes 5.5.
            if ((Tool != null) && !DriveCenterOfTool)
            {
                var profileCrv = profileCurve.Curve.DuplicateCurve();
                if (!profileCurve.Direction)
                    profileCrv.Reverse();
                profileCrv.ClosestPoint(toolAxis.Point, out var t);
                var correctiveOffsetVector = CurveGeometryHelpers.CrossOnSide(profileCrv.TangentAt(t), toolAxis.Axis, profileCurve.Side,
                    Tool.ToolRadius() + Thickness);
                axintoolpoint += correctiveOffsetVector;
            }

            // Moves along the axis by AxialOffset and, if a tool is set, by its total length: with
            // a unit axis, an offset of 2 and a 50 long tool give 52 units along the axis.
            axintoolpoint += AxialOffset * toolAxis.Axis;
            if (Tool != null)
                axintoolpoint += Tool.GetTotalLength() * toolAxis.Axis;

            var solutions = machine3plus2.GetSolutions(new ToolAxis
            { Point = axintoolpoint, Axis = toolAxis.Axis, Orientation = Vector3d.Unset });
            // With no solutions the method prints a message and returns before the form is
            // suspended, so there is nothing to resume.
            if (solutions == null)
            {
                RhinoApp.WriteLine(StringTable.Get(53053));
                return;
            }

            // The first solution decides the mode: a free-orientation machine lets the user pick
            // any horizontal direction, otherwise the user steps through the listed solutions.
            var freeOrientation = solutions[0].FreeOrientation;
            SuspendForm();
            CurvePreviewConduit.Enabled = false;
            RhinoDoc.ActiveDoc?.Views.Redraw();
            var nodeAdded = false;
            ToolAxisNode newNodeItem = null;
            if (freeOrientation)
            {
                var point = new GetPoint();
                point.AddOption(StringTable.Get(53200));
                point.SetCommandPrompt(StringTable.Get(53218));
                point.SetBasePoint(axintoolpoint, false);
                // Picks lie in the horizontal plane through the shifted point, so only X and Y of
                // the offset matter.
                point.Constrain(new Plane(axintoolpoint, Vector3d.ZAxis), false);
                point.DynamicDraw += (sender, e) =>
                {
                    // The preview is skipped when the machine finds no solution or no geometry for
                    // the cursor direction.
                    var offset = e.CurrentPoint - axintoolpoint;
                    var previewDirection = new Vector3d(offset[0], offset[1], 0.0);
                    previewDirection.Unitize();
                    var previewAxis = new ToolAxis() { Point = axintoolpoint, Axis = toolAxis.Axis, Orientation = previewDirection };
                    GeometryBase[] geometry = null;
                    var previewSolutions = machine3plus2.GetSolutions(previewAxis);
                    if (previewSolutions == null)
                        return;
                    previewSolutions[0].TryGetGeometry(machine3plus2, out geometry);
                    if (geometry == null)
                        return;
                    PipelineDrawingExtensions.DrawOrientationAxis(e.Display, toolAxis.Point, previewDirection);
                    PipelineDrawingExtensions.DrawMachineGeometry(e.Display, geometry, false);
                };
                var result = point.Get();
                if (result == GetResult.Option)
                {
                    // The option clears the orientation to Vector3d.Unset rather than setting one.
                    newNodeItem = parent.ReplaceAxisNode(nodeItem, new ToolAxis() { Point = toolAxis.Point, Axis = toolAxis.Axis, Orientation = Vector3d.Unset });
                    nodeAdded = true;
                }
                else if (result == GetResult.Point)
                {
                    // The stored orientation is the horizontal unit vector towards the pick: an
                    // offset of (3,4,2) becomes (0.6,0.8,0).
                    var v = point.Point() - axintoolpoint;
                    v = new Vector3d(v[0], v[1], 0);
                    v.Unitize();
                    newNodeItem = parent.ReplaceAxisNode(nodeItem, new ToolAxis() { Point = toolAxis.Point, Axis = toolAxis.Axis, Orientation = v
                    });
                    nodeAdded = true;
                }
            }
            else
            {
                // The prompt shows the label of the solution at index i, and the preview conduit
                // draws its machine geometry at the axis point.
                var i = 0;
                var machineSolution = solutions[i];
                var getOption = new GetOption();
                getOption.AcceptNothing(true);
                getOption.SetCommandPrompt(StringTable.Get(53126) + machineSolution.GetMachineLabel(machine3plus2));
                getOption.AddOption(StringTable.Get(53139));
                getOption.AddOption(StringTable.Get(53200));
                var previewMill = new OrientationPreviewConduit();
                previewMill.origin = toolAxis.Point;
                machineSolution.TryGetGeometry(machine3plus2, out previewMill.geometry);
                previewMill.direction = machineSolution.Orientation;
                previewMill.Enabled = true;
                RhinoDoc.ActiveDoc?.Views.Redraw();
                GetResult result;
                while (true)
                {
                    result = getOption.Get();
                    if (result != GetResult.Option)
                        break;
                    // Options are told apart by English name: the one matching entry 53200 clears
                    // the orientation and ends the loop, and any other option steps to the next
                    // solution.
                    if (getOption.Option().EnglishName == StringTable.Get(53200))
                    {
                        newNodeItem = parent.ReplaceAxisNode(nodeItem, new ToolAxis()
                        { Point = toolAxis.Point, Axis = toolAxis.Axis, Orientation = Vector3d.Unset
                        });
                        nodeAdded = true;
                        break;
                    }
                    previewMill.Enabled = false;
                    // Steps cyclically: with three solutions the index runs 0, 1, 2, 0.
                    i = (i == solutions.Length - 1) ? 0 : (i + 1);
                    machineSolution = solutions[i];
                    getOption.SetCommandPrompt(StringTable.Get(53126) + machineSolution.GetMachineLabel(machine3plus2));
                    machineSolution.TryGetGeometry(machine3plus2, out previewMill.geometry);
                    previewMill.direction = machineSolution.Orientation;
                    previewMill.Enabled = true;
                    RhinoDoc.ActiveDoc?.Views.Redraw();
                }
                // Pressing Enter accepts the solution currently shown; cancelling leaves the axis
                // unchanged.
                if (result == GetResult.Nothing)
                {
                    newNodeItem = parent.ReplaceAxisNode(nodeItem, new ToolAxis() { Point = toolAxis.Point, Axis = toolAxis.Axis,
                        Orientation = machineSolution.Orientation });
                    nodeAdded = true;
                }
                // The temporary preview is always disabled and the views redrawn before leaving
                // this branch.
                previewMill.Enabled = false;
                RhinoDoc.ActiveDoc?.Views.Redraw();
            }
            ResumeForm();
            if (nodeAdded)
            {
                MarkDirty();
                SelectedCurveNodes = new CurveTreeItem[] { newNodeItem };
                HoleEditorForm.CurveTreePanel.ReloadChild(parent);
            }
            CurvePreviewConduit.Enabled = true;
            RhinoDoc.ActiveDoc?.Views.Redraw();
            // Raises this notification on every path past the solution check, even when nothing
            // changed.
            OnPropertyChanged(StringTable.Get(53160));
        }
    }
    internal void RemoveSelectedAxes()
    {
        // Removes each selected ToolAxisNode from its own parent and ignores other node kinds; the
        // selection is cleared and the whole tree refreshed, since several parents may be
        // affected.
        foreach (var ni in selectedCurveNodes)
        {
            if (ni is ToolAxisNode nodeItem)
                nodeItem.ParentNode.RemoveAxisNode(nodeItem);
            MarkDirty();
            SelectedCurveNodes = null;
            HoleEditorForm.CurveTreePanel.RefreshTree();
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }
    /// <summary>
    /// Typed view of the base root node; the getter yields null for another store type.
    /// </summary>
    protected new ToolpathRootNode CurvesRootNode
    {
        get { return base.CurvesRootNode as ToolpathRootNode; }
        set { base.CurvesRootNode = value; }
    }

    /// <summary>
    /// A <see cref="CurveTreeStore"/> subclass for a root node of <see cref="FiveAxisProfileCurve"/> objects
    /// (in this class, simply called "curves").
    /// </summary>
    internal class ToolpathRootNode : CurveTreeStore
    {
        protected new FiveAxisProfileToolpath toolpath
        {
            get { return ownerToolpath as FiveAxisProfileToolpath; }
            set { ownerToolpath = value; }
        }
        protected new FiveAxisProfileViewModel viewmodel
        {
            get { return ownerPanel as FiveAxisProfileViewModel; }
            set { ownerPanel = value; }
        }
        public ToolpathRootNode(FiveAxisProfileToolpath toolpath, FiveAxisProfileViewModel viewmodel) : base(toolpath, viewmodel)
        {
            // One curve node per toolpath curve, in the order of toolpath.Curves.
            foreach (var pc in toolpath.Curves)
                nodes.Add(new ProfileCurveNode(this, pc as FiveAxisProfileCurve));
        }
    }

    /// <summary>
    /// Child class for each <see cref="FiveAxisProfileCurve"/> (the 'Curve Node').
    /// </summary>
    internal class ProfileCurveNode : CurveNode, ITreeGridStore<ITreeGridItem>, IDataStore<ITreeGridItem>
    {
        /// <summary>
        /// Child nodes kept in the same order as ProfileCurve.ToolAxes; every method that changes
        /// the list rebuilds or trims this one to match.
        /// </summary>
        protected List<ToolAxisNode> axisNodes;
        internal new FiveAxisProfileCurve ProfileCurve
        {
            get { return base.ProfileCurve as FiveAxisProfileCurve; }
            set { base.ProfileCurve = value; }
        }
        /// <summary>
        /// Marked expandable because tool axis nodes hang below it.
        /// </summary>
        internal ProfileCurveNode(CurveTreeStore parent, RhinoTrim.Models.ProfileCurve profileCurve) : base(parent, true, profileCurve)
        {
            expandable = true;
            axisNodes = new List<ToolAxisNode>();
            foreach (var toolAxis in (profileCurve as FiveAxisProfileCurve).ToolAxes)
                axisNodes.Add(new ToolAxisNode(this, toolAxis));
        }
        /// <summary>
        /// Indexer and Count expose the axis nodes as this node's tree children.
        /// </summary>
        public ITreeGridItem this[int index] { get { return axisNodes[index]; } }
        public int Count { get { return axisNodes.Count; } }
        /// <summary>
        /// Overridded to cause the node (this curve) to be updated to display the new start point on the model/curve.
        /// </summary>
        internal override void SetStartPoint()
        {
            base.SetStartPoint();
            // Moving the start point of a closed curve changes the order of axes along it, so with
            // two or more axes they are re-sorted and the nodes rebuilt; open curves and single
            // axes need no re-sort.
            if (IsClosed && (axisNodes.Count > 1))
            {
                ProfileCurve.SortToolAxesByCurve();
                axisNodes = new List<ToolAxisNode>();
                foreach (var ta in ProfileCurve.ToolAxes)
                    axisNodes.Add(new ToolAxisNode(this, ta));
            }
        }
        internal void ClearAxes()
        {
            ProfileCurve.ToolAxes.Clear();
            axisNodes.Clear();
        }
        /// <summary>
        /// Resets orientations in the model, then in each node's AxisData, which is read, changed
        /// and assigned back so every node matches the model.
        /// </summary>
        internal void ResetOrientations()
        {
            var profileCurve = ProfileCurve;
            profileCurve.ResetToolAxisOrientations();
            for (int i = 0; i < Count; ++i)
            {
                var ta = axisNodes[i].AxisData;
                ta.Orientation = Vector3d.Unset;
                axisNodes[i].AxisData = ta;
            }
        }
        /// <summary>
        /// Remove a child <see cref="ToolAxisNode"/> from this node.
        /// </summary>
        internal void RemoveAxisNode(ToolAxisNode node)
        {
            // The node is removed only if the model held its axis data, which keeps the two lists
            // in step.
            if (ProfileCurve.ToolAxes.Remove(node.AxisData))
                axisNodes.Remove(node);
        }
        /// <summary>
        /// Lets the user add axes to this curve, either by picking points with directions or by
        /// picking curves that touch it, then rebuilds ToolAxes and the nodes sorted along the
        /// curve.
        /// </summary>
        internal void EditCurve()
        {
            // Works on a duplicate whose seam is moved to the start point for closed curves and
            // which is reversed when Direction is false, so picks and sorting follow the displayed
            // direction.
            var pc = ProfileCurve.Curve.DuplicateCurve();

            if (IsClosed && (ProfileCurve.StartPoint != Point3d.Unset))
            {
                pc.ClosestPoint(ProfileCurve.StartPoint, out double t);
                pc.ChangeClosedCurveSeam(t);
            }
            if (!ProfileCurve.Direction)
                pc.Reverse();
            var start = IsClosed ? ProfileCurve.StartPoint : pc.PointAtStart;
            var end = pc.PointAtEnd;
            // Shows the current axes and the curve's start and end while the user edits; axes
            // picked later are appended to it so they appear at once.
            var conduit1 = new ToolAxesConduit(ProfileCurve.ToolAxes.ToArray(), start, end, IsClosed);
            conduit1.Enabled = true;
            RhinoDoc.ActiveDoc.Views.Redraw();

            var getOption = new GetOption();
            getOption.AddOption(StringTable.Get(52300));
            getOption.AddOption(StringTable.Get(52297));
            var result0 = getOption.Get();

            // Cancelling the first prompt leaves the axes untouched; only an option leads to the
            // rebuild below.
            if (result0 == GetResult.Option)
            {
                // Picks are gathered in this copy and written back only after sorting.
                var singleAxes = new List<ToolAxis>(ProfileCurve.ToolAxes); // create copy list of existing toolaxis items
                if (getOption.Option().EnglishName == StringTable.Get(52300))  // pick single points
                {
                    var pt = new GetPoint();
                    pt.SetCommandPrompt(StringTable.Get(52288));
                    pt.Constrain(pc, false);
                    var pt2 = new GetPoint();
                    pt2.SetCommandPrompt(StringTable.Get(52324));
                    pt2.AddOption(StringTable.Get(52226));
                    pt2.AddOption(StringTable.Get(52248));
                    pt2.AddOption(StringTable.Get(52246));
                    pt2.AddOption(StringTable.Get(52268));
                    pt2.AddOption(StringTable.Get(52263));
                    pt2.DynamicDraw += (sender, e) => {
                        if ((sender as GetPoint).TryGetBasePoint(out Point3d bp))
                            e.Display.DrawLineArrow(new Line(bp, e.CurrentPoint), RhinoTrimDocument.Instance.ToolAxisColor, 1, 0.2);
                    };
                    // Repeats pick-point then pick-direction until either prompt is cancelled;
                    // axes picked before cancelling are still committed below.
                    while (true)
                    {
                        pt.Get();
                        if (pt.CommandResult() != Result.Success)
                            break;
                        var axispt = pt.Point();
                        // A point within model tolerance of an existing or just-picked axis is
                        // refused with a message, and the loop asks again.
                        if (singleAxes.Any((ta) => { return ta.Point.DistanceTo(axispt) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance; }))
                        {
                            RhinoApp.WriteLine(StringTable.Get(52282));
                        }
                        else
                        {
                            pt2.SetBasePoint(axispt, false);
                            pt2.Get();
                            if (pt2.CommandResult() != Result.Success)
                                break;
                            var axis = Vector3d.Unset;
                            if (pt2.Result() == GetResult.Option)
                            {
                                // Options 1 to 5 map to +X, +Y, +Z, −X and −Y in the order added;
                                // any other index leaves the axis Unset.
                                switch (pt2.OptionIndex())
                                {
                                    case 1: axis = Vector3d.XAxis; break;
                                    case 2: axis = Vector3d.YAxis; break;
                                    case 3: axis = Vector3d.ZAxis; break;
                                    case 4: axis = -Vector3d.XAxis; break;
                                    case 5: axis = -Vector3d.YAxis; break;
                                }
                            }
                            else
                            {
                                // A picked point gives the unit direction from the curve point to
                                // the pick.
                                axis = pt2.Point() - axispt;
                                axis.Unitize();
                            }
                            var newAxis = new ToolAxis() { Point = axispt, Axis = axis, Orientation = Vector3d.Unset };
                            singleAxes.Add(newAxis);
                            conduit1.toolAxes.Add(newAxis);
                            RhinoDoc.ActiveDoc.Views.Redraw();
                        }
                    }
                }
                else                            // pick knots graphically
                {
                    var go = new GetObject();
                    go.SubObjectSelect = false;
                    go.GeometryFilter = ObjectType.Curve;
                    go.GeometryAttributeFilter = GeometryAttributeFilter.OpenCurve;
                    go.SetCommandPrompt(StringTable.Get(52456));
                    // Any number of open curves may be chosen.
                    go.GetMultiple(0, 0);
                    if (go.CommandResult() == Result.Success)
                    {
                        var rs = go.Objects();
                        for (int index = 0; index < rs.Length; ++index)
                        {
                            var objref = rs[index];
                            var curve = objref.Curve();
                            // Skips a curve equal to the profile curve and one shorter than
                            // UnitConverter.ConvertToMillimeters(0.001).
                            if (!GeometryBase.GeometryEquals(curve, pc) && (curve.GetLength() >= UnitConverter.ConvertToMillimeters(0.001)))
                            {
                                var pt1 = Point3d.Unset;
                                var pt2 = Point3d.Unset;
                                if (pc.ClosestPoint(curve.PointAtStart, out double t0))
                                    pt1 = pc.PointAt(t0);
                                if (pc.ClosestPoint(curve.PointAtEnd, out double t1))
                                    pt2 = pc.PointAt(t1);
                                // If the picked curve starts on the profile curve, the axis sits
                                // at that point along its start tangent. Otherwise, if it ends on
                                // the profile curve, the end tangent is reversed so the axis
                                // points from the profile curve into the picked curve. At most one
                                // axis is made per curve, and if the start qualifies but
                                // duplicates an existing axis, the end is not tried.
                                if (pt1.DistanceTo(curve.PointAtStart)
                                    <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                                {
                                    if (!singleAxes.Any((ta) => { return ta.Point.DistanceTo(pt1) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance; }))
                                        singleAxes.Add(new ToolAxis() { Point = pt1, Axis = curve.TangentAtStart, Orientation = Vector3d.Unset });
                                }
                                else if ((pt2.DistanceTo(curve.PointAtEnd)
                                    <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) &&
                                    (!singleAxes.Any((ta) => { return ta.Point.DistanceTo(pt2) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance; })))
                                {
                                    var dir = curve.TangentAtEnd;
                                    dir.Reverse();
                                    singleAxes.Add(new ToolAxis() { Point = pt2, Axis = dir, Orientation = Vector3d.Unset });
                                }
                            }
                        }
                    }
                }
                var oldToolAxisItems = singleAxes.ToArray();
                var paramList = new double[oldToolAxisItems.Length];
                // Each axis's parameter on the duplicate curve serves as its sort key.
                for (var i = 0; i < oldToolAxisItems.Length; i++)
                    pc.ClosestPoint(oldToolAxisItems[i].Point, out paramList[i]);
                // Sort these back in order along the curve
                Array.Sort(paramList, oldToolAxisItems);
                axisNodes = new List<ToolAxisNode>();
                // The model list and the nodes are rebuilt together from the sorted array, so both
                // share one order.
                ProfileCurve.ToolAxes.Clear();
                foreach (var ta in oldToolAxisItems)
                {
                    ProfileCurve.ToolAxes.Add(ta);
                    axisNodes.Add(new ToolAxisNode(this, ta));
                }
            }

            Expanded = true;
            // clean up
            conduit1.Enabled = false;
        }
        /// <summary>
        /// Swaps one axis for another and returns the new node; it returns null without touching
        /// the model if oldItem is not a child of this node.
        /// </summary>
        internal ToolAxisNode ReplaceAxisNode(ToolAxisNode oldItem, ToolAxis newItem)
        {
            var removed = axisNodes.Remove(oldItem);
            if (!removed)
                return null;
            ProfileCurve.ToolAxes.Remove(oldItem.AxisData);
            ProfileCurve.ToolAxes.Add(newItem);
            // After re-sorting, the nodes are rebuilt in the new order, and the node made for
            // newItem is reused so the caller can select it.
            ProfileCurve.SortToolAxesByCurve();
            axisNodes = new List<ToolAxisNode>();
            var returnValue = new ToolAxisNode(this, newItem);
            foreach (var axis in ProfileCurve.ToolAxes)
            {
                if (axis == newItem)
                    axisNodes.Add(returnValue);
                else
                    axisNodes.Add(new ToolAxisNode(this, axis));
            }
            return returnValue;
        }
        /// <summary>
        /// Inserts an axis, re-sorts along the curve and rebuilds the nodes; returns the node for
        /// the entry that compares equal to newItem, or null if none does.
        /// </summary>
        internal ToolAxisNode AddAxis(ToolAxis newItem)
        {
            ProfileCurve.ToolAxes.Add(newItem);
            ProfileCurve.SortToolAxesByCurve();
            axisNodes = new List<ToolAxisNode>();
            ToolAxisNode returnValue = null;
            foreach (var axis in ProfileCurve.ToolAxes)
            {
                if (axis == newItem)
                {
                    returnValue = new ToolAxisNode(this, axis);
                    axisNodes.Add(returnValue);
                }
                else
                {
                    axisNodes.Add(new ToolAxisNode(this, axis));
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Reverses the curve and rebuilds the child tool axis nodes in the new order along the curve.
        /// </summary>
        internal override void Reverse(bool wasDirectionUnset, bool val)
        {
            // Reversing changes the order of axes along the curve, so they are re-sorted and the
            // nodes rebuilt in place.
            base.Reverse(wasDirectionUnset, val);
            ProfileCurve.SortToolAxesByCurve();
            axisNodes.Clear();
            foreach (var axis in ProfileCurve.ToolAxes)
                axisNodes.Add(new ToolAxisNode(this, axis));
        }
        /// <summary>
        /// Create the TreeGrid StackLayout appropriate for this node item.
        /// </summary>
        protected override void initCellContent()
        {
            var me = this;
            // The cell shows a fixed label from the string table, followed by an empty slot.
            me.cellContent = CurveTreeItem.CreateStackLayout(
                new StackLayoutItem[] {
                    new Label { Text = StringTable.Get(52356) },
                    null
            });
        }
    }

    /// <summary>
    /// Tree leaf for one tool axis; its AxisData is the value the parent matches against
    /// ProfileCurve.ToolAxes when removing or replacing it.
    /// </summary>
    internal class ToolAxisNode : CurveTreeItem
    {
        /// <summary>
        /// Must stay equal to its entry in the parent's ToolAxes, since RemoveAxisNode and
        /// ReplaceAxisNode locate the model entry by this value.
        /// </summary>
        internal ToolAxis AxisData;
        /// <summary>
        /// Returns the Parent node item as a <see cref="ProfileCurveNode"/>.
        /// </summary>
        internal ProfileCurveNode ParentNode { get { return Parent as ProfileCurveNode; } }
        internal ToolAxisNode(ProfileCurveNode parent, ToolAxis toolAxis)
            : base(false, parent)
        {
            AxisData = toolAxis;
        }
        /// <summary>
        /// Create the TreeGrid StackLayout appropriate for <see cref="ToolAxisNode"/> node items.
        /// </summary>
        protected override void initCellContent()
        {
            var me = this;
            me.cellContent = CurveTreeItem.CreateStackLayout(
            new StackLayoutItem[] { new Label { Text = StringTable.Get(52396) }, null });
        }
        /// <summary>
        /// Draws the axis through the same ToolAxis.Draw call used by the interactive previews.
        /// </summary>
        internal void DrawAxis(DisplayPipeline draw) { AxisData.Draw(draw); }
    }
}
