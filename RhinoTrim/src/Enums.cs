// The project's enums, written from their callers. Values that are saved as int (documents,
// post settings) or bound to a list index keep the order those callers rely on.

namespace RhinoTrim.Models
{
    /// <summary>
    /// Side of the path the tool runs on. The side radio list maps Left to 0 and Right to 1.
    /// Default is the side a new profile gets (Left), and Inside is the cutting side that the
    /// corner finder folds angles to (Left).
    /// </summary>
    internal enum CurveSide
    {
        Left,
        Right,
        Default = Left,
        Inside = Left
    }

    /// <summary>
    /// How a drill hole segment is travelled.
    /// </summary>
    internal enum DrillFeedRate
    {
        Rapid,
        Cutting,
        Dwell,
        ReverseCutting
    }

    internal enum ToolType
    {
        EndMill,
        BallEndMill,
        Disc,
        Drill
    }
}

internal enum ToolpathType
{
    TwoAxisProfile,
    ThreeAxisProfile,
    DiscProfile,
    FiveAxisProfile,
    TwoAxisDrilling,
    ThreeAxisDrilling,
    MultiAxisDrilling
}

/// <summary>
/// In the order of the operation list in the hole editor; Drill is the fallback.
/// </summary>
internal enum DrillTapOperation
{
    Drill,
    CounterSink,
    PeckDrill,
    Ream,
    Tap
}

/// <summary>
/// The closed-side radio list maps Outside to 0 and Inside to 1.
/// </summary>
internal enum ClosedCurveSide
{
    Outside,
    Inside
}

internal enum SafetyGeometry
{
    Plane,
    Sphere
}

/// <summary>
/// None mirrors about the custom plane picked by the user.
/// </summary>
internal enum WorldPlane
{
    None,
    XY,
    YZ,
    ZX
}

internal enum TransformType
{
    None,
    Copy,
    Rotate,
    Mirror
}

/// <summary>
/// How arc centres are written: I/J/K relative to the arc start, I/J/K as absolute centre
/// coordinates, or a radius word.
/// </summary>
internal enum ArcCenterFormat
{
    Incremental,
    Radius,
    Absolute
}

/// <summary>
/// Sign of the radius word for arcs sweeping more than 180 degrees.
/// </summary>
internal enum ArcRadiusOrientation
{
    Positive,
    Negative
}

/// <summary>
/// What separates the words of a block: a comma, a space or the post's delimiter character.
/// </summary>
internal enum DelimiterKind
{
    Comma,
    Space,
    Char
}

internal enum SpindleDirection
{
    CW,
    CCW
}

internal enum MachineType
{
    ThreeAxis,
    HeadHead
}

/// <summary>
/// Interval plays at machine feed rates over time (the panel's "Simulate With Machine");
/// Frequency steps point by point at a fixed rate (the panel's "Free Play").
/// </summary>
internal enum PlaybackMode
{
    Interval,
    Frequency,
    SimulateWithMachine = Interval,
    FreePlay = Frequency
}
