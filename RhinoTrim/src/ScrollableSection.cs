/*
 * An Eto scrollable container with no border that stretches its content to its width but not to
 * its height. It carries a title and an optional icon, both set once in the constructor, and has
 * empty OnShow and OnHide hooks that subclasses can override.
 */
using Eto.Forms;
using Eto.Drawing;

class ScrollableSection : Scrollable
{
    string title;

    internal string Title
    {
        get { return title; }
        private set { title = value; }
    }

    Image image;

    internal Image Image
    {
        get { return image; }
        private set { image = value; }
    }

    internal ScrollableSection(string titleText, string iconName)
    {
        base.Border = BorderType.None;
        base.ExpandContentWidth = true;
        base.ExpandContentHeight = false;
        // A null or empty title becomes an empty string, and a null or empty icon name leaves
        // Image null without calling LoadIcon.
        Title = string.IsNullOrEmpty(titleText) ? "" : string.Copy(titleText);
        Image = string.IsNullOrEmpty(iconName) ? null : WidgetFactory.LoadIcon(iconName);
    }

    internal virtual void OnShow() { }

    internal virtual void OnHide() { }
}
