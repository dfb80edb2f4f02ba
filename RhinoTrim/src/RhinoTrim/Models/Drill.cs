/*
 * Models a catalog drill as a Tool with a diameter, a body length and a tip angle. Copies are made
 * by the copy constructor, Clone or CopyFrom. GetObjectData writes the same three values under
 * fixed keys, and the deserializing constructor reads them back. BuildToolBody revolves a pointed
 * profile into the body shape. Describe turns the values into one $TOOLDEF line whose height also
 * counts the shank components' lengths.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
namespace RhinoTrim.Models
{
    /// <summary>
    /// Represents a real drill, with its corresponding dimension, coming from the tool catalog.
    /// </summary>
    [Serializable]
    internal class Drill : Tool
    {
        /// <summary>
        /// The diameter of the tool.
        /// </summary>
        internal double Diameter;

        /// <summary>
        /// The length of the tool body, from the tip up to the top.
        /// </summary>
        internal double Length2;

        /// <summary>
        /// The tip angle of the tool, in degrees.
        /// </summary>
        internal double TipAngle;

        /// <summary>
        /// Gets the tip angle of the tool, in radians.
        /// </summary>
        internal double TaperAngleRadians
        {
            get
            {
                // Converts degrees to radians; a TipAngle of 118 gives about 2.06.
                return Math.PI / 180d * TipAngle;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Drill"/> class.
        /// </summary>
        internal Drill()
        {
            Kind = ToolType.Drill;
            Name = "Punta cilíndrica";
        }

        internal Drill(Drill original) : base(original)
        {
            Diameter = original.Diameter;
            Length2 = original.Length2;
            TipAngle = original.TipAngle;
        }

        internal Drill(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt)
        {
            // These keys must stay equal to the ones written in GetObjectData, or saved documents
            // load these fields with other values.
            Diameter = DocumentResourceFiles.GetValueOrDefault<double>(info, "TipoHerramientaATaladrarWidth");
            Length2 = DocumentResourceFiles.GetValueOrDefault<double>(info, "TipoHerramientaATaladrarHeight");
            TipAngle = DocumentResourceFiles.GetValueOrDefault<double>(info, "TipoHerramientaATaladrarTaperAngle");
        }

        internal override Tool Clone()
        {
            return new Drill(this);
        }

        internal override void CopyFrom(Tool original)
        {
            // A tool of any other kind is ignored and this drill keeps its values; the check also
            // guards the cast below.
            if (original.Kind != ToolType.Drill) return;
            base.CopyFrom(original);
            var o = original as Drill;
            Diameter = o.Diameter;
            Length2 = o.Length2;
            TipAngle = o.TipAngle;
        }

        internal override double ToolRadius()
        {
            return Diameter / 2;
        }

        internal override double GetShankLength()
        {
            return Length2;
        }

        internal override GeometryBase BuildToolBody()
        {
            // TaperHeight is the height of the cone under the tip: the radius divided by the
            // tangent of half the tip angle. Diameter 10 with TipAngle 90 gives 5 / tan 45° = 5,
            // and TipAngle 118 gives about 3.0. Angles at or beyond 0 and 180 leave it at 0, so
            // the profile runs straight out from the origin and the body has a flat bottom.
            double TaperHeight = 0.0;
            if (TipAngle < 180 && TipAngle > 0)
            {
                TaperHeight = Diameter / 2 / Math.Tan(Rhino.RhinoMath.ToRadians(TipAngle) / 2d);
            }
            // The profile runs from the tip on the axis out to the radius, up to Length2 and back
            // to the axis. It is then revolved about the world Z axis.
            return RevSurface.Create(new Rhino.Geometry.Polyline(new Point3d[]
            {
            Point3d.Origin,
            new Point3d(Diameter / 2, 0, TaperHeight),
            new Point3d(Diameter / 2, 0, Length2),
            new Point3d(0, 0, Length2)
            }), new Line(Point3d.Origin, new Point3d(0, 0, 1)));
        }

        internal override string Describe()
        {
            return Describe(Number);
        }

        internal override string Describe(int id)
        {
            // The height adds each shank component's Length to Length2, so Length2 50 with one
            // component 20 long gives 70. With id 3, Diameter 10 and TipAngle 118 the line reads
            // $TOOLDEF=3,63,190,10.00,118.00,70.00. The decimal separator follows the current
            // culture.
            double TotalHeight = Length2;
            foreach (var component in ShankComponents) TotalHeight += component.Length;
            return string.Format("$TOOLDEF={0},63,190,{1:0.00},{2:0.00},{3:0.00}", id, Diameter, TipAngle, TotalHeight);
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("TipoHerramientaATaladrarWidth", Diameter);
            info.AddValue("TipoHerramientaATaladrarHeight", Length2);
            info.AddValue("TipoHerramientaATaladrarTaperAngle", TipAngle);
        }

        internal override bool MatchesTool(object obj)
        {
            // A match needs the base match plus exact, unrounded equality of all three values.
            if (!base.MatchesTool(obj)) return false;
            var b = obj as Drill;
            return b != null && Diameter == b.Diameter && Length2 == b.Length2 && TipAngle == b.TipAngle;
        }
    }
}
