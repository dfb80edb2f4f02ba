/*
 * Edits an end mill's diameter and length on the EndMill model held by the ToolEditor base. It
 * draws the tool as one rectangle, Diameter wide and Length tall, and moves currentZ down by
 * Length.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;
using Tool = RhinoTrim.Models.Tool;

internal class EndMillTool : ToolEditor
{
    protected EndMill endMill { get => this.Tool as EndMill; set => this.Tool = value; }

    public EndMillTool(ToolItem item) : base(item) { }

    protected override bool areParametersValid()
    {
        return this.Diameter > 0 && this.Length > 0;
    }

    protected override bool changesInvalidateToolpaths(Tool tool)
    {
        var compare = tool as RhinoTrim.Models.EndMill;
        // Length corresponds to the model's Height, so the other tool is compared on its Diameter
        // and Height.
        if(this.Diameter != compare.Diameter || this.Length != compare.Height)
            return true;
        return false;
    }

    protected override void PaintTool(Graphics graphics, float midpoint, ref float currentZ)
    {
        graphics.FillPolygon(Colors.LightGoldenrodYellow, new PointF[] {
            new PointF(midpoint - (float)(Diameter/2), currentZ),
            new PointF(midpoint + (float)(Diameter/2), currentZ),
            new PointF(midpoint + (float)(Diameter/2), currentZ - (float)Length),
            new PointF(midpoint - (float)(Diameter/2), currentZ - (float)Length) });
        currentZ -= (float)Length;
    }

    /// <summary>
    /// The setter writes into the model and, only on a real change, raises the Diameter
    /// notification and calls MarkDirty. Assigning the current value again does nothing.
    /// </summary>
    public double Diameter { get => endMill.Diameter; set { if (endMill.Diameter != value) { this.endMill.Diameter = value; OnPropertyChanged(RhinoTrim.Resources.PropName.Diameter); MarkDirty(); } } }

    public double Length { get => endMill.Height; set { if (endMill.Height != value) { this.endMill.Height = value; OnPropertyChanged(RhinoTrim.Resources.PropName.Length); MarkDirty(); } } }
}
