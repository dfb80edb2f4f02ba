using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RhinoTrim.Models
{
    /// <summary>
    /// Five-axis machine. It adds no state to the 3+2 machine; it reports itself as five-axis and its
    /// kinds generate the five-axis moves.
    /// </summary>
    [Serializable]
    internal abstract class FiveAxisMachine : ThreePlusTwoAxisMachine
    {
        internal FiveAxisMachine()
        {
        }

        internal FiveAxisMachine(FiveAxisMachine machine)
          : base(machine)
        {
        }

        internal FiveAxisMachine(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
        }

        internal override bool IsFiveAxis() => true;

        internal override bool IsMultiAxis() => true;

        /// <summary>
        /// Gives every point of the moves its machine solution where the tool axis may change along
        /// a move.
        /// </summary>
        internal abstract List<Move> GenerateFiveAxisMoves(List<MoveHolder> moveList, double translateAmount, RFrame rf, Safety zone);

        public override void GetObjectData(SerializationInfo info, StreamingContext context) => base.GetObjectData(info, context);
    }
}
