/*
 * Models a flat-bottomed cylindrical cutter as a Tool with a diameter and a height. It extends the
 * base copy, serialization and match logic with these two values and supplies a revolved cylinder
 * body. Copying runs through the base copy constructor, which dispatches to the overridden
 * CopyFrom. The values are serialized under the keys "Radius" and "Length".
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

namespace RhinoTrim.Models
{
    [Serializable]
    class EndMill : Tool
    {
        /// <summary>
        /// Full cutter diameter; half of it is both ToolRadius and the profile radius.
        /// </summary>
        internal double Diameter;
        /// <summary>
        /// Height of the cylinder body from z 0, which GetShankLength also reports as the start of
        /// the shank.
        /// </summary>
        internal double Height;

        internal EndMill()
            : base()
        {
            Kind = ToolType.EndMill;
            Name = StringTable.Get(15);
        }

        internal EndMill(EndMill mill)
            : base(mill)
        {
            Diameter = mill.Diameter;
            Height = mill.Height;
        }
        internal EndMill(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Diameter = DocumentResourceFiles.GetValueOrDefault<double>(info, "Radius");
            Height = DocumentResourceFiles.GetValueOrDefault<double>(info, "Length");
        }

        internal override Tool Clone()
        {
            return new EndMill(this);
        }

        internal override void CopyFrom(Tool tool)
        {
            // Another Kind leaves this tool unchanged; the cast below relies on the Kind matching.
            if (tool.Kind != ToolType.EndMill)
                return;
            base.CopyFrom(tool);
            EndMill em = (EndMill)tool;
            Diameter = em.Diameter;
            Height = em.Height;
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
            // The rectangle profile is closed on the axis at both ends, so revolving it gives a
            // capped cylinder. Diameter 8 and Height 25 give (0,0,0), (4,0,0), (4,0,25), (0,0,25).
            List<Point3d> pts = new List<Point3d>();
            pts.Add(new Point3d(0, 0, 0));
            pts.Add(new Point3d(Diameter / 2, 0, 0));
            pts.Add(new Point3d(Diameter / 2, 0, Height));
            pts.Add(new Point3d(0, 0, Height));
            Line axis = new Line(Point3d.Origin, new Point3d(0, 0, 1));
            RevSurface rs = RevSurface.Create(new Polyline(pts), axis);
            return rs;
        }

        internal override string Describe()
        {
            return Describe(Number);
        }
        internal override string Describe(int order)
        {
            // The reported length is Height plus every shank component's Length.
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
            EndMill em = obj as EndMill;
            if (em == null)
                return false;
            // Floating-point values are compared exactly, with no tolerance.
            if (Diameter != em.Diameter)
                return false;
            if (Height != em.Height)
                return false;
            return true;
        }
    }
}
