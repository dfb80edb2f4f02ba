// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: the document with
// its object, layer and view tables, tolerances and units, saved and opened through the loaded
// plug-ins' WriteDocument/ReadDocument.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.PlugIns;

namespace Rhino
{
    public sealed class RhinoDoc
    {
        const string FileHeader = "RhinoCommon stand-in 3dm";
        static uint lastSerialNumber;
        static readonly List<RhinoDoc> openDocuments = new List<RhinoDoc>();

        RhinoDoc()
        {
            RuntimeSerialNumber = ++lastSerialNumber;
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            Views = new ViewTable(this);
            openDocuments.Add(this);
        }

        public static RhinoDoc ActiveDoc { get; private set; }

        public static event EventHandler<DocumentEventArgs> NewDocument;

        public uint RuntimeSerialNumber { get; }
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public ViewTable Views { get; }

        /// <summary>The file the document was opened from; null while it has none.</summary>
        public string Path { get; private set; }

        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180.0;
        public double ModelAngleToleranceDegrees
        {
            get { return ModelAngleToleranceRadians * 180.0 / Math.PI; }
            set { ModelAngleToleranceRadians = value * Math.PI / 180.0; }
        }
        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;

        /// <summary>Creates a new document, makes it the active one and raises NewDocument.</summary>
        public static RhinoDoc Create(string modelTemplateFileName)
        {
            var doc = new RhinoDoc();
            ActiveDoc = doc;
            NewDocument?.Invoke(null, new DocumentEventArgs(doc));
            return doc;
        }

        /// <summary>
        /// Opens a file written by Write3dmFile as a new active document; each loaded plug-in whose
        /// data the file holds reads it in ReadDocument (OpenMode).
        /// </summary>
        public static RhinoDoc Open(string filePath, out bool wasAlreadyOpen)
        {
            var fullPath = System.IO.Path.GetFullPath(filePath);
            var open = openDocuments.FirstOrDefault(d => d.Path != null && string.Equals(d.Path, fullPath, StringComparison.Ordinal));
            wasAlreadyOpen = open != null;
            if (open != null)
            {
                ActiveDoc = open;
                return open;
            }
            var sections = ReadSections(fullPath);
            if (sections == null)
                return null;
            var doc = new RhinoDoc { Path = fullPath };
            ActiveDoc = doc;
            doc.ReadPlugInData(sections, new FileReadOptions { OpenMode = true });
            return doc;
        }

        /// <summary>Reads a file's plug-in data into this document (ImportMode).</summary>
        public bool Import(string filePath)
        {
            var sections = ReadSections(System.IO.Path.GetFullPath(filePath));
            if (sections == null)
                return false;
            ReadPlugInData(sections, new FileReadOptions { ImportMode = true });
            return true;
        }

        /// <summary>
        /// Writes the document's plug-in data: each loaded plug-in that wants to be called writes
        /// into its own section of the file.
        /// </summary>
        public bool Write3dmFile(string path, FileWriteOptions options)
        {
            var sections = new List<KeyValuePair<string, byte[]>>();
            foreach (var plugIn in PlugIn.LoadedPlugIns)
            {
                if (!PlugIn.CallShouldWriteDocument(plugIn, options))
                    continue;
                using (var stream = new MemoryStream())
                {
                    PlugIn.CallWriteDocument(plugIn, this, new BinaryArchiveWriter(stream), options);
                    sections.Add(new KeyValuePair<string, byte[]>(PlugIn.Key(plugIn), stream.ToArray()));
                }
            }
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(FileHeader);
                writer.Write(sections.Count);
                foreach (var section in sections)
                {
                    writer.Write(section.Key);
                    writer.Write(section.Value.Length);
                    writer.Write(section.Value);
                }
            }
            return true;
        }

        static Dictionary<string, byte[]> ReadSections(string path)
        {
            if (!File.Exists(path))
                return null;
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (reader.ReadString() != FileHeader)
                    return null;
                var sections = new Dictionary<string, byte[]>();
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var key = reader.ReadString();
                    sections[key] = reader.ReadBytes(reader.ReadInt32());
                }
                return sections;
            }
        }

        void ReadPlugInData(Dictionary<string, byte[]> sections, FileReadOptions options)
        {
            foreach (var plugIn in PlugIn.LoadedPlugIns)
            {
                if (!sections.TryGetValue(PlugIn.Key(plugIn), out byte[] data))
                    continue;
                using (var stream = new MemoryStream(data))
                    PlugIn.CallReadDocument(plugIn, this, new BinaryArchiveReader(stream), options);
            }
        }
    }

    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(RhinoDoc document)
        {
            Document = document;
        }

        public RhinoDoc Document { get; }
    }
}
