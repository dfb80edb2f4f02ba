/*
 * Defines the serializable settings types for a project's toolpath data: a folder that groups
 * Toolpath items, and five value structs for speeds, safety heights, lead-in and lead-out moves,
 * tabs and multiple-cut steps. Each type implements ISerializable. GetObjectData writes its fields
 * under short string keys, and a constructor taking SerializationInfo and StreamingContext reads
 * the same keys back, so the key strings in each pair must stay identical. Safety and LeadInOut
 * write boolean marker keys, and on reading they use those markers to decide whether the newer
 * fields exist or defaults must be filled in. ToolpathFolder reads its paths into a holding array
 * and moves them into Toolpaths only in its OnDeserialized callback.
 */
using Rhino;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RhinoTrim.Models
{
    /// <summary>
    /// Folder of toolpaths. We will save groups of operations in folders
    /// </summary>
    [Serializable]
    class ToolpathFolder : ISerializable
    {
        /// <summary>
        /// Stores the id of the folder.
        /// </summary>
        internal Guid Id;
        /// <summary>
        /// Stores the name of the folder.
        /// </summary>
        internal string Name;
        /// <summary>
        /// Store paths in the folder. Note that a folder can have no paths.
        /// </summary>
        internal Toolpath[] Toolpaths;
        /// <summary>
        /// Array to deserialize before being copied to the paths array
        /// </summary>
        private Toolpath[] _paths;
        /// <summary>
        /// Whether this folder is enabled, if false then leave it out of sorting etc.
        /// </summary>
        internal bool IsActive;
        /// <summary>
        /// Create an empty folder and identifying it with a guid.
        /// </summary>
        internal ToolpathFolder()
        {
            // Generate a globally-unique id for this folder.
            Id = Guid.NewGuid();
            // Default constructor name.
            Name = "New Folder";
        }
        /// <summary>
        /// Create an empty folder with a givne name.
        /// </summary>
        /// <param name="fname">Name of the folder</param>
        internal ToolpathFolder(string fname)
        {
            // Generate a globally-unique id for this folder.
            Id = Guid.NewGuid();
            // Default constructor name.
            Name = string.IsNullOrEmpty(fname) ? "New Folder" : string.Copy(fname);
        }
        /// <summary>
        /// Deserialize a folder.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        internal ToolpathFolder(SerializationInfo info, StreamingContext context)
        {
            // Unpack the values as a set of known name/values.
            Id = DocumentResourceFiles.GetValueOrDefault<Guid>(info, "id");
            Name = DocumentResourceFiles.GetValueOrDefault<string>(info, "name");
            // The stored paths go to _paths rather than Toolpaths; OnDeserialized moves them
            // across once the formatter has finished.
            _paths = DocumentResourceFiles.GetValueOrDefault<Toolpath[]>(info, "list");
            // IsActive comes from the "enable" key here. The two plain constructors never assign
            // it, so a newly created folder starts with IsActive false and Toolpaths null.
            IsActive = DocumentResourceFiles.GetValueOrDefault<bool>(info, "enable");
        }
        /// <summary>
        /// The formatter calls this method after deserialization of the whole object graph
        /// finishes, which is why the array read from "list" is copied here rather than in the
        /// constructor.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Create the paths array.
            if (this._paths != null)
            {
                // A new array of the same length receives the elements, so Toolpaths is never the
                // holding array itself. An empty stored list gives an empty, non-null Toolpaths.
                this.Toolpaths = new Toolpath[this._paths.Length];
                for (int i = 0; i < this._paths.Length; i++)
                {
                    this.Toolpaths[i] = this._paths[i];
                }
                // Clearing _paths leaves Toolpaths as the folder's only array of paths. If _paths
                // was null, the whole block is skipped and Toolpaths stays null.
                this._paths = null;
            }
        }
        /// <summary>
        /// Serialize the folder stuffs.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These four keys are the ones the deserializing constructor reads, so renaming one
            // here breaks reading of data written earlier.
            info.AddValue("id", this.Id);
            info.AddValue("name", this.Name);
            // Toolpaths is stored as an array under "list", so its elements are serialized with
            // the folder, and a null array is stored as null.
            info.AddValue("list", this.Toolpaths);
            info.AddValue("enable", this.IsActive);
        }
    }
    // Serializable structure of speed data.
    [Serializable]
    internal struct Speeds : ISerializable
    {
        /// <summary>
        /// The properties below are plain get/set wrappers over these fields, so a default Speeds
        /// has every rate at 0, RapidTransfer false and SpindleDir at the enum value 0.
        /// </summary>
        private SpindleDirection _speedDir;
        private double _spindleRate;
        private double _cuttingRate;
        private double _plungingRate;
        private double _leadsRate;
        private double _transferRate;
        private bool _rtransfer;

        internal SpindleDirection SpindleDir { get => _speedDir; set => _speedDir = value; }
        internal double SpindleRate { get => _spindleRate; set => _spindleRate = value; }
        internal double CuttingRate { get => _cuttingRate; set => _cuttingRate = value; }
        internal double PlungingRate { get => _plungingRate; set => _plungingRate = value; }
        internal double LeadsRate { get => _leadsRate; set => _leadsRate = value; }
        internal double TransferRate { get => _transferRate; set => _transferRate = value; }
        internal bool RapidTransfer { get => _rtransfer; set => _rtransfer = value; }

        /// <summary>
        /// Chaining to this() zero-fills every backing field first, which C# requires before a
        /// struct constructor may call property setters.
        /// </summary>
        internal Speeds(SerializationInfo info, StreamingContext context) : this()
        {
            // The direction is stored as an int (see GetObjectData) and cast back to the enum
            // here, so the numeric values of SpindleDirection members must match between writing
            // and reading.
            SpindleDir = (SpindleDirection)info.GetValue("sdir", typeof(int));
            // Every key is read with info.GetValue, which throws a SerializationException when a
            // key is missing, so all seven keys must be present for a Speeds to load.
            SpindleRate = (double)info.GetValue("srate", typeof(double));
            CuttingRate = (double)info.GetValue("crate", typeof(double));
            PlungingRate = (double)info.GetValue("prate", typeof(double));
            LeadsRate = (double)info.GetValue("lrate", typeof(double));
            TransferRate = (double)info.GetValue("trate", typeof(double));
            RapidTransfer = (bool)info.GetValue("trapid", typeof(bool));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writing the enum as an int keeps the stored value a plain number, matching the
            // typeof(int) read in the constructor.
            info.AddValue("sdir", (int)SpindleDir);
            info.AddValue("srate", SpindleRate);
            info.AddValue("crate", CuttingRate);
            info.AddValue("prate", PlungingRate);
            info.AddValue("lrate", LeadsRate);
            info.AddValue("trate", TransferRate);
            info.AddValue("trapid", RapidTransfer);
        }
    }
    // Serializable structure of safety data.
    [Serializable]
    internal struct Safety : ISerializable
    {
        private double _transferHeight;         // Absolute height between cutting events
        private double _plungeDistance;         // Above the surface to begin plunging motion
        private bool _rframe;
        private double _approachDistance;       // Distance above the plunge-to-surface
        private double _retractDistance;        // The retract distance
        private SafetyGeometry _type;
        private Rhino.Geometry.Point3d _center; // the center of a sphere
        private double _radius;                 // the radius of a sphere

        internal double TransferHeight { get => _transferHeight; set => _transferHeight = value; }
        internal double PlungeDistance { get => _plungeDistance; set => _plungeDistance = value; }
        internal bool UseRFrame { get => _rframe; set => _rframe = value; }
        internal double ApproachDistance { get => _approachDistance; set => _approachDistance = value; }
        internal double RetractDistance { get => _retractDistance; set => _retractDistance = value; }
        internal SafetyGeometry Type { get => _type; set => _type = value; }
        internal Rhino.Geometry.Point3d SphereCenter { get => _center; set => _center = value; }
        internal double SphereRadius { get => _radius; set => _radius = value; }

        /// <summary>
        /// The this() call zero-fills all fields, so in the older-data branch below
        /// ApproachDistance and RetractDistance end up 0.
        /// </summary>
        internal Safety(SerializationInfo info, StreamingContext context) : this()
        {
            // These three keys are read with info.GetValue and must always be present; only the
            // later fields depend on the r3 marker.
            TransferHeight = (double)info.GetValue("tsheight", typeof(double));
            PlungeDistance = (double)info.GetValue("psdist", typeof(double));
            UseRFrame = (bool)info.GetValue("rframe", typeof(bool));
            // Unpack v3 serialized data.
            if (DocumentResourceFiles.GetValueOrDefault<bool>(info, "r3"))
            {
                // Read only when the r3 marker is true, and each of these five keys must then
                // exist or GetValue throws.
                ApproachDistance = (double)info.GetValue("appdist", typeof(double));
                RetractDistance = (double)info.GetValue("rdist", typeof(double));
                Type = (SafetyGeometry)info.GetValue("type", typeof(SafetyGeometry));
                SphereCenter = (Rhino.Geometry.Point3d)info.GetValue("center", typeof(Rhino.Geometry.Point3d));
                SphereRadius = (double)info.GetValue("radius", typeof(double));
            }
            // Assign default values.
            else
            {
                // Data without the r3 marker gets a plane safety geometry and a unit sphere at the
                // world origin: SphereRadius 1 and SphereCenter (0,0,0).
                Type = SafetyGeometry.Plane;
                SphereCenter = Rhino.Geometry.Point3d.Origin;
                SphereRadius = 1;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("tsheight", TransferHeight);
            info.AddValue("psdist", PlungeDistance);
            info.AddValue("rframe", UseRFrame);
            // Serial version 3.
            info.AddValue("appdist", ApproachDistance);
            info.AddValue("rdist", RetractDistance);
            // Writing r3 as true sends anything produced by this method through the full branch of
            // the constructor, so the five newer keys must always be written alongside it.
            info.AddValue("r3", true);
            // Type is stored as the SafetyGeometry enum itself, unlike Speeds, which stores its
            // enum as an int; the constructor reads it with the matching typeof(SafetyGeometry).
            info.AddValue("type", Type);
            info.AddValue("center", SphereCenter);
            info.AddValue("radius", SphereRadius);
        }
    }
    // Serializable structure of lead in and out data.
    [Serializable]
    internal struct LeadInOut : ISerializable
    {
        private double _lileng;
        private double _liang;
        private double _loleng;
        private double _loang;
        private double _liarad;
        private double _liaang;
        private double _loarad;
        private double _loaang;
        private double _overlap;
        private bool _ruselh;
        private double _rheight;
        private double _angle;
        private bool _ruselhlo;
        private double _rhlo;
        private double _anglo;

        internal double LeadInExtendDistance { get => _lileng; set => _lileng = value; }
        internal double LeadInExtendAngle { get => _liang; set => _liang = value; }
        internal double LeadOutExtendDistance { get => _loleng; set => _loleng = value; }
        internal double LeadOutExtendAngle { get => _loang; set => _loang = value; }
        internal double LeadInArcRad { get => _liarad; set => _liarad = value; }
        internal double LeadInArcAngle { get => _liaang; set => _liaang = value; }
        internal double LeadOutArcRad { get => _loarad; set => _loarad = value; }
        internal double LeadOutArcAngle { get => _loaang; set => _loaang = value; }
        internal double OverlapDistance { get => _overlap; set => _overlap = value; }
        internal bool UseRampHeight { get => _ruselh; set => _ruselh = value; }
        internal double RampHeight { get => _rheight; set => _rheight = value; }
        internal double RampAngle { get => _angle; set => _angle = value; }
        internal bool UseRampHeightLeadOut { get => _ruselhlo; set => _ruselhlo = value; }
        internal double RampHeightLeadOut { get => _rhlo; set => _rhlo = value; }
        internal double RampAngleLeadOut { get => _anglo; set => _anglo = value; }
        /// <summary>
        /// Reading has three levels: the four extend keys always, the arc, overlap and lead-in ramp
        /// keys only with v3leadinout, and the lead-out ramp keys only when v31lio is also set.
        /// Fields that are not read stay at the zero values from this().
        /// </summary>
        internal LeadInOut(SerializationInfo info, StreamingContext context) : this()
        {
            // These four keys are read unconditionally with info.GetValue, so they must be present
            // in every stored LeadInOut.
            LeadInExtendDistance = (double)info.GetValue("liextend", typeof(double));
            LeadInExtendAngle = (double)info.GetValue("liangle", typeof(double));
            LeadOutExtendDistance = (double)info.GetValue("loextend", typeof(double));
            LeadOutExtendAngle = (double)info.GetValue("loangle", typeof(double));
            // Check if version 3.
            if (DocumentResourceFiles.GetValueOrDefault<bool>(info, "v3leadinout"))
            {
                LeadInArcRad = (double)info.GetValue("liradius", typeof(double));
                LeadInArcAngle = (double)info.GetValue("liarcangle", typeof(double));
                LeadOutArcRad = (double)info.GetValue("loradius", typeof(double));
                LeadOutArcAngle = (double)info.GetValue("loarcangle", typeof(double));
                OverlapDistance = (double)info.GetValue("contover", typeof(double));
                // Ramp heights and ramp angles.
                UseRampHeight = (bool)info.GetValue("ruselh", typeof(bool));
                RampHeight = (double)info.GetValue("rampheight", typeof(double));
                RampAngle = (double)info.GetValue("rampangle", typeof(double));
                // Check for another version 3 data.
                if (DocumentResourceFiles.GetValueOrDefault<bool>(info, "v31lio"))
                {
                    UseRampHeightLeadOut = (bool)info.GetValue("ruselholo", typeof(bool));
                    RampHeightLeadOut = (double)info.GetValue("rhlo", typeof(double));
                    RampAngleLeadOut = (double)info.GetValue("ranglo", typeof(double));
                }
                else
                {
                    // UseRampHeightLeadOut is not assigned here and stays false from this(). Both
                    // lead-out ramp values are set to 0, the same as their zero-filled start.
                    RampHeightLeadOut = 0.0;
                    RampAngleLeadOut = 0.0;
                }
            }
            else
            {
                // For data without v3leadinout, both arc angles become 90 while the arc radii,
                // OverlapDistance and UseRampHeight stay 0 or false, and the lead-out ramp fields
                // are also left at zero.
                LeadInArcAngle = 90.0;
                LeadOutArcAngle = 90.0;
                RampHeight = 0.0;
                RampAngle = 0.0;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("liextend", LeadInExtendDistance);
            info.AddValue("liangle", LeadInExtendAngle);
            info.AddValue("loextend", LeadOutExtendDistance);
            info.AddValue("loangle", LeadOutExtendAngle);
            // Version 3, data.
            info.AddValue("liradius", LeadInArcRad);
            info.AddValue("liarcangle", LeadInArcAngle);
            info.AddValue("loradius", LeadOutArcRad);
            info.AddValue("loarcangle", LeadOutArcAngle);
            info.AddValue("contover", OverlapDistance);
            // Both markers are always written true, so data from this method always takes the
            // innermost branch of the constructor. All eleven newer keys must therefore be written
            // with them.
            info.AddValue("v3leadinout", true);
            // Ramp and height.
            info.AddValue("ruselh", UseRampHeight);
            info.AddValue("rampheight", RampHeight);
            info.AddValue("rampangle", RampAngle);
            info.AddValue("v31lio", true);
            info.AddValue("ruselholo", UseRampHeightLeadOut);
            info.AddValue("rhlo", RampHeightLeadOut);
            info.AddValue("ranglo", RampAngleLeadOut);
        }
    }
    // Serializable structure of tab parameter data.
    [Serializable]
    internal struct TabParameters : ISerializable
    {
        /// <summary>
        /// _patwidth backs TabLength and is stored under the key "patwidth", while _pattheight
        /// backs TabHeight and goes under "tabheight".
        /// </summary>
        private double _patwidth;
        private double _pattheight;

        internal double TabLength { get => _patwidth; set => _patwidth = value; }       // Tab width
        internal double TabHeight { get => _pattheight; set => _pattheight = value; }      // Tab height

        internal TabParameters(SerializationInfo info, StreamingContext context) : this()
        {
            // Unlike the other structs, both values are read through
            // DocumentResourceFiles.GetValueOrDefault instead of info.GetValue.
            TabLength = DocumentResourceFiles.GetValueOrDefault<double>(info, "patwidth");
            TabHeight = DocumentResourceFiles.GetValueOrDefault<double>(info, "tabheight");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys written here must match the two read in the constructor, or the tab values
            // will not round-trip.
            info.AddValue("patwidth", TabLength);
            info.AddValue("tabheight", TabHeight);
        }
    }
    // Serializable structure of multiple cut parameters.
    [Serializable]
    internal struct MultipleCutParameters : ISerializable
    {
        /// <summary>
        /// The first four fields describe step-over passes and the last four describe step-down
        /// passes; counts are int, distances are double and link flags are bool.
        /// </summary>
        private double _overlapInc;
        private double _overlapFin;
        private int _ovlstops;
        private bool _sovstraight;
        private double _zstepInc;
        private double _zstepFin;
        private int _zstepstops;
        private bool _stdstraight;

        internal double StepOverIncrement { get => _overlapInc; set => _overlapInc = value; }
        internal double StepOverFinish { get => _overlapFin; set => _overlapFin = value; }
        internal int StepOverCount { get => _ovlstops; set => _ovlstops = value; }
        internal bool UseStraightStepOverLinks { get => _sovstraight; set => _sovstraight = value; }
        internal double StepDownIncrement { get => _zstepInc; set => _zstepInc = value; }
        internal double StepDownFinish { get => _zstepFin; set => _zstepFin = value; }
        internal int StepDownCount { get => _zstepstops; set => _zstepstops = value; }
        internal bool UseStraightStepDownLinks { get => _stdstraight; set => _stdstraight = value; }

        internal MultipleCutParameters(SerializationInfo info, StreamingContext context) : this()
        {
            // All eight keys are required here, since info.GetValue throws when one is missing.
            // Unlike Safety and LeadInOut, there is no marker for older data.
            StepOverIncrement = (double)info.GetValue("ovlinc", typeof(double));
            StepOverFinish = (double)info.GetValue("ovlfin", typeof(double));
            // The counts are read with typeof(int), matching the int fields that GetObjectData
            // writes.
            StepOverCount = (int)info.GetValue("ovlcount", typeof(int));
            UseStraightStepOverLinks = (bool)info.GetValue("ovstraight", typeof(bool));
            StepDownIncrement = (double)info.GetValue("stdinc", typeof(double));
            StepDownFinish = (double)info.GetValue("stdfin", typeof(double));
            StepDownCount = (int)info.GetValue("stdcount", typeof(int));
            UseStraightStepDownLinks = (bool)info.GetValue("stdstraight", typeof(bool));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Key names here match the constructor one for one: the ovl keys hold the step-over
            // values and the std keys hold the step-down values.
            info.AddValue("ovlinc", StepOverIncrement);
            info.AddValue("ovlfin", StepOverFinish);
            info.AddValue("ovlcount", StepOverCount);
            info.AddValue("ovstraight", UseStraightStepOverLinks);
            info.AddValue("stdinc", StepDownIncrement);
            info.AddValue("stdfin", StepDownFinish);
            info.AddValue("stdcount", StepDownCount);
            info.AddValue("stdstraight", UseStraightStepDownLinks);
        }
    }
}
