/*
 * Models a program of toolpaths: a name, origin, notes, active flag, its own copy of a target
 * machine and an array of toolpath snapshots, and carries them through copying and binary
 * serialization. Copies get a new Id and duplicated toolpaths and machine. Deserialized toolpaths
 * are read into a holding field and moved into Toolpaths once the object is deserialized.
 * RestoreToolpathMoves then lets each toolpath write the moves it read back into the document
 * resource store under its Id.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using System.Runtime.Serialization;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class Program : ISerializable
    {
        //properties, fields, indexers--------------------------------------|

        internal Guid Id;
        internal string Name;
        internal Point3d Origin;
        internal string Notes;
        internal bool IsActive;

        internal Machine TargetMachine;
        /// <summary>
        /// Set straight from the first constructor's argument, not copied, so that Program shares
        /// the caller's array and toolpath objects; may be null.
        /// </summary>
        internal ProgramToolpath[] Toolpaths;

        /// <summary>
        /// Holds the array read by the deserialization constructor until OnDeserialization moves it
        /// into Toolpaths, and is null outside that window.
        /// </summary>
        private ProgramToolpath[] _toolpaths = null;


        //ctors+dispose/finalize---------------------------------------------|

        internal Program(string name, ProgramToolpath[] paths, Machine mach)
        {
            Id = Guid.NewGuid();
            // String.Copy throws on a null name, so name must not be null; Notes stays null with
            // this constructor.
            Name = String.Copy(name);
            Origin = Rhino.Geometry.Point3d.Origin;
            IsActive = false;
            Toolpaths = paths;
            // The machine is duplicated here, but the toolpaths are not.
            TargetMachine = mach == null ? null : mach.Duplicate();
        }

        internal Program(Program other)
        {
            Id = Guid.NewGuid();
            Name = String.IsNullOrEmpty(other.Name) ? "" : String.Copy(other.Name);
            // An empty source name becomes "" and empty notes become null.
            Notes = String.IsNullOrEmpty(other.Notes) ? null : String.Copy(other.Notes);
            IsActive = other.IsActive;
            Origin = other.Origin;
            TargetMachine = other.TargetMachine == null ? null : other.TargetMachine.Duplicate();
            // A source with null Toolpaths gives a copy with null Toolpaths; every element is
            // duplicated, so each copy gets new ids and its own stored moves.
            if (other.Toolpaths != null)
            {
                Toolpaths = new ProgramToolpath[other.Toolpaths.Length];
                for (int i = 0; i < Toolpaths.Length; i++)
                    Toolpaths[i] = other.Toolpaths[i].Duplicate();
            }
        }

        internal Program(SerializationInfo info, StreamingContext context)
        {
            Id = DocumentResourceFiles.GetValueOrDefault<Guid>(info, "uniqueID");
            Name = DocumentResourceFiles.GetValueOrDefault<string>(info, "name");
            Origin = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, "originPt");
            IsActive = DocumentResourceFiles.GetValueOrDefault<bool>(info, "isEnabled");
            Notes = DocumentResourceFiles.GetValueOrDefault<string>(info, "notes");
            TargetMachine = DocumentResourceFiles.GetValueOrDefault<Machine>(info, "machine");
            // Toolpaths is not set here; the array goes to _toolpaths under the key GetObjectData
            // writes it with.
            _toolpaths = DocumentResourceFiles.GetValueOrDefault<ProgramToolpath[]>(info, "_toolpaths");
        }

        [OnDeserialized]
        private void OnDeserialization(StreamingContext context)
        {
            // A null serialized array leaves Toolpaths null. The same element objects go into a
            // new array, and their moves stay in each element's holding field until
            // RestoreToolpathMoves.
            if (_toolpaths != null)
            {
                Toolpaths = new ProgramToolpath[_toolpaths.Length];
                for (int i = 0; i < _toolpaths.Length; i++)
                    Toolpaths[i] = _toolpaths[i];
            }
            _toolpaths = null;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
           info.AddValue("uniqueID", Id);
           info.AddValue("name", Name);
           info.AddValue("originPt", Origin);
           info.AddValue("isEnabled", IsActive);
           info.AddValue("notes", Notes);
           info.AddValue("machine", TargetMachine);
           // Toolpaths is written under the key the deserialization constructor reads into
           // _toolpaths; each element serializes its own moves.
           info.AddValue("_toolpaths", Toolpaths);
        }

        //public methods----------------------------------------------------|

        public Program Clone() => new Program(this);

        /// <summary>
        /// Each CommitMoves stores the moves that toolpath read during deserialization under its Id
        /// and clears its holding field, so this belongs after deserialization; with null Toolpaths
        /// nothing happens.
        /// </summary>
        internal void RestoreToolpathMoves()
        {
            if (Toolpaths == null)
                return;
            foreach (ProgramToolpath ptp in Toolpaths)
                ptp.CommitMoves();
        }

        //internal methods---------------------------------------------------|

        //helpers/utils------------------------------------------------------|
    }
}
