namespace RhinoTrim.UI.Panels
{
    public partial class RhinoTrimPanel
    {
        /// <summary>
        /// A drag carries items of one kind only, the kind of the item under the pointer.
        /// </summary>
        private sealed class ItemKindFilter
        {
            internal string FilterText;

            internal bool IsUnmatched(GridTreeItem item) => !IsItemOfKind(item, FilterText);
        }
    }
}
