/*
 * Models a retract move drawn as a polyline through its points in the transfer color. During
 * drawing, DrawAxesUpTo reveals the polyline progressively.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class Retract : Move
    {
        internal Retract() : base()
        { }

        internal Retract(Retract move) : base(move)
        { }

        internal Retract(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        internal Vector3d ToolAxis => Points?[0].ToolAxis ?? Vector3d.Unset;

        internal Vector3d OrientationAxis => (Points?[0]?.Solution as FiveAxisMachineSolution)?.Orientation ?? Vector3d.Unset;

        internal override Move Duplicate()
        {
            return new Retract(this);
        }

        internal Retract CopyRetract()
        {
            return new Retract(this);
        }

        /// <summary>
        /// Produces the same curve as Transfer.GetSegments: one enabled polyline through every
        /// point, in order.
        /// </summary>
        internal override ColoredCurve[] GetSegments()
        {
            return new ColoredCurve[1]
            {
                new ColoredCurve()
                {
                    enabled = true,
                    color = RhinoTrimDocument.Instance.TransferColor,
                    curve = new PolylineCurve(Points.Select(x => x.Point))
                }
            };
        }

        internal override void DrawAxesUpTo(DisplayPipeline pipeline, int location, double parameter, bool showLinkLines, bool showOrientationLines)
        {
            // Collects points 0 through location, so location must be below Count.
            var list = new List<Point3d>();
            for (int i = 0; i <= location; i++)
                list.Add(Points[i].Point);

            // Runs at most once and appends the point at parameter on the segment from location to
            // location + 1. It adds nothing when parameter is double.MinValue, when location is
            // the last point, or when PointAt returns Unset.
            for (int i = location; i < Count - 1 && parameter != double.MinValue; i++)
            {
                var pt = new LineCurve(Points[i].Point, Points[i + 1].Point).PointAt(parameter);
                if (pt == Point3d.Unset)
                    break;

                list.Add(pt);
                break;
            }
            // The false argument leaves the dotted polyline open.
            pipeline.DrawDottedPolyline(list, RhinoTrimDocument.Instance.TransferColor, false);

            base.DrawAxesUpTo(pipeline, location, parameter, showLinkLines, showOrientationLines);
        }
    }
}
