/*
 * Tests driving the plug-in's commands through RhinoApp.RunScript in a session started by
 * TestHost. The panel command must open the panel once, in the dock bar stored on the document.
 * The panel's selection must pick a button bar and context menu by the kind and number of rows
 * selected. The solver command must add black points and lines in the order that CornerPathBuilder
 * gives for the picked axes.
 */
using System;
using System.Linq;
using System.Reflection;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using RhinoTrim.Commands;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;
using Xunit;

namespace RhinoTrim.Tests
{
	public class CommandTests
	{
		[Fact]
		public void PanelCommandOpensThePanelInItsDockBarOnce()
		{
			// TestHost.Start returns the document that backs the panel's tree.
			var document = TestHost.Start();
			// The command object is constructed before the script runs it by name.
			new OpenRhinoTrimPanel();
			var dockBar = Guid.NewGuid();
			document.RhinoTrimPanelDockId = dockBar;

			// The first run uses the underscore-prefixed English name and the second uses the
			// plain name, so both spellings are expected to resolve.
			Assert.True(RhinoApp.RunScript("_RhinoTrimPanel", false));
			var panel = Panels.GetPanel<RhinoTrimPanel>(TestHost.Doc);
			Assert.NotNull(panel);
			Assert.Equal(dockBar, Panels.PanelDockBar(RhinoTrimPanel.PanelId));

			// Changing the stored dock id after the panel is open must not move it: the second run
			// returns the same panel instance, still in the first dock bar.
			document.RhinoTrimPanelDockId = Guid.NewGuid();
			Assert.True(RhinoApp.RunScript("RhinoTrimPanel", false));
			Assert.Same(panel, Panels.GetPanel<RhinoTrimPanel>(TestHost.Doc));
			Assert.Equal(dockBar, Panels.PanelDockBar(RhinoTrimPanel.PanelId));
		}

		[Fact]
		public void EachSelectionKindShowsItsButtonBarAndMenu()
		{
			var document = TestHost.Start();
			new OpenRhinoTrimPanel();
			RhinoApp.RunScript("RhinoTrimPanel", false);
			// The tree view is a private field of the panel, so it is read by reflection to drive
			// selection the way a click does.
			var tree = (TreeGridView)typeof(RhinoTrimPanel).GetField("treeView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Panels.GetPanel<RhinoTrimPanel>(TestHost.Doc));

			RhinoTrimDocument.Programs.AddPrograms(new[] { new Program("P1", new ProgramToolpath[0], null), new Program("P2", new ProgramToolpath[0], null) });
			RhinoTrimDocument.Toolpaths.AddToolpaths(new Toolpath[] { new TwoAxisProfileToolpath(), new TwoAxisProfileToolpath() });
			RhinoTrimDocument.Toolpaths.AddFolder();
			RhinoTrimDocument.Tools.SetTools(new Models.Tool[] { new EndMill(), new EndMill() });
			RhinoTrimDocument.RFrames.ImportFrames(new[] { new RFrame(), new RFrame() });
			RhinoTrimDocument.Machines.SetMachines(new Machine[] { new ThreeAxisMachine(), new ThreeAxisMachine() });
			// The five adds change only the lists' children, so the document, as the tree's data
			// store, still has its five roots.
			Assert.Same(document, tree.DataStore);
			Assert.Equal(5, document.Count);

			// Reads a root's children through its indexer, in row order.
			GridTreeItem[] Rows(ChildItemStore root) => Enumerable.Range(0, root.Count).Select(i => root[i]).ToArray();
			var programs = Rows(RhinoTrimDocument.Programs);
			var toolpaths = Rows(RhinoTrimDocument.Toolpaths);
			var tools = Rows(RhinoTrimDocument.Tools);
			var frames = Rows(RhinoTrimDocument.RFrames);
			var machines = Rows(RhinoTrimDocument.Machines);
			// Each case pairs a selection with the type names expected for the button bar and the
			// context menu; a null menu means none is shown. Toolpaths.Skip(2) leaves only the
			// third row of that list.
			var cases = new (GridTreeItem[] rows, string bar, string menu)[]
			{
				(new GridTreeItem[] { RhinoTrimDocument.Programs }, "PostProcessorToolbar", "PanelContextMenu"),
				(programs.Take(1).ToArray(), "ProgramToolbar", "ProgramContextMenu"),
				(programs, "ProgramsPanel", "EmptyContextMenu"),
				(new GridTreeItem[] { RhinoTrimDocument.Toolpaths }, "ToolpathsPanel", "ToolpathsMenu"),
				(toolpaths.Take(1).ToArray(), "ToolpathToolbarPanel", "ToolpathContextMenu"),
				(toolpaths, "ToolpathButtonPanel", "SecondaryContextMenu"),
				(toolpaths.Skip(2).ToArray(), "ToolpathToolbar", "ProgramContextMenu2"),
				(programs.Take(1).Concat(toolpaths).ToArray(), "ScriptActionsPanel", null),
				(new GridTreeItem[] { RhinoTrimDocument.Tools }, "ToolbarPanel", "EmptyContextMenu2"),
				(tools.Take(1).ToArray(), "ItemToolbarPanel", "ItemContextMenu"),
				(tools, "ToolsButtonPanel", "SpareContextMenu"),
				(new GridTreeItem[] { RhinoTrimDocument.RFrames }, "RFramesButtonPanel", "RFramesContextMenu"),
				(frames.Take(1).ToArray(), "RFrameToolbarPanel", "RFrameContextMenu"),
				(frames, "RFrameActionPanel", "RFrameContextMenu2"),
				(new GridTreeItem[] { RhinoTrimDocument.Machines }, "MachinePanel", "MachineContextMenu"),
				(machines.Take(1).ToArray(), "MachineActionsPanel", "MachineMenu"),
				(machines, "CompactMachineActionsPanel", "CompactMachinesMenu"),
				(new GridTreeItem[0], "ScriptActionsPanel", null),
			};
			foreach (var (rows, bar, menu) in cases)
			{
				// A single row goes through the tree, as a click does. Zero or several rows take
				// the other branch, so the empty case sets SelectedItem to null.
				if (rows.Length == 1)
					tree.SelectedItem = (ITreeGridItem)rows[0];
				else
				{
					// The tree hands a multi-selection to the document, as its SelectedItems binding does.
					document.SelectedItems = rows;
					document.SelectedItem = rows.FirstOrDefault();
				}
				Assert.Equal(bar, document.ButtonBarContent.GetType().Name);
				// The null-conditional lets the cases without a menu compare null to null.
				Assert.Equal(menu, document.ContextMenu?.GetType().Name);
			}

			// A right click on a row of another kind selects that row alone and shows its menu.
			tree.SelectedItem = (ITreeGridItem)tools[0];
			document.SelectOnly(machines[0]);
			Assert.Equal("MachineMenu", document.ContextMenu?.GetType().Name);
		}

		/// <summary>
		/// Adds a line curve to the active document and returns the new object's id.
		/// </summary>
		static Guid AddLine(double x0, double y0, double z0, double x1, double y1, double z1) =>
			RhinoDoc.ActiveDoc.Objects.Add(new LineCurve(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)));

		/// <summary>
		/// Collects objects of geometry type T whose colour comes from the object and is black; the
		/// solver tests take these as the command's output.
		/// </summary>
		static RhinoObject[] Black<T>() where T : GeometryBase =>
			RhinoDoc.ActiveDoc.Objects.Where(o => o.Geometry is T && o.Attributes.ColorSource == ObjectColorSource.ColorFromObject && o.Attributes.ObjectColor.ToArgb() == System.Drawing.Color.Black.ToArgb()).ToArray();

		[Fact]
		public void NewSolverAddsThePathOfTheAxesOrderedAlongTheAxisCurve()
		{
			TestHost.Start();
			new NewSolver();
			// The axis runs along X from 0 to 10, and the three picked lines start at x = 8, 2 and
			// 5, so they are passed out of order.
			var axis = AddLine(0, 0, 0, 10, 0, 0);
			var late = AddLine(8, 0, 0, 8, 1, 1);
			var early = AddLine(2, 0, 0, 2, -1, 1);
			var middle = AddLine(5, 0, 0, 5, 0, 1);

			// The picked lines come first and Enter ends that selection; then the axis curve is
			// picked.
			Assert.True(RhinoApp.RunScript($"NewSolver {late} {early} {middle} Enter {axis}", false));

			// The expected axes are listed in order of their start along the axis (x = 2, 5, 8),
			// each using the tangent and point at the line's start.
			var axes = new[] { early, middle, late }.Select(id => (Curve)RhinoDoc.ActiveDoc.Objects.FindId(id).Geometry)
				.Select(c => new ToolAxis { Axis = c.TangentAtStart, Point = c.PointAtStart, Orientation = Vector3d.Unset }).ToList();
			// The expected path comes from the same builder, so the test checks the order and the
			// inputs the command passes rather than the path geometry.
			var path = CornerPathBuilder.BuildCornerPath((Curve)RhinoDoc.ActiveDoc.Objects.FindId(axis).Geometry, axes, 0.0625, CurveSide.Left, 0.002, -0.06, 0d, 0.05);
			Assert.NotEmpty(path);
			var points = Black<Rhino.Geometry.Point>();
			var lines = Black<LineCurve>();
			Assert.Equal(path.Select(p => p.Point), points.Select(o => ((Rhino.Geometry.Point)o.Geometry).Location));
			// Each black line must end at its path point plus the point's direction.
			Assert.Equal(path.Select(p => p.Point + p.Direction), lines.Select(o => ((LineCurve)o.Geometry).PointAtEnd));
		}

		[Fact]
		public void NewSolverWithOneCurveAddsNothing()
		{
			TestHost.Start();
			new NewSolver();
			var axis = AddLine(0, 0, 0, 10, 0, 0);
			var one = AddLine(5, 0, 0, 5, 0, 1);
			// The object count is taken after both lines are added, so any object the command adds
			// would show as a difference.
			var count = RhinoDoc.ActiveDoc.Objects.Count();

			Assert.True(RhinoApp.RunScript($"NewSolver {one} Enter {axis}", false));
			Assert.Equal(count, RhinoDoc.ActiveDoc.Objects.Count());
		}
	}
}
