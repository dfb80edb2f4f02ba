/*
 * Extension methods on Rhino's DisplayPipeline that draw geometry shaded or as wires, taking
 * colors, thicknesses and arrow sizes from the RhinoTrimDocument.Instance settings, plus a
 * conversion of geometry to render meshes. DrawShaded and DrawWireframe share one dispatch order:
 * Brep first, then anything with a Brep form, then Curve, then Mesh, and any other type draws
 * nothing. The tool, machine and array helpers pick between those two by a shaded flag. The arrow
 * helpers build a line from an origin and a vector and draw it as a line arrow.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;
using RhinoTrim.Models;

internal static class PipelineDrawingExtensions
{
    #region Draw helpers

    internal static void DrawShaded(this DisplayPipeline pipeline, GeometryBase geometry, Color color)
    {
        var brep = geometry as Brep;
        if (brep != null)
        {
            pipeline.DrawBrepShaded(brep, new DisplayMaterial(color));
            return;
        }

        // Types with a Brep form, such as a Surface, are converted on every draw call; when
        // conversion fails, control falls through to the curve and mesh checks.
        if (geometry.HasBrepForm)
        {
            var converted = Brep.TryConvertBrep(geometry);
            if (converted != null)
            {
                pipeline.DrawBrepShaded(converted, new DisplayMaterial(color));
                return;
            }
        }

        // A curve has no shaded form, so it is drawn as a plain curve in the requested color.
        var curve = geometry as Curve;
        if (curve != null)
        {
            pipeline.DrawCurve(curve, color);
            return;
        }

        var mesh = geometry as Mesh;
        if (mesh != null)
        {
            pipeline.DrawMeshShaded(mesh, new DisplayMaterial(color));
        }
    }

    /// <summary>
    /// Follows the same dispatch as DrawShaded but draws Brep and mesh wires instead of shaded
    /// surfaces.
    /// </summary>
    internal static void DrawWireframe(this DisplayPipeline pipeline, GeometryBase geometry, Color color)
    {
        var brep = geometry as Brep;
        if (brep != null)
        {
            pipeline.DrawBrepWires(brep, color);
            return;
        }

        if (geometry.HasBrepForm)
        {
            var converted = Brep.TryConvertBrep(geometry);
            if (converted != null)
            {
                pipeline.DrawBrepWires(converted, color);
                return;
            }
        }

        var curve = geometry as Curve;
        if (curve != null)
        {
            pipeline.DrawCurve(curve, color);
            return;
        }

        var mesh = geometry as Mesh;
        if (mesh != null)
        {
            pipeline.DrawMeshWires(mesh, color);
        }
    }

    /// <summary>
    /// Each of the three parts is optional and is skipped when null; each draws in its own document
    /// color.
    /// </summary>
    internal static void DrawToolShape(this DisplayPipeline pipeline, GeometryBase cutter, GeometryBase shank, GeometryBase holder, bool shaded)
    {
        if (shaded)
        {
            if (cutter != null)
            {
                pipeline.DrawShaded(cutter, RhinoTrimDocument.Instance.CutterColor);
            }

            if (shank != null)
            {
                pipeline.DrawShaded(shank, RhinoTrimDocument.Instance.ShankColor);
            }

            if (holder != null)
            {
                pipeline.DrawShaded(holder, RhinoTrimDocument.Instance.HolderColor);
            }
        }
        else
        {
            if (cutter != null)
            {
                pipeline.DrawWireframe(cutter, RhinoTrimDocument.Instance.CutterColor);
            }

            if (shank != null)
            {
                pipeline.DrawWireframe(shank, RhinoTrimDocument.Instance.ShankColor);
            }

            if (holder != null)
            {
                pipeline.DrawWireframe(holder, RhinoTrimDocument.Instance.HolderColor);
            }
        }
    }

    /// <summary>
    /// Every element must be non-null, because a null entry reaches geometry.HasBrepForm in the
    /// draw helpers and throws.
    /// </summary>
    internal static void DrawMachineGeometry(this DisplayPipeline pipeline, GeometryBase[] geometries, bool shaded)
    {
        foreach (var geometry in geometries)
        {
            if (shaded)
            {
                pipeline.DrawShaded(geometry, RhinoTrimDocument.Instance.MachineColor);
            }
            else
            {
                pipeline.DrawWireframe(geometry, RhinoTrimDocument.Instance.MachineColor);
            }
        }
    }

    internal static void DrawGeometryArray(this DisplayPipeline pipeline, GeometryBase[] geometries, Color color, bool shaded)
    {
        foreach (var geometry in geometries)
        {
            if (shaded)
            {
                pipeline.DrawShaded(geometry, color);
            }
            else
            {
                pipeline.DrawWireframe(geometry, color);
            }
        }
    }

    /// <summary>
    /// Always wireframe, whatever the current shading mode.
    /// </summary>
    internal static void DrawTransformPreview(this DisplayPipeline pipeline, GeometryBase geometry)
    {
        pipeline.DrawWireframe(geometry, RhinoTrimDocument.Instance.TransformPreviewColor);
    }

    internal static void DrawCurvePreview(this DisplayPipeline pipeline, Curve curve)
    {
        pipeline.DrawCurve(curve, RhinoTrimDocument.Instance.CurvePreviewColor, RhinoTrimDocument.Instance.CurvePreviewThickness);
    }

    internal static void DrawToolAxis(this DisplayPipeline pipeline, Point3d origin, Vector3d axis)
    {
        // The axis vector is not rescaled, so the arrow is exactly as long as the vector passed
        // in.
        pipeline.DrawLineArrow(new Line(origin, origin + axis), RhinoTrimDocument.Instance.ToolAxisColor, RhinoTrimDocument.Instance.ToolAxisArrowThickness, RhinoTrimDocument.Instance.ToolAxisArrowSize);
    }

    internal static void DrawCurveSideArrow(this DisplayPipeline pipeline, Point3d origin, Vector3d tangent, CurveSide side, Vector3d normal)
    {
        // The vector CrossOnSide returns for the tangent, normal, side and the document's arrow
        // length becomes the arrow's shaft from origin.
        var sideVector = CurveGeometryHelpers.CrossOnSide(tangent, normal, side, RhinoTrimDocument.Instance.CurveSideArrowLength);
        pipeline.DrawLineArrow(new Line(origin, origin + sideVector), RhinoTrimDocument.Instance.CurveSideArrowColor, RhinoTrimDocument.Instance.CurveSideArrowThickness, RhinoTrimDocument.Instance.CurveSideArrowSize);
    }

    internal static void DrawCurveDirectionArrow(this DisplayPipeline pipeline, Point3d origin, Vector3d direction)
    {
        // The direction is scaled, not normalized, so a unit vector with a length setting of 5
        // gives a 5-unit arrow, while a vector of length 2 gives 10.
        direction *= RhinoTrimDocument.Instance.CurveDirectionArrowLength;
        pipeline.DrawLineArrow(new Line(origin, origin + direction), RhinoTrimDocument.Instance.CurveDirectionArrowColor, RhinoTrimDocument.Instance.CurveDirectionArrowThickness,
            RhinoTrimDocument.Instance.CurveDirectionArrowSize);
    }

    internal static void DrawOrientationAxis(this DisplayPipeline pipeline, Point3d origin, Vector3d direction)
    {
        // Scaled the same way as the curve direction arrow, so callers should pass a unit vector
        // for a predictable length.
        direction *= RhinoTrimDocument.Instance.OrientationAxisArrowLength;
        pipeline.DrawLineArrow(new Line(origin, origin + direction), RhinoTrimDocument.Instance.OrientationAxisColor, RhinoTrimDocument.Instance.OrientationAxisArrowThickness,
            RhinoTrimDocument.Instance.OrientationAxisArrowSize);
    }

    internal static void DrawPreviewCurve(this DisplayPipeline pipeline, ColoredCurve coloredCurve)
    {
        // Enabled curves draw as an open dotted polyline through their precomputed points;
        // disabled ones draw as a solid curve.
        if (coloredCurve.enabled)
        {
            pipeline.DrawDottedPolyline(coloredCurve.PolylinePoints, coloredCurve.color, false);
        }
        else
        {
            pipeline.DrawCurve(coloredCurve.curve, coloredCurve.color);
        }
    }

    #endregion

    #region Conversion

    /// <summary>
    /// Returns a new array in every branch; for a mesh input the result holds a duplicate, so
    /// callers can change it without touching the source.
    /// </summary>
    public static Mesh[] ToRenderMeshes(this GeometryBase geometry)
    {
        // FastRenderMesh favors speed over fine tessellation.
        var meshingParameters = MeshingParameters.FastRenderMesh;

        var brep = geometry as Brep;
        if (brep != null)
        {
            return Mesh.CreateFromBrep(brep, meshingParameters);
        }

        // Unlike the draw helpers, this tries conversion without checking HasBrepForm first, so
        // the Surface branch runs only when conversion returns null.
        var converted = Brep.TryConvertBrep(geometry);
        if (converted != null)
        {
            return Mesh.CreateFromBrep(converted, meshingParameters);
        }

        switch (geometry)
        {
            case Surface surface:
                return new Mesh[] { Mesh.CreateFromSurface(surface, meshingParameters) };
            case Mesh mesh:
                return new[] { mesh.DuplicateMesh() };
        }

        // Unsupported types give an empty array rather than null.
        return new Mesh[0];
    }

    #endregion
}
