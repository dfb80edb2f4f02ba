/*
 * Enumerates the kinds of object that can be tracked, with fixed integer values.
 */
namespace RhinoTrim.Models
{
    internal enum TrackingObjectType
    {
        /// <summary>
        /// Zero, so an unset field of this enum reads as None.
        /// </summary>
        None = 0,
        ProfileCurve = 1,
        ToolAxis = 2,
    }
}
