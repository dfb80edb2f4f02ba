/*
 * Base class for the transfer moves. It shows their points as one enabled polyline in the transfer
 * color. During drawing it shows a dotted polyline that grows up to the current location, plus a
 * partial point on the next segment.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoTrim.Models
{
    [Serializable]
    internal abstract class Transfer : Move
    {
        internal Transfer() : base()
        { }

        internal Transfer(Transfer move) : base(move)
        { }

        internal Transfer(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        /// <summary>
        /// Returns one polyline through every point, in order.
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
            // Collects points 0 through location; location must be a valid index.
            var list = new List<Point3d>();
            for (int i = 0; i <= location; i++)
                list.Add(Points[i].Point);

            // This loop runs at most once and only adds the point partway along segment location, at
            // the given line parameter.
            for (int i = location; i < Count - 1 && parameter != double.MinValue; i++)
            {
                var pt = new LineCurve(Points[i].Point, Points[i + 1].Point).PointAt(parameter);
                // An Unset point from PointAt leaves the list ending at the last whole point.
                if (pt == Point3d.Unset)
                    break;

                list.Add(pt);
                break;
            }
            // The polyline is drawn open, and the base class then adds its own drawing.
            pipeline.DrawDottedPolyline(list, RhinoTrimDocument.Instance.TransferColor, false);

            base.DrawAxesUpTo(pipeline, location, parameter, showLinkLines, showOrientationLines);
        }
    }
}
