/*
 * Keeps the list of tool entries under one tree node and runs the commands that add, import,
 * duplicate, export, delete and reorder them. The inherited items list holds the ToolItem rows,
 * and each tool's Id is the key that lookups, import clashes and moves match on. LoadSelection
 * must run before the selection commands, because they work on the selectedTools snapshot and do
 * nothing while it is null. While toolEditor is set, the Is...Enabled flags turn off the actions
 * that would clash with the open edit. After changing state, most commands raise property-change
 * notifications and ask the panel to refresh this row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using RhinoTrim.UI.Panels;

internal class ToolGroup : ChildItemStore
{
    /// <summary>
    /// Non-null only while a tool is being edited: it is set by AddNewTool and BeginEditTool and
    /// cleared by RemoveEditedTool.
    /// </summary>
    private ToolEditor toolEditor;

    /// <summary>
    /// Snapshot of the ToolItem entries in the document selection at the last LoadSelection call;
    /// null when the document has no selection list.
    /// </summary>
    private List<ToolItem> selectedTools;

    internal ToolGroup() : base(1, RhinoTrimDocument.Instance)
    {
    }

    protected override void InitializeCellContent(CellEventArgs e)
    {
        int rowHeight = e.Grid.RowHeight;
        var icon = new ImageView()
        {
            Image = WidgetFactory.LoadIcon(StringTable.gyy(43355)),
            Size = new Size(rowHeight - 4, rowHeight - 4)
        };

        var title = new Label()
        { 
            Font = RhinoTrimDocument.Instance.RhinoTrimCategoryFont,
            Text = StringTable.gyy(43345)
        };

        contentControl = new StackLayout()
        {
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Center,
            Spacing = 5,
            Items =
            {
                icon, title, null
            }
        };
    }

    /// <summary>
    /// Linear scan by Id that returns null when no entry matches.
    /// </summary>
    internal RhinoTrim.Models.Tool FindTool(Guid id)
    {
        foreach (var item in this.items.Cast<ToolItem>())
        {
            if (item.Id == id)
                return item.Tool;
        }

        return null;
    }

    internal RhinoTrim.Models.Tool[] GetTools()
    {
        return this.items.Cast<ToolItem>().Select(item => item.Tool).ToArray();
    }

    /// <summary>
    /// Merges rather than replaces: existing entries stay and only incoming tools with a new Id are
    /// added. The existing Ids are read once before the loop, so an input of {A, B, B} against
    /// existing {A} adds B twice.
    /// </summary>
    internal void SetTools(RhinoTrim.Models.Tool[] tools)
    {
        var existing = this.GetTools();

        foreach (RhinoTrim.Models.Tool tool in tools)
        {
            if (!existing.Any(other => other.Id == tool.Id))
            {
                this.items.Add(new ToolItem(tool));
            }
        }

        OnPropertyChanged(StringTable.gyy(43375));
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    /// <summary>
    /// Requires an open editor, because toolEditor is read without a null check. A discarded edit
    /// drops its record from the list, and clearing the field turns the edit-gated flags back on.
    /// </summary>
    internal void RemoveEditedTool()
    {
        if (toolEditor.IsDiscarding)
        {
            this.items.Remove(toolEditor.ToolRecord);
        }

        toolEditor = null;

        OnPropertyChanged(StringTable.gyy(43383));
        OnPropertyChanged(StringTable.gyy(43264));
        OnPropertyChanged(StringTable.gyy(43282));
        OnPropertyChanged(StringTable.gyy(43326));
        OnPropertyChanged(StringTable.gyy(43467));
        OnPropertyChanged(StringTable.gyy(43475));

        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    internal void ClearAll()
    {
        // The open editor is asked to close before its item disappears from the list.
        toolEditor?.RequestClose(true);
        this.items.Clear();
    }

    internal void LoadSelection()
    {
        this.selectedTools = RhinoTrimDocument.Instance.SelectedItems?.Where(item => item is ToolItem).Cast<ToolItem>().ToList();

        OnPropertyChanged(StringTable.gyy(43515));
        OnPropertyChanged(StringTable.gyy(43396));
        OnPropertyChanged(StringTable.gyy(43436));
        OnPropertyChanged(StringTable.gyy(43454));
        OnPropertyChanged(StringTable.gyy(44619));
        OnPropertyChanged(StringTable.gyy(44627));
    }

    /// <summary>
    /// Needs at least one entry and no open edit.
    /// </summary>
    internal bool IsDeleteAllToolsEnabled => this.items.Count > 0 && toolEditor == null;

    internal bool IsNewToolEnabled => toolEditor == null;

    internal void DeleteUnusedTools()
    {
        // Matches are gathered first and removed in a second loop, so the list is never changed
        // while it is being enumerated. An entry is dropped only when ClearToolReferences returns
        // true for its tool.
        var unused = new List<ToolItem>();
        foreach (ToolItem item in this.items.Cast<ToolItem>())
        {
            if (!RhinoTrimDocument.Toolpaths.ClearToolReferences(item.Tool, true))
                continue;

            unused.Add(item);
        }

        foreach (ToolItem item in unused)
        {
            this.items.Remove(item);
        }

        RhinoTrimPanel.Instance?.RefreshItem(this);
        OnPropertyChanged(StringTable.gyy(44671));
    }

    internal void AddNewTool()
    {
        // A null result from the dialog adds nothing.
        var tool = new NewToolDialog().ShowModal();

        if (tool != null)
        {
            var item = new ToolItem(tool);
            this.items.Add(item); // add to list ahead of toolEditor
            this.toolEditor = ToolEditor.Create(item);

            OnPropertyChanged(StringTable.gyy(44551));
            OnPropertyChanged(StringTable.gyy(44561));
            OnPropertyChanged(StringTable.gyy(44601));
            OnPropertyChanged(StringTable.gyy(44742));
            OnPropertyChanged(StringTable.gyy(44759));
            OnPropertyChanged(StringTable.gyy(44771));

            RhinoTrimDocument.Toolpaths.RefreshTools();
            Expanded = true;
            RhinoTrimPanel.Instance?.RefreshItem(this);
        }
    }

    internal void ImportTool()
    {
        var dialog = new OpenFileDialog
        {
            Title = StringTable.gyy(44683),
        };
        dialog.Filters.Add(new FileFilter(StringTable.gyy(44694), StringTable.gyy(44709), StringTable.gyy(44707)));

        dialog.CheckFileExists = true;

        // The default folder is used only if it parses as an absolute URI, and otherwise the
        // dialog keeps its own start folder.
        bool hasDirectory = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultToolLocation, UriKind.Absolute, out Uri directory);
        if (hasDirectory)
        {
            dialog.Directory = directory;
        }

        if (dialog.ShowDialog(RhinoTrimPanel.Instance) != DialogResult.Ok)
            return;

        var fileName = dialog.FileName;
        var tool = DocumentResourceFiles.ReadFile<RhinoTrim.Models.Tool>(fileName, true);

        if (null == tool)
        {
            MessageBox.Show(StringTable.gyy(44729), MessageBoxType.Information);
            return;
        }

        // An imported tool whose Id already exists gets a fresh Guid, so Ids stay unique for
        // FindTool and MoveTools.
        if (this.items.Cast<ToolItem>().Any(item => item.Id == tool.Id))
            tool.Id = Guid.NewGuid();

        var toolItem = new ToolItem(tool);
        this.items.Add(toolItem);
        OnPropertyChanged(StringTable.gyy(44884));

        RhinoTrimDocument.Toolpaths.RefreshTools();

        Expanded = true;
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    internal bool IsEditToolEnabled => toolEditor == null;

    /// <summary>
    /// Null selection or no open edit enables the action. With tool X in the editor, a selection
    /// {X, Y} disables it while {Y} enables it. The next two flags follow the same rule.
    /// </summary>
    internal bool IsDeleteToolsEnabled => toolEditor == null || this.selectedTools?.Any(IsEditedForDelete) != true;

    internal bool IsDuplicateToolsEnabled => toolEditor == null || this.selectedTools?.Any(IsEditedForDuplicate) != true;
    
    internal bool IsExportToolEnabled => toolEditor == null || this.selectedTools?.Any(IsEditedForExport) != true;

    /// <summary>
    /// Only the first selected entry is opened, and a null selection does nothing.
    /// </summary>
    internal void BeginEditTool()
    {
        var item = this.selectedTools?.First();

        if (null != item)
        {
            toolEditor = ToolEditor.Create(item);
            OnPropertyChanged(StringTable.gyy(44924));
            OnPropertyChanged(StringTable.gyy(44813));
            OnPropertyChanged(StringTable.gyy(44831));
            OnPropertyChanged(StringTable.gyy(44843));
            OnPropertyChanged(StringTable.gyy(44848));
            OnPropertyChanged(StringTable.gyy(45016));
        }
    }

    internal void DeleteSelectedTools()
    {
        // The snapshot is copied to an array, and an entry is removed only when
        // ClearToolReferences returns true for its tool, so others stay in place.
        var selected = this.selectedTools?.ToArray();

        if (null != selected)
        {
            foreach (var item in selected)
            {
                if (RhinoTrimDocument.Toolpaths.ClearToolReferences(item.Tool, true))
                {
                    this.items.Remove(item);
                }
            }

            OnPropertyChanged(StringTable.gyy(45024));
            RhinoTrimDocument.Toolpaths.RefreshTools();
            RhinoTrimPanel.Instance?.RefreshItem(this);
        }
    }

    internal void DuplicateSelectedTools()
    {
        var selected = this.selectedTools?.ToArray();
        if (null != selected)
        {
            foreach (var item in selected)
            {
                // Each copy is built from a clone of the tool and appended at the end of the list.
                this.items.Add(new ToolItem(item.Tool.Clone()));
            }

            RhinoTrimDocument.Toolpaths.RefreshTools();
            RhinoTrimPanel.Instance?.RefreshItem(this);
        }
    }

    internal void ExportSelectedTool()
    {
        // Only the first selected tool is exported.
        var item = this.selectedTools?.FirstOrDefault();
        if (null != item)
        {
            bool hasDirectory = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultToolLocation, UriKind.Absolute, out Uri directory);
            // When the sanitized name is empty, a fixed default name is offered instead of a name
            // with the extension appended.
            string fileName = DocumentResourceFiles.SanitizeFileName(item.Tool.Name);
            var dialog = new SaveFileDialog
            {
                FileName = string.IsNullOrEmpty(fileName) ? StringTable.gyy(44934) : fileName + StringTable.gyy(44936),
            };
            dialog.Filters.Add(new FileFilter(StringTable.gyy(44948), StringTable.gyy(44936), StringTable.gyy(44971)));
            
            if (hasDirectory)
            {
                dialog.Directory = directory;
            }

            if (dialog.ShowDialog(RhinoTrimPanel.Instance) != DialogResult.Ok)
                return;

            var path = dialog.FileName.Trim();
            DocumentResourceFiles.WriteFile<RhinoTrim.Models.Tool>(path, item.Tool, true);
        }
    }

    /// <summary>
    /// Moves the entries with the given Ids as a block before the entry now at index, keeping their
    /// order. For [A,B,C,D,E], index 4 and ids {B,D}, the result is [A,C,B,D,E].
    /// </summary>
    internal void MoveTools(int index, Guid[] ids)
    {
        var moved = new ToolItem[ids.Length];
        var positions = new int[ids.Length];
        int count = 0;

        for (int i = 0; i < this.items.Count; i++)
        {
            var item = this.items[i] as ToolItem;
            if (ids.Contains(item.Id))
            {
                positions[count] = i;
                moved[count++] = item;
            }
        }

        // Sorts the positions ascending and carries each moved item along with its position.
        Array.Sort(positions, moved);

        // Removing back to front keeps the earlier positions valid, and each removal before the
        // target shifts index down by one. In the example, removing 3 and then 1 takes index from
        // 4 to 2.
        for (int i = positions.Length - 1; i > -1; i--)
        {
            this.items.RemoveAt(positions[i]);
            if (positions[i] < index)
                index--;

        }

        // Inserting in reverse at a fixed index leaves the block in its original order. In the
        // example, D goes to index 2 and then B goes in front of it.
        for (int i = moved.Length - 1; i > -1; i--)
        {
            this.items.Insert(index, moved[i]);
        }

        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    /// <summary>
    /// These predicates run only when toolEditor is set, because the flags above short-circuit on
    /// toolEditor == null.
    /// </summary>
    private bool IsEditedForDelete(ToolItem item)
    {
        return toolEditor.ToolId == item.Id;
    }
    private bool IsEditedForDuplicate(ToolItem item)
    {
        return toolEditor.ToolId == item.Id;
    }
    private bool IsEditedForExport(ToolItem item)
    {
        return toolEditor.ToolId == item.Id;
    }
}
