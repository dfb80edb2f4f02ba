/*
 * Models a ball-nosed cutter as a Tool with a diameter and a height, and adds its own revolved
 * body to the base behaviour. Copying goes through the base copy constructor, which calls the
 * overridden CopyFrom, so the base fields and the local fields are both filled. The two values
 * round-trip through serialization under the keys "Radius" and "Length".
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Display;
using System.Runtime.Serialization;
using System.IO;
using RhinoTrim;
using Rhino;

namespace RhinoTrim.Models
{
    [Serializable]
    class BallEndMill : Tool
    {
        /// <summary>
        /// Full cutter diameter. ToolRadius halves it, and the body profile uses half of it as the
        /// ball radius.
        /// </summary>
        internal double Diameter;
        /// <summary>
        /// Height of the body measured from the ball tip at z 0; through GetShankLength it is also
        /// the Z at which shank geometry starts.
        /// </summary>
        internal double Height;

        internal BallEndMill()
            : base()
        {
            Kind = ToolType.BallEndMill;
            Name = StringTable.Get(113);
        }

        internal BallEndMill(BallEndMill mill)
            : base(mill)
        {
            Diameter = mill.Diameter;
            Height = mill.Height;
        }

        internal BallEndMill(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Diameter = DocumentResourceFiles.GetValueOrDefault<double>(info, "Radius");
            Height = DocumentResourceFiles.GetValueOrDefault<double>(info, "Length");
        }

        internal override Tool Clone()
        {
            return new BallEndMill(this);
        }

        internal override void CopyFrom(Tool tool)
        {
            // A tool of another Kind leaves this one untouched, including its base fields; the
            // cast below depends on this check.
            if (tool.Kind != ToolType.BallEndMill)
                return;
            base.CopyFrom(tool);
            BallEndMill bem = (BallEndMill)tool;
            Diameter = bem.Diameter;
            Height = bem.Height;
        }

        internal override double ToolRadius()
        {
            return Diameter / 2;
        }
        internal override double GetShankLength()
        {
            return Height;
        }

        internal override GeometryBase BuildToolBody()
        {
            PolyCurve pc = new PolyCurve();

            double X = Diameter / 2;
            double Y = 0;
            double Z = Diameter / 2;
            // The arc starts at the tip at the origin, heads along X and ends at (r, 0, r), so it
            // is a quarter circle about (0, 0, r). With Diameter 10 and Height 30 it ends at (5,
            // 0, 5), and the line below runs on to (5, 0, 30).
            pc.AppendSegment(new ArcCurve(new Arc(Point3d.Origin, Vector3d.XAxis, new Point3d(X, Y, Z))));
            // When Height is not more than the radius, only the hemisphere is revolved.
            if (Height > Diameter / 2)
                pc.AppendSegment(new LineCurve(new Line(new Point3d(X, Y, Z), new Point3d(X, Y, Z) + Vector3d.ZAxis * (Height - Diameter / 2))));
            
            Line axis = new Line(Point3d.Origin, new Point3d(0, 0, 1));
            RevSurface rs = RevSurface.Create(pc, axis);
            return rs;
        }

        internal override string Describe()
        {
            return Describe(Number);
        }
        internal override string Describe(int order)
        {
            // The reported length is Height plus the Length of every shank component.
            double sumLength = Height;
            foreach (ToolComponent tc in ShankComponents)
                sumLength += tc.Length;
            string result = String.Format(StringTable.Get(112), order, Diameter, sumLength);
            return result;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Radius", Diameter);
            info.AddValue("Length", Height);
        }

        internal override bool MatchesTool(object obj)
        {
            if (!base.MatchesTool(obj))
                return false;
            BallEndMill bem = obj as BallEndMill;
            if (bem == null)
                return false;
            if (Diameter != bem.Diameter)
                return false;
            if (Height != bem.Height)
                return false;
            return true;
        }
    }
}
