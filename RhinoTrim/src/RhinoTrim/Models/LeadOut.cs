/*
 * Models a lead-out move drawn from GetToolpathCurve in the lead-out color. Its static helpers
 * mirror those of LeadIn but, for the same side test, return the other of the two candidate
 * directions.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class LeadOut : Move
    {
        internal LeadOut() : base()
        { }

        internal LeadOut(LeadOut move) : base(move)
        { }

        internal LeadOut(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        internal Vector3d ToolAxis => Points?[0].ToolAxis ?? Vector3d.Unset;

        internal Vector3d OrientationAxis => (Points?[0]?.Solution as FiveAxisMachineSolution)?.Orientation ?? Vector3d.Unset;

        internal override Move Duplicate()
        {
            return new LeadOut(this);
        }

        internal LeadOut CopyLeadOut()
        {
            return new LeadOut(this);
        }

        /// <summary>
        /// Returns a single curve with enabled left at its default.
        /// </summary>
        internal override ColoredCurve[] GetSegments()
        {
            return new ColoredCurve[1]
            {
                new ColoredCurve()
                {
                    color = RhinoTrimDocument.Instance.LeadOutColor,
                    curve = GetToolpathCurve()
                }
            };
        }

        internal override void DrawAxesUpTo(DisplayPipeline pipeline, int location, double parameter, bool showLinkLines, bool showOrientationLines)
        {
            // Draws the curve only up to location and parameter, before the base drawing.
            pipeline.DrawCurve(GetPartialCurve(location, parameter), RhinoTrimDocument.Instance.LeadOutColor);
            base.DrawAxesUpTo(pipeline, location, parameter, showLinkLines, showOrientationLines);
        }


        #region static functions

        /// <summary>
        /// Returns unit tgt2, the direction leaving curr_pt, when the side test passes; otherwise
        /// returns the reversed tgt1, the direction arriving at it. LeadIn makes the opposite
        /// choice.
        /// </summary>
        internal static Vector3d ComputeLeadOutDirection(
            MovePoint prev_pt,
            MovePoint curr_pt,
            MovePoint next_pt,
            Vector3d orientation,
            CurveSide side)
        {
            Vector3d tgt1 = _getTgt1();

            Vector3d tgt2 = _getTgt2();

            if (CurveGeometryHelpers.IsExpectedSide(tgt1, tgt2, orientation, side))
            {
                tgt2.Unitize();
                return tgt2;
            }

            tgt1.Reverse();
            tgt1.Unitize();
            return tgt1;

            #region local functions

            // Same rule as in LeadIn: a line uses prev_pt minus curr_pt, and an arc uses the
            // reversed end tangent of prev_pt's arc.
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

            // Direction leaving curr_pt: toward next_pt for a line, or the start tangent of
            // curr_pt's arc.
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
        /// Opposite of LeadIn.ChooseUnitDirection: returns unit tgt when the side test passes, else
        /// the unit reverse of ax. The arguments are struct copies.
        /// </summary>
        internal static Vector3d ChooseOutDirection(Vector3d ax, Vector3d tgt, Vector3d orientation, CurveSide side)
        {
            if (CurveGeometryHelpers.IsExpectedSide(ax, tgt, orientation, side))
            {
                tgt.Unitize();
                return tgt;
            }

            ax.Reverse();
            ax.Unitize();
            return ax;
        }
        #endregion
    }
}
