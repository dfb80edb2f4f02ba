// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>
    /// A circular arc: a plane (origin = center), a radius and an angle interval measured in the plane
    /// from its X axis toward its Y axis.
    /// </summary>
    [Serializable]
    public struct Arc
    {
        internal Plane m_plane;
        internal double m_radius;
        internal Interval m_angle;

        internal Arc(Plane plane, double radius, Interval angle)
        {
            m_plane = plane;
            m_radius = radius;
            m_angle = angle;
        }

        /// <summary>The arc of circle from its start (angle 0) through angleRadians.</summary>
        public Arc(Circle circle, double angleRadians)
        {
            m_plane = circle.m_plane;
            m_radius = circle.m_radius;
            m_angle = new Interval(0, angleRadians);
        }

        /// <summary>The arc that starts at pointA with tangent tangentA and ends at pointB.</summary>
        public Arc(Point3d pointA, Vector3d tangentA, Point3d pointB)
        {
            this = Unset;
            var t = tangentA;
            if (!t.Unitize())
                return;
            var chord = pointB - pointA;
            // direction from pointA toward the center: perpendicular to t in the plane of t and the chord
            var n = chord - (chord * t) * t;
            double nl = n.Length;
            if (nl <= RhinoMath.ZeroTolerance * Math.Max(1.0, chord.Length) || chord.Length <= RhinoMath.ZeroTolerance)
                return;
            n = n * (1.0 / nl);
            double radius = (chord * chord) / (2.0 * (chord * n));
            var center = pointA + radius * n;
            var x = pointA - center;
            x.Unitize();
            var z = Vector3d.CrossProduct(x, t);
            z.Unitize();
            var plane = new Plane(center, x, t, z);
            var e = pointB - center;
            double end = Math.Atan2(e * t, e * x);
            if (end <= 0)
                end += 2 * Math.PI;
            m_plane = plane;
            m_radius = radius;
            m_angle = new Interval(0, end);
        }

        public static Arc Unset => new Arc(Plane.Unset, RhinoMath.UnsetValue, new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue));

        public Plane Plane { get => m_plane; set => m_plane = value; }
        public double Radius { get => m_radius; set => m_radius = value; }
        public double Diameter { get => 2 * m_radius; set => m_radius = 0.5 * value; }
        public Point3d Center { get => m_plane.m_origin; set => m_plane.m_origin = value; }
        public Interval AngleDomain { get => m_angle; set => m_angle = value; }
        public double Length => Math.Abs(m_angle.Length * m_radius);
        public Point3d StartPoint => PointAt(m_angle.m_t0);
        public Point3d EndPoint => PointAt(m_angle.m_t1);

        // Below: used inside the stand-in only.
        internal double Angle => m_angle.Length;
        internal bool IsValid => m_plane.IsValid && RhinoMath.IsValidDouble(m_radius) && m_radius > RhinoMath.ZeroTolerance && RhinoMath.IsValidDouble(m_angle.m_t0) && RhinoMath.IsValidDouble(m_angle.m_t1) && m_angle.Length > RhinoMath.ZeroTolerance;
        internal bool IsCircle => Math.Abs(Math.Abs(m_angle.Length) - 2 * Math.PI) <= RhinoMath.SqrtEpsilon;

        internal Point3d PointAt(double angle)
        {
            return m_plane.m_origin + (m_radius * Math.Cos(angle)) * m_plane.m_xaxis + (m_radius * Math.Sin(angle)) * m_plane.m_yaxis;
        }

        /// <summary>Unit tangent in the direction of growing angle.</summary>
        internal Vector3d TangentAt(double angle)
        {
            var t = -Math.Sin(angle) * m_plane.m_xaxis + Math.Cos(angle) * m_plane.m_yaxis;
            t.Unitize();
            return t;
        }

        /// <summary>Angle of the point of the arc closest to p.</summary>
        public double ClosestParameter(Point3d testPoint)
        {
            var d = testPoint - m_plane.m_origin;
            double a = Math.Atan2(d * m_plane.m_yaxis, d * m_plane.m_xaxis);
            double t0 = m_angle.m_t0, t1 = m_angle.m_t1;
            // bring a into [t0, t0 + 2π)
            while (a < t0)
                a += 2 * Math.PI;
            while (a >= t0 + 2 * Math.PI)
                a -= 2 * Math.PI;
            if (a <= t1)
                return a;
            // outside the arc: the nearer end
            return PointAt(t0).DistanceTo(testPoint) <= PointAt(t1).DistanceTo(testPoint) ? t0 : t1;
        }

        /// <summary>Runs the arc the other way: same points, the angle interval negated.</summary>
        public void Reverse()
        {
            m_angle = new Interval(-m_angle.m_t1, -m_angle.m_t0);
            m_plane.m_yaxis = -m_plane.m_yaxis;
            m_plane.m_zaxis = -m_plane.m_zaxis;
        }

        /// <summary>Applies xform; fails when it does not map the arc's circle onto a circle.</summary>
        public bool Transform(Transform xform)
        {
            if (!xform.IsValidInternal)
                return false;
            var o = xform * m_plane.m_origin;
            var x = xform * (m_plane.m_origin + m_plane.m_xaxis) - o;
            var y = xform * (m_plane.m_origin + m_plane.m_yaxis) - o;
            double lx = x.Length, ly = y.Length;
            if (lx <= RhinoMath.ZeroTolerance || Math.Abs(lx - ly) > 1e-9 * lx || Math.Abs(x * y) > 1e-9 * lx * ly)
                return false;
            x = x * (1.0 / lx);
            y = y * (1.0 / ly);
            var z = Vector3d.CrossProduct(x, y);
            z.Unitize();
            m_plane = new Plane(o, x, y, z);
            m_radius *= lx;
            return true;
        }

        public bool Trim(Interval domain)
        {
            if (domain.m_t1 <= domain.m_t0 || domain.Length > 2 * Math.PI + RhinoMath.ZeroTolerance)
                return false;
            m_angle = domain;
            return true;
        }

        public static bool operator ==(Arc a, Arc b) => a.m_plane == b.m_plane && a.m_radius == b.m_radius && a.m_angle == b.m_angle;
        public static bool operator !=(Arc a, Arc b) => !(a == b);

        public override bool Equals(object obj) => obj is Arc a && this == a;
        public override int GetHashCode() => m_plane.GetHashCode() ^ (m_radius.GetHashCode() * 397) ^ m_angle.GetHashCode();
    }

    /// <summary>A circle: a plane (origin = center) and a radius.</summary>
    [Serializable]
    public struct Circle
    {
        internal Plane m_plane;
        internal double m_radius;

        public Circle(Plane plane, double radius)
        {
            m_plane = plane;
            m_radius = radius;
        }

        /// <summary>The circle through startPoint, tangent there to tangentAtP, through pointOnCircle.</summary>
        public Circle(Point3d startPoint, Vector3d tangentAtP, Point3d pointOnCircle)
        {
            var arc = new Arc(startPoint, tangentAtP, pointOnCircle);
            m_plane = arc.m_plane;
            m_radius = arc.m_radius;
        }

        public Plane Plane { get => m_plane; set => m_plane = value; }
        public double Radius { get => m_radius; set => m_radius = value; }
        public double Diameter { get => 2 * m_radius; set => m_radius = 0.5 * value; }
        public Point3d Center { get => m_plane.m_origin; set => m_plane.m_origin = value; }
        public Vector3d Normal => m_plane.m_zaxis;

        public BoundingBox BoundingBox
        {
            get
            {
                var n = m_plane.m_zaxis;
                n.Unitize();
                var e = new Vector3d(
                    m_radius * Math.Sqrt(Math.Max(0, 1 - n.m_x * n.m_x)),
                    m_radius * Math.Sqrt(Math.Max(0, 1 - n.m_y * n.m_y)),
                    m_radius * Math.Sqrt(Math.Max(0, 1 - n.m_z * n.m_z)));
                return new BoundingBox(Center - e, Center + e);
            }
        }

        public bool Translate(Vector3d delta)
        {
            m_plane.m_origin += delta;
            return true;
        }

        internal Point3d PointAt(double angle) => new Arc(this, 2 * Math.PI).PointAt(angle);
    }

    /// <summary>A sphere: center and radius.</summary>
    [Serializable]
    public struct Sphere
    {
        internal Point3d m_center;
        internal double m_radius;

        public Sphere(Point3d center, double radius)
        {
            m_center = center;
            m_radius = radius;
        }

        public BoundingBox BoundingBox
        {
            get
            {
                var e = new Vector3d(m_radius, m_radius, m_radius);
                return new BoundingBox(m_center - e, m_center + e);
            }
        }

        public Point3d Center { get => m_center; set => m_center = value; }
        public double Radius { get => m_radius; set => m_radius = value; }
    }

    /// <summary>A right circular cylinder: its base circle and height along the circle's normal.</summary>
    [Serializable]
    public struct Cylinder
    {
        internal Circle m_base;
        internal double m_height;

        public Cylinder(Circle baseCircle, double height)
        {
            m_base = baseCircle;
            m_height = height;
        }
    }

    /// <summary>An ellipse: a plane (origin = center) and its two radii along the plane's X and Y axes.</summary>
    [Serializable]
    public struct Ellipse
    {
        internal Plane m_plane;
        internal double m_radius1;
        internal double m_radius2;

        internal Ellipse(Plane plane, double radius1, double radius2)
        {
            m_plane = plane;
            m_radius1 = radius1;
            m_radius2 = radius2;
        }
    }
}
