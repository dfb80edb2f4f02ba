/*
 * Reports an offset distance the contour cannot take, formatting that length into the message and
 * keeping a copy of the contour as geometry.
 */
using System;
using Rhino.Geometry;
using Rhino.Collections;

class OffsetException : ModelException
{
    internal override string Title { get { return "Correcting Broken Contours is Unsupported"; } }
    internal OffsetException(double offsetLength, Curve contour) : base(String.Format("Exact offsets closer to than {0} cannot be made on contour. Please adjust your offsetDistance.", offsetLength))
    {
        this.GeometryItems = new GeometryBase[] { contour.DuplicateCurve()};
    }
}
