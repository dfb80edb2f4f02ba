/*
 * Tree-grid item types for Eto forms: a parent item that stores child GridTreeItems, and a
 * subclass that adds an editing state tied to selection.
 */
using Eto.Forms;
using System.Collections.Generic;

/// <summary>
/// Acts as both a tree node and the data store for its children, serving the indexer and Count from
/// items.
/// </summary>
class ChildItemStore : GridTreeItem, ITreeGridStore<GridTreeItem>, IDataStore<GridTreeItem>
{
    protected List<GridTreeItem> items;
    public GridTreeItem this[int index] { get { return items[index]; } }
    public int Count { get { return items.Count; } }

    internal ChildItemStore(int _index, ITreeGridItem _parent) : 
        base(_index, true, _parent) { items = new List<GridTreeItem>(); }
}

class EditableTreeItem2 : ChildItemStore
{
    private bool fEditing;

    /// <summary>
    /// Replaces the list created by the base constructor with a new empty one.
    /// </summary>
    internal EditableTreeItem2(int _index, ITreeGridItem _parent) : 
        base(_index, _parent) { items = new List<GridTreeItem>(); }

    /// <summary>
    /// On change, raises two notifications whose names come from the string table.
    /// </summary>
    internal bool Editing { get { return fEditing; } set { if (fEditing != value) { fEditing = value; OnPropertyChanged(StringTable.gyy(36796)); OnPropertyChanged(StringTable.gyy(36788)); } } }
    /// <summary>
    /// Deselecting always ends editing, so a text box cannot stay active on an unselected item.
    /// </summary>
    internal override bool IsSelected { get { return selected; } set { 
            if (selected != value) 
            { 
                selected = value; 
                if (!selected) 
                    Editing = false; 
                OnPropertyChanged(StringTable.gyy(35908));
            } } }
    /// <summary>
    /// True only while the item is both selected and editing.
    /// </summary>
    internal bool IsTextBoxActive { get { return IsSelected && Editing; } }
}
