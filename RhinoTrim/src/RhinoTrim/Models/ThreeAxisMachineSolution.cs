/*
 * A three-axis solution is a pure translation: a point maps to itself plus Offset. The solution
 * counts as unset only when Offset equals Vector3d.Unset.
 */
using System;
using System.Runtime.Serialization;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class ThreeAxisMachineSolution : MachineSolution
    {
        internal ThreeAxisMachineSolution(Vector3d position) => Offset = position;

        internal ThreeAxisMachineSolution(ThreeAxisMachineSolution solution)
          : base(solution)
        {
        }

        internal ThreeAxisMachineSolution(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context) => base.GetObjectData(info, context);

        internal override MachineSolution Duplicate() => new ThreeAxisMachineSolution(this);

        internal override bool IsEqualTo(MachineSolution data)
        {
            // A null argument or any other solution type compares unequal. Matching offsets must
            // be exactly equal, with no tolerance.
            if (!(data is ThreeAxisMachineSolution machineSolution))
                return false;
            return Offset == machineSolution.Offset;
        }

        internal override bool IsUnset() => Offset == Vector3d.Unset;

        internal override bool TryGetPoint(Point3d p, out Point3d newPoint)
        {
            if (IsUnset())
            {
                newPoint = Point3d.Unset;
                return false;
            }
            // For p (1, 2, 3) and offset (10, 5, 70), the result is (11, 7, 73).
            newPoint = p + Offset;
            return true;
        }

        /// <summary>
        /// Changes this solution in place rather than returning a new one.
        /// </summary>
        internal override void Shift(Vector3d vector) => Offset += vector;
    }
}
