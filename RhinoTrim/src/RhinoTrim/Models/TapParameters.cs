/*
 * Holds the rigid tapping flag and spindle orientation. GetObjectData writes each under an
 * underscore key, and the constructor reads those keys back.
 */
namespace RhinoTrim.Models
{
    [System.Serializable]
    internal struct TapParameters
    {
        internal bool RigidTapping { get; set; }

        internal double SpindleOrientation { get; set; }

        internal TapParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The keys are literals, so they must match exactly the ones written in GetObjectData.
            RigidTapping = DocumentResourceFiles.GetValueOrDefault<bool>(info, "_rigidTapping");
            SpindleOrientation = DocumentResourceFiles.GetValueOrDefault<double>(info, "_spindleOrientation");
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("_rigidTapping", RigidTapping);
            info.AddValue("_spindleOrientation", SpindleOrientation);
        }
    }
}
