/*
 * Lets the user copy toolpath cells in a grid, rotate them around a frame's Z axis, or mirror them
 * across a plane, and applies the chosen transform. The dialog binds to the settings properties,
 * and every setter raises a change notification and then RefreshView, which re-evaluates
 * IsTransformBtnEnabled and redraws. A display conduit draws a live preview of the transformed
 * cuts and drill holes from the same settings. RunTransformAsync duplicates the toolpaths,
 * transforms the copies on a background task, hands them to the document's toolpath set and closes
 * the window. PickSpacing and PickMirrorPlane minimize the dialog while the user picks points in
 * the viewport.
 */
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using RhinoTrim.Models;
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

internal class TransformTool : PropertyNotifier
{
    protected TransformDialog Window;
    protected bool FormEnabled;
    private TransformPreview _transformPreview;
    private ToolpathCell[] _toolpathCells;
    /// <summary>
    /// Created anew by each RunTransformAsync run and cancelled by OnEscapePressed, so Escape only
    /// has a target once a run has started.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;
    protected TransformType TransformKind;
    /// <summary>
    /// Guid of the reference frame; when it matches no frame, the RFrame property falls back to the
    /// world frame.
    /// </summary>
    protected Guid RhinoFrameId;
    protected bool OriginalIncluded;
    protected int XCopies;
    protected int YCopies;
    protected double XStep;
    protected double YStep;
    protected double RotateAngle;
    protected int RotationCount;
    protected WorldPlane MirrorWorldPlane;
    /// <summary>
    /// Plane.Unset means no custom mirror plane has been picked yet; IsMirrorValid and
    /// RunTransformAsync test for that value.
    /// </summary>
    protected Plane CustomPlane;
    protected bool CutReversed;
    protected bool MirrorFrame;

    /// <summary>
    /// Display conduit that reads the owner's current settings on every redraw, so a property
    /// change followed by a view redraw is enough to update the preview.
    /// </summary>
    private class TransformPreview : DisplayConduit
    {
        TransformTool _frmTransform;
        /// <summary>
        /// Only the Cut and DrillHole moves of all cells, gathered once at construction; cells
        /// changed later are not seen by the preview.
        /// </summary>
        Move[] _moves;

        internal TransformPreview(TransformTool frmTransform)
        {
            _frmTransform = frmTransform;
            var moves = new System.Collections.Generic.List<Move>();

            foreach (var cell in _frmTransform.ToolpathCells)
            {
                var toolpathMoves = cell.Toolpath.Moves;
                foreach (var move in toolpathMoves)
                {
                    if (move is Cut || move is DrillHole)
                        moves.Add(move);
                }
            }
            _moves = moves.ToArray();
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            // The bounding box must cover every previewed copy, or the viewport would clip copies
            // that lie outside the original geometry.
            base.CalculateBoundingBox(e);
            var rframe = _frmTransform.RFrame;
            var type = _frmTransform.Type;
            switch (type)
            {
                case TransformType.Copy:
                    if (_frmTransform.IsCopyValid)
                    {
                        var xTransform = Transform.Translation(rframe.XDirection * _frmTransform.XSpacing);
                        var yTransform = Transform.Translation(rframe.YDirection * _frmTransform.YSpacing);
                        foreach (var move in _moves)
                        {
                            if (move is Cut || move is DrillHole)
                            {
                                var bbox = move.ComputeBoundingBox(false);
                                if (_frmTransform.IncludeOriginal)
                                    e.IncludeBoundingBox(bbox);
                                // BoundingBox is a value type, so each array slot holds its own
                                // copy. Row 0 is built first, one box per column, and each row
                                // after it shifts every stored box by one more Y step. With XCount
                                // 3 and YCount 2, that adds 2 boxes in row 0 and 3 in row 1, plus
                                // the original when IncludeOriginal is set.
                                var bboxes = new BoundingBox[_frmTransform.XCount];
                                bboxes[0] = bbox;
                                for (var x = 1; x < _frmTransform.XCount; x++)
                                {
                                    // The translation is applied on top of the previous column, so
                                    // column x ends up x steps from the original.
                                    bbox.Transform(xTransform);
                                    e.IncludeBoundingBox(bbox);
                                    bboxes[x] = bbox;
                                }
                                // Now the columns
                                for (var y = 1; y < _frmTransform.YCount; y++)
                                {
                                    for (var x = 0; x < _frmTransform.XCount; x++)
                                    {
                                        bboxes[x].Transform(yTransform);
                                        e.IncludeBoundingBox(bboxes[x]);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case TransformType.Rotate:
                    if (_frmTransform.IsRotateValid)
                    {
                        var transform = Transform.Rotation(_frmTransform.AngleDegrees * Math.PI / 180, rframe.ZDirection, rframe.Origin);
                        foreach (var move in _moves)
                        {
                            if (move is Cut || move is DrillHole)
                            {
                                var bbox = move.ComputeBoundingBox(false);
                                if (_frmTransform.IncludeOriginal)
                                    e.IncludeBoundingBox(bbox);
                                // The rotation builds on the previous one, so copy k sits at k
                                // times the angle. RotCount counts the original position too: with
                                // RotCount 4 and 90 degrees, the copies land at 90, 180 and 270
                                // degrees.
                                for (var rot = 1; rot < _frmTransform.RotCount; rot++)
                                {
                                    bbox.Transform(transform);
                                    e.IncludeBoundingBox(bbox);
                                }
                            }
                        }
                    }
                    break;
                case TransformType.Mirror:
                    // The frame's own planes stand in for the world planes. Any other value,
                    // including None, falls back to the custom plane.
                    var worldPlane = _frmTransform.MirrorPlane;
                    Plane plane;
                    switch (worldPlane)
                    {
                        case WorldPlane.XY:
                            plane = rframe.XYPlane;
                            break;
                        case WorldPlane.YZ:
                            plane = rframe.YZPlane;
                            break;
                        case WorldPlane.ZX:
                            plane = rframe.ZXPlane;
                            break;
                        default:
                            plane = _frmTransform.CustomMirrorPlane;
                            break;
                    }
                    if (_frmTransform.IsMirrorValid)
                    {
                        // The mirror plane is shown as a 6 by 6 patch centered on the plane
                        // origin. Its box is included here so the patch is not clipped.
                        var planeSurface = new PlaneSurface(plane, new Interval(-3, 3), new Interval(-3, 3));
                        e.IncludeBoundingBox(planeSurface.GetBoundingBox(false));

                        var transform = Transform.Mirror(plane);
                        foreach (var move in _moves)
                        {
                            if (move is Cut || move is DrillHole)
                            {
                                var bbox = move.ComputeBoundingBox(false);
                                if (_frmTransform.IncludeOriginal)
                                    e.IncludeBoundingBox(bbox);
                                bbox.Transform(transform);
                                e.IncludeBoundingBox(bbox);
                            }
                        }
                    }
                    break;
            }
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            base.PostDrawObjects(e);
            var rframe = _frmTransform.RFrame;
            var type = _frmTransform.Type;
            switch (type)
            {
                case TransformType.Copy:
                    if (_frmTransform.IsCopyValid)
                    {
                        var xTransform = Transform.Translation(rframe.XDirection * _frmTransform.XSpacing);
                        var yTransform = Transform.Translation(rframe.YDirection * _frmTransform.YSpacing);
                        foreach (var move in _moves)
                        {
                            // The toolpath curve is duplicated because Transform changes geometry
                            // in place, and the toolpath's own curve must stay untouched. A drill
                            // hole is previewed as a line from its first point to its stop point.
                            GeometryBase geometryBase = null;
                            if (move is Cut cut)
                                geometryBase = cut.GetToolpathCurve().Duplicate();
                            else if (move is DrillHole drillHole)
                                geometryBase = new LineCurve(drillHole.FirstPoint, drillHole.DrillStop);

                            if (geometryBase is { })
                            {
                                if (_frmTransform.IncludeOriginal)
                                    PipelineDrawingExtensions.DrawTransformPreview(e.Display, geometryBase);
                                var geometries = new GeometryBase[_frmTransform.XCount];
                                // The untransformed copy goes into slot 0 so that column 0 also
                                // gets the Y-shifted rows.
                                geometries[0] = geometryBase.Duplicate();
                                for (var x = 1; x < _frmTransform.XCount; x++)
                                {
                                    geometryBase.Transform(xTransform);
                                    PipelineDrawingExtensions.DrawTransformPreview(e.Display, geometryBase);
                                    // A duplicate is stored because geometryBase keeps moving
                                    // along X. Without it, every stored column would end up at the
                                    // last position.
                                    geometries[x] = geometryBase.Duplicate();
                                }
                                // Now the columns
                                for (var y = 1; y < _frmTransform.YCount; y++)
                                {
                                    for (var x = 0; x < geometries.Length; x++)
                                    {
                                        // Each stored copy moves one more Y step per row, so in
                                        // row y it sits y Y steps from its column position.
                                        geometries[x].Transform(yTransform);
                                        PipelineDrawingExtensions.DrawTransformPreview(e.Display, geometries[x]);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case TransformType.Rotate:
                    if (_frmTransform.IsRotateValid)
                    {
                        var transform = Transform.Rotation(_frmTransform.AngleDegrees * Math.PI / 180, rframe.ZDirection, rframe.Origin);
                        foreach (var move in _moves)
                        {
                            GeometryBase geometryBase = null;
                            if (move is Cut cut)
                                geometryBase = cut.GetToolpathCurve().Duplicate();
                            else if (move is DrillHole drillHole)
                                geometryBase = new LineCurve(drillHole.FirstPoint, drillHole.DrillStop);

                            if (geometryBase is { })
                            {
                                if (_frmTransform.IncludeOriginal)
                                    PipelineDrawingExtensions.DrawTransformPreview(e.Display, geometryBase);
                                for (var rot = 1; rot < _frmTransform.RotCount; rot++)
                                {
                                    geometryBase.Transform(transform);
                                    PipelineDrawingExtensions.DrawTransformPreview(e.Display, geometryBase);
                                }
                            }
                        }
                    }
                    break;
                case TransformType.Mirror:
                    var worldPlane = _frmTransform.MirrorPlane;
                    Plane plane;
                    switch (worldPlane)
                    {
                        case WorldPlane.XY:
                            plane = rframe.XYPlane;
                            break;
                        case WorldPlane.YZ:
                            plane = rframe.YZPlane;
                            break;
                        case WorldPlane.ZX:
                            plane = rframe.ZXPlane;
                            break;
                        default:
                            plane = _frmTransform.CustomMirrorPlane;
                            break;
                    }
                    if (_frmTransform.IsMirrorValid)
                    {
                        // The plane selection above matches CalculateBoundingBox, so the drawn
                        // patch and copies fall inside the computed box.
                        var transform = Transform.Mirror(plane);
                        var planeSurface = new PlaneSurface(plane, new Interval(-3, 3), new Interval(-3, 3));
                        PipelineDrawingExtensions.DrawTransformPreview(e.Display, planeSurface);

                        foreach (var move in _moves)
                        {
                            GeometryBase geometryBase = null;
                            if (move is Cut cut)
                                geometryBase = cut.GetToolpathCurve().Duplicate();
                            else if (move is DrillHole drillHole)
                                geometryBase = new LineCurve(drillHole.FirstPoint, drillHole.DrillStop);

                            if (geometryBase is { })
                            {
                                if (_frmTransform.IncludeOriginal)
                                    PipelineDrawingExtensions.DrawTransformPreview(e.Display, geometryBase);
                                geometryBase.Transform(transform);
                                PipelineDrawingExtensions.DrawTransformPreview(e.Display, geometryBase);
                            }
                        }
                    }
                    break;
            }
        }
    }

    protected void DisableForm()
    {
        // The dialog is minimized so the viewport is free for point picking. The redraw refreshes
        // the preview.
        IsFormEnabled = false;
        Window?.Minimize();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    protected void EnableForm()
    {
        IsFormEnabled = true;
        Window?.BringToFront();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    /// <summary>
    /// Each settings change can change whether the transform button should be enabled, so that
    /// property is re-announced before the redraw that updates the preview.
    /// </summary>
    protected void RefreshView()
    {
        OnPropertyChanged(nameof(IsTransformBtnEnabled));
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    internal TransformTool(ToolpathCell[] toolpathCells)
    {
        // CustomPlane starts as Plane.Unset, so a mirror with MirrorPlane None is invalid until a
        // plane is picked.
        FormEnabled = true;
        CustomPlane = Plane.Unset;
        // The cells must be set before the preview is built, because its constructor reads
        // ToolpathCells to gather the moves.
        ToolpathCells = toolpathCells;
        _transformPreview = new TransformPreview(this);
        _transformPreview.Enabled = true;
        Window = new TransformDialog(this);
        Window.Owner = RhinoEtoApp.MainWindow;
        // The dialog opens where it was last placed; ReleaseTool saves that location when the tool
        // is released.
        WidgetFactory.PlaceWindow(Window, RhinoTrimDocument.Instance.TransformFormLocation.ToPoint());
        Window.Show();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    internal ToolpathCell[] ToolpathCells
    {
        get => _toolpathCells;
        private set => _toolpathCells = value;
    }

    /// <summary>
    /// Turns off the preview before the cells are cleared and stores the window position for the
    /// next opening. The grid is told to release the cells held by the transform.
    /// </summary>
    internal void ReleaseTool()
    {
        _transformPreview.Enabled = false;
        ToolpathCells = null;
        RhinoTrimDocument.Instance.TransformFormLocation = new WindowLocation(Window.Location);
        RhinoTrimDocument.Toolpaths.ResetToolpathSet();
        RhinoDoc.ActiveDoc?.Views.Redraw();
        Window?.Unbind();
    }

    internal void CloseWindow()
    {
        Window?.Close();
    }

    /// <summary>
    /// True only while a dialog exists that is both visible and loaded.
    /// </summary>
    internal bool IsOpen => Window is { } && Window.Visible && Window.Loaded;

    internal void OnEscapePressed(object sender, EventArgs e)
    {
        Rhino.RhinoApp.WriteLine(Constants.StopCalculation);
        // Cancels the token passed to every toolpath.Cut call of the current run.
        _cancellationTokenSource.Cancel();
    }

    internal async void RunTransformAsync()
    {
        IsFormEnabled = false;
        bool exception = false;
        // The transforms run on duplicates, so the cells' toolpaths are not changed while the work
        // is in progress; the duplicates replace them only at the end.
        var toolpaths = new Toolpath[ToolpathCells.Length];
        for (var i = 0; i < toolpaths.Length; i++)
        {
            toolpaths[i] = ToolpathCells[i].Toolpath.Duplicate(true, false);
        }
        _cancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = _cancellationTokenSource.Token;

        // Register event to get Escape presses
        RhinoApp.EscapeKeyPressed += OnEscapePressed;
        RhinoApp.WriteLine(Constants.CalculatingPleaseWait);

        // Settings properties are read from the background task, so the dialog is disabled first
        // to keep them from changing during the run.
        await Task.Run(() =>
        {
            switch (Type)
            {
                case TransformType.Copy:
                    foreach (var toolpath in toolpaths)
                    {
                        // Each toolpath has its own try block, so one failure only sets the shared
                        // flag and the remaining toolpaths are still processed.
                        try
                        {
                            toolpath.Cut(cancellationToken, RFrame, XCount, YCount, XSpacing, YSpacing, IncludeOriginal);
                        }
                        catch (Exception)
                        {
                            exception = true;
                        }
                    }
                    break;
                case TransformType.Rotate:
                    foreach (var toolpath in toolpaths)
                    {
                        try
                        {
                            toolpath.Cut(cancellationToken, RFrame, RotCount, AngleDegrees, IncludeOriginal);
                        }
                        catch (Exception)
                        {
                            exception = true;
                        }
                    }
                    break;
                case TransformType.Mirror:
                    // Only None maps to the custom plane here, and an unset custom plane leaves
                    // plane as Unset. In that case no Cut call is made, and the duplicates go to
                    // ReplaceToolpaths as they were copied.
                    var plane = Plane.Unset;
                    switch (MirrorPlane)
                    {
                        case WorldPlane.XY:
                            plane = RFrame.XYPlane;
                            break;
                        case WorldPlane.YZ:
                            plane = RFrame.YZPlane;
                            break;
                        case WorldPlane.ZX:
                            plane = RFrame.ZXPlane;
                            break;
                        case WorldPlane.None:
                            plane = CustomMirrorPlane;
                            break;
                    }
                    if (plane != Plane.Unset)
                    {
                        foreach (var toolpath in toolpaths)
                        {
                            try
                            {
                                toolpath.Cut(cancellationToken, plane, IncludeOriginal, ReverseCutDirection, MirrorRFrame);
                            }
                            catch (Exception)
                            {
                                exception = true;
                            }
                        }
                    }
                    break;

            }
        });

        // Unregister the event
        RhinoApp.EscapeKeyPressed -= OnEscapePressed;

        // The error message is shown once per run, however many toolpaths failed, and
        // ReplaceToolpaths is still called with every duplicate.
        if (exception)
            Rhino.UI.Dialogs.ShowMessage(Constants.Exception, Constants.Error);

        RhinoTrimDocument.Toolpaths.ReplaceToolpaths(toolpaths);
        IsFormEnabled = true;
        // The dialog is enabled again before it closes, so any bound controls see the final state.
        CloseWindow();
    }

    internal bool IsFormEnabled
    {
        get => FormEnabled;
        private set
        {
            // Notifying only on a real change keeps bindings from looping when a control writes
            // back the same value.
            if (FormEnabled == value)
                return;
            FormEnabled = value;
            OnPropertyChanged(nameof(IsFormEnabled));
        }
    }

    internal TransformType Type
    {
        get => TransformKind;
        set
        {
            if (TransformKind == value)
                return;
            TransformKind = value;
            OnPropertyChanged(nameof(Type));
            RefreshView();
        }
    }

    internal bool Preview
    {
        // Reads as false when no preview conduit exists. The setter has no such check and needs
        // the conduit.
        get => _transformPreview?.Enabled ?? false;
        set
        {
            if (_transformPreview.Enabled == value)
                return;
            _transformPreview.Enabled = value;
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }
    }

    internal Guid RFrameId
    {
        get => RhinoFrameId;
        set
        {
            if (RhinoFrameId != value)
            {
                RhinoFrameId = value;
                // A custom plane picked in the previous frame's XY plane is cleared. With
                // MirrorPlane None, the mirror stays invalid until a new plane is picked.
                CustomMirrorPlane = Plane.Unset;
                OnPropertyChanged(nameof(RFrameId));
                RefreshView();
            }
        }
    }

    /// <summary>
    /// Looked up on every access, so it follows frame edits; an unknown id, including the default
    /// empty Guid, gives the world frame.
    /// </summary>
    internal RFrame RFrame => RhinoTrimDocument.RFrames.FindFrame(RhinoFrameId) ?? RFrame.World;

    internal bool IncludeOriginal
    {
        get => OriginalIncluded;
        set
        {
            if (OriginalIncluded == value)
                return;
            OriginalIncluded = value;
            OnPropertyChanged(nameof(IncludeOriginal));
            RefreshView();
        }
    }

    internal bool IsCopyValid
    {
        get
        {
            // At least one direction needs more than one copy, and both counts must be positive. A
            // spacing is required only in a direction that has more than one copy. For example, 3
            // by 1 with XSpacing 0 is invalid, while 3 by 1 with XSpacing 5 and YSpacing 0 is
            // valid.
            if (XCopies <= 1 && YCopies <= 1)
                return false;
            if (XCount <= 0 || YCount <= 0)
                return false;
            if (XCopies > 1 && !(Math.Abs(XStep) > 0))
                return false;
            return YCopies <= 1 || Math.Abs(YStep) > 0;
        }
    }

    /// <summary>
    /// A non-zero angle and at least two positions, the original included, are needed for any
    /// rotated copy.
    /// </summary>
    internal bool IsRotateValid => Math.Abs(RotateAngle) > 0 && RotationCount > 1;

    internal bool IsMirrorValid
    {
        get
        {
            // Any of the frame's own planes is always usable; None depends on a picked custom
            // plane.
            if (MirrorPlane != WorldPlane.None)
                return true;

            return CustomPlane != Plane.Unset;
        }
    }

    internal bool IsTransformBtnEnabled
    {
        get
        {
            switch (TransformKind)
            {
                case TransformType.Copy:
                    return IsCopyValid;
                case TransformType.Rotate:
                    return IsRotateValid;
                case TransformType.Mirror:
                    return IsMirrorValid;
            }
            // Reached only for a transform kind none of the cases handle.
            return false;
        }
    }

    internal int XCount
    {
        get => XCopies;
        set
        {
            if (XCopies == value)
                return;
            XCopies = value;
            OnPropertyChanged(nameof(XCount));
            RefreshView();
        }
    }

    internal int YCount
    {
        get => YCopies;
        set
        {
            if (YCopies == value)
                return;
            YCopies = value;
            OnPropertyChanged(nameof(YCount));
            RefreshView();
        }
    }

    internal double XSpacing
    {
        get => XStep;
        set
        {
            if (XStep == value)
                return;
            XStep = value;
            OnPropertyChanged(nameof(XSpacing));
            RefreshView();
        }
    }

    internal double YSpacing
    {
        get => YStep;
        set
        {
            if (YStep == value)
                return;
            YStep = value;
            OnPropertyChanged(nameof(YSpacing));
            RefreshView();
        }
    }

    internal void PickSpacing()
    {
        DisableForm();
        _transformPreview.Enabled = false;
        RhinoDoc.ActiveDoc?.Views.Redraw();
        // The first point sets the origin; the second is constrained to a plane parallel to the
        // frame's XY plane through the first point, with a rubber-band line drawn to it.
        var get = new GetPoint();
        get.SetCommandPrompt(Constants.SpecifyXSpacingPrompt);

        if (get.Get() == GetResult.Point)
        {
            var point = get.Point();
            // The frame is duplicated so that moving its origin does not change the frame stored
            // in the document.
            var frame = RFrame.Duplicate();
            frame.Origin = point;
            get.Constrain(frame.XYPlane, false);
            get.SetBasePoint(point, false);
            get.DynamicDraw += (sender, e) => PipelineDrawingExtensions.DrawWireframe(e.Display, new LineCurve(point, e.CurrentPoint), System.Drawing.Color.Black);
            get.SetCommandPrompt(Constants.SpecifyYSpacingPrompt);
            if (get.Get() == GetResult.Point)
            {
                var pt = get.Point();
                // Picks closer than 1e-7 are ignored, as is a cancelled pick, and both leave the
                // spacing unchanged.
                if (point.DistanceTo(pt) > 1e-7)
                {
                    var vector = pt - point;
                    // The pick vector is projected onto the frame axes with a dot product. With
                    // axes along world X and Y, picking (0,0,0) then (10,5,0) gives XSpacing 10
                    // and YSpacing 5.
                    XSpacing = vector * RFrame.XDirection;
                    YSpacing = vector * RFrame.YDirection;
                }
            }
        }
        // The preview is turned back on only after both picks, so it does not draw over the rubber
        // band.
        _transformPreview.Enabled = true;
        EnableForm();
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    internal double AngleDegrees
    {
        get => RotateAngle;
        set
        {
            if (RotateAngle == value)
                return;
            RotateAngle = value;
            OnPropertyChanged(nameof(AngleDegrees));
            RefreshView();
        }
    }

    internal int RotCount
    {
        get => RotationCount;
        set
        {
            if (RotationCount == value)
                return;
            RotationCount = value;
            OnPropertyChanged(nameof(RotCount));
            RefreshView();
        }
    }

    internal WorldPlane MirrorPlane
    {
        get => MirrorWorldPlane;
        set
        {
            if (MirrorWorldPlane == value)
                return;
            MirrorWorldPlane = value;
            OnPropertyChanged(nameof(MirrorPlane));
            RefreshView();
        }
    }

    internal Plane CustomMirrorPlane
    {
        get => CustomPlane;
        set
        {
            if (CustomPlane != value)
            {
                CustomPlane = value;
                OnPropertyChanged(nameof(CustomMirrorPlane));
                RefreshView();
            }
        }
    }

    internal bool ReverseCutDirection
    {
        get => CutReversed;
        set
        {
            if (CutReversed == value)
                return;
            CutReversed = value;
            OnPropertyChanged(nameof(ReverseCutDirection));
            RefreshView();
        }
    }

    internal bool MirrorRFrame
    {
        get => MirrorFrame;
        set
        {
            if (MirrorFrame == value)
                return;
            MirrorFrame = value;
            OnPropertyChanged(nameof(MirrorRFrame));
            RefreshView();
        }
    }

    internal void PickMirrorPlane()
    {
        DisableForm();
        _transformPreview.Enabled = false;

        RhinoDoc.ActiveDoc?.Views.Redraw();

        // Both picks are constrained to the frame's XY plane; the constraint set before the first
        // pick still holds for the second.
        var plane = RFrame.XYPlane;
        var gp1 = new GetPoint();
        gp1.SetCommandPrompt(Constants.SpecifyTransformReferencePlane);
        gp1.Constrain(plane, false);
        if (gp1.Get() == GetResult.Point)
        {
            var p1 = gp1.Point();

            gp1.SetBasePoint(p1, false);
            gp1.DynamicDraw += (sender, e) => PipelineDrawingExtensions.DrawWireframe(e.Display, new LineCurve(p1, e.CurrentPoint), System.Drawing.Color.Black);
            gp1.SetCommandPrompt(Constants.SpecifyTransformAngleReferencePlane);

            if (gp1.Get() == GetResult.Point)
            {
                var p2 = gp1.Point();
                if (p1.DistanceTo(p2) > 1e-7)
                {
                    // The normal is the picked line crossed with the XY normal, so the mirror
                    // plane contains the line and stands perpendicular to the XY plane. For points
                    // (0,0,0) and (1,0,0) with normal (0,0,1), the normal is (0,-1,0), which
                    // mirrors across the line in the Y direction.
                    var v = Vector3d.CrossProduct(p2 - p1, plane.Normal);
                    // The custom plane is set before MirrorPlane becomes None, so IsMirrorValid is
                    // already true when that change refreshes the button.
                    CustomMirrorPlane = new Plane(p1, v);
                    MirrorPlane = WorldPlane.None;
                }
            }
        }
        _transformPreview.Enabled = true;

        EnableForm();

        RhinoDoc.ActiveDoc?.Views.Redraw();
    }
}
