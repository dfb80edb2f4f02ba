/*
 * Models a profile curve that carries a list of tool axes, each with a point and an axis
 * direction, along with the curve, side, direction, start point and tabs. The tool axes take part
 * in most operations. The first one supplies the winding axis for UpdateDirection. Translate2 and
 * Transform2 move them with the curve and tabs. SortToolAxesByCurve orders them by where they fall
 * along the followed curve. Draw uses them for side arrows. Serialization stores them as an array,
 * which the deserialization callback turns back into the list.
 */
using System;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using Rhino.Display;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class FiveAxisProfileCurve : ProfileCurve
    {
        /// <summary>
        /// Holds the array read by the serialization constructor until OnDeserialized copies it
        /// into ToolAxes; it is reset to null afterwards.
        /// </summary>
        private ToolAxis[] tools;

        internal List<ToolAxis> ToolAxes { get; set; }

        private FiveAxisProfileCurve()
        {
        }
        internal FiveAxisProfileCurve(Curve c) : base(c)
        {
            ToolAxes = new List<ToolAxis>();
        }
        internal FiveAxisProfileCurve(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // ToolAxes is not set here, so it stays null until OnDeserialized builds it.
            tools = DocumentResourceFiles.GetValueOrDefault<ToolAxis[]>(info, nameof(ToolAxes));
        }
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            RestoreTabs(c);
            // A fresh list is always built, so a missing or null stored array yields an empty list
            // rather than null.
            ToolAxes = new List<ToolAxis>();
            if (tools != null)
            {
                for (var i = 0; i < tools.Length; i++)
                    ToolAxes.Add(tools[i]);
                tools = null;
            }
        }
        internal override ProfileCurve Clone()
        {
            return new FiveAxisProfileCurve
            {
                Id = Guid.NewGuid(),
                Curve = Curve.DuplicateCurve(),
                Direction = Direction,
                Side = Side,
                IsClosed = IsClosed,
                Tabs = Tabs.ToArray(),
                StartPoint = StartPoint,
                ToolAxes = new List<ToolAxis>(ToolAxes)
            };
        }
        internal override void UpdateDirection(ClosedCurveSide closedCurveSide, Vector3d axis)
        {
            // When any tool axis exists, the first one's axis replaces the passed axis for
            // measuring winding; the caller's axis only counts when the list is empty.
            if (ToolAxes.Count > 0)
            {
                var toolAxis = ToolAxes[0];
                axis = toolAxis.Axis;
            }
            var orientation = Curve.ClosedCurveOrientation(axis);
            // With Default side, an Inside cut wants counterclockwise and any other cut wants
            // clockwise; any other Side swaps the two. For example, Default side, Inside and
            // counterclockwise give true.
            if (Side == CurveSide.Default)
            {
                if (closedCurveSide == ClosedCurveSide.Inside)
                    Direction = orientation == CurveOrientation.CounterClockwise;
                else
                    Direction = orientation == CurveOrientation.Clockwise;
            }
            else
            {
                if (closedCurveSide != ClosedCurveSide.Inside)
                    Direction = orientation == CurveOrientation.CounterClockwise;
                else
                    Direction = orientation == CurveOrientation.Clockwise;
            }
        }
        internal override void SetDirectionTo(CurveSide curveSide)
        {
            // Direction flips only when Side actually changes, so repeated calls with the same
            // side change nothing.
            if (Side != curveSide)
            {
                Side = curveSide;
                Direction = !Direction;
            }
        }
        internal override ProfileCurve Translate2(Vector3d vector3D)
        {
            var tabs = Tabs.ToArray();
            for (var i = 0; i < tabs.Length; i++) tabs[i] += vector3D;
            var toolAxes = new List<ToolAxis>();
            // Each tool axis moves by the same vector, so its point keeps its place relative to
            // the curve.
            foreach (var toolAxe in ToolAxes)
                toolAxes.Add(toolAxe.TranslateBy(vector3D));
            var crv = Curve.DuplicateCurve();
            crv.Translate(vector3D);
            return new FiveAxisProfileCurve
            {
                Id = Guid.NewGuid(),
                Curve = crv,
                Direction = Direction,
                IsClosed = IsClosed,
                Side = Side,
                StartPoint = StartPoint + vector3D,
                Tabs = tabs,
                ToolAxes = toolAxes
            };
        }
        internal override ProfileCurve Transform2(Transform transform)
        {
            var tabs = Tabs.ToArray();
            // Tabs, curve, start point and every tool axis go through the same transform so they
            // stay in step.
            for (var i = 0; i < Tabs.Length; i++)
                tabs[i] = transform * Tabs[i];
            var c = Curve.DuplicateCurve();
            c.Transform(transform);
            Point3d startPoint = TransformedStartPoint(transform);
            var toolAxes = new List<ToolAxis>();
            foreach (var toolAxe in ToolAxes)
                toolAxes.Add(toolAxe.TransformBy(transform));
            return new FiveAxisProfileCurve
            {
                Id = Guid.NewGuid(),
                Curve = c,
                Direction = Direction,
                IsClosed = IsClosed,
                Side = Side,
                StartPoint = startPoint,
                Tabs = tabs,
                ToolAxes = toolAxes
            };
        }
        internal void SortToolAxesByCurve()
        {
            // Seam and reversal match Draw, so parameters run from the start point in the
            // direction the curve is followed.
            var crv = Curve.DuplicateCurve();
            if (IsClosed && StartPoint != Point3d.Unset)
            {
                crv.ClosestPoint(StartPoint, out var t);
                crv.ChangeClosedCurveSeam(t);
            }
            if (!Direction)
                crv.Reverse();
            var axes = ToolAxes.ToArray();
            var array = new double[axes.Length];
            for (var j = 0; j < axes.Length; j++)
            {
                // Each tool axis point is projected to the nearest curve parameter, which becomes
                // its sort key in the parallel array.
                crv.ClosestPoint(axes[j].Point, out array[j]);
            }
            // Array.Sort reorders the axes by their keys; for keys 3.2, 0.5 and 7.0 the axes come
            // out second, first, third.
            Array.Sort(array, axes);
            ToolAxes = new List<ToolAxis>(axes);
        }
        internal void ResetToolAxisOrientations()
        {
            for (var j = 0; j < ToolAxes.Count; j++)
            {
                // The element is read, changed and written back at the same index, so the change
                // lands in the list.
                var axes = ToolAxes[j];
                axes.Orientation = Vector3d.Unset;
                ToolAxes[j] = axes;
            }
        }
        internal override void Draw(DisplayPipeline e, bool debug, Vector3d axis)
        {
            var crv = Curve.DuplicateCurve();
            e.DrawCurvePreview(crv);
            if (IsClosed && StartPoint != Point3d.Unset)
            {
                crv.ClosestPoint(StartPoint, out var seam);
                crv.ChangeClosedCurveSeam(seam);
            }
            if (!Direction)
                crv.Reverse();
            if (IsClosed)
                e.DrawPoint(crv.PointAtStart, Color.Green);
            else
            {
                e.DrawPoint(crv.PointAtStart, Color.Green);
                e.DrawPoint(crv.PointAtEnd, Color.Red);
            }
            foreach (var pt in Tabs)
                e.DrawPoint(pt, Color.Blue);
            double[] array;
            if (crv.GetLength() > 25)
                array = crv.DivideByLength(5, false);
            else
                array = crv.DivideByCount(5, false);
            foreach (var t in array)
                e.DrawCurveDirectionArrow(crv.PointAt(t), crv.TangentAt(t));
            var t2 = crv.Domain[0] + ((crv.Domain[1] - crv.Domain[0]) / 2);
            if (!debug)
            {
                // With zero or one tool axis, side arrows go at the start and middle, and at the
                // end when the curve is open. They use the single axis's direction when there is
                // one, otherwise the passed axis.
                if (ToolAxes.Count <= 1)
                {
                    if (ToolAxes.Count == 1)
                    {
                        var axis2 = ToolAxes[0];
                        axis = axis2.Axis;
                    }
                    e.DrawCurveSideArrow(crv.PointAtStart, crv.TangentAtStart, Side, axis);
                    e.DrawCurveSideArrow(crv.PointAt(t2), crv.TangentAt(t2), Side, axis);
                    if (!IsClosed)
                        e.DrawCurveSideArrow(crv.PointAtEnd, crv.TangentAtEnd, Side, axis);
                }
                else
                {
                    // With several tool axes, each one gets a single side arrow at its nearest
                    // point on the oriented curve, drawn about that axis's own direction.
                    foreach (var axis2 in ToolAxes)
                    {
                        crv.ClosestPoint(axis2.Point, out var t3);
                        e.DrawCurveSideArrow(crv.PointAt(t3), crv.TangentAt(t3), Side, axis2.Axis);
                    }
                }
            }
            // Tool axes are drawn in debug mode too.
            foreach (var axis3 in ToolAxes)
            {
                axis3.Draw(e);
            }
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored as an array under the name the serialization constructor reads; a null list
            // stores null, which OnDeserialized turns into an empty list.
            info.AddValue(nameof(ToolAxes), ToolAxes?.ToArray());
        }
    }
}
