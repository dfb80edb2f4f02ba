/*
 * Builds machine motion segments from Rhino geometry. Each static factory collects an ordered list
 * of MovePoint values, wraps them in a move object (cut, transfer, link, drill hole, lead-in,
 * lead-out, retract or approach), and returns a new MotionSegment holding that move and an
 * OrientationAxis. Cuts come from decomposing a PolyCurve into polyline vertices and arcs.
 * Transfers, retracts and approaches either follow a safety sphere or climb to a transfer plane,
 * depending on Safety.Type. Lead-ins and lead-outs combine an optional straight extension, an
 * optional arc and an optional ramp lift along the orientation axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RhinoTrim.Models;
using Rhino;
using Rhino.Geometry;

// transition class wedges between "true" tool paths
internal class MotionSegment : MoveHolder
{
    /// <summary>
    /// Set only by the factories. Most of them store the azimuth axis here while the points carry a
    /// separate orientation; CreateTransfer stores the final axis while its points use the initial
    /// one.
    /// </summary>
    internal Vector3d OrientationAxis { private protected set; get; }

    // cutting move along a tool path made of polyline and arc segments
    internal static MotionSegment CreateFromPolyCurve(PolyCurve toolpath, Vector3d orientationAxis, Vector3d azimuthOrientationAxis)
    {
        List<MovePoint> retval = new List<MovePoint>();

        // Starts as Unset so that the very first candidate point passes the distance test below.
        MovePoint previous = MovePoint.Unset;
        for (int i = 0; i < toolpath.SegmentCount; i++)
        {
            // Only PolylineCurve and ArcCurve segments are handled. Any other segment type, for
            // example a LineCurve or NurbsCurve, reaches the throw at the end of this loop.
            Curve segment = toolpath.SegmentCurve(i);

            if (segment is PolylineCurve polyline)
            {
                for (int j = 0; j < polyline.PointCount; j++)
                {
                    MovePoint next = new MovePoint(polyline.Point(j), orientationAxis);
                    // A vertex closer than 1e-07 to the last kept point is dropped. This keeps the
                    // shared joint between consecutive segments from producing a zero-length move.
                    if (previous.Point == Point3d.Unset || previous.Point.DistanceTo(next.Point) > 1e-07)
                    {
                        retval.Add(next);
                        previous = next;
                    }
                }
            }
            else if (segment is ArcCurve arc)
            {
                // add arc start if not already reached
                MovePoint next = new MovePoint(arc.Arc, true, orientationAxis);
                // next is the MovePoint built with the true flag, which the comment above calls
                // the arc start. If it differs from the last kept point, both the start and the
                // arc-path MovePoint are appended.
                if (previous.Point == Point3d.Unset || previous.Point.DistanceTo(next.Point) > 1e-07)
                {
                    retval.Add(next);
                    next = new MovePoint(arc.Arc, false, orientationAxis);
                    retval.Add(next);
                    previous = next;
                }
                else
                {
                    // replace the previous point with the arc start if it is already there
                    retval[retval.Count - 1] = next;

                    // add arc path
                    next = new MovePoint(arc.Arc, false, orientationAxis);
                    // In both branches, the arc-path MovePoint becomes previous. Later duplicate
                    // tests therefore compare against that point's Point value.
                    retval.Add(next);
                    previous = next;
                }
            }
            else throw new Exception("Tool path feed move cannot be decomposed.");
        }

        ThreeAxisCut move = new ThreeAxisCut() { Points = retval.ToArray() };

        // The points carry orientationAxis, while the segment stores azimuthOrientationAxis.
        return new MotionSegment() { OrientationAxis = azimuthOrientationAxis, Move = move };
    }

    /// <summary>
    /// With a Sphere safety, from and to are projected onto the sphere and the path runs along the
    /// sphere surface between those projections. The path does not include from and to themselves.
    /// Any other safety type gives a direct two-point transfer.
    /// </summary>
    internal static MotionSegment CreateTransfer(Point3d from, Point3d to, Vector3d initialOrientationAxis, Vector3d finalOrientationAxis, Safety safety)
    {
        SafetyGeometry type = safety.Type;
        switch (type)
        {
            case SafetyGeometry.Sphere:
                NurbsSurface dome = NurbsSurface.CreateFromSphere(new Sphere(safety.SphereCenter, safety.SphereRadius));
                double FromT1, FromT2;
                double ToT1, ToT2;

                // ClosestPoint returns the surface (u, v) parameters of each endpoint. ShortPath
                // then needs these parameters to build a geodesic curve on the dome.
                dome.ClosestPoint(from, out FromT1, out FromT2);
                dome.ClosestPoint(to, out ToT1, out ToT2);

                // The geodesic is built with a tolerance of 0.005 passed through
                // UnitConverter.ConvertToMillimeters. The curve is then turned into a polyline by
                // the helper using 0.01, treated the same way.
                Polyline path = CurveGeometryHelpers.PolylineAlongCurveSegments(
                    dome.ShortPath(new Point2d(FromT1, FromT2), new Point2d(ToT1, ToT2), UnitConverter.ConvertToMillimeters(0.005)),
                    UnitConverter.ConvertToMillimeters(0.01), 0d);

                // Every transfer point keeps initialOrientationAxis; only the segment records
                // finalOrientationAxis.
                return new MotionSegment()
                {
                    OrientationAxis = finalOrientationAxis,
                    Move = new ThreeAxisTransfer() { Points = path.Select(p => new MovePoint(p, initialOrientationAxis)).ToArray() }
                };
            default:
                return new MotionSegment()
                {
                    OrientationAxis = finalOrientationAxis,
                    Move = new ThreeAxisTransfer() { Points = new MovePoint[] { new MovePoint(from, initialOrientationAxis), new MovePoint(to, initialOrientationAxis) } }
                };
        }
    }

    // straight link which goes directly in a straight line
    internal static MotionSegment CreateStraightLink(Point3d from, Point3d to, Vector3d orientation, Vector3d azimuthOrientation) =>
        new MotionSegment() { OrientationAxis = azimuthOrientation, Move = new StraightLink() { Points = new MovePoint[] { new MovePoint(from, orientation), new MovePoint(to, orientation) } } };

    /// <summary>
    /// direction points out of the hole. Clearance and retract points add multiples of it to start,
    /// and cutting depth subtracts it. rates always ends one shorter than list, because each rate
    /// describes the move into the next point.
    /// </summary>
    internal static MotionSegment CreateDrillHole(Point3d start, Vector3d direction, double drillDistance, Vector3d orientationAxis,
        DrillTapParameters drillTapParameters, PeckDrillParameters peckDrillParameters, TapParameters tapParameters)
    {
        List<MovePoint> list = new List<MovePoint>();
        List<DrillFeedRate> rates = new List<DrillFeedRate>();

        #region pre-drill
        // create clearance move, and then an advance move to the start
        if (drillTapParameters.Clearance > 0)
        {
            // When Clearance is positive, the hole starts with a rapid move from the clearance
            // point down to start. Otherwise start is the only point and no rate is added yet.
            list.Add(new MovePoint(start + (drillTapParameters.Clearance * direction), direction));
            list.Add(new MovePoint(start, direction));

            rates.Add(DrillFeedRate.Rapid);
        }
        else list.Add(new MovePoint(start, direction));
        #endregion

        #region drill

        // Any operation type other than those listed leaves only the pre-drill points.
        switch (drillTapParameters.OperationType)
        {
            // for peck drill, create sequential pecks between start and model depth
            case DrillTapOperation.PeckDrill:
                double depth = 0;
                int pecks = 0;
                Point3d current = start;

                while (true)
                {
                    // Each peck starts from Peck, shrinks by the reduction factor once per peck
                    // already done, and is clamped to MinimumPeck. If the result is zero or
                    // negative, the remaining depth is drilled at once, so the loop always ends.
                    // Example: drillDistance 5, Peck 2, no reduction: pecks end at depths 2, 4 and
                    // 5, the last being clamped to the remaining 1.
                    double maxDepth = peckDrillParameters.Peck;

                    // reduce peck depth for each peck already done
                    if (peckDrillParameters.PeckReductionFactor < 1)
                        for (int r = 0; r < pecks; r++) maxDepth *= peckDrillParameters.PeckReductionFactor;

                    // respect minimum peck depth in case minimum peck is greater than current computed one
                    if (maxDepth < peckDrillParameters.MinimumPeck) maxDepth = peckDrillParameters.MinimumPeck;

                    // finish the hole once a reduced peck no longer advances the depth
                    if (depth + maxDepth <= depth) maxDepth = drillDistance - depth;

                    // do not go deeper than the drill distance
                    if (drillDistance - depth < maxDepth) maxDepth = drillDistance - depth;

                    // Subtracting moves into the material, and current tracks the bottom reached
                    // so far.
                    Point3d peckEnd = current - (maxDepth * direction);

                    // register move
                    list.Add(new MovePoint(peckEnd, direction));
                    rates.Add(DrillFeedRate.Cutting);

                    // accumulate and update for next move
                    pecks++;
                    current = peckEnd;
                    depth += maxDepth;

                    // Exits as soon as the full depth is reached, so no retract or re-approach
                    // follows the last peck. With a drillDistance of 0, a single zero-length
                    // cutting move is produced.
                    if (!(depth < drillDistance)) break;

                    // either pull out to start every n-th peck, or pull out by retract distance if it is greater than the approach distance
                    if (peckDrillParameters.PeckCount > 0 && pecks % peckDrillParameters.PeckCount == 0)
                    {
                        // Every PeckCount-th peck rapids all the way back to start to clear chips.
                        // PeckCount 0 disables this.
                        list.Add(new MovePoint(start, direction));
                        rates.Add(DrillFeedRate.Rapid);
                    }
                    else if (peckDrillParameters.RetractDistance > peckDrillParameters.PeckApproachDistance)
                    {
                        // An intermediate retract above the bottom is only worth adding when it
                        // lies beyond the re-approach point; otherwise the tool rapids straight to
                        // the approach point.
                        list.Add(new MovePoint(current + (peckDrillParameters.RetractDistance * direction), direction));
                        rates.Add(DrillFeedRate.Rapid);
                    }

                    // peck approach distance to the bottom of hole which has been drilled
                    list.Add(new MovePoint(current + (peckDrillParameters.PeckApproachDistance * direction), direction));
                    // The re-approach stops PeckApproachDistance short of the previous bottom, and
                    // the next cutting peck starts from there.
                    rates.Add(DrillFeedRate.Rapid);
                }

                if (drillTapParameters.Dwell > 0)
                {
                    // Dwell repeats the bottom point, giving a zero-length move tagged Dwell.
                    list.Add(new MovePoint(current, direction));
                    rates.Add(DrillFeedRate.Dwell);
                }
                // Exits to the clearance point. When Clearance is 0, this point is start itself.
                list.Add(new MovePoint(start + (drillTapParameters.Clearance * direction), direction));
                rates.Add(DrillFeedRate.Rapid);

                break;
            case DrillTapOperation.Drill:
            case DrillTapOperation.CounterSink:
            case DrillTapOperation.Ream:
            case DrillTapOperation.Tap:
                // Drill, countersink, ream and tap all feed to full depth in one move.
                list.Add(new MovePoint(start - (drillDistance * direction), direction)); // general move
                rates.Add(DrillFeedRate.Cutting);

                // dwell bottom if applicable
                if (drillTapParameters.Dwell > 0)
                {
                    list.Add(new MovePoint(start - (drillDistance * direction), direction));
                    rates.Add(DrillFeedRate.Dwell);
                }

                #region post drill
                // return to clearance
                list.Add(new MovePoint(start + (drillTapParameters.Clearance * direction), direction));
                // The exit move's rate depends on the tool. A ream feeds back out, a tap reverses
                // out along its thread, and drill or countersink rapid out.
                switch (drillTapParameters.OperationType)
                {
                    case DrillTapOperation.Ream:
                        rates.Add(DrillFeedRate.Cutting);
                        break;
                    case DrillTapOperation.Tap: // tap occurs in reverse, reverse out of cut!
                        rates.Add(DrillFeedRate.ReverseCutting);
                        break;
                    default:
                        rates.Add(DrillFeedRate.Rapid);
                        break;
                }
                #endregion
                break;
            default:
                break;
        }
        #endregion

        // Dwell and StartPoint are stored with the points and rates, so the consumer of DrillHole
        // can use them directly.
        return new MotionSegment()
        {
            OrientationAxis = orientationAxis,
            Move = new DrillHole()
            {
                Points = list.ToArray(),
                FeedRates = rates.ToArray(),
                Dwell = drillTapParameters.Dwell,
                StartPoint = start
            }
        };
    }

    /// <summary>
    /// Builds the approach into the cut point path, listing points from the far end toward path.
    /// rampDirection is the travel direction arriving at path. The while loop runs at most once and
    /// acts as an if.
    /// </summary>
    internal static MotionSegment CreateLeadIn(LeadInOut param, Point3d path, Vector3d rampDirection, CurveSide curveSide, double stepDistance, bool ramp, Vector3d orientationAxis, Vector3d azimuthOrientationAxis)
    {
        Point3d LeadInExtend = Point3d.Unset;

        while (param.LeadInExtendDistance > 0.0)
        {
            // extend drill path
            LeadInExtend = path - (param.LeadInExtendDistance * rampDirection);

            if (param.LeadInExtendAngle != 0.0)
            {
                // The extension point is swung about path around the orientation axis, with the
                // sign chosen by curveSide. rampDirection is then recomputed to point from the
                // rotated extension toward path.
                LeadInExtend.Transform(Transform.Rotation(RhinoMath.ToRadians(param.LeadInExtendAngle), curveSide == CurveSide.Right ? orientationAxis : -orientationAxis, path));
                rampDirection = path - LeadInExtend;
                rampDirection.Unitize();
            }

            break;
        }

        Arc LeadInArc = Arc.Unset;

        // An arc is only made when both radius and angle are positive.
        if (param.LeadInArcRad > 0 && param.LeadInArcAngle > 0)
        {
            // arc on the direction vector of the proceeding path
            Point3d fillet = LeadInExtend == Point3d.Unset ? path : LeadInExtend;
            // The arc is fitted at fillet, the extension point if one exists and otherwise path
            // itself. The circle is tangent to -rampDirection there, so it bends away from the cut
            // toward the side vector from CrossOnSide. Reverse then flips the arc's direction so
            // it runs toward the cut.
            Vector3d tmpDirection = CurveGeometryHelpers.CrossOnSide(rampDirection, orientationAxis, curveSide, 1d);
            Point3d filletDirection = fillet + (param.LeadInArcRad * (tmpDirection - rampDirection));
            Circle circle = new Circle(fillet, -rampDirection, filletDirection);

            LeadInArc = new Arc(circle, RhinoMath.ToRadians(param.LeadInArcAngle));
            LeadInArc.Reverse();
        }

        List<MovePoint> completed = new List<MovePoint>();

        // ramp alignment required
        bool ramped = param.UseRampHeight ? param.RampHeight > 0.0 : param.RampAngle > 0.0;
        // compute lead in length b+c*d
        double computedLeadInLength = param.LeadInExtendDistance + (RhinoMath.ToRadians(param.LeadInArcAngle) * param.LeadInArcRad);
        // compute the increased height per mm (dz/dxy), where length is combination of lead in extension and arc extension
        double lindex = param.UseRampHeight ? param.RampHeight / computedLeadInLength : Math.Tan(RhinoMath.ToRadians(param.RampAngle));

        // convert arc into polygonized approximate line unless it can be kept as an arc
        if (LeadInArc != Arc.Unset)
        {
            // The arc is kept as a true arc only when there is no ramp lift, ramp is true, and the
            // helper reports the arc as axis aligned. Otherwise it is broken into points
            // stepDistance apart.
            if (!ramped && ramp && CurveGeometryHelpers.IsArcAxisAligned(LeadInArc))
            {
                completed.Add(new MovePoint(LeadInArc, true, orientationAxis));
                completed.Add(new MovePoint(LeadInArc, false, orientationAxis));
            }
            else
            {
                Point3d[] partitioned = CurveGeometryHelpers.ApproximateArcPoints(LeadInArc, stepDistance);

                // if applicable, lift lead in arc by the extension height and blend into the arc (linearly)
                if (ramped)
                {
                    // Ramp heights fall linearly toward path. Every arc point is first raised by
                    // the height gained over the extension. Each point before the last then gets
                    // extra height for the arc length still to run; the last point, at fillet,
                    // gets none.
                    if (param.LeadInExtendDistance > 0.0)
                        for (int i = 0; i < partitioned.Length; i++)
                            partitioned[i] += param.LeadInExtendDistance * lindex * orientationAxis;

                    // Worked example: 5 points, angle 90, radius 10, lindex 0.1. For i 0, the
                    // remaining arc is 4 × 18° = 72°, about 1.257 rad. Times 10 gives 12.57, so
                    // the extra lift is about 1.257.
                    for (int i = partitioned.Length - 2; i >= 0; i--)
                    {
                        // arc length from this point to the end of the arc
                        double tlindex = RhinoMath.ToRadians((partitioned.Length - (i + 1)) * (param.LeadInArcAngle / partitioned.Length)) * param.LeadInArcRad;
                        partitioned[i] += tlindex * lindex * orientationAxis;
                    }
                }

                foreach (Point3d p in partitioned) completed.Add(new MovePoint(p, orientationAxis));
            }
        }

        // add extension and final path lead-in to start of cutting
        if (LeadInExtend != Point3d.Unset)
        {
            // no arc therefore plot start of path from extension as a straight path
            if (LeadInArc == Arc.Unset)
            {
                // With an extension but no arc, the extension point is raised by extension ×
                // lindex so the straight move descends onto path.
                if (ramped)
                    completed.Add(new MovePoint(LeadInExtend + (param.LeadInExtendDistance * lindex * orientationAxis), orientationAxis));
                else
                    completed.Add(new MovePoint(LeadInExtend, orientationAxis));
            }

            // path is added only when there is an extension. With only an arc, the arc already
            // ends at path; with neither, the lead-in has no points.
            completed.Add(new MovePoint(path, orientationAxis));
        }

        return new MotionSegment() { OrientationAxis = azimuthOrientationAxis, Move = new LeadIn() { Points = completed.ToArray() } };
    }

    /// <summary>
    /// Mirrors CreateLeadIn, building points outward from path in travel order. The extension goes
    /// forward along axis, the rotation sign uses the opposite side test, and the arc is not
    /// reversed. The while loop runs at most once.
    /// </summary>
    internal static MotionSegment CreateLeadOut(LeadInOut param, Point3d path, Vector3d axis, CurveSide curveSide, double stepDistance, bool ramp, Vector3d orientationAxis, Vector3d azimuthOrientationAxis)
    {
        Point3d LeadOutExtend = Point3d.Unset;

        while (param.LeadOutExtendDistance > 0.0)
        {
            // extend drill path
            LeadOutExtend = path + (param.LeadOutExtendDistance * axis);

            if (param.LeadOutExtendAngle != 0.0)
            {
                LeadOutExtend.Transform(Transform.Rotation(RhinoMath.ToRadians(param.LeadOutExtendAngle), curveSide == CurveSide.Left ? orientationAxis : -orientationAxis, path));
                axis = LeadOutExtend - path;
                axis.Unitize();
            }

            break;
        }

        Arc LeadOutArc = Arc.Unset;

        if (param.LeadOutArcRad > 0 && param.LeadOutArcAngle > 0)
        {
            // arc on the direction vector of the proceeding path
            Point3d fillet = LeadOutExtend == Point3d.Unset ? path : LeadOutExtend;
            Vector3d axis2 = CurveGeometryHelpers.CrossOnSide(axis, orientationAxis, curveSide, 1d);
            // The circle is tangent to axis at fillet, so the arc continues the exit direction and
            // bends toward the CrossOnSide vector.
            Point3d filletDirection = fillet + (param.LeadOutArcRad * (axis2 + axis));
            Circle circle = new Circle(fillet, axis, filletDirection);

            LeadOutArc = new Arc(circle, RhinoMath.ToRadians(param.LeadOutArcAngle));
        }

        List<MovePoint> completed = new List<MovePoint>();

        // ramp alignment required
        bool ramped = param.UseRampHeightLeadOut ? param.RampHeightLeadOut > 0.0 : param.RampAngleLeadOut > 0.0;
        // compute lead out length b+c*d
        double computedLeadInLength = param.LeadOutExtendDistance + (RhinoMath.ToRadians(param.LeadOutArcAngle) * param.LeadOutArcRad);
        // compute the increased height per mm (dz/dxy), where length is combination of lead out extension and arc extension
        double lindex = param.UseRampHeightLeadOut ? param.RampHeightLeadOut / computedLeadInLength : Math.Tan(RhinoMath.ToRadians(param.RampAngleLeadOut));

        // add path end and extension
        if (LeadOutExtend != Point3d.Unset)
        {
            // With both an extension and an arc, only path is added here. The arc starts at the
            // extension point, so it supplies that point itself.
            if (LeadOutArc != Arc.Unset)
                completed.Add(new MovePoint(path, orientationAxis));
            else
            {
                if (ramped)
                {
                    completed.Add(new MovePoint(path, orientationAxis));
                    completed.Add(new MovePoint(LeadOutExtend + (param.LeadOutExtendDistance * lindex * orientationAxis), orientationAxis));
                }
                else
                {
                    completed.Add(new MovePoint(path, orientationAxis));
                    completed.Add(new MovePoint(LeadOutExtend, orientationAxis));
                }
            }
        }

        // convert arc into polygonized approximate line unless it can be kept as an arc
        if (LeadOutArc != Arc.Unset)
        {
            // The same conditions as in the lead-in decide between a true arc and points spaced by
            // stepDistance.
            if (!ramped && ramp && CurveGeometryHelpers.IsArcAxisAligned(LeadOutArc))
            {
                completed.Add(new MovePoint(LeadOutArc, true, orientationAxis));
                completed.Add(new MovePoint(LeadOutArc, false, orientationAxis));
            }
            else
            {
                Point3d[] partitioned = CurveGeometryHelpers.ApproximateArcPoints(LeadOutArc, stepDistance);

                // if applicable, lift lead out arc by the extension height and blend into the arc (linearly)
                if (ramped)
                {
                    if (param.LeadOutExtendDistance > 0.0)
                        for (int i = 0; i < partitioned.Length; i++)
                            partitioned[i] += param.LeadOutExtendDistance * lindex * orientationAxis;

                    // Starting at 1 leaves the first arc point with only the extension lift. Later
                    // points climb in proportion to the arc length already travelled, so height
                    // rises away from path.
                    for (int i = 1; i < partitioned.Length; i++)
                    {
                        // arc length from the start of the arc to this point
                        double tlindex = RhinoMath.ToRadians(i * (param.LeadOutArcAngle / partitioned.Length)) * param.LeadOutArcRad;
                        partitioned[i] += tlindex * lindex * orientationAxis;
                    }
                }

                foreach (Point3d p in partitioned)
                    completed.Add(new MovePoint(p, orientationAxis));
            }
        }

        return new MotionSegment() { OrientationAxis = azimuthOrientationAxis, Move = new LeadOut() { Points = completed.ToArray() } };
    }

    /// <summary>
    /// Moves the tool off the point from, optionally by RetractDistance along orientation, and then
    /// out to the safety geometry. The while loop runs at most once.
    /// </summary>
    internal static MotionSegment CreateRetract(Point3d from, Safety safety, RFrame rframe, Vector3d orientation, Vector3d azimuthOrientation)
    {
        SafetyGeometry type = safety.Type;
        switch (type)
        {
            case SafetyGeometry.Sphere:
                List<MovePoint> points = new List<MovePoint>();

                points.Add(new MovePoint(from, orientation));

                double retractDistance = safety.RetractDistance;
                while (retractDistance > 0.0)
                {
                    points.Add(new MovePoint(from + (safety.RetractDistance * orientation), orientation));

                    break;
                }

                // The exit point on the sphere lies on the ray from the center through the last
                // point. If that point is the center, orientation is used as the direction to
                // avoid a zero vector.
                Vector3d dir = points[points.Count - 1].Point - safety.SphereCenter;
                if (dir.Length == 0) dir = orientation;
                dir.Unitize();
                points.Add(new MovePoint(safety.SphereCenter + (safety.SphereRadius * dir), orientation));

                return new MotionSegment() { OrientationAxis = azimuthOrientation, Move = new Retract() { Points = points.ToArray() } };

            default:
                // The transfer plane sits TransferHeight along either the frame's Z direction,
                // from its origin, or world Z, from the world origin.
                Plane plane = safety.UseRFrame ? new Plane(rframe.Origin + (safety.TransferHeight * rframe.ZDirection), rframe.ZDirection) :
                    new Plane(Point3d.Origin + (safety.TransferHeight * Vector3d.ZAxis), Vector3d.ZAxis);
                List<MovePoint> vPoints = new List<MovePoint>();

                vPoints.Add(new MovePoint(from, orientation));

                // if there is a retract distance, add it
                if (safety.RetractDistance > 0.0)
                    vPoints.Add(new MovePoint(from + (safety.RetractDistance * orientation), orientation));

                Point3d frameProjectionPlaneOrigin = vPoints.Last().Point;

                // The line runs along the plane normal, so the final point is the perpendicular
                // projection onto the transfer plane, not a move along orientation.
                Line axisLine = new Line(frameProjectionPlaneOrigin, frameProjectionPlaneOrigin + plane.Normal);

                Rhino.Geometry.Intersect.Intersection.LinePlane(axisLine, plane, out double t);
                Point3d frameProjectionPlaneProjection = axisLine.PointAt(t);

                // lastly, add the projection onto the transfer plane
                vPoints.Add(new MovePoint(frameProjectionPlaneProjection, orientation));

                return new MotionSegment() { OrientationAxis = azimuthOrientation, Move = new Retract() { Points = vPoints.ToArray() } };
        }
    }

    /// <summary>
    /// Points are built outward from the target, as in CreateRetract, and then reversed. The tool
    /// therefore arrives at from last. Example: plunge 2 and approach 5 give the safety point, from
    /// + 5·orientation, from + 2·orientation, then from.
    /// </summary>
    internal static MotionSegment CreateApproach(Point3d from, Safety safety, RFrame rframe, Vector3d orientation, Vector3d azimuthOrientation)
    {
        SafetyGeometry type = safety.Type;
        switch (type)
        {
            case SafetyGeometry.Sphere:
                List<MovePoint> points = new List<MovePoint>();

                points.Add(new MovePoint(from, orientation));

                double plungeDistance = safety.PlungeDistance;
                while (plungeDistance > 0.0)
                {
                    points.Add(new MovePoint(from + (safety.PlungeDistance * orientation), orientation));

                    break;
                }

                // The approach point is added only when it lies beyond the plunge point. Otherwise
                // the tool heads straight for the plunge point.
                if (safety.ApproachDistance > safety.PlungeDistance)
                    points.Add(new MovePoint(from + (safety.ApproachDistance * orientation), orientation));

                Vector3d dir = points[points.Count - 1].Point - safety.SphereCenter;
                if (dir.Length == 0) dir = orientation;
                dir.Unitize();
                points.Add(new MovePoint(safety.SphereCenter + (safety.SphereRadius * dir), orientation));

                // built outward from the target, so reverse to approach it
                points.Reverse();

                // PlungeEnabled records whether the extra plunge point is present.
                return new MotionSegment() { OrientationAxis = azimuthOrientation, Move = new Approach() { PlungeEnabled = safety.PlungeDistance > 0.0, Points = points.ToArray() } };

            default:
                Plane plane = safety.UseRFrame ? new Plane(rframe.Origin + (safety.TransferHeight * rframe.ZDirection), rframe.ZDirection) :
                    new Plane(Point3d.Origin + (safety.TransferHeight * Vector3d.ZAxis), Vector3d.ZAxis);
                List<MovePoint> vPoints = new List<MovePoint>();

                vPoints.Add(new MovePoint(from, orientation));

                if (safety.PlungeDistance > 0.0)
                    vPoints.Add(new MovePoint(from + (safety.PlungeDistance * orientation), orientation));

                // Same rule as the sphere branch: the approach point is added only when
                // ApproachDistance is greater than PlungeDistance.
                if (safety.ApproachDistance > safety.PlungeDistance)
                    vPoints.Add(new MovePoint(from + (safety.ApproachDistance * orientation), orientation));

                Point3d frameProjectionPlaneOrigin = vPoints.Last().Point;
                // The plane projection is perpendicular, exactly as in CreateRetract.
                Line axisLine = new Line(frameProjectionPlaneOrigin, frameProjectionPlaneOrigin + plane.Normal);

                Rhino.Geometry.Intersect.Intersection.LinePlane(axisLine, plane, out double t);
                Point3d frameProjectionPlaneProjection = axisLine.PointAt(t);

                // lastly, add the projection onto the transfer plane
                vPoints.Add(new MovePoint(frameProjectionPlaneProjection, orientation));

                // built outward from the target, so reverse to approach it
                vPoints.Reverse();

                return new MotionSegment() { OrientationAxis = azimuthOrientation, Move = new Approach() { PlungeEnabled = safety.PlungeDistance > 0.0, Points = vPoints.ToArray() } };
        }
    }
}
