/*
 * Edits a disc cutter, and an optional under-shank section above it, on the Disc model held by the
 * ToolEditor base. The setters raise a change notification and call MarkDirty only when the value
 * differs. PaintTool stacks the under-shank and the disc downward from currentZ.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.Models;
using Tool = RhinoTrim.Models.Tool;

internal class DiscTool : ToolEditor
{
    protected Disc disc { get => this.Tool as Disc; set => this.Tool = value; }

    public DiscTool(ToolItem item) : base(item) { }

    protected override bool areParametersValid()
    {
        // Only the disc itself is checked. Under-shank values of zero are allowed, and PaintTool
        // then skips that section.
        return this.Diameter > 0 && this.Width > 0;
    }

    protected override bool changesInvalidateToolpaths(Tool tool)
    {
        var compare = tool as RhinoTrim.Models.Disc;
        // All four editable values are compared, so changing either under-shank value also reports
        // that toolpaths are invalidated.
        if (this.Diameter != compare.Diameter || this.Width != compare.Thickness || this.UnderShankDiameter != compare.UnderShankDiameter || this.UnderShankLength != compare.UnderShankLength)
            return true;
        return false;
    }

    protected override void PaintTool(Graphics graphics, float midpoint, ref float currentZ)
    {
        // The grey under-shank is drawn only when both its diameter and length are positive.
        // Example: with an under-shank of 4 by 10, a disc of 30 by 2 and currentZ 0, the grey
        // section is 4 wide from 0 to -10, the disc is 30 wide from -10 to -12, and currentZ ends
        // at -12.
        if (UnderShankDiameter > 0)
        {
            if (UnderShankLength > 0)
            {
                graphics.FillPolygon(Colors.LightGrey, new PointF[] {
                    new PointF(midpoint - (float)(UnderShankDiameter/2), currentZ),
                    new PointF(midpoint + (float)(UnderShankDiameter/2), currentZ),
                    new PointF(midpoint + (float)(UnderShankDiameter/2), currentZ - (float)UnderShankLength),
                    new PointF(midpoint - (float)(UnderShankDiameter/2), currentZ - (float)UnderShankLength) });
                currentZ -= (float)UnderShankLength;
            }
        }
        graphics.FillPolygon(Colors.LightGoldenrodYellow, new PointF[] {
                new PointF(midpoint - (float)(Diameter/2), currentZ),
                new PointF(midpoint + (float)(Diameter/2), currentZ),
                new PointF(midpoint + (float)(Diameter/2), currentZ - (float)Width),
                new PointF(midpoint - (float)(Diameter/2), currentZ - (float)Width) });
        currentZ -= (float)Width;
    }

    public double Diameter { get => disc.Diameter; set { if (disc.Diameter != value) { this.disc.Diameter = value; OnPropertyChanged(RhinoTrim.Resources.PropName.Diameter); MarkDirty(); } } }

    /// <summary>
    /// Width is stored as the model's Thickness but is announced under the EdgeThickness property
    /// name.
    /// </summary>
    public double Width { get => disc.Thickness; set { if (disc.Thickness != value) { this.disc.Thickness = value; OnPropertyChanged(RhinoTrim.Resources.PropName.EdgeThickness); MarkDirty(); } } }

    public double UnderShankDiameter { get => disc.UnderShankDiameter; set { if (disc.UnderShankDiameter != value) { this.disc.UnderShankDiameter = value; OnPropertyChanged(RhinoTrim.Resources.PropName.UnderShankDiameter); MarkDirty(); } } }

    public double UnderShankLength { get => disc.UnderShankLength; set { if (disc.UnderShankLength != value) { this.disc.UnderShankLength = value; OnPropertyChanged(RhinoTrim.Resources.PropName.UnderShankLength); MarkDirty(); } } }
}
