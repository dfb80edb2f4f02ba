/*
 * Describes a machine: its kind, name, identity, display geometry, tool and feed figures, home
 * position and orientation vectors. A machine is built fresh, copied from another (getting a new
 * Id and duplicated geometry), or rebuilt from a SerializationInfo. When rebuilt, the geometry
 * array waits in _models until the OnDeserialized callback moves it into Geometry. Subclasses
 * override Duplicate, the axis queries, TransformFromSolution and GetObjectData, and positions
 * come from the home point plus a solution's offset.
 */
using System;
using System.Runtime.Serialization;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    [Serializable]
    internal partial class Machine : ISerializable
    {
        public MachineType Kind;
        public string Name;
        public Guid Id;
        internal GeometryBase[] Geometry;
        /// <summary>
        /// Holds the geometry array read during deserialization. It is copied into Geometry and
        /// cleared only in GrabModelsAfterSerialization.
        /// </summary>
        private GeometryBase[] _models;
        internal double Travel;
        internal double FeedRate;
        internal double SpindleSpeed;
        internal double ToolLength;
        internal double ToolDiameter;
        internal double RetractHeight;
        internal double HomeX;
        internal double HomeY;
        internal double HomeZ;
        internal Point3d Origin;
        internal Vector3d Axis;
        internal Vector3d Normal;

        internal Machine()
        {
            // A new machine gets a fresh Id and an empty, non-null Geometry array, so callers can
            // read its Length at once.
            Id = System.Guid.NewGuid();
            Name = Strings.DefaultMachine;
            Geometry = Array.Empty<GeometryBase>();
        }

        internal Machine(Machine machine)
        {
            // A copy is a distinct machine with its own Id rather than the source's. An empty or
            // null source name falls back to the default name.
            Id = System.Guid.NewGuid();
            Name = string.IsNullOrEmpty(machine.Name) ? Strings.DefaultMachine : string.Copy(machine.Name);
            Travel = machine.Travel;
            FeedRate = machine.FeedRate;
            SpindleSpeed = machine.SpindleSpeed;
            ToolLength = machine.ToolLength;
            ToolDiameter = machine.ToolDiameter;
            RetractHeight = machine.RetractHeight;
            HomeX = machine.HomeX;
            HomeY = machine.HomeY;
            HomeZ = machine.HomeZ;
            Origin = machine.Origin;
            Axis = machine.Axis;
            Normal = machine.Normal;
            Geometry = new GeometryBase[machine.Geometry.Length];

            // Each element is duplicated, so editing the copy's geometry leaves the source's
            // geometry untouched.
            for (int index = 0; index < Geometry.Length; ++index)
                Geometry[index] = machine.Geometry[index].Duplicate();
        }

        internal Machine(SerializationInfo info, StreamingContext context)
        {
            Kind = (MachineType)DocumentResourceFiles.GetValueOrDefault<int>(info, "MachineType");
            Name = DocumentResourceFiles.GetValueOrDefault<string>(info, nameof(Name));
            Id = DocumentResourceFiles.GetValueOrDefault<Guid>(info, nameof(Id));
            // The stored keys do not match the field names: Travel is stored as "FeedLimit", HomeZ
            // as "RotationOffset", and so on. This constructor and GetObjectData must keep the
            // same key for each field.
            _models = DocumentResourceFiles.GetValueOrDefault<GeometryBase[]>(info, "Models");
            Travel = DocumentResourceFiles.GetValueOrDefault<double>(info, "FeedLimit");
            FeedRate = DocumentResourceFiles.GetValueOrDefault<double>(info, "RapidFeedLimit");
            SpindleSpeed = DocumentResourceFiles.GetValueOrDefault<double>(info, "ProbeFeedLimit");
            ToolLength = DocumentResourceFiles.GetValueOrDefault<double>(info, "RotaryFeedLimit");
            ToolDiameter = DocumentResourceFiles.GetValueOrDefault<double>(info, "SpindleLimit");
            RetractHeight = DocumentResourceFiles.GetValueOrDefault<double>(info, "XDimension");
            HomeX = DocumentResourceFiles.GetValueOrDefault<double>(info, "YDimension");
            HomeY = DocumentResourceFiles.GetValueOrDefault<double>(info, "ZDimension");
            HomeZ = DocumentResourceFiles.GetValueOrDefault<double>(info, "RotationOffset");
            Origin = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, "Anchor");
            Axis = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "Xform");
            Normal = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "Zform");
            // Geometry stays empty here and is filled from _models only when the serializer runs
            // the OnDeserialized callback.
            Geometry = Array.Empty<GeometryBase>();
        }

        [OnDeserialized]
        private void GrabModelsAfterSerialization(StreamingContext context)
        {
            // With no stored models, Geometry keeps the empty array set by the constructor.
            if (_models == null)
                return;
            Geometry = new GeometryBase[_models.Length];
            for (int index = 0; index < _models.Length; ++index)
                Geometry[index] = _models[index];
            // Dropping the temporary array leaves Geometry as the only holder of the loaded
            // elements.
            _models = null;
        }

        internal virtual Machine Duplicate() => new Machine(this);

        public override string ToString() => Name;

        /// <summary>
        /// Adds the point's coordinates to the home position. For home (0, 0, 100) and solution
        /// (10, 5, 70), the result is (10, 5, 170).
        /// </summary>
        internal virtual Point3d TransformFromSolution(Point3d solution) => new Point3d(HomeX, HomeY, HomeZ) + solution;

        /// <summary>
        /// The machine position of a solution: home plus the solution offset, or Point3d.Unset for
        /// an unset solution.
        /// </summary>
        internal virtual Point3d TransformFromSolution(MachineSolution solution) => solution.IsUnset() ? Point3d.Unset : new Point3d(HomeX, HomeY, HomeZ) + solution.Offset;

        /// <summary>
        /// A plain machine moves the tool along fixed linear axes only.
        /// </summary>
        internal virtual bool IsFiveAxis() => false;

        internal virtual bool IsMultiAxis() => false;

        /// <summary>
        /// Writes Geometry under "Models", which the deserializing constructor reads into _models.
        /// Every key here must match the one read there.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MachineType", (int)Kind);
            info.AddValue(nameof(Name), Name);
            info.AddValue(nameof(Id), Id);
            info.AddValue("Models", Geometry);
            info.AddValue("FeedLimit", Travel);
            info.AddValue("RapidFeedLimit", FeedRate);
            info.AddValue("ProbeFeedLimit", SpindleSpeed);
            info.AddValue("RotaryFeedLimit", ToolLength);
            info.AddValue("SpindleLimit", ToolDiameter);
            info.AddValue("XDimension", RetractHeight);
            info.AddValue("YDimension", HomeX);
            info.AddValue("ZDimension", HomeY);
            info.AddValue("RotationOffset", HomeZ);
            info.AddValue("Anchor", Origin);
            info.AddValue("Xform", Axis);
            info.AddValue("Zform", Normal);
        }
    }
}
