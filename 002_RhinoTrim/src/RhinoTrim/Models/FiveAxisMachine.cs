using System;
using System.Runtime.Serialization;

namespace RhinoTrim.Models
{
    /// <summary>
    /// Five-axis machine. It adds no state to the 3+2 machine and only reports itself as five-axis.
    /// </summary>
    [Serializable]
    internal class FiveAxisMachine : ThreePlusTwoAxisMachine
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

        public override void GetObjectData(SerializationInfo info, StreamingContext context) => base.GetObjectData(info, context);
    }
}
