// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>
    /// Base of the curves. The stand-in's curves are made of straight and circular pieces (LineCurve,
    /// PolylineCurve, ArcCurve and PolyCurve of those); every evaluation runs over those pieces.
    /// </summary>
    [Serializable]
    public abstract partial class Curve : GeometryBase
    {
        [NonSerialized]
        List<CurveSegment> m_segments;
        [NonSerialized]
        int m_segmentsKey;

        /// <summary>Adds this curve's pieces, in order, in this curve's parameters.</summary>
        internal abstract void CollectSegments(List<CurveSegment> list);

        /// <summary>Changes whenever the curve (or a part of it) changes.</summary>
        internal virtual int CacheKey => m_version;

        internal List<CurveSegment> Segments
        {
            get
            {
                int key = CacheKey;
                if (m_segments == null || m_segmentsKey != key)
                {
                    var list = new List<CurveSegment>();
                    CollectSegments(list);
                    m_segments = list;
                    m_segmentsKey = key;
                }
                return m_segments;
            }
        }

        public abstract Interval Domain { get; set; }

        public virtual int Degree => 1;

        public override bool IsValid => Segments.Count > 0;

        public virtual bool IsClosed
        {
            get
            {
                var segs = Segments;
                if (segs.Count == 0 || (segs.Count == 1 && !segs[0].IsArc))
                    return false;
                if (segs.Count == 2 && !segs[0].IsArc && !segs[1].IsArc)
                    return false;
                return segs[0].Start.DistanceTo(segs[segs.Count - 1].End) <= RhinoMath.JoinTolerance;
            }
        }

        public Point3d PointAtStart => PointAt(Domain.m_t0);
        public Point3d PointAtEnd => PointAt(Domain.m_t1);
        public Vector3d TangentAtStart => TangentAt(Domain.m_t0);
        public Vector3d TangentAtEnd => TangentAt(Domain.m_t1);

        /// <summary>
        /// Index of the piece that holds t; where two pieces meet, the later one (the first or last piece for t
        /// outside the domain).
        /// </summary>
        internal int SegmentIndexAt(double t)
        {
            var segs = Segments;
            int lo = 0, hi = segs.Count - 1;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (t < segs[mid].T1)
                    hi = mid;
                else
                    lo = mid + 1;
            }
            return lo;
        }

        public Point3d PointAt(double t)
        {
            var segs = Segments;
            if (segs.Count == 0)
                return Point3d.Unset;
            return segs[SegmentIndexAt(t)].PointAt(t);
        }

        /// <summary>Unit tangent at t (at a kink, the tangent of the piece after it).</summary>
        public Vector3d TangentAt(double t)
        {
            var segs = Segments;
            if (segs.Count == 0)
                return Vector3d.Unset;
            return segs[SegmentIndexAt(t)].TangentAt(t);
        }

        public Vector3d CurvatureAt(double t)
        {
            var segs = Segments;
            if (segs.Count == 0)
                return Vector3d.Unset;
            return segs[SegmentIndexAt(t)].CurvatureAt(t);
        }

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = RhinoMath.UnsetValue;
            double best = double.MaxValue;
            foreach (var s in Segments)
            {
                double ts = s.ClosestParameter(testPoint);
                double d = s.PointAt(ts).DistanceTo(testPoint);
                if (d < best)
                {
                    best = d;
                    t = ts;
                }
            }
            return best < double.MaxValue;
        }

        /// <summary>The closest pair of points between this curve and otherCurve.</summary>
        public bool ClosestPoints(Curve otherCurve, out Point3d pointOnThisCurve, out Point3d pointOnOtherCurve)
        {
            pointOnThisCurve = Point3d.Unset;
            pointOnOtherCurve = Point3d.Unset;
            if (otherCurve == null || Segments.Count == 0 || otherCurve.Segments.Count == 0)
                return false;
            double best = double.MaxValue;
            foreach (var a in Segments)
                foreach (var b in otherCurve.Segments)
                {
                    Intersect.Intersection.ClosestPoints(a, b, out double ta, out double tb);
                    var pa = a.PointAt(ta);
                    var pb = b.PointAt(tb);
                    double d = pa.DistanceTo(pb);
                    if (d < best)
                    {
                        best = d;
                        pointOnThisCurve = pa;
                        pointOnOtherCurve = pb;
                    }
                }
            return true;
        }

        public double GetLength()
        {
            double len = 0;
            foreach (var s in Segments)
                len += s.Length;
            return len;
        }

        /// <summary>Length of the part of the curve between the interval's parameters.</summary>
        public double GetLength(Interval subdomain)
        {
            double a = subdomain.Min, b = subdomain.Max;
            double len = 0;
            foreach (var s in Segments)
            {
                double lo = Math.Max(a, s.T0), hi = Math.Min(b, s.T1);
                if (hi > lo && s.T1 > s.T0)
                    len += s.Length * (hi - lo) / (s.T1 - s.T0);
            }
            return len;
        }

        /// <summary>Parameter at arc length segmentLength from the start of the curve.</summary>
        public bool LengthParameter(double segmentLength, out double t)
        {
            t = RhinoMath.UnsetValue;
            var segs = Segments;
            if (segs.Count == 0)
                return false;
            double total = GetLength();
            double tol = RhinoMath.SqrtEpsilon * Math.Max(1.0, total);
            if (segmentLength < -tol || segmentLength > total + tol)
                return false;
            t = ParameterAtLength(Math.Max(0, Math.Min(total, segmentLength)));
            return true;
        }

        /// <summary>Parameter at the fraction s (0 to 1) of the curve's length.</summary>
        public bool NormalizedLengthParameter(double s, out double t)
        {
            t = RhinoMath.UnsetValue;
            if (s < -RhinoMath.SqrtEpsilon || s > 1 + RhinoMath.SqrtEpsilon || Segments.Count == 0)
                return false;
            s = Math.Max(0, Math.Min(1, s));
            t = ParameterAtLength(s * GetLength());
            return true;
        }

        internal double ParameterAtLength(double length)
        {
            var segs = Segments;
            if (length <= 0)
                return segs[0].T0;
            double run = 0;
            foreach (var s in segs)
            {
                double l = s.Length;
                if (run + l >= length && l > 0)
                    return s.T0 + (s.T1 - s.T0) * ((length - run) / l);
                run += l;
            }
            return segs[segs.Count - 1].T1;
        }

        /// <summary>
        /// Parameters every segmentLength along the curve (the start too when includeEnds); the end is
        /// included only when it falls on a multiple. Null when the curve is shorter than segmentLength.
        /// </summary>
        public double[] DivideByLength(double segmentLength, bool includeEnds)
        {
            double total = GetLength();
            if (segmentLength <= 0 || total <= 0 || segmentLength > total + RhinoMath.SqrtEpsilon * total)
                return null;
            var list = new List<double>();
            if (includeEnds)
                list.Add(Domain.m_t0);
            double tol = RhinoMath.SqrtEpsilon * total;
            for (int k = 1; ; k++)
            {
                double l = k * segmentLength;
                if (l > total - tol)
                {
                    if (includeEnds && Math.Abs(l - total) <= tol && !IsClosed)
                        list.Add(Domain.m_t1);
                    break;
                }
                list.Add(ParameterAtLength(l));
            }
            return list.ToArray();
        }

        /// <summary>Parameters that cut the curve into segmentCount pieces of equal length.</summary>
        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            double total = GetLength();
            if (segmentCount < 1 || total <= 0)
                return null;
            var list = new List<double>();
            bool closed = IsClosed;
            int first = includeEnds ? 0 : 1;
            int last = (includeEnds && !closed) ? segmentCount : segmentCount - 1;
            for (int k = first; k <= last; k++)
            {
                if (k == 0)
                    list.Add(Domain.m_t0);
                else if (k == segmentCount)
                    list.Add(Domain.m_t1);
                else
                    list.Add(ParameterAtLength(total * k / segmentCount));
            }
            return list.ToArray();
        }

        /// <summary>A copy of the part of the curve in the given (type-preserving) parameter range t0 &lt; t1.</summary>
        internal abstract Curve TrimCore(double t0, double t1);

        /// <summary>
        /// The part of the curve inside domain; for a closed curve a decreasing domain gives the part that
        /// runs across the seam.
        /// </summary>
        public Curve Trim(Interval domain)
        {
            var d = Domain;
            double t0 = domain.m_t0, t1 = domain.m_t1;
            if (t0 < t1)
            {
                t0 = Math.Max(t0, d.m_t0);
                t1 = Math.Min(t1, d.m_t1);
                if (t1 - t0 <= RhinoMath.ZeroTolerance * Math.Max(1, Math.Abs(d.Length)))
                    return null;
                if (t0 == d.m_t0 && t1 == d.m_t1)
                    return DuplicateCurve();
                return TrimCore(t0, t1);
            }
            if (t0 > t1 && IsClosed)
            {
                var poly = new PolyCurve();
                if (t0 < d.m_t1)
                    poly.AppendFlat(TrimCore(t0, d.m_t1));
                if (t1 > d.m_t0)
                    poly.AppendFlat(TrimCore(d.m_t0, t1));
                return poly.SegmentCount > 0 ? poly : null;
            }
            return null;
        }

        public Curve[] Split(double t) => Split(new[] { t });

        /// <summary>
        /// Cuts the curve at the parameters inside its domain; the pieces keep their parameters. With no parameter
        /// inside, the one piece is the whole curve.
        /// </summary>
        public Curve[] Split(IEnumerable<double> t)
        {
            var d = Domain;
            double tol = RhinoMath.SqrtEpsilon * Math.Max(1.0, Math.Abs(d.Length));
            var cuts = new List<double> { d.m_t0 };
            foreach (var ti in t.OrderBy(x => x))
                if (ti > d.m_t0 + tol && ti < d.m_t1 - tol && ti > cuts[cuts.Count - 1] + tol)
                    cuts.Add(ti);
            if (cuts.Count == 1)
                return new[] { DuplicateCurve() };
            cuts.Add(d.m_t1);
            var result = new List<Curve>();
            for (int i = 0; i + 1 < cuts.Count; i++)
                result.Add(TrimCore(cuts[i], cuts[i + 1]));
            return result.ToArray();
        }

        public abstract bool Reverse();

        public Curve DuplicateCurve() => (Curve)Duplicate();

        /// <summary>Closes an open curve by moving its end point onto its start when the gap is within tolerance.</summary>
        public bool MakeClosed(double tolerance)
        {
            if (IsClosed)
                return true;
            var segs = Segments;
            if (segs.Count < 2 && !(segs.Count == 1 && segs[0].IsArc))
                return false;
            double gap = PointAtStart.DistanceTo(PointAtEnd);
            if (tolerance > 0 && gap > tolerance)
                return false;
            return MoveEnd(PointAtStart);
        }

        /// <summary>Moves the curve's end point (straight pieces only).</summary>
        internal virtual bool MoveEnd(Point3d point) => false;

        /// <summary>Makes a closed curve start at t; the domain then runs from t.</summary>
        public bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed)
                return false;
            var d = Domain;
            if (t <= d.m_t0 || t >= d.m_t1)
                return t == d.m_t0 || t == d.m_t1;
            var segs = new List<CurveSegment>();
            double shift = d.m_t1 - d.m_t0;
            foreach (var s in Segments)
            {
                if (s.T1 <= t)
                    continue;
                segs.Add(s.T0 < t ? s.Sub(t, s.T1) : s);
            }
            foreach (var s in Segments)
            {
                if (s.T0 >= t)
                    break;
                var part = s.T1 > t ? s.Sub(s.T0, t) : s;
                part.T0 += shift;
                part.T1 += shift;
                segs.Add(part);
            }
            return SetSegments(segs);
        }

        /// <summary>Replaces the curve's geometry by the given pieces (used by seam changes).</summary>
        internal abstract bool SetSegments(List<CurveSegment> segs);

        /// <summary>Direction of a closed curve seen from the tip of upDirection.</summary>
        public CurveOrientation ClosedCurveOrientation(Vector3d upDirection)
        {
            if (!IsClosed)
                return CurveOrientation.Undefined;
            var plane = new Plane(Point3d.Origin, upDirection);
            var pts = SamplePoints(16);
            double area = 0;
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                plane.ClosestParameter(pts[i], out double x0, out double y0);
                plane.ClosestParameter(pts[i + 1], out double x1, out double y1);
                area += x0 * y1 - x1 * y0;
            }
            if (area > 0)
                return CurveOrientation.CounterClockwise;
            if (area < 0)
                return CurveOrientation.Clockwise;
            return CurveOrientation.Undefined;
        }

        /// <summary>Points along the curve: piece ends, and per arc perArc points.</summary>
        internal List<Point3d> SamplePoints(int perArc)
        {
            var pts = new List<Point3d>();
            foreach (var s in Segments)
            {
                int n = s.IsArc ? Math.Max(2, (int)Math.Ceiling(perArc * Math.Abs(s.Arc.Angle) / (2 * Math.PI))) : 1;
                if (pts.Count == 0)
                    pts.Add(s.Start);
                for (int k = 1; k <= n; k++)
                    pts.Add(s.PointAt(s.T0 + (s.T1 - s.T0) * k / n));
            }
            return pts;
        }

        public bool IsPlanar(double tolerance) => TryGetPlane(out _, tolerance);

        public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);

        /// <summary>The plane of a planar curve (origin at its start); a straight curve gets a plane through it.</summary>
        public bool TryGetPlane(out Plane plane, double tolerance)
        {
            plane = Plane.Unset;
            var segs = Segments;
            if (segs.Count == 0)
                return false;
            if (segs.Count == 1 && segs[0].IsArc)
            {
                plane = segs[0].Arc.m_plane;
                plane.m_origin = PointAtStart;
                return true;
            }
            var pts = SamplePoints(8);
            var origin = pts[0];
            // normal from the sum of cross products about the start (Newell style); a straight curve has none
            var normal = new Vector3d(0, 0, 0);
            for (int i = 1; i + 1 < pts.Count; i++)
                normal += Vector3d.CrossProduct(pts[i] - origin, pts[i + 1] - origin);
            if (normal.Length <= RhinoMath.ZeroTolerance)
            {
                // a straight curve or one folded onto itself: look for any spanning direction
                Vector3d far = new Vector3d(0, 0, 0);
                foreach (var p in pts)
                    if ((p - origin).Length > far.Length)
                        far = p - origin;
                bool straight = true;
                foreach (var p in pts)
                {
                    var c = Vector3d.CrossProduct(far, p - origin);
                    if (far.Length > 0 && c.Length / far.Length > tolerance + RhinoMath.ZeroTolerance)
                    {
                        normal = c;
                        straight = false;
                        break;
                    }
                }
                if (straight)
                {
                    if (far.Length <= 0)
                        return false;
                    var perp = far.Perpendicular();
                    plane = new Plane(origin, far, perp);
                    return true;
                }
            }
            normal.Unitize();
            var candidate = new Plane(origin, normal);
            foreach (var p in pts)
                if (Math.Abs(candidate.DistanceTo(p)) > tolerance + RhinoMath.SqrtEpsilon * Math.Max(1, (p - origin).Length))
                    return false;
            foreach (var s in segs)
                if (s.IsArc && s.Arc.m_plane.m_zaxis.IsParallelTo(normal, 1e-6) == 0)
                    return false;
            plane = candidate;
            return true;
        }

        /// <summary>The arc a curve runs along: an ArcCurve, or pieces that all lie on one circle and run on.</summary>
        public bool TryGetArc(out Arc arc) => TryGetArc(out arc, RhinoMath.ZeroTolerance);

        internal bool TryGetArc(out Arc arc, double tolerance)
        {
            arc = Arc.Unset;
            var segs = Segments;
            if (segs.Count == 0 || !segs[0].IsArc)
                return false;
            var first = segs[0].Arc;
            double tol = Math.Max(tolerance, RhinoMath.SqrtEpsilon * Math.Max(1.0, first.m_radius));
            double end = first.m_angle.m_t1;
            for (int i = 1; i < segs.Count; i++)
            {
                if (!segs[i].IsArc)
                    return false;
                var a = segs[i].Arc;
                if (a.Center.DistanceTo(first.Center) > tol || Math.Abs(a.m_radius - first.m_radius) > tol
                    || a.m_plane.m_zaxis.IsParallelTo(first.m_plane.m_zaxis, 1e-6) != 1)
                    return false;
                if (segs[i].Start.DistanceTo(segs[i - 1].End) > tol)
                    return false;
                end += a.Angle;
            }
            if (end - first.m_angle.m_t0 > 2 * Math.PI + 1e-9)
                return false;
            arc = first;
            arc.m_angle = new Interval(first.m_angle.m_t0, Math.Min(end, first.m_angle.m_t0 + 2 * Math.PI));
            return true;
        }

        public bool TryGetCircle(out Circle circle)
        {
            circle = new Circle(Plane.Unset, RhinoMath.UnsetValue);
            if (!TryGetArc(out Arc arc) || !arc.IsCircle)
                return false;
            circle = new Circle(arc.m_plane, arc.m_radius);
            return true;
        }

        /// <summary>A circle is the only ellipse the stand-in's curves can hold.</summary>
        public bool TryGetEllipse(out Ellipse ellipse)
        {
            ellipse = new Ellipse(Plane.Unset, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
            if (!TryGetCircle(out Circle circle))
                return false;
            ellipse = new Ellipse(circle.m_plane, circle.m_radius, circle.m_radius);
            return true;
        }

        /// <summary>
        /// A polyline through the curve: arcs are divided so that the chord error stays within tolerance, each
        /// step turns at most angleTolerance and is at most maximumLength long (when that is positive).
        /// </summary>
        public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            var segs = Segments;
            if (segs.Count == 0)
                return null;
            var pts = new List<Point3d>();
            var ts = new List<double>();
            pts.Add(segs[0].Start);
            ts.Add(segs[0].T0);
            foreach (var s in segs)
            {
                int n = 1;
                double len = s.Length;
                if (s.IsArc)
                {
                    double angle = Math.Abs(s.Arc.Angle);
                    double r = s.Arc.m_radius;
                    if (tolerance > 0 && tolerance < r)
                        n = Math.Max(n, (int)Math.Ceiling(angle / (2 * Math.Acos(1 - tolerance / r))));
                    else if (tolerance <= 0)
                        n = Math.Max(n, (int)Math.Ceiling(angle / (Math.PI / 16)));
                    if (angleTolerance > 0)
                        n = Math.Max(n, (int)Math.Ceiling(angle / angleTolerance));
                }
                if (maximumLength > 0)
                    n = Math.Max(n, (int)Math.Ceiling(len / maximumLength));
                if (minimumLength > 0 && n > 1 && len / n < minimumLength)
                    n = Math.Max(1, (int)Math.Floor(len / minimumLength));
                for (int k = 1; k <= n; k++)
                {
                    double t = k == n ? s.T1 : s.T0 + (s.T1 - s.T0) * k / n;
                    var p = s.PointAt(t);
                    if (p.DistanceTo(pts[pts.Count - 1]) <= RhinoMath.ZeroTolerance && pts.Count > 1)
                        continue;
                    pts.Add(p);
                    ts.Add(t);
                }
            }
            if (pts.Count < 2)
                return null;
            return new PolylineCurve(pts, ts);
        }

        /// <summary>
        /// The curve rebuilt from its pieces: kinks split it into segments, runs of straight pieces along one line
        /// and of arcs on one circle are merged. One piece gives a LineCurve or ArcCurve, more a PolyCurve.
        /// </summary>
        public Curve Simplify(CurveSimplifyOptions options, double distanceTolerance, double angleToleranceRadians)
        {
            var segs = Segments;
            if (segs.Count == 0)
                return null;
            var merged = new List<CurveSegment>();
            bool merge = (options & CurveSimplifyOptions.Merge) != 0 || (options & CurveSimplifyOptions.RebuildLines) != 0 || (options & CurveSimplifyOptions.RebuildArcs) != 0;
            foreach (var s in segs)
            {
                if (s.Length <= RhinoMath.ZeroTolerance)
                    continue;
                if (merge && merged.Count > 0 && CanMerge(merged[merged.Count - 1], s, distanceTolerance, angleToleranceRadians))
                {
                    var last = merged[merged.Count - 1];
                    if (last.IsArc)
                    {
                        var arc = last.Arc;
                        arc.m_angle = new Interval(arc.m_angle.m_t0, arc.m_angle.m_t0 + arc.Angle + s.Arc.Angle);
                        merged[merged.Count - 1] = CurveSegment.FromArc(arc, last.T0, s.T1);
                    }
                    else
                    {
                        merged[merged.Count - 1] = CurveSegment.FromLine(new Line(last.Start, s.End), last.T0, s.T1);
                    }
                    continue;
                }
                merged.Add(s);
            }
            if (merged.Count == 0)
                return null;
            return FromSegments(merged);
        }

        static bool CanMerge(CurveSegment a, CurveSegment b, double distanceTolerance, double angleTolerance)
        {
            if (a.IsArc != b.IsArc)
                return false;
            if (a.End.DistanceTo(b.Start) > Math.Max(distanceTolerance, RhinoMath.ZeroTolerance))
                return false;
            double angTol = angleTolerance > 0 ? angleTolerance : RhinoMath.DefaultAngleTolerance;
            if (!a.IsArc)
            {
                if (a.Line.Direction.IsParallelTo(b.Line.Direction, angTol) != 1)
                    return false;
                // the far end of b must stay near the line of a
                var line = new Line(a.Start, b.End);
                return line.PointAt(line.ClosestParameter(a.End)).DistanceTo(a.End) <= Math.Max(distanceTolerance, RhinoMath.ZeroTolerance);
            }
            return a.Arc.Center.DistanceTo(b.Arc.Center) <= distanceTolerance
                && Math.Abs(a.Arc.m_radius - b.Arc.m_radius) <= distanceTolerance
                && a.Arc.m_plane.m_zaxis.IsParallelTo(b.Arc.m_plane.m_zaxis, angTol) == 1
                && a.Arc.Angle + b.Arc.Angle <= 2 * Math.PI + RhinoMath.ZeroTolerance;
        }

        /// <summary>A curve made of the pieces: LineCurve or ArcCurve for one, else a PolyCurve of those.</summary>
        internal static Curve FromSegments(List<CurveSegment> segs)
        {
            if (segs.Count == 1)
                return segs[0].ToCurve();
            var poly = new PolyCurve();
            foreach (var s in segs)
                poly.AppendSegment(s.ToCurve());
            return poly;
        }

        /// <summary>
        /// The next parameter after t0 and up to t1 where the tangent turns (more than a degree). With
        /// G1_locus_continuous the end of an open curve counts too, and the seam of a closed one when it kinks.
        /// </summary>
        public bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
        {
            t = RhinoMath.UnsetValue;
            var segs = Segments;
            if (segs.Count == 0 || t1 <= t0)
                return false;
            double cosTol = Math.Cos(RhinoMath.DefaultAngleTolerance);
            for (int i = 0; i + 1 < segs.Count; i++)
            {
                double tj = segs[i].T1;
                if (tj <= t0 || tj > t1)
                    continue;
                if (segs[i].TangentAt(tj) * segs[i + 1].TangentAt(segs[i + 1].T0) < cosTol)
                {
                    t = tj;
                    return true;
                }
            }
            double end = Domain.m_t1;
            if (end > t0 && end <= t1)
            {
                if (!IsClosed || TangentAtEnd * TangentAtStart < cosTol)
                {
                    t = end;
                    return true;
                }
            }
            return false;
        }

        public override bool Transform(Transform xform)
        {
            if (!xform.IsValidInternal)
                return false;
            if (!TransformCore(xform))
                return false;
            Changed();
            return true;
        }

        internal abstract bool TransformCore(Transform xform);

        internal override BoundingBox ComputeBoundingBox()
        {
            var box = BoundingBox.Empty;
            foreach (var s in Segments)
                box.Union(s.BoundingBox);
            return box;
        }

        internal override bool SameGeometry(GeometryBase other)
        {
            var a = Segments;
            var b = ((Curve)other).Segments;
            if (a.Count != b.Count || Domain != ((Curve)other).Domain)
                return false;
            for (int i = 0; i < a.Count; i++)
                if (!a[i].SameAs(b[i]))
                    return false;
            return true;
        }

        /// <summary>The curve flattened onto the plane. Arcs that do not stay arcs become polylines.</summary>
        public static Curve ProjectToPlane(Curve curve, Plane plane)
        {
            if (curve == null)
                return null;
            var xform = Geometry.Transform.PlanarProjection(plane);
            var copy = curve.DuplicateCurve();
            if (copy.Transform(xform))
                return copy;
            // some arc is tilted against the plane: its shadow is an ellipse, kept as a fine polyline
            var segs = new List<CurveSegment>();
            foreach (var s in curve.Segments)
            {
                if (!s.IsArc)
                {
                    var line = s.Line;
                    line.Transform(xform);
                    segs.Add(CurveSegment.FromLine(line, s.T0, s.T1));
                    continue;
                }
                var arc = s.Arc;
                if (arc.Transform(xform))
                {
                    segs.Add(CurveSegment.FromArc(arc, s.T0, s.T1));
                    continue;
                }
                int n = Math.Max(8, (int)Math.Ceiling(Math.Abs(s.Arc.Angle) / (Math.PI / 90)));
                for (int k = 0; k < n; k++)
                {
                    double ta = s.T0 + (s.T1 - s.T0) * k / n;
                    double tb = s.T0 + (s.T1 - s.T0) * (k + 1) / n;
                    segs.Add(CurveSegment.FromLine(new Line(xform * s.PointAt(ta), xform * s.PointAt(tb)), ta, tb));
                }
            }
            return FromSegments(segs);
        }

        /// <summary>Joins curves that meet end to end (reversing some if needed) into as few curves as possible.</summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves)
        {
            if (inputCurves == null)
                return null;
            var pool = inputCurves.Where(c => c != null && c.Segments.Count > 0).Select(c => c.DuplicateCurve()).ToList();
            var result = new List<Curve>();
            double tol = RhinoMath.JoinTolerance;
            while (pool.Count > 0)
            {
                var chain = new List<Curve> { pool[0] };
                pool.RemoveAt(0);
                bool grown = true;
                while (grown && !(chain.Count > 1 && chain[0].PointAtStart.DistanceTo(chain[chain.Count - 1].PointAtEnd) <= tol))
                {
                    grown = false;
                    var end = chain[chain.Count - 1].PointAtEnd;
                    var start = chain[0].PointAtStart;
                    for (int i = 0; i < pool.Count; i++)
                    {
                        var c = pool[i];
                        if (c.PointAtStart.DistanceTo(end) <= tol)
                            chain.Add(c);
                        else if (c.PointAtEnd.DistanceTo(end) <= tol)
                        {
                            c.Reverse();
                            chain.Add(c);
                        }
                        else if (c.PointAtEnd.DistanceTo(start) <= tol)
                            chain.Insert(0, c);
                        else if (c.PointAtStart.DistanceTo(start) <= tol)
                        {
                            c.Reverse();
                            chain.Insert(0, c);
                        }
                        else
                            continue;
                        pool.RemoveAt(i);
                        grown = true;
                        break;
                    }
                }
                if (chain.Count == 1)
                {
                    result.Add(chain[0]);
                    continue;
                }
                var poly = new PolyCurve();
                foreach (var c in chain)
                    poly.AppendFlat(c);
                result.Add(poly);
            }
            return result.ToArray();
        }
    }
}
