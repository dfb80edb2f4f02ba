/*
 * Defines two Rhino commands. The first shows the plugin panel in its dock when it is hidden. The
 * second has the user pick curves and an axis curve, orders the curves along the axis, and turns
 * each curve's start into a tool axis. It then asks CornerPathBuilder for a corner path and draws
 * the path's points and direction lines as black geometry.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;
using System;
using System.Collections.Generic;

namespace RhinoTrim.Commands
{ 
  public class OpenRhinoTrimPanel : Command
  {
    public override string EnglishName => "RhinoTrimPanel";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The panel is opened only when it is hidden, so running the command again on a visible
      // panel changes nothing and still returns Success.
      var isPanelVisible = Panels.IsPanelVisible(RhinoTrimPanel.PanelId);
      if (!isPanelVisible)
      {
        Panels.OpenPanel(RhinoTrimDocument.Instance.RhinoTrimPanelDockId, RhinoTrimPanel.PanelId, true);
      }

      return Result.Success;
    }
  }

  public class NewSolver : Command
  {
    public override string EnglishName => "NewSolver";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Cancelling or failing either pick ends the command with Failure before any geometry is
      // read.
      var options = RhinoGet.GetMultipleObjects("Select curves", false, ObjectType.Curve, out var objects);
      if (options != Result.Success) return Result.Failure;

      var optionGet = RhinoGet.GetOneObject("Axis", false, ObjectType.Curve, out var objRef);
      if (optionGet != Result.Success) return Result.Failure;
      var axis = objRef.Curve();

      var curves = new Curve[objects.Length];
      var doubles = new double[objects.Length];
      for (var i = 0; i < objects.Length; i++)
      {
        curves[i] = objects[i].Curve();
        // The sort key for each curve is the axis parameter closest to that curve's start point.
        // For example, keys 3, 1 and 2 for curves A, B and C give the order B, C, A after sorting.
        axis.ClosestPoint(curves[i].PointAtStart, out var t);
        doubles[i] = t;
      }

      // Array.Sort with a keys array reorders curves in step with their parameters, so the tool
      // axes follow the axis direction.
      Array.Sort(doubles, curves);

      var toolAxes = new List<ToolAxis>();

      foreach (var curve in curves)
      {
        // Each tool axis takes its point and direction from the start of its curve, and its
        // orientation is left Unset.
        toolAxes.Add(new ToolAxis()
        {
          Axis = curve.TangentAtStart,
          Point = curve.PointAtStart,
          Orientation = Vector3d.Unset
        });
      }

      // With fewer than two curves the command returns Nothing rather than Failure, so it reports
      // no error.
      if (toolAxes.Count < 2)
      {
        RhinoApp.WriteLine("You have selected less than 2 points");
        return Result.Nothing;
      }

      // A null result from BuildCornerPath ends the command with Failure, and nothing is drawn.
      var list = CornerPathBuilder.BuildCornerPath(axis, toolAxes, 0.0625, CurveSide.Left, 0.002, -0.06, 0d, 0.05);

      if (list == null)
      {
        return Result.Failure;
      }

      foreach (var pathPoint in list)
      {
        // Each path point is drawn together with a line from the point along its Direction vector,
        // so the line's length equals the vector's length.
        CurveGeometryHelpers.AddBlackPoint(pathPoint.Point);
        CurveGeometryHelpers.AddBlackGeometry(new LineCurve(pathPoint.Point, pathPoint.Point + pathPoint.Direction));
      }

      return Result.Success;
    }
  }
}
