/*
 * Models a lead-in move drawn from GetToolpathCurve in the lead-in color. It also provides static
 * helpers that pick a unit lead-in direction at a path point. Both helpers choose between two
 * candidate vectors by testing CurveGeometryHelpers.IsExpectedSide against the orientation and
 * side.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class LeadIn : Move
    {
        internal LeadIn() : base()
        { }

        internal LeadIn(LeadIn move) : base(move)
        { }

        internal LeadIn(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        internal Vector3d ToolAxis => Points?[0].ToolAxis ?? Vector3d.Unset;

        internal Vector3d OrientationAxis => (Points?[0]?.Solution as FiveAxisMachineSolution)?.Orientation ?? Vector3d.Unset;

        internal override Move Duplicate()
        {
            return new LeadIn(this);
        }

        internal LeadIn CopyLeadIn()
        {
            return new LeadIn(this);
        }

        /// <summary>
        /// Returns a single curve with enabled left at its default, unlike the transfer moves.
        /// </summary>
        internal override ColoredCurve[] GetSegments()
        {
            return new ColoredCurve[1]
            {
                new ColoredCurve()
                {
                    color = RhinoTrimDocument.Instance.LeadInColor,
                    curve = GetToolpathCurve()
                }
            };
        }

        internal override void DrawAxesUpTo(DisplayPipeline pipeline, int location, double parameter, bool showLinkLines, bool showOrientationLines)
        {
            // Draws the curve only up to location and parameter, then falls back to the base
            // drawing.
            pipeline.DrawCurve(GetPartialCurve(location, parameter), RhinoTrimDocument.Instance.LeadInColor);
            base.DrawAxesUpTo(pipeline, location, parameter, showLinkLines, showOrientationLines);
        }


        #region static fuctions

        /// <summary>
        /// Returns a unit vector: either the direction of travel arriving at curr_pt or the
        /// direction leaving it, depending on the side test applied to the two tangents.
        /// </summary>
        internal static Vector3d ComputeLeadInDirection(
            MovePoint prev_pt,
            MovePoint curr_pt,
            MovePoint next_pt,
            Vector3d orientation,
            CurveSide side
            )
        {
            var tgt1 = _getTgt1();

            var tgt2 = _getTgt2();

            if (CurveGeometryHelpers.IsExpectedSide(tgt1, tgt2, orientation, side))
            {
                // Reversing tgt1 gives the direction of travel arriving at curr_pt.
                tgt1.Reverse();
                tgt1.Unitize();
                return tgt1;
            }

            tgt2.Unitize();
            return tgt2;

            #region local functions

            // Points back from curr_pt toward where the path came from. For a line this is prev_pt
            // minus curr_pt; for an arc it is the reversed end tangent of prev_pt's arc.
            Vector3d _getTgt1()
            {
                if (prev_pt.IsArcMove)
                {
                    var tgt = new ArcCurve(prev_pt.Arc).TangentAtEnd;
                    tgt.Reverse();
                    return tgt;
                }
                else
                    return prev_pt.Point - curr_pt.Point;
            }

            Vector3d _getTgt2()
            {
                if (curr_pt.IsArcMove)
                    return new ArcCurve(curr_pt.Arc).TangentAtStart;
                else
                    return next_pt.Point - curr_pt.Point;
            }
            #endregion
        }

        /// <summary>
        /// Returns the unit reverse of ax when the side test passes, otherwise unit tgt. The
        /// arguments are struct copies, so the caller's vectors are unchanged.
        /// </summary>
        internal static Vector3d ChooseUnitDirection(Vector3d ax, Vector3d tgt, Vector3d orientation, CurveSide side)
        {
            if (CurveGeometryHelpers.IsExpectedSide(ax, tgt, orientation, side))
                return _flip();

            tgt.Unitize();
            return tgt;

            #region local functions

            Vector3d _flip()
            {
                ax.Reverse();
                ax.Unitize();
                return ax;
            }
            #endregion
        }
        #endregion
    }
}
