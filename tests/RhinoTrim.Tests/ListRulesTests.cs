/*
 * Tests the panel's list rules. Programs, tools, frames and machines are reordered by a drop row.
 * In the toolpath grid, toolpaths move between rows, into and within folders, and folders move
 * too. Deleting a tool, frame or machine clears it from the toolpaths that refer to it, and asks
 * first when a calculated toolpath would lose its moves. Closing the program window enables the
 * program actions again. Each test starts the host and opens the panel before it uses
 * RhinoTrimDocument's static nodes.
 */
using System;
using System.Linq;
using System.Reflection;
using Eto.Forms;
using Rhino.Geometry;
using RhinoTrim.Models;
using Xunit;
using Tool = RhinoTrim.Models.Tool;

namespace RhinoTrim.Tests
{
	public class ListRulesTests
	{
		/// <summary>Answers the next ConfirmListDialog by clicking its button with this text.</summary>
		static Func<bool> AnswerConfirm(string button)
		{
			// The handler is registered before the action that opens the dialog; the returned
			// function reports whether it ran, so a test can tell a cancel answer from a dialog
			// that never opened. Single throws unless exactly one button carries the text.
			var asked = false;
			TestHost.AnswerNextDialog<ConfirmListDialog>(d =>
			{
				asked = true;
				d.Children.OfType<Button>().Single(b => b.Text == button).PerformClick();
			});
			return () => asked;
		}

		/// <summary>
		/// Lets the dragged ids be written inline in drag order.
		/// </summary>
		static Guid[] Ids(params Guid[] ids) => ids;

		[Fact]
		public void ReorderMovesTheDroppedItemsToTheDropPointInTheirListOrder()
		{
			TestHost.Start();
			TestHost.OpenPanel();
			// Four distinct items of each kind, so the final order shows which ones moved.
			var programs = Enumerable.Range(0, 4).Select(i => new Program("P" + i, new ProgramToolpath[0], null)).ToArray();
			RhinoTrimDocument.Programs.AddPrograms(programs);
			var tools = Enumerable.Range(0, 4).Select(i => (Tool)new EndMill()).ToArray();
			RhinoTrimDocument.Tools.SetTools(tools);
			var frames = Enumerable.Range(0, 4).Select(i => new RFrame(new Point3d(i, 0, 0))).ToArray();
			RhinoTrimDocument.RFrames.ImportFrames(frames);
			var machines = Enumerable.Range(0, 4).Select(i => (Machine)new ThreeAxisMachine()).ToArray();
			RhinoTrimDocument.Machines.SetMachines(machines);

			// Dragging items 2 and 0 (in that order) onto row 3: both sat above the drop row, so the
			// block lands one row up, in list order.
			RhinoTrimDocument.Programs.MovePrograms(3, Ids(programs[2].Id, programs[0].Id));
			RhinoTrimDocument.Tools.MoveTools(3, Ids(tools[2].Id, tools[0].Id));
			RhinoTrimDocument.RFrames.MoveFrames(3, Ids(frames[2].Id, frames[0].Id));
			RhinoTrimDocument.Machines.MoveMachines(3, Ids(machines[2].Id, machines[0].Id));

			// Worked: from 0 1 2 3, taking out 2 and 0 leaves 1 3; both sat above row 3, so the
			// drop point becomes 3 - 2 = 1, and inserting them in list order (0, 2) gives 1 0 2 3.
			var order = new[] { 1, 0, 2, 3 };
			Assert.Equal(order.Select(i => programs[i].Id), RhinoTrimDocument.Programs.GetPrograms().Select(p => p.Id));
			Assert.Equal(order.Select(i => tools[i].Id), RhinoTrimDocument.Tools.GetTools().Select(t => t.Id));
			Assert.Equal(order.Select(i => frames[i].Id), RhinoTrimDocument.RFrames.GetFrames().Select(f => f.Id));
			Assert.Equal(order.Select(i => machines[i].Id), RhinoTrimDocument.Machines.GetMachines().Select(m => m.Id));
		}

		[Fact]
		public void ReorderToolpathsMovesThemBetweenRowsIntoAndWithinFoldersAndMovesFolders()
		{
			TestHost.Start();
			TestHost.OpenPanel();
			var grid = RhinoTrimDocument.Toolpaths;
			// Two empty folders come first, then the three toolpaths are appended after them at
			// the top level.
			grid.AddFolder();
			grid.AddFolder();
			var f1 = (ToolpathFolderCell)grid[0];
			var f2 = (ToolpathFolderCell)grid[1];
			var t = Enumerable.Range(0, 3).Select(i => new Toolpath { Name = "T" + i }).ToArray();
			grid.AddToolpaths(t);
			// Renders the grid's top level as one string, folders as F1 or F2 with their contents
			// in braces, so a single assertion checks both order and nesting.
			string Tree() => string.Join(" ", grid.GetToolpathObjects().Select(o =>
				o is ToolpathFolder f ? (f.Id == f1.Id ? "F1" : "F2") + "{" + string.Join(",", f.Toolpaths.Select(x => x.Name)) + "}" : ((Toolpath)o).Name));
			Assert.Equal("F1{} F2{} T0 T1 T2", Tree());

			// With 0 and the first row as target, T2 moves to the top, above F1.
			grid.MoveItems(0, -1, grid[0], Ids(t[2].Id));
			Assert.Equal("T2 F1{} F2{} T0 T1", Tree());

			// With a folder as target, the toolpaths go into it in list order (T0, T1), not in
			// drag order (T1, T0).
			grid.MoveItems(-1, -1, f1, Ids(t[1].Id, t[0].Id));
			Assert.Equal("T2 F1{T0,T1} F2{}", Tree());
			// Moved cells take the folder as parent and level 3, one below the grid's top-level
			// rows at level 2.
			Assert.All(f1.ToolpathCells, c => { Assert.Same(f1, c.Parent); Assert.Equal(3, c.Level); });

			// Targeting the folder's last cell puts T2 and T1 before T0 in list order; T2 comes
			// first because it stood above T1, and it leaves the top level.
			grid.MoveItems(0, -1, f1.ToolpathCells.Last(), Ids(t[1].Id, t[2].Id));
			Assert.Equal("F1{T2,T1,T0} F2{}", Tree());

			// T0 leaves F1 and ends last at the top level; MoveToolpaths then moves folder F2 to
			// row 0.
			grid.MoveItems(2, -1, f2, Ids(t[0].Id));
			grid.MoveToolpaths(0, Ids(f2.Id));
			Assert.Equal("F2{} F1{T2,T1} T0", Tree());
			// A toolpath moved out of a folder gets the grid as its parent and level 2 again.
			Assert.Same(grid, grid[2].Parent);
			Assert.Equal(2, grid[2].Level);
		}

		[Fact]
		public void DeletingAToolFrameOrMachineClearsItFromTheToolpathsThatUseIt()
		{
			TestHost.Start();
			TestHost.OpenPanel();
			// One tool, one frame and one machine, plus a toolpath calculated with them, so the
			// toolpath holds moves and a preview.
			RhinoTrimDocument.Tools.SetTools(new Tool[] { new EndMill { Diameter = 6, Height = 20, Length = 50 } });
			RhinoTrimDocument.RFrames.ImportFrames(new[] { new RFrame() });
			RhinoTrimDocument.Machines.SetMachines(new Machine[] { new ThreeAxisMachine() });
			var tool = RhinoTrimDocument.Tools.GetTools().Single();
			var frame = RhinoTrimDocument.RFrames.GetFrames().Single();
			var machine = RhinoTrimDocument.Machines.GetMachines().Single();
			var toolpath = DocumentTests.CalculatedToolpath(tool, frame, machine);
			RhinoTrimDocument.Toolpaths.AddToolpaths(new Toolpath[] { toolpath });

			// A calculated toolpath uses the machine: the user is asked, and cancelling keeps both.
			RhinoTrimDocument.Instance.SelectOnly(RhinoTrimDocument.Machines[0]);
			var asked = AnswerConfirm("Cancel");
			RhinoTrimDocument.Machines.DeleteMachines();
			Assert.True(asked());
			Assert.Single(RhinoTrimDocument.Machines.GetMachines());
			// Cancel keeps the machine and leaves the toolpath untouched: ToolId still holds the
			// machine's id and the preview stays.
			Assert.Equal((machine.Id, true), (toolpath.ToolId, toolpath.HasPreview));

			// Accepting deletes the frame and clears the toolpath's frame and its moves.
			RhinoTrimDocument.Instance.SelectOnly(RhinoTrimDocument.RFrames[0]);
			asked = AnswerConfirm("Accept");
			RhinoTrimDocument.RFrames.DeleteFrames();
			Assert.True(asked());
			Assert.Empty(RhinoTrimDocument.RFrames.GetFrames());
			// Accepting clears EndId to Guid.Empty and drops the preview and the moves, while
			// StartId and ToolId keep their ids.
			Assert.Equal((Guid.Empty, false), (toolpath.EndId, toolpath.HasPreview));
			Assert.Null(toolpath.Moves);
			Assert.Equal((tool.Id, machine.Id), (toolpath.StartId, toolpath.ToolId));

			// Without moves nothing is asked (an unanswered dialog would cancel): the tool goes and
			// the reference is cleared.
			RhinoTrimDocument.Instance.SelectOnly(RhinoTrimDocument.Tools[0]);
			RhinoTrimDocument.Tools.DeleteSelectedTools();
			Assert.Empty(RhinoTrimDocument.Tools.GetTools());
			// Only the deleted tool's reference is cleared: StartId goes to Guid.Empty.
			Assert.Equal(Guid.Empty, toolpath.StartId);
		}

		[Fact]
		public void ClosingTheProgramWindowEnablesTheProgramActionsAgain()
		{
			TestHost.Start();
			TestHost.OpenPanel();
			RhinoTrimDocument.Programs.AddPrograms(new[] { new Program("P", new ProgramToolpath[0], null) });
			RhinoTrimDocument.Instance.SelectOnly(RhinoTrimDocument.Programs[0]);

			// While the program window is open, editing and deleting programs are disabled.
			RhinoTrimDocument.Programs.EditProgram();
			Assert.False(RhinoTrimDocument.Programs.IsEditProgramEnabled);
			Assert.False(RhinoTrimDocument.Programs.IsDeleteProgramsEnabled);

			// The Programs node keeps the window's presenter in the private field
			// _selectedProgram, read here by reflection so the test can close the window as the
			// user would; renaming that field breaks this test only when it runs.
			var presenter = (ProgramWindowPresenter)typeof(PostProcessorNode)
				.GetField("_selectedProgram", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(RhinoTrimDocument.Programs);
			presenter.CloseForm();

			// Closing through CloseForm must enable editing, deleting and duplicating programs
			// again.
			Assert.True(RhinoTrimDocument.Programs.IsEditProgramEnabled);
			Assert.True(RhinoTrimDocument.Programs.IsDeleteProgramsEnabled);
			Assert.True(RhinoTrimDocument.Programs.IsDuplicateProgramsEnabled);
		}
	}
}
