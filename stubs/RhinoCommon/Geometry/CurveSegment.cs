// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: internal helper of the curve classes.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>
    /// One straight or circular piece of a curve together with the curve parameters T0..T1 that it covers
    /// (the parameter runs linearly along the piece). Every stand-in curve evaluates through a list of these.
    /// </summary>
    internal struct CurveSegment
    {
        internal bool IsArc;
        internal Line Line;
        /// <summary>Arc with an increasing angle interval.</summary>
        internal Arc Arc;
        internal double T0;
        internal double T1;

        internal static CurveSegment FromLine(Line line, double t0, double t1)
            => new CurveSegment { IsArc = false, Line = line, T0 = t0, T1 = t1 };

        internal static CurveSegment FromArc(Arc arc, double t0, double t1)
            => new CurveSegment { IsArc = true, Arc = arc, T0 = t0, T1 = t1 };

        internal double Normalized(double t) => T1 == T0 ? 0 : (t - T0) / (T1 - T0);

        internal double AngleAt(double t) => Arc.m_angle.ParameterAt(Normalized(t));

        internal Point3d PointAt(double t)
        {
            if (t == T0)
                return Start;
            if (t == T1)
                return End;
            return IsArc ? Arc.PointAt(AngleAt(t)) : Line.PointAt(Normalized(t));
        }

        internal Point3d Start => IsArc ? Arc.PointAt(Arc.m_angle.m_t0) : Line.m_from;
        internal Point3d End => IsArc ? Arc.PointAt(Arc.m_angle.m_t1) : Line.m_to;

        internal Vector3d TangentAt(double t) => IsArc ? Arc.TangentAt(AngleAt(t)) : Line.UnitTangent;

        internal Vector3d CurvatureAt(double t)
        {
            if (!IsArc)
                return new Vector3d(0, 0, 0);
            var p = PointAt(t);
            return (Arc.Center - p) * (1.0 / (Arc.m_radius * Arc.m_radius));
        }

        internal double Length => IsArc ? Arc.Length : Line.Length;

        /// <summary>Curve parameter of the point of this piece closest to p.</summary>
        internal double ClosestParameter(Point3d p)
        {
            double s;
            if (IsArc)
                s = Arc.m_angle.NormalizedParameterAt(Arc.ClosestParameter(p));
            else
                s = Math.Max(0, Math.Min(1, Line.ClosestParameter(p)));
            return T0 + s * (T1 - T0);
        }

        /// <summary>The part of this piece between curve parameters t0 &lt; t1.</summary>
        internal CurveSegment Sub(double t0, double t1)
        {
            if (IsArc)
            {
                var arc = Arc;
                arc.m_angle = new Interval(AngleAt(t0), AngleAt(t1));
                return FromArc(arc, t0, t1);
            }
            return FromLine(new Line(PointAt(t0), PointAt(t1)), t0, t1);
        }

        /// <summary>The same piece run backwards, covering -T1..-T0.</summary>
        internal CurveSegment Reversed()
        {
            if (IsArc)
            {
                var arc = Arc;
                arc.Reverse();
                return FromArc(arc, -T1, -T0);
            }
            return FromLine(new Line(Line.m_to, Line.m_from), -T1, -T0);
        }

        internal Curve ToCurve()
        {
            if (IsArc)
                return new ArcCurve(Arc, T0, T1);
            return new LineCurve(Line, T0, T1);
        }

        internal BoundingBox BoundingBox
        {
            get
            {
                var box = new BoundingBox(new[] { Start, End });
                if (IsArc)
                {
                    // extremes of each coordinate: angles where d/da (cos a X_i + sin a Y_i) = 0
                    var x = Arc.m_plane.m_xaxis;
                    var y = Arc.m_plane.m_yaxis;
                    for (int i = 0; i < 3; i++)
                    {
                        double a = Math.Atan2(y[i], x[i]);
                        for (int k = -2; k <= 3; k++)
                        {
                            double ak = a + k * Math.PI;
                            if (ak > Arc.m_angle.m_t0 && ak < Arc.m_angle.m_t1)
                                box.Add(Arc.PointAt(ak));
                        }
                    }
                }
                return box;
            }
        }

        internal bool SameAs(CurveSegment other)
        {
            if (IsArc != other.IsArc || T0 != other.T0 || T1 != other.T1)
                return false;
            return IsArc ? Arc == other.Arc : Line == other.Line;
        }
    }
}
