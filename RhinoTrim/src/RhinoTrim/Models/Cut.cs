/*
 * Represents a cutting move. It keeps Move's points, copying and serialization, and adds drawing
 * in the document's cut colour.
 */
using System;
using System.Runtime.Serialization;
using Rhino.Display;

namespace RhinoTrim.Models
{
    [Serializable]
    class Cut : Move
    {
        #region Constructors
        internal Cut() { }

        internal Cut(Cut cut)
            : base(cut)
        {
        }

        internal Cut(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Returns the whole toolpath as a single segment tinted with
        /// RhinoTrimDocument.Instance.CutColor.
        /// </summary>
        internal override ColoredCurve[] GetSegments()
        {
            return new[] { new ColoredCurve { color = RhinoTrimDocument.Instance.CutColor, curve = GetToolpathCurve() } };
        }

        internal override void DrawAxesUpTo(DisplayPipeline pipeline, int location, double parameter, bool showLinkLines, bool showOrientationLines)
        {
            // The cut curve is drawn up to the current position first, then base draws the tool
            // and orientation axes for points 0 through location.
            pipeline.DrawCurve(GetPartialCurve(location, parameter), RhinoTrimDocument.Instance.CutColor);
            base.DrawAxesUpTo(pipeline, location, parameter, showLinkLines, showOrientationLines);
        }
    }
}
