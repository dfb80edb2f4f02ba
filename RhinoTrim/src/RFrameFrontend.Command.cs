/*
 * Interactive commands that move or reorient the frame being edited by prompting in the Rhino
 * viewports. Each wraps its prompts in HideWindow and ShowWindow, and every cancel path calls
 * ShowWindow before returning, so the dialog is not left minimized and busy. Results are assigned
 * through the Origin and axis setters, so each assignment notifies, redraws and marks the frame
 * modified. Rotations either turn two axes about the third by a typed angle, or build one rotation
 * that carries a chosen axis onto a picked direction and apply it to all three axes.
 */
#region Using Directives

using System;
using System.Drawing;

using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

#endregion

#region FrameEditor

internal partial class FrameEditor
{
	#region Public Execute Functions

	public void PickOrigin()
	{
		HideWindow();

		GetPoint getOrigin = new GetPoint();
		getOrigin.SetCommandPrompt(string.Format(StringTable.GetStringFromResource(39884), Name));

		// A cancelled pick leaves the origin unchanged.
		if (getOrigin.Get() == GetResult.Point)
			Origin = getOrigin.Point();

		ShowWindow();
	}

	public void RotateAroundXAxis()
	{
		HideWindow();
		// Carries the current X axis onto a direction picked through GetGeometricVector.
		rotate(0);
		ShowWindow();
	}

	public void RotateAroundYAxis()
	{
		HideWindow();
		rotate(1);
		ShowWindow();
	}

	public void RotateAroundZAxis()
	{
		HideWindow();
		rotate(2);
		ShowWindow();
	}

	/// <summary>
	/// X stays fixed; Y and Z turn about it by the typed angle, positive by the right-hand rule.
	/// Example: 90° turns Y (0,1,0) into (0,0,1) and Z (0,0,1) into (0,-1,0).
	/// </summary>
	public void RotateAngleAroundX()
	{
		HideWindow();
		var angle = getAngle(StringTable.GetStringFromResource(39890));
		if (angle.HasValue)
		{
			// Vector3d is a struct, so Rotate changes these local copies; assigning them back
			// through the setters is what notifies and redraws.
			var y = YAxis;
			var z = ZAxis;

			// Both rotations use the unchanged X axis, so Y and Z turn about the same line.
			y.Rotate((double)angle, this.XAxis);
			z.Rotate((double)angle, this.XAxis);

			this.YAxis = y;
			this.ZAxis = z;
		}
		ShowWindow();
	}

	public void RotateAngleAroundY()
	{
		HideWindow();
		var angle = getAngle(StringTable.GetStringFromResource(39916));
		if (angle.HasValue)
		{
			var x = XAxis;
			var z = ZAxis;

			// Y is not reassigned, so both rotations use the same Y axis.
			x.Rotate((double)angle, this.YAxis);
			z.Rotate((double)angle, this.YAxis);

			this.XAxis = x;
			this.ZAxis = z;
		}
		ShowWindow();
	}

	public void RotateAngleAroundZ()
	{
		HideWindow();
		var angle = getAngle(StringTable.GetStringFromResource(39918));
		if (angle.HasValue)
		{
			var x = XAxis;
			var y = YAxis;

			// Z is not reassigned, so both rotations use the same Z axis.
			x.Rotate((double)angle, this.ZAxis);
			y.Rotate((double)angle, this.ZAxis);

			this.XAxis = x;
			this.YAxis = y;
		}
		ShowWindow();
	}

	public void AlignToLine()
	{
		HideWindow();

		Point3d point;
		Vector3d direction;

		GetPoint getPoint;
		GetOption getOption = new GetOption();
		int option_index = getOption.AddOption(StringTable.GetStringFromResource(39927));
		option_index = getOption.AddOption(StringTable.GetStringFromResource(39821));
		getOption.AddOption(StringTable.GetStringFromResource(39819));
		getOption.SetCommandPrompt(StringTable.GetStringFromResource(39912));
		GetResult get_rc = getOption.Get();

		if (get_rc != GetResult.Option)
		{
			ShowWindow();
			return;
		}

		// Choose a point
		int index = getOption.OptionIndex();
		getPoint = new GetPoint();
		getPoint.SetCommandPrompt(StringTable.GetStringFromResource(39809));
		if (getPoint.Get() != GetResult.Point)
		{
			ShowWindow();
			return;
		}
		point = getPoint.Point();

		// Choose a line
		GetLine getLine = new GetLine();
		getLine.SetFirstPoint(point);
		getLine.SecondPointPrompt = string.Format(StringTable.GetStringFromResource(39854), index == 2 ? StringTable.GetStringFromResource(38988) : index == 1 ? StringTable.GetStringFromResource(38990) : StringTable.GetStringFromResource(39858));
		getLine.AcceptZeroLengthLine = false;
		Line line = Line.Unset;
		// Cancellation is detected by comparing the line against Line.Unset; the result code is
		// not checked.
		getLine.Get(out line);
		if (line == Line.Unset)
		{
			ShowWindow();
			return;
		}
		// Zero-length lines are refused above, so Unitize gets a nonzero vector running from the
		// picked point to the line's second point.
		direction = new Vector3d(line.To - line.From);
		direction.Unitize();
		var axis = index == 2 ? YAxis : index == 1 ? XAxis : ZAxis;
		// The origin moves to the picked point first, so the rotation center is the new origin.
		Origin = point;
		var xform = Transform.Rotation(axis, direction, Origin);
		// All three axes take the same rotation, which keeps the frame rigid while the chosen axis
		// lands on the line direction.
		XAxis = xform * XAxis;
		YAxis = xform * YAxis;
		ZAxis = xform * ZAxis;
		ShowWindow();
	}

	public void AlignToCurveStart()
	{
		HideWindow();

		GetResult get_rc;
		GetOption option = new GetOption();

		option.SetCommandPrompt(StringTable.GetStringFromResource(38984));
		int index = option.AddOption(StringTable.GetStringFromResource(38999));
		index = option.AddOption(StringTable.GetStringFromResource(39021));
		option.AddOption(StringTable.GetStringFromResource(39019));
		get_rc = option.Get();


		if (get_rc != GetResult.Option)
		{
			ShowWindow();
			return;
		}

		index = option.OptionIndex();
		GetObject getObject = new GetObject();

		getObject.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
		getObject.SetCommandPrompt(string.Format(StringTable.GetStringFromResource(39009), index == 2 ? StringTable.GetStringFromResource(38943) : index == 1 ? StringTable.GetStringFromResource(38937) : StringTable.GetStringFromResource(38941)));
		get_rc = getObject.Get();
		if (get_rc != GetResult.Object)
		{
			ShowWindow();
			return;
		}

		// Only the first selected curve is used; its start point becomes the origin and its start
		// tangent the target direction.
		Curve curve = getObject.Object(0).Curve();
		Point3d curvePoint = curve.PointAtStart;
		Vector3d direction = curve.TangentAtStart;

		if (!direction.IsUnitVector)
			direction.Unitize();

		var axis = index == 2 ? YAxis : index == 1 ? XAxis : ZAxis;
		Origin = curvePoint;
		var xform = Transform.Rotation(axis, direction, Origin);
		XAxis = xform * XAxis;
		YAxis = xform * YAxis;
		ZAxis = xform * ZAxis;
		ShowWindow();
	}

	/// <summary>
	/// The point is constrained to the picked curve while an arrow previews the direction at the
	/// cursor; the two toggles change that direction before the selected axis is turned onto it.
	/// </summary>
	public void AlignToCurvePoint()
	{
		GetPoint getPoint;
		OptionToggle flip_vector;
		OptionToggle reverse;

		HideWindow();

		GetOption option = new GetOption();
		option.SetCommandPrompt(StringTable.GetStringFromResource(38939));
		int index = option.AddOption(StringTable.GetStringFromResource(38947));
		index = option.AddOption(StringTable.GetStringFromResource(38969));
		option.AddOption(StringTable.GetStringFromResource(38967));

		GetResult get_result = option.Get();
		if (get_result != GetResult.Option)
		{
			ShowWindow();
			return;
		}

		index = option.OptionIndex();
		GetObject getObject = new GetObject();
		getObject.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
		getObject.SetCommandPrompt(string.Format(StringTable.GetStringFromResource(39117), index == 2 ? StringTable.GetStringFromResource(39141) : index == 1 ? StringTable.GetStringFromResource(39143) : StringTable.GetStringFromResource(39147)));
		get_result = getObject.Get();
		if (get_result != GetResult.Object)
		{
			ShowWindow();
			return;
		}
		var curveObj = getObject.Object(0);
		var curve = curveObj.Curve();

		getPoint = new GetPoint();

		// Constrain picking a point on the curve
		flip_vector = new OptionToggle(false, StringTable.GetStringFromResource(39137), StringTable.GetStringFromResource(39163));
		reverse     = new OptionToggle(false, StringTable.GetStringFromResource(39154), StringTable.GetStringFromResource(39053));
		getPoint.AddOptionToggle(StringTable.GetStringFromResource(39049), ref flip_vector);
		getPoint.AddOptionToggle(StringTable.GetStringFromResource(39043), ref reverse);
		getPoint.Constrain(curve, false);

		getPoint.DynamicDraw += (sender, e) =>
		{

			double t;
			if (curve.ClosestPoint(e.CurrentPoint, out t))
			{
				Point3d curvePoint = curve.PointAt(t);
				Vector3d direction = curve.TangentAt(t);

				// Account for option toggles.
				if (flip_vector.CurrentValue)
				{
					// Crossing with world Z gives a direction perpendicular to both; for tangent
					// (1,0,0) the result is (0,-1,0), and a tangent parallel to Z gives zero,
					// which the tiny check skips.
					direction = Vector3d.CrossProduct(direction, Vector3d.ZAxis);
				}

				if (reverse.CurrentValue)
					direction = direction * -1;

				if (direction.IsTiny(RhinoMath.ZeroTolerance))
					return;

				direction.Unitize();

				e.Display.DrawArrow(new Line(curvePoint, direction, 1), Color.Yellow);
			}
		};

		do
		 {
			// An Option result means a toggle was flipped, so the prompt repeats; any result other
			// than Point or Option cancels.
			get_result = getPoint.Get();
			if ((get_result != GetResult.Point) && (get_result != GetResult.Option))
			{
				ShowWindow();
				return;
			}
		} while (get_result != GetResult.Point);

		Point3d sampleCurvePoint = getPoint.Point();
		double newCurveT;
		// The direction is recomputed exactly as in the preview so the applied direction matches
		// the arrow, but here the zero check uses 0.001.
		if (curve.ClosestPoint(sampleCurvePoint, out newCurveT))
		{
			Point3d newCurvePoint = curve.PointAt(newCurveT);
			Vector3d newDirection = curve.TangentAt(newCurveT);

			// Account for option toggles.
			if (flip_vector.CurrentValue)
			{
				newDirection = Vector3d.CrossProduct(newDirection, Vector3d.ZAxis);
			}

			if (reverse.CurrentValue)
				newDirection = newDirection * -1;

			if (!newDirection.IsTiny(0.001))
			{
				newDirection.Unitize();
				var axis = index == 2 ? YAxis : index == 1 ? XAxis : ZAxis;
				Origin = newCurvePoint;
				var xform = Transform.Rotation(axis, newDirection, Origin);
				XAxis = xform * XAxis;
				YAxis = xform * YAxis;
				ZAxis = xform * ZAxis;
			}
		}
		ShowWindow();
	}

	/// <summary>
	/// Moves the origin to a picked point on a surface or polysurface and turns the Z axis onto the
	/// surface normal there, optionally reversed.
	/// </summary>
	public void AlignToSurfacePoint()
	{
		Brep brep;

		HideWindow();

		GetObject getObject = new GetObject();
		getObject.SetCommandPrompt(StringTable.GetStringFromResource(39067));
		getObject.SubObjectSelect = false;
		getObject.GeometryFilter = Rhino.DocObjects.ObjectType.Surface | Rhino.DocObjects.ObjectType.PolysrfFilter;
		GetResult get_result = getObject.Get();
		if (get_result != GetResult.Object)
		{
			ShowWindow();
			return;
		}

		Rhino.DocObjects.ObjRef objref = getObject.Object(0);
		GeometryBase geometry = objref.Geometry();
		brep = null;

		// Geometry with no brep form is reported on the command line and the command ends with no
		// change.
		if (geometry.HasBrepForm)
		{
			brep = Rhino.Geometry.Brep.TryConvertBrep(geometry);
		}
		else
		{
			RhinoApp.WriteLine(StringTable.GetStringFromResource(39099));
			ShowWindow();
			return;
		}

		GetPoint getPoint = new GetPoint();

		// Constrain picking a point on the brep
		getPoint.Constrain(brep, -1, -1, false);
		getPoint.SetCommandPrompt(StringTable.GetStringFromResource(39249));

		OptionToggle OptFlip = new OptionToggle(false, StringTable.GetStringFromResource(39213), StringTable.GetStringFromResource(39208));
		getPoint.AddOptionToggle(StringTable.GetStringFromResource(39204), ref OptFlip);

		getPoint.DynamicDraw += (sender, e) =>
		{
			Point3d closest_point;
			ComponentIndex component_index;
			double u, v;
			Vector3d surface_normal;
			// Only points within 0.1 of the brep return true; otherwise no arrow is drawn for that
			// cursor position.
			if (brep.ClosestPoint(e.CurrentPoint, out closest_point, out component_index, out u, out v, 0.1, out surface_normal))
			{
				if (OptFlip.CurrentValue)
					surface_normal *= -1;

				e.Display.DrawArrow(new Line(closest_point, closest_point + surface_normal), Color.Yellow, 0, 0.2);
			}
		};

		do
		{
			get_result = getPoint.Get();
			if ((get_result != GetResult.Point) && (get_result != GetResult.Option))
			{
				ShowWindow();
				return;
			}
		} while (get_result != GetResult.Point);

		Point3d origin = Point3d.Unset;
		ComponentIndex ci;
		double s, t;
		Vector3d normal = Vector3d.Unset;

		// The final point gets the same query as the preview; if it fails, the frame is left
		// unchanged.
		if (!brep.ClosestPoint(getPoint.Point(), out origin, out ci, out s, out t, 0.1, out normal))
		{
			ShowWindow();
			return;
		}

		if (OptFlip.CurrentValue)
			normal = normal * -1;

		Origin = origin;
		// Unlike the curve commands, only Z is ever the axis carried onto the normal.
		Transform m_transform = Transform.Rotation(ZAxis, normal, Origin);
		XAxis = m_transform * XAxis;
		YAxis = m_transform * YAxis;
		ZAxis = m_transform * ZAxis;
		ShowWindow();
	}

	#endregion
}

#endregion
