/*
 * Flags edges of the offset polyline that lie over a tight bend of the original curve on the
 * chosen side, then groups consecutive flagged edges into index runs. For each edge it trims the
 * original between the parameters closest to the edge's two ends. It projects that piece onto a
 * plane whose normal comes from the two vertex tangents and samples its curvature. Each returned
 * pair holds the first flagged index and the first unflagged index after it, and on a closed curve
 * a run may wrap, giving a start above its end.
 */
using System.Collections.Generic;
using Rhino.Geometry;

static class CornerRunFinder
{
    private const double MAX_SPACING_PERCENT_OF_STROKE = 0.8;
    private static double MAX_SPIKE_SPACING = UnitConverter.ConvertToMillimeters(0.002);

    internal static List<int[]> FindCornerRuns(Curve original, Polyline offset, RhinoTrim.Models.CurveSide side, Vector3d[] tangents, double offsetDistance)
    {
        bool[] spikeNode = new bool[offset.Count];
        // Curvature above 0.8 / offsetDistance counts as tight: with an offset of 2 the limit is
        // 0.4, so any radius under 2.5 qualifies.
        var curvatureThreshold = MAX_SPACING_PERCENT_OF_STROKE / offsetDistance;
        double param;
        var startPoint = offset.PointAt(0);
        var previousPoint = startPoint;
        original.ClosestPoint(previousPoint, out param);
        var previousTangent = tangents[0];
        for (int j = 1; j < offset.Count; j++)
        {
            var currentPoint = offset.PointAt(j); //Point3d previous will be offset[j-1] by the end of this loop
            double newParam;
            original.ClosestPoint(currentPoint, out newParam);
            var currentTangent = tangents[j];
            var axis = CurveGeometryHelpers.GetTrimmedSegment(original, param, newParam);
            if (axis == null)
            {//This means that the point was out of axis curve bounds. Treat like a straight
                // The edge takes the previous edge's flag, and the first edge defaults to
                // unflagged.
                spikeNode[j - 1] = (j == 1) ? false : spikeNode[j - 2];
                previousPoint = currentPoint;
                param = newParam;
                previousTangent = currentTangent;
                continue;
            }
            var halfOut = CurveGeometryHelpers.RotateTowardWithDocTolerance(previousTangent, currentTangent, .5);
            var orthoPlane = Curve.ProjectToPlane(axis, new Plane(Point3d.Origin, CurveGeometryHelpers.RotateTowardWithDocTolerance(previousTangent, currentTangent, .5)));
            // When DivideByLength returns null, only the two domain ends are tested.
            double[] plenty_params = orthoPlane.DivideByLength(MAX_SPIKE_SPACING , true) ?? new double[] { orthoPlane.Domain[0], orthoPlane.Domain[1] };
            var spike = false;
            for (int k = 0; k < plenty_params.Length; k++)
            {
                Vector3d curvature = orthoPlane.CurvatureAt(plenty_params[k]);
                if (curvature.Length > curvatureThreshold)
                {
                    var centerMotion = CurveGeometryHelpers.CrossOnSide(orthoPlane.TangentAt(plenty_params[k]), halfOut, side, 1d);
                    curvature.Unitize();
                    // A bend only counts when the curvature vector points the same way as the
                    // side-dependent cross of the tangent with halfOut, so bends toward the other
                    // side are ignored.
                    if (centerMotion * curvature > 0)
                    {
                        spike = true;
                        break;
                    }
                }
            }
            spikeNode[j-1] = spike;
            previousPoint = currentPoint;
            param = newParam;
            previousTangent = currentTangent;
        }
        var retVal = new List<int[]>();
        var first = -1;
        bool inNode = false;
        // The last flag is never written by the loop above and stays false, so on an open curve
        // any run closes at the last index at the latest.
        var spikeNodeLength = spikeNode.Length;
        for (int i = 0; i < spikeNodeLength; i++)
        {
            if(spikeNode[i]){
                    if(!inNode){
                            if((i == 0) && original.IsClosed){ //Special case for the start of closed curves.
                                // A closed curve whose first edge is flagged continues a run from
                                // the end. The scan finds the last unflagged edge j, stops the
                                // main loop at j so those edges are not visited again, and starts
                                // the run just after j.
                                for(int j = spikeNode.Length -2; j > -1; j--){
                                    if(!spikeNode[j]){
                                            spikeNodeLength = j;
                                            inNode = true;
                                            // If the last written node is the non-spike one, the run
                                            // begins at 0.
                                            first = j < (spikeNode.Length -2)?(j + 1):0;
                                            break;
                                    }
                                }
                                continue;
                            }
                            first = i;
                            inNode = true;
                    }
                    continue;
            }
            if(!inNode){ 
                continue;
            }
            retVal.Add(new int[] {first, i});
            inNode = false;
        }
        return retVal;
    }
}
