/*
 * Snapshots a toolpath for a program: name, cloned cutting tool, speeds and kind, with the moves
 * kept outside the object in DocumentResourceFiles under the toolpath's Id. Each read of Moves
 * loads from that store and each write saves to it, so the constructors that create an Id also
 * save the moves under it. Serialization writes the loaded moves into the stream, and
 * deserialization holds them in _moves until CommitMoves saves them under the restored Id. The
 * drilling subclass adds drill, peck, countersink and tap parameters and overrides Duplicate so
 * copies keep the subtype.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class ProgramToolpath : ISerializable
    {
        //properties, fields, indexers----------------------------------------|

        internal string Name;
        internal Tool CuttingTool;
        internal Guid Id;
        internal Speeds SpeedSettings;
        internal ToolpathType Kind;

        /// <summary>
        /// Set only by the deserialization constructor; holds the stream's moves until CommitMoves.
        /// </summary>
        private Move[] _moves;
        
        /// <summary>
        /// No move array lives in the object: the getter loads by Id and the setter saves by Id, so
        /// changing Id points Moves at a different stored array.
        /// </summary>
        internal Move[] Moves
        {
            get => DocumentResourceFiles.Load<Move[]>(Id);
            private protected set => DocumentResourceFiles.Save<Move[]>(Id, value);
        }


        //ctors+dispose/finalize----------------------------------------------|

        internal ProgramToolpath(Toolpath from)
        {
            Name = String.IsNullOrEmpty(from.Name) ? "" : String.Copy(from.Name);
            // The tool is found in the document's tool list by the source's StartId and cloned, so
            // this snapshot keeps its own tool.
            CuttingTool = RhinoTrimDocument.Tools.FindTool(from.StartId).Clone();
            Kind = from.Type;
            SpeedSettings = from.SpeedProfile;
            Id = Guid.NewGuid();
            // Moves are stored under the new Id at once; the source's sequence is copied into an
            // array first.
            DocumentResourceFiles.Save<Move[]>(Id, from.Moves.ToArray());
        }

        internal ProgramToolpath(ProgramToolpath other)
        {
            Name = String.IsNullOrEmpty(other.Name) ? "" : String.Copy(other.Name);
            CuttingTool = other.CuttingTool.Clone();
            SpeedSettings = other.SpeedSettings;
            Kind = other.Kind;
            // A new Id plus a save of the source's moves under it gives the copy its own stored
            // moves.
            Id = Guid.NewGuid();
            DocumentResourceFiles.Save<Move[]>(Id, other.Moves);
        }

        internal ProgramToolpath(SerializationInfo info, StreamingContext context)
        {
            Name = DocumentResourceFiles.GetValueOrDefault<string>(info, "name");
            CuttingTool = DocumentResourceFiles.GetValueOrDefault<Tool>(info, "tl");
            // Moves go to _moves, not to the store; CommitMoves saves them once the Id is known.
            _moves = DocumentResourceFiles.GetValueOrDefault<Move[]>(info, "_moves");
            SpeedSettings = DocumentResourceFiles.GetValueOrDefault<Speeds>(info, "speeds");
            Kind = (ToolpathType)DocumentResourceFiles.GetValueOrDefault<int>(info, "pathType");
            Id = DocumentResourceFiles.GetValueOrDefault<Guid>(info, "uniqueID");
        }

        internal void CommitMoves()
        {
            // Saves the held moves under Id and clears the field; a second call stores null under
            // the Id.
            Moves = _moves;
            _moves = null;
        }

        internal void TranslateMoves(Vector3d moveVector)
        {
            // Loads the stored array, shifts every move's points by the vector and saves the array
            // back through the setter so the store holds the translated moves; a null stored array
            // throws in the loop.
            Move[] copyMoves = Moves;
            foreach (Move m in copyMoves)
                m.TranslatePoints(moveVector);
            Moves = copyMoves;
        }
        

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("name", Name);
            info.AddValue("tl", CuttingTool);
            // Moves are loaded from the store here, so the stream carries the moves themselves and
            // not only the Id.
            info.AddValue("_moves", Moves);
            info.AddValue("speeds", SpeedSettings);
            // Kind is written as an int and cast back to ToolpathType on reading.
            info.AddValue("pathType", (int)Kind);
            info.AddValue("uniqueID", Id);
        }

        //public methods------------------------------------------------------|

        //internal methods----------------------------------------------------|

        internal virtual ProgramToolpath Duplicate() => new ProgramToolpath(this);

        //helpers/utils-------------------------------------------------------|
    }

    [Serializable]
    internal class DrillingProgramToolpath : ProgramToolpath
    {
        //properties, fields, indexers----------------------------------------|

        internal bool IsCycleEnabled;
        internal DrillTapParameters DrillTapSettings;
        internal PeckDrillParameters PeckSettings;
        internal CounterSinkParameters CounterSinkSettings;
        internal TapParameters TapSettings;
        //ctors+dispose/finalize----------------------------------------------|

        internal DrillingProgramToolpath(DrillingToolpath from) : base(from)
        {
            DrillTapSettings = from.DrillTapSettings;
            PeckSettings = from.PeckDrillSettings;
            CounterSinkSettings = from.CounterSinkSettings;
            TapSettings = from.TapSettings;
        }

        /// <summary>
        /// The base copies name, tool, kind and moves under a new Id; the four parameter values are
        /// assigned as they are.
        /// </summary>
        internal DrillingProgramToolpath(DrillingProgramToolpath other) : base(other)
        {
            DrillTapSettings = other.DrillTapSettings;
            PeckSettings = other.PeckSettings;
            CounterSinkSettings = other.CounterSinkSettings;
            TapSettings = other.TapSettings;
        }

        internal DrillingProgramToolpath(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            DrillTapSettings = DocumentResourceFiles.GetValueOrDefault<DrillTapParameters>(info, "drillTapParms");
            PeckSettings = DocumentResourceFiles.GetValueOrDefault<PeckDrillParameters>(info, "peckDrillParms");
            CounterSinkSettings = DocumentResourceFiles.GetValueOrDefault<CounterSinkParameters>(info, "countersinkParms");
            TapSettings = DocumentResourceFiles.GetValueOrDefault<TapParameters>(info, "tapParms");
            // Unless the stream holds a true SinkOperation flag, the drill settings are reset to
            // plain drilling with no cycle output and zero dwell, whatever was stored.
            if (!DocumentResourceFiles.GetValueOrDefault<bool>(info, "SinkOperation"))
            {
                //legacy model mismatch fix
                DrillTapSettings.OperationType = DrillTapOperation.Drill;
                DrillTapSettings.OutputCycle = false;
                DrillTapSettings.Dwell = 0.0;
            }
        }

        //public methods-------------------------------------------------------|

        //internal methods-----------------------------------------------------|

        internal override ProgramToolpath Duplicate() => new DrillingProgramToolpath(this);


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Always writes true, so data written here keeps its drill-tap settings when read
            // back.
            info.AddValue("SinkOperation", true);
            info.AddValue("drillTapParms", DrillTapSettings);
            info.AddValue("peckDrillParms", PeckSettings);
            info.AddValue("countersinkParms", CounterSinkSettings);
            info.AddValue("tapParms", TapSettings);
        }
        //helpers/utils--------------------------------------------------------|
    }
}
