using Rhino.PlugIns;
using Rhino.UI.Headless;
using Xunit;

namespace RhinoTrim.Tests
{
	public class StartTests
	{
		[Fact]
		public void LoadWithoutLicenceFailsWithItsMessage()
		{
			HeadlessPlatform.EnsureInitialized();
			Rhino.RhinoDoc.Create(null);
			var plugIn = new RhinoTrimPlugIn.RhinoTrimPlugIn();
			Assert.Equal(LoadReturnCode.ErrorNoDialog, PlugIn.LoadPlugIn(plugIn, out string message));
			Assert.Contains("licence", message);
			PlugIn.ShutdownPlugIn(plugIn);
		}

		[Fact]
		public void PanelOpensOnTheDocumentBehindTheLicence()
		{
			var document = TestHost.Start();
			var panel = TestHost.OpenPanel();
			Assert.NotNull(panel);
			Assert.Same(document, RhinoTrimDocument.Instance);
		}
	}
}
