using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.UI;
using Rhino.UI.Headless;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;

namespace RhinoTrim.Tests
{
	/// <summary>
	/// Does Rhino's part for the tests and starts RhinoTrim behind its licence check: the licence is
	/// built here, then each start does what RhinoTrim.OnLoad does once a licence is loaded.
	/// </summary>
	internal static class TestHost
	{
		internal static RhinoTrimPlugIn.RhinoTrimPlugIn PlugIn { get; private set; }
		internal static RhinoDoc Doc { get; private set; }

		internal static LicenseManager.LicenseInfo License(int level = 300, int type = 1) =>
			new LicenseManager.LicenseInfo(JObject.FromObject(new
			{
				License_Key = "TEST-KEY",
				License_Type = type,
				Expires = DateTime.Now.AddDays(30).ToString("O"),
				Organization_Name = "Test shop",
				OS = RhinoApp.Version.Major,
				License_Level = level,
				Plan = true,
			}));

		/// <summary>
		/// Sets up the headless platform, whose synchronization context takes the test runner's place on
		/// the UI thread; answers and command-line words an earlier test left unused don't reach the next one.
		/// </summary>
		internal static void Reset()
		{
			System.Threading.SynchronizationContext.SetSynchronizationContext(null);
			HeadlessPlatform.EnsureInitialized();
			while (HeadlessPlatform.ModalAnswers.TryDequeue(out _)) { }
			while (HeadlessPlatform.DialogAnswers.TryDequeue(out _)) { }
			var words = (System.Collections.ICollection)typeof(RhinoDoc).Assembly.GetType("Rhino.CommandLine")
				.GetField("words", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			words.GetType().GetMethod("Clear").Invoke(words, null);
		}

		/// <summary>A new document with RhinoTrim loaded behind the licence check.</summary>
		internal static RhinoTrimDocument Start(LicenseManager.LicenseInfo license = null)
		{
			Reset();
			Doc = RhinoDoc.Create(null);
			if (PlugIn == null)
			{
				PlugIn = new RhinoTrimPlugIn.RhinoTrimPlugIn();
				// Rhino calls a loaded plug-in's WriteDocument and ReadDocument when saving and opening.
				var loaded = (System.Collections.IList)typeof(Rhino.PlugIns.PlugIn)
					.GetField("loadedPlugIns", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				loaded.Add(PlugIn);
			}
			SetStatic(typeof(global::RhinoTrim.RhinoTrim), "PlugIn", PlugIn);
			SetStatic(typeof(global::RhinoTrim.RhinoTrim), "CustomToolpaths",
				DocumentResourceFiles.ReadFile<Toolpath[]>(global::RhinoTrim.RhinoTrim.CustomToolpathsFile, false)?.ToList() ?? new List<Toolpath>());
			var document = new RhinoTrimDocument(license ?? License());
			Panels.RegisterPanel(PlugIn, typeof(RhinoTrimPanel), "RhinoTrim", global::RhinoTrim.Properties.Resources.rhinotrim_black_on_white, PanelType.PerDoc);
			Panels.RegisterPanel(PlugIn, typeof(SimulatePanel), "Simulate", global::RhinoTrim.Properties.Resources.rhinotrim_black_on_white, PanelType.PerDoc);
			return document;
		}

		/// <summary>Opens the RhinoTrim panel of the active document, as the RhinoTrimPanel command does.</summary>
		internal static RhinoTrimPanel OpenPanel()
		{
			Panels.OpenPanel(RhinoTrimDocument.Instance.RhinoTrimPanelDockId, RhinoTrimPanel.PanelId, true);
			return Panels.GetPanel<RhinoTrimPanel>(Doc);
		}

		/// <summary>Answers the next modal dialog: the action runs inside its ShowModal.</summary>
		internal static void AnswerNextDialog<T>(Action<T> answer) where T : Eto.Forms.Window =>
			HeadlessPlatform.ModalAnswers.Enqueue(window => answer((T)window));

		/// <summary>A field of the object or of one of its base classes, public or not.</summary>
		internal static T Field<T>(object owner, string name)
		{
			for (var type = owner.GetType(); type != null; type = type.BaseType)
			{
				var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (field != null)
					return (T)field.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		/// <summary>A click on a control that acts on mouse up, as icon buttons and row labels do.</summary>
		internal static void MouseUp(Eto.Forms.Control control) =>
			typeof(Eto.Forms.Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(control, new object[] { new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, Eto.Drawing.PointF.Empty) });

		internal static void SetStatic(Type type, string property, object value) =>
			type.GetProperty(property, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
	}
}
