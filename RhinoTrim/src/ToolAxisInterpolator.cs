/*
 * Spreads a few tool axes, each pinned to its nearest toolpath vertex, over every vertex of the
 * toolpath. Known axes are first placed into an array of unset vectors, and the first and last
 * known slots bound the range. Slots beyond that range are filled either by copying the boundary
 * axis or by rotating from the last axis back toward the first. Slots inside it are rotated
 * between their nearest known neighbours in proportion to distance along the polyline.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Collections;
using RhinoTrim.Models;

static class ToolAxisInterpolator
{
    /// <summary>
    /// Given a set of toolpath axis points and the tool axes set along them, generate a tool vector for every point.
    ///
    /// Points between the first and last known axes are interpolated between the neighbouring known axes; the points outside
    /// them take the nearest known axis, or are interpolated between the last and first axes for a straight drag bit.
    /// </summary>
    internal static Vector3d[] InterpolateAxes(Point3d[] toolAxisPoints, List<ToolAxis> toolAxis, Vector3d dragToolVector, bool straightDragBit)
    {
        var param = new Vector3d[toolAxisPoints.Length];
        for (int i = 0; i < toolAxisPoints.Length; i++)
            param[i] = Vector3d.Unset;

        var tpAxis = new Polyline(toolAxisPoints);
        foreach (var item in toolAxis)
        {
            // When two axes snap to the same vertex, the later one in the list wins.
            int ind = tpAxis.ClosestIndex(item.Point);
            if (ind != -1)
                param[ind] = item.Axis;
        }

        Vector3d frontAxis = Vector3d.Unset, endAxis = Vector3d.Unset;
        int frontIndex = -1, endIndex = -1;

        //Find the start vector.
        for (int i = 0; i < param.Length; i++)
        {
            if (param[i] != Vector3d.Unset)
            {
                frontAxis = param[i];
                frontIndex = i;
                break;
            }
        }

        //Find the end vector
        for (int i = param.Length - 1; i > -1; i--)
        {
            // Stopping at frontIndex leaves endIndex at -1 when only one vertex holds an axis, so
            // that case falls into the single-axis branch below.
            if (i == frontIndex)
                break;
            if (param[i] != Vector3d.Unset)
            {
                endAxis = param[i];
                endIndex = i;
                break;
            }
        }

        //Interpolate to the end vector in the beginning
        if (frontIndex == -1 && endIndex == -1)
        {
            for (int i = 0; i < param.Length; i++)
                param[i] = dragToolVector;
            return param.ToArray();
        }
        else if (frontIndex == -1 || endIndex == -1)
        {
            var v = frontIndex == -1 ? endAxis : frontAxis;
            for (int i = 0; i < param.Length; i++)
                param[i] = v;
            return param.ToArray();
        }
        else
        {
            if (straightDragBit)
            {
                // Each trailing slot gets the PolylineLengthBetween length from endIndex to it
                // over total, and each leading slot one minus its length to frontIndex over total,
                // so the two tails blend from endAxis toward frontAxis.
                var total = CurveGeometryHelpers.PolylineLengthBetween(toolAxisPoints, endIndex, frontIndex);
                for (int i = endIndex + 1; i < param.Length; i++)
                    param[i] = CurveGeometryHelpers.RotateTowardWithDocTolerance(endAxis, frontAxis, CurveGeometryHelpers.PolylineLengthBetween(toolAxisPoints, endIndex, i) / total);
                for (int i = 0; i < frontIndex; i++)
                    param[i] = CurveGeometryHelpers.RotateTowardWithDocTolerance(endAxis, frontAxis, (total - CurveGeometryHelpers.PolylineLengthBetween(toolAxisPoints, i, frontIndex)) / total);
            }
            else
            {
                for (int i = endIndex + 1; i < param.Length; i++)
                    param[i] = endAxis; 
                for (int i = 0; i < frontIndex; i++)
                    param[i] = frontAxis;
            }
        }

        //Interpolate
        var prior = frontAxis;
        var next = endAxis;
        var span = CurveGeometryHelpers.PolylineLengthBetween(toolAxisPoints, frontIndex, endIndex);
        for (int i = frontIndex + 1; i < endIndex; i++)
        {
            if (param[i] != Vector3d.Unset)
            {
                next = param[i];
                span = CurveGeometryHelpers.PolylineLengthBetween(toolAxisPoints, frontIndex, i);
                break;
            }
        }
        // A known interior slot resets prior to its own axis, restarts the distance count and
        // looks ahead for the next known axis; since endIndex holds an axis, that search stops
        // there at the latest.
        var priorDistance = 0d;
        for (int i = frontIndex + 1; i < endIndex; i++)
        {
            if (param[i] != Vector3d.Unset)
            {
                prior = param[i];
                priorDistance = 0d;
                for (int j = i + 1; j < param.Length; j++)
                {
                    if (param[j] != Vector3d.Unset)
                    {
                        next = param[j];
                        span = CurveGeometryHelpers.PolylineLengthBetween(toolAxisPoints, i, j);
                        break;
                    }
                }
                continue;
            }
            priorDistance += (toolAxisPoints[i - 1]).DistanceTo(toolAxisPoints[i]);
            // With known axes at vertices 0 and 4 and unit spacing, if PolylineLengthBetween gives
            // the summed edge lengths, span is 4 and vertices 1, 2 and 3 get fractions 0.25, 0.5
            // and 0.75.
            param[i] = CurveGeometryHelpers.RotateTowardWithDocTolerance(prior, next, priorDistance / span);
        }
        return param.ToArray();
    }
}
