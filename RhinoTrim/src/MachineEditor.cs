/*
 * Edits a working copy of a machine record in a floating Eto form and writes it back to the
 * session record on Save. The constructor duplicates the session's machine and its geometry, so
 * property setters change only the copy. Setters raise change notifications and call MarkUnsaved,
 * which drives IsSaveButtonEnabled. The pick methods minimise the form, run a Rhino point, line or
 * object prompt, and restore the form afterwards. A display conduit draws the copied static
 * geometry while PreviewStaticMachine is on, and CreateEditor picks the subclass, which supplies
 * the form through initForm, from the machine's runtime type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using Rhino.Commands;
using Rhino.DocObjects;

using Eto.Forms;

using RhinoTrim.Models;

// common tools for both Machine and 3AxisMachine MEF
internal class MachineEditor : PropertyNotifier {
    // the machine currently being edited by the form
    protected Machine EditedMachine;
    /// <summary>
    /// The caller's record. Its machine is replaced only by Save, while its Name follows the Name
    /// property at once.
    /// </summary>
    internal MachineCell Session;
    /// <summary>
    /// Created by the subclass in initForm. The constructor shows it and OnClosed reads its
    /// location.
    /// </summary>
    protected SettingsFormBase Form;
    internal StaticPreviewConduit StaticPreview;
    protected bool HasUnsavedChanges;
    /// <summary>
    /// Set by CloseForm(true) so that HandleClosing skips the save prompt. OnClosed resets it.
    /// </summary>
    protected bool ForceClose;
    /// <summary>
    /// Duplicates of the machine's geometry. AddStaticGeometry and ClearStaticGeometry edit this
    /// list, StaticPreviewConduit draws it, and Save copies it into the machine.
    /// </summary>
    protected List<GeometryBase> StaticGeometry;
    /// <summary>
    /// Read by the conduit through PreviewStaticMachine. It starts false, so the enabled conduit
    /// draws nothing until the user turns the preview on.
    /// </summary>
    protected bool StaticPreviewEnabled = false;

    /// <summary>
    /// Instantiate and launch a MEF for the given machine type
    /// </summary>
    /// <param name="machineRecord"></param>
    /// <returns></returns>
    internal static MachineEditor CreateEditor(MachineCell machineRecord) {
        // The type tests run in this order, and any other machine type yields null, so callers
        // must check the result before using it.
        if (machineRecord.machine is HeadHeadMachine) return new HeadMachineEditor(machineRecord);
        if (machineRecord.machine is ThreeAxisMachine) return new ThreeAxisMachineEditor(machineRecord);
        return null;
    }

    /// <summary>
    /// Marks the machine as changed so that it can be saved.
    /// </summary>
    protected void MarkUnsaved() {
        HasUnsavedChanges = true;
        // Save clears the flag and raises the same notification, so the save button always tracks
        // HasUnsavedChanges.
        OnPropertyChanged(nameof(IsSaveButtonEnabled));
    }

    /// <summary>
    /// Creates the form for the edited machine type.
    /// </summary>
    protected virtual void initForm() {
    }

    /// <summary>
    /// Backing field for IsFormEnabled. It is false only while a viewport prompt started by one of
    /// the pick or add methods is running.
    /// </summary>
    protected bool FormEnabled = true;

    /// <summary>
    /// Constructs a form bound to given machine
    /// </summary>
    /// <param name="machineRecord"></param>
    protected MachineEditor(MachineCell machineRecord) {
        Session = machineRecord; // this will be updated if we click save
        // Duplicate gives the editor its own copy, and the Id is copied afterwards so the copy
        // still identifies the same machine.
        EditedMachine = Session.machine.Duplicate(); // this is the one we will change
        EditedMachine.Id = Session.machine.Id;
        // convert the orignal machin geometries to a list
        StaticGeometry = new List<GeometryBase>(machineRecord.machine.Geometry.Select(o => o.Duplicate()));

        // The conduit is enabled here but draws only when PreviewStaticMachine is true, which
        // starts false.
        StaticPreview = new StaticPreviewConduit(this);
        StaticPreview.Enabled = true;
        StaticPreviewEnabled = false;
        // initForm is virtual and runs before any subclass constructor body. It must therefore
        // assign Form, which the next lines dereference, and it cannot rely on fields the subclass
        // sets afterwards.
        initForm();
        Form.Owner = Rhino.UI.RhinoEtoApp.MainWindow;
        // Reopens the form where it was last closed. OnClosed stores the position back into the
        // same document setting.
        WidgetFactory.PlaceWindow(Form, RhinoTrimDocument.Instance.MachineFormLocation.ToPoint());
        Form.Show();
    }

    // hide the machine formfrom the user, but don't close it
    protected void SuspendForm() {
        // Setting IsFormEnabled to false notifies bindings, so the form's inputs and save/cancel
        // buttons can be disabled while a viewport prompt runs.
        IsFormEnabled = false;
        Form?.Minimize();
    }
    
    // bring to machine formback into view
    protected void ResumeForm() {
        IsFormEnabled = true;
        Form?.BringToFront();
    }

    /// <summary>
    /// false if the user has clicked one of the "Set from view" buttons and is waiting
    /// to select points. It's necessary to disable forms and save/cancel buttons while
    /// waiting for user to select a machine model on the screen.
    /// </summary>
    internal bool IsFormEnabled {
        get { return FormEnabled; }
        set {
            // Notifies only on an actual change, so repeated suspend and resume calls raise no
            // redundant events.
            if(FormEnabled != value) {
                FormEnabled = value;
                OnPropertyChanged(nameof(IsFormEnabled));
            }
        }
    }

    // for use by other windows in the plug-in to know the state of this one.
    internal bool IsOpen {
        get {
            // True only when the form exists, is visible and has finished loading.
            bool result = Form?.Visible == true && Form.Loaded;
            return result;
        }
    }

    // close the form, optionally without asking to save changes
    internal void CloseForm(bool force) {
        if (Form == null) return;
        // ForceClose must be set before Close, because HandleClosing reads it while the form is
        // closing.
        ForceClose = force;
        Form.Close();
    }
    
    // asks whether to save the changes when the form is closing
    internal void HandleClosing(object sender, CancelEventArgs e) {
        // Closing is never cancelled here. If the user chooses No, or Save returns early, the form
        // still closes and the working copy is not written to the session.
        if (ForceClose) return;
        if (HasUnsavedChanges == false) return;
        if(DialogResult.Yes == MessageBox.Show("Save changes to the machine model?",
                MessageBoxButtons.YesNo,
                MessageBoxType.Information,
                MessageBoxDefaultButton.Default))
            Save();
    }

    /// <summary>
    /// Called from the controller once the form is closed
    /// </summary>
    internal virtual void OnClosed() {
        // The conduit is disabled before the redraw, so the static preview disappears from the
        // viewports.
        StaticPreview.Enabled = false;
        StaticPreview = null;
        RhinoDoc.ActiveDoc?.Views.Redraw();
        ForceClose = false;
        // Stores the form's position for the next editor's constructor to reuse.
        RhinoTrimDocument.Instance.MachineFormLocation = new WindowLocation(Form.Location);
        RhinoTrimDocument.Machines.LogStatus();
        Form?.Unbind();
    }

    /// <summary>
    /// Check if the user has changed something that invalidates the machine.
    /// </summary>
    /// <param name="machine"></param>
    /// <returns></returns>
    protected virtual bool editsInvalidateToolpaths(Machine machine) {
        // Compares the working copy, read through the Model*, ToolAttachPoint, ModelToolAxis and
        // Orientation properties, with the given machine. Any difference in home position, origin,
        // axis or normal counts as invalidating.
        if(ModelX != machine.HomeX 
            || ModelY != machine.HomeY
            || ModelZ != machine.HomeZ
            || ToolAttachPoint != machine.Origin
            || ModelToolAxis != machine.Axis 
            || Orientation != machine.Normal)
            return true;
        return false;
    }

    internal virtual void Save() {
        // check is there is any wrongness with the machine before generating toolpaths
        if (editsInvalidateToolpaths(Session.machine)) {
            // When those fields changed, toolpath references to the saved machine are cleared
            // first. If ClearMachineReferences returns false, Save stops with nothing written and
            // HasUnsavedChanges still true.
            if (!RhinoTrimDocument.Toolpaths.ClearMachineReferences(Session.machine, false)) return;
        }

        // newMachine and EditedMachine are the same object, so once the array is replaced the loop
        // bound below equals StaticGeometry.Count. For example, three static objects give a
        // three-slot array filled with three fresh duplicates.
        var newMachine = EditedMachine;
        newMachine.Geometry = new GeometryBase[StaticGeometry.Count];
        //  to avoid reference problems when storing the machine geometry
        for(int i = 0; i < EditedMachine.Geometry.Length; i++) {
            newMachine.Geometry[i] = StaticGeometry[i].Duplicate();
        }

        // The session gets a copy under the same Id, so later edits in this editor are compared
        // with the saved machine on the next Save.
        Session.machine = EditedMachine.Duplicate();
        Session.machine.Id = EditedMachine.Id;
        // Runs after the session record is replaced, so the refresh sees the saved machine.
        RhinoTrimDocument.Toolpaths.RefreshMachines();

        // Clearing the flag and notifying disables the save button until the next edit.
        HasUnsavedChanges = false;
        OnPropertyChanged(nameof(IsSaveButtonEnabled));
    }

    internal void PickToolAttachPoint() {
        // The form is minimised during the prompt and restored afterwards whether or not a point
        // was picked. Cancelling leaves ToolAttachPoint unchanged.
        SuspendForm();
        GetPoint gp = new GetPoint();
        gp.SetCommandPrompt("Select Tool Attachment point in viewport.");
        if(gp.Get() == GetResult.Point) {
            ToolAttachPoint = gp.Point();
        }
        ResumeForm();
    }

    internal void PickOrientation() {
        Line l;
        SuspendForm();
        Result gr = RhinoGet.GetLine(out l);
        if(gr == Result.Success) {
            // The picked line gives only a direction. A line from (1,1,0) to (1,1,5) gives the
            // difference (0,0,5), which is unitised to (0,0,1).
            Vector3d dir = l.To - l.From;
            dir.Unitize();
            Orientation = dir;
        }
        ResumeForm();
    }

    internal void PickToolAxis() {
        Line l;
        SuspendForm();
        Result gr = RhinoGet.GetLine(out l);
        if (gr == Result.Success) {
            // As in PickOrientation, only the line's unit direction is kept; a line from (3,0,0)
            // to (5,0,0) gives (1,0,0).
            Vector3d dir = l.To - l.From;
            dir.Unitize();
            ModelToolAxis = dir;
        }
        ResumeForm();
    }

    internal bool IsSaveButtonEnabled {
        get { return HasUnsavedChanges; }
    }

    #region 1. Machine Model Properties
    // for the machine model text box:
    internal string Name {
        get { return EditedMachine.Name; }
        set {
            // Unlike the other setters, this one also renames the session record immediately and
            // does not call MarkUnsaved, so a rename alone leaves the save button disabled.
            if(EditedMachine.Name != value) {
                EditedMachine.Name = value;
                Session.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }

    // x,y,z,anchor
    internal double MinX {
        get { return EditedMachine.Travel; }
        set {
            // Each scalar property follows one pattern: it skips equal values, writes the mapped
            // field of the working copy, notifies its own name, and then calls MarkUnsaved.
            if(EditedMachine.Travel != value) {
                EditedMachine.Travel = value;
                OnPropertyChanged(nameof(MinX));
                MarkUnsaved();
            }
        }
    }

    internal double MaxX {
        get { return EditedMachine.ToolLength; }
        set {
            if(EditedMachine.ToolLength != value) {
                EditedMachine.ToolLength = value;
                OnPropertyChanged(nameof(MaxX));
                MarkUnsaved();
            }
        }
    }

    internal double MinY {
        get { return EditedMachine.FeedRate; }
        set {
            if(EditedMachine.FeedRate != value) {
                EditedMachine.FeedRate = value;
                OnPropertyChanged(nameof(MinY));
                MarkUnsaved();
            }
        }
    }

    internal double MaxY {
        get { return EditedMachine.ToolDiameter; }
        set {
            if(EditedMachine.ToolDiameter != value) {
                EditedMachine.ToolDiameter = value;
                OnPropertyChanged(nameof(MaxY));
                MarkUnsaved();
            }
        }
    }

    internal double MinZ {
        get { return EditedMachine.SpindleSpeed; }
        set {
            if(EditedMachine.SpindleSpeed != value) {
                EditedMachine.SpindleSpeed = value;
                OnPropertyChanged(nameof(MinZ));
                MarkUnsaved();
            }
        }
    }

    internal double MaxZ {
        get { return EditedMachine.RetractHeight; }
        set {
            if(EditedMachine.RetractHeight != value) {
                EditedMachine.RetractHeight = value;
                OnPropertyChanged(nameof(MaxZ));
                MarkUnsaved();
            }
        }
    }

    internal double ModelX {
        get { return EditedMachine.HomeX; }
        set {
            if(EditedMachine.HomeX != value) {
                EditedMachine.HomeX = value;
                OnPropertyChanged(nameof(ModelX));
                MarkUnsaved();
            }
        }
    }

    internal double ModelY {
        get { return EditedMachine.HomeY; }
        set {
            if(EditedMachine.HomeY != value) {
                EditedMachine.HomeY = value;
                OnPropertyChanged(nameof(ModelY));
                MarkUnsaved();
            }
        }
    }

    internal double ModelZ {
        get { return EditedMachine.HomeZ; }
        set {
            if(EditedMachine.HomeZ != value) {
                EditedMachine.HomeZ = value;
                OnPropertyChanged(nameof(ModelZ));
                MarkUnsaved();
            }
        }
    }

    internal Point3d ToolAttachPoint {
        get { return EditedMachine.Origin; }
        set {
            // The X, Y and Z notifications are raised together with the point's, so bindings to
            // the component properties stay in step with a point picked in the viewport.
            if(EditedMachine.Origin != value) {
                EditedMachine.Origin = value;
                OnPropertyChanged(nameof(ToolAttachPoint));
                OnPropertyChanged(nameof(ToolAttachX));
                OnPropertyChanged(nameof(ToolAttachY));
                OnPropertyChanged(nameof(ToolAttachZ));
                MarkUnsaved();
            }
        }
    }

    internal double ToolAttachX {
        get { return EditedMachine.Origin[0]; }
        set {
            // A component is written by rebuilding the whole point through ToolAttachPoint, so
            // notification and MarkUnsaved happen in one place. With origin (1,2,3), setting 7
            // here gives (7,2,3).
            if(EditedMachine.Origin[0] != value)
                ToolAttachPoint = new Point3d(value,
                    EditedMachine.Origin[1],
                    EditedMachine.Origin[2]);
        }
    }

    internal double ToolAttachY {
        get { return EditedMachine.Origin[1]; }
        set {
            if(EditedMachine.Origin[1] != value)
                ToolAttachPoint = new Point3d(EditedMachine.Origin[0],
                    value, EditedMachine.Origin[2]);
        }
    }

    internal double ToolAttachZ {
        get { return EditedMachine.Origin[2]; }
        set {
            if(EditedMachine.Origin[2] != value)
                ToolAttachPoint = new Point3d(EditedMachine.Origin[0],
                    EditedMachine.Origin[1], value);
        }
    }

    internal Vector3d ModelToolAxis {
        get { return EditedMachine.Axis; }
        set {
            if(EditedMachine.Axis != value) {
                EditedMachine.Axis = value;
                OnPropertyChanged(nameof(ModelToolAxis));
                OnPropertyChanged(nameof(ModelToolAxisX));
                OnPropertyChanged(nameof(ModelToolAxisY));
                OnPropertyChanged(nameof(ModelToolAxisZ));
                MarkUnsaved();
            }
        }
    }

    internal double ModelToolAxisX {
        get { return EditedMachine.Axis[0]; }
        set {
            // Uses the same rebuild pattern as ToolAttachX. An axis of (0,0,1) with X set to 1
            // becomes (1,0,1) and is stored as given, not unitised, unlike the result of
            // PickToolAxis.
            if(EditedMachine.Axis[0] != value)
                ModelToolAxis = new Vector3d(value,
                    EditedMachine.Axis[1], EditedMachine.Axis[2]);
        }
    }

    internal double ModelToolAxisY {
        get { return EditedMachine.Axis[1]; }
        set {
            if(EditedMachine.Axis[1] != value)
                ModelToolAxis = new Vector3d(EditedMachine.Axis[0],
                    value, EditedMachine.Axis[2]);
        }
    }

    internal double ModelToolAxisZ {
        get { return EditedMachine.Axis[2]; }
        set {
            if(EditedMachine.Axis[2] != value)
                ModelToolAxis = new Vector3d(EditedMachine.Axis[0],
                    EditedMachine.Axis[1], value);
        }
    }

    internal Vector3d Orientation {
        get { return EditedMachine.Normal; }
        set {
            if(EditedMachine.Normal != value) {
                EditedMachine.Normal = value;
                OnPropertyChanged(nameof(Orientation));
                OnPropertyChanged(nameof(OrientationX));
                OnPropertyChanged(nameof(OrientationY));
                OnPropertyChanged(nameof(OrientationZ));
                MarkUnsaved();
            }
        }
    }

    internal double OrientationX {
        get { return EditedMachine.Normal[0]; }
        set {
            // Uses the same rebuild pattern for the normal. Values typed per component are not
            // unitised, unlike the result of PickOrientation.
            if(EditedMachine.Normal[0] != value)
                Orientation = new Vector3d(value,
                    EditedMachine.Normal[1], EditedMachine.Normal[2]);
        }
    }

    internal double OrientationY {
        get { return EditedMachine.Normal[1]; }
        set {
            if(EditedMachine.Normal[1] != value)
                Orientation = new Vector3d(EditedMachine.Normal[0],
                    value, EditedMachine.Normal[2]);
        }
    }

    internal double OrientationZ {
        get { return EditedMachine.Normal[2]; }
        set {
            if(EditedMachine.Normal[2] != value)
                Orientation = new Vector3d(EditedMachine.Normal[0],
                    EditedMachine.Normal[1], value);
        }
    }
    #endregion
    #region 3. Model Arrangement
    public bool PreviewStaticMachine {
        get {
            return StaticPreviewEnabled;
        }
        set {
            if(StaticPreviewEnabled != value) {
                StaticPreviewEnabled = value;
                OnPropertyChanged(nameof(PreviewStaticMachine));
                // Redraws at once, so the conduit shows or hides the static geometry without
                // waiting for another view change.
                RhinoDoc.ActiveDoc?.Views.Redraw();
            }
        }
    }

    public int StaticMachineCount {
        get {
            // Counts the duplicates held by the editor, not objects in the Rhino document.
            return StaticGeometry.Count;
        }
    }

    internal void AddStaticGeometry() {
        SuspendForm();
        // Comparing the count before and after the prompt decides whether anything changed. A
        // cancelled or empty selection therefore raises no notification and marks nothing unsaved.
        int beforeCount = StaticMachineCount;
        GetObject go = new GetObject();
        go.SetCommandPrompt("Select objects for static Machine View");
        GetResult gr = go.GetMultiple(0, 0);
        if (go.CommandResult() == Result.Success) {
            for (int i = 0; i < go.ObjectCount; i++) {
                // Each selected object's geometry is duplicated, so later changes to document
                // objects do not alter the editor's list.
                var obj = go.Object(i).Geometry().Duplicate();
                if (!StaticGeometry.Contains(obj))
                    StaticGeometry.Add(obj);
            }
        }
        if (StaticMachineCount != beforeCount) {
            OnPropertyChanged(nameof(StaticMachineCount));
            MarkUnsaved();
            RhinoDoc.ActiveDoc.Views.Redraw();
        }
        
        ResumeForm();
    }
    
    internal void ClearStaticGeometry() {
        // Clearing always marks the editor unsaved, even when the list was already empty.
        StaticGeometry.Clear();
        OnPropertyChanged(nameof(StaticMachineCount));
        MarkUnsaved();
        RhinoDoc.ActiveDoc.Views.Redraw();
    }
    
    /// <summary>
    /// Reads the editor's static geometry list on every draw, so additions and clears appear on the
    /// next redraw.
    /// </summary>
    internal class StaticPreviewConduit : DisplayConduit {
        private MachineEditor parent;

        internal StaticPreviewConduit(MachineEditor parent) {
            this.parent = parent;
        }

        protected override void CalculateBoundingBox(
            CalculateBoundingBoxEventArgs e) {
            // Including the boxes makes the viewport's bounds account for the preview geometry, so
            // it is not clipped.
            if (parent.PreviewStaticMachine) {
                foreach (GeometryBase g in parent.StaticGeometry)
                    e.IncludeBoundingBox(g.GetBoundingBox(false));
            }
        }

        protected override void PostDrawObjects(DrawEventArgs e) {
            if (parent.PreviewStaticMachine) {
                foreach (GeometryBase g in parent.StaticGeometry) {
                    // Drawn as white wireframes after the document objects.
                    PipelineDrawingExtensions.DrawWireframe(e.Display, g, Color.White);
                }
            }
        }
    }
    #endregion
}
