/*
 * Edits a working copy of one coordinate frame, an origin and three axis vectors taken from a
 * FrameCell, while a dialog shows it and a display conduit draws it in the viewports. Each
 * geometry setter skips unchanged values; otherwise it raises change notifications, redraws the
 * views and marks the copy modified. ApplyChanges writes a new RFrame back to the cell only when
 * no component is Unset and, if geometry differs, only after toolpath references to the old frame
 * are cleared. Closing passes through OnWindowClosing, which blocks an invalid frame unless
 * forced, and ConfirmAndClose, which offers to apply pending edits before tearing down.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;

using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using RhinoTrim.Models;
using RhinoTrim.UI.Panels;

using Eto.Forms;

#endregion

#region FrameEditor

internal partial class FrameEditor : PropertyNotifier
{
	#region Fields

	/// <summary>
	/// The cell being edited; Name reads and writes through it at once, while geometry stays in the
	/// fields below until ApplyChanges.
	/// </summary>
	internal FrameCell Source;

	private CoordinateFrameDialog _form;
	private FrameConduit _conduit;
	/// <summary>
	/// Set by RedrawRhinoView whenever a geometry setter changes a value and cleared only by
	/// ApplyChanges; it backs IsSaveButtonEnabled and decides whether ConfirmAndClose asks to save.
	/// </summary>
	private bool _is_modified;
	private Point3d _origin;
	private Vector3d _x_axis;
	private Vector3d _y_axis;
	private Vector3d _z_axis;
	private bool _is_busy;
	/// <summary>
	/// Lets CloseWindow get past the validity check in OnWindowClosing; ConfirmAndClose resets it
	/// to false.
	/// </summary>
	private bool _force_close;

	#endregion

	#region Constructors

	public FrameEditor(FrameCell cell)
	{
		Source = cell;
		var model_frame = cell.Frame;
		FrameId = model_frame.Id;
		_origin = model_frame.Origin;
		_x_axis = model_frame.XDirection;
		_y_axis = model_frame.YDirection;
		_z_axis = model_frame.ZDirection;

		// The conduit holds this editor and reads Origin and the axes on every draw, so it is
		// enabled before the form is shown and the frame appears at once.
		_conduit = new FrameConduit(this);
		_conduit.Enabled = true;

		_form = new CoordinateFrameDialog(this);
		_form.Owner = RhinoEtoApp.MainWindow;
		WidgetFactory.PlaceWindow(_form, RhinoTrimDocument.Instance.RFrameFormLocation.ToPoint());
		_form.Show();

		// Force the model to redraw in case it was being occluded by the form.
		RhinoDoc.ActiveDoc?.Views.Redraw();
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// A null form gives false, because the null-conditional yields null and null == true is false.
	/// </summary>
	public bool IsOpen
	{
		get { return _form?.Visible == true && _form.Loaded; }
	}

	public Guid FrameId { get; private set; }

	public bool IsSaveButtonEnabled
	{
		get { return _is_modified; }
	}

	public Point3d Origin
	{
		get { return _origin; }
		set
		{
			// The equality check keeps repeated identical values from redrawing or marking the
			// frame modified.
			if (_origin != value)
			{
				_origin = value;
				OnPropertyChanged(StringTable.GetStringFromResource(39672));
				OnPropertyChanged(StringTable.GetStringFromResource(39671));
				OnPropertyChanged(StringTable.GetStringFromResource(39567));
				OnPropertyChanged(StringTable.GetStringFromResource(39559));
				RedrawRhinoView();
			}
		}
	}

	public double OriginX
	{
		get { return _origin[0]; }
		set
		{
			// Point3d is a struct held in a field, so the indexer writes straight into the stored
			// origin.
			if (_origin[0] != value)
			{
				_origin[0] = value;
				OnPropertyChanged(StringTable.GetStringFromResource(39583));
				RedrawRhinoView();
			}
		}
	}

	public double OriginY
	{
		get { return _origin[1]; }
		set
		{
			if (_origin[1] != value)
			{
				_origin[1] = value;
				OnPropertyChanged(StringTable.GetStringFromResource(39575));
				RedrawRhinoView();
			}
		}
	}

	public double OriginZ
	{
		get { return _origin[2]; }
		set
		{
			if (_origin[2] != value)
			{
				_origin[2] = value;
				OnPropertyChanged(StringTable.GetStringFromResource(39599));
				RedrawRhinoView();
			}
		}
	}

	public Vector3d XAxis
	{
		get { return _x_axis; }
		set
		{
			// The value is unitized before the comparison, so setting (2,0,0) stores (1,0,0), and
			// when the axis is already (1,0,0) nothing is raised or redrawn.
			if (!value.IsUnitVector)
				value.Unitize();

			if (_x_axis != value)
			{
				_x_axis = value;
				OnPropertyChanged(StringTable.GetStringFromResource(39591));
				RedrawRhinoView();
			}
		}
	}

	public Vector3d YAxis
	{
		get { return _y_axis; }
		set
		{
			if (_y_axis != value)
			{
				_y_axis = value;
				OnPropertyChanged(StringTable.GetStringFromResource(39613));
				RedrawRhinoView();
			}
		}
	}

	public Vector3d ZAxis
	{
		get { return _z_axis; }
		set
		{
			if (_z_axis != value)
			{
				_z_axis = value;
				OnPropertyChanged(StringTable.GetStringFromResource(39611));
				RedrawRhinoView();
			}
		}
	}

	public string Name
	{
		get { return Source.Frame.Label; }
		set
		{
			// A label change goes straight to the cell and refreshes its panel item; it does not
			// set the modified flag or wait for ApplyChanges.
			if (Source.Frame.Label != value)
			{
				Source.Name = value;
				OnPropertyChanged(StringTable.GetStringFromResource(39601));
				RhinoTrimPanel.Instance.RefreshItem(Source);
			}
		}
	}

	public bool IsBusy
	{
		get { return _is_busy; }
		set
		{
			if (_is_busy != value)
			{
				_is_busy = value;
				OnPropertyChanged(StringTable.GetStringFromResource(39758));
			}
		}
	}

	#endregion

	#region Public Methods

	public void CloseWindow(bool force)
	{
		if (_form != null)
		{
			// The flag is stored before Close so the closing handler can read it.
			_force_close = force;
			_form.Close();
		}
	}

	public void ConfirmAndClose()
	{
		// The prompt appears only when there are unapplied edits that could be saved; whatever the
		// answer, the teardown below still runs.
		if (_is_modified && isValid)
		{
			DialogResult result = MessageBox.Show(StringTable.GetStringFromResource(39749), MessageBoxButtons.YesNo, MessageBoxType.Question, MessageBoxDefaultButton.Default);
			if (result == DialogResult.Yes)
				ApplyChanges();
		}

		_conduit.Enabled = false;
		_force_close = false;
		// The window position is stored before Unbind so the next editor opens in the same place.
		RhinoTrimDocument.Instance.RFrameFormLocation = new WindowLocation(_form.Location);
		RhinoTrimDocument.RFrames.ExitEditMode();
		RhinoDoc.ActiveDoc?.Views.Redraw();
		_form?.Unbind();
	}

	public void OnWindowClosing(object sender, CancelEventArgs e)
	{
		if (!_force_close && !isValid)
		{
			e.Cancel = true;
			MessageBox.Show(StringTable.GetStringFromResource(39782), MessageBoxType.Information);
		}
	}

	public void ApplyChanges()
	{
		// Any Unset component stops the update and leaves the cell's frame untouched.
		if (!isValid)
		{
			MessageBox.Show(StringTable.GetStringFromResource(39699), MessageBoxType.Information);
			return;
		}

		RFrame frame = Source.Frame;
		// The new frame keeps the old Id and Label and takes the edited origin and axes.
		RFrame updated_frame = new RFrame(FrameId, frame.Label, _origin, _x_axis, _y_axis, _z_axis);

		// References are cleared only when geometry changed; if ClearRFrameReferences returns
		// false, the method returns early and _is_modified stays true.
		if (frame.Origin != _origin || frame.XDirection != _x_axis || frame.YDirection != _y_axis || frame.ZDirection != _z_axis)
		{
			if (!RhinoTrimDocument.Toolpaths.ClearRFrameReferences(frame, false))
				return;
		}

		Source.Frame = updated_frame;
		RhinoTrimDocument.Toolpaths.RefreshRFrames();
		_is_modified = false;
		OnPropertyChanged(StringTable.GetStringFromResource(39687));
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Every geometry setter funnels through here, so any real change both repaints the conduit and
	/// marks the frame modified.
	/// </summary>
	private void RedrawRhinoView()
	{
		RhinoDoc.ActiveDoc.Views.Redraw();
		_is_modified = true;

		OnPropertyChanged(StringTable.GetStringFromResource(39492));
	}

	private bool isValid
	{
		get
		{
			return _origin != Point3d.Unset &&
				   _x_axis != Vector3d.Unset &&
				   _y_axis != Vector3d.Unset &&
				   _z_axis != Vector3d.Unset;
		}
	}

	private void HideWindow()
	{
		// Minimizing the dialog and focusing the main window lets the viewport prompts that follow
		// get input; IsBusy notifies bindings.
		IsBusy = true;
		_form.Minimize();
		RhinoApp.SetFocusToMainWindow();
	}

	private void ShowWindow()
	{
		_form.BringToFront();
		IsBusy = false;
	}

	/// <summary>
	/// Two-step pick: first a base point, or an option that uses the current Origin, then a second
	/// point giving the direction from it, or an option using the view direction. Returns a unit
	/// vector, or Vector3d.Unset on cancel or zero length. Example: base (0,0,0), second (0,3,4)
	/// gives (0,0.6,0.8).
	/// </summary>
	private Vector3d GetGeometricVector(string axis_name)
	{
		// Get the direction
		GetPoint getOrigin = new GetPoint();
		getOrigin.SetCommandPrompt(Name + StringTable.GetStringFromResource(39504) + axis_name + StringTable.GetStringFromResource(39529));
		int index = getOrigin.AddOption(StringTable.GetStringFromResource(39433));

		Point3d origin_pt;
		GetResult get_origin = getOrigin.Get();
		if (get_origin == Rhino.Input.GetResult.Point)
			origin_pt = getOrigin.Point();
		else if (get_origin == GetResult.Option)
			origin_pt = this.Origin;
		else
			return Vector3d.Unset;



		getOrigin.ClearCommandOptions();
		getOrigin.SetCommandPrompt(Name + StringTable.GetStringFromResource(39504) + axis_name + StringTable.GetStringFromResource(39454));
		getOrigin.SetBasePoint(origin_pt, false);
		getOrigin.DynamicDraw += (sender, e) => e.Display.DrawLine(new Line(origin_pt, e.CurrentPoint), Color.Black);

		int view_plane_index = getOrigin.AddOption(StringTable.GetStringFromResource(39487));
		var get_direction = getOrigin.Get();

		// The user selected a second point, so we can derive the direction from the 2 points.
		if (get_direction == GetResult.Point)
		{
			Vector3d direction = getOrigin.Point() - origin_pt;
			if (direction.IsZero)
				return Vector3d.Unset;
			direction.Unitize();
			return direction;
		}
		else if (get_direction == GetResult.Option)
		{
			// Negating the camera direction gives a vector pointing out of the screen toward the
			// viewer.
			Vector3d direction = -RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.CameraDirection;

			if (direction.IsZero)
				return Vector3d.Unset;

			direction.Unitize();

			return direction;
		}
		else
			return Vector3d.Unset;
	}

	/// <summary>
	/// Index 0 picks X, 1 picks Y and any other value Z; the chosen axis is turned onto a picked
	/// direction, and the same transform is applied to all three axes so they keep their relative
	/// angles.
	/// </summary>
	private void rotate(int axisIndex)
	{
		string prompt;

		switch (axisIndex)
		{
			case 0:
				{
					prompt = StringTable.GetStringFromResource(39478);

					break;
				}
			case 1:
				{
					prompt = StringTable.GetStringFromResource(39472);

					break;
				}
			default:
				{
					prompt = StringTable.GetStringFromResource(39474);

					break;
				}
		}

		Vector3d rotationAxis = GetGeometricVector(prompt);

		if (rotationAxis == Vector3d.Unset)
			return;
		Vector3d tempAxis;

		if (axisIndex == 0)
			tempAxis = XAxis;
		else if (axisIndex == 1)
			tempAxis = YAxis;
		else
			tempAxis = ZAxis;

		// Rotation taking the direction tempAxis onto rotationAxis about Origin; for vectors only
		// the rotational part acts, so the center does not change the axes.
		Transform m_transform = Transform.Rotation( tempAxis, rotationAxis, Origin );

		XAxis = m_transform * XAxis;
		YAxis = m_transform * YAxis;
		ZAxis = m_transform * ZAxis;
	}

	private double? getAngle(string message)
	{
		RhinoApp.SetFocusToMainWindow();
		GetNumber get_number = new GetNumber();
		get_number.SetCommandPrompt(string.Format(StringTable.GetStringFromResource(39628), Name, message));

		// The typed number is taken as degrees and converted to radians, for example 90 becomes
		// π/2 ≈ 1.5708; a cancelled or non-numeric result returns null.
		return get_number.Get() != GetResult.Number ? null : (double?)((Math.PI / 180) * get_number.Number());
	}
	#endregion
}

#endregion
