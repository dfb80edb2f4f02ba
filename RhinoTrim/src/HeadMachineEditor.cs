/*
 * Gives the user an editor for a head–head machine that works on duplicated copies of the
 * machine's collision geometry and obstacles. The user adds or clears those copies through Rhino
 * object picks, and a display conduit draws them while their preview flags are on; Save writes
 * fresh duplicates back to the machine. The remaining properties expose HeadHeadMachine fields
 * under editor-facing names. Each setter raises change notifications and calls MarkUnsaved only
 * when the value really differs. Pick methods wrap interactive Rhino input between SuspendForm and
 * ResumeForm and route results through those same setters.
 */
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTrim.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

// HeadHead

class HeadMachineEditor : MachineEditor
{
    /// <summary>
    /// Casts the base EditedMachine with "as", so it yields null when the edited machine is some
    /// other Machine type; assigning it writes straight through to EditedMachine.
    /// </summary>
    protected HeadHeadMachine machine { get { return EditedMachine as HeadHeadMachine; } set { EditedMachine = value; } }
    /// <summary>
    /// Same pattern as machine, over the base Form, typed as ExtendedSettingsForm.
    /// </summary>
    protected ExtendedSettingsForm Form2 { get { return Form as ExtendedSettingsForm; } set { Form = value; } }

    /// <summary>
    /// The conduit is switched off before the redraw, so the redraw removes the preview wireframes
    /// from the viewports; the null-conditional skips the redraw when no document is active.
    /// </summary>
    internal override void OnClosed()
    {
        previewConduit.Enabled = false;
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
        base.OnClosed();
    }

    /// <summary>
    /// Returns true when the base check does, or when any mapped value moved in a way this check
    /// counts. Origins, directions and the two angle/length fields count on any change, while each
    /// min/max pair counts only when the range narrows. Example: other MinAngle -90, edited to -80
    /// gives -80 &gt; -90, so true; edited to -100 gives false. The HeadRadius and ToolOffset pair
    /// is checked in the same greater-than / less-than way.
    /// </summary>
    protected override bool editsInvalidateToolpaths(Machine other)
    {
        var otherMachine = other as HeadHeadMachine;
        return
        base.editsInvalidateToolpaths(otherMachine) ||
        PrimaryAxisModelAngle != otherMachine.LeadAngle ||
        PrimaryAxisMinAngle > otherMachine.MinAngle ||
        PrimaryAxisMaxAngle < otherMachine.MaxAngle ||
        PrimaryAxisOrigin != otherMachine.PivotPoint ||
        SecondaryAxisModelAngle != otherMachine.HeadLength ||
        SecondaryAxisMinAngle > otherMachine.HeadRadius ||
        SecondaryAxisMaxAngle < otherMachine.ToolOffset ||
        SecondaryAxisOrigin != otherMachine.ReferencePoint ||
        SecondaryAxis != otherMachine.ToolDirection;
    }

    /// <summary>
    /// Writes the working lists back as fresh duplicates, so later edits to the lists cannot reach
    /// the saved machine; the geometry is assigned before base.Save runs.
    /// </summary>
    internal override void Save()
    {
        // The empty array only supplies an index per slot; each slot becomes a Duplicate of the
        // working model at that index.
        machine.CollisionGeometry =
            new GeometryBase[primaryAxisModels.Count].Select((_, count) =>
                primaryAxisModels[count].Duplicate()).ToArray();
        machine.Obstacles = new GeometryBase[this.secondaryAxisModels.Count];
        for (int count = 0; count < this.secondaryAxisModels.Count; count++)
            machine.Obstacles[count] =
                secondaryAxisModels[count].Duplicate();
        base.Save();
    }

    protected override void initForm()
    {
        Form2 = new ExtendedSettingsForm(this);
    }

    /// <summary>
    /// Draws the editor's working geometry, not the machine's saved geometry, so unsaved adds and
    /// clears show at once.
    /// </summary>
    internal class PreviewConduit : DisplayConduit
    {
        HeadMachineEditor dialog;

        internal PreviewConduit(HeadMachineEditor _dialog)
        {
            this.dialog = _dialog;
        }

        /// <summary>
        /// Widens the view bounding box by each previewed object, so clipping and zoom-extents
        /// include the preview; lists whose flag is off add nothing.
        /// </summary>
        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            if (dialog.previewPrimaryAxisModels)
                foreach (var obj in dialog.primaryAxisModels)
                    e.IncludeBoundingBox(obj.GetBoundingBox(false));

            if (dialog.previewSecondaryAxisModels)
                foreach (var obj in dialog.secondaryAxisModels)
                    e.IncludeBoundingBox(obj.GetBoundingBox(false));
        }

        /// <summary>
        /// Draws both lists as light-yellow wireframes after the document objects, each only while
        /// its preview flag is set.
        /// </summary>
        protected override void PostDrawObjects(DrawEventArgs e)
        {
            if (dialog.previewPrimaryAxisModels)
                foreach (var obj in dialog.primaryAxisModels)
                    PipelineDrawingExtensions.DrawWireframe(e.Display, obj, Color.LightYellow);

            if (dialog.previewSecondaryAxisModels)
                foreach (var obj in dialog.secondaryAxisModels)
                    PipelineDrawingExtensions.DrawWireframe(e.Display, obj, Color.LightYellow);
        }
    }

    protected PreviewConduit previewConduit;
    protected bool previewPrimaryAxisModels;
    protected bool previewSecondaryAxisModels;

    /// <summary>
    /// Working copies of machine.CollisionGeometry; they are read by the conduit and copied back
    /// only in Save.
    /// </summary>
    protected List<GeometryBase> primaryAxisModels;
    /// <summary>
    /// Working copies of machine.Obstacles, handled the same way as primaryAxisModels.
    /// </summary>
    protected List<GeometryBase> secondaryAxisModels;

    /// <summary>
    /// Duplicates both geometry sets so edits stay off the machine until Save. The conduit is
    /// enabled here, but both preview flags start false, so nothing is drawn until one is toggled.
    /// The two notifications let the form read those initial flag values.
    /// </summary>
    public HeadMachineEditor(MachineCell cell) : base(cell)
    {
        primaryAxisModels =
            new List<GeometryBase>(machine.CollisionGeometry.Select(obj => obj.Duplicate()));
        secondaryAxisModels =
            new List<GeometryBase>(machine.Obstacles.Select(obj => obj.Duplicate()));

        previewConduit = new PreviewConduit(this);
        previewConduit.Enabled = true;

        OnPropertyChanged(nameof(PreviewPrimaryAxisModels));
        OnPropertyChanged(nameof(PreviewSecondaryAxisModels));
    }

    /// <summary>
    /// The form is suspended for the duration of the interactive pick and resumed at the end,
    /// whether or not the pick succeeds.
    /// </summary>
    internal void AddPrimaryAxisModels()
    {
        SuspendForm();

        var startCount = PrimaryAxisModelCount;

        // get objects

        GetObject go = new GetObject();
        go.SetCommandPrompt("Select model objects to add");
        go.GeometryFilter = ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.PolysrfFilter;
        // Accepts surfaces, breps, meshes and polysurfaces; each picked object's geometry is
        // duplicated before it is stored, so the document object itself is never kept.
        go.GetMultiple(0, 0);

        if (go.CommandResult() == Rhino.Commands.Result.Success)
            for (int count = 0; count < go.ObjectCount; count++)
            {
                var geo = go.Object(count).Geometry().Duplicate();
                if (!primaryAxisModels.Contains(geo))
                    primaryAxisModels.Add(geo);
            }

        // Notification, MarkUnsaved and the redraw happen only if the count changed. Example: 2
        // models plus 3 picks gives 5 and triggers them; a cancelled pick leaves 2 and skips them.
        if (PrimaryAxisModelCount != startCount)
        {
            OnPropertyChanged(nameof(PrimaryAxisModelCount));
            MarkUnsaved();
            Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
        }

        ResumeForm();
    }

    /// <summary>
    /// Mirrors AddPrimaryAxisModels for the secondary list.
    /// </summary>
    internal void AddSecondaryAxisModels()
    {
        SuspendForm();

        var startCount = SecondaryAxisModelCount;

        // get objects

        GetObject go = new GetObject();
        go.SetCommandPrompt("Select secondary axis objects to add");
        go.GeometryFilter = ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.PolysrfFilter;
        go.GetMultiple(0, 0);

        if (go.CommandResult() == Rhino.Commands.Result.Success)
            for (int count = 0; count < go.ObjectCount; count++)
            {
                var geo = go.Object(count).Geometry().Duplicate();
                if (!secondaryAxisModels.Contains(geo))
                    secondaryAxisModels.Add(geo);
            }

        if (SecondaryAxisModelCount != startCount)
        {
            OnPropertyChanged(nameof(SecondaryAxisModelCount));
            MarkUnsaved();
            Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
        }

        ResumeForm();
    }

    /// <summary>
    /// Unlike the add methods, this marks the editor unsaved and redraws even when the list was
    /// already empty.
    /// </summary>
    internal void ClearPrimaryAxisModels()
    {
        primaryAxisModels.Clear();
        OnPropertyChanged(nameof(PrimaryAxisModelCount));
        MarkUnsaved();
        Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
    }

    internal void ClearSecondaryAxisModels()
    {
        secondaryAxisModels.Clear();
        OnPropertyChanged(nameof(SecondaryAxisModelCount));
        MarkUnsaved();
        Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
    }

    /// <summary>
    /// Assigns through PrimaryAxisOrigin, so notifications and MarkUnsaved follow only if the
    /// picked point differs from the current one.
    /// </summary>
    internal void PickPrimaryAxisOrigin()
    {
        SuspendForm();

        GetPoint getOrigin = new GetPoint();
        getOrigin.SetCommandPrompt("Pick model origin");

        GetResult res = getOrigin.Get();
        if (getOrigin.CommandResult() == Result.Success)
            PrimaryAxisOrigin = getOrigin.Point();

        ResumeForm();
    }

    internal void PickSecondaryAxisOrigin()
    {
        SuspendForm();

        GetPoint getOrigin = new GetPoint();
        getOrigin.SetCommandPrompt("Pick secondary axis origin");

        GetResult res = getOrigin.Get();
        if (getOrigin.CommandResult() == Result.Success)
            SecondaryAxisOrigin = getOrigin.Point();

        ResumeForm();
    }

    /// <summary>
    /// The direction runs from the line's start to its end and is unitized before storing. Example:
    /// (0,0,0) to (0,0,5) gives (0,0,1).
    /// </summary>
    internal void PickSecondaryAxis()
    {
        SuspendForm();

        Line line;
        Result result;

        result = RhinoGet.GetLine(out line);

        if (result == Result.Success)
        {
            var newVector = line.To - line.From;
            newVector.Unitize();
            SecondaryAxis = newVector;
        }

        ResumeForm();
    }

    #region Properties

    /// <summary>
    /// Pattern shared by every value setter below: write only on change, then notify and mark
    /// unsaved.
    /// </summary>
    internal string PrimaryAxisLabel { get { return machine.PrimaryAxisLabel; } set {
            if (machine.PrimaryAxisLabel != value)
            {
                machine.PrimaryAxisLabel = value;
                OnPropertyChanged(nameof(PrimaryAxisLabel));
                MarkUnsaved();
            }
        } }

    /// <summary>
    /// Backed by machine.PivotPoint; it also notifies the X, Y and Z views so fields bound to
    /// single components refresh.
    /// </summary>
    internal Point3d PrimaryAxisOrigin {  get { return machine.PivotPoint; } set {
            if (machine.PivotPoint != value)
            {
                machine.PivotPoint = value;
                OnPropertyChanged(nameof(PrimaryAxisOrigin));
                OnPropertyChanged(nameof(PrimaryAxisOriginX));
                OnPropertyChanged(nameof(PrimaryAxisOriginY));
                OnPropertyChanged(nameof(PrimaryAxisOriginZ));
                MarkUnsaved();
            } } }

    /// <summary>
    /// Each component setter rebuilds the whole point and routes it through PrimaryAxisOrigin.
    /// Example: pivot (1,2,3) with X set to 5 becomes (5,2,3).
    /// </summary>
    internal double PrimaryAxisOriginX { get { return machine.PivotPoint[0]; } set { if (machine.PivotPoint[0] != value) PrimaryAxisOrigin = new Point3d(value, machine.PivotPoint[1], machine.PivotPoint[2]); } }
    internal double PrimaryAxisOriginY { get { return machine.PivotPoint[1]; } set { if (machine.PivotPoint[1] != value) PrimaryAxisOrigin = new Point3d(machine.PivotPoint[0], value, machine.PivotPoint[2]); } }
    internal double PrimaryAxisOriginZ { get { return machine.PivotPoint[2]; } set { if (machine.PivotPoint[2] != value) PrimaryAxisOrigin = new Point3d(machine.PivotPoint[0], machine.PivotPoint[1], value); } }

    /// <summary>
    /// Stored in machine.LeadAngle.
    /// </summary>
    internal double PrimaryAxisModelAngle { get { return machine.LeadAngle; } set {
            if (machine.LeadAngle != value)
            {
                machine.LeadAngle = value;
                OnPropertyChanged(nameof(PrimaryAxisModelAngle));
                MarkUnsaved();
            }
        } }

    internal double PrimaryAxisMinAngle { get { return machine.MinAngle; } set {
            if (machine.MinAngle != value)
            {
                machine.MinAngle = value;
                OnPropertyChanged(nameof(PrimaryAxisMinAngle));
                MarkUnsaved();
            }
        } }

    internal double PrimaryAxisMaxAngle { get { return machine.MaxAngle; } set {
            if (machine.MaxAngle != value)
            {
                machine.MaxAngle = value;
                OnPropertyChanged(nameof(PrimaryAxisMaxAngle));
                MarkUnsaved();
            }
        } }

    /// <summary>
    /// Preview toggles affect display only, so they redraw but never mark the editor unsaved.
    /// </summary>
    internal bool PreviewPrimaryAxisModels { get { return previewPrimaryAxisModels; }  set {
            if (previewPrimaryAxisModels != value)
            {
                previewPrimaryAxisModels = value;
                OnPropertyChanged(nameof(PreviewPrimaryAxisModels));
                Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
            }
        } }

    /// <summary>
    /// Reports 0 when the list is null.
    /// </summary>
    internal int PrimaryAxisModelCount { get { return primaryAxisModels != null ? primaryAxisModels.Count : 0; } }

    internal string SecondaryAxisLabel
    {
        get { return machine.SecondaryAxisLabel; }
        set
        {
            if (machine.SecondaryAxisLabel != value)
            {
                machine.SecondaryAxisLabel = value;
                OnPropertyChanged(nameof(SecondaryAxisLabel));
                MarkUnsaved();
            }
        }
    }

    /// <summary>
    /// Backed by machine.ReferencePoint, with the same component notifications as
    /// PrimaryAxisOrigin.
    /// </summary>
    internal Point3d SecondaryAxisOrigin
    {
        get { return machine.ReferencePoint; }
        set
        {
            if (machine.ReferencePoint != value)
            {
                machine.ReferencePoint = value;
                OnPropertyChanged(nameof(SecondaryAxisOrigin));
                OnPropertyChanged(nameof(SecondaryAxisOriginX));
                OnPropertyChanged(nameof(SecondaryAxisOriginY));
                OnPropertyChanged(nameof(SecondaryAxisOriginZ));
                MarkUnsaved();
            }
        }
    }

    internal double SecondaryAxisOriginX { get { return machine.ReferencePoint[0]; } set { if (machine.ReferencePoint[0] != value) SecondaryAxisOrigin = new Point3d(value, machine.ReferencePoint[1], machine.ReferencePoint[2]); } }
    internal double SecondaryAxisOriginY { get { return machine.ReferencePoint[1]; } set { if (machine.ReferencePoint[1] != value) SecondaryAxisOrigin = new Point3d(machine.ReferencePoint[0], value, machine.ReferencePoint[2]); } }
    internal double SecondaryAxisOriginZ { get { return machine.ReferencePoint[2]; } set { if (machine.ReferencePoint[2] != value) SecondaryAxisOrigin = new Point3d(machine.ReferencePoint[0], machine.ReferencePoint[1], value); } }

    /// <summary>
    /// Backed by machine.ToolDirection. This setter does not unitize, so only PickSecondaryAxis
    /// guarantees unit length.
    /// </summary>
    internal Vector3d SecondaryAxis
    {
        get { return machine.ToolDirection; }
        set
        {
            if (machine.ToolDirection != value)
            {
                machine.ToolDirection = value;
                OnPropertyChanged(nameof(SecondaryAxis));
                OnPropertyChanged(nameof(SecondaryAxisX));
                OnPropertyChanged(nameof(SecondaryAxisY));
                OnPropertyChanged(nameof(SecondaryAxisZ));
                MarkUnsaved();
            }
        }
    }

    /// <summary>
    /// Component edits can leave a non-unit vector: (0,0,1) with X set to 1 becomes (1,0,1), of
    /// length about 1.414.
    /// </summary>
    internal double SecondaryAxisX { get { return machine.ToolDirection[0]; } set { if (machine.ToolDirection[0] != value) SecondaryAxis = new Vector3d(value, machine.ToolDirection[1], machine.ToolDirection[2]); } }
    internal double SecondaryAxisY { get { return machine.ToolDirection[1]; } set { if (machine.ToolDirection[1] != value) SecondaryAxis = new Vector3d(machine.ToolDirection[0], value, machine.ToolDirection[2]); } }
    internal double SecondaryAxisZ { get { return machine.ToolDirection[2]; } set { if (machine.ToolDirection[2] != value) SecondaryAxis = new Vector3d(machine.ToolDirection[0], machine.ToolDirection[1], value); } }

    /// <summary>
    /// Stored in machine.HeadLength.
    /// </summary>
    internal double SecondaryAxisModelAngle
    {
        get { return machine.HeadLength; }
        set
        {
            if (machine.HeadLength != value)
            {
                machine.HeadLength = value;
                OnPropertyChanged(nameof(SecondaryAxisModelAngle));
                MarkUnsaved();
            }
        }
    }

    /// <summary>
    /// Stored in machine.HeadRadius.
    /// </summary>
    internal double SecondaryAxisMinAngle
    {
        get { return machine.HeadRadius; }
        set
        {
            if (machine.HeadRadius != value)
            {
                machine.HeadRadius = value;
                OnPropertyChanged(nameof(SecondaryAxisMinAngle));
                MarkUnsaved();
            }
        }
    }

    /// <summary>
    /// Stored in machine.ToolOffset.
    /// </summary>
    internal double SecondaryAxisMaxAngle
    {
        get { return machine.ToolOffset; }
        set
        {
            if (machine.ToolOffset != value)
            {
                machine.ToolOffset = value;
                OnPropertyChanged(nameof(SecondaryAxisMaxAngle));
                MarkUnsaved();
            }
        }
    }

    internal bool PreviewSecondaryAxisModels { get { return previewSecondaryAxisModels; } set {
            if (previewSecondaryAxisModels != value)
            {
                previewSecondaryAxisModels = value;
                OnPropertyChanged(nameof(PreviewSecondaryAxisModels));
                Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
            }
        } }

    internal int SecondaryAxisModelCount { get { return secondaryAxisModels != null ? secondaryAxisModels.Count : 0; } }

    #endregion Properties
}
