// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>A world-axis aligned box from Min to Max. It is valid when Min &lt;= Max in every coordinate.</summary>
    [Serializable]
    public struct BoundingBox
    {
        internal Point3d m_min;
        internal Point3d m_max;

        internal BoundingBox(Point3d min, Point3d max)
        {
            m_min = min;
            m_max = max;
        }

        public BoundingBox(IEnumerable<Point3d> points)
        {
            this = Empty;
            if (points == null)
                return;
            foreach (var p in points)
                Add(p);
        }

        public Point3d Min { get => m_min; set => m_min = value; }
        public Point3d Max { get => m_max; set => m_max = value; }

        public Point3d Center => new Point3d(0.5 * (m_min.m_x + m_max.m_x), 0.5 * (m_min.m_y + m_max.m_y), 0.5 * (m_min.m_z + m_max.m_z));

        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));

        internal bool IsValid
            => m_min.IsValid && m_max.IsValid && m_min.m_x <= m_max.m_x && m_min.m_y <= m_max.m_y && m_min.m_z <= m_max.m_z;

        internal Vector3d Diagonal => m_max - m_min;

        /// <summary>Grows the box to hold p (an invalid box becomes the point).</summary>
        internal void Add(Point3d p)
        {
            if (!p.IsValid)
                return;
            if (!IsValid)
            {
                m_min = p;
                m_max = p;
                return;
            }
            m_min = new Point3d(Math.Min(m_min.m_x, p.m_x), Math.Min(m_min.m_y, p.m_y), Math.Min(m_min.m_z, p.m_z));
            m_max = new Point3d(Math.Max(m_max.m_x, p.m_x), Math.Max(m_max.m_y, p.m_y), Math.Max(m_max.m_z, p.m_z));
        }

        /// <summary>Corners: the four at Min.Z counter-clockwise from Min, then the four at Max.Z.</summary>
        public Point3d[] GetCorners()
        {
            if (!IsValid)
                return null;
            return new[]
            {
                new Point3d(m_min.m_x, m_min.m_y, m_min.m_z),
                new Point3d(m_max.m_x, m_min.m_y, m_min.m_z),
                new Point3d(m_max.m_x, m_max.m_y, m_min.m_z),
                new Point3d(m_min.m_x, m_max.m_y, m_min.m_z),
                new Point3d(m_min.m_x, m_min.m_y, m_max.m_z),
                new Point3d(m_max.m_x, m_min.m_y, m_max.m_z),
                new Point3d(m_max.m_x, m_max.m_y, m_max.m_z),
                new Point3d(m_min.m_x, m_max.m_y, m_max.m_z),
            };
        }

        /// <summary>Moves every side out by amount.</summary>
        public void Inflate(double amount)
        {
            if (!IsValid)
                return;
            var v = new Vector3d(amount, amount, amount);
            m_min -= v;
            m_max += v;
        }

        /// <summary>
        /// 0 = a box, 1 = flat in one direction (a rectangle), 2 = flat in two (a line), 3 = a point, 4 = invalid.
        /// A negative tolerance uses one scaled to the box.
        /// </summary>
        public int IsDegenerate(double tolerance)
        {
            if (!IsValid)
                return 4;
            var d = Diagonal;
            if (tolerance < 0)
                tolerance = Math.Max(Math.Max(d.m_x, d.m_y), d.m_z) * RhinoMath.SqrtEpsilon;
            int flat = 0;
            for (int i = 0; i < 3; i++)
                if (d[i] <= tolerance)
                    flat++;
            return flat;
        }

        /// <summary>Replaces the box by the box of its transformed corners.</summary>
        public bool Transform(Transform xform)
        {
            if (!IsValid || !xform.IsValidInternal)
                return false;
            var corners = GetCorners();
            var box = Empty;
            foreach (var c in corners)
                box.Add(xform * c);
            this = box;
            return IsValid;
        }

        /// <summary>Grows this box to hold other; an invalid box is ignored.</summary>
        public void Union(BoundingBox other)
        {
            if (!other.IsValid)
                return;
            if (!IsValid)
            {
                this = other;
                return;
            }
            Add(other.m_min);
            Add(other.m_max);
        }

        internal bool Overlaps(BoundingBox other, double gap)
        {
            if (!IsValid || !other.IsValid)
                return false;
            for (int i = 0; i < 3; i++)
                if (m_max[i] + gap < other.m_min[i] || other.m_max[i] + gap < m_min[i])
                    return false;
            return true;
        }
    }
}
