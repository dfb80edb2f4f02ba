// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public abstract partial class Curve
    {
        /// <summary>The point at arc length length from the start.</summary>
        public Point3d PointAtLength(double length) => PointAt(ParameterAtLength(length));
    }

    /// <summary>A straight curve; its domain is 0 to its length.</summary>
    [Serializable]
    public class LineCurve : Curve
    {
        internal Line m_line;
        internal Interval m_domain;

        public LineCurve(Line line)
        {
            m_line = line;
            double len = line.Length;
            m_domain = new Interval(0, len > 0 ? len : 1);
        }

        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to))
        {
        }

        internal LineCurve(Line line, double t0, double t1)
        {
            m_line = line;
            m_domain = new Interval(t0, t1);
        }

        public override Interval Domain
        {
            get => m_domain;
            set
            {
                m_domain = value;
                Changed();
            }
        }

        internal override void CollectSegments(List<CurveSegment> list) => list.Add(CurveSegment.FromLine(m_line, m_domain.m_t0, m_domain.m_t1));

        internal override Curve TrimCore(double t0, double t1)
        {
            var s = Segments[0].Sub(t0, t1);
            return new LineCurve(s.Line, t0, t1);
        }

        public override bool Reverse()
        {
            m_line = new Line(m_line.m_to, m_line.m_from);
            m_domain = new Interval(-m_domain.m_t1, -m_domain.m_t0);
            Changed();
            return true;
        }

        internal override bool TransformCore(Transform xform) => m_line.Transform(xform);

        internal override bool MoveEnd(Point3d point)
        {
            m_line.m_to = point;
            Changed();
            return true;
        }

        internal override bool SetSegments(List<CurveSegment> segs)
        {
            if (segs.Count != 1 || segs[0].IsArc)
                return false;
            m_line = segs[0].Line;
            m_domain = new Interval(segs[0].T0, segs[0].T1);
            Changed();
            return true;
        }
    }

    /// <summary>A curve through a list of points; vertex i sits at parameter Parameter(i) (i by default).</summary>
    [Serializable]
    public class PolylineCurve : Curve
    {
        internal List<Point3d> m_points;
        internal List<double> m_t;

        public PolylineCurve(IEnumerable<Point3d> points)
        {
            m_points = points.ToList();
            m_t = Enumerable.Range(0, m_points.Count).Select(i => (double)i).ToList();
        }

        internal PolylineCurve(List<Point3d> points, List<double> parameters)
        {
            m_points = points;
            m_t = parameters;
        }

        public int PointCount => m_points.Count;

        public Point3d Point(int index) => m_points[index];

        public double Parameter(int index) => m_t[index];

        public Polyline ToPolyline() => new Polyline(m_points);

        public override Interval Domain
        {
            get => m_t.Count == 0 ? new Interval(0, 0) : new Interval(m_t[0], m_t[m_t.Count - 1]);
            set
            {
                var old = Domain;
                for (int i = 0; i < m_t.Count; i++)
                    m_t[i] = value.ParameterAt(old.NormalizedParameterAt(m_t[i]));
                Changed();
            }
        }

        internal override void CollectSegments(List<CurveSegment> list)
        {
            for (int i = 0; i + 1 < m_points.Count; i++)
                list.Add(CurveSegment.FromLine(new Line(m_points[i], m_points[i + 1]), m_t[i], m_t[i + 1]));
        }

        internal override Curve TrimCore(double t0, double t1)
        {
            var pts = new List<Point3d> { PointAt(t0) };
            var ts = new List<double> { t0 };
            for (int i = 0; i < m_points.Count; i++)
                if (m_t[i] > t0 && m_t[i] < t1)
                {
                    pts.Add(m_points[i]);
                    ts.Add(m_t[i]);
                }
            pts.Add(PointAt(t1));
            ts.Add(t1);
            return new PolylineCurve(pts, ts);
        }

        public override bool Reverse()
        {
            m_points.Reverse();
            m_t = m_t.Select(t => -t).Reverse().ToList();
            Changed();
            return true;
        }

        internal override bool TransformCore(Transform xform)
        {
            for (int i = 0; i < m_points.Count; i++)
                m_points[i] = xform * m_points[i];
            return true;
        }

        internal override bool MoveEnd(Point3d point)
        {
            if (m_points.Count < 2)
                return false;
            m_points[m_points.Count - 1] = point;
            Changed();
            return true;
        }

        internal override bool SetSegments(List<CurveSegment> segs)
        {
            if (segs.Count == 0 || segs.Any(s => s.IsArc))
                return false;
            m_points = segs.Select(s => s.Line.m_from).ToList();
            m_points.Add(segs[segs.Count - 1].Line.m_to);
            m_t = segs.Select(s => s.T0).ToList();
            m_t.Add(segs[segs.Count - 1].T1);
            Changed();
            return true;
        }

        internal override void CopyFrom(GeometryBase source)
        {
            m_points = new List<Point3d>(m_points);
            m_t = new List<double>(m_t);
        }
    }

    /// <summary>A circular arc (or circle) curve; its domain is the arc's angle interval.</summary>
    [Serializable]
    public class ArcCurve : Curve
    {
        internal Arc m_arc;
        internal Interval m_domain;

        public ArcCurve(Arc arc)
        {
            m_arc = arc;
            m_domain = arc.m_angle;
        }

        internal ArcCurve(Arc arc, double t0, double t1)
        {
            m_arc = arc;
            m_domain = new Interval(t0, t1);
        }

        public Arc Arc => m_arc;

        public double Radius => m_arc.m_radius;

        public override int Degree => 2;

        public override bool IsClosed => m_arc.IsCircle;

        public override Interval Domain
        {
            get => m_domain;
            set
            {
                m_domain = value;
                Changed();
            }
        }

        internal override void CollectSegments(List<CurveSegment> list) => list.Add(CurveSegment.FromArc(m_arc, m_domain.m_t0, m_domain.m_t1));

        internal override Curve TrimCore(double t0, double t1)
        {
            var s = Segments[0].Sub(t0, t1);
            return new ArcCurve(s.Arc, t0, t1);
        }

        public override bool Reverse()
        {
            m_arc.Reverse();
            m_domain = new Interval(-m_domain.m_t1, -m_domain.m_t0);
            Changed();
            return true;
        }

        internal override bool TransformCore(Transform xform) => m_arc.Transform(xform);

        internal override bool SetSegments(List<CurveSegment> segs)
        {
            if (segs.Count == 0 || segs.Any(s => !s.IsArc))
                return false;
            var arc = segs[0].Arc;
            double angle = segs.Sum(s => s.Arc.Angle);
            arc.m_angle = new Interval(arc.m_angle.m_t0, arc.m_angle.m_t0 + angle);
            m_arc = arc;
            m_domain = new Interval(segs[0].T0, segs[segs.Count - 1].T1);
            Changed();
            return true;
        }
    }

    /// <summary>
    /// A chain of curves. Segment i covers the polycurve parameters m_t[i] to m_t[i+1], mapped linearly onto the
    /// segment's own domain.
    /// </summary>
    [Serializable]
    public class PolyCurve : Curve
    {
        internal List<Curve> m_curves = new List<Curve>();
        internal List<double> m_t = new List<double>();

        public PolyCurve()
        {
        }

        public int SegmentCount => m_curves.Count;

        public Curve SegmentCurve(int index) => index >= 0 && index < m_curves.Count ? m_curves[index] : null;

        public override int Degree => m_curves.Count == 0 ? 1 : m_curves.Max(c => c.Degree);

        internal override int CacheKey
        {
            get
            {
                int key = m_version;
                foreach (var c in m_curves)
                    key = unchecked(key + c.CacheKey);
                return key;
            }
        }

        /// <summary>Adds a copy of curve at the end; the domain grows by the segment's domain length.</summary>
        public bool AppendSegment(Curve curve)
        {
            if (curve == null || curve.Segments.Count == 0)
                return false;
            var copy = curve.DuplicateCurve();
            var d = copy.Domain;
            if (m_curves.Count == 0)
            {
                m_t.Clear();
                m_t.Add(d.m_t0);
            }
            m_t.Add(m_t[m_t.Count - 1] + d.Length);
            m_curves.Add(copy);
            Changed();
            return true;
        }

        internal void AppendSegment(Curve curve, double t0, double t1)
        {
            if (m_curves.Count == 0)
            {
                m_t.Clear();
                m_t.Add(t0);
            }
            m_t.Add(t1);
            m_curves.Add(curve);
            Changed();
        }

        /// <summary>Adds a copy of curve at the end; a polycurve's segments are added one by one (no nesting).</summary>
        internal void AppendFlat(Curve curve)
        {
            if (!(curve is PolyCurve poly))
            {
                AppendSegment(curve);
                return;
            }
            for (int i = 0; i < poly.m_curves.Count; i++)
            {
                if (poly.m_curves[i] is PolyCurve)
                {
                    AppendFlat(poly.m_curves[i]);
                    continue;
                }
                double t0 = m_curves.Count == 0 ? poly.m_t[i] : m_t[m_t.Count - 1];
                AppendSegment(poly.m_curves[i].DuplicateCurve(), t0, t0 + poly.m_t[i + 1] - poly.m_t[i]);
            }
        }

        /// <summary>Adds a line starting at the current end (fails on a closed polycurve).</summary>
        public bool Append(Line line)
        {
            if (IsClosed)
                return false;
            if (m_curves.Count > 0)
                line.m_from = PointAtEnd;
            return AppendSegment(new LineCurve(line));
        }

        /// <summary>Adds an arc at the end (fails on a closed polycurve).</summary>
        public bool Append(Arc arc)
        {
            if (IsClosed || !arc.IsValid)
                return false;
            // Unlike RhinoCommon, which moves the arc's start onto the polycurve's end, this stub
            // appends the arc where it stands. It also appends a closed arc to a non-empty
            // polycurve, which RhinoCommon's Append(Arc) refuses. Only a closed polycurve or an
            // invalid arc gives false here.
            return AppendSegment(new ArcCurve(arc));
        }

        public PolyCurve DuplicatePolyCurve() => (PolyCurve)Duplicate();

        public override Interval Domain
        {
            get => m_t.Count == 0 ? new Interval(0, 0) : new Interval(m_t[0], m_t[m_t.Count - 1]);
            set
            {
                var old = Domain;
                for (int i = 0; i < m_t.Count; i++)
                    m_t[i] = value.ParameterAt(old.NormalizedParameterAt(m_t[i]));
                Changed();
            }
        }

        double ToSegment(int i, double t)
        {
            var d = m_curves[i].Domain;
            double span = m_t[i + 1] - m_t[i];
            return span == 0 ? d.m_t0 : d.m_t0 + (t - m_t[i]) * d.Length / span;
        }

        internal override void CollectSegments(List<CurveSegment> list)
        {
            for (int i = 0; i < m_curves.Count; i++)
            {
                var d = m_curves[i].Domain;
                double a = m_t[i], b = m_t[i + 1];
                foreach (var s in m_curves[i].Segments)
                {
                    var mapped = s;
                    mapped.T0 = d.Length == 0 ? a : a + (s.T0 - d.m_t0) * (b - a) / d.Length;
                    mapped.T1 = d.Length == 0 ? b : a + (s.T1 - d.m_t0) * (b - a) / d.Length;
                    list.Add(mapped);
                }
            }
        }

        internal override Curve TrimCore(double t0, double t1)
        {
            var result = new PolyCurve();
            for (int i = 0; i < m_curves.Count; i++)
            {
                double a = Math.Max(t0, m_t[i]), b = Math.Min(t1, m_t[i + 1]);
                if (b <= a)
                    continue;
                Curve piece = (a == m_t[i] && b == m_t[i + 1]) ? m_curves[i].DuplicateCurve() : m_curves[i].TrimCore(ToSegment(i, a), ToSegment(i, b));
                result.AppendSegment(piece, a, b);
            }
            return result;
        }

        public override bool Reverse()
        {
            foreach (var c in m_curves)
                c.Reverse();
            m_curves.Reverse();
            m_t = m_t.Select(t => -t).Reverse().ToList();
            Changed();
            return true;
        }

        internal override bool TransformCore(Transform xform)
        {
            var copies = m_curves.Select(c => c.DuplicateCurve()).ToList();
            foreach (var c in copies)
                if (!c.Transform(xform))
                    return false;
            ReplaceCurves(copies);
            return true;
        }

        /// <summary>Swaps in new segments, keeping CacheKey growing so no stale evaluation data is used.</summary>
        void ReplaceCurves(List<Curve> curves)
        {
            int old = CacheKey;
            m_curves = curves;
            m_version = unchecked(old + 1);
        }

        internal override bool MoveEnd(Point3d point) => m_curves.Count > 0 && m_curves[m_curves.Count - 1].MoveEnd(point);

        internal override bool SetSegments(List<CurveSegment> segs)
        {
            ReplaceCurves(segs.Select(s => s.ToCurve()).ToList());
            m_t = segs.Select(s => s.T0).ToList();
            m_t.Add(segs[segs.Count - 1].T1);
            Changed();
            return true;
        }

        internal override void CopyFrom(GeometryBase source)
        {
            m_curves = m_curves.Select(c => c.DuplicateCurve()).ToList();
            m_t = new List<double>(m_t);
        }
    }
}
