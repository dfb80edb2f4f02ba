/*
 * Edits the parameters of one toolpath cell in a floating Rhino window and serves as the window's
 * bindable view model. Each property reads or writes a field of CurrentToolpath, raises change
 * notifications through PropertyNotifier and, for edits, marks the form dirty. CreateForm picks a
 * concrete subclass from the toolpath's runtime type. The constructor then either edits the host's
 * toolpath directly, when it already has a preview, or edits a duplicate of it. Calculate hands
 * the working toolpath to the host, runs generation, reports problems in dialogs and re-derives
 * the working toolpath; the Pick and Prompt methods hide the window while the user answers Rhino
 * command-line prompts, and the nested SafetyConduit draws the transfer plane or sphere in the
 * viewports.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using Rhino.UI;
using RhinoTrim.Models;

internal abstract class ToolpathForm : PropertyNotifier
{
	/// <summary>
	/// Viewport preview of the transfer plane or sphere. It is created disabled in the constructor
	/// and disabled again in OnClosed, so it only draws while IsClearanceConduitEnabled turns it
	/// on.
	/// </summary>
	private SafetyConduit clearancePlaneConduit;

	/// <summary>
	/// Toolpath the form edits. While the host's toolpath has a preview it is that same object;
	/// otherwise it is a duplicate, so edits stay off the host until CommitToolpath.
	/// </summary>
	protected Toolpath CurrentToolpath;

	/// <summary>
	/// Cell whose toolpath is edited; CommitToolpath writes the working toolpath back into it.
	/// </summary>
	internal ToolpathCell Host;

	/// <summary>
	/// Window created by the subclass in initForm; most methods call it directly, so it must be set
	/// before the constructor continues.
	/// </summary>
	protected HoleEditorForm Form;

	/// <summary>
	/// Set by MarkDirty on any parameter edit and cleared by CommitToolpath; together with IsLocked
	/// it decides whether saving is offered.
	/// </summary>
	protected bool IsDirty;

	protected bool FormEnabled = true;

	/// <summary>
	/// Holds the forceClose flag only between CloseForm and OnClosed.
	/// </summary>
	protected bool IsClosing;

	private CancellationTokenSource cancellationSource;

	/// <summary>
	/// When true, PromptSafetyDistances keeps the current sphere center instead of moving it to the
	/// centre of the visible geometry. It lives only in this form and is not stored in the
	/// toolpath.
	/// </summary>
	private bool transferSphereCenterLocked;

	internal SafetyConduit ClearancePlaneConduit
	{
		get
		{
			return clearancePlaneConduit;
		}
		set
		{
			clearancePlaneConduit = value;
		}
	}

	/// <summary>
	/// Chooses the editor from the runtime type of the cell's toolpath. The checks run in the order
	/// shown, and the first match wins. Any other toolpath type yields null, so callers must handle
	/// a missing form.
	/// </summary>
	public static ToolpathForm CreateForm(ToolpathCell activeRequest)
	{
		var profileWithTwoAxes = activeRequest.Toolpath as TwoAxisProfileToolpath;

		if (profileWithTwoAxes != null)
		{
			return new CurveOffsetViewModel(activeRequest);
		}

		var profileWithThreeAxes = activeRequest.Toolpath as ThreeAxisProfileToolpath;

		if (profileWithThreeAxes != null)
		{
			return new OffsetOperation(activeRequest);
		}

		if (activeRequest.Toolpath is FiveAxisProfileToolpath)
		{
			return new FiveAxisProfileViewModel(activeRequest);
		}

		if (activeRequest.Toolpath is DiscProfileToolpath)
		{
			return new CurveOffsetViewModel2(activeRequest);
		}

		if (activeRequest.Toolpath is DrillingToolpath)
		{
			return new ToolpathHoleForm(activeRequest);
		}

		return null;
	}

	/// <summary>
	/// Subclasses build their window here and must assign Form, because the constructor uses it
	/// right after this call.
	/// </summary>
	protected abstract void initForm();

	/// <summary>
	/// Feeds IsCalculateButtonEnabled; each subclass decides what makes its parameters complete.
	/// </summary>
	protected abstract bool areParametersValid();

	/// <summary>
	/// Raises two notifications so bound controls such as the save button re-query their state
	/// after an edit.
	/// </summary>
	protected void MarkDirty()
	{
		IsDirty = true;
		OnPropertyChanged(StringTable.gyy(47436));
		OnPropertyChanged(StringTable.gyy(47448));
	}

	/// <summary>
	/// Minimizes the window and disables its controls while the user picks in the viewport;
	/// ResumeForm undoes both.
	/// </summary>
	protected void SuspendForm()
	{
		Form.Minimize();
		FormEnabled = false;
		OnPropertyChanged(StringTable.gyy(47457));
	}

	protected void ResumeForm()
	{
		Form.BringToFront();
		FormEnabled = true;
		OnPropertyChanged(StringTable.gyy(47479));
	}

	/// <summary>
	/// Reports on the command line and cancels cancellationSource. Calculate below passes
	/// CancellationToken.None, so this source plays no part in that call.
	/// </summary>
	internal void OnCancel(object sender, EventArgs e)
	{
		Rhino.RhinoApp.WriteLine(StringTable.gyy(47365));
		cancellationSource.Cancel();
	}

	/// <summary>
	/// Whether the host's toolpath already has a preview decides the working object. A previewed
	/// toolpath is edited in place, which is why IsLocked reads HasPreview. Any other toolpath is
	/// duplicated first, so unsaved edits never reach the host.
	/// </summary>
	internal ToolpathForm(ToolpathCell request)
	{
		Host = request;

		if (Host.Toolpath.HasPreview)
		{
			CurrentToolpath = Host.Toolpath;
		}
		else
		{
			CurrentToolpath = Host.Toolpath.Duplicate(false, true);
		}

		// The conduit is created before initForm so that bindings set up by the subclass can
		// already read IsClearanceConduitEnabled.
		ClearancePlaneConduit = new SafetyConduit(this);
		ClearancePlaneConduit.Enabled = false;

		initForm();
		Form.Owner = RhinoEtoApp.MainWindow;
		// Opens the window where it was last closed, using the location that OnClosed stores in
		// the document.
		WidgetFactory.PlaceWindow(Form, RhinoTrimDocument.Instance.ToolpathFormLocation.ToPoint());
		Form.Show();
	}

	/// <summary>
	/// True only when a window exists, is visible and has finished loading; before initForm or
	/// after closing, it is false.
	/// </summary>
	internal bool IsOpen
	{
		get
		{
			if (Form != null)
			{
				if (Form.Visible)
				{
					return Form.Loaded;
				}
			}

			return false;
		}
	}

	internal bool IsFormEnabled => FormEnabled;

	/// <summary>
	/// Locked means the toolpath has a computed preview. Setting it only flips HasPreview and
	/// raises notifications; it does not clear geometry, which is what Unlock does.
	/// </summary>
	internal bool IsLocked
	{
		get
		{
			return CurrentToolpath.HasPreview;
		}
		set
		{
			bool currentIsLocked = CurrentToolpath.HasPreview;
			bool setIsLocked = value;

			if (currentIsLocked != setIsLocked)
			{
				CurrentToolpath.HasPreview = value;
				OnPropertyChanged(StringTable.gyy(47407));
				OnPropertyChanged(StringTable.gyy(47392));
				OnPropertyChanged(StringTable.gyy(47561));
			}
		}
	}

	/// <summary>
	/// Calculation is offered only on an unlocked toolpath whose subclass reports valid parameters.
	/// </summary>
	internal bool IsCalculateButtonEnabled
	{
		get
		{
			return !IsLocked && areParametersValid();
		}
	}

	internal bool IsSaveButtonEnabled
	{
		get
		{
			return !IsLocked && IsDirty;
		}
	}

	/// <summary>
	/// Toggles the conduit and redraws the active document's views so the preview appears or
	/// vanishes at once. Setting the same value again does nothing.
	/// </summary>
	internal bool IsClearanceConduitEnabled
	{
		get
		{
			return ClearancePlaneConduit.Enabled;
		}
		set
		{
			bool currentEnabled = ClearancePlaneConduit.Enabled;
			bool requestedValue = value;

			if (currentEnabled != requestedValue)
			{
				ClearancePlaneConduit.Enabled = value;
				OnPropertyChanged(StringTable.gyy(47573));
				Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
			}
		}
	}

	/// <summary>
	/// Records forceClose before Form.Close so that code running during the close can read
	/// IsClosing; OnClosed resets it to false.
	/// </summary>
	internal void CloseForm(bool forceClose)
	{
		if (Form != null)
		{
			IsClosing = forceClose;
			Form.Close();
		}
	}

	/// <summary>
	/// Tidies up after the window closes. It hides the preview conduit, stores the window location
	/// for the next form, and ends the active toolpath session. It redraws only when a document is
	/// open, then unbinds the window.
	/// </summary>
	internal virtual void OnClosed()
	{
		ClearancePlaneConduit.Enabled = false;
		IsClosing = false;

		RhinoTrimDocument.Instance.ToolpathFormLocation = new WindowLocation(Form.Location);
		RhinoTrimDocument.Toolpaths.ResetActiveSession();

		var activeDoc = Rhino.RhinoDoc.ActiveDoc;

		if (activeDoc != null)
		{
			activeDoc.Views.Redraw();
		}

		Form?.Unbind();
	}

	/// <summary>
	/// Discards the computed result: it clears the working toolpath, replaces it with a fresh
	/// duplicate of the host's toolpath, and removes the host's preview from the viewport.
	/// </summary>
	internal virtual void Unlock()
	{
		CurrentToolpath.Clear();

		var newToolpath = Host.Toolpath.Duplicate(false, true);
		CurrentToolpath = newToolpath;

		OnPropertyChanged(StringTable.gyy(47615));
		OnPropertyChanged(StringTable.gyy(47600));

		RhinoTrimDocument.Toolpaths.ClearPreviewFor(Host);
		Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
	}

	/// <summary>
	/// Hands the working toolpath to the host and clears IsDirty. From then on, CurrentToolpath and
	/// Host.Toolpath are the same object until Calculate or Unlock replace the working one.
	/// </summary>
	internal void CommitToolpath()
	{
		ToolpathCell getRequest = Host;
		Toolpath getToolpath = CurrentToolpath;

		IsDirty = false;
		getRequest.Toolpath = getToolpath;
		OnPropertyChanged(StringTable.gyy(47513));
	}

	/// <summary>
	/// Commit must run first because generation works on Host.Toolpath. The form is disabled and a
	/// notification is raised so the window reflects the busy state while Generate runs.
	/// </summary>
	internal void Calculate()
	{
		CommitToolpath();
		FormEnabled = false;
		OnPropertyChanged(StringTable.gyy(47525));

		try
		{
			// Generate returns a list of input problems rather than throwing. A null or empty list
			// means no warnings; otherwise the count is logged and each problem opens its own
			// dialog, one after another.
			InputException[] paths = Host.Toolpath.Generate(CancellationToken.None);

			if (paths != null)
			{
				if (paths.Length != 0)
				{
					Rhino.RhinoApp.WriteLine(string.Format(StringTable.gyy(47547), paths.Length));

					foreach (var path in paths)
					{
						var calcDialog = new MessageDialog2(path);
						calcDialog.ShowSemiModal(Rhino.RhinoDoc.ActiveDoc, Form);
					}
				}
			}
		}
		catch (ModelException ce)
		{
			Host.Toolpath.Clear();
			var calcError = new MessageDialog2(ce);
			calcError.ShowSemiModal(Rhino.RhinoDoc.ActiveDoc, Form);
		}
		catch (Exception)
		{
			Host.Toolpath.Clear();
			var nonGeometric = new MessageDialog(StringTable.gyy(48724));
			nonGeometric.ShowModal();
		}

		FormEnabled = true;
		OnPropertyChanged(StringTable.gyy(47525));

		// A successful run leaves a preview, so the form keeps editing the host's toolpath and
		// shows its cell. Without a preview, a new duplicate is made, so later edits again stay
		// off the host until the next commit.
		if (Host.Toolpath.HasPreview)
		{
			CurrentToolpath = Host.Toolpath;
			OnPropertyChanged(StringTable.gyy(48647));
			OnPropertyChanged(StringTable.gyy(48664));
			RhinoTrimDocument.Toolpaths.ShowCell(Host);
		}
		else
		{
			CurrentToolpath = Host.Toolpath.Duplicate(false, true);
		}
	}

	/// <summary>
	/// isEnabled decides whether the assignment is actually removed. The ToolId property resets the
	/// working toolpath's StartId, and the host's StartId is reset to match. Both toolpaths are
	/// cleared either way, so any generated result is dropped even when isEnabled is false.
	/// </summary>
	internal void ClearToolAssignment(bool isEnabled)
	{
		string statusString = string.Format(StringTable.gyy(48673), isEnabled);
		Rhino.RhinoApp.WriteLine(statusString);

		if (isEnabled)
		{
			ToolId = Guid.Empty;
		}

		CurrentToolpath.Clear();

		if (isEnabled)
		{
			Host.Toolpath.StartId = Guid.Empty;
		}

		Host.Toolpath.Clear();

		OnPropertyChanged(StringTable.gyy(48839));
		OnPropertyChanged(StringTable.gyy(48862));
		OnPropertyChanged(StringTable.gyy(48855));
	}

	/// <summary>
	/// Same pattern as ClearToolAssignment, for the frame ID stored in EndId on both the working
	/// and the host toolpath.
	/// </summary>
	internal void ClearRFrameAssignment(bool isEnabled)
	{
		if (isEnabled)
		{
			RFrameId = Guid.Empty;
		}

		CurrentToolpath.Clear();

		if (isEnabled)
		{
			Host.Toolpath.EndId = Guid.Empty;
		}

		Host.Toolpath.Clear();

		OnPropertyChanged(StringTable.gyy(48888));
		OnPropertyChanged(StringTable.gyy(48881));
		OnPropertyChanged(StringTable.gyy(48778));
	}

	/// <summary>
	/// Same pattern for the machine. MachineId is stored in the toolpath's ToolId field, so that
	/// field is reset on the host as well.
	/// </summary>
	internal void ClearMachineAssignment(bool isEnabled)
	{
		if (isEnabled)
		{
			MachineId = Guid.Empty;
		}

		CurrentToolpath.Clear();

		if (isEnabled)
		{
			Host.Toolpath.ToolId = Guid.Empty;
		}

		Host.Toolpath.Clear();

		OnPropertyChanged(StringTable.gyy(48787));
		OnPropertyChanged(StringTable.gyy(48805));
		OnPropertyChanged(StringTable.gyy(48830));
	}

	/// <summary>
	/// The outer loop runs once; each break leads to ResumeForm, so the window comes back whether
	/// the pick succeeds or is cancelled.
	/// </summary>
	internal void PickSafetyGeometry()
	{
		while (true)
		{
			SuspendForm();
			Form.Minimize();

			var getPoint = new Rhino.Input.Custom.GetPoint();

			switch (SafetyGeometryType)
			{
				case SafetyGeometry.Plane:
				{
					// The preview plane spans the X and Y range of the visible geometry, so it
					// covers the model during the pick.
					Rhino.Geometry.BoundingBox planeBox = CurveGeometryHelpers.GetVisibleBoundingBox();
					getPoint.SetCommandPrompt(StringTable.gyy(48967));
					getPoint.DynamicDraw += delegate (object sender, Rhino.Input.Custom.GetPointDrawEventArgs e)
					{
						// With a reference frame, the cursor is converted into frame coordinates
						// and the plane is built at that local Z. It is then mapped back to world
						// space with InverseTransform, so the preview tilts with the frame.
						if (UseRFrameForTransferHeight)
						{
							Rhino.Geometry.Point3d zValue = RFrame.ToLocal(e.CurrentPoint);

							double height = zValue[2];

							Rhino.Geometry.Plane plane = new Rhino.Geometry.Plane(new Rhino.Geometry.Point3d(0.0, 0.0, height), Rhino.Geometry.Vector3d.ZAxis);

							Rhino.Geometry.PlaneSurface planeSurface = new Rhino.Geometry.PlaneSurface(plane, new Rhino.Geometry.Interval(planeBox.Min[0], planeBox.Max[0]), new Rhino.Geometry.Interval(planeBox.Min[1], planeBox.Max[1]));
							planeSurface.Transform(RFrame.InverseTransform);
							e.Display.DrawSurface(planeSurface, RhinoTrimDocument.Instance.TransferColor, 1);
							return;
						}
						// Without a frame, the plane is horizontal at the cursor's world Z.
						Rhino.Geometry.Plane plane2 = new Rhino.Geometry.Plane(new Rhino.Geometry.Point3d(0.0, 0.0, e.CurrentPoint[2]), Rhino.Geometry.Vector3d.ZAxis);
						Rhino.Geometry.PlaneSurface planeSurface2 = new Rhino.Geometry.PlaneSurface(plane2, new Rhino.Geometry.Interval(planeBox.Min[0], planeBox.Max[0]), new Rhino.Geometry.Interval(planeBox.Min[1], planeBox.Max[1]));
						e.Display.DrawSurface(planeSurface2, RhinoTrimDocument.Instance.TransferColor, 1);
					};

					if (getPoint.Get() != Rhino.Input.GetResult.Point)
					{
						break;
					}

					Rhino.Geometry.Point3d point = getPoint.Point();
					// The picked world point is passed through the chosen frame's ToLocal, and its
					// Z is stored as the height. The conduit later draws that height back through
					// InverseTransform.
					Rhino.Geometry.Point3d localPoint = (UseRFrameForTransferHeight ? RFrame : RhinoTrim.Models.RFrame.World).ToLocal(point);
					TransferPlaneHeight = localPoint[2];
					break;
				}
				// The sphere is centred on the current TransferSphereCenter, and the cursor sets
				// the radius. For example, a center of (0,0,0) and a picked point of (3,4,0) give
				// radius 5.
				case SafetyGeometry.Sphere:
				{
					getPoint.AddOption(StringTable.gyy(49014));
					getPoint.SetBasePoint(TransferSphereCenter, true);
					getPoint.DynamicDraw += DrawSphereFeedback;

					while (true)
					{
						Rhino.Input.GetResult point = getPoint.Get();

						if (point == Rhino.Input.GetResult.Point)
						{
							TransferSphereRadius = TransferSphereCenter.DistanceTo(getPoint.Point());
							break;
						}

						// Cancel or any other result leaves the radius unchanged. The prompt's
						// option moves the center to the middle of the visible geometry and asks
						// again.
						if (point != Rhino.Input.GetResult.Option)
						{
							break;
						}

						TransferSphereCenter = CurveGeometryHelpers.GetVisibleBoundingBox().Center;
						getPoint.SetBasePoint(TransferSphereCenter, true);
					}

					break;
				}
				default:
				{
					break;
				}
			}

			break;
		}

		ResumeForm();
	}

	/// <summary>
	/// Asks for one offset and turns it into a plane height or a sphere radius, depending on
	/// SafetyGeometryType. The suggested default is the document-wide transfer height, not the
	/// toolpath's.
	/// </summary>
	internal void PromptSafetyDistances()
	{
		while (true)
		{
			SuspendForm();
			Form.Minimize();
			var getNumber = new Rhino.Input.Custom.GetNumber();
			getNumber.SetCommandPrompt(StringTable.gyy(48907));
			getNumber.SetDefaultNumber(RhinoTrimDocument.Instance.TransferPlaneHeight);

			if (getNumber.Get() != Rhino.Input.GetResult.Number)
			{
				break;
			}

			switch (SafetyGeometryType)
			{
				case SafetyGeometry.Plane:
				{
					RhinoTrim.Models.RFrame referenceFrame =
						UseRFrameForTransferHeight ? RFrame : RhinoTrim.Models.RFrame.World;
					// Height is measured up from the topmost height reported by the chosen frame:
					// a topmost height of 20 and an entry of 5 give 25.
					double newHeight = referenceFrame.GetTopmostHeight() + getNumber.Number();
					TransferPlaneHeight = newHeight;
					break;
				}
				case SafetyGeometry.Sphere:
				{
					double maxDist = 0.0;
					Rhino.Geometry.BoundingBox boundingBox = CurveGeometryHelpers.GetVisibleBoundingBox();

					// Unless locked, the center moves to the middle of the visible bounding box
					// before distances are measured.
					if (!transferSphereCenterLocked)
					{
						TransferSphereCenter = boundingBox.Center;
					}

					// maxDist is the distance from the center to the farthest corner of the
					// visible bounding box. For a box from (0,0,0) to (2,2,1) with center
					// (1,1,0.5), each corner lies 1.5 away.
					maxDist = boundingBox.GetCorners().Select(DistanceToSphereCenter).Max();
					double minStep = UnitConverter.ConvertToMillimeters(0.025);
					double step = 0.25 * maxDist;
					int[] layerIndices = (from layer in Rhino.RhinoDoc.ActiveDoc.Layers
										  where layer.IsVisible
										  select layer.Index).ToArray();
					Rhino.Geometry.BoundingBox[] boundingBoxes =
						(from obj in Rhino.RhinoDoc.ActiveDoc.Objects
						 where CurveGeometryHelpers.IsVisibleInLayers(obj, layerIndices)
						 select obj.Geometry.GetBoundingBox(true)).ToArray();

					while (step > minStep)
					{
						bool allInside = boundingBoxes.All(delegate (Rhino.Geometry.BoundingBox tempBox)
						{
							Rhino.Geometry.Point3d[] corners = tempBox.GetCorners();

							return corners.All(delegate (Rhino.Geometry.Point3d point3d)
							{
								return TransferSphereCenter.DistanceTo(point3d) < maxDist;
							});
						});

						if (allInside)
						{
							break;
						}

						step *= 0.5;
					}

					// The entered number is added as clearance beyond the geometry: with maxDist
					// 1.5 and an entry of 10, the radius becomes 11.5.
					TransferSphereRadius = maxDist + getNumber.Number();
					break;
				}
				default:
				{
					break;
				}
			}

			break;
		}

		ResumeForm();
	}

	/// <summary>
	/// Sets only the sphere center; the radius keeps its value. Cancelling leaves the center
	/// unchanged.
	/// </summary>
	internal void PickSphereCenter()
	{
		while (true)
		{
			SuspendForm();
			Form.Minimize();
			var getPoint = new Rhino.Input.Custom.GetPoint();
			getPoint.SetCommandPrompt(StringTable.gyy(49093));

			if (getPoint.Get() != Rhino.Input.GetResult.Point)
			{
				break;
			}

			Rhino.Geometry.Point3d point = getPoint.Point();
			TransferSphereCenter = point;

			break;
		}

		ResumeForm();
	}

	/// <summary>
	/// A rename also renames the host cell at once, without waiting for a commit, and does not mark
	/// the form dirty.
	/// </summary>
	internal string Name
	{
		get
		{
			return CurrentToolpath.Name;
		}
		set
		{
			bool notSameName = CurrentToolpath.Name != value;

			if (notSameName)
			{
				Host.Name = value;
				CurrentToolpath.Name = value;
				OnPropertyChanged(StringTable.gyy(49146));
			}
		}
	}

	/// <summary>
	/// The frame ID is kept in the toolpath's EndId field. Guid.Empty means no stored frame, so
	/// RFrame builds a one-time frame from Origin and ZAxis. A change notifies the frame-related
	/// bindings and calls the RFrameChange hook before marking the form dirty.
	/// </summary>
	internal Guid RFrameId
	{
		get
		{
			return CurrentToolpath.EndId;
		}
		set
		{
			bool notSameReferenceFrame = CurrentToolpath.EndId != value;

			if (notSameReferenceFrame)
			{
				CurrentToolpath.EndId = value;
				OnPropertyChanged(StringTable.gyy(49143));
				OnPropertyChanged(StringTable.gyy(49032));
				OnPropertyChanged(StringTable.gyy(49060));
				OnPropertyChanged(StringTable.gyy(48206));
				OnPropertyChanged(StringTable.gyy(48215));
				RFrameChange();
				MarkDirty();
			}
		}
	}

	internal bool IsOneTimeRFrameEnabled
	{
		get
		{
			return RFrameId == Guid.Empty;
		}
	}

	/// <summary>
	/// Origin is the toolpath's StartPoint and serves as the origin of the one-time frame.
	/// </summary>
	internal Rhino.Geometry.Point3d Origin
	{
		get
		{
			return CurrentToolpath.StartPoint;
		}
		set
		{
			bool notSameLocation = CurrentToolpath.StartPoint != value;

			if (notSameLocation)
			{
				CurrentToolpath.StartPoint = value;
				OnPropertyChanged(StringTable.gyy(48254));
				MarkDirty();
			}
		}
	}

	internal void PickOrigin()
	{
		while (true)
		{
			SuspendForm();
			Form.Minimize();
			var getPoint = new Rhino.Input.Custom.GetPoint();
			getPoint.SetCommandPrompt(StringTable.gyy(48245));

			if (getPoint.Get() != Rhino.Input.GetResult.Point)
			{
				break;
			}

			Rhino.Geometry.Point3d point = getPoint.Point();
			Origin = (point);
			break;
		}

		ResumeForm();
	}

	/// <summary>
	/// The value is unitized before the comparison, so setting (0,0,5) when the axis is already
	/// (0,0,1) counts as no change.
	/// </summary>
	internal Rhino.Geometry.Vector3d ZAxis
	{
		get
		{
			return CurrentToolpath.Axis;
		}
		set
		{
			Rhino.Geometry.Vector3d unitizedVector = value;
			unitizedVector.Unitize();

			bool foo = CurrentToolpath.Axis != unitizedVector;

			if (foo)
			{
				CurrentToolpath.Axis = unitizedVector;
				OnPropertyChanged(StringTable.gyy(48133));
				OnPropertyChanged(StringTable.gyy(48131));
				RFrameChange();
				MarkDirty();
			}
		}
	}

	/// <summary>
	/// Takes two points that define the axis. At either prompt, the option sets world Z instead.
	/// For example, a base of (1,1,0) and an end of (1,1,4) give (0,0,4), which unitizes to
	/// (0,0,1).
	/// </summary>
	internal void PickZAxis()
	{
		while (true)
		{
			SuspendForm();
			Form.Minimize();
			var getPoint = new Rhino.Input.Custom.GetPoint();
			getPoint.SetCommandPrompt(StringTable.gyy(48154));
			getPoint.AddOption(StringTable.gyy(48164));
			Rhino.Input.GetResult vector = getPoint.Get();

			if (vector == Rhino.Input.GetResult.Option)
			{
				ZAxis = (Rhino.Geometry.Vector3d.ZAxis);
				break;
			}

			if (vector != Rhino.Input.GetResult.Point)
			{
				break;
			}


			// The base point is held in an object that the draw callback captures, so the
			// rubber-band line starts at the first pick.
			var baseOfVector = new
			{
				basePt = getPoint.Point()
			};

			getPoint.SetCommandPrompt(StringTable.gyy(48162));
			getPoint.SetBasePoint(baseOfVector.basePt, false);
			getPoint.DynamicDraw += delegate (object sender, Rhino.Input.Custom.GetPointDrawEventArgs e)
			{
				e.Display.DrawLine(new Rhino.Geometry.Line(baseOfVector.basePt, e.CurrentPoint), Color.Black);
			};
			vector = getPoint.Get();

			if (vector == Rhino.Input.GetResult.Option)
			{
				ZAxis = (Rhino.Geometry.Vector3d.ZAxis);
				break;
			}

			if (vector != Rhino.Input.GetResult.Point)
			{
				break;
			}

			Rhino.Geometry.Point3d point = getPoint.Point();
			Rhino.Geometry.Vector3d direction = point - baseOfVector.basePt;

			// Two equal points give no direction, so the axis stays as it was.
			if (direction.IsZero)
			{
				break;
			}

			direction.Unitize();
			ZAxis = (direction);
			break;
		}

		ResumeForm();
	}

	/// <summary>
	/// A new frame is built on every read while no stored frame is chosen; otherwise the frame is
	/// looked up by ID in the document.
	/// </summary>
	internal RhinoTrim.Models.RFrame RFrame
	{
		get
		{
			if (RFrameId == Guid.Empty)
			{
				return new RhinoTrim.Models.RFrame(Origin, ZAxis);
			}
			return RhinoTrimDocument.RFrames.FindFrame(RFrameId);
		}
	}

	/// <summary>
	/// Hook that subclasses override to react when the frame ID or the axis changes; the base does
	/// nothing.
	/// </summary>
	internal virtual void RFrameChange()
	{
	}

	/// <summary>
	/// The machine ID is kept in the toolpath's ToolId field.
	/// </summary>
	internal Guid MachineId
	{
		get
		{
			return CurrentToolpath.ToolId;
		}
		set
		{
			if (CurrentToolpath.ToolId != value)
			{
				CurrentToolpath.ToolId = value;
				OnPropertyChanged(StringTable.gyy(48324));
				OnPropertyChanged(StringTable.gyy(48350));
				MarkDirty();
			}
		}
	}

	internal Machine Machine
	{
		get
		{
			return RhinoTrimDocument.Machines.FindMachine(MachineId);
		}
	}

	internal void ClearMachine()
	{
		MachineId = Guid.Empty;
	}

	/// <summary>
	/// The tool ID is kept in the toolpath's StartId field; Tool below resolves it through the
	/// document's tool list.
	/// </summary>
	internal Guid ToolId
	{
		get
		{
			return CurrentToolpath.StartId;
		}
		set
		{
			bool notSameToolID = CurrentToolpath.StartId != value;

			if (notSameToolID)
			{
				CurrentToolpath.StartId = value;
				OnPropertyChanged(StringTable.gyy(48358));
				MarkDirty();
			}
		}
	}

	internal Tool Tool
	{
		get
		{
			return RhinoTrimDocument.Tools.FindTool(ToolId);
		}
	}

	/// <summary>
	/// This and the following feed-rate properties write into the toolpath's SpeedProfile, and each
	/// one raises a notification and marks the form dirty only when the value changes.
	/// </summary>
	internal SpindleDirection SpindleDir
	{
		get
		{
			return CurrentToolpath.SpeedProfile.SpindleDir;
		}
		set
		{
			SpindleDirection tempDirection = CurrentToolpath.SpeedProfile.SpindleDir;
			SpindleDirection requestedDirection = value;

			if (tempDirection != requestedDirection)
			{
				CurrentToolpath.SpeedProfile.SpindleDir = value;
				OnPropertyChanged(StringTable.gyy(48381));
				MarkDirty();
			}
		}
	}

	internal double SpindleRate
	{
		get
		{
			return CurrentToolpath.SpeedProfile.SpindleRate;
		}
		set
		{
			var previousValue = CurrentToolpath.SpeedProfile.SpindleRate;
			var requestedValue = value;

			if (previousValue != requestedValue)
			{
				CurrentToolpath.SpeedProfile.SpindleRate = value;
				OnPropertyChanged(StringTable.gyy(48368));
				MarkDirty();
			}
		}
	}

	internal double CuttingRate
	{
		get
		{
			return CurrentToolpath.SpeedProfile.CuttingRate;
		}
		set
		{
			var previousValue = CurrentToolpath.SpeedProfile.CuttingRate;
			var requestedValue = value;

			if (previousValue != requestedValue)
			{
				CurrentToolpath.SpeedProfile.CuttingRate = value;
				OnPropertyChanged(StringTable.gyy(48260));
				MarkDirty();
			}
		}
	}

	internal double PlungingRate
	{
		get
		{
			return CurrentToolpath.SpeedProfile.PlungingRate;
		}
		set
		{
			var previousValue = CurrentToolpath.SpeedProfile.PlungingRate;
			var requestedValue = value;

			if (previousValue != requestedValue)
			{
				CurrentToolpath.SpeedProfile.PlungingRate = value;
				OnPropertyChanged(StringTable.gyy(48280));
				MarkDirty();
			}
		}
	}

	internal double LeadsRate
	{
		get
		{
			return CurrentToolpath.SpeedProfile.LeadsRate;
		}
		set
		{
			var previousValue = CurrentToolpath.SpeedProfile.LeadsRate;
			var requestedValue = value;

			if (previousValue != requestedValue)
			{
				CurrentToolpath.SpeedProfile.LeadsRate = value;
				OnPropertyChanged(StringTable.gyy(48301));
				MarkDirty();
			}
		}
	}

	internal double TransferRate
	{
		get
		{
			return CurrentToolpath.SpeedProfile.TransferRate;
		}
		set
		{
			var previousValue = CurrentToolpath.SpeedProfile.TransferRate;
			var requestedValue = value;

			if (previousValue != requestedValue)
			{
				CurrentToolpath.SpeedProfile.TransferRate = value;
				OnPropertyChanged(StringTable.gyy(48295));
				MarkDirty();
			}
		}
	}

	internal bool RapidTransfer
	{
		get
		{
			return CurrentToolpath.SpeedProfile.RapidTransfer;
		}
		set
		{
			var previousValue = CurrentToolpath.SpeedProfile.RapidTransfer;
			var requestedValue = value;

			if (previousValue != requestedValue)
			{
				CurrentToolpath.SpeedProfile.RapidTransfer = value;
				OnPropertyChanged(StringTable.gyy(48308));
				MarkDirty();
			}
		}
	}

	/// <summary>
	/// Safety settings that change the preview also redraw the views, so the conduit shows the new
	/// shape at once.
	/// </summary>
	internal SafetyGeometry SafetyGeometryType
	{
		get
		{
			return CurrentToolpath.SafetySettings.Type;
		}
		set
		{
			SafetyGeometry currentType = CurrentToolpath.SafetySettings.Type;
			SafetyGeometry requestedType = value;

			if (currentType != requestedType)
			{
				CurrentToolpath.SafetySettings.Type = value;
				OnPropertyChanged(StringTable.gyy(48458));
				MarkDirty();
				Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
			}

		}
	}

	internal double TransferPlaneHeight
	{
		get
		{
			return CurrentToolpath.SafetySettings.TransferHeight;
		}
		set
		{
			var currentHeight = CurrentToolpath.SafetySettings.TransferHeight;
			var requestedHeight = value;

			if (currentHeight != requestedHeight)
			{
				CurrentToolpath.SafetySettings.TransferHeight = value;
				OnPropertyChanged(StringTable.gyy(48469));
				MarkDirty();
				Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
			}
		}
	}

	internal Rhino.Geometry.Point3d TransferSphereCenter
	{
		get
		{
			return CurrentToolpath.SafetySettings.SphereCenter;
		}
		set
		{
			bool notSameCenter = CurrentToolpath.SafetySettings.SphereCenter != value;

			if (notSameCenter)
			{
				CurrentToolpath.SafetySettings.SphereCenter = (value);
				OnPropertyChanged(StringTable.gyy(48481));
				MarkDirty();
				Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
			}
		}
	}

	/// <summary>
	/// Only raises a notification; it neither marks the form dirty nor redraws, as no saved data
	/// changes.
	/// </summary>
	internal bool IsTransferSphereCenterLocked
	{
		get
		{
			return transferSphereCenterLocked;
		}
		set
		{
			bool currentStatus = transferSphereCenterLocked;
			bool requestedStatus = value;

			if (currentStatus != requestedStatus)
			{
				transferSphereCenterLocked = value;
				OnPropertyChanged(StringTable.gyy(48398));
			}
		}
	}

	internal double TransferSphereRadius
	{
		get
		{
			return CurrentToolpath.SafetySettings.SphereRadius;
		}
		set
		{
			double currentRadius = CurrentToolpath.SafetySettings.SphereRadius;
			double requestedRadius = value;

			if (currentRadius != requestedRadius)
			{
				CurrentToolpath.SafetySettings.SphereRadius = value;
				OnPropertyChanged(StringTable.gyy(48403));
				MarkDirty();
				Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
			}
		}
	}

	internal abstract bool IsSafetyGeometryTypeEnabled { get; }

	internal abstract bool IsUseRFrameForTransferHeightEnabled { get; }

	internal abstract bool IsApproachDistanceEnabled { get; }

	internal abstract bool IsRetractDistanceEnabled { get; }

	/// <summary>
	/// Switching the reference changes how TransferPlaneHeight is read, so bindings that depend on
	/// the frame are notified too.
	/// </summary>
	internal bool UseRFrameForTransferHeight
	{
		get
		{
			return CurrentToolpath.SafetySettings.UseRFrame;
		}
		set
		{
			bool currentMode = CurrentToolpath.SafetySettings.UseRFrame;
			bool requestedMode = value;

			if (currentMode != requestedMode)
			{
				CurrentToolpath.SafetySettings.UseRFrame = value;
				OnPropertyChanged(StringTable.gyy(48440));
				OnPropertyChanged(StringTable.gyy(48579));
				OnPropertyChanged(StringTable.gyy(48613));
				MarkDirty();
				Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
			}
		}
	}

	/// <summary>
	/// Plunge, approach and retract distances are not drawn by the conduit, so these setters mark
	/// the form dirty without redrawing.
	/// </summary>
	internal double PlungeDistance
	{
		get
		{
			return CurrentToolpath.SafetySettings.PlungeDistance;
		}
		set
		{
			var currentDistance = CurrentToolpath.SafetySettings.PlungeDistance;
			var requestedDistance = value;

			if (currentDistance != requestedDistance)
			{
				CurrentToolpath.SafetySettings.PlungeDistance = value;
				OnPropertyChanged(StringTable.gyy(48526));
				MarkDirty();
			}
		}
	}

	internal double ApproachDistance
	{
		get
		{
			return CurrentToolpath.SafetySettings.ApproachDistance;
		}
		set
		{
			var currentDistance = CurrentToolpath.SafetySettings.ApproachDistance;
			var requestedDistance = value;

			if (currentDistance != requestedDistance)
			{
				CurrentToolpath.SafetySettings.ApproachDistance = value;
				OnPropertyChanged(StringTable.gyy(48541));
				MarkDirty();
			}
		}
	}

	internal double RetractDistance
	{
		get
		{
			return CurrentToolpath.SafetySettings.RetractDistance;
		}
		set
		{
			var currentDistance = CurrentToolpath.SafetySettings.RetractDistance;
			var requestedDistance = value;

			if (currentDistance != requestedDistance)
			{
				CurrentToolpath.SafetySettings.RetractDistance = value;
				OnPropertyChanged(StringTable.gyy(48558));
				MarkDirty();
			}
		}
	}

	/// <summary>
	/// Display conduit that reads the owning form's safety settings on each redraw; it stores no
	/// settings of its own.
	/// </summary>
	internal class SafetyConduit : Rhino.Display.DisplayConduit
	{
		private ToolpathForm owner;
		private Rhino.Geometry.PlaneSurface previewSurface;
		private Rhino.Geometry.Sphere previewSphere;

		internal SafetyConduit(ToolpathForm toolpathForm)
		{
			owner = toolpathForm;
		}

		/// <summary>
		/// Builds the preview geometry here and caches it, so the viewport's extents include it and
		/// PostDrawObjects can draw what was last stored. The plane is laid out in the chosen frame
		/// at TransferPlaneHeight, spans the visible geometry's X and Y range, and is mapped back
		/// to world space.
		/// </summary>
		protected override void CalculateBoundingBox(Rhino.Display.CalculateBoundingBoxEventArgs e)
		{
			base.CalculateBoundingBox(e);

			switch (owner.SafetyGeometryType)
			{
				case SafetyGeometry.Plane:
				{
					RhinoTrim.Models.RFrame origin = owner.UseRFrameForTransferHeight ? owner.RFrame : RhinoTrim.Models.RFrame.World;
					Rhino.Geometry.BoundingBox boundingBox = CurveGeometryHelpers.GetVisibleBoundingBox();
					var plane = new Rhino.Geometry.Plane(new Rhino.Geometry.Point3d(0.0, 0.0, owner.TransferPlaneHeight), Rhino.Geometry.Vector3d.ZAxis);

					Rhino.Geometry.PlaneSurface planeSurface = new Rhino.Geometry.PlaneSurface(plane, new Rhino.Geometry.Interval(boundingBox.Min[0], boundingBox.Max[0]), new Rhino.Geometry.Interval(boundingBox.Min[1], boundingBox.Max[1]));
					planeSurface.Transform(origin.InverseTransform);
					previewSurface = planeSurface;
					e.IncludeBoundingBox(previewSurface.GetBoundingBox(false));
					break;
				}
				case SafetyGeometry.Sphere:
				{
					previewSphere = new Rhino.Geometry.Sphere(owner.TransferSphereCenter, owner.TransferSphereRadius);
					e.IncludeBoundingBox(previewSphere.BoundingBox);
					break;
				}
				default:
				{
					break;
				}
			}
		}

		/// <summary>
		/// Draws the shape cached by CalculateBoundingBox in the document's transfer color; other
		/// safety types draw nothing.
		/// </summary>
		protected override void PostDrawObjects(Rhino.Display.DrawEventArgs e)
		{
			base.PostDrawObjects(e);

			switch (owner.SafetyGeometryType)
			{
				case SafetyGeometry.Plane:
				{
					e.Display.DrawSurface(previewSurface, RhinoTrimDocument.Instance.TransferColor, 1);
					break;
				}
				case SafetyGeometry.Sphere:
				{
					e.Display.DrawSphere(previewSphere, RhinoTrimDocument.Instance.TransferColor);
					break;
				}
				default:
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Rubber-band preview during the sphere pick: the radius is the distance from the current
	/// center to the cursor.
	/// </summary>
	private void DrawSphereFeedback(object sender, Rhino.Input.Custom.GetPointDrawEventArgs e)
	{
		e.Display.DrawSphere(new Rhino.Geometry.Sphere(TransferSphereCenter, TransferSphereCenter.DistanceTo(e.CurrentPoint)), RhinoTrimDocument.Instance.TransferColor);
	}

	/// <summary>
	/// Projection used by PromptSafetyDistances to find the farthest bounding-box corner.
	/// </summary>
	private double DistanceToSphereCenter(Rhino.Geometry.Point3d point)
	{
		double distance = TransferSphereCenter.DistanceTo(point);
		return distance;
	}
}
