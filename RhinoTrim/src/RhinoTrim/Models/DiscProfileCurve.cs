/*
 * Models a profile curve with an optional orientation vector. It keeps the Direction flag tied to
 * Side and to the curve's winding so that previews and copies agree. UpdateDirection sets
 * Direction from the winding, SetDirectionTo flips it when Side changes, and Draw reads both to
 * orient the preview. Clone, Translate2 and Transform2 each build a new instance with a fresh Id,
 * a duplicated curve and an empty Tabs array. Orientation travels through the serialization
 * constructor and GetObjectData under the same name.
 */
using System;
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;
using System.Runtime.Serialization;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class DiscProfileCurve : ProfileCurve
    {
        /// <summary>
        /// Vector3d.Unset marks "no orientation": the constructor from a curve starts with it,
        /// Transform2 keeps it, and Draw skips the orientation axes for it.
        /// </summary>
        internal Vector3d Orientation { get; set; }

        /// <summary>
        /// Used by the object initializers in this class, which set each property themselves.
        /// </summary>
        private DiscProfileCurve()
        {
        }
        internal DiscProfileCurve(Curve c) : base(c)
        {
            Orientation = Vector3d.Unset;
        }
        internal DiscProfileCurve(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Orientation = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, nameof(DiscProfileCurve.Orientation));
        }

        internal override ProfileCurve Clone()
        {
            // The copy gets a new Id and its own duplicate of the curve, but starts with no tabs
            // rather than this curve's tabs.
            return new DiscProfileCurve
            {
                Id = Guid.NewGuid(),
                Curve = Curve.DuplicateCurve(),
                Direction = Direction,
                Side = Side,
                IsClosed = IsClosed,
                Tabs = new Point3d[0],
                StartPoint = StartPoint,
                Orientation = Orientation
            };
        }
        internal override void UpdateDirection(ClosedCurveSide closedCurveSide, Vector3d axis)
        {
            // Winding is measured about world Z here; the axis argument is not read.
            var orientation = Curve.ClosedCurveOrientation(Vector3d.ZAxis);
            // Direction becomes true when the winding matches the wanted side. With Default side,
            // an Inside cut needs counterclockwise and any other cut needs clockwise; any other
            // Side swaps the two. For example, Default side, Outside and a clockwise curve give
            // true.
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
            // side leave it alone.
            if (Side != curveSide)
            {
                Side = curveSide;
                Direction = !Direction;
            }
        }
        internal override ProfileCurve Translate2(Vector3d vector3D)
        {
            var st = StartPoint;
            // StartPoint moves by the same vector as the curve, so the seam Draw picks from it
            // still lands on the moved curve.
            st += vector3D;
            var curve = Curve.DuplicateCurve();
            curve.Translate(vector3D);
            return new DiscProfileCurve
            {
                Id = Guid.NewGuid(),
                Curve = curve,
                Direction = Direction,
                IsClosed = IsClosed,
                Side = Side,
                StartPoint = st,
                Tabs = new Point3d[0],
                Orientation = Orientation
            };
        }
        internal override ProfileCurve Transform2(Transform transform)
        {
            var c = Curve.DuplicateCurve();
            c.Transform(transform);
            return new DiscProfileCurve
            {
                Id = Guid.NewGuid(),
                Curve = c,
                Direction = Direction,
                IsClosed = IsClosed,
                Side = Side,
                StartPoint = TransformedStartPoint(transform),
                Tabs = new Point3d[0],
                Orientation = Orientation == Vector3d.Unset ? Vector3d.Unset : transform * Orientation
            };
        }
        internal override void Draw(DisplayPipeline e, bool debug, Vector3d axis)
        {
            var crv = Curve.DuplicateCurve();
            // The preview uses the duplicate before its seam or direction changes; the stored
            // Curve itself is never altered by Draw.
            e.DrawCurvePreview(crv);
            if (IsClosed && StartPoint != Point3d.Unset)
            {
                // Moving the seam to the point nearest StartPoint puts PointAtStart, the green
                // marker and the first side arrow at the chosen start.
                crv.ClosestPoint(StartPoint, out var seam);
                crv.ChangeClosedCurveSeam(seam);
            }
            // Reversing when Direction is false makes every arrow below point the way the curve is
            // followed.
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
            // Curves longer than 25 units get a direction arrow at each 5-unit step. Shorter ones
            // are split into 5 equal segments, so a 10-unit curve still shows arrows.
            if (crv.GetLength() > 25)
                array = crv.DivideByLength(5, false);
            else
                array = crv.DivideByCount(5, false);
            foreach (var t in array)
                e.DrawCurveDirectionArrow(crv.PointAt(t), crv.TangentAt(t));
            // Parameter midpoint of the domain, for example domain [2, 10] gives 6; it need not be
            // the arc-length midpoint.
            var t2 = crv.Domain[0] + ((crv.Domain[1] - crv.Domain[0]) / 2);
            // Debug drawing leaves out the side arrows but still draws the orientation axes below.
            if (!debug)
            {
                e.DrawCurveSideArrow(crv.PointAtStart, crv.TangentAtStart, Side, axis);
                e.DrawCurveSideArrow(crv.PointAt(t2), crv.TangentAt(t2), Side, axis);
                if (!IsClosed)
                    e.DrawCurveSideArrow(crv.PointAtEnd, crv.TangentAtEnd, Side, axis);
            }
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
