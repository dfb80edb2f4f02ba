/*
 * Builds the machine moves for a profile toolpath from its curves. BuildToolpath loads the
 * toolpath's settings, tool, frame and machine into the class's static fields through SetRead,
 * then hands each curve to the builder for the toolpath type: AddTwoAxisProfileCurve,
 * AddThreeAxisProfileCurve, AddDiscProfileCurve or the nested FiveAxisPlanner. Every builder reads
 * those static fields rather than parameters, so SetRead has to run first, and each call replaces
 * the state left by the previous one. The builders offset the curve by tool radius plus stock,
 * repeat it for step-over and step-down passes, raise tab windows, and add overlap and lead moves,
 * returning lists of move holders. BuildToolpath joins those lists with approach, transfer and
 * retract moves and lets the machine object turn them into the returned Move array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using RhinoTrim.Models;

internal static class ToolpathBuilder2 {
	/// <summary>
	/// Settings of the toolpath being built. SetRead assigns them at the start of each
	/// BuildToolpath call, with multipleCutParameters assigned only for two- and three-axis
	/// toolpaths. The builders and the nested planner read these fields directly, so a builder
	/// called on its own would see whatever the last call left here.
	/// </summary>
	private static Tool tool;
	private static RFrame rframe;
	private static Machine machine;
	private static Safety safety;
	private static LeadInOut leadInOut;
	private static ProfileCurveParameters profileCurve;
	private static ProfileCutParameters profileCut;
	private static MultipleCutParameters multipleCutParameters;
	private static TabParameters tabParameters;
	/// <summary>
	/// Holders collected across all curves of the current toolpath. SetRead replaces this with an
	/// empty list, and BuildToolpath appends cut groups and the linking moves between them in
	/// cutting order.
	/// </summary>
	private static List<MoveHolder> moves;

	/// <summary>
	/// Typed views of the machine; each one is null when machine is not an instance of that type.
	/// BuildToolpath checks the 3+2 view before the three-axis view, and the five-axis branch uses
	/// its view without a null check.
	/// </summary>
	private static ThreeAxisMachine threeAxisMachine => machine as ThreeAxisMachine;
	private static ThreePlusTwoAxisMachine threePlusTwoAxisMachine => machine as ThreePlusTwoAxisMachine;
	private static FiveAxisMachine fiveAxisMachine => machine as FiveAxisMachine;

	/// <summary>
	/// Longest polyline step used when arcs or offsets are sampled for three-axis and five-axis
	/// paths. It is half the tool radius, so a tool of radius 6 gives steps of at most 3.
	/// </summary>
	private static double maxOffsetSegmentLength => tool.ToolRadius() / 2.0;
	/// <summary>
	/// Holds 0.25 degrees converted to radians, about 0.00436. It is handed to SimplifyPath on each
	/// ThreeAxisCut and FiveAxisCut after the machine has generated them.
	/// </summary>
	private static double closedSmallCutOffInDegrees = RhinoMath.ToRadians(0.25);
	/// <summary>
	/// Radius limit: the value 200 passed through UnitConverter.ConvertToMillimeters. In
	/// AddThreeAxisProfileCurve, only offset arcs whose radius is below this limit are candidates
	/// for staying arcs on a vertical frame.
	/// </summary>
	private static double minClosedSmallCutOffRad = UnitConverter.ConvertToMillimeters(200.0);

	/// <summary>
	/// Loads the frame, tool and machine named by the toolpath's ids and builds each curve with the
	/// builder for toolpath.Type. It then joins the groups into one sequence: an approach before
	/// the first group, a retract, transfer and approach between groups, and a final retract after
	/// the last. Returns null when no holder was collected. For five-axis toolpaths, fiveAxisErrors
	/// collects every curve's planner errors; otherwise it stays null.
	/// </summary>
	internal static Move[] BuildToolpath(ProfileToolpath toolpath, out InputException[] fiveAxisErrors) {
		var rframe = RhinoTrimDocument.RFrames.FindFrame(toolpath.EndId);
		// A frame not found by EndId is replaced with one built from the toolpath's start point
		// and axis, so rframe is non-null for the rest of the build.
		if (rframe == null) rframe = new RFrame(toolpath.StartPoint, toolpath.Axis);

		var tool = RhinoTrimDocument.Tools.FindTool(toolpath.StartId);
		var machine = RhinoTrimDocument.Machines.FindMachine(toolpath.ToolId);

		// SetRead must run before any builder. It fills the static fields the builders read,
		// resets moves, and for five-axis toolpaths calls FiveAxisPlanner.ApplySettings, which
		// itself reads tool and profileCut.
		SetRead(toolpath, rframe, tool, machine);

		fiveAxisErrors = null;

		// Curves are processed in list order, and their groups appear in the output in that order.
		// Each builder is expected to return at least one holder, because newMoves[0] is read
		// without a check.
		for (int i = 0; i < toolpath.Curves.Count; i++) {
			MoveHolder[] newMoves = null;

			switch (toolpath.Type) {
				case ToolpathType.TwoAxisProfile: {
					newMoves = AddTwoAxisProfileCurve(toolpath.Curves[i] as TwoAxisProfileCurve);
					break;
				}
				case ToolpathType.ThreeAxisProfile: {
					newMoves = AddThreeAxisProfileCurve(toolpath.Curves[i] as ThreeAxisProfileCurve);
					break;
				}
				case ToolpathType.DiscProfile: {
					newMoves = AddDiscProfileCurve(toolpath.Curves[i] as DiscProfileCurve);
					break;
				}
				case ToolpathType.FiveAxisProfile: {
					var myCut = toolpath.Curves[i] as FiveAxisProfileCurve;

					newMoves = FiveAxisPlanner.GenerateSegments(myCut, out InputException[] curveErrors);
					// Errors from each curve are appended, so after two curves with 1 and 2 errors
					// the array holds 3, in curve order.
					fiveAxisErrors = fiveAxisErrors == null ? curveErrors : fiveAxisErrors.Concat(curveErrors).ToArray();
					break;
				}
			}

			// The first curve needs only an approach from the safety height down to its first
			// point, built with the first move's tool and orientation axes.
			if (i == 0) {
				var firstMove = newMoves[0].Move;
				moves.Add(MotionSegment.CreateApproach(
					firstMove.FirstPoint,
					safety,
					rframe,
					firstMove.FirstToolAxis,
					firstMove.FirstOrienationAxis));

				moves.AddRange(newMoves);
			} else {
				// Despite its name, this is the last holder already in moves; its end point is
				// where the tool leaves the previous curve.
				var previousFirstMove = moves[moves.Count - 1].Move;
				var currentFirstMove = newMoves[0].Move;

				var previousRapidUpMove = MotionSegment.CreateRetract(
					previousFirstMove.LastPoint,
					safety,
					rframe,
					previousFirstMove.LastToolAxis,
					previousFirstMove.LastOrientationAxis);

				var currentRapidDownMove = MotionSegment.CreateApproach(
					currentFirstMove.FirstPoint,
					safety,
					rframe,
					currentFirstMove.FirstToolAxis,
					currentFirstMove.FirstOrienationAxis);

				// Linking order matters: retract from the previous end, transfer across at safety
				// height, then approach down to the new start. The transfer is built from the
				// retract's last point and the approach's first point.
				moves.Add(previousRapidUpMove);
				// The transfer kind follows the toolpath type. Two-axis uses a point-to-point
				// transfer, and three-axis and disc use a transfer that keeps the retract's tool
				// axis. Five-axis uses a transfer that also receives the approach's tool axis,
				// which may differ from the retract's.
				switch (toolpath.Type) {
					case ToolpathType.TwoAxisProfile: {
						moves.Add(MoveFactory.CreateTransfer(
							previousRapidUpMove.Move.LastPoint,
							currentRapidDownMove.Move.FirstPoint));

						break;
					}
					case ToolpathType.ThreeAxisProfile:
					case ToolpathType.DiscProfile: {
						moves.Add(MotionSegment.CreateTransfer(
							previousRapidUpMove.Move.LastPoint,
							currentRapidDownMove.Move.FirstPoint,
							previousRapidUpMove.Move.LastToolAxis,
							Vector3d.Unset,
							safety));

						break;
					}
					case ToolpathType.FiveAxisProfile: {
						moves.Add(FiveAxisPath.CreateSafeTransfer(
							previousRapidUpMove.Move.LastPoint,
							previousRapidUpMove.Move.LastToolAxis,
							currentRapidDownMove.Move.FirstPoint,
							currentRapidDownMove.Move.FirstToolAxis,
							safety));

						break;
					}
				}

				moves.Add(currentRapidDownMove);
				moves.AddRange(newMoves);
			}
		}

		// When the toolpath has no curves, moves is still empty here and null is returned.
		if (moves.Count > 0) {
			var lastMove = moves[moves.Count - 1].Move;

			// Closing retract from the end of the last holder, so every non-empty toolpath both
			// starts and ends at safety height.
			moves.Add(MotionSegment.CreateRetract(
				lastMove.LastPoint,
				safety,
				rframe,
				lastMove.LastToolAxis,
				lastMove.LastOrientationAxis));

			List<Move> newMoveList = new List<Move>();
			// The holders become final moves through the machine. Two-axis holders are taken as
			// they are. Three-axis and disc holders go through the 3+2 machine (with frame Z and
			// total tool length) or else the three-axis machine, and five-axis holders go through
			// the five-axis machine. When the machine is neither 3+2 nor three-axis, a three-axis
			// or disc toolpath returns an empty array.
			switch (toolpath.Type) {
				case ToolpathType.TwoAxisProfile: {
					newMoveList.AddRange(moves.Select(item => item.Move));
					break;
				}
				case ToolpathType.ThreeAxisProfile:
				case ToolpathType.DiscProfile: {
					if (threePlusTwoAxisMachine != null) {
						newMoveList.AddRange(threePlusTwoAxisMachine.GenerateMoves(moves, rframe.ZDirection, tool.GetTotalLength()));
					} else if (threeAxisMachine != null) {
						newMoveList.AddRange(threeAxisMachine.OffsetMoves(moves, tool.GetTotalLength()));
					}

					// Only cuts of type ThreeAxisCut produced by the machine are simplified; other
					// moves in the list stay as generated.
					foreach (var threeAxisCut in newMoveList.OfType<ThreeAxisCut>()) {
						threeAxisCut.SimplifyPath(closedSmallCutOffInDegrees);
					}

					break;
				}
				case ToolpathType.FiveAxisProfile: {
					newMoveList.AddRange(fiveAxisMachine.GenerateFiveAxisMoves(moves, tool.GetTotalLength(), rframe, safety));
					foreach (var fiveAxisCut in newMoveList.OfType<FiveAxisCut>()) {
						fiveAxisCut.SimplifyPath(closedSmallCutOffInDegrees);
					}

					break;
				}
			}

			return newMoveList.ToArray();
		}

		return null;
	}

	/// <summary>
	/// Copies the toolpath's settings into the static fields. multipleCutParameters is assigned
	/// only for two- and three-axis toolpaths and keeps its earlier value otherwise; the disc
	/// builder does not read it.
	/// </summary>
	private static void SetRead(ProfileToolpath toolpath, RFrame rf, Tool t, Machine m) {
		tool = t;
		rframe = rf;
		machine = m;
		safety = toolpath.SafetySettings;
		leadInOut = toolpath.LeadInOut;
		profileCurve = toolpath.CurveParameters;
		profileCut = toolpath.CutParameters;
		tabParameters = toolpath.TabParameters;
		moves = new List<MoveHolder>();

		switch (toolpath.Type) {
			case (ToolpathType.TwoAxisProfile): {
				multipleCutParameters = (toolpath as TwoAxisProfileToolpath).CutParameters3;
				break;
			}
			case (ToolpathType.ThreeAxisProfile): {
				multipleCutParameters = (toolpath as ThreeAxisProfileToolpath).CutParameters2;
				break;
			}
			// This call comes after tool and profileCut are set, because ApplySettings reads both
			// through effectiveRadius and profileCut.Tolerance.
			case (ToolpathType.FiveAxisProfile): {
				FiveAxisPlanner.ApplySettings(toolpath as FiveAxisProfileToolpath);
				break;
			}
		}
	}

	/// <summary>
	/// Builds every pass of one two-axis curve in the world XY plane. The curve is flattened to Z
	/// equal to AxialOffset, oriented, reseamed, offset into step-over passes and copied upward
	/// into step-down levels. Each pass then gets tabs, overlap and lead moves. Passes are emitted
	/// from the highest level down and, within a level, from the outermost offset inward, with
	/// links between them.
	/// </summary>
	private static MoveHolder[] AddTwoAxisProfileCurve(TwoAxisProfileCurve profileCurve) {
		var curve = profileCurve.Curve.DuplicateCurve();
		var plane = new Plane(new Point3d(0, 0, profileCut.AxialOffset), Vector3d.ZAxis);

		// A non-planar curve is projected onto the horizontal working plane at AxialOffset; a
		// planar one is only shifted so its start lies on that plane. A planar curve at Z=5 with
		// AxialOffset 2 is translated by -3.
		if (!curve.IsPlanar(profileCut.Tolerance)) {
			curve = Curve.ProjectToPlane(curve, plane);

			if (curve == null) {
				throw new CurveSurfaceException(profileCurve.Curve, plane);
			}

			curve = CurveGeometryHelpers.ToPolyCurve(curve);
		} else {
			curve.Translate(0.0, 0.0, profileCut.AxialOffset - curve.PointAtStart.Z);
		}

		if (!profileCurve.Direction) {
			curve.Reverse();
		}

		// For a closed curve the seam moves to the point nearest the chosen start point. If no
		// closest point is found, the seam stays where it was.
		if (profileCurve.IsClosed) {
			if (curve.ClosestPoint(profileCurve.StartPoint, out double seamT)) {
				curve.ChangeClosedCurveSeam(seamT);
			}
		}

		// Step-over pass count is StepOverCount + 1 when an increment is set, else 1, plus one
		// more for a finish pass. Increment 1, count 3 and finish 0.2 give 5 passes.
		int cutCount = multipleCutParameters.StepOverIncrement > 0 ? multipleCutParameters.StepOverCount + 1 : 1;
		if (multipleCutParameters.StepOverFinish > 0) cutCount++;

		// Distance from the driven curve to the tool center. It is zero when the tool center
		// follows the curve, otherwise tool radius plus stock thickness; radius 3 with thickness
		// 0.5 gives 3.5.
		var offset = ToolpathBuilder2.profileCurve.DriveCenterOfTool ? 0.0 : tool.ToolRadius() + profileCut.Thickness;

		PolyCurve[] initialCurves;

		// Only offset passes get step-overs. Pass 0 is the curve offset by the full distance. Each
		// later pass is offset from the one before on the same side: pass 1 by the finish amount
		// when one is set, the rest by the increment. Higher indices therefore lie further from
		// the curve.
		if (offset > 0.0) {
			var firstCurve = curve.DuplicateCurve();
			firstCurve = CurveGeometryHelpers.OffsetCurveOrThrow(
				firstCurve,
				Vector3d.ZAxis,
				offset,
				profileCurve.Side,
				ToolpathBuilder2.profileCurve.CornerStyle);

			initialCurves = new PolyCurve[cutCount];
			initialCurves[0] = CurveGeometryHelpers.KeepPlanarArcSegments(
				firstCurve,
				profileCut.Tolerance,
				0.0,
				profileCut.OutputArcs);

			for (int i = 1; i < cutCount; i++) {
				double increment =
					(i == 1 && multipleCutParameters.StepOverFinish > 0) ?
						multipleCutParameters.StepOverFinish :
						multipleCutParameters.StepOverIncrement;
				var newCurve = CurveGeometryHelpers.OffsetCurveOrThrow(
					firstCurve,
					Vector3d.ZAxis,
					increment,
					profileCurve.Side,
					ToolpathBuilder2.profileCurve.CornerStyle);

				initialCurves[i] = CurveGeometryHelpers.KeepPlanarArcSegments(
					newCurve,
					profileCut.Tolerance,
					0.0,
					profileCut.OutputArcs);

				// The next offset is taken from this pass's raw offset curve, not from the
				// arc-kept copy stored in initialCurves.
				firstCurve = newCurve.DuplicateCurve();
			}
		} else {
			// Driving the tool center gives a single pass, even when step-over values are set.
			initialCurves = new PolyCurve[] {
				CurveGeometryHelpers.KeepPlanarArcSegments(
					curve.DuplicateCurve(),
					profileCut.Tolerance,
					0.0,
					profileCut.OutputArcs)};
		}

		// Step-down levels use the same count rule. Level 0 is the pass set at the working plane,
		// and each later level is a copy of the one before raised along Z, with level 1 raised by
		// the finish amount when one is set. Increment 2, count 2 and finish 0.5 give levels at 0,
		// 0.5, 2.5 and 4.5 above the working plane.
		cutCount = multipleCutParameters.StepDownIncrement > 0 ? multipleCutParameters.StepDownCount + 1 : 1;
		if (multipleCutParameters.StepDownFinish > 0) cutCount++;

		var profileCurves = new PolyCurve[cutCount][];
		profileCurves[0] = initialCurves;
		for (int i = 1; i < cutCount; i++) {
			double increment =
				(i == 1 && multipleCutParameters.StepDownFinish > 0) ?
					multipleCutParameters.StepDownFinish :
					multipleCutParameters.StepDownIncrement;
			profileCurves[i] = new PolyCurve[initialCurves.Length];
			for (int j = 0; j < initialCurves.Length; j++) {
				var copiedCurve = profileCurves[i - 1][j].DuplicateCurve() as PolyCurve;
				copiedCurve.Translate(new Vector3d(0, 0, increment));
				profileCurves[i][j] = copiedCurve;
			}
		}

		// True only for open curves when passes need not all keep the cut direction. The passes
		// may then alternate direction.
		bool enforceDirection = !ToolpathBuilder2.profileCurve.EnforceCutDirectionEveryPass && !profileCurve.IsClosed;

		// A lead-in is needed for any extend distance. An arc lead counts only when the tool is
		// offset from the curve.
		bool needsLeadIn =
			leadInOut.LeadInExtendDistance > 0.0 ||
			((!ToolpathBuilder2.profileCurve.DriveCenterOfTool) &&
				(leadInOut.LeadInArcRad > 0.0 && leadInOut.LeadInArcAngle > 0.0));
		bool needsLeadOut =
			leadInOut.LeadOutExtendDistance > 0.0 ||
			((!ToolpathBuilder2.profileCurve.DriveCenterOfTool) &&
				(leadInOut.LeadOutArcRad > 0.0 && leadInOut.LeadOutArcAngle > 0.0));

		List<MoveHolder> sv = new List<MoveHolder>();

		// Levels are cut from the highest down to level 0. Within a level, the passes run from the
		// outermost offset to pass 0.
		for (int i = profileCurves.Length - 1; i > -1; i--) {
			List<MoveHolder> moveList = new List<MoveHolder>();
			// Alternation seed, toggled after every pass. It makes pass 0 on level 0, the last
			// cut, always keep the curve's own direction. With several passes per level, pass j =
			// 0 is never reversed; with a single pass, only odd levels are reversed.
			bool reverse = initialCurves.Length % 2 == 0 ||
				(initialCurves.Length == 1 && i % 2 == 1);

			for (int j = initialCurves.Length - 1; j > -1; j--) {
				var pycrv = profileCurves[i][j];
				var side = profileCurve.Side;
				// With the tool center driven, odd levels are simply reversed and the side is left
				// alone. For offset passes, a reversal also swaps the side later passed to the
				// lead moves.
				if (ToolpathBuilder2.profileCurve.DriveCenterOfTool && enforceDirection) {
					if (i % 2 == 1)
						pycrv.Reverse();
				} else if (enforceDirection && reverse) {
					side = (side == CurveSide.Right) ? CurveSide.Left : CurveSide.Right;
					pycrv.Reverse();
				}
				reverse = !reverse;

				// On a closed curve with an overlap distance, the pass is lengthened past the
				// seam. Half the overlap is split off each end of the loop, and the pass becomes
				// the last half piece, the whole loop, then the first half piece. A loop of length
				// 100 with overlap 4 is split at lengths 2 and 98; the pass starts 2 before the
				// seam, ends 2 after it, and is 104 long.
				bool splitForOverlap = profileCurve.IsClosed && (leadInOut.OverlapDistance > 0);
				// use these if we choose to split for overlap
				var leadOutEndPoint = Point3d.Unset;
				var leadOutArc = Arc.Unset;
				var leadInStartTangent = Vector3d.Unset;

				if (splitForOverlap) {
					// The split parameters are the domain start and the parameters at half the
					// overlap from each end; LengthParameter overwrites the MaxValue entries.
					var parameters = new double[3] { pycrv.Domain[0], Double.MaxValue, Double.MaxValue };
					bool startOk = pycrv.LengthParameter(leadInOut.OverlapDistance / 2.0, out parameters[1]);
					bool endOk = pycrv.LengthParameter(pycrv.GetLength() - leadInOut.OverlapDistance / 2.0, out parameters[2]);

					if (!startOk || !endOk) throw new OffsetException(leadInOut.OverlapDistance, pycrv.DuplicateCurve());
					// A split that does not yield exactly three pieces is reported as an offset
					// failure for this overlap distance.
					var splitCurves = pycrv.Split(parameters);
					if (splitCurves == null || splitCurves.Length != 3) throw new OffsetException(leadInOut.OverlapDistance, pycrv.DuplicateCurve());

					// Despite their names, leadIn is the first half-overlap piece, which goes at
					// the end of the pass, and leadOut is the last piece, which goes first.
					// overlap is the middle of the loop.
					var leadIn = CurveGeometryHelpers.KeepPlanarArcSegments(splitCurves[0], profileCut.Tolerance, 0, profileCut.OutputArcs);
					var overlap = CurveGeometryHelpers.KeepPlanarArcSegments(splitCurves[1], profileCut.Tolerance, 0, profileCut.OutputArcs);
					var leadOut = CurveGeometryHelpers.KeepPlanarArcSegments(splitCurves[2], profileCut.Tolerance, 0, profileCut.OutputArcs);

					// Segments are copied into a fresh PolyCurve in the order last piece, full
					// loop, first piece.
					var convertedPolyCrv = new PolyCurve();
					for (int k = 0; k < leadOut.SegmentCount; k++) {
						convertedPolyCrv.AppendSegment(leadOut.SegmentCurve(k));
					}
					for (int k = 0; k < pycrv.SegmentCount; k++) {
						convertedPolyCrv.AppendSegment(pycrv.SegmentCurve(k));
					}
					for (int k = 0; k < leadIn.SegmentCount; k++) {
						convertedPolyCrv.AppendSegment(leadIn.SegmentCurve(k));
					}
					pycrv = convertedPolyCrv.DuplicatePolyCurve();

					// The last segment of the middle piece supplies the point before the seam: the
					// second-to-last polyline vertex or, for an arc, the arc itself. The lead-in
					// direction uses it because Count-2 of the lengthened pass lies past the seam.
					var lastLeadOutSegment = overlap.SegmentCurve(overlap.SegmentCount - 1);
					if (lastLeadOutSegment is PolylineCurve polyCrv)
						leadOutEndPoint = polyCrv.Point(polyCrv.PointCount - 2);
					else if (lastLeadOutSegment is ArcCurve arcCrv) {
						leadOutArc = arcCrv.Arc;
					} else throw new OffsetException(leadInOut.OverlapDistance, pycrv.DuplicateCurve());

					// The first segment of the middle piece gives the cut direction just after the
					// seam, which later steers the lead-out choice.
					var firstLeadInSegment = overlap.SegmentCurve(0);
					if (firstLeadInSegment is PolylineCurve polyCrv2)
						leadInStartTangent = polyCrv2.Point(1) - polyCrv2.Point(0);
					else if (firstLeadInSegment is ArcCurve arcCrv2) {
						leadInStartTangent = arcCrv2.TangentAtStart;
					} else throw new OffsetException(leadInOut.OverlapDistance, pycrv.DuplicateCurve());
				}

				// Tabs are added only when tab points exist and both tab height and length are
				// positive.
				if (profileCurve.Tabs.Length > 0 && tabParameters.TabHeight > 0.0 && tabParameters.TabLength > 0.0) {
					// Height of this pass above the working plane. Only passes lower than the tab
					// height get tabs: with TabHeight 3, passes at 0 and 2 get them and one at 4.5
					// does not.
					double currCutDepth = pycrv.PointAtStart.Z - profileCut.AxialOffset;
					if (currCutDepth < tabParameters.TabHeight) {
						pycrv = AddTabs(pycrv, profileCurve.Tabs, profileCurve.IsClosed, currCutDepth);
					}
				}

				var curveMove = MoveFactory.FromPolyCurve(pycrv);
				MoveHolder leadInMove = null;
				MoveHolder leadOutMove = null;

				// Lead-in direction: for an open pass, the start direction (arc tangent or first
				// chord). For a closed pass, it is computed from the points around the seam. When
				// the pass was lengthened for overlap, the point before the seam comes from the
				// middle piece instead of Count-2.
				if (needsLeadIn) {
					Vector3d tangent = Vector3d.Unset;
					if (!profileCurve.IsClosed) {
						if (curveMove.Move.FirstMovePoint.IsArcMove) {
							tangent = new ArcCurve(curveMove.Move.FirstMovePoint.Arc).TangentAtStart;
						} else {
							tangent = curveMove.Move.Points[1].Point - curveMove.Move.Points[0].Point;
							tangent.Unitize();
						}
					} else if (!splitForOverlap) {
						tangent = LeadIn.ComputeLeadInDirection(
							curveMove.Move.Points[curveMove.Move.Count - 2],
							curveMove.Move.FirstMovePoint,
							curveMove.Move.Points[1],
							Vector3d.ZAxis,
							profileCurve.Side);
					} else {
						MovePoint mp;
						if (leadOutEndPoint != Point3d.Unset) {
							mp = new MovePoint(leadOutEndPoint, Vector3d.ZAxis);
						} else {
							mp = new MovePoint(leadOutArc, true, Vector3d.ZAxis);
						}

						tangent = LeadIn.ComputeLeadInDirection(
							mp,
							curveMove.Move.FirstMovePoint,
							curveMove.Move.Points[1],
							Vector3d.ZAxis,
							profileCurve.Side);
					}

					// An unset or non-unit direction, such as one from two coincident points,
					// falls back to the flattened curve's tangent at the pass start, after a
					// string-table message is printed.
					if (tangent == Vector3d.Unset || !tangent.IsUnitVector) {
						RhinoApp.WriteLine(StringTable.GetString(14011));
						double t;
						curve.ClosestPoint(curveMove.Move.FirstPoint, out t);

						tangent = curve.TangentAt(t);
					}

					// Lead moves use the possibly swapped side, while the direction above was
					// computed with the curve's own side.
					leadInMove = MoveFactory.CreateLeadIn(
						leadInOut,
						curveMove.Move.FirstPoint,
						tangent,
						side,
						profileCut.Tolerance,
						profileCut.OutputArcs);
				}

				// The lead-out direction mirrors the lead-in. Open passes use the end chord or arc
				// tangent, and closed passes a seam-based computation. Overlap passes choose
				// between the backward direction of the last segment and the direction saved just
				// after the seam.
				if (needsLeadOut) {
					Vector3d endTangent = Vector3d.Unset;
					if (!profileCurve.IsClosed) {
						if (curveMove.Move.Points[curveMove.Move.Count - 2].IsArcMove) {
							endTangent = new ArcCurve(curveMove.Move.Points[curveMove.Move.Count - 2].Arc).TangentAtEnd;
						} else {
							endTangent = curveMove.Move.LastMovePoint.Point - curveMove.Move.Points[curveMove.Move.Count - 2].Point;
							endTangent.Unitize();
						}
					} else if (!splitForOverlap) {
						endTangent = LeadOut.ComputeLeadOutDirection(
							curveMove.Move.Points[curveMove.Move.Count - 2],
							curveMove.Move.FirstMovePoint,
							curveMove.Move.Points[1],
							Vector3d.ZAxis,
							profileCurve.Side);
					} else {
						var lastMovePoint = curveMove.Move.Points[curveMove.Move.Count - 2];
						var lastPointTangent = Vector3d.Unset;

						if (lastMovePoint.IsArcMove) {
							lastPointTangent = new ArcCurve(lastMovePoint.Arc).TangentAtEnd;
							lastPointTangent.Reverse();
						} else {
							lastPointTangent = lastMovePoint.Point - curveMove.Move.LastPoint;
						}

						endTangent = LeadOut.ChooseOutDirection(
							lastPointTangent,
							leadInStartTangent,
							Vector3d.ZAxis,
							profileCurve.Side);
					}

					if (endTangent == Vector3d.Unset || !endTangent.IsUnitVector) {
						RhinoApp.WriteLine(StringTable.GetString(14090));
						double t;
						curve.ClosestPoint(curveMove.Move.LastPoint, out t);
						endTangent = curve.TangentAt(t);
					}

					leadOutMove = MoveFactory.CreateLeadOut(
						leadInOut,
						curveMove.Move.LastPoint,
						endTangent,
						side,
						profileCut.Tolerance,
						profileCut.OutputArcs);
				}

				// Every pass except the first on a level is linked to the end of the previous one.
				// A straight link is used when allowed and the gap is under three times the larger
				// step-over value; increment 1 and finish 0.2 give a limit of 3. Otherwise the
				// tool retracts, crosses at safety height and comes back down.
				if (j < initialCurves.Length - 1) {
					var previousCurveEndPoint = moveList[moveList.Count - 1].Move.LastPoint;
					// The link target is the lead-in start when there is a lead-in, since it runs
					// before the pass.
					var currentCurveStartPoint = leadInMove == null ? curveMove.Move.FirstPoint : leadInMove.Move.FirstPoint;
					if (multipleCutParameters.UseStraightStepOverLinks &&
						previousCurveEndPoint.DistanceTo(currentCurveStartPoint) <
							3.0 * Math.Max(multipleCutParameters.StepOverIncrement, multipleCutParameters.StepOverFinish)) {
						moveList.Add(MoveFactory.CreateStraightLink(
							previousCurveEndPoint,
							currentCurveStartPoint));
					} else {
						var rapidUp = MoveFactory.CreateRetract(previousCurveEndPoint, safety);
						var rapidDown = MoveFactory.CreateApproach(currentCurveStartPoint, safety);
						var moveUpOver = MoveFactory.CreateTransfer(
							rapidUp.Move.LastPoint,
							rapidDown.Move.FirstPoint);

						moveList.Add(rapidUp);
						moveList.Add(moveUpOver);
						moveList.Add(rapidDown);
					}
				}

				// Each pass contributes lead-in, cut and lead-out in that order.
				if (leadInMove != null)
					moveList.Add(leadInMove);
				moveList.Add(curveMove);
				if (leadOutMove != null)
					moveList.Add(leadOutMove);
			}

			// Every level after the first is linked the same way, using the step-down values for
			// the straight-link limit. The link runs from the last move of the previous level to
			// the first move of this one.
			if (i < profileCurves.Length - 1) {
				var previousCurveEndPoint = sv[sv.Count - 1].Move.LastPoint;
				var currentCurveStartPoint = moveList[0].Move.FirstPoint;

				if (multipleCutParameters.UseStraightStepDownLinks &&
					(previousCurveEndPoint.DistanceTo(currentCurveStartPoint) <
						3 * Math.Max(multipleCutParameters.StepDownIncrement, multipleCutParameters.StepDownFinish))) {
					sv.Add(MoveFactory.CreateStraightLink(
						previousCurveEndPoint,
						currentCurveStartPoint));
				} else {
					var rapidUp = MoveFactory.CreateRetract(previousCurveEndPoint, safety);
					var rapidDown = MoveFactory.CreateApproach(currentCurveStartPoint, safety);
					var moveUpOver = MoveFactory.CreateTransfer(
						rapidUp.Move.LastPoint,
						rapidDown.Move.FirstPoint);

					sv.Add(rapidUp);
					sv.Add(moveUpOver);
					sv.Add(rapidDown);
				}
			}

			sv.AddRange(moveList);
		}

		// The result covers the whole curve (all levels, passes, leads and links) but not the
		// approach before it or the retract after it.
		return sv.ToArray();
	}

	/// <summary>
	/// Builds every pass of one three-axis curve along the frame's Z axis. Offsets are computed on
	/// the curve flattened onto a plane normal to frame Z. Every offset point is then cast back
	/// along frame Z onto the 3D curve, so passes follow its height. Step-down, alternation,
	/// overlap, tabs, leads and links follow the two-axis builder, with frame Z in place of world
	/// Z.
	/// </summary>
	private static MoveHolder[] AddThreeAxisProfileCurve(ThreeAxisProfileCurve profileCurve) {
		var crv = CurveGeometryHelpers.ToPolyCurve(profileCurve.Curve.DuplicateCurve());

		if (!profileCurve.Direction)
			crv.Reverse();

		if (profileCurve.IsClosed && crv.ClosestPoint(profileCurve.StartPoint, out double seamT)) {
			crv.ChangeClosedCurveSeam(seamT);
		}

		int cutCount = multipleCutParameters.StepOverIncrement > 0 ? multipleCutParameters.StepOverCount + 1 : 1;
		if (multipleCutParameters.StepOverFinish > 0) cutCount++;

		var offset = ToolpathBuilder2.profileCurve.DriveCenterOfTool ? 0.0 : tool.ToolRadius() + profileCut.Thickness;

		PolyCurve[] initialCurves;

		if (offset > 0.0) {
			// Projection plane through the world origin, normal to frame Z. The bounding box below
			// is measured in this plane's coordinates, so its Z range is height along frame Z.
			var origin = new Plane(Point3d.Origin, rframe.ZDirection);
			var newCrv = Curve.ProjectToPlane(crv, origin);

			if (newCrv == null) {
				throw new CurveSurfaceException(newCrv, origin);
			}

			// The first offset is taken on the flattened curve. Each later step-over is offset
			// from the previous flattened offset, so all offsets stay in the projection plane
			// until they are lifted.
			Curve firstCurve = CurveGeometryHelpers.OffsetCurveOrThrow(
				newCrv,
				rframe.ZDirection,
				offset,
				profileCurve.Side,
				ToolpathBuilder2.profileCurve.CornerStyle);

			firstCurve = CurveGeometryHelpers.ToPolyCurve(firstCurve);
			initialCurves = new PolyCurve[cutCount];
			// Non-arc segments are approximated with polyline steps no longer than half the tool
			// radius, which sets how often the lifting below samples the height.
			initialCurves[0] = CurveGeometryHelpers.ApproximateNonArcSegments(
				firstCurve,
				profileCut.Tolerance,
				maxOffsetSegmentLength);

			for (int i = 1; i < cutCount; i++) {
				double increment =
					(i == 1 && multipleCutParameters.StepOverFinish > 0) ?
						multipleCutParameters.StepOverFinish :
						multipleCutParameters.StepOverIncrement;

				Curve newCurve = CurveGeometryHelpers.OffsetCurveOrThrow(
					firstCurve,
					rframe.ZDirection,
					increment,
					profileCurve.Side,
					ToolpathBuilder2.profileCurve.CornerStyle);

				newCurve = CurveGeometryHelpers.ToPolyCurve(newCurve);
				initialCurves[i] = CurveGeometryHelpers.ApproximateNonArcSegments(
					newCurve,
					profileCut.Tolerance,
					maxOffsetSegmentLength);
				firstCurve = newCurve.DuplicateCurve();
			}

			// Lifts each flattened pass back onto the 3D curve one segment at a time, building a
			// new PolyCurve per pass.
			var newInitialCurves = new List<PolyCurve>();

			// Arcs may be kept only on a frame reported vertical, with arc output on.
			bool isVertical = rframe.IsVertical() && profileCut.OutputArcs;
			var bBox = crv.GetBoundingBox(origin);
			// The curve counts as flat when its height range along frame Z is within
			// PlanarCutTolerance. A flat curve is lifted by a single vector, to its lowest height
			// plus AxialOffset. Heights 4.0 to 4.02 with tolerance 0.05 and offset 1 give a lift
			// of 5 along frame Z.
			var flatSurface = bBox.Max.Z - bBox.Min.Z <= profileCut.PlanarCutTolerance;
			var translationVector = (bBox.Min.Z + profileCut.AxialOffset) * rframe.ZDirection;

			for (int i = 0; i < initialCurves.Length; i++) {
				var convertedPolyCrv = new PolyCurve();
				var initialCurve = initialCurves[i];

				for (int j = 0; j < initialCurve.SegmentCount; j++) {
					var segment = initialCurve.SegmentCurve(j);
					bool newSegmentCreated = false;

					// An arc under the radius limit stays an arc only when the 3D curve under it
					// is level. The arc's end points are matched to the flattened curve and cast
					// along frame Z onto the 3D curve, and the piece of 3D curve between the two
					// hits is tested.
					if (isVertical && segment is ArcCurve arc && arc.Radius < minClosedSmallCutOffRad) {
						Point3d startPoint = arc.PointAtStart;
						Point3d endPoint = arc.PointAtEnd;

						newCrv.ClosestPoint(startPoint, out double closestStartT);
						newCrv.ClosestPoint(endPoint, out double closestEndT);

						var pCrvStart = newCrv.PointAt(closestStartT);
						var closestEndPoint = newCrv.PointAt(closestEndT);

						var normalLineStart = new Line(pCrvStart, pCrvStart + rframe.ZDirection);
						var normalLineEnd = new Line(closestEndPoint, closestEndPoint + rframe.ZDirection);
						if (!CurveGeometryHelpers.TryIntersectLine(crv, normalLineStart, out Point3d pStart, out _))
							throw new Exception(StringTable.GetString(14298));
						if (!CurveGeometryHelpers.TryIntersectLine(crv, normalLineEnd, out Point3d pEnd, out _))
							throw new Exception(StringTable.GetString(14298));

						crv.ClosestPoint(pStart, out double startParameter);
						crv.ClosestPoint(pEnd, out double endParameter);

						Curve plineCurve = null;

						// When the pass is a single segment, the whole 3D curve is tested instead
						// of a trimmed piece.
						if (initialCurve.SegmentCount == 1) {
							plineCurve = crv.DuplicateCurve();
						} else {
							plineCurve = CurveGeometryHelpers.GetTrimmedSegment(crv, startParameter, endParameter);
						}

						if (plineCurve != null) {
							// On a flat curve every piece counts as level. Otherwise the piece
							// must lie in a plane whose normal is parallel to frame Z, in either
							// direction.
							bool isPlanarArc = flatSurface;

							if (!flatSurface) {
								// make sure is a horizontal surface
								if (plineCurve.TryGetPlane(out Plane segmentPlane, profileCut.Tolerance)) {
									isPlanarArc = segmentPlane.Normal.IsParallelTo(rframe.ZDirection) != 0;
								}
							}

							if (isPlanarArc) {
								// create an arccurve
								newSegmentCreated = true;

								// The kept arc is moved by the flat lift, or else by the height
								// difference found at its start plus AxialOffset.
								var arcResult = arc.DuplicateCurve();
								if (flatSurface) {
									arcResult.Translate(translationVector);
								} else {
									arcResult.Translate(pStart - pCrvStart + profileCut.AxialOffset * rframe.ZDirection);
								}

								convertedPolyCrv.AppendSegment(arcResult);
							}
						}
					}

					// Other segments become polylines, with arcs sampled, and each vertex is
					// lifted on its own. A vertex of an outer pass is first carried back through
					// each inner pass's curve by closest points, down to pass 0 and then to the
					// flattened curve. It therefore takes the height of the curve point it was
					// offset from.
					if (!newSegmentCreated) {
						Polyline polyline;

						if (segment is ArcCurve arcCurve) {
							polyline = CurveGeometryHelpers.PolylineAlongCurveSegments(
								arcCurve,
								profileCut.Tolerance,
								maxOffsetSegmentLength);
						} else {
							polyline = (segment as PolylineCurve).ToPolyline();
						}

						var projectedPonts = new List<Point3d>();
						for (int k = 0; k < polyline.Count; k++) {
							var currPt = polyline[k];

							if (flatSurface) {
								projectedPonts.Add(currPt + translationVector);
							} else {
								var pt = currPt;
								double t;
								for (int l = i; l > -1; l--) {
									initialCurves[l].ClosestPoint(pt, out t);
									pt = initialCurves[l].PointAt(t);
								}

								newCrv.ClosestPoint(pt, out t);
								pt = newCrv.PointAt(t);

								var normalLine = new Line(pt, pt + rframe.ZDirection);
								if (CurveGeometryHelpers.TryIntersectLine(crv, normalLine, out Point3d castPt, out _)) {
									// The lift is the cast point's height difference from the
									// flattened point, plus AxialOffset along frame Z. A cast that
									// misses the 3D curve aborts the build.
									projectedPonts.Add(currPt + (castPt - pt) + profileCut.AxialOffset * rframe.ZDirection);
								} else {
									throw new Exception(StringTable.GetString(14298));
								}
							}
						}

						convertedPolyCrv.AppendSegment(new PolylineCurve(projectedPonts));
					}
				}

				// A closed curve whose lifted pass does not close within tolerance is closed
				// explicitly.
				if (profileCurve.IsClosed && !convertedPolyCrv.IsClosed) {
					convertedPolyCrv.MakeClosed(profileCut.Tolerance);
				}

				newInitialCurves.Add(convertedPolyCrv);
			}

			initialCurves = newInitialCurves.ToArray();
		} else {
			// Driving the tool center skips flattening: the 3D curve is shifted by AxialOffset
			// along frame Z and used as the single pass.
			var initialCurve = crv.DuplicateCurve();
			initialCurve.Translate(profileCut.AxialOffset * rframe.ZDirection);

			initialCurves = new PolyCurve[] {
				CurveGeometryHelpers.ApproximateSegmentsKeepingArcs(
					initialCurve,
					profileCut.Tolerance,
					0.0,
					rframe.ZDirection,
					profileCut.OutputArcs)
			};
		}

		// Step-down copies are raised along frame Z, by the finish amount first when one is set.
		cutCount = multipleCutParameters.StepDownIncrement > 0 ? multipleCutParameters.StepDownCount + 1 : 1;
		if (multipleCutParameters.StepDownFinish > 0)
			cutCount++;

		var profileCurves = new PolyCurve[cutCount][];
		profileCurves[0] = initialCurves;

		for (int i = 1; i < cutCount; i++) {
			double increment =
				(i == 1 && multipleCutParameters.StepDownFinish > 0) ?
					multipleCutParameters.StepDownFinish :
					multipleCutParameters.StepDownIncrement;
			profileCurves[i] = new PolyCurve[initialCurves.Length];

			for (int j = 0; j < initialCurves.Length; j++) {
				var copiedCurve = profileCurves[i - 1][j].DuplicateCurve() as PolyCurve;
				copiedCurve.Translate(increment * rframe.ZDirection);
				profileCurves[i][j] = copiedCurve;
			}
		}

		bool enforceDirection = !ToolpathBuilder2.profileCurve.EnforceCutDirectionEveryPass && !profileCurve.IsClosed;

		bool needsLeadIn =
			leadInOut.LeadInExtendDistance > 0.0 ||
			((!ToolpathBuilder2.profileCurve.DriveCenterOfTool) &&
				(leadInOut.LeadInArcRad > 0.0 && leadInOut.LeadInArcAngle > 0.0));
		bool needsLeadOut =
			leadInOut.LeadOutExtendDistance > 0.0 ||
			((!ToolpathBuilder2.profileCurve.DriveCenterOfTool) &&
				(leadInOut.LeadOutArcRad > 0.0 && leadInOut.LeadOutArcAngle > 0.0));

		List<MoveHolder> sv = new List<MoveHolder>();

		for (int i = profileCurves.Length - 1; i > -1; i--) {
			List<MoveHolder> moveList = new List<MoveHolder>();
			bool reverse = initialCurves.Length % 2 == 0 ||
				(initialCurves.Length == 1 && i % 2 == 1);

			for (int j = initialCurves.Length - 1; j > -1; j--) {
				var pycrv = profileCurves[i][j];
				var side = profileCurve.Side;
				if (ToolpathBuilder2.profileCurve.DriveCenterOfTool && enforceDirection) {
					if (i % 2 == 1)
						pycrv.Reverse();
				} else if (enforceDirection && reverse) {
					side = (side == CurveSide.Right) ? CurveSide.Left : CurveSide.Right;
					pycrv.Reverse();
				}
				reverse = !reverse;

				bool splitForOverlap = profileCurve.IsClosed && (leadInOut.OverlapDistance > 0);
				// use these if we choose to split for overlap
				var leadOutEndPoint = Point3d.Unset;
				var leadOutArc = Arc.Unset;
				var leadInStartTangent = Vector3d.Unset;
				if (splitForOverlap) {
					var parameters = new double[3] { pycrv.Domain[0], Double.MaxValue, Double.MaxValue };
					bool startOk = pycrv.LengthParameter(leadInOut.OverlapDistance / 2.0, out parameters[1]);
					bool endOk = pycrv.LengthParameter(pycrv.GetLength() - leadInOut.OverlapDistance / 2.0, out parameters[2]);

					if (!startOk || !endOk) throw new OffsetException(leadInOut.OverlapDistance, pycrv.DuplicateCurve());
					var splitCurves = pycrv.Split(parameters);
					if (splitCurves == null || splitCurves.Length != 3) throw new OffsetException(leadInOut.OverlapDistance, pycrv.DuplicateCurve());

					var leadIn = CurveGeometryHelpers.KeepPlanarArcSegments(splitCurves[0], profileCut.Tolerance, 0, profileCut.OutputArcs);
					var overlap = CurveGeometryHelpers.KeepPlanarArcSegments(splitCurves[1], profileCut.Tolerance, 0, profileCut.OutputArcs);
					var leadOut = CurveGeometryHelpers.KeepPlanarArcSegments(splitCurves[2], profileCut.Tolerance, 0, profileCut.OutputArcs);

					var convertedPolyCrv = new PolyCurve();
					for (int k = 0; k < leadOut.SegmentCount; k++) {
						convertedPolyCrv.AppendSegment(leadOut.SegmentCurve(k));
					}
					for (int k = 0; k < pycrv.SegmentCount; k++) {
						convertedPolyCrv.AppendSegment(pycrv.SegmentCurve(k));
					}
					for (int k = 0; k < leadIn.SegmentCount; k++) {
						convertedPolyCrv.AppendSegment(leadIn.SegmentCurve(k));
					}
					pycrv = convertedPolyCrv.DuplicatePolyCurve();

					var lastLeadOutSegment = overlap.SegmentCurve(overlap.SegmentCount - 1);
					if (lastLeadOutSegment is PolylineCurve polyCrv)
						leadOutEndPoint = polyCrv.Point(polyCrv.PointCount - 2);
					else if (lastLeadOutSegment is ArcCurve arcCrv) {
						leadOutArc = arcCrv.Arc;
					} else throw new OffsetException(leadInOut.OverlapDistance, pycrv.DuplicateCurve());

					var firstLeadInSegment = overlap.SegmentCurve(0);
					if (firstLeadInSegment is PolylineCurve polyCrv2)
						leadInStartTangent = polyCrv2.Point(1) - polyCrv2.Point(0);
					else if (firstLeadInSegment is ArcCurve arcCrv2) {
						leadInStartTangent = arcCrv2.TangentAtStart;
					} else throw new OffsetException(leadInOut.OverlapDistance, pycrv.DuplicateCurve());
				}

				if (profileCurve.Tabs.Length > 0 && tabParameters.TabHeight > 0.0 && tabParameters.TabLength > 0.0) {
					// Pass height is measured along frame Z from the start point raised by
					// AxialOffset. Tab points are raised by that height plus AxialOffset so
					// AddTabs matches them to this pass.
					double currCutDepth = (pycrv.PointAtStart - (profileCurve.StartPoint + profileCut.AxialOffset * rframe.ZDirection)) * rframe.ZDirection;

					if (currCutDepth < tabParameters.TabHeight) {
						var tabs = profileCurve.Tabs.ToArray();

						for (int k = 0; k < tabs.Length; k++) {
							tabs[k] += (currCutDepth + profileCut.AxialOffset) * rframe.ZDirection;
						}

						pycrv = AddTabs(pycrv, tabs, profileCurve.IsClosed, currCutDepth);
					}
				}

				// The cut holder carries frame Z as its tool axis plus the curve's orientation,
				// both of which the lead and link moves reuse.
				var curveMove = MotionSegment.CreateFromPolyCurve(pycrv, rframe.ZDirection, profileCurve.Orientation);
				MotionSegment leadInMove = null;
				MotionSegment leadOutMove = null;

				if (needsLeadIn) {
					Vector3d tangent = Vector3d.Unset;

					if (profileCurve.IsClosed) {
						if (!splitForOverlap) {
							tangent = LeadIn.ComputeLeadInDirection(
								curveMove.Move.Points[curveMove.Move.Count - 2],
								curveMove.Move.FirstMovePoint,
								curveMove.Move.Points[1],
								rframe.ZDirection,
								profileCurve.Side);
						} else {
							MovePoint mp;
							if (leadOutEndPoint != Point3d.Unset)
								mp = new MovePoint(leadOutEndPoint, rframe.ZDirection);
							else
								mp = new MovePoint(leadOutArc, true, rframe.ZDirection);
							tangent = LeadIn.ComputeLeadInDirection(
								mp,
								curveMove.Move.FirstMovePoint,
								curveMove.Move.Points[1],
								rframe.ZDirection,
								profileCurve.Side);
						}
					} else if (curveMove.Move.FirstMovePoint.IsArcMove) {
						tangent = new ArcCurve(curveMove.Move.FirstMovePoint.Arc).TangentAtStart;
					} else {
						tangent = curveMove.Move.Points[1].Point - curveMove.Move.Points[0].Point;
						tangent.Unitize();
					}

					if (tangent == Vector3d.Unset || !tangent.IsUnitVector) {
						RhinoApp.WriteLine(StringTable.GetString(14335));

						double t;
						crv.ClosestPoint(curveMove.Move.FirstPoint, out t);
						tangent = crv.TangentAt(t);
					}

					// Lead moves here take frame Z as the tool axis and the cut's orientation
					// axis.
					leadInMove = MotionSegment.CreateLeadIn(
						leadInOut,
						curveMove.Move.FirstPoint,
						tangent,
						side,
						profileCut.Tolerance,
						profileCut.OutputArcs,
						rframe.ZDirection,
						curveMove.OrientationAxis);
				}

				if (needsLeadOut) {
					Vector3d endTangent = Vector3d.Unset;

					if (profileCurve.IsClosed) {
						if (!splitForOverlap) {
							endTangent = LeadOut.ComputeLeadOutDirection(
								curveMove.Move.Points[curveMove.Move.Count - 2],
								curveMove.Move.FirstMovePoint,
								curveMove.Move.Points[1],
								rframe.ZDirection,
								profileCurve.Side);
						} else {
							var lastMovePoint = curveMove.Move.Points[curveMove.Move.Count - 2];
							var lastPointTangent = Vector3d.Unset;
							if (lastMovePoint.IsArcMove) {
								lastPointTangent = new ArcCurve(lastMovePoint.Arc).TangentAtEnd;
								lastPointTangent.Reverse();
							} else {
								lastPointTangent = lastMovePoint.Point - curveMove.Move.LastPoint;
							}

							endTangent = LeadOut.ChooseOutDirection(
								lastPointTangent,
								leadInStartTangent,
								rframe.ZDirection,
								profileCurve.Side);
						}
					} else if (curveMove.Move.Points[curveMove.Move.Count - 2].IsArcMove) {
						endTangent = new ArcCurve(curveMove.Move.Points[curveMove.Move.Count - 2].Arc).TangentAtEnd;
					} else {
						endTangent = curveMove.Move.LastMovePoint.Point - curveMove.Move.Points[curveMove.Move.Count - 2].Point;
						endTangent.Unitize();
					}

					if (endTangent == Vector3d.Unset || !endTangent.IsUnitVector) {
						RhinoApp.WriteLine(StringTable.GetString(13390));

						double t;
						crv.ClosestPoint(curveMove.Move.LastPoint, out t);
						endTangent = crv.TangentAt(t);
					}

					leadOutMove = MotionSegment.CreateLeadOut(
						leadInOut,
						curveMove.Move.LastPoint,
						endTangent,
						side,
						profileCut.Tolerance,
						profileCut.OutputArcs,
						rframe.ZDirection,
						curveMove.OrientationAxis);
				}

				// Links within a level use frame Z as the tool axis. Retract and approach take the
				// first orientation axis of the moves they leave and reach.
				if (j < initialCurves.Length - 1) {
					var previousMove = moveList[moveList.Count - 1].Move;
					var currentMove = leadInMove == null ? curveMove.Move : leadInMove.Move;

					if (
						multipleCutParameters.UseStraightStepOverLinks &&
						previousMove.LastPoint.DistanceTo(currentMove.FirstPoint) <
							3 * Math.Max(multipleCutParameters.StepOverIncrement, multipleCutParameters.StepOverFinish)) {
						moveList.Add(MotionSegment.CreateStraightLink(
							previousMove.LastPoint,
							currentMove.FirstPoint,
							rframe.ZDirection,
							curveMove.OrientationAxis));
					} else {
						var rapidUp = MotionSegment.CreateRetract(
							previousMove.LastPoint,
							safety,
							rframe,
							rframe.ZDirection,
							previousMove.FirstOrienationAxis);

						var rapidDown = MotionSegment.CreateApproach(
							currentMove.FirstPoint,
							safety,
							rframe,
							rframe.ZDirection,
							currentMove.FirstOrienationAxis);

						var moveUpOver = MotionSegment.CreateTransfer(
							rapidUp.Move.LastPoint,
							rapidDown.Move.FirstPoint,
							rframe.ZDirection,
							Vector3d.Unset,
							safety);

						moveList.Add(rapidUp);
						moveList.Add(moveUpOver);
						moveList.Add(rapidDown);
					}
				}

				if (leadInMove != null)
					moveList.Add(leadInMove);
				moveList.Add(curveMove);
				if (leadOutMove != null)
					moveList.Add(leadOutMove);
			}

			// Links between levels follow the same rule, using the step-down values.
			if (i < profileCurves.Length - 1) {
				var previousMove = sv[sv.Count - 1].Move;
				var currentMove = moveList[0].Move;
				if (multipleCutParameters.UseStraightStepDownLinks &&
					(previousMove.LastPoint.DistanceTo(currentMove.FirstPoint) <
						3 * Math.Max(multipleCutParameters.StepDownIncrement, multipleCutParameters.StepDownFinish))) {

					sv.Add(MotionSegment.CreateStraightLink(
						previousMove.LastPoint,
						currentMove.FirstPoint,
						rframe.ZDirection,
						previousMove.FirstOrienationAxis));
				} else {
					var rapidUp = MotionSegment.CreateRetract(
						previousMove.LastPoint,
						safety,
						rframe,
						rframe.ZDirection,
						previousMove.FirstOrienationAxis);
					var rapidDown = MotionSegment.CreateApproach(
						currentMove.FirstPoint,
						safety,
						rframe,
						rframe.ZDirection,
						currentMove.FirstOrienationAxis);
					var moveUpOver = MotionSegment.CreateTransfer(
						rapidUp.Move.LastPoint,
						rapidDown.Move.FirstPoint,
						rframe.ZDirection,
						Vector3d.Unset,
						safety);

					sv.Add(rapidUp);
					sv.Add(moveUpOver);
					sv.Add(rapidDown);
				}
			}

			sv.AddRange(moveList);
		}

		return sv.ToArray();
	}

	/// <summary>
	/// Builds a single disc pass. The curve is oriented, reseamed and projected onto a plane normal
	/// to frame Z, then offset once unless the tool is center-driven, and given overlap and lead
	/// moves. Step-over, step-down and tabs do not apply; the result is lead-in, cut and lead-out.
	/// </summary>
	private static MoveHolder[] AddDiscProfileCurve(DiscProfileCurve profileCurve) {
		var crv = profileCurve.Curve.DuplicateCurve();

		if (!profileCurve.Direction)
			crv.Reverse();

		if (profileCurve.IsClosed) {
			crv.ClosestPoint(profileCurve.StartPoint, out double t);
			crv.ChangeClosedCurveSeam(t);
		}

		// The plane passes through the frame origin moved AxialOffset along frame Z, so the
		// projection also sets the cut height.
		var plane = new Plane(rframe.Origin + rframe.ZDirection * profileCut.AxialOffset, rframe.ZDirection);
		crv = Curve.ProjectToPlane(crv, plane);

		if (crv == null) {
			throw new CurveSurfaceException(crv, plane);
		}

		crv = CurveGeometryHelpers.ToPolyCurve(crv);

		var offset = ToolpathBuilder2.profileCurve.DriveCenterOfTool ? 0 : tool.ToolRadius() + profileCut.Thickness;
		PolyCurve initialCurve;

		if (offset > 0.0) {
			initialCurve = CurveGeometryHelpers.ApproximateSegmentsKeepingArcs(
				CurveGeometryHelpers.ToPolyCurve(
					CurveGeometryHelpers.OffsetCurveOrThrow(
						crv,
						rframe.ZDirection,
						offset,
						profileCurve.Side,
						ToolpathBuilder2.profileCurve.CornerStyle)),
				profileCut.Tolerance,
				0,
				rframe.ZDirection,
				profileCut.OutputArcs);
		} else {
			initialCurve = CurveGeometryHelpers.ApproximateSegmentsKeepingArcs(
				crv,
				profileCut.Tolerance,
				0,
				rframe.ZDirection,
				profileCut.OutputArcs);
		}

		// Overlap splitting works as in the other builders, applied once to the single pass.
		bool splitForOverlap = profileCurve.IsClosed && (leadInOut.OverlapDistance > 0);
		var leadOutEndPoint = Point3d.Unset;
		var leadOutArc = Arc.Unset;
		var leadInStartTangent = Vector3d.Unset;

		if (splitForOverlap) {
			var parameters = new double[3] { initialCurve.Domain[0], Double.MaxValue, Double.MaxValue };

			bool startOk = initialCurve.LengthParameter(leadInOut.OverlapDistance / 2.0, out parameters[1]);
			bool endOk = initialCurve.LengthParameter(initialCurve.GetLength() - leadInOut.OverlapDistance / 2.0, out parameters[2]);

			if (!startOk || !endOk)
				throw new OffsetException(leadInOut.OverlapDistance, initialCurve.DuplicateCurve());

			var splitCurves = initialCurve.Split(parameters);
			if (splitCurves == null || splitCurves.Length != 3)
				throw new OffsetException(leadInOut.OverlapDistance, initialCurve.DuplicateCurve());

			var leadIn = CurveGeometryHelpers.KeepPlanarArcSegments(splitCurves[0], profileCut.Tolerance, 0, profileCut.OutputArcs);
			var overlap = CurveGeometryHelpers.KeepPlanarArcSegments(splitCurves[1], profileCut.Tolerance, 0, profileCut.OutputArcs);
			var leadOut = CurveGeometryHelpers.KeepPlanarArcSegments(splitCurves[2], profileCut.Tolerance, 0, profileCut.OutputArcs);

			var convertedPolyCrv = new PolyCurve();
			for (int k = 0; k < leadOut.SegmentCount; k++) {
				convertedPolyCrv.AppendSegment(leadOut.SegmentCurve(k));
			}
			for (int k = 0; k < initialCurve.SegmentCount; k++) {
				convertedPolyCrv.AppendSegment(initialCurve.SegmentCurve(k));
			}
			for (int k = 0; k < leadIn.SegmentCount; k++) {
				convertedPolyCrv.AppendSegment(leadIn.SegmentCurve(k));
			}
			initialCurve = convertedPolyCrv.DuplicatePolyCurve();

			var lastLeadOutSegment = overlap.SegmentCurve(overlap.SegmentCount - 1);
			if (lastLeadOutSegment is PolylineCurve polyCrv)
				leadOutEndPoint = polyCrv.Point(polyCrv.PointCount - 2);
			else if (lastLeadOutSegment is ArcCurve arcCrv) {
				leadOutArc = arcCrv.Arc;
			} else throw new OffsetException(leadInOut.OverlapDistance, initialCurve.DuplicateCurve());

			var firstLeadInSegment = overlap.SegmentCurve(0);
			if (firstLeadInSegment is PolylineCurve polyCrv2) {
				leadInStartTangent = polyCrv2.Point(1) - polyCrv2.Point(0);
			} else if (firstLeadInSegment is ArcCurve arcCrv2) {
				leadInStartTangent = arcCrv2.TangentAtStart;
			} else throw new OffsetException(leadInOut.OverlapDistance, initialCurve.DuplicateCurve());
		}

		var curveMove = MotionSegment.CreateFromPolyCurve(initialCurve, rframe.ZDirection, profileCurve.Orientation);
		MotionSegment leadInMove = null;
		MotionSegment leadOutMove = null;

		// The lead conditions are written inline here; they match needsLeadIn and needsLeadOut in
		// the other builders.
		if (leadInOut.LeadInExtendDistance > 0.0 ||
			((!ToolpathBuilder2.profileCurve.DriveCenterOfTool) &&
				(leadInOut.LeadInArcRad > 0.0 && leadInOut.LeadInArcAngle > 0.0))) {

			Vector3d tangent = Vector3d.Unset;

			if (profileCurve.IsClosed) {
				if (!splitForOverlap) {
					tangent = LeadIn.ComputeLeadInDirection(
						curveMove.Move.Points[curveMove.Move.Count - 2],
						curveMove.Move.FirstMovePoint,
						curveMove.Move.Points[1],
						rframe.ZDirection,
						profileCurve.Side);
				} else {
					MovePoint mp;
					if (leadOutEndPoint != Point3d.Unset)
						mp = new MovePoint(leadOutEndPoint, rframe.ZDirection);
					else
						mp = new MovePoint(leadOutArc, true, rframe.ZDirection);

					tangent = LeadIn.ComputeLeadInDirection(
						mp,
						curveMove.Move.FirstMovePoint,
						curveMove.Move.Points[1],
						rframe.ZDirection,
						profileCurve.Side);
				}
			} else if (curveMove.Move.FirstMovePoint.IsArcMove) {
				tangent = new ArcCurve(curveMove.Move.FirstMovePoint.Arc).TangentAtStart;
			} else {
				tangent = curveMove.Move.Points[1].Point - curveMove.Move.Points[0].Point;
				tangent.Unitize();
			}

			if (tangent == Vector3d.Unset || !tangent.IsUnitVector) {
				RhinoApp.WriteLine(StringTable.GetString(13342));

				double t;
				crv.ClosestPoint(curveMove.Move.FirstPoint, out t);
				tangent = crv.TangentAt(t);
			}

			leadInMove = MotionSegment.CreateLeadIn(
				leadInOut,
				curveMove.Move.FirstPoint,
				tangent,
				profileCurve.Side,
				profileCut.Tolerance,
				profileCut.OutputArcs,
				rframe.ZDirection,
				curveMove.OrientationAxis);
		}

		if (leadInOut.LeadOutExtendDistance > 0.0 ||
			((!ToolpathBuilder2.profileCurve.DriveCenterOfTool) &&
				(leadInOut.LeadOutArcRad > 0.0 && leadInOut.LeadOutArcAngle > 0.0))) {

			Vector3d endTangent = Vector3d.Unset;

			if (profileCurve.IsClosed) {
				if (!splitForOverlap) {
					endTangent = LeadOut.ComputeLeadOutDirection(
						curveMove.Move.Points[curveMove.Move.Count - 2],
						curveMove.Move.FirstMovePoint,
						curveMove.Move.Points[1],
						rframe.ZDirection,
						profileCurve.Side);
				} else {
					var lastMovePoint = curveMove.Move.Points[curveMove.Move.Count - 2];
					var lastPointTangent = Vector3d.Unset;

					if (lastMovePoint.IsArcMove) {
						lastPointTangent = new ArcCurve(lastMovePoint.Arc).TangentAtEnd;
						lastPointTangent.Reverse();
					} else {
						lastPointTangent = lastMovePoint.Point - curveMove.Move.LastPoint;
					}

					endTangent = LeadOut.ChooseOutDirection(
						lastPointTangent,
						leadInStartTangent,
						rframe.ZDirection,
						profileCurve.Side);
				}
			} else if (curveMove.Move.Points[curveMove.Move.Count - 2].IsArcMove) {
				endTangent = new ArcCurve(curveMove.Move.Points[curveMove.Move.Count - 2].Arc).TangentAtEnd;
			} else {
				endTangent = curveMove.Move.LastMovePoint.Point - curveMove.Move.Points[curveMove.Move.Count - 2].Point;
				endTangent.Unitize();
			}

			if (endTangent == Vector3d.Unset || !endTangent.IsUnitVector) {
				RhinoApp.WriteLine(StringTable.GetString(13549));

				double t;
				crv.ClosestPoint(curveMove.Move.LastPoint, out t);
				endTangent = crv.TangentAt(t);
			}

			leadOutMove = MotionSegment.CreateLeadOut(
				leadInOut,
				curveMove.Move.LastPoint,
				endTangent,
				profileCurve.Side,
				profileCut.Tolerance,
				profileCut.OutputArcs,
				rframe.ZDirection,
				curveMove.OrientationAxis);
		}

		var sv = new List<MoveHolder>();
		if (leadInMove != null)
			sv.Add(leadInMove);
		sv.Add(curveMove);
		if (leadOutMove != null)
			sv.Add(leadOutMove);

		return sv.ToArray();
	}

	/// <summary>
	/// Raises the curve over each tab. Each tab point is located by arc length along the curve, and
	/// a window of tab length plus tool diameter, centred there, is cut out; overlapping windows
	/// merge. The curve is split at the window ends, every window piece is lifted along frame Z to
	/// the tab height, and the pieces are rejoined with straight connectors across the steps. The
	/// curve is returned unchanged when no window fits.
	/// </summary>
	private static PolyCurve AddTabs(PolyCurve crv, Point3d[] pts, bool isClosed, double depth) {
		var parameters = new List<double>();

		// On a closed curve the seam is also a split point, so the pieces start at the seam and
		// the window pieces fall at odd indices, as on an open curve.
		if (isClosed) {
			parameters.Add(crv.Domain[0]);
		}

		double length = crv.GetLength();
		double lastTabEnd = 0.0;
		double[] ptParams = new double[pts.Length];

		for (int j = 0; j < pts.Length; j++) {
			crv.ClosestPoint(pts[j], out ptParams[j]);
		}

		// Tab points are sorted by curve parameter so their windows come in order along the curve,
		// which the merge test below relies on.
		Array.Sort(ptParams, pts);

		foreach (var pt in pts) {
			if (crv.ClosestPoint(pt, out double paramOnCrv)) {
				double currDist = crv.GetLength(new Interval(crv.Domain[0], paramOnCrv));
				// Window bounds as lengths along the curve: tab length 4, radius 3 and a tab at
				// length 50 give 45 to 55. Windows reaching past either end of the curve are
				// dropped.
				var tRemoveTabStart = currDist - tool.ToolRadius() - tabParameters.TabLength / 2.0;
				var tRemoveTabEnd = currDist + tool.ToolRadius() + tabParameters.TabLength / 2.0;

				if (tRemoveTabStart > 0.0 && tRemoveTabEnd < length &&
					crv.LengthParameter(tRemoveTabStart, out double tOutputStart) &&
					crv.LengthParameter(tRemoveTabEnd, out double tOutputEnd)) {

					// A window that starts before the previous one ends replaces the previous end
					// with its own, so windows 45–55 and 52–62 become 45–62.
					if (tRemoveTabStart <= lastTabEnd) {
						parameters.RemoveAt(parameters.Count - 1);
						parameters.Add(tOutputEnd);
					} else {
						parameters.Add(tOutputStart);
						parameters.Add(tOutputEnd);
					}

					lastTabEnd = tRemoveTabEnd;
				}
			}
		}

		// One parameter or none means no window was added; a closed curve always holds its seam
		// parameter.
		if (parameters.Count <= 1) return crv;

		var curves = crv.Split(parameters);

		if (curves == null) {
			throw new PointSampleException(crv, pts);
		}

		// Lift that brings the window pieces to TabHeight above the working plane: a pass at depth
		// 1 with TabHeight 3 is raised by 2.
		var z = (tabParameters.TabHeight - depth) * rframe.ZDirection;

		for (int i = 1; i < curves.Length; i += 2) {
			curves[i].Translate(z);
		}

		var newCrv = new PolyCurve();

		for (int i = 0; i < curves.Length; i++) {
			newCrv.AppendSegment(curves[i]);

			if (i < curves.Length - 1) {
				var end = curves[i].PointAtEnd;
				var start = curves[i + 1].PointAtStart;

				// Where a lifted piece leaves a step wider than the document's absolute tolerance,
				// a straight segment joins the two ends.
				if (end.DistanceTo(start) > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) {
					newCrv.AppendSegment(new PolylineCurve(new Point3d[] { end, start }));
				}
			}
		}

		return CurveGeometryHelpers.KeepPlanarArcSegments(
			CurveGeometryHelpers.ToPolyCurve(newCrv),
			profileCut.Tolerance,
			0.0,
			profileCut.OutputArcs);
	}

	/// <summary>
	/// Plans the tool path for one five-axis curve. The curve is sampled into points with
	/// interpolated tool axes, and corners and runs of high curvature are found. When the axis
	/// varies, regions of points around them are planned so each region is offset under one shared
	/// axis, and the other points are offset one by one. All working data lives in static fields
	/// that GenerateSegments fills at its start, and the nested segment classes read those fields
	/// directly. ApplySettings must run before GenerateSegments.
	/// </summary>
	private static class FiveAxisPlanner {
		/// <summary>
		/// Debug switches that gate timing messages and the drawing of corners and planned regions.
		/// </summary>
		private static bool showDebugInformation;
		private static bool showRegionsAsPoints;
		private static bool showRegionsAsCurves;
		private static bool ignoreToolpathErrors;
		private static bool runningV2;

		/// <summary>
		/// Straddle errors gathered while planning; CollectErrors thins them before they are
		/// returned.
		/// </summary>
		private static List<InputException> mistakes;
		private static FiveAxisProfileCurve fullCurve;
		private static Curve curve;
		/// <summary>
		/// Sample points of the oriented, reseamed curve. Wrap-around code treats a closed curve's
		/// last point as its first again, stepping to Length-2 going back and to 1 going forward.
		/// </summary>
		private static Point3d[] curvePoints;
		/// <summary>
		/// Tool axis at each sample point, read at the same indices as curvePoints.
		/// </summary>
		private static Vector3d[] curvePointsOrientations;
		/// <summary>
		/// Corners found at sample indices, each marked as turning left or not. Left and right
		/// corners are handled by different segment types.
		/// </summary>
		private static List<CornerTurn> highCurvatureRegions;
		/// <summary>
		/// Runs of high curvature, each stored as an [entry, exit] pair of sample indices.
		/// </summary>
		private static List<int[]> knownHighCurvatureRegions;
		/// <summary>
		/// Planned regions. Each covers an index range of sample points, which is replaced by the
		/// region's own points and single axis.
		/// </summary>
		private static List<PlanSegment> joinedRegions;
		/// <summary>
		/// Sampling distance passed to the curve sampling and to the offset polylines; set by
		/// ApplySettings.
		/// </summary>
		private static double profileRadius;
		/// <summary>
		/// Largest orientation spread, in degrees, that a region may widen to before it is split or
		/// reported.
		/// </summary>
		private static double offsetRegionAngleTolerance;

		private static double effectiveRadius => tool.ToolRadius() + profileCut.Thickness;

		/// <summary>
		/// Returns the largest angle, in degrees, between any two tool axes in the index range from
		/// start to end inclusive. When start &gt; end, the range wraps past the last sample back
		/// to 0. Every pair is compared, so cost grows with the square of the range length.
		/// </summary>
		private static double MaxOrientationAngle(int start, int end) {
			if (start == end) return 0.0;

			Vector3d[] axes;

			if (start < end) {
				axes = new Vector3d[end - start + 1];
				int k = 0;
				for (int i = start; i <= end; i++) {
					axes[k++] = curvePointsOrientations[i];
				}
			} else {
				// Wrapped range length: with 10 samples, start 8 and end 2, it is 10 - 8 + 2 + 1 =
				// 5, covering indices 8, 9, 0, 1 and 2.
				axes = new Vector3d[curvePoints.Length - start + end + 1];
				int k = 0;
				for (int i = start; i < curvePoints.Length; i++) {
					axes[k++] = curvePointsOrientations[i];
				}
				for (int i = 0; i <= end; i++) {
					axes[k++] = curvePointsOrientations[i];
				}
			}

			double maxAngle = 0.0;

			for (int a = 0; a < axes.Length - 1; a++) {
				for (int b = a + 1; b < axes.Length; b++) {
					double angle = Vector3d.VectorAngle(axes[a], axes[b]);
					// Unset angles, which come from zero-length axes, are ignored.
					if (angle != RhinoMath.UnsetValue && angle > maxAngle) {
						maxAngle = angle;
					}
				}
			}

			return RhinoMath.ToDegrees(maxAngle);
		}

		/// <summary>
		/// Piece of the curve between two sample points, found through their closest parameters. A
		/// failed trim is reported with both points.
		/// </summary>
		private static Curve GetCurveBetween(int start, int end) {
			curve.ClosestPoint(curvePoints[start], out double startT);
			curve.ClosestPoint(curvePoints[end], out double endT);

			var segment = CurveGeometryHelpers.GetTrimmedSegment(curve, startT, endT);

			if (segment == null) {
				throw new PointPathException(curve.DuplicateCurve(), new Point3d[] { curvePoints[start], curvePoints[end] });
			}

			return segment;
		}

		/// <summary>
		/// Offset position for one sample outside any region: moved sideways by effectiveRadius on
		/// the cut side, perpendicular to both the curve tangent and the given axis, then moved
		/// AxialOffset along the axis.
		/// </summary>
		private static Point3d GetOffsetPoint(int index, Vector3d axis) {
			var point = curvePoints[index];
			curve.ClosestPoint(point, out double t);

			return point + CurveGeometryHelpers.CrossOnSide(curve.TangentAt(t), axis, fullCurve.Side, effectiveRadius) + profileCut.AxialOffset * axis;
		}

		/// <summary>
		/// Rebuilds curve from the profile, reversed and reseamed as requested, and samples it into
		/// curvePoints. The angle step is the θ for which effectiveRadius × (1 − cos θ) equals a
		/// quarter of the tolerance. With radius 5 and tolerance 0.04, that is acos(0.998), about
		/// 0.063 rad.
		/// </summary>
		private static void PrepareCurvePoints() {
			curve = CurveGeometryHelpers.ToPolyCurve(fullCurve.Curve.DuplicateCurve());

			if (!fullCurve.Direction) {
				curve.Reverse();
			}

			if (fullCurve.IsClosed) {
				curve.ClosestPoint(fullCurve.StartPoint, out double seamT);
				curve.ChangeClosedCurveSeam(seamT);
			}

			double maxAngle = Math.Acos((effectiveRadius - 0.25 * profileCut.Tolerance) / effectiveRadius);

			curvePoints = CurveGeometryHelpers.PolylineAlongCurveWithAngle(curve, profileCut.Tolerance, profileRadius, maxAngle).ToArray();
		}

		/// <summary>
		/// Debug drawing: left and right corners in two colors, run entries and exits in two more.
		/// </summary>
		private static void ShowCorners() {
			foreach (var corner in highCurvatureRegions) {
				if (corner.TurnsLeft) {
					CurveGeometryHelpers.AddPointWithColor(curvePoints[corner.Index], Color.Red);
				} else {
					CurveGeometryHelpers.AddPointWithColor(curvePoints[corner.Index], Color.Yellow);
				}
			}

			foreach (var reg in knownHighCurvatureRegions) {
				var entryPt = curvePoints[reg[0]];
				var exitPt = curvePoints[reg[1]];

				CurveGeometryHelpers.AddPointWithColor(entryPt, Color.Green);
				CurveGeometryHelpers.AddPointWithColor(exitPt, Color.GreenYellow);
			}
		}

		private static void ShowJoinedRegions() {
			RhinoApp.WriteLine(StringTable.GetString(13501));

			foreach (var item in joinedRegions) {
				if (item is CurveSegment curveSegment) {
					RhinoApp.WriteLine(string.Format(StringTable.GetString(13647), curveSegment.Range[0], curveSegment.Range[1]));
					CurveGeometryHelpers.AddPointWithColor(curvePoints[curveSegment.Range[0]], Color.AliceBlue);
					CurveGeometryHelpers.AddPointWithColor(curvePoints[curveSegment.Range[1]], Color.AliceBlue);
					CurveGeometryHelpers.AddGeometryWithColor(new PolylineCurve(curveSegment.GetPoints()), Color.AliceBlue);
				} else if (item is PointSegment pointSegment) {
					RhinoApp.WriteLine(string.Format(StringTable.GetString(13648), pointSegment.Range[0], pointSegment.Range[1], pointSegment.Resolved));

					foreach (var pt in pointSegment.GetPoints()) {
						CurveGeometryHelpers.AddPointWithColor(pt, Color.Orange);
					}
				} else if (item is CornerSegment cornerSegment) {
					RhinoApp.WriteLine(string.Format(StringTable.GetString(13575), cornerSegment.Range[0], cornerSegment.Range[1]));

					foreach (var pt in cornerSegment.GetPoints()) {
						CurveGeometryHelpers.AddPointWithColor(pt, Color.Magenta);
					}
				}
			}

			RhinoApp.WriteLine(StringTable.GetString(13601));
		}

		/// <summary>
		/// Derives the planner settings from the toolpath. The sampling distance is the tolerance
		/// plus CurveSampleRatio percent of half the effective radius: tolerance 0.01, ratio 10 and
		/// radius 5 give 0.01 + 0.1 × 2.5 = 0.26. The angle allowance is never below the document's
		/// angle tolerance.
		/// </summary>
		public static void ApplySettings(FiveAxisProfileToolpath fiveAxisToolpath) {
			double tolerance = profileCut.Tolerance + fiveAxisToolpath.CurveSampleRatio / 100.0 * (effectiveRadius / 2.0);

			profileRadius = tolerance;
			offsetRegionAngleTolerance = Math.Max(fiveAxisToolpath.OffsetRegionAngleTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceDegrees);
			ignoreToolpathErrors = fiveAxisToolpath.IgnoreToolpathErrors;
			runningV2 = fiveAxisToolpath.UseV2Solver;
		}

		/// <summary>
		/// Produces the holders for one five-axis curve: optional lead-in, the five-axis path, then
		/// optional lead-out. It samples the curve, interpolates axes and finds corners. It then
		/// builds the path points and their axes by center drive, multi-axis planning, or a single
		/// fixed axis. Tabs and overlap are applied to that point list, orientation axes are
		/// attached where tool axes give them, and the lead directions come from the path ends.
		/// errors receives the thinned straddle errors.
		/// </summary>
		public static MoveHolder[] GenerateSegments(FiveAxisProfileCurve profileCurve, out InputException[] errors) {
			if (showDebugInformation) RhinoApp.WriteLine(StringTable.GetString(13618));

			fullCurve = profileCurve;
			var timer = new Stopwatch();
			timer.Start();
			// Errors are reset for each curve, so each call returns only this curve's errors.
			mistakes = new List<InputException>();

			PrepareCurvePoints();

			// Axes are interpolated after sampling because they are needed at each sample point.
			curvePointsOrientations = ToolAxisInterpolator.InterpolateAxes(
				curvePoints,
				profileCurve.ToolAxes,
				rframe.ZDirection,
				profileCurve.IsClosed);

			highCurvatureRegions = CornerTurn.FindCorners(
				curvePoints,
				curvePointsOrientations,
				effectiveRadius,
				profileCut.Tolerance,
				profileCurve.Side,
				profileCurve.IsClosed);

			knownHighCurvatureRegions = CornerRunFinder.FindCornerRuns(
				curve,
				new Polyline(curvePoints),
				profileCurve.Side,
				curvePointsOrientations,
				effectiveRadius);

			joinedRegions = new List<PlanSegment>();

			timer.Stop();
			if (showDebugInformation) RhinoApp.WriteLine(StringTable.GetString(13768), timer.Elapsed.TotalSeconds);
			timer.Reset();

			if (showRegionsAsPoints) {
				ShowCorners();
			}

			var holdUpV = new List<Point3d>();
			var orientations = new List<Vector3d>();

			// Center drive: each sample moves AxialOffset along its own axis, with no sideways
			// offset and no region planning.
			if (ToolpathBuilder2.profileCurve.DriveCenterOfTool) {
				for (int j = 0; j < curvePoints.Length; j++) {
					var o = curvePointsOrientations[j];
					var loc = curvePoints[j];

					orientations.Add(o);
					holdUpV.Add(loc + profileCut.AxialOffset * o);
				}
			} else if (profileCurve.ToolAxes.Count > 1) {
				if (runningV2) {
					// The V2 solver builds the whole point and direction list itself.
					var data = CornerPathBuilder.BuildCornerPath(
						curve,
						profileCurve.ToolAxes,
						tool.ToolRadius(),
						profileCurve.Side,
						profileCut.Tolerance,
						profileCut.AxialOffset,
						profileCut.Thickness,
						profileRadius);

					foreach (CornerPathBuilder.PathPoint item in data) {
						holdUpV.Add(item.Point);
						orientations.Add(item.Direction);
					}
				} else {
					timer.Start();

					// First pass over left-turning corners not already inside a region. A corner
					// resolved by one fillet point becomes a PointSegment; otherwise a
					// CurveSegment is tried, widening the allowed axis spread by one degree at a
					// time up to the allowance. If that fails, the straddling range is split using
					// the same stepping, and the error is kept only when no split works. An
					// allowance of 3 tries 1, 2 and 3 degrees.
					foreach (var corner in highCurvatureRegions.Where(item => item.TurnsLeft)) {
						if (joinedRegions.Any(item => item.IncludesIndex(corner.Index))) continue;

						var pointSegment = new PointSegment(corner);

						if (pointSegment.Resolved) {
							joinedRegions.Add(pointSegment);
						} else {
							double offsetMod = 1;
							var initialIndexes = new int[] { corner.Index, corner.Index };

							while (true) {
								try {
									joinedRegions.Add(new CurveSegment(initialIndexes, offsetMod));
									break;
								} catch (StraddleException rex) {
									if (offsetMod < offsetRegionAngleTolerance) {
										offsetMod++;
									} else {
										offsetMod = 1;
										bool easyFlag = true;

										while (true) {
											var splitRegs = CurveSegment.SplitSegment(rex.Indices, offsetMod);

											if (splitRegs != null) {
												joinedRegions.AddRange(splitRegs);
												easyFlag = false;
												break;
											}

											if (!(offsetMod < offsetRegionAngleTolerance)) break;
											offsetMod++;
										}

										if (easyFlag) {
											mistakes.Add(rex);
										}
										break;
									}
								}
							}
						}
					}

					timer.Stop();
					if (showDebugInformation) RhinoApp.WriteLine(StringTable.GetString(13777), timer.Elapsed.TotalSeconds);
					timer.Reset();
					timer.Start();

					// Second pass: every high-curvature run gets a CurveSegment with the same
					// widening, splitting and error handling. Runs are not skipped when they are
					// already covered.
					foreach (var indexes in knownHighCurvatureRegions) {
						double offsetMod = 1;

						while (true) {
							try {
								joinedRegions.Add(new CurveSegment(indexes, offsetMod));
								break;
							} catch (StraddleException rex) {
								if (offsetMod < offsetRegionAngleTolerance) {
									offsetMod++;
								} else {
									offsetMod = 1;
									bool easyFlag = true;

									while (true) {
										var splitRegs = CurveSegment.SplitSegment(rex.Indices, offsetMod);

										if (splitRegs != null) {
											joinedRegions.AddRange(splitRegs);
											easyFlag = false;
											break;
										}

										if (!(offsetMod < offsetRegionAngleTolerance)) break;
										offsetMod++;
									}

									if (easyFlag) {
										mistakes.Add(rex);
									}
									break;
								}
							}
						}
					}

					timer.Stop();
					if (showDebugInformation) RhinoApp.WriteLine(StringTable.GetString(13701), timer.Elapsed.TotalSeconds);
					timer.Reset();
					timer.Start();

					// Merges overlapping regions until none merge. Each round looks for a region
					// not covered by another plus an overlapping partner. It replaces both with a
					// CurveSegment over the merged range, or with a split of it, and restarts the
					// scan after any change. A failed merge with no split leaves both regions and
					// records the error.
					bool merged;

					do {
						merged = false;

						for (int i = 0; i < joinedRegions.Count; i++) {
							var reg = joinedRegions[i];

							if (joinedRegions.Any(item => item != reg && item.Covers(reg))) continue;

							for (int k = 0; k < joinedRegions.Count; k++) {
								if (i == k) continue;

								var other = joinedRegions[k];
								if (!PlanSegment.Overlap(reg, other)) continue;

								double offsetMod = 1;

								while (true) {
									try {
										var mergedRegion = new CurveSegment(PlanSegment.MergeRanges(reg, other), offsetMod);
										joinedRegions.Remove(reg);
										joinedRegions.Remove(other);
										joinedRegions.Add(mergedRegion);
										merged = true;
										break;
									} catch (StraddleException rex) {
										if (offsetMod < offsetRegionAngleTolerance) {
											offsetMod++;
											continue;
										}

										offsetMod = 1;
										bool easyFlag = true;

										while (true) {
											var splitRegs = CurveSegment.SplitSegment(rex.Indices, offsetMod);

											if (splitRegs != null) {
												joinedRegions.Remove(reg);
												joinedRegions.Remove(other);
												joinedRegions.AddRange(splitRegs);
												merged = true;
												easyFlag = false;
												break;
											}

											if (!(offsetMod < offsetRegionAngleTolerance)) break;
											offsetMod++;
										}

										if (easyFlag) {
											mistakes.Add(rex);
										}
										break;
									}
								}

								if (merged) break;
							}

							if (merged) break;
						}
					} while (merged);

					timer.Stop();
					if (showDebugInformation) RhinoApp.WriteLine(StringTable.GetString(13752), timer.Elapsed.TotalSeconds);
					timer.Reset();
					timer.Start();

					// Removes covered regions one at a time, rescanning after each removal, until
					// only uncovered regions remain.
					while (true) {
						int indexToRemove = -1;

						for (int i = 0; i < joinedRegions.Count; i++) {
							var reg = joinedRegions[i];

							if (joinedRegions.Any(item => item != reg && item.Covers(reg))) {
								indexToRemove = i;
								break;
							}
						}

						if (indexToRemove == -1) break;

						joinedRegions.RemoveAt(indexToRemove);
					}

					timer.Stop();
					if (showDebugInformation) RhinoApp.WriteLine(StringTable.GetString(14934), timer.Elapsed.TotalSeconds);
					timer.Reset();
					timer.Start();

					// Right-turning corners not inside any region become CornerSegments. One that
					// touches the end index of an existing region is trimmed by one point at that
					// end.
					foreach (var corner in highCurvatureRegions.Where(item => !item.TurnsLeft)) {
						if (joinedRegions.Any(item => item.IncludesIndex(corner.Index))) continue;

						var cornerSegment = new CornerSegment(corner);

						foreach (var reg in joinedRegions) {
							if (reg.IncludesIndexInclusive(corner.Index)) {
								cornerSegment.TrimAgainst(reg);
								break;
							}
						}

						joinedRegions.Add(cornerSegment);
					}

					timer.Stop();
					if (showDebugInformation) RhinoApp.WriteLine(StringTable.GetString(14861), timer.Elapsed.TotalSeconds);
					timer.Reset();
					timer.Start();

					// Regions are sorted by start index so the assembly below can walk them in
					// curve order.
					joinedRegions.Sort((x, y) => x.Range[0].CompareTo(y.Range[0]));

					timer.Stop();
					if (showDebugInformation) RhinoApp.WriteLine(StringTable.GetString(14881), timer.Elapsed.TotalSeconds);
					timer.Reset();

					if (showRegionsAsCurves) ShowJoinedRegions();

					timer.Start();

					// Assembles the path: offset samples between regions, and each region's own
					// points under its shared axis in its place.
					switch (joinedRegions.Count) {
						// With no regions, every sample is offset with its own axis.
						case 0: {
							for (int i = 0; i < curvePoints.Length; i++) {
								var o = curvePointsOrientations[i];

								orientations.Add(o);
								holdUpV.Add(GetOffsetPoint(i, o));
							}
							break;
						}
						case 1: {
							var currentRegion = joinedRegions[0];

							// A single region that wraps past the seam is emitted in two parts,
							// split at the region point nearest the curve start. The part from
							// that point on comes first, then the samples between the region's end
							// and start, then the part before that point. With 100 samples and
							// Range [95, 4], the plain samples are 5 to 94.
							if (currentRegion.StraddlesStartPoint) {
								var crvStart = curve.PointAtStart;
								var currentRegionPoints = currentRegion.GetPoints();

								int closestIndex = 0;
								double closestDist = crvStart.DistanceTo(currentRegionPoints[0]);

								for (int i = 1; i < currentRegionPoints.Length; i++) {
									if (crvStart.DistanceTo(currentRegionPoints[i]) < closestDist) {
										closestIndex = i;
										closestDist = crvStart.DistanceTo(currentRegionPoints[i]);
									}
								}

								var removeFromStartOfCurve = new Point3d[currentRegionPoints.Length - closestIndex];
								var startPointOfCrv = new Point3d[currentRegionPoints.Length - removeFromStartOfCurve.Length];
								Array.Copy(currentRegionPoints, 0, startPointOfCrv, 0, startPointOfCrv.Length);
								Array.Copy(currentRegionPoints, closestIndex, removeFromStartOfCurve, 0, removeFromStartOfCurve.Length);

								if (removeFromStartOfCurve.Length != 0) {
									holdUpV.AddRange(removeFromStartOfCurve);
									for (int i = 0; i < removeFromStartOfCurve.Length; i++) {
										orientations.Add(currentRegion.Normal);
									}
								}

								for (int i = currentRegion.Range[1] + 1; i < currentRegion.Range[0]; i++) {
									var o = curvePointsOrientations[i];

									orientations.Add(o);
									holdUpV.Add(GetOffsetPoint(i, o));
								}

								if (startPointOfCrv.Length != 0) {
									holdUpV.AddRange(startPointOfCrv);
									for (int i = 0; i < startPointOfCrv.Length; i++) {
										orientations.Add(currentRegion.Normal);
									}
								}
							} else {
								// A region that does not wrap sits between the plain samples
								// before and after it.
								for (int i = 0; i < currentRegion.Range[0]; i++) {
									var o = curvePointsOrientations[i];

									orientations.Add(o);
									holdUpV.Add(GetOffsetPoint(i, o));
								}

								var regionPoints = currentRegion.GetPoints();
								holdUpV.AddRange(regionPoints);
								for (int i = 0; i < regionPoints.Length; i++) {
									orientations.Add(currentRegion.Normal);
								}

								for (int i = currentRegion.Range[1] + 1; i < curvePoints.Length; i++) {
									var o = curvePointsOrientations[i];

									orientations.Add(o);
									holdUpV.Add(GetOffsetPoint(i, o));
								}
							}
							break;
						}
						// With several regions, a wrapping last region is split at its point
						// nearest the curve start, as for a single region. Its later part opens
						// the path and its earlier part is placed after the last plain samples.
						default: {
							Point3d[] removeFromStartOfCurve = null;
							Point3d[] startPointOfCrv = null;
							var lastRegion = joinedRegions[joinedRegions.Count - 1];

							if (lastRegion.StraddlesStartPoint) {
								var crvStart = curve.PointAtStart;
								var lastRegionPoints = lastRegion.GetPoints();

								int closestIndex = 0;
								double closestDist = crvStart.DistanceTo(lastRegionPoints[0]);

								for (int i = 1; i < lastRegionPoints.Length; i++) {
									if (crvStart.DistanceTo(lastRegionPoints[i]) < closestDist) {
										closestIndex = i;
										closestDist = crvStart.DistanceTo(lastRegionPoints[i]);
									}
								}

								removeFromStartOfCurve = new Point3d[lastRegionPoints.Length - closestIndex];
								startPointOfCrv = new Point3d[lastRegionPoints.Length - removeFromStartOfCurve.Length];
								Array.Copy(lastRegionPoints, 0, startPointOfCrv, 0, startPointOfCrv.Length);
								Array.Copy(lastRegionPoints, closestIndex, removeFromStartOfCurve, 0, removeFromStartOfCurve.Length);
							}

							if (removeFromStartOfCurve != null && removeFromStartOfCurve.Length != 0) {
								for (int i = 0; i < removeFromStartOfCurve.Length; i++) {
									holdUpV.Add(removeFromStartOfCurve[i]);
									orientations.Add(lastRegion.Normal);
								}
							}

							// Between consecutive regions, the plain samples from the previous
							// region's end + 1 to the current start - 1 are emitted. The first
							// region is preceded by samples from 0, or from the wrapping region's
							// end + 1.
							for (int r = 0; r < joinedRegions.Count; r++) {
								var currentRegion = joinedRegions[r];

								if (r == 0) {
									if (lastRegion.StraddlesStartPoint) {
										for (int j = lastRegion.Range[1] + 1; j < currentRegion.Range[0]; j++) {
											var o = curvePointsOrientations[j];

											orientations.Add(o);
											holdUpV.Add(GetOffsetPoint(j, o));
										}
									} else {
										for (int j = 0; j < currentRegion.Range[0]; j++) {
											var o = curvePointsOrientations[j];

											orientations.Add(o);
											holdUpV.Add(GetOffsetPoint(j, o));
										}
									}

									var initpts = currentRegion.GetPoints();
									holdUpV.AddRange(initpts);
									for (int k = 0; k < initpts.Length; k++) { orientations.Add(currentRegion.Normal); }
								} else if (r == joinedRegions.Count - 1) {
									for (int j = joinedRegions[r - 1].Range[1] + 1; j < currentRegion.Range[0]; j++) {
										var o = curvePointsOrientations[j];

										orientations.Add(o);
										holdUpV.Add(GetOffsetPoint(j, o));
									}

									// A wrapping last region ends the path with its remaining
									// points plus a repeat of the first point and axis.
									if (currentRegion.StraddlesStartPoint) {
										if (startPointOfCrv != null && startPointOfCrv.Length != 0) {
											for (int j = 0; j < startPointOfCrv.Length; j++) {
												holdUpV.Add(startPointOfCrv[j]);
												orientations.Add(lastRegion.Normal);
											}
										}

										// need to double point here to create closed tool path
										holdUpV.Add(holdUpV[0]);
										orientations.Add(orientations[0]);
									} else {
										var initpts = currentRegion.GetPoints();
										holdUpV.AddRange(initpts);
										for (int k = 0; k < initpts.Length; k++) { orientations.Add(currentRegion.Normal); }

										for (int j = currentRegion.Range[1] + 1; j < curvePoints.Length; j++) {
											var o = curvePointsOrientations[j];

											orientations.Add(o);
											holdUpV.Add(GetOffsetPoint(j, o));
										}
									}
								} else {
									for (int j = joinedRegions[r - 1].Range[1] + 1; j < currentRegion.Range[0]; j++) {
										var o = curvePointsOrientations[j];

										orientations.Add(o);
										holdUpV.Add(GetOffsetPoint(j, o));
									}

									var initpts = currentRegion.GetPoints();
									holdUpV.AddRange(initpts);
									for (int k = 0; k < initpts.Length; k++) { orientations.Add(currentRegion.Normal); }
								}
							}

							break;
						}
					}

					// A closed path that does not already end at its first point repeats it so the
					// loop returns to the start.
					if (profileCurve.IsClosed && holdUpV[holdUpV.Count - 1].DistanceTo(holdUpV[0]) >= profileCut.Tolerance / 4.0) {
						holdUpV.Add(holdUpV[0]);
						orientations.Add(orientations[0]);
					}
				}
			} else {
				// With at most one tool axis, one fixed axis serves every point: the given axis,
				// or else frame Z. The curve is flattened on a plane normal to that axis, offset,
				// sampled, and each sample is cast back along the axis onto the curve, as in the
				// three-axis builder.
				Vector3d rFrameVec;

				if (profileCurve.ToolAxes.Count != 1) {
					rFrameVec = rframe.ZDirection;
				} else {
					var toolAxis = profileCurve.ToolAxes[0];
					rFrameVec = toolAxis.Axis;
				}

				var normalizedCrv = CurveGeometryHelpers.ToPolyCurve(profileCurve.Curve.DuplicateCurve());

				if (!profileCurve.Direction)
					normalizedCrv.Reverse();

				if (profileCurve.IsClosed && normalizedCrv.ClosestPoint(profileCurve.StartPoint, out double seamT)) {
					normalizedCrv.ChangeClosedCurveSeam(seamT);
				}

				var offset = ToolpathBuilder2.profileCurve.DriveCenterOfTool ? 0 : tool.ToolRadius() + profileCut.Thickness;

				if (offset > 0.0) {
					var plane = new Plane(Point3d.Origin, rFrameVec);
					var planarCrv = Curve.ProjectToPlane(normalizedCrv, plane);

					if (planarCrv == null) throw new CurveSurfaceException(planarCrv, plane);

					var offsetPolyline = CurveGeometryHelpers.PolylineAlongCurveSegments(
						CurveGeometryHelpers.ToPolyCurve(
							CurveGeometryHelpers.OffsetCurveOrThrow(
								planarCrv,
								rFrameVec,
								offset,
								profileCurve.Side,
								ToolpathBuilder2.profileCurve.CornerStyle)),
						profileCut.Tolerance,
						maxOffsetSegmentLength);

					// Flatness is the height range along the axis compared with
					// PlanarCutTolerance. A flat curve gets one lift, to its lowest height plus
					// AxialOffset.
					var bBox = normalizedCrv.GetBoundingBox(plane);
					bool flatSurface = bBox.Max.Z - bBox.Min.Z <= profileCut.PlanarCutTolerance;
					var translationVector = (bBox.Min.Z + profileCut.AxialOffset) * rFrameVec;

					for (int k = 0; k < offsetPolyline.Count; k++) {
						var currPt = offsetPolyline[k];

						if (flatSurface) {
							holdUpV.Add(currPt + translationVector);
						} else {
							planarCrv.ClosestPoint(currPt, out double closestT);
							var pt = planarCrv.PointAt(closestT);
							var normalLine = new Line(pt, pt + rFrameVec);

							if (CurveGeometryHelpers.TryIntersectLine(normalizedCrv, normalLine, out Point3d castPt, out _)) {
								holdUpV.Add(currPt + (castPt - pt) + profileCut.AxialOffset * rFrameVec);
							} else {
								throw new Exception(StringTable.GetString(15044));
							}
						}
					}

					// For a closed curve whose offset samples do not close, the polyline is closed
					// and its points replace the list.
					var pointCurve = new PolylineCurve(holdUpV);
					if (profileCurve.IsClosed && !pointCurve.IsClosed) {
						pointCurve.MakeClosed(profileCut.Tolerance);
						holdUpV = pointCurve.ToPolyline().ToList();
					}
				} else {
					normalizedCrv.Translate(profileCut.AxialOffset * rframe.ZDirection);
					holdUpV = CurveGeometryHelpers.PolylineAlongCurveSegments(normalizedCrv, profileCut.Tolerance, 0.0).ToList();
				}

				// Every point shares the fixed axis.
				for (int k = 0; k < holdUpV.Count; k++) {
					orientations.Add(rFrameVec);
				}
			}

			// Tabs on five-axis paths work on point indices. For each tab, the nearest path point
			// is found and the range is widened backward and forward until the distance walked
			// reaches tool radius plus half the tab length. Points in the range are raised by
			// TabHeight along their own axes, with a step at each end. Radius 3 and tab length 4
			// give a walk of 5 each way.
			if (profileCurve.Tabs.Length > 0 && tabParameters.TabLength > 0.0 && tabParameters.TabHeight > 0.0) {
				var poly = new Polyline(holdUpV);
				var indexesExcludingTabs = new List<int[]>();
				var tabRadius = tool.ToolRadius() + tabParameters.TabLength / 2.0;

				foreach (Point3d tab in profileCurve.Tabs) {
					var currentIndex = poly.ClosestIndex(tab);

					if (currentIndex != -1) {
						var initOut = currentIndex;
						var initIn = currentIndex;

						double dist = 0;
						var currPt = holdUpV[currentIndex];

						while (true) {
							initOut--;

							// On a closed path the backward walk wraps to Count-2, skipping the
							// repeated closing point; on an open path it stops at 0.
							if (initOut < 0) {
								if (profileCurve.IsClosed) {
									initOut = holdUpV.Count - 2;
								} else {
									initOut = 0;
									break;
								}
							}

							var curr = holdUpV[initOut];

							dist += currPt.DistanceTo(curr);
							currPt = curr;

							if (dist >= tabRadius) break;
						}

						currPt = holdUpV[currentIndex];
						dist = 0;

						while (true) {
							initIn++;

							// The forward walk wraps to 0 on a closed path and stops at the last
							// point on an open one. Its distance test is strict, so it may take
							// one more step than the backward walk when the distance lands exactly
							// on the limit.
							if (initIn > holdUpV.Count - 1) {
								if (profileCurve.IsClosed) {
									initIn = 0;
								} else {
									initIn = holdUpV.Count - 1;
									break;
								}
							}

							var curr = holdUpV[initIn];

							dist += currPt.DistanceTo(curr);
							currPt = curr;

							if (dist > tabRadius) break;
						}

						// A range whose start index exceeds its end wraps past the seam.
						indexesExcludingTabs.Add(new int[] { initOut, initIn });
					}
				}

				// Merges overlapping ranges. After sorting by start, the first later range that
				// overlaps the current one is folded in and removed, and sorting starts over; a
				// wrapping current range always counts as overlapping. Two plain ranges keep the
				// smaller start and larger end. A plain range absorbing a wrapping one takes its
				// end. A wrapping range keeps its bounds against a plain one and takes the larger
				// end against another wrapping one.
				bool rangesMerged;

				do {
					rangesMerged = false;
					indexesExcludingTabs.Sort((x, y) => x[0].CompareTo(y[0]));

					for (int i = 0; i < indexesExcludingTabs.Count; i++) {
						var item0 = indexesExcludingTabs[i];

						var outerLoop = false;
						var indexToRemove = -1;

						for (int j = i + 1; j < indexesExcludingTabs.Count; j++) {
							if (i != j) {
								var item1 = indexesExcludingTabs[j];

								if (item0[0] < item0[1]) {
									if (item1[0] < item1[1]) {
										outerLoop = item1[0] <= item0[1];
									} else {
										outerLoop = item1[0] <= item0[1] || item1[1] >= item0[0];
									}
								} else {
									outerLoop = true;
								}

								if (outerLoop) {
									indexToRemove = j;
									break;
								}
							}
						}

						if (outerLoop) {
							var newItem1 = indexesExcludingTabs[indexToRemove];

							if (item0[0] < item0[1]) {
								if (newItem1[0] < newItem1[1]) {
									indexesExcludingTabs[i] = new int[] { item0[0], Math.Max(item0[1], newItem1[1]) };
								} else {
									indexesExcludingTabs[i] = new int[] { item0[0], newItem1[1] };
								}
							} else if (newItem1[0] >= newItem1[1]) {
								indexesExcludingTabs[i] = new int[] { item0[0], Math.Max(item0[1], newItem1[1]) };
							}

							indexesExcludingTabs.RemoveAt(indexToRemove);
							rangesMerged = true;
							break;
						}
					}
				} while (rangesMerged);

				// Ranges are processed from the highest start index down, so inserting step points
				// leaves the ranges still to be processed at their indices. Only the wrapping case
				// inserts near index 0, and it shifts the remaining ranges by one.
				indexesExcludingTabs.Reverse();

				for (int i = 0; i < indexesExcludingTabs.Count; i++) {
					var item = indexesExcludingTabs[i];

					// A wrapping range is raised in two parts, from just after its start to the
					// path end and from 0 to just before its end, each with a step point inserted
					// at its open end.
					if (i == 0 && item[1] < item[0]) {
						for (int j = item[0] + 1; j < holdUpV.Count; j++) {
							holdUpV[j] = holdUpV[j] + tabParameters.TabHeight * orientations[j];
						}

						holdUpV.Insert(item[0] + 1, holdUpV[item[0]] + tabParameters.TabHeight * orientations[item[0]]);
						orientations.Insert(item[0], orientations[item[0]]);
						for (int j = 0; j < item[1]; j++) {
							holdUpV[j] = holdUpV[j] + tabParameters.TabHeight * orientations[j];
						}
						holdUpV.Insert(item[1], holdUpV[item[1]] + tabParameters.TabHeight * orientations[item[1]]);
						orientations.Insert(item[1], orientations[item[1]]);

						for (int j = i + 1; j < indexesExcludingTabs.Count; j++) {
							var item1 = indexesExcludingTabs[j];

							item1[0]++;
							item1[1]++;
						}
					} else {
						// Walking from the range end down keeps earlier indices valid while
						// inserting. A raised copy goes before the end point and after the start
						// point, and the points between are raised in place. Orientations are
						// inserted alongside to stay index-aligned.
						for (int j = item[1]; j >= item[0]; j--) {
							var pt = holdUpV[j];
							var o = orientations[j];

							if (j == item[1]) {
								holdUpV.Insert(j, pt + tabParameters.TabHeight * o);
								orientations.Insert(j, o);
							} else if (j == item[0]) {
								holdUpV.Insert(j + 1, pt + tabParameters.TabHeight * o);
								orientations.Insert(j + 1, o);
							} else {
								holdUpV[j] = pt + tabParameters.TabHeight * o;
							}
						}
					}
				}
			}

			// Overlap on a closed five-axis path: half the overlap distance is walked forward from
			// the start and backward from the end. The backward points go in front of the path and
			// the forward points after it, so the cut passes the seam by the full distance. With
			// overlap 4 and a first segment of length 5, the forward part is just the point 2
			// along that segment.
			bool splitForOverlap = profileCurve.IsClosed && (leadInOut.OverlapDistance > 0.0);
			var overlapStartPoint = Point3d.Unset;
			var overlapEndPoint = Point3d.Unset;

			if (splitForOverlap) {
				var overlapPoints = new List<Point3d>();
				var overlapAxes = new List<Vector3d>();
				double remaining = leadInOut.OverlapDistance / 2.0;
				int k = 1;
				Point3d previous = holdUpV[0];

				for (; k < holdUpV.Count; k++) {
					var current = holdUpV[k];

					if (previous.DistanceTo(current) > remaining) {
						var direction = current - previous;
						direction.Unitize();

						overlapPoints.Add(previous + remaining * direction);
						overlapAxes.Add(orientations[k - 1]);
						// The vertex just past the cut-off is kept for the lead-out direction;
						// overlapStartPoint is its counterpart at the other end, used by the
						// lead-in.
						overlapEndPoint = current;
						break;
					}

					overlapPoints.Add(previous);
					overlapAxes.Add(orientations[k - 1]);
					remaining -= previous.DistanceTo(current);
					previous = current;
				}

				var leadPoints = new List<Point3d>();
				var leadAxes = new List<Vector3d>();
				k = holdUpV.Count - 2;
				previous = holdUpV[holdUpV.Count - 1];
				remaining = leadInOut.OverlapDistance / 2.0;

				for (; k > 0; k--) {
					var current = holdUpV[k];

					if (previous.DistanceTo(current) > remaining) {
						var direction = current - previous;
						direction.Unitize();

						leadPoints.Add(previous + remaining * direction);
						leadAxes.Add(orientations[k + 1]);
						overlapStartPoint = current;
						break;
					}

					leadPoints.Add(previous);
					leadAxes.Add(orientations[k + 1]);
					remaining -= previous.DistanceTo(current);
					previous = current;
				}

				// Backward points were collected walking toward the start, so they are reversed to
				// run forward.
				leadAxes.Reverse();
				leadPoints.Reverse();

				holdUpV.InsertRange(0, leadPoints);
				orientations.InsertRange(0, leadAxes);
				holdUpV.AddRange(overlapPoints);
				orientations.AddRange(overlapAxes);
			}

			// Orientation axes stay unset except at the path point nearest each tool axis that
			// carries an orientation.
			var orientationAxes = new Vector3d[holdUpV.Count];
			for (int i = 0; i < holdUpV.Count; i++) {
				orientationAxes[i] = Vector3d.Unset;
			}

			var pathPolyline = new Polyline(holdUpV);
			foreach (ToolAxis toolAxis in profileCurve.ToolAxes) {
				if (toolAxis.Orientation != Vector3d.Unset) {
					int index = pathPolyline.ClosestIndex(toolAxis.Point);
					if (index != -1) {
						orientationAxes[index] = toolAxis.Orientation;
					}
				}
			}

			timer.Stop();
			if (showDebugInformation) RhinoApp.WriteLine(StringTable.GetString(15081), timer.Elapsed.TotalSeconds);
			timer.Reset();
			timer.Start();

			bool needsLeadIn =
				leadInOut.LeadInExtendDistance > 0.0 ||
				((!ToolpathBuilder2.profileCurve.DriveCenterOfTool) &&
					(leadInOut.LeadInArcRad > 0.0 && leadInOut.LeadInArcAngle > 0.0));

			bool needsLeadOut =
				leadInOut.LeadOutExtendDistance > 0.0 ||
				((!ToolpathBuilder2.profileCurve.DriveCenterOfTool) &&
					(leadInOut.LeadOutArcRad > 0.0 && leadInOut.LeadOutArcAngle > 0.0));

			var sv = new List<MoveHolder>();
			var path = FiveAxisPath.CreateFromMovePoints(holdUpV.ToArray(), orientations.ToArray(), orientationAxes);

			// Lead-in direction: for a closed path, a choice between the step into the path and
			// the step back from its start, taken across the overlap when there is one. For an
			// open path it is the first chord. These leads never output arcs and use the path's
			// first tool axis.
			if (needsLeadIn) {
				Vector3d tangent = Vector3d.Unset;

				if (profileCurve.IsClosed) {
					Vector3d forward = path.Move.Points[1].Point - path.Move.FirstPoint;
					Vector3d backward = Vector3d.Unset;

					if (splitForOverlap) {
						backward = overlapStartPoint - path.Move.FirstPoint;
					} else {
						backward = path.Move.Points[path.Move.Count - 2].Point - path.Move.Points[path.Move.Count - 1].Point;
					}

					tangent = LeadIn.ChooseUnitDirection(backward, forward, path.Move.FirstToolAxis, profileCurve.Side);
				} else {
					tangent = path.Move.Points[1].Point - path.Move.FirstPoint;
					tangent.Unitize();
				}

				sv.Add(MotionSegment.CreateLeadIn(
					leadInOut,
					path.Move.FirstPoint,
					tangent,
					profileCurve.Side,
					profileCut.Tolerance,
					false,
					path.Move.FirstToolAxis,
					orientationAxes[0]));
			}

			sv.Add(path);

			// The lead-out mirrors the lead-in at the path end.
			if (needsLeadOut) {
				Vector3d endTangent = Vector3d.Unset;

				if (profileCurve.IsClosed) {
					Vector3d backward = path.Move.Points[path.Move.Count - 2].Point - path.Move.Points[path.Move.Count - 1].Point;
					Vector3d forward = Vector3d.Unset;

					if (splitForOverlap) {
						forward = overlapEndPoint - path.Move.LastPoint;
					} else {
						forward = path.Move.Points[1].Point - path.Move.FirstPoint;
					}

					endTangent = LeadOut.ChooseOutDirection(backward, forward, path.Move.LastToolAxis, profileCurve.Side);
				} else {
					endTangent = path.Move.LastPoint - path.Move.Points[path.Move.Count - 2].Point;
					endTangent.Unitize();
				}

				sv.Add(MotionSegment.CreateLeadOut(
					leadInOut,
					path.Move.LastPoint,
					endTangent,
					profileCurve.Side,
					profileCut.Tolerance,
					false,
					path.Move.LastToolAxis,
					orientationAxes[orientationAxes.Length - 1]));
			}

			timer.Stop();
			if (showDebugInformation) RhinoApp.WriteLine(StringTable.GetString(15006), timer.Elapsed.TotalSeconds);
			timer.Reset();

			errors = CollectErrors();

			return sv.ToArray();
		}

		/// <summary>
		/// Drops straddle errors that overlap another straddle error, one at a time with a rescan
		/// after each removal, until no two overlap. Two overlapping errors A then B leave only B.
		/// Fewer than two errors are returned as they are.
		/// </summary>
		private static InputException[] CollectErrors() {
			if (mistakes.Count < 2) return mistakes.ToArray();

			while (true) {
				int indexToRemove = -1;

				for (int i = 0; i < mistakes.Count; i++) {
					var mistake = mistakes[i];
					var straddle = mistake as StraddleException;

					if (straddle != null && mistakes.Any(item => item != mistake && item is StraddleException other && other.OverlapsWith(straddle))) {
						indexToRemove = i;
						break;
					}
				}

				if (indexToRemove == -1) break;

				mistakes.RemoveAt(indexToRemove);
			}

			return mistakes.ToArray();
		}

		/// <summary>
		/// Region of sample indices replaced by planned points under a single axis. Range is
		/// [start, end]; a start greater than the end means the region wraps past the seam of a
		/// closed curve.
		/// </summary>
		internal abstract class PlanSegment {
			public int[] Range;
			public Vector3d Normal;

			public abstract Point3d[] GetPoints();

			public bool IsSinglePoint => Range[0] == Range[1];

			public bool StraddlesStartPoint => Range[1] < Range[0];

			public bool IncludesStartPoint => IncludesIndexInclusive(0);

			/// <summary>
			/// Interior test excluding both ends: for Range [95, 4] it includes 97 and 2 but not 95
			/// or 4.
			/// </summary>
			public bool IncludesIndex(int index) {
				if (StraddlesStartPoint) {
					return index < Range[1] || index > Range[0];
				}

				return index > Range[0] && index < Range[1];
			}

			/// <summary>
			/// The same test including both ends.
			/// </summary>
			public bool IncludesIndexInclusive(int index) {
				if (StraddlesStartPoint) {
					return index <= Range[1] || index >= Range[0];
				}

				return index >= Range[0] && index <= Range[1];
			}

			public bool Overlaps(PlanSegment other) {
				return Overlap(this, other);
			}

			/// <summary>
			/// True when the other range lies inside this one. If both wrap, the other must start
			/// no earlier and end no later. If only this one wraps, it is true when the other
			/// starts at or after this start, else the other must end by this end. A wrapping range
			/// is never covered by one that does not wrap.
			/// </summary>
			public bool Covers(PlanSegment other) {
				if (StraddlesStartPoint) {
					if (other.StraddlesStartPoint) {
						if (other.Range[0] < Range[0]) return false;
						return other.Range[1] <= Range[1];
					}

					if (other.Range[0] < Range[0]) return other.Range[1] <= Range[1];
					return true;
				}

				if (other.StraddlesStartPoint) return false;

				if (other.Range[0] >= Range[0]) return other.Range[1] <= Range[1];
				return false;
			}

			/// <summary>
			/// Ranges that touch at an end count as overlapping. Two wrapping ranges always
			/// overlap, since both contain the seam. [10, 20] and [20, 30] overlap; [10, 20] and
			/// [21, 30] do not.
			/// </summary>
			public static bool Overlap(PlanSegment first, PlanSegment second) {
				if (first.StraddlesStartPoint) {
					if (second.StraddlesStartPoint) return true;

					if (second.Range[0] <= first.Range[1]) return true;
					return second.Range[1] >= first.Range[0];
				}

				if (second.StraddlesStartPoint) {
					if (first.Range[0] > second.Range[1]) return first.Range[1] >= second.Range[0];
					return true;
				}

				if (second.Range[0] <= first.Range[1]) return second.Range[1] >= first.Range[0];
				return false;
			}

			/// <summary>
			/// Smallest range spanning both. [10, 20] and [15, 30] give [10, 30]. With a wrapping
			/// [95, 4] and [2, 8], the start comes from the wrapping range, giving [95, 8]. The end
			/// is always the larger of the two ends.
			/// </summary>
			public static int[] MergeRanges(PlanSegment first, PlanSegment second) {
				var merged = new int[2];

				if (first.StraddlesStartPoint) {
					if (second.StraddlesStartPoint) {
						merged[0] = Math.Min(first.Range[0], second.Range[0]);
					} else {
						merged[0] = first.Range[0];
					}
				} else if (second.StraddlesStartPoint) {
					merged[0] = second.Range[0];
				} else {
					merged[0] = Math.Min(first.Range[0], second.Range[0]);
				}

				merged[1] = Math.Max(first.Range[1], second.Range[1]);

				return merged;
			}
		}

		/// <summary>
		/// Tries to replace a left-turning corner with a single point: the center of a fillet of
		/// radius effectiveRadius between the straight runs on either side. Resolved stays false
		/// when no fillet fits within the allowed length, and the planner then uses a CurveSegment
		/// instead.
		/// </summary>
		internal class PointSegment : PlanSegment {
			public Point3d Point;
			public bool Resolved;

			private PointSegment() {
			}

			public override Point3d[] GetPoints() {
				return new Point3d[] { Point };
			}

			public PointSegment(CornerTurn corner) {
				Resolved = false;

				var origin = curvePoints[corner.Index];
				var axis = curvePointsOrientations[corner.Index];
				var projection = Transform.PlanarProjection(new Plane(origin, axis));
				var startPolyline = new Polyline();
				var endPolyline = new Polyline();

				startPolyline.Add(origin);
				endPolyline.Add(origin);

				// Longest run gathered on each side: 1.25 × effectiveRadius for corners of 90
				// degrees or more, else 10 ×. A radius of 4 gives 5 or 40.
				double maxLength = corner.Angle >= 90.0 ? 1.25 * effectiveRadius : 10.0 * effectiveRadius;
				int startIndex = corner.Index;
				int endIndex = corner.Index;
				bool startDone = false;
				bool endDone = false;

				// Walks back from the corner collecting points while they stay on the first
				// direction. Points closer than a quarter tolerance are skipped. The walk stops at
				// a right-turning corner or once past the length limit.
				while (true) {
					startIndex--;

					if (startIndex < 0) {
						if (fullCurve.IsClosed) {
							startIndex = curvePoints.Length - 2;
						} else {
							startIndex = 0;
							startDone = true;
							break;
						}
					}

					var point = curvePoints[startIndex];
					if (point.DistanceTo(startPolyline[startPolyline.Count - 1]) < profileCut.Tolerance / 4.0) continue;

					if (startPolyline.Count > 1) {
						var firstDirection = startPolyline[1] - startPolyline[0];
						var currentDirection = point - startPolyline[0];

						// The first point off the line ends the run, and the index steps back to
						// the last point kept, wrapping from the last index to 1 on a closed
						// curve.
						if (firstDirection.IsParallelTo(currentDirection) != 1) {
							if (startIndex == curvePoints.Length - 1) {
								startIndex = 1;
							} else {
								startIndex++;
							}
							break;
						}
					}

					startPolyline.Add(point);

					if (highCurvatureRegions.Any(item => !item.TurnsLeft && item.Index == startIndex) || startPolyline.Length > maxLength) {
						startDone = true;
						break;
					}
				}

				while (true) {
					endIndex++;

					if (endIndex > curvePoints.Length - 1) {
						if (fullCurve.IsClosed) {
							endIndex = 1;
						} else {
							endIndex = curvePoints.Length - 1;
							endDone = true;
							break;
						}
					}

					var point = curvePoints[endIndex];
					if (point.DistanceTo(endPolyline[endPolyline.Count - 1]) < profileCut.Tolerance / 4.0) continue;

					if (endPolyline.Count > 1) {
						var firstDirection = endPolyline[1] - endPolyline[0];
						var currentDirection = point - endPolyline[0];

						if (firstDirection.IsParallelTo(currentDirection) != 1) {
							if (endIndex == 0) {
								endIndex = curvePoints.Length - 2;
							} else {
								endIndex--;
							}
							break;
						}
					}

					endPolyline.Add(point);

					if (highCurvatureRegions.Any(item => !item.TurnsLeft && item.Index == endIndex) || endPolyline.Length > maxLength) {
						endDone = true;
						break;
					}
				}

				// Both sides need at least one segment for a fillet.
				if (startPolyline.Count < 2 || endPolyline.Count < 2) return;

				// Repeats until a fillet fits or both sides are exhausted. Both runs are projected
				// onto the plane at the corner normal to its axis, the start run is reversed so it
				// runs into the corner, and a fillet is sought near the corner.
				while (true) {
					var startCurve = new PolylineCurve(startPolyline.ToArray());
					startCurve.Transform(projection);
					startCurve.Reverse();

					var endCurve = new PolylineCurve(endPolyline.ToArray());
					endCurve.Transform(projection);

					if (Curve.GetFilletPoints(startCurve, endCurve, effectiveRadius, startCurve.Domain[1], endCurve.Domain[0], out double startT, out double endT, out _)) {
						var filletStart = startCurve.PointAt(startT);
						var filletEnd = endCurve.PointAt(endT);
						var arc = new Arc(filletStart, startCurve.TangentAt(startT), filletEnd);
						var center = arc.Center;
						// Fillet ends are cast along the axis back onto the sampled path. A miss
						// is still accepted when the nearest path point lies along the axis.
						var startLine = new Line(filletStart, filletStart + axis);
						var endLine = new Line(filletEnd, filletEnd + axis);
						var pathCurve = new PolylineCurve(curvePoints);

						bool startMissed = !CurveGeometryHelpers.TryIntersectLine(pathCurve, startLine, out Point3d startHit, out double startHitT);
						bool endMissed = !CurveGeometryHelpers.TryIntersectLine(pathCurve, endLine, out Point3d endHit, out double endHitT);

						if (startMissed) {
							pathCurve.ClosestPoint(filletStart, out double closestT);
							var closest = pathCurve.PointAt(closestT);

							if (axis.IsParallelTo(closest - filletStart) != 0) {
								startHit = closest;
								startHitT = closestT;
								startMissed = false;
							}
						}

						if (endMissed) {
							pathCurve.ClosestPoint(filletEnd, out double closestT);
							var closest = pathCurve.PointAt(closestT);

							if (axis.IsParallelTo(closest - filletEnd) != 0) {
								endHit = closest;
								endHitT = closestT;
								endMissed = false;
							}
						}

						if (startMissed || endMissed) return;

						// Hit points and the fillet center are expressed in the corner's local
						// frame so their heights along the axis can be compared.
						var toFrame = Transform.ChangeBasis(Plane.WorldXY, new Plane(origin, axis));
						var localStart = toFrame * startHit;
						var localEnd = toFrame * endHit;
						var localCenter = toFrame * center;

						int entryIndex = corner.Index;
						int exitIndex = corner.Index;

						// The region covers the first sample at or after the start hit through the
						// last sample at or before the end hit.
						for (int k = 0; k < pathCurve.PointCount; k++) {
							if (startHitT <= pathCurve.Parameter(k)) {
								entryIndex = k;
								break;
							}
						}

						for (int k = pathCurve.PointCount - 1; k > -1; k--) {
							if (endHitT >= pathCurve.Parameter(k)) {
								exitIndex = k;
								break;
							}
						}

						Resolved = true;
						Range = new int[] { entryIndex, exitIndex };
						Normal = axis;
						// The point is the fillet center moved along the axis to the lower hit
						// height plus AxialOffset.
						Point = center + (Math.Min(localStart.Z, localEnd.Z) + profileCut.AxialOffset - localCenter.Z) * axis;
						return;
					}

					if (startDone && endDone) return;

					// With no fillet yet, the shorter side, or the only side not done, grows by
					// one sample, under the same length and corner limits.
					if (startDone || endCurve.GetLength() < startCurve.GetLength()) {
						endIndex++;

						if (endIndex > curvePoints.Length - 1) {
							if (fullCurve.IsClosed) {
								endIndex = 1;
							} else {
								endIndex = curvePoints.Length - 1;
								endDone = true;
								continue;
							}
						}

						var next = projection * curvePoints[endIndex];

						if (!(next.DistanceTo(endPolyline[endPolyline.Count - 1]) < profileCut.Tolerance / 4.0)) {
							endPolyline.Add(next);

							if (highCurvatureRegions.Any(item => (!item.TurnsLeft && item.Index == endIndex) || endCurve.GetLength() > maxLength)) {
								endDone = true;
							}
						}
					} else {
						startIndex--;

						if (startIndex < 0) {
							if (fullCurve.IsClosed) {
								startIndex = curvePoints.Length - 2;
							} else {
								startIndex = 0;
								startDone = true;
								continue;
							}
						}

						var next = projection * curvePoints[startIndex];

						if (!(next.DistanceTo(startPolyline[startPolyline.Count - 1]) < profileCut.Tolerance / 4.0)) {
							startPolyline.Add(next);

							if (highCurvatureRegions.Any(item => (!item.TurnsLeft && item.Index == startIndex) || startCurve.GetLength() > maxLength)) {
								startDone = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Planned points around a right-turning corner, using the corner's axis. Lines along the
		/// incoming and outgoing directions, offset by effectiveRadius on the cut side, are
		/// intersected in the plane normal to the axis. The meeting point is lifted back onto each
		/// line, giving entry, corner and exit points; two corner points are kept when the lines
		/// meet at different heights along the axis.
		/// </summary>
		internal class CornerSegment : PlanSegment {
			public Point3d[] Points;

			private CornerSegment() {
			}

			public override Point3d[] GetPoints() {
				return Points;
			}

			public CornerSegment(CornerTurn corner) {
				var point = curvePoints[corner.Index];
				var axis = curvePointsOrientations[corner.Index];
				// Neighbors wrap on closed curves: before index 0 comes Length-2, and after the
				// last index comes 1.
				var incoming = point - curvePoints[corner.Index == 0 ? curvePoints.Length - 2 : corner.Index - 1];
				var outgoing = curvePoints[corner.Index == curvePoints.Length - 1 ? 1 : corner.Index + 1] - point;

				incoming.Unitize();
				outgoing.Unitize();

				var inOffset = CurveGeometryHelpers.CrossOnSide(incoming, axis, fullCurve.Side, effectiveRadius);
				var outOffset = CurveGeometryHelpers.CrossOnSide(outgoing, axis, fullCurve.Side, effectiveRadius);
				var entryPoint = point + inOffset + profileCut.AxialOffset * axis;
				var exitPoint = point + outOffset + profileCut.AxialOffset * axis;

				bool failed = false;
				var inLine = new Line(entryPoint, entryPoint + incoming);
				var outLine = new Line(exitPoint, exitPoint + outgoing);
				var projection = Transform.PlanarProjection(new Plane(point, axis));
				var projectedIn = inLine;
				var projectedOut = outLine;

				if (!projectedIn.Transform(projection)) failed = true;
				if (!projectedOut.Transform(projection)) failed = true;

				// Any failed projection or intersection sets failed, and the corner then falls
				// back to the midpoint of the closest points of the two lines in 3D.
				if (!Intersection.LineLine(projectedIn, projectedOut, out double projectedInT, out double projectedOutT)) failed = true;

				var cornerIn = projectedIn.PointAt(projectedInT);
				var cornerOut = projectedOut.PointAt(projectedOutT);
				var verticalIn = new Line(cornerIn - axis, cornerIn + axis);
				var verticalOut = new Line(cornerOut - axis, cornerOut + axis);

				if (!Intersection.LineLine(verticalIn, inLine, out _, out double inParameter)) failed = true;
				if (!Intersection.LineLine(verticalOut, outLine, out _, out double outParameter)) failed = true;

				var inCorner = inLine.PointAt(inParameter);
				var outCorner = outLine.PointAt(outParameter);

				if (failed) {
					Intersection.LineLine(inLine, outLine, out inParameter, out outParameter);
					inCorner = inLine.PointAt(inParameter);
					outCorner = outLine.PointAt(outParameter);

					var middle = inCorner + 0.5 * (outCorner - inCorner);
					Points = new Point3d[] { entryPoint, middle, exitPoint };
				} else {
					var gap = inCorner - outCorner;

					// Two corner points are kept only when their gap exceeds the absolute
					// tolerance and runs along the axis; otherwise only the outgoing corner point
					// is used.
					if (gap.Length > RhinoDoc.ActiveDoc.ModelAbsoluteTolerance && axis.IsParallelTo(gap) != 0) {
						Points = new Point3d[] { entryPoint, inCorner, outCorner, exitPoint };
					} else {
						Points = new Point3d[] { entryPoint, outCorner, exitPoint };
					}
				}

				Normal = axis;
				// A corner segment covers exactly its corner index.
				Range = new int[] { corner.Index, corner.Index };
			}

			/// <summary>
			/// Drops one end point where this segment meets another region: the first point when
			/// both share a start index, else the last. Three points become two.
			/// </summary>
			public void TrimAgainst(PlanSegment other) {
				var trimmed = new Point3d[Points.Length - 1];

				if (other.Range[0] != Range[0]) {
					for (int i = 0; i < Points.Length - 1; i++) {
						trimmed[i] = Points[i];
					}
				} else {
					for (int i = 1; i < Points.Length; i++) {
						trimmed[i - 1] = Points[i];
					}
				}

				Points = trimmed;
			}
		}

		/// <summary>
		/// Region around a corner or run, offset as one piece under the axis halfway between the
		/// axes at its ends. It widens past nearby corners and runs, tries the offset, and keeps
		/// widening while the offset fails. Once the axes spread beyond the allowance, it throws a
		/// StraddleException carrying the range so the planner can try a split.
		/// </summary>
		internal class CurveSegment : PlanSegment {
			public Point3d[] Points;

			private CurveSegment() {
			}

			/// <summary>
			/// Clearance required from a high-curvature run; it equals the tolerance.
			/// </summary>
			private static double minimumCurveLengthFromHighCurvatureRegion => profileCut.Tolerance;

			public override Point3d[] GetPoints() {
				return Points;
			}

			public CurveSegment(int[] indexes, double maxAngle) {
				// A single index is widened by one sample each side, wrapping on closed curves and
				// clamping on open ones.
				int start = indexes[0] == indexes[1] ? indexes[0] - 1 : indexes[0];
				if (start < 0) {
					start = fullCurve.IsClosed ? curvePoints.Length - 2 : 0;
				}

				int end = indexes[1] == indexes[0] ? indexes[1] + 1 : indexes[1];
				if (end > curvePoints.Length - 1) {
					end = fullCurve.IsClosed ? 1 : curvePoints.Length - 1;
				}

				if (MaxOrientationAngle(start, end) > maxAngle) {
					throw new StraddleException(new int[] { start, end }, curvePoints[start], curvePointsOrientations[start], curvePoints[end], curvePointsOrientations[end]);
				}

				int previous;
				// Moves the start back until it is clear of nearby corners and runs, checking the
				// axis spread at every step. The start of an open curve stops the walk; otherwise,
				// running out of points throws a SegmentException.
				while (!IsStartClear(start, out previous)) {
					if (start == 0 && !fullCurve.IsClosed) break;

					if (previous == -1) throw new SegmentException(curvePoints[start], curvePoints[end]);

					start = previous;

					if (MaxOrientationAngle(start, end) > maxAngle) {
						throw new StraddleException(new int[] { start, end }, curvePoints[start], curvePointsOrientations[start], curvePoints[end], curvePointsOrientations[end]);
					}
				}

				int next;
				// Moves the end forward the same way.
				while (!IsEndClear(end, out next)) {
					if (end == curvePoints.Length - 1 && !fullCurve.IsClosed) break;

					if (next == -1) throw new SegmentException(curvePoints[start], curvePoints[end]);

					end = next;

					if (MaxOrientationAngle(start, end) > maxAngle) {
						throw new StraddleException(new int[] { start, end }, curvePoints[start], curvePointsOrientations[start], curvePoints[end], curvePointsOrientations[end]);
					}
				}

				while (true) {
					// Shared axis halfway between the axes at the two ends.
					var normal = CurveGeometryHelpers.RotateTowardWithDocTolerance(curvePointsOrientations[start], curvePointsOrientations[end], 0.5);

					if (start == end) throw new SegmentException(curvePoints[start], curvePoints[end]);

					var segmentCurve = GetCurveBetween(start, end);
					// The piece is shifted by AxialOffset along the shared axis before the offset.
					segmentCurve.Translate(profileCut.AxialOffset * normal);

					if (TryOffset(segmentCurve, normal, out Point3d[] offsetPoints)) {
						Normal = normal;
						Points = offsetPoints.ToArray();
						Range = new int[] { start, end };
						return;
					}

					if (previous == -1 && next == -1) throw new SegmentException(curvePoints[start], curvePoints[end]);

					// After a failed offset, the end grows when the start cannot, or when the
					// start side is already longer than the end side measured from the original
					// indexes; otherwise the start grows.
					if (previous == -1 || next != -1 && CurveGeometryHelpers.PolylineLengthBetween(curvePoints, start, indexes[0]) > CurveGeometryHelpers.PolylineLengthBetween(curvePoints, indexes[1], end)) {
						end = next;
						IsEndClear(end, out next);
					} else {
						start = previous;
						IsStartClear(start, out previous);
					}

					if (MaxOrientationAngle(start, end) > maxAngle) break;
				}

				throw new StraddleException(new int[] { start, end }, curvePoints[start], curvePointsOrientations[start], curvePoints[end], curvePointsOrientations[end]);
			}

			/// <summary>
			/// Reports whether index is clear to start a region and gives the next index to try
			/// going back. An index is not clear when it lies within a left corner's offset length
			/// before that corner or after the previous one, or within the tolerance of a run ahead
			/// or behind. previous then skips past the obstacle, and is -1 once an open curve's
			/// start is reached.
			/// </summary>
			private static bool IsStartClear(int index, out int previous) {
				var nextCorner = CornerTurn.Unset;

				for (int i = 0; i < highCurvatureRegions.Count; i++) {
					var corner = highCurvatureRegions[i];
					if (corner.TurnsLeft && corner.Index >= index) {
						nextCorner = corner;
						break;
					}
				}

				// On a closed curve with no later left corner, the first left corner is used,
				// wrapping the search.
				if (nextCorner == CornerTurn.Unset && fullCurve.IsClosed) {
					if (highCurvatureRegions.Any(item => item.TurnsLeft)) {
						nextCorner = highCurvatureRegions.First(item => item.TurnsLeft);
					}
				}

				if (nextCorner != CornerTurn.Unset && CurveGeometryHelpers.PolylineLengthBetween(curvePoints, index, nextCorner.Index) <= nextCorner.ComputeOffsetLength(effectiveRadius)) {
					previous = index == 0 ? (fullCurve.IsClosed ? curvePoints.Length - 2 : -1) : index - 1;
					return false;
				}

				int[] nextRun = null;
				for (int k = 0; k < knownHighCurvatureRegions.Count; k++) {
					var run = knownHighCurvatureRegions[k];
					if (run[0] >= index) {
						nextRun = run;
						break;
					}
				}

				if (nextRun == null && fullCurve.IsClosed && knownHighCurvatureRegions.Count > 0) {
					nextRun = knownHighCurvatureRegions[0];
				}

				if (nextRun != null && CurveGeometryHelpers.PolylineLengthBetween(curvePoints, index, nextRun[0]) <= minimumCurveLengthFromHighCurvatureRegion) {
					previous = index == 0 ? (fullCurve.IsClosed ? curvePoints.Length - 2 : -1) : index - 1;
					return false;
				}

				var previousCorner = CornerTurn.Unset;
				for (int k = highCurvatureRegions.Count - 1; k > -1; k--) {
					var corner = highCurvatureRegions[k];
					if (corner.TurnsLeft && corner.Index < index) {
						previousCorner = corner;
						break;
					}
				}

				if (previousCorner == CornerTurn.Unset && fullCurve.IsClosed) {
					if (highCurvatureRegions.Any(item => item.TurnsLeft)) {
						previousCorner = highCurvatureRegions.First(item => item.TurnsLeft);
					}
				}

				if (previousCorner != CornerTurn.Unset && CurveGeometryHelpers.PolylineLengthBetween(curvePoints, previousCorner.Index, index) <= previousCorner.ComputeOffsetLength(effectiveRadius)) {
					previous = previousCorner.Index - 1;
					if (previous < 0) {
						previous = fullCurve.IsClosed ? curvePoints.Length - 2 : -1;
					}
					return false;
				}

				int[] previousRun = null;
				for (int k = knownHighCurvatureRegions.Count - 1; k > -1; k--) {
					var run = knownHighCurvatureRegions[k];
					if (run[1] < index) {
						previousRun = run;
						break;
					}
				}

				if (previousRun == null && fullCurve.IsClosed && knownHighCurvatureRegions.Count > 0) {
					previousRun = knownHighCurvatureRegions[knownHighCurvatureRegions.Count - 1];
				}

				if (previousRun != null && CurveGeometryHelpers.PolylineLengthBetween(curvePoints, previousRun[1], index) <= minimumCurveLengthFromHighCurvatureRegion) {
					previous = previousRun[0] - 1;
					if (previous < 0) {
						previous = fullCurve.IsClosed ? curvePoints.Length - 2 : -1;
					}
					return false;
				}

				// When clear, previous is simply the index before, wrapping to Length-2 on a
				// closed curve.
				previous = index == 0 ? (fullCurve.IsClosed ? curvePoints.Length - 2 : -1) : index - 1;
				return true;
			}

			/// <summary>
			/// Mirror of IsStartClear for the end of a region. It checks corners and runs behind
			/// and ahead; next skips past the obstacle going forward, wrapping to 1 on a closed
			/// curve or giving -1 at the end of an open one.
			/// </summary>
			private static bool IsEndClear(int index, out int next) {
				var previousCorner = CornerTurn.Unset;

				for (int i = highCurvatureRegions.Count - 1; i > -1; i--) {
					var corner = highCurvatureRegions[i];
					if (corner.TurnsLeft && corner.Index < index) {
						previousCorner = corner;
						break;
					}
				}

				if (previousCorner == CornerTurn.Unset && fullCurve.IsClosed) {
					if (highCurvatureRegions.Any(item => item.TurnsLeft)) {
						previousCorner = highCurvatureRegions.First(item => item.TurnsLeft);
					}
				}

				if (previousCorner != CornerTurn.Unset && CurveGeometryHelpers.PolylineLengthBetween(curvePoints, previousCorner.Index, index) <= previousCorner.ComputeOffsetLength(effectiveRadius)) {
					next = index == curvePoints.Length - 1 ? (fullCurve.IsClosed ? 1 : -1) : index + 1;
					return false;
				}

				int[] previousRun = null;
				for (int k = knownHighCurvatureRegions.Count - 1; k > -1; k--) {
					var run = knownHighCurvatureRegions[k];
					if (run[1] <= index) {
						previousRun = run;
						break;
					}
				}

				if (previousRun == null && fullCurve.IsClosed && knownHighCurvatureRegions.Count > 0) {
					previousRun = knownHighCurvatureRegions[knownHighCurvatureRegions.Count - 1];
				}

				if (previousRun != null && CurveGeometryHelpers.PolylineLengthBetween(curvePoints, previousRun[1], index) <= minimumCurveLengthFromHighCurvatureRegion) {
					next = index == curvePoints.Length - 1 ? (fullCurve.IsClosed ? 1 : -1) : index + 1;
					return false;
				}

				var nextCorner = CornerTurn.Unset;
				for (int k = 0; k < highCurvatureRegions.Count; k++) {
					var corner = highCurvatureRegions[k];
					if (corner.TurnsLeft && corner.Index >= index) {
						nextCorner = corner;
						break;
					}
				}

				if (nextCorner == CornerTurn.Unset && fullCurve.IsClosed) {
					if (highCurvatureRegions.Any(item => item.TurnsLeft)) {
						nextCorner = highCurvatureRegions.First(item => item.TurnsLeft);
					}
				}

				if (nextCorner != CornerTurn.Unset && CurveGeometryHelpers.PolylineLengthBetween(curvePoints, index, nextCorner.Index) <= nextCorner.ComputeOffsetLength(effectiveRadius)) {
					next = nextCorner.Index + 1;
					if (next > curvePoints.Length - 1) {
						next = fullCurve.IsClosed ? 1 : -1;
					}
					return false;
				}

				int[] nextRun = null;
				for (int k = 0; k < knownHighCurvatureRegions.Count; k++) {
					var run = knownHighCurvatureRegions[k];
					if (run[0] >= index) {
						nextRun = run;
						break;
					}
				}

				if (nextRun == null && fullCurve.IsClosed && knownHighCurvatureRegions.Count > 0) {
					nextRun = knownHighCurvatureRegions[0];
				}

				if (nextRun != null && CurveGeometryHelpers.PolylineLengthBetween(curvePoints, index, nextRun[0]) <= minimumCurveLengthFromHighCurvatureRegion) {
					next = nextRun[1] + 1;
					if (next > curvePoints.Length - 1) {
						next = fullCurve.IsClosed ? 1 : -1;
					}
					return false;
				}

				next = index == curvePoints.Length - 1 ? (fullCurve.IsClosed ? 1 : -1) : index + 1;
				return true;
			}

			/// <summary>
			/// Offsets a curve piece by effectiveRadius under a given axis. The piece is flattened
			/// on a plane normal to the axis, offset on the cut side and sampled, and each sample
			/// is cast back along the axis onto the 3D piece. Returns false when no corner style
			/// gives exactly one offset curve whose samples all cast back in order along the piece.
			/// </summary>
			private static bool TryOffset(Curve segmentCurve, Vector3d normal, out Point3d[] points) {
				Curve planar = Curve.ProjectToPlane(segmentCurve, new Plane(Point3d.Origin, normal));
				planar = CurveGeometryHelpers.ToPolyCurve(planar);

				if (planar == null) {
					points = null;
					return false;
				}

				// A side point 0.005 off the start of the flattened curve, on the cut side, tells
				// Offset which side to use.
				var sidePoint = planar.PointAtStart + CurveGeometryHelpers.CrossOnSide(planar.TangentAtStart, normal, fullCurve.Side, 0.005);
				int attempt = 0;
				// Corner styles are tried in the order round, sharp, none. An attempt that returns
				// anything other than exactly one curve moves on to the next style.
				var cornerStyles = new CurveOffsetCornerStyle[] { CurveOffsetCornerStyle.Round, CurveOffsetCornerStyle.Sharp, CurveOffsetCornerStyle.None };

				while (attempt < 3) {
					var offsets = planar.Offset(sidePoint, normal, effectiveRadius, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, cornerStyles[attempt++]);
					if (offsets == null || offsets.Length != 1) continue;

					bool failed = false;
					var polyline = CurveGeometryHelpers.PolylineAlongCurveSegments(CurveGeometryHelpers.ToPolyCurve(offsets[0]), profileCut.Tolerance, profileRadius);
					points = new Point3d[polyline.Count];

					double t;
					for (int i = 0; i < points.Length; i++) {
						var pt = polyline[i];
						planar.ClosestPoint(pt, out t);
						var closest = planar.PointAt(t);

						// Each sample keeps its planar position and takes the height of the piece
						// beneath it along the axis.
						if (CurveGeometryHelpers.TryIntersectLine(segmentCurve, new Line(closest, closest + normal), out Point3d hit, out _)) {
							points[i] = pt + (hit - closest);
						} else {
							failed = true;
							break;
						}
					}

					if (failed) continue;

					// Sample parameters on the piece that go backward mean the offset folds back,
					// and the attempt is rejected.
					segmentCurve.ClosestPoint(points[0], out double lastT);
					for (int i = 1; i < points.Length; i++) {
						segmentCurve.ClosestPoint(points[i], out t);
						if (t < lastT) {
							failed = true;
							break;
						}
						lastT = t;
					}

					if (!failed) return true;
				}

				points = null;
				return false;
			}

			/// <summary>
			/// Splits a straddling range into two CurveSegments whose axes each stay within
			/// maxAngle, returning null at once when the range spreads 2 × maxAngle or more. Each
			/// interior index whose two halves both fit is tried as the split point. Both halves
			/// are offset under their own halfway axes and must meet within tolerance at interior
			/// points, where both are cut at the meeting midpoint. When no candidate works, the
			/// range grows and the search repeats while the spread stays under 2 × maxAngle.
			/// </summary>
			public static CurveSegment[] SplitSegment(int[] indexes, double maxAngle) {
				int start = indexes[0];
				int end = indexes[1];

				if (MaxOrientationAngle(start, end) >= 2.0 * maxAngle) return null;

				// Neighbors just outside the range, wrapping on closed curves; -1 means that side
				// cannot grow.
				int previous = start - 1;
				if (previous < 0) {
					previous = fullCurve.IsClosed ? curvePoints.Length - 2 : -1;
				}

				int next = end + 1;
				if (next > curvePoints.Length - 1) {
					next = fullCurve.IsClosed ? 0 : -1;
				}

				int startSteps = 0;
				int endSteps = 0;

				do {
					var candidates = new List<int>();

					if (start < end) {
						for (int k = start + 1; k < end; k++) {
							double startAngle = MaxOrientationAngle(start, k);
							// When the axes from start to a candidate differ by under 0.01 degree,
							// the start side stops growing; the end side follows the same rule.
							if (startAngle < 0.01) previous = -1;

							double endAngle = MaxOrientationAngle(k, end);
							if (endAngle < 0.01) next = -1;

							if (startAngle <= maxAngle && endAngle <= maxAngle) {
								candidates.Add(k);
							}
						}
					} else {
						int first = start + 1;
						if (first >= curvePoints.Length - 1) first = 0;

						// Wrapped ranges step from start + 1 up to the last index, continue from
						// 0, and stop at end.
						for (int k = first; k < end || k > start; k++) {
							if (k >= curvePoints.Length - 1) k = 0;

							double startAngle = MaxOrientationAngle(start, k);
							double endAngle = MaxOrientationAngle(k, end);

							if (startAngle < maxAngle && endAngle < maxAngle) {
								candidates.Add(k);
							}
						}
					}

					foreach (int candidate in candidates) {
						var firstNormal = CurveGeometryHelpers.RotateTowardWithDocTolerance(curvePointsOrientations[start], curvePointsOrientations[candidate], 0.5);
						var secondNormal = CurveGeometryHelpers.RotateTowardWithDocTolerance(curvePointsOrientations[candidate], curvePointsOrientations[end], 0.5);
						var firstCurve = GetCurveBetween(start, candidate);
						var secondCurve = GetCurveBetween(candidate, end);

						firstCurve.Translate(profileCut.AxialOffset * firstNormal);
						secondCurve.Translate(profileCut.AxialOffset * secondNormal);

						if (TryOffset(firstCurve, firstNormal, out Point3d[] firstOffset) && TryOffset(secondCurve, secondNormal, out Point3d[] secondOffset)) {
							var firstPolyline = new PolylineCurve(firstOffset);
							var secondPolyline = new PolylineCurve(secondOffset);

							// The gap between the two offsets, measured along the direction normal
							// to both axes, must be under the tolerance. The closest points must
							// also be interior, so both halves are trimmed rather than lost.
							if (firstPolyline.ClosestPoints(secondPolyline, out Point3d firstClosest, out Point3d secondClosest)) {
								var gap = secondClosest - firstClosest;
								var cross = CurveGeometryHelpers.CrossUnitDirection(firstNormal, secondNormal);

								if (gap * cross < profileCut.Tolerance) {
									firstPolyline.ClosestPoint(firstClosest, out double firstT);
									secondPolyline.ClosestPoint(secondClosest, out double secondT);

									if (firstT > firstPolyline.Domain[0] && secondT < secondPolyline.Domain[1]) {
										var meet = (firstClosest + secondClosest) / 2.0;
										var firstPoints = new List<Point3d>();
										var secondPoints = new List<Point3d>();

										// The first half keeps its points before the meeting
										// parameter and ends at the meeting midpoint; the second
										// half starts there and keeps its points after it.
										for (int p = 0; p < firstPolyline.PointCount; p++) {
											if (firstPolyline.Parameter(p) < firstT) {
												firstPoints.Add(firstPolyline.PointAt(p));
											} else {
												firstPoints.Add(meet);
												break;
											}
										}

										for (int p = secondPolyline.PointCount - 1; p > -1; p--) {
											if (secondPolyline.Parameter(p) > secondT) {
												secondPoints.Add(secondPolyline.PointAt(p));
											} else {
												secondPoints.Add(meet);
												break;
											}
										}

										secondPoints.Reverse();

										// The second range starts one past the candidate, wrapping
										// to 0 on a closed curve.
										int secondStart = candidate + 1;
										if (secondStart > curvePoints.Length - 1 && fullCurve.IsClosed) {
											secondStart = 0;
											if (end > curvePoints.Length - 1) end = 0;
										}

										return new CurveSegment[] {
											new CurveSegment {
												Normal = firstNormal,
												Range = new int[] { start, candidate },
												Points = firstPoints.ToArray()
											},
											new CurveSegment {
												Normal = secondNormal,
												Range = new int[] { secondStart, end },
												Points = secondPoints.ToArray()
											}
										};
									}
								}
							}
						}
					}

					if (previous == -1 && next == -1) return null;

					// The end side grows when the start cannot, or when it has taken fewer steps
					// so far; otherwise the start side grows, including on ties.
					if (previous == -1 || next != -1 && endSteps < startSteps) {
						end = next;
						IsEndClear(end, out next);
						endSteps++;
					} else {
						start = previous;
						IsStartClear(start, out previous);
						startSteps++;
					}
				} while (MaxOrientationAngle(start, end) < 2.0 * maxAngle);

				return null;
			}
		}
	}
}
