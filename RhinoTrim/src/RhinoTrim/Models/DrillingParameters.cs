/*
 * Holds drilling settings as one serializable value: whether to output a drilling cycle, whether
 * to filter by tool diameter, multi-peck with its peck amount, through-drill, drill depth and
 * start. The serialization constructor reads each setting back by key through
 * DocumentResourceFiles.GetValueOrDefault, and GetObjectData writes the same seven keys. The key
 * strings in the two methods form the stored format, so they must stay identical or saved values
 * will not be picked up.
 */
using System;
using System.Runtime.Serialization;

namespace RhinoTrim.Models {
  [Serializable]
  struct DrillingParameters : ISerializable {
    bool outputDrillingCycle;
    bool toolDiameterFilter;
    bool multiPeck;
    double peck;
    bool throughDrill;
    double drillDepth;
    double start;

    internal bool OutputDrillingCycle {
      get => this.outputDrillingCycle;
      set => this.outputDrillingCycle = value;
    }

    internal bool ToolDiameterFilter {
      get => this.toolDiameterFilter;
      set => this.toolDiameterFilter = value;
    }

    internal bool MultiPeck {
      get => this.multiPeck;
      set => this.multiPeck = value;
    }

    internal double Peck {
      get => this.peck;
      set => this.peck = value;
    }

    internal bool ThroughDrill {
      get => this.throughDrill;
      set => this.throughDrill = value;
    }

    internal double DrillDepth {
      get => this.drillDepth;
      set => this.drillDepth = value;
    }

    internal double Start {
      get => this.start;
      set => this.start = value;
    }

    /// <summary>
    /// The ": this()" call zero-initializes every field first, because a struct constructor must
    /// assign all fields before it can use the property setters, which go through this.
    /// </summary>
    internal DrillingParameters(SerializationInfo info, StreamingContext context) : this() {
      this.OutputDrillingCycle = DocumentResourceFiles.GetValueOrDefault<bool>(info, "OutputDrillingCycle");
      this.ToolDiameterFilter = DocumentResourceFiles.GetValueOrDefault<bool>(info, "ToolDiameterFilter");
      this.MultiPeck = DocumentResourceFiles.GetValueOrDefault<bool>(info, "MultiPeck");
      this.Peck = DocumentResourceFiles.GetValueOrDefault<double>(info, "Peck");
      this.ThroughDrill = DocumentResourceFiles.GetValueOrDefault<bool>(info, "ThroughDrill");
      this.DrillDepth = DocumentResourceFiles.GetValueOrDefault<double>(info, "DrillDepth");
      this.Start = DocumentResourceFiles.GetValueOrDefault<double>(info, "Start");
    }

    /// <summary>
    /// Writes exactly the keys the serialization constructor reads. Adding a setting means adding
    /// it in both places under the same key.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("OutputDrillingCycle", this.OutputDrillingCycle);
      info.AddValue("ToolDiameterFilter", this.ToolDiameterFilter);
      info.AddValue("MultiPeck", this.MultiPeck);
      info.AddValue("Peck", this.Peck);
      info.AddValue("ThroughDrill", this.ThroughDrill);
      info.AddValue("DrillDepth", this.DrillDepth);
      info.AddValue("Start", this.Start);
    }
  }
}
