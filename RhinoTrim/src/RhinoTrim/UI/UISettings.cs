/*
 * Holds a viewport id, a layout id, a schema version and a WindowLocation for each of several
 * windows, and saves and restores them through .NET custom serialization. The parameterless
 * constructor gives empty ids, version 27 and a CenterOfMainWindow location for every window. The
 * SerializationInfo constructor instead takes every value from the stored data, using the keys
 * GetObjectData writes. The two paths share no code, so a new field needs a default in the first
 * constructor, a read in the second and a write in GetObjectData.
 */
using RhinoTrim.Models;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RhinoTrim.UI
{
    [Serializable]
    class UISettings : ISerializable
    {
        internal UISettings()
        {
            ViewportId = Guid.Empty;
            LayoutId = Guid.Empty;
            // 27 is only stamped on new objects. A restored object keeps the version it was saved
            // with, because the deserialization constructor reads the version rather than setting
            // 27.
            SchemaVersion = 27;
            // Each window field gets the result of its own CenterOfMainWindow call.
            MainWindowLocation = WindowLocation.CenterOfMainWindow();
            ToolbarLocation = WindowLocation.CenterOfMainWindow();
            PropertiesLocation = WindowLocation.CenterOfMainWindow();
            LayersLocation = WindowLocation.CenterOfMainWindow();
            ConsoleLocation = WindowLocation.CenterOfMainWindow();
            ViewerLocation = WindowLocation.CenterOfMainWindow();
            ToolsLocation = WindowLocation.CenterOfMainWindow();
            HistoryLocation = WindowLocation.CenterOfMainWindow();
            SettingsLocation = WindowLocation.CenterOfMainWindow();
            HelpLocation = WindowLocation.CenterOfMainWindow();
        }

        /// <summary>
        /// The formatter calls this on deserialization. The parameterless constructor does not run
        /// here and the fields have no initializers, so every value comes only from
        /// GetValueOrDefault.
        /// </summary>
        internal UISettings(SerializationInfo info, StreamingContext ctx)
        {
            ViewportId = DocumentResourceFiles.GetValueOrDefault<Guid>(info, StringTable.gyy(58764));
            LayoutId = DocumentResourceFiles.GetValueOrDefault<Guid>(info, StringTable.gyy(58777));
            SchemaVersion = DocumentResourceFiles.GetValueOrDefault<int>(info, StringTable.gyy(58789));
            MainWindowLocation = DocumentResourceFiles.GetValueOrDefault<WindowLocation>(info, StringTable.gyy(59981));
            ToolbarLocation = DocumentResourceFiles.GetValueOrDefault<WindowLocation>(info, StringTable.gyy(59998));
            PropertiesLocation = DocumentResourceFiles.GetValueOrDefault<WindowLocation>(info, StringTable.gyy(60004));
            LayersLocation = DocumentResourceFiles.GetValueOrDefault<WindowLocation>(info, StringTable.gyy(60023));
            ConsoleLocation = DocumentResourceFiles.GetValueOrDefault<WindowLocation>(info, StringTable.gyy(59907));
            ViewerLocation = DocumentResourceFiles.GetValueOrDefault<WindowLocation>(info, StringTable.gyy(59940));
            ToolsLocation = DocumentResourceFiles.GetValueOrDefault<WindowLocation>(info, StringTable.gyy(59953));
            HistoryLocation = DocumentResourceFiles.GetValueOrDefault<WindowLocation>(info, StringTable.gyy(60123));
            SettingsLocation = DocumentResourceFiles.GetValueOrDefault<WindowLocation>(info, StringTable.gyy(60129));
            HelpLocation = DocumentResourceFiles.GetValueOrDefault<WindowLocation>(info, StringTable.gyy(60042));
        }

        internal Guid ViewportId;
        internal Guid LayoutId;
        internal int SchemaVersion;
        internal WindowLocation MainWindowLocation;
        internal WindowLocation ToolbarLocation;
        internal WindowLocation PropertiesLocation;
        internal WindowLocation LayersLocation;
        internal WindowLocation ConsoleLocation;
        internal WindowLocation ViewerLocation;
        internal WindowLocation ToolsLocation;
        internal WindowLocation HistoryLocation;
        internal WindowLocation SettingsLocation;
        internal WindowLocation HelpLocation;

        /// <summary>
        /// Writes the same keys, with the same types, that the deserialization constructor reads.
        /// Each key string must be distinct because AddValue rejects a name that is added twice.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(StringTable.gyy(58764), ViewportId);
            info.AddValue(StringTable.gyy(58777), LayoutId);
            info.AddValue(StringTable.gyy(58789), SchemaVersion);
            info.AddValue(StringTable.gyy(59981), MainWindowLocation);
            info.AddValue(StringTable.gyy(59998), ToolbarLocation);
            info.AddValue(StringTable.gyy(60004), PropertiesLocation);
            info.AddValue(StringTable.gyy(60023), LayersLocation);
            info.AddValue(StringTable.gyy(59907), ConsoleLocation);
            info.AddValue(StringTable.gyy(59940), ViewerLocation);
            info.AddValue(StringTable.gyy(59953), ToolsLocation);
            info.AddValue(StringTable.gyy(60123), HistoryLocation);
            info.AddValue(StringTable.gyy(60129), SettingsLocation);
            info.AddValue(StringTable.gyy(60042), HelpLocation);
        }
    }
}
