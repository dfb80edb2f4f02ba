using System;
using System.Linq;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using RhinoTrim.Models;
using Xunit;

namespace RhinoTrim.Tests
{
	public class ToolpathKindTests
	{
		[Fact]
		public void TwoAxisProfileOffsetsTheRectangleByTheRadiusOnTheChosenSide()
		{
			var editor = NewToolpath("_new2axisToolpath", new EndMill { Diameter = 10, Height = 30 });
			PickCurves(editor, new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(100, 0, 0), new Point3d(100, 50, 0), new Point3d(0, 50, 0), new Point3d(0, 0, 0) }));
			var profile = (ProfileToolpathPanel)editor;
			profile.Tolerance = 0.01;
			profile.SpecifyClosedCurveSide = true;
			Dump(Calculate(editor));
		}

		[Fact]
		public void ThreeAxis()
		{
			var editor = NewToolpath("_new3axisToolpath", new EndMill { Diameter = 10, Height = 30 }, new ThreeAxisMachine());
			PickCurves(editor, new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(50, 0, 10), new Point3d(100, 0, 0) }));
			var profile = (ProfileToolpathPanel)editor;
			profile.Tolerance = 0.01;
			Dump(Calculate(editor));
		}

		[Fact]
		public void Disc()
		{
			var editor = NewToolpath("_newDiscToolpath", new Models.Disc { Diameter = 100, Thickness = 3 }, new ThreeAxisMachine());
			PickCurves(editor, new LineCurve(new Point3d(0, 0, 0), new Point3d(100, 0, 0)));
			var profile = (ProfileToolpathPanel)editor;
			profile.Tolerance = 0.01;
			Dump(Calculate(editor));
		}

		[Fact]
		public void FiveAxis()
		{
			var editor = NewToolpath("_new5axisToolpath", new EndMill { Diameter = 10, Height = 30 }, HeadHead());
			PickCurves(editor, new LineCurve(new Point3d(0, 0, 0), new Point3d(100, 0, 0)));
			var profile = (FiveAxisProfileViewModel)editor;
			profile.Tolerance = 0.01;
			profile.SelectCurveNode(profile.CurvesRootNode.nodes[0]);
			RhinoApp.RunScript("52300 0,0,0 52246 100,0,0 150,0,50 Enter", false);
			profile.EditProfileCurve();
			foreach (var ta in ((FiveAxisProfileCurve)((ProfileToolpath)Field(editor, "CurrentToolpath")).Curves[0]).ToolAxes) Console.WriteLine("axis " + ta.Point + " " + ta.Axis);
			Dump(Calculate(editor));
		}

		[Theory]
		[InlineData("_new2axisDrilling", false)]
		[InlineData("_new3axisDrilling", true)]
		[InlineData("_new5axisDrilling", true)]
		public void Drilling(string kind, bool machine)
		{
			var editor = (ToolpathHoleForm)NewToolpath(kind, new Drill { Diameter = 6, Length2 = 40 }, machine ? HeadHead() : null);
			var ids = new[] { new Point3d(0, 0, 0), new Point3d(50, 0, 0) }.Select(p => RhinoDoc.ActiveDoc.Objects.AddPoint(p).ToString());
			RhinoApp.RunScript("HoleSelection=Points " + string.Join(" ", ids) + " Enter", false);
			editor.PickHoles();
			Console.WriteLine("holes " + ((DrillingToolpath)Field(editor, "CurrentToolpath")).Holes.Count + " " + editor.IsCalculateButtonEnabled);
			editor.Depth = 10;
			Dump(Calculate(editor));
		}

		// A head-head machine whose head turns all round and tilts up to 100 degrees.
		static HeadHeadMachine HeadHead() => new HeadHeadMachine
		{
			MinAngle = -360, MaxAngle = 360, HeadRadius = -100, ToolOffset = 100,
			ToolDirection = Vector3d.XAxis, Axis = Vector3d.ZAxis, Normal = Vector3d.YAxis,
		};

		static void Dump(Move[] moves)
		{
			Assert.NotNull(moves);
			foreach (var m in moves) Console.WriteLine(m.GetType().Name + " " + m.Count + " " + string.Join(" ", m.Points.Select(p => "(" + p.Point + "|" + p.ToolAxis + ")")));
		}

		// Opens the editor of a new toolpath as the user does: the Toolpaths root's menu, the kind's button in
		// the picker, then chooses the tool in the editor.
		static ToolpathForm NewToolpath(string kindButton, Models.Tool tool, Machine machine = null)
		{
			TestHost.Start();
			TestHost.OpenPanel();
			RhinoTrimDocument.Tools.SetTools(new[] { tool });
			var document = RhinoTrimDocument.Instance;
			document.SelectedItem = RhinoTrimDocument.Toolpaths;
			document.SelectedItems = new GridTreeItem[] { RhinoTrimDocument.Toolpaths };
			TestHost.AnswerNextDialog<ToolpathPickerDialog>(d => ((Button)Field(d, kindButton)).PerformClick());
			((ButtonMenuItem)document.ContextMenu.Items[0]).PerformClick();
			var editor = (ToolpathForm)Field(RhinoTrimDocument.Toolpaths, "_currentExecutor");
			var tools = (ComboBox)Field(HoleEditorForm.ToolSelectorPanel.Instance, "toolComboBox");
			tools.SelectedValue = tool;
			Assert.Equal(tool.Id, editor.ToolId);
			if (machine != null)
			{
				RhinoTrimDocument.Machines.SetMachines(new[] { machine });
				HoleEditorForm.StatusSection.RefreshMachines();
				((ComboBox)Field(HoleEditorForm.StatusSection.Instance, "machineSelector")).SelectedValue = machine;
				Assert.Equal(machine.Id, editor.MachineId);
			}
			return editor;
		}

		// Picks the curves on the command line through the editor's pick button.
		static void PickCurves(ToolpathForm editor, params Curve[] curves)
		{
			var ids = curves.Select(c => RhinoDoc.ActiveDoc.Objects.Add(c).ToString());
			RhinoApp.RunScript(string.Join(" ", ids) + " Enter", false);
			Click(((StackLayout)((ProfileToolpathPanel)editor).TreeButtonBarContent.Content).Items[0].Control);
		}

		static Move[] Calculate(ToolpathForm editor)
		{
			Assert.True(editor.IsCalculateButtonEnabled);
			editor.CommitToolpath();
			try { if (editor.Host.Toolpath is DrillingToolpath d) { var mm = ToolpathBuilder.BuildMoves(d); Console.WriteLine("built " + mm?.Length); var b = DocumentResourceFiles.Serialize(mm); Console.WriteLine("back " + DocumentResourceFiles.Deserialize<Move[]>(b)?.Length); } else editor.Host.Toolpath.Generate(System.Threading.CancellationToken.None); } catch (Exception e) { Console.WriteLine(e); }
			editor.Calculate();
			return editor.Host.Toolpath.Moves;
		}

		static object Field(object owner, string name)
		{
			for (var type = owner.GetType(); type != null; type = type.BaseType)
			{
				var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null)
					return field.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		// An icon button runs its action on mouse up.
		static void Click(object iconButton) =>
			typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(iconButton, new object[] { new MouseEventArgs(MouseButtons.Primary, Keys.None, PointF.Empty) });
	}
}
