using System;
using System.Collections.Generic;
using System.Linq;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;
using Eto.Forms;

/// <summary>
/// Tree section that holds the program nodes and tracks the open post-processor form and the
/// program being edited, which gate the toolbar commands.
/// </summary>
internal class PostProcessorNode : ChildItemStore
{
    /// <summary>
    /// Non-null while a post-processor form is open; New and Edit post-processor stay disabled
    /// until ClearPostProcessor resets it.
    /// </summary>
    private PostSettingsForm _activePostControl;
    /// <summary>
    /// Non-null while a program is being edited; ClearEditSession resets it and re-raises the
    /// dependent enabled states.
    /// </summary>
    private ProgramWindowPresenter _selectedProgram;
    private List<ProgramNode> _selectedPrograms;

    internal PostProcessorNode()
        : base(1, RhinoTrimDocument.Instance)
    { }

    protected override void InitializeCellContent(CellEventArgs e)
    {
        var rowHeight = e.Grid.RowHeight;
        var image = new ImageView
        {
            Image = WidgetFactory.LoadIcon(StringTable.Get(40371)),
            Size = new Eto.Drawing.Size(rowHeight - 4, rowHeight - 4)
        };

        var text = new Label
        {
            Font = RhinoTrimDocument.Instance.RhinoTrimCategoryFont,
            Text = StringTable.Get(41540)
        };

        contentControl = new StackLayout
        {
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Center,
            Spacing = 5,
            Items =
            {
                image,
                text,
                (StackLayoutItem)null
            }
        };
    }

    internal void ClearPostProcessor()
    {
        _activePostControl = null;
        OnPropertyChanged(StringTable.Get(41565));
        OnPropertyChanged(StringTable.Get(41575));
    }

    internal void ClearEditSession()
    {
        _selectedProgram = null;
        OnPropertyChanged(StringTable.Get(41482));
        OnPropertyChanged(StringTable.Get(41495));
        OnPropertyChanged(StringTable.Get(41535));
        OnPropertyChanged(StringTable.Get(41666));
    }

    /// <summary>
    /// Returns null when no node has the given id. The Cast assumes every child is a ProgramNode
    /// and throws on any other item type.
    /// </summary>
    internal RhinoTrim.Models.Program FindProgramById(Guid myCustomData)
    {
        foreach (var programCell in items.Cast<ProgramNode>())
        {
            if (programCell.Id != myCustomData)
            {
                continue;
            }

            return programCell.ProgramModel;
        }

        return null;
    }

    /// <summary>
    /// Gets the list of programs for this Rhino Document
    /// </summary>
    internal RhinoTrim.Models.Program[] GetPrograms()
    {
        return items.Cast<ProgramNode>().Select(p => p.ProgramModel).ToArray();
    }

    /// <summary>
    /// Skips programs whose Id is already present, so importing the same programs twice adds
    /// nothing. Returns only the programs actually added.
    /// </summary>
    internal IEnumerable<RhinoTrim.Models.Program> AddPrograms(RhinoTrim.Models.Program[] programs)
    {
        var list = new List<RhinoTrim.Models.Program>();
        // Snapshot taken before the loop, so duplicate ids within the incoming array are not
        // caught and each one is added.
        var existing = GetPrograms();
        foreach (var program in programs)
        {
            if (existing.Any(p => p.Id == program.Id))
            {
                continue;
            }

            items.Add(new ProgramNode(program));
            list.Add(program);
        }

        OnPropertyChanged(StringTable.Get(41701));
        RhinoTrimPanel.Instance?.RefreshItem(this);
        return list;
    }

    /// <summary>
    /// Removes all loaded Programs
    /// </summary>
    internal void ClearPrograms()
    {
        // Closes the open edit window first so it does not outlive the node it edits.
        _selectedProgram?.CloseForm();
        items.Clear();
    }

    /// <summary>
    /// Adds <paramref name="program"/> to Items list and expands the section.
    /// </summary>
    internal void AddProgram(RhinoTrim.Models.Program program)
    {
        items.Add(new ProgramNode(program));
        Expanded = true;
        RhinoTrimPanel.Instance.RefreshItem(this);
    }

    /// <summary>
    /// Updates <see cref="_selectedPrograms"/>.
    /// </summary>
    public void UpdateSelectedItems()
    {
        // Null when the document has no selection, and the commands below treat that as nothing
        // selected.
        _selectedPrograms = RhinoTrimDocument.Instance.SelectedItems?
            .Where(p => p is ProgramNode)
            .Cast<ProgramNode>()
            .ToList();

        OnPropertyChanged(StringTable.Get(41608));
        OnPropertyChanged(StringTable.Get(41619));
        OnPropertyChanged(StringTable.Get(41656));
        OnPropertyChanged(StringTable.Get(41792));
    }

    /// <summary>
    /// Requirement for the ui to enabled Clear Programs from the command button.
    /// </summary>
    internal bool IsDeleteAllProgramsEnabled => items.Count > 0 && _selectedProgram == null;

    /// <summary>
    /// Requirement for the ui to enabled New PostProcessor from the command button.
    /// </summary>
    internal bool IsNewPostProcessorEnabled => _activePostControl == null;

    /// <summary>
    /// Requirement for the ui to enabled Edit PostProcessor from the command button.
    /// </summary>
    internal bool IsEditPostProcessorEnabled => _activePostControl == null;

    /// <summary>
    /// Removes all child items
    /// </summary>
    internal void ClearChildren()
    {
        items.Clear();

        RhinoTrimPanel.Instance?.RefreshItem(this);
        OnPropertyChanged(StringTable.Get(41835));
        OnPropertyChanged(StringTable.Get(41742));
        OnPropertyChanged(StringTable.Get(41750));
    }

    /// <summary>
    /// Creates a new Post control.
    /// </summary>
    internal void CreatePostProcessor()
    {
        _activePostControl = new PostSettingsForm(new PostSettings(), null);
        OnPropertyChanged(StringTable.Get(41785));
        OnPropertyChanged(StringTable.Get(41923));
    }

    /// <summary>
    /// Opens the OpenFileDialog so the user loads an existing post processor from json.
    /// </summary>
    internal void OpenPostProcessor()
    {
        var openFileDialog = new OpenFileDialog
        {
            Title = StringTable.Get(41958),
            CheckFileExists = true,
            Filters =
            {
                new FileFilter("JSON", "*.json", "*.JSON"),
            }
        };

        // A location that is not an absolute URI leaves the dialog on its default directory
        // instead of failing.
        if (Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultPostProcessorLocation, UriKind.Absolute, out var uri))
        {
            openFileDialog.Directory = uri;
        }

        if (openFileDialog.ShowDialog(RhinoTrimPanel.Instance) != DialogResult.Ok)
        {
            return;
        }

        var fileName = openFileDialog.FileName;
        // A null result is treated as a failed read, and the current post control is left
        // unchanged.
        var postSettings = DocumentResourceFiles.ReadFile<PostSettings>(fileName, true);

        if (postSettings == null)
        {
            return;
        }

        _activePostControl = new PostSettingsForm(postSettings, fileName);
        OnPropertyChanged(StringTable.Get(41894));
        OnPropertyChanged(StringTable.Get(41032));
    }

    /// <summary>
    /// Requirement for the ui to enabled Edit Programs from the command button.
    /// </summary>
    internal bool IsEditProgramEnabled => _selectedProgram == null;

    /// <summary>
    /// Requirement for the ui to enabled Delete Programs from the command button.
    /// </summary>
    internal bool IsDeleteProgramsEnabled => _selectedProgram == null || (_selectedPrograms?.Any(IsSelected) != true);

    /// <summary>
    /// Requirement for the ui to enabled Duplicate Programs from the command button.
    /// </summary>
    internal bool IsDuplicateProgramsEnabled => _selectedProgram == null || (_selectedPrograms?.Any(IsSelected) != true);

    /// <summary>
    /// Opens Program Edit Ui for the first <see cref="_selectedPrograms"/> found.
    /// </summary>
    internal void EditProgram()
    {
        var cell = _selectedPrograms?.FirstOrDefault();

        // With several programs selected, only the first one is opened.
        if (cell is null) { return; }

        _selectedProgram = new ProgramWindowPresenter(cell);
        OnPropertyChanged(StringTable.Get(41043));
        OnPropertyChanged(StringTable.Get(41080));
        OnPropertyChanged(StringTable.Get(40960));
        OnPropertyChanged(StringTable.Get(41003));
    }

    /// <summary>
    /// Removes all <see cref="_selectedPrograms"/> from Items.
    /// </summary>
    internal void DeleteSelectedPrograms()
    {
        // Copies the selection so removing nodes cannot disturb the list being iterated.
        var programs = _selectedPrograms?.ToArray();

        if (programs is null) { return; }

        foreach (var program in programs)
        {
            items.Remove(program);
        }

        OnPropertyChanged(StringTable.Get(41166));
        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    /// <summary>
    /// Creates a duplicate of all <see cref="_selectedPrograms"/>.
    /// </summary>
    internal void DuplicateSelectedPrograms()
    {
        var programs = _selectedPrograms?.ToArray();

        if (programs is null) { return; }

        foreach (var program in programs)
        {
            // Clones the model so the copy can be edited independently, and appends it at the end
            // of the list.
            items.Add(new ProgramNode(program.ProgramModel.Clone()));
        }

        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    /// <summary>
    /// Moves the programs with the given ids to the given index.
    /// </summary>
    /// <param name="sectionIndex">the index you are moving to</param>
    /// <param name="programIds">the ids of the programs to move</param>
    internal void MovePrograms(int sectionIndex, Guid[] programIds)
    {
        // j counts matches found; the loop stops early once every id has been found. Ids that are
        // never found leave default slots at the end of both arrays.
        var toSwap = new ProgramNode[programIds.Length];
        var originalIndexes = new int[programIds.Length];

        for (int i = 0, j = 0; i < items.Count && j < programIds.Length; i++)
        {
            if (!(items[i] is ProgramNode program))
            {
                continue;
            }

            if (!programIds.Contains(program.Id))
            {
                continue;
            }

            originalIndexes[j] = i;
            toSwap[j++] = program;
        }

        // Sorts the indexes ascending and reorders toSwap with them, so the moved programs keep
        // their relative order.
        Array.Sort(originalIndexes, toSwap);

        // Removes from the highest index down so the earlier indexes stay valid. Each removed item
        // that sat before the target shifts the target down by one. Example: moving items at 1 and
        // 3 to index 4 removes 3, then 1, leaving the target at 2.
        for (var i = originalIndexes.Length - 1; i > -1; --i)
        {
            items.RemoveAt(originalIndexes[i]);

            if (originalIndexes[i] < sectionIndex)
            {
                sectionIndex--;
            }
        }

        // Inserts in reverse at a fixed index so the block ends up in the original ascending
        // order.
        for (var i = toSwap.Length - 1; i > -1; --i)
        {
            items.Insert(sectionIndex, toSwap[i]);
        }

        RhinoTrimPanel.Instance?.RefreshItem(this);
    }

    /// <summary>
    /// Checks to see if the selected Cell is the one passed in
    /// </summary>
    private bool IsSelected(ProgramNode c)
    {
        // False when no program is open for editing.
        return _selectedProgram?.Cell == c;
    }
}
