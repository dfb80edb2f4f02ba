/*
 * Stores one point of a toolpath: its location, tool axis, optional machine solution and, for a
 * point that starts an arc, the arc itself. The fields are NonSerialized and are written and read
 * through ISerializable under fixed string keys. Copying, translating and orientation lookup all
 * carry the machine solution along when there is one.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    [Serializable]
    class MovePoint : ISerializable
    {
        #region Serializeable Values
        [NonSerialized]
        internal Point3d Point;
        [NonSerialized]
        internal bool IsArcMove;
        [NonSerialized]
        internal Arc Arc;

        [NonSerialized]
        internal MachineSolution Solution = null;

        [NonSerialized]
        internal Vector3d ToolAxis;
        #endregion

        protected MovePoint() { }
        internal MovePoint(MovePoint template)
        {
            Point = template.Point;
            Arc = template.Arc;
            IsArcMove = template.IsArcMove;
            ToolAxis = template.ToolAxis;

            Solution = template.Solution?.Duplicate();
        }

        internal MovePoint(Point3d location, Vector3d toolAxis)
        {
            Point = location;
            Arc = Arc.Unset;
            IsArcMove = false;
            ToolAxis = toolAxis;
        }
        /// <summary>
        /// Point takes the arc's start or end. IsArcMove is true only for the start, so the end
        /// point stores the arc but is treated as a line point by Translate and by Move's curve
        /// building.
        /// </summary>
        internal MovePoint(Arc arc, bool isStart, Vector3d toolAxis)
        {
            Point = isStart? arc.StartPoint: arc.EndPoint;
            Arc = arc;
            IsArcMove = isStart;
            ToolAxis = toolAxis;
        }

        #region Constructors
        /// <summary>
        /// These keys must match the ones GetObjectData writes.
        /// </summary>
        internal MovePoint(SerializationInfo info, StreamingContext context)
        {
            Point = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, "_point");
            IsArcMove = DocumentResourceFiles.GetValueOrDefault<bool>(info, "_isArc");
            Arc = DocumentResourceFiles.GetValueOrDefault<Arc>(info, "_arc");
            ToolAxis = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "_toolAxis");
            Solution = DocumentResourceFiles.GetValueOrDefault<MachineSolution>(info, "_machineSolution");
        }
        
        /// <summary>
        /// Unset when there is no solution or the solution is not a FiveAxisMachineSolution.
        /// </summary>
        internal Vector3d OrientationAxis => (Solution as FiveAxisMachineSolution)?.Orientation ?? Vector3d.Unset;

        /// <summary>
        /// Returns a new instance on every call, with only Point set, to Point3d.Unset.
        /// </summary>
        internal static MovePoint Unset => new MovePoint { Point = Point3d.Unset };

        internal MovePoint Clone() => new MovePoint(this);

        internal void Translate(Vector3d translation)
        {
            Point += translation;

            // The stored arc is moved only for an arc start point; an end point's copy of the arc
            // is left where it was.
            if (IsArcMove)
                Arc.Transform(Transform.Translation(translation));

            Solution?.Shift(translation);
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_point", Point);
            info.AddValue("_isArc", IsArcMove);
            info.AddValue("_arc", Arc);
            info.AddValue("_toolAxis", ToolAxis);
            info.AddValue("_machineSolution", Solution);
        }
        #endregion
    }
}
