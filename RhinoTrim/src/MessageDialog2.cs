/*
 * Shows a model error's message in a small scrollable dialog and highlights the geometry attached
 * to that error in the Rhino views. The constructor turns on a private display conduit and
 * redraws, and closing the dialog turns it off and redraws again, so the highlight lasts as long
 * as the dialog is open. Each time the views draw, the conduit reads the error's lines, points and
 * geometry items, widens the scene bounds to include them, and draws them in yellow.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

internal class MessageDialog2 : Dialog
{
    /// <summary>
    /// Enabled in the constructor and disabled in OnClosed, so it is tied to this dialog's
    /// lifetime.
    /// </summary>
    private PreviewConduit conduit;

    internal MessageDialog2(ModelException modelException)
    {
        base.Title = modelException.Title;
        Size = new Size(400, 250);
        conduit = new PreviewConduit(modelException);
        conduit.Enabled = true;
        // A redraw is needed for the newly enabled conduit to show up; with no active document
        // nothing is redrawn.
        RhinoDoc.ActiveDoc?.Views.Redraw();
        Scrollable scrollable = new Scrollable { Padding = 15 };
        // A 350 label width fits inside the 400-wide dialog minus 15 padding on each side (400 -
        // 30 = 370), so word-wrapped text stays within the scroll area.
        Label label = new Label
        {
            Text = modelException.Message,
            Wrap = WrapMode.Word,
            Width = 350
        };

        scrollable.Content = label;
        base.Content = scrollable;

        base.Closed += OnClosed;
    }

    private void OnClosed(object sender, System.EventArgs e)
    {
        // Without disabling the conduit and redrawing, the yellow highlight would stay in the
        // viewports after the dialog closes.
        conduit.Enabled = false;
        RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    private class PreviewConduit : DisplayConduit
    {
        private ModelException exception;

        internal PreviewConduit(ModelException modelException)
        {
            exception = modelException;
        }

        /// <summary>
        /// Each of the three arrays may be null and is then skipped, so an error can carry any mix
        /// of lines, points and geometry. Including them in the bounds keeps the view's extents and
        /// clipping from cutting the highlight off.
        /// </summary>
        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs cbbea)
        {
            Line[] arrowsForDraw = exception.Lines;
            if (arrowsForDraw != null)
            {
                Line[] array = exception.Lines;
                foreach (Line line in array)
                {
                    cbbea.IncludeBoundingBox(line.BoundingBox);
                }
            }

            if (exception.Points != null) 
            {
                // One box is built over all points at once instead of one box per point.
                cbbea.IncludeBoundingBox(new BoundingBox(exception.Points));
            }

            if (exception.GeometryItems != null)
            {
                GeometryBase[] traceForDraw = exception.GeometryItems;
                foreach (GeometryBase geometryBase in traceForDraw)
                {
                    // A quick box is enough for the view extents.
                    cbbea.IncludeBoundingBox(geometryBase.GetBoundingBox(accurate: false));
                }
            }
        }

        /// <summary>
        /// Runs after document objects are drawn: lines become yellow arrows, points yellow dots
        /// and geometry items yellow wireframes.
        /// </summary>
        protected override void PostDrawObjects(DrawEventArgs dea)
        {
            Line[] arrowsForDraw = exception.Lines;
            if (arrowsForDraw != null)
            {
                Line[] array = exception.Lines;
                foreach (Line line in array)
                {
                    dea.Display.DrawLineArrow(line, System.Drawing.Color.Yellow, 3, 0.25);
                }
            }

            if (exception.Points != null)
            {
                Point3d[] startPointsForDraw = exception.Points;
                foreach (Point3d point in startPointsForDraw)
                {
                    dea.Display.DrawPoint(point, System.Drawing.Color.Yellow);
                }
            }

            if (exception.GeometryItems != null)
            {
                GeometryBase[] traceForDraw = exception.GeometryItems;
                foreach (GeometryBase geometryBase in traceForDraw)
                {
                    PipelineDrawingExtensions.DrawWireframe(dea.Display, geometryBase, System.Drawing.Color.Yellow);
                }
            }
        }
    }
}
