/*
 * Finds polyline vertices where the direction turns far enough to matter for the given bit radius,
 * records each turn's angle in degrees for the chosen side and its direction, and returns them
 * sorted by vertex index; ComputeOffsetLength turns a recorded angle into a length for a given
 * offset.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using RhinoTrim.Models;

struct CornerTurn
{
    internal int Index;
    internal double Angle;
    internal bool TurnsLeft;
    internal double AngleRadians
    {
        get { return Math.PI / 180 * Angle; }
    }

    internal double ComputeOffsetLength(double offsetDistance)
    {
        // From 10 degrees up this is offsetDistance times the cotangent of half the angle: 90
        // gives offsetDistance, 60 about 1.73 times it; below 10 it is fixed at 1.5 times.
        return Angle < 10 ? 1.5 * offsetDistance : offsetDistance / Math.Sin(this.AngleRadians / 2) * Math.Sin(Math.PI / 2 - AngleRadians / 2);
    }

    /// <summary>
    /// The operators use the default struct Equals, which compares every field, so a value equals
    /// Unset only when all three fields match.
    /// </summary>
    internal static CornerTurn Unset
    {
        get { return new CornerTurn() { Index = -1, Angle = Double.MinValue, TurnsLeft = false }; }
    }

    public static bool operator ==(CornerTurn k1, CornerTurn k2)
    {
        return k1.Equals(k2);
    }

    public static bool operator !=(CornerTurn k1, CornerTurn k2)
    {
        return !k1.Equals(k2);
    }

    internal static List<CornerTurn> FindCorners(Point3d[] vertices, Vector3d[] tangents, double offsetDistance, double bitRadius, CurveSide side, bool closed)
    {
        var retVal = new List<CornerTurn>();
        for (int i = 1; i < vertices.Length; i++)
        {
            Point3d v = vertices[i];
            Vector3d last = tangents[i];
            if (i < vertices.Length - 1 || closed)
            {
                var first = vertices[i] - vertices[i - 1];
                // On a closed polyline the last vertex is taken as a repeat of the first, so its
                // outgoing edge runs to vertex 1.
                var second = vertices[(i == vertices.Length - 1) ? 1 : (i + 1)] - vertices[i];
                first.Unitize();
                second.Unitize();
                var g = Vector3d.VectorAngle(first, second, new Plane(v, last));
                if (g != RhinoMath.UnsetValue)
                {
                    var tc = new CornerTurn() { Index = i };
                    // The turn is kept only if offsetDistance × (1 − cos g) reaches half the bit
                    // radius: with offset 5 and radius 2, cos g must be at most 0.8, roughly 37
                    // degrees or more off straight.
                    if (offsetDistance * (1 - Math.Cos(g)) >= bitRadius / 2)
                    {
                        g *= 180 / Math.PI;
                        // Inside and outside angles at one vertex sum to 360: g = 90 gives 90
                        // inside and 270 outside, and g = 270 gives 270 inside and 90 outside.
                        if (g <= 180)
                        {
                            if (side == CurveSide.Inside)
                            {
                                tc.TurnsLeft = true;
                                tc.Angle = 180 - g;
                            }
                            else
                            {
                                tc.TurnsLeft = false;
                                tc.Angle = 180 + g;
                            }
                        }
                        else
                        {
                            if (side == CurveSide.Inside)
                            {
                                tc.TurnsLeft = false;
                                tc.Angle = 540 - g;
                            }
                            else
                            {
                                tc.TurnsLeft = true;
                                tc.Angle = g - 180;
                            }
                        }
                        retVal.Add(tc);
                    }
                }
            }
        }
        //Ensure that we are in order from least to greatest for consumers.
        retVal.Sort((item1, item2) => { return item1.Index.CompareTo(item2.Index); });
        return retVal;
    }
}
