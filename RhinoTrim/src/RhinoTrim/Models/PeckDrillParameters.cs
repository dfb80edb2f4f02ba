/*
 * Holds the settings of a peck drilling cycle and writes them to, or reads them from, a
 * SerializationInfo under fixed underscore keys. Default supplies a starting set of values.
 */
namespace RhinoTrim.Models
{
    [System.Serializable]
    internal struct PeckDrillParameters
    {
        internal double Peck { get; set; }

        internal double PeckReductionFactor { get; set; }

        internal double MinimumPeck { get; set; }

        internal double RetractDistance { get; set; }

        internal int PeckCount { get; set; }

        internal double PeckApproachDistance { get; set; }

        internal PeckDrillParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            Peck = DocumentResourceFiles.GetValueOrDefault<double>(info, "_peck");
            PeckReductionFactor = DocumentResourceFiles.GetValueOrDefault<double>(info, "_peckReductionFactor");
            MinimumPeck = DocumentResourceFiles.GetValueOrDefault<double>(info, "_minimumPeck");
            RetractDistance = DocumentResourceFiles.GetValueOrDefault<double>(info, "_retractDistance");
            // PeckCount is stored under "_j", not under a key named after the property.
            // GetObjectData uses the same key, and the two must stay in step.
            PeckCount = DocumentResourceFiles.GetValueOrDefault<int>(info, "_j");
            PeckApproachDistance = DocumentResourceFiles.GetValueOrDefault<double>(info, "_peckApproachDistance");
        }

        /// <summary>
        /// A new struct is built on every access. It differs from default(PeckDrillParameters):
        /// here PeckReductionFactor is 1.0, while the bare default would leave it at 0. The three
        /// distances pass through UnitConverter.ConvertToMillimeters.
        /// </summary>
        internal static PeckDrillParameters Default => new PeckDrillParameters()
        {
            Peck = 0.0,
            PeckReductionFactor = 1.0,
            MinimumPeck = UnitConverter.ConvertToMillimeters(0.04),
            RetractDistance = UnitConverter.ConvertToMillimeters(0.1),
            PeckCount = 0,
            PeckApproachDistance = UnitConverter.ConvertToMillimeters(0.04)
        };

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("_peck", Peck);
            info.AddValue("_peckReductionFactor", PeckReductionFactor);
            info.AddValue("_minimumPeck", MinimumPeck);
            info.AddValue("_retractDistance", RetractDistance);
            info.AddValue("_j", PeckCount);
            info.AddValue("_peckApproachDistance", PeckApproachDistance);
        }
    }
}
