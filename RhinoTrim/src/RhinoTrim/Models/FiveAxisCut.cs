/*
 * Holds a five-axis cutting move and can thin its point list. It removes interior points that lie
 * on a straight run and share the same tool axis and machine solution as their neighbours.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class FiveAxisCut : Cut
    {
        internal FiveAxisCut() : base()
        { }

        internal FiveAxisCut(FiveAxisCut move) : base(move)
        { }

        internal FiveAxisCut(
          System.Runtime.Serialization.SerializationInfo info, 
          System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        internal override Move Duplicate()
        {
            return new FiveAxisCut(this);
        }

        internal FiveAxisCut CopyCut()
        {
            return new FiveAxisCut(this);
        }

        internal void SimplifyPath(double angle_tol)
        {
            if (Count < 3)
                return;

            // Uses the smaller of the requested tolerance and the document's angle tolerance, so
            // the document setting caps how much is removed.
            double doc_angle_tol = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            if (doc_angle_tol < angle_tol)
                angle_tol = doc_angle_tol;

            var s = new List<int>();
            // prev is the last kept point and curr is the candidate; a collinear candidate is
            // dropped while prev stays put. For example, with four collinear points, 1 and then 2
            // are dropped, keeping 0 and 3. The first and last points are never dropped.
            int prev = 0;
            int curr = 1;
            for (int next = 2; next < Count; next++)
            {
                if (AreCollinear(prev, curr, next, angle_tol))
                    s.Add(next - 1);
                else
                    prev = curr;

                curr = next;
            }

            if (s.Count > 0)
            {
                var ps = new List<MovePoint>();
                for (int i = 0; i < Count; i++)
                {
                    if (s.Contains(i))
                        continue;

                    ps.Add(Points[i]);
                }
                Points = ps.ToArray();
            }
        }

        private bool AreCollinear(int i, int j, int k, double angle_tol)
        {
            var a = Points[i];
            var b = Points[j];
            var c = Points[k];

            // Tool axes must match exactly, with no tolerance.
            if (a.ToolAxis != b.ToolAxis || a.ToolAxis != c.ToolAxis)
                return false;

            // IsParallelTo returns 1 only for vectors pointing the same way, so a reversal of
            // direction keeps the middle point.
            if (new Vector3d(b.Point - a.Point).IsParallelTo(new Vector3d(c.Point - b.Point), angle_tol) != 1)
                return false;

            return a.Solution.IsEqualTo(b.Solution) && a.Solution.IsEqualTo(c.Solution);
        }

    }
}
