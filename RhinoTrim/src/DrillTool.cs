/*
 * Edits a drill's diameter, overall length and tip angle on the Drill model held by the ToolEditor
 * base, and draws its profile as a conical tip over a straight body. The setters raise a change
 * notification and call MarkDirty only on a real change. Length maps to the model's Length2, and
 * the angle maps to TipAngle.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;
using Tool = RhinoTrim.Models.Tool;
using System;

internal class DrillTool : ToolEditor
{
    protected Drill drill { get => this.Tool as Drill; set => this.Tool = value; }

    public DrillTool(ToolItem item) : base(item) { }

    protected override bool areParametersValid()
    {
        return this.Diameter > 0 && this.Length > 0 && this.TaperAngleDegrees > 0;
    }

    protected override bool changesInvalidateToolpaths(Tool tool)
    {
        var compare = tool as RhinoTrim.Models.Drill;
        if (this.Diameter != compare.Diameter || this.Length != compare.Length2 || this.TaperAngleDegrees != compare.TipAngle)
            return true;
        return false;
    }

    protected override void PaintTool(Graphics graphics, float midpoint, ref float currentZ)
    {
        double taperDepth = 0;
        // The cone is drawn only for angles strictly between 0 and 180, where the tangent of the
        // half-angle is finite and positive. Otherwise taperDepth stays 0 and the body takes the
        // whole length.
        if (this.TaperAngleDegrees > 0 && this.TaperAngleDegrees < 180)
        {
            // Cone height is the radius divided by the tangent of half the tip angle. Example:
            // with Diameter 10 and angle 90, 5 / tan 45 = 5, so the apex sits at currentZ and the
            // base lies 5 below it.
            taperDepth = Diameter / 2 / Math.Tan(TaperAngleDegrees * Math.PI / 180 / 2);
            graphics.FillPolygon(Colors.LightGoldenrodYellow, new PointF[] {
                new PointF(midpoint, currentZ),
                new PointF(midpoint + (float)(Diameter/2), currentZ - (float)taperDepth),
                new PointF(midpoint - (float)(Diameter/2), currentZ - (float)taperDepth) });
            currentZ -= (float)taperDepth;
        }
        // The body covers only Length - taperDepth, so tip and body together span Length, and
        // currentZ ends Length below its starting value.
        graphics.FillPolygon(Colors.LightGoldenrodYellow, new PointF[] {
                new PointF(midpoint - (float)(Diameter/2), currentZ),
                new PointF(midpoint + (float)(Diameter/2), currentZ),
                new PointF(midpoint + (float)(Diameter/2), currentZ - (float)(Length - taperDepth)),
                new PointF(midpoint - (float)(Diameter/2), currentZ - (float)(Length - taperDepth)) });
        currentZ -= (float)(Length - taperDepth);
    }

    public double Diameter { get => drill.Diameter; set { if (drill.Diameter != value) { this.drill.Diameter = value; OnPropertyChanged(RhinoTrim.Resources.PropName.Diameter); MarkDirty(); } } }

    public double Length { get => drill.Length2; set { if (drill.Length2 != value) { this.drill.Length2 = value; OnPropertyChanged(RhinoTrim.Resources.PropName.Length); MarkDirty(); } } }

    public double TaperAngleDegrees { get => drill.TipAngle; set { if (drill.TipAngle != value) { this.drill.TipAngle = value; OnPropertyChanged(RhinoTrim.Resources.PropName.TaperAngle); MarkDirty(); } } }
}
