using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Eto.Forms;
using Rhino.Geometry;
using Rhino.UI.Headless;
using RhinoTrim.Models;
using Xunit;

namespace RhinoTrim.Tests
{
	public class ToolpathTreeTests
	{
		[Fact]
		public void GridTransformGivesRowsTimesColumnsCopiesMovedByTheSpacing()
		{
			var source = Tree.Start(() => Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), "Pocket"));
			var original = source.Toolpath.Moves.OfType<TwoAxisCut>().Single();
			Tree.Select(source);
			var copy = Tree.Transform(Tree.ToolpathMenu.Transform, window =>
			{
				Tree.Tab(window, 0, ("_txtXCount", 3), ("_txtYCount", 2), ("_txtXSpacing", 50.0), ("_txtYSpacing", 40.0));
				Tree.Find<CheckBox>(window, "_chkIncludeOriginal").Checked = true;
			});

			var cuts = copy.Moves.OfType<TwoAxisCut>().ToArray();
			Assert.Equal(6, cuts.Length);
			for (int k = 0; k < cuts.Length; k++)
				Calculated.AssertPoints(original.Points.Select(p => p.Point + new Vector3d(50 * (k % 3), 40 * (k / 3), 0)), cuts[k]);
			Assert.Same(copy, source.Toolpath);
		}

		[Fact]
		public void RotateAndMirrorMoveTheMovesAsTheTransformSays()
		{
			var source = Tree.Start(() => Calculated.TwoAxisProfile(Calculated.Rectangle(10, 5), "Pocket", centre: true));
			var original = source.Toolpath.Moves.OfType<TwoAxisCut>().Single();

			Tree.Select(source);
			var rotated = Tree.Transform(Tree.ToolpathMenu.Transform, window => Tree.Tab(window, 1, ("_txtRotCount", 2), ("_txtAngle", 90.0)));
			var rotation = Transform.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin);
			var rotatedCut = rotated.Moves.OfType<TwoAxisCut>().Single();
			Calculated.AssertPoints(original.Points.Select(p => rotation * p.Point), rotatedCut);

			Tree.Select(source);
			var mirrored = Tree.Transform(Tree.ToolpathMenu.Transform, window =>
			{
				Tree.Tab(window, 2);
				Tree.Find<RadioButtonList>(Tree.Find<TabControl>(window, "_tabControl").Pages[2], "_rdoMirrorPlane").Children.OfType<RadioButton>().ElementAt(1).Checked = true;
			});
			var mirror = Transform.Mirror(RFrame.World.YZPlane);
			Calculated.AssertPoints(rotatedCut.Points.Select(p => mirror * p.Point), mirrored.Moves.OfType<TwoAxisCut>().Single());
		}

		[Fact]
		public void ExportThenImportGivesAnEqualToolpathWithItsMoves()
		{
			var source = Tree.Start(() => Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), "Exported"));
			var moves = source.Toolpath.Moves;
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rttp");

			Tree.Select(source);
			Tree.AnswerFileDialog(path);
			Tree.Click(Tree.ToolpathMenu.Export);
			Tree.Click(Tree.ToolpathMenu.Delete);
			Assert.Empty(RhinoTrimDocument.Toolpaths.GetToolpathObjects());

			Tree.Select(RhinoTrimDocument.Toolpaths);
			Tree.AnswerFileDialog(path);
			Tree.Click(Tree.ToolpathsMenu.Open);
			File.Delete(path);

			var imported = (TwoAxisProfileToolpath)Assert.Single(RhinoTrimDocument.Toolpaths.GetToolpathObjects());
			Assert.Equal(source.Toolpath.Id, imported.Id);
			Assert.Equal("Exported", imported.Name);
			Assert.Single(imported.Curves);
			Assert.True(imported.HasPreview);
			Assert.Equal(moves.Select(m => m.GetType()), imported.Moves.Select(m => m.GetType()));
			for (int i = 0; i < moves.Length; i++)
				Calculated.AssertPoints(moves[i].Points.Select(p => p.Point), imported.Moves[i]);
		}

		[Fact]
		public void TemplateIsOfferedByThePickerAfterAReloadAndCanBeDeletedThere()
		{
			var name = "Template " + Guid.NewGuid();
			var source = Tree.Start(() => Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), name));
			Tree.Select(source);
			Tree.Click(Tree.ToolpathMenu.SaveAsTemplate);

			// A new document reads CustomToolpaths.json again, as a new start of RhinoTrim does.
			Tree.Start(null);
			Tree.Select(RhinoTrimDocument.Toolpaths);
			TestHost.AnswerNextDialog<ToolpathPickerDialog>(picker => Tree.Pick(picker, name, "_useItem"));
			Tree.Click(Tree.ToolpathsMenu.AddToolpath);

			var made = (TwoAxisProfileToolpath)Assert.Single(RhinoTrimDocument.Toolpaths.GetToolpathObjects());
			Assert.Equal(name, made.Name);
			Assert.Single(made.Curves);
			Assert.NotEqual(source.Toolpath.Id, made.Id);
			Tree.CloseEditor();

			TestHost.AnswerNextDialog<ToolpathPickerDialog>(picker => { Tree.Pick(picker, name, "_deleteItem"); picker.Close(null); });
			Tree.Click(Tree.ToolpathsMenu.AddToolpath);
			Assert.DoesNotContain(global::RhinoTrim.RhinoTrim.CustomToolpaths, t => t.Name == name);
			Assert.DoesNotContain(DocumentResourceFiles.ReadFile<Toolpath[]>(global::RhinoTrim.RhinoTrim.CustomToolpathsFile, false) ?? new Toolpath[0], t => t.Name == name);
		}

		[Fact]
		public void ProgramMadeFromAFolderHoldsTheFolderToolpathsInOrder()
		{
			var second = Tree.Start(() => Calculated.TwoAxisProfile(Calculated.Rectangle(100, 0), "Second"));
			Tree.Select(RhinoTrimDocument.Toolpaths);
			Tree.Click(Tree.ToolpathsMenu.AddFolder);
			var folder = (ToolpathFolderCell)Tree.Last();

			// A toolpath added into the folder from its menu, then calculated as its editor does.
			Tree.Select(folder);
			TestHost.AnswerNextDialog<ToolpathPickerDialog>(picker => Tree.Find<Button>(picker, "_new2axisToolpath").PerformClick());
			Tree.Click(Tree.FolderMenu.AddToolpath);
			Tree.CloseEditor();
			var first = (TwoAxisProfileToolpath)Assert.Single(folder.ToolpathCells).Toolpath;
			Calculated.Calculate(first, Calculated.Rectangle(0, 0), "First");
			// The second one is dragged onto the folder.
			RhinoTrimDocument.Toolpaths.MoveItems(-1, -1, folder, new[] { second.Id });

			Tree.Select(folder);
			Tree.Click(Tree.FolderMenu.CreateProgram);

			var program = Assert.Single(RhinoTrimDocument.Programs.GetPrograms());
			Assert.Equal(folder.Name, program.Name);
			Assert.Equal(new[] { "First", "Second" }, program.Toolpaths.Select(t => t.Name));
			Assert.Equal(Calculated.Machine.ToolLength, program.TargetMachine.ToolLength);
			var sources = new Toolpath[] { first, second.Toolpath };
			for (int i = 0; i < sources.Length; i++)
			{
				Assert.Equal(sources[i].Moves.Length, program.Toolpaths[i].Moves.Length);
				Calculated.AssertPoints(sources[i].Moves.SelectMany(m => m.Points).Select(p => p.Point), program.Toolpaths[i].Moves.SelectMany(m => m.Points).ToArray());
			}
		}

		[Fact]
		public void DuplicateGivesAnIndependentCopy()
		{
			var source = Tree.Start(() => Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), "Original"));
			Tree.Select(source);
			Tree.Click(Tree.ToolpathMenu.Duplicate);

			var copy = (TwoAxisProfileToolpath)RhinoTrimDocument.Toolpaths.GetToolpathObjects().Last();
			Assert.NotEqual(source.Toolpath.Id, copy.Id);
			Assert.Equal(source.Toolpath.Moves.Length, copy.Moves.Length);

			// Moving the copy's curve and calculating it again, then clearing it, leaves the original as it was.
			copy.Curves[0] = copy.Curves[0].Translate2(new Vector3d(0, 50, 0));
			copy.Generate(CancellationToken.None);
			var start = source.Toolpath.Moves.OfType<TwoAxisCut>().Single().FirstPoint;
			Assert.Equal(start + new Vector3d(0, 50, 0), copy.Moves.OfType<TwoAxisCut>().Single().FirstPoint);
			copy.Clear();
			Assert.True(source.Toolpath.HasPreview);
			Assert.Equal(start, source.Toolpath.Moves.OfType<TwoAxisCut>().Single().FirstPoint);
		}

		[Fact]
		public void ToolpathAndFolderRowsTakeANameTypedInPlace()
		{
			var toolpath = Tree.Start(() => Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), "Pocket"));
			Tree.Select(RhinoTrimDocument.Toolpaths);
			Tree.Click(Tree.ToolpathsMenu.AddFolder);
			var folder = (ToolpathFolderCell)Tree.Last();

			// A click on the selected row's name opens its box (the swap is raised under a hidden name, so
			// the row's bindings are read again); a click on the row closes it.
			foreach (var (row, name) in new (GridTreeItem, string)[] { (toolpath, "Outline"), (folder, "Outlines") })
			{
				Tree.Select(row);
				Tree.ShowRow(row);
				TestHost.MouseUp(Tree.Find<Label>(row, "lblName"));
				Tree.Find<Panel>(row, "overlay").UpdateBindings(BindingUpdateMode.Destination);
				Tree.Find<TextBox>(row, "txtName").Text = name;
				TestHost.MouseUp(Tree.Find<Control>(row, "contentControl"));
			}

			Assert.Equal("Outline", toolpath.Toolpath.Name);
			Assert.Equal("Outlines", folder.Folder.Name);
		}

		[Fact]
		public void PreviewDrawsOnlyVisibleToolpaths()
		{
			var near = Tree.Start(() => Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), "Near"));
			var far = Tree.Add(Calculated.TwoAxisProfile(Calculated.Rectangle(300, 0), "Far"));

			Tree.Select(RhinoTrimDocument.Toolpaths);
			Tree.Click(Tree.ToolpathsMenu.HideAll);
			Assert.Equal(BoundingBox.Empty, Tree.PreviewBox());

			Tree.Click(Tree.ToolpathsMenu.ShowAll);
			Assert.True(Tree.PreviewBox().Max.X > 300);

			// A click on the row's visibility icon hides that one toolpath.
			typeof(ToolpathCell).GetMethod("ImgVisibility_MouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(far, new object[] { null, null });
			var box = Tree.PreviewBox();
			Assert.True(box.Max.X > 30 && box.Max.X < 300);
			Assert.True(near.Visible);

			Tree.Click(Tree.ToolpathsMenu.DeleteAll);
			Assert.Empty(RhinoTrimDocument.Toolpaths.GetToolpathObjects());
			Assert.Equal(BoundingBox.Empty, Tree.PreviewBox());
		}
	}

	/// <summary>Drives the toolpath rows of the RhinoTrim panel as a user does: select rows, click menu items, answer dialogs.</summary>
	internal static class Tree
	{
		internal enum ToolpathsMenu { AddToolpath, AddFolder, DeleteAll, Open, ShowAll, HideAll }
		internal enum ToolpathMenu { Edit, Delete, Duplicate, Export, Simulate, Transform, SaveAsTemplate }
		internal enum FolderMenu { AddToolpath, Delete, Duplicate, CreateProgram }

		/// <summary>
		/// A new document with the panel open and the given calculated toolpath in its tree. The
		/// panel's menus are cached for one document, so they are built again for this one.
		/// </summary>
		internal static ToolpathCell Start(Func<Toolpath> toolpath, LicenseManager.LicenseInfo license = null)
		{
			TestHost.Start(license);
			TestHost.OpenPanel();
			typeof(RhinoTrimDocument).GetMethod("ResetPanels", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(RhinoTrimDocument.Instance, null);
			return toolpath == null ? null : Add(toolpath());
		}

		internal static ToolpathCell Add(Toolpath toolpath)
		{
			RhinoTrimDocument.Toolpaths.AddToolpaths(new[] { toolpath });
			return (ToolpathCell)Last();
		}

		internal static GridTreeItem Last()
		{
			var grid = RhinoTrimDocument.Toolpaths;
			return grid[grid.Count - 1];
		}

		/// <summary>Selects rows as the tree does: the selected item first, then the selection.</summary>
		internal static void Select(params GridTreeItem[] items)
		{
			RhinoTrimDocument.Instance.SelectedItem = items[0];
			RhinoTrimDocument.Instance.SelectedItems = items;
		}

		/// <summary>
		/// Clicks an item of the menu that the selection shows, which must be enabled. Its bindings are
		/// read again first: the lists raise their changes under hidden property names, which don't
		/// refresh a binding by name.
		/// </summary>
		internal static void Click(Enum item)
		{
			var menuItem = (ButtonMenuItem)RhinoTrimDocument.Instance.ContextMenu.Items[Convert.ToInt32(item)];
			menuItem.UpdateBindings(BindingUpdateMode.Destination);
			Assert.True(menuItem.Enabled, item + " is disabled");
			menuItem.PerformClick();
		}

		/// <summary>Clicks a window's button, which must be enabled once its bindings are read again.</summary>
		internal static void Press(Button button)
		{
			button.UpdateBindings(BindingUpdateMode.Destination);
			Assert.True(button.Enabled, button.Text + " is disabled");
			button.PerformClick();
		}

		/// <summary>Shows a row as the tree does: the column's cell makes the row's control, whose data context is the row.</summary>
		internal static void ShowRow(GridTreeItem row)
		{
			var tree = Find<TreeGridView>(Rhino.UI.Panels.GetPanel<global::RhinoTrim.UI.Panels.RhinoTrimPanel>(TestHost.Doc), "treeView");
			var cell = (CustomCell)tree.Columns[0].DataCell;
			cell.CreateCell(new CellEventArgs(tree, cell, 0, 0, row, CellStates.None, null)).DataContext = row;
		}

		internal static void AnswerFileDialog(string path) =>
			HeadlessPlatform.DialogAnswers.Enqueue(dialog => { ((FileDialog)dialog).FileName = path; return DialogResult.Ok; });

		internal static T Find<T>(object owner, string name) => TestHost.Field<T>(owner, name);

		/// <summary>Opens the transform window from the menu, fills it in and clicks Transform; returns the transformed toolpath that took the source's place.</summary>
		internal static Toolpath Transform(Enum menuItem, Action<TransformDialog> fillIn)
		{
			var before = RhinoTrimDocument.Toolpaths.GetToolpathObjects().Length;
			Click(menuItem);
			var tool = Find<TransformTool>(RhinoTrimDocument.Toolpaths, "_currentSimulation");
			fillIn(Find<TransformDialog>(tool, "Window"));
			Press(Find<Button>(Find<TransformDialog>(tool, "Window"), "_btnTransform"));
			for (int i = 0; i < 600 && Find<TransformTool>(RhinoTrimDocument.Toolpaths, "_currentSimulation") != null; i++)
				Thread.Sleep(50);
			var toolpaths = RhinoTrimDocument.Toolpaths.GetToolpathObjects();
			Assert.Equal(before, toolpaths.Length);
			return (Toolpath)toolpaths.Last();
		}

		/// <summary>Selects a tab of the transform window and types values into its boxes.</summary>
		internal static void Tab(TransformDialog window, int index, params (string control, object value)[] values)
		{
			var tabs = Find<TabControl>(window, "_tabControl");
			tabs.SelectedIndex = index;
			foreach (var (control, value) in values)
			{
				var input = Find<Control>(tabs.Pages[index], control);
				input.GetType().GetProperty("Value").SetValue(input, value);
			}
		}

		/// <summary>Selects the template row of the picker and clicks one of its buttons.</summary>
		internal static void Pick(ToolpathPickerDialog picker, string name, string button)
		{
			var grid = Find<GridView>(picker, "grid");
			grid.SelectRow(global::RhinoTrim.RhinoTrim.CustomToolpaths.FindIndex(t => t.Name == name));
			Find<Button>(picker, button).PerformClick();
		}

		/// <summary>Closes the toolpath editor that a new toolpath opens.</summary>
		internal static void CloseEditor() =>
			Find<ToolpathForm>(RhinoTrimDocument.Toolpaths, "_currentExecutor")?.CloseForm(true);

		/// <summary>The box the toolpath preview conduit draws in, as Rhino asks it before a redraw.</summary>
		internal static BoundingBox PreviewBox()
		{
			var conduit = Find<Rhino.Display.DisplayConduit>(RhinoTrimDocument.Toolpaths, "_conduit");
			var args = (Rhino.Display.CalculateBoundingBoxEventArgs)Activator.CreateInstance(typeof(Rhino.Display.CalculateBoundingBoxEventArgs),
				BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { Activator.CreateInstance(typeof(Rhino.Display.DisplayPipeline), true) }, null);
			conduit.GetType().GetMethod("CalculateBoundingBox", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(conduit, new object[] { args });
			return args.BoundingBox;
		}
	}

	/// <summary>Calculated toolpaths, built as the editors build them: inputs set, then Generate.</summary>
	internal static class Calculated
	{
		internal static EndMill Tool;
		internal static ThreeAxisMachine Machine;

		/// <summary>The tool and the machine of the active document.</summary>
		static void Setup()
		{
			if (RhinoTrimDocument.Tools.GetTools().Length > 0)
				return;
			Tool = new EndMill { Diameter = 6, Height = 20, Number = 3, Length = 60, Name = "Mill 6" };
			Machine = new ThreeAxisMachine { Travel = -500, ToolLength = 500, FeedRate = -500, ToolDiameter = 500, SpindleSpeed = -200, RetractHeight = 200 };
			RhinoTrimDocument.Tools.SetTools(new global::RhinoTrim.Models.Tool[] { Tool });
			RhinoTrimDocument.Machines.SetMachines(new Machine[] { Machine });
		}

		internal static Curve Rectangle(double x, double y) =>
			new PolylineCurve(new[] { new Point3d(x, y, 0), new Point3d(x + 40, y, 0), new Point3d(x + 40, y + 20, 0), new Point3d(x, y + 20, 0), new Point3d(x, y, 0) });

		internal static TwoAxisProfileToolpath TwoAxisProfile(Curve curve, string name, bool centre = false) =>
			Calculate(new TwoAxisProfileToolpath(), curve, name, centre);

		internal static TwoAxisProfileToolpath Calculate(TwoAxisProfileToolpath toolpath, Curve curve, string name, bool centre = false, global::RhinoTrim.Models.Tool tool = null)
		{
			Setup();
			toolpath.Name = name;
			toolpath.IsEnabled = true;
			toolpath.StartId = (tool ?? Tool).Id;
			toolpath.ToolId = Machine.Id;
			toolpath.SpeedProfile = new Speeds { SpindleRate = 12000, CuttingRate = 1000, PlungingRate = 300, LeadsRate = 500, TransferRate = 2000 };
			toolpath.SafetySettings = new Safety { TransferHeight = 30, PlungeDistance = 5, ApproachDistance = 5, RetractDistance = 5 };
			toolpath.CurveParameters = new ProfileCurveParameters { DriveCenterOfTool = centre, CornerStyle = CurveOffsetCornerStyle.Round };
			toolpath.CutParameters = new ProfileCutParameters { Tolerance = 0.01, OutputArcs = true };
			toolpath.Curves.Add(toolpath.CreateCurve(curve, null));
			toolpath.Generate(CancellationToken.None);
			Assert.True(toolpath.HasPreview);
			return toolpath;
		}

		internal static void AssertPoints(System.Collections.Generic.IEnumerable<Point3d> expected, Move move) =>
			AssertPoints(expected, move.Points);

		internal static void AssertPoints(System.Collections.Generic.IEnumerable<Point3d> expected, MovePoint[] actual)
		{
			var points = expected.ToArray();
			Assert.Equal(points.Length, actual.Length);
			for (int i = 0; i < points.Length; i++)
				Assert.True(points[i].DistanceTo(actual[i].Point) < 1e-6, $"point {i}: expected {points[i]}, got {actual[i].Point}");
		}
	}
}
