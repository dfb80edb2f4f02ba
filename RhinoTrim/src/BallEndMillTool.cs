/*
 * Edits a ball end mill's diameter and length on the BallEndMill model held by the ToolEditor
 * base, and draws its profile. The setters write into the model, and only when the value changes
 * do they raise a change notification and call MarkDirty. PaintTool draws a rounded tip over a
 * straight body and moves currentZ down by the full length.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;
using Tool = RhinoTrim.Models.Tool;

internal class BallEndMillTool : ToolEditor
{
    protected BallEndMill ballEndMill { get => this.Tool as BallEndMill; set => this.Tool = value; }

    public BallEndMillTool(ToolItem item) : base(item) { }

    protected override bool areParametersValid()
    {
        // Length must exceed the radius because PaintTool uses the first Diameter/2 of it for the
        // rounded tip and draws the straight body over the rest.
        return this.Diameter > 0 && this.Length > this.Diameter/2;
    }

    protected override bool changesInvalidateToolpaths(Tool tool)
    {
        var compare = tool as RhinoTrim.Models.BallEndMill;
        if (this.Diameter != compare.Diameter || this.Length != compare.Height)
            return true;
        return false;
    }

    protected override void PaintTool(Graphics graphics, float midpoint, ref float currentZ)
    {
        // Example: with Diameter 6, Length 20 and currentZ 0, the half-disc's bounding square
        // spans -6 to 0 around a centre at -3, the body spans -3 to -20, and currentZ ends at -20.
        float xDisk = (float)Diameter/2;
        graphics.FillPie(Colors.LightGoldenrodYellow, midpoint - xDisk, currentZ - (float)Diameter, (float)Diameter, (float)Diameter, 0, 180);
        graphics.FillPolygon(Colors.LightGoldenrodYellow, new PointF[] {
            new PointF(midpoint - (float)(Diameter/2), currentZ - xDisk),
            new PointF(midpoint + (float)(Diameter/2), currentZ - xDisk),
            new PointF(midpoint + (float)(Diameter/2), currentZ - (float)Length),
            new PointF(midpoint - (float)(Diameter/2), currentZ - (float)Length) });
        currentZ -= (float)Length;
    }

    public double Diameter { get => ballEndMill.Diameter; set { if (ballEndMill.Diameter != value) { this.ballEndMill.Diameter = value; OnPropertyChanged(RhinoTrim.Resources.PropName.Diameter); MarkDirty(); } } }

    public double Length { get => ballEndMill.Height; set { if (ballEndMill.Height != value) { this.ballEndMill.Height = value; OnPropertyChanged(RhinoTrim.Resources.PropName.Length); MarkDirty(); } } }
}
