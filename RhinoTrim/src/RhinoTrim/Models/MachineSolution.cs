/*
 * Base of the machine solutions. It holds the offset that a solution adds to positions and stores
 * it under the "Position" key, while subclasses define how the offset is tested, compared, shifted
 * and applied to points.
 */
using System;
using System.Runtime.Serialization;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    [Serializable]
    internal abstract class MachineSolution : ISerializable
    {
        internal Vector3d Offset;

        internal abstract bool TryGetPoint(Point3d p, out Point3d newPoint);

        internal abstract MachineSolution Duplicate();

        internal abstract bool IsUnset();

        internal abstract bool IsEqualTo(MachineSolution data);

        internal abstract void Shift(Vector3d vector);

        /// <summary>
        /// This constructor leaves Offset as the zero vector, which is not Vector3d.Unset, so a
        /// three-axis solution built this way counts as set.
        /// </summary>
        protected MachineSolution()
        {
        }

        internal MachineSolution(MachineSolution solution) => Offset = solution.Offset;

        internal MachineSolution(SerializationInfo info, StreamingContext context) => Offset = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "Position");

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) => info.AddValue("Position", Offset);
    }
}
