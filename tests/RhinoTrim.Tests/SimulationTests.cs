using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;
using Xunit;

namespace RhinoTrim.Tests
{
	public class SimulationTests
	{
		[Fact]
		public void StepSeekAndPlayReachTheMoveAndItsToolPosition()
		{
			// Approach (-50,0,100) (-50,0,5) (-50,0,0), cut to (50,0,0), retract (50,0,5) (50,0,100): steps 0 to 5.
			var simulation = Simulate(0);
			Assert.Equal(5, simulation.LastIndex);
			Click("btnNextFrame");
			Click("btnNextFrame");
			AssertAt(simulation, 2, new Point3d(-50, 0, 0));
			((NumericMaskedTextBox<int>)Field(SimulatePanel.Instance, "numSimulationPoint")).Value = 4;
			AssertAt(simulation, 4, new Point3d(50, 0, 5));
			Click("btnPrevFrame");
			AssertAt(simulation, 3, new Point3d(50, 0, 0));
			Click("btnPrev");
			AssertAt(simulation, 0, new Point3d(-50, 0, 100));

			((Slider)Field(SimulatePanel.Instance, "spdSimulationSpeed")).Value = 10;
			Assert.Equal(10, simulation.Speed);
			Click("btnPlay");
			var watch = Stopwatch.StartNew();
			while (simulation.IsPlaying && watch.Elapsed.TotalSeconds < 30)
				Thread.Sleep(20);
			AssertAt(simulation, 5, new Point3d(50, 0, 100));

			Click("btnStop");
			Assert.Null(simulation.Machine);
			Assert.Null(Field(RhinoTrimDocument.Toolpaths, "_activePreview"));
		}

		[Fact]
		public void APathThroughThePartClashesInsideItAndTheRaisedPathDoesNot()
		{
			// The sphere spans x -15..15 and z -5..25; the shank (radius 8) starts 20 above the tip, so it
			// clashes while the tool is within 23 of x = 0. The check samples the path every 0.25 inch.
			var simulation = Simulate(0);
			var spans = DetectCollisions(simulation);
			var span = Assert.Single(spans);
			Assert.Equal((ClashKind.ShankVsWorkpiece, 2, 2), (span.Kind, span.StartSegment, span.EndSegment));
			Assert.InRange(span.StartPoint.X, -23, -23 + 6.35);
			Assert.InRange(span.EndPoint.X, 23 - 6.35, 23);
			// The seek button's Enabled follows IsSeekCollisionEnabled, whose change is raised under a hidden
			// string, so its binding stays as built: the button's action is called.
			simulation.SeekNextCollision();
			AssertAt(simulation, 2, span.StartPoint);
			Click("btnStop");

			Assert.Empty(DetectCollisions(Simulate(40)));
		}

		static ClashSpan[] DetectCollisions(SimulationController simulation)
		{
			var part = TestHost.Doc.Objects.Add(NurbsSurface.CreateFromSphere(new Sphere(new Point3d(0, 0, 10), 15)));
			RhinoApp.RunScript(part + " Enter", false);
			Click("btnAddCollisions");
			Assert.Single(simulation.CollisionModels);
			// Shown by the collision conduit on each redraw.
			((CheckBox)Field(SimulatePanel.Instance, "chkPreviewCollisionModels")).Checked = true;
			Assert.True(simulation.PreviewCollisionModels);
			Click("btnDetectCollisions");
			var watch = Stopwatch.StartNew();
			while (simulation.AreCollisionsLoading && watch.Elapsed.TotalSeconds < 60)
				Thread.Sleep(20);
			Assert.Equal(simulation.CollisionEvents.Count.ToString(), simulation.CollisionStatus);
			return simulation.CollisionEvents.ToArray();
		}

		/// <summary>The step shown, the tool's position, and the machine's linear axes (home plus the tool lifted by its length).</summary>
		static void AssertAt(SimulationController simulation, int index, Point3d point)
		{
			Assert.Equal(index, simulation.CurrentIndex);
			Assert.Equal(point, simulation.SimulationPoint.Point);
			Assert.Equal(point + new Vector3d(0, 0, simulation.Tool.GetTotalLength()), simulation.MachineLinearCoordinates);
		}

		/// <summary>
		/// A calculated 3-axis profile along X at height z on a 3-axis machine, simulated from the toolpath
		/// row's menu.
		/// </summary>
		static SimulationController Simulate(double z)
		{
			TestHost.Start();
			var panel = TestHost.OpenPanel();
			var tool = new EndMill { Diameter = 10, Height = 20, Length = 60, Name = "Mill 10" };
			tool.ShankComponents.Add(new ToolComponent { Length = 40, StartRadius = 16, EndRadius = 16 });
			var machine = new ThreeAxisMachine { Travel = -500, ToolLength = 500, FeedRate = -500, ToolDiameter = 500, SpindleSpeed = -200, RetractHeight = 200 };
			RhinoTrimDocument.Tools.SetTools(new global::RhinoTrim.Models.Tool[] { tool });
			RhinoTrimDocument.Machines.SetMachines(new Machine[] { machine });
			var toolpath = new ThreeAxisProfileToolpath
			{
				Name = "Through the part",
				IsEnabled = true,
				StartId = tool.Id,
				ToolId = machine.Id,
				SpeedProfile = new Speeds { SpindleRate = 12000, CuttingRate = 1000, PlungingRate = 300, LeadsRate = 500, TransferRate = 2000 },
				SafetySettings = new Safety { TransferHeight = 100, PlungeDistance = 5, ApproachDistance = 5, RetractDistance = 5 },
				CurveParameters = new ProfileCurveParameters { DriveCenterOfTool = true },
				CutParameters = new ProfileCutParameters { Tolerance = 0.01 },
			};
			toolpath.Curves.Add(toolpath.CreateCurve(new LineCurve(new Point3d(-50, 0, z), new Point3d(50, 0, z)), null));
			toolpath.Generate(CancellationToken.None);
			RhinoTrimDocument.Toolpaths.AddToolpaths(new Toolpath[] { toolpath });

			((TreeGridView)Field(panel, "treeView")).SelectedItem = RhinoTrimDocument.Toolpaths[0];
			((ButtonMenuItem)RhinoTrimDocument.Instance.ContextMenu.Items[4]).PerformClick();
			return (SimulationController)Field(SimulatePanel.Instance, "vm");
		}

		static void Click(string button) => TestHost.MouseUp((Control)Field(SimulatePanel.Instance, button));

		static object Field(object owner, string name) => TestHost.Field<object>(owner, name);
	}
}
