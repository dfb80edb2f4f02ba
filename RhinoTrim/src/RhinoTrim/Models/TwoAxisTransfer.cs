/*
 * A transfer move for two-axis output that adds nothing to Transfer except its copy methods; its
 * geometry and drawing come from the base class.
 */
using System;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class TwoAxisTransfer : Transfer
    {
        internal TwoAxisTransfer() : base()
        { }

        internal TwoAxisTransfer(TwoAxisTransfer move) : base(move)
        { }

        internal TwoAxisTransfer(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        /// <summary>
        /// Returns a new TwoAxisTransfer, so duplicates keep their concrete type.
        /// </summary>
        internal override Move Duplicate()
        {
            return new TwoAxisTransfer(this);
        }

        internal TwoAxisTransfer CopyTwoAxisTransfer()
        {
            return new TwoAxisTransfer(this);
        }
    }
}
