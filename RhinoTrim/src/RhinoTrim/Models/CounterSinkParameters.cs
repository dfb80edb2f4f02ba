/*
 * Holds one countersink diameter, which GetObjectData writes to a SerializationInfo and the
 * constructor reads back.
 */
namespace RhinoTrim.Models
{
    [System.Serializable]
    internal struct CounterSinkParameters
    {
        internal double CounterSinkDiameter { get; set; }

        internal CounterSinkParameters(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
        {
            // The key comes from nameof, so renaming the property changes the stored key and older
            // data stops matching.
            CounterSinkDiameter = DocumentResourceFiles.GetValueOrDefault<double>(info, nameof(CounterSinkDiameter));
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue(nameof(CounterSinkDiameter), CounterSinkDiameter);
        }
    }
}
