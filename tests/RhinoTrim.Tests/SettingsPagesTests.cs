using System.Linq;
using Eto.Forms;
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
			Assert.True(page.OnActivate(true));
			var control = (Panel)page.PageControl;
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
			OpenSection(page, 3);
			control.Children.OfType<NumericMaskedTextBox<double>>().First().Value = 12.5;
			Assert.True(page.OnApply());

			Assert.Equal(30, document.UISettings.SchemaVersion);
			Assert.Equal(System.Drawing.Color.Red.ToArgb(), document.CutColor.ToArgb());
			Assert.Equal(12.5, document.ToolpathSettings.FeedRate);
		}
	}
}
