/*
 * A transfer move that adds tool-axis and orientation accessors to Transfer, both read from the
 * first point; its segments and drawing come from the base class.
 */
using Rhino.Geometry;
using System;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class ThreeAxisTransfer : Transfer
    {
        internal ThreeAxisTransfer() : base()
        { }

        internal ThreeAxisTransfer(ThreeAxisTransfer move) : base(move)
        { }

        internal ThreeAxisTransfer(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        internal Vector3d ToolAxis => Points?[0].ToolAxis ?? Vector3d.Unset;

        /// <summary>
        /// Unset when Points is null or when the first point's solution is not five-axis.
        /// </summary>
        internal Vector3d OrientationAxis => (Points?[0]?.Solution as FiveAxisMachineSolution)?.Orientation ?? Vector3d.Unset;

        internal override Move Duplicate()
        {
            return new ThreeAxisTransfer(this);
        }

        internal ThreeAxisTransfer CopyThreeAxisTransfer()
        {
            return new ThreeAxisTransfer(this);
        }
    }
}
