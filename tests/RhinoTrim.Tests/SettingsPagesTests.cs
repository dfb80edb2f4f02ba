/*
 * Checks that the plug-in's options page and its document properties page write edited control
 * values back into the settings when applied. Each test starts a fresh host, takes the single page
 * of its kind from the plug-in, opens sections by selecting rows of the page's grid, edits the
 * first control of a given type and calls OnApply. The panel returned by the first OpenSection is
 * searched again after each later one, so the controls found are those of the section just
 * selected.
 */
using System;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.FileIO;
using Rhino.PlugIns;
using RhinoTrim.UI;
using Xunit;

namespace RhinoTrim.Tests
{
	public class SettingsPagesTests
	{
		/// <summary>Opens the page as Rhino's dialog does and clicks the row of its section.</summary>
		static Control OpenSection(Rhino.UI.OptionsDialogPage page, int section)
		{
			// The page must report a successful activation before its PageControl is cast and
			// used.
			Assert.True(page.OnActivate(true));
			var control = (Panel)page.PageControl;
			// Section index 0, 1, 2 or 3 is the row selected in the first GridView of the panel.
			control.Children.OfType<GridView>().First().SelectRow(section);
			return control;
		}

		[Fact]
		public void OptionsPageEditsThePlugInSettings()
		{
			TestHost.Start();
			var page = PlugIn.GetOptionsPages(TestHost.PlugIn).OfType<OptionsPage>().Single();

			var control = (Panel)OpenSection(page, 0);
			control.Children.OfType<CheckBox>().First().Checked = false;
			OpenSection(page, 2);
			control.Children.OfType<TextBox>().First().Text = "nc";
			Assert.True(page.OnApply());

			Assert.True(TestHost.PlugIn.Settings.TryGetBool("askToLoadPlugin", out bool ask));
			Assert.False(ask);
			// The extension typed into section 2 is read back from the static property on the
			// RhinoTrim class, not from the plug-in's settings.
			Assert.Equal("nc", global::RhinoTrim.RhinoTrim.DefaultProgramExtension);
		}

		[Fact]
		public void DocumentPropertiesPageEditsTheDocumentSettings()
		{
			var document = TestHost.Start();
			var page = PlugIn.GetDocumentPropertiesPages(TestHost.PlugIn, TestHost.Doc).OfType<DocumentPropertiesPage>().Single();

			var control = (Panel)OpenSection(page, 0);
			control.Children.OfType<NumericMaskedTextStepper<int>>().First().Value = 30;
			OpenSection(page, 1);
			control.Children.OfType<ColorPicker>().First().Value = Eto.Drawing.Colors.Red;
			OpenSection(page, 2);
			var arrows = control.Children.OfType<GizmoSettingsPanel>().Single();
			// The two arrow colour pickers are private fields of the gizmo panel, so they are
			// reached by reflection.
			TestHost.Field<ColorPicker>(arrows, "curveSideColorPicker").Value = Eto.Drawing.Colors.Green;
			TestHost.Field<ColorPicker>(arrows, "curveDirectionColorPicker").Value = Eto.Drawing.Colors.Blue;
			OpenSection(page, 3);
			control.Children.OfType<NumericMaskedTextBox<double>>().First().Value = 12.5;
			Assert.True(page.OnApply());

			Assert.Equal(30, document.UISettings.SchemaVersion);
			Assert.Equal(System.Drawing.Color.Red.ToArgb(), document.CutColor.ToArgb());
			Assert.Equal(12.5, document.ToolpathSettings.FeedRate);

			// The arrow colours are saved with the document.
			var path = Path.Combine(Path.GetTempPath(), "rhinotrim-" + Guid.NewGuid() + ".3dm");
			// The document is written to a unique temporary file, the host is restarted with a new
			// document and the file is opened, so the colours come back only through the plug-in's
			// ReadDocument.
			Assert.True(TestHost.Doc.Write3dmFile(path, new FileWriteOptions()));
			TestHost.Start();
			RhinoDoc.Open(path, out _);
			File.Delete(path);
			Assert.Equal(System.Drawing.Color.Green.ToArgb(), RhinoTrimDocument.Instance.CurveSideArrowColor.ToArgb());
			Assert.Equal(System.Drawing.Color.Blue.ToArgb(), RhinoTrimDocument.Instance.CurveDirectionArrowColor.ToArgb());
		}
	}
}
