/*
 * Row model for an Eto tree grid that holds depth, expand state, parent link, selection and an id,
 * and raises change notifications through PropertyNotifier. CreateCellContent lets a subclass fill
 * CellContent, then returns a Panel whose Content is one-way bound to the CellContent of its data
 * context, so later assignments swap what the cell shows.
 */
using System;
using Eto.Forms;

internal class GridTreeItem : PropertyNotifier, ITreeGridItem, ITreeItem<ITreeGridItem>
{
    private int level;
    private bool expanded;
    private bool expandable;
    private ITreeGridItem parent;
    protected Control contentControl;
    /// <summary>
    /// Protected so a subclass can change selection without going through the base setter and its
    /// notification.
    /// </summary>
    protected bool selected;
    private Guid id;

    internal int Level
    {
        get { return level; }
        set { level = value; }
    }

    public bool Expanded
    {
        get { return expanded; }
        set { expanded = value; }
    }

    public bool Expandable
    {
        get { return expandable; }
    }

    public ITreeGridItem Parent
    {
        get { return parent; }
        set { parent = value; }
    }

    internal GridTreeItem(int level, bool expandable, ITreeGridItem parent)
    {
        Level = level;
        this.expandable = expandable;
        Parent = parent;
    }

    internal Control CellContent
    {
        get { return contentControl; }
        set
        {
            // Reassigning the same control instance is ignored and raises nothing.
            if (ReferenceEquals(contentControl, value))
            {
                return;
            }
            contentControl = value;
            OnPropertyChanged(StringTable.gyy(34506));
        }
    }

    internal Control CreateCellContent(CellEventArgs args)
    {
        // The subclass hook runs first, so CellContent can already be set when the bound panel is
        // returned.
        InitializeCellContent(args);
        var panel = new Panel();
        panel.BindDataContext(
            p => p.Content,
            (GridTreeItem item) => item.CellContent,
            DualBindingMode.OneWay);
        return panel;
    }

    protected virtual void InitializeCellContent(CellEventArgs args)
    {
    }

    internal virtual bool IsSelected
    {
        get { return selected; }
        set
        {
            if (selected == value)
            {
                return;
            }
            selected = value;
            OnPropertyChanged(StringTable.gyy(34516));
        }
    }

    internal virtual Guid Id
    {
        get { return id; }
        // private protected: only derived classes in this assembly can assign the id.
        private protected set { id = value; }
    }
}
