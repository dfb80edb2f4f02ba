/*
 * Holds the machine rows under one category node and carries out the machine commands: add,
 * import, export, edit, duplicate, delete, remove unused and reorder. UpdateSelection caches the
 * selected MachineCell rows that later commands act on. MachineBeingEdited tracks the open editor,
 * and the enabled flags use it to block commands that would touch that machine. After changing
 * items, most commands raise property-change notifications and ask the panel to refresh this node,
 * and several also call RefreshMachines on the document's toolpaths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;
using text = RhinoTrim.Resources.StringResources;

internal class MachineCategoryCell : ChildItemStore
{
    /// <summary>
    /// Editor opened by AddMachine or EditMachine; while it is non-null, the enabled flags below
    /// restrict commands.
    /// </summary>
    private MachineEditor MachineBeingEdited;
    /// <summary>
    /// Selected machine rows as captured by UpdateSelection; null when the document has no
    /// selection list, which the enabled flags treat as no conflict.
    /// </summary>
    private List<MachineCell> MySelectedMachines;

    internal MachineCategoryCell() : base(1, RhinoTrimDocument.Instance)
    {
    }

    protected override void InitializeCellContent(CellEventArgs cellEventArgs)
    {
        int num = cellEventArgs.Grid.RowHeight;
        var image = new ImageView()
        {
        Image = WidgetFactory.LoadIcon(text.pnRzMachineOpen),
        Size = new Eto.Drawing.Size(num - 4, num - 4)
        };

        var label = new Label()
        {
        Font = RhinoTrimDocument.Instance.RhinoTrimCategoryFont,
        Text = text.F3
        };

        contentControl = new StackLayout()
        {
        Orientation = Eto.Forms.Orientation.Horizontal,
        VerticalContentAlignment = VerticalAlignment.Center,
        Spacing = 5,
        Items = { image, label, null }
        };
    }

    #region Accessors

    internal Machine FindMachine(Guid guid)
    {
        // Linear scan by Id that returns null when no row matches; Cast requires every item to be
        // a MachineCell.
        foreach (MachineCell machineCell in items.Cast<MachineCell>())
        {
            if (machineCell.Id == guid)
            {
                return machineCell.machine;
            }
        }
        return null;
    }

    internal Machine[] GetMachines()
    {
        return items.Cast<MachineCell>().Select(item => item.machine).ToArray();
    }

    internal void SetMachines(Machine[] frameRoutines)
    {
        // Incoming machines are checked only against this snapshot, so a machine already in the
        // list is not added again, and nothing is removed or replaced.
        Machine[] existingRFrameRoutines = GetMachines();
        foreach (Machine frameRoutine in frameRoutines)
        {
            if (!existingRFrameRoutines.Any(routine => routine.Id == frameRoutine.Id))
            {
                items.Add(new MachineCell(frameRoutine));
            }
        }

        OnPropertyChanged(text.G4d);
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    #endregion
    #region Actions

    internal void LogStatus()
    {
        // Clearing the editor reference re-enables the commands guarded by MachineBeingEdited, and
        // the notifications that follow let bound controls read those flags again.
        MachineBeingEdited = null;

        OnPropertyChanged(text.G5a);
        OnPropertyChanged(text.G5b);
        OnPropertyChanged(text.G5c);
        OnPropertyChanged(text.G5b);
        OnPropertyChanged(text.G5d);
        OnPropertyChanged(text.G5e);
        OnPropertyChanged(text.G5f);
    }

    internal void ResetMachines()
    {
        // The open editor, if any, is closed before the rows are cleared.
        MachineBeingEdited?.CloseForm(true);

        items.Clear();
    }

    internal void UpdateSelection()
    {
        // Keeps only the MachineCell entries from the document-wide selection and ignores every
        // other item type.
        List<MachineCell> selectedMachineItems = RhinoTrimDocument.Instance.SelectedItems?.Where(ItemClicked => ItemClicked is MachineCell).Cast<MachineCell>().ToList();
        MySelectedMachines = selectedMachineItems;

        OnPropertyChanged(text.G8a);
        OnPropertyChanged(text.G8b);
        OnPropertyChanged(text.G8c);
        OnPropertyChanged(text.G8d);
        OnPropertyChanged(text.G8e);
    }

    internal bool IsDeleteAllMachinesEnabled
    {
        get
        {
            // Disabled when the list is empty or while a machine editor is open.
            return items.Count > 0 && MachineBeingEdited == null;
        }
    }

    internal void RemoveUnusedMachines()
    {
        // Removals happen in a second loop so that items is not changed while it is being
        // enumerated.
        List<MachineCell> frameRoutinesToDelete = new List<MachineCell>();
        foreach (MachineCell machineCell in items.Cast<MachineCell>())
        {
            // A machine is removed once its toolpath references are cleared; a cancelled
            // confirmation keeps it.
            if (!RhinoTrimDocument.Toolpaths.ClearMachineReferences(machineCell.machine, true))
            {
                continue;
            }
            frameRoutinesToDelete.Add(machineCell);
        }

        foreach (MachineCell machineCell in frameRoutinesToDelete)
        {
            items.Remove(machineCell);
        }
        OnPropertyChanged(text.G4c);
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    internal void AddMachine()
    {
        Machine machine = new NewMachineDialog().ShowModal();
        if (machine != null)
        {
            MachineCell frameRoutineItem = new MachineCell(machine);
            items.Add(frameRoutineItem);

            // The new machine opens in an editor at once, which makes MachineBeingEdited non-null.
            MachineBeingEdited = MachineEditor.CreateEditor(frameRoutineItem);

            OnPropertyChanged(text.G3a);
            OnPropertyChanged(text.G3a2);

            OnPropertyChanged(text.G3a2p1);
            OnPropertyChanged(text.G3a2p2);

            OnPropertyChanged(text.G3b);
            OnPropertyChanged(text.G3d);

            RhinoTrimDocument.Toolpaths.RefreshMachines();
            Expanded = true;
            RhinoTrimPanel.Instance?.RefreshItem(this);
        }
    }

    internal void ImportMachine()
    {
        Uri targetUri;
        // The default directory is set only when DefaultMachineLocation parses as an absolute URI.
        bool defaultLocationIsUri = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultMachineLocation, UriKind.Absolute, out targetUri);
        var machineOpenFileDialog = new OpenFileDialog()  
        {
            Title = text.BJ
        };
        machineOpenFileDialog.Filters.Add(new FileFilter(text.F2B, text.MachineFileExtension, text.MachineFileExtensionOld));
        machineOpenFileDialog.CheckFileExists = true;
        if (defaultLocationIsUri)
        {
            machineOpenFileDialog.Directory = targetUri;
        }

        if (machineOpenFileDialog.ShowDialog(RhinoTrimPanel.Instance) != Eto.Forms.DialogResult.Ok)
        {
            return;
        }

        string filename = machineOpenFileDialog.FileName;
        var machine = DocumentResourceFiles.ReadFile<Machine>(filename, true);

        // Check if the Machine file was successfully read.
        if (machine == null)
        {
            _ = MessageBox.Show(text.f3XI, MessageBoxType.Information);
            return;
        }

        // Machines are matched by Id, so a file whose Id is already in the list shows a message
        // and adds nothing, even if its other fields differ.
        if (items.Cast<MachineCell>().Any(RoutineItem => RoutineItem.Id == machine.Id))
        {
            _ = MessageBox.Show(text.F0Ae, MessageBoxType.Information);
            return;
        }

        MachineCell frameRoutineItem = new MachineCell(machine);
        items.Add(frameRoutineItem);
        OnPropertyChanged(text.G3c);

        RhinoTrimDocument.Toolpaths.RefreshMachines();
        Expanded = true;
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    internal bool IsEditMachineEnabled
    {
        get
        {
            return MachineBeingEdited == null;
        }
    }

    internal bool IsDeleteMachinesEnabled
    {
        get
        {
            // True when no editor is open, when there is no selection, or when no selected row is
            // the editor's Session; false only when the row under edit is selected.
            return MachineBeingEdited == null ? true : MySelectedMachines == null ? true : MySelectedMachines.Any(first => first == MachineBeingEdited.Session) == false;
        }
    }

    internal bool IsDuplicateMachinesEnabled
    {
        get
        {
            // Same rule as IsDeleteMachinesEnabled.
            return MachineBeingEdited == null ? true : MySelectedMachines == null ? true : MySelectedMachines.Any(first => first == MachineBeingEdited.Session) == false;
        }
    }

    internal bool IsExportMachineEnabled
    {
        get
        {
            // Same rule as IsDeleteMachinesEnabled.
            return MachineBeingEdited == null ? true : MySelectedMachines == null ? true : MySelectedMachines.Any(first => first == MachineBeingEdited.Session) == false;
        }
    }

    #region  Click

    internal void EditMachine()
    {
        // Only the first selected row is opened.
        MachineCell frameRoutine = MySelectedMachines == null ? null : MySelectedMachines.FirstOrDefault();
        if (frameRoutine != null)
        {
            MachineBeingEdited = MachineEditor.CreateEditor(frameRoutine);

            OnPropertyChanged(text.G6b);
            OnPropertyChanged(text.G7e);
            OnPropertyChanged(text.G6c);
            OnPropertyChanged(text.G7f);

            OnPropertyChanged(text.G6d);
            OnPropertyChanged(text.G7g);
        }
    }

    #endregion

    internal void DeleteMachines()
    {
        // The array copy keeps the loop independent of MySelectedMachines while items changes.
        MachineCell[] framesToDelete = MySelectedMachines?.ToArray();
        if (framesToDelete != null)
        {
            foreach (MachineCell machineCell in framesToDelete)
            {
                // A machine is removed once its toolpath references are cleared; a cancelled
                // confirmation keeps it.
                if (RhinoTrimDocument.Toolpaths.ClearMachineReferences(machineCell.machine, true))
                {
                    items.Remove(machineCell);
                }
            }
            OnPropertyChanged(text.G4B);

            RhinoTrimDocument.Toolpaths.RefreshMachines();
            RhinoTrimPanel.Instance?.RefreshItem(this);
        }
    }

    internal void DuplicateMachines()
    {
        MachineCell[] framesToDuplicate = MySelectedMachines?.ToArray();
        if (framesToDuplicate != null)
        {
            foreach (MachineCell machineCell in framesToDuplicate)
            {
                // Each copy, built by Machine.Duplicate, is added to the end of the list in
                // selection order.
                items.Add(new MachineCell(machineCell.machine.Duplicate()));
            }

            RhinoTrimDocument.Toolpaths.RefreshMachines();
            RhinoTrimPanel.Instance?.RefreshItem(this);
        }
    }

    internal void ExportMachine()
    {
        MachineCell frameRoutine = MySelectedMachines == null ? null : MySelectedMachines.FirstOrDefault();
        if (frameRoutine != null)
        {
            Uri targetUri;
            bool defaultLocationIsUri = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultMachineLocation, UriKind.Absolute, out targetUri);
            // The suggested name is the sanitised machine name plus the machine extension; when
            // that name is empty, the G6 resource string is used.
            string name = DocumentResourceFiles.SanitizeFileName(frameRoutine.machine.Name);
            var machineSaveFileDialog = new SaveFileDialog()
            {
                FileName = string.IsNullOrEmpty(name) ? text.G6 : name + text.MachineFileExtension,
                Filters = { new FileFilter(text.F1Ad, text.MachineFileExtension, text.MachineFileExtensionOld) }
            };

            if (defaultLocationIsUri)
            {
                machineSaveFileDialog.Directory = targetUri;
            }

            if (machineSaveFileDialog.ShowDialog(RhinoTrimPanel.Instance) != Eto.Forms.DialogResult.Ok)
            {
                return;
            }
            // Surrounding whitespace is trimmed from the chosen path before the file is written.
            string filename = machineSaveFileDialog.FileName.Trim();
            DocumentResourceFiles.WriteFile(filename, frameRoutine.machine, true);
        }
    }

    #endregion
    #region UI Actions

    /// <summary>
    /// Moves the listed rows so they sit together, in their current order, before the row that was
    /// at newIndex. Example: with items A,B,C,D,E, moving B and D to newIndex 4 gives indices 1 and
    /// 3. Removing D and then B lowers newIndex to 3 and then 2, leaving A,C,E. Inserting D and
    /// then B at index 2 gives A,C,B,D,E.
    /// </summary>
    internal void MoveMachines(int newIndex, Guid[] rFrameRoutinesGuids)
    {
        MachineCell[] rFrameRoutines = new MachineCell[rFrameRoutinesGuids.Length];
        int[] indices = new int[rFrameRoutinesGuids.Length];
        int index = 0;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] is MachineCell && rFrameRoutinesGuids.Contains(((MachineCell)items[i]).Id))
            {
                indices[index] = i;
                rFrameRoutines[index++] = (MachineCell)items[i];
            }
        }

        // Sorting the indices moves the matching cells with them, so the two arrays stay paired in
        // list order.
        Array.Sort(indices, rFrameRoutines);

        // Removal runs from the highest index down so that the lower indices stay valid, and each
        // removed row that sat before newIndex shifts the target left by one.
        for (int i = indices.Length - 1; i > -1; i--)
        {
            items.RemoveAt(indices[i]);
            if (indices[i] < newIndex)
            {
                newIndex--;
            }
        }

        // Inserting from last to first at a fixed index keeps the moved rows in their original
        // order.
        for (int i = rFrameRoutines.Length - 1; i > -1; i--)
        {
            items.Insert(newIndex, rFrameRoutines[i]);
        }

        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    #endregion
}
