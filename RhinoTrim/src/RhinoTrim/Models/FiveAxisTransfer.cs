/*
 * A transfer move for five-axis output that adds nothing to Transfer except its copy methods; its
 * segments and drawing come from the base class.
 */
using System;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class FiveAxisTransfer : Transfer
    {
        internal FiveAxisTransfer() : base()
        { }

        internal FiveAxisTransfer(FiveAxisTransfer move) : base(move)
        { }

        internal FiveAxisTransfer(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        /// <summary>
        /// Returns a new FiveAxisTransfer, so duplicates keep their concrete type.
        /// </summary>
        internal override Move Duplicate()
        {
            return new FiveAxisTransfer(this);
        }

        internal FiveAxisTransfer CopyFiveAxisTransfer()
        {
            return new FiveAxisTransfer(this);
        }
    }
}
