// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>A location in 3D.</summary>
    [Serializable]
    public struct Point3d
    {
        internal double m_x;
        internal double m_y;
        internal double m_z;

        public Point3d(double x, double y, double z)
        {
            m_x = x;
            m_y = y;
            m_z = z;
        }

        public double X { get => m_x; set => m_x = value; }
        public double Y { get => m_y; set => m_y = value; }
        public double Z { get => m_z; set => m_z = value; }

        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        /// <summary>
        /// Internal in this stub, whereas RhinoCommon's Point3d.IsValid is public; both treat a
        /// coordinate equal to RhinoMath.UnsetValue, NaN or an infinity as invalid.
        /// </summary>
        internal bool IsValid => RhinoMath.IsValidDouble(m_x) && RhinoMath.IsValidDouble(m_y) && RhinoMath.IsValidDouble(m_z);

        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m_x;
                    case 1: return m_y;
                    case 2: return m_z;
                }
                throw new IndexOutOfRangeException();
            }
            set
            {
                switch (index)
                {
                    case 0: m_x = value; break;
                    case 1: m_y = value; break;
                    case 2: m_z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public double DistanceTo(Point3d other)
        {
            double dx = other.m_x - m_x, dy = other.m_y - m_y, dz = other.m_z - m_z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public void Transform(Transform xform)
        {
            this = xform * this;
        }

        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.m_x + b.m_x, a.m_y + b.m_y, a.m_z + b.m_z);
        public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.m_x + b.m_x, a.m_y + b.m_y, a.m_z + b.m_z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z);
        public static Point3d operator -(Point3d a, Vector3d b) => new Point3d(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z);
        public static Point3d operator -(Point3d a) => new Point3d(-a.m_x, -a.m_y, -a.m_z);
        public static Point3d operator *(Point3d a, double t) => new Point3d(a.m_x * t, a.m_y * t, a.m_z * t);
        public static Point3d operator /(Point3d a, double t) => new Point3d(a.m_x / t, a.m_y / t, a.m_z / t);
        public static bool operator ==(Point3d a, Point3d b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);

        public override bool Equals(object obj) => obj is Point3d p && this == p;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"{m_x},{m_y},{m_z}");
    }

    /// <summary>A location in 2D (a surface parameter pair).</summary>
    [Serializable]
    public struct Point2d
    {
        internal double m_x;
        internal double m_y;

        public Point2d(double x, double y)
        {
            m_x = x;
            m_y = y;
        }

        public double X { get => m_x; set => m_x = value; }
        public double Y { get => m_y; set => m_y = value; }

        public override string ToString() => FormattableString.Invariant($"{m_x},{m_y}");
    }

    /// <summary>A direction and length in 3D.</summary>
    [Serializable]
    public struct Vector3d
    {
        internal double m_x;
        internal double m_y;
        internal double m_z;

        public Vector3d(double x, double y, double z)
        {
            m_x = x;
            m_y = y;
            m_z = z;
        }

        public Vector3d(Vector3d vector)
        {
            m_x = vector.m_x;
            m_y = vector.m_y;
            m_z = vector.m_z;
        }

        public double X { get => m_x; set => m_x = value; }
        public double Y { get => m_y; set => m_y = value; }
        public double Z { get => m_z; set => m_z = value; }

        public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        /// <summary>
        /// Internal in this stub, unlike the public Vector3d.IsValid of RhinoCommon.
        /// </summary>
        internal bool IsValid => RhinoMath.IsValidDouble(m_x) && RhinoMath.IsValidDouble(m_y) && RhinoMath.IsValidDouble(m_z);

        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m_x;
                    case 1: return m_y;
                    case 2: return m_z;
                }
                throw new IndexOutOfRangeException();
            }
            set
            {
                switch (index)
                {
                    case 0: m_x = value; break;
                    case 1: m_y = value; break;
                    case 2: m_z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public double Length => Math.Sqrt(m_x * m_x + m_y * m_y + m_z * m_z);

        public bool IsZero => m_x == 0 && m_y == 0 && m_z == 0;

        public bool IsUnitVector => IsValid && Math.Abs(Length - 1.0) <= RhinoMath.SqrtEpsilon;

        public bool IsTiny(double tolerance) => Math.Abs(m_x) <= tolerance && Math.Abs(m_y) <= tolerance && Math.Abs(m_z) <= tolerance;

        public bool Unitize()
        {
            double len = Length;
            if (!IsValid || len <= 0 || double.IsNaN(len))
                return false;
            m_x /= len;
            m_y /= len;
            m_z /= len;
            return true;
        }

        public bool Reverse()
        {
            m_x = -m_x;
            m_y = -m_y;
            m_z = -m_z;
            return true;
        }

        /// <summary>Rotates this vector by angleRadians about rotationAxis (right-hand rule).</summary>
        public bool Rotate(double angleRadians, Vector3d rotationAxis)
        {
            if (!RhinoMath.IsValidDouble(angleRadians) || !rotationAxis.IsValid)
                return false;
            var xform = Geometry.Transform.Rotation(angleRadians, rotationAxis, Point3d.Origin);
            if (!xform.IsValidInternal)
                return false;
            this = xform * this;
            return true;
        }

        public void Transform(Transform transformation)
        {
            this = transformation * this;
        }

        /// <summary>1 = parallel, -1 = anti-parallel, 0 = neither (or a zero vector).</summary>
        public int IsParallelTo(Vector3d other) => IsParallelTo(other, RhinoMath.DefaultAngleTolerance);

        public int IsParallelTo(Vector3d other, double angleTolerance)
        {
            double l0 = Length, l1 = other.Length;
            if (l0 <= 0 || l1 <= 0 || !IsValid || !other.IsValid)
                return 0;
            double cos = (this * other) / (l0 * l1);
            double cosTol = Math.Cos(angleTolerance);
            if (cos >= cosTol)
                return 1;
            if (cos <= -cosTol)
                return -1;
            return 0;
        }

        public bool IsPerpendicularTo(Vector3d other)
        {
            double l0 = Length, l1 = other.Length;
            if (l0 <= 0 || l1 <= 0)
                return false;
            return Math.Abs((this * other) / (l0 * l1)) <= Math.Sin(RhinoMath.DefaultAngleTolerance);
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b)
            => new Vector3d(a.m_y * b.m_z - a.m_z * b.m_y, a.m_z * b.m_x - a.m_x * b.m_z, a.m_x * b.m_y - a.m_y * b.m_x);

        /// <summary>Angle between the two vectors, 0 to π; UnsetValue when either is zero.</summary>
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            if (!a.Unitize() || !b.Unitize())
                return RhinoMath.UnsetValue;
            double dot = a * b;
            if (dot > 1.0) dot = 1.0;
            if (dot < -1.0) dot = -1.0;
            return Math.Acos(dot);
        }

        /// <summary>Angle from a to b measured counter-clockwise about the plane's normal, 0 to 2π.</summary>
        public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
        {
            double ax = a * plane.m_xaxis, ay = a * plane.m_yaxis;
            double bx = b * plane.m_xaxis, by = b * plane.m_yaxis;
            if ((ax == 0 && ay == 0) || (bx == 0 && by == 0))
                return RhinoMath.UnsetValue;
            double angle = Math.Atan2(by, bx) - Math.Atan2(ay, ax);
            while (angle < 0)
                angle += 2 * Math.PI;
            while (angle >= 2 * Math.PI)
                angle -= 2 * Math.PI;
            return angle;
        }

        /// <summary>Angle from a to b measured counter-clockwise about vNormal, 0 to 2π.</summary>
        public static double VectorAngle(Vector3d a, Vector3d b, Vector3d vNormal)
        {
            if (vNormal.IsTiny(RhinoMath.ZeroTolerance))
                return VectorAngle(a, b);
            return VectorAngle(a, b, new Plane(Point3d.Origin, vNormal));
        }

        /// <summary>A unit vector perpendicular to this one (used to build planes).</summary>
        internal Vector3d Perpendicular()
        {
            double ax = Math.Abs(m_x), ay = Math.Abs(m_y), az = Math.Abs(m_z);
            Vector3d p = (az >= ax && az >= ay) ? CrossProduct(YAxis, this) : CrossProduct(ZAxis, this);
            p.Unitize();
            return p;
        }

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.m_x + b.m_x, a.m_y + b.m_y, a.m_z + b.m_z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.m_x, -a.m_y, -a.m_z);
        public static double operator *(Vector3d a, Vector3d b) => a.m_x * b.m_x + a.m_y * b.m_y + a.m_z * b.m_z;
        public static Vector3d operator *(Vector3d a, double t) => new Vector3d(a.m_x * t, a.m_y * t, a.m_z * t);
        public static Vector3d operator *(double t, Vector3d a) => new Vector3d(a.m_x * t, a.m_y * t, a.m_z * t);
        public static bool operator ==(Vector3d a, Vector3d b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);

        public override bool Equals(object obj) => obj is Vector3d v && this == v;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"{m_x},{m_y},{m_z}");
    }
}
