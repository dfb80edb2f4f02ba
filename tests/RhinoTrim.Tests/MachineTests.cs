/*
 * Drives the Machines part of the RhinoTrim panel as a user would, then checks the machines stored
 * in the document. Start opens the panel and selects the Machines row, so MenuItem reads that
 * row's context menu until SelectMachine selects a machine row instead. NewMachine queues the kind
 * dialog's answer, clicks the first menu item and reaches the editor form through the private
 * fields MachineBeingEdited and Form. Section selects a row in the editor's section list before
 * returning the section control, and field values only count once the Сохранить button is clicked.
 */
using System;
using System.Linq;
using System.Reflection;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using Rhino.UI.Headless;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;
using Xunit;

namespace RhinoTrim.Tests
{
	public class MachineTests
	{
		[Fact]
		public void NewThreeAxisMachineFromThePanelKeepsItsBounds()
		{
			Start();
			var form = NewMachine("3-Axis");
			var boxes = Section<BoundsPanel>(form).Children.OfType<NumericMaskedTextBox<double>>().ToArray();
			for (int i = 0; i < 6; i++)
				boxes[i].Value = (i % 2 == 0 ? -100 : 100) * (i / 2 + 1);
			Find<Button>(form, "Сохранить").PerformClick();
			form.Close();

			var machine = (ThreeAxisMachine)RhinoTrimDocument.Machines.GetMachines().Single();
			Assert.Equal(new[] { -100.0, 100, -200, 200, -300, 300 }, new[] { machine.Travel, machine.ToolLength, machine.FeedRate, machine.ToolDiameter, machine.SpindleSpeed, machine.RetractHeight });
		}

		[Fact]
		public void HeadHeadMachineMadeInTheEditorSolvesATiltedToolAxisWithinItsLimits()
		{
			Start();
			var form = NewMachine("Waterjet");
			// Tool attach point, tool axis along Z, orientation along X, the secondary (tilt) axis along X,
			// picked on the command line.
			RhinoApp.RunScript("0,0,50 0,0,0 0,0,10 0,0,0 10,0,0 0,0,0 10,0,0", false);
			// The scripted points are used in the order the clicks below ask for them, so
			// reordering these clicks would feed each pick the wrong points.
			var tool = Section<ToolAttachmentPanel>(form);
			Field<Button>(tool, "ToolAttachButton").PerformClick();
			Field<Button>(tool, "ToolAxisButton").PerformClick();
			Field<Button>(Section<OrientationPanel>(form), "OrientationButton").PerformClick();
			var secondary = Section<SecondaryAxisPanel>(form);
			Field<Button>(secondary, "buttonGetaxisfromline").PerformClick();
			// The secondary limits of -90 to 90 decide which tilts are accepted: 30 degrees passes
			// and 120 degrees later fails.
			Field<NumericMaskedTextBox<double>>(secondary, "textboxMinangle").Value = -90;
			Field<NumericMaskedTextBox<double>>(secondary, "textboxMaxangle").Value = 90;
			var primary = Section<AxisSettingsDialog>(form);
			Field<NumericMaskedTextBox<double>>(primary, "primaryAxisMinAngleTextBox").Value = -180;
			Field<NumericMaskedTextBox<double>>(primary, "primaryAxisMaxAngleTextBox").Value = 180;
			Find<Button>(form, "Сохранить").PerformClick();
			form.Close();

			var machine = (HeadHeadMachine)RhinoTrimDocument.Machines.GetMachines().Single();
			// The tool tilted 30 degrees toward +X: tilt +30 turned 90 about Z, or tilt -30 turned -90.
			var tilted = new Vector3d(Math.Sin(Math.PI / 6), 0, Math.Cos(Math.PI / 6));
			var solutions = machine.GetSolutions(new ToolAxis { Point = new Point3d(10, 0, 0), Axis = tilted, Orientation = Vector3d.Unset });
			// Angles are rounded to six decimals so that floating error from the trigonometry
			// cannot break the comparison, and the two solutions must come back in this order.
			Assert.Equal(new[] { (30.0, 90.0), (-30.0, -90.0) }, solutions.Select(o => (Math.Round(o.SecondaryAxisAngle, 6), Math.Round(o.PrimaryAxisAngles.Single(), 6))));
			// Both put the tool attach point on the target.
			Assert.All(solutions, o => Assert.True(o.TryGetPoint(machine.Origin, out var p) && p.DistanceTo(new Point3d(10, 0, 0)) < 1e-9));

			// Tilted 120 degrees, past the secondary axis limits of +-90.
			var beyond = new Vector3d(Math.Sin(Math.PI * 2 / 3), 0, Math.Cos(Math.PI * 2 / 3));
			// An unreachable axis gives null rather than an empty sequence.
			Assert.Null(machine.GetSolutions(new ToolAxis { Point = new Point3d(10, 0, 0), Axis = beyond, Orientation = Vector3d.Unset }));

			// With a model angle of 10 on the secondary axis, both tilts still turn the tool onto the target axis.
			machine.HeadLength = 10;
			Assert.All(machine.GetSolutions(new ToolAxis { Point = new Point3d(10, 0, 0), Axis = tilted, Orientation = Vector3d.Unset }), o =>
			{
				// The machine's own axis is turned by each solution's secondary transform and must
				// land on the target axis within 1e-9.
				var axis = machine.Axis;
				axis.Transform(o.SecondaryAxisTransform);
				Assert.True((axis - tilted).Length < 1e-9);
			});
		}

		[Fact]
		public void DeletingAUsedMachineClearsItFromItsToolpath()
		{
			Start();
			// Closing the editor without saving still leaves the new machine in the list, as the
			// Single call below relies on.
			NewMachine("3-Axis").Close();
			var machine = RhinoTrimDocument.Machines.GetMachines().Single();
			// ToolId holds the machine's Id here, which is the link that deleting the machine has
			// to clear.
			var toolpath = new TwoAxisProfileToolpath { ToolId = machine.Id, HasPreview = true };
			RhinoTrimDocument.Toolpaths.AddToolpaths(new Toolpath[] { toolpath });

			SelectMachine();
			// The confirm dialog's answer is queued before the click, because the dialog opens
			// during the click.
			TestHost.AnswerNextDialog<ConfirmListDialog>(d => Find<Button>(d, "Accept").PerformClick());
			// The second item of the machine's menu deletes it, as the assertions show.
			MenuItem(1).PerformClick();

			Assert.Empty(RhinoTrimDocument.Machines.GetMachines());
			Assert.Equal(Guid.Empty, toolpath.ToolId);
			Assert.False(toolpath.HasPreview);
		}

		[Fact]
		public void SavingAnEditedAttachPointClearsTheCalculatedToolpathsButNewBoundsDoNot()
		{
			Start();
			NewMachine("3-Axis").Close();
			var toolpath = new TwoAxisProfileToolpath { ToolId = RhinoTrimDocument.Machines.GetMachines().Single().Id, HasPreview = true };
			RhinoTrimDocument.Toolpaths.AddToolpaths(new Toolpath[] { toolpath });
			SelectMachine();
			MenuItem(0).PerformClick();
			var form = EditorForm();

			// The last bounds box is RetractHeight, following the box order checked in the first
			// test.
			Section<BoundsPanel>(form).Children.OfType<NumericMaskedTextBox<double>>().Last().Value = 300;
			Find<Button>(form, "Сохранить").PerformClick();
			// A bounds change alone leaves the toolpath's preview in place.
			Assert.True(toolpath.HasPreview);

			// The point is queued on the command line before the attach button asks for it.
			RhinoApp.RunScript("0,0,50", false);
			Field<Button>(Section<ToolAttachmentPanel>(form), "ToolAttachButton").PerformClick();
			// Saving a moved attach point asks for confirmation, so the answer is queued before
			// the save click.
			TestHost.AnswerNextDialog<ConfirmListDialog>(d => Find<Button>(d, "Accept").PerformClick());
			Find<Button>(form, "Сохранить").PerformClick();
			form.Close();

			var machine = RhinoTrimDocument.Machines.GetMachines().Single();
			Assert.Equal((300.0, new Point3d(0, 0, 50)), (machine.RetractHeight, machine.Origin));
			Assert.False(toolpath.HasPreview);
			// Unlike deleting, editing keeps the toolpath linked to the machine.
			Assert.Equal(machine.Id, toolpath.ToolId);
		}

		[Fact]
		public void ExportedMachineImportsEqualIntoAnotherDocument()
		{
			Start();
			var form = NewMachine("Waterjet");
			// A 10 by 20 plane in the XY plane; its id is put into the script so the object can be
			// picked by id.
			var box = TestHost.Doc.Objects.Add(Brep.TryConvertBrep(new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 20))));
			// The points and picks are used in click order: the attach point, the object as static
			// geometry, then the same object as a primary axis model.
			RhinoApp.RunScript($"0,0,50 {box} Enter {box} Enter", false);
			Field<Button>(Section<ToolAttachmentPanel>(form), "ToolAttachButton").PerformClick();
			Field<Button>(Section<StaticMachinePanel>(form), "addStaticGeometryButton").PerformClick();
			var primary = Section<AxisSettingsDialog>(form);
			Field<Button>(primary, "fabPlanAddPrimaryAxisModelsButton").PerformClick();
			Field<NumericMaskedTextBox<double>>(primary, "primaryAxisMaxAngleTextBox").Value = 270;
			Find<Button>(form, "Сохранить").PerformClick();
			form.Close();
			var machine = (HeadHeadMachine)RhinoTrimDocument.Machines.GetMachines().Single();
			// A unique temporary file, so runs cannot collide.
			var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".machine");

			SelectMachine();
			// The file dialog's answer sets the path and accepts; the fourth menu item exports.
			HeadlessPlatform.DialogAnswers.Enqueue(d => { ((FileDialog)d).FileName = path; return DialogResult.Ok; });
			MenuItem(3).PerformClick();
			// Restarting gives a document with no machines, so the import below is the only one
			// and Single holds.
			Start();
			HeadlessPlatform.DialogAnswers.Enqueue(d => { ((FileDialog)d).FileName = path; return DialogResult.Ok; });
			MenuItem(2).PerformClick();

			var imported = (HeadHeadMachine)RhinoTrimDocument.Machines.GetMachines().Single();
			Assert.Equal((machine.Id, machine.Name, machine.Kind, machine.Origin, machine.MaxAngle), (imported.Id, imported.Name, imported.Kind, imported.Origin, imported.MaxAngle));
			// The imported geometry keeps the plane's extent, with its far corner at (10, 20, 0).
			Assert.Equal(new Point3d(10, 20, 0), imported.Geometry.Single().GetBoundingBox(true).Max);
			Assert.Equal(new Point3d(10, 20, 0), imported.CollisionGeometry.Single().GetBoundingBox(true).Max);
			// The file is only removed when every assertion above has passed.
			System.IO.File.Delete(path);
		}

		static void Start()
		{
			TestHost.Start();
			// Selecting the Machines row makes MenuItem read the Machines context menu.
			Select(TestHost.OpenPanel(), RhinoTrimDocument.Machines);
		}

		/// <summary>Adds a machine from the Machines menu, choosing its kind in the dialog, and returns its editor window.</summary>
		static Form NewMachine(string kind)
		{
			TestHost.AnswerNextDialog<NewMachineDialog>(d => Find<Button>(d, kind).PerformClick());
			MenuItem(0).PerformClick();
			return EditorForm();
		}

		/// <summary>
		/// Both field names are read by reflection, so renaming either private field breaks every
		/// test that uses the editor.
		/// </summary>
		static Form EditorForm() => Field<Form>(Field<MachineEditor>(RhinoTrimDocument.Machines, "MachineBeingEdited"), "Form");

		/// <summary>
		/// Selects the first machine so MenuItem indexes refer to the machine's own menu.
		/// </summary>
		static void SelectMachine() => Select(RhinoTrimPanel.Instance, RhinoTrimDocument.Machines[0]);

		static T Field<T>(object owner, string name) => TestHost.Field<T>(owner, name);

		/// <summary>Selects the item in the panel's tree, as a click on its row does.</summary>
		static void Select(RhinoTrimPanel panel, ITreeGridItem item) => Field<TreeGridView>(panel, "treeView").SelectedItem = item;

		/// <summary>Shows the editor's section of type T by clicking its row in the section list.</summary>
		static T Section<T>(Form form) where T : ScrollableSection
		{
			var list = form.Children.OfType<ItemListPanel>().Single();
			// The row index is the section's position in the list's items; Single throws if the
			// editor has no section of type T or more than one.
			list.Children.OfType<GridView>().Single().SelectRow(list.items.IndexOf(list.items.OfType<T>().Single()));
			return form.Children.OfType<T>().Single();
		}

		/// <summary>
		/// The cast throws if the item at that index is not a button item, such as a separator.
		/// </summary>
		static ButtonMenuItem MenuItem(int index) => (ButtonMenuItem)RhinoTrimDocument.Instance.ContextMenu.Items[index];

		static T Find<T>(Container container, string text) where T : TextControl =>
			container.Children.OfType<T>().First(c => c.Text == text);
	}
}
