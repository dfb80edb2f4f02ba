// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
// Planar offsets and fillets of the stand-in's line/arc curves.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    public abstract partial class Curve
    {
        /// <summary>One offset piece: a line P + u D (u in U0..U1) or an arc of Plane/R (angle u in U0..U1).</summary>
        sealed class OffsetPiece
        {
            internal bool IsArc;
            internal Point3d P;
            internal Vector3d D;
            internal Plane Plane;
            internal double R;
            internal double U0;
            internal double U1;
            /// <summary>Segments that fill the corner after this piece.</summary>
            internal List<CurveSegment> Fill = new List<CurveSegment>();

            internal Point3d At(double u) => IsArc ? Plane.PointAt(R * Math.Cos(u), R * Math.Sin(u)) : P + u * D;

            internal Vector3d Tan(double u)
            {
                var t = IsArc ? -Math.Sin(u) * Plane.m_xaxis + Math.Cos(u) * Plane.m_yaxis : D;
                t.Unitize();
                return t;
            }

            internal Point3d Start => At(U0);
            internal Point3d End => At(U1);

            /// <summary>Parameter of x on this piece; for an arc the angle nearest near.</summary>
            internal double Param(Point3d x, double near)
            {
                if (!IsArc)
                    return ((x - P) * D) / (D * D);
                var d = x - Plane.m_origin;
                double a = Math.Atan2(d * Plane.m_yaxis, d * Plane.m_xaxis);
                while (a < near - Math.PI)
                    a += 2 * Math.PI;
                while (a >= near + Math.PI)
                    a -= 2 * Math.PI;
                return a;
            }

            internal Line AsLine => new Line(P, P + D);
            internal Arc AsArc => new Arc(Plane, R, new Interval(0, 2 * Math.PI));

            internal CurveSegment ToSegment()
                => IsArc ? CurveSegment.FromArc(new Arc(Plane, R, new Interval(U0, U1)), 0, 1) : CurveSegment.FromLine(new Line(Start, End), 0, 1);
        }

        /// <summary>
        /// Offsets a planar curve by distance, in the plane with the given normal, toward the side of directionPoint
        /// (for a point on the curve, its side of the nearest segment that it is off).
        /// Pieces that overlap at inside corners are trimmed where they cross; gaps at outside corners are closed
        /// as cornerStyle says (Sharp and None extend the pieces until they meet, Round adds an arc about the corner).
        /// </summary>
        public Curve[] Offset(Point3d directionPoint, Vector3d normal, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            var n = normal;
            if (!n.Unitize() || !RhinoMath.IsValidDouble(distance))
                return null;
            var segs = new List<CurveSegment>();
            foreach (var s in Segments)
            {
                if (s.Length <= RhinoMath.ZeroTolerance)
                    continue;
                if (s.IsArc && Math.Abs(s.Arc.m_plane.m_zaxis * n) < 1 - 1e-9)
                {
                    // an arc that is not square to the normal: offset its chords
                    int k = Math.Max(8, (int)Math.Ceiling(Math.Abs(s.Arc.Angle) / (Math.PI / 90)));
                    for (int i = 0; i < k; i++)
                    {
                        double ta = s.T0 + (s.T1 - s.T0) * i / k, tb = s.T0 + (s.T1 - s.T0) * (i + 1) / k;
                        segs.Add(CurveSegment.FromLine(new Line(s.PointAt(ta), s.PointAt(tb)), ta, tb));
                    }
                    continue;
                }
                segs.Add(s);
            }
            if (segs.Count == 0)
                return null;
            if (distance == 0)
                return new[] { DuplicateCurve() };

            double joinTol = tolerance > 0 ? Math.Min(tolerance * 1e-3, 1e-7) : 1e-9;
            // the side is that of the nearest segment the direction point is off: a point on the curve tells no side there
            var side = new Vector3d();
            var from = directionPoint;
            double best = double.MaxValue;
            foreach (var s in segs)
            {
                double ts = s.ClosestParameter(directionPoint);
                double dist = s.PointAt(ts).DistanceTo(directionPoint);
                if (dist > joinTol && dist < best)
                {
                    best = dist;
                    side = Vector3d.CrossProduct(s.TangentAt(ts), n);
                    from = s.PointAt(ts);
                }
            }
            double d = (directionPoint - from) * side >= 0 ? distance : -distance;
            bool closed = IsClosed;

            var pieces = new List<OffsetPiece>();
            foreach (var s in segs)
            {
                if (!s.IsArc)
                {
                    var dir = s.Line.Direction;
                    var off = Vector3d.CrossProduct(s.Line.UnitTangent, n);
                    off.Unitize();
                    pieces.Add(new OffsetPiece { P = s.Line.m_from + d * off, D = dir, U0 = 0, U1 = 1 });
                    continue;
                }
                var arc = s.Arc;
                double r = arc.m_plane.m_zaxis * n > 0 ? arc.m_radius + d : arc.m_radius - d;
                if (r <= joinTol)
                    continue; // the arc shrinks away
                pieces.Add(new OffsetPiece { IsArc = true, Plane = arc.m_plane, R = r, U0 = arc.m_angle.m_t0, U1 = arc.m_angle.m_t1 });
            }
            if (pieces.Count == 0)
                return null;

            // inside corners: trim the two pieces where they cross; a piece used up is dropped
            for (int guard = 0; guard < 4 * segs.Count + 8; guard++)
            {
                bool dropped = false;
                int pairs = closed ? pieces.Count : pieces.Count - 1;
                for (int k = 0; k < pairs && pieces.Count > 1; k++)
                {
                    var a = pieces[k];
                    var b = pieces[(k + 1) % pieces.Count];
                    if (ReferenceEquals(a, b))
                        continue;
                    var e = a.End;
                    var st = b.Start;
                    if (e.DistanceTo(st) <= joinTol || (st - e) * a.Tan(a.U1) > 0)
                        continue;
                    if (!Meet(a, b, new Line(e, st).PointAt(0.5), out double ua, out double ub))
                        continue;
                    if (ua <= a.U0)
                    {
                        pieces.Remove(a);
                        dropped = true;
                        break;
                    }
                    if (ub >= b.U1)
                    {
                        pieces.Remove(b);
                        dropped = true;
                        break;
                    }
                    a.U1 = ua;
                    b.U0 = ub;
                }
                if (!dropped)
                    break;
            }

            // outside corners (and gaps left over): fill by the corner style
            int count = closed ? pieces.Count : pieces.Count - 1;
            for (int k = 0; k < count; k++)
            {
                var a = pieces[k];
                var b = pieces[(k + 1) % pieces.Count];
                var e = a.End;
                var st = b.Start;
                if (e.DistanceTo(st) <= joinTol)
                    continue;
                var ta = a.Tan(a.U1);
                var tb = b.Tan(b.U0);
                bool outside = (st - e) * ta > 0;
                if (outside && cornerStyle == CurveOffsetCornerStyle.Round)
                {
                    var fillet = new Arc(e, ta, st);
                    if (fillet.IsValid)
                    {
                        a.Fill.Add(CurveSegment.FromArc(fillet, 0, 1));
                        continue;
                    }
                }
                else if (outside)
                {
                    if (!ReferenceEquals(a, b) && !a.IsArc && !b.IsArc && Intersection.LineLine(a.AsLine, b.AsLine, out double ua, out double ub) && ua > a.U0 && ub < b.U1)
                    {
                        a.U1 = ua;
                        b.U0 = ub;
                        continue;
                    }
                    if (Intersection.LineLine(new Line(e, e + ta), new Line(st, st + tb), out double ra, out double rb) && ra > 0 && rb < 0)
                    {
                        var x = e + ra * ta;
                        a.Fill.Add(CurveSegment.FromLine(new Line(e, x), 0, 1));
                        a.Fill.Add(CurveSegment.FromLine(new Line(x, st), 0, 1));
                        continue;
                    }
                }
                a.Fill.Add(CurveSegment.FromLine(new Line(e, st), 0, 1));
            }

            var result = new List<CurveSegment>();
            foreach (var p in pieces)
            {
                if (p.At(p.U0).DistanceTo(p.At(p.U1)) > RhinoMath.ZeroTolerance || (p.IsArc && p.U1 > p.U0))
                    result.Add(p.ToSegment());
                result.AddRange(p.Fill.Where(f => f.Length > RhinoMath.ZeroTolerance));
            }
            if (result.Count == 0)
                return null;
            // every part of a true offset keeps the full distance from the curve: a piece that comes nearer
            // belongs to a loop this plain offset does not cut away, so the offset fails
            double keep = Math.Abs(d) - Math.Max(tolerance, 1e-6 * Math.Abs(d));
            foreach (var s in result)
            {
                var mid = s.PointAt(0.5 * (s.T0 + s.T1));
                ClosestPoint(mid, out double tm);
                if (PointAt(tm).DistanceTo(mid) < keep)
                    return null;
            }
            // give the pieces running parameters (by length) and make touching straight ends meet exactly
            double run = 0;
            for (int i = 0; i < result.Count; i++)
            {
                var s = result[i];
                double len = s.Length;
                s.T0 = run;
                s.T1 = run + len;
                run += len;
                if (i > 0 && !s.IsArc && !result[i - 1].IsArc)
                    s.Line.m_from = result[i - 1].Line.m_to;
                result[i] = s;
            }
            if (closed && !result[0].IsArc)
            {
                var first = result[0];
                first.Line.m_from = result[result.Count - 1].End;
                result[0] = first;
            }
            if (result.All(s => !s.IsArc) && result.Count > 1)
            {
                var pts = new List<Point3d> { result[0].Line.m_from };
                pts.AddRange(result.Select(s => s.Line.m_to));
                return new Curve[] { new PolylineCurve(pts, new List<double> { 0 }.Concat(result.Select(s => s.T1)).ToList()) };
            }
            return new[] { FromSegments(result) };
        }

        /// <summary>Where two offset pieces (taken whole: infinite lines, full circles) cross, nearest near.</summary>
        static bool Meet(OffsetPiece a, OffsetPiece b, Point3d near, out double ua, out double ub)
        {
            ua = ub = 0;
            var candidates = new List<Point3d>();
            if (!a.IsArc && !b.IsArc)
            {
                if (!Intersection.LineLine(a.AsLine, b.AsLine, out double la, out double lb))
                    return false;
                candidates.Add(a.AsLine.PointAt(la));
            }
            else if (a.IsArc && b.IsArc)
                Intersection.CircleCircle(a.AsArc, b.AsArc, RhinoMath.SqrtEpsilon, candidates);
            else if (a.IsArc)
                Intersection.LineCircle(b.AsLine, a.AsArc, RhinoMath.SqrtEpsilon, candidates);
            else
                Intersection.LineCircle(a.AsLine, b.AsArc, RhinoMath.SqrtEpsilon, candidates);
            if (candidates.Count == 0)
                return false;
            var x = candidates.OrderBy(c => c.DistanceTo(near)).First();
            ua = a.Param(x, a.U1);
            ub = b.Param(x, b.U0);
            return true;
        }

        /// <summary>
        /// Finds where a fillet arc of the given radius touches curve0 and curve1. The base parameters pick the
        /// parts of the curves that are kept (the side of the corner where the fillet goes).
        /// </summary>
        public static bool GetFilletPoints(Curve curve0, Curve curve1, double radius, double t0Base, double t1Base, out double t0, out double t1, out Plane filletPlane)
        {
            bool ok = Fillet(curve0, curve1, radius, t0Base, t1Base, out t0, out t1, out Arc arc);
            filletPlane = ok ? arc.m_plane : Plane.Unset;
            return ok;
        }

        /// <summary>The fillet arc between the two curves, from curve0 to curve1; Arc.Unset when there is none.</summary>
        public static Arc CreateFillet(Curve curve0, Curve curve1, double radius, double t0Base, double t1Base)
            => Fillet(curve0, curve1, radius, t0Base, t1Base, out _, out _, out Arc arc) ? arc : Arc.Unset;

        static bool Fillet(Curve c0, Curve c1, double radius, double t0Base, double t1Base, out double t0, out double t1, out Arc arc)
        {
            t0 = t0Base;
            t1 = t1Base;
            arc = Arc.Unset;
            if (c0 == null || c1 == null || !(radius > 0) || c0.Segments.Count == 0 || c1.Segments.Count == 0)
                return false;
            var b0 = c0.PointAt(t0Base);
            var b1 = c1.PointAt(t1Base);
            bool b0AtStart = c0.Domain.NormalizedParameterAt(t0Base) <= 0.5;
            bool b1AtStart = c1.Domain.NormalizedParameterAt(t1Base) <= 0.5;
            double tol = RhinoMath.SqrtEpsilon * Math.Max(1.0, radius);
            Point3d f0 = Point3d.Unset, f1 = Point3d.Unset, center = Point3d.Unset;
            Vector3d k0 = Vector3d.Unset;
            for (int iter = 0; iter < 64; iter++)
            {
                var p0 = c0.PointAt(t0);
                var p1 = c1.PointAt(t1);
                var tan0 = c0.TangentAt(t0);
                var tan1 = c1.TangentAt(t1);
                if (!Intersection.LineLine(new Line(p0, p0 + tan0), new Line(p1, p1 + tan1), out double a, out double b))
                    return false;
                var x = new Line(p0 + a * tan0, p1 + b * tan1).PointAt(0.5);
                k0 = KeptDirection(tan0, b0 - x, b0AtStart, tol);
                var k1 = KeptDirection(tan1, b1 - x, b1AtStart, tol);
                double theta = Vector3d.VectorAngle(k0, k1);
                if (theta == RhinoMath.UnsetValue || theta <= 1e-9 || theta >= Math.PI - 1e-9)
                    return false;
                double along = radius / Math.Tan(0.5 * theta);
                f0 = x + along * k0;
                f1 = x + along * k1;
                var bis = k0 + k1;
                bis.Unitize();
                center = x + (radius / Math.Sin(0.5 * theta)) * bis;
                c0.ClosestPoint(f0, out double n0);
                c1.ClosestPoint(f1, out double n1);
                bool still = Math.Abs(n0 - t0) <= 1e-12 * Math.Max(1, Math.Abs(t0)) && Math.Abs(n1 - t1) <= 1e-12 * Math.Max(1, Math.Abs(t1));
                t0 = n0;
                t1 = n1;
                if (still)
                    break;
            }
            if (c0.PointAt(t0).DistanceTo(f0) > tol || c1.PointAt(t1).DistanceTo(f1) > tol)
                return false;
            arc = new Arc(f0, -k0, f1);
            return arc.IsValid;
        }

        /// <summary>The tangent direction (±tangent) that points from the corner into the kept part of a curve.</summary>
        static Vector3d KeptDirection(Vector3d tangent, Vector3d towardBase, bool baseNearStart, double tol)
        {
            if (towardBase.Length > tol)
                return towardBase * tangent >= 0 ? tangent : -tangent;
            return baseNearStart ? tangent : -tangent;
        }
    }
}
