/*
 * A three-axis machine adds a set of axis geometry to the base machine and turns moves into
 * three-axis solutions by offsetting each point. Like the base geometry, its axis geometry is
 * deserialized into _passableModels and then moved into AxisGeometry by this class's own
 * OnDeserialized callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class ThreeAxisMachine : Machine
    {
        private GeometryBase[] _passableModels;
        internal GeometryBase[] AxisGeometry;

        internal ThreeAxisMachine()
        {
            Kind = MachineType.ThreeAxis;
            AxisGeometry = new GeometryBase[0];
            Axis = Vector3d.ZAxis;
            Normal = Vector3d.Unset;
        }

        internal ThreeAxisMachine(ThreeAxisMachine machine)
          : base(machine)
        {
            // A source with null AxisGeometry leaves the copy's AxisGeometry null as well.
            if (machine.AxisGeometry == null)
                return;
            AxisGeometry = new GeometryBase[machine.AxisGeometry.Length];
            for (int index = 0; index < machine.AxisGeometry.Length; ++index)
                AxisGeometry[index] = machine.AxisGeometry[index].Duplicate();
        }

        /// <summary>
        /// AxisGeometry is not set here. It stays null unless the callback finds stored models.
        /// </summary>
        internal ThreeAxisMachine(SerializationInfo info, StreamingContext context)
          : base(info, context)
          => _passableModels = DocumentResourceFiles.GetValueOrDefault<GeometryBase[]>(info, "_passableModels");

        [OnDeserialized]
        private void GrabModelsAfterSerialization(StreamingContext context)
        {
            if (_passableModels == null)
                return;
            AxisGeometry = new GeometryBase[_passableModels.Length];
            for (int index = 0; index < _passableModels.Length; ++index)
                AxisGeometry[index] = _passableModels[index];
            _passableModels = null;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Written after the base keys under "_passableModels", the key the deserializing
            // constructor reads.
            info.AddValue("_passableModels", AxisGeometry);
        }

        internal override Machine Duplicate() => new ThreeAxisMachine(this);

        internal override bool IsFiveAxis() => false;

        internal override bool IsMultiAxis() => false;

        /// <summary>
        /// Gives each point a solution whose offset is the point raised by tallestTool along world
        /// Z and measured from Origin. For point (10, 5, 0), tallestTool 50 and Origin (0, 0, -20),
        /// the offset is (10, 5, 70). The returned list holds the holders' moves in their original
        /// order, and an empty holder list gives an empty list.
        /// </summary>
        internal List<Move> OffsetMoves(List<MoveHolder> holders, double tallestTool)
        {
            Vector3d vector = tallestTool * Vector3d.ZAxis;
            foreach (MoveHolder holder in holders)
            {
                Move move = holder.Move;
                for (int index = 0; index < move.Count; ++index)
                {
                    MovePoint movePoint = move[index];
                    movePoint.Solution = new ThreeAxisMachineSolution(movePoint.Point + vector - Origin);
                }
            }
            return holders.Select(m => m.Move).ToList();
        }

        internal override Point3d TransformFromSolution(MachineSolution solution)
        {
            if (solution.IsUnset())
                return Point3d.Unset;
            return new Point3d(HomeX, HomeY, HomeZ) + solution.Offset;
        }
    }
}
