/*
 * Models a profile curve with an optional orientation vector, using a caller-supplied axis for
 * winding and side arrows. UpdateDirection and SetDirectionTo keep Direction tied to Side and to
 * the winding about that axis, and Draw reads both to orient the preview. Clone, Translate2 and
 * Transform2 return new instances with a fresh Id, a duplicated curve and tabs carried along with
 * the geometry. Orientation is saved by GetObjectData and read back by the serialization
 * constructor.
 */
using System;
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class ThreeAxisProfileCurve : ProfileCurve
    {
        /// <summary>
        /// Vector3d.Unset means no orientation: the constructor from a curve sets it, Transform2
        /// keeps it, and Draw skips the orientation axes for it.
        /// </summary>
        internal Vector3d Orientation { get; set; }

        /// <summary>
        /// Used by the object initializers in this class, which set each property themselves.
        /// </summary>
        private ThreeAxisProfileCurve()
        {
        }
        internal ThreeAxisProfileCurve(Curve c) : base(c)
        {
            Orientation = Vector3d.Unset;
        }
        internal ThreeAxisProfileCurve(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Orientation = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, nameof(ThreeAxisProfileCurve.Orientation));
        }

        internal override ProfileCurve Clone()
        {
            return new ThreeAxisProfileCurve
            {
                Id = Guid.NewGuid(),
                Curve = Curve.DuplicateCurve(),
                Direction = Direction,
                Side = Side,
                IsClosed = IsClosed,
                Tabs = Tabs.ToArray(),
                StartPoint = StartPoint,
                Orientation = Orientation
            };
        }

        internal override void UpdateDirection(ClosedCurveSide closedCurveSide, Vector3d axis)
        {
            // Winding is measured about the axis the caller passes.
            var orientation = Curve.ClosedCurveOrientation(axis);
            // With Default side, an Inside cut wants counterclockwise and any other cut wants
            // clockwise; any other Side swaps the two. For example, a non-default Side, Inside and
            // clockwise give true.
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
            // Direction flips only on an actual change of Side, keeping the two consistent.
            if (Side != curveSide)
            {
                Side = curveSide;
                Direction = !Direction;
            }
        }
        internal override ProfileCurve Translate2(Vector3d vector3D)
        {
            var st = StartPoint;
            st += vector3D;
            // The local Tabs copy hides the property; each point is shifted so the tabs stay on
            // the moved curve.
            var Tabs = this.Tabs.ToArray();
            for (var i = 0; i < Tabs.Length; i++) Tabs[i] += vector3D;
            var curve = Curve.DuplicateCurve();
            curve.Translate(vector3D);
            return new ThreeAxisProfileCurve
            {
                Id = Guid.NewGuid(),
                Curve = curve,
                Direction = Direction,
                IsClosed = IsClosed,
                Side = Side,
                StartPoint = st,
                Tabs = Tabs,
                Orientation = Orientation
            };
        }
        internal override ProfileCurve Transform2(Transform transform)
        {
            var tabs = Tabs.ToArray();
            // Each tab goes through the same transform as the curve and start point.
            for (var i = 0; i < Tabs.Length; i++)
                tabs[i] = transform * Tabs[i];
            var crv = Curve.DuplicateCurve();
            crv.Transform(transform);
            Point3d startPoint = TransformedStartPoint(transform);
            return new ThreeAxisProfileCurve
            {
                Id = Guid.NewGuid(),
                Curve = crv,
                Direction = Direction,
                IsClosed = IsClosed,
                Side = Side,
                StartPoint = startPoint,
                Tabs = tabs,
                Orientation = Orientation == Vector3d.Unset ? Vector3d.Unset : transform * Orientation
            };
        }
        internal override void Draw(DisplayPipeline e, bool debug, Vector3d axis)
        {
            var crv = Curve.DuplicateCurve();
            e.DrawCurvePreview(crv);
            // Moving the seam to the point nearest StartPoint puts the green marker and the first
            // side arrow at the chosen start.
            if (IsClosed && StartPoint != Point3d.Unset)
            {
                crv.ClosestPoint(StartPoint, out var seam);
                crv.ChangeClosedCurveSeam(seam);
            }
            // Reversing when Direction is false makes the arrows follow the direction the curve is
            // cut.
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
            // Curves longer than 25 units get an arrow at each 5-unit step; shorter ones are split
            // into 5 equal segments.
            if (crv.GetLength() > 25)
                array = crv.DivideByLength(5, false);
            else
                array = crv.DivideByCount(5, false);
            foreach (var t in array)
                e.DrawCurveDirectionArrow(crv.PointAt(t), crv.TangentAt(t));
            // Parameter midpoint of the domain, for example [0, 8] gives 4; it need not be the
            // arc-length midpoint.
            var t2 = crv.Domain[0] + ((crv.Domain[1] - crv.Domain[0]) / 2);
            // Debug mode hides side arrows only; orientation axes are still drawn.
            if (!debug)
            {
                e.DrawCurveSideArrow(crv.PointAtStart, crv.TangentAtStart, Side, axis);
                e.DrawCurveSideArrow(crv.PointAt(t2), crv.TangentAt(t2), Side, axis);
                if (!IsClosed)
                    e.DrawCurveSideArrow(crv.PointAtEnd, crv.TangentAtEnd, Side, axis);
            }
            // Orientation axes go at the start and middle, and at the end for an open curve, like
            // the side arrows.
            if (Orientation != Vector3d.Unset)
            {
                e.DrawOrientationAxis(crv.PointAtStart, Orientation);
                e.DrawOrientationAxis(crv.PointAt(t2), Orientation);
                if (!IsClosed)
                    e.DrawOrientationAxis(crv.PointAtEnd, Orientation);
            }
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(Orientation), Orientation);
        }
    }
}
