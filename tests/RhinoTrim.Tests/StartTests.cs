/*
 * Covers plug-in start-up: a load with no licence is refused with a message, a licensed start
 * makes its document the current instance, a stored key is read back as the last used key, and
 * toolpath kinds are gated by licence level and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.PlugIns;
using Rhino.UI.Headless;
using RhinoTrim.Models;
using Xunit;

namespace RhinoTrim.Tests
{
	public class StartTests
	{
		[Fact]
		public void LoadWithoutLicenceFailsWithItsMessage()
		{
			// Only Reset runs here, so no licence is built before the load.
			TestHost.Reset();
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
	
		[Fact]
		public void KeyStoredByTheLicenceCheckIsTheLastUsedKey()
		{
			TestHost.Start();
			// TryLoadLicense keeps a key the server accepted under this name.
			var stored = PasswordEncryption.Encrypt("KEY-1", "ENCRYPTION_KEY_PLACEHOLDER");
			TestHost.PlugIn.Settings.SetString("SupportPlanKey", stored);
			Assert.Equal(stored, global::RhinoTrim.RhinoTrim.LastUsedLicenseKey);
		}

		[Fact]
		public void GatingAllowsTwoAxisAlwaysAndOtherKindsByLevel()
		{
			// CheckCompatibility is private, so it is found by reflection and invoked on the
			// toolpath grid for each kind.
			var check = typeof(ToolpathGrid).GetMethod("CheckCompatibility", BindingFlags.NonPublic | BindingFlags.Instance);
			var kinds = Enum.GetValues(typeof(ToolpathType)).Cast<ToolpathType>().ToArray();
			ToolpathType[] Allowed(int level, int type)
			{
				// Each call restarts the host with a licence of this level and type, and a
				// TwoAxisProfileToolpath is used for every kind with only its Type changed.
				TestHost.Start(TestHost.License(level, type));
				return kinds.Where(k => (bool)check.Invoke(RhinoTrimDocument.Toolpaths, new object[] { new TwoAxisProfileToolpath { Type = k } })).ToArray();
			}
			var twoAxis = new[] { ToolpathType.TwoAxisProfile, ToolpathType.TwoAxisDrilling };
			var threeAxis = twoAxis.Concat(new[] { ToolpathType.ThreeAxisProfile, ToolpathType.DiscProfile, ToolpathType.ThreeAxisDrilling });

			// Enum.GetValues returns kinds in value order, so the expected arrays are sorted to
			// match the filtered result.
			Assert.Equal(twoAxis.OrderBy(k => k).ToArray(), Allowed(100, 1));
			Assert.Equal(threeAxis.OrderBy(k => k).ToArray(), Allowed(200, 1));
			Assert.Equal(kinds, Allowed(300, 1));
			// With type 0, every kind is allowed even at level 100.
			Assert.Equal(kinds, Allowed(100, 0));
		}
	}
}
