/*
 * Holds the settings of a drill or tap cycle: flags, clearance, start, dwell, depth and the
 * operation kind. GetObjectData writes each setting under a fixed underscore key, and the
 * constructor reads the same keys back, so the two lists must stay paired. Their order differs,
 * but keyed access makes the order irrelevant.
 */
namespace RhinoTrim.Models
{
    [System.Serializable]
    internal struct DrillTapParameters
    {
        internal bool OutputCycle { get; set; }

        internal bool DiameterFilter { get; set; }

        internal double Clearance { get; set; }

        internal double Start { get; set; }

        internal double Dwell { get; set; }

        internal double Depth { get; set; }

        internal bool RelativeToHoleDepth { get; set; }

        internal DrillTapOperation OperationType { get; set; }

        internal DrillTapParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            OutputCycle = DocumentResourceFiles.GetValueOrDefault<bool>(info, "_outputCycle");
            DiameterFilter = DocumentResourceFiles.GetValueOrDefault<bool>(info, "_diameterFilter");
            Clearance = DocumentResourceFiles.GetValueOrDefault<double>(info, "_clearance");
            Start = DocumentResourceFiles.GetValueOrDefault<double>(info, "_start");
            Dwell = DocumentResourceFiles.GetValueOrDefault<double>(info, "_dwell");
            // The enum is stored as its int value. The cast accepts any int, so a number with no
            // DrillTapOperation member still loads without error.
            OperationType = (DrillTapOperation)DocumentResourceFiles.GetValueOrDefault<int>(info, "_operationType");
            Depth = DocumentResourceFiles.GetValueOrDefault<double>(info, "_depth");
            RelativeToHoleDepth = DocumentResourceFiles.GetValueOrDefault<bool>(info, "_relativeToHoleDepth");
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The keys are string literals rather than nameof, so properties can be renamed
            // without touching stored data, but each key must match the one read in the
            // constructor.
            info.AddValue("_outputCycle", OutputCycle);
            info.AddValue("_diameterFilter", DiameterFilter);
            info.AddValue("_clearance", Clearance);
            info.AddValue("_start", Start);
            info.AddValue("_dwell", Dwell);
            info.AddValue("_operationType", (int)OperationType);
            info.AddValue("_depth", Depth);
            info.AddValue("_relativeToHoleDepth", RelativeToHoleDepth);
        }
    }
}
