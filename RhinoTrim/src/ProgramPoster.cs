using Eto.Forms;
using Newtonsoft.Json;
using Rhino;
using RhinoTrim.Models;
using Rhino.Geometry;
using System;
using System.Linq;
using System.Text;

internal static class ProgramPoster
{
    private static Program activeProgram;

    internal class PostProcessException : Exception
    {
        internal virtual string Title => "Program Error";

        internal PostProcessException(string message) : base(message)
        {
        }
    }

    internal class PostConfigException : PostProcessException
    {
        internal override string Title => "Setting Error";

        /// <summary>
        /// This is raised for a parameter whose values must match across the program.
        /// </summary>
        internal PostConfigException(string parameter) : base("Cannot post " + parameter + ", all values must be the same.")
        {
        }

        internal PostConfigException(string parameter, string postvar) : base("Cannot post " + parameter + " because it uses the post variable " + postvar)
        {
        }
    }

    internal class UnsupportedToolpathException : PostProcessException
    {
        internal override string Title => "Unsupported Operation";

        internal UnsupportedToolpathException(ToolpathType type) : base(string.Format("Posting toolpaths of type '{0}' is not supported with this post", type))
        {
        }
    }

    internal class UnsupportedMoveException : PostProcessException
    {
        internal override string Title => "Unsupported Move";

        internal UnsupportedMoveException(Move type, ProgramToolpath owner) : base(string.Format("Move of type '{0}' is not supported in toolpaths of type '{1}'", type.GetType(), owner.Name))
        {
        }
    }

    internal class PostMessageException : PostProcessException
    {
        internal override string Title => "Unset Variable";

        internal PostMessageException(string error) : base(error)
        {
        }
    }

    internal class AxisRangeException : PostProcessException
    {
        internal override string Title => "Machine constraint failure";

        /// <summary>
        /// The message reads like "X-Axis of Name fails constraint 0.000 &lt;= 510.250 &lt;=
        /// 500.000", with three decimals.
        /// </summary>
        internal AxisRangeException(string error, string type, double min, double max, double value) : base(type + " of " + error + $" fails constraint {min:N3} <= {value:N3} <= {max:N3}")
        {
        }
    }

    internal class XAxisRangeException : AxisRangeException
    {
        internal XAxisRangeException(string error, Point3d p, Machine machine) : base(error, "X-Axis", machine.Travel, machine.ToolLength, p[0])
        {
        }
    }

    internal class YAxisRangeException : AxisRangeException
    {
        internal YAxisRangeException(string error, Point3d p, Machine machine) : base(error, "Y-Axis", machine.FeedRate, machine.ToolDiameter, p[1])
        {
        }
    }

    internal class ZAxisRangeException : AxisRangeException
    {
        internal ZAxisRangeException(string error, Point3d p, Machine machine) : base(error, "Z-Axis", machine.SpindleSpeed, machine.RetractHeight, p[2])
        {
        }
    }

    /// <summary>
    /// This function will generate the program to run on the machine
    /// </summary>
    internal static string GenerateProgram(Program program)
    {
        // The program is kept in a static field, so every helper in this class reads the same
        // instance. A later call replaces it.
        activeProgram = program;

        PostSettings settings;

        // Check the moves against the machine travel limits
        if (!activeProgram.IsActive)
        {
            // Limits are checked before the origin shift, so they apply to the coordinates as
            // drawn, not as posted.
            CheckMachineLimits(activeProgram);
        }

        // Do any translation of the program
        if (activeProgram.Origin != Point3d.Origin)
        {
            RhinoApp.WriteLine($"Translating program to matach program origin of {activeProgram.Origin}");
            // The shift is applied to the object returned by Clone, not to the program passed in,
            // so the caller's moves keep their drawn coordinates.
            activeProgram = activeProgram.Clone() as Program;
            for (int i = 0; i < activeProgram.Toolpaths.Length; i++)
            {
                // The offset is Origin-to-zero. With an origin of (10,5,0), a point at (12,5,0) is
                // posted as (2,0,0).
                activeProgram.Toolpaths[i].TranslateMoves(Point3d.Origin - activeProgram.Origin);
            }
        }

        // Grab this program settings
        settings = DocumentResourceFiles.ReadFile<PostSettings>(activeProgram.Notes, true);
        StringBuilder code = new StringBuilder();
        ArcHelpTexts post = new ArcHelpTexts(settings);

        // The program always starts the same
        code.Append(post.Begin(activeProgram));
        // Modal settings cover every toolpath and are written once, before any tool is enabled.
        code.Append(post.ModalSettings(activeProgram.Toolpaths));

        // This loop iterates through each toolpath, and each move in each toolpath
        for (int i = 0; i < activeProgram.Toolpaths.Length; i++)
        {
            ProgramToolpath toolpath = activeProgram.Toolpaths[i];
            post.SetActiveToolpath(toolpath);

            // Select the correct tool
            if (i == 0)
            {
                // This is the first toolset, activate it immediately
                code.Append(post.MachineEnable());
            }
            else if (activeProgram.Toolpaths[i - 1].CuttingTool.Number != toolpath.CuttingTool.Number)
            {
                // This toolpath specifies a different tool from the previous one,
                // so change the tool
                code.Append(post.MachineTool(toolpath.CuttingTool.Number));
            }

            // This will switch tool offsets, if necessary
            code.Append(post.ActivateToolpath(toolpath));

            // Call the appropriate function for each toolpath type
            switch (toolpath.Kind)
            {
                case ToolpathType.TwoAxisDrilling:
                case ToolpathType.ThreeAxisDrilling:
                    code.Append(PostDrilling(post));
                    break;

                case ToolpathType.TwoAxisProfile:
                    code.Append(PostTwoAxisProfile(post));
                    break;

                case ToolpathType.ThreeAxisProfile:
                case ToolpathType.DiscProfile:
                    code.Append(PostThreeAxisProfile(post));
                    break;

                case ToolpathType.FiveAxisProfile:
                case ToolpathType.MultiAxisDrilling:
                    code.Append(PostFiveAxis(post));
                    break;

                default:
                    // One unsupported toolpath type aborts the whole program, and no partial text
                    // is returned.
                    throw new UnsupportedToolpathException(toolpath.Kind);
            }

            code.Append(post.DeactivateToolpath());
        }

        // Finish the program, and return the text
        code.Append(post.End());

        // Allow the settings to rework the final post as necessary
        if (settings.UseLineNumbers)
        {
            // Line numbering rewrites the finished text as a whole, so it must run after End has
            // been appended.
            return post.Translate(code.ToString());
        }

        return code.ToString();
    }

    /// <summary>
    /// This function will handle 2x5 profile toolpaths
    /// </summary>
    private static string PostTwoAxisProfile(ArcHelpTexts post)
    {
        StringBuilder code = new StringBuilder();

        foreach (Move move in post.ActiveToolpath.Moves)
        {
            switch (move)
            {
                // Cutting moves, leads in or leads out
                case TwoAxisCut _:
                case LeadIn _:
                case LeadOut _:
                    code.Append(PostCut(post, move));
                    break;

                // The transfer just moves somewhere safe, it isn't a cut
                case TwoAxisTransfer tr:
                    // Only the transfer's last point is posted. Any intermediate points are
                    // dropped, and the machine rapids straight there.
                    Point3d xb = tr.Points.Last().Point;
                    code.Append(post.OpWayPointRapid(xb[0], xb[1], xb[2]));
                    break;

                // The retract is either a full retract, or to the starting
                // plunging height
                case Retract r:
                    Point3d xp = r.LastPoint;
                    code.Append(post.OpWayPointRapid(xp[0], xp[1], xp[2]));
                    break;

                // Approach is a place for the posts to do something special
                // before starting the cut.
                case Approach appr:
                    code.Append(PostApproach(post, appr));
                    break;

                // Straight Link is a cut to the point given in the move
                case StraightLink sl:
                    // The link is cut at the cutting rate to its last point only.
                    var pl = sl.LastPoint;
                    code.Append(post.OpWayPointCut(pl[0], pl[1], pl[2], post.CuttingRate));
                    break;

                default:
                    throw new UnsupportedMoveException(move, post.ActiveToolpath);
            }
        }
        return code.ToString();
    }

    /// <summary>
    /// This function will handle drilling toolpaths
    /// </summary>
    private static string PostDrilling(ArcHelpTexts post)
    {
        StringBuilder code = new StringBuilder();
        Move[] moves = post.ActiveToolpath.Moves;
        DrillingProgramToolpath toolpath = post.ActiveToolpath as DrillingProgramToolpath;
        // Here "first" is true while a canned cycle is open. The first cycle hole writes the full
        // cycle. Later holes only reposition, until a Retract closes the cycle.
        bool first = false;
        for (int index = 0; index < moves.Length; index++)
        {
            Move move = moves[index];
            switch (move)
            {
                case Approach approach:
                    code.Append(PostApproach(post, approach));
                    break;

                // The retract and transfers are rapids, but each
                // point in the move list defines a key point
                case Retract _:
                case ThreeAxisTransfer _:
                case TwoAxisTransfer _:
                    // A Retract inside an open cycle first cancels the cycle through the
                    // controller, then posts its rapids.
                    if (move is Retract && first)
                    {
                        code.Append(post.MachineControllerRetract());
                        first = false;
                    }

                    // Posting starts at index 1. Point 0 is taken to be where the previous move
                    // left the tool, so it is not repeated.
                    for (int i = 1; i < move.Count; i++)
                    {
                        var w = move[i].Point;
                        code.Append(post.OpWayPointRapid(w.X, w.Y, w.Z));
                    }
                    break;

                // Drill hole is a hole drilled with plunging motion
                case DrillHole dh:
                    // With OutputCycle set, the controller's canned cycle does the plunge.
                    // Otherwise every point of the hole is posted explicitly through
                    // PostDrillCycle.
                    if (toolpath.DrillTapSettings.OutputCycle)
                    {
                        Point3d start = dh.StartPoint;
                        Point3d stop = dh.DrillStop;
                        Vector3d normal = dh.ToolAxis;

                        ArcHelpTexts.DrillAxis coordinates;
                        double xcoord;
                        double ycoord;
                        double holedepth;
                        double clearance;

                        // The tool axis is classed by whichever component exceeds 0.5 in
                        // magnitude. A normal of (0,0,-1) takes this branch, and (0.7,0,0.7) takes
                        // it too because Z is tested first.
                        if (Math.Abs(normal[2]) > 0.5)
                        {
                            coordinates = ArcHelpTexts.DrillAxis.XY;
                            xcoord = start.X;
                            ycoord = start.Y;
                            // Clearance is the first point's coordinate along the tool axis, not a
                            // distance.
                            clearance = dh.FirstPoint.Z;
                            // Depth is the distance along the tool axis and is always positive. A
                            // start Z of 5 and a stop Z of -10 give 15.
                            holedepth = Math.Abs(start.Z - stop.Z);
                        }
                        else if (Math.Abs(normal[1]) > 0.5)
                        {
                            coordinates = ArcHelpTexts.DrillAxis.XZ;
                            xcoord = start.X;
                            ycoord = start.Z;
                            clearance = dh.FirstPoint.Y;
                            holedepth = Math.Abs(start.Y - stop.Y);
                        }
                        else
                        {
                            coordinates = ArcHelpTexts.DrillAxis.YZ;
                            xcoord = start.Y;
                            ycoord = start.Z;
                            clearance = dh.FirstPoint.X;
                            holedepth = Math.Abs(start.X - stop.X);
                        }

                        // The "first" name is inverted here. True means a cycle is already
                        // running, so this hole only moves to the new position.
                        if (first)
                        {
                            // This looks one move ahead, so a hole posted while a cycle is open
                            // must not be the last move of the toolpath. If the next move is a
                            // Retract, only the approach is written, because the Retract will
                            // close the cycle.
                            if (moves[index + 1] is Retract)
                                code.Append(post.MachineDrillCycleApproach(xcoord, ycoord));
                            else
                                code.Append(post.MachineDrillCycleApproachAndMove(xcoord, ycoord));
                        }
                        else
                        {
                            // An operation type not listed here writes nothing, yet it still marks
                            // the cycle as open below.
                            switch (toolpath.DrillTapSettings.OperationType)
                            {
                                case DrillTapOperation.Drill:
                                case DrillTapOperation.CounterSink:
                                    code.Append(post.MachineDrill(coordinates, clearance, xcoord, ycoord, holedepth, dh.Dwell));
                                    break;
                                case DrillTapOperation.PeckDrill:
                                    var peck = toolpath.PeckSettings;
                                    code.Append(post.MachinePeck(coordinates, clearance, xcoord, ycoord, holedepth, dh.Dwell,
                                                peck.Peck, peck.MinimumPeck, peck.PeckReductionFactor, peck.RetractDistance,
                                                peck.PeckApproachDistance));
                                    break;
                                case DrillTapOperation.Ream:
                                    code.Append(post.MachineReaming(coordinates, clearance, xcoord, ycoord, holedepth, dh.Dwell));
                                    break;
                                case DrillTapOperation.Tap:
                                    var tap = toolpath.TapSettings;
                                    if (tap.RigidTapping)
                                        code.Append(post.MachineRigidTapping(coordinates, clearance, xcoord, ycoord, holedepth, dh.Dwell,
                                                toolpath.TapSettings.SpindleOrientation));
                                    else
                                        code.Append(post.MachineTapping(coordinates, clearance, xcoord, ycoord, holedepth, dh.Dwell,
                                                toolpath.TapSettings.SpindleOrientation));
                                    break;
                            }
                        }
                        // This is set after the hole is written, so the next hole sees the cycle
                        // as open.
                        first = true;
                    }
                    else
                    {
                        // Without a cycle, the Retract and transfer handling above never sees
                        // "first" set, so no controller retract is emitted.
                        code.Append(PostDrillCycle(post, dh, toolpath.DrillTapSettings, toolpath.TapSettings));
                    }
                    break;

                // This move re-aligns the machine for a particular approach for the
                // drilling cycle
                case Reconfigure config:
                    code.Append(PostReconfigure(post, config));
                    break;

                default:
                    throw new UnsupportedMoveException(move, post.ActiveToolpath);
            }
        }
        return code.ToString();
    }


    /// <summary>
    /// This method handles the lowest-level configuration of the machine for
    /// the drill cycle
    /// </summary>
    private static string PostDrillCycle(ArcHelpTexts post, DrillHole move, DrillTapParameters tParams, TapParameters tapParams)
    {
        StringBuilder code = new StringBuilder();
        switch (tParams.OperationType)
        {
            case DrillTapOperation.Drill:
            case DrillTapOperation.CounterSink:
            case DrillTapOperation.Ream:
            case DrillTapOperation.PeckDrill:
                // Drill, counterbore, and peck drill all involve starting at
                // the hole position, rapidly descending to the clearance plane,
                // cutting at your traverse rate to the hole start, cutting at
                // your plunging rate to the hole stop, then retracting out of the
                // hole.
                for (int i = 1; i < move.Count; i++)
                {
                    var point = move[i].Point;
                    // Feed rate i-1 belongs to the segment ending at point i. FeedRates needs at
                    // least Count-1 entries.
                    switch (move.FeedRates[i - 1])
                    {
                        // "Cut" in this context means a plunging cut
                        case DrillFeedRate.Cutting:
                            code.Append(post.OpWayPointCut(point.X, point.Y, point.Z, post.CuttingRate));
                            break;

                        // Rapid here could mean moving laterally, but  more likely
                        // rapid is for the first point (positioning over the hole  )
                        // and the second point (retracting to the clearance plane)
                        case DrillFeedRate.Rapid:
                            code.Append(post.OpWayPointRapid(point.X, point.Y, point.Z));
                            break;

                        // Dwell is in between cuts for the final drilled hole location
                        case DrillFeedRate.Dwell:
                            // A Dwell entry with no positive dwell time writes nothing, and it
                            // does not move the tool.
                            if (move.Dwell > 0)
                            {
                                code.Append(post.MachineDwell(move.Dwell));
                            }
                            break;
                    }
                }
                break;

            // Technically taps can be drilled, but the process of creating a tap
            // cycle is unique enough to warrant it's own special process
            case DrillTapOperation.Tap:
                // A tap goes only from DrillStop to the last point. The hole's earlier points are
                // not posted.
                var point1 = move.DrillStop;
                var point2 = move.LastPoint;
                var cspindleRate = post.ToolpathSpindleDirection;
                if (tapParams.RigidTapping)
                {
                    // Rigid tapping orients the spindle and re-enables it before the feed in. The
                    // other path relies on the spindle state already set.
                    code.Append(post.OpSpindleOrient(tapParams.SpindleOrientation));
                    code.Append(post.OpSpindleEnable(post.ToolpathSpindleRate, cspindleRate));
                    code.Append(post.OpWayPointCut(point1.X, point1.Y, point1.Z, post.CuttingRate));
                }
                else
                {
                    code.Append(post.OpWayPointCut(point1.X, point1.Y, point1.Z, post.CuttingRate));
                }
                if (move.Dwell > 0)
                {
                    code.Append(post.MachineDwell(move.Dwell));
                }
                // The spindle is reversed before feeding back out, so the tap backs out along its
                // thread.
                code.Append(post.OpSpindleEnable(post.ToolpathSpindleRate, cspindleRate == SpindleDirection.CCW ? SpindleDirection.CW : SpindleDirection.CCW));
                code.Append(post.OpWayPointCut(point2.X, point2.Y, point2.Z, post.CuttingRate));
                // The toolpath's own direction is restored, so the following moves run with the
                // normal spindle state.
                code.Append(post.OpSpindleEnable(post.ToolpathSpindleRate, post.ToolpathSpindleDirection));
                code.AppendLine();
                break;
        }
        return code.ToString();
    }

    /// <summary>
    /// This function handles 3x5 profile toolpaths
    /// </summary>
    private static string PostThreeAxisProfile(ArcHelpTexts post)
    {
        StringBuilder code = new StringBuilder();
        foreach (Move move in post.ActiveToolpath.Moves)
        {
            switch (move)
            {
                // Approach is like the 2x5 approach, but here there may be five
                // points to move through for approach and/or retract
                case Approach approach:
                    code.Append(PostApproach(post, approach));
                    break;

                // Cutting moves, leads in or leads out
                case ThreeAxisCut _:
                case LeadIn _:
                case LeadOut _:
                    code.Append(PostCut(post, move));
                    break;

                // The transfer just moves somewhere safe, it isn't a cut
                case Retract _:
                case ThreeAxisTransfer _:
                    // Every point, including the first, is posted as a rapid. Unlike drilling,
                    // none is skipped.
                    var points = from q in move.Points select q.Point;
                    foreach (Point3d p in points)
                    {
                        code.Append(post.OpWayPointRapid(p[0], p[1], p[2]));
                    }
                    break;

                // A reconfiguration allows move the machine to a specific axis
                // position, in preparation for a cut or lead in
                case Reconfigure config:
                    code.Append(PostReconfigure(post, config));
                    break;

                // Straight Link is a cut to the point given in the move
                case StraightLink sl:
                    var pl = sl.LastPoint;
                    code.Append(post.OpWayPointCut(pl[0], pl[1], pl[2], post.CuttingRate));
                    break;

                default:
                    throw new UnsupportedMoveException(move, post.ActiveToolpath);
            }
        }
        return code.ToString();
    }

    /// <summary>
    /// This function handles 5-axis profiling toolpaths
    /// </summary>
    private static string PostFiveAxis(ArcHelpTexts post)
    {
        StringBuilder code = new StringBuilder();
        // The cast gives null for toolpaths that are not drilling toolpaths. It is dereferenced
        // only for DrillHole moves.
        DrillingProgramToolpath toolpath = post.ActiveToolpath as DrillingProgramToolpath;

        foreach (Move move in post.ActiveToolpath.Moves)
        {
            switch (move)
            {
                case Approach approach:
                    // Profile-type approaches are a cut along the approach line
                    if (approach.PlungeEnabled)
                    {
                        // All points but the last are rapids. The last is a plunge cut at
                        // PlungingRate, with the same axis angles as its point's solution.
                        for (int i = 0; i < move.Count - 1; i++)
                        {
                            MovePoint point = move[i];
                            Point3d p = point.Point;
                            // Each point must carry a FiveAxisMachineSolution. Any other solution
                            // type gives null here and fails on the angle lookup.
                            var solution = point.Solution as FiveAxisMachineSolution;
                            code.Append(post.Op5axisRapid(p[0], p[1], p[2],
                                solution.PrimaryAxisAngles[0],
                                solution.SecondaryAxisAngle));
                        }
                        {
                            // The block is scoped so that p and solution can reuse the loop's
                            // names.
                            Point3d p = move.LastPoint;
                            var solution = move.LastMachineSolution as FiveAxisMachineSolution;
                            code.Append(post.Op5axisCut(p[0], p[1], p[2],
                                solution.PrimaryAxisAngles[0],
                                solution.SecondaryAxisAngle,
                                post.PlungingRate));
                        }

                    }
                    else // Move-type approaches are a rapid to every point (collision check)
                    {
                        // Without a plunge, every point including the last is a rapid.
                        for (int i = 0; i < move.Count; i++)
                        {
                            MovePoint point = move[i];
                            Point3d p = point.Point;
                            var solution = point.Solution as FiveAxisMachineSolution;
                            code.Append(post.Op5axisRapid(p[0], p[1], p[2],
                                solution.PrimaryAxisAngles[0],
                                solution.SecondaryAxisAngle));
                        }
                    }
                    break;
                // 5-Axis cut, lead-in, or lead-out
                case FiveAxisCut _:
                case LeadIn _:
                case LeadOut _:
                    code.Append(PostFiveAxisCut(post, move));
                    break;

                // Transfer or retract is always a series of rapids along the move points
                case Retract _:
                case FiveAxisTransfer _:
                    // Only the first primary axis angle is posted. Any further primary angles are
                    // ignored.
                    for (int i = 0; i < move.Count; i++)
                    {
                        MovePoint point = move[i];
                        Point3d p = point.Point;
                        var solution = point.Solution as FiveAxisMachineSolution;
                        code.Append(post.Op5axisRapid(p[0], p[1], p[2],
                            solution.PrimaryAxisAngles[0],
                            solution.SecondaryAxisAngle));
                    }
                    break;

                // Reconfiguration only happens for axial drilling toolpaths.
                case Reconfigure config:
                    code.Append(PostReconfigure(post, config));
                    break;

                // Drill hole happens for 5x3 and 5x5 radial toolpaths
                case DrillHole dh:
                    code.Append(PostDrillCycle(post, dh, toolpath.DrillTapSettings, toolpath.TapSettings));
                    break;

                // We don't know how to handle any other move type
                default:
                    throw new UnsupportedMoveException(move, post.ActiveToolpath);
            }
        }

        return code.ToString();
    }

    /// <summary>
    /// This function handles approaches across toolpath types
    /// </summary>
    private static string PostApproach(ArcHelpTexts post, Approach approach)
    {
        StringBuilder code = new StringBuilder();

        // With plunge enabled, a single-point approach becomes one plunge cut with no rapids.
        if (approach.PlungeEnabled)
        {
            // Lots of moving, then a cut down (often the same point)
            for (int i = 0; i < approach.Count - 1; i++)
            {
                var point = approach.Points[i].Point;
                code.Append(post.OpWayPointRapid(point[0], point[1], point[2]));
            }
            // last point is cut at plungin rate
            var backPoint = approach.LastPoint;
            code.Append(post.OpWayPointCut(backPoint[0], backPoint[1], backPoint[2], post.PlungingRate));
        }
        else
        {
            // Approach is just lots of moving
            foreach (Point3d point in from q in approach.Points select q.Point)
            {
                code.Append(post.OpWayPointRapid(point[0], point[1], point[2]));
            }
        }
        return code.ToString();
    }

    /// <summary>
    /// This function sends instructions to the machine to move as required
    /// for a 3-axis cut.  Cut may contain lots of linear segments to
    /// accomplish the cutting toolpath.
    /// </summary>
    private static string PostCut(ArcHelpTexts post, Move move)
    {
        StringBuilder p = new StringBuilder();
        // Only Cut moves use CuttingRate. Lead-ins and lead-outs use LeadsRate.
        double feed = move is Cut ? post.CuttingRate : post.LeadsRate;
        for (int i = 0; i < move.Count; i++)
        {
            MovePoint pt = move.Points[i];

            // An arc point is first reached with a straight cut, and then the arc command is
            // written from there.
            if (pt.IsArcMove)
            {
                // An arc move first cuts to its point
                p.Append(post.OpWayPointCut(pt.Point[0], pt.Point[1], pt.Point[2], feed));

                // The arc command follows the plane of the arc
                Vector3d wp = pt.Arc.Plane.Normal;
                // The arc command is chosen by the dominant component of the arc plane normal,
                // with X tested first, then Y, then Z. A tilted plane with no component above 0.5
                // falls through to Z.
                if (Math.Abs(wp[0]) > 0.5)
                {
                    p.Append(post.OpOrientX(pt.Arc, feed));
                }
                else if (Math.Abs(wp[1]) > 0.5)
                {
                    p.Append(post.OpOrientY(pt.Arc, feed));
                }
                else
                {
                    p.Append(post.OpOrientZ(pt.Arc, feed));
                }
            }
            else
            {
                p.Append(post.OpWayPointCut(pt.Point[0], pt.Point[1], pt.Point[2], feed));
            }
        }
        return p.ToString();
    }

    /// <summary>
    /// This function sends instructions to the machine to re-configure for the
    /// next portion of the toolpath (usually a lead)
    /// </summary>
    private static string PostReconfigure(ArcHelpTexts post, Reconfigure config)
    {
        StringBuilder text = new StringBuilder();
        // The first point is read but not posted. The reconfigure move starts from wherever the
        // tool already is.
        Point3d _ = config.FirstPoint;
        Point3d p2 = config.LastPoint;
        // The axis angles come from point 1, so a Reconfigure must have at least two points and
        // point 1 must carry a five-axis solution.
        var primary = config[1].Solution as FiveAxisMachineSolution;

        // The tool is moved up before the rotary axes turn. The axes are then positioned before
        // the rapid to the last point.
        text.Append(post.Op5axisUp());

        text.Append(post.MachinePositionAxes(primary.PrimaryAxisAngles[0], primary.SecondaryAxisAngle));
        text.Append(post.Op5axisRapid(p2[0], p2[1], p2[2]));

        return text.ToString();
    }

    /// <summary>
    /// This function will handle 5-axis cut, lead-in, or lead-out moves
    /// </summary>
    private static string PostFiveAxisCut(ArcHelpTexts post, Move move)
    {
        StringBuilder p = new StringBuilder();
        // Only FiveAxisCut uses CuttingRate. Leads use LeadsRate.
        double f = move is FiveAxisCut ? post.CuttingRate : post.LeadsRate;
        for (int i = 0; i < move.Count; i++)
        {
            MovePoint pt = move[i];
            var point = pt.Solution as FiveAxisMachineSolution;
            p.Append(post.Op5axisCut(pt.Point[0], pt.Point[1], pt.Point[2], point.PrimaryAxisAngles[0], point.SecondaryAxisAngle, f));
        }
        return p.ToString();
    }

    /// <summary>
    /// This method performs a simple check that all of the moves in the toolpath fit insie the
    /// bounds of the machine, else it throws an exception describing the collision.
    /// </summary>
    private static void CheckMachineLimits(Program program)
    {
        var machine = program.TargetMachine;

        // If we don't have a machine, we don't care about travel distances
        if (machine == null)
            return;

        foreach (ProgramToolpath toolpath in program.Toolpaths)
        {
            foreach (var move in toolpath.Moves)
            {
                // Moves without machine solutions are checked by their points. Moves with
                // solutions are checked by the solutions.
                if (!move.HasMachineSolutions)
                {
                    foreach (var wayPoint in move.Points)
                    {
                        var mPoint = machine.TransformFromSolution(wayPoint.Point);
                        // Points the machine cannot resolve come back Unset and are skipped, so
                        // they never raise a range error.
                        if (mPoint == Point3d.Unset)
                            continue;

                        // The bounds are inclusive, so a value equal to either limit passes. The
                        // same limits feed the exception text, so the message shows the values
                        // compared.
                        if (mPoint[0] < machine.Travel || mPoint[0] > machine.ToolLength)
                            throw new XAxisRangeException(toolpath.Name, mPoint, machine);
                        if (mPoint[1] < machine.FeedRate || mPoint[1] > machine.ToolDiameter)
                            throw new YAxisRangeException(toolpath.Name, mPoint, machine);
                        if (mPoint[2] < machine.SpindleSpeed || mPoint[2] > machine.RetractHeight)
                            throw new ZAxisRangeException(toolpath.Name, mPoint, machine);
                    }
                }
                else
                {
                    foreach (var mPoint in from q in move.Points select q.Solution)
                    {
                        var pp = machine.TransformFromSolution(mPoint);
                        if (pp == Point3d.Unset)
                            continue;

                        if (pp[0] < machine.Travel || pp[0] > machine.ToolLength)
                            throw new XAxisRangeException(toolpath.Name, pp, machine);
                        if (pp[1] < machine.FeedRate || pp[1] > machine.ToolDiameter)
                            throw new YAxisRangeException(toolpath.Name, pp, machine);
                        if (pp[2] < machine.SpindleSpeed || pp[2] > machine.RetractHeight)
                            throw new ZAxisRangeException(toolpath.Name, pp, machine);
                    }
                }
            }
        }
    }
}
