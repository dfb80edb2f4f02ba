/*
 * Extension helpers for RhinoCommon geometry, mostly working in the active document's absolute and
 * angle tolerances. Vector helpers (side tests, rotation toward another vector, side-aware cross
 * products, axis checks) feed the curve helpers. Those curves are offset, trimmed across a closed
 * seam, intersected with an extended line, or rebuilt into polycurves in which chosen arcs stay
 * arcs and every other segment becomes a polyline. The polyline paths run
 * PolylineAlongCurveSegments or PolylineAlongCurveWithAngle, then PointsAlongCurve or
 * PointsAlongCurveWithAngle per segment. A debugging region adds colored points and geometry to
 * the active document and measures the visible objects' bounding box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using RhinoTrim.Models;
using static System.Math;

internal static class CurveGeometryHelpers {

  /// <summary>
  /// Measures the angle from v to o around normal, in the range 0 to 2π. Below π counts as Right
  /// and otherwise as Left, and the method reports whether that matches side; an angle of exactly π
  /// falls on Left.
  /// </summary>
  internal static bool IsExpectedSide(Vector3d v, Vector3d o, Vector3d normal, CurveSide side)
    => (Vector3d.VectorAngle(v, o, normal) < PI) ? side == CurveSide.Right : side == CurveSide.Left;


  /// <summary>
  /// pointList: the list of points
  /// start:     the index of the start point
  /// end:       the index of the end point
  /// </summary>
  internal static double PolylineLengthBetween(this Point3d[] pointList, int start, int end) {

    // Equal indices give zero. When start is greater than end the walk wraps: it sums from start
    // to the last point, then from point 0 to end. It adds no segment from the last point back to
    // point 0, so with 5 points, start 3 and end 1, the result is |p3p4| + |p0p1|.
    if (start == end)
      return 0;

    double length = 0;

    if (start < end) {
      for (int i = start + 1; i <= end; ++i)
        length += pointList[i - 1].DistanceTo(pointList[i]);
    }
    else {
      for (int i = start + 1; i < pointList.Length; ++i)
        length += pointList[i - 1].DistanceTo(pointList[i]);

      for (int i = 1; i <= end; ++i)
        length += pointList[i - 1].DistanceTo(pointList[i]);
    }

    return length;
  }

  internal static bool BoxesIntersect(this BoundingBox bounds, BoundingBox other) {
    // Comparisons are strict, so boxes that only touch along a face, edge or corner still count as
    // intersecting.
    if(bounds.Max.X < other.Min.X || bounds.Min.X > other.Max.X) return false; // Cannot collide
    if(bounds.Max.Y < other.Min.Y || bounds.Min.Y > other.Max.Y) return false; // Cannot collide
    if(bounds.Max.Z < other.Min.Z || bounds.Min.Z > other.Max.Z) return false; // Cannot collide

    return true;
  }

  internal static Vector3d RotateTowardWithDocTolerance(this Vector3d v, Vector3d o, double offset) => RotateTowardWithTolerance(v, o, offset, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
  /// <summary>
  /// Turns v toward o by the fraction offset of the angle between them: 0 leaves v unchanged, 0.5
  /// gives the bisecting direction, and 1 lands on o's direction. v is a struct parameter, so only
  /// the returned copy is rotated.
  /// </summary>
  internal static Vector3d RotateTowardWithTolerance(this Vector3d v, Vector3d o, double offset, double modelAngleTolerance, double modelAbsoluteTolerance) {
    // IsParallelTo returns 1 for parallel, -1 for antiparallel and 0 otherwise, using the smaller
    // of the model angle tolerance and 1e-6 radians.
    var parallel = v.IsParallelTo(o, Min(modelAngleTolerance, 1E-06));
    // Antiparallel vectors span no plane, so any axis perpendicular to v will do. It is v crossed
    // with Z, or with Y when v is parallel or antiparallel to Z, and the rotation is offset·π.
    if(parallel is -1) {
      Vector3d crossXAxis;
      if(v.IsParallelTo(Vector3d.ZAxis) is 0)
        crossXAxis = Vector3d.CrossProduct(Vector3d.ZAxis, v);
      else
        crossXAxis = Vector3d.CrossProduct(Vector3d.YAxis, v);
      crossXAxis.Unitize();
      v.Rotate(offset * PI, crossXAxis);
      return v;
    }

    if(parallel is 1)
      return v;

    // The cross product is perpendicular to both vectors, so it serves as the rotation axis and as
    // the normal of the plane in which the angle is measured.
    var unitNormal = Vector3d.CrossProduct(v, o);
    // A near-zero cross product means the vectors are effectively collinear even though the
    // parallel test missed it, so v is returned unchanged.
    if(unitNormal.IsTiny(Min(modelAbsoluteTolerance, UnitConverter.ConvertToMillimeters(1e-6)))) {
      return v;
    }

    // Measuring in a plane whose normal is v×o makes the angle run from v toward o, so rotating by
    // a positive fraction of it moves v toward o.
    var angleBetweenRadians = Vector3d.VectorAngle(v, o, new Plane(Point3d.Origin, unitNormal));
    v.Rotate(offset * angleBetweenRadians, unitNormal);

    return v;
  }

  internal static Vector3d CrossUnitDirection(this Vector3d fromVector, Vector3d toVector) => ScaledCrossDirection(fromVector, toVector, 1d);
  internal static Vector3d ScaledCrossDirection(this Vector3d fromVector, Vector3d toVector, double length) {
    var vNormal = Vector3d.CrossProduct(fromVector, toVector);
    vNormal.Unitize();
    return length * vNormal;
  }

  /// <summary>
  /// Right returns the unit cross product scaled to length, and any other side returns the reversed
  /// cross product. Left is therefore the mirror of Right across the two input vectors.
  /// </summary>
  internal static Vector3d CrossOnSide(this Vector3d fromVector, Vector3d toVector, CurveSide side, double length) {
    var vNormal = Vector3d.CrossProduct(fromVector, toVector);
    vNormal.Unitize();

    if(side is CurveSide.Right)
      return length * vNormal;

    vNormal.Reverse();
    return length * vNormal;
  }

  /// <summary>
  /// The threshold is the value of UnitConverter.ConvertToMillimeters(1e-6), compared against the
  /// distance between the two vector tips.
  /// </summary>
  internal static bool IsNearlyEqual(this Vector3d testVector, Vector3d otherVector)
    => (otherVector - testVector).Length < UnitConverter.ConvertToMillimeters(1e-6);

  /// <summary>
  /// Compares against unit axes, so only near-unit vectors can match: (0,0,1) and (0,0,-1) pass,
  /// while (0,0,2) does not.
  /// </summary>
  internal static bool IsAxisAligned(this Vector3d v) {
    var isX = v.IsNearlyEqual(Vector3d.XAxis) || v.IsNearlyEqual(-Vector3d.XAxis);
    var isY = v.IsNearlyEqual(Vector3d.YAxis) || v.IsNearlyEqual(-Vector3d.YAxis);
    var isZ = v.IsNearlyEqual(Vector3d.ZAxis) || v.IsNearlyEqual(-Vector3d.ZAxis);

    return isX || isY || isZ;
  }

  internal static bool IsArcAxisAligned(this Arc arc) => arc.Plane.Normal.IsAxisAligned();

  /// <summary>
  /// Searches for the smallest segment count, starting at 7, whose estimated chord deviation from
  /// radius and count is within distanceTolerance. It then returns the DivideByCount points,
  /// endpoints included, for that count.
  /// </summary>
  internal static Point3d[] ApproximateArcPoints(this Arc arc, double distanceTolerance) {
    var ac = new ArcCurve(arc);

    for(int nSegments = 4 + 2 + 1; ; nSegments++) {
      // The estimate shrinks as nSegments grows, so the loop ends once it reaches
      // distanceTolerance.
      var chordDistance = arc.Radius * Sqrt(4 * Pow(Sin(PI / (4 * 4 * (nSegments - 1))), 2) + Pow(Sin(PI / (4 * 2 * (nSegments - 1))), 2));
      if(chordDistance > distanceTolerance)
        continue;

      double[] spans = ac.DivideByCount(nSegments, true);

      var pts = new Point3d[spans.Length];
      for(int i = 0; i < spans.Length; i++)
        pts[i] = ac.PointAt(spans[i]);


      return pts;
    }
  }

  /// <summary>
  /// Parameters in order give the piece between them. Reversed parameters give the wrapped piece
  /// from intervalStart through the curve's seam to intervalEnd. Equal parameters give null.
  /// </summary>
  internal static Curve GetTrimmedSegment(this Curve curveToTrim, double intervalStart, double intervalEnd) {
    if(intervalStart == intervalEnd)
      return null;

    if(intervalStart < intervalEnd) {
      // Splitting can yield up to three pieces. The wanted one is the piece whose domain contains
      // the midpoint of the two parameters.
      var intervalMid = intervalStart + (intervalEnd - intervalStart) / 2;
      var trimmed = curveToTrim.Split(new[] { intervalStart, intervalEnd });
      foreach(var t in trimmed) {
        if(t.Domain[0] < intervalMid && t.Domain[1] > intervalMid) return t;
      }
      return null;
    }

    const double eps = 1e-6;
    // When intervalStart sits at the curve's end (almost no length after it), the wrapped piece
    // reduces to a plain trim from the domain start to intervalEnd.
    if(curveToTrim.GetLength(new Interval(intervalStart, curveToTrim.Domain[1])) < eps)
      return curveToTrim.Trim(new Interval(curveToTrim.Domain[0], intervalEnd));

    // Likewise, when intervalEnd sits at the domain start, the wrapped piece is just intervalStart
    // to the domain end.
    if(curveToTrim.GetLength(new Interval(curveToTrim.Domain[0], intervalEnd)) < eps)
      return curveToTrim.Trim(new Interval(intervalStart, curveToTrim.Domain[1]));

    // The expected pieces are [d0,end], [end,start] and [start,d1]. Any other count means the
    // split did not behave as expected, and null is returned.
    var curveSplitted = curveToTrim.Split(new[] { curveToTrim.Domain[0], intervalEnd, intervalStart });

    if(curveSplitted.Length != 3)
      return null;

    // Joining the tail piece [start,d1] to the head piece [d0,end] gives the wrapped span across
    // the seam. Only the first joined curve is returned.
    var polyCurveA = Curve.JoinCurves(new[] { curveSplitted[2], curveSplitted[0] });
    if(polyCurveA == null)
      return null;
    return polyCurveA[0];
  }

  internal static PolyCurve ToPolyCurve(this Curve c) {
    // Simplifying with these options splits at full-multiplicity knots, rebuilds lines and arcs,
    // and merges segments. This lets later steps recognize ArcCurve segments.
    var simplifyOptions = CurveSimplifyOptions.SplitAtFullyMultipleKnots | CurveSimplifyOptions.RebuildLines | CurveSimplifyOptions.RebuildArcs | CurveSimplifyOptions.Merge;
    var simplified = c.Simplify(simplifyOptions, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
    // Simplify returns null when it cannot improve the curve, so the original is used then.
    var simpleCurve = simplified ?? c;

    // A non-polycurve result is wrapped as the single segment of a new PolyCurve, so callers
    // always receive a PolyCurve.
    if(!(simpleCurve is PolyCurve p)) {
      p = new PolyCurve();
      p.AppendSegment(simpleCurve);
    }

    return p;
  }

  /// <summary>
  /// Yes, this is a mouthful of a method.  But I can't find any API that this already uses to do an intersection between a 3D ray and a 3D line...
  /// </summary>
  /// <param name="c"></param>
  /// <param name="l"></param>
  /// <param name="intersectionPt"></param>
  /// <param name="intersectionParam">The parameter coordinate on the curve (0 &lt; t &lt; curve domain)</param>
  /// <returns></returns>
  internal static bool TryIntersectLine(this Curve c, Line l, out Point3d intersectionPt, out double intersectionParam) {
    // Extrapolate the line to ensure there will be some kind of intersect event
    var skidDist = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
    // The extension length is the larger distance from the curve start to either line end, and
    // never less than 10. For distances 4 and 6 it becomes 10, and the line is pushed out 30 at
    // each end.
    var lineExtension = Max(c.PointAtStart.DistanceTo(l.From), c.PointAtStart.DistanceTo(l.To));
    if(lineExtension < 10)
      lineExtension = 10;

    var lineL = l.To - l.From;
    lineL.Unitize();
    lineL *= 3 * lineExtension;

    // Considering the degenerate case of a line on a curve (which also breaks this method):
    // We travel out this much in the direction of the line BEFORE and AFTER we start the search
    // so that we get an intersection event BEFORE and AFTER we go over that portion of the line
    var ls = new LineCurve(new Line(l.From - lineL, l.To + lineL));
    // Doc absolute tolerance serves both as the intersection tolerance and as the overlap
    // tolerance; overlap events are dropped by the filter below.
    var result = Intersection.CurveCurve(c, ls, skidDist, skidDist);
    var intersections = result
      .Where(intEvt => intEvt.IsPoint);

    if(!intersections.Any()) {
      intersectionPt = Point3d.Unset;
      intersectionParam = double.NaN;
      return false;
    }

    // One time it broke on an undocumented situation where there were two point intersections: one at the far end of the test ray.
    var arr = intersections.Where(intEvt => intEvt.IsPoint).ToArray();
    // Get the nearest intersection event
    intersectionPt = arr[0].PointA;
    intersectionParam = arr[0].ParameterA;
    // The loop picks the hit nearest to l.From, and the first hit wins a tie.
    var nearestDistance = l.From.DistanceTo(intersectionPt);
    // Example: hits at distances 5, 2 and 2 from l.From select the second hit, and the strict
    // comparison keeps it over the third.
    for(int i = 1; i < arr.Length; ++i) {
      if(l.From.DistanceTo(arr[i].PointA) < nearestDistance) {
        intersectionPt = arr[i].PointA;
        intersectionParam = arr[i].ParameterA;
        nearestDistance = l.From.DistanceTo(intersectionPt);
      }
    }

    return true;
  }

  internal static Curve OffsetCurveOrThrow(this Curve i_curve, Vector3d i_normal, double i_offsetDistance, CurveSide side, CurveOffsetCornerStyle i_cornerStyle) {
    // The test point lies at the curve start, offset by the distance on the requested side of
    // tangent×normal, telling Offset which side to use.
    var offsetTestPoint = i_curve.PointAtStart + CrossOnSide(i_curve.TangentAtStart, i_normal, side, i_offsetDistance);
    var offsetCurves    = i_curve.Offset(offsetTestPoint, i_normal, i_offsetDistance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, i_cornerStyle);

    // something went poorly
    if(offsetCurves is null || offsetCurves.Length is not 1)
      throw new OffsetFailedException(i_normal, i_offsetDistance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, side, i_cornerStyle);

    return offsetCurves[0];
  }

  /// <summary>
  /// Arc segments are kept as arcs, and every other segment is replaced by a polyline from
  /// PolylineAlongCurveSegments. A non-polycurve input becomes a one-segment result.
  /// </summary>
  internal static PolyCurve ApproximateNonArcSegments(this Curve i_curve, double arcAngleDistanceTolerance, double arcChordDistanceTolerance) {

    var result = new PolyCurve();
    if(i_curve is PolyCurve pCurveIn) {
      for(int segIdx = 0; segIdx < pCurveIn.SegmentCount; segIdx++) {
        var seg = pCurveIn.SegmentCurve(segIdx);
        if(seg is ArcCurve segArc) result.AppendSegment(segArc);
        else result.AppendSegment(new PolylineCurve(seg.PolylineAlongCurveSegments(arcAngleDistanceTolerance, arcChordDistanceTolerance)));
      }
    } else {
      if(i_curve is ArcCurve arc) result.AppendSegment(arc);
      else result.AppendSegment(new PolylineCurve(i_curve.PolylineAlongCurveSegments(arcAngleDistanceTolerance, arcChordDistanceTolerance)));
    }

    return result;
  }

  /// <summary>
  /// 
  /// </summary>
  /// <param name="i_curve">the curve we are attempting to cleanup as an alignment definition</param>
  /// <param name="arcAngleDistanceTolerance"></param>
  /// <param name="arcChordDistanceTolerance"></param>
  /// <param name="i_normal"></param>
  /// <param name="onlyCleanArcs">
  /// <para>
  /// if true, will check each segment of any polycurve built to determine if the segment is an arc or not.  If the arc is parallel to any world plane, it will be kept otherwise it
  /// just gets turned into a polyline
  /// </para>
  /// </param>
  /// <returns></returns>
  internal static PolyCurve ApproximateSegmentsKeepingArcs(this Curve i_curve, double arcAngleDistanceTolerance, double arcChordDistanceTolerance, Vector3d i_normal, bool onlyCleanArcs) {
    // Arcs survive only when onlyCleanArcs is set, i_normal is a unit world axis and the arc's own
    // plane normal is a world axis. Anything else is polylined.
    bool alignArcWithNormal = i_normal.IsAxisAligned() && onlyCleanArcs;

    var result = new PolyCurve();
    if(i_curve is PolyCurve pCurveIn) {
      for(int segIdx = 0; segIdx < pCurveIn.SegmentCount; segIdx++) {
        var seg = pCurveIn.SegmentCurve(segIdx);
        if(seg is ArcCurve segAc && alignArcWithNormal && segAc.Arc.IsArcAxisAligned()) result.AppendSegment(segAc);
        else result.AppendSegment(new PolylineCurve(seg.PolylineAlongCurveSegments(arcAngleDistanceTolerance, arcChordDistanceTolerance)));
      }
    } else {
      if(i_curve is ArcCurve ac && alignArcWithNormal && ac.Arc.IsArcAxisAligned()) result.AppendSegment(ac);
      else result.AppendSegment(new PolylineCurve(i_curve.PolylineAlongCurveSegments(arcAngleDistanceTolerance, arcChordDistanceTolerance)));
    }

    return result;
  }

  /// <summary>
  /// Keeps an arc only when onlyCleanArcs is set and the arc's plane normal is a world axis;
  /// i_normal plays no part here.
  /// </summary>
  internal static PolyCurve KeepPlanarArcSegments(this Curve i_curve, double arcAngleDistanceTolerance, double arcChordDistanceTolerance, bool onlyCleanArcs) {
    var result = new PolyCurve();
    if(i_curve is PolyCurve pCurveIn) {
      for(int segIdx = 0; segIdx < pCurveIn.SegmentCount; segIdx++) {
        var seg = pCurveIn.SegmentCurve(segIdx);
        if(seg is ArcCurve segAc && onlyCleanArcs && segAc.Arc.IsArcAxisAligned()) {
          result.AppendSegment(segAc);
        }
        else result.AppendSegment(new PolylineCurve(seg.PolylineAlongCurveSegments(arcAngleDistanceTolerance, arcChordDistanceTolerance)));
      }
    } else {
      if(i_curve is ArcCurve ac && onlyCleanArcs && ac.Arc.IsArcAxisAligned())
        result.AppendSegment(ac);
      else result.AppendSegment(new PolylineCurve(i_curve.PolylineAlongCurveSegments(arcAngleDistanceTolerance, arcChordDistanceTolerance)));
    }

    return result;
  }


  /// <summary>
  /// For a LineCurve, arcAngleTol acts as a spacing length. A value at or below zero, or a line no
  /// longer than it, yields just the two endpoints.
  /// </summary>
  internal static Point3d[] PointsAlongCurve(this Curve curve, double arcChordTol, double arcAngleTol) {
    var lineCrv = curve as LineCurve;

    if(lineCrv is not null) {
      if(arcAngleTol <= 0) {
        return new Point3d[] { curve.PointAtStart, curve.PointAtEnd };
      }

      var length = curve.GetLength();
      if(length <= arcAngleTol) {
        return new Point3d[] { curve.PointAtStart, curve.PointAtEnd };
      }

      // DivideByLength includes the start. For a line of length 10 with spacing 3, points fall at
      // 0, 3, 6 and 9, and the end is appended below for 5 points.
      var spans = curve.DivideByLength(arcAngleTol, true);
      List<Point3d> discontinuousPointsList = new List<Point3d>();
      for(int i = 0; i < spans.Length; i++) {
        discontinuousPointsList.Add(curve.PointAt(spans[i]));
      }

      // The end point is added only when the last division parameter is not already the domain
      // end, so it is never duplicated.
      if(spans[spans.Length - 1] != curve.Domain[1]) discontinuousPointsList.Add(curve.PointAt(curve.Domain[1]));
      return discontinuousPointsList.ToArray();
    }

    // Arguments are chord tolerance, angle tolerance π, minimum segment length 0 and maximum
    // segment length arcAngleTol. A null polyline throws instead of returning.
    var polyLineCurve = curve.ToPolyline(arcChordTol, PI, 0, arcAngleTol) ?? throw new PolylineConversionException(arcChordTol, arcAngleTol);
    return ((RhinoList<Point3d>)polyLineCurve.ToPolyline()).ToArray();
  }

  /// <summary>
  /// Construct a list of points for a given curve.
  /// </summary>
  /// <param name="curve">The curve to compare against</param>
  /// <param name="arcChordTol"></param>
  /// <param name="arcAngleTol"></param>
  /// <param name="arcNormalTol"></param>
  /// <returns></returns>
  internal static Point3d[] PointsAlongCurveWithAngle(this Curve curve, double arcChordTol, double arcAngleTol, double arcNormalTol) {
    // Same line handling as PointsAlongCurve. For other curves, arcNormalTol replaces the fixed π
    // as the ToPolyline angle tolerance.
    var lineCrv = curve as LineCurve;

    if(lineCrv is not null) {
      if(arcAngleTol <= 0) {
        return new Point3d[] { curve.PointAtStart, curve.PointAtEnd };
      }

      var length = curve.GetLength();
      if(length <= arcAngleTol) {
        return new Point3d[] { curve.PointAtStart, curve.PointAtEnd };
      }

      var spans = curve.DivideByLength(arcAngleTol, true);
      List<Point3d> discontinuousPointsList = new List<Point3d>();
      for(int i = 0; i < spans.Length; i++) {
        discontinuousPointsList.Add(curve.PointAt(spans[i]));
      }

      if(spans[spans.Length - 1] != curve.Domain[1]) discontinuousPointsList.Add(curve.PointAt(curve.Domain[1]));
      return discontinuousPointsList.ToArray();
    }

    var polyLineCurve = curve.ToPolyline(arcChordTol, arcNormalTol, 0, arcAngleTol) ?? throw new PolylineConversionException(arcChordTol, arcAngleTol);
    return ((RhinoList<Point3d>)polyLineCurve.ToPolyline()).ToArray();
  }

  /// <summary>
  /// minimumDistance is forwarded as arcNormalTol, so it becomes the ToPolyline angle tolerance for
  /// non-line segments.
  /// </summary>
  internal static Polyline PolylineAlongCurveWithAngle(this Curve curve, double chordTolerance, double angleTolerance, double minimumDistance) {
    var polyCurve = curve as PolyCurve;
    if(polyCurve is not null) {
      var listDiscontinuity = new List<Point3d>();
      for(int i = 0; i < polyCurve.SegmentCount; i++) {
        var segDiscont = polyCurve.SegmentCurve(i).PointsAlongCurveWithAngle(chordTolerance, angleTolerance, minimumDistance);

        listDiscontinuity.AddRange(segDiscont);
        // Each segment's last point is dropped except on the final segment, since the next segment
        // starts there. Segments of 3 and 4 points give 6 points.
        if(i != polyCurve.SegmentCount - 1)
          listDiscontinuity.RemoveAt(listDiscontinuity.Count - 1);
      }

      return new Polyline(listDiscontinuity);
    }
    else {
      return new Polyline(curve.PointsAlongCurveWithAngle(chordTolerance, angleTolerance, minimumDistance));
    }
  }

  /// <summary>
  /// Concatenates per-segment points exactly as PolylineAlongCurveWithAngle does, using
  /// PointsAlongCurve and its fixed π angle tolerance.
  /// </summary>
  internal static Polyline PolylineAlongCurveSegments(this Curve curve, double chordTolerance, double angleTolerance) {
    var polyCurve = curve as PolyCurve;
    if(polyCurve is not null) {
      var listDiscontinuity = new List<Point3d>();
      for(int i = 0; i < polyCurve.SegmentCount; i++) {
        var segDiscont = polyCurve.SegmentCurve(i).PointsAlongCurve(chordTolerance, angleTolerance);

        listDiscontinuity.AddRange(segDiscont);
        if(i != polyCurve.SegmentCount - 1)
          listDiscontinuity.RemoveAt(listDiscontinuity.Count - 1);
      }

      return new Polyline(listDiscontinuity);
    }
    else {
      return new Polyline(curve.PointsAlongCurve(chordTolerance, angleTolerance));
    }
  }

  #region debugging

  internal static BoundingBox GetVisibleBoundingBox() {
    // BoundingBox.Empty starts out invalid. It stays invalid when there are no matching objects,
    // and the first Union replaces it.
    var results = BoundingBox.Empty;

    // Only layer indices are kept, because objects refer to their layer by index.
    var visibleLayers = RhinoDoc.ActiveDoc.Layers.Where(l => l.IsVisible).Select(l => l.Index).ToArray();
    var rhinoObjs     = RhinoDoc.ActiveDoc.Objects.Where(obj => IsVisibleInLayers(obj, visibleLayers)).ToArray();
    for(var j = 0; j < rhinoObjs.Length; j++) {
      var obj = rhinoObjs[j];
      // Accurate boxes are requested, which may be tighter than the objects' cached bounds.
      results.Union(obj.Geometry.GetBoundingBox(true));
    }

    return results;
  }

  /// <summary>
  /// An object passes only when it is itself visible, lies on one of the given layers and has a
  /// type in AllowedObjectTypes.
  /// </summary>
  internal static bool IsVisibleInLayers(RhinoObject obj, int[] visLayers) {
    var isVisible = obj.Visible;
    if(isVisible)
      return visLayers.Contains(obj.Attributes.LayerIndex) && AllowedObjectTypes.Contains(obj.ObjectType);
    return false;
  }

  /// <summary>
  /// Object types that count toward the visible bounding box; any other type is skipped.
  /// </summary>
  internal static ObjectType[] AllowedObjectTypes = {
    ObjectType.Point,
    ObjectType.Curve,
    ObjectType.SubD,
    ObjectType.Mesh,
    ObjectType.TextDot,
    ObjectType.Surface
  };

  internal static void AddBlackGeometry(GeometryBase geom) {
    AddGeometryWithColor(geom, Color.Black);
  }
  internal static void AddGeometryWithColor(GeometryBase geom, Color color) {
    // Adds the geometry, then fetches the new object to recolor it. If no object is found, it
    // stays with default attributes and the method returns silently.
    var objID = RhinoDoc.ActiveDoc.Objects.Add(geom);

    var obj  = RhinoDoc.ActiveDoc.Objects.FindId(objID);
    var attr = obj is null ? null : obj.Attributes;
    if(attr is null)
      return;
    // Setting the color source to object is required, or the object would keep its layer color
    // despite ObjectColor.
    attr.ColorSource = ObjectColorSource.ColorFromObject;
    attr.ObjectColor = color;

    // The false argument is the quiet flag of ModifyAttributes, applying the change without the
    // quiet suppression it would otherwise request.
    RhinoDoc.ActiveDoc.Objects.ModifyAttributes(objID, attr, false);
  }

  internal static void AddBlackPoint(Point3d pt) => AddPointWithColor(pt, Color.Black);
  /// <summary>
  /// Same add-then-recolor sequence as AddGeometryWithColor, using a point object.
  /// </summary>
  internal static void AddPointWithColor(Point3d pt, Color color) {
    var ptObjectID = RhinoDoc.ActiveDoc.Objects.AddPoint(pt);

    var ptObj  = RhinoDoc.ActiveDoc.Objects.FindId(ptObjectID);
    var ptAttr = ptObj is null ? null : ptObj.Attributes;
    if(ptAttr is null)
      return;
    ptAttr.ColorSource = ObjectColorSource.ColorFromObject;
    ptAttr.ObjectColor = color;

    RhinoDoc.ActiveDoc.Objects.ModifyAttributes(ptObjectID, ptAttr, false);
  }

  #endregion

  /// <summary>
  /// Thrown by OffsetCurveOrThrow. The message lists every input to the failed offset, one per
  /// line, for diagnosis.
  /// </summary>
  internal class OffsetFailedException : Exception {

    public OffsetFailedException(Vector3d i_normal, double i_offsetDistance, double rhinoDist, CurveSide whichSide, CurveOffsetCornerStyle cornerStyle)
      : base(
          "The angle of your curve was too severe..." + "\n" +
          $"Normal = {i_normal}" + "\n" +
          $"offsetDistance={i_offsetDistance}" + "\n" +
          $"rhinoDist={rhinoDist}" + "\n" +
          $"WhichSide={whichSide}" + "\n" +
          $"CornerStyle={cornerStyle}"
          ) { }
  }

  /// <summary>
  /// Thrown when ToPolyline returns null. The message joins both tolerances with an underscore.
  /// </summary>
  internal class PolylineConversionException : Exception {
    public PolylineConversionException(double arcTolerance, double tolerance)
      : base(
          $"Missing Method for tolerances: {arcTolerance}_{tolerance}"
          ) { }
  }
}
