/*
 * Extends the base machine editor with a second geometry list, the axis models of a three-axis
 * machine, and a preview conduit of its own. The constructor copies the machine's AxisGeometry
 * into previewModels after the base constructor has already built the form through initForm, then
 * notifies ModelCount so bindings read the real count. AddModels and ClearModels edit that list,
 * and Save writes it into the working machine before the base Save copies the machine to the
 * session.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;

using Eto.Forms;

using RhinoTrim.Models;

// MEF for 3 axis machines
internal class ThreeAxisMachineEditor : MachineEditor {
    private ModelPreviewConduit modelPreview;
    private List<GeometryBase> previewModels;

    protected ThreeAxisMachine machine {
        // A cast view of the base working copy. It is null unless the edited machine is a
        // ThreeAxisMachine, which CreateEditor ensures for this editor.
        get { return EditedMachine as ThreeAxisMachine; }
        set { EditedMachine = value; }
    }

    protected PrimarySettingsForm form {
        get { return Form as PrimarySettingsForm; }
        set { Form = value; }
    }

    internal override void OnClosed() {
        // This conduit is disabled before base.OnClosed, so both previews are off by the time the
        // base redraws.
        modelPreview.Enabled = false;
        RhinoDoc.ActiveDoc?.Views.Redraw();
        base.OnClosed();
    }

    internal override void Save() {
        ThreeAxisMachine newMachine = machine;
        // Filled before base.Save, because the base copies EditedMachine into the session and that
        // copy must already hold the new axis geometry.
        newMachine.AxisGeometry = new GeometryBase[previewModels.Count];
        //  to avoid reference problems when storing the machine geometry
        for (int i = 0; i < previewModels.Count; i++) {
            machine.AxisGeometry[i] = previewModels[i].Duplicate();
        }
        base.Save();
    }
    
    protected override void initForm() {
        form = new PrimarySettingsForm(this);
    }
    #region main entry point so it doesn't have to be in commands

    // constructor
    internal ThreeAxisMachineEditor(MachineCell machineRecord) : base(machineRecord) {
        // Runs after the base constructor, so the form created in initForm saw previewModels as
        // null.
        previewModels = new List<GeometryBase>(machine.AxisGeometry.Select(o => o.Duplicate()));

        modelPreview = new ModelPreviewConduit(this);
        modelPreview.Enabled = true;
        OnPropertyChanged(nameof(ModelCount));
    }
    #region subform model display models

    internal bool PreviewModels {
        get { return isPreview; }
        set {
            if (isPreview != value) {
                isPreview = value;
                OnPropertyChanged(nameof(PreviewModels));
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }
    }
    private bool isPreview;
    #endregion
    #region selection and massaging of model arrangement

    internal int ModelCount {
        get {
            // The null check covers the base constructor, when previewModels is still unassigned,
            // and reports 0 then.
            return previewModels?.Count() ?? 0;
        }
    }

    internal void AddModels() {
        SuspendForm();
        int beforeCount = ModelCount;
        GetObject go = new GetObject();
        // Restricts the selection to surfaces, breps, meshes and polysurfaces.
        go.GeometryFilter = ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.PolysrfFilter;
        go.SetCommandPrompt("Select Machine models to preview.");
        go.GetMultiple(0, 0);
        if (go.CommandResult() == Result.Success) {
            for (int i = 0; i < go.ObjectCount; i++) {
                var obj = go.Object(i).Geometry().Duplicate();
                if (!previewModels.Contains(obj))
                    previewModels.Add(obj);
            }
        }
        // As in AddStaticGeometry, only a changed count raises the notification and marks the
        // editor unsaved.
        if (ModelCount != beforeCount) {
            OnPropertyChanged(nameof(ModelCount));
            MarkUnsaved();
            RhinoDoc.ActiveDoc.Views.Redraw();
        }
        
        ResumeForm();
    }

    internal void ClearModels() {
        previewModels.Clear();
        OnPropertyChanged(nameof(ModelCount));
        MarkUnsaved();
        RhinoDoc.ActiveDoc.Views.Redraw();
    }
    #endregion
    #region conduit
    // control previewing of the 3 axis machine models, not used on the other machine form
    internal class ModelPreviewConduit : DisplayConduit {
        
        private ThreeAxisMachineEditor parent;
       
        internal ModelPreviewConduit(ThreeAxisMachineEditor parent) {
            this.parent = parent;
        }
        
        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) {
            // Reads the editor's private isPreview field directly. The light yellow wireframes set
            // these models apart from the white static preview.
            if (parent.isPreview) {
                foreach (GeometryBase g in parent.previewModels)
                    e.IncludeBoundingBox(g.GetBoundingBox(false));
            }
        }

        protected override void PostDrawObjects(DrawEventArgs e) {
            if (parent.isPreview) {
                foreach (GeometryBase g in parent.previewModels) {
                    PipelineDrawingExtensions.DrawWireframe(e.Display, g, Color.LightYellow);
                }
            }
        }
    }
    #endregion
    #endregion
}
