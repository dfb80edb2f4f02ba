// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    /// <summary>Intersections of lines, planes and curves.</summary>
    public static class Intersection
    {
        /// <summary>
        /// Parameters of the closest points of the two infinite lines (on lineA and lineB, 0 at From, 1 at To).
        /// False for parallel lines.
        /// </summary>
        public static bool LineLine(Line lineA, Line lineB, out double a, out double b)
        {
            a = 0;
            b = 0;
            var u = lineA.Direction;
            var v = lineB.Direction;
            var w = lineA.m_from - lineB.m_from;
            double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w;
            double den = uu * vv - uv * uv;
            if (uu <= 0 || vv <= 0 || den <= RhinoMath.ZeroTolerance * uu * vv)
                return false;
            a = (uv * vw - vv * uw) / den;
            b = (uu * vw - uv * uw) / den;
            return true;
        }

        /// <summary>Parameter on the infinite line where it meets the plane; false when parallel to it.</summary>
        public static bool LinePlane(Line line, Plane plane, out double lineParameter)
        {
            lineParameter = 0;
            var n = plane.m_zaxis;
            double den = line.Direction * n;
            if (Math.Abs(den) <= RhinoMath.ZeroTolerance * Math.Max(1, line.Length))
                return false;
            lineParameter = ((plane.m_origin - line.m_from) * n) / den;
            return true;
        }

        /// <summary>Crossings (and overlaps) of the two curves within tolerance, ordered along curveA.</summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            var events = new List<IntersectionEvent>();
            if (curveA == null || curveB == null)
                return new CurveIntersections(events);
            if (tolerance <= 0)
                tolerance = RhinoMath.SqrtEpsilon;
            foreach (var a in curveA.Segments)
                foreach (var b in curveB.Segments)
                {
                    if (!a.BoundingBox.Overlaps(b.BoundingBox, tolerance))
                        continue;
                    SegmentSegment(a, b, tolerance, overlapTolerance, events);
                }
            events.Sort((x, y) => x.m_parameterA.CompareTo(y.m_parameterA));
            // one crossing found on two touching pieces is kept once
            var unique = new List<IntersectionEvent>();
            foreach (var e in events)
            {
                var last = unique.LastOrDefault();
                if (last != null && last.IsPoint && e.IsPoint && last.m_pointA.DistanceTo(e.m_pointA) <= tolerance && last.m_pointB.DistanceTo(e.m_pointB) <= tolerance)
                    continue;
                unique.Add(e);
            }
            return new CurveIntersections(unique);
        }

        static void SegmentSegment(CurveSegment a, CurveSegment b, double tol, double overlapTol, List<IntersectionEvent> events)
        {
            if (!a.IsArc && !b.IsArc)
            {
                var da = a.Line.Direction;
                var db = b.Line.Direction;
                if (da.IsParallelTo(db, 1e-9) != 0)
                {
                    // parallel: an overlap when b lies on a's line
                    double u0 = a.Line.ClosestParameter(b.Line.m_from), u1 = a.Line.ClosestParameter(b.Line.m_to);
                    if (a.Line.PointAt(u0).DistanceTo(b.Line.m_from) > tol)
                        return;
                    double lo = Math.Max(0, Math.Min(u0, u1)), hi = Math.Min(1, Math.Max(u0, u1));
                    double len = a.Line.Length;
                    if ((hi - lo) * len > Math.Max(overlapTol, tol))
                    {
                        double ta0 = a.T0 + lo * (a.T1 - a.T0), ta1 = a.T0 + hi * (a.T1 - a.T0);
                        var p0 = a.PointAt(ta0);
                        var p1 = a.PointAt(ta1);
                        events.Add(new IntersectionEvent(false, ta0, b.ClosestParameter(p0), p0, b.PointAt(b.ClosestParameter(p0)), ta1, b.ClosestParameter(p1)));
                    }
                    else if (hi >= lo - tol / Math.Max(len, RhinoMath.ZeroTolerance))
                    {
                        double ta = a.T0 + Math.Max(0, Math.Min(1, 0.5 * (lo + hi))) * (a.T1 - a.T0);
                        AddPoint(a, b, ta, b.ClosestParameter(a.PointAt(ta)), tol, events);
                    }
                    return;
                }
                ClosestPoints(a, b, out double ta2, out double tb2);
                AddPoint(a, b, ta2, tb2, tol, events);
                return;
            }
            if (a.IsArc && b.IsArc && a.Arc.Center.DistanceTo(b.Arc.Center) <= tol && Math.Abs(a.Arc.m_radius - b.Arc.m_radius) <= tol
                && a.Arc.m_plane.m_zaxis.IsParallelTo(b.Arc.m_plane.m_zaxis, 1e-9) != 0)
            {
                // same circle: overlap of the angle ranges (b's ends tested on a)
                double ta0 = a.ClosestParameter(b.Start), ta1 = a.ClosestParameter(b.End);
                double tb0 = b.ClosestParameter(a.Start), tb1 = b.ClosestParameter(a.End);
                var cands = new List<double>();
                if (a.PointAt(ta0).DistanceTo(b.Start) <= tol) cands.Add(ta0);
                if (a.PointAt(ta1).DistanceTo(b.End) <= tol) cands.Add(ta1);
                if (b.PointAt(tb0).DistanceTo(a.Start) <= tol) cands.Add(a.T0);
                if (b.PointAt(tb1).DistanceTo(a.End) <= tol) cands.Add(a.T1);
                if (cands.Count == 0)
                    return;
                double lo = cands.Min(), hi = cands.Max();
                if (a.PointAt(lo).DistanceTo(a.PointAt(hi)) > Math.Max(overlapTol, tol) || a.Sub(lo, Math.Max(hi, lo)).Length > Math.Max(overlapTol, tol))
                {
                    var p0 = a.PointAt(lo);
                    events.Add(new IntersectionEvent(false, lo, b.ClosestParameter(p0), p0, b.PointAt(b.ClosestParameter(p0)), hi, b.ClosestParameter(a.PointAt(hi))));
                }
                else
                    AddPoint(a, b, lo, b.ClosestParameter(a.PointAt(lo)), tol, events);
                return;
            }
            // at least one arc: candidate points from the line/circle or circle/circle equations, refined
            var candidates = new List<Point3d>();
            if (a.IsArc && b.IsArc)
                CircleCircle(a.Arc, b.Arc, tol, candidates);
            else if (a.IsArc)
                LineCircle(b.Line, a.Arc, tol, candidates);
            else
                LineCircle(a.Line, b.Arc, tol, candidates);
            foreach (var p in candidates)
            {
                double ta = a.ClosestParameter(p);
                double tb = b.ClosestParameter(p);
                for (int k = 0; k < 4; k++)
                {
                    tb = b.ClosestParameter(a.PointAt(ta));
                    ta = a.ClosestParameter(b.PointAt(tb));
                }
                AddPoint(a, b, ta, tb, tol, events);
            }
        }

        static void AddPoint(CurveSegment a, CurveSegment b, double ta, double tb, double tol, List<IntersectionEvent> events)
        {
            var pa = a.PointAt(ta);
            var pb = b.PointAt(tb);
            if (pa.DistanceTo(pb) <= tol)
                events.Add(new IntersectionEvent(true, ta, tb, pa, pb, ta, tb));
        }

        /// <summary>Points of the infinite line on (or within tol of) the full circle of arc.</summary>
        internal static void LineCircle(Line line, Arc arc, double tol, List<Point3d> result)
        {
            var plane = arc.m_plane;
            var d = line.Direction;
            double dn = d * plane.m_zaxis;
            double len = d.Length;
            if (len <= 0)
                return;
            if (Math.Abs(dn) > 1e-9 * len)
            {
                double t = ((plane.m_origin - line.m_from) * plane.m_zaxis) / dn;
                result.Add(line.PointAt(t));
                return;
            }
            if (Math.Abs(plane.DistanceTo(line.m_from)) > tol)
                return;
            // in the plane: |P0 + t d - C|^2 = r^2
            var w = line.m_from - plane.m_origin;
            w = w - (w * plane.m_zaxis) * plane.m_zaxis;
            double A = d * d, B = 2 * (w * d), Cc = w * w - arc.m_radius * arc.m_radius;
            double disc = B * B - 4 * A * Cc;
            if (disc < 0)
            {
                // a near miss within tolerance counts as a touching point
                double tm = -B / (2 * A);
                result.Add(line.PointAt(tm));
                return;
            }
            double sq = Math.Sqrt(disc);
            result.Add(line.PointAt((-B - sq) / (2 * A)));
            result.Add(line.PointAt((-B + sq) / (2 * A)));
        }

        internal static void CircleCircle(Arc a, Arc b, double tol, List<Point3d> result)
        {
            var na = a.m_plane.m_zaxis;
            var nb = b.m_plane.m_zaxis;
            var cross = Vector3d.CrossProduct(na, nb);
            if (cross.Length <= 1e-9)
            {
                if (Math.Abs(a.m_plane.DistanceTo(b.Center)) > tol)
                    return;
                // coplanar circles
                var dv = b.Center - a.Center;
                double d = dv.Length;
                if (d <= RhinoMath.ZeroTolerance)
                    return;
                double x = (d * d + a.m_radius * a.m_radius - b.m_radius * b.m_radius) / (2 * d);
                double h2 = a.m_radius * a.m_radius - x * x;
                var ex = dv * (1.0 / d);
                var ey = Vector3d.CrossProduct(na, ex);
                var basePt = a.Center + x * ex;
                if (h2 < 0)
                {
                    result.Add(basePt);
                    return;
                }
                double h = Math.Sqrt(h2);
                result.Add(basePt + h * ey);
                result.Add(basePt - h * ey);
                return;
            }
            // the line where the two planes meet, then that line against circle a
            var dir = cross;
            dir.Unitize();
            double da = na * new Vector3d(a.Center.m_x, a.Center.m_y, a.Center.m_z);
            double db = nb * new Vector3d(b.Center.m_x, b.Center.m_y, b.Center.m_z);
            double n12 = na * nb;
            double det = 1 - n12 * n12;
            double c1 = (da - db * n12) / det, c2 = (db - da * n12) / det;
            var p0 = new Point3d(0, 0, 0) + c1 * na + c2 * nb;
            LineCircle(new Line(p0, p0 + dir), a, tol, result);
        }

        /// <summary>Parameters of the closest points of two pieces.</summary>
        internal static void ClosestPoints(CurveSegment a, CurveSegment b, out double ta, out double tb)
        {
            if (!a.IsArc && !b.IsArc)
            {
                SegmentSegment(a.Line, b.Line, out double sa, out double sb);
                ta = a.T0 + sa * (a.T1 - a.T0);
                tb = b.T0 + sb * (b.T1 - b.T0);
                return;
            }
            // rough search on samples, then alternate projections
            const int n = 32;
            ta = a.T0;
            tb = b.T0;
            double best = double.MaxValue;
            for (int i = 0; i <= n; i++)
            {
                double ti = a.T0 + (a.T1 - a.T0) * i / n;
                double tj = b.ClosestParameter(a.PointAt(ti));
                double d = a.PointAt(ti).DistanceTo(b.PointAt(tj));
                if (d < best)
                {
                    best = d;
                    ta = ti;
                    tb = tj;
                }
            }
            for (int k = 0; k < 20; k++)
            {
                ta = a.ClosestParameter(b.PointAt(tb));
                tb = b.ClosestParameter(a.PointAt(ta));
            }
        }

        /// <summary>Closest points of two finite segments as fractions 0..1 along each.</summary>
        static void SegmentSegment(Line p, Line q, out double s, out double t)
        {
            var d1 = p.Direction;
            var d2 = q.Direction;
            var r = p.m_from - q.m_from;
            double a = d1 * d1, e = d2 * d2, f = d2 * r;
            if (a <= 0 && e <= 0)
            {
                s = t = 0;
                return;
            }
            if (a <= 0)
            {
                s = 0;
                t = Clamp(f / e);
                return;
            }
            double c = d1 * r;
            if (e <= 0)
            {
                t = 0;
                s = Clamp(-c / a);
                return;
            }
            double b = d1 * d2;
            double denom = a * e - b * b;
            s = denom > RhinoMath.ZeroTolerance * a * e ? Clamp((b * f - c * e) / denom) : 0;
            t = (b * s + f) / e;
            if (t < 0)
            {
                t = 0;
                s = Clamp(-c / a);
            }
            else if (t > 1)
            {
                t = 1;
                s = Clamp((b - c) / a);
            }
        }

        static double Clamp(double x) => x < 0 ? 0 : (x > 1 ? 1 : x);
    }

    /// <summary>The result of Intersection.CurveCurve: its events ordered along curve A.</summary>
    public class CurveIntersections : IEnumerable<IntersectionEvent>
    {
        /// <summary>
        /// This stub can only be enumerated. RhinoCommon's CurveIntersections also offers Count and
        /// an indexer.
        /// </summary>
        readonly List<IntersectionEvent> m_events;

        internal CurveIntersections(List<IntersectionEvent> events)
        {
            m_events = events;
        }

        public IEnumerator<IntersectionEvent> GetEnumerator() => m_events.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_events.GetEnumerator();
    }

    /// <summary>A point where two curves meet, or the start of a stretch where they overlap.</summary>
    public class IntersectionEvent
    {
        internal readonly bool m_isPoint;
        internal readonly double m_parameterA;
        internal readonly double m_parameterB;
        internal readonly Point3d m_pointA;
        internal readonly Point3d m_pointB;
        internal readonly double m_overlapEndA;
        internal readonly double m_overlapEndB;

        internal IntersectionEvent(bool isPoint, double parameterA, double parameterB, Point3d pointA, Point3d pointB, double overlapEndA, double overlapEndB)
        {
            m_isPoint = isPoint;
            m_parameterA = parameterA;
            m_parameterB = parameterB;
            m_pointA = pointA;
            m_pointB = pointB;
            m_overlapEndA = overlapEndA;
            m_overlapEndB = overlapEndB;
        }

        /// <summary>
        /// The public members here are IsPoint, ParameterA and PointA. RhinoCommon's
        /// IntersectionEvent also exposes curve B's parameter and point, plus the overlap ranges.
        /// Here those values sit only in the internal fields above.
        /// </summary>
        public bool IsPoint => m_isPoint;
        public double ParameterA => m_parameterA;
        public Point3d PointA => m_pointA;
    }

    /// <summary>A clash between two meshes (here: their bounding boxes come within the search distance).</summary>
    public class MeshClash
    {
        internal Mesh m_meshA;
        internal Mesh m_meshB;
        internal Point3d m_clashPoint;

        /// <summary>Up to maxEventCount clashes between meshA and meshB, found by bounding-box overlap.</summary>
        public static MeshClash[] Search(Mesh meshA, Mesh meshB, double distance, int maxEventCount)
        {
            // The faces are never tested here, only the two bounding boxes. RhinoCommon's
            // MeshClash.Search tests the meshes' faces.
            if (meshA == null || meshB == null || maxEventCount < 1)
                return new MeshClash[0];
            var a = meshA.ComputeBoundingBox();
            var b = meshB.ComputeBoundingBox();
            if (!a.Overlaps(b, Math.Max(0, distance)))
                return new MeshClash[0];
            var lo = new Point3d(Math.Max(a.m_min.m_x, b.m_min.m_x), Math.Max(a.m_min.m_y, b.m_min.m_y), Math.Max(a.m_min.m_z, b.m_min.m_z));
            var hi = new Point3d(Math.Min(a.m_max.m_x, b.m_max.m_x), Math.Min(a.m_max.m_y, b.m_max.m_y), Math.Min(a.m_max.m_z, b.m_max.m_z));
            // At most one clash comes back, whatever maxEventCount allows, and RhinoCommon can
            // report up to maxEventCount. Its point is the midpoint of the diagonal of the two
            // boxes' shared region. For boxes spanning x 0 to 4 and x 2 to 6, with equal y and z
            // ranges, x comes out as 3.
            return new[] { new MeshClash { m_meshA = meshA, m_meshB = meshB, m_clashPoint = new Line(lo, hi).PointAt(0.5) } };
        }
    }
}
