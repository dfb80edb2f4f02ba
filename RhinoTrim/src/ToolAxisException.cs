/*
 * Carries a tool-axis error with one point and a line from it along the side-of-bit direction, for
 * display.
 */
using System;
using Rhino.Geometry;

class ToolAxisException : ModelException
{
    internal override string Title { get { return "Performing 3+1 Operation on Unexpectedly Positioned Z Object."; } }
    /// <summary>
    /// The message is assembled from the evaluation location, toolpath name, expected value and Z
    /// depth, each inserted as given.
    /// </summary>
    internal ToolAxisException(string evaluationLocation, string toolpath, double expectation, double zDepth, Point3d inPoint, Vector3d sideOfBitDirection) : base(
                                          string.Concat("You evaluated your output at ", evaluationLocation, ". ", string.Format("Your Toolpath {0} was expected at {1}. Your Z-Depth was {2}", toolpath, expectation, zDepth)))
    {
        Lines = new Line[] { new Line(inPoint, inPoint + sideOfBitDirection) };
        Points = new Point3d[] { inPoint };
    }
    /// <summary>
    /// This overload takes a ready-made message and records the same point and line.
    /// </summary>
    internal ToolAxisException(Point3d evaluationLocation, Vector3d sideOfBitDirection, string message) : base(message)
    {
        Lines = new Line[] { new Line(evaluationLocation, evaluationLocation + sideOfBitDirection) };
        Points = new Point3d[] { evaluationLocation };
    }
}
