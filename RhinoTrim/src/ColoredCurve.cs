/*
 * Pairs a Rhino curve with a display color and an enabled flag; Clone duplicates the curve
 * geometry rather than sharing it.
 */
using System.Collections.Generic;
using System.Drawing;

using Rhino.Geometry;

internal struct ColoredCurve {
  internal Color color;
  internal Curve curve;
  internal bool enabled;
  internal IEnumerable<Point3d> PolylinePoints => (this.curve as PolylineCurve).ToPolyline();

  internal ColoredCurve Clone() => new ColoredCurve {
    color = this.color,
    curve = this.curve?.DuplicateCurve()
  };
}
