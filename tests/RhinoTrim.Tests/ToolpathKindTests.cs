using System;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using RhinoTrim.Models;
using Xunit;

namespace RhinoTrim.Tests
{
	/// <summary>
	/// Each toolpath kind made from the Toolpaths root of the panel, picked on the command line and
	/// calculated in its editor.
	/// </summary>
	public class ToolpathKindTests
	{
		[Fact]
		public void TwoAxisProfileOffsetsTheRectangleByTheRadiusOnTheChosenSide()
		{
			// A 100x50 rectangle drawn from its corner, cut with a 6 mm end mill; the side is chosen in the
			// editor's curve section.
			var editor = NewProfile("_new2axisToolpath", new EndMill { Diameter = 6, Height = 30 }, null,
				new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(100, 0, 0), new Point3d(100, 50, 0), new Point3d(0, 50, 0), new Point3d(0, 0, 0) }));
			var section = ShowCurveSection(editor);
			((CheckBox)Field(section, "specifyClosedCurveSideCheck")).Checked = true;
			AssertBox(Cuts(Calculate(editor)), -3, -3, 103, 53);

			editor.Unlock();
			((RadioButtonList)Field(section, "closedSideList")).Children.OfType<RadioButton>().Last().Checked = true;
			Assert.Equal(ClosedCurveSide.Inside, editor.ClosedSide);
			AssertBox(Cuts(Calculate(editor)), 3, 3, 97, 47);

			var form = TestHost.Field<HoleEditorForm>(editor, "Form");
			TestHost.Field<TextBox>(form, "nameTextBox").Text = "Pocket";
			TestHost.Field<Button>(form, "saveButton").PerformClick();
			Assert.Equal("Pocket", editor.Host.Toolpath.Name);
		}

		[Fact]
		public void ThreeAxisProfileFollowsTheCurveHeights()
		{
			var editor = NewProfile("_new3axisToolpath", NewMill(), new ThreeAxisMachine(),
				new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(50, 0, 10), new Point3d(100, 0, 0) }));
			var cut = Cuts(Calculate(editor)).ToArray();
			Assert.Equal(100, cut.Last().X - cut[0].X, 6);
			Assert.All(cut, p => Assert.Equal(5, p.Y, 6));
			Assert.All(cut, p => Assert.Equal(10 - Math.Abs(p.X - 50) / 5, p.Z, 6));
		}

		[Fact]
		public void DiscProfileRunsBesideTheLineAtTheDiscRadius()
		{
			var editor = NewProfile("_newDiscToolpath", new Models.Disc { Diameter = 100, Thickness = 3 }, new ThreeAxisMachine(),
				new LineCurve(new Point3d(0, 0, 0), new Point3d(100, 0, 0)));
			AssertBox(Cuts(Calculate(editor)), 0, 50, 100, 50);
		}

		[Fact]
		public void FiveAxisProfileInterpolatesTheToolAxisBetweenTwoAxes()
		{
			var editor = (FiveAxisProfileViewModel)NewProfile("_new5axisToolpath", NewMill(), HeadHead(),
				new LineCurve(new Point3d(0, 0, 0), new Point3d(100, 0, 0)));
			// Single axes (option 52300; hidden option names read as their ids): +Z (option 52246) at the
			// start, and at the end one leaning 45 degrees towards +X.
			editor.SelectCurveNode(editor.CurvesRootNode.nodes[0]);
			RhinoApp.RunScript("52300 0,0,0 52246 100,0,0 150,0,50 Enter", false);
			editor.EditProfileCurve();

			var cut = Calculate(editor).OfType<FiveAxisCut>().Single().Points;
			double Tilt(MovePoint p) => RhinoMath.ToDegrees(Vector3d.VectorAngle(p.ToolAxis, Vector3d.ZAxis));
			// The axis turns evenly along the curve, from 0 to 45 degrees over its 100 mm.
			Assert.All(cut, p => Assert.Equal(0.45 * p.Point.X, Tilt(p), 3));
		}

		[Fact]
		public void FiveAxisProfileOfAClosedCurveLeadsInFromTheSideItCuts()
		{
			// The path runs 5 inside a 100x50 rectangle from (5, 5); a lead-in arc of radius 5 must stay
			// inside that path, not swing out across the rectangle's edge at x = 0.
			var editor = (FiveAxisProfileViewModel)NewProfile("_new5axisToolpath", NewMill(), HeadHead(),
				new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(100, 0, 0), new Point3d(100, 50, 0), new Point3d(0, 50, 0), new Point3d(0, 0, 0) }));
			editor.SelectCurveNode(editor.CurvesRootNode.nodes[0]);
			RhinoApp.RunScript("52300 0,0,0 52246 100,0,0 150,0,50 Enter", false);
			editor.EditProfileCurve();
			editor.LeadInArcRad = 5;
			editor.LeadInArcAngle = 90;
			var leadIn = Calculate(editor).OfType<LeadIn>().Single().Points;
			Assert.All(leadIn, p => Assert.True(p.Point.X > 5 - 1e-6, p.Point.ToString()));
		}

		[Fact]
		public void FiveAxisProfileTurnsTheToolAtCornersAndShowsEachCurvesErrors()
		{
			// Two curves with a left turn at x = 50, each with +Z on the first leg and, at the corner, an
			// axis tilted 55 degrees towards -X. On the first the tilt starts at x = 30, too sharply for any
			// one region round the corner: an error. On the second it starts at x = 20, and the corner is
			// cut in two regions that meet at one point, where the tool turns from one axis to the other.
			var editor = (FiveAxisProfileViewModel)NewProfile("_new5axisToolpath", NewMill(), HeadHead(),
				new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(50, 0, 0), new Point3d(50, 50, 0) }),
				new PolylineCurve(new[] { new Point3d(0, 100, 0), new Point3d(50, 100, 0), new Point3d(50, 150, 0) }));
			foreach (var (node, axes) in new[] { (0, "30,0,0 52246 50,0.5,0 21.4,0.5,20"), (1, "20,100,0 52246 50,100.5,0 21.4,100.5,20") })
			{
				editor.SelectCurveNode(editor.CurvesRootNode.nodes[node]);
				RhinoApp.RunScript("52300 " + axes + " Enter", false);
				editor.EditProfileCurve();
			}
			int shown = 0;
			TestHost.AnswerNextDialog<MessageDialog2>(d => shown++);
			TestHost.AnswerNextDialog<MessageDialog2>(d => shown++);
			var cut = Calculate(editor).OfType<FiveAxisCut>().Last().Points;
			Assert.Equal(1, shown);
			Assert.Contains(cut.Zip(cut.Skip(1), (a, b) => (a, b)), p => p.a.Point == p.b.Point && Vector3d.VectorAngle(p.a.ToolAxis, p.b.ToolAxis) > 0.01);
		}

		[Theory]
		[InlineData("_new2axisDrilling", false)]
		[InlineData("_new3axisDrilling", true)]
		public void DrillingGivesARapidTheFeedToDepthAndTheRetractPerHole(string kind, bool machine)
		{
			var holes = Drill(kind, machine ? HeadHead() : null, DrillTapOperation.Drill);
			Assert.Equal(2, holes.Length);
			foreach (var (hole, x) in holes.Zip(new[] { 0.0, 50.0 }, (h, x) => (h, x)))
			{
				Assert.Equal(new[] { new Point3d(x, 0, 2), new Point3d(x, 0, 0), new Point3d(x, 0, -10), new Point3d(x, 0, 2) }, hole.Points.Select(p => p.Point));
				Assert.Equal(new[] { DrillFeedRate.Rapid, DrillFeedRate.Cutting, DrillFeedRate.Rapid }, hole.FeedRates);
			}
		}

		[Fact]
		public void MultiAxisDrillingDrillsAlongTheTiltedHolesAxis()
		{
			// Circles on a plane tilted 30 degrees about Y, picked as curves: the axis is the circles' normal.
			var axis = new Vector3d(0.5, 0, Math.Sqrt(0.75));
			var circles = new[] { new Point3d(0, 0, 0), new Point3d(50, 0, 0) }.Select(c => new ArcCurve(new Arc(new Circle(new Plane(c, axis), 3), 2 * Math.PI)));
			var holes = Drill("_new5axisDrilling", HeadHead(), DrillTapOperation.Drill, circles.ToArray());
			Assert.Equal(2, holes.Length);
			foreach (var (hole, c) in holes.Zip(new[] { new Point3d(0, 0, 0), new Point3d(50, 0, 0) }, (h, c) => (h, c)))
			{
				Assert.Equal(4, hole.Points.Count());
				Assert.All(new[] { c + 2 * axis, c, c - 10 * axis, c + 2 * axis }.Zip(hole.Points, (e, p) => e.DistanceTo(p.Point)), d => Assert.True(d < 1e-9));
			}
		}

		[Fact]
		public void PeckDrillingFeedsInPecksAndBacksOffBetweenThem()
		{
			var hole = Drill("_new2axisDrilling", null, DrillTapOperation.PeckDrill)[0];
			// Pecks of 4 to the depth of 10, each followed by a back-off of 2 and a rapid return to 1 above the bottom.
			Assert.Equal(new[] { 2, 0, -4, -2, -3, -8, -6, -7, -10, 2.0 }, hole.Points.Select(p => p.Point.Z));
			Assert.Equal(3, hole.FeedRates.Count(f => f == DrillFeedRate.Cutting));

			// Pecks halved each time with no minimum (4, 2, 1, ...) add up to no more than 8: once a peck no
			// longer deepens the hole, the next one goes to the depth of 10.
			var editor = HoleEditor("_new2axisDrilling", null, DrillTapOperation.PeckDrill);
			editor.PeckReductionFactor = 0.5;
			editor.MinimumPeck = 0;
			var calculated = System.Threading.Tasks.Task.Run(() => Calculate(editor));
			Assert.True(calculated.Wait(TimeSpan.FromSeconds(30)), "the pecks never reach the depth");
			Assert.Equal(-10, calculated.Result.OfType<DrillHole>().First().Points.Min(p => p.Point.Z), 6);
		}

		[Fact]
		public void MissingCurveOrToolGivesTheCodesMessage()
		{
			var editor = NewProfile("_new2axisToolpath", null, null);
			TestHost.MouseUp(((StackLayout)editor.TreeButtonBarContent.Content).Items[0].Control);
			Assert.Empty(editor.CurvesRootNode.nodes);
			Assert.False(editor.IsCalculateButtonEnabled);

			PickCurves(editor, new LineCurve(new Point3d(0, 0, 0), new Point3d(100, 0, 0)));
			Assert.False(editor.IsCalculateButtonEnabled);
			string message = null;
			TestHost.AnswerNextDialog<MessageDialog>(d => message = ((Label)((TableLayout)d.Content).Rows[0].Cells[0].Control).Text);
			editor.Calculate();
			Assert.Equal(StringTable.gyy(48724), message);
			Assert.Null(editor.Host.Toolpath.Moves);
		}

		[Fact]
		public void SwitchingACurveToTheOtherSideReversesItOnce()
		{
			var line = new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
			foreach (ProfileCurve curve in new ProfileCurve[] { new TwoAxisProfileCurve(line), new ThreeAxisProfileCurve(line), new DiscProfileCurve(line), new FiveAxisProfileCurve(line) })
			{
				curve.SetDirectionTo(CurveSide.Right);
				Assert.Equal((CurveSide.Right, false), (curve.Side, curve.Direction));
				curve.SetDirectionTo(CurveSide.Right);
				Assert.Equal((CurveSide.Right, false), (curve.Side, curve.Direction));
				curve.SetDirectionTo(CurveSide.Left);
				Assert.Equal((CurveSide.Left, true), (curve.Side, curve.Direction));
			}
		}

		// Opens the editor of a new toolpath as the user does (the Toolpaths root's menu, the kind's
		// button in the picker) and chooses the tool and machine in the editor's lists.
		static ToolpathForm NewToolpath(string kindButton, Models.Tool tool, Machine machine)
		{
			TestHost.Start();
			TestHost.OpenPanel();
			var document = RhinoTrimDocument.Instance;
			document.SelectedItem = RhinoTrimDocument.Toolpaths;
			document.SelectedItems = new GridTreeItem[] { RhinoTrimDocument.Toolpaths };
			TestHost.AnswerNextDialog<ToolpathPickerDialog>(d => ((Button)Field(d, kindButton)).PerformClick());
			((ButtonMenuItem)document.ContextMenu.Items[0]).PerformClick();
			var editor = (ToolpathForm)Field(RhinoTrimDocument.Toolpaths, "_currentExecutor");
			if (tool != null)
			{
				RhinoTrimDocument.Tools.SetTools(new[] { tool });
				HoleEditorForm.ToolSelectorPanel.RefreshToolList();
				((ComboBox)Field(HoleEditorForm.ToolSelectorPanel.Instance, "toolComboBox")).SelectedValue = tool;
				Assert.Equal(tool.Id, editor.ToolId);
			}
			if (machine != null)
			{
				RhinoTrimDocument.Machines.SetMachines(new[] { machine });
				HoleEditorForm.StatusSection.RefreshMachines();
				((ComboBox)Field(HoleEditorForm.StatusSection.Instance, "machineSelector")).SelectedValue = machine;
				Assert.Equal(machine.Id, editor.MachineId);
			}
			return editor;
		}

		static ProfileToolpathPanel NewProfile(string kindButton, Models.Tool tool, Machine machine, params Curve[] curves)
		{
			var editor = (ProfileToolpathPanel)NewToolpath(kindButton, tool, machine);
			if (curves.Length > 0)
				PickCurves(editor, curves);
			editor.Tolerance = 0.01;
			return editor;
		}

		// Shows the curve section of the editor, as a click on its row in the list of sections does.
		static HoleEditorForm.CurveTreePanel ShowCurveSection(ToolpathForm editor)
		{
			var sections = TestHost.Field<HoleEditorForm>(editor, "Form").Children.OfType<ItemListPanel>().Single();
			((GridView)Field(sections, "gridview")).SelectedRow = sections.items.IndexOf(HoleEditorForm.CurveTreePanel.Instance);
			return HoleEditorForm.CurveTreePanel.Instance;
		}

		// Picks the curves on the command line through the pick button beside the curve tree.
		static void PickCurves(ProfileToolpathPanel editor, params Curve[] curves)
		{
			var ids = curves.Select(c => RhinoDoc.ActiveDoc.Objects.Add(c).ToString());
			RhinoApp.RunScript(string.Join(" ", ids) + " Enter", false);
			TestHost.MouseUp(((StackLayout)editor.TreeButtonBarContent.Content).Items[0].Control);
			Assert.Equal(curves.Length, editor.CurvesRootNode.Count);
		}

		// Two holes picked (as points, unless curves are given), a safety plane picked at height 20,
		// depth 10 and a clearance of 2.
		static DrillHole[] Drill(string kindButton, Machine machine, DrillTapOperation operation, Curve[] curves = null)
		{
			var moves = Calculate(HoleEditor(kindButton, machine, operation, curves));
			Assert.Equal(20, moves.OfType<Approach>().First().FirstPoint.Z, 6);
			return moves.OfType<DrillHole>().ToArray();
		}

		static ToolpathHoleForm HoleEditor(string kindButton, Machine machine, DrillTapOperation operation, Curve[] curves = null)
		{
			var editor = (ToolpathHoleForm)NewToolpath(kindButton, new Models.Drill { Diameter = 6, Length2 = 40 }, machine);
			var ids = curves?.Select(c => RhinoDoc.ActiveDoc.Objects.Add(c).ToString())
				?? new[] { new Point3d(0, 0, 0), new Point3d(50, 0, 0) }.Select(p => RhinoDoc.ActiveDoc.Objects.AddPoint(p).ToString());
			RhinoApp.RunScript((curves == null ? "HoleSelection=Points " : "HoleSelection=Curves ") + string.Join(" ", ids) + " Enter 0,0,20", false);
			editor.PickHoles();
			editor.PickSafetyGeometry();
			editor.Depth = 10;
			editor.Clearance = 2;
			editor.OperationType = operation;
			editor.Peck = 4;
			editor.PeckApproachDistance = 1;
			editor.PeckRetractDistance = 2;
			return editor;
		}

		// A head-head machine whose head turns all round and tilts up to 100 degrees (HeadRadius and
		// ToolOffset hold the tilt limits).
		static HeadHeadMachine HeadHead() => new HeadHeadMachine
		{
			MinAngle = -360, MaxAngle = 360, HeadRadius = -100, ToolOffset = 100,
			ToolDirection = Vector3d.XAxis, Axis = Vector3d.ZAxis, Normal = Vector3d.YAxis,
		};

		static EndMill NewMill() => new EndMill { Diameter = 10, Height = 30 };

		// The Calculate button: its enabled state is read from the editor, since bindings named
		// by hidden strings do not refresh here.
		static Move[] Calculate(ToolpathForm editor)
		{
			Assert.True(editor.IsCalculateButtonEnabled);
			editor.Calculate();
			Assert.True(editor.IsLocked);
			return editor.Host.Toolpath.Moves;
		}

		static Point3d[] Cuts(Move[] moves) => moves.OfType<Cut>().SelectMany(m => m.Points).Select(p => p.Point).ToArray();

		static void AssertBox(Point3d[] points, double minX, double minY, double maxX, double maxY)
		{
			var box = new BoundingBox(points);
			Assert.Equal(new[] { minX, minY, maxX, maxY }, new[] { box.Min.X, box.Min.Y, box.Max.X, box.Max.Y }.Select(v => Math.Round(v, 6)));
		}

		static object Field(object owner, string name) => TestHost.Field<object>(owner, name);
	}
}
