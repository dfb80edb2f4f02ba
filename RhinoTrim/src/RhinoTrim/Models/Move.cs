/*
 * Stores one toolpath move as an ordered array of MovePoint and derives geometry from it. That
 * geometry includes a lazily built PolyCurve of arcs and lines, bounding boxes, partial curves for
 * playback, and the start and end directions used when joining moves. Points is set directly, by
 * the copy constructor, or after deserialization through _hookMovePoints and the OnDeserialized
 * callback. The cached curve is built on first use of ToolpathCurve and moved along by
 * TranslatePoints. The base class draws tool-axis and orientation lines per point, and derived
 * classes add the curve itself through GetSegments and DrawAxesUpTo overrides.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using Rhino.Geometry;
using Rhino.Display;
using Rhino;
using System.Collections.Generic;

namespace RhinoTrim.Models
{
    [Serializable]
    class Move : ISerializable
    {
        #region Serializeable Values
        /// <summary>
        /// Null until assigned. Count and the First/Last accessors throw on a null array, while the
        /// indexer returns null.
        /// </summary>
        [NonSerialized]
        internal MovePoint[] Points = null;
        #endregion

        /// <summary>
        /// Holds the array read by the serialization constructor until the OnDeserialized callback
        /// moves it into Points.
        /// </summary>
        protected MovePoint[] _hookMovePoints;
        /// <summary>
        /// Cache for ToolpathCurve; null means it has not been built yet.
        /// </summary>
        PolyCurve _toolpathCurve;

        #region Constructors
        internal Move() { }

        /// <summary>
        /// Deep copy. Each MovePoint is cloned along with its machine solution. The cached curve is
        /// not copied, so the copy rebuilds it on first use. move.Points must be non-null.
        /// </summary>
        internal Move(Move move)
        {
            Points = new MovePoint[move.Points.Length];

            for (int i = 0; i < Points.Length; i++)
            {
                Points[i] = move.Points[i].Clone();
            }
        }

        /// <summary>
        /// Reads the key "_movePoints" that GetObjectData writes.
        /// </summary>
        internal Move(SerializationInfo info, StreamingContext context)
        {
            _hookMovePoints = DocumentResourceFiles.GetValueOrDefault<MovePoint[]>(info, "_movePoints");
        }
        /// <summary>
        /// Copies the staged points into a fresh Points array and clears the staging field. If no
        /// array was stored under the key, Points stays null.
        /// </summary>
        [OnDeserialized]
        void OnDeSerializationCallback(StreamingContext context)
        {
            if (_hookMovePoints != null)
            {
                Points = new MovePoint[_hookMovePoints.Length];

                for (int i = 0; i < _hookMovePoints.Length; i++)
                {
                    Points[i] = _hookMovePoints[i];
                }
                _hookMovePoints = null;
            }
        }

        #endregion

        internal MovePoint this[int index] => Points?[index];
        internal int Count => Points.Length;

        internal MovePoint FirstMovePoint => Points[0];
        internal MovePoint LastMovePoint => Points[Count - 1];

        internal Point3d FirstPoint => Points[0].Point;
        internal Vector3d FirstToolAxis => Points[0].ToolAxis;
        internal Vector3d FirstOrienationAxis => Points[0].OrientationAxis;
        internal MachineSolution FirstMachineSolution => Points[0].Solution;

        internal Point3d LastPoint => Points[Count - 1].Point;
        internal Vector3d LastToolAxis => Points[Count - 1].ToolAxis;
        internal Vector3d LastOrientationAxis => Points[Count - 1].OrientationAxis;
        internal MachineSolution LastMachineSolution => Points[Count - 1].Solution;

        /// <summary>
        /// Only the first point is checked.
        /// </summary>
        internal bool HasMachineSolutions => FirstMachineSolution != null;

        /// <summary>
        /// Returns a unit direction at the start of the move, or Vector3d.Unset when there are
        /// fewer than two points. Each branch echoes its choice to the Rhino command line.
        /// </summary>
        internal Vector3d GetStartDirection(bool forward, bool isArc)
        {
            Vector3d direction = Vector3d.Unset;
            if (Count < 2)
            {
                RhinoApp.WriteLine("Not enough points to find a start direction.");
                return direction;
            }
            if (forward)
            {
                RhinoApp.WriteLine("Searching for a forward start direction");
                if (isArc && !Points[0].IsArcMove )
                {
                    RhinoApp.WriteLine("The first point isn't an arc, and is part of an arc. Find the furthest point before the arc.");
                    // The loop walks back from the last point while the distance to the start
                    // keeps shrinking. It returns the unit vector from the first point where that
                    // distance grows back toward the start. For example, if indices 3, 2 and 1 lie
                    // 5, 3 and 4 from the start, the result points from point 1 to point 0. If the
                    // distance never grows, control falls through to the first-two-points
                    // direction below.
                    var startPoint = this[0].Point;
                    double checkDistance = double.MaxValue;

                    for (int i = Count-1; i > 0; i--)
                    {
                        var point = this[i].Point;
                        var checkDist = startPoint.DistanceTo(point);
                        if (checkDist> checkDistance)
                        {
                            direction = startPoint - point;
                            direction.Unitize();
                            return direction;
                        }
                        else
                        {
                            checkDistance = checkDist;
                        }
                    }
                }
                else
                {
                    RhinoApp.WriteLine("The point is an arc, or not part of an arc");
                    if (Points[0].IsArcMove)
                    {
                        RhinoApp.WriteLine("The point is an arc, and the start. Return the first line.");
                        return new ArcCurve(Points[0].Arc).TangentAtStart;
                    }
                    else
                    {
                        RhinoApp.WriteLine("The point is not an arc, and is the start. Return the direction to the second point.");

                        direction = (this[Count-1].Point - this[Count-2].Point);// as the hook makes the last point the same as the first, the direction should be taken from the second last point
                        direction.Unitize();
                        return direction;
                    }
                }
            }
            else
            if (Points[0].IsArcMove)
            {
                RhinoApp.WriteLine("The point is an arc, not forward, on the first move, return the end tangent.");
                return new ArcCurve(Points[0].Arc).TangentAtStart;
            }
            // Reached for backward moves without a starting arc, and when the forward search above
            // finds no turning point.
            RhinoApp.WriteLine("The point is not an arc, not forward, on the first move, using first two points for a direction.");
            direction = this[1].Point - this[0].Point;  // as the hook makes the last point the same as the first, the direction should be taken from the first points
            
            direction.Unitize();
            return direction;
        }
        /// <summary>
        /// Counterpart of GetStartDirection at the end of the move. The last segment starts at
        /// Points[Count - 2], so that point's arc flag decides the case. Returns Unset when there
        /// are fewer than two points.
        /// </summary>
        internal Vector3d GetEndDirection(bool forward, bool isArc)
        {
            var message = $"GetEndToolDirection Stack> Forward: {forward} IsArc: {isArc} ";

            RhinoApp.WriteLine(message);

            Vector3d direction = Vector3d.Unset;
            if (Count < 2)
            {
                RhinoApp.WriteLine("Not enough points to find an end direction.");
                return direction;
            }
            if (forward)
            {
                RhinoApp.WriteLine("Searching for a forward start direction");
                if (isArc && !Points[Count - 2].IsArcMove)
                {
                    RhinoApp.WriteLine("The end point isn't an arc, and is part of an arc. Find the Closest point sufficiently far away.");
                    var endPoint = this[Count - 1].Point;
                    double checkDistance = double.MaxValue;

                    // Walks forward from the first point while the distance to the end point keeps
                    // shrinking. It returns the unit vector from the end point to the first point
                    // where that distance grows. If no such point exists, control falls through to
                    // the last-two-points direction below.
                    for (int i = 0; i < Count; i++)
                    {
                        var point = this[i].Point;
                        var checkDist = endPoint.DistanceTo(point);
                        if (checkDist > checkDistance)
                        {
                            direction = point - endPoint;
                            direction.Unitize();
                            return direction;
                        }
                        else
                        {
                            checkDistance = checkDist;
                        }
                    }
                }
                else
                {
                    RhinoApp.WriteLine("The point is an arc, and is at the end. Return the end tangent of the arc.");
                    if (Points[Count - 2].IsArcMove)
                    {
                        RhinoApp.WriteLine("The point is an arc, and the start. Return the first line.");
                        return new ArcCurve(Points[Count - 2].Arc).TangentAtEnd;
                    }
                    else
                    {
                        RhinoApp.WriteLine("The point is not an arc, and is at the end. Return the direction of the last move.");

                        direction = (this[1].Point - this[0].Point);
                        direction.Unitize();
                        return direction;
                    }
                }
            }
            else
            if (Points[Count-2].IsArcMove)
            {
                RhinoApp.WriteLine("The point is an arc, not forward, on the last move, return the end tangent.");
                return new ArcCurve(Points[Count - 2].Arc).TangentAtEnd;
            }
            RhinoApp.WriteLine("The point is not an arc, not forward, on the last move, using last two points for a direction.");
            direction = Points[Count - 1].Point - Points[Count - 2].Point;

            direction.Unitize();

            return direction;
        }
        /// <summary>
        /// Builds the curve on first access. Every later read returns the same cached curve, which
        /// TranslatePoints moves along with the points.
        /// </summary>
        protected PolyCurve ToolpathCurve { get { if (_toolpathCurve == null) BuildToolpathCurve(); return _toolpathCurve; } }
        
        /// <summary>
        /// Each point except the last starts one segment: an arc start point appends its own arc,
        /// and any other point appends a line to the next point. So for A (arc start), B, C the
        /// curve is A's arc followed by the line from B to C. A single point appends nothing.
        /// </summary>
        internal virtual void BuildToolpathCurve()
        {
            var crv = new PolyCurve();
            MovePoint current = Points[0];
            for (int i = 1; i < Count; i++)
            {
                MovePoint next = Points[i];
                if (current.IsArcMove)
                {
                    crv.Append(current.Arc);
                }
                else
                {
                    crv.Append(new Line(current.Point, next.Point));
                }
                current = next;
            }
            _toolpathCurve = CurveGeometryHelpers.ToPolyCurve(crv);
        }
        internal virtual Move Duplicate() => new Move(this);
        /// <summary>
        /// Returns BoundingBox.Empty when Points is null; otherwise it measures the toolpath curve,
        /// building it first if needed.
        /// </summary>
        internal virtual BoundingBox ComputeBoundingBox(bool worldAligned)
        {
            if (Points == null)
                return BoundingBox.Empty;

            return ToolpathCurve.GetBoundingBox(worldAligned);
        }

        /// <summary>
        /// Shifts every point, with its arc and machine solution, and also the cached curve if it
        /// has been built, so the cache still matches the points without a rebuild.
        /// </summary>
        internal virtual void TranslatePoints(Vector3d translation)
        {
            if (Points == null)
                return;

            for (int i = 0; i < Points.Length; i++)
            {
                MovePoint movePoint = Points[i];
                var local = translation;

                movePoint.Translate(local);
            }

            if(_toolpathCurve != null)
                _toolpathCurve.Translate(translation);
        }

        /// <summary>
        /// Writes the points under "_movePoints"; each MovePoint then serializes itself through its
        /// own GetObjectData.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_movePoints", Points);
        }

        internal Curve GetToolpathCurve()
        {
            return ToolpathCurve;
        }
        /// <summary>
        /// Returns the toolpath from its start up to a position inside segment location. The
        /// parameter is evaluated on that segment alone, meaning its arc or a line to the next
        /// point, and a parameter not above zero, including NaN, uses the segment's start point.
        /// That point is projected onto the full toolpath and the curve is split there. If the
        /// split yields nothing, or location is Count - 1, the whole toolpath is returned.
        /// </summary>
        internal Curve GetPartialCurve(int location, double parameter)
        {
            var toolpath = ToolpathCurve;
            if (location == Count - 1)
                return toolpath;

            var start = Points[location];

            Point3d onCurve;

            if (parameter > 0)
            {
                if (start.IsArcMove)
                    onCurve = new ArcCurve(start.Arc).PointAt(parameter);
                else
                    onCurve = new LineCurve(start.Point, Points[location + 1].Point).PointAt(parameter);
            }
            else
            {
                onCurve = start.Point;
            }
            toolpath.ClosestPoint(onCurve, out double t);
            var splits = toolpath.Split(t);

            if (splits != null && splits.Length != 0) return splits[0];

            return toolpath;
        }

        /// <summary>
        /// Base moves have no drawable segments; Cut overrides this.
        /// </summary>
        internal virtual ColoredCurve[] GetSegments()
        {
            return new ColoredCurve[0];
        }

        /// <summary>
        /// Passes the last index with NaN, so axes are drawn for every point.
        /// </summary>
        internal virtual void DrawAxes(DisplayPipeline pipeline, bool showLinkLines, bool showOrientationLines)
        {
            DrawAxesUpTo(pipeline, Points.Length - 1, double.NaN, showLinkLines, showOrientationLines);
        }

        internal virtual void DrawAxesUpTo(DisplayPipeline pipeline, int location, double parameter, bool showLinkLines, bool showOrientationLines)
        {
            // Nothing is drawn when both kinds of line are turned off.
            bool drawAxis = showLinkLines || showOrientationLines;
            if (!drawAxis)
                return;

            for (int i = 0; i <= location; i++)
            {
                var point = Points[i];

                // The line runs from the point along ToolAxis, so its length equals that vector's
                // length.
                if (showLinkLines)
                    pipeline.DrawLine(new Line(point.Point, point.Point + point.ToolAxis), RhinoTrimDocument.Instance.ToolAxisColor);

                if (showOrientationLines)
                {
                    // Points without a five-axis solution report an Unset orientation and get no
                    // orientation line.
                    if (point.OrientationAxis != Vector3d.Unset) pipeline.DrawLine(new Line(point.Point, point.Point + point.OrientationAxis), RhinoTrimDocument.Instance.OrientationAxisColor);
                }

            }
        }
    }
}
