// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>A straight segment from From to To; PointAt(0) is From and PointAt(1) is To.</summary>
    [Serializable]
    public struct Line
    {
        internal Point3d m_from;
        internal Point3d m_to;

        public Line(Point3d from, Point3d to)
        {
            m_from = from;
            m_to = to;
        }

        /// <summary>A line from start along direction, length long.</summary>
        public Line(Point3d start, Vector3d direction, double length)
        {
            var d = direction;
            if (!d.Unitize())
                d = new Vector3d(0, 0, 0);
            m_from = start;
            m_to = start + length * d;
        }

        public Point3d From { get => m_from; set => m_from = value; }
        public Point3d To { get => m_to; set => m_to = value; }

        public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);

        public BoundingBox BoundingBox => new BoundingBox(new[] { m_from, m_to });

        // Below: used inside the stand-in only.
        internal double Length => m_from.DistanceTo(m_to);
        internal Vector3d Direction => m_to - m_from;
        internal bool IsValid => m_from.IsValid && m_to.IsValid && m_from != m_to;

        internal Vector3d UnitTangent
        {
            get
            {
                var d = Direction;
                d.Unitize();
                return d;
            }
        }

        /// <summary>Parameter of the closest point on the infinite line.</summary>
        internal double ClosestParameter(Point3d p)
        {
            var d = Direction;
            double dd = d * d;
            if (dd <= 0)
                return 0;
            return ((p - m_from) * d) / dd;
        }

        public Point3d PointAt(double t)
        {
            // exact end points at 0 and 1
            if (t == 0)
                return m_from;
            if (t == 1)
                return m_to;
            double s = 1 - t;
            return new Point3d(s * m_from.m_x + t * m_to.m_x, s * m_from.m_y + t * m_to.m_y, s * m_from.m_z + t * m_to.m_z);
        }

        public bool Transform(Transform xform)
        {
            if (!xform.IsValidInternal)
                return false;
            m_from = xform * m_from;
            m_to = xform * m_to;
            return true;
        }

        public static bool operator ==(Line a, Line b) => a.m_from == b.m_from && a.m_to == b.m_to;
        public static bool operator !=(Line a, Line b) => !(a == b);

        public override bool Equals(object obj) => obj is Line l && this == l;
        public override int GetHashCode() => m_from.GetHashCode() ^ (m_to.GetHashCode() * 397);
    }
}
