/*
 * Carries the given locations as points and a copy of the rejected curve, with the same fixed
 * message as PointPathException.
 */
using System;
using Rhino.Geometry;

class PointSampleException : ModelException
{
    internal override string Title { get { return "Geometric Anomaly Exception"; } }
    internal PointSampleException(Curve rejectCurve, Point3d[] locations) : base("Received Null from TrimCurve")
    {
        Points = locations;
        GeometryItems = new GeometryBase[]{ rejectCurve.DuplicateCurve()};
    }
}
