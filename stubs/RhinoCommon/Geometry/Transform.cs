// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>A 4x4 matrix acting on homogeneous points (row i, column j = M[i][j]).</summary>
    [Serializable]
    public struct Transform
    {
        internal double m_00;
        internal double m_01;
        internal double m_02;
        internal double m_03;
        internal double m_10;
        internal double m_11;
        internal double m_12;
        internal double m_13;
        internal double m_20;
        internal double m_21;
        internal double m_22;
        internal double m_23;
        internal double m_30;
        internal double m_31;
        internal double m_32;
        internal double m_33;

        /// <summary>
        /// This diagonal constructor is internal in this stub, while RhinoCommon makes it public.
        /// </summary>
        internal Transform(double diagonal)
        {
            this = default(Transform);
            m_00 = m_11 = m_22 = m_33 = diagonal;
        }

        public static Transform Identity => new Transform(1.0);

        public static Transform Unset
        {
            get
            {
                var t = new Transform(0.0);
                for (int i = 0; i < 4; i++)
                    for (int j = 0; j < 4; j++)
                        t[i, j] = RhinoMath.UnsetValue;
                return t;
            }
        }

        internal bool IsValidInternal
        {
            get
            {
                for (int i = 0; i < 4; i++)
                    for (int j = 0; j < 4; j++)
                        if (!RhinoMath.IsValidDouble(this[i, j]))
                            return false;
                return true;
            }
        }

        /// <summary>
        /// This indexer is internal here, while RhinoCommon's indexer is public.
        /// </summary>
        internal double this[int row, int column]
        {
            get
            {
                // Only the flat index row * 4 + column is checked, so a pair that is out of range
                // may still land on a field: (0, 5) reads m_11 and (1, -1) reads m_03. RhinoCommon
                // checks row and column each against 0 to 3 and throws IndexOutOfRangeException.
                switch (row * 4 + column)
                {
                    case 0: return m_00; case 1: return m_01; case 2: return m_02; case 3: return m_03;
                    case 4: return m_10; case 5: return m_11; case 6: return m_12; case 7: return m_13;
                    case 8: return m_20; case 9: return m_21; case 10: return m_22; case 11: return m_23;
                    case 12: return m_30; case 13: return m_31; case 14: return m_32; case 15: return m_33;
                }
                throw new IndexOutOfRangeException();
            }
            set
            {
                // The setter has the same gap: writing (0, 5) changes m_11 instead of throwing as
                // RhinoCommon does.
                switch (row * 4 + column)
                {
                    case 0: m_00 = value; break; case 1: m_01 = value; break; case 2: m_02 = value; break; case 3: m_03 = value; break;
                    case 4: m_10 = value; break; case 5: m_11 = value; break; case 6: m_12 = value; break; case 7: m_13 = value; break;
                    case 8: m_20 = value; break; case 9: m_21 = value; break; case 10: m_22 = value; break; case 11: m_23 = value; break;
                    case 12: m_30 = value; break; case 13: m_31 = value; break; case 14: m_32 = value; break; case 15: m_33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>The linear part as columns, plus a translation: p -> c0*x + c1*y + c2*z + t.</summary>
        static Transform FromColumns(Vector3d c0, Vector3d c1, Vector3d c2, Vector3d t)
        {
            var x = Identity;
            for (int i = 0; i < 3; i++)
            {
                x[i, 0] = c0[i];
                x[i, 1] = c1[i];
                x[i, 2] = c2[i];
                x[i, 3] = t[i];
            }
            return x;
        }

        public static Transform Translation(Vector3d motion)
        {
            var x = Identity;
            x.m_03 = motion.m_x;
            x.m_13 = motion.m_y;
            x.m_23 = motion.m_z;
            return x;
        }

        /// <summary>Rotation by angleRadians about rotationAxis through rotationCenter (right-hand rule).</summary>
        public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
        {
            var a = rotationAxis;
            if (!a.Unitize())
                return Unset;
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians), k = 1 - c;
            var x = Identity;
            x.m_00 = c + a.m_x * a.m_x * k;
            x.m_01 = a.m_x * a.m_y * k - a.m_z * s;
            x.m_02 = a.m_x * a.m_z * k + a.m_y * s;
            x.m_10 = a.m_y * a.m_x * k + a.m_z * s;
            x.m_11 = c + a.m_y * a.m_y * k;
            x.m_12 = a.m_y * a.m_z * k - a.m_x * s;
            x.m_20 = a.m_z * a.m_x * k - a.m_y * s;
            x.m_21 = a.m_z * a.m_y * k + a.m_x * s;
            x.m_22 = c + a.m_z * a.m_z * k;
            // Keep the center fixed: t = center - R * center
            var rc = x * new Vector3d(rotationCenter.m_x, rotationCenter.m_y, rotationCenter.m_z);
            x.m_03 = rotationCenter.m_x - rc.m_x;
            x.m_13 = rotationCenter.m_y - rc.m_y;
            x.m_23 = rotationCenter.m_z - rc.m_z;
            return x;
        }

        /// <summary>Rotation about rotationCenter that turns startDirection onto endDirection.</summary>
        public static Transform Rotation(Vector3d startDirection, Vector3d endDirection, Point3d rotationCenter)
        {
            var a = startDirection;
            var b = endDirection;
            if (!a.Unitize() || !b.Unitize())
                return Unset;
            var axis = Vector3d.CrossProduct(a, b);
            double sin = axis.Length;
            double cos = a * b;
            if (sin <= RhinoMath.ZeroTolerance)
            {
                if (cos > 0)
                    return Identity;
                axis = a.Perpendicular();
                return Rotation(Math.PI, axis, rotationCenter);
            }
            return Rotation(Math.Atan2(sin, cos), axis, rotationCenter);
        }

        /// <summary>Maps plane0 onto plane1 (origin to origin, axes to axes).</summary>
        public static Transform PlaneToPlane(Plane plane0, Plane plane1)
        {
            // world -> plane0 coordinates, then plane0 coordinates -> world through plane1
            return FromColumns(plane1.m_xaxis, plane1.m_yaxis, plane1.m_zaxis, new Vector3d(plane1.m_origin.m_x, plane1.m_origin.m_y, plane1.m_origin.m_z))
                * ToPlaneCoordinates(plane0);
        }

        /// <summary>
        /// Change of basis: a point whose coordinates are given in plane0's frame gets its coordinates in plane1's frame.
        /// </summary>
        public static Transform ChangeBasis(Plane plane0, Plane plane1)
        {
            var fromPlane0 = FromColumns(plane0.m_xaxis, plane0.m_yaxis, plane0.m_zaxis, new Vector3d(plane0.m_origin.m_x, plane0.m_origin.m_y, plane0.m_origin.m_z));
            return ToPlaneCoordinates(plane1) * fromPlane0;
        }

        /// <summary>world -> coordinates in the plane's frame (the plane's axes are orthonormal).</summary>
        static Transform ToPlaneCoordinates(Plane plane)
        {
            var x = Identity;
            for (int j = 0; j < 3; j++)
            {
                x[0, j] = plane.m_xaxis[j];
                x[1, j] = plane.m_yaxis[j];
                x[2, j] = plane.m_zaxis[j];
            }
            var o = new Vector3d(plane.m_origin.m_x, plane.m_origin.m_y, plane.m_origin.m_z);
            x.m_03 = -(plane.m_xaxis * o);
            x.m_13 = -(plane.m_yaxis * o);
            x.m_23 = -(plane.m_zaxis * o);
            return x;
        }

        /// <summary>Reflection through the plane.</summary>
        public static Transform Mirror(Plane mirrorPlane)
        {
            return PlaneFold(mirrorPlane, 2.0);
        }

        /// <summary>Orthogonal projection onto the plane.</summary>
        public static Transform PlanarProjection(Plane plane)
        {
            return PlaneFold(plane, 1.0);
        }

        // p -> p - k * ((p - O) . n) n
        static Transform PlaneFold(Plane plane, double k)
        {
            var n = plane.m_zaxis;
            if (!n.Unitize())
                return Unset;
            var x = Identity;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    x[i, j] -= k * n[i] * n[j];
            var o = new Vector3d(plane.m_origin.m_x, plane.m_origin.m_y, plane.m_origin.m_z);
            double d = o * n;
            for (int i = 0; i < 3; i++)
                x[i, 3] = k * d * n[i];
            return x;
        }

        /// <summary>True when the 3x3 part keeps lengths in ratio and angles (rotation, mirror, uniform scale, plus translation).</summary>
        internal bool IsSimilarity(out double scale)
        {
            scale = 0;
            if (Math.Abs(m_30) > RhinoMath.ZeroTolerance || Math.Abs(m_31) > RhinoMath.ZeroTolerance || Math.Abs(m_32) > RhinoMath.ZeroTolerance || Math.Abs(m_33 - 1) > RhinoMath.ZeroTolerance)
                return false;
            var c0 = new Vector3d(m_00, m_10, m_20);
            var c1 = new Vector3d(m_01, m_11, m_21);
            var c2 = new Vector3d(m_02, m_12, m_22);
            double l0 = c0.Length, l1 = c1.Length, l2 = c2.Length;
            double tol = 1e-9 * Math.Max(1, l0);
            if (l0 <= tol || Math.Abs(l0 - l1) > tol || Math.Abs(l0 - l2) > tol)
                return false;
            double dtol = 1e-9 * l0 * l0;
            if (Math.Abs(c0 * c1) > dtol || Math.Abs(c1 * c2) > dtol || Math.Abs(c0 * c2) > dtol)
                return false;
            scale = l0;
            return true;
        }

        public static Transform operator *(Transform a, Transform b)
        {
            var r = new Transform(0.0);
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++)
                        s += a[i, k] * b[k, j];
                    r[i, j] = s;
                }
            return r;
        }

        public static Point3d operator *(Transform m, Point3d p)
        {
            double x = m.m_00 * p.m_x + m.m_01 * p.m_y + m.m_02 * p.m_z + m.m_03;
            double y = m.m_10 * p.m_x + m.m_11 * p.m_y + m.m_12 * p.m_z + m.m_13;
            double z = m.m_20 * p.m_x + m.m_21 * p.m_y + m.m_22 * p.m_z + m.m_23;
            double w = m.m_30 * p.m_x + m.m_31 * p.m_y + m.m_32 * p.m_z + m.m_33;
            if (w != 0 && w != 1)
            {
                x /= w;
                y /= w;
                z /= w;
            }
            return new Point3d(x, y, z);
        }

        public static Vector3d operator *(Transform m, Vector3d v)
        {
            return new Vector3d(
                m.m_00 * v.m_x + m.m_01 * v.m_y + m.m_02 * v.m_z,
                m.m_10 * v.m_x + m.m_11 * v.m_y + m.m_12 * v.m_z,
                m.m_20 * v.m_x + m.m_21 * v.m_y + m.m_22 * v.m_z);
        }

        public static bool operator ==(Transform a, Transform b)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    if (a[i, j] != b[i, j])
                        return false;
            return true;
        }

        public static bool operator !=(Transform a, Transform b) => !(a == b);

        public override bool Equals(object obj) => obj is Transform t && this == t;
        public override int GetHashCode() => m_00.GetHashCode() ^ (m_11.GetHashCode() * 397) ^ (m_03.GetHashCode() * 7919) ^ (m_13.GetHashCode() * 31) ^ m_23.GetHashCode();
    }
}
