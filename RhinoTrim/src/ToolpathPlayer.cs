/*
 * Plays back a toolpath inside Rhino. It flattens the toolpath's moves into one run of step
 * indices, walks that run forward and backward, animates the tool along segments at feed rates
 * scaled by a speed factor, and stops where a precomputed clash span begins. The fields moveNo,
 * moveStep, currentMove and currentIndex change together. The public navigation calls end by
 * rebuilding CurrentPoint through SetCurrentPoint or SetCurrentPointInStep, which also places the
 * nested MachineVisual so the tool, machine axes and fixture follow the playhead. Collisions
 * starts empty, so DetectCollisions must run before clash stops or highlights appear. Display and
 * stop behaviour come from static flags shared by every player instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;
using RhinoTrim.Models;
using System.Drawing;

/// <summary>
/// Each move point is one step index, except the last point of every move but the final one: that
/// point is skipped, and the next move's first point is used as its end instead. For example, moves
/// of 3 and 4 points give indices 0-1 for the first move and 2-5 for the second.
/// </summary>
class ToolpathPlayer
{
    /// <summary>
    /// Highest valid step index, the sum of Count - 1 over all moves. Because the final move
    /// contributes Count steps, the range 0..LastIndex covers every step once.
    /// </summary>
    internal int LastIndex { get; private set; }
    /// <summary>
    /// MoveForward and Advance read this before rebuilding it, so its Index and PointParam mark
    /// where the stretch checked for clashes begins.
    /// </summary>
    internal ToolPathPoint CurrentPoint { get; private set; }
    /// <summary>
    /// Tool, machine and fixture geometry placed at CurrentPoint. It is built once in the
    /// constructor from Tool and Machine.
    /// </summary>
    private MachineVisual DrawGeometry { get; set; }

    /// <summary>
    /// These are static, so every player shares them. A Show flag picks whether a group is drawn
    /// and a Shaded flag picks meshes over wireframes. ComputeBounds also honours the Show flags
    /// through MachineVisual.GetBounds.
    /// </summary>
    internal static bool ShowTool = true;
    internal static bool ShadedTool = true;
    internal static bool ShowMachine = true;
    internal static bool ShadedMachine = true;
    internal static bool ShowFixture = true;
    internal static bool ShadedFixture = true;
    /// <summary>
    /// Through IsCollisionHidden these suppress clash stops of the matching kinds. Shank and holder
    /// colouring also checks its flag, but machine axes and the table are coloured from InCollision
    /// alone, so MachineCollisionsHidden only affects stops.
    /// </summary>
    internal static bool ShankCollisionsHidden = false;
    internal static bool HolderCollisionsHidden = false;
    internal static bool MachineCollisionsHidden = false;

    /// <summary>
    /// Passed straight to the move drawing calls in Draw.
    /// </summary>
    internal static bool DrawHighlighted = false;
    internal static bool DrawWithCollisions = false;
    /// <summary>
    /// When set, MoveForward reports a stop on landing in a Reconfigure move, and Advance halts as
    /// soon as it enters one.
    /// </summary>
    internal static bool StopAtReconfigure = true;
    /// <summary>
    /// Gates only the stop-at-clash scans in MoveForward and Advance. ActiveCollisions on
    /// CurrentPoint is filled either way.
    /// </summary>
    internal static bool CollisionCheckEnabled = true;

    public List<GeometryBase> Geometries = new List<GeometryBase>();
    /// <summary>
    /// Kept sorted by StartSegment through DetectCollisions. The early break in MoveForward, Advance and
    /// CollisionsAt depends on that order.
    /// </summary>
    public List<ClashSpan> Collisions = new List<ClashSpan>();

    /// <summary>
    /// Needs at least one move, since Moves[0] is read directly. LastIndex sums Count - 1 per move:
    /// counts 3, 2 and 4 give 2 + 1 + 3 = 6, matching steps 0-1, 2 and 3-6.
    /// </summary>
    internal ToolpathPlayer(RhinoTrim.Models.Toolpath toolpath)
    {
        Moves = toolpath.Moves;
        speeds = toolpath.SpeedProfile;
        Tool = RhinoTrimDocument.Tools.FindTool(toolpath.StartId);
        Machine = RhinoTrimDocument.Machines.FindMachine(toolpath.ToolId);

        // Must exist before SetCurrentPoint below, which places it.
        DrawGeometry = new MachineVisual(Tool, Machine);

        int totalsteps = 0;
        foreach (var item in Moves) { totalsteps += (item.Count - 1); }

        currentMove = Moves[0];
        moveNo = 0;
        moveStep = 0;
        LastIndex = totalsteps;
        currentIndex = 0;
        SetCurrentPoint();

        // No clash stops or highlights occur until DetectCollisions fills this.
        Collisions = new List<ClashSpan>();
    }

    /// <summary>
    /// One step with clash and reconfigure checks. True means playback should stop: the end was
    /// already reached, a clash start was hit, or a Reconfigure move was entered.
    /// </summary>
    internal bool TryStepForward()
    {
        return MoveForward(true);
    }

    /// <summary>
    /// MoveBackward does no clash scan and returns false whether or not it moved.
    /// </summary>
    internal bool TryStepBack()
    {
        return MoveBackward(true);
    }

    /// <summary>
    /// Clamps index into 0..LastIndex, so SeekTo(-3) lands on step 0 and SeekTo(LastIndex + 10) on
    /// the last step. It then walks one step at a time with setPoint false, so no clash or
    /// reconfigure stop interrupts the walk, and the visual is placed once at the end. Cost grows
    /// with the distance travelled.
    /// </summary>
    internal void SeekTo(int index)
    {
        if (index < 0) { index = 0; }
        if (index > LastIndex) { index = LastIndex; }
        while (currentIndex != index)
        {
            if (currentIndex < index) { MoveForward(false); }
            else if (currentIndex > index) { MoveBackward(false); }
        }
        SetCurrentPoint();
    }

    /// <summary>
    /// Same walk as SeekTo, but the playhead ends at an arbitrary point within the step. The third
    /// argument becomes PointParam and is the step parameter given to CollisionsAt.
    /// </summary>
    internal void SeekWithPoint(int index, Point3d point, double rotation)
    {
        if (index < 0) { index = 0; }
        if (index > LastIndex) { index = LastIndex; }
        while (currentIndex != index)
        {
            if (currentIndex < index) { MoveForward(false); }
            else if (currentIndex > index) { MoveBackward(false); }
        }
        SetCurrentPointInStep(point, rotation);
    }

    /// <summary>
    /// Rewinds to the first step without touching Collisions or LastIndex.
    /// </summary>
    internal void Reset()
    {
        currentMove = Moves[0];
        moveNo = 0;
        moveStep = 0;
        currentIndex = 0;
        SetCurrentPoint();
    }

    /// <summary>
    /// Includes every move from the first through the current one in full, not only the part drawn
    /// so far, plus the placed visual, whose extent depends on the Show flags.
    /// </summary>
    internal BoundingBox ComputeBounds()
    {
        var boundingBox = BoundingBox.Empty;
        for (int i = 0; i <= moveNo; i++)
        {
            var moveboundingbox = Moves[i].ComputeBoundingBox(false);
            boundingBox.Union(moveboundingbox);
        }
        boundingBox.Union(DrawGeometry.GetBounds());
        return boundingBox;
    }

    /// <summary>
    /// Expects CurrentPoint to match moveNo and moveStep, since the current move is cut off at
    /// PointParam on step moveStep. The machine is drawn last, in the reconfigure colour for
    /// head-head axes while inside a Reconfigure move.
    /// </summary>
    internal void Draw(DisplayPipeline pipeline)
    {
        // Draw all the moves from move 0 to the current move, with step at the current step
        // Move 3 is the current move, so we draw move 0, 1, 2. 
        for (int i = 0; i < moveNo; i++) { Moves[i].DrawAxes(pipeline, DrawHighlighted, DrawWithCollisions); }  // Draw the previous moves

        // Draw current move
        currentMove.DrawAxesUpTo(pipeline, moveStep, CurrentPoint.PointParam, DrawHighlighted, DrawWithCollisions);

        // Draw current tool and machine position
        DrawGeometry.Draw(pipeline, CurrentPoint.InReconfigure);
    }

    // Moving
    private int moveNo; // Index of move that is being displayed - initializes at 0
    private int moveStep; // Index of Movepoint being display - initializes at 0
    /// <summary>
    /// Flattened step index for moveNo and moveStep. Every navigation method changes it together
    /// with them.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Holds Moves[moveNo] and is refreshed wherever moveNo changes.
    /// </summary>
    private RhinoTrim.Models.Move currentMove;
    internal RhinoTrim.Models.Move[] Moves { get; private set; }
    internal RhinoTrim.Models.Tool Tool { get; private set; }
    internal RhinoTrim.Models.Machine Machine { get; private set; }
    /// <summary>
    /// Feed rates and the rapid flag read by FeedTime and FeedRate.
    /// </summary>
    private Speeds speeds { get; set; }
    /// <summary>
    /// Places the playhead exactly on the point of the current step. For an arc step, the next
    /// point is the arc's end and PointParam is the start of the arc curve's domain.
    /// </summary>
    private void SetCurrentPoint()
    {
        Point3d nextpoint = Point3d.Unset;
        double paramTo = 0.0;
        RhinoTrim.Models.MovePoint movepoint = currentMove[moveStep];

        if (movepoint.IsArcMove)
        {
            var crvDomain = (new ArcCurve(movepoint.Arc)).Domain;
            paramTo = crvDomain[0];
            nextpoint = movepoint.Arc.EndPoint;
        }
        else
        {
            // For a line step, the next point is the following point in the final move, or
            // Point3d.Unset after its last point, in which case PointParam stays 0. In other moves
            // the last step leads to the next move's first point.
            if (moveNo == Moves.Length - 1)
            {
                if (moveStep < currentMove.Count - 1) { nextpoint = currentMove.Points[moveStep + 1].Point; }
            }
            else if (moveStep < currentMove.Count - 2) { nextpoint = currentMove.Points[moveStep + 1].Point; }
            else { nextpoint = Moves[moveNo + 1].FirstPoint; }

            if (nextpoint != Point3d.Unset)
            {
                var crvDomain = (new LineCurve(movepoint.Point, nextpoint)).Domain;
                paramTo = crvDomain[0];
            }
        }

        // With double.MinValue as the step parameter, spans that run through or end on this step
        // are active. A span starting on this step counts only if its start parameter is
        // double.MinValue.
        CurrentPoint = new ToolPathPoint
        {
            Index = currentIndex,
            MovePoint = movepoint,
            Point = movepoint.Point,
            NextPoint = nextpoint,
            IsPointAtMovePoint = true,

            PointParam = paramTo,
            ToolAxis = movepoint.ToolAxis,
            OrientationAxis = movepoint.OrientationAxis,
            MachineSolution = movepoint.Solution,
            InReconfigure = currentMove is RhinoTrim.Models.Reconfigure,
            ActiveCollisions = CollisionsAt(currentIndex, double.MinValue)
        };
        // Placing the visual also refreshes its collision flags from ActiveCollisions.
        DrawGeometry.Place(CurrentPoint);
    }
    /// <summary>
    /// Places the playhead partway along the current step, at point with parameter param. The next
    /// point follows the line rules of SetCurrentPoint even for arc steps.
    /// </summary>
    private void SetCurrentPointInStep(Point3d point, double param)
    {
        Point3d nextpoint = Point3d.Unset;

        if (moveNo < Moves.Length - 1)
        {
            if (moveStep < currentMove.Count - 2) { nextpoint = currentMove.Points[moveStep + 1].Point; }
            else { nextpoint = Moves[moveNo + 1].FirstPoint; }
        }
        else
        {
            if (moveStep < currentMove.Count - 1) { nextpoint = currentMove.Points[moveStep + 1].Point; }
            else { nextpoint = Point3d.Unset; }
        }

        RhinoTrim.Models.MovePoint movepoint = currentMove[moveStep];
        // Shift is applied to the result of Duplicate rather than to movepoint.Solution itself.
        // The offset is point minus the step's point: a step at (0,0,0) drawn at (2,1,0) shifts by
        // (2,1,0).
        RhinoTrim.Models.MachineSolution solution = movepoint.Solution?.Duplicate();
        if (solution != null)
        {
            solution.Shift(point - movepoint.Point);
        }

        // Collisions are looked up with the real in-step parameter, so a span starting on this
        // step counts once param reaches its StartParameter.
        CurrentPoint = new ToolPathPoint
        {
            Index = currentIndex,
            MovePoint = movepoint,
            Point = point,
            NextPoint = nextpoint,
            PointParam = param,
            IsPointAtMovePoint = false,

            ToolAxis = movepoint.ToolAxis,
            OrientationAxis = movepoint.OrientationAxis,
            MachineSolution = solution,
            InReconfigure = currentMove is RhinoTrim.Models.Reconfigure,
            ActiveCollisions = CollisionsAt(currentIndex, param)
        };
        DrawGeometry.Place(CurrentPoint);
    }
    /// <summary>
    /// Steps back one index. At the start of a move it goes to the previous move's Count - 2, since
    /// that move's last point is not its own step. At step 0 of move 0 nothing changes.
    /// </summary>
    private bool MoveBackward(bool setPoint)
    {
        if (moveStep > 0) { moveStep--; }
        else
        {
            if (moveNo == 0) { return false; }

            moveNo -= 1;
            currentMove = Moves[moveNo];
            moveStep = currentMove.Count - 1 - 1;
        }
        currentIndex--;
        if (setPoint) { SetCurrentPoint(); }
        return false;
    }
    /// <summary>
    /// Steps forward one index and returns true when playback should stop. On the final move it
    /// stops at the last point and returns true without moving. On other moves it enters the next
    /// move once moveStep would reach Count - 1. With setPoint false only the indices change, and
    /// the caller must rebuild CurrentPoint.
    /// </summary>
    private bool MoveForward(bool setPoint)
    {
        if (moveNo == Moves.Length - 1)
        {
            if (moveStep + 1 < currentMove.Count) { moveStep++; }
            else { return true; }
        }
        else
        {
            if (moveStep + 1 < currentMove.Count - 1) { moveStep++; }
            else
            {
                moveNo += 1;
                moveStep = 0;
                currentMove = Moves[moveNo];
            }
        }
        currentIndex++;

        // The scan runs before SetCurrentPoint, so CurrentPoint still describes the old position.
        // The stretch travelled runs from the old index and parameter to the new index at
        // parameter 0.
        if (setPoint && CollisionCheckEnabled)
        {
            foreach (ClashSpan collision in Collisions)
            {
                // The list is sorted by StartSegment, so no later entry can start at or before the new
                // index.
                if ((collision.StartSegment > currentIndex)) { break; }

                // A span qualifies when its start lies after the old position and no later than
                // the start of the new step, and its kind is not hidden. Moving from step 4 with
                // PointParam 0 to step 5, a span starting at step 4 param 0.6 or at step 5 param 0
                // stops playback. One starting at step 4 param 0 does not, being under the old
                // position.
                if (collision.StartSegment >= CurrentPoint.Index && (collision.StartSegment > CurrentPoint.Index || collision.StartParameter > CurrentPoint.PointParam) && ((collision.StartSegment < currentIndex || (collision.StartSegment == currentIndex && collision.StartParameter <= 0.0D))) && !IsCollisionHidden(collision.Kind))
                {
                    // Rewinds the indices to the span's start step with the same previous-move
                    // rule as MoveBackward, then puts the playhead on the span's start point
                    // rather than on a move point.
                    while (currentIndex != collision.StartSegment)
                    {
                        if (moveStep == 0)
                        {
                            moveNo = moveNo - 1;
                            currentMove = Moves[moveNo];
                            moveStep = currentMove.Count - 1 - 1;
                        }
                        else
                        {
                            moveStep--;
                        }
                        currentIndex--;
                    }
                    SetCurrentPointInStep(collision.StartPoint, collision.StartParameter);
                    return true;
                }
            }
        }

        if (setPoint) { SetCurrentPoint(); }
        // Any step of a Reconfigure move reports a stop, not only its first step.
        if (setPoint && StopAtReconfigure) { return currentMove is RhinoTrim.Models.Reconfigure; }
        return false;
    }

    /// <summary>
    /// Moves the playhead by a time budget param at speed times the step's feed rate, crossing as
    /// many steps as the budget covers. It returns true at the end of the final move, on entering a
    /// Reconfigure move with StopAtReconfigure, or at a clash start. movepoint, point and
    /// currentPointIsNow track the working position while the indices advance, and CurrentPoint is
    /// rebuilt only at the end.
    /// </summary>
    internal bool Advance(double param, double speed)
    {
        bool doTransfer = false;
        MovePoint movepoint = CurrentPoint.MovePoint;
        Point3d point = CurrentPoint.Point;
        bool currentPointIsNow = CurrentPoint.IsPointAtMovePoint;

        // A nonzero dwell comes only from a Dwell entry of a DrillHole move, whose rate is 0.
        double feedrate = speed * FeedTime(out double dwell);

        // The dwell case advances exactly one step with MoveForward's boundary rules but no clash
        // or reconfigure check, then blocks the calling thread instead of travelling.
        if (dwell > 0.0)
        {
            {
                bool retVal;
                if (moveNo == Moves.Length - 1) // Current Move is final move
                {
                    if (moveStep + 1 >= currentMove.Count)
                    {
                        retVal = true;
                    }
                    else
                    {
                        moveStep++;
                        currentIndex++;
                        SetCurrentPoint();
                        retVal = false;
                    }
                }
                else
                {
                    if (moveStep + 1 >= currentMove.Count - 1)
                    {
                        moveNo++;
                        moveStep = 0;
                        currentMove = Moves[moveNo];
                        currentIndex++;
                        SetCurrentPoint();
                    }
                    else
                    {
                        moveStep++;
                        currentIndex++;
                        SetCurrentPoint();
                    }
                    retVal = false;
                }
                // Thread.Sleep takes milliseconds, so dwell is multiplied by 1000 and divided by
                // speed: dwell 0.5 at speed 2 sleeps 250. This runs even when the end was already
                // reached.
                Thread.Sleep((int)Math.Floor(dwell * 1000 * (1.0 / speed)));
                return retVal;
            }
        }
        double newparam = double.MinValue;
        double remainingLength = param;
        MovePoint nextmovepoint;
        // Each pass finds the next point and measures what is left of the current segment. It then
        // either consumes the whole segment and moves on, or stops inside it.
        while (true)
        {
            if (moveNo == Moves.Length - 1)
            {
                if (moveStep + 1 >= currentMove.Count)
                {
                    // No next point exists after the final move's last point, so the position
                    // stays and newparam remains double.MinValue.
                    nextmovepoint = null;
                    break;
                }
                else
                {
                    nextmovepoint = currentMove.Points[moveStep + 1];
                }
            }
            else
            {
                if (moveStep + 1 >= currentMove.Count - 1)
                {
                    nextmovepoint = Moves[moveNo + 1].Points[0];
                }
                else
                {
                    nextmovepoint = currentMove.Points[moveStep + 1];
                }
            }

            double currentSegmentLength;
            // On an arc, the remaining length is the whole arc when standing on its start.
            // Otherwise it is the arc trimmed from the closest parameter of point to the end of
            // its angle domain.
            if (movepoint.IsArcMove)
            {
                if (currentPointIsNow)
                {
                    currentSegmentLength = movepoint.Arc.Length;
                }
                else
                {
                    var arc = movepoint.Arc;
                    double startparam = arc.ClosestParameter(point);
                    // If Trim fails, a message from the string table is written and the length is
                    // still read from arc.
                    if (!arc.Trim(new Interval(startparam, arc.AngleDomain[1]))) { RhinoApp.WriteLine(StringTable.Get(28169)); }
                    currentSegmentLength = arc.Length;
                }
            }
            else
            {
                Vector3d directionvector = nextmovepoint.Point - point;
                currentSegmentLength = directionvector.Length;
            }
            // Segment length divided by feedrate / 60000 gives the time the segment needs, in the
            // unit of param. Feedrate 6000 gives 0.1 length per unit, so a segment of length 5
            // needs 50 units; with a budget of 80 it is consumed and 30 remain.
            double remainingLengthWithStepSpeed = currentSegmentLength / (feedrate / 60000.0);  // remaining time on segment
            if (remainingLengthWithStepSpeed <= remainingLength)
            {
                // The whole segment fits, so the working position jumps to the next point, which
                // lies exactly on a move point.
                movepoint = nextmovepoint;
                point = nextmovepoint.Point;
                currentPointIsNow = true;
                remainingLength -= remainingLengthWithStepSpeed;

                // Go to next Movepoint
                if (moveNo == Moves.Length - 1)     // Current Move is final move
                {
                    if (moveStep + 1 >= currentMove.Count) { break; }
                    else
                    {
                        moveStep++;
                        currentIndex++;
                    }
                }
                else
                {
                    // Leaving a non-final move at its last step enters the next move at step 0.
                    // Entering a Reconfigure move with StopAtReconfigure ends the loop there and
                    // flags the stop.
                    if (moveStep + 1 >= currentMove.Count - 1)
                    {
                        moveStep = 0;
                        moveNo++;
                        currentMove = Moves[moveNo];
                        currentIndex++;
                        if ((currentMove is RhinoTrim.Models.Reconfigure) && StopAtReconfigure) { doTransfer = true; break; }
                    }
                    else
                    {
                        moveStep++;
                        currentIndex++;
                    }
                }

                // An exactly spent budget stops on the move point instead of starting a
                // zero-length partial step.
                if (remainingLength == 0.0) { break; }

                // The rate is taken again for the step just entered, since move kinds and drill
                // entries change it. FeedRate mirrors FeedTime without the dwell output, so the
                // two must stay in step.
                feedrate = speed * FeedRate(); // For this next step, so we can go on
            }
            else
            {
                // Last step
                double dist = (feedrate / 60000.0) * remainingLength;
                // The budget ends inside the segment. dist is how far the remaining time carries:
                // rate 0.1 with 30 units left gives 3. On an arc, dist is measured along the arc,
                // adding the length already covered when starting mid-arc. On a line, the point
                // moves dist along the start tangent. newparam is the closest-point parameter of
                // the new point on that curve.
                if (movepoint.IsArcMove)
                {
                    ArcCurve arc = new ArcCurve(movepoint.Arc);
                    if (currentPointIsNow)
                    {
                        point = arc.PointAtLength(dist);
                        arc.ClosestPoint(point, out newparam);
                    }
                    else
                    {
                        arc.ClosestPoint(point, out double currentparam);
                        double currentlength = arc.GetLength(new Interval(arc.Domain[0], currentparam));
                        point = arc.PointAtLength(currentlength + dist);
                        arc.ClosestPoint(point, out newparam);
                    }
                }
                else
                {
                    LineCurve line = new LineCurve(movepoint.Point, nextmovepoint.Point);
                    point += dist * line.TangentAtStart;
                    line.ClosestPoint(point, out newparam);
                }
                currentPointIsNow = false;
                break;
            }
        }
        
        // Same scan as in MoveForward, with CurrentPoint still holding the position from before
        // this call and newparam as the arrival parameter. When the loop ended on a move point,
        // newparam is double.MinValue, so on the arrival step only spans with that start parameter
        // qualify.
        if (CollisionCheckEnabled)
        {
            foreach (ClashSpan collision in Collisions)
            {
                if ((collision.StartSegment > currentIndex)) { break; }

                if (collision.StartSegment >= CurrentPoint.Index && (collision.StartSegment > CurrentPoint.Index || collision.StartParameter > CurrentPoint.PointParam) && ((collision.StartSegment < currentIndex || (collision.StartSegment == currentIndex && collision.StartParameter <= newparam))) && !IsCollisionHidden(collision.Kind))
                {
                    while (currentIndex != collision.StartSegment)
                    {
                        if (moveStep == 0)
                        {
                            moveNo = moveNo - 1;
                            currentMove = Moves[moveNo];
                            moveStep = currentMove.Count - 1 - 1;
                        }
                        else
                        {
                            moveStep--;
                        }
                        currentIndex--;
                    }
                    SetCurrentPointInStep(collision.StartPoint, collision.StartParameter);
                    return true;
                }
            }
        }

        // Landing on a move point uses the exact step placement; otherwise the partial position
        // and its parameter are kept.
        if (currentPointIsNow)
        {
            SetCurrentPoint();
        }
        else
        {
            SetCurrentPointInStep(point, newparam);
        }
        // && binds tighter than ||, so this is true on a flagged reconfigure stop or when the
        // final move's last point is reached.
        return doTransfer || moveNo == Moves.Length - 1 && moveStep == currentMove.Count - 1;
    }

    /// <summary>
    /// Builds a point for a step index without moving the playhead, since the loop locals shadow
    /// the navigation fields. It scans from the start on every call and returns ToolPathPoint.Unset
    /// for an index outside 0..LastIndex. NextPoint, PointParam and ActiveCollisions are not set
    /// here.
    /// </summary>
    internal ToolPathPoint GetPointAt(int index)
    {
        int stepIndex = 0;
        for (int moveNo = 0; moveNo < Moves.Length; moveNo++)
        {
            RhinoTrim.Models.Move currentMove = Moves[moveNo];
            for (int moveStep = 0; moveStep < (moveNo == Moves.Length - 1 ? currentMove.Count : currentMove.Count - 1); moveStep++)
            {
                RhinoTrim.Models.MovePoint movepoint = currentMove[moveStep];
                if (stepIndex == index)
                {
                    return new ToolPathPoint
                    {
                        Index = index,
                        MovePoint = currentMove.Points[moveStep],
                        Point = movepoint.Point,
                        IsPointAtMovePoint = true,
                        ToolAxis = movepoint.ToolAxis,
                        OrientationAxis = movepoint.OrientationAxis,
                        MachineSolution = movepoint.Solution,
                        InReconfigure = currentMove is RhinoTrim.Models.Reconfigure
                    };
                }
                stepIndex++;
            }
        }
        return ToolPathPoint.Unset;
    }

    /// <summary>
    /// Returns the feed rate for the current move and step, and reports through dwellTime a value
    /// that is zero except for a Dwell entry of a DrillHole move. Transfers, retracts and rapid
    /// drill entries use 1000 when RapidTransfer is set, otherwise TransferRate. Move kinds not
    /// listed use CuttingRate.
    /// </summary>
    private double FeedTime(out double dwellTime)
    {
        double dwell = 0.0;
        {
            if (currentMove is RhinoTrim.Models.Cut)
            {
                dwellTime = dwell;
                return speeds.CuttingRate;
            }
            else if ((currentMove is RhinoTrim.Models.LeadIn) || (currentMove is RhinoTrim.Models.LeadOut))
            {
                dwellTime = dwell;
                return speeds.LeadsRate;
            }
            else if ((currentMove is RhinoTrim.Models.Transfer) || (currentMove is RhinoTrim.Models.Retract))
            {
                dwellTime = dwell;
                if (speeds.RapidTransfer)
                {
                    return 1000.0;
                }
                else
                {
                    return speeds.TransferRate;
                }
            }
            else if (currentMove is RhinoTrim.Models.Approach)
            {
                dwellTime = dwell;
                var move = currentMove as RhinoTrim.Models.Approach;

                // With plunging, only step Count - 2, the last step of a non-final approach, uses
                // PlungingRate. Earlier steps run at the transfer rate.
                if (move.PlungeEnabled)
                {
                    if (moveStep == move.Count - 1 - 1) { return speeds.PlungingRate; }
                    if (speeds.RapidTransfer)
                    {
                        return 1000.0;
                    }
                    else
                    {
                        return speeds.TransferRate;
                    }
                }
                else
                {
                    if (speeds.RapidTransfer)
                    {
                        return 1000.0;
                    }
                    else
                    {
                        return speeds.TransferRate;
                    }
                }
            }
            else if (currentMove is RhinoTrim.Models.Reconfigure)
            {
                dwellTime = dwell;
                // A fixed rate independent of speeds.
                return 100000.0;
            }
            else if (currentMove is RhinoTrim.Models.DrillHole)
            {
                var move = currentMove as RhinoTrim.Models.DrillHole;
                // FeedRates is indexed by moveStep, so it needs an entry for each step of the
                // hole. ReverseCutting and unlisted values fall through to CuttingRate.
                switch (move.FeedRates[moveStep])
                {
                    case RhinoTrim.Models.DrillFeedRate.Rapid:
                        if (speeds.RapidTransfer)
                        {
                            dwellTime = dwell;
                            return 1000.0;
                        }
                        else
                        {
                            dwellTime = dwell;
                            return speeds.TransferRate;
                        }
                    case RhinoTrim.Models.DrillFeedRate.Dwell:
                        dwellTime = move.Dwell;
                        return 0.0;
                    case RhinoTrim.Models.DrillFeedRate.ReverseCutting:
                    default:
                        dwellTime = dwell;
                        return speeds.CuttingRate;
                }
            }
            else
            {
                dwellTime = dwell;
                return speeds.CuttingRate;
            }
        }
    }
    /// <summary>
    /// Same rate table as FeedTime, used after Advance has entered a step. A Dwell entry yields 0
    /// here with no dwell reported.
    /// </summary>
    private double FeedRate()
    {
        if (currentMove is RhinoTrim.Models.Cut)
        {
            return speeds.CuttingRate;
        }
        else if ((currentMove is RhinoTrim.Models.LeadIn) || (currentMove is RhinoTrim.Models.LeadOut))
        {
            return speeds.LeadsRate;
        }
        else if ((currentMove is RhinoTrim.Models.Transfer) || (currentMove is RhinoTrim.Models.Retract))
        {
            if (speeds.RapidTransfer)
            {
                return 1000.0;
            }
            else
            {
                return speeds.TransferRate;
            }
        }
        else if (currentMove is RhinoTrim.Models.Approach)
        {
            var move = currentMove as RhinoTrim.Models.Approach;

            if (move.PlungeEnabled)
            {
                if (moveStep == move.Count - 1 - 1) { return speeds.PlungingRate; }
                if (speeds.RapidTransfer)
                {
                    return 1000.0;
                }
                else
                {
                    return speeds.TransferRate;
                }
            }
            else
            {
                if (speeds.RapidTransfer)
                {
                    return 1000.0;
                }
                else
                {
                    return speeds.TransferRate;
                }
            }
        }
        else if (currentMove is RhinoTrim.Models.Reconfigure)
        {
            return 100000.0;
        }
        else if (currentMove is RhinoTrim.Models.DrillHole)
        {
            var move = currentMove as RhinoTrim.Models.DrillHole;
            switch (move.FeedRates[moveStep])
            {
                case RhinoTrim.Models.DrillFeedRate.Rapid:
                    if (speeds.RapidTransfer)
                    {
                        return 1000.0;
                    }
                    else
                    {
                        return speeds.TransferRate;
                    }
                case RhinoTrim.Models.DrillFeedRate.Dwell:
                    return 0.0;
                case RhinoTrim.Models.DrillFeedRate.ReverseCutting:
                default:
                    return speeds.CuttingRate;
            }
        }
        else
        {
            return speeds.CuttingRate;
        }
    }

    /// <summary>
    /// A cancelled run returns before Collisions is touched, so the previous spans stay. List.Sort
    /// is not stable, so spans sharing a StartSegment may end up in any order among themselves.
    /// </summary>
    public void DetectCollisions(System.Threading.CancellationToken exitToken, IProgress<double> progress)
    {
        var ret = ToolPathCollision.RunClearanceCheck(this, exitToken, progress);

        if (exitToken.IsCancellationRequested) return;

        Collisions.Clear();
        Collisions.AddRange(ret);
        Collisions.Sort(delegate (ClashSpan x, ClashSpan y)
        {
            return x.StartSegment.CompareTo(y.StartSegment);
        });
    }

    /// <summary>
    /// Returns the clashes whose span covers the given step and parameter. A span from StartSegment to
    /// EndSegment uses its start parameter only on the first step and its end parameter only on the
    /// last step. Steps in between always match.
    /// </summary>
    public List<ClashSpan> CollisionsAt(int moveNo, double stepParameter)
    {
        // The first argument is a step index; callers pass currentIndex. A span from step 4 at 0.3
        // to step 6 at 0.5 matches step 4 from parameter 0.3 up, any parameter on step 5, and step
        // 6 up to 0.5. A span on step 4 alone from 0.3 to 0.5 needs the parameter within both
        // bounds.
        var collisions = new List<ClashSpan>();
        foreach (var collision in Collisions)
        {
            // The list is sorted by StartSegment, so nothing after this point can start at or before
            // moveNo.
            if (collision.StartSegment > moveNo) { break; }
            // Spans already over before this step are skipped, but the scan continues, since the
            // order is by start only.
            if (collision.EndSegment < moveNo) { continue; }

            if (collision.StartSegment == collision.EndSegment)
            {
                if (collision.StartParameter <= stepParameter && stepParameter <= collision.EndParameter)
                {
                    collisions.Add(collision);
                }
            }
            else if (collision.StartSegment == moveNo)
            {
                if (collision.StartParameter <= stepParameter)
                {
                    collisions.Add(collision);
                }
            }
            else if (collision.EndSegment == moveNo)
            {
                if (collision.EndParameter >= stepParameter)
                {
                    collisions.Add(collision);
                }
            }
            else
            {
                collisions.Add(collision);
            }
        }
        return collisions;
    }

    /// <summary>
    /// Maps each kind to its hide flag. MachineVsWorkpiece and any kind not listed are never
    /// hidden.
    /// </summary>
    public bool IsCollisionHidden(ClashKind c)
    {
        switch (c)
        {
            case ClashKind.ShankVsWorkpiece:
            case ClashKind.ShankVsClamping:
                return ShankCollisionsHidden;
            case ClashKind.HolderVsWorkpiece:
            case ClashKind.HolderVsClamping:
                return HolderCollisionsHidden;
            case ClashKind.MachineVsClamping:
                return MachineCollisionsHidden;
            default:
                return false;
        }
    }
    /// <summary>
    /// Keeps the tool, machine axis and fixture geometry for display and moves it to each playhead
    /// position. A head-head machine fills PrimaryAxis and SecondaryAxis, and a three-axis machine
    /// fills ThirdAxis.
    /// </summary>
    private class MachineVisual
    {
        private GeometryGroup Cutter;
        private GeometryGroup Shank;
        private GeometryGroup Holder;
        private GeometryGroup ThirdAxis;
        private GeometryGroup PrimaryAxis;
        private GeometryGroup SecondaryAxis;
        private GeometryGroup Table;

        internal MachineVisual(RhinoTrim.Models.Tool tool, RhinoTrim.Models.Machine machine)
        {

            // Each builder is called once here to test for null and again to build its group. A
            // tool group exists only when its builder returns geometry.
            var c = tool.BuildToolBody();
            var s = tool.BuildShankGeometry();
            var h = tool.BuildCuttingGeometry();
            if (c != null) { Cutter = new GeometryGroup(tool.BuildToolBody()); }
            if (s != null) { Shank = new GeometryGroup(tool.BuildShankGeometry()); }
            if (h != null) { Holder = new GeometryGroup(tool.BuildCuttingGeometry()); }
            if (machine is RhinoTrim.Models.HeadHeadMachine)
            {
                var m = machine as RhinoTrim.Models.HeadHeadMachine;
                PrimaryAxis = new GeometryGroup(m.CollisionGeometry);
                SecondaryAxis = new GeometryGroup(m.Obstacles);
            }
            else if (machine is RhinoTrim.Models.ThreeAxisMachine)
            {
                var m = machine as RhinoTrim.Models.ThreeAxisMachine;
                ThirdAxis = new GeometryGroup(m.AxisGeometry);
            }
            // A null machine, null geometry array or empty array leaves Table null.
            if (machine?.Geometry?.Length > 0) { Table = new GeometryGroup(machine.Geometry); }
        }

        /// <summary>
        /// Each call transforms from the stored untransformed geometry, so placements replace each
        /// other instead of accumulating. The tool is mapped from world XY to a plane at the point
        /// whose normal is the tool axis. Machine axes take transforms from the solution, chosen by
        /// its runtime type; a solution of neither type leaves them as they were.
        /// </summary>
        internal void Place(ToolPathPoint currentvariables)
        {
            var toolPerpendicularTransform = Transform.PlaneToPlane(Plane.WorldXY, new Plane(currentvariables.Point, currentvariables.ToolAxis));
            {
                if (Cutter != null) { Cutter.ApplyTransform(toolPerpendicularTransform); }
                if (Shank != null) { Shank.ApplyTransform(toolPerpendicularTransform); }
                if (Holder != null) { Holder.ApplyTransform(toolPerpendicularTransform); }
                if (currentvariables.MachineSolution is RhinoTrim.Models.FiveAxisMachineSolution)
                {
                    var fiveAxis = currentvariables.MachineSolution as RhinoTrim.Models.FiveAxisMachineSolution;
                    PrimaryAxis.ApplyTransform(fiveAxis.PrimaryAxisTransform);
                    SecondaryAxis.ApplyTransform(fiveAxis.SecondaryAxisTransform);
                }
                else if (currentvariables.MachineSolution is RhinoTrim.Models.ThreeAxisMachineSolution)
                {
                    var threeAxis = currentvariables.MachineSolution as RhinoTrim.Models.ThreeAxisMachineSolution;
                    ThirdAxis.ApplyTransform(Transform.Translation(threeAxis.Offset));
                }

                // Flags are recomputed on each placement from the kinds each group reacts to.
                // Table also reacts to shank and holder clamping clashes.
                Shank?.UpdateCollision(currentvariables.ActiveCollisions, ClashKind.ShankVsClamping, ClashKind.ShankVsWorkpiece);
                Holder?.UpdateCollision(currentvariables.ActiveCollisions, ClashKind.HolderVsClamping, ClashKind.HolderVsWorkpiece);
                Table?.UpdateCollision(currentvariables.ActiveCollisions, ClashKind.MachineVsClamping, ClashKind.ShankVsClamping, ClashKind.HolderVsClamping);
                PrimaryAxis?.UpdateCollision(currentvariables.ActiveCollisions, ClashKind.MachineVsClamping, ClashKind.MachineVsWorkpiece);
                SecondaryAxis?.UpdateCollision(currentvariables.ActiveCollisions, ClashKind.MachineVsClamping, ClashKind.MachineVsWorkpiece);
                ThirdAxis?.UpdateCollision(currentvariables.ActiveCollisions, ClashKind.MachineVsClamping, ClashKind.MachineVsWorkpiece);
            }
        }

        /// <summary>
        /// A flagged group gets the collision colour, and for shank and holder its hide flag must
        /// also be off; the cutter never takes it. Shaded mode draws the render meshes; otherwise
        /// DisplayGeometry is drawn as wireframe.
        /// </summary>
        internal void Draw(DisplayPipeline pipeline, bool inReconfigure)
        {
            Color color;
            if (ShowTool)
            {
                if (ShadedTool)
                {
                    if (Shank != null) { color = !ShankCollisionsHidden && Shank.InCollision ? RhinoTrimDocument.Instance.CollisionColor : RhinoTrimDocument.Instance.ShankColor; foreach (var item in Shank.DisplayMeshes) { pipeline.DrawMeshShaded(item as Mesh, new DisplayMaterial(color)); } }
                    if (Holder != null) { color = !HolderCollisionsHidden && Holder.InCollision ? RhinoTrimDocument.Instance.CollisionColor : RhinoTrimDocument.Instance.HolderColor; foreach (var item in Holder.DisplayMeshes) { pipeline.DrawMeshShaded(item as Mesh, new DisplayMaterial(color)); } }
                    if (Cutter != null) { color = RhinoTrimDocument.Instance.CutterColor; foreach (var item in Cutter.DisplayMeshes) { pipeline.DrawMeshShaded(item as Mesh, new DisplayMaterial(color)); } }
                }
                else
                {
                    if (Shank != null) { color = !ShankCollisionsHidden && Shank.InCollision ? RhinoTrimDocument.Instance.CollisionColor : RhinoTrimDocument.Instance.ShankColor; foreach (var item in Shank.DisplayGeometry) { PipelineDrawingExtensions.DrawWireframe(pipeline, item, color); } }
                    if (Holder != null) { color = !HolderCollisionsHidden && Holder.InCollision ? RhinoTrimDocument.Instance.CollisionColor : RhinoTrimDocument.Instance.HolderColor; foreach (var item in Holder.DisplayGeometry) { PipelineDrawingExtensions.DrawWireframe(pipeline, item, color); } }
                    if (Cutter != null) { color = RhinoTrimDocument.Instance.CutterColor; foreach (var item in Cutter.DisplayGeometry) { PipelineDrawingExtensions.DrawWireframe(pipeline, item, color); } }
                }
            }

            if (ShowMachine)
            {
                // Both head-head groups must exist; otherwise the three-axis group is drawn if
                // present.
                if (PrimaryAxis != null && SecondaryAxis != null)
                {
                    var axiscolor = inReconfigure ? RhinoTrimDocument.Instance.ReconfigureColor : RhinoTrimDocument.Instance.MachineColor;
                    if (ShadedMachine)
                    {
                        color = PrimaryAxis.InCollision ? RhinoTrimDocument.Instance.CollisionColor : axiscolor;
                        foreach (var item in PrimaryAxis.DisplayMeshes) { pipeline.DrawMeshShaded(item as Mesh, new DisplayMaterial(color)); }
                        color = SecondaryAxis.InCollision ? RhinoTrimDocument.Instance.CollisionColor : axiscolor;
                        foreach (var item in SecondaryAxis.DisplayMeshes) { pipeline.DrawMeshShaded(item as Mesh, new DisplayMaterial(color)); }
                    }
                    else
                    {
                        color = PrimaryAxis.InCollision ? RhinoTrimDocument.Instance.CollisionColor : axiscolor;
                        foreach (var item in PrimaryAxis.DisplayGeometry) { PipelineDrawingExtensions.DrawWireframe(pipeline, item, color); }
                        color = SecondaryAxis.InCollision ? RhinoTrimDocument.Instance.CollisionColor : axiscolor;
                        foreach (var item in SecondaryAxis.DisplayGeometry) { PipelineDrawingExtensions.DrawWireframe(pipeline, item, color); }
                    }
                }
                else if (ThirdAxis != null)
                {
                    color = ThirdAxis.InCollision ? RhinoTrimDocument.Instance.CollisionColor : RhinoTrimDocument.Instance.MachineColor;
                    if (ShadedMachine)
                    {
                        var material = new DisplayMaterial(color);
                        foreach (var item in ThirdAxis.DisplayMeshes) { pipeline.DrawMeshShaded(item as Mesh, material); }
                    }
                    else
                    {
                        foreach (var item in ThirdAxis.DisplayGeometry) { PipelineDrawingExtensions.DrawWireframe(pipeline, item, color); }
                    }
                }
            }

            if (ShowFixture && Table != null)
            {
                color = Table.InCollision ? RhinoTrimDocument.Instance.CollisionColor : RhinoTrimDocument.Instance.MachineColor;
                if (ShadedFixture)
                {
                    foreach (var item in Table.DisplayMeshes) { pipeline.DrawMeshShaded(item as Mesh, new DisplayMaterial(color)); }
                }
                else
                {
                    foreach (var item in Table.DisplayGeometry) { PipelineDrawingExtensions.DrawWireframe(pipeline, item, color); }
                }
            }
        }

        /// <summary>
        /// Uses the placed DisplayGeometry, so the box follows the last Place. Only groups whose
        /// Show flag is set count.
        /// </summary>
        internal BoundingBox GetBounds()
        {
            var boundingBox = BoundingBox.Empty;
            if (ShowTool)
            {
                if (Cutter != null) { boundingBox.Union(Cutter.GetBounds()); }
                if (Shank != null) { boundingBox.Union(Shank.GetBounds()); }
                if (Holder != null) { boundingBox.Union(Holder.GetBounds()); }
            }
            if (ShowMachine)
            {
                if (PrimaryAxis != null && SecondaryAxis != null)
                {
                    boundingBox.Union(PrimaryAxis.GetBounds());
                    boundingBox.Union(SecondaryAxis.GetBounds());
                }
                else if (ThirdAxis != null)
                {
                    boundingBox.Union(ThirdAxis.GetBounds());
                }
            }
            if (ShowFixture)
            {
                if (Table != null) { boundingBox.Union(Table.GetBounds()); }
            }
            return boundingBox;
        }

        /// <summary>
        /// Geometry and GeometryHide hold untransformed duplicates and their render meshes.
        /// DisplayGeometry and DisplayMeshes hold what is drawn now.
        /// </summary>
        protected class GeometryGroup
        {
            private GeometryBase[] Geometry;
            internal GeometryBase[] DisplayGeometry;
            private GeometryBase[] GeometryHide;
            internal GeometryBase[] DisplayMeshes;
            internal bool InCollision;
            internal GeometryGroup(GeometryBase geometry) : this(new GeometryBase[] { geometry }) { }
            internal GeometryGroup(GeometryBase[] geometry)
            {
                Geometry = new GeometryBase[geometry.Length];
                List<Mesh> meshes = new List<Mesh>();
                for (int i = 0; i < geometry.Length; i++)
                {
                    Geometry[i] = geometry[i].Duplicate();
                    // One input can yield several render meshes, so GeometryHide need not match
                    // Geometry in length.
                    meshes.AddRange(PipelineDrawingExtensions.ToRenderMeshes(Geometry[i]));
                }
                GeometryHide = meshes.ToArray();
                DisplayGeometry = new GeometryBase[Geometry.Length];
                for (int i = 0; i < Geometry.Length; i++) { DisplayGeometry[i] = Geometry[i].Duplicate(); }
                // DisplayMeshes holds Mesh instances, which Draw relies on when casting each item
                // with as Mesh.
                DisplayMeshes = new Mesh[GeometryHide.Length];
                for (int i = 0; i < GeometryHide.Length; i++) { DisplayMeshes[i] = GeometryHide[i].Duplicate(); }
            }
            /// <summary>
            /// Replaces both display arrays with freshly transformed duplicates; Geometry and
            /// GeometryHide are never transformed.
            /// </summary>
            internal void ApplyTransform(Transform xform)
            {
                var geometry = new GeometryBase[Geometry.Length];
                for (int i = 0; i < Geometry.Length; i++) { geometry[i] = Geometry[i].Duplicate(); geometry[i].Transform(xform); }
                var geometrytransformedhide = new GeometryBase[GeometryHide.Length];
                for (int i = 0; i < GeometryHide.Length; i++) { geometrytransformedhide[i] = GeometryHide[i].Duplicate(); geometrytransformedhide[i].Transform(xform); }
                DisplayGeometry = geometry;
                DisplayMeshes = geometrytransformedhide;
            }

            internal BoundingBox GetBounds()
            {
                var boundingBox = BoundingBox.Empty;
                foreach (GeometryBase g in DisplayGeometry)
                {
                    boundingBox.Union(g.GetBoundingBox(false));
                }
                return boundingBox;
            }
            /// <summary>
            /// Clears the flag, then sets it on the first span whose kind is in collisionTypes. A
            /// null list leaves the group out of collision.
            /// </summary>
            internal void UpdateCollision(List<ClashSpan> collisions, params ClashKind[] collisionTypes)
            {
                InCollision = false;
                if (collisions == null) { return; }
                foreach (var collision in collisions)
                {
                    foreach (var collisionType in collisionTypes)
                    {
                        if (collisionType == collision.Kind)
                        {
                            InCollision = true;
                            return;
                        }
                    }
                }
            }
        }
    }
}
