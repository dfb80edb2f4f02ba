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

    /// <summary>
    /// Points and directions are paired by index, so directions needs at least as many entries as
    /// points; axes is stored as given.
    /// </summary>
    internal static FiveAxisPath CreateFromMovePoints(Point3d[] points, Vector3d[] directions, Vector3d[] axes)
    {
        MovePoint[] movePointArray1;
        int index;
        MovePoint[] movePointArray2;
        movePointArray1 = new MovePoint[points.Length];
        index = 0;
        while (index < points.Length)
        {
            movePointArray1[index] = new MovePoint(points[index], directions[index]);
            ++index;
        }
        movePointArray2 = movePointArray1;
        FiveAxisCut fiveAxisCut1 = new FiveAxisCut();
        fiveAxisCut1.Points = movePointArray2;
        FiveAxisCut fiveAxisCut2 = fiveAxisCut1;
        return new FiveAxisPath()
        {
            OrientationAxes = axes,
            Move = fiveAxisCut2
        };
    }

    /// <summary>
    /// Builds a transfer whose points run from start to end while the tool direction turns
    /// gradually between the two given directions.
    /// </summary>
    internal static FiveAxisPath CreateSafeTransfer(
      Point3d start,
      Vector3d startDirection,
      Point3d end,
      Vector3d endDirection,
      Safety safety)
    {
        List<Point3d> point3dList = new List<Point3d>();
        List<Vector3d> vector3dList = new List<Vector3d>();
        SafetyGeometry type = safety.Type;
        Curve curve;
        if (type == SafetyGeometry.Sphere)
        {
            NurbsSurface nurbsSurface = NurbsSurface.CreateFromSphere(new Sphere(safety.SphereCenter, safety.SphereRadius));
            double rs;
            double t0;
            // Start and end are projected to sphere (u,v) parameters so the shortest path runs
            // over the safety surface, not through it.
            nurbsSurface.ClosestPoint(start, out rs, out t0);
            double rs2;
            double t1;
            nurbsSurface.ClosestPoint(end, out rs2, out t1);
            curve = nurbsSurface.ShortPath(new Point2d(rs, t0), new Point2d(rs2, t1), UnitConverter.ConvertToMillimeters(0.005));
        }
        else
        {
            curve = new LineCurve(start, end);
        }
        Polyline polyline = CurveGeometryHelpers.PolylineAlongCurveSegments(curve, UnitConverter.ConvertToMillimeters(0.01), 0.2);
        // A zero-length polyline, when start equals end, takes its fraction from the vertex index instead.
        double num1 = polyline.Length;
        double num2 = 0.0;
        // Seeding with the first vertex makes the first step add zero distance.
        Point3d point3d = polyline[0];
        foreach (Point3d point in polyline)
        {
            point3dList.Add(point);
            // Cumulative length walked so far; dividing by the full polyline length gives the
            // blend fraction, from 0 at the first point to 1 at the last, so the tool direction
            // starts at startDirection and ends at endDirection.
            num2 += point3d.DistanceTo(point);
            point3d = point;
            vector3dList.Add(CurveGeometryHelpers.RotateTowardWithDocTolerance(startDirection, endDirection, num1 > 0.0 ? num2 / num1 : (polyline.Count > 1 ? (point3dList.Count - 1) / (double)(polyline.Count - 1) : 1.0)));
        }
        MovePoint[] movePointArray1 = new MovePoint[point3dList.Count];
        for (int index = 0; index < point3dList.Count; ++index)
            movePointArray1[index] = new MovePoint(point3dList[index], vector3dList[index]);
        FiveAxisTransfer fiveAxisTransfer1 = new FiveAxisTransfer();
        fiveAxisTransfer1.Points = movePointArray1;
        FiveAxisTransfer fiveAxisTransfer2 = fiveAxisTransfer1;
        return new FiveAxisPath()
        {
            OrientationAxes = null,
            Move = fiveAxisTransfer2
        };
    }
}
