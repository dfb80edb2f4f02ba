using Rhino.Geometry;

/// <summary>
/// What collides with what: the tool's shank or holder (its cutting geometry) or the machine head
/// against the workpiece or the clamping (the machine's table geometry).
/// </summary>
internal enum ClashKind
{
    ShankVsWorkpiece,
    ShankVsClamping,
    HolderVsWorkpiece,
    HolderVsClamping,
    MachineVsWorkpiece,
    MachineVsClamping
}

/// <summary>
/// A run of consecutive samples with one kind of clash, from a start segment (step index) and
/// length along it to an end segment and length.
/// </summary>
internal struct ClashSpan
{
    internal int StartSegment;
    internal Point3d StartPoint;
    internal double StartParameter;
    internal int EndSegment;
    internal Point3d EndPoint;
    internal double EndParameter;
    internal ClashKind Kind;
}
