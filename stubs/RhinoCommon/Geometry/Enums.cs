// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>How Curve.Offset fills the gap at a convex corner.</summary>
    public enum CurveOffsetCornerStyle
    {
        /// <summary>No corner style chosen: the stand-in treats it as Sharp.</summary>
        None = 0,
        /// <summary>Extend the offset pieces until they meet.</summary>
        Sharp = 1,
        /// <summary>Fill with an arc of radius equal to the offset distance.</summary>
        Round = 2,
    }

    /// <summary>Direction of a closed curve seen from above its up vector.</summary>
    public enum CurveOrientation
    {
        Undefined = 0,
        Clockwise = -1,
        CounterClockwise = 1,
    }

    [Flags]
    public enum CurveSimplifyOptions
    {
        SplitAtFullyMultipleKnots = 1,
        RebuildLines = 2,
        RebuildArcs = 4,
        Merge = 32,
    }

    /// <summary>Continuity tests for Curve.GetNextDiscontinuity.</summary>
    public enum Continuity
    {
        /// <summary>Tangent direction breaks; the end of an open curve and a kinked seam also count.</summary>
        G1_locus_continuous = 9,
    }

    /// <summary>Identifies a part (face, edge, ...) of a geometry object.</summary>
    [Serializable]
    public struct ComponentIndex
    {
        internal int m_type;
        internal int m_index;

        internal ComponentIndex(int type, int index)
        {
            m_type = type;
            m_index = index;
        }
    }
}
