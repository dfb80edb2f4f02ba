/*
 * Models a disc cutter as a Tool with a diameter, a thickness and an optional narrower under-shank
 * hanging below z 0. It extends the base copy, serialization and match logic with these four
 * values. It builds a revolved body whose profile is stepped when the under-shank is present and a
 * plain rectangle otherwise. BuildUnderShankGeometry revolves the under-shank on its own. The
 * values are stored under the keys "Width", "Height", "Underbody" and "Underheight".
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
    class Disc : Tool
    {
        internal double Diameter;
        internal double Thickness;
        /// <summary>
        /// Diameter of the under-shank below the disc. BuildToolBody may overwrite it, so it can
        /// change after the tool is built.
        /// </summary>
        internal double UnderShankDiameter;
        internal double UnderShankLength;

        /// <summary>
        /// True only when both under-shank values are positive. A zero or negative value in either
        /// one switches off the stepped profile and makes BuildUnderShankGeometry return null.
        /// </summary>
        internal bool HasUnderShank { get { return UnderShankDiameter > 0 && UnderShankLength > 0; } }

        internal Disc()
            : base()
        {
            Kind = ToolType.Disc;
            Name = StringTable.Get(115);
        }

        internal Disc(Disc disc)
            : base(disc)
        {
            Diameter = disc.Diameter;
            Thickness = disc.Thickness;
            UnderShankDiameter = disc.UnderShankDiameter;
            UnderShankLength = disc.UnderShankLength;
        }

        internal Disc(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Diameter = DocumentResourceFiles.GetValueOrDefault<double>(info, "Width");
            Thickness = DocumentResourceFiles.GetValueOrDefault<double>(info, "Height");
            UnderShankDiameter = DocumentResourceFiles.GetValueOrDefault<double>(info, "Underbody");
            UnderShankLength = DocumentResourceFiles.GetValueOrDefault<double>(info, "Underheight");
        }

        internal override Tool Clone()
        {
            return new Disc(this);
        }

        internal override void CopyFrom(Tool tool)
        {
            // A tool of another Kind leaves this disc unchanged, base fields included; the cast
            // below relies on the Kind matching.
            if (tool.Kind != ToolType.Disc)
                return;
            base.CopyFrom(tool);
            Disc disc = (Disc)tool;
            Diameter = disc.Diameter;
            Thickness = disc.Thickness;
            UnderShankDiameter = disc.UnderShankDiameter;
            UnderShankLength = disc.UnderShankLength;
        }

        internal override double ToolRadius()
        {
            return Diameter / 2;
        }
        /// <summary>
        /// The top face at Thickness is where shank geometry begins; the under-shank below z 0 does
        /// not shift it.
        /// </summary>
        internal override double GetShankLength()
        {
            return Thickness;
        }

        internal override GeometryBase BuildToolBody()
        {
            if (HasUnderShank)
            {
                // Equal diameters would make the step points at z 0 coincide, so the under-shank
                // is shrunk slightly. The field itself is changed: 40 becomes 39.96 and stays that
                // way for later matching and serialization.
                if (UnderShankDiameter == Diameter)
                    UnderShankDiameter = 0.999 * Diameter;
                List<Point3d> pts;
                pts = new List<Point3d>();
                // The stepped profile climbs from the axis under the under-shank to the disc top.
                // With Diameter 40, Thickness 5, UnderShankDiameter 10 and UnderShankLength 8 it
                // runs (0,0,-8), (5,0,-8), (5,0,0), (20,0,0), (20,0,5), (0,0,5).
                pts.Add(new Point3d(0, 0, -UnderShankLength));
                pts.Add(new Point3d(UnderShankDiameter / 2, 0, -UnderShankLength));
                pts.Add(new Point3d(UnderShankDiameter / 2, 0, 0));
                pts.Add(new Point3d(Diameter / 2, 0, 0));
                pts.Add(new Point3d(Diameter / 2, 0, Thickness));
                pts.Add(new Point3d(0, 0, Thickness));
                Line axis = new Line(Point3d.Origin, new Point3d(0, 0, 1));
                RevSurface rs = RevSurface.Create(new Polyline(pts), axis);
                return rs;
            }
            else
            {
                List<Point3d> pts;
                pts = new List<Point3d>();
                // Plain disc profile: a rectangle from z 0 to Thickness at radius Diameter/2,
                // closed on the axis at both ends.
                pts.Add(new Point3d(0, 0, 0));
                pts.Add(new Point3d(Diameter / 2, 0, 0));
                pts.Add(new Point3d(Diameter / 2, 0, Thickness));
                pts.Add(new Point3d(0, 0, Thickness));
                Line axis = new Line(Point3d.Origin, new Point3d(0, 0, 1));
                RevSurface rs = RevSurface.Create(new Polyline(pts), axis);
                return rs;
            }
        }

        /// <summary>
        /// Revolves only the under-shank cylinder, from -UnderShankLength up to z 0, using the same
        /// points as the lower part of the stepped body.
        /// </summary>
        internal GeometryBase BuildUnderShankGeometry()
        {
            if (!HasUnderShank)
                return null;
            List<Point3d> pts;
            pts = new List<Point3d>();
            pts.Add(new Point3d(0, 0, -UnderShankLength));
            pts.Add(new Point3d(UnderShankDiameter / 2, 0, -UnderShankLength));
            pts.Add(new Point3d(UnderShankDiameter / 2, 0, 0));
            pts.Add(new Point3d(0, 0, 0));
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
            // The reported length is Thickness plus every shank component's Length;
            // UnderShankLength is not added.
            double sumLength = Thickness;
            foreach (ToolComponent tc in ShankComponents)
                sumLength += tc.Length;
            // The format receives four values in this order: display number, diameter, thickness
            // and total length.
            string result = String.Format(StringTable.Get(150), new object[] { order, Diameter, Thickness, sumLength});
            return result;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Width", Diameter);
            info.AddValue("Height", Thickness);
            info.AddValue("Underbody", UnderShankDiameter);
            info.AddValue("Underheight", UnderShankLength);
        }

        internal override bool MatchesTool(object obj)
        {
            if (!base.MatchesTool(obj))
                return false;
            Disc disc = obj as Disc;
            if (disc == null)
                return false;
            if (Diameter != disc.Diameter)
                return false;
            if (Thickness != disc.Thickness)
                return false;
            // Under-shank values are compared as stored, so a disc whose diameter BuildToolBody
            // has already nudged no longer matches an equal disc that has not been built.
            if (UnderShankDiameter != disc.UnderShankDiameter)
                return false;
            if (UnderShankLength != disc.UnderShankLength)
                return false;
            return true;
        }
    }
}
