/*
 * Holds shared values for hole depth, axis and diameter, each paired with a flag that says whether
 * the shared value replaces every hole's own. Hole reads these in its bounding and drawing
 * overloads. The values persist under fixed keys that GetObjectData writes and the serialization
 * constructor reads back.
 */
using System;
using System.Runtime.Serialization;

using Rhino.Geometry;

namespace RhinoTrim.Models {
  [Serializable]
  struct HoleParameters : ISerializable {
    /// <summary>
    /// Each UseSingle flag governs the value declared right after it. The value is kept and
    /// serialized even while its flag is off.
    /// </summary>
    bool useSingleDepth;
    double depth;
    bool useSingleAxis;
    Vector3d axis;
    bool useSingleDiameter;
    double diameter;

    internal bool UseSingleHoleDepth {
      get => this.useSingleDepth;
      set => this.useSingleDepth = value;
    }

    internal double HoleDepth {
      get => this.depth;
      set => this.depth = value;
    }

    internal bool UseSingleHoleAxis {
      get => this.useSingleAxis;
      set => this.useSingleAxis = value;
    }

    internal Vector3d HoleAxis {
      get => this.axis;
      set => this.axis = value;
    }

    internal bool UseSingleHoleDiameter {
      get => this.useSingleDiameter;
      set => this.useSingleDiameter = value;
    }

    internal double HoleDiameter {
      get => this.diameter;
      set => this.diameter = value;
    }

    /// <summary>
    /// The ": this()" call zero-fills the fields so the property setters may run. HoleDepth,
    /// HoleAxis and HoleDiameter are the same key strings Hole uses for its own fields.
    /// </summary>
    internal HoleParameters(SerializationInfo info, StreamingContext context) : this() {
      this.UseSingleHoleDepth = DocumentResourceFiles.GetValueOrDefault<bool>(info, "UseSingleHoleDepth");
      this.HoleDepth = DocumentResourceFiles.GetValueOrDefault<double>(info, "HoleDepth");
      this.UseSingleHoleAxis = DocumentResourceFiles.GetValueOrDefault<bool>(info, "UseSingleHoleAxis");
      this.HoleAxis = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "HoleAxis");
      this.UseSingleHoleDiameter = DocumentResourceFiles.GetValueOrDefault<bool>(info, "UseSingleHoleDiameter");
      this.HoleDiameter = DocumentResourceFiles.GetValueOrDefault<double>(info, "HoleDiameter");
    }

    /// <summary>
    /// Writes the six keys the serialization constructor reads; both methods must change together.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("UseSingleHoleDepth", this.UseSingleHoleDepth);
      info.AddValue("HoleDepth", this.HoleDepth);
      info.AddValue("UseSingleHoleAxis", this.UseSingleHoleAxis);
      info.AddValue("HoleAxis", this.HoleAxis);
      info.AddValue("UseSingleHoleDiameter", this.UseSingleHoleDiameter);
      info.AddValue("HoleDiameter", this.HoleDiameter);
    }
  }
}
