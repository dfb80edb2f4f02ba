/*
 * Drives the frame editor dialog the way a user would, through the panel's buttons and the command
 * line, then checks the editor's axes and the frame stored in the tree. Each test begins a fresh
 * panel session with PanelUser.Start. Words passed to RhinoApp.RunScript before a click wait in
 * the command line, and the prompts that the click starts take them in order. So every script must
 * be typed before the click that reads it. The last test exports a frame to a file and reads it
 * into a new document, then compares every field.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using RhinoTrim.Models;
using Xunit;

namespace RhinoTrim.Tests
{
	public class FrameTests
	{
		/// <summary>
		/// Compares each axis by the length of its difference from the expected vector, with a
		/// tolerance of 1e-9, because rotated axes come out of floating-point arithmetic and would
		/// rarely match exactly; the message names the pair that failed.
		/// </summary>
		static void AssertAxes(FrameEditor editor, Vector3d x, Vector3d y, Vector3d z)
		{
			foreach (var (actual, expected) in new[] { (editor.XAxis, x), (editor.YAxis, y), (editor.ZAxis, z) })
				Assert.True((actual - expected).Length < 1e-9, $"{actual} is not {expected}");
		}

		/// <summary>Opens the editor on a new frame from the RFrames root's button bar.</summary>
		static (FrameCell cell, FrameEditor editor, CoordinateFrameDialog dialog) NewFrame()
		{
			PanelUser.Start();
			PanelUser.Select(RhinoTrimDocument.RFrames);
			PanelUser.ClickBar(RhinoTrimPanelLanguage.NewRFrameButtonAdd);
			var dialog = PanelUser.Window<CoordinateFrameDialog>();
			// The session starts with no frames, so the new frame is the first child of the
			// RFrames root; the editor is the dialog's DataContext, and the tests read axes from
			// it while the dialog is open.
			return ((FrameCell)RhinoTrimDocument.RFrames[0], (FrameEditor)dialog.DataContext, dialog);
		}

		[Fact]
		public void NewFrameFromAPickedOriginAndAQuarterTurnAboutZ()
		{
			var (cell, editor, dialog) = NewFrame();
			// Editing frames stays disabled while this editor dialog is open, and is checked again
			// after the dialog closes.
			Assert.False(RhinoTrimDocument.RFrames.IsEditRFrameEnabled);

			// The origin 10,20,5 is typed first so that the prompt started by the next click takes
			// it; 90 likewise waits for the prompt of the click after it.
			RhinoApp.RunScript("10,20,5", false);
			PanelUser.Click(dialog, StringTable.gyy(2943));
			RhinoApp.RunScript("90", false);
			PanelUser.Click(dialog, StringTable.gyy(3049));
			// A quarter turn about Z takes world X (1,0,0) to (0,1,0) and world Y to (-1,0,0), and
			// leaves Z unchanged.
			AssertAxes(editor, Vector3d.YAxis, -Vector3d.XAxis, Vector3d.ZAxis);
			PanelUser.Click(dialog, StringTable.gyy(2912));

			// After the final click the cell's frame holds the picked origin and the turned X
			// direction.
			Assert.Equal(new Point3d(10, 20, 5), cell.Frame.Origin);
			Assert.True((cell.Frame.XDirection - Vector3d.YAxis).Length < 1e-9);
			dialog.Close();
			Assert.True(RhinoTrimDocument.RFrames.IsEditRFrameEnabled);
		}

		[Fact]
		public void AligningToALineAndToACurveStartMovesTheOriginAndTurnsTheAxis()
		{
			var (_, editor, dialog) = NewFrame();

			// The third option turns Z onto the line, here along world X.
			RhinoApp.RunScript("39819 1,2,3 4,2,3", false);
			PanelUser.Click(dialog, StringTable.gyy(3061));

			// The origin moves to the line's start (1,2,3); with Z along +X, X becomes -Z and Y
			// stays +Y, and (-Z) × Y = X keeps the frame right-handed.
			Assert.Equal(new Point3d(1, 2, 3), editor.Origin);
			AssertAxes(editor, -Vector3d.ZAxis, Vector3d.YAxis, Vector3d.XAxis);

			// The first option turns X onto the curve's start tangent, here along world Y.
			var curve = RhinoDoc.ActiveDoc.Objects.Add(new LineCurve(new Point3d(7, 0, 0), new Point3d(7, 9, 0)));
			// The value returned by Objects.Add is typed as a word after the option word, for the
			// curve prompt to take.
			RhinoApp.RunScript("38999 " + curve, false);
			PanelUser.Click(dialog, StringTable.gyy(2953));

			// The origin moves to the curve's start (7,0,0); with X now +Y and Z still +X, Y = Z ×
			// X = (1,0,0) × (0,1,0) = (0,0,1).
			Assert.Equal(new Point3d(7, 0, 0), editor.Origin);
			AssertAxes(editor, Vector3d.YAxis, Vector3d.ZAxis, Vector3d.XAxis);
		}

		[Fact]
		public void ExportedFrameImportsAsAnEqualFrame()
		{
			// The frame gets a fresh id and right-handed axes, and goes straight into the document
			// without the dialog.
			var frame = new RFrame(Guid.NewGuid(), "Fixture", new Point3d(1, 2, 3), Vector3d.YAxis, -Vector3d.XAxis, Vector3d.ZAxis);
			PanelUser.Start();
			RhinoTrimDocument.RFrames.ImportFrames(new[] { frame });
			var path = PanelUser.TempFile(".rframe");
			PanelUser.Select(RhinoTrimDocument.RFrames[0]);
			// The path is set up before the click, so that the file dialog the button opens
			// receives it as the answer.
			PanelUser.AnswerFileDialog(path);
			PanelUser.ClickBar("ADJUSTABLE_PLANE_EXPORT");

			// The same document refuses a frame it already holds, so the file goes into a new one.
			PanelUser.Start();
			PanelUser.Select(RhinoTrimDocument.RFrames);
			PanelUser.AnswerFileDialog(path);
			PanelUser.ClickBar(RhinoTrimPanelLanguage.NewTestRFrameButton);

			// Single requires exactly one frame in the new document; NotSame together with the
			// tuple comparison shows a new object whose id, label, origin and axes all equal the
			// exported ones.
			var imported = RhinoTrimDocument.RFrames.GetFrames().Single();
			Assert.NotSame(frame, imported);
			Assert.Equal((frame.Id, frame.Label, frame.Origin, frame.XDirection, frame.YDirection, frame.ZDirection),
				(imported.Id, imported.Label, imported.Origin, imported.XDirection, imported.YDirection, imported.ZDirection));
		}
	}
}
