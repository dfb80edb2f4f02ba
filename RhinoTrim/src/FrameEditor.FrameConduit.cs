#region Using Directives


using Rhino;
using Rhino.Display;
using Rhino.Geometry;

#endregion

#region FrameEditor

internal partial class FrameEditor
{
	#region Public Classes

	/// <summary>
	/// The display conduit draws the frame while the form is displayed.
	/// </summary>
	internal class FrameConduit : DisplayConduit
	{
		#region Private Fields

		private FrameEditor _plane_form;

		#endregion

		#region Public Methods

		public FrameConduit(FrameEditor plane_form)
		{
			_plane_form = plane_form;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Allow Rhino to calculate the bounding box of the frame.  This is so it will be seen by the Zoom commands.
		/// </summary>
		protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
		{
			base.CalculateBoundingBox(e);

			// Opposite corners one axis length out from the origin give a box around the unit
			// axes, for example origin (0,0,0) with world axes spans (-1,-1,-1) to (1,1,1).
			Point3d plane_far_corner = _plane_form.Origin + _plane_form.XAxis + _plane_form.YAxis + _plane_form.ZAxis;
			Point3d plane_near_corner = _plane_form.Origin - _plane_form.XAxis - _plane_form.YAxis - _plane_form.ZAxis;
			BoundingBox plane_bbox = new BoundingBox(new Point3d[] { plane_far_corner, plane_near_corner });

			e.IncludeBoundingBox(plane_bbox);
		}

		/// <summary>
		/// Draw the axes.  This uses the PostDrawObjects event because we want to draw it after Rhino has
		/// drawn the visible objects so that it is seen on top of everything.
		/// </summary>
		protected override void PostDrawObjects(DrawEventArgs e)
		{
			base.PostDrawObjects(e);

			RhinoTrimDocument plugin = RhinoTrimDocument.Instance;
			// All three arrows start at the origin and are scaled by the plug-in's arrow length,
			// so they assume unit-length axes.
			Point3d axis_start = _plane_form.Origin;

			// X axis.
			Point3d x_axis_end = _plane_form.Origin + plugin.RFrameAxisArrowLength * _plane_form.XAxis;
			Line x_line = new Line(axis_start, x_axis_end);
			e.Display.DrawLineArrow(x_line, plugin.RFrameXAxisColor, plugin.RFrameAxisArrowThickness, plugin.RFrameAxisArrowSize);

			// Y axis.
			Point3d y_axis_end = _plane_form.Origin + plugin.RFrameAxisArrowLength * _plane_form.YAxis;
			Line y_line = new Line(axis_start, y_axis_end);
			e.Display.DrawLineArrow(y_line, plugin.RFrameYAxisColor, plugin.RFrameAxisArrowThickness, plugin.RFrameAxisArrowSize);

			// Z axis.
			Point3d z_axis_end = _plane_form.Origin + plugin.RFrameAxisArrowLength * _plane_form.ZAxis;
			Line z_line = new Line(axis_start, z_axis_end);
			e.Display.DrawLineArrow(z_line, plugin.RFrameZAxisColor, plugin.RFrameAxisArrowThickness, plugin.RFrameAxisArrowSize);
		}

		#endregion
	}

	#endregion
}

#endregion
