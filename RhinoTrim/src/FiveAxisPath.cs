/*
 * Builds five-axis tool paths as sequences of MovePoints. A path is either a cut built from
 * caller-supplied points and directions, keeping the given orientation axes, or a transfer between
 * two poses. A transfer follows either a shortest path over the safety sphere or a straight line,
 * is sampled into a polyline, and blends the tool direction by the fraction of distance walked.
 */
using Rhino.Geometry;
using RhinoTrim.Models;
using System;
using System.Collections.Generic;

internal class FiveAxisPath : MoveHolder
{
    private Vector3d[] orientationAxes;

    internal Vector3d[] OrientationAxes
    {
        get
        {
            return orientationAxes;
        }
        private protected set
        {
            orientationAxes = value;
        }
    }

    internal static FiveAxisPath CreateFromMovePoints(Point3d[] points, Vector3d[] directions, Vector3d[] axes)
    {
        MovePoint[] movePoints;
        int index;
        movePoints = new MovePoint[points.Length];
        index = 0;
        while (index < points.Length)
        {
            // Points and directions are paired by index, so directions needs at least
            // points.Length entries or this throws IndexOutOfRangeException.
            movePoints[index] = new MovePoint(points[index], directions[index]);
            ++index;
        }
        FiveAxisCut cut = new FiveAxisCut();
        cut.Points = movePoints;
        return new FiveAxisPath()
        {
            OrientationAxes = axes,
            Move = cut
        };
    }

    internal static FiveAxisPath CreateSafeTransfer(
      Point3d start,
      Vector3d startDirection,
      Point3d end,
      Vector3d endDirection,
      Safety safety)
    {
        List<Point3d> points = new List<Point3d>();
        List<Vector3d> directions = new List<Vector3d>();
        SafetyGeometry type = safety.Type;
        Curve curve;
        if (type == SafetyGeometry.Sphere)
        {
            NurbsSurface nurbsSurface = NurbsSurface.CreateFromSphere(new Sphere(safety.SphereCenter, safety.SphereRadius));
            double startU;
            double startV;
            // Start and end are projected to their closest UV parameters, so the path runs on the
            // sphere even when the poses lie off it.
            nurbsSurface.ClosestPoint(start, out startU, out startV);
            double endU;
            double endV;
            nurbsSurface.ClosestPoint(end, out endU, out endV);
            curve = nurbsSurface.ShortPath(new Point2d(startU, startV), new Point2d(endU, endV), UnitConverter.ConvertToMillimeters(0.005));
        }
        else
        {
            curve = new LineCurve(start, end);
        }
        Polyline polyline = CurveGeometryHelpers.PolylineAlongCurveSegments(curve, UnitConverter.ConvertToMillimeters(0.01), 0.2);
        // A zero-length polyline, when start equals end, takes its fraction from the vertex index instead.
        double length = polyline.Length;
        double walked = 0.0;
        Point3d previous = polyline[0];
        foreach (Point3d point in polyline)
        {
            points.Add(point);
            // Previous starts at the first vertex, so the first step adds zero. For segments of 3
            // and 1 (length 4) the fractions are 0, 0.75 and 1.
            walked += previous.DistanceTo(point);
            previous = point;
            // In the zero-length fallback, three vertices give fractions 0, 0.5 and 1, and a
            // single vertex gives 1.
            directions.Add(CurveGeometryHelpers.RotateTowardWithDocTolerance(startDirection, endDirection, length > 0.0 ? walked / length : (polyline.Count > 1 ? (points.Count - 1) / (double)(polyline.Count - 1) : 1.0)));
        }
        MovePoint[] movePoints = new MovePoint[points.Count];
        for (int index = 0; index < points.Count; ++index)
            movePoints[index] = new MovePoint(points[index], directions[index]);
        FiveAxisTransfer transfer = new FiveAxisTransfer();
        transfer.Points = movePoints;
        // Transfers carry no orientation axes, so OrientationAxes is null here, unlike on cuts.
        return new FiveAxisPath()
        {
            OrientationAxes = null,
            Move = transfer
        };
    }
}
