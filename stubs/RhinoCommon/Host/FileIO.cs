// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: the archives a
// plug-in writes its document data to and reads it from, over a byte stream.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rhino.FileIO
{
    public class BinaryArchiveWriter
    {
        readonly BinaryWriter writer;

        internal BinaryArchiveWriter(Stream stream)
        {
            writer = new BinaryWriter(stream);
        }

        /// <summary>Writes the byte count, then the bytes.</summary>
        public void WriteByteArray(IEnumerable<byte> value)
        {
            var bytes = value.ToArray();
            writer.Write(bytes.Length);
            writer.Write(bytes);
            writer.Flush();
        }
    }

    public class BinaryArchiveReader
    {
        readonly BinaryReader reader;

        internal BinaryArchiveReader(Stream stream)
        {
            reader = new BinaryReader(stream);
        }

        /// <summary>Reads a byte array written by BinaryArchiveWriter.WriteByteArray.</summary>
        public byte[] ReadByteArray()
        {
            var count = reader.ReadInt32();
            var bytes = reader.ReadBytes(count);
            if (bytes.Length != count)
                throw new EndOfStreamException();
            return bytes;
        }
    }

    public class FileReadOptions
    {
        public bool ImportMode { get; set; }
        public bool OpenMode { get; set; }
        public bool NewMode { get; set; }
    }

    public class FileWriteOptions
    {
        public bool WriteGeometryOnly { get; set; }
        public bool WriteSelectedObjectsOnly { get; set; }
    }
}
