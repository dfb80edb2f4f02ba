/*
 * Represents a drilling cycle as a Move whose points are joined by segments, each with its own
 * DrillFeedRate, plus dwell, depth and the hole's start point. It copies, serializes and restores
 * these fields, and rebuilds the feed rates for data stored without the feed-rate flag. When
 * drawing, each segment's rate selects its line style.
 */
using Newtonsoft.Json;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace RhinoTrim.Models
{
    [Serializable]
    class DrillHole : Move
    {
        internal double Depth;
        /// <summary>
        /// One rate per segment between consecutive Points, so its length is Points.Length - 1;
        /// DrawAxesUpTo indexes it that way.
        /// </summary>
        internal DrillFeedRate[] FeedRates;
        /// <summary>
        /// Holds the rates read during deserialization until OnDeserialized moves them into
        /// FeedRates, and is null afterwards.
        /// </summary>
        protected DrillFeedRate[] SerializedFeedRates;
        internal double Dwell;
        internal Point3d StartPoint;

        internal override Move Duplicate()
        {
            return new DrillHole(this);
        }

        internal DrillHole Copy()
        {
            return new DrillHole(this);
        }

        internal DrillHole()
        {
        }

        /// <summary>
        /// FeedRates is copied into a new array, so the duplicate's rates can change independently;
        /// source.FeedRates must not be null.
        /// </summary>
        internal DrillHole(DrillHole source) 
            : base(source)
        {
            Depth = source.Depth;
            FeedRates = source.FeedRates.ToArray();
            Dwell = source.Dwell;
            StartPoint = source.StartPoint;
        }

        internal DrillHole(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
            Dwell = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(21967));
            StartPoint = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, StringTable.gyy(21957));
            SerializedFeedRates = DocumentResourceFiles.GetValueOrDefault<DrillFeedRate[]>(info, StringTable.gyy(21816));
            // GetObjectData writes this flag as true, so data it produced keeps the stored rates
            // and returns here; Depth is read only on the other path.
            if (DocumentResourceFiles.GetValueOrDefault<bool>(info, StringTable.gyy(21792)))
            {
                return;
            }
            // Without the flag, the feed rates are rebuilt as alternating Cutting and Rapid
            // segments, one for each segment between the stored points (Points is only filled
            // once the whole object is read), starting with Cutting.
            Depth = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(21803));
            SerializedFeedRates = null;
            FeedRates = new DrillFeedRate[_hookMovePoints.Length - 1];
            for (int i = 0; i < FeedRates.Length; i++)
            {
                FeedRates[i] = (i % 2 == 0) ? DrillFeedRate.Cutting : DrillFeedRate.Rapid;
            }
        }

        /// <summary>
        /// Runs after the whole object has been read. It moves the stored rates into FeedRates and,
        /// when StartPoint is still Point3d.Unset, falls back to the first point, ignoring any
        /// exception from reading it.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (SerializedFeedRates != null)
            {
                this.FeedRates = new DrillFeedRate[SerializedFeedRates.Length];
                for (int i = 0; i < SerializedFeedRates.Length; i++)
                {
                    this.FeedRates[i] = SerializedFeedRates[i];
                }
                SerializedFeedRates = null;
            }
            if (StartPoint == Point3d.Unset)
            {
                try
                {
                    StartPoint = FirstPoint;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The flag is written as true beside the rates, so reading the data back takes the
        /// stored-rates path in the deserialization constructor.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(StringTable.gyy(21803), Depth);
            info.AddValue(StringTable.gyy(21792), true);
            info.AddValue(StringTable.gyy(21816), FeedRates);
            info.AddValue(StringTable.gyy(21967), Dwell);
            info.AddValue(StringTable.gyy(21957), StartPoint);
        }

        internal Vector3d ToolAxis
        {
            get
            {
                return Points?[0].ToolAxis ?? Vector3d.Unset;
            }
        }

        internal Vector3d OrientationAxis
        {
            get
            {
                // Taken from the first point's solution only when it is a FiveAxisMachineSolution;
                // otherwise Unset.
                return ((Points?[0]?.Solution as FiveAxisMachineSolution) == null) ? Vector3d.Unset : (Points[0].Solution as FiveAxisMachineSolution).Orientation;
            }
        }

        /// <summary>
        /// The point before the final exit move; for cycles built by MoveFactory.CreateDrillHole,
        /// this is the hole bottom or the dwell point there. Returns Unset with fewer than two
        /// points.
        /// </summary>
        internal Point3d DrillStop
        {
            get
            {
                if (Count <= 1)
                {
                    return Point3d.Unset;
                }
                return Points[Count - 2].Point;
            }
        }

        /// <summary>
        /// Shows the hole as one line from the first point to DrillStop, so it needs at least two
        /// points.
        /// </summary>
        internal override ColoredCurve[] GetSegments()
        {
            return new ColoredCurve[1]
            {
                new ColoredCurve
                {
                    color = RhinoTrimDocument.Instance.DrillColor,
                    curve = new LineCurve(FirstPoint, Points[Count - 2].Point)
                }
            };
        }

        internal override void DrawAxesUpTo(DisplayPipeline pipeline, int location, double parameter, bool showLinkLines, bool showOrientationLines)
        {
            Point3d from = FirstPoint;
            // Segment i runs from Points[i - 1] to Points[i] and uses FeedRates[i - 1];
            // location must stay below Count.
            int i = 1;
            while (i <= location)
            {
                Point3d to = Points[i].Point;
                DrillFeedRate drillFeedRate = FeedRates[i - 1];
                // Dwell segments match no case and draw nothing; cutting segments also mark their
                // end point, and rapids are drawn dotted in the transfer colour.
                switch (drillFeedRate)
                {
                    case DrillFeedRate.ReverseCutting:
                        pipeline.DrawLine(new Line(from, to), RhinoTrimDocument.Instance.DrillColor);
                        break;
                    case DrillFeedRate.Cutting:
                        pipeline.DrawLine(new Line(from, to), RhinoTrimDocument.Instance.DrillColor);
                        pipeline.DrawPoint(to, RhinoTrimDocument.Instance.DrillPointColor);
                        break;
                    case DrillFeedRate.Rapid:
                        pipeline.DrawDottedLine(new Line(from, to), RhinoTrimDocument.Instance.TransferColor);
                        break;
                }
                from = to;
                i++;
            }
            base.DrawAxesUpTo(pipeline, location, parameter, showLinkLines, showOrientationLines);
        }

        /// <summary>
        /// StartPoint is shifted with the points, so it keeps its place relative to the hole.
        /// </summary>
        internal override void TranslatePoints(Vector3d offset)
        {
            base.TranslatePoints(offset);
            StartPoint += offset;
        }
    }
}
