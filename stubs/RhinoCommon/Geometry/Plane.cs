// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>An origin and three orthonormal axes.</summary>
    [Serializable]
    public struct Plane
    {
        internal Point3d m_origin;
        internal Vector3d m_xaxis;
        internal Vector3d m_yaxis;
        internal Vector3d m_zaxis;

        /// <summary>Plane through origin with the given normal; the X axis is chosen perpendicular to it.</summary>
        public Plane(Point3d origin, Vector3d normal)
        {
            m_origin = origin;
            m_zaxis = normal;
            m_zaxis.Unitize();
            m_xaxis = m_zaxis.Perpendicular();
            m_yaxis = Vector3d.CrossProduct(m_zaxis, m_xaxis);
            m_yaxis.Unitize();
        }

        /// <summary>Plane through origin spanned by xDirection and yDirection (y is made perpendicular to x).</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            m_origin = origin;
            m_xaxis = xDirection;
            m_xaxis.Unitize();
            m_zaxis = Vector3d.CrossProduct(m_xaxis, yDirection);
            m_zaxis.Unitize();
            m_yaxis = Vector3d.CrossProduct(m_zaxis, m_xaxis);
            m_yaxis.Unitize();
        }

        internal Plane(Point3d origin, Vector3d xaxis, Vector3d yaxis, Vector3d zaxis)
        {
            m_origin = origin;
            m_xaxis = xaxis;
            m_yaxis = yaxis;
            m_zaxis = zaxis;
        }

        public Point3d Origin { get => m_origin; set => m_origin = value; }
        public Vector3d XAxis { get => m_xaxis; set => m_xaxis = value; }
        public Vector3d YAxis { get => m_yaxis; set => m_yaxis = value; }
        public Vector3d ZAxis { get => m_zaxis; set => m_zaxis = value; }
        public Vector3d Normal => m_zaxis;

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
        public static Plane Unset => new Plane(Point3d.Unset, Vector3d.Unset, Vector3d.Unset, Vector3d.Unset);

        /// <summary>
        /// This stub checks only that the origin and Z axis hold valid numbers and that the Z and X
        /// axes are longer than one half, leaving the Y axis and orthogonality unchecked;
        /// RhinoCommon's public Plane.IsValid requires an orthonormal frame.
        /// </summary>
        internal bool IsValid => m_origin.IsValid && m_zaxis.IsValid && m_zaxis.Length > 0.5 && m_xaxis.Length > 0.5;

        // Below: used inside the stand-in only.
        internal Point3d PointAt(double u, double v) => m_origin + u * m_xaxis + v * m_yaxis;
        internal Point3d PointAt(double u, double v, double w) => m_origin + u * m_xaxis + v * m_yaxis + w * m_zaxis;
        internal double DistanceTo(Point3d p) => (p - m_origin) * m_zaxis;
        internal Point3d ClosestPoint(Point3d p) => p - DistanceTo(p) * m_zaxis;

        internal void ClosestParameter(Point3d p, out double u, out double v)
        {
            var d = p - m_origin;
            u = d * m_xaxis;
            v = d * m_yaxis;
        }

        /// <summary>Coordinates of p in this plane's frame.</summary>
        internal Point3d ToLocal(Point3d p)
        {
            var d = p - m_origin;
            return new Point3d(d * m_xaxis, d * m_yaxis, d * m_zaxis);
        }

        /// <summary>
        /// Internal in this stub, while RhinoCommon's Plane.Transform is public.
        /// </summary>
        internal bool Transform(Transform xform)
        {
            var o = xform * m_origin;
            var x = xform * (m_origin + m_xaxis) - o;
            var y = xform * (m_origin + m_yaxis) - o;
            if (!x.Unitize() || !y.Unitize())
                return false;
            var z = Vector3d.CrossProduct(x, y);
            if (!z.Unitize())
                return false;
            y = Vector3d.CrossProduct(z, x);
            y.Unitize();
            this = new Plane(o, x, y, z);
            return true;
        }

        public static bool operator ==(Plane a, Plane b)
            => a.m_origin == b.m_origin && a.m_xaxis == b.m_xaxis && a.m_yaxis == b.m_yaxis && a.m_zaxis == b.m_zaxis;
        public static bool operator !=(Plane a, Plane b) => !(a == b);

        public override bool Equals(object obj) => obj is Plane p && this == p;
        public override int GetHashCode() => m_origin.GetHashCode() ^ (m_zaxis.GetHashCode() * 397);
    }
}
