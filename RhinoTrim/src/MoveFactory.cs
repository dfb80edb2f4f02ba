using Rhino;
using Rhino.Geometry;
using Rhino.UI;
using RhinoTrim.Models;
using System;
using System.Collections.Generic;

internal class MoveFactory : MoveHolder
{
  /// <summary>
  /// Turns a polycurve of polyline and arc segments into a TwoAxisCut. Any other segment type
  /// throws.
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
          // Skips a point closer than 1e-7 to the previous one, so joins between segments are not
          // doubled.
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
          throw new Exception(StringTable.gyy(21976));
        }
        // An arc adds a start-flagged point and an end-flagged point; the start point takes the
        // place of the previous point when the two coincide.
        MovePoint movePoint3 = new MovePoint(arcCurve.Arc, true, Vector3d.ZAxis);
        if (movePoint.Point == Point3d.Unset || movePoint.Point.DistanceTo(movePoint3.Point) > 1E-07)
        {
          list.Add(movePoint3);
          movePoint3 = new MovePoint(arcCurve.Arc, false, Vector3d.ZAxis);
          list.Add(movePoint3);
          movePoint = movePoint3;
        }
        else
        {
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
  /// The first segment is a Rapid from the clearance point down to the surface, but only when the
  /// clearance is positive. The feed-rate list grows alongside the point list and ends one entry
  /// shorter.
  /// </summary>
  internal static MoveFactory CreateDrillHole(Point3d point, double depth, DrillTapParameters parameters, PeckDrillParameters peckParameters, TapParameters tapParameters)
  {
    List<MovePoint> list = new List<MovePoint>();
    List<DrillFeedRate> list2 = new List<DrillFeedRate>();
    double clearance = parameters.Clearance;
    if (clearance > 0.0)
    {
      list.Add(new MovePoint(point + parameters.Clearance * Vector3d.ZAxis, Vector3d.ZAxis));
      list.Add(new MovePoint(point, Vector3d.ZAxis));
      list2.Add(DrillFeedRate.Rapid);
    }
    else
    {
      list.Add(new MovePoint(point, Vector3d.ZAxis));
    }
    switch (parameters.OperationType)
    {
      case DrillTapOperation.PeckDrill:
        {
          double num3 = 0.0;
          int num4 = 0;
          Point3d point3d = point;
          while (true)
          {
            // The peck length starts at Peck and shrinks by the reduction factor once per earlier
            // peck, only when the factor lies strictly between 0 and 1. It never drops below
            // MinimumPeck and never passes the full depth. With Peck 2, factor 0.5 and minimum
            // 0.6, the pecks are 2, 1 and 0.6.
            double num5 = peckParameters.Peck;
            if (peckParameters.PeckReductionFactor > 0.0 && peckParameters.PeckReductionFactor < 1.0)
            {
              for (int j = 0; j < num4; j++)
              {
                num5 *= peckParameters.PeckReductionFactor;
              }
            }
            if (num5 < peckParameters.MinimumPeck)
            {
              num5 = peckParameters.MinimumPeck;
            }
            // Once a reduced peck no longer advances the depth, the hole is finished.
            if (num3 + num5 <= num3)
            {
              num5 = depth - num3;
            }
            if (depth - num3 < num5)
            {
              num5 = depth - num3;
            }
            Point3d point3d2 = point3d - num5 * Vector3d.ZAxis;
            list.Add(new MovePoint(point3d2, Vector3d.ZAxis));
            list2.Add(DrillFeedRate.Cutting);
            num4++;
            point3d = point3d2;
            num3 += num5;
            // Stops as soon as the accumulated depth reaches the full depth, so no retract follows
            // the last peck.
            if (!(num3 < depth))
            {
              break;
            }
            // Every PeckCount pecks the tool goes fully back to the surface; otherwise it makes a
            // partial retract if that is above the approach distance. Either way it comes back
            // down rapidly to just above the current bottom.
            if (peckParameters.PeckCount > 0 && num4 % peckParameters.PeckCount == 0)
            {
              list.Add(new MovePoint(point, Vector3d.ZAxis));
              list2.Add(DrillFeedRate.Rapid);
            }
            else if (peckParameters.RetractDistance > peckParameters.PeckApproachDistance)
            {
              list.Add(new MovePoint(point3d + peckParameters.RetractDistance * Vector3d.ZAxis, Vector3d.ZAxis));
              list2.Add(DrillFeedRate.Rapid);
            }
            list.Add(new MovePoint(point3d + peckParameters.PeckApproachDistance * Vector3d.ZAxis, Vector3d.ZAxis));
            list2.Add(DrillFeedRate.Rapid);
          }
          // A dwell repeats the bottom point, giving a segment of zero length.
          if (parameters.Dwell > 0.0)
          {
            list.Add(new MovePoint(point3d, Vector3d.ZAxis));
            list2.Add(DrillFeedRate.Dwell);
          }
          // This retract uses parameters.Clearance with no check, so a zero clearance ends at the
          // surface.
          list.Add(new MovePoint(point + parameters.Clearance * Vector3d.ZAxis, Vector3d.ZAxis));
          list2.Add(DrillFeedRate.Rapid);
          break;
        }
      case DrillTapOperation.Drill:
      case DrillTapOperation.CounterSink:
      case DrillTapOperation.Ream:
      case DrillTapOperation.Tap:
        {
          list.Add(new MovePoint(point - depth * Vector3d.ZAxis, Vector3d.ZAxis));
          list2.Add(DrillFeedRate.Cutting);
          if (parameters.Dwell > 0.0)
          {
            list.Add(new MovePoint(point - depth * Vector3d.ZAxis, Vector3d.ZAxis));
            list2.Add(DrillFeedRate.Dwell);
          }
          list.Add(new MovePoint(point + clearance * Vector3d.ZAxis, Vector3d.ZAxis));
          // The feed rate for the way out depends on the operation: reaming cuts on the way out,
          // tapping reverses out, and the other cycles leave at rapid.
          switch (parameters.OperationType)
          {
            case DrillTapOperation.Ream:
              list2.Add(DrillFeedRate.Cutting);
              break;
            case DrillTapOperation.Tap:
              list2.Add(DrillFeedRate.ReverseCutting);
              break;
            default:
              list2.Add(DrillFeedRate.Rapid);
              break;
          }
          break;
        }
    }
    return new MoveFactory
    {
      Move = new DrillHole
      {
        Points = list.ToArray(),
        FeedRates = list2.ToArray(),
        Dwell = parameters.Dwell,
        StartPoint = point
      }
    };
  }

  /// <summary>
  /// Builds the entry into the cut. The order is arc, then the optional straight extension, ending
  /// at start. A nonzero angle swings the extension around start toward the cut side and changes
  /// the arc's direction to match.
  /// </summary>
  internal static MoveFactory CreateLeadIn(LeadInOut lio, Point3d start, Vector3d pathDirection, CurveSide curveSide, double tolerance, bool direction)
  {
    Point3d point3d = Point3d.Unset;
    if (lio.LeadInExtendDistance > 0.0)
    {
      point3d = start - lio.LeadInExtendDistance * pathDirection;
      if (lio.LeadInExtendAngle != 0.0)
      {
        point3d.Transform(Transform.Rotation(RhinoMath.ToRadians(lio.LeadInExtendAngle), (curveSide == CurveSide.Right) ? Vector3d.ZAxis : (-Vector3d.ZAxis), start));
        pathDirection = start - point3d;
        pathDirection.Unitize();
      }
    }
    Arc arc = Arc.Unset;
    if (lio.LeadInArcRad > 0.0 && lio.LeadInArcAngle > 0.0)
    {
      Point3d point3d2 = (point3d == Point3d.Unset) ? start : point3d;
      Vector3d forward = CurveGeometryHelpers.CrossOnSide(pathDirection, Vector3d.ZAxis, curveSide, 1.0);
      double radius = lio.LeadInArcRad;
      // Puts the arc on the side given by curveSide, tangent to pathDirection. The arc is reversed
      // so it ends where the extension or start is.
      Point3d point3d3 = point3d2 + radius * (forward - pathDirection);
      Circle circle = new Circle(point3d2, -pathDirection, point3d3);
      arc = new Arc(circle, RhinoMath.ToRadians(lio.LeadInArcAngle));
      arc.Reverse();
    }
    List<MovePoint> list = new List<MovePoint>();
    // The ramp rise per unit of path length comes either from RampHeight spread over the whole
    // lead length, or from the tangent of RampAngle. With a height of 2, an extension of 5 and a
    // quarter arc of radius 3, the lead length is about 9.71 and the slope about 0.206.
    bool flag = lio.UseRampHeight ? (lio.RampHeight > 0.0) : (lio.RampAngle > 0.0);
    double num = lio.LeadInExtendDistance + RhinoMath.ToRadians(lio.LeadInArcAngle) * lio.LeadInArcRad;
    double num2 = lio.UseRampHeight ? (lio.RampHeight / num) : Math.Tan(RhinoMath.ToRadians(lio.RampAngle));
    if (arc != Arc.Unset)
    {
      // A true arc move is kept only without a ramp, with direction set, and for an axis-aligned
      // arc. Otherwise the arc is approximated by points within tolerance.
      if (!flag && direction && CurveGeometryHelpers.IsArcAxisAligned(arc))
      {
        list.Add(new MovePoint(arc, true, Vector3d.ZAxis));
        list.Add(new MovePoint(arc, false, Vector3d.ZAxis));
      }
      else
      {
        Point3d[] array = CurveGeometryHelpers.ApproximateArcPoints(arc, tolerance);
        if (flag)
        {
          if (lio.LeadInExtendDistance > 0.0)
          {
            for (int i = 0; i < array.Length; i++)
            {
              array[i] = array[i] + lio.LeadInExtendDistance * num2 * Vector3d.ZAxis;
            }
          }
          // Raises each arc point by the arc length still left to start, plus the extension lift
          // above. The last point keeps only the extension lift, so it joins the extension
          // smoothly.
          for (int num3 = array.Length - 2; num3 >= 0; num3--)
          {
            double depth = RhinoMath.ToRadians((array.Length - (num3 + 1)) * (lio.LeadInArcAngle / (double)array.Length)) * lio.LeadInArcRad;
            array[num3] = array[num3] + depth * num2 * Vector3d.ZAxis;
          }
        }
        Point3d[] array2 = array;
        foreach (Point3d point in array2)
        {
          list.Add(new MovePoint(point, Vector3d.ZAxis));
        }
      }
    }
    if (point3d != Point3d.Unset)
    {
      if (arc == Arc.Unset)
      {
        if (flag)
        {
          list.Add(new MovePoint(point3d + lio.LeadInExtendDistance * num2 * Vector3d.ZAxis, Vector3d.ZAxis));
        }
        else
        {
          list.Add(new MovePoint(point3d, Vector3d.ZAxis));
        }
      }
      list.Add(new MovePoint(start, Vector3d.ZAxis));
    }
    return new MoveFactory
    {
      Move = new LeadIn
      {
        Points = list.ToArray()
      }
    };
  }

  /// <summary>
  /// Mirror of CreateLeadIn. The order is start, then the extension, then an arc rising away from
  /// the cut, with the extension swung around start toward the opposite side.
  /// </summary>
  internal static MoveFactory CreateLeadOut(LeadInOut lio, Point3d start, Vector3d pathDirection, CurveSide curveSide, double tolerance, bool direction)
  {
    Point3d point3d = Point3d.Unset;
    if (lio.LeadOutExtendDistance > 0.0)
    {
      point3d = start + lio.LeadOutExtendDistance * pathDirection;
      if (lio.LeadOutExtendAngle != 0.0)
      {
        point3d.Transform(Transform.Rotation(RhinoMath.ToRadians(lio.LeadOutExtendAngle), (curveSide == CurveSide.Left) ? Vector3d.ZAxis : (-Vector3d.ZAxis), start));
        pathDirection = point3d - start;
        pathDirection.Unitize();
      }
    }
    Arc arc = Arc.Unset;
    if (lio.LeadOutArcRad > 0.0 && lio.LeadOutArcAngle > 0.0)
    {
      Point3d point3d2 = (point3d == Point3d.Unset) ? start : point3d;
      Vector3d forward = CurveGeometryHelpers.CrossOnSide(pathDirection, Vector3d.ZAxis, curveSide, 1.0);
      double radius = lio.LeadOutArcRad;
      Point3d point3d3 = point3d2 + radius * (forward + pathDirection);
      Circle circle = new Circle(point3d2, pathDirection, point3d3);
      arc = new Arc(circle, RhinoMath.ToRadians(lio.LeadOutArcAngle));
    }
    List<MovePoint> list = new List<MovePoint>();
    bool flag = lio.UseRampHeightLeadOut ? (lio.RampHeightLeadOut > 0.0) : (lio.RampAngleLeadOut > 0.0);
    double num = lio.LeadOutExtendDistance + RhinoMath.ToRadians(lio.LeadOutArcAngle) * lio.LeadOutArcRad;
    double num2 = lio.UseRampHeightLeadOut ? (lio.RampHeightLeadOut / num) : Math.Tan(RhinoMath.ToRadians(lio.RampAngleLeadOut));
    if (point3d != Point3d.Unset)
    {
      // When an arc follows, no separate extension-end point is added, because the arc begins at
      // that point.
      if (arc != Arc.Unset)
      {
        list.Add(new MovePoint(start, Vector3d.ZAxis));
      }
      else if (flag)
      {
        list.Add(new MovePoint(start, Vector3d.ZAxis));
        list.Add(new MovePoint(point3d + lio.LeadOutExtendDistance * num2 * Vector3d.ZAxis, Vector3d.ZAxis));
      }
      else
      {
        list.Add(new MovePoint(start, Vector3d.ZAxis));
        list.Add(new MovePoint(point3d, Vector3d.ZAxis));
      }
    }
    if (arc != Arc.Unset)
    {
      if (!flag && direction && CurveGeometryHelpers.IsArcAxisAligned(arc))
      {
        list.Add(new MovePoint(arc, true, Vector3d.ZAxis));
        list.Add(new MovePoint(arc, false, Vector3d.ZAxis));
        return new MoveFactory
        {
          Move = new LeadOut
          {
            Points = list.ToArray()
          }
        };
      }
      Point3d[] array = CurveGeometryHelpers.ApproximateArcPoints(arc, tolerance);
      if (flag)
      {
        if (lio.LeadOutExtendDistance > 0.0)
        {
          for (int i = 0; i < array.Length; i++)
          {
            array[i] = array[i] + lio.LeadOutExtendDistance * num2 * Vector3d.ZAxis;
          }
        }
        // The first arc point is left at the extension height, and later points rise with the arc
        // length travelled from it.
        for (int j = 1; j < array.Length; j++)
        {
          double depth = RhinoMath.ToRadians((double)j * (lio.LeadOutArcAngle / (double)array.Length)) * lio.LeadOutArcRad;
          array[j] = array[j] + depth * num2 * Vector3d.ZAxis;
        }
      }
      Point3d[] array2 = array;
      foreach (Point3d point in array2)
      {
        list.Add(new MovePoint(point, Vector3d.ZAxis));
      }
    }
    return new MoveFactory
    {
      Move = new LeadOut
      {
        Points = list.ToArray()
      }
    };
  }

  /// <summary>
  /// Goes straight up from the plunge point to the transfer height.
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
    // An intermediate plunge point is added only when the plunge distance is positive and shorter
    // than the vertical drop. Otherwise the approach is a single segment, still flagged as a
    // plunge when the distance is positive.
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
