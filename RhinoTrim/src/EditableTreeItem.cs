/*
 * Adds an edit flag to a grid tree row that depends on selection: IsTextBoxActive is true only
 * while the row is both selected and editing. The override writes the inherited selected field
 * directly, so only its own notification fires, not the base setter's.
 */
using Eto.Forms;

internal class EditableTreeItem : GridTreeItem
{
    private bool editing;

    internal EditableTreeItem(int level, bool expandable, ITreeGridItem parent)
        : base(level, expandable, parent)
    {
    }

    internal bool Editing
    {
        get { return editing; }
        set
        {
            if (editing == value)
            {
                return;
            }
            editing = value;
            OnPropertyChanged(StringTable.gyy(34543));
            OnPropertyChanged(StringTable.gyy(34535));
        }
    }

    internal override bool IsSelected
    {
        get { return selected; }
        set
        {
            if (selected == value)
            {
                return;
            }
            selected = value;
            // leaving a row ends any edit in progress
            if (!selected)
            {
                // This raises the Editing notifications before the selection notification below,
                // so selection listeners already see editing off.
                Editing = false;
            }
            OnPropertyChanged(StringTable.gyy(34551));
        }
    }

    internal bool IsTextBoxActive
    {
        get { return IsSelected && Editing; }
    }
}
