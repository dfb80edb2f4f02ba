/*
 * Builds Eto.Forms controls with shared default sizes, cursors and callbacks, so each dialog gets
 * the same look from one place. A static constructor fills the private size fields, and the
 * factory methods read them when no explicit width or height is passed. IconButton and the
 * menu-item helpers both get their images through LoadIcon, which turns a name into an embedded
 * resource name and falls back to a blank bitmap when that resource is absent. Callback overloads
 * attach a parameterless Action to the control's event, dropping the sender and event args.
 * PlaceWindow is a Window extension that sets a window's location with an on-screen check.
 */
using System;

internal static class WidgetFactory
{
    /// <summary>
    /// Runs once before any member of the class is used, so every factory method sees these sizes,
    /// in pixels. Buttons, for example, default to 75 x 24 and wide buttons to 125 x 24.
    /// </summary>
    static WidgetFactory()
    {
        LabelHeight = 24;
        TextBoxHeight = 24;
        TextBoxWidth = 50;
        WideTextBoxWidth = 100;
        DecimalInputHeight = 24;
        DecimalInputWidth = 50;
        IntegerInputHeight = 24;
        IntegerInputWidth = 25;
        ButtonHeight = 24;
        ButtonWidth = 75;
        WideButtonWidth = 125;
        ComboBoxHeight = 24;
        ComboBoxWidth = 125;
    }
    /// <summary>
    /// An ImageView that acts as a clickable icon. It keeps two images and swaps between them, and
    /// its cursor, whenever Enabled changes.
    /// </summary>
    internal class IconButton : Eto.Forms.ImageView
    {
        /// <summary>
        /// Passes the same name for both states, so a disabled button shows the same image and
        /// differs only in cursor and in ignoring clicks.
        /// </summary>
        public IconButton(string iconName, string toolTip, Action clickAction, int size) : this(iconName, iconName, toolTip, clickAction, size)
        {
        }
        /// <summary>
        /// The control starts out showing the enabled image with a pointer cursor, at a square size
        /// of size by size.
        /// </summary>
        internal IconButton(string enabledIconName, string disabledIconName, string toolTip, Action clickAction, int size)
        {
            EnabledImage = WidgetFactory.LoadIcon(enabledIconName);
            DisabledImage = WidgetFactory.LoadIcon(disabledIconName);
            ToolTip = toolTip;
            Image = EnabledImage;
            Cursor = Eto.Forms.Cursors.Pointer;
            Size = new Eto.Drawing.Size(size, size);
            BackgroundColor = Eto.Drawing.Colors.Transparent;
            // Keeps the image and cursor in step with Enabled: the enabled image with a pointer
            // cursor, or the disabled image with the default cursor.
            EnabledChanged += (sender, e) =>
            {
                var enabled = Enabled;
                if (enabled) { Image = EnabledImage; Cursor = Eto.Forms.Cursors.Pointer; }
                else
                {
                    Image = DisabledImage;
                    Cursor = Eto.Forms.Cursors.Default;
                }
            };
            // A click fires on mouse release and is dropped while the control is disabled, so
            // clickAction never runs for a greyed-out icon.
            MouseUp += (sender, e) => { if (Enabled) clickAction(); };
            // Hover feedback: light blue while the mouse is over the control, back to transparent
            // when it leaves. These two handlers don't check Enabled.
            MouseEnter += (sender, e) => BackgroundColor = Eto.Drawing.Colors.LightBlue;
            MouseLeave += (sender, e) => BackgroundColor = Eto.Drawing.Colors.Transparent;
        }
        /// <summary>
        /// Both images are loaded once in the constructor and reused on each Enabled change.
        /// </summary>
        protected Eto.Drawing.Image EnabledImage;
        protected Eto.Drawing.Image DisabledImage;
        /// <summary>
        /// Each numbered factory pairs fixed resource names from StringTable with the caller's
        /// tooltip, action and size.
        /// </summary>
        internal static IconButton CreateIconButtonOne(string toolTip, Action clickAction, int size) => new IconButton(StringTable.gyy(55638), StringTable.gyy(55634), toolTip, clickAction, size);
        internal static IconButton CreateIconButtonTwo(string toolTip, Action clickAction, int size) => new IconButton(StringTable.gyy(55655), StringTable.gyy(55678), toolTip, clickAction, size);
        internal static IconButton CreateIconButtonThree(string toolTip, Action clickAction, int size) => new
        IconButton(StringTable.gyy(55566), StringTable.gyy(55552), toolTip, clickAction, size);
        internal static IconButton CreateIconButtonFour(string toolTip, Action clickAction, int size) => new
        IconButton(StringTable.gyy(55571), StringTable.gyy(55592), toolTip, clickAction, size);
        /// <summary>
        /// Five and Six use the single-name constructor, so these buttons show the same image
        /// whether enabled or not.
        /// </summary>
        internal static IconButton CreateIconButtonFive(string toolTip, Action clickAction, int size) => new
        IconButton(StringTable.gyy(55614), toolTip, clickAction, size);
        internal static IconButton CreateIconButtonSix(string toolTip, Action clickAction, int size) => new
        IconButton(StringTable.gyy(55605), toolTip, clickAction, size);
        internal static IconButton CreateIconButtonSeven(string toolTip, Action clickAction, int size) => new
        IconButton(StringTable.gyy(55756), StringTable.gyy(55755), toolTip, clickAction, size);
    }
    /// <summary>
    /// Moves the window's top-left corner to location when that point lies inside the screen
    /// display bounds. Otherwise it falls back to the primary screen.
    /// </summary>
    internal static void PlaceWindow(this Eto.Forms.Window window, Eto.Drawing.Point location)
    {
        var bounds = Eto.Forms.Screen.DisplayBounds;
        // Only the corner point is tested, so a window placed near a screen edge can still extend
        // past it.
        if (bounds.Contains(location))
        { window.Location = location; return; }
        // The fallback puts the window's top-left corner, not its middle, at the primary screen's
        // center. On a 1920 x 1080 primary screen at the origin, the corner lands near (960, 540).
        window.Location = new Eto.Drawing.Point(Eto.Forms.Screen.PrimaryScreen.Bounds.Center);
    }
    /// <summary>
    /// Same result as CreateSpacedLayout(5, 2): padding 5 and spacing 2 x 2, used both for the
    /// layout and as defaults for the rows it adds.
    /// </summary>
    internal static Eto.Forms.DynamicLayout CreateDefaultLayout() => new
    Eto.Forms.DynamicLayout() { Padding = 5, Spacing = new Eto.Drawing.Size(2, 2), DefaultPadding = 5, DefaultSpacing = new Eto.Drawing.Size(2, 2) };
    /// <summary>
    /// One value serves both axes, so spacing 4 gives Size(4, 4).
    /// </summary>
    internal static Eto.Forms.DynamicLayout CreateSpacedLayout(int padding, int spacing) => new
    Eto.Forms.DynamicLayout() { Padding = padding, Spacing = new Eto.Drawing.Size(spacing, spacing), DefaultPadding = padding, DefaultSpacing = new Eto.Drawing.Size(spacing, spacing) };
    /// <summary>
    /// The fixed height with vertical centering lines label text up with 24-pixel inputs and
    /// buttons in the same row.
    /// </summary>
    internal static Eto.Forms.Label CreateLabel(string text, bool enabled) => new Eto.Forms.Label()
    { Text = text, Enabled = enabled, Height = LabelHeight, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
    internal static Eto.Forms.Label CreateLabel(string text) => new Eto.Forms.Label()
    { Text = text, Height = LabelHeight, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
    internal static Eto.Forms.CheckBox CreateCheckBox() => new
    Eto.Forms.CheckBox();
    /// <summary>
    /// The Action runs on every CheckedChanged, whether the user clicked or code set Checked later.
    /// </summary>
    internal static Eto.Forms.CheckBox CreateCheckBox(Action onChanged)
    {
        var checkBox = new Eto.Forms.CheckBox();
        checkBox.CheckedChanged += (sender, e) => onChanged();
        return checkBox;
    }
    internal static Eto.Forms.CheckBox CreateCheckBox(bool isChecked) => new
    Eto.Forms.CheckBox() { Checked = isChecked };
    internal static Eto.Forms.CheckBox CreateCheckBox(bool isChecked, Action onChanged)
    {
        // Checked is set in the initializer before the handler is attached, so the starting value
        // doesn't fire onChanged.
        var checkBox = new Eto.Forms.CheckBox() { Checked = isChecked };
        checkBox.CheckedChanged += (sender, e) => onChanged();
        return checkBox;
    }
    internal static Eto.Forms.CheckBox CreateCheckBox(string text) => new
    Eto.Forms.CheckBox() { Text = text };
    internal static Eto.Forms.CheckBox CreateCheckBox(string text, Action onChanged)
    {
        var checkBox = new Eto.Forms.CheckBox() { Text = text };
        checkBox.CheckedChanged += (sender, e) => onChanged();
        return checkBox;
    }
    internal static Eto.Forms.CheckBox CreateCheckBox(bool isChecked, string text) => new
    Eto.Forms.CheckBox() { Checked = isChecked, Text = text };
    internal static Eto.Forms.CheckBox CreateCheckBox(bool isChecked, string text, Action onChanged)
    {
        var checkBox = new Eto.Forms.CheckBox() { Checked = isChecked, Text = text };
        checkBox.CheckedChanged += (sender, e) => onChanged();
        return checkBox;
    }
    /// <summary>
    /// The default size is 50 x 24. allowDecimal and allowSign are passed straight to the mask, so
    /// false, false accepts only unsigned whole digits.
    /// </summary>
    internal static Eto.Forms.NumericMaskedTextBox<double> CreateDecimalInput(bool allowDecimal, bool allowSign) => new
    Eto.Forms.NumericMaskedTextBox<double>()
    { Size = new Eto.Drawing.Size(DecimalInputWidth, DecimalInputHeight), AllowDecimal = allowDecimal, AllowSign = allowSign };
    internal static Eto.Forms.NumericMaskedTextBox<double> CreateDecimalInput(double value, bool allowDecimal, bool allowSign) => new
    Eto.Forms.NumericMaskedTextBox<double>()
    { Value = value, Size = new Eto.Drawing.Size(DecimalInputWidth, DecimalInputHeight), AllowDecimal = allowDecimal, AllowSign = allowSign };
    internal static Eto.Forms.NumericMaskedTextBox<double> CreateDecimalInput(int width, int height, bool allowDecimal, bool allowSign) => new Eto.Forms.NumericMaskedTextBox<double>()
    { Size = new Eto.Drawing.Size(width, height), AllowDecimal = allowDecimal, AllowSign = allowSign };
    /// <summary>
    /// With no border, a transparent background, ReadOnly and an arrow cursor, the box shows a
    /// number as if it were plain text. Its Value is left at the default.
    /// </summary>
    internal static Eto.Forms.NumericMaskedTextBox<double> CreateReadOnlyDecimalDisplay(int width, int height) => new Eto.Forms.NumericMaskedTextBox<double>()
    {
        ShowBorder = false,
        BackgroundColor = Eto.Drawing.Colors.Transparent,
        Size = new Eto.Drawing.Size(width, height),
        ReadOnly = true,
        Cursor = Eto.Forms.Cursors.Arrow
    };
    /// <summary>
    /// Integer inputs default to 25 x 24, half the width of decimal inputs.
    /// </summary>
    internal static Eto.Forms.NumericMaskedTextBox<int> CreateIntegerInput(bool allowDecimal, bool allowSign) => new
    Eto.Forms.NumericMaskedTextBox<int>()
    { Size = new Eto.Drawing.Size(IntegerInputWidth, IntegerInputHeight), AllowDecimal = allowDecimal, AllowSign = allowSign };
    internal static Eto.Forms.NumericMaskedTextBox<int> CreateIntegerInput(int value, bool allowDecimal, bool allowSign) => new
    Eto.Forms.NumericMaskedTextBox<int>()
    { Value = value, Size = new Eto.Drawing.Size(IntegerInputWidth, IntegerInputHeight), AllowDecimal = allowDecimal, AllowSign = allowSign };
    /// <summary>
    /// The explicit width and height override the 75 x 24 default that the other CreateButton
    /// overloads use.
    /// </summary>
    internal static Eto.Forms.Button CreateButton(string text, int width, int height) => new
    Eto.Forms.Button() { Text = text, Size = new Eto.Drawing.Size(width, height), Cursor = Eto.Forms.Cursors.Pointer };
    internal static Eto.Forms.Button CreateButton(string text) => new
    Eto.Forms.Button() { Text = text, Height = ButtonHeight, Width = ButtonWidth, Cursor = Eto.Forms.Cursors.Pointer };
    internal static Eto.Forms.Button CreateButton(string text, Action onClick)
    {
        var button = new Eto.Forms.Button()
        { Text = text, Height = ButtonHeight, Width = ButtonWidth, Cursor = Eto.Forms.Cursors.Pointer };
        button.Click += (sender, e) => onClick();
        return button;
    }
    internal static Eto.Forms.Button CreateWideButton(string text) => new
    Eto.Forms.Button() { Text = text, Height = ButtonHeight, Width = WideButtonWidth, Cursor = Eto.Forms.Cursors.Pointer };
    internal static Eto.Forms.Button CreateWideButton(string text, Action onClick)
    {
        var button = new Eto.Forms.Button() { Text = text, Height = ButtonHeight, Width = WideButtonWidth, Cursor = Eto.Forms.Cursors.Pointer };
        button.Click += (sender, e) => onClick();
        return button;
    }
    /// <summary>
    /// ReadOnly limits the combo box to picking from its items instead of typing free text. The
    /// size defaults to 125 x 24.
    /// </summary>
    internal static Eto.Forms.ComboBox CreateComboBox(bool readOnly) => new
    Eto.Forms.ComboBox() { ReadOnly = readOnly, Height = ComboBoxHeight, Width = ComboBoxWidth };
    internal static Eto.Forms.ComboBox CreateComboBox(bool readOnly, int width, int height) => new
    Eto.Forms.ComboBox()
    { ReadOnly = readOnly, Height = height, Width = width };
    internal static Eto.Forms.TextBox CreateTextBox() => new
    Eto.Forms.TextBox() { Height = TextBoxHeight, Width = TextBoxWidth };
    internal static Eto.Forms.TextBox CreateTextBox(int width, int height) => new
    Eto.Forms.TextBox() { Size = new Eto.Drawing.Size(width, height) };
    /// <summary>
    /// Looks like CreateReadOnlyDecimalDisplay but holds text, and it leaves the cursor unchanged.
    /// </summary>
    internal static Eto.Forms.TextBox CreateReadOnlyTextBox(int width, int height) => new Eto.Forms.TextBox()
    {
        Size = new Eto.Drawing.Size(width, height),
        ReadOnly = true,
        ShowBorder = false,
        BackgroundColor = Eto.Drawing.Colors.Transparent
    };
    internal static Eto.Forms.TextBox CreateTextBox(string text) => new Eto.Forms.TextBox()
    { Text = text, Height = TextBoxHeight, Width = TextBoxWidth };
    internal static Eto.Forms.TextBox CreateWideTextBox() => new
    Eto.Forms.TextBox() { Height = TextBoxHeight, Width = WideTextBoxWidth };
    internal static Eto.Forms.TextBox CreateWideTextBox(string text) => new Eto.Forms.TextBox()
    { Text = text, Height = TextBoxHeight, Width = WideTextBoxWidth };
    /// <summary>
    /// Spacing between radio items is fixed at 5 x 5 no matter which orientation is used.
    /// </summary>
    internal static Eto.Forms.RadioButtonList CreateRadioList(Eto.Forms.Orientation orientation) => new
    Eto.Forms.RadioButtonList() { Orientation = orientation, Spacing = new Eto.Drawing.Size(5, 5) };
    /// <summary>
    /// onSelect runs on each SelectedIndexChanged, including changes made from code.
    /// </summary>
    internal static Eto.Forms.RadioButtonList CreateRadioList(Eto.Forms.Orientation orientation, Action onSelect)
    {
        var radioList = new Eto.Forms.RadioButtonList() { Orientation = orientation, Spacing = new Eto.Drawing.Size(5, 5) };
        radioList.SelectedIndexChanged += (sender, e) => onSelect();
        return radioList;
    }
    internal static Eto.Forms.ListItem CreateListItem(string text, string key) => new
    Eto.Forms.ListItem() { Text = text, Key = key };
    /// <summary>
    /// The width of 50 is written here and not taken from the size fields. The text is read-only,
    /// and no minimum or maximum is set.
    /// </summary>
    internal static Eto.Forms.NumericMaskedTextStepper<int> CreateIntegerStepper() => new
    Eto.Forms.NumericMaskedTextStepper<int>()
    { AllowDecimal = false, AllowSign = false, Width = 50, ReadOnly = true };
    /// <summary>
    /// Looks the resource up in the running assembly and checks that it exists before loading it.
    /// This keeps a missing name from being passed to Icon.FromResource.
    /// </summary>
    internal static Eto.Drawing.Image LoadIcon(string iconName)
    {
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        // The resource name is a fixed prefix, then iconName, then a fixed suffix, both taken from
        // StringTable.
        var resourceName = $"{StringTable.gyy(55542)}{iconName}{StringTable.gyy(55427)}";
        // The art is not part of this build, so a missing icon is a blank 16 x 16 placeholder.
        if (assembly.GetManifestResourceInfo(resourceName) == null)
            return new Eto.Drawing.Bitmap(16, 16, Eto.Drawing.PixelFormat.Format32bppRgba);
        return Eto.Drawing.Icon.FromResource(resourceName, assembly);
    }
    /// <summary>
    /// Builds its resource name from its own StringTable prefix and suffix, then resizes the loaded
    /// icon to size with WithSize.
    /// </summary>
    internal static Eto.Drawing.Image LoadIcon(string iconName, Eto.Drawing.Size size)
    {
        var resourceName = $"{StringTable.gyy(55448)}{iconName}{StringTable.gyy(55461)}";
        // A missing icon is a blank placeholder of the asked size, as in the overload above.
        if (System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceInfo(resourceName) == null)
            return new Eto.Drawing.Bitmap(size.Width, size.Height, Eto.Drawing.PixelFormat.Format32bppRgba);
        return Eto.Drawing.Icon.FromResource(resourceName, (System.Reflection.Assembly)null).WithSize(size);
    }
    /// <summary>
    /// Goes through the one-argument LoadIcon, so a missing resource gives a 16 x 16 blank image on
    /// the menu item.
    /// </summary>
    internal static Eto.Forms.ButtonMenuItem CreateIconMenuItem(string iconName, string text) => new Eto.Forms.ButtonMenuItem() { Text = text, Image = WidgetFactory.LoadIcon(iconName) };
    internal static Eto.Forms.ButtonMenuItem CreateMenuItem(string text) => new
    Eto.Forms.ButtonMenuItem() { Text = text };
    /// <summary>
    /// Each numbered helper below differs only in the fixed icon name it passes to LoadIcon.
    /// </summary>
    internal static Eto.Forms.ButtonMenuItem CreateMenuItemWithIconOne(string text) => new Eto.Forms.ButtonMenuItem()
    { Text = text, Image = WidgetFactory.LoadIcon(StringTable.gyy(55458)) };
    internal static Eto.Forms.ButtonMenuItem CreateMenuItemWithIconTwo(string text) => new Eto.Forms.ButtonMenuItem()
    { Text = text, Image = WidgetFactory.LoadIcon(StringTable.gyy(55486)) };
    internal static Eto.Forms.ButtonMenuItem CreateMenuItemWithIconThree(string text) => new Eto.Forms.ButtonMenuItem()
    { Text = text, Image = WidgetFactory.LoadIcon(StringTable.gyy(55477)) };
    internal static Eto.Forms.ButtonMenuItem CreateMenuItemWithIconFour(string text) => new Eto.Forms.ButtonMenuItem()
    { Text = text, Image = WidgetFactory.LoadIcon(StringTable.gyy(55473)) };
    internal static Eto.Forms.ButtonMenuItem CreateMenuItemWithIconFive(string text) => new Eto.Forms.ButtonMenuItem()
    { Text = text, Image = WidgetFactory.LoadIcon(StringTable.gyy(55627)) };
    internal static Eto.Forms.ButtonMenuItem CreateMenuItemWithIconSix(string text) => new Eto.Forms.ButtonMenuItem()
    { Text = text, Image = WidgetFactory.LoadIcon(StringTable.gyy(55616)) };
    internal static Eto.Forms.ButtonMenuItem CreateMenuItemWithIconSeven(string text) => new Eto.Forms.ButtonMenuItem()
    { Text = text, Image = WidgetFactory.LoadIcon(StringTable.gyy(55647)) };
    /// <summary>
    /// These size fields are written only by the static constructor, and the factory methods read
    /// them as defaults when the caller gives no size.
    /// </summary>
    private static int LabelHeight;
    private static int TextBoxHeight;
    private static int TextBoxWidth;
    private static int WideTextBoxWidth;
    private static int DecimalInputHeight;
    private static int DecimalInputWidth;
    private static int IntegerInputHeight;
    private static int IntegerInputWidth;
    private static int ButtonHeight;
    private static int ButtonWidth;
    private static int WideButtonWidth;
    private static int ComboBoxHeight;
    private static int ComboBoxWidth;
}
