/*
 * Carries an index range as a start and end pair, plus two points with direction vectors that are
 * drawn as lines for display.
 */
using Rhino.Geometry;
using Rhino.Collections;

class StraddleException : InputException
{
    internal int[] Indices;
    internal override string Title { get { return "RhinoTrim expects Correction for Non-Absolute Piecewise Continuity."; } }
    internal StraddleException(int[] indices, Point3d fromOut, Vector3d outVector, Point3d fromIn, Vector3d inVector) : base(":(")
    {
        Indices = indices;
        Lines = new Line[]{ new Line(fromOut, fromOut + outVector), new Line(fromIn, fromIn + inVector)};
        Points = new Point3d[] { fromOut, fromIn };
    }
    /// <summary>
    /// A range whose end is below its start wraps past index 0.
    /// </summary>
    bool StraddlesStartPoint { get { return Indices[1] < Indices[0]; } }
    /// <summary>
    /// Reports whether the other range lies inside this one, where a wrapping range covers its
    /// start to the end and then 0 to its end: [8,2] contains [9,10] and [0,1] but not [3,5].
    /// </summary>
    internal bool OverlapsWith(StraddleException exception)
    {
        if (this.StraddlesStartPoint)
        {
            if (!exception.StraddlesStartPoint)
            {
                if (exception.Indices[0] < Indices[0])
                    return exception.Indices[1] <= Indices[1];
                return true;
            }
            else
            {
                if (exception.Indices[0] < Indices[0])
                    return false;
                return exception.Indices[1] <= Indices[1];
            }
        }
        if (exception.StraddlesStartPoint)
            return false;
        else if (exception.Indices[0] < Indices[0])
            return false;
        return exception.Indices[1] <= Indices[1];
    }
}
