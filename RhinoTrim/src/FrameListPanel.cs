/*
 * Manages a panel's list of frame cells and the display conduit that draws them in the Rhino
 * viewports. The conduit reads the panel's items and the editor field on each redraw. It draws the
 * axes of each visible frame and adds its bounds, skipping the cell the current editor holds.
 * UpdateSelection caches the FrameCell part of the document selection. The edit, delete, duplicate
 * and export commands act on that cached list, and the Is…Enabled properties use it together with
 * the editor. After a change, most commands raise property-change notifications, refresh this item
 * in the panel and, where the drawn set changes, redraw the views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;

internal class FrameListPanel : ChildItemStore
{
    /// <summary>
    /// Display conduit bound to one panel; it keeps no frame data of its own and reads the owner's
    /// items and editor on every call.
    /// </summary>
    private class FrameConduit : Rhino.Display.DisplayConduit
    {
        private FrameListPanel owner;

        internal FrameConduit(FrameListPanel owner)
        {
            this.owner = owner;
            // Enabled here, so the conduit draws from the moment the panel is constructed.
            base.Enabled = true;
        }

        /// <summary>
        /// Adds each visible frame's bounds to the scene box so the drawn axes are not clipped. The
        /// cell under edit is left out, matching what PostDrawObjects skips.
        /// </summary>
        protected override void CalculateBoundingBox(Rhino.Display.CalculateBoundingBoxEventArgs e)
        {
            FrameEditor editor = owner.editor;
            FrameCell editing = editor == null ? null : editor.Source;
            foreach (FrameCell cell in owner.items.Cast<FrameCell>())
            {
                // Compares by reference through object casts, so any equality overload on
                // FrameCell is bypassed; with no editor, editing is null and nothing is skipped
                // for it.
                if (!cell.Visible || (object)editing == (object)cell)
                {
                    continue;
                }
                e.IncludeBoundingBox(cell.Frame.GetBounds());
            }
        }

        protected override void PostDrawObjects(Rhino.Display.DrawEventArgs e)
        {
            FrameEditor editor = owner.editor;
            FrameCell editing = editor == null ? null : editor.Source;
            foreach (FrameCell cell in owner.items.Cast<FrameCell>())
            {
                if (!cell.Visible || (object)editing == (object)cell)
                {
                    continue;
                }
                cell.Frame.DrawAxes(e.Display);
            }
        }
    }

    /// <summary>
    /// Non-null only between BeginNewFrame or EditFrame and ExitEditMode; the Is…Enabled properties
    /// and the conduit all key off it.
    /// </summary>
    private FrameConduit conduit;
    private FrameEditor editor;
    /// <summary>
    /// Null until UpdateSelection runs or when the document has no selection array; commands treat
    /// null as nothing selected.
    /// </summary>
    private List<FrameCell> selectedFrames;

    internal bool IsDeleteAllRFramesEnabled
    {
        get { return items.Count > 0 && editor == null; }
    }

    internal bool IsEditRFrameEnabled
    {
        get { return editor == null; }
    }

    /// <summary>
    /// Enabled with no editor, with no cached selection, or when the selection does not include the
    /// cell being edited. The duplicate and export properties below use the same test.
    /// </summary>
    internal bool IsDeleteRFramesEnabled
    {
        get
        {
            if (editor == null)
            {
                return true;
            }
            List<FrameCell> selection = selectedFrames;
            bool editing = selection != null && selection.Any(cell => (object)editor.Source == (object)cell);
            return !editing;
        }
    }

    internal bool IsDuplicateRFramesEnabled
    {
        get
        {
            if (editor == null)
            {
                return true;
            }
            List<FrameCell> selection = selectedFrames;
            bool editing = selection != null && selection.Any(cell => (object)editor.Source == (object)cell);
            return !editing;
        }
    }

    internal bool IsExportRFrameEnabled
    {
        get
        {
            if (editor == null)
            {
                return true;
            }
            List<FrameCell> selection = selectedFrames;
            bool editing = selection != null && selection.Any(cell => (object)editor.Source == (object)cell);
            return !editing;
        }
    }

    internal FrameListPanel()
        : base(1, RhinoTrimDocument.Instance)
    {
        this.conduit = new FrameConduit(this);
    }

    protected override void InitializeCellContent(CellEventArgs args)
    {
        int rowHeight = args.Grid.RowHeight;
        // Square icon four pixels smaller than the grid row height, so a 24-pixel row gives a 20
        // by 20 icon.
        ImageView icon = new ImageView
        {
            Image = WidgetFactory.LoadIcon(StringTable.Get(44115)),
            Size = new Eto.Drawing.Size(rowHeight - 4, rowHeight - 4)
        };
        Label label = new Label
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimCategoryFont,
            Text = StringTable.Get(44138)
        };
        contentControl = new StackLayout
        {
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Center,
            Spacing = 5,
            Items = { icon, label, null }
        };
    }

    /// <summary>
    /// Linear search in list order; returns null when no cell has the id.
    /// </summary>
    internal RFrame FindFrame(Guid id)
    {
        foreach (FrameCell cell in items.Cast<FrameCell>())
        {
            if (cell.Id == id)
            {
                return cell.Frame;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a new array of the frames in list order; later changes to items do not alter it.
    /// </summary>
    internal RFrame[] GetFrames() => items.Cast<FrameCell>().Select(cell => cell.Frame).ToArray();

    /// <summary>
    /// Skips frames whose Id matches a frame present before the call. Because the snapshot is taken
    /// once, two entries in frames sharing a new Id are both added.
    /// </summary>
    internal void ImportFrames(RFrame[] frames)
    {
        RFrame[] existing = GetFrames();
        foreach (RFrame frame in frames)
        {
            if (!existing.Any(other => other.Id == frame.Id))
            {
                items.Add(new FrameCell(frame));
            }
        }
        this.OnPropertyChanged(StringTable.Get(44130));
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    /// <summary>
    /// Clears the editor so the conduit draws the edited cell again. It then notifies bindings and
    /// redraws so the enabled states and viewports update.
    /// </summary>
    internal void ExitEditMode()
    {
        editor = null;
        this.OnPropertyChanged(StringTable.Get(44036));
        this.OnPropertyChanged(StringTable.Get(44078));
        this.OnPropertyChanged(StringTable.Get(44085));
        this.OnPropertyChanged(StringTable.Get(44078));
        this.OnPropertyChanged(StringTable.Get(44225));
        this.OnPropertyChanged(StringTable.Get(44267));
        this.OnPropertyChanged(StringTable.Get(44273));
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    internal void ClearFrames()
    {
        // Closes an open editor window before the cells go away, so no editor is left holding a
        // removed cell.
        this.editor?.CloseWindow(true);
        items.Clear();
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    internal void UpdateSelection()
    {
        GridTreeItem[] selectedItems = RhinoTrimDocument.Instance.SelectedItems;
        // Keeps only FrameCell entries from the document selection, so items of other kinds
        // selected alongside are ignored.
        List<FrameCell> value = selectedItems == null ? null : selectedItems.Where(item => item is FrameCell).Cast<FrameCell>().ToList();
        selectedFrames = value;
        this.OnPropertyChanged(StringTable.Get(44188));
        this.OnPropertyChanged(StringTable.Get(44198));
        this.OnPropertyChanged(StringTable.Get(44210));
        this.OnPropertyChanged(StringTable.Get(44377));
        this.OnPropertyChanged(StringTable.Get(44387));
    }

    internal void DeleteToolpathFrames()
    {
        // Cells are collected first and removed afterward so the collection is not changed while
        // it is being enumerated. Only frames whose toolpath references ClearRFrameReferences
        // reports as cleared are removed.
        List<FrameCell> removable = new List<FrameCell>();
        foreach (FrameCell cell in items.Cast<FrameCell>())
        {
            if (!RhinoTrimDocument.Toolpaths.ClearRFrameReferences(cell.Frame, true))
            {
                continue;
            }
            removable.Add(cell);
        }
        foreach (FrameCell cell in removable)
        {
            items.Remove(cell);
        }
        this.OnPropertyChanged(StringTable.Get(44297));
        RhinoTrimPanel.Instance?.RefreshItem(this);
        Rhino.RhinoDoc.ActiveDoc?.Views.Redraw();
    }

    internal void BeginNewFrame()
    {
        // A fresh RFrame is added to the list and opened in an editor at once, and the group is
        // expanded so the new row shows.
        FrameCell cell = new FrameCell(new RFrame());
        items.Add(cell);
        editor = new FrameEditor(cell);
        Expanded = true;
        RhinoTrimPanel.Instance?.RefreshItem(this);
        this.OnPropertyChanged(StringTable.Get(44307));
        this.OnPropertyChanged(StringTable.Get(44341));
        this.OnPropertyChanged(StringTable.Get(44508));
        this.OnPropertyChanged(StringTable.Get(44341));
        this.OnPropertyChanged(StringTable.Get(44520));
        this.OnPropertyChanged(StringTable.Get(44530));
        this.OnPropertyChanged(StringTable.Get(44440));
    }

    internal void ImportFrameFromFile()
    {
        // The default location is used as the starting directory only if it parses as an absolute
        // URI; otherwise the dialog keeps its own default.
        bool hasDirectory = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultRFrameLocation, UriKind.Absolute, out var directory);
        OpenFileDialog dialog = new OpenFileDialog
        {
            Title = StringTable.Get(44459)
        };
        dialog.Filters.Add(new FileFilter(StringTable.Get(44464), new string[]
        {
            StringTable.Get(45633),
            StringTable.Get(45661)
        }));
        dialog.CheckFileExists = true;
        if (hasDirectory)
        {
            dialog.Directory = directory;
        }
        if (dialog.ShowDialog(RhinoTrimPanel.Instance) != DialogResult.Ok)
        {
            return;
        }
        string fileName = dialog.FileName;
        RFrame frame = DocumentResourceFiles.ReadFile<RFrame>(fileName, true);
        // A file that yields no frame shows a message and adds nothing.
        if (frame == null)
        {
            MessageBox.Show(StringTable.Get(45657), MessageBoxType.Information);
            return;
        }
        // A frame whose Id is already in the list is rejected with a message instead of being
        // added twice.
        if (items.Cast<FrameCell>().Any(cell => cell.Id == frame.Id))
        {
            MessageBox.Show(StringTable.Get(45686), MessageBoxType.Information);
            return;
        }
        FrameCell value = new FrameCell(frame);
        items.Add(value);
        this.OnPropertyChanged(StringTable.Get(45763));
        RhinoTrimDocument.Toolpaths.RefreshRFrames();
        Expanded = true;
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    internal void EditFrame()
    {
        // Only the first cached selected cell is edited; with no selection this returns and no
        // editor is created.
        FrameCell cell = selectedFrames == null ? null : selectedFrames.FirstOrDefault();
        if (cell == null)
        {
            return;
        }
        editor = new FrameEditor(cell);
        this.OnPropertyChanged(StringTable.Get(45797));
        this.OnPropertyChanged(StringTable.Get(45808));
        this.OnPropertyChanged(StringTable.Get(45724));
        this.OnPropertyChanged(StringTable.Get(45738));
        this.OnPropertyChanged(StringTable.Get(45745));
        this.OnPropertyChanged(StringTable.Get(45915));
    }

    internal void DeleteFrames()
    {
        // Copied to an array so the loop does not depend on the cached list. A frame stays in the
        // list when ClearRFrameReferences returns false for it.
        FrameCell[] cells = selectedFrames == null ? null : selectedFrames.ToArray();
        if (cells == null)
        {
            return;
        }
        foreach (FrameCell cell in cells)
        {
            if (RhinoTrimDocument.Toolpaths.ClearRFrameReferences(cell.Frame, true))
            {
                items.Remove(cell);
            }
        }
        this.OnPropertyChanged(StringTable.Get(45949));
        RhinoTrimDocument.Toolpaths.RefreshRFrames();
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    internal void DuplicateFrames()
    {
        FrameCell[] cells = selectedFrames == null ? null : selectedFrames.ToArray();
        if (cells == null)
        {
            return;
        }
        foreach (FrameCell cell in cells)
        {
            // Each selected frame is duplicated and appended at the end of the list, and the
            // originals stay in place.
            items.Add(new FrameCell(cell.Frame.Duplicate()));
        }
        RhinoTrimDocument.Toolpaths.RefreshRFrames();
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    internal void ExportFrame()
    {
        FrameCell cell = selectedFrames == null ? null : selectedFrames.FirstOrDefault();
        if (cell == null)
        {
            return;
        }
        bool hasDirectory = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultRFrameLocation, UriKind.Absolute, out var directory);
        // The suggested name is the sanitized frame label plus the same string table entry used as
        // the first filter pattern. An empty sanitized label falls back to a fixed entry.
        string name = DocumentResourceFiles.SanitizeFileName(cell.Frame.Label);
        SaveFileDialog dialog = new SaveFileDialog
        {
            FileName = string.IsNullOrEmpty(name) ? StringTable.Get(45827) : name + StringTable.Get(45831)
        };
        dialog.Filters.Add(new FileFilter(StringTable.Get(45847), new string[]
        {
            StringTable.Get(45831),
            StringTable.Get(45856)
        }));
        if (hasDirectory)
        {
            dialog.Directory = directory;
        }
        if (dialog.ShowDialog(RhinoTrimPanel.Instance) != DialogResult.Ok)
        {
            return;
        }
        // The chosen path is trimmed of surrounding whitespace before the frame is written.
        DocumentResourceFiles.WriteFile<RFrame>(dialog.FileName.Trim(), cell.Frame, true);
    }

    /// <summary>
    /// Moves the cells whose ids are given so they sit together before the cell that was at index,
    /// in their existing order. Example: items A B C D E, index 4, ids for B and D. Positions
    /// become 1 and 3. Removing 3 then 1 lowers index to 2, leaving A C E. Inserting D then B at 2
    /// gives A C B D E.
    /// </summary>
    internal void MoveFrames(int index, Guid[] ids)
    {
        FrameCell[] moved = new FrameCell[ids.Length];
        int[] positions = new int[ids.Length];
        int count = 0;
        for (int i = 0; i < items.Count; i++)
        {
            FrameCell cell = items[i] as FrameCell;
            if (ids.Contains(cell.Id))
            {
                positions[count] = i;
                moved[count++] = cell;
            }
        }
        // Sorts positions and sorts moved with them as keys, so each cell stays paired with its
        // original index.
        Array.Sort(positions, moved);
        // Removes from the highest position down so earlier positions stay valid. Each removal
        // before the target shifts the target left by one.
        for (int num = positions.Length - 1; num > -1; num--)
        {
            items.RemoveAt(positions[num]);
            if (positions[num] < index)
            {
                index--;
            }
        }
        // Inserting in reverse at the same index leaves the moved cells in their original relative
        // order.
        for (int num = moved.Length - 1; num > -1; num--)
        {
            items.Insert(index, moved[num]);
        }
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }
}
