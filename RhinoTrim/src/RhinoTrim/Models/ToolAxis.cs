/*
 * Describes a tool axis as a point, a direction and an optional orientation, with drawing,
 * transformation, equality and serialization. Vector3d.Unset marks a missing orientation: Draw
 * skips the orientation axis for it, and TransformBy passes it through untransformed. The static
 * Unset value sets all three members to Unset.
 */
using System;
using System.Runtime.Serialization;

using Rhino.Display;
using Rhino.Geometry;

namespace RhinoTrim.Models {
  [Serializable]
  struct ToolAxis : ISerializable {
    Point3d point;
    Vector3d axis;
    Vector3d orientation;

    internal Point3d Point {
      get => this.point;
      set => this.point = value;
    }

    internal Vector3d Axis {
      get => this.axis;
      set => this.axis = value;
    }

    internal Vector3d Orientation {
      get => this.orientation;
      set => this.orientation = value;
    }

    /// <summary>
    /// The ": this()" call zero-fills the fields before the setters run. The keys must match
    /// GetObjectData.
    /// </summary>
    internal ToolAxis(SerializationInfo info, StreamingContext context) : this() {
      this.Point = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, "ToolAxisPoint");
      this.Axis = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "ToolAxisVector");
      this.Orientation = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "ToolAxisOrientation");
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("ToolAxisPoint", this.Point);
      info.AddValue("ToolAxisVector", this.Axis);
      info.AddValue("ToolAxisOrientation", this.Orientation);
    }

    internal void Draw(DisplayPipeline display) {
      PipelineDrawingExtensions.DrawToolAxis(display, this.Point, this.Axis);
      if (this.Orientation != Vector3d.Unset) {
        PipelineDrawingExtensions.DrawOrientationAxis(display, this.Point, this.Orientation);
      }
    }

    internal ToolAxis TranslateBy(Vector3d vector) => this.TransformBy(Transform.Translation(vector));

    /// <summary>
    /// Point takes the full transform, while Axis and Orientation take only its linear part, so a
    /// translation built by TranslateBy moves just Point.
    /// </summary>
    internal ToolAxis TransformBy(Transform transform) => new ToolAxis {
      Point = transform * this.Point,
      Axis = transform * this.Axis,
      Orientation = this.Orientation == Vector3d.Unset ? Vector3d.Unset : transform * this.Orientation,
    };

    /// <summary>
    /// Compares point, axis and orientation by value through the struct's default Equals, so two
    /// values taken from Unset compare equal.
    /// </summary>
    public static bool operator ==(ToolAxis ta1, ToolAxis ta2) => ta1.Equals(ta2);

    public static bool operator !=(ToolAxis ta1, ToolAxis ta2) => !ta1.Equals(ta2);

    /// <summary>
    /// Returns a new value on each access, with all three members Unset rather than zero.
    /// </summary>
    internal static ToolAxis Unset => new ToolAxis {
      Point = Point3d.Unset,
      Axis = Vector3d.Unset,
      Orientation = Vector3d.Unset,
    };
  }
}
