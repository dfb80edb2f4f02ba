/*
 * A cut whose tool axis and orientation are read from its first point. It adds a path
 * simplification that drops line points lying inside a straight run. SimplifyPath replaces Points
 * with a new, shorter array and never removes arc start points.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using System.Collections.Generic;

namespace RhinoTrim.Models
{
    [Serializable]
    class ThreeAxisCut : Cut
    {

        internal ThreeAxisCut() { }

        internal ThreeAxisCut(ThreeAxisCut cut) :base(cut)
        { }

        internal ThreeAxisCut(SerializationInfo info, StreamingContext context) :
            base(info, context)
        { }

        /// <summary>
        /// Unset when Points is null.
        /// </summary>
        internal Vector3d ToolAxis => Points?[0].ToolAxis ?? Vector3d.Unset;
        internal Vector3d OrientationAxis => (Points?[0]?.Solution as FiveAxisMachineSolution)?.Orientation ?? Vector3d.Unset;

        internal override Move Duplicate() => new ThreeAxisCut(this);
        internal ThreeAxisCut CopyThreeAxis() => new ThreeAxisCut(this);
        /// <summary>
        /// From the starting pair found below, the method slides over the remaining points. When
        /// left-to-middle and middle-to-i are parallel within the angle tolerance, middle is marked
        /// for removal and only the right end advances. IsParallelTo must return 1, so reversals
        /// are kept. For example, (0,0), (1,0), (2,0), (2,1) loses (1,0).
        /// </summary>
        internal void SimplifyPath(double tolerance)
        {
            int leftIndex = -1,
                rightIndex = -1;

            // find the first two neighbouring points that are not arcs
            for (int i = 0; i < Count; i++)
            {
                if (leftIndex == -1)
                {
                    if (!Points[i].IsArcMove)
                        leftIndex = i;
                }
                else if (Points[i].IsArcMove)
                {
                    leftIndex = -1;
                }
                else
                {
                    rightIndex = i;
                    break;
                }
            }

            // if we don't get two valid values, then exit
            if (leftIndex == -1 || rightIndex == -1) return;

            // The tolerance used is the smaller of the argument and the active document's model
            // angle tolerance.
            if(RhinoDoc.ActiveDoc.ModelAngleToleranceRadians < tolerance)
            {
                tolerance = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            }

            var indicesToRemove = new List<int>();

            for(int i = rightIndex+1; i < Count; i++)
            {
                if (CheckIfOutlier(leftIndex, rightIndex, i, tolerance))
                {
                    indicesToRemove.Add(rightIndex);
                    rightIndex = i;
                }
                else
                {
                        leftIndex = rightIndex;
                        rightIndex = i;
                    
                }
            }

            // When nothing is marked, Points is left unchanged.
            if (indicesToRemove.Count <= 0) return;

            var cleanedMovePoints = new List<MovePoint>();
         
            for(int i = 0; i < Count; i++)
            {
                if (indicesToRemove.Contains(i))
                    continue;
                cleanedMovePoints.Add(Points[i]);
            }

            Points = cleanedMovePoints.ToArray();
        }

        /// <summary>
        /// Arc start points are never reported as outliers, so they are never removed.
        /// </summary>
        bool CheckIfOutlier(int left, int middle, int right, double testValue)
        {
            if (Points[middle].IsArcMove) return false;
            return new Vector3d(Points[middle].Point - Points[left].Point).IsParallelTo(new Vector3d(Points[right].Point - Points[middle].Point), testValue) == 1;
        }
    }
}
