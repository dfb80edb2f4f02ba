using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Eto.Forms;
using Rhino.UI.Headless;
using RhinoTrim.Models;
using RhinoTrim.References;
using Xunit;
using Tool = RhinoTrim.Models.Tool;

namespace RhinoTrim.Tests
{
	/// <summary>Drives the RhinoTrim panel as a user does: rows selected in the tree, buttons clicked, dialogs answered.</summary>
	internal static class PanelUser
	{
		/// <summary>
		/// A new document with the panel open and no dialog answer left waiting by an earlier test.
		/// The panel's button bars and menus are cached for the session's one document, so they are
		/// built again for this test's document.
		/// </summary>
		internal static void Start()
		{
			while (HeadlessPlatform.ModalAnswers.TryDequeue(out _)) { }
			while (HeadlessPlatform.DialogAnswers.TryDequeue(out _)) { }
			TestHost.Start();
			TestHost.OpenPanel();
			typeof(RhinoTrimDocument).GetMethod("ResetPanels", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(RhinoTrimDocument.Instance, null);
		}

		/// <summary>Selects rows as a click in the tree does: the tree sets SelectedItem, then SelectedItems.</summary>
		internal static void Select(params GridTreeItem[] items)
		{
			RhinoTrimDocument.Instance.SelectedItem = items[0];
			RhinoTrimDocument.Instance.SelectedItems = items;
		}

		/// <summary>Clicks the icon button with this tool tip in the button bar that the selection shows.</summary>
		internal static void ClickBar(string toolTip) => Click(RhinoTrimDocument.Instance.ButtonBarContent, toolTip);

		/// <summary>
		/// Clicks the button with this text or the icon button with this tool tip, which must be
		/// enabled. Its bindings are read again first: the lists and editors raise their changes
		/// under hidden property names, which don't refresh a binding by name.
		/// </summary>
		internal static void Click(Container parent, string toolTipOrText)
		{
			var control = parent.Children.Single(c => c is Button button ? button.Text == toolTipOrText : c is WidgetFactory.IconButton && c.ToolTip == toolTipOrText);
			control.UpdateBindings(BindingUpdateMode.Destination);
			Assert.True(control.Enabled, toolTipOrText + " is disabled");
			if (control is Button pressed)
				pressed.PerformClick();
			else
				TestHost.MouseUp(control);
		}

		/// <summary>The last shown window of this type.</summary>
		internal static T Window<T>() where T : Window => Application.Instance.Windows.OfType<T>().Last();

		/// <summary>Answers the next open or save file dialog with this path.</summary>
		internal static void AnswerFileDialog(string path) =>
			HeadlessPlatform.DialogAnswers.Enqueue(dialog => { ((FileDialog)dialog).FileName = path; return DialogResult.Ok; });

		/// <summary>Answers the next message box with OK and keeps its text.</summary>
		internal static Func<string> AnswerMessageBox()
		{
			string text = null;
			HeadlessPlatform.DialogAnswers.Enqueue(box => { text = ((MessageBox.IHandler)box).Text; return DialogResult.Ok; });
			return () => text;
		}

		internal static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), "rhinotrim-" + Guid.NewGuid() + extension);
	}

	public class ToolTests
	{
		/// <summary>A tool in the tree and a calculated toolpath that uses it.</summary>
		static (ToolItem item, Toolpath toolpath) ToolUsedByToolpath(params Tool[] others)
		{
			var tool = new EndMill { Name = "Used", Diameter = 6, Height = 20 };
			var toolpath = new Toolpath { Name = "Pocket", StartId = tool.Id, HasPreview = true };
			PanelUser.Start();
			RhinoTrimDocument.Tools.SetTools(new Tool[] { tool }.Concat(others).ToArray());
			RhinoTrimDocument.Toolpaths.AddToolpaths(new[] { toolpath });
			return ((ToolItem)RhinoTrimDocument.Tools[0], toolpath);
		}

		static ItemListPanel Panels(ToolEditorForm form) => form.Children.OfType<ItemListPanel>().Single();

		[Fact]
		public void NewEndMillIsSavedWithItsValuesAndShankPart()
		{
			PanelUser.Start();
			PanelUser.Select(RhinoTrimDocument.Tools);
			TestHost.AnswerNextDialog<NewToolDialog>(d => PanelUser.Click(d, "End Mill"));

			PanelUser.ClickBar("RTAddToolPanel+lt");

			var form = PanelUser.Window<ToolEditorForm>();
			Assert.False(RhinoTrimDocument.Tools.IsNewToolEnabled);
			form.Children.OfType<TextBox>().First().Text = "Roughing";
			var values = Panels(form).items.OfType<MillingToolPanel>().Single().Children.OfType<NumericMaskedTextBox<double>>().ToArray();
			values[0].Value = 6;
			values[1].Value = 20;
			TestHost.AnswerNextDialog<ToolpathPropertiesDialog>(d =>
			{
				var sizes = d.Children.OfType<NumericMaskedTextBox<double>>().ToArray();
				sizes[0].Value = 6;
				sizes[1].Value = 8;
				sizes[2].Value = 30;
				PanelUser.Click(d, Localization.GetString(StringId.ToolDialog_UpdateButton));
			});
			PanelUser.Click(Panels(form).items.OfType<ToolTreePanel>().Single(), "Add shank part");
			PanelUser.Click(form, "Save");

			var tool = Assert.IsType<EndMill>(RhinoTrimDocument.Tools.GetTools().Single());
			Assert.Equal(("Roughing", 6.0, 20.0), (tool.Name, tool.Diameter, tool.Height));
			var shank = tool.ShankComponents.Single();
			Assert.Equal((6.0, 8.0, 30.0), (shank.StartRadius, shank.EndRadius, shank.Length));
			form.Close();
			Assert.True(RhinoTrimDocument.Tools.IsNewToolEnabled);
		}

		[Fact]
		public void EditedDiameterReachesTheToolAndClearsItsToolpath()
		{
			var (item, toolpath) = ToolUsedByToolpath();
			PanelUser.Select(item);
			PanelUser.ClickBar("RTToolEditPanel");
			var form = PanelUser.Window<ToolEditorForm>();
			var values = Panels(form).items.OfType<MillingToolPanel>().Single().Children.OfType<NumericMaskedTextBox<double>>().ToArray();

			values[0].Value = 8;
			Assert.Equal(6, ((EndMill)item.Tool).Diameter);
			TestHost.AnswerNextDialog<ConfirmListDialog>(d => PanelUser.Click(d, "Accept"));
			PanelUser.Click(form, "Save");

			Assert.Equal(8, ((EndMill)RhinoTrimDocument.Tools.FindTool(item.Id)).Diameter);
			Assert.False(toolpath.HasPreview);
			Assert.Equal(item.Id, toolpath.StartId);

			// A second edit in the same editor reaches the saved tool only on Save, and clears the
			// toolpath calculated since.
			toolpath.HasPreview = true;
			values[0].Value = 10;
			Assert.Equal(8, ((EndMill)RhinoTrimDocument.Tools.FindTool(item.Id)).Diameter);
			TestHost.AnswerNextDialog<ConfirmListDialog>(d => PanelUser.Click(d, "Accept"));
			PanelUser.Click(form, "Save");
			Assert.Equal(10, ((EndMill)RhinoTrimDocument.Tools.FindTool(item.Id)).Diameter);
			Assert.False(toolpath.HasPreview);
			form.Close();
		}

		[Fact]
		public void DeleteAllKeepsAToolWhoseToolpathRefusesAndDeleteClearsTheToolpath()
		{
			var (used, toolpath) = ToolUsedByToolpath(new Drill { Name = "Unused", Diameter = 5 });
			PanelUser.Select(RhinoTrimDocument.Tools);
			TestHost.AnswerNextDialog<ConfirmListDialog>(d => PanelUser.Click(d, "Cancel"));

			PanelUser.ClickBar("RTToolDeleteAllPanel");

			Assert.Same(used.Tool, RhinoTrimDocument.Tools.GetTools().Single());
			Assert.Equal(used.Id, toolpath.StartId);

			PanelUser.Select(used);
			TestHost.AnswerNextDialog<ConfirmListDialog>(d => PanelUser.Click(d, "Accept"));
			PanelUser.ClickBar("RTToolDeletePanel");

			Assert.Empty(RhinoTrimDocument.Tools.GetTools());
			Assert.Equal(Guid.Empty, toolpath.StartId);
			Assert.False(toolpath.HasPreview);
		}

		[Fact]
		public void DuplicateIsASeparateCopy()
		{
			var (item, _) = ToolUsedByToolpath();
			PanelUser.Select(item);

			PanelUser.ClickBar("RTToolDuplicatePanel");

			var copy = (EndMill)RhinoTrimDocument.Tools.GetTools()[1];
			Assert.NotSame(item.Tool, copy);
			Assert.NotEqual(item.Id, copy.Id);
			Assert.True(copy.MatchesTool(item.Tool));
			copy.Diameter = 12;
			Assert.Equal(6, ((EndMill)item.Tool).Diameter);
		}

		[Fact]
		public void ExportedToolImportsAsAnEqualToolAndAFileThatIsNoToolAddsNothing()
		{
			var (item, _) = ToolUsedByToolpath();
			item.Tool.ShankComponents.Add(new ToolComponent("Shank 1") { StartRadius = 6, EndRadius = 6, Length = 25 });
			var path = PanelUser.TempFile(".rtool");
			PanelUser.Select(item);
			PanelUser.AnswerFileDialog(path);
			PanelUser.ClickBar("RTToolExportPanel");

			PanelUser.Select(RhinoTrimDocument.Tools);
			PanelUser.AnswerFileDialog(path);
			PanelUser.ClickBar("RTToolImportPanel");

			var imported = (EndMill)RhinoTrimDocument.Tools.GetTools()[1];
			Assert.True(imported.MatchesTool(item.Tool));
			Assert.Equal((6.0, 20.0), (imported.Diameter, imported.Height));
			Assert.Equal(25, imported.ShankComponents.Single().Length);
			Assert.NotEqual(item.Id, imported.Id);

			var notATool = PanelUser.TempFile(".rtool");
			File.WriteAllText(notATool, "not a tool");
			PanelUser.AnswerFileDialog(notATool);
			var message = PanelUser.AnswerMessageBox();
			PanelUser.ClickBar("RTToolImportPanel");

			Assert.Equal(StringTable.gyy(44729), message());
			Assert.Equal(2, RhinoTrimDocument.Tools.GetTools().Length);
		}

		[Fact]
		public void ToolRadiusIsHalfTheCuttingDiameterAndTheShankStartsOnTheBody()
		{
			Tool[] tools =
			{
				new EndMill { Diameter = 10, Height = 20 },
				new BallEndMill { Diameter = 10, Height = 20 },
				new Drill { Diameter = 10, Length2 = 20, TipAngle = 118 },
				new Disc { Diameter = 10, Thickness = 20, UnderShankDiameter = 4, UnderShankLength = 3 },
			};
			foreach (var tool in tools)
			{
				tool.ShankComponents.Add(new ToolComponent("Shank") { StartRadius = 6, EndRadius = 6, Length = 30 });
				Assert.Equal(5, tool.ToolRadius());
				var shank = tool.BuildShankGeometry().GetBoundingBox(true);
				Assert.Equal((20.0, 50.0, 3.0), (shank.Min.Z, shank.Max.Z, shank.Max.X));
			}
		}
	}
}
