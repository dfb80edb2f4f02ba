/*
 * Signals an offset that lands on the wrong side of the source contour, carrying a copy of the
 * curve and a 10 by 10 plane surface centred on the given plane's origin for display.
 */
using Rhino.Geometry;

class CurveSurfaceException : ModelException
{
    internal override string Title { get { return "Directional Vacillation around CurveSide."; } }

    internal CurveSurfaceException(Curve exceptionCurve, Plane boundingBoxPlane) : base("The resulting offset is on the wrong side of the original contour. Creating a plane at extreme world coordinates as your reference plane will have this effect."){ 
        this.GeometryItems = new GeometryBase[] { exceptionCurve.DuplicateCurve(), new PlaneSurface(boundingBoxPlane, new Interval(-5, 5), new Interval(-5, 5)) };
    }
}
