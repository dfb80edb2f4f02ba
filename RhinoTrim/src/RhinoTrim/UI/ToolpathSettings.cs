/*
 * Holds toolpath settings with custom serialization that writes only FeedRate, under one key, and
 * reads it back under the same key. IsEnabled is never written, so a restored object has it false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RhinoTrim.UI
{
    [Serializable]
    class ToolpathSettings : ISerializable
    {
        internal ToolpathSettings() { }

        internal ToolpathSettings(SerializationInfo info, StreamingContext context)
        {
            FeedRate = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(58590));
        }

        internal bool IsEnabled = false;
        internal double FeedRate = 1.5;

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(StringTable.gyy(58590), FeedRate);
        }
    }
}
