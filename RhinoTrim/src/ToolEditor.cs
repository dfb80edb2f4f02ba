using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;
using Tool = RhinoTrim.Models.Tool;

/// <summary>
/// Base class for every tool editor.
/// </summary>
internal abstract class ToolEditor : PropertyNotifier
{
    /// <summary>
    /// Reference to the document item that defines the tool being edited.  
    /// </summary>
    public ToolItem ToolRecord;

    /// <summary>
    /// Working copy of the tool being edited.
    /// </summary>
    protected Tool Tool;

    /// <summary>
    /// The form used to edit the tool parameters.
    /// </summary>
    protected ToolEditorForm Window;

    /// <summary>
    /// Save button flag.  The save button will be disabled  until changes are made to the tool.
    /// </summary>
    protected bool SaveEnabled;

    /// <summary>
    /// Set when the form is closed without asking about unsaved changes.
    /// </summary>
    protected bool CloseConfirmed;

    /// <summary>
    /// Set when the user chose to close the form with invalid parameters.
    /// </summary>
    public bool IsDiscarding;

    private ShankStore shank;

    protected object SelectedShankItem;

    private HolderStore holder;

    protected object SelectedHolderItem;

    public static ToolEditor Create(ToolItem item)
    {
        // Kinds not listed here produce null, so callers must check the result.
        if(item.Tool is EndMill) return new EndMillTool(item);
        if(item.Tool is BallEndMill) return new BallEndMillTool(item);
        if(item.Tool is Drill) return new DrillTool(item);
        if(item.Tool is Disc) return new DiscTool(item);
        return null;
    }

    /// <summary>
    /// Let the user know that something about the tool has changed and will need to be saved before being re-drawn.
    /// </summary>
    protected void MarkDirty()
    {
        SaveEnabled = true;
        OnPropertyChanged(nameof(IsSaveButtonEnabled));
    }

    protected virtual bool areParametersValid()
    {
        return true;
    }

    /// <summary>
    /// Override this method and examine the tool to determine whether changes should prompt a recalculation of 
    /// toolpaths.
    /// </summary>
    protected virtual bool changesInvalidateToolpaths(Tool changes)
    {
        return false;
    }

    /// <summary>
    /// Minimizes and disables the form while a semi-modal dialog or a Rhino pick has the user's
    /// attention, so the form receives no clicks.
    /// </summary>
    protected void MinimizeAndDisable()
    {
        Window.Minimize();
        FormEnabled = false;
        OnPropertyChanged(nameof(IsFormEnabled));
    }

    protected void RestoreAndEnable()
    {
        Window.BringToFront();
        FormEnabled = true;
        OnPropertyChanged(nameof(IsFormEnabled));
    }

    protected bool FormEnabled = true;

    /// <summary>
    /// Set up the tool editing form and bind the editor to the form.
    /// </summary>
    public ToolEditor(ToolItem item)
    {
        ToolRecord = item;
        IsDiscarding = false;
        // Work on a clone so that edits never reach the document's tool until Save assigns it back
        // to ToolRecord.
        Tool = ToolRecord.Tool.Clone();
        Shank = new ShankStore(this);
        Holder = new HolderStore(this);

        Window = new ToolEditorForm(this);
        Window.Owner = RhinoEtoApp.MainWindow;
        WidgetFactory.PlaceWindow(Window, RhinoTrimDocument.Instance.ToolFormWindowLocation.ToPoint());
        Window.Show();
    }

    /// <summary>
    /// Return if the tool form is currently active.
    /// </summary>
    public bool IsOpen => Window != null && Window.Visible && Window.Loaded;

    public Guid ToolId => ToolRecord.Id;

    public ToolType Type => Tool.Kind;
    public bool IsFormEnabled => FormEnabled;
    public bool IsSaveButtonEnabled => SaveEnabled;
    public bool IsClearShankButtonEnabled => Shank.Count > 0;
    public bool IsClearHolderButtonEnabled => Holder.Count > 0;

    /// <summary>
    /// Close the tool form.
    /// </summary>
    public void RequestClose(bool confirmed)
    {
        if(Window != null)
        {
            CloseConfirmed = confirmed;
            Window.Close();
        }
    }

    /// <summary>
    /// Save the tool changes and refresh the toolpath list.
    /// </summary>
    public void Save()
    {
        bool metTest = areParametersValid();

        if(metTest)
        {
            // changes is the document's current tool, not the edited copy. Id is read from it
            // below.
            Tool changes = ToolRecord.Tool;

            // Check about invalidating the toolpaths
            bool invalidateToolpaths = changesInvalidateToolpaths(changes);

            if(invalidateToolpaths)
            {
                // ask about updating the toolpaths
                bool update = RhinoTrimDocument.Toolpaths.ClearToolReferences(changes, false);

                // Declining leaves the record untouched, and SaveEnabled stays set so the edits
                // can still be saved.
                if(!update)
                    return;

            }

            // Keeps the record's Id on the working copy so that it replaces the tool under the
            // same identity.
            Tool.Id = changes.Id;
            // The record gets a copy under the same Id, so later edits in this editor are compared
            // with the saved tool on the next Save.
            ToolRecord.Tool = Tool.Clone();
            ToolRecord.Tool.Id = Tool.Id;
            RhinoTrimDocument.Toolpaths.RefreshTools();
        }
        else
        {
            // Returns before SaveEnabled is cleared, so the form stays dirty after a failed save.
            MessageBox.Show("Tool name must not be empty and the flutecount must be greater than 0", MessageBoxType.Information);
            return;
        }

        // saved
        SaveEnabled = false;

        // re-draw
        OnPropertyChanged(nameof(IsSaveButtonEnabled));
    }

    /// <summary>
    /// Ask the user whether unsaved changes should be saved, then store the form position.
    /// </summary>
    public virtual void OnClose()
    {
        // Only prompts for a close that was not confirmed and has unsaved changes. Invalid
        // parameters skip the prompt because OnClosing has already asked about discarding.
        if(!CloseConfirmed && SaveEnabled)
        {
            if(areParametersValid() && MessageBox.Show("Save changes before closing?", MessageBoxButtons.YesNo, MessageBoxType.Question, MessageBoxDefaultButton.Default) == DialogResult.Yes)
            {
                Save();
            }
        }

        // Reset so that the next close of the form goes through the prompts again.
        CloseConfirmed = false;

        RhinoTrimDocument.Tools.RemoveEditedTool();

        // The position is read before Unbind, while the window is still available.
        RhinoTrimDocument.Instance.ToolFormWindowLocation = new WindowLocation(Window.Location);
        Window?.Unbind();
    }

    /// <summary>
    /// Keep the form open when the parameters are invalid, unless the user chooses to close it anyway.
    /// </summary>
    public virtual void OnClosing(object sender, CancelEventArgs e)
    {
        // A confirmed close bypasses validation.
        if(CloseConfirmed)
            return;

        if(areParametersValid())
            return;

        // Answering Yes lets the close proceed and records the discard. Any other answer cancels
        // the close.
        if(MessageBox.Show("The tool parameters are not valid. Close without saving?", MessageBoxButtons.YesNo, MessageBoxType.Question, MessageBoxDefaultButton.Default) == DialogResult.Yes)
        {
            IsDiscarding = true;
            return;
        }

        e.Cancel = true;
    }

    /// <summary>
    /// Paints the cutting part of the tool.
    /// </summary>
    protected virtual void PaintTool(Graphics graphics, float centerX, ref float y)
    {
    }

    /// <summary>
    /// Draws the tool, its shank and its holder scaled to fit the control.
    /// </summary>
    public virtual void Paint(object sender, PaintEventArgs e)
    {
        Control control = (Control)sender;
        float w = control.Width;
        float h = control.Height;
        float hOw = h / w;

        // The smallest visible width is 4 tool units, and height follows the control's aspect
        // ratio.
        float width  = 4;
        float height = hOw * width;

        // Determine maximum Tool size
        double holderLength = Tool.GetTotalLength();
        // Starts from the cutting diameter (twice the radius), so the view is at least as wide as
        // the cutter even with no shank or holder parts.
        double shankRadius  = 2 * Tool.ToolRadius();
        foreach(var sna in Shank.Nodes)
        {
            double partLength = sna.Component.GetMaxZ();
            double partCurveRadius = sna.Component.GetDiameter();
            holderLength += partLength;
            if(partCurveRadius > shankRadius)
                shankRadius = partCurveRadius;
        }
        foreach(var sna in Holder.Nodes)
        {
            double partLength = sna.Component.GetMaxZ();
            double partCurveRadius = sna.Component.GetDiameter();
            holderLength += partLength;
            if(partCurveRadius > shankRadius)
                shankRadius = partCurveRadius;
        }
        // Manipulate width(x) and height(z) by 10% if out of bounds
        while(shankRadius > 0.9 * width || holderLength > 0.9 * height)
        {
            width *= 1.1f;
            height  = hOw * width;
        }

        var g = e.Graphics;
        // After this transform, drawing coordinates are in tool units. The canvas always keeps the
        // control's aspect ratio, so the profile is never stretched.
        g.ScaleTransform(w / width, h / height);
        float centerX  = width / 2.0f;
        // Baseline sits 10% of the height above the bottom edge. Y grows downward, so each part is
        // drawn upward by subtracting from y.
        float startY   = height - 0.1f * height;
        float y = startY;

        // PaintTool advances y past the cutting part, so shank parts stack directly on top of it.
        PaintTool(g, centerX, ref y); // paint the cutting part of the tool
        for(int i = 0; i < Shank.Count; i++)
        {
            ComponentNode part = Shank[i];
            // parts
            if(part.CurvePoints != null) // polyline
            {
                var polylineScreenPoints = new List<PointF>();
                for(int j = 0; j < part.CurvePoints.Length; j++)
                {
                    Point3d p = part.CurvePoints[j];
                    // The right edge uses the profile's x as a radius and its z as height above
                    // the current base.
                    polylineScreenPoints.Add(new PointF(centerX + (float)p[0], y - (float)p[2]));
                }
                // The left edge mirrors the points in reverse order, so the point list forms one
                // closed outline around the axis.
                for(int j = part.CurvePoints.Length - 1; j > -1; j--)
                {
                    Point3d p = part.CurvePoints[j];
                    polylineScreenPoints.Add(new PointF(centerX - (float)p[0], y - (float)p[2]));
                }
                g.FillPolygon(part == SelectedShankComponent ? Colors.Yellow : Colors.LightGrey, polylineScreenPoints.ToArray());
            }
            else
            {
                // Parts without a profile curve are drawn as a trapezoid from the lower edge width
                // at the base to the upper edge width at Length above it.
                g.FillPolygon(part == SelectedShankComponent ? Colors.Yellow : Colors.LightGrey,
                    new PointF(centerX - (float)(part.LowerDiameter / 2), y),
                    new PointF(centerX + (float)(part.LowerDiameter / 2), y),
                    new PointF(centerX + (float)(part.UpperDiameter / 2), y - (float)(part.Length)),
                    new PointF(centerX - (float)(part.UpperDiameter / 2), y - (float)(part.Length))
                );
            }
            // Advances by the component's maximum Z, not by Length, so the next part starts at the
            // top of this part's actual geometry.
            y -= (float)part.Component.GetMaxZ();
        }
        // Save holder start
        y = startY - (float)Overhang;

        // Holder
        for(var i = 0; i < Holder.Count; i++)
        {
            ComponentNode part = Holder[i];
            if(part.CurvePoints != null) // polyline
            {
                var polylineScreenPoints = new List<PointF>();
                for(int j = 0; j < part.CurvePoints.Length; j++)
                {
                    Point3d p = part.CurvePoints[j];
                    polylineScreenPoints.Add(new PointF(centerX + (float)p[0], y - (float)p[2]));
                }
                for(int j = part.CurvePoints.Length - 1; j > -1; j--)
                {
                    Point3d p = part.CurvePoints[j];
                    polylineScreenPoints.Add(new PointF(centerX - (float)p[0], y - (float)p[2]));
                }
                g.FillPolygon(part == SelectedHolderComponent ? Colors.Yellow : Colors.RosyBrown, polylineScreenPoints.ToArray());
            }
            else
            {
                g.FillPolygon(part == SelectedHolderComponent ? Colors.Yellow : Colors.RosyBrown,
                    new PointF(centerX - (float)(part.LowerDiameter / 2), y),
                    new PointF(centerX + (float)(part.LowerDiameter / 2), y),
                    new PointF(centerX + (float)(part.UpperDiameter / 2), y - (float)(part.Length)),
                    new PointF(centerX - (float)(part.UpperDiameter / 2), y - (float)(part.Length))
                    );
            }
            y -= (float)part.Component.GetMaxZ();
        }
    }

    /// <summary>
    /// The text name that appears on the list to the left of the form.
    /// </summary>
    public string Name
    {
        get
        {
            return Tool.Name;
        }
        set
        {
            // A rename is written to the record at once and does not mark the tool dirty, so it
            // takes effect without Save.
            if(Tool.Name != value)
            {
                Tool.Name  = value;
                ToolRecord.Name = value;

                OnPropertyChanged(nameof(Name));
                RhinoTrimPanel.Instance.RefreshItem(ToolRecord);
            }
        }
    }
    public int ToolNumber
    {
        get
        {
            return Tool.Number;
        }
        set
        {
            if(Tool.Number != value)
            {
                // Zero or negative numbers are ignored without any notification.
                if(value > 0)
                {
                    Tool.Number = value;

                    OnPropertyChanged(nameof(ToolNumber));

                    MarkDirty();
                }
            }
        }
    }
    public double Overhang
    {
        get
        {
            return Tool.Length;
        }
        set
        {
            // Any change, including to negative or zero values, marks the tool dirty. No range is
            // enforced here.
            if(Tool.Length != value)
            {
                Tool.Length = value;
                OnPropertyChanged(nameof(Overhang));
                MarkDirty();
            }
        }
    }

    /// <summary>
    /// The list of parts that make up the shank of the tool.
    /// </summary>
    public ShankStore Shank
    {
        get => shank;
        protected set => shank = value;
    }

    /// <summary>
    /// Shank part that was just clicked on.  This is what appears in the edit fields.
    /// </summary>
    public object SelectedShankComponent
    {
        get
        {
            return SelectedShankItem;
        }
        set
        {
            if(value != SelectedShankItem)
            {
                SelectedShankItem = value;
                OnPropertyChanged(nameof(SelectedShankComponent));
            }
        }
    }

    /// <summary>
    /// The list of parts that make up the holder of the tool.
    /// </summary>
    public HolderStore Holder
    {
        get => holder;
        protected set => holder = value;
    }

    /// <summary>
    /// Holder part that was just clicked on.  This is what appears in the edit fields.
    /// </summary>
    public object SelectedHolderComponent
    {
        get
        {
            return SelectedHolderItem;
        }
        set
        {
            if(value != SelectedHolderItem)
            {
                SelectedHolderItem = value;
                OnPropertyChanged(nameof(SelectedHolderComponent));
            }
        }
    }

    /// <summary>
    /// Add a shank part to the model.
    /// </summary>
    public void AddShankComponent()
    {
        MinimizeAndDisable();

        // The default label is numbered from the current count, so numbers can repeat after parts
        // have been removed.
        var newPart = new ComponentNode(Shank, new ToolComponent($"Shank {Shank.Count + 1}"));
        DialogResult shankResult = new ToolpathPropertiesDialog(newPart).ShowSemiModal(RhinoDoc.ActiveDoc, RhinoEtoApp.MainWindow);

        if(shankResult == DialogResult.Ok)
        {
            // The part joins the tool only when the dialog returns Ok. On cancel the new node is
            // dropped.
            Shank.AddComponent(newPart);
            Window.RefreshProfileView();
            Window.previewDrawable.Invalidate();

            MarkDirty();
        }

        RestoreAndEnable();
    }

    /// <summary>
    /// Add a holder part to the model.
    /// </summary>
    public void AddHolderComponent()
    {
        MinimizeAndDisable();

        var newPart = new ComponentNode(Holder, new ToolComponent($"Holder {Holder.Count + 1}"));
        DialogResult holderResult = new ToolpathPropertiesDialog(newPart).ShowSemiModal(RhinoDoc.ActiveDoc, RhinoEtoApp.MainWindow);

        if(holderResult == DialogResult.Ok)
        {
            Holder.AddComponent(newPart);
            Window.RefreshSectionView();
            Window.previewDrawable.Invalidate();

            MarkDirty();
        }

        RestoreAndEnable();
    }
    
    /// <summary>
    /// A shank part has been clicked on.  Delete it.
    /// </summary>
    public void RemoveSelectedShank()
    {
        // Does nothing when no part, or a non-node object, is selected.
        if(SelectedShankItem is ComponentNode part)
        {
            Shank.RemoveComponent(part);
            Window.RefreshProfileView();
            Window.previewDrawable.Invalidate();

            MarkDirty();
        }
    }
    
    /// <summary>
    /// A holder part has been clicked on.  Delete it.
    /// </summary>
    public void RemoveSelectedHolder()
    {
        if(SelectedHolderItem is ComponentNode part)
        {
            Holder.RemoveComponent(part);
            Window.RefreshSectionView();
            Window.previewDrawable.Invalidate();

            MarkDirty();
        }
    }
    
    /// <summary>
    /// Remove all shank parts from the tool and redraw.
    /// </summary>
    public void ClearShank()
    {
        Shank.ClearComponents();
        Window.RefreshProfileView();
        Window.previewDrawable.Invalidate();
        MarkDirty();
    }
    
    /// <summary>
    /// Remove all holder parts from the tool and redraw.
    /// </summary>
    public void ClearHolder()
    {
        Holder.ClearComponents();
        Window.RefreshSectionView();
        Window.previewDrawable.Invalidate();
        MarkDirty();
    }

    /// <summary>
    /// Edit the selected shank part; the changes are reverted when the dialog is cancelled.
    /// </summary>
    public void EditSelectedShank()
    {
        if(SelectedShankItem is ComponentNode part)
        {
            MinimizeAndDisable();

            // The dialog edits the component in place, so a clone is kept to undo the edits on
            // cancel.
            ToolComponent backup = part.Component.Clone();
            if(new ToolpathPropertiesDialog(part).ShowSemiModal(RhinoDoc.ActiveDoc, RhinoEtoApp.MainWindow) != DialogResult.Ok)
            {
                part.Component.CopyFrom(backup);
                RestoreAndEnable();
                return;
            }

            Window.RefreshProfileView();
            Window.previewDrawable.Invalidate();
            RestoreAndEnable();
            MarkDirty();
        }
    }

    /// <summary>
    /// Edit the selected holder part; the changes are reverted when the dialog is cancelled.
    /// </summary>
    public void EditSelectedHolder()
    {
        if(SelectedHolderItem is ComponentNode part)
        {
            MinimizeAndDisable();

            ToolComponent backup = part.Component.Clone();
            if(new ToolpathPropertiesDialog(part).ShowSemiModal(RhinoDoc.ActiveDoc, RhinoEtoApp.MainWindow) != DialogResult.Ok)
            {
                part.Component.CopyFrom(backup);
                RestoreAndEnable();
                return;
            }

            Window.RefreshSectionView();
            Window.previewDrawable.Invalidate();
            RestoreAndEnable();
            MarkDirty();
        }
    }

    /// <summary>
    /// This class maintains the shank components of the tool so that they can be used as a data source in a TreeGridView.
    /// </summary>
    public class ShankStore : ITreeGridItem, ITreeGridStore<ComponentNode>
    {
        private ToolEditor _editor;

        /// <summary>
        /// Reads the working copy's list live, so store changes act on the edited tool and not on
        /// the document's tool.
        /// </summary>
        private List<ToolComponent> toolShank => _editor.Tool.ShankComponents;

        public List<ComponentNode> Nodes { get; private set; }

        public ShankStore(ToolEditor tool)
        {
            this._editor = tool;
            Nodes = new List<ComponentNode>();
            foreach(ToolComponent part in _editor.Tool.ShankComponents)
            {
                Nodes.Add(new ComponentNode(this, part));
            }
        }

        /// <summary>
        /// Return the ComponentNode at the index
        /// </summary>
        public ComponentNode this[int index] => Nodes?[index];

        public bool Expanded { get; set; }
        
        public bool Expandable => false;
        
        public ITreeGridItem Parent { get; set; }
        
        /// <summary>
        /// Reports 0 rather than throwing when Nodes is null.
        /// </summary>
        public int Count => Nodes?.Count ?? 0;

        /// <summary>
        /// remove the part from the internal collection as well as the tool model.
        /// </summary>
        public void RemoveComponent(ComponentNode part)
        {
            ToolComponent tc = part.Component;
            // The node is removed from the view list even when its component is no longer in the
            // tool list.
            if(Nodes.Remove(part))
            {
                int idx = -1;
                for(int i = 0; i < toolShank.Count; i++)
                {
                    // Matched by reference, so only that exact component instance is removed, even
                    // when another part has equal values.
                    if(ReferenceEquals(toolShank[i], tc))
                    {
                        idx = i;
                        break;
                    }
                }
                if(idx != -1)
                    toolShank.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Clear all of the components out of the store.
        /// </summary>
        public void ClearComponents()
        {
            Nodes.Clear();
            toolShank.Clear();
        }

        /// <summary>
        /// Add a component to the end of the list.
        /// </summary>
        public void AddComponent(ComponentNode part)
        {
            Nodes.Add(part);
            toolShank.Add(part.Component);
        }
    }

    /// <summary>
    /// This class maintains the holder components of the tool so that they can be used as a data source in a TreeGridView.
    /// </summary>
    public class HolderStore : ITreeGridItem, ITreeGridStore<ComponentNode>
    {
        private ToolEditor _editor;

        public List<ComponentNode> Nodes { get; private set; }

        /// <summary>
        /// The holder view is backed by the tool's CuttingComponents list.
        /// </summary>
        private List<ToolComponent> toolHolder => _editor.Tool.CuttingComponents;

        public HolderStore(ToolEditor tool)
        {
            this._editor = tool;
            Nodes = new List<ComponentNode>();
            foreach(ToolComponent part in _editor.Tool.CuttingComponents)
            {
                Nodes.Add(new ComponentNode(this, part));
            }
        }

        /// <summary>
        /// Return the ComponentNode at the index
        /// </summary>
        public ComponentNode this[int index] => Nodes?[index];

        public bool Expanded { get; set; }
        
        public bool Expandable => false;
        
        public ITreeGridItem Parent { get; set; }
        
        public int Count => Nodes?.Count ?? 0;

        /// <summary>
        /// remove the part from the internal collection as well as the tool model.
        /// </summary>
        public void RemoveComponent(ComponentNode part)
        {
            ToolComponent tc = part.Component;
            if(Nodes.Remove(part))
            {
                int idx = -1;
                for(int i = 0; i < toolHolder.Count; i++)
                {
                    if(ReferenceEquals(toolHolder[i], tc))
                    {
                        idx = i;
                        break;
                    }
                }
                if(idx != -1)
                    toolHolder.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Clear all of the components out of the store.
        /// </summary>
        public void ClearComponents()
        {
            Nodes.Clear();
            toolHolder.Clear();
        }

        /// <summary>
        /// Add a component to the end of the list.
        /// </summary>
        public void AddComponent(ComponentNode part)
        {
            Nodes.Add(part);
            toolHolder.Add(part.Component);
        }
    }

    /// <summary>
    /// The grid of the shank or holder parts: each row is drawn by its ComponentNode, a new selection
    /// is handed to select and drawn highlighted in the preview, and a double click edits the part.
    /// </summary>
    internal static TreeGridView CreateComponentGrid(ITreeGridStore<ITreeGridItem> parts, int rowHeight, Size size, Action<object> select, Action edit, Drawable preview)
    {
        var grid = new TreeGridView { ShowHeader = false, RowHeight = rowHeight, Size = size, DataStore = parts };
        grid.Columns.Add(new GridColumn
        {
            AutoSize = true,
            DataCell = new CustomCell { CreateCell = args => (args.Item as ComponentNode)?.CreateCell(args) }
        });
        grid.SelectedItemChanged += (s, e) =>
        {
            select(grid.SelectedItem);
            preview.Invalidate();
        };
        grid.CellDoubleClick += (s, e) => edit();
        return grid;
    }

    /// <summary>
    /// This class wraps a shank or holder component of the tool for display in a TreeGridView.
    /// </summary>
    public class ComponentNode : ITreeGridItem, INotifyPropertyChanged
    {
        public ToolComponent Component;
        private bool _expanded;
        private ITreeGridItem _parent;
        private PropertyChangedEventHandler _propertyChanged;
        public ToolpathPropertiesDialog Dialog;
        private bool _dialogEnabled = true;

        public ComponentNode(ITreeGridItem storeItem, ToolComponent part)
        {
            Parent = storeItem;
            Component = part;
        }

        public bool Expanded
        {
            get { return _expanded; }
            set { _expanded = value; }
        }
        public bool Expandable => false;
        public ITreeGridItem Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler newHandler;
                // Lock-free subscribe: the handler is rebuilt and swapped in with CompareExchange,
                // and the swap is retried if another thread changed the field in between.
                do
                {
                    handler = _propertyChanged;
                    newHandler = (PropertyChangedEventHandler)Delegate.Combine(handler, value);
                } while(System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, handler) != handler);
            }

            remove
            {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler newHandler;
                do
                {
                    handler = _propertyChanged;
                    newHandler = (PropertyChangedEventHandler)Delegate.Remove(handler, value);
                } while(System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, handler) != handler);
            }
        }

        public void RaisePropertyChanged([CallerMemberName] String name = "")
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public bool IsDialogEnabled => _dialogEnabled;

        private void MinimizeDialog()
        {
            Dialog.Minimize();
            _dialogEnabled = false;
            RaisePropertyChanged(nameof(IsDialogEnabled));
        }

        private void MaximizeDialog()
        {
            Dialog.BringToFront();
            _dialogEnabled = true;
            RaisePropertyChanged(nameof(IsDialogEnabled));
        }

        public string Text
        {
            get { return Component.Label; }
            set
            {
                if(Component.Label != value)
                {
                    Component.Label = value;
                    RaisePropertyChanged(nameof(Text));
                }
            }
        }
        public double Length
        {
            get { return Component.Length; }
            set
            {
                if(Component.Length != value)
                {
                    Component.Length = value;
                    RaisePropertyChanged(nameof(Length));
                }
            }
        }
        public double LowerDiameter
        {
            get { return Component.StartRadius; }
            set
            {
                if(Component.StartRadius != value)
                {
                    Component.StartRadius = value;
                    RaisePropertyChanged(nameof(LowerDiameter));
                }
            }
        }
        public double UpperDiameter
        {
            get { return Component.EndRadius; }
            set
            {
                if(Component.EndRadius != value)
                {
                    Component.EndRadius = value;
                    RaisePropertyChanged(nameof(UpperDiameter));
                }
            }
        }
        public Point3d[] CurvePoints
        {
            get { return Component.Points; }
            set
            {
                if(Component.Points != value)
                {
                    Component.Points = value;
                    RaisePropertyChanged(nameof(CurvePoints));
                }
            }
        }

        /// <summary>
        /// Let the user pick a polyline to be converted into a component profile.
        /// </summary>
        public void PickCurve()
        {
            // make sure interface doesn't receive clicks
            MinimizeDialog();

            // go get components (polylines) from the rhino document selection
            Result rc = RhinoGet.GetOneObject("Select polylines that define cutting element", true, ObjectType.Curve, out ObjRef objRef);
            if(rc == Result.Success)
            {
                Curve curve = null;
                if(objRef != null)
                {
                    Curve picked = objRef.Curve();
                    // The curve is duplicated so the extracted profile is not tied to the document
                    // object. A null curve is passed on when nothing usable was picked.
                    curve = picked == null ? null : picked.DuplicateCurve();
                }

                // looks good, store it
                if(ToolComponent.TryGetProfilePoints(curve, out var pointSet))
                {
                    CurvePoints = pointSet;
                }
                else
                {
                    RhinoApp.WriteLine("Not a curve, try again");
                }
            }

            //restore interface
            MaximizeDialog();
        }

        /// <summary>
        /// Show the profile of the component in the Rhino viewport.
        /// </summary>
        public void ShowProfile()
        {
            CurveGeometryHelpers.AddBlackGeometry(new PolylineCurve(Component.Points));
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// The cell label is bound two-way to Text, so editing it renames the component.
        /// </summary>
        public Control CreateCell(CellEventArgs args)
        {
            var label = new Label();
            label.TextBinding.BindDataContext((ComponentNode m) => m.Text, DualBindingMode.TwoWay);
            return label;
        }

        /// <summary>
        /// Copies the values into the existing component instead of replacing the reference, so the
        /// tool's list and this node still share one object. Every bound property is then raised.
        /// </summary>
        public void Assign(ToolComponent p)
        {
            Component.CopyFrom(p);
            RaisePropertyChanged(nameof(Text));
            RaisePropertyChanged(nameof(Length));
            RaisePropertyChanged(nameof(LowerDiameter));
            RaisePropertyChanged(nameof(UpperDiameter));
            RaisePropertyChanged(nameof(CurvePoints));
        }
    }
}
