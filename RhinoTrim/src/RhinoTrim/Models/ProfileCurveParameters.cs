/*
 * Holds the profile toolpath choices: which side of an open or closed curve to cut (each with a
 * flag for whether it is specified), whether to drive the tool center, whether to enforce the cut
 * direction on every pass, and the offset corner style. The three enum settings are stored as ints
 * and cast back on read. What persists is therefore each member's number, not its name.
 */
using System;
using System.Runtime.Serialization;

using Rhino.Geometry;

namespace RhinoTrim.Models {
  [Serializable]
  struct ProfileCurveParameters : ISerializable {
    /// <summary>
    /// Each Specify flag pairs with the side value declared after it, and both are stored whatever
    /// the flag's state.
    /// </summary>
    bool specifyCurveSide;
    CurveSide side;
    bool specifyClosedSide;
    ClosedCurveSide closedSide;
    bool driveCenterOfTool;
    bool enforceCutDirectionEveryPass;
    CurveOffsetCornerStyle cornerStyle;

    internal bool SpecifyCurveSide {
      get => this.specifyCurveSide;
      set => this.specifyCurveSide = value;
    }

    internal CurveSide Side {
      get => this.side;
      set => this.side = value;
    }

    internal bool SpecifyClosedCurveSide {
      get => this.specifyClosedSide;
      set => this.specifyClosedSide = value;
    }

    internal ClosedCurveSide ClosedSide {
      get => this.closedSide;
      set => this.closedSide = value;
    }

    internal bool DriveCenterOfTool {
      get => this.driveCenterOfTool;
      set => this.driveCenterOfTool = value;
    }

    internal bool EnforceCutDirectionEveryPass {
      get => this.enforceCutDirectionEveryPass;
      set => this.enforceCutDirectionEveryPass = value;
    }

    internal CurveOffsetCornerStyle CornerStyle {
      get => this.cornerStyle;
      set => this.cornerStyle = value;
    }

    /// <summary>
    /// The ": this()" call lets the setters run. The int-to-enum casts accept any stored number as
    /// it is, without checking that it names a defined member.
    /// </summary>
    internal ProfileCurveParameters(SerializationInfo info, StreamingContext context) : this() {
      this.SpecifyCurveSide = DocumentResourceFiles.GetValueOrDefault<bool>(info, "SpecifyCurveSide");
      this.Side = (CurveSide)DocumentResourceFiles.GetValueOrDefault<int>(info, "CurveSide");
      this.SpecifyClosedCurveSide = DocumentResourceFiles.GetValueOrDefault<bool>(info, "SpecifyClosedCurveSide");
      this.ClosedSide = (ClosedCurveSide)DocumentResourceFiles.GetValueOrDefault<int>(info, "ClosedSide");
      this.DriveCenterOfTool = DocumentResourceFiles.GetValueOrDefault<bool>(info, "DriveCenterOfTool");
      this.EnforceCutDirectionEveryPass = DocumentResourceFiles.GetValueOrDefault<bool>(info, "EnforceCutDirectionEveryPass");
      this.CornerStyle = (CurveOffsetCornerStyle)DocumentResourceFiles.GetValueOrDefault<int>(info, "CornerStyle");
    }

    /// <summary>
    /// The enums are cast to int here to match the int reads in the constructor.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("SpecifyCurveSide", this.SpecifyCurveSide);
      info.AddValue("CurveSide", (int)this.Side);
      info.AddValue("SpecifyClosedCurveSide", this.SpecifyClosedCurveSide);
      info.AddValue("ClosedSide", (int)this.ClosedSide);
      info.AddValue("DriveCenterOfTool", this.DriveCenterOfTool);
      info.AddValue("EnforceCutDirectionEveryPass", this.EnforceCutDirectionEveryPass);
      info.AddValue("CornerStyle", (int)this.CornerStyle);
    }
  }
}
