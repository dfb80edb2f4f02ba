// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    /// <summary>The vertices of a Mesh.</summary>
    [Serializable]
    internal class MeshVertexList : List<Point3d>
    {
        internal MeshVertexList()
        {
        }

        internal MeshVertexList(IEnumerable<Point3d> points) : base(points)
        {
        }
    }
}
