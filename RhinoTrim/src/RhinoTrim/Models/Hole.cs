/*
 * Models a drilled hole as a center point, axis, depth, diameter and optional orientation, and
 * bounds, draws, transforms and serializes itself. Bounding and drawing both go through a core
 * method that takes depth, axis and diameter explicitly. The HoleParameters overloads replace each
 * of those values with the shared one when its UseSingle flag is set, and otherwise keep the
 * hole's own. Orientation uses Vector3d.Unset to mean "none": drawing checks for it before drawing
 * the orientation axis, and transforms carry it through unchanged.
 */
using System;
using System.Runtime.Serialization;

using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace RhinoTrim.Models {
  [Serializable]
  struct Hole : ISerializable {
    internal Point3d center;
    internal double depth;
    internal double diameter;
    internal Vector3d axis;
    /// <summary>
    /// Vector3d.Unset when the hole has no orientation; the point-and-axis constructor sets it that
    /// way.
    /// </summary>
    internal Vector3d orientation;

    internal Hole(Point3d hole, double depth, double diameter, Vector3d axis) {
      this.center = hole;
      this.axis = axis;
      this.diameter = diameter;
      this.depth = depth;
      this.orientation = Vector3d.Unset;
    }

    internal Hole(Hole hole) {
      this.center = hole.center;
      this.diameter = hole.diameter;
      this.axis = hole.axis;
      this.depth = hole.depth;
      this.orientation = hole.orientation;
    }

    internal Hole Clone() => new Hole(this);

    /// <summary>
    /// Boxes the circle at the center, in the plane normal to axis, together with the same circle
    /// shifted depth times axis the other way, so both ends of the hole are covered. Example: a
    /// center at the origin, axis +Z, diameter 4 and depth 10 give X and Y from -2 to 2 and Z from
    /// -10 to 0.
    /// </summary>
    internal BoundingBox ComputeBoundingBox(double depth, Vector3d axis, double diameter) {
      var plane = new Plane(this.center, axis);
      var radius = diameter / 2;
      var circle = new Circle(plane, radius);
      var bb = circle.BoundingBox;
      // Circle is a struct, so this copy can be translated without moving the circle whose box was
      // already taken.
      var translated = circle;
      translated.Translate(-depth * axis);
      bb.Union(translated.BoundingBox);
      return bb;
    }

    internal BoundingBox GetBoundingBox() => ComputeBoundingBox(this.depth, this.axis, this.diameter);

    /// <summary>
    /// Depth, axis and diameter are each chosen independently: a value comes from hp when its
    /// UseSingle flag is on, and from this hole otherwise.
    /// </summary>
    internal BoundingBox GetBoundingBox(HoleParameters hp) => ComputeBoundingBox(
      hp.UseSingleHoleDepth ?
      hp.HoleDepth :
      this.depth,
      hp.UseSingleHoleAxis ?
      hp.HoleAxis :
      this.axis,
      hp.UseSingleHoleDiameter ?
      hp.HoleDiameter :
      this.diameter);

    /// <summary>
    /// With a positive depth it draws a cylinder that runs from depth behind the center up to the
    /// center; with zero or negative depth it draws only the rim circle. Neither shape is drawn for
    /// a zero axis or a non-positive diameter. The center point is drawn in every case, and the
    /// orientation axis whenever orientation is set.
    /// </summary>
    internal void DrawHole(DisplayPipeline display, double depth, Vector3d axis, double diameter) {
      if (!axis.IsZero && diameter > 0) {
        if (depth > 0) {
          // The base circle is set back depth along -axis so that a cylinder of height depth ends
          // at the center.
          var toolCylinder = new Circle(
            new Plane(this.center - (depth * axis), axis),
            diameter / 2);
          var cylinder = new Cylinder(
            toolCylinder,
            depth);
          display.DrawCylinder(
            cylinder,
            RhinoTrimDocument.Instance.HoleColor);
        } else {
          display.DrawCircle(
            new Circle(
              new Plane(this.center, axis),
              diameter / 2),
            RhinoTrimDocument.Instance.HoleColor);
        }
      }

      display.DrawPoint(this.center, RhinoTrimDocument.Instance.HolePointColor);
      if (this.orientation != Vector3d.Unset) {
        PipelineDrawingExtensions.DrawOrientationAxis(display, this.center, this.orientation);
      }
    }

    internal void Draw(DisplayPipeline display) => DrawHole(
      display,
      this.depth,
      this.axis,
      this.diameter);

    internal void Draw(DisplayPipeline display, HoleParameters hp) => DrawHole(
      display,
      hp.UseSingleHoleDepth ?
        hp.HoleDepth :
        this.depth,
      hp.UseSingleHoleAxis ?
        hp.HoleAxis :
        this.axis,
      hp.UseSingleHoleDiameter ?
        hp.HoleDiameter :
        this.diameter);

    /// <summary>
    /// Uses the struct's default Equals, which compares all five fields by value.
    /// </summary>
    public static bool operator ==(Hole h1, Hole h2) => h1.Equals(h2);

    public static bool operator !=(Hole h1, Hole h2) => !h1.Equals(h2);

    /// <summary>
    /// Assigns each field directly, so unlike the parameter structs it needs no this() call. The
    /// keys must match those in GetObjectData.
    /// </summary>
    internal Hole(SerializationInfo info, StreamingContext context) {
      this.center = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, "HolePoint");
      this.depth = DocumentResourceFiles.GetValueOrDefault<double>(info, "HoleDepth");
      this.diameter = DocumentResourceFiles.GetValueOrDefault<double>(info, "HoleDiameter");
      this.axis = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "HoleAxis");
      this.orientation = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "HoleOrientation");
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("HolePoint", this.center);
      info.AddValue("HoleDepth", this.depth);
      info.AddValue("HoleDiameter", this.diameter);
      info.AddValue("HoleAxis", this.axis);
      info.AddValue("HoleOrientation", this.orientation);
    }

    internal Hole TranslatedBy(Vector3d vector) => this.TransformedBy(Transform.Translation(vector));

    /// <summary>
    /// The center takes the full transform, while axis and orientation, being vectors, take only
    /// its linear part, so a translation by (5,0,0) moves the center and leaves the axis as it was.
    /// An Unset orientation stays Unset. Depth and diameter are copied as they are.
    /// </summary>
    internal Hole TransformedBy(Transform transform) => new Hole {
      center = transform * this.center,
      axis = transform * this.axis,
      orientation = this.orientation == Vector3d.Unset ? Vector3d.Unset : transform * this.orientation,
      diameter = this.diameter,
      depth = this.depth,
    };
  }
}
