/*
 * Scales a length by a factor chosen from the active Rhino document's model unit system; for
 * example, 2.0 in a millimeter model returns 50.8, and units not listed return the value
 * unchanged.
 */
using Rhino;
using Rhino.UI;

internal static class UnitConverter
{
    internal static double ConvertToMillimeters(double v)
    {
        switch (RhinoDoc.ActiveDoc.ModelUnitSystem)
        {
            case UnitSystem.Millimeters:
                return 25.4 * v;
            case UnitSystem.Inches:
                return v;
            case UnitSystem.Feet:
                return v / 12.0;
            case UnitSystem.Decimeters:
                return 0.254 * v;
            default:
                return v;
        }
    }
}
