/*
 * A cut with no behaviour of its own. It only keeps its own type when copied through Duplicate or
 * CopyTwoAxis and when deserialized.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using Rhino.Geometry;
using Rhino.Display;

namespace RhinoTrim.Models
{
    [Serializable]
    class TwoAxisCut : Cut
    {
        #region Constructors
        internal TwoAxisCut() { }

        internal TwoAxisCut(TwoAxisCut cut)
            : base(cut)
        {
        }

        internal TwoAxisCut(SerializationInfo info, StreamingContext context)
        : base(info, context)
        { }

        #endregion
        internal override Move Duplicate() => new TwoAxisCut(this);

        internal TwoAxisCut CopyTwoAxis() => new TwoAxisCut(this);
    }
}
