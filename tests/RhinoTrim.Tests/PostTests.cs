/*
 * Posts programs end to end through the Programs rows of the panel and checks the NC lines that
 * come out. Each test builds calculated toolpaths and then uses Post.Program to put them in a
 * folder and create a program. It uses Post.Settings to fill a post-processor form and save it to
 * a temporary file, and Post.Send to pick that file and send the program, reading back the written
 * lines. Settings records each definition file in the shared static Files list, and Dispose
 * deletes them after every test, since xUnit disposes the class after each test. Post.Messages
 * captures console output so that refused posts can be checked by their messages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Eto.Forms;
using Rhino.Geometry;
using RhinoTrim.Models;
using Xunit;

namespace RhinoTrim.Tests
{
	public class PostTests : IDisposable
	{
		public void Dispose()
		{
			foreach (var file in Post.Files)
				File.Delete(file);
			// Files is static, so it is cleared here or the next test would try to delete the same
			// files again.
			Post.Files.Clear();
		}

		[Fact]
		public void PostedTwoAxisProfileHoldsItsCoordinatesInOrderAsTheSettingsSay()
		{
			Post.Start();
			var toolpath = Calculated.TwoAxisProfile(Post.Slot(), "Slot", centre: true);
			var node = Post.Program(toolpath);
			var settings = Post.Settings(Post.Milling);

			var lines = Post.Send(node, settings);
			var motion = lines.Where(l => l.StartsWith("G")).ToArray();
			// The X, Y and Z words of every G line must match the coordinates computed from the
			// toolpath's moves, in order.
			Assert.Equal(Post.Expected(toolpath.Moves), motion.Select(Post.Coordinates));
			Assert.Equal("G0 X0.000 Y0.000 Z30.000", motion[0]);
			// Only the first cut carries F1000, because Milling makes the feed rate modal.
			Assert.Equal(new[] { "G1 X0.000 Y0.000 Z0.000 F1000", "G1 X30.000 Y0.000 Z0.000" }, motion.Skip(3).Take(2));
			// The half circle runs from (30, 0) to (30, 20) about (30, 10), so the centre offset
			// from the start is I0 J10.
			Assert.Equal("G3 G17 X30.000 Y20.000 Z0.000 I0.000 J10.000", Assert.Single(motion, l => l.StartsWith("G3")));
			// The header fills its templates: $N takes the folder name 1 and then the toolpath
			// name, $T takes tool 3, and $M with $V gives M3 S12000.
			Assert.Equal(new[] { "%", "O1000 (1)", "T3 M6", "(Slot)", "M3 S12000" }, lines.Take(5));
			// The program ends with spindle off, the end-of-program code and the end character.
			Assert.Equal(new[] { "M5", "M30", "%" }, lines.Skip(lines.Length - 3));

			Assert.True(RhinoTrimDocument.Programs.IsEditProgramEnabled);
		}

		[Fact]
		public void DrillingProgramWritesOneCannedCycleForItsHoles()
		{
			Post.Start();
			// Three holes along y = 10, so the cycle has a first, a middle and a last location.
			var node = Post.Program(Post.Drilling(new Point3d(10, 10, 0), new Point3d(30, 10, 0), new Point3d(50, 10, 0)));
			var settings = Post.Settings(s =>
			{
				Post.Milling(s);
				s.DrillCycleCode = "G81";
				s.DrillCycleBlock = "$M $C $L $X $Y $R $D $F";
				s.ReferencePlaneRetractCode = "G99";
				s.StartingPlaneRetractCode = "G98";
				s.CycleReferencePlaneBlock = "R$V";
				s.CycleDepthBlock = "Q$V";
				s.NextCycleLocationBlock = "$C $X $Y";
				s.LastCycleLocationBlock = "$C $X $Y";
				s.CycleStopCode = "G80";
				s.CycleStopBlock = "$M";
			});

			var lines = Post.Send(node, settings);
			var cycle = lines.SkipWhile(l => !l.StartsWith("G81")).ToArray();
			// The drill block fills its template: G81, the G99 retract because more holes follow,
			// G17, the first hole, R2 from the clearance, Q10 from the depth, and the feed.
			Assert.Equal("G81 G99 G17 X10.000 Y10.000 R2.000 Q10.000 F1000", cycle[0]);
			// The middle hole keeps G99 while the last switches to G98, and the cycle is then
			// stopped with G80.
			Assert.Equal(new[] { "G99 X30.000 Y10.000", "G98 X50.000 Y10.000", "G80" }, cycle.Where(l => !l.StartsWith("G0")).Skip(1).Take(3));
			// The first rapid after G80 lifts to Z30 above the last hole.
			Assert.Equal("G0 X50.000 Y10.000 Z30.000", cycle.First(l => l.StartsWith("G0") && Array.IndexOf(cycle, l) > Array.IndexOf(cycle, "G80")));
		}

		[Fact]
		public void PointOutsideTheMachineIsReportedUnlessLimitsAreIgnored()
		{
			Post.Start();
			var node = Post.Program(Calculated.TwoAxisProfile(Calculated.Rectangle(480, 0), "Too far", centre: true));
			var settings = Post.Settings(Post.Milling);

			// A rectangle cut reaches X 520, beyond the ±500 X limit, so the post is refused and
			// nothing is written.
			Assert.Equal(new[] { "Machine constraint failure: X-Axis of Too far fails constraint -500.000 <= 520.000 <= 500.000" },
				Post.Messages(() => Assert.Null(Post.Send(node, settings))));

			Assert.Contains("G1 X520.000 Y0.000 Z0.000", Post.Send(node, settings, ignoreLimits: true));

			// The limits apply to the toolpath as drawn; the origin picked on the command line shifts what is posted.
			Assert.Null(Post.Send(node, settings, origin: "100,0,0"));
			// Ignoring the limits, the origin shifts the posted X by 100: 520 - 100 = 420.
			Assert.Contains("G1 X420.000 Y0.000 Z0.000", Post.Send(node, settings, ignoreLimits: true, origin: "100,0,0"));
		}

		[Fact]
		public void EvaluationLicenceShowsTheProgramInsteadOfWritingIt()
		{
			Post.Start(TestHost.License(type: 0));
			var node = Post.Program(Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), "Pocket", centre: true));
			var lines = Post.Send(node, Post.Settings(Post.Milling));
			Assert.Equal("(Pocket)", lines[3]);
			Assert.Contains("G1 X40.000 Y0.000 Z0.000", lines);
		}

		[Fact]
		public void ProgramRowsAreDuplicatedDeletedAndCleared()
		{
			Post.Start();
			var node = Post.Program(Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), "Pocket"));
			// The original moves are kept so that the copy can be compared with them after the
			// original is deleted.
			var moves = node.ProgramModel.Toolpaths[0].Moves;
			Tree.Select(node);
			// Duplicate and then Delete each need the node selected first.
			Tree.Click(Post.ProgramMenu.Duplicate);
			Tree.Select(node);
			Tree.Click(Post.ProgramMenu.Delete);

			var copy = Assert.Single(RhinoTrimDocument.Programs.GetPrograms());
			Assert.NotEqual(node.ProgramModel.Id, copy.Id);
			Assert.NotEqual(node.ProgramModel.Toolpaths[0].Id, copy.Toolpaths[0].Id);
			// The copy has new ids but the same points as the deleted original.
			Calculated.AssertPoints(moves.SelectMany(m => m.Points).Select(p => p.Point), copy.Toolpaths[0].Moves.SelectMany(m => m.Points).ToArray());

			Tree.Select(RhinoTrimDocument.Programs);
			Tree.Click(Post.ProgramsMenu.DeleteAll);
			Assert.Empty(RhinoTrimDocument.Programs.GetPrograms());
		}

		[Fact]
		public void ModalWordsAreLeftOutUntilTheyChangeAndTheLinesAreNumbered()
		{
			Post.Start();
			var first = Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), "First", centre: true);
			var bigger = new EndMill { Diameter = 10, Height = 20, Number = 4, Length = 60, Name = "Mill 10" };
			// Registering the second tool, number 4, lets the second toolpath use it.
			RhinoTrimDocument.Tools.SetTools(new global::RhinoTrim.Models.Tool[] { bigger });
			var second = Calculated.Calculate(new TwoAxisProfileToolpath(), Calculated.Rectangle(0, 0), "Second", centre: true, tool: bigger);
			var node = Post.Program(first, second);
			var settings = Post.Settings(s =>
			{
				Post.Milling(s);
				s.Delimiter = DelimiterKind.Char;
				s.DelimiterChar = ',';
				s.IsXModal = s.IsYModal = s.IsZModal = true;
				s.IsLinearMotionCodeModal = s.IsRapidMotionCodeModal = true;
				s.PrintLineNumbers = true;
				s.LineNumberBlock = "N$F $I";
				s.FirstLineNumber = 10;
				s.LineNumberIncrement = 5;
				s.LineNumberDigits = 4;
				s.LineNumberAddLeadingZeroes = true;
			});

			var lines = Post.Send(node, settings);
			// Trace: line numbers start at 10 and step by 5 in four padded digits. Words in a
			// motion block are joined by commas. Z5.000 repeats neither G0 nor X and Y. The plunge
			// writes G1 with F300, then F1000 stands alone before the 40 by 20 rectangle, which
			// writes only the changed axis.
			Assert.Equal(new[] { "%", "N0010 O1000 (1)", "N0015 T3 M6", "N0020 (First)", "N0025 M3,S12000",
				"N0030 G0,X0.000,Y0.000,Z30.000", "N0035 Z5.000", "N0040 G1,Z0.000,F300", "N0045 F1000",
				"N0050 X40.000", "N0055 Y20.000", "N0060 X0.000", "N0065 Y0.000", "N0070 G0,Z30.000", "N0075 M5" }, lines.Take(15));
			// A new toolpath changes the tool and writes every word again.
			Assert.Equal(new[] { "N0080 T4 M6", "N0085 (Second)", "N0090 M3,S12000", "N0095 G0,X0.000,Y0.000,Z30.000" }, lines.Skip(15).Take(4));
			Assert.Equal("%", lines.Last());
		}

		[Fact]
		public void ArcsFollowTheCentreFormatTheSignedRadiusAndTheMinimumAngle()
		{
			Post.Start();
			// A line, then three quarters of a circle about (30, 10) from (30, 0) to (20, 10).
			var hook = new PolyCurve();
			hook.AppendSegment(new LineCurve(new Point3d(0, 0, 0), new Point3d(30, 0, 0)));
			hook.AppendSegment(new ArcCurve(new Arc(new Point3d(30, 0, 0), Vector3d.XAxis, new Point3d(20, 10, 0))));
			var node = Post.Program(Calculated.TwoAxisProfile(hook, "Hook", centre: true));
			var settings = Post.Settings(s =>
			{
				Post.Milling(s);
				s.ArcCenterFormat = ArcCenterFormat.Absolute;
			});
			// The block after the cut to the arc's start.
			string Arc() => Post.Send(node, settings).SkipWhile(l => l != "G1 X30.000 Y0.000 Z0.000").ElementAt(1);

			// The absolute centre format writes the centre itself, I30 J10, rather than an offset.
			Assert.Equal("G3 G17 X20.000 Y10.000 Z0.000 I30.000 J10.000", Arc());
			Post.Settings(settings, s =>
			{
				s.ArcCenterFormat = ArcCenterFormat.Radius;
				s.IsArcRadiusSigned = true;
				s.ArcRadiusNegativeOrientation = ArcRadiusOrientation.Negative;
			});
			// A signed radius marks this arc, which is over 180 degrees, with a negative R.
			Assert.Equal("G3 G17 X20.000 Y10.000 Z0.000 R-10.000", Arc());
			Post.Settings(settings, s => s.ArcMinAngle = 300);
			// With a 300-degree minimum, the 270-degree arc is posted as a straight G1 to its end.
			Assert.Equal("G1 X20.000 Y10.000 Z0.000", Arc());
		}

		[Fact]
		public void SettingsErrorsAreReportedAndNoFileIsWritten()
		{
			Post.Start();
			var first = Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), "First", centre: true);
			// The second tool shares the first tool's number with different values, which the post
			// rejects.
			var other = new EndMill { Diameter = 10, Height = 20, Number = Calculated.Tool.Number, Length = 60, Name = "Mill 10" };
			RhinoTrimDocument.Tools.SetTools(new global::RhinoTrim.Models.Tool[] { other });
			var node = Post.Program(first, Calculated.Calculate(new TwoAxisProfileToolpath(), Calculated.Rectangle(0, 0), "Second", centre: true, tool: other));
			// $Q is not a post variable, so LinearMotion cannot be posted.
			var unknownWord = Post.Settings(s => { Post.Milling(s); s.LinearMotion = "$G $X $Y $Z $Q"; });

			// With both faults present, only the tool conflict is reported, so the program is
			// rebuilt from the first toolpath alone to reach the $Q error.
			Assert.Equal(new[] { "Setting Error: Cannot post tool 3, all values must be the same." }, Post.Messages(() => Assert.Null(Post.Send(node, unknownWord))));
			Tree.Select(node);
			Tree.Click(Post.ProgramMenu.Delete);
			node = Post.Program(first);
			Assert.Equal(new[] { "Setting Error: Cannot post LinearMotion because it uses the post variable $Q" }, Post.Messages(() => Assert.Null(Post.Send(node, unknownWord))));
		}

		[Fact]
		public void PostProcessorDefinitionSavedAndReopenedKeepsItsValues()
		{
			Post.Start();
			var path = Post.Settings(s =>
			{
				Post.Milling(s);
				s.ArcCenterFormat = ArcCenterFormat.Absolute;
				s.ArcMinAngle = 2.5;
				s.IsXModal = true;
				// Space, chosen in the delimiter list of the first page.
				var format = Tree.Find<ItemListPanel>(Tree.Find<SettingsForm>(s, "_window"), "pageNavigator").items[0];
				// The delimiter list's second radio button is checked.
				Tree.Find<RadioButtonList>(format, "delimiterList").Children.OfType<RadioButton>().ElementAt(1).Checked = true;
			});
			Assert.True(RhinoTrimDocument.Programs.IsNewPostProcessorEnabled);

			Tree.Select(RhinoTrimDocument.Programs);
			// The file dialog's answer is queued before Open shows the dialog.
			Tree.AnswerFileDialog(path);
			Tree.Click(Post.ProgramsMenu.Open);
			var reopened = Tree.Find<PostSettingsForm>(RhinoTrimDocument.Programs, "_activePostControl");
			Assert.Equal(path, reopened.FormTitle);
			Assert.Equal("$G $X $Y $Z $F", reopened.LinearMotion);
			Assert.Equal(3, reopened.LinearCoordinateDecimalPlaces);
			Assert.Equal('%', reopened.ProgramStartChar);
			Assert.Equal(DelimiterKind.Space, reopened.Delimiter);
			Assert.Equal(ArcCenterFormat.Absolute, reopened.ArcCenterFormat);
			Assert.Equal(2.5, reopened.ArcMinAngle);
			Assert.True(reopened.IsXModal);
			Assert.False(reopened.IsYModal);
			// Save stays disabled until something is edited, and editing definitions is disabled
			// while a form is open.
			Assert.False(reopened.IsSaveButtonEnabled);
			Assert.False(RhinoTrimDocument.Programs.IsEditPostProcessorEnabled);

			// An edit is saved to the same file, and closing the form enables the post-processor items again.
			reopened.StartOfProgram = "O2000";
			// Save writes back to the opened path without asking for a file.
			Tree.Press(Tree.Find<Button>(Tree.Find<SettingsForm>(reopened, "_window"), "saveButton"));
			Tree.Find<SettingsForm>(reopened, "_window").Close();
			Assert.True(RhinoTrimDocument.Programs.IsEditPostProcessorEnabled);
			Assert.Equal("O2000", DocumentResourceFiles.ReadFile<PostSettings>(path, false).StartCode);
		}
	}

	/// <summary>Posts programs from the Programs rows of the RhinoTrim panel as a user does.</summary>
	internal static class Post
	{
		internal enum ProgramsMenu { New, Open, DeleteAll }
		internal enum ProgramMenu { Edit, Delete, Duplicate }

		/// <summary>The post-processor files the test wrote.</summary>
		internal static readonly List<string> Files = new List<string>();

		/// <summary>
		/// No first argument is passed, only the optional licence.
		/// </summary>
		internal static void Start(LicenseManager.LicenseInfo license = null) => Tree.Start(null, license);

		/// <summary>A line, a half circle about (30, 10) and a line back.</summary>
		internal static Curve Slot()
		{
			// The arc starts at (30, 0) heading along +X and ends at (30, 20), making a half
			// circle about (30, 10).
			var slot = new PolyCurve();
			slot.AppendSegment(new LineCurve(new Point3d(0, 0, 0), new Point3d(30, 0, 0)));
			slot.AppendSegment(new ArcCurve(new Arc(new Point3d(30, 0, 0), Vector3d.XAxis, new Point3d(30, 20, 0))));
			slot.AppendSegment(new LineCurve(new Point3d(30, 20, 0), new Point3d(0, 20, 0)));
			return slot;
		}

		internal static TwoAxisDrillingToolpath Drilling(params Point3d[] holes)
		{
			// Called before Calculated.Tool and Calculated.Machine are read below; its toolpath is
			// discarded.
			Calculated.TwoAxisProfile(Calculated.Rectangle(0, 0), "Tools");
			var toolpath = new TwoAxisDrillingToolpath
			{
				Name = "Holes",
				StartId = Calculated.Tool.Id,
				ToolId = Calculated.Machine.Id,
				SpeedProfile = new Speeds { SpindleRate = 12000, CuttingRate = 1000, PlungingRate = 300, LeadsRate = 500 },
				SafetySettings = new Safety { TransferHeight = 30, PlungeDistance = 5 },
			};
			// OutputCycle makes the post write a canned cycle; Clearance 2 and Depth 10 show up as
			// R2 and Q10.
			toolpath.DrillTapSettings.OutputCycle = true;
			toolpath.DrillTapSettings.Clearance = 2;
			toolpath.DrillTapSettings.Depth = 10;
			foreach (var hole in holes)
				toolpath.Holes.Add(new Hole(hole, 10, 5, Vector3d.ZAxis));
			toolpath.Generate(CancellationToken.None);
			// The toolpath must have generated a preview before it can be put into a program.
			Assert.True(toolpath.HasPreview);
			return toolpath;
		}

		/// <summary>Puts the toolpath in a new folder and makes a program of the folder from its menu.</summary>
		internal static ProgramNode Program(params Toolpath[] toolpaths)
		{
			var ids = toolpaths.Select(t => Tree.Add(t).Id).ToArray();
			Tree.Select(RhinoTrimDocument.Toolpaths);
			Tree.Click(Tree.ToolpathsMenu.AddFolder);
			var folder = (ToolpathFolderCell)Tree.Last();
			folder.Name = "1";
			// The toolpaths are moved into the new folder, so the program made from the folder
			// holds them.
			RhinoTrimDocument.Toolpaths.MoveItems(-1, -1, folder, ids);
			Tree.Select(folder);
			Tree.Click(Tree.FolderMenu.CreateProgram);
			var programs = RhinoTrimDocument.Programs;
			// The program just created is the last row under Programs.
			return (ProgramNode)programs[programs.Count - 1];
		}

		/// <summary>A G-code post: blocks of words split by spaces, three decimals for coordinates.</summary>
		internal static void Milling(PostSettingsForm s)
		{
			// The templates name variables with $, and the matching code blocks fill $G and $M.
			s.ProgramStartChar = '%';
			s.ProgramEndChar = '%';
			s.Delimiter = DelimiterKind.Space;
			s.StartOfProgram = "O1000 ($N)";
			s.EndOfProgram = "M30";
			s.LoadFirstTool = "T$T M6";
			s.LoadTool = "T$T M6";
			s.StartOfToolpath = "($N)";
			s.SpindleOn = "$M S$V";
			s.SpindleCodeCW = "M3";
			s.SpindleCodeCCW = "M4";
			s.SpindleOff = "M5";
			s.LinearRapidMotion = "$G $X $Y $Z";
			s.RapidMotionCodeBlock = "G0";
			s.LinearMotion = "$G $X $Y $Z $F";
			s.LinearMotionCodeBlock = "G1";
			s.XBlock = "X$V";
			s.YBlock = "Y$V";
			s.ZBlock = "Z$V";
			s.LinearCoordinateDecimalPlaces = 3;
			s.LinearCoordinateTrailingZeroes = true;
			s.FeedRateBlock = "F$V";
			// The feed rate is modal, so F is written only when it changes.
			s.IsFeedRateModal = true;
			s.ArcMotion = "$G $L $X $Y $Z $I $J $K $R $F";
			s.ArcMotionCodeBlock = "$M";
			s.ArcCodeCW = "G2";
			s.ArcCodeCCW = "G3";
			s.ArcPlaneBlock = "$M";
			s.ArcXYPlaneCode = "G17";
			s.ArcZXPlaneCode = "G18";
			s.ArcYZPlaneCode = "G19";
			s.IBlock = "I$V";
			s.JBlock = "J$V";
			s.KBlock = "K$V";
			s.RBlock = "R$V";
			s.ArcCenterCoordinateDecimalPlaces = 3;
			s.ArcCenterCoordinateTrailingZeroes = true;
			s.ArcRadiusCoordinateDecimalPlaces = 3;
			s.ArcRadiusCoordinateTrailingZeroes = true;
		}

		/// <summary>Makes a post-processor definition from the Programs menu and saves it as a new file.</summary>
		internal static string Settings(Action<PostSettingsForm> edit)
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rtpost");
			// The path is recorded before saving, so Dispose deletes it even if the test fails
			// later.
			Files.Add(path);
			Tree.Select(RhinoTrimDocument.Programs);
			Tree.Click(ProgramsMenu.New);
			var form = Tree.Find<PostSettingsForm>(RhinoTrimDocument.Programs, "_activePostControl");
			edit(form);
			var window = Tree.Find<SettingsForm>(form, "_window");
			// The save-as dialog's answer is queued before the button shows the dialog.
			Tree.AnswerFileDialog(path);
			Tree.Press(Tree.Find<Button>(window, "saveAsButton"));
			window.Close();
			return path;
		}

		/// <summary>Opens a saved definition from the Programs menu, edits it and saves it.</summary>
		internal static void Settings(string path, Action<PostSettingsForm> edit)
		{
			Tree.Select(RhinoTrimDocument.Programs);
			Tree.AnswerFileDialog(path);
			Tree.Click(ProgramsMenu.Open);
			var form = Tree.Find<PostSettingsForm>(RhinoTrimDocument.Programs, "_activePostControl");
			edit(form);
			var window = Tree.Find<SettingsForm>(form, "_window");
			// Save writes back to the opened file, so no file dialog is answered.
			Tree.Press(Tree.Find<Button>(window, "saveButton"));
			window.Close();
		}

		/// <summary>
		/// Opens the program's post window from its menu, picks the definition (and the origin on the
		/// command line) and sends. Returns the NC file's lines, or null when none was written; with an
		/// evaluation licence, the lines the text viewer shows.
		/// </summary>
		internal static string[] Send(ProgramNode node, string settings, bool ignoreLimits = false, string origin = null)
		{
			// A unique temporary path for the NC file, deleted once it has been read.
			var output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nc");
			Tree.Select(node);
			Tree.Click(ProgramMenu.Edit);
			var presenter = Tree.Find<ProgramWindowPresenter>(RhinoTrimDocument.Programs, "_selectedProgram");
			var window = Tree.Find<PostDialog>(presenter, "editor");
			// The definition file is queued for the dialog that the select-path button opens.
			Tree.AnswerFileDialog(settings);
			Tree.Press(Tree.Find<Button>(window, "ControlPostBtnSelectPath"));
			if (origin != null)
			{
				// The origin is queued on the command line before the button asks for it.
				Rhino.RhinoApp.RunScript(origin, false);
				Tree.Press(Tree.Find<Button>(window, "ControlBtnSelectOrigin"));
			}
			presenter.IgnoreMachineLinearLimits = ignoreLimits;
			var evaluation = RhinoTrimDocument.License.LicenseType == LicenseManager.LicenseType.Evaluation;
			// The save dialog is answered only when a file is written, since the evaluation branch
			// does not write one.
			if (!evaluation)
				Tree.AnswerFileDialog(output);
			Tree.Press(Tree.Find<Button>(window, "ControlBtnSend"));
			window.Close();
			if (evaluation)
				return Tree.Find<TextArea>(Application.Instance.Windows.OfType<TextViewerDialog>().Last(), "ControlResults").Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
			// No file means the post was refused, for example by a limit or a settings error.
			if (!File.Exists(output))
				return null;
			var lines = File.ReadAllLines(output);
			File.Delete(output);
			return lines;
		}

		/// <summary>The messages the action shows through Rhino's message box.</summary>
		internal static string[] Messages(Action action)
		{
			var output = new StringWriter();
			var console = Console.Out;
			// Console output is captured for the action, and the finally block restores the
			// console even if the action throws.
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			// Only lines containing ": " are kept, which is the form of the reported messages.
			return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Where(l => l.Contains(": ")).ToArray();
		}

		/// <summary>The coordinates that ProgramPoster posts for 2-axis moves, in order.</summary>
		internal static IEnumerable<string> Expected(Move[] moves)
		{
			foreach (var move in moves)
			{
				// Retracts and transfers post only their last point, and each arc point also posts
				// the arc's end point.
				var points = move is Retract || move is TwoAxisTransfer ? new[] { move.Points.Last() } : move.Points;
				foreach (var point in points)
				{
					yield return Coordinates(point.Point);
					if (point.IsArcMove)
						yield return Coordinates(point.Arc.EndPoint);
				}
			}
		}

		static string Coordinates(Point3d p) =>
			string.Format(CultureInfo.InvariantCulture, "X{0:F3} Y{1:F3} Z{2:F3}", Math.Round(p.X, 3) + 0, Math.Round(p.Y, 3) + 0, Math.Round(p.Z, 3) + 0);

		internal static string Coordinates(string line) =>
			string.Join(" ", line.Split(' ').Where(w => w[0] == 'X' || w[0] == 'Y' || w[0] == 'Z'));
	}
}
