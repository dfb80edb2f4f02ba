/*
 * Holds the settings of one toolpath and a key, MovesId, under which its moves are kept through
 * DocumentResourceFiles rather than inside the object. Reading Moves loads them by that key, and
 * setting Moves saves them and rebuilds PreviewCurves from each move's segments. Deserialization
 * only places the saved moves in pendingMoves, so ApplyPendingMoves has to run afterwards to store
 * them and build the preview. Subclasses override Generate, the three Cut transforms,
 * ClearInputData and SaveAsNonCLCFiles; in the base these either do nothing or just call Generate
 * again.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
namespace RhinoTrim.Models
{
    /// <summary>
    /// Represents a real toolpath, that is done on an orientated stock, with its correct parameters.
    /// </summary>
    [Serializable]
    internal class Toolpath : System.Runtime.Serialization.ISerializable
    {
        internal string Name;
        internal ToolpathType Type;
        internal Guid Id;
        internal bool IsEnabled;
        internal bool HasPreview;

        internal Guid MovesId;
        /// <summary>
        /// Holds the moves read during deserialization until ApplyPendingMoves stores them.
        /// </summary>
        protected Move[] pendingMoves;

        internal Guid StartId;
        internal Guid EndId;

        internal Point3d StartPoint = Point3d.Origin;
        internal Vector3d Axis = Vector3d.ZAxis;
        internal Guid ToolId;

        internal Speeds SpeedProfile;
        internal Safety SafetySettings;

        internal string DisplayName
        {
            get
            {
                return Name;
            }
        }

        internal Move[] Moves
        {
            get
            {
                // Each read goes to DocumentResourceFiles with MovesId, so callers that use the
                // array several times load it each time.
                return DocumentResourceFiles.Load<Move[]>(MovesId);
            }
            private protected set
            {
                // Saving and rebuilding the preview happen together, so PreviewCurves always
                // follows the moves last set; null moves give null preview curves.
                DocumentResourceFiles.Save<Move[]>(MovesId, value);
                this.PreviewCurves = ConvertMovesToPreviewCurves(value);
            }
        }
        internal void ApplyPendingMoves()
        {
            // This needs MovesId to be set already, which the deserializing constructor does.
            // pendingMoves is cleared afterwards, so a second call stores null.
            Moves = pendingMoves;
            pendingMoves = null;
        }

        internal ColoredCurve[] PreviewCurves { get; private protected set; }

        internal Toolpath()
        {
            Id = Guid.NewGuid();
            Name = "Fresado recomendado";
            MovesId = Guid.NewGuid();
        }

        internal Toolpath(Toolpath original, bool NewId, bool StoreMoves)
        {
            // The copy gets a new Id in every case; NewId decides only whether it gets its own key
            // for stored moves.
            Id = Guid.NewGuid();
            Name = string.IsNullOrEmpty(original.Name) ? "Fresado recomendado" : string.Copy(original.Name);
            Type = original.Type;
            IsEnabled = original.IsEnabled;
            HasPreview = original.HasPreview;
            StartId = original.StartId;
            EndId = original.EndId;
            StartPoint = original.StartPoint;
            Axis = original.Axis;
            ToolId = original.ToolId;
            SpeedProfile = original.SpeedProfile;
            SafetySettings = original.SafetySettings;
            this.PreviewCurves = null;
            if (NewId)
            {
                // With a new MovesId and StoreMoves set, the original's moves are read and saved
                // under the new key, which also builds the preview. Otherwise nothing is saved
                // under the new key and the copy is marked as having no preview.
                MovesId = Guid.NewGuid();
                if (StoreMoves) Moves = original.Moves;
                else
                {
                    HasPreview = false;
                    PreviewCurves = null;
                }
            }
            else
            {
                // Keeping MovesId makes both toolpaths read and write the same stored moves, so
                // setting Moves on one changes what the other loads. When the original has a
                // preview, its curves are cloned one by one.
                MovesId = original.MovesId;
                if (original.HasPreview)
                {
                    this.PreviewCurves = new ColoredCurve[original.PreviewCurves.Length];
                    for (int i = 0; i < PreviewCurves.Length; i++)
                    {
                        PreviewCurves[i] = original.PreviewCurves[i].Clone();
                    }
                }
            }
        }

        internal Toolpath(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            Name = DocumentResourceFiles.GetValueOrDefault<string>(info, "TrayectoriaNombre");
            Type = (ToolpathType)DocumentResourceFiles.GetValueOrDefault<int>(info, "TrayectoriaSubType");
            Id = DocumentResourceFiles.GetValueOrDefault<Guid>(info, "TrayectoriaId");
            IsEnabled = DocumentResourceFiles.GetValueOrDefault<bool>(info, "TrayectoriaHabilitada");
            HasPreview = DocumentResourceFiles.GetValueOrDefault<bool>(info, "TrayectoriaCalculada");
            // The moves go to pendingMoves instead of Moves because the setter would save them
            // before MovesId, which is read last here, is known.
            pendingMoves = DocumentResourceFiles.GetValueOrDefault<Move[]>(info, "TrayectoriaDeMovimientos");
            StartId = DocumentResourceFiles.GetValueOrDefault<Guid>(info, "TrayectoriaIdPiezaParent");
            EndId = DocumentResourceFiles.GetValueOrDefault<Guid>(info, "TrayectoriaToolId");
            StartPoint = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, "TrayectoriaWorkPlaneOrigin");
            Axis = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "TrayectoriaWorkPlaneXAxis");
            ToolId = DocumentResourceFiles.GetValueOrDefault<Guid>(info, "TrayectoriaTimberId");
            SpeedProfile = DocumentResourceFiles.GetValueOrDefault<Speeds>(info, "TrayectoriaSpeeds");
            SafetySettings = DocumentResourceFiles.GetValueOrDefault<Safety>(info, "TrayectoriaSafety");
            MovesId = DocumentResourceFiles.GetValueOrDefault<Guid>(info, "TrayectoriaMoveId");
        }

        internal virtual Toolpath Duplicate(bool NewId, bool StoreMoves)
        {
            return new Toolpath(this, NewId, StoreMoves);
        }

        internal virtual void Clear()
        {
            // Setting null saves null under MovesId and, through the setter, clears PreviewCurves.
            this.Moves = null;
            this.HasPreview = false;
        }

        /// <summary>
        /// Builds the moves from the toolpath's input and returns the input errors. The base
        /// toolpath holds no input to build from, so its stored moves stay as they are.
        /// </summary>
        internal virtual InputException[] Generate(CancellationToken token)
        {
            return null;
        }

        /// <summary>
        /// The transforms (a linear grid along the frame X and Y, a polar array about the frame Z, a
        /// mirror in a plane) change a kind's input in its override; the base has no input and only
        /// generates again.
        /// </summary>
        internal virtual void Cut(CancellationToken token, RFrame source, int count, int lineCount, double spacing, double lineSpacing, bool keepOriginals)
        {
            Generate(token);
        }

        internal virtual void Cut(CancellationToken token, RFrame source, int count, double angle, bool keepOriginals)
        {
            Generate(token);
        }

        internal virtual void Cut(CancellationToken token, Plane mirrorPlane, bool keepOriginals, bool reverse, bool mirrorFrame)
        {
            Generate(token);
        }

        /// <summary>
        /// Drops the input the moves are built from; the base toolpath has none.
        /// </summary>
        internal virtual void ClearInputData()
        {
        }

        internal virtual BoundingBox GetBoundingBox(bool accurate)
        {
            BoundingBox BoundingBoxRaw = BoundingBox.Empty;
            // The box starts empty and grows by each move's box, with accurate passed on to every
            // move.
            foreach (var move in Moves)
            {
                BoundingBoxRaw.Union(move.ComputeBoundingBox(accurate));
            }
            return BoundingBoxRaw;
        }

        internal virtual void DrawPreview(Rhino.Display.DisplayPipeline previewFrame)
        {
            // The first point of the first move is drawn green and the last point of the last move
            // red; then each move draws its axes.
            var first = Moves.First().Points.First().Point;
            var last = Moves.Last().Points.Last().Point;
            previewFrame.DrawPoint(first, System.Drawing.Color.Green);
            previewFrame.DrawPoint(last, System.Drawing.Color.Red);
            foreach (var move in Moves) move.DrawAxes(previewFrame, false, false);
        }

        internal virtual ProgramToolpath ToProgram()
        {
            return new ProgramToolpath(this);
        }
        private static ColoredCurve[] ConvertMovesToPreviewCurves(Move[] moves)
        {
            // The preview is every move's segments joined in move order.
            if (moves == null) return null;
            List<ColoredCurve> curves = new List<ColoredCurve>();
            foreach (var m in moves) curves.AddRange(m.GetSegments());
            return curves.ToArray();
        }

        internal virtual void SaveAsNonCLCFiles()
        {

        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Each key here pairs, as written, with the one read in the deserializing constructor.
            // Renaming either side loses that value when saved documents are loaded.
            info.AddValue("TrayectoriaNombre", Name);
            info.AddValue("TrayectoriaSubType", (int)Type);
            info.AddValue("TrayectoriaId", Id);
            info.AddValue("TrayectoriaHabilitada", IsEnabled);
            info.AddValue("TrayectoriaCalculada", HasPreview);
            // ToArray writes a copy of the loaded moves, or null when Moves is null.
            info.AddValue("TrayectoriaDeMovimientos", Moves?.ToArray());
            info.AddValue("TrayectoriaIdPiezaParent", StartId);
            info.AddValue("TrayectoriaToolId", EndId);
            info.AddValue("TrayectoriaWorkPlaneOrigin", StartPoint);
            info.AddValue("TrayectoriaWorkPlaneXAxis", Axis);
            info.AddValue("TrayectoriaTimberId", ToolId);
            info.AddValue("TrayectoriaSpeeds", SpeedProfile);
            info.AddValue("TrayectoriaSafety", SafetySettings);
            // MovesId is saved so that, after loading, ApplyPendingMoves stores the moves under
            // the same key.
            info.AddValue("TrayectoriaMoveId", MovesId);
        }
    }
}
