/*
 * Models a link move shown as one straight line in the link color, from its first point to its
 * last; any points in between are ignored.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class StraightLink : Move
    {
        internal StraightLink() : base()
        { }

        internal StraightLink(StraightLink move) : base(move)
        { }

        internal StraightLink(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        internal Vector3d ToolAxis => Points?[0].ToolAxis ?? Vector3d.Unset;

        /// <summary>
        /// Gives the same result as the expression-bodied OrientationAxis of the other moves: Unset
        /// unless the first point has a FiveAxisMachineSolution.
        /// </summary>
        internal Vector3d OrientationAxis
        {
            get
            {
                var sol = (Points?[0]?.Solution as FiveAxisMachineSolution);
                return sol != null ? sol.Orientation : Vector3d.Unset;
            }
        }

        internal override Move Duplicate()
        {
            return new StraightLink(this);
        }

        internal StraightLink CopyStraightLink()
        {
            return new StraightLink(this);
        }

        internal override ColoredCurve[] GetSegments()
        {
            return new ColoredCurve[1]
            {
                new ColoredCurve()
                {
                    // Leaves enabled at its default, unlike the transfer moves.
                    color = RhinoTrimDocument.Instance.LinkColor,
                    curve = new LineCurve(FirstPoint, LastPoint)
                }
            };
        }

        internal override void DrawAxesUpTo(DisplayPipeline pipeline, int location, double parameter, bool showLinkLines, bool showOrientationLines)
        {
            // Draws the whole line whatever location and parameter are, so the link appears at
            // once rather than growing.
            pipeline.DrawCurve(
                new LineCurve(FirstPoint, LastPoint),
                RhinoTrimDocument.Instance.LinkColor);

            base.DrawAxesUpTo(pipeline, location, parameter, showLinkLines, showOrientationLines);
        }
    }
}
