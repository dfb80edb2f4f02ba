// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>Base of every geometry object (curves, surfaces, breps, meshes, points).</summary>
    [Serializable]
    public abstract class GeometryBase
    {
        /// <summary>Bumped on every change, so cached evaluation data can be checked.</summary>
        [NonSerialized]
        internal int m_version;

        internal void Changed() => m_version++;

        public virtual bool IsValid => true;

        /// <summary>True for surfaces and breps.</summary>
        public virtual bool HasBrepForm => false;

        public abstract bool Transform(Transform xform);

        public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));

        public bool Translate(double x, double y, double z) => Translate(new Vector3d(x, y, z));

        public bool Rotate(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
            => Transform(Geometry.Transform.Rotation(angleRadians, rotationAxis, rotationCenter));

        /// <summary>World-aligned bounding box (always the tight box here).</summary>
        public BoundingBox GetBoundingBox(bool accurate) => ComputeBoundingBox();

        /// <summary>Bounding box aligned with plane, in the plane's coordinates.</summary>
        public BoundingBox GetBoundingBox(Plane plane)
        {
            var copy = Duplicate();
            if (!copy.Transform(Geometry.Transform.ChangeBasis(Plane.WorldXY, plane)))
                return BoundingBox.Empty;
            return copy.ComputeBoundingBox();
        }

        internal abstract BoundingBox ComputeBoundingBox();

        /// <summary>A deep copy.</summary>
        public virtual GeometryBase Duplicate()
        {
            var copy = (GeometryBase)MemberwiseClone();
            copy.CopyFrom(this);
            return copy;
        }

        /// <summary>A copy (deep here as well).</summary>
        public GeometryBase DuplicateShallow() => Duplicate();

        /// <summary>Called on a memberwise clone: replace shared mutable parts by copies.</summary>
        internal virtual void CopyFrom(GeometryBase source)
        {
        }

        /// <summary>True when both objects are of the same kind and hold the same geometry.</summary>
        public static bool GeometryEquals(GeometryBase first, GeometryBase second)
        {
            if (ReferenceEquals(first, second))
                return true;
            if (first == null || second == null || first.GetType() != second.GetType())
                return false;
            return first.SameGeometry(second);
        }

        internal abstract bool SameGeometry(GeometryBase other);
    }

    /// <summary>A point object.</summary>
    [Serializable]
    public class Point : GeometryBase
    {
        internal Point3d m_location;

        internal Point(Point3d location)
        {
            m_location = location;
        }

        public Point3d Location
        {
            get => m_location;
            set
            {
                m_location = value;
                Changed();
            }
        }

        public override bool IsValid => m_location.IsValid;

        public override bool Transform(Transform xform)
        {
            if (!xform.IsValidInternal)
                return false;
            m_location = xform * m_location;
            Changed();
            return true;
        }

        internal override BoundingBox ComputeBoundingBox() => new BoundingBox(m_location, m_location);

        internal override bool SameGeometry(GeometryBase other) => ((Point)other).m_location == m_location;
    }
}
