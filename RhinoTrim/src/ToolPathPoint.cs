using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using System;
using RhinoTrim.Models;

/// <summary>
/// A tool path point represents a single point on a simulated tool path
/// </summary>
internal struct ToolPathPoint
{
    //Fields


    private int index;
    private MovePoint movePoint;
    private Point3d point;
    /// <summary>
    /// Stored beside Point so that each point can be handled on its own without looking up its
    /// neighbour.
    /// </summary>
    private Point3d nextPoint;
    private double pointParam;
    private bool isPointAtMovePoint;
    private Vector3d toolAxis;
    private Vector3d orientationAxis;
    private MachineSolution machineSolution;
    /// <summary>
    /// Reconfiguration points are inserted points; Index does not count them, so Index is not the
    /// position in the path's point list.
    /// </summary>
    private bool inReconfigure;
    /// <summary>
    /// Null in Unset, so callers must check for null before they enumerate it.
    /// </summary>
    private List<ClashSpan> activeCollisions;

    //Properties

    /// <summary>
    /// The index of this tool path point, not accounting for reconfiguration ones
    /// </summary>
    internal int Index
    {
        get { return index; }
        set { index = value; }
    }

    /// <summary>
    /// The move point containing this tool path point
    /// </summary>
    internal MovePoint MovePoint
    {
        get { return movePoint; }
        set { movePoint = value; }
    }

    /// <summary>
    /// The point on the raster this tool path point represents
    /// </summary>
    internal Point3d Point
    {
        get { return point; }
        set { point = value; }
    }

    /// <summary>
    /// The point on the raster for the tool path point after this one
    /// </summary>
    internal Point3d NextPoint
    {
        get { return nextPoint; }
        set { nextPoint = value; }
    }

    /// <summary>
    /// The parameter value of this point
    /// </summary>
    internal double PointParam
    {
        get { return pointParam; }
        set { pointParam = value; }
    }

    /// <summary>
    /// Whether or not this point has the exact location of its move point
    /// </summary>
    internal bool IsPointAtMovePoint
    {
        get { return isPointAtMovePoint; }
        set { isPointAtMovePoint = value; }
    }

    /// <summary>
    /// The unit vector describing the tool axis, the axis of rotation for the primary rotary axis of the machine.
    /// </summary>
    internal Vector3d ToolAxis
    {
        get { return toolAxis; }
        set { toolAxis = value; }
    }

    /// <summary>
    /// The unit vector describing the orientation axis, the axis of rotation for the secondary rotary axis of the machine
    /// </summary>
    internal Vector3d OrientationAxis
    {
        get { return orientationAxis; }
        set { orientationAxis = value; }
    }

    /// <summary>
    /// The <see cref="RhinoTrim.Models.MachineSolution"/> describing the translary and rotary position of the tool path point
    /// </summary>
    internal MachineSolution MachineSolution
    {
        get { return machineSolution; }
        set { machineSolution = value; }
    }

    /// <summary>
    /// Whether or not this tool path point is a "reconfiguration point" created to avoid collisions
    /// </summary>
    internal bool InReconfigure
    {
        get { return inReconfigure; }
        set { inReconfigure = value; }
    }

    /// <summary>
    /// A list of <see cref="ClashSpan"/> instances for this tool path point, which are colliding at this point
    /// </summary>
    internal List<ClashSpan> ActiveCollisions
    {
        get { return activeCollisions; }
        set { activeCollisions = value; }
    }

    /// <summary>
    /// The position for the primary rotary axis for this tool path point in degrees. If the <see cref="MachineSolution"/> is 6 axis or not set, will return 0.
    /// </summary>
    internal double PrimaryAxisAngle
    {
        get
        {
            // Only a FiveAxisMachineSolution carries rotary angles here; a null solution or any
            // other type gives 0, so 0 is not proof that the axis is really at zero degrees.
            return (MachineSolution is FiveAxisMachineSolution solution5) ? solution5.PrimaryAxisAngles[0] : 0;
        }
    }

    /// <summary>
    /// The position for the secondary rotary axis for this tool path point in degrees. If the <see cref="MachineSolution"/> is 6 axis or not set, will return 0.
    /// </summary>
    internal double SecondaryAxisAngle
    {
        get
        {
            // Same rule as PrimaryAxisAngle: null or a non five axis solution reads as 0 degrees.
            return (MachineSolution is FiveAxisMachineSolution solution5) ? solution5.SecondaryAxisAngle : 0;
        }
    }

    /// <summary>
    /// A fresh instance, so every caller gets its own copy. Index -1 and PointParam double.MinValue
    /// lie outside the values a sampled point takes, so a caller can tell this marker apart from a
    /// real point without checking every field.
    /// </summary>
    internal static ToolPathPoint Unset
    {
        get
        {
            ToolPathPoint ret = new ToolPathPoint
            {
                Index = -1,
                MovePoint = MovePoint.Unset,
                Point = Point3d.Unset,
                NextPoint = Point3d.Unset,
                PointParam = double.MinValue,
                IsPointAtMovePoint = false,
                ToolAxis = Vector3d.Unset,
                OrientationAxis = Vector3d.Unset,
                MachineSolution = null,
                InReconfigure = false,
                ActiveCollisions = null
            };
            return ret;
        }
    }

    /// <summary>
    /// Equality goes through the struct's default Equals, which compares every field;
    /// MachineSolution and ActiveCollisions are compared as references, so two points holding equal
    /// but separate lists are not equal.
    /// </summary>
    public static bool operator ==(ToolPathPoint sp1, ToolPathPoint sp2)
    {
        return sp1.Equals(sp2);
    }

    public static bool operator !=(ToolPathPoint sp1, ToolPathPoint sp2)
    {
        return !sp1.Equals(sp2);
    }
}
