/*
 * Builds the tool moves of a two-axis toolpath: cutting passes traced from a polycurve, transfers,
 * straight links, approaches and retracts at a safety height, lead-ins and lead-outs, and drill
 * cycles with a feed rate for each segment. Each static method assembles a list of MovePoint
 * values, wraps them in the matching Move subtype, and stores that in a new MoveFactory through
 * the Move property inherited from MoveHolder. The methods share no state and none calls another,
 * so they can be used in any order.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.UI;
using RhinoTrim.Models;
using System;
using System.Collections.Generic;

/// <summary>
/// Every point produced here takes +Z as its tool axis, so all these moves assume a vertical tool.
/// </summary>
internal class MoveFactory : MoveHolder
{
  /// <summary>
  /// Walks the segments in order and returns one TwoAxisCut: polyline vertices become plain points,
  /// and each arc becomes a pair of arc-bearing points. movePoint tracks the last point kept, so a
  /// joint shared by two segments is not doubled.
  /// </summary>
  internal static MoveFactory FromPolyCurve(PolyCurve polyCurve)
  {
    List<MovePoint> list = new List<MovePoint>();
    MovePoint movePoint = MovePoint.Unset;
    int i = 0;
    while (i < polyCurve.SegmentCount)
    {
      Curve curve = polyCurve.SegmentCurve(i);
      if (curve is PolylineCurve polylineCurve)
      {
        for (int j = 0; j < polylineCurve.PointCount; j++)
        {
          MovePoint movePoint2 = new MovePoint(polylineCurve.Point(j), Vector3d.ZAxis);
          // A vertex is kept only if no point has been kept yet or it lies more than 1e-7 from the
          // last kept point. For example, a polyline ending at (5,0,0) followed by one starting
          // there yields that joint once.
          if (movePoint.Point == Point3d.Unset || movePoint.Point.DistanceTo(movePoint2.Point) > 1E-07)
          {
            list.Add(movePoint2);
            movePoint = movePoint2;
          }
        }
      }
      else
      {
        if (!(curve is ArcCurve arcCurve))
        {
          // Only polyline and arc segments are handled; any other segment kind stops the
          // conversion with an exception.
          throw new Exception(StringTable.gyy(21976));
        }
        MovePoint movePoint3 = new MovePoint(arcCurve.Arc, true, Vector3d.ZAxis);
        // When the arc's first point (built with true) is a new location, both arc points are
        // appended.
        if (movePoint.Point == Point3d.Unset || movePoint.Point.DistanceTo(movePoint3.Point) > 1E-07)
        {
          list.Add(movePoint3);
          movePoint3 = new MovePoint(arcCurve.Arc, false, Vector3d.ZAxis);
          list.Add(movePoint3);
          movePoint = movePoint3;
        }
        else
        {
          // When the arc starts on the last kept point, that entry is overwritten by the arc's
          // first point instead of being duplicated, so the joint carries the arc data.
          list[list.Count - 1] = movePoint3;
          movePoint3 = new MovePoint(arcCurve.Arc, false, Vector3d.ZAxis);
          list.Add(movePoint3);
          movePoint = movePoint3;
        }
      }
      i++;
    }
    return new MoveFactory
    {
      Move = new TwoAxisCut
      {
        Points = list.ToArray()
      }
    };
  }

  /// <summary>
  /// A two-point move from the safe point to the plunge point.
  /// </summary>
  internal static MoveFactory CreateTransfer(Point3d safePoint, Point3d plungeTo)
  {
    return new MoveFactory
    {
      Move = new TwoAxisTransfer
      {
        Points = new MovePoint[2]
        {
          new MovePoint(safePoint, Vector3d.ZAxis),
          new MovePoint(plungeTo, Vector3d.ZAxis)
        }
      }
    };
  }

  internal static MoveFactory CreateStraightLink(Point3d p1, Point3d p2)
  {
    return new MoveFactory
    {
      Move = new StraightLink
      {
        Points = new MovePoint[2]
        {
          new MovePoint(p1, Vector3d.ZAxis),
          new MovePoint(p2, Vector3d.ZAxis)
        }
      }
    };
  }

  /// <summary>
  /// Lays out a drill cycle as points plus one feed rate per segment between consecutive points. In
  /// every branch below, each point added after the first is paired with exactly one rate, so
  /// FeedRates.Length equals Points.Length - 1, which DrillHole's drawing relies on.
  /// </summary>
  internal static MoveFactory CreateDrillHole(Point3d point, double depth, DrillTapParameters parameters, PeckDrillParameters peckParameters, TapParameters tapParameters)
  {
    List<MovePoint> points = new List<MovePoint>();
    List<DrillFeedRate> rates = new List<DrillFeedRate>();
    double clearance = parameters.Clearance;
    // With a positive clearance, the cycle starts above the hole and rapids down to the hole top;
    // otherwise it starts at the hole top with no segment yet.
    if (clearance > 0.0)
    {
      points.Add(new MovePoint(point + parameters.Clearance * Vector3d.ZAxis, Vector3d.ZAxis));
      points.Add(new MovePoint(point, Vector3d.ZAxis));
      rates.Add(DrillFeedRate.Rapid);
    }
    else
    {
      points.Add(new MovePoint(point, Vector3d.ZAxis));
    }
    switch (parameters.OperationType)
    {
      case DrillTapOperation.PeckDrill:
        {
          // drilled is the depth reached so far, pecks is the number of pecks cut, and current is
          // the bottom of the last peck, stepping down -Z from point.
          double drilled = 0.0;
          int pecks = 0;
          Point3d current = point;
          while (true)
          {
            double peck = peckParameters.Peck;
            // The nominal peck shrinks geometrically with each peck already cut, but only for a
            // factor strictly between 0 and 1, and it is then held at MinimumPeck. For example,
            // Peck 2, factor 0.5, minimum 0.5 and depth 5 give pecks of 2, 1, 0.5, 0.5, 0.5 and
            // 0.5.
            if (peckParameters.PeckReductionFactor > 0.0 && peckParameters.PeckReductionFactor < 1.0)
            {
              for (int j = 0; j < pecks; j++)
              {
                peck *= peckParameters.PeckReductionFactor;
              }
            }
            if (peck < peckParameters.MinimumPeck)
            {
              peck = peckParameters.MinimumPeck;
            }
            // Once a reduced peck no longer advances the depth, the hole is finished.
            if (drilled + peck <= drilled)
            {
              peck = depth - drilled;
            }
            // The last peck is trimmed to the depth that remains, so the final peck stops at the
            // requested depth and the loop exits.
            if (depth - drilled < peck)
            {
              peck = depth - drilled;
            }
            Point3d peckEnd = current - peck * Vector3d.ZAxis;
            points.Add(new MovePoint(peckEnd, Vector3d.ZAxis));
            rates.Add(DrillFeedRate.Cutting);
            pecks++;
            current = peckEnd;
            drilled += peck;
            if (!(drilled < depth))
            {
              break;
            }
            // After every PeckCount-th peck the drill rapids all the way up to the hole top.
            // Otherwise it rises RetractDistance above the current bottom, but only when that
            // exceeds the approach distance.
            if (peckParameters.PeckCount > 0 && pecks % peckParameters.PeckCount == 0)
            {
              points.Add(new MovePoint(point, Vector3d.ZAxis));
              rates.Add(DrillFeedRate.Rapid);
            }
            else if (peckParameters.RetractDistance > peckParameters.PeckApproachDistance)
            {
              points.Add(new MovePoint(current + peckParameters.RetractDistance * Vector3d.ZAxis, Vector3d.ZAxis));
              rates.Add(DrillFeedRate.Rapid);
            }
            // Each pause between pecks ends with a rapid to PeckApproachDistance above the current
            // bottom, from where the next peck feeds in.
            points.Add(new MovePoint(current + peckParameters.PeckApproachDistance * Vector3d.ZAxis, Vector3d.ZAxis));
            rates.Add(DrillFeedRate.Rapid);
          }
          // The dwell is recorded as a zero-length segment at the hole bottom with the Dwell rate.
          if (parameters.Dwell > 0.0)
          {
            points.Add(new MovePoint(current, Vector3d.ZAxis));
            rates.Add(DrillFeedRate.Dwell);
          }
          // The cycle ends with a rapid back to the clearance height above the hole top.
          points.Add(new MovePoint(point + parameters.Clearance * Vector3d.ZAxis, Vector3d.ZAxis));
          rates.Add(DrillFeedRate.Rapid);
          break;
        }
      case DrillTapOperation.Drill:
      case DrillTapOperation.CounterSink:
      case DrillTapOperation.Ream:
      case DrillTapOperation.Tap:
        {
          // Single-pass operations feed straight to depth, optionally dwell there, then leave to
          // the clearance height.
          points.Add(new MovePoint(point - depth * Vector3d.ZAxis, Vector3d.ZAxis));
          rates.Add(DrillFeedRate.Cutting);
          if (parameters.Dwell > 0.0)
          {
            points.Add(new MovePoint(point - depth * Vector3d.ZAxis, Vector3d.ZAxis));
            rates.Add(DrillFeedRate.Dwell);
          }
          points.Add(new MovePoint(point + clearance * Vector3d.ZAxis, Vector3d.ZAxis));
          // The exit rate depends on the operation: a ream feeds back out at the cutting rate, a
          // tap backs out with ReverseCutting, and drill and countersink rapid out.
          switch (parameters.OperationType)
          {
            case DrillTapOperation.Ream:
              rates.Add(DrillFeedRate.Cutting);
              break;
            case DrillTapOperation.Tap:
              rates.Add(DrillFeedRate.ReverseCutting);
              break;
            default:
              rates.Add(DrillFeedRate.Rapid);
              break;
          }
          break;
        }
    }
    return new MoveFactory
    {
      Move = new DrillHole
      {
        Points = points.ToArray(),
        FeedRates = rates.ToArray(),
        Dwell = parameters.Dwell,
        StartPoint = point
      }
    };
  }

  /// <summary>
  /// Builds the lead-in that ends at start, in traversal order: an arc, then a straight extension
  /// laid back against pathDirection and ending at start. Each part is skipped when its length or
  /// angle setting is not positive; with neither part, the move has no points.
  /// </summary>
  internal static MoveFactory CreateLeadIn(LeadInOut lio, Point3d start, Vector3d pathDirection, CurveSide curveSide, double tolerance, bool direction)
  {
    Point3d extensionEnd = Point3d.Unset;
    if (lio.LeadInExtendDistance > 0.0)
    {
      extensionEnd = start - lio.LeadInExtendDistance * pathDirection;
      if (lio.LeadInExtendAngle != 0.0)
      {
        // A non-zero angle swings the extension end about start, turning about +Z on the right
        // side and -Z otherwise. pathDirection is then rebuilt to point from the rotated end to
        // start, so the arc below is built against the new direction.
        extensionEnd.Transform(Transform.Rotation(RhinoMath.ToRadians(lio.LeadInExtendAngle), (curveSide == CurveSide.Right) ? Vector3d.ZAxis : (-Vector3d.ZAxis), start));
        pathDirection = start - extensionEnd;
        pathDirection.Unitize();
      }
    }
    Arc arc = Arc.Unset;
    if (lio.LeadInArcRad > 0.0 && lio.LeadInArcAngle > 0.0)
    {
      // The arc is anchored at the extension end, or at start when there is no extension. Its
      // circle passes through that point with tangent -pathDirection, and through the point offset
      // by radius times (forward - pathDirection), with forward coming from CrossOnSide. The arc
      // spans LeadInArcAngle degrees and is then reversed.
      Point3d arcEnd = (extensionEnd == Point3d.Unset) ? start : extensionEnd;
      Vector3d forward = CurveGeometryHelpers.CrossOnSide(pathDirection, Vector3d.ZAxis, curveSide, 1.0);
      double radius = lio.LeadInArcRad;
      Point3d arcPoint = arcEnd + radius * (forward - pathDirection);
      Circle circle = new Circle(arcEnd, -pathDirection, arcPoint);
      arc = new Arc(circle, RhinoMath.ToRadians(lio.LeadInArcAngle));
      arc.Reverse();
    }
    List<MovePoint> points = new List<MovePoint>();
    // Ramping is on when RampHeight or RampAngle, whichever UseRampHeight selects, is positive.
    // The slope is rise per unit of lead length: a ramp height is spread over the extension plus
    // the arc length, so extension 5, a 90° arc of radius 2 and height 1 give 5 + π ≈ 8.14 and a
    // slope of about 0.123. Otherwise the slope is the tangent of the ramp angle.
    bool ramps = lio.UseRampHeight ? (lio.RampHeight > 0.0) : (lio.RampAngle > 0.0);
    double leadLength = lio.LeadInExtendDistance + RhinoMath.ToRadians(lio.LeadInArcAngle) * lio.LeadInArcRad;
    double slope = lio.UseRampHeight ? (lio.RampHeight / leadLength) : Math.Tan(RhinoMath.ToRadians(lio.RampAngle));
    if (arc != Arc.Unset)
    {
      // An unramped arc keeps its exact geometry as a pair of arc-bearing points only when
      // direction is set and the helper reports it axis-aligned; otherwise it is flattened into
      // points within tolerance.
      if (!ramps && direction && CurveGeometryHelpers.IsArcAxisAligned(arc))
      {
        points.Add(new MovePoint(arc, true, Vector3d.ZAxis));
        points.Add(new MovePoint(arc, false, Vector3d.ZAxis));
      }
      else
      {
        Point3d[] arcPoints = CurveGeometryHelpers.ApproximateArcPoints(arc, tolerance);
        if (ramps)
        {
          // When ramping, every arc point first rises by the height gained over the extension.
          // Each point except the last then rises further by the arc length ahead of it, stepping
          // by LeadInArcAngle divided by the point count. With 5 points on a 90° arc of radius 2,
          // index 0 gains 72° of arc, about 2.51, times slope.
          if (lio.LeadInExtendDistance > 0.0)
          {
            for (int i = 0; i < arcPoints.Length; i++)
            {
              arcPoints[i] = arcPoints[i] + lio.LeadInExtendDistance * slope * Vector3d.ZAxis;
            }
          }
          for (int index = arcPoints.Length - 2; index >= 0; index--)
          {
            double arcLength = RhinoMath.ToRadians((arcPoints.Length - (index + 1)) * (lio.LeadInArcAngle / (double)arcPoints.Length)) * lio.LeadInArcRad;
            arcPoints[index] = arcPoints[index] + arcLength * slope * Vector3d.ZAxis;
          }
        }
        foreach (Point3d point in arcPoints)
        {
          points.Add(new MovePoint(point, Vector3d.ZAxis));
        }
      }
    }
    if (extensionEnd != Point3d.Unset)
    {
      // Without an arc, the extension end is its own point, lifted by the extension's ramp rise
      // when ramping; with an arc, the arc points are followed directly by start.
      if (arc == Arc.Unset)
      {
        if (ramps)
        {
          points.Add(new MovePoint(extensionEnd + lio.LeadInExtendDistance * slope * Vector3d.ZAxis, Vector3d.ZAxis));
        }
        else
        {
          points.Add(new MovePoint(extensionEnd, Vector3d.ZAxis));
        }
      }
      points.Add(new MovePoint(start, Vector3d.ZAxis));
    }
    return new MoveFactory
    {
      Move = new LeadIn
      {
        Points = points.ToArray()
      }
    };
  }

  /// <summary>
  /// Mirrors CreateLeadIn for leaving the cut at start. The extension runs forward along
  /// pathDirection and rotates about +Z on the left side and -Z otherwise. The arc is built tangent
  /// to +pathDirection and is not reversed. The points run start, then the extension end (only
  /// without an arc), then the arc; with no extension, the move begins with the arc points.
  /// </summary>
  internal static MoveFactory CreateLeadOut(LeadInOut lio, Point3d start, Vector3d pathDirection, CurveSide curveSide, double tolerance, bool direction)
  {
    Point3d extensionEnd = Point3d.Unset;
    if (lio.LeadOutExtendDistance > 0.0)
    {
      extensionEnd = start + lio.LeadOutExtendDistance * pathDirection;
      if (lio.LeadOutExtendAngle != 0.0)
      {
        extensionEnd.Transform(Transform.Rotation(RhinoMath.ToRadians(lio.LeadOutExtendAngle), (curveSide == CurveSide.Left) ? Vector3d.ZAxis : (-Vector3d.ZAxis), start));
        pathDirection = extensionEnd - start;
        pathDirection.Unitize();
      }
    }
    Arc arc = Arc.Unset;
    if (lio.LeadOutArcRad > 0.0 && lio.LeadOutArcAngle > 0.0)
    {
      Point3d arcEnd = (extensionEnd == Point3d.Unset) ? start : extensionEnd;
      Vector3d forward = CurveGeometryHelpers.CrossOnSide(pathDirection, Vector3d.ZAxis, curveSide, 1.0);
      double radius = lio.LeadOutArcRad;
      Point3d arcPoint = arcEnd + radius * (forward + pathDirection);
      Circle circle = new Circle(arcEnd, pathDirection, arcPoint);
      arc = new Arc(circle, RhinoMath.ToRadians(lio.LeadOutArcAngle));
    }
    List<MovePoint> points = new List<MovePoint>();
    // Ramping and slope follow the same rules as the lead-in, using the lead-out settings.
    bool ramps = lio.UseRampHeightLeadOut ? (lio.RampHeightLeadOut > 0.0) : (lio.RampAngleLeadOut > 0.0);
    double leadLength = lio.LeadOutExtendDistance + RhinoMath.ToRadians(lio.LeadOutArcAngle) * lio.LeadOutArcRad;
    double slope = lio.UseRampHeightLeadOut ? (lio.RampHeightLeadOut / leadLength) : Math.Tan(RhinoMath.ToRadians(lio.RampAngleLeadOut));
    if (extensionEnd != Point3d.Unset)
    {
      if (arc != Arc.Unset)
      {
        points.Add(new MovePoint(start, Vector3d.ZAxis));
      }
      else if (ramps)
      {
        points.Add(new MovePoint(start, Vector3d.ZAxis));
        points.Add(new MovePoint(extensionEnd + lio.LeadOutExtendDistance * slope * Vector3d.ZAxis, Vector3d.ZAxis));
      }
      else
      {
        points.Add(new MovePoint(start, Vector3d.ZAxis));
        points.Add(new MovePoint(extensionEnd, Vector3d.ZAxis));
      }
    }
    if (arc != Arc.Unset)
    {
      // An exact arc is emitted under the same conditions as in the lead-in and returns at once,
      // skipping the approximation.
      if (!ramps && direction && CurveGeometryHelpers.IsArcAxisAligned(arc))
      {
        points.Add(new MovePoint(arc, true, Vector3d.ZAxis));
        points.Add(new MovePoint(arc, false, Vector3d.ZAxis));
        return new MoveFactory
        {
          Move = new LeadOut
          {
            Points = points.ToArray()
          }
        };
      }
      Point3d[] arcPoints = CurveGeometryHelpers.ApproximateArcPoints(arc, tolerance);
      // Ramping lifts the whole arc by the extension's rise, then lifts point j by j steps of
      // LeadOutArcAngle divided by the point count. The first arc point therefore stays lowest,
      // and the tool climbs away from the path.
      if (ramps)
      {
        if (lio.LeadOutExtendDistance > 0.0)
        {
          for (int i = 0; i < arcPoints.Length; i++)
          {
            arcPoints[i] = arcPoints[i] + lio.LeadOutExtendDistance * slope * Vector3d.ZAxis;
          }
        }
        for (int j = 1; j < arcPoints.Length; j++)
        {
          double arcLength = RhinoMath.ToRadians((double)j * (lio.LeadOutArcAngle / (double)arcPoints.Length)) * lio.LeadOutArcRad;
          arcPoints[j] = arcPoints[j] + arcLength * slope * Vector3d.ZAxis;
        }
      }
      foreach (Point3d point in arcPoints)
      {
        points.Add(new MovePoint(point, Vector3d.ZAxis));
      }
    }
    return new MoveFactory
    {
      Move = new LeadOut
      {
        Points = points.ToArray()
      }
    };
  }

  /// <summary>
  /// A vertical move from the plunge point to TransferHeight at the same X and Y.
  /// </summary>
  internal static MoveFactory CreateRetract(Point3d plunge, Safety safety)
  {
    return new MoveFactory
    {
      Move = new Retract
      {
        Points = new MovePoint[2]
        {
          new MovePoint(plunge, Vector3d.ZAxis),
          new MovePoint(new Point3d(plunge.X, plunge.Y, safety.TransferHeight), Vector3d.ZAxis)
        }
      }
    };
  }

  internal static MoveFactory CreateApproach(Point3d plunge, Safety safety)
  {
    double num = Math.Abs(safety.TransferHeight - plunge.Z);
    // A separate plunge point is inserted only when PlungeDistance is positive and shorter than
    // the vertical gap to TransferHeight. For example, transfer height 10, plunge Z 0 and distance
    // 2 give points at Z 10, 2 and 0. A larger distance falls back to two points but still sets
    // PlungeEnabled.
    if (safety.PlungeDistance > 0.0 && safety.PlungeDistance < num)
    {
      return new MoveFactory
      {
        Move = new Approach
        {
          Points = new MovePoint[3]
          {
            new MovePoint(new Point3d(plunge.X, plunge.Y, safety.TransferHeight), Vector3d.ZAxis),
            new MovePoint(new Point3d(plunge.X, plunge.Y, plunge.Z + safety.PlungeDistance), Vector3d.ZAxis),
            new MovePoint(plunge, Vector3d.ZAxis)
          },
          PlungeEnabled = true
        }
      };
    }
    return new MoveFactory
    {
      Move = new Approach
      {
        Points = new MovePoint[2]
        {
          new MovePoint(new Point3d(plunge.X, plunge.Y, safety.TransferHeight), Vector3d.ZAxis),
          new MovePoint(plunge, Vector3d.ZAxis)
        },
        PlungeEnabled = (safety.PlungeDistance > 0.0)
      }
    };
  }
}
