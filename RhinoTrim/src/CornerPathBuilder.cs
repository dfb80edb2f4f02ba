/*
 * Builds the points for an offset-curve preview. The offset distance is the tool radius plus an
 * expansion distance. Stretches near internal corners and tight bends are replaced by blend spans.
 * Every position is a normalized arc-length fraction of the input curve in [0, 1], and it wraps
 * across the seam on closed curves. Constructing CornerSolver maps the tool axes onto the curve,
 * finds high-curvature regions and G1 corners, and reports them. BuildCornerPath then asks the
 * solver for a span at each feature, trying a fillet first and a contact-distance search second.
 * It merges overlapping spans, sorts them by start, and has the solver emit offset points for the
 * gaps between spans, plus each span's corner point.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using RhinoTrim.Models;
using System;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Contains functions for determining the points to display for an offset curve preview.
/// </summary>
internal static class CornerPathBuilder
{
    /// <summary>
    /// Gets the points to display for an offset curve preview.
    /// </summary>
    internal static List<PathPoint> BuildCornerPath(Curve inputCurve, List<ToolAxis> toolPath, double toolRadius, CurveSide curveSide,
                                     double stepLength, double axisOffset, double distance, double relCurveTol)
    {
        // The constructor does all detection up front, so the internal corner and curvature region
        // arrays read below are already filled. An array is left null when nothing of its kind was
        // found.
        var curveInfo = new CornerSolver(inputCurve, toolPath, toolRadius, distance, axisOffset,
                                stepLength, curveSide);

        var trimRanges = new List<BlendSpan>();

        // An internal corner is a single position, so it is passed as both ends of the span. Its
        // opening angle sizes the first probe. A corner for which both searches fail gets no span
        // and is offset like the rest of the curve.
        if (curveInfo.AnyInternalCorners)
            foreach (var ic in curveInfo.internalCorners)
                if (curveInfo.TryFindBlend(ic.Parameter, ic.Parameter, ic.Angle, out var helper))
                    trimRanges.Add(helper);
                else if (curveInfo.TryFindAlternateBlend(ic.Parameter, ic.Parameter, ic.Angle, out var helper2))
                    trimRanges.Add(helper2);

        // Regions pass angle 0, which makes both searches start with a probe of twice the
        // effective radius.
        if (curveInfo.AnyHighCurvatureRegions)
            foreach (var hc in curveInfo.highCurvatureRegions)
                if (curveInfo.TryFindBlend(hc.Start, hc.End, 0, out var helper))
                    trimRanges.Add(helper);
                else if (curveInfo.TryFindAlternateBlend(hc.Start, hc.End, 0, out var helper2))
                    trimRanges.Add(helper2);

        // BuildCorners builds each gap from one span's end to the next span's start, which only
        // makes sense when spans do not overlap. A merged span is built without a corner point.
        BlendSpan.MergeOverlaps(ref trimRanges);

        // Sorting must follow merging, because MergeOverlaps appends each combined span at the end
        // of the list. A span wrapping across the seam of a closed curve sorts by its large Start,
        // so it lands last, which is where BuildCorners looks for it.
        BlendSpan.SortSpans(ref trimRanges);

        // relCurveTol reaches the polyline sampling in BuildOffsetPoints as its tolerance.
        return curveInfo.BuildCorners(trimRanges, relCurveTol);
    }

    /// <summary>
    /// Contains functions for determining the points to display for an offset curve preview.
    /// </summary>
    private class CornerSolver
    {
        #region Constructor

        /// <summary>
        /// Positions handled by this class are fractions of this curve's length, converted with
        /// NormalizedLengthParameter before evaluating points or tangents.
        /// </summary>
        private readonly Curve curve;
        private readonly double curveLength;
        /// <summary>
        /// Enables wrap-around in interpolation, probing and span handling; on open curves the
        /// searches clamp at 0 and 1 instead.
        /// </summary>
        private readonly bool isClosed;
        /// <summary>
        /// Set when the curve is a PolylineCurve, in which case FindCorners takes corner directions
        /// from the vertex segments.
        /// </summary>
        private readonly bool isPolyline;
        /// <summary>
        /// Tool axes paired with the length fraction of their closest curve point; GetToolAxisAt
        /// interpolates between them.
        /// </summary>
        private readonly AxisSample[] axisSamples;
        private readonly double toolRadius;
        /// <summary>
        /// Added to the tool radius to give EffectiveRadius, which serves both as the sideways
        /// offset and as the fillet radius.
        /// </summary>
        private readonly double expansionDistance;
        /// <summary>
        /// Distance along the tool axis added to every generated offset point and fillet corner
        /// point.
        /// </summary>
        private readonly double axisOffset;
        /// <summary>
        /// Sampling distance in length units; it sets polyline spacing and doubles as the threshold
        /// for corner significance, probe step refinement and radius convergence.
        /// </summary>
        private readonly double stepLength;
        private readonly CurveSide curveSide;
        /// <summary>
        /// These arrays are assigned only when at least one item is found, so the Any properties
        /// check for null as well as for length.
        /// </summary>
        internal CurvatureRegion[] highCurvatureRegions;
        internal InternalCorner[] internalCorners;
        /// <summary>
        /// Sorted by Parameter, which TryGetExternalCornersBetween relies on when callers take its
        /// first or last match.
        /// </summary>
        internal ExternalCorner[] externalCorners;

        private PolylineCurve Polyline => curve as PolylineCurve;
        private double EffectiveRadius => toolRadius + expansionDistance;
        /// <summary>
        /// Read from the active document on every access; TryFindBlend uses it to reject fillets
        /// whose ends need a noticeably different tool axis.
        /// </summary>
        private double AngleTolRadians => RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;

        internal CornerSolver(Curve curve, List<ToolAxis> toolPath, double toolRadius, double expansionDistance, double axisOffset,
                       double stepLength, CurveSide curveSide)
        {
            this.curve = curve;
            curveLength = this.curve.GetLength();
            isClosed = curve.IsClosed;
            isPolyline = Polyline != null;
            this.toolRadius = toolRadius;
            this.expansionDistance = expansionDistance;
            this.axisOffset = axisOffset;
            this.stepLength = stepLength;
            this.curveSide = curveSide;

            axisSamples = new AxisSample[toolPath.Count];
            for (int i = 0; i < toolPath.Count; i++)
            {
                var toolAxis = toolPath[i];
                // Each tool point is projected onto the curve and stored as arc length from the
                // start over total length. For example, a closest point 30 units along a 120-unit
                // curve gives 0.25.
                curve.ClosestPoint(toolAxis.Point, out var t);
                double length = curve.GetLength(new Interval(curve.Domain[0], t));
                axisSamples[i] = new AxisSample(toolAxis, length / curveLength);
            }

            // These calls must come after axisSamples is filled, since both searches call
            // GetToolAxisAt.
            FindHighCurvatureRegions();
            DrawHighCurvatureRegions();
            FindCorners();
            DrawCorners();
        }

        #endregion

        internal bool AnyHighCurvatureRegions => highCurvatureRegions != null && highCurvatureRegions.Length != 0;
        internal bool AnyInternalCorners => internalCorners != null && internalCorners.Length != 0;
        internal bool AnyExternalCorners => externalCorners != null && externalCorners.Length != 0;

        /// <summary>
        /// Finds the first sample strictly beyond t and rotates from the preceding sample toward it
        /// by the fraction of the way t lies between them. For example, samples at 0.2 and 0.6 with
        /// t = 0.5 give a fraction of 0.75. The search expects samples in ascending Parameter
        /// order, since it takes the first sample past t.
        /// </summary>
        private Vector3d GetToolAxisAt(double t)
        {
            // keep the normalized parameter within [0, 1]
            if (t < 0)
                t = 0;
            else if (t > 1)
                t = 1;

            for (int i = 0; i < axisSamples.Length; i++)
            {
                var toolAxis = axisSamples[i];

                //if this path point is at or ahead of the target offset point, use it and the previous for interpolation
                if (toolAxis.Parameter > t)
                {
                    // there are no previous path points before the first path point if the curve is not closed
                    if (i == 0)
                    {
                        // On a closed curve the last sample precedes the first across the seam, so
                        // the gap is (1 − last) + first. With the last at 0.9, the first at 0.1
                        // and t = 0.05, the fraction is 0.15 / 0.2 = 0.75.
                        if (isClosed)
                        {
                            // get the last path point as the previous path point
                            var prevPoint = axisSamples[axisSamples.Length - 1];

                            return CurveGeometryHelpers.RotateTowardWithDocTolerance(prevPoint.Axis.Axis, toolAxis.Axis.Axis,
                                (1 - prevPoint.Parameter + t) / (1 - prevPoint.Parameter + toolAxis.Parameter));
                        }
                        // Before the first sample of an open curve, the first axis is held
                        // constant.
                        return toolAxis.Axis.Axis;
                    }
                    else
                    {
                        // get the current path point's previous neighbour
                        var prevPoint = axisSamples[i - 1];

                        return CurveGeometryHelpers.RotateTowardWithDocTolerance(prevPoint.Axis.Axis, toolAxis.Axis.Axis,
                            (t - prevPoint.Parameter) / (toolAxis.Parameter - prevPoint.Parameter));
                    }
                }
            }

            // there are no next path points after the last path point if the curve is not closed
            if (isClosed)
            {
                // get the first path point as the next path point
                var nextPoint = axisSamples[0];

                // get the last path point as the previous path point
                var prevPoint = axisSamples[axisSamples.Length - 1];

                // Past the last sample on a closed curve, the axis is interpolated toward the
                // first sample across the seam. With the last at 0.9, the first at 0.1 and t =
                // 0.95, the fraction is 0.05 / 0.2 = 0.25.
                return CurveGeometryHelpers.RotateTowardWithDocTolerance(prevPoint.Axis.Axis, nextPoint.Axis.Axis,
                    (t - prevPoint.Parameter) / (1 - prevPoint.Parameter + nextPoint.Parameter));
            }

            // A t equal to the last sample's Parameter also ends up here, because the loop needs a
            // strictly greater Parameter.
            return axisSamples[axisSamples.Length - 1].Axis.Axis;
        }

        /// <summary>
        /// Forward distance in length units from fromT to toT, wrapping across the seam when toT
        /// lies behind. On a 200-unit curve, 0.9 to 0.1 gives (1 − 0.9 + 0.1) × 200 = 40. It wraps
        /// on open curves too, so argument order decides which way is measured.
        /// </summary>
        private double DistanceAlong(double fromT, double toT)
        {
            var t = fromT;

            if (t == toT) return 0;

            // if toT is in the direction of travel
            if (t < toT) return (toT - t) * curveLength;

            // if toT is against the direction of travel
            return (1 - t + toT) * curveLength;
        }

        /// <summary>
        /// Samples the curve at equal arc-length steps and collects runs of samples where it bends
        /// tighter than a ball of radius toolRadius + expansionDistance can follow on the offset
        /// side. Each run is stored as a CurvatureRegion from its first high sample to its last.
        /// </summary>
        internal void FindHighCurvatureRegions()
        {
            double probeExpansionAmount = toolRadius + expansionDistance;

            // This is the same converted spacing that FindCorners uses for its probe step.
            const double sampleSpacing = 0.002;

            // Linear segments have zero curvature, so degree-1 curves record no regions here;
            // their kinks are left to FindCorners. This branch only checks for segments shorter
            // than the probe size and writes two messages if one is found.
            if (curve.Degree == 1)
            {
                var polyline = CurveGeometryHelpers.PolylineAlongCurveSegments(curve, UnitConverter.ConvertToMillimeters(sampleSpacing), 0);

                bool polylineIsTooShort = false;
                for (int i = 0; i < polyline.Count - 1; i++)
                    if (polyline[i].DistanceTo(polyline[i + 1]) < probeExpansionAmount)
                    {
                        polylineIsTooShort = true;
                        break;
                    }

                if (polylineIsTooShort)
                {
                    RhinoApp.WriteLine(StringTable.gyy(12428));
                    RhinoApp.WriteLine(StringTable.gyy(12615));
                }
                return;
            }

            // A ball of radius r can follow curvature up to 1/r. For example, r = 5 gives a limit
            // of 0.2, so any stretch with radius of curvature under 5 qualifies.
            double maxCurvature = 1 / probeExpansionAmount;  // Max curvature for the rolling ball of probeExpansionAmount
            // The loop below runs samples + 1 times, so both curve ends are tested.
            int samples = (int)Math.Ceiling(curveLength / UnitConverter.ConvertToMillimeters(sampleSpacing));
            double intervalSize = 1.0 / samples;
            var regions = new List<CurvatureRegion>();
            bool inRegion = false;
            double regionStart = 0;

            for (int i = 0; i <= samples; i++)
            {
                curve.NormalizedLengthParameter(intervalSize * i, out var tNormalized);
                Vector3d curvature = curve.CurvatureAt(tNormalized);

                // calculate if we have a high curvature region
                if (!(curvature.Length < maxCurvature))
                {
                    // Magnitude alone does not tell which way the curve bends. The inner test
                    // keeps a sample only when the tool axis is not parallel to the tangent and
                    // the curvature component along the unit side vector from CrossOnSide reaches
                    // the limit. Bends whose curvature points away from that vector fail it.
                    // Written as !(x < max), both tests also count a NaN as high.
                    Vector3d toolAxis = GetToolAxisAt(intervalSize * i);
                    Vector3d curveTangent = curve.TangentAt(tNormalized);

                    if (toolAxis.IsParallelTo(curveTangent) == 0 &&
                        !(curvature * CurveGeometryHelpers.CrossOnSide(curveTangent, toolAxis, curveSide, 1) < maxCurvature))
                    {
                        // this is a region of high curvature
                        if (!inRegion)
                        {
                            regionStart = intervalSize * i;
                            inRegion = true;
                        }
                        // Skips the region-closing code below while the run continues.
                        continue;
                    }
                }

                if (!inRegion)
                    continue;

                // The current sample is not high, so the region ends at the previous sample.
                regions.Add(new CurvatureRegion(regionStart, intervalSize * (i - 1)));
                inRegion = false;
            }

            // A run still open after the loop reaches the end of the curve.
            if (inRegion)
            {
                if (isClosed && regions.Count > 0)
                {
                    // On a closed curve, a run reaching the end that meets a run starting at 0 is
                    // one region across the seam. For example, [0, 0.03] and a trailing run from
                    // 0.97 become (0.97, 0.03). End < Start then marks ContainsStartPoint, and the
                    // region is appended last.
                    if (regions[0].Start == 0)
                    {
                        var firstRegion = regions[0];
                        regions.RemoveAt(0);
                        regions.Add(new CurvatureRegion(regionStart, firstRegion.End));
                    }
                    else
                        regions.Add(new CurvatureRegion(regionStart, 1));
                }
                else
                    regions.Add(new CurvatureRegion(regionStart, 1));
            }

            if (regions.Count > 0)
                highCurvatureRegions = regions.ToArray();
        }

        /// <summary>
        /// Writes each region's start and end fractions through a string-table format and marks the
        /// start green and the end red with AddPointWithColor.
        /// </summary>
        internal void DrawHighCurvatureRegions()
        {
            if (!AnyHighCurvatureRegions)
                return;

            foreach (var hc in highCurvatureRegions)
            {
                RhinoApp.WriteLine(string.Format(StringTable.gyy(12586), hc.Start, hc.End));
                curve.NormalizedLengthParameter(hc.Start, out var it0);
                CurveGeometryHelpers.AddPointWithColor(curve.PointAt(it0), Color.Green);
                curve.NormalizedLengthParameter(hc.End, out var it1);
                CurveGeometryHelpers.AddPointWithColor(curve.PointAt(it1), Color.Red);
            }
        }

        /// <summary>
        /// Walks the G1 discontinuities in parameter order and estimates the incoming and outgoing
        /// directions at each. Each one is then classified by TryGetCornerAngle against the tool
        /// axis at that spot, and turns too small to matter are dropped.
        /// </summary>
        internal void FindCorners()
        {
            double probeExpansionAmount = toolRadius + expansionDistance;
            var foundInternal = new List<InternalCorner>();
            var foundExternal = new List<ExternalCorner>();
            // One sampling interval as a fraction, used to read tangents just before and just
            // after a kink on smooth curves.
            int numProbes = (int)Math.Ceiling(curveLength / UnitConverter.ConvertToMillimeters(0.002));
            double probeStep = 1.0 / numProbes;

            Interval curveDomain = curve.Domain;
            double searchFrom = curveDomain[0];

            //check if the Curve has any discontinuities past the domain start, and loop
            while (curve.GetNextDiscontinuity(Continuity.G1_locus_continuous, searchFrom, curve.Domain[1], out double nextTval))
            {
                // The discontinuity's curve parameter becomes its length fraction.
                double fraction = curve.GetLength(new Interval(curve.Domain[0], nextTval)) / curveLength;

                Vector3d dir, nextDir;

                // A discontinuity at the domain end is the seam. An open curve has no corner
                // there, so the walk ends. A closed curve compares the end tangent with the start
                // tangent and records the corner at fraction 1.
                if (nextTval == curve.Domain[1]) // if the corner is at the end
                {
                    if (!isClosed)
                        break;
                    fraction = 1;
                    dir = curve.TangentAtEnd;
                    nextDir = curve.TangentAtStart;
                }
                else if (isPolyline)
                {
                    // For polylines, the vertex nearest the kink gives the incoming segment from
                    // the previous vertex and the outgoing segment to the next. Both are unitized
                    // so only directions are compared. At vertex 0 the start tangent stands in for
                    // the incoming direction.
                    var polyline = Polyline.ToPolyline();

                    int index = polyline.ClosestIndex(curve.PointAt(nextTval));
                    // get the prev/next points in the polyline
                    dir = index > 0 ? polyline[index] - polyline[index - 1] : curve.TangentAtStart;
                    nextDir = polyline[index + 1] - polyline[index];

                    dir.Unitize();
                    nextDir.Unitize();
                }
                else
                {
                    // On other curves the tangents are read one probe step before and after the
                    // kink, clamped to [0, 1], so each comes from its own side rather than from
                    // the kink itself.
                    curve.NormalizedLengthParameter(Math.Max(0, fraction - probeStep), out double prevNormalized);
                    curve.NormalizedLengthParameter(Math.Min(1, fraction + probeStep), out double nextNormalized);
                    dir = curve.TangentAt(prevNormalized);
                    nextDir = curve.TangentAt(nextNormalized);
                }

                // The tool axis serves as the plane normal, so the turn is measured as seen along
                // the tool; stepLength is the significance threshold.
                if (TryGetCornerAngle(dir, nextDir, GetToolAxisAt(fraction), curveSide, probeExpansionAmount, stepLength, out bool isInternalCorner, out double cornerAngle))
                {
                    if (isInternalCorner)
                        foundInternal.Add(new InternalCorner(fraction, cornerAngle));
                    else
                        foundExternal.Add(new ExternalCorner(fraction));
                }

                // The next search starts at this discontinuity, so each one is visited once.
                searchFrom = nextTval;
            }

            if (foundInternal.Count > 0)
                internalCorners = foundInternal.ToArray();

            if (foundExternal.Count > 0)
            {
                // External corners are sorted because later lookups take the first or last match
                // in a range.
                foundExternal.Sort((x, y) => x.Parameter.CompareTo(y.Parameter));
                externalCorners = foundExternal.ToArray();
            }
        }

        /// <summary>
        /// Measures the turn θ from dir to nextDir in the plane normal to upVec; VectorAngle with a
        /// plane returns a value from 0 to 2π, or RhinoMath.UnsetValue on failure. Whether the
        /// corner is internal depends on θ and filletSide. The returned angle is the corner's
        /// opening for internal corners.
        /// </summary>
        internal bool TryGetCornerAngle(Vector3d dir, Vector3d nextDir, Vector3d upVec, CurveSide filletSide, double probeDist, double threshold, out bool isInternalCorner, out double internalAngleRadians)
        {
            double angleBetween = Vector3d.VectorAngle(dir, nextDir, new Plane(Point3d.Origin, upVec));

            // ignore corners whose deviation over the probe distance stays below half the threshold
            if (angleBetween == RhinoMath.UnsetValue || !(probeDist * (1 - Math.Cos(angleBetween)) >= threshold / 2))
            {
                // A turn is kept only when probeDist(1 − cos θ) ≥ threshold / 2. For example,
                // probeDist 5 and threshold 0.1 require cos θ ≤ 0.99, about 8.1°. Because cosine
                // is symmetric, turns just short of 2π are dropped as well.
                isInternalCorner = false;
                internalAngleRadians = 0;
                return false;
            }

            // For a turn up to π, the Left side yields an internal corner of π − θ. A 30° turn
            // gives 150°, and a 90° turn gives 90°. Other sides get an external corner with π + θ.
            if (angleBetween <= Math.PI)
            {
                if (filletSide == CurveSide.Left)
                {
                    isInternalCorner = true;
                    internalAngleRadians = Math.PI - angleBetween;
                    return true;
                }
                isInternalCorner = false;
                internalAngleRadians = Math.PI + angleBetween;
                return true;
            }

            // A turn beyond π bends the other way about upVec. Non-Left sides then give an
            // internal corner of θ − π, so a 270° turn gives 90°. Left gives an external corner
            // with 3π − θ.
            if (filletSide != CurveSide.Left)
            {
                isInternalCorner = true;
                internalAngleRadians = angleBetween - Math.PI;
                return true;
            }
            isInternalCorner = false;
            internalAngleRadians = 3 * Math.PI - angleBetween;
            return true;
        }

        /// <summary>
        /// Writes each internal corner's fraction and angle in degrees and marks it orange, then
        /// writes and marks each external corner in magenta.
        /// </summary>
        internal void DrawCorners()
        {
            if (AnyInternalCorners)
            {
                foreach (var ic in internalCorners)
                {
                    RhinoApp.WriteLine(string.Format(StringTable.gyy(12603), ic.Parameter, ic.AngleDegrees));
                    curve.NormalizedLengthParameter(ic.Parameter, out var it);
                    CurveGeometryHelpers.AddPointWithColor(curve.PointAt(it), Color.Orange);
                }
            }

            if (!AnyExternalCorners) return;

            foreach (var ec in externalCorners)
            {
                RhinoApp.WriteLine(string.Format(StringTable.gyy(12745), ec.Parameter));
                curve.NormalizedLengthParameter(ec.Parameter, out var it0);
                CurveGeometryHelpers.AddPointWithColor(curve.PointAt(it0), Color.Magenta);
            }
        }

        /// <summary>
        /// Midpoint of the forward arc from v1 to v2 on the circular range [0, 1]. When v1 &lt; v2
        /// it is the plain average. When v2 &lt; v1 it lies halfway across the seam: 0.9 and 0.3
        /// give 0.9 + 0.2 = 1.1, wrapped to 0.1. Swapping the arguments gives the midpoint of the
        /// opposite arc.
        /// </summary>
        private double Midpoint(double v1, double v2)
        {
            // if we are before the curve's starting point, no wrap-around is needed
            if (v1 < v2)
                return v1 + (v2 - v1) / 2;

            // the midpoint is reached by crossing the curve's starting point
            if (v2 < v1)
            {
                double mid = v1 + (v2 + (1 - v1)) / 2;

                // A midpoint landing exactly on 1, such as for 0.8 and 0.2, is returned as 1
                // rather than 0.
                if (mid > 1)
                    return mid - 1;
                return mid;
            }

            return v1;
        }

        /// <summary>
        /// Returns the piece of the curve running forward from fromT to toT. Splitting at both
        /// positions can yield several pieces, depending on closedness and where the cuts fall. The
        /// piece passing nearest the point at the forward Midpoint is taken, which on a closed
        /// curve chooses between the direct piece and the one across the seam.
        /// </summary>
        private bool TryGetSubCurve(double fromT, double toT, out Curve subcurve)
        {
            curve.NormalizedLengthParameter(fromT, out double v1);
            curve.NormalizedLengthParameter(toT, out double v2);
            var range = curve.Split(new[] { v1, v2 });

            if (range == null || range.Length == 0)
            {
                subcurve = null;
                return false;
            }

            // A single piece is returned without the midpoint test.
            if (range.Length == 1)
            {
                subcurve = range[0];
                return true;
            }

            // we need to identify the part of the curve that passes through the midpoint between fromT and toT
            curve.NormalizedLengthParameter(Midpoint(fromT, toT), out double tanParam);
            var ptOnCurve = curve.PointAt(tanParam);

            double minDist = double.MaxValue;
            int minIndex = 0;

            for (int i = 0; i < range.Length; i++)
            {
                // for each potential subcurve, find the closest point to the midpoint. the subcurve with the closest point is the one we want
                range[i].ClosestPoint(ptOnCurve, out var t);
                var closeDist = range[i].PointAt(t).DistanceTo(ptOnCurve);

                // The search stops early once a piece passes within 1e-4 of the midpoint point.
                if (closeDist < minDist)
                {
                    minDist = closeDist;
                    minIndex = i;

                    // if we are within tolerance, we are done
                    if (minDist < 1e-4)
                        break;
                }
            }

            subcurve = range[minIndex];
            return true;
        }

        /// <summary>
        /// Walks backward and forward from a point on the curve to where the curve leaves a sphere of the given probe length.
        /// Returns true when both directions reach the end of the search while still inside the sphere.
        /// </summary>
        private bool ProbeReachesLimits(double fromT, double trimLength, out double rhitT0, out double rhitT1)
        {
            // The first step is a quarter of EffectiveRadius, and every crossing of the sphere
            // boundary cuts the step to a third.
            const double initStepSize = 0.25;
            const double stepShrink = 0.33333333333;

            curve.NormalizedLengthParameter(fromT, out double it0);
            var ptOnCurve = curve.PointAt(it0);

            // As a fraction: EffectiveRadius 4 on a 200-unit curve gives 0.005, which is one
            // length unit.
            double stepSize = initStepSize * EffectiveRadius / curveLength;

            rhitT0 = fromT;
            bool backReached = false;
            bool outside = false;
            bool atLimit = false;

            // The loop keeps stepping while outside the sphere or while the step exceeds half of
            // stepLength, so it ends only at an inside sample, within one final step of the
            // boundary. With a 1-unit start and stepLength 0.2, steps go 1, 1/3, 1/9, 1/27, and
            // the search settles once the step is 1/27.
            while (outside || stepSize * curveLength > stepLength / 2)
            {
                if (outside)
                    rhitT0 += stepSize;
                else
                    rhitT0 -= stepSize;

                // Stepping back past 0 wraps on a closed curve; an open curve clamps to 0 and
                // flags the limit.
                if (rhitT0 < 0)
                {
                    if (isClosed)
                        rhitT0 += 1;
                    else
                    {
                        rhitT0 = 0;
                        atLimit = true;
                    }
                }
                else if (rhitT0 > 1)
                    rhitT0 -= 1;

                // on a closed curve, stop once half of the curve has been searched
                if (isClosed)
                    if ((fromT >= 0.5 && rhitT0 < fromT - 0.5) ||
                        (fromT < 0.5 && rhitT0 > fromT && rhitT0 < fromT + 0.5))
                        atLimit = true;

                // The half-curve test just above flags the limit once the walk has covered half
                // the curve. For fromT = 0.3 it fires after wrapping below 0.8.
                curve.NormalizedLengthParameter(rhitT0, out var it);
                if (ptOnCurve.DistanceTo(curve.PointAt(it)) > trimLength)
                {
                    if (!outside)
                        stepSize *= stepShrink;
                    outside = true;
                }
                else
                {
                    // A sample still inside the sphere at the limit means the curve never leaves
                    // the sphere this way, and this direction counts as reached.
                    if (atLimit)
                    {
                        backReached = true;
                        break;
                    }

                    if (outside)
                        stepSize *= stepShrink;
                    outside = false;
                }
            }

            stepSize = initStepSize * EffectiveRadius / curveLength;

            rhitT1 = fromT;
            bool forwardReached = false;
            outside = false;
            atLimit = false;

            // The forward walk mirrors the backward one. For fromT = 0.7, its half-curve limit
            // fires after wrapping past 0.2.
            while (outside || stepSize * curveLength > stepLength / 2)
            {
                if (outside)
                    rhitT1 -= stepSize;
                else
                    rhitT1 += stepSize;

                if (rhitT1 > 1)
                {
                    if (isClosed)
                        rhitT1 -= 1;
                    else
                    {
                        rhitT1 = 1;
                        atLimit = true;
                    }
                }
                else if (rhitT1 < 0)
                    rhitT1 += 1;

                // on a closed curve, stop once half of the curve has been searched
                if (isClosed)
                    if ((fromT <= 0.5 && rhitT1 > fromT + 0.5) ||
                        (fromT > 0.5 && rhitT1 > fromT - 0.5 && rhitT1 < fromT))
                        atLimit = true;

                curve.NormalizedLengthParameter(rhitT1, out var it);
                if (ptOnCurve.DistanceTo(curve.PointAt(it)) > trimLength)
                {
                    if (!outside)
                        stepSize *= stepShrink;
                    outside = true;
                    continue;
                }

                if (atLimit)
                {
                    forwardReached = true;
                    break;
                }

                if (outside)
                    stepSize *= stepShrink;
                outside = false;
            }

            // True only when neither direction found an exit. Callers read this as the window
            // being exhausted and stop widening the probe.
            return backReached & forwardReached;
        }

        /// <summary>
        /// Probes a window around the feature's midpoint, fillets the curve's two sides within it,
        /// and widens the probe by 1.5 until a fillet is found, the window is exhausted, or 99
        /// rounds pass. A successful span runs between the fillet's tangent points and carries the
        /// fillet corner point and the tool axis at the midpoint.
        /// </summary>
        internal bool TryFindBlend(double fromT, double toT, double tAngleRadians, out BlendSpan trimParams)
        {
            var intrMidT = Midpoint(fromT, toT);
            var curToolAxis = GetToolAxisAt(intrMidT);
            const double angleCalcErrorTolerance = 0.001;

            // A fillet of radius R in a corner of opening α touches each side R / tan(α/2) from
            // the vertex, and the probe takes 1.5 times that. For example, R = 4 and α = 90° give
            // 6. Near-zero angles, including every region call, use 2R instead.
            var hitProbeLength = tAngleRadians > angleCalcErrorTolerance
                ? 1.5 * EffectiveRadius / Math.Tan(tAngleRadians / 2)
                : 2 * EffectiveRadius;

            bool exhausted = ProbeReachesLimits(intrMidT, hitProbeLength, out var int0T, out var int1T);

            int j = 0;
            const int rotationLimit = 100;
            // Pre-increment against 100 allows at most 99 rounds.
            while (++j < rotationLimit)
            {
                if (TryFindFilletPoint(intrMidT, int0T, int1T, out var cornerPt, out var int0RhitT, out var int1RhitT))
                {
                    // if the tool axis at either end differs from the one at the corner by more than the angle tolerance, give up
                    var startToolAxis = GetToolAxisAt(int0RhitT);
                    var endToolAxis = GetToolAxisAt(int1RhitT);
                    // The fillet is solved in the single plane normal to curToolAxis. If either
                    // end needs an axis beyond the document angle tolerance, the whole search
                    // stops instead of widening.
                    if (Vector3d.VectorAngle(curToolAxis, startToolAxis) > AngleTolRadians ||
                        Vector3d.VectorAngle(curToolAxis, endToolAxis) > AngleTolRadians)
                        break;

                    trimParams = new BlendSpan(int0RhitT, int1RhitT, cornerPt, curToolAxis);
                    return true;
                }

                // The fillet failed and the window cannot grow any further.
                if (exhausted)
                    break;

                hitProbeLength *= 1.5;
                exhausted = ProbeReachesLimits(intrMidT, hitProbeLength, out int0T, out int1T);
            }

            trimParams = BlendSpan.Unset;
            return false;
        }

        /// <summary>
        /// Projects the window between the probe positions onto the plane normal to the tool axis,
        /// splits the projection at the tracked point, and fillets the two halves with
        /// EffectiveRadius. The tangent points are lifted back onto the 3D curve along the tool
        /// axis and returned as length fractions, along with a corner point built from the arc
        /// centre. Each failure writes a string-table message and leaves the outputs at Unset,
        /// MinValue and MaxValue.
        /// </summary>
        private bool TryFindFilletPoint(double curveTrackingT, double hitProbeT1, double hitProbeT2, out Point3d filletPt,
                            out double int0fromT, out double int1fromT)
        {
            filletPt = Point3d.Unset;
            int0fromT = double.MinValue;
            int1fromT = double.MaxValue;

            if (!TryGetSubCurve(hitProbeT1, hitProbeT2, out var windowTestStrip))
            {
                RhinoApp.WriteLine(StringTable.gyy(12737));
                return false;
            }

            var toolAxis = GetToolAxisAt(curveTrackingT);
            // A plane through the world origin; the projection flattens the strip so the fillet is
            // planar in the tool's view.
            var planeForSampling = new Plane(Point3d.Origin, toolAxis);

            var clampedCurve = Curve.ProjectToPlane(windowTestStrip, planeForSampling);

            if (clampedCurve == null)
            {
                RhinoApp.WriteLine(StringTable.gyy(12798));
                return false;
            }

            curve.NormalizedLengthParameter(curveTrackingT, out var t);
            var ptToTrack = Transform.PlanarProjection(planeForSampling) * curve.PointAt(t);
            clampedCurve.ClosestPoint(ptToTrack, out var planarParamOnCrv);

            // The two halves on either side of the tracked point are what get filleted, so any
            // other piece count is a failure.
            var areaSubCrvs = clampedCurve.Split(planarParamOnCrv);
            if (areaSubCrvs == null || areaSubCrvs.Length != 2)
            {
                if (areaSubCrvs == null)
                    RhinoApp.WriteLine(StringTable.gyy(12718));
                else
                    RhinoApp.WriteLine(string.Format(StringTable.gyy(13929), areaSubCrvs.Length));
                return false;
            }

            // The points nearest the tracked point are passed to GetFilletPoints as the parameters
            // near which the fillet is sought.
            areaSubCrvs[0].ClosestPoint(ptToTrack, out var t0);
            areaSubCrvs[1].ClosestPoint(ptToTrack, out var t1);

            if (!Curve.GetFilletPoints(areaSubCrvs[0], areaSubCrvs[1], EffectiveRadius, t0, t1, out var filleterParam, out var filletableParam, out Plane _))
            {
                RhinoApp.WriteLine(StringTable.gyy(13857));
                return false;
            }

            var finalSpan = Curve.CreateFillet(areaSubCrvs[0], areaSubCrvs[1], EffectiveRadius, filleterParam, filletableParam);
            if (finalSpan == Arc.Unset)
            {
                RhinoApp.WriteLine(StringTable.gyy(14036));
                return false;
            }

            // fillet end points on the projected curves
            var ptToTrack1 = areaSubCrvs[0].PointAt(filleterParam);
            // Each fillet end point lies on the projection; a line through it along the tool axis
            // locates the matching point and parameter on the real curve.
            var ptToTrack2 = areaSubCrvs[1].PointAt(filletableParam);

            // sample on the actual underlying geometry
            if (!CurveGeometryHelpers.TryIntersectLine(curve, new Line(ptToTrack1, ptToTrack1 + toolAxis), out var int0Pt, out filleterParam)
                ||
                !CurveGeometryHelpers.TryIntersectLine(curve, new Line(ptToTrack2, ptToTrack2 + toolAxis), out var int1Pt, out filletableParam))
            {
                RhinoApp.WriteLine(StringTable.gyy(13967));
                return false;
            }

            // get normalized parameters
            filleterParam = curve.GetLength(new Interval(curve.Domain[0], filleterParam)) / curveLength;
            // The curve parameters from the lift are turned into length fractions so they match
            // the other positions.
            filletableParam = curve.GetLength(new Interval(curve.Domain[0], filletableParam)) / curveLength;

            // The end with the shorter forward distance to the window end hitProbeT2 is swapped
            // into second place, so the result runs forward from int0fromT to int1fromT.
            if (DistanceAlong(filleterParam, hitProbeT2) < DistanceAlong(filletableParam, hitProbeT2))
            {
                double tempParamDouble = filleterParam;
                Point3d tempParamPoint3D = int0Pt;
                Point3d tempPtOnCrv = ptToTrack1;
                filleterParam = filletableParam;
                int0Pt = int1Pt;
                ptToTrack1 = ptToTrack2;
                filletableParam = tempParamDouble;
                int1Pt = tempParamPoint3D;
                ptToTrack2 = tempPtOnCrv;
            }

            // int0Pt − ptToTrack1 and int1Pt − ptToTrack2 are the lifts from the projection to the
            // real curve. The sign test checks which side of the plane int0 lies on. Combined with
            // the length comparison, when both lifts fall on the same side, this picks the one
            // lower along the tool axis.
            var trimSelector = (ptToTrack1 - int0Pt) * toolAxis < 0
                ? (int0Pt - ptToTrack1).Length < (int1Pt - ptToTrack2).Length
                : (int0Pt - ptToTrack1).Length > (int1Pt - ptToTrack2).Length;

            // The arc centre lies in the projection plane, so it is raised by the chosen lift and
            // then shifted by axisOffset along the axis.
            filletPt = finalSpan.Center + (trimSelector ? int0Pt - ptToTrack1 : int1Pt - ptToTrack2) + axisOffset * toolAxis;

            int0fromT = filleterParam;
            int1fromT = filletableParam;

            return true;
        }

        /// <summary>
        /// A fallback that fits no fillet. On each side of the feature, it searches for a start
        /// position whose offset point lies EffectiveRadius from the curve beyond the feature. The
        /// probe widens by 1.5 until both sides are found or the window is exhausted. Every span it
        /// returns lacks a corner point.
        /// </summary>
        internal bool TryFindAlternateBlend(double fromT, double toT, double tAngleRadians, out BlendSpan trimParams)
        {
            var intrMidT = Midpoint(fromT, toT);
            const double angleFinderTolerance = 0.001;

            double probeLen = tAngleRadians > angleFinderTolerance
                ? 1.5 * EffectiveRadius / Math.Tan(tAngleRadians / 2)
                : 2 * EffectiveRadius;

            bool exhausted = ProbeReachesLimits(intrMidT, probeLen, out var tOnExplodeCrv1, out var tOnExplodeCrv2);

            // Initial starts sit halfway between the window start and fromT, and halfway between
            // toT and the window end.
            var fwrdProbeExpT = Midpoint(tOnExplodeCrv1, fromT);
            var backToolProbeExpT = Midpoint(toT, tOnExplodeCrv2);

            var nearestIntersectionT1 = double.MaxValue;
            var nearestIntersectionT2 = double.MaxValue;

            bool int0Found = false;
            bool int1Found = false;

            // There is no round limit; the loop ends only when both sides are found or
            // ProbeReachesLimits reports the window exhausted.
            while (true)
            {
                // The forward side starts before the feature and measures distances to the curve
                // from toT forward to the window end. nearestIntersectionT1 receives where that
                // closest point lies. The backward side mirrors this.
                if (!int0Found)
                    int0Found = TryConvergeToRadius(fwrdProbeExpT, toT, tOnExplodeCrv2, true, out fwrdProbeExpT, out nearestIntersectionT1);

                if (!int1Found)
                    int1Found = TryConvergeToRadius(backToolProbeExpT, fromT, tOnExplodeCrv1, false, out backToolProbeExpT, out nearestIntersectionT2);

                if (int0Found & int1Found || exhausted)
                    break;

                probeLen *= 1.5;
                exhausted = ProbeReachesLimits(intrMidT, probeLen, out tOnExplodeCrv1, out tOnExplodeCrv2);

                // Only unfound sides are reseeded from the new window; a found side keeps its
                // converged position.
                if (!int0Found)
                    fwrdProbeExpT = Midpoint(tOnExplodeCrv1, fromT);

                if (!int1Found)
                    backToolProbeExpT = Midpoint(toT, tOnExplodeCrv2);
            }

            // check if both points were found
            if (int0Found & int1Found)
            {
                // Each end of the span is the candidate farther from the feature. The start has
                // the longer forward distance to fromT, and the end has the longer forward
                // distance from toT. For example, fromT = 0.5 with candidates 0.45 and 0.42 starts
                // the span at 0.42.
                var nearestIntersection1 = DistanceAlong(nearestIntersectionT2, fromT) > DistanceAlong(fwrdProbeExpT, fromT)
                    ? nearestIntersectionT2
                    : fwrdProbeExpT;
                var nearestIntersection2 = DistanceAlong(toT, nearestIntersectionT1) > DistanceAlong(toT, backToolProbeExpT)
                    ? nearestIntersectionT1
                    : backToolProbeExpT;

                trimParams = new BlendSpan(nearestIntersection1, nearestIntersection2);
                return true;
            }

            // With one side found, the span runs from that side's start position to its contact
            // position.
            if (int0Found)
            {
                trimParams = new BlendSpan(fwrdProbeExpT, nearestIntersectionT1);
                return true;
            }

            if (int1Found)
            {
                trimParams = new BlendSpan(nearestIntersectionT2, backToolProbeExpT);
                return true;
            }

            trimParams = BlendSpan.Unset;
            return false;
        }

        /// <summary>
        /// Moves startT along the curve until the offset point there lies EffectiveRadius from the
        /// closest curve point in the range, shifting by half the error each round. For example, R
        /// = 4, distance 6 and length 200 shift by 1 unit, which is 0.005. It stops within 0.1 ×
        /// stepLength or after 100 adjustments, and succeeds if the final error is below
        /// stepLength.
        /// </summary>
        private bool TryConvergeToRadius(double startT, double limitT, double otherT, bool forward, out double tOnRemeshCrv, out double tOnCrvNew)
        {
            const int maxAttempts = 100;

            tOnRemeshCrv = startT;
            double dist;
            // The step is a quarter of stepLength but never longer than the range itself.
            double searchStep = Math.Min(stepLength / 4, forward ? DistanceAlong(limitT, otherT) : DistanceAlong(otherT, limitT));
            int attempt = 0;

            while (true)
            {
                if (!TryFindClosestDistance(tOnRemeshCrv, limitT, otherT, forward, searchStep, out tOnCrvNew, out dist))
                    return false;

                if (Math.Abs(dist - EffectiveRadius) < 0.1 * stepLength)
                    break;

                if (++attempt > maxAttempts)
                    break;

                // move the start point so that the closest distance approaches the effective radius
                double shift = Math.Abs(dist - EffectiveRadius) / 2 / curveLength;
                // Forward side: a distance above R moves the start forward, toward the feature; a
                // distance below R moves it back. The backward side moves the opposite way.
                tOnRemeshCrv += dist > EffectiveRadius ? (forward ? shift : -shift) : (forward ? -shift : shift);
            }

            return Math.Abs(dist - EffectiveRadius) < stepLength;
        }

        /// <summary>
        /// Places an offset point EffectiveRadius from the curve at t, on the side given by
        /// CrossOnSide. It then walks from fromT toward toT in steps of the given length, backward
        /// when forward is false and wrapping across the seam, measuring each sample with the
        /// component along the tool axis removed. Every return path yields true.
        /// </summary>
        private bool TryFindClosestDistance(double t, double fromT, double toT, bool forward, double step, out double closestT, out double distance)
        {
            var toolAxis = GetToolAxisAt(t);
            curve.NormalizedLengthParameter(t, out double tOnCurve);
            var offsetPoint = curve.PointAt(tOnCurve) + CurveGeometryHelpers.CrossOnSide(curve.TangentAt(tOnCurve), toolAxis, curveSide, EffectiveRadius);

            double prevDist = double.MaxValue;
            double currentT = fromT;
            double prevT = 0;
            double bestT = fromT;
            double bestDist = double.MaxValue;
            double stepT = step / curveLength;
            if (!forward)
                stepT *= -1;

            // When the range is shorter than one step, no sample is taken; closestT stays fromT
            // and the distance stays double.MaxValue.
            double range = forward ? DistanceAlong(fromT, toT) : DistanceAlong(toT, fromT);
            double travelled = 0;

            while (travelled + step <= range)
            {
                currentT += stepT;
                if (currentT < 0)
                    currentT++;
                else if (currentT > 1)
                    currentT--;

                travelled += step;

                curve.NormalizedLengthParameter(currentT, out double sampleT);
                Vector3d offset = curve.PointAt(sampleT) - offsetPoint;
                // distance measured perpendicular to the tool axis
                distance = (offset - offset * toolAxis * toolAxis).Length;

                if (distance < bestDist)
                {
                    bestDist = distance;
                    bestT = currentT;
                }

                // A rise brackets the minimum, which is then refined with a tenth of the step.
                // Recursion continues until the step is below the converted 0.0001, and then the
                // midpoint of the last two samples is returned.
                if (distance > prevDist)
                {
                    if (step < UnitConverter.ConvertToMillimeters(0.0001))
                    {
                        // Arguments go to Midpoint in forward order so the wrap-aware midpoint
                        // lies between the samples.
                        closestT = forward ? Midpoint(prevT, currentT) : Midpoint(currentT, prevT);
                        curve.NormalizedLengthParameter(closestT, out sampleT);
                        offset = curve.PointAt(sampleT) - offsetPoint;
                        distance = (offset - offset * toolAxis * toolAxis).Length;
                        return true;
                    }

                    // refine between the last two samples with a smaller step
                    return TryFindClosestDistance(t, prevT, currentT, forward, 0.1 * step, out closestT, out distance);
                }

                prevDist = distance;
                prevT = currentT;
            }

            // Without any rise, the best sample seen is returned.
            closestT = bestT;
            distance = bestDist;
            return true;
        }

        /// <summary>
        /// Collects external corners strictly between ptStart and ptEnd, without seam handling.
        /// They come out in ascending order because externalCorners is sorted. An empty match
        /// returns an empty array and false; having no external corners at all gives null.
        /// </summary>
        private bool TryGetExternalCornersBetween(double ptStart, double ptEnd, out double[] cornersInstersect)
        {
            if (AnyExternalCorners)
            {
                var isectList = new List<double>();
                for (int i = 0; i < externalCorners.Length; i++)
                {
                    var cornerPos = externalCorners[i].Parameter;
                    if (cornerPos > ptStart && cornerPos < ptEnd)
                        isectList.Add(cornerPos);
                }

                cornersInstersect = isectList.ToArray();
                return cornersInstersect.Length != 0;
            }

            cornersInstersect = null;
            return false;
        }

        /// <summary>
        /// Emits, for each span in start order, the offset points of the gap before it and then its
        /// corner point if it has one, followed by the tail after the last span. Gaps next to a
        /// corner point are pulled back by one stepLength as a fraction, but by no more than half
        /// the gap. If an external corner falls in that margin, the gap stops halfway to it.
        /// </summary>
        internal List<PathPoint> BuildCorners(List<BlendSpan> trimParams, double tolerance)
        {
            // Without spans, the whole curve is offset.
            if (trimParams.Count == 0)
                return BuildOffsetPoints(0, 1, tolerance);

            var offsetSegs = new List<PathPoint>();
            for (int i = 0; i < trimParams.Count; i++)
            {
                var inter = trimParams[i];
                double tvStart;

                if (i == 0)
                {
                    var lastInter = trimParams[trimParams.Count - 1];
                    // A closed curve whose last span crosses the seam has its start covered. The
                    // first gap then begins at that span's End, and its corner point is emitted
                    // first. The same span, handled last in the loop, emits it again at the end of
                    // the list.
                    if (isClosed && lastInter.OverlapsStart)
                    {
                        tvStart = lastInter.End;

                        if (lastInter.HasCornerPoint)
                        {
                            offsetSegs.Add(new PathPoint(lastInter.CornerPoint, lastInter.CornerDirection));

                            // keep a short gap after the corner point, ending before any external corner
                            var diff = Math.Min(stepLength / curveLength, (trimParams[0].Start - tvStart) / 2);
                            // Example: stepLength 0.5 on a 200-unit curve gives 0.0025. A gap from
                            // 0.30 to 0.31 allows up to 0.005, so the margin is 0.0025. An
                            // external corner at 0.301 would shrink it to 0.0005.
                            if (TryGetExternalCornersBetween(tvStart, tvStart + diff, out var tvApex))
                                diff = (tvApex[0] - tvStart) / 2;
                            tvStart += diff;
                        }
                    }
                    else
                    {
                        // A span starting at 0 has no gap before it.
                        if (inter.Start == 0)
                        {
                            if (inter.HasCornerPoint)
                                offsetSegs.Add(new PathPoint(inter.CornerPoint, inter.CornerDirection));
                            continue;
                        }

                        tvStart = 0;
                    }
                }
                else
                {
                    var p1 = trimParams[i - 1];
                    tvStart = p1.End;

                    if (p1.HasCornerPoint)
                    {
                        var diff = Math.Min(stepLength / curveLength, (inter.Start - tvStart) / 2);
                        if (TryGetExternalCornersBetween(tvStart, tvStart + diff, out var tvApex))
                            diff = (tvApex[0] - tvStart) / 2;
                        tvStart += diff;
                    }
                }

                var tvEnd = inter.Start;
                if (inter.HasCornerPoint)
                {
                    var diff = Math.Min(stepLength / curveLength, (tvEnd - tvStart) / 2);
                    // The last external corner in the margin is the one nearest tvEnd.
                    if (TryGetExternalCornersBetween(tvEnd - diff, tvEnd, out var tvSpike))
                        diff = (tvEnd - tvSpike[tvSpike.Length - 1]) / 2;
                    tvEnd -= diff;
                }

                var gapPoints = BuildOffsetPoints(tvStart, tvEnd, tolerance);
                // A null result means a sub-curve could not be cut; that gap is left out.
                if (gapPoints != null)
                    offsetSegs.AddRange(gapPoints);

                if (inter.HasCornerPoint)
                    offsetSegs.Add(new PathPoint(inter.CornerPoint, inter.CornerDirection));
            }

            var lastSpan = trimParams[trimParams.Count - 1];
            // A tail is built only when the last span does not wrap and ends before 1.
            if (!(isClosed && lastSpan.OverlapsStart) && lastSpan.End < 1)
            {
                double tailStart = lastSpan.End;

                if (lastSpan.HasCornerPoint)
                {
                    var diff = Math.Min(stepLength / curveLength, (1 - tailStart) / 2);
                    if (TryGetExternalCornersBetween(tailStart, tailStart + diff, out var tvApex))
                        diff = (tvApex[0] - tailStart) / 2;
                    tailStart += diff;
                }

                var tailPoints = BuildOffsetPoints(tailStart, 1, tolerance);
                if (tailPoints != null)
                    offsetSegs.AddRange(tailPoints);
            }
            else if (lastSpan.End == 1 && lastSpan.HasCornerPoint)
            {
                // A last span ending exactly at 1 leaves no tail, and its corner point is appended
                // here as well.
                offsetSegs.Add(new PathPoint(lastSpan.CornerPoint, lastSpan.CornerDirection));
            }

            return offsetSegs;
        }

        /// <summary>
        /// Turns the stretch from fromT to toT into offset path points. Polyline samples of the
        /// sub-curve are located on the full curve and moved EffectiveRadius sideways via
        /// CrossOnSide of the tangent and the interpolated tool axis, then by axisOffset along the
        /// axis. Each point's direction is that tool axis. External corners inside the stretch
        /// split it into pieces, offset separately and joined by one extra point. The method
        /// returns null when a sub-curve cannot be cut.
        /// </summary>
        private List<PathPoint> BuildOffsetPoints(double fromT, double toT, double tolerance)
        {
            var explosionPoints = new List<PathPoint>();

            if (TryGetExternalCornersBetween(fromT, toT, out var trimAuxNormalizedT))
            {
                var allExplodeCrvs = new List<Polyline>();
                // Pieces run from fromT to each external corner in turn; the last piece runs from
                // the final corner to toT.
                for (int i = 0; i < trimAuxNormalizedT.Length; i++)
                {
                    if (!TryGetSubCurve(fromT, trimAuxNormalizedT[i], out var subCrv0))
                        return null;

                    allExplodeCrvs.Add(CurveGeometryHelpers.PolylineAlongCurveSegments(subCrv0, stepLength, tolerance));
                    fromT = trimAuxNormalizedT[i];
                }

                if (!TryGetSubCurve(fromT, toT, out var subCrv))
                    return null;

                allExplodeCrvs.Add(CurveGeometryHelpers.PolylineAlongCurveSegments(subCrv, stepLength, tolerance));

                var firstCrv = allExplodeCrvs[0];
                for (int i = 0; i < firstCrv.Count; i++)
                {
                    var ptOnExplodeCrv = firstCrv[i];
                    curve.ClosestPoint(ptOnExplodeCrv, out var t);

                    var tOnOriginalCrv = curve.GetLength(new Interval(curve.Domain[0], t)) / curveLength;
                    var toolAxisForGenPt = GetToolAxisAt(tOnOriginalCrv);

                    Vector3d crvTangentForGenPt = calcTangent();

                    explosionPoints.Add(new PathPoint(ptOnExplodeCrv + CurveGeometryHelpers.CrossOnSide(crvTangentForGenPt, toolAxisForGenPt, curveSide, EffectiveRadius) + axisOffset * toolAxisForGenPt, toolAxisForGenPt));

                    // Piece ends sit on external corners, where the tangent is ambiguous. The
                    // first point therefore takes the tangent slightly ahead, halfway to the next
                    // sample or the converted 0.002, whichever is nearer. The last point takes it
                    // slightly behind, so each piece is offset with its own side's tangent. Only
                    // the curve's domain ends use the end tangents directly.
                    Vector3d calcTangent()
                    {
                        if (t == curve.Domain[0])
                            return curve.TangentAtStart;
                        if (t == curve.Domain[1])
                            return curve.TangentAtEnd;
                        if (i == 0)
                        {
                            var next = firstCrv[1];
                            curve.ClosestPoint(next, out var tNext);

                            var tOnCrv = curve.GetLength(new Interval(curve.Domain[0], tNext)) / curveLength;
                            var trimPt = Math.Min(tOnOriginalCrv + (tOnCrv - tOnOriginalCrv) / 2, tOnOriginalCrv + UnitConverter.ConvertToMillimeters(0.002) / curveLength);

                            curve.NormalizedLengthParameter(trimPt, out var normNormalParam);

                            return curve.TangentAt(normNormalParam);
                        }
                        if (i != firstCrv.Count - 1)
                            return curve.TangentAt(t);

                        {
                            var previous = firstCrv[i - 1];
                            curve.ClosestPoint(previous, out var tPrev);

                            var tPrevOrig = curve.GetLength(new Interval(curve.Domain[0], tPrev)) / curveLength;
                            var trimPt = Math.Max(tOnOriginalCrv - (tOnOriginalCrv - tPrevOrig) / 2, tOnOriginalCrv - UnitConverter.ConvertToMillimeters(0.002) / curveLength);

                            curve.NormalizedLengthParameter(trimPt, out var normNormalParam);

                            return curve.TangentAt(normNormalParam);
                        }
                    }
                }

                for (int i = 1; i < allExplodeCrvs.Count; i++)
                {
                    var currExplosionPoints = new List<PathPoint>();
                    var currExPts = allExplodeCrvs[i];

                    for (int j = 0; j < currExPts.Count; j++)
                    {
                        var ptOnExplodeCrv = currExPts[j];
                        curve.ClosestPoint(ptOnExplodeCrv, out var t);

                        var tOnOriginalCrv = curve.GetLength(new Interval(curve.Domain[0], t)) / curveLength;
                        var toolAxisForGenPt = GetToolAxisAt(tOnOriginalCrv);

                        Vector3d crvTangentForGenPt = calcTangent();

                        currExplosionPoints.Add(new PathPoint(ptOnExplodeCrv + CurveGeometryHelpers.CrossOnSide(crvTangentForGenPt, toolAxisForGenPt, curveSide, EffectiveRadius) + axisOffset * toolAxisForGenPt, toolAxisForGenPt));

                        Vector3d calcTangent()
                        {
                            if (t == curve.Domain[0])
                                return curve.TangentAtStart;
                            if (t == curve.Domain[1])
                                return curve.TangentAtEnd;

                            if (j == 0)
                            {
                                var next = currExPts[1];
                                curve.ClosestPoint(next, out var tNext);

                                var tOnCrv = curve.GetLength(new Interval(curve.Domain[0], tNext)) / curveLength;
                                var trimPt = Math.Min(tOnOriginalCrv + (tOnCrv - tOnOriginalCrv) / 2, tOnOriginalCrv + UnitConverter.ConvertToMillimeters(0.002) / curveLength);

                                curve.NormalizedLengthParameter(trimPt, out var normNormalParam);

                                return curve.TangentAt(normNormalParam);
                            }
                            if (j != currExPts.Count - 1)
                                return curve.TangentAt(t);

                            {
                                var previous = currExPts[j - 1];
                                curve.ClosestPoint(previous, out var tPrev);

                                var tPrevOrig = curve.GetLength(new Interval(curve.Domain[0], tPrev)) / curveLength;
                                var trimPt = Math.Max(tOnOriginalCrv - (tOnOriginalCrv - tPrevOrig) / 2, tOnOriginalCrv - UnitConverter.ConvertToMillimeters(0.002) / curveLength);

                                curve.NormalizedLengthParameter(trimPt, out var normNormalParam);

                                return curve.TangentAt(normNormalParam);
                            }
                        }
                    }

                    // At an external corner, the previous piece's last offset point and the
                    // current piece's first one lie along different sideways directions, so they
                    // need a joining point.
                    var previousExPoints = explosionPoints[explosionPoints.Count - 1];
                    var currFirstPoint = currExplosionPoints[0];

                    // The joining point's direction is the tool axis halfway between the two
                    // pieces' axes.
                    var weightedTangent = CurveGeometryHelpers.RotateTowardWithDocTolerance(previousExPoints.Direction, currFirstPoint.Direction, 0.5);

                    var prevPolylineSegDir = previousExPoints.Point - explosionPoints[explosionPoints.Count - 2].Point;
                    var currPolylineSegDir = currExplosionPoints[1].Point - currFirstPoint.Point;
                    prevPolylineSegDir.Unitize();
                    currPolylineSegDir.Unitize();

                    // The previous piece's final segment is extended forward and the current
                    // piece's first segment backward, by the converted 100. LineLine then finds
                    // their closest points.
                    var prevPolylineSeg = new Line(previousExPoints.Point, previousExPoints.Point + UnitConverter.ConvertToMillimeters(100) * prevPolylineSegDir);
                    var currPolylineSeg = new Line(currFirstPoint.Point, currFirstPoint.Point + UnitConverter.ConvertToMillimeters(100) * -currPolylineSegDir);

                    Intersection.LineLine(prevPolylineSeg, currPolylineSeg, out var prevParam, out var currParam);
                    // The current-piece point is expressed in an RFrame at the previous-piece
                    // point, built with the blended axis. If its third coordinate is positive, the
                    // previous-piece point is used; otherwise the current one is. When the lines
                    // truly meet, the two coincide.
                    Point3d finalGenPt = (new RFrame(prevPolylineSeg.PointAt(prevParam), weightedTangent).BasisTransform * currPolylineSeg.PointAt(currParam))[2] > 0 ? prevPolylineSeg.PointAt(prevParam) : currPolylineSeg.PointAt(currParam);

                    explosionPoints.Add(new PathPoint(finalGenPt, weightedTangent));
                    explosionPoints.AddRange(currExplosionPoints);
                }
            }
            else
            {
                // Without external corners, one sub-curve is sampled and the tangent is read
                // directly at each closest parameter.
                if (!TryGetSubCurve(fromT, toT, out var subCrv))
                    return null;

                foreach (var ptOnExplodeCrv in CurveGeometryHelpers.PolylineAlongCurveSegments(subCrv, stepLength, tolerance))
                {
                    curve.ClosestPoint(ptOnExplodeCrv, out var t);

                    var tOnOriginalCrv = curve.GetLength(new Interval(curve.Domain[0], t)) / curveLength;
                    var toolAxisForGenPt = GetToolAxisAt(tOnOriginalCrv);
                    var curveTangentForGenPt = curve.TangentAt(t);

                    explosionPoints.Add(new PathPoint(ptOnExplodeCrv + CurveGeometryHelpers.CrossOnSide(curveTangentForGenPt, toolAxisForGenPt, curveSide, EffectiveRadius) + axisOffset * toolAxisForGenPt, toolAxisForGenPt));
                }
            }

            return explosionPoints;
        }
    }

    #region Private structs

    /// <summary>
    /// A curvature run in length fractions; End &lt; Start marks a run crossing the seam of a
    /// closed curve.
    /// </summary>
    internal struct CurvatureRegion
    {
        internal CurvatureRegion(double start, double end)
        {
            Start = start;
            End = end;
        }

        internal double Start;
        internal double End;

        internal bool ContainsStartPoint => End < Start;
    }

    /// <summary>
    /// A corner's length fraction and its opening angle in radians from TryGetCornerAngle;
    /// AngleDegrees feeds the console message.
    /// </summary>
    internal struct InternalCorner
    {
        internal InternalCorner(double param, double angle)
        {
            Parameter = param;
            Angle = angle;
        }

        internal double Parameter;
        internal double Angle;

        internal double AngleDegrees => RhinoMath.ToDegrees(Angle);
    }

    /// <summary>
    /// Only its position is kept; external corners split offset stretches in BuildOffsetPoints and
    /// cap margins in BuildCorners.
    /// </summary>
    internal struct ExternalCorner
    {
        internal ExternalCorner(double param)
        {
            Parameter = param;
        }

        internal double Parameter;
    }

    /// <summary>
    /// A stretch of length fractions replaced in the preview, optionally with one corner point and
    /// its tool axis. End &lt; Start marks a span crossing the seam.
    /// </summary>
    internal struct BlendSpan
    {
        /// <summary>
        /// The corner is set to Point3d.Unset so HasCornerPoint is false; alternate blends and
        /// merges use this form.
        /// </summary>
        internal BlendSpan(double startT, double endT)
        {
            Start = startT;
            End = endT;
            CornerPoint = Point3d.Unset;
            CornerDirection = Vector3d.Unset;
        }

        internal BlendSpan(double startT, double endT, Point3d cornerPoint, Vector3d cornerDir)
        {
            Start = startT;
            End = endT;
            CornerPoint = cornerPoint;
            CornerDirection = cornerDir;
        }

        internal double Start;
        internal double End;
        internal Point3d CornerPoint;
        internal Vector3d CornerDirection;

        internal bool HasCornerPoint => CornerPoint != Point3d.Unset;
        internal bool OverlapsStart => End < Start;

        internal static BlendSpan Unset => default(BlendSpan);

        internal bool TryMergeWith(BlendSpan other, out BlendSpan combined)
        {
            return TryMerge(this, other, out combined);
        }

        /// <summary>
        /// Combines two spans that share positions, allowing for spans that wrap across the seam.
        /// Spans that merely touch, where one ends exactly where the other starts, are not merged.
        /// The result has no corner point.
        /// </summary>
        internal static bool TryMerge(BlendSpan a, BlendSpan b, out BlendSpan combined)
        {
            if (a.OverlapsStart)
            {
                // Both wrap, so both contain the seam and must overlap. For example, (0.9, 0.05)
                // and (0.95, 0.1) give (0.9, 0.1).
                if (b.OverlapsStart)
                {
                    combined = new BlendSpan(Math.Min(a.Start, b.Start), Math.Max(a.End, b.End));
                    return true;
                }

                // b starts inside a's part after the seam, so a's end is extended. For example, a
                // = (0.9, 0.1) and b = (0.05, 0.2) give (0.9, 0.2).
                if (b.Start < a.End)
                {
                    combined = new BlendSpan(a.Start, Math.Max(a.End, b.End));
                    return true;
                }

                // b ends inside a's part before the seam, so the start moves back. For example, a
                // = (0.9, 0.1) and b = (0.85, 0.95) give (0.85, 0.1).
                if (b.End > a.Start)
                {
                    combined = new BlendSpan(Math.Min(a.Start, b.Start), a.End);
                    return true;
                }

                combined = Unset;
                return false;
            }

            // Mirror of the cases above, with b as the wrapping span.
            if (b.OverlapsStart)
            {
                if (a.Start < b.End)
                {
                    combined = new BlendSpan(b.Start, Math.Max(b.End, a.End));
                    return true;
                }

                if (a.End > b.Start)
                {
                    combined = new BlendSpan(Math.Min(b.Start, a.Start), b.End);
                    return true;
                }

                combined = Unset;
                return false;
            }

            // Neither wraps. The spans are taken in start order and overlap when the later one
            // starts before the earlier one ends. For example, (0.1, 0.3) and (0.25, 0.4) give
            // (0.1, 0.4).
            if (a.Start <= b.Start)
            {
                if (b.Start < a.End)
                {
                    combined = new BlendSpan(a.Start, Math.Max(a.End, b.End));
                    return true;
                }

                combined = Unset;
                return false;
            }

            if (a.Start < b.End)
            {
                combined = new BlendSpan(b.Start, Math.Max(a.End, b.End));
                return true;
            }

            combined = Unset;
            return false;
        }

        /// <summary>
        /// Finds the first mergeable pair in index order and replaces it with the combined span
        /// appended at the end. This repeats until no pair merges. Each pass removes one span, so
        /// the loop ends.
        /// </summary>
        internal static void MergeOverlaps(ref List<BlendSpan> trimParameters)
        {
            while (true)
            {
                int firstTbIdx = -1;
                int secondTbIdx = -1;

                BlendSpan combined = Unset;

                for (int i = 0; i < trimParameters.Count; i++)
                {
                    var trimParam = trimParameters[i];
                    for (int j = i + 1; j < trimParameters.Count; j++)
                        if (trimParam.TryMergeWith(trimParameters[j], out combined))
                        {
                            firstTbIdx = i;
                            secondTbIdx = j;
                            break;
                        }

                    if (firstTbIdx != -1)
                        break;
                }

                if (firstTbIdx == -1)
                    break;

                // The higher index is removed first, so the lower index still points at the right
                // span.
                trimParameters.RemoveAt(secondTbIdx);
                trimParameters.RemoveAt(firstTbIdx);

                trimParameters.Add(combined);
            }
        }

        internal static void SortSpans(ref List<BlendSpan> trimParameters)
        {
            trimParameters.Sort((x, y) => x.Start.CompareTo(y.Start));
        }
    }

    /// <summary>
    /// A preview point and its direction; the generators store the tool axis used at that point.
    /// </summary>
    internal struct PathPoint
    {
        internal PathPoint(Point3d pt, Vector3d dir)
        {
            Point = pt;
            Direction = dir;
        }

        internal Point3d Point;
        internal Vector3d Direction;
    }

    /// <summary>
    /// A tool axis and the length fraction of its closest point on the curve.
    /// </summary>
    internal struct AxisSample
    {
        internal AxisSample(ToolAxis axis, double param)
        {
            Axis = axis;
            Parameter = param;
        }

        internal ToolAxis Axis;
        internal double Parameter;
    }

    #endregion
}
