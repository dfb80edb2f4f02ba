/*
 * Round-trip tests for the plug-in's data in a .3dm file. SaveBuiltDocument fills the lists
 * through the same actions the panel uses, writes the file and removes the resource folder. The
 * open, import and corrupt-data tests then start a fresh session and read that file back, each
 * checking what replaces or merges with the lists already there. The last test builds
 * SerializationInfo by hand, or writes through a surrogate that leaves out entries, to check the
 * defaults applied when older data is read.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;
using RhinoTrim.Models;
using Xunit;

namespace RhinoTrim.Tests
{
	public class DocumentTests
	{
		/// <summary>
		/// A 2-axis profile of a 40 x 30 rectangle with the given tool, frame and machine (already in
		/// the document's lists), calculated as the editor's Calculate does.
		/// </summary>
		internal static TwoAxisProfileToolpath CalculatedToolpath(Tool tool, RFrame frame, Machine machine)
		{
			// AssertSavedItems expects the same ids in these properties after reading, so the
			// assignment order matters.
			var toolpath = new TwoAxisProfileToolpath { Name = "Outline", StartId = tool.Id, EndId = frame.Id, ToolId = machine.Id };
			// The first and last points are equal, so the polyline is closed.
			var square = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(40, 0, 0), new Point3d(40, 30, 0), new Point3d(0, 30, 0), new Point3d(0, 0, 0) });
			toolpath.Curves.Add(toolpath.CreateCurve(square, frame));
			toolpath.Generate(CancellationToken.None);
			// Fails early if Generate produced no preview, before anything is saved.
			Assert.True(toolpath.HasPreview);
			return toolpath;
		}

		/// <summary>
		/// Builds a document as a user does: a tool, a frame and a machine from the lists' New
		/// actions, a folder holding a calculated 2-axis profile toolpath, a program made from the
		/// folder; then saves it as Rhino does and ends the session (OnShutdown drops the resource
		/// folder). Returns the file and the
		/// points the toolpath's moves end at.
		/// </summary>
		static (string path, Point3d[] moveEnds) SaveBuiltDocument()
		{
			TestHost.Start();
			TestHost.OpenPanel();
			// The dialog answer is queued before AddNewTool, which opens the dialog that consumes
			// it.
			TestHost.AnswerNextDialog<NewToolDialog>(d => d.Close(new EndMill { Diameter = 6, Height = 20, Length = 50 }));
			RhinoTrimDocument.Tools.AddNewTool();
			RhinoTrimDocument.RFrames.BeginNewFrame();
			TestHost.AnswerNextDialog<NewMachineDialog>(d => d.Close(new ThreeAxisMachine()));
			RhinoTrimDocument.Machines.AddMachine();
			var tool = RhinoTrimDocument.Tools.GetTools().Single();
			var frame = RhinoTrimDocument.RFrames.GetFrames().Single();
			// This origin is the value checked after reading.
			frame.Origin = new Point3d(10, 20, 0);

			RhinoTrimDocument.Toolpaths.AddFolder();
			// The folder is the only toolpath row at this point, so index 0 is that folder.
			var folder = (ToolpathFolderCell)RhinoTrimDocument.Toolpaths[0];
			var toolpath = CalculatedToolpath(tool, frame, RhinoTrimDocument.Machines.GetMachines().Single());
			folder.AttachCell(new ToolpathCell(toolpath, folder), true);
			// The folder is selected alone before CreateProgram; AssertSavedItems expects the
			// program to carry the folder's name.
			RhinoTrimDocument.Instance.SelectOnly(folder);
			RhinoTrimDocument.Toolpaths.CreateProgram();

			// These three settings are later expected to come back on open and to stay unchanged
			// on import.
			RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight = 30;
			RhinoTrimDocument.Instance.CutColor = Color.Orange;
			RhinoTrimDocument.Tools.Expanded = false;
			var path = Path.Combine(Path.GetTempPath(), "rhinotrim-" + Guid.NewGuid() + ".3dm");
			Assert.True(TestHost.Doc.Write3dmFile(path, new FileWriteOptions()));
			// The move ends are taken after writing and before the resource folder is deleted, so
			// they reflect the saved moves.
			var moveEnds = toolpath.Moves.Select(m => m.LastPoint).ToArray();
			DocumentResourceFiles.DeleteFolder();
			return (path, moveEnds);
		}

		static void AssertSavedItems(Point3d[] moveEnds)
		{
			// Filters on EndMill because the import test also holds a Drill.
			var tool = (EndMill)RhinoTrimDocument.Tools.GetTools().Single(t => t.Kind == ToolType.EndMill);
			Assert.Equal((6.0, 20.0, 50.0), (tool.Diameter, tool.Height, tool.Length));
			var frame = RhinoTrimDocument.RFrames.GetFrames().Single();
			Assert.Equal(new Point3d(10, 20, 0), frame.Origin);
			var machine = Assert.IsType<ThreeAxisMachine>(RhinoTrimDocument.Machines.GetMachines().Single());

			// Picks the folder that has toolpaths, since the import test also holds an empty
			// folder of its own.
			var folder = RhinoTrimDocument.Toolpaths.GetToolpathObjects().OfType<ToolpathFolder>().Single(f => f.Toolpaths.Any());
			var toolpath = (TwoAxisProfileToolpath)folder.Toolpaths.Single();
			Assert.Equal(("Outline", tool.Id, frame.Id, machine.Id, true),
				(toolpath.Name, toolpath.StartId, toolpath.EndId, toolpath.ToolId, toolpath.HasPreview));
			// The moves come back from the file: the resource folder they were kept in is gone.
			var moves = toolpath.Moves;
			Assert.True(moves.Length > 2);
			Assert.Equal(moveEnds, moves.Select(m => m.LastPoint));
			// Each segment of each move has one preview curve.
			Assert.Equal(toolpath.PreviewCurves.Length, moves.Sum(m => m.GetSegments().Length));

			var program = RhinoTrimDocument.Programs.GetPrograms().Single();
			Assert.Equal(folder.Name, program.Name);
			Assert.Equal((tool.Name, tool.Diameter), (program.Toolpaths.Single().CuttingTool.Name, ((EndMill)program.Toolpaths.Single().CuttingTool).Diameter));
			Assert.Equal(moveEnds, program.Toolpaths.Single().Moves.Select(m => m.LastPoint));
		}

		[Fact]
		public void OpenedDocumentReplacesTheListsWithTheSavedTreeValuesAndMoves()
		{
			var (path, moveEnds) = SaveBuiltDocument();
			TestHost.Start();
			TestHost.AnswerNextDialog<NewToolDialog>(d => d.Close(new Drill()));
			// A tool already in the list before opening; the Single assertion below shows the open
			// replaces the list rather than adding to it.
			RhinoTrimDocument.Tools.AddNewTool();

			RhinoDoc.Open(path, out bool wasOpen);

			Assert.False(wasOpen);
			Assert.Single(RhinoTrimDocument.Tools.GetTools());
			AssertSavedItems(moveEnds);
			Assert.Equal(30, RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight);
			Assert.Equal(Color.Orange.ToArgb(), RhinoTrimDocument.Instance.CutColor.ToArgb());
			Assert.False(RhinoTrimDocument.Tools.Expanded);
			File.Delete(path);
		}

		[Fact]
		public void ImportMergesTheListsAndKeepsTheDocumentSettings()
		{
			var (path, moveEnds) = SaveBuiltDocument();
			TestHost.Start();
			TestHost.AnswerNextDialog<NewToolDialog>(d => d.Close(new Drill()));
			RhinoTrimDocument.Tools.AddNewTool();
			RhinoTrimDocument.Toolpaths.AddFolder();

			Assert.True(TestHost.Doc.Import(path));
			// The file is imported twice; the Single lookups in AssertSavedItems and the two tool
			// kinds show that the second import adds no copies.
			Assert.True(TestHost.Doc.Import(path));

			Assert.Equal(new[] { ToolType.Drill, ToolType.EndMill }, RhinoTrimDocument.Tools.GetTools().Select(t => t.Kind).ToArray());
			// Two rows: the folder made before importing and the one imported folder.
			Assert.Equal(2, RhinoTrimDocument.Toolpaths.Count);
			AssertSavedItems(moveEnds);
			Assert.NotEqual(30, RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight);
			Assert.NotEqual(Color.Orange.ToArgb(), RhinoTrimDocument.Instance.CutColor.ToArgb());
			File.Delete(path);
		}

		[Fact]
		public void CorruptArchiveShowsTheReadMessageAndLoadsNothing()
		{
			var path = SaveBuiltDocument().path;
			// Overwrites RhinoTrim's data in the file, keeping the host's section layout.
			var bytes = File.ReadAllBytes(path);
			// Reads past the host's header for the plug-in section: a string, an int and the
			// plug-in's type name, then the section length.
			using (var reader = new BinaryReader(new MemoryStream(bytes)))
			{
				reader.ReadString();
				reader.ReadInt32();
				Assert.Equal(typeof(RhinoTrimPlugIn.RhinoTrimPlugIn).FullName, reader.ReadString());
				var length = reader.ReadInt32();
				// Data starts four bytes after the length. With a length of 100 read at position
				// p, bytes p + 4 through p + 99 are filled, 96 in all.
				var start = (int)reader.BaseStream.Position + 4;
				for (var i = start; i < start + length - 4; i++)
					bytes[i] = 0x5A;
			}
			File.WriteAllBytes(path, bytes);
			TestHost.Start();
			string message = null;
			// Captures the first label of the error dialog instead of showing it.
			TestHost.AnswerNextDialog<MessageDialog>(d => message = d.Children.OfType<Eto.Forms.Label>().First().Text);

			RhinoDoc.Open(path, out _);

			Assert.StartsWith("Failed to read RhinoTrim data", message);
			Assert.Empty(RhinoTrimDocument.Tools.GetTools());
			// Neither tools nor toolpaths are loaded from the damaged data.
			Assert.Equal(0, RhinoTrimDocument.Toolpaths.Count);
			File.Delete(path);
		}

		[Fact]
		public void DataSavedBeforeItsVersionFlagsReadsWithTheOlderDefaults()
		{
			// Builds the data a type's deserializing constructor reads, holding only the listed
			// keys, as data saved before later keys existed.
			SerializationInfo Saved<T>(params (string key, object value)[] values)
			{
				var info = new SerializationInfo(typeof(T), new FormatterConverter());
				foreach (var (key, value) in values)
					info.AddValue(key, value);
				return info;
			}
			var safety = new Safety(Saved<Safety>(("tsheight", 50.0), ("psdist", 5.0), ("rframe", false)), default);
			// Without a safety type or sphere radius saved, the plane type and a radius of 1.0 are
			// used.
			Assert.Equal((SafetyGeometry.Plane, 1.0), (safety.Type, safety.SphereRadius));

			var extensions = new[] { ("liextend", (object)1.0), ("liangle", 0.0), ("loextend", 2.0), ("loangle", 0.0) };
			// With only the extension keys, the lead-in arc angle reads as 90.
			Assert.Equal(90, new LeadInOut(Saved<LeadInOut>(extensions), default).LeadInArcAngle);
			var arcsAndRamps = new[] { ("v3leadinout", (object)true), ("liradius", 3.0), ("liarcangle", 45.0), ("loradius", 3.0),
				("loarcangle", 45.0), ("contover", 0.0), ("ruselh", true), ("rampheight", 1.0), ("rampangle", 10.0) };
			// With the arc and ramp keys added, the saved 45 is used, and RampHeightLeadOut, which
			// is not among the keys, reads as 0.
			var leads = new LeadInOut(Saved<LeadInOut>(extensions.Concat(arcsAndRamps).ToArray()), default);
			Assert.Equal((45.0, 1.0, 0.0), (leads.LeadInArcAngle, leads.RampHeight, leads.RampHeightLeadOut));

			// A head-head machine saved without its geometry can still be duplicated.
			var machine = new HeadHeadMachine(Saved<HeadHeadMachine>(("HeadToolLength", 10.0)), default);
			Assert.Equal(10, ((HeadHeadMachine)machine.Duplicate()).HeadLength);

			// A drill hole saved without its feed rates gets one rate for each of its segments.
			var hole = new DrillHole
			{
				Points = new[] { new MovePoint(new Point3d(0, 0, 0), Vector3d.ZAxis), new MovePoint(new Point3d(0, 0, -5), Vector3d.ZAxis),
					new MovePoint(new Point3d(0, 0, 5), Vector3d.ZAxis) },
				FeedRates = new[] { DrillFeedRate.Cutting, DrillFeedRate.Rapid }
			};
			var selector = new SurrogateSelector();
			// The surrogate applies to DrillHole in every streaming context, so the serializer
			// writes the hole through WithoutFeedRates.
			selector.AddSurrogate(typeof(DrillHole), new StreamingContext(StreamingContextStates.All), new WithoutFeedRates());
			using (var stream = new MemoryStream())
			{
				new BinaryFormatter { SurrogateSelector = selector }.Serialize(stream, hole);
				// The rates are read back without the selector and must equal the ones the hole
				// was built with.
				Assert.Equal(hole.FeedRates, DocumentResourceFiles.Deserialize<DrillHole>(stream.ToArray()).FeedRates);
			}
		}

		/// <summary>Writes a drill hole as data saved before its feed rates were stored.</summary>
		sealed class WithoutFeedRates : ISerializationSurrogate
		{
			/// <summary>
			/// Lets the hole write all its entries into a scratch SerializationInfo, then copies
			/// all but two named entries to the output.
			/// </summary>
			public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
			{
				var all = new SerializationInfo(obj.GetType(), new FormatterConverter());
				((DrillHole)obj).GetObjectData(all, context);
				foreach (var entry in all)
					if (entry.Name != StringTable.gyy(21792) && entry.Name != StringTable.gyy(21816))
						info.AddValue(entry.Name, entry.Value);
			}

			/// <summary>
			/// Only writing goes through the surrogate; reading uses
			/// DocumentResourceFiles.Deserialize without it.
			/// </summary>
			public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) =>
				throw new NotSupportedException();
		}
	}
}
