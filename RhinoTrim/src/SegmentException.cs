/*
 * Reports two points that were expected to coincide, storing both so they can be shown, under a
 * fixed message.
 */
using Rhino.Geometry;
using Rhino.Collections;

class SegmentException : ModelException
{
    internal override string Title { get { return "Two locations do not match."; } }
    internal SegmentException(Point3d location, Point3d second) : base("Even a 0 Unit offset should Exactly Reach Start and End Points of the input.")
    {
        Points = new Point3d[] { location, second };
    }
}
