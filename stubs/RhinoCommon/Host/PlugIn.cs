// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: the plug-in base
// class, and the host-side calls with which the stand-in loads and shuts down a plug-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.UI;

namespace Rhino.PlugIns
{
    public enum LoadReturnCode
    {
        Success = 0,
        ErrorNoDialog = 2,
    }

    public enum PlugInLoadTime
    {
        AtStartup = 1,
        WhenNeeded = 2,
    }

    public abstract class PlugIn
    {
        static readonly List<PlugIn> loadedPlugIns = new List<PlugIn>();
        PersistentSettings settings;

        protected PlugIn()
        {
        }

        internal static IEnumerable<PlugIn> LoadedPlugIns => loadedPlugIns.ToArray();

        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

        /// <summary>The plug-in's settings, kept in memory.</summary>
        public PersistentSettings Settings => settings ?? (settings = new PersistentSettings());

        /// <summary>A folder for the plug-in's files under the user's application data; created when asked for.</summary>
        public string SettingsDirectory
        {
            get
            {
                var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "RhinoCommonStandIn", "Plug-ins", GetType().Assembly.GetName().Name, "settings");
                Directory.CreateDirectory(directory);
                return directory;
            }
        }

        public event EventHandler<PersistentSettingsSavedEventArgs> SettingsSaved;

        /// <summary>Saves the settings (they stay in memory) and raises SettingsSaved as this Rhino's save.</summary>
        public void SaveSettings()
        {
            SettingsSaved?.Invoke(this, new PersistentSettingsSavedEventArgs(true));
        }

        protected virtual LoadReturnCode OnLoad(ref string errorMessage)
        {
            return LoadReturnCode.Success;
        }

        protected virtual void OnShutdown()
        {
        }

        protected virtual bool ShouldCallWriteDocument(FileWriteOptions options)
        {
            return false;
        }

        protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
        }

        protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
        }

        protected virtual void OptionsDialogPages(List<OptionsDialogPage> pages)
        {
        }

        protected virtual void DocumentPropertiesDialogPages(RhinoDoc doc, List<OptionsDialogPage> pages)
        {
        }

        // ---- Host side (stand-in only): what Rhino does with a plug-in ----

        /// <summary>
        /// Loads the plug-in as Rhino does: calls OnLoad and, when it succeeds, creates (and so
        /// registers) every Command class in the plug-in's assembly and in the non-system
        /// assemblies it references.
        /// </summary>
        public static LoadReturnCode LoadPlugIn(PlugIn plugIn, out string errorMessage)
        {
            var message = string.Empty;
            var result = plugIn.OnLoad(ref message);
            errorMessage = message;
            if (result != LoadReturnCode.Success)
                return result;
            if (!loadedPlugIns.Contains(plugIn))
                loadedPlugIns.Add(plugIn);
            foreach (var assembly in CommandAssemblies(plugIn.GetType().Assembly))
                foreach (var type in LoadableTypes(assembly))
                    if (type.IsSubclassOf(typeof(Command)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null
                        && Command.Find(type) == null)
                        Activator.CreateInstance(type);
            return result;
        }

        /// <summary>
        /// Shuts the plug-in down as Rhino does when it closes: calls OnShutdown if the plug-in
        /// loaded (Rhino never shuts down a plug-in whose OnLoad failed).
        /// </summary>
        public static void ShutdownPlugIn(PlugIn plugIn)
        {
            if (loadedPlugIns.Remove(plugIn))
                plugIn.OnShutdown();
        }

        /// <summary>The pages the plug-in adds to Rhino's Options dialog.</summary>
        public static List<OptionsDialogPage> GetOptionsPages(PlugIn plugIn)
        {
            var pages = new List<OptionsDialogPage>();
            plugIn.OptionsDialogPages(pages);
            return pages;
        }

        /// <summary>The pages the plug-in adds to the document's Properties dialog.</summary>
        public static List<OptionsDialogPage> GetDocumentPropertiesPages(PlugIn plugIn, RhinoDoc doc)
        {
            var pages = new List<OptionsDialogPage>();
            plugIn.DocumentPropertiesDialogPages(doc, pages);
            return pages;
        }

        internal static string Key(PlugIn plugIn) => plugIn.GetType().FullName;

        internal static bool CallShouldWriteDocument(PlugIn plugIn, FileWriteOptions options) => plugIn.ShouldCallWriteDocument(options);

        internal static void CallWriteDocument(PlugIn plugIn, RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
            plugIn.WriteDocument(doc, archive, options);
        }

        internal static void CallReadDocument(PlugIn plugIn, RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
            plugIn.ReadDocument(doc, archive, options);
        }

        static IEnumerable<Assembly> CommandAssemblies(Assembly plugInAssembly)
        {
            yield return plugInAssembly;
            foreach (var name in plugInAssembly.GetReferencedAssemblies())
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(name);
                }
                catch (Exception)
                {
                    continue;
                }
                if (assembly.GlobalAssemblyCache || assembly == typeof(PlugIn).Assembly)
                    continue;
                yield return assembly;
            }
        }

        static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
