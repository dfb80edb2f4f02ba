/*
 * Models an approach move as a chain of MovePoints that can end in a plunge. When PlungeEnabled is
 * set, the last segment, from the second-to-last point to LastPoint, is handled apart from the
 * rest. GetSegments and DrawAxesUpTo both split the path there: the leading points form a transfer
 * polyline and the last segment is drawn in the plunge color. The flag travels with copies and is
 * serialized under the key FullPlunge.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class Approach : Move
    {
        /// <summary>
        /// Drives every plunge branch below. When true it needs at least two points, since the
        /// plunge segment starts at index Count - 2.
        /// </summary>
        internal bool PlungeEnabled;

        internal Approach() : base()
        { }

        internal Approach(Approach move) : base(move)
        {
            PlungeEnabled = move.PlungeEnabled;
        }

        internal Approach(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // Uses the same key, FullPlunge, that GetObjectData writes, so the flag survives a
            // save and reload.
            PlungeEnabled = DocumentResourceFiles.GetValueOrDefault<bool>(info, "FullPlunge");
        }

        /// <summary>
        /// Start of the plunge segment, which is the second-to-last point; with Count 5 that is
        /// Points[3].
        /// </summary>
        internal Point3d PlungeStart => Points[Count - 2].Point;

        internal Vector3d ToolAxis => Points?[0].ToolAxis ?? Vector3d.Unset;

        /// <summary>
        /// Unset when Points is null or when the first point's solution is not a
        /// FiveAxisMachineSolution.
        /// </summary>
        internal Vector3d OrientationAxis => (Points?[0]?.Solution as FiveAxisMachineSolution)?.Orientation ?? Vector3d.Unset;

        internal override Move Duplicate()
        {
            return new Approach(this);
        }

        internal Approach CopyApproach()
        {
            return new Approach(this);
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("FullPlunge", PlungeEnabled);
        }

        internal override ColoredCurve[] GetSegments()
        {
            // With a plunge, the transfer polyline stops at the second-to-last point and the
            // plunge line covers only the last segment, so the two curves meet without overlap.
            // Only the transfer curve sets enabled.
            if (PlungeEnabled)
            {
                return new ColoredCurve[2]

                {
                    new ColoredCurve()
                    {
                        enabled = true,
                        color = RhinoTrimDocument.Instance.TransferColor,
                        curve = new PolylineCurve(Points.Take(Count - 1).Select(x => x.Point))
                    },
                    new ColoredCurve()
                    {
                        color = RhinoTrimDocument.Instance.PlungeColor,
                        curve = new LineCurve(Points[Count - 2].Point, LastPoint)
                    }
                };
            }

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
            var list = new List<Point3d>();
            // At the final point the plunge segment is left out of the dotted list and drawn solid
            // below; for example, Count 5 and location 4 collect points 0 to 3.
            int last = PlungeEnabled && location == Count - 1 ? Count - 2 : location;
            for (int i = 0; i <= last; i++)
                list.Add(Points[i].Point);

            // Adds a partial point only on a segment that is not the plunge; a partial plunge is
            // handled in the block below.
            if (location < Count - 1 && parameter != double.MinValue && (location < Count - 2 || !PlungeEnabled))
            {
                var pt = new LineCurve(Points[location].Point, Points[location + 1].Point).PointAt(parameter);
                if (pt != Point3d.Unset)
                    list.Add(pt);
            }

            if (PlungeEnabled)
            {
                // Partway along the plunge, draws from its start to the point at parameter.
                if (location == Count - 2 && parameter != double.MinValue)
                {
                    var start_pt = Points[Count - 2].Point;
                    var end_pt = new LineCurve(start_pt, LastPoint).PointAt(parameter);
                    if (end_pt != Point3d.Unset)
                        pipeline.DrawLine(new Line(start_pt, end_pt), RhinoTrimDocument.Instance.PlungeColor);
                }
                else if (location == Count - 1)
                    pipeline.DrawLine(new Line(Points[Count - 2].Point, LastPoint), RhinoTrimDocument.Instance.PlungeColor);
            }

            pipeline.DrawDottedPolyline(list, RhinoTrimDocument.Instance.TransferColor, false);

            base.DrawAxesUpTo(pipeline, location, parameter, showLinkLines, showOrientationLines);
        }

    }
}
