// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;

namespace Rhino
{
    /// <summary>Angle conversions and the tolerance constants used by the geometry stand-in.</summary>
    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;
        public const double ZeroTolerance = 2.3283064365386963e-10;

        // Below: used inside the stand-in only.
        internal const double SqrtEpsilon = 1.490116119384765625e-8;
        internal const double DefaultAngleTolerance = Math.PI / 180.0;
        /// <summary>Distance under which two points are taken as the same point inside the stand-in.</summary>
        internal const double JoinTolerance = 1e-6;

        public static double ToDegrees(double radians) => radians * (180.0 / Math.PI);

        public static double ToRadians(double degrees) => degrees * (Math.PI / 180.0);

        internal static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
    }

    /// <summary>Model units (values as in RhinoCommon).</summary>
    public enum UnitSystem
    {
        Millimeters = 2,
        Inches = 8,
        Feet = 9,
        Decimeters = 14,
    }
}
