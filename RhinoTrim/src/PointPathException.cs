/*
 * Carries the given locations as points and a copy of the rejected curve; it differs from
 * PointSampleException only in its title.
 */
using System;
using Rhino.Geometry;

class PointPathException : ModelException
{
    internal override string Title { get { return "Beware the Out of Range Trim Curve."; } }
    internal PointPathException(Curve rejectCurve, Point3d[] locations) : base("Received Null from TrimCurve")
    {
        Points = locations;
        GeometryItems = new GeometryBase[]{ rejectCurve.DuplicateCurve()};
    }
}
