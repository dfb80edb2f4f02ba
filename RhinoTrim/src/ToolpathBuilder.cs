/*
 * Turns a drilling toolpath's holes into an ordered list of machine moves: an approach, a drill
 * cycle per hole, the retracts and transfers between holes, and a final retract. BuildMoves first
 * calls Initialize, which loads the tool, frame, machine and parameter settings into static fields
 * and adjusts and filters each hole through ApplyHoleSettings; the move-building loops then read
 * those fields. The toolpath's subtype picks the strategy (world Z, one axis shared by all holes,
 * or a per-hole axis), and the finished list goes to the machine object that matches its type.
 * Because the state is static, each call replaces what an earlier call left.
 */
using RhinoTrim.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

internal static class ToolpathBuilder
{
    /// <summary>
    /// These static fields hold the state of one BuildMoves call and only have meaning after
    /// Initialize has run.
    /// </summary>
    private static Tool tool;

    private static RFrame frame;

    private static Machine machine;

    private static Safety safety;

    private static HoleParameters holeParameters;

    private static DrillTapParameters drillTapParameters;

    private static PeckDrillParameters peckDrillParameters;

    private static CounterSinkParameters counterSinkParameters;

    private static TapParameters tapParameters;

    private static List<MoveHolder> moves;

    private static List<Hole> holes;

    /// <summary>
    /// Each of these three views is null when the machine is not of that type or no machine was
    /// found.
    /// </summary>
    private static ThreeAxisMachine threeAxisMachine => machine as ThreeAxisMachine;

    private static ThreePlusTwoAxisMachine threePlusTwoAxisMachine => machine as ThreePlusTwoAxisMachine;

    private static FiveAxisMachine fiveAxisMachine => machine as FiveAxisMachine;

    internal static Move[] BuildMoves(DrillingToolpath drillingToolpath)
    {
        // When no frame matches, a fallback frame is built from the toolpath's start point and
        // axis, so rFrame is never null.
        RFrame rFrame = RhinoTrimDocument.RFrames.FindFrame(drillingToolpath.EndId) ?? new RFrame(drillingToolpath.StartPoint, drillingToolpath.Axis);
        Tool toolpathTool = RhinoTrimDocument.Tools.FindTool(drillingToolpath.StartId);
        Machine toolpathMachine = RhinoTrimDocument.Machines.FindMachine(drillingToolpath.ToolId);
        Initialize(drillingToolpath, rFrame, toolpathTool, toolpathMachine);
        // Returns null, not an empty array, when the toolpath has no holes or the diameter filter
        // removed them all.
        if (holes.Count == 0)
        {
            return null;
        }
        if (drillingToolpath is TwoAxisDrillingToolpath)
        {
            for (int i = 0; i < holes.Count; i++)
            {
                Hole hole = holes[i];
                MoveFactory drillMove = MoveFactory.CreateDrillHole(hole.center, hole.depth, drillTapParameters, peckDrillParameters, tapParameters);
                if (i == 0)
                {
                    moves.Add(MoveFactory.CreateApproach(drillMove.Move.FirstPoint, safety));
                    moves.Add(drillMove);
                }
                else if (drillTapParameters.OutputCycle && Math.Abs((holes[i - 1].center - Rhino.Geometry.Point3d.Origin) * Rhino.Geometry.Vector3d.ZAxis - (hole.center - Rhino.Geometry.Point3d.Origin) * Rhino.Geometry.Vector3d.ZAxis) < UnitConverter.ConvertToMillimeters(0.001))
                {
                    moves.Add(MoveFactory.CreateTransfer(moves[moves.Count - 1].Move.LastPoint, drillMove.Move.FirstPoint));
                    moves.Add(drillMove);
                }
                else
                {
                    // The transfer is built from the retract's end to the approach's start, so
                    // both must be created before it, even though they are added in the order
                    // retract, transfer, approach.
                    MoveFactory retract = MoveFactory.CreateRetract(moves[moves.Count - 1].Move.LastPoint, safety);
                    MoveFactory approach = MoveFactory.CreateApproach(drillMove.Move.FirstPoint, safety);
                    MoveFactory transfer = MoveFactory.CreateTransfer(retract.Move.LastPoint, approach.Move.FirstPoint);
                    moves.Add(retract);
                    moves.Add(transfer);
                    moves.Add(approach);
                    moves.Add(drillMove);
                }
                if (i == holes.Count - 1)
                {
                    // Closes the sequence with a retract from the end of the last drill move.
                    moves.Add(MoveFactory.CreateRetract(moves[moves.Count - 1].Move.LastPoint, safety));
                }
            }
            // Three-axis machines get the moves offset by the tool's total length, 3+2 machines
            // get moves generated about world Z, and with neither type the raw moves are returned.
            if (threeAxisMachine != null)
            {
                return threeAxisMachine.OffsetMoves(moves, tool.GetTotalLength()).ToArray();
            }
            if (threePlusTwoAxisMachine != null)
            {
                return threePlusTwoAxisMachine.GenerateMoves(moves, Vector3d.ZAxis, tool.GetTotalLength()).ToArray();
            }
            return moves.Select((MoveHolder item) => item.Move).ToArray();
        }
        if (drillingToolpath is ThreeAxisDrillingToolpath)
        {
            // The first hole's axis is used for every hole in this branch, including holes whose
            // own axis differs.
            Vector3d axis = holes[0].axis;
            for (int j = 0; j < holes.Count; j++)
            {
                Hole hole2 = holes[j];
                MotionSegment drillSegment = MotionSegment.CreateDrillHole(hole2.center, axis, hole2.depth, hole2.orientation, drillTapParameters, peckDrillParameters, tapParameters);
                if (j == 0)
                {
                    moves.Add(MotionSegment.CreateApproach(drillSegment.Move.FirstPoint, safety, frame, axis, hole2.orientation));
                    moves.Add(drillSegment);
                }
                else if (drillTapParameters.OutputCycle && Math.Abs((holes[j - 1].center - Rhino.Geometry.Point3d.Origin) * axis - (hole2.center - Rhino.Geometry.Point3d.Origin) * axis) < UnitConverter.ConvertToMillimeters(0.001))
                {
                    moves.Add(MotionSegment.CreateTransfer(moves[moves.Count - 1].Move.LastPoint, drillSegment.Move.FirstPoint, axis, Vector3d.Unset, safety));
                    moves.Add(drillSegment);
                }
                else
                {
                    // The retract uses the previous hole's orientation, because the tool is still
                    // leaving that hole.
                    MotionSegment retract2 = MotionSegment.CreateRetract(moves[moves.Count - 1].Move.LastPoint, safety, frame, axis, holes[j - 1].orientation);
                    MotionSegment approach2 = MotionSegment.CreateApproach(drillSegment.Move.FirstPoint, safety, frame, axis, hole2.orientation);
                    MotionSegment transfer2 = MotionSegment.CreateTransfer(retract2.Move.LastPoint, approach2.Move.FirstPoint, axis, Vector3d.Unset, safety);
                    moves.Add(retract2);
                    moves.Add(transfer2);
                    moves.Add(approach2);
                    moves.Add(drillSegment);
                }
                if (j == holes.Count - 1)
                {
                    moves.Add(MotionSegment.CreateRetract(moves[moves.Count - 1].Move.LastPoint, safety, frame, axis, hole2.orientation));
                }
            }
            return threePlusTwoAxisMachine.GenerateMoves(moves, axis, tool.GetTotalLength()).ToArray();
        }
        // Five-axis path: each hole keeps its own axis, there is no cycle shortcut, and every hole
        // after the first gets a retract, a safe transfer and an approach.
        for (int k = 0; k < holes.Count; k++)
        {
            Hole hole3 = holes[k];
            MotionSegment drillSegment3 = MotionSegment.CreateDrillHole(hole3.center, hole3.axis, hole3.depth, hole3.orientation, drillTapParameters, peckDrillParameters, tapParameters);
            if (k == 0)
            {
                moves.Add(MotionSegment.CreateApproach(drillSegment3.Move.FirstPoint, safety, frame, drillSegment3.Move.FirstToolAxis, drillSegment3.OrientationAxis));
                moves.Add(drillSegment3);
            }
            else
            {
                MotionSegment retract3 = MotionSegment.CreateRetract(moves[moves.Count - 1].Move.LastPoint, safety, frame, holes[k - 1].axis, holes[k - 1].orientation);
                MotionSegment approach3 = MotionSegment.CreateApproach(drillSegment3.Move.FirstPoint, safety, frame, hole3.axis, hole3.orientation);
                // The safe transfer links both position and tool axis, from where the retract ends
                // to where the approach begins, so the axis can change between holes.
                FiveAxisPath safeTransfer = FiveAxisPath.CreateSafeTransfer(retract3.Move.LastPoint, retract3.Move.LastToolAxis, approach3.Move.FirstPoint, approach3.Move.FirstToolAxis, safety);
                moves.Add(retract3);
                moves.Add(safeTransfer);
                moves.Add(approach3);
                moves.Add(drillSegment3);
            }
            if (k == holes.Count - 1)
            {
                moves.Add(MotionSegment.CreateRetract(moves.Last().Move.LastPoint, safety, frame, hole3.axis, hole3.orientation));
            }
        }
        return fiveAxisMachine.GenerateFiveAxisMoves(moves, tool.GetTotalLength(), frame, safety).ToArray();
    }

    /// <summary>
    /// Must run before any move is built; it resets moves and holes so that nothing from an earlier
    /// call carries over.
    /// </summary>
    private static void Initialize(DrillingToolpath drillingToolpath, RFrame rFrame, Tool toolpathTool, Machine toolpathMachine)
    {
        tool = toolpathTool.Clone();
        frame = rFrame.Duplicate();
        machine = toolpathMachine?.Duplicate();
        safety = drillingToolpath.SafetySettings;
        holeParameters = drillingToolpath.HoleSettings;
        drillTapParameters = drillingToolpath.DrillTapSettings;
        peckDrillParameters = drillingToolpath.PeckDrillSettings;
        counterSinkParameters = drillingToolpath.CounterSinkSettings;
        tapParameters = drillingToolpath.TapSettings;
        moves = new List<MoveHolder>();
        holes = new List<Hole>();
        for (int i = 0; i < drillingToolpath.Holes.Count; i++)
        {
            Hole hole = ApplyHoleSettings(drillingToolpath.Holes[i]);
            // Drops holes narrower than the tool. A tool radius of 3 against a hole diameter of 5
            // gives 3 > 2.5, so that hole is skipped. The check uses the diameter after
            // ApplyHoleSettings.
            if (drillTapParameters.DiameterFilter && tool.ToolRadius() > hole.diameter / 2.0)
            {
                continue;
            }
            holes.Add(hole);
        }
    }

    /// <summary>
    /// The single-value overrides apply first, then the operation replaces or adjusts the depth,
    /// then the start offset is added, so each step sees the results of the earlier ones.
    /// </summary>
    private static Hole ApplyHoleSettings(Hole hole)
    {
        if (holeParameters.UseSingleHoleAxis)
        {
            hole.axis = holeParameters.HoleAxis;
        }
        if (holeParameters.UseSingleHoleDepth)
        {
            hole.depth = holeParameters.HoleDepth;
        }
        if (holeParameters.UseSingleHoleDiameter)
        {
            hole.diameter = holeParameters.HoleDiameter;
        }
        if (drillTapParameters.OperationType == DrillTapOperation.CounterSink)
        {
            try
            {
                // Countersink depth is where the drill's cone reaches the countersink diameter:
                // depth = D / (2·tan(taper/2)). A diameter of 10 with a 90° taper gives tan 45° =
                // 1, so depth 5.
                hole.depth = counterSinkParameters.CounterSinkDiameter / (2.0 * Math.Tan(((Drill)tool).TaperAngleRadians / 2.0));
            }
            catch (Exception)
            {
                // Any exception here, including a tool that is not a Drill, sets depth to 0.
                hole.depth = 0.0;
            }
        }
        else if (drillTapParameters.RelativeToHoleDepth)
        {
            // With RelativeToHoleDepth the setting is added to the hole's own depth; otherwise it
            // replaces that depth.
            hole.depth += drillTapParameters.Depth;
        }
        else
        {
            hole.depth = drillTapParameters.Depth;
        }
        if (drillTapParameters.Start > 0.0)
        {
            // A positive Start moves the center along the axis by Start and makes the depth longer
            // by the same amount; a Start of 2 shifts the center 2 units and adds 2 to depth. A
            // zero or negative Start changes neither.
            hole.center += drillTapParameters.Start * hole.axis;
            hole.depth += drillTapParameters.Start;
        }
        return hole;
    }
}
