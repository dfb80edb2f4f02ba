/*
 * Represents a reconfiguration between two machine states, read from the first two points. It
 * exposes the tool axes before and after and, for five-axis solutions, the orientations. It
 * contributes no path curve and is shown only as a point marker.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class Reconfigure : Move
    {
        internal Vector3d OrientationFrom => (Points?[0]?.Solution as FiveAxisMachineSolution)?.Orientation ?? Vector3d.Unset;

        /// <summary>
        /// Needs at least two points; Unset when the second point's solution is not a
        /// FiveAxisMachineSolution.
        /// </summary>
        internal Vector3d OrientationTo => (Points?[1]?.Solution as FiveAxisMachineSolution)?.Orientation ?? Vector3d.Unset;

        internal Vector3d ToolAxisFrom => Points?[0].ToolAxis ?? Vector3d.Unset;

        internal Vector3d ToolAxisTo => Points?[1].ToolAxis ?? Vector3d.Unset;

        internal Reconfigure() : base()
        { }

        internal Reconfigure(Reconfigure move) : base(move)
        { }

        internal Reconfigure(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        internal override Move Duplicate()
        {
            return new Reconfigure(this);
        }

        internal Reconfigure CopyReconfigure()
        {
            return new Reconfigure(this);
        }

        internal override ColoredCurve[] GetSegments()
        {
            // Empty, so no toolpath geometry is emitted for this move.
            return new ColoredCurve[0]
            {
            };
        }

        internal override void DrawAxesUpTo(DisplayPipeline pipeline, int location, double parameter, bool showLinkLines, bool showOrientationLines)
        {
            // Marks the first point regardless of location and parameter.
            pipeline.DrawPoint(FirstPoint, RhinoTrimDocument.Instance.ReconfigureColor);
            base.DrawAxesUpTo(pipeline, location, parameter, showLinkLines, showOrientationLines);
        }
    }
}
