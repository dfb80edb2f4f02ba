/*
 * Holds profile cut settings: tolerance, thickness, axial offset, planar cut tolerance and whether
 * to output arcs, serialized under fixed keys. Writing always adds a LegacyProfileCutParameters
 * marker set to true. Reading keeps the stored PlanarCutTolerance only when that marker reads as
 * true.
 */
using System;
using System.Runtime.Serialization;

namespace RhinoTrim.Models {
  [Serializable]
  struct ProfileCutParameters : ISerializable {
    double tolerance;
    double thickness;
    double axialOffset;
    double planarCutTolerance;
    bool outputArcs;

    internal double Tolerance {
      get => this.tolerance;
      set => this.tolerance = value;
    }

    internal double Thickness {
      get => this.thickness;
      set => this.thickness = value;
    }

    internal double AxialOffset {
      get => this.axialOffset;
      set => this.axialOffset = value;
    }

    internal double PlanarCutTolerance {
      get => this.planarCutTolerance;
      set => this.planarCutTolerance = value;
    }

    internal bool OutputArcs {
      get => this.outputArcs;
      set => this.outputArcs = value;
    }

    internal ProfileCutParameters(SerializationInfo info, StreamingContext context) : this() {
      this.Tolerance = DocumentResourceFiles.GetValueOrDefault<double>(info, "Tolerance");
      this.Thickness = DocumentResourceFiles.GetValueOrDefault<double>(info, "Thickness");
      this.AxialOffset = DocumentResourceFiles.GetValueOrDefault<double>(info, "AxialOffset");
      this.OutputArcs = DocumentResourceFiles.GetValueOrDefault<bool>(info, "OutputArcs");
      this.PlanarCutTolerance = DocumentResourceFiles.GetValueOrDefault<double>(info, "PlanarCutTolerance");
      // Example: data written by this GetObjectData carries the marker, so a PlanarCutTolerance of
      // 0.01 reads back as 0.01. Data whose marker reads false gets 0, even if a
      // PlanarCutTolerance entry is present.
      if (!DocumentResourceFiles.GetValueOrDefault<bool>(info, "LegacyProfileCutParameters")) {
        this.PlanarCutTolerance = 0;
      }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("Tolerance", this.Tolerance);
      info.AddValue("Thickness", this.Thickness);
      info.AddValue("AxialOffset", this.AxialOffset);
      info.AddValue("OutputArcs", this.OutputArcs);
      // Written every time so that the constructor keeps PlanarCutTolerance from this data;
      // dropping this line would zero that value on the next load.
      info.AddValue("LegacyProfileCutParameters", true);
      info.AddValue("PlanarCutTolerance", this.PlanarCutTolerance);
    }
  }
}
