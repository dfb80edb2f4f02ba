/*
 * Describes one shank piece either by a length and two radii or by a list of profile points. Where
 * points exist, GetMaxZ, GetDiameter and IsValid use them and fall back to the numbers otherwise.
 * TryGetProfilePoints turns a planar curve into such a point list, moves it into the XZ plane with
 * its first point at height zero, and checks it by building a revolved surface. Serialization
 * stores the points under one key and copies them into Points once deserialization completes.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
namespace RhinoTrim.Models
{
    /// <summary>
    /// Represents a drill component (Extension, etc.).
    /// </summary>
    [Serializable]
    internal class ToolComponent : System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The length of the component.
        /// </summary>
        internal double Length;

        /// <summary>
        /// The width at the start of the component.
        /// </summary>
        internal double StartRadius;

        /// <summary>
        /// The width at the end of the component.
        /// </summary>
        internal double EndRadius;

        /// <summary>
        /// The label of the component.
        /// </summary>
        internal string Label;

        /// <summary>
        /// The profile points of the component.
        /// </summary>
        internal Point3d[] Points;

        private Point3d[] serializedPoints;

        internal double GetMaxZ()
        {
            if (Points != null)
            {
                // The height is the top of the points' bounding box, which can differ from Length.
                var b = new BoundingBox(Points);
                return b.Max.Z;
            }
            else return Length;
        }

        internal double GetDiameter()
        {
            if (Points != null)
            {
                // The diameter is twice the largest X, since profile X values are distances from
                // the axis; points whose largest X is 6 give 12.
                double MaxX = Points[0].X;
                foreach (var p in Points) if (p.X > MaxX) MaxX = p.X;
                return 2 * MaxX;
            }
            else return 2 * Math.Max(EndRadius, StartRadius);
        }

        internal ToolComponent()
        {
            Label = "Extensión";
        }

        internal ToolComponent(string SelectedName)
        {
            Label = SelectedName;
        }

        internal ToolComponent(ToolComponent old)
        {
            CopyFrom(old);
        }

        internal ToolComponent(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            Length = DocumentResourceFiles.GetValueOrDefault<double>(info, "PiezaExtensionHeight");
            StartRadius = DocumentResourceFiles.GetValueOrDefault<double>(info, "PiezaExtensionWidth");
            EndRadius = DocumentResourceFiles.GetValueOrDefault<double>(info, "PiezaExtensionExWidth");
            Label = DocumentResourceFiles.GetValueOrDefault<string>(info, "PiezaExtensionName");
            serializedPoints = DocumentResourceFiles.GetValueOrDefault<Point3d[]>(info, "PiezaExtensionSlice");
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Points is filled from the buffer only once the object finishes deserializing, and
            // then the buffer is dropped.
            if (serializedPoints != null)
            {
                this.Points = new Point3d[serializedPoints.Length];
                for (int i = 0; i < serializedPoints.Length; i++) Points[i] = serializedPoints[i];
                serializedPoints = null;
            }
        }

        internal ToolComponent Clone()
        {
            return new ToolComponent(this);
        }

        internal void CopyFrom(ToolComponent original)
        {
            Length = original.Length;
            StartRadius = original.StartRadius;
            // A null or empty Label becomes an empty string.
            Label = string.IsNullOrEmpty(original.Label) ? "" : string.Copy(original.Label);
            EndRadius = original.EndRadius;
            if (original.Points != null)
            {
                // Points is copied element by element into a new array, so later edits to one
                // component's array don't reach the other.
                Points = new Point3d[original.Points.Length];
                for (int i = 0; i < original.Points.Length; i++) Points[i] = original.Points[i];
            }
            else Points = null;
        }

        internal bool IsValid()
        {
            // With points the component counts as valid. Without them, both radii and Length must
            // be above zero, so StartRadius 5 with EndRadius 0 fails.
            if (Points != null) return true;
            if (StartRadius > 0 && EndRadius > 0)
            {
                if (Length > 0) return true;
                else return false;
            }
            else return false;
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("PiezaExtensionHeight", Length);
            info.AddValue("PiezaExtensionWidth", StartRadius);
            info.AddValue("PiezaExtensionExWidth", EndRadius);
            info.AddValue("PiezaExtensionName", Label);
            info.AddValue("PiezaExtensionSlice", Points);
        }

        internal static bool TryGetProfilePoints(Curve crv, out Point3d[] profile)
        {
            // The curve is reversed in place so that it runs upward; the caller's curve is
            // changed, as it also is by the rotation below.
            double z1 = crv.PointAtEnd.Z;
            double z2 = crv.PointAtStart.Z;
            if (z1 < z2)
            {
                crv.Reverse();
            }
            Plane plane;
            // The curve must be planar, with a plane that contains the Z direction, so that it can
            // serve as a profile revolved about Z.
            if (!crv.TryGetPlane(out plane) || !plane.Normal.IsPerpendicularTo(Vector3d.ZAxis))
            {
                profile = null;
                return false;
            }
            // IsParallelTo gives 0 when the normal is neither parallel nor antiparallel to Y. The
            // curve is then turned about the world Z axis through the origin by the angle from its
            // normal to Y, which brings it into the XZ plane.
            if (plane.Normal.IsParallelTo(Vector3d.YAxis) == 0)
            {
                var VectorNormalPlano = plane.Normal;
                VectorNormalPlano[2] = 0;
                VectorNormalPlano.Unitize();
                var AnguloRotacion = Vector3d.VectorAngle(VectorNormalPlano, Vector3d.YAxis, Vector3d.ZAxis);
                crv.Rotate(AnguloRotacion, Vector3d.ZAxis, Point3d.Origin);
            }

            // Sampling uses the active document's absolute tolerance, so a Rhino document must be
            // open.
            var pts = CurveGeometryHelpers.PolylineAlongCurveSegments(crv, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, 0);

            var pts2 = new List<Point3d>();

            for (int i = 0; i < pts.Count; i++)
            {
                // End points that lie on the axis (X exactly 0) are dropped; interior points are
                // kept whatever their X.
                if (i == 0 || i == pts.Count - 1)
                {
                    var p = pts[i];
                    if (p[0] != 0) pts2.Add(p);
                }
                else pts2.Add(pts[i]);
            }

            double AlturaCero;
            {
                var p = pts2[0];
                // Every point is shifted so the first kept point sits at Z 0, and in the loop
                // below X is made positive and Y is set to 0. For example, ends (0,0,10) and
                // (0,0,40) with (3,0,10) and (3,0,40) between them become (3,0,0) and (3,0,30).
                AlturaCero = -p[2];
            }

            for (int i = 0; i < pts2.Count; i++)
            {
                pts2[i] = new Point3d(Math.Abs(pts2[i][0]), 0, pts2[i][2] + AlturaCero);
            }

            // The profile is accepted only if revolving it about Z gives a valid surface.
            var RevS = RevSurface.Create(new Rhino.Geometry.Polyline(pts2), new Line(Point3d.Origin, new Point3d(0, 0, 1)));
            if (RevS == null || !RevS.IsValid)
            {
                profile = null;
                return false;
            }
            else
            {
                profile = pts2.ToArray();
                return true;
            }
        }
    }
}
