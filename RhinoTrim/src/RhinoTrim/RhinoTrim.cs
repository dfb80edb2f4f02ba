/*
 * Connects the RhinoTrim plugin to Rhino's plugin lifecycle, its 3DM file archive and its
 * persistent settings. OnLoad must run first: it stores the PlugIn that every settings property
 * depends on, checks the licence, loads the custom toolpath list and registers the per-document
 * panels. WriteDocument and ReadDocument are a matched pair. Each section of document state is
 * serialized under a string key into one dictionary, and that dictionary is written as a single
 * byte array. Reading applies the sections back key by key and collects failures instead of
 * stopping. Programs and toolpaths whose moves cannot be restored are kept in two shared lists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Rhino;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.FileIO;
using Eto.Forms;

using RhinoTrim.Models;
using RhinoTrim.UI;
using RhinoTrim.UI.Panels;
using Tool = RhinoTrim.Models.Tool;

namespace RhinoTrim
{
  /// <summary>
  ///  This is the primary plugin class for RhinoTrim
  ///  It is a static class to ensure that this
  ///  only exists once per-session.
  /// </summary>
  public static class RhinoTrim
  {
    /// <summary>
    /// Null until OnLoad runs, so Settings, SettingsDirectory and every property built on them need
    /// a loaded plugin.
    /// </summary>
    internal static PlugIn PlugIn { get; private set; } = null;

    internal static PersistentSettings Settings => PlugIn.Settings;
    internal static string SettingsDirectory => PlugIn.SettingsDirectory;

    internal static string CustomToolpathsFile => Path.Combine(SettingsDirectory, "CustomToolpaths.json");

    /// <summary>
    /// Null before OnLoad. After it, this is never null because a missing or unreadable file yields
    /// an empty list.
    /// </summary>
    internal static List<Toolpath> CustomToolpaths { get; private set; } = null;

    #region PlugIn Load/Shutdown

    /// <summary>
    /// How the plugin is initialized when it is loaded
    /// </summary>
    public static bool OnLoad(PlugIn plugIn, ref string errorMessage)
    {
      PlugIn = plugIn;

      // This keeps the persistent settings for the plugin updated as the user changes them
      PlugIn.SettingsSaved += (_,e) =>
      {
        // Only saves reported as coming from another Rhino instance trigger a save here. Saves
        // made by this instance do not call SaveSettings again.
        if (!e.SavedByThisRhino)
          plugIn.SaveSettings();
      };

      // A failed licence check returns false with a message before any files are read, document
      // state is created or panels are registered.
      if (!LicenseManager.TryLoadLicense(PlugIn, out LicenseManager.LicenseInfo license))
      {
        errorMessage = "RhinoTrim was not loaded: no valid licence was found.";
        return false;
      }

      // A null result from ReadFile, such as when no file exists yet, becomes an empty list, so
      // later Add and Remove calls can rely on a list.
      CustomToolpaths = DocumentResourceFiles.ReadFile<Toolpath[]>(CustomToolpathsFile, false)?.ToList() ?? new List<Toolpath>();

      // The new object is not kept in a local variable. Everything else in this class reaches
      // document state through RhinoTrimDocument.Instance and its static collections.
      new RhinoTrimDocument(license);

      // Both panels are registered per document, so each open document gets its own panel
      // instance.
      Rhino.UI.Panels.RegisterPanel(PlugIn, typeof(RhinoTrimPanel), "RhinoTrim", Properties.Resources.rhinotrim_black_on_white, Rhino.UI.PanelType.PerDoc);
      Rhino.UI.Panels.RegisterPanel(PlugIn, typeof(SimulatePanel), "Simulate", Properties.Resources.rhinotrim_black_on_white, Rhino.UI.PanelType.PerDoc);

      RhinoDoc.NewDocument += (s, e) => RhinoTrimDocument.Instance?.ClearSelection();

      return true;
    }

    public static void OnShutdown(PlugIn plugIn)
    {
      // The licence is released here whatever ReleaseLicenseOnShutdown holds.
      DocumentResourceFiles.DeleteFolder();
      LicenseManager.ReleaseLicense(plugIn);
    }

    #endregion
    
    #region File Read/Write

    /// <summary>
    /// Builds a binary data object of all of the RhinoTrimDocument information
    /// </summary>
    public static void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
    {
      // Each entry maps a section name to its own serialized bytes. ReadDocument's switch must use
      // the same key strings, or a section is silently skipped on load. Dictionary.Add throws on a
      // repeated key, so each name may appear only once.
      var data = new Dictionary<string, byte[]>();

      data.Add("rhinoVersion", Encoding.UTF8.GetBytes(RhinoApp.Version.ToString()));
      // This format version is written but ReadDocument currently ignores it.
      data.Add("version", Encoding.UTF8.GetBytes("1.0"));

      // StaticProperties
      foreach (var item in new Dictionary<string, byte[]> {
        { "UISettings", DocumentResourceFiles.Serialize(RhinoTrimDocument.Instance.UISettings) },
        { "DisplaySettings", DocumentResourceFiles.Serialize(RhinoTrimDocument.Instance.DisplaySettings) },
        { "ToolpathSettings", DocumentResourceFiles.Serialize(RhinoTrimDocument.Instance.ToolpathSettings) },
        { "Programs", DocumentResourceFiles.Serialize(RhinoTrimDocument.Programs.GetPrograms()) },
        { "Toolpaths", DocumentResourceFiles.Serialize<object[]>(RhinoTrimDocument.Toolpaths.GetToolpathObjects()) },
        { "Tools", DocumentResourceFiles.Serialize(RhinoTrimDocument.Tools.GetTools()) },
        { "RFrames", DocumentResourceFiles.Serialize(RhinoTrimDocument.RFrames.GetFrames()) },
        { "Machines", DocumentResourceFiles.Serialize(RhinoTrimDocument.Machines.GetMachines()) },
      })
        data.Add(item.Key, item.Value);

      // Activeproperties
      data.Add("ActiveProperties", DocumentResourceFiles.Serialize(new Dictionary<string, bool>{
        { "Programs", RhinoTrimDocument.Programs.Expanded },
        { "Toolpaths", RhinoTrimDocument.Toolpaths.Expanded },
        { "Tools", RhinoTrimDocument.Tools.Expanded },
        { "RFrames", RhinoTrimDocument.RFrames.Expanded },
        { "Machines", RhinoTrimDocument.Machines.Expanded },
      }));

      // Write the final file to RhinoDoc
      archive.WriteByteArray(DocumentResourceFiles.Serialize(data));
    }

    /// <summary>
    /// Reads a binary data object of all of the RhinoTrimDocument information
    /// </summary>
    public static void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
    {
      // Selection is cleared only when opening or creating a document, not when importing. Any
      // exception from clearing is ignored so loading can go on.
      if (options.OpenMode || options.NewMode)
        try
        {
          RhinoTrimDocument.Instance?.ClearSelection();
        }
        catch (Exception) { }

      Dictionary<string, byte[]> data;
      try
      {
        // The outer archive holds one byte array. If it cannot be turned back into the section
        // dictionary, nothing at all is applied and the user sees a single dialog.
        data = DocumentResourceFiles.Deserialize<Dictionary<string, byte[]>>(archive.ReadByteArray());
      }
      catch (Exception)
      {
        new MessageDialog("Failed to read RhinoTrim data (3DM file may be corrupted or from future version)").ShowModal();
        return;
      }

      var errors = new StringBuilder();
      errors.AppendLine("Failed to load:");
      bool anyErrors = false;

      // Each section is applied in its own try block, so one bad section does not stop the others
      // from loading. Keys that match no case are ignored without an error.
      foreach (var item in data)
      {
        string key = item.Key;
        byte[] value = item.Value;
        try
        {
          switch (key)
          {
            case "rhinoVersion":
              break;

            case "version":
              break;

            case "UISettings":
              // In import mode the three settings objects and the expanded states are left as they
              // are. Programs, toolpaths, tools, frames and machines are still merged into the
              // current document.
              if (!options.ImportMode)
                RhinoTrimDocument.Instance.UISettings = DocumentResourceFiles.Deserialize<UISettings>(value);
              break;

            case "DisplaySettings":
              if (!options.ImportMode)
                RhinoTrimDocument.Instance.DisplaySettings = DocumentResourceFiles.Deserialize<DisplaySettings>(value);
              break;

            case "ToolpathSettings":
              if (!options.ImportMode)
                RhinoTrimDocument.Instance.ToolpathSettings = DocumentResourceFiles.Deserialize<ToolpathSettings>(value);
              break;

            case "Programs":
              var programs = RhinoTrimDocument.Programs.AddPrograms(DocumentResourceFiles.Deserialize<Program[]>(value));
              // The break inside the catch leaves this foreach, not the switch. After the first
              // failure the whole batch returned by AddPrograms is added to failedPrograms, not
              // just the program that failed.
              foreach (var p in programs)
                try { p.RestoreToolpathMoves(); }
                catch (Exception) { failedPrograms.AddRange(programs); break; }
              break;

            case "Toolpaths":
              var toolpaths = RhinoTrimDocument.Toolpaths.GetOrAddToolpaths(DocumentResourceFiles.Deserialize<object[]>(value));
              // Works the same way as the Programs case: the first failing toolpath adds the whole
              // batch to failedToolpaths and stops processing the rest.
              foreach (var tp in toolpaths)
                try { tp.ApplyPendingMoves(); }
                catch (Exception) { failedToolpaths.AddRange(toolpaths); break; }
              break;

            case "Tools":
              RhinoTrimDocument.Tools.SetTools(DocumentResourceFiles.Deserialize<Tool[]>(value));
              break;

            case "RFrames":
              RhinoTrimDocument.RFrames.ImportFrames(DocumentResourceFiles.Deserialize<RFrame[]>(value));
              break;

            case "Machines":
              RhinoTrimDocument.Machines.SetMachines(DocumentResourceFiles.Deserialize<Machine[]>(value));
              break;

            case "ActiveProperties":
              if (!options.ImportMode)
              {
                var activeProperties = DocumentResourceFiles.Deserialize<Dictionary<string, bool>>(value);
                // The ?? only applies when the dictionary itself is null. A missing key makes the
                // indexer throw, and the catch below then reports ActiveProperties as failed.
                RhinoTrimDocument.Programs.Expanded = activeProperties?["Programs"] ?? RhinoTrimDocument.Programs.Expanded;
                RhinoTrimDocument.Toolpaths.Expanded = activeProperties?["Toolpaths"] ?? RhinoTrimDocument.Toolpaths.Expanded;
                RhinoTrimDocument.Tools.Expanded = activeProperties?["Tools"] ?? RhinoTrimDocument.Tools.Expanded;
                RhinoTrimDocument.RFrames.Expanded = activeProperties?["RFrames"] ?? RhinoTrimDocument.RFrames.Expanded;
                RhinoTrimDocument.Machines.Expanded = activeProperties?["Machines"] ?? RhinoTrimDocument.Machines.Expanded;
                RhinoTrimPanel.Instance?.RefreshData();
              }
              break;
          }
        }
        catch (Exception e)
        {
          // The section key is added to the dialog text, and the full exception goes to the Rhino
          // command line.
          anyErrors = true;
          errors.AppendLine("\t" + key);
          RhinoApp.WriteLine(e.ToString());
        }
      }

      if (anyErrors)
        new MessageDialog(errors.ToString()).ShowModal();
    }
    
    #endregion

    #region Persistent Settings

    /// <summary>
    /// Where is the default directory for all tools to be saved
    /// </summary>
    internal static string DefaultToolLocation
    {
      // Uses the stored path if there is one. Otherwise it falls back to the folder of the active
      // document, or null when there is no active document or it has not been saved. For example,
      // a document saved as part.3dm inside a folder named jobs gives that folder's full path.
      get => Settings.TryGetString("toolsLocation", out string p) ? p : RhinoDoc.ActiveDoc?.Path is null ? null : Path.GetDirectoryName(RhinoDoc.ActiveDoc.Path);
      // Every setter below saves plugin settings right away, so each assignment is written to
      // disk.
      set { Settings.SetString("toolsLocation", value); PlugIn.SaveSettings(); }
    }

    /// <summary>
    /// Where is the default directory for all RFrame (stock) 
    /// </summary>
    internal static string DefaultRFrameLocation
    {
      get => Settings.TryGetString("stockLocation", out string p) ? p : RhinoDoc.ActiveDoc?.Path is null ? null : Path.GetDirectoryName(RhinoDoc.ActiveDoc.Path);
      set { Settings.SetString("stockLocation", value); PlugIn.SaveSettings(); }
    }

    /// <summary>
    /// Where is the default directory for all machines to be saved
    /// </summary>
    internal static string DefaultMachineLocation
    {
      get => Settings.TryGetString("machinesLocation", out string p) ? p : RhinoDoc.ActiveDoc?.Path is null ? null : Path.GetDirectoryName(RhinoDoc.ActiveDoc.Path);
      set { Settings.SetString("machinesLocation", value); PlugIn.SaveSettings(); }
    }

    /// <summary>
    /// Where is the default directory for all toolpaths to be saved
    /// </summary>
    internal static string DefaultToolpathLocation
    {
      get => Settings.TryGetString("toolpathLocation", out string p) ? p : RhinoDoc.ActiveDoc?.Path is null ? null : Path.GetDirectoryName(RhinoDoc.ActiveDoc.Path);
      set { Settings.SetString("toolpathLocation", value); PlugIn.SaveSettings(); }
    }

    /// <summary>
    /// Where is the default directory for all GCode Programs to be saved
    /// </summary>
    internal static string DefaultProgramLocation
    {
      get => Settings.TryGetString("programLocation", out string p) ? p : RhinoDoc.ActiveDoc?.Path is null ? null : Path.GetDirectoryName(RhinoDoc.ActiveDoc.Path);
      set { Settings.SetString("programLocation", value); PlugIn.SaveSettings(); }
    }

    /// <summary>
    /// What extension should postprocessed GCode be saved with
    /// </summary>
    internal static string DefaultProgramExtension
    {
      // Unlike the location properties, this has no document fallback and returns an empty string
      // when unset.
      get => Settings.TryGetString("programExtension", out string s) ? s : "";
      set { Settings.SetString("programExtension", value); PlugIn.SaveSettings(); }
    }

    /// <summary>
    /// Where is the default directory that will be used for locating custom post processors
    /// </summary>
    internal static string DefaultPostProcessorLocation
    {
      get => Settings.TryGetString("postprocessorDirectory", out string p) ? p : RhinoDoc.ActiveDoc?.Path is null ? null : Path.GetDirectoryName(RhinoDoc.ActiveDoc.Path);
      set { Settings.SetString("postprocessorDirectory", value); PlugIn.SaveSettings(); }
    }

    internal static bool OpenProgramAfterPosting
    {
      // The default is true when nothing has been stored yet. The next two flags use the same
      // default.
      get => Settings.TryGetBool("openProgramAfterPosting", out bool val) ? val : true;
      set { Settings.SetBool("openProgramAfterPosting", value); PlugIn.SaveSettings(); }
    }

    internal static bool AskToLoadPlugIn
    {
      get => Settings.TryGetBool("askToLoadPlugin", out bool val) ? val : true;
      set { Settings.SetBool("askToLoadPlugin", value); PlugIn.SaveSettings(); }
    }

    internal static bool ReleaseLicenseOnShutdown
    {
      get => Settings.TryGetBool("releaseLicenseOnShutdown", out bool val) ? val : true;
      set { Settings.SetBool("releaseLicenseOnShutdown", value); PlugIn.SaveSettings(); }
    }

    internal static string LastUsedLicenseKey
    {
      // Stored under the key SupportPlanKey. Returns null when no key has been saved.
      get => Settings.TryGetString("SupportPlanKey", out string key) ? key : null;
      set { Settings.SetString("SupportPlanKey", value); PlugIn.SaveSettings(); }
    }
    #endregion

    #region Custom Toolpath Hide/Show

    internal static void AddCustomToolpath(Toolpath toolpath)
    {
      // The whole list is rewritten to CustomToolpathsFile on every change. This method and
      // RemoveCustomToolpath both need OnLoad to have created the list first.
      CustomToolpaths.Add(toolpath);
      DocumentResourceFiles.WriteFile(CustomToolpathsFile, CustomToolpaths.ToArray(), false);
    }

    internal static void RemoveCustomToolpath(Toolpath toolpath)
    {
      // The file is rewritten only when the toolpath was actually in the list.
      if (CustomToolpaths.Remove(toolpath))
        DocumentResourceFiles.WriteFile(CustomToolpathsFile, CustomToolpaths.ToArray(), false);
    }

    #endregion

    /// <summary>
    /// These lists are filled by ReadDocument and nothing in this class clears them, so entries
    /// build up across reads in the same session.
    /// </summary>
    internal static List<Toolpath> failedToolpaths = new List<Toolpath>();
    internal static List<Program> failedPrograms = new List<Program>();
  }
}
