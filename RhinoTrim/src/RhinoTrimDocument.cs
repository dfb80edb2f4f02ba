/*
 * Acts as the root of the plugin's data tree: the constructor builds five top-level collections,
 * publishes them and the document itself through static properties, and adds them as children.
 * Most other members are write-through wrappers over three settings objects; each one stores a
 * value and raises a change notification only when the value differs. Assigning SelectedItems
 * drives selection: it flips IsSelected on the old and new items, works out a selection kind,
 * notifies, and then asks each collection to sync. ButtonBarContent and ContextMenu turn that kind
 * into a panel or menu. A row-height change resets all of those panels and menus.
 */
using Rhino.Geometry;
using RhinoTrim.Models;
using RhinoTrim.UI;
using RhinoTrim.UI.Panels;
using System;
using System.Linq;

/// <summary>
/// Derives from ChildItemStore, whose inherited items list receives the five collections in the
/// constructor.
/// </summary>
internal class RhinoTrimDocument : ChildItemStore
{
    /// <summary>
    /// The document and its five collections live in static fields. Each new document therefore
    /// overwrites the values that every caller of the static properties sees, including calls made
    /// on an older instance.
    /// </summary>
    private static RhinoTrimDocument _instance;
    /// <summary>
    /// Set only through the private License setter, so in this class it changes only when a
    /// document is constructed.
    /// </summary>
    private static LicenseManager.LicenseInfo _license;
    private static Guid _documentResourceId;
    private static PostProcessorNode _programs; // Top-level collection for programs
    private static ToolpathGrid _toolpaths; // Top-level collection for toolpath
    private static FrameListPanel _rFrames;
    private static ToolGroup _tools;
    private static MachineCategoryCell _machines;
    /// <summary>
    /// The three settings objects belong to each document. Nearly every wrapper property below
    /// dereferences one of them without a null check.
    /// </summary>
    private UISettings _uiSettings;
    private DisplaySettings _displaySettings;
    private ToolpathSettings _toolpathSettings;
    /// <summary>
    /// Read by UpdateButtonBarType when exactly one item is selected, so it has to be current
    /// before SelectedItems is assigned.
    /// </summary>
    private GridTreeItem _selectedItem;
    /// <summary>
    /// Compared and replaced by reference. Its elements get IsSelected set and cleared by the
    /// SelectedItems setter.
    /// </summary>
    private GridTreeItem[] _selectedItems;
    /// <summary>
    /// Stays at its default, SelectionKind.None, until the first SelectedItems assignment. Until
    /// then ButtonBarContent gives the script actions panel and ContextMenu gives null.
    /// </summary>
    private SelectionKind _buttonBarType;

    /// <summary>
    /// Instance is set before anything else, so collection constructors that read Instance already
    /// see this document. The settings objects are created last, though, so any wrapper property
    /// read during those constructors would hit a null settings field.
    /// </summary>
    internal RhinoTrimDocument(LicenseManager.LicenseInfo license) : base(0, null)
    {
        Instance = this;
        License = license;
        // A new random Guid is made on every construction, replacing the previous document's id
        // for all static readers.
        DocumentResourceId = Guid.NewGuid();
        // Called right after the new id is assigned. What it resets is decided inside
        // DocumentResourceFiles.
        DocumentResourceFiles.ResetFolder();

        Programs = new PostProcessorNode();
        Toolpaths = new ToolpathGrid();
        Tools = new ToolGroup();
        RFrames = new FrameListPanel();
        Machines = new MachineCategoryCell();

        // The order of these calls is the order of the children in the inherited items list:
        // programs first, machines last.
        items.Add(Programs);
        items.Add(Toolpaths);
        items.Add(Tools);
        items.Add(RFrames);
        items.Add(Machines);

        // Settings come after the collections. A collection constructor that reads a property such
        // as CutColor would find DisplaySettings still null at this point.
        UISettings = new UISettings();
        DisplaySettings = new DisplaySettings();
        ToolpathSettings = new ToolpathSettings();
    }

    // Static property accessors -------------------
    internal static RhinoTrimDocument Instance { get => _instance; set => _instance = value; }
    /// <summary>
    /// Instance has an internal setter. License, DocumentResourceId, Programs, Toolpaths and Tools
    /// have private setters, so in this class only the constructor assigns those five.
    /// </summary>
    internal static LicenseManager.LicenseInfo License { get => _license; private set => _license = value; }
    internal static Guid DocumentResourceId { get => _documentResourceId; private set => _documentResourceId = value; }
    internal static PostProcessorNode Programs { get => _programs; private set => _programs = value; }
    internal static ToolpathGrid Toolpaths { get => _toolpaths; private set => _toolpaths = value; }
    internal static ToolGroup Tools { get => _tools; private set => _tools = value; }
    /// <summary>
    /// RFrames and Machines have internal setters. SelectedItems and ClearSelection reach the
    /// collections through these properties, so a replacement takes part in selection sync, while
    /// items keeps the object added in the constructor.
    /// </summary>
    internal static FrameListPanel RFrames { get => _rFrames; set => _rFrames = value; }
    internal static MachineCategoryCell Machines { get => _machines; set => _machines = value; }

    // General Type / Settings ---------------
    internal UISettings UISettings
    {
        get => _uiSettings;
        // Replacing the whole UISettings object raises one notification even when the same object
        // is assigned again. The per-field wrappers below notify only on a real change.
        set
        {
            _uiSettings = value;
            OnPropertyChanged(StringTable.GetString(39228));
        }
    }
    /// <summary>
    /// This is the pattern for the wrappers that follow: the getter reads straight from the
    /// settings object, and the setter compares first, so assigning the current value again raises
    /// nothing. Each notification name is fetched from StringTable by number.
    /// </summary>
    internal Guid RhinoTrimPanelDockId
    {
        get => UISettings.ViewportId;
        set
        {
            if (UISettings.ViewportId != value)
            {
                UISettings.ViewportId = value;
                OnPropertyChanged(StringTable.GetString(39364));
            }
        }
    }

    internal Guid SimulatePanelDockId
    {
        get => UISettings.LayoutId;
        set
        {
            if (UISettings.LayoutId != value)
            {
                UISettings.LayoutId = value;
                OnPropertyChanged(StringTable.GetString(39377));
            }
        }
    }

    /// <summary>
    /// Stored in UISettings.SchemaVersion. The row height also feeds both font properties, and a
    /// change is followed by ResetPanels, which resets every panel and menu the button bar and
    /// context menu hand out.
    /// </summary>
    internal int RhinoTrimPanelRowHeight
    {
        get => UISettings.SchemaVersion;
        set
        {
            if (UISettings.SchemaVersion != value)
            {
                UISettings.SchemaVersion = value;
                // The notification is raised before ResetPanels, so handlers run while the
                // previous panels and menus are still in place.
                OnPropertyChanged(StringTable.GetString(39421));
                ResetPanels();
            }
        }
    }

    /// <summary>
    /// Scales the heading size by 5 for every 20 units of row height, around a base of 9 at height
    /// 20. Height 20 gives 9, height 30 gives 9 + 50/20 = 11.5, and height 10 gives 6.5. Dividing
    /// by 20f keeps the fractional part, and a new Font is built on every read.
    /// </summary>
    internal Eto.Drawing.Font RhinoTrimCategoryFont =>
        new Eto.Drawing.Font(Rhino.UI.Fonts.HeadingFont.Name, 9f + 5 * (RhinoTrimPanelRowHeight - 20) / 20f);

    /// <summary>
    /// Uses the same scale with a base of 8. Height 20 gives 8, height 24 gives 8 + 20/20 = 9, and
    /// height 40 gives 13.
    /// </summary>
    internal Eto.Drawing.Font RhinoTrimItemFont =>
        new Eto.Drawing.Font(Rhino.UI.Fonts.NormalFont.Name, 8f + 5 * (RhinoTrimPanelRowHeight - 20) / 20f);

    /// <summary>
    /// The change test uses the != operator of WindowLocation. If that type defines none, this is a
    /// reference comparison, and a new object with equal values still counts as a change.
    /// </summary>
    internal WindowLocation ToolFormWindowLocation
    {
        get => UISettings.MainWindowLocation;
        set
        {
            if (UISettings.MainWindowLocation != value)
            {
                UISettings.MainWindowLocation = value;
                OnPropertyChanged(StringTable.GetString(39301));
            }
        }
    }

    internal WindowLocation NewToolDialogLocation
    {
        get => UISettings.ToolbarLocation;
        set
        {
            if (UISettings.ToolbarLocation != value)
            {
                UISettings.ToolbarLocation = value;
                OnPropertyChanged(StringTable.GetString(39340));
            }
        }
    }

    internal WindowLocation RFrameFormLocation
    {
        get => UISettings.PropertiesLocation;
        set
        {
            if (UISettings.PropertiesLocation != value)
            {
                UISettings.PropertiesLocation = value;
                OnPropertyChanged(StringTable.GetString(39354));
            }
        }
    }

    internal WindowLocation MachineFormLocation
    {
        get => UISettings.LayersLocation;
        set
        {
            if (UISettings.LayersLocation != value)
            {
                UISettings.LayersLocation = value;
                OnPropertyChanged(StringTable.GetString(40517));
            }
        }
    }

    internal WindowLocation NewMachineDialogLocation
    {
        get => UISettings.ConsoleLocation;
        set
        {
            if (UISettings.ConsoleLocation != value)
            {
                UISettings.ConsoleLocation = value;
                OnPropertyChanged(StringTable.GetString(40529));
            }
        }
    }

    internal WindowLocation ToolpathFormLocation
    {
        get => UISettings.ViewerLocation;
        set
        {
            if (UISettings.ViewerLocation != value)
            {
                UISettings.ViewerLocation = value;
                OnPropertyChanged(StringTable.GetString(40570));
            }
        }
    }

    internal WindowLocation NewToolpathDialogLocation
    {
        get => UISettings.ToolsLocation;
        set
        {
            if (UISettings.ToolsLocation != value)
            {
                UISettings.ToolsLocation = value;
                OnPropertyChanged(StringTable.GetString(40455));
            }
        }
    }

    internal WindowLocation TransformFormLocation
    {
        get => UISettings.HistoryLocation;
        set
        {
            if (UISettings.HistoryLocation != value)
            {
                UISettings.HistoryLocation = value;
                OnPropertyChanged(StringTable.GetString(40489));
            }
        }
    }

    internal WindowLocation PostSettingsFormLocation
    {
        get => UISettings.SettingsLocation;
        set
        {
            if (UISettings.SettingsLocation != value)
            {
                UISettings.SettingsLocation = value;
                OnPropertyChanged(StringTable.GetString(40503));
            }
        }
    }

    internal WindowLocation ProgramFormLocation
    {
        get => UISettings.HelpLocation;
        set
        {
            if (UISettings.HelpLocation != value)
            {
                UISettings.HelpLocation = value;
                OnPropertyChanged(StringTable.GetString(40664));
            }
        }
    }

    // Display / preview settings ------------------
    internal DisplaySettings DisplaySettings
    {
        get => _displaySettings;
        // Unlike UISettings, replacing DisplaySettings raises no notification; only the per-field
        // wrappers below notify.
        set
        {
            _displaySettings = value;
        }
    }

    /// <summary>
    /// System.Drawing.Color equality also compares the name and known-color state. Assigning
    /// Color.Red over an equal Color.FromArgb(255, 0, 0) therefore counts as a change and notifies.
    /// </summary>
    internal System.Drawing.Color CutColor
    {
        get => DisplaySettings.RapidMoveColor;
        set
        {
            if (DisplaySettings.RapidMoveColor != value)
            {
                DisplaySettings.RapidMoveColor = value;
                OnPropertyChanged(StringTable.GetString(40676));
            }
        }
    }
    
    internal System.Drawing.Color PlungeColor
    {
        get => DisplaySettings.CutColor;
        set
        {
            if (DisplaySettings.CutColor != value)
            {
                DisplaySettings.CutColor = value;
                OnPropertyChanged(StringTable.GetString(40701));
            }
        }
    }
    
    internal System.Drawing.Color LeadInColor
    {
        get => DisplaySettings.PlungeColor;
        set
        {
            if (DisplaySettings.PlungeColor != value)
            {
                DisplaySettings.PlungeColor = value;
                OnPropertyChanged(StringTable.GetString(40689));
            }
        }
    }
    
    internal System.Drawing.Color LeadOutColor
    {
        get => DisplaySettings.RetractColor;
        set
        {
            if (DisplaySettings.RetractColor != value)
            {
                DisplaySettings.RetractColor = value;
                OnPropertyChanged(StringTable.GetString(40581));
            }
        }
    }
    
    internal System.Drawing.Color TransferColor
    {
        get => DisplaySettings.ArcColor;
        set
        {
            if (DisplaySettings.ArcColor != value)
            {
                DisplaySettings.ArcColor = value;
                OnPropertyChanged(StringTable.GetString(40602));
            }
        }
    }

    internal System.Drawing.Color LinkColor
    {
        get => DisplaySettings.LeadInColor;
        set
        {
            if (DisplaySettings.LeadInColor != value)
            {
                DisplaySettings.LeadInColor = value;
                OnPropertyChanged(StringTable.GetString(40616));
            }
        }
    }

    internal System.Drawing.Color DrillColor
    {
        get => DisplaySettings.LeadOutColor;
        set
        {
            if (DisplaySettings.LeadOutColor != value)
            {
                DisplaySettings.LeadOutColor = value;
                OnPropertyChanged(StringTable.GetString(40610));
            }
        }
    }

    internal System.Drawing.Color DrillPointColor
    {
        get => DisplaySettings.ToolColor;
        set
        {
            if (DisplaySettings.ToolColor != value)
            {
                DisplaySettings.ToolColor = value;
                OnPropertyChanged(StringTable.GetString(40629));
            }
        }
    }

    internal System.Drawing.Color FirstPointColor
    {
        get => DisplaySettings.StockColor;
        set
        {
            if (DisplaySettings.StockColor != value)
            {
                DisplaySettings.StockColor = value;
                OnPropertyChanged(StringTable.GetString(40773));
            }
        }
    }

    internal System.Drawing.Color LastPointColor
    {
        get => DisplaySettings.FixtureColor;
        set
        {
            if (DisplaySettings.FixtureColor != value)
            {
                DisplaySettings.FixtureColor = value;
                OnPropertyChanged(StringTable.GetString(40789));
            }
        }
    }

    internal System.Drawing.Color RFrameXAxisColor
    {
        get => DisplaySettings.HoldColor;
        set
        {
            if (DisplaySettings.HoldColor != value)
            {
                DisplaySettings.HoldColor = value;
                OnPropertyChanged(StringTable.GetString(40804));
            }
        }
    }

    internal System.Drawing.Color RFrameYAxisColor
    {
        get => DisplaySettings.ProbeColor;
        set
        {
            if (DisplaySettings.ProbeColor != value)
            {
                DisplaySettings.ProbeColor = value;
                OnPropertyChanged(StringTable.GetString(40821));
            }
        }
    }

    internal System.Drawing.Color RFrameZAxisColor
    {
        get => DisplaySettings.OriginColor;
        set
        {
            if (DisplaySettings.OriginColor != value)
            {
                DisplaySettings.OriginColor = value;
                OnPropertyChanged(StringTable.GetString(40710));
            }
        }
    }

    /// <summary>
    /// Double wrappers compare exactly. Changing 1.0 to 1.0000000001 notifies, and assigning NaN
    /// notifies every time because NaN never equals itself.
    /// </summary>
    internal double RFrameAxisArrowLength
    {
        get => DisplaySettings.PrimaryWidth;
        set
        {
            if (DisplaySettings.PrimaryWidth != value)
            {
                DisplaySettings.PrimaryWidth = value;
                OnPropertyChanged(StringTable.GetString(40727));
            }
        }
    }

    internal double RFrameAxisArrowSize
    {
        get => DisplaySettings.PrimaryTolerance;
        set
        {
            if (DisplaySettings.PrimaryTolerance != value)
            {
                DisplaySettings.PrimaryTolerance = value;
                OnPropertyChanged(StringTable.GetString(40765));
            }
        }
    }

    /// <summary>
    /// Integer wrappers accept any value, including zero or negative numbers; no range is checked
    /// here.
    /// </summary>
    internal int RFrameAxisArrowThickness
    {
        get => DisplaySettings.PrimarySegments;
        set
        {
            if (DisplaySettings.PrimarySegments != value)
            {
                DisplaySettings.PrimarySegments = value;
                OnPropertyChanged(StringTable.GetString(40905));
            }
        }
    }

    internal System.Drawing.Color ToolAxisColor
    {
        get => DisplaySettings.PrimaryColor;
        set
        {
            if (DisplaySettings.PrimaryColor != value)
            {
                DisplaySettings.PrimaryColor = value;
                OnPropertyChanged(StringTable.GetString(40914));
            }
        }
    }

    internal double ToolAxisArrowLength
    {
        get => DisplaySettings.SecondaryWidth;
        set
        {
            if (DisplaySettings.SecondaryWidth != value)
            {
                DisplaySettings.SecondaryWidth = value;
                OnPropertyChanged(StringTable.GetString(40928));
            }
        }
    }

    internal double ToolAxisArrowSize
    {
        get => DisplaySettings.SecondaryTolerance;
        set
        {
            if (DisplaySettings.SecondaryTolerance != value)
            {
                DisplaySettings.SecondaryTolerance = value;
                OnPropertyChanged(StringTable.GetString(40844));
            }
        }
    }
    
    internal int ToolAxisArrowThickness
    {
        get => DisplaySettings.SecondarySegments;
        set
        {
            if (DisplaySettings.SecondarySegments != value)
            {
                DisplaySettings.SecondarySegments = value;
                OnPropertyChanged(StringTable.GetString(40862));
            }
        }
    }

    internal System.Drawing.Color CurveSideArrowColor
    {
        get => DisplaySettings.SecondaryColor;
        set
        {
            if (DisplaySettings.SecondaryColor != value)
            {
                DisplaySettings.SecondaryColor = value;
                OnPropertyChanged(StringTable.GetString(40869));
            }
        }
    }

    internal double CurveSideArrowLength
    {
        get => DisplaySettings.TertiaryWidth;
        set
        {
            if (DisplaySettings.TertiaryWidth != value)
            {
                DisplaySettings.TertiaryWidth = value;
                OnPropertyChanged(StringTable.GetString(40881));
            }
        }
    }

    internal double CurveSideArrowSize
    {
        get => DisplaySettings.TertiaryTolerance;
        set
        {
            if (DisplaySettings.TertiaryTolerance != value)
            {
                DisplaySettings.TertiaryTolerance = value;
                OnPropertyChanged(StringTable.GetString(40030));
            }
        }
    }

    internal int CurveSideArrowThickness
    {
        get => DisplaySettings.TertiarySegments;
        set
        {
            if (DisplaySettings.TertiarySegments != value)
            {
                DisplaySettings.TertiarySegments = value;
                OnPropertyChanged(StringTable.GetString(40041));
            }
        }
    }

    internal System.Drawing.Color CurveDirectionArrowColor
    {
        get => DisplaySettings.TertiaryColor;
        set
        {
            if (DisplaySettings.TertiaryColor != value)
            {
                DisplaySettings.TertiaryColor = value;
                OnPropertyChanged(StringTable.GetString(40049));
            }
        }
    }

    internal double CurveDirectionArrowLength
    {
        get => DisplaySettings.QuaternaryWidth;
        set
        {
            if (DisplaySettings.QuaternaryWidth != value)
            {
                DisplaySettings.QuaternaryWidth = value;
                OnPropertyChanged(StringTable.GetString(39962));
            }
        }
    }

    internal double CurveDirectionArrowSize
    {
        get => DisplaySettings.QuaternaryTolerance;
        set
        {
            if (DisplaySettings.QuaternaryTolerance != value)
            {
                DisplaySettings.QuaternaryTolerance = value;
                OnPropertyChanged(StringTable.GetString(39996));
            }
        }
    }

    internal int CurveDirectionArrowThickness
    {
        get => DisplaySettings.QuaternarySegments;
        set
        {
            if (DisplaySettings.QuaternarySegments != value)
            {
                DisplaySettings.QuaternarySegments = value;
                OnPropertyChanged(StringTable.GetString(40132));
            }
        }
    }

    internal System.Drawing.Color OrientationAxisColor
    {
        get => DisplaySettings.QuaternaryColor;
        set
        {
            if (DisplaySettings.QuaternaryColor != value)
            {
                DisplaySettings.QuaternaryColor = value;
                OnPropertyChanged(StringTable.GetString(40169));
            }
        }
    }
    
    internal double OrientationAxisArrowLength
    {
        get => DisplaySettings.QuinaryWidth;
        set
        {
            if (DisplaySettings.QuinaryWidth != value)
            {
                DisplaySettings.QuinaryWidth = value;
                OnPropertyChanged(StringTable.GetString(40182));
            }
        }
    }

    internal double OrientationAxisArrowSize
    {
        get => DisplaySettings.QuinaryTolerance;
        set
        {
            if (DisplaySettings.QuinaryTolerance != value)
            {
                DisplaySettings.QuinaryTolerance = value;
                OnPropertyChanged(StringTable.GetString(40089));
            }
        }
    }
    
    internal int OrientationAxisArrowThickness
    {
        get => DisplaySettings.QuinarySegments;
        set
        {
            if (DisplaySettings.QuinarySegments != value)
            {
                DisplaySettings.QuinarySegments = value;
                OnPropertyChanged(StringTable.GetString(40098));
            }
        }
    }

    internal System.Drawing.Color CurvePreviewColor
    {
        get => DisplaySettings.QuinaryColor;
        set
        {
            if (DisplaySettings.QuinaryColor != value)
            {
                DisplaySettings.QuinaryColor = value;
                OnPropertyChanged(StringTable.GetString(40256));
            }
        }
    }

    internal int CurvePreviewThickness
    {
        get => DisplaySettings.HighlightSegments;
        set
        {
            if (DisplaySettings.HighlightSegments != value)
            {
                DisplaySettings.HighlightSegments = value;
                OnPropertyChanged(StringTable.GetString(40274));
            }
        }
    }

    internal System.Drawing.Color HoleColor
    {
        get => DisplaySettings.HighlightColor;
        set
        {
            if (DisplaySettings.HighlightColor != value)
            {
                DisplaySettings.HighlightColor = value;
                OnPropertyChanged(StringTable.GetString(40312));
            }
        }
    }
    
    internal System.Drawing.Color HolePointColor
    {
        get => DisplaySettings.SelectionColor;
        set
        {
            if (DisplaySettings.SelectionColor != value)
            {
                DisplaySettings.SelectionColor = value;
                OnPropertyChanged(StringTable.GetString(40306));
            }
        }
    }

    internal System.Drawing.Color TransformPreviewColor
    {
        get => DisplaySettings.HoverColor;
        set
        {
            if (DisplaySettings.HoverColor != value)
            {
                DisplaySettings.HoverColor = value;
                OnPropertyChanged(StringTable.GetString(40193));
            }
        }
    }

    internal System.Drawing.Color CutterColor
    {
        get => DisplaySettings.GuideColor;
        set
        {
            if (DisplaySettings.GuideColor != value)
            {
                DisplaySettings.GuideColor = value;
                OnPropertyChanged(StringTable.GetString(40239));
            }
        }
    }

    internal System.Drawing.Color ShankColor
    {
        get => DisplaySettings.GridColor;
        set
        {
            if (DisplaySettings.GridColor != value)
            {
                DisplaySettings.GridColor = value;
                OnPropertyChanged(StringTable.GetString(40227));
            }
        }
    }

    internal System.Drawing.Color HolderColor
    {
        get => DisplaySettings.MinorGridColor;
        set
        {
            if (DisplaySettings.MinorGridColor != value)
            {
                DisplaySettings.MinorGridColor = value;
                OnPropertyChanged(StringTable.GetString(40246));
            }
        }
    }

    internal System.Drawing.Color MachineColor
    {
        get => DisplaySettings.BackgroundColor;
        set
        {
            if (DisplaySettings.BackgroundColor != value)
            {
                DisplaySettings.BackgroundColor = value;
                OnPropertyChanged(StringTable.GetString(40394));
            }
        }
    }

    internal System.Drawing.Color CollisionColor
    {
        get => DisplaySettings.TextColor;
        set
        {
            if (DisplaySettings.TextColor != value)
            {
                DisplaySettings.TextColor = value;
                OnPropertyChanged(StringTable.GetString(40415));
            }
        }
    }

    internal System.Drawing.Color ReconfigureColor
    {
        get => DisplaySettings.LabelColor;
        set
        {
            if (DisplaySettings.LabelColor != value)
            {
                DisplaySettings.LabelColor = value;
                OnPropertyChanged(StringTable.GetString(40430));
            }
        }
    }

    // General Toolpath Settings -----------------
    internal ToolpathSettings ToolpathSettings
    {
        get => _toolpathSettings;
        // Like DisplaySettings, replacing ToolpathSettings raises no notification.
        set
        {
            _toolpathSettings = value;
        }
    }

    /// <summary>
    /// Reads and writes ToolpathSettings.FeedRate, using the same exact double comparison as the
    /// display wrappers.
    /// </summary>
    internal double TransferPlaneHeight
    {
        get => ToolpathSettings.FeedRate;
        set
        {
            if (ToolpathSettings.FeedRate != value)
            {
                ToolpathSettings.FeedRate = value;
                OnPropertyChanged(StringTable.GetString(40447));
            }
        }
    }

    // Selection overhead ------------------
    internal GridTreeItem SelectedItem
    {
        get => _selectedItem;
        // Setting SelectedItem on its own only notifies. It neither flips IsSelected nor
        // recomputes the selection kind, so ButtonBarContent and ContextMenu change only when
        // SelectedItems is assigned.
        set
        {
            var oldItem = _selectedItem;
            var newItem = value;
            if (oldItem != newItem)
            {
                _selectedItem = value;
                OnPropertyChanged(StringTable.GetString(40331));
            }
        }
    }

    /// <summary>
    /// The change test compares array references. A new array holding the same items still runs the
    /// full update. Editing the current array in place and assigning it back does nothing.
    /// </summary>
    internal GridTreeItem[] SelectedItems
    {
        get => _selectedItems;
        set
        {
            var oldItems = _selectedItems;
            var newItems = value;
            if (oldItems != newItems)
            {
                // Old items are cleared before new ones are set, so an item that appears in both
                // arrays ends up selected. A null array is allowed on either side, but a null
                // element throws when IsSelected is set.
                if (_selectedItems != null)
                    foreach (var item in _selectedItems)
                        item.IsSelected = false;
                _selectedItems = value;
                if (_selectedItems != null)
                    foreach (var item in _selectedItems)
                        item.IsSelected = true;
                // The kind is recomputed before the notifications, so handlers that read
                // ButtonBarContent or ContextMenu already see the new kind.
                UpdateButtonBarType();
                OnPropertyChanged(StringTable.GetString(40344));
                OnPropertyChanged(StringTable.GetString(40366));
                OnPropertyChanged(StringTable.GetString(40383));
                // The collections are reached through the static properties. If a later document
                // has been constructed, these calls reach that document's collections rather than
                // this one's children.
                Programs.UpdateSelectedItems();
                Toolpaths.SetSelectedItems();
                Tools.LoadSelection();
                RFrames.UpdateSelection();
                Machines.UpdateSelection();
            }
        }
    }
    
    /// <summary>
    /// Replaces the selection with just this item. Null is ignored. An item that is already part of the selection is also ignored, so a
    /// multi-selection that contains it stays as it is.
    /// </summary>
    internal void SelectOnly(GridTreeItem item)
    {
        if (item == null)
            return;
        // Returning here also leaves SelectedItem untouched. Calling this again for the one item
        // already selected therefore raises no notification.
        if (_selectedItems != null && _selectedItems.Contains(item))
            return;
        // SelectedItem is assigned first: the selection kind, computed when SelectedItems is
        // assigned, reads _selectedItem.
        SelectedItem = item;
        // A fresh one-item array is built on every call, so the reference test in the
        // SelectedItems setter always sees a change.
        SelectedItems = new[] { item };
    }

    /// <summary>
    /// Chooses the selection kind in three steps: nothing selected gives None, a single item is
    /// judged by _selectedItem, and several items are judged by their runtime types.
    /// </summary>
    private void UpdateButtonBarType()
    {
        var selectedItems = SelectedItems;
        var count = selectedItems == null ? 0 : selectedItems.Length;
        if (count == 0)
        {
            // A null array and an empty array are both treated as nothing selected.
            _buttonBarType = SelectionKind.None;
            return;
        }

        // With one item, the kind comes from _selectedItem, not from the array, so SelectedItem
        // must already name that item. The five collections are matched by identity and other
        // items with is, so subclasses also match. For example, Toolpaths itself gives
        // ToolpathListItem, a ToolpathCell gives ToolpathItem, and an unmatched item gives None.
        if (SelectedItems.Length == 1)
        {
            if (_selectedItem == Programs)
                _buttonBarType = SelectionKind.ProgramListItem;
            else if (_selectedItem is ProgramNode)
                _buttonBarType = SelectionKind.ProgramItem;
            else if (_selectedItem == Toolpaths)
                _buttonBarType = SelectionKind.ToolpathListItem;
            else if (_selectedItem is ToolpathCell)
                _buttonBarType = SelectionKind.ToolpathItem;
            else if (_selectedItem is ToolpathFolderCell)
                _buttonBarType = SelectionKind.ToolpathSegment;
            else if (_selectedItem == Tools)
                _buttonBarType = SelectionKind.ToolListItem;
            else if (_selectedItem is ToolItem)
                _buttonBarType = SelectionKind.ToolItem;
            else if (_selectedItem == RFrames)
                _buttonBarType = SelectionKind.RFrameListItem;
            else if (_selectedItem is FrameCell)
                _buttonBarType = SelectionKind.RFrameItem;
            else if (_selectedItem == Machines)
                _buttonBarType = SelectionKind.MachineListItem;
            else if (_selectedItem is MachineCell)
                _buttonBarType = SelectionKind.MachineItem;
            else
                _buttonBarType = SelectionKind.None;
            return;
        }

        // The multi-item pass uses exact GetType, so a subclass counts as a different type. Two
        // ToolItem objects give ToolItems. A ToolpathCell plus a ToolpathFolderCell fail sameType
        // but pass allToolpaths and give MixedToolpathItems. A ToolItem plus a FrameCell give
        // None.
        var firstType = _selectedItems[0].GetType();
        var sameType = true;
        var allToolpaths = true;
        // The pass starts at the first item, so a selection that starts with another kind of item
        // is not taken for toolpaths.
        for (var i = 0; i < _selectedItems.Length; i++)
        {
            var type = _selectedItems[i].GetType();
            if (sameType && type != firstType)
                sameType = false;
            if (allToolpaths && type != typeof(ToolpathFolderCell) && type != typeof(ToolpathCell))
                allToolpaths = false;
        }

        if (sameType)
        {
            // Several ToolpathCell items, or several ToolpathFolderCell items, land on
            // MixedToolpathItems, the same kind as a mix of both.
            if (firstType == typeof(ProgramNode))
                _buttonBarType = SelectionKind.ProgramItems;
            else if (firstType == typeof(ToolpathCell) || firstType == typeof(ToolpathFolderCell))
                _buttonBarType = SelectionKind.MixedToolpathItems;
            else if (firstType == typeof(ToolItem))
                _buttonBarType = SelectionKind.ToolItems;
            else if (firstType == typeof(FrameCell))
                _buttonBarType = SelectionKind.RFrameItems;
            else if (firstType == typeof(MachineCell))
                _buttonBarType = SelectionKind.MachineItems;
            else
                _buttonBarType = SelectionKind.None;
        }
        else if (allToolpaths)
            _buttonBarType = SelectionKind.MixedToolpathItems;
        else
            _buttonBarType = SelectionKind.None;
    }

    /// <summary>
    /// Reads only _buttonBarType, so it reflects the last SelectedItems assignment, not later
    /// changes to SelectedItem alone. The switch names every SelectionKind member.
    /// </summary>
    internal Eto.Forms.Panel ButtonBarContent
    {
        get
        {
            switch (_buttonBarType)
            {
                // An empty selection and a single item that matched no known kind both reach None
                // and get the script actions panel, as does any unlisted value through default.
                case SelectionKind.None:
                    return RhinoTrimPanel.ScriptActionsPanel.GetInstance();
                case SelectionKind.ProgramListItem:
                    return RhinoTrimPanel.PostProcessorToolbar.GetInstance();
                case SelectionKind.ProgramItem:
                    return RhinoTrimPanel.ProgramToolbar.GetInstance();
                case SelectionKind.ProgramItems:
                    return RhinoTrimPanel.ProgramsPanel.GetInstance();
                case SelectionKind.ToolpathListItem:
                    return RhinoTrimPanel.ToolpathsPanel.GetInstance();
                case SelectionKind.ToolpathItem:
                    return RhinoTrimPanel.ToolpathToolbarPanel.GetPanel();
                case SelectionKind.MixedToolpathItems:
                    return RhinoTrimPanel.ToolpathButtonPanel.GetInstance();
                case SelectionKind.ToolpathSegment:
                    return RhinoTrimPanel.ToolpathToolbar.GetInstance();
                case SelectionKind.ToolListItem:
                    return RhinoTrimPanel.ToolbarPanel.GetInstance();
                case SelectionKind.ToolItem:
                    return RhinoTrimPanel.ItemToolbarPanel.GetInstance();
                case SelectionKind.ToolItems:
                    return RhinoTrimPanel.ToolsButtonPanel.GetInstance();
                case SelectionKind.RFrameListItem:
                    return RhinoTrimPanel.RFramesButtonPanel.GetInstance();
                case SelectionKind.RFrameItem:
                    return RhinoTrimPanel.RFrameToolbarPanel.GetInstance();
                case SelectionKind.RFrameItems:
                    return RhinoTrimPanel.RFrameActionPanel.GetInstance();
                case SelectionKind.MachineListItem:
                    return RhinoTrimPanel.MachinePanel.GetInstance();
                case SelectionKind.MachineItem:
                    return RhinoTrimPanel.MachineActionsPanel.GetInstance();
                case SelectionKind.MachineItems:
                    return RhinoTrimPanel.CompactMachineActionsPanel.GetInstance();
                default:
                    return RhinoTrimPanel.ScriptActionsPanel.GetInstance();
                    
            }
        }
    }

    /// <summary>
    /// Maps the same selection kinds to context menus. Callers must accept null, which comes back
    /// for None and for any unlisted value.
    /// </summary>
    internal Eto.Forms.ContextMenu ContextMenu
    {
        get
        {
            switch (_buttonBarType)
            {
                // No context menu is offered for an empty selection or for a single unrecognised
                // item.
                case SelectionKind.None:
                    return null;
                case SelectionKind.ProgramListItem:
                    return RhinoTrimPanel.PanelContextMenu.GetInstance();
                case SelectionKind.ProgramItem:
                    return RhinoTrimPanel.ProgramContextMenu.GetInstance();
                case SelectionKind.ProgramItems:
                    return RhinoTrimPanel.EmptyContextMenu.GetInstance();
                case SelectionKind.ToolpathListItem:
                    return RhinoTrimPanel.ToolpathsMenu.GetInstance();
                case SelectionKind.ToolpathItem:
                    return RhinoTrimPanel.ToolpathContextMenu.GetMenu();
                case SelectionKind.MixedToolpathItems:
                    return RhinoTrimPanel.SecondaryContextMenu.GetInstance();
                case SelectionKind.ToolpathSegment:
                    return RhinoTrimPanel.ProgramContextMenu2.GetInstance();
                case SelectionKind.ToolListItem:
                    return RhinoTrimPanel.EmptyContextMenu2.GetInstance();
                case SelectionKind.ToolItem:
                    return RhinoTrimPanel.ItemContextMenu.GetInstance();
                case SelectionKind.ToolItems:
                    return RhinoTrimPanel.SpareContextMenu.GetInstance();
                case SelectionKind.RFrameListItem:
                    return RhinoTrimPanel.RFramesContextMenu.GetInstance();
                case SelectionKind.RFrameItem:
                    return RhinoTrimPanel.RFrameContextMenu.GetInstance();
                case SelectionKind.RFrameItems:
                    return RhinoTrimPanel.RFrameContextMenu2.GetInstance();
                case SelectionKind.MachineListItem:
                    return RhinoTrimPanel.MachineContextMenu.GetInstance();
                case SelectionKind.MachineItem:
                    return RhinoTrimPanel.MachineMenu.GetInstance();
                case SelectionKind.MachineItems:
                    return RhinoTrimPanel.CompactMachinesMenu.GetInstance();
                default:
                    return null;
                    
            }
        }
    }

    /// <summary>
    /// Refreshes the main panel when one exists, then resets each of the 33 panels and menus that
    /// ButtonBarContent and ContextMenu can return. A new entry in either switch needs a matching
    /// reset here for row-height changes to reach it.
    /// </summary>
    private void ResetPanels()
    {
        // The null-conditional call skips the refresh when no main panel instance exists.
        RhinoTrimPanel.Instance?.RefreshData();

        RhinoTrimPanel.ScriptActionsPanel.ResetInstance();
        RhinoTrimPanel.ProgramToolbar.ResetInstance();
        RhinoTrimPanel.PostProcessorToolbar.ResetInstance();
        RhinoTrimPanel.ProgramsPanel.ResetInstance();
        RhinoTrimPanel.ProgramContextMenu.ResetInstance();
        RhinoTrimPanel.PanelContextMenu.ResetInstance();
        RhinoTrimPanel.EmptyContextMenu.ResetInstance();
        RhinoTrimPanel.ToolpathsPanel.ResetInstance();
        RhinoTrimPanel.ToolpathToolbarPanel.ResetPanel();
        RhinoTrimPanel.ToolpathButtonPanel.Reset();
        RhinoTrimPanel.ToolpathToolbar.Reset();
        RhinoTrimPanel.ToolpathsMenu.ResetInstance();
        RhinoTrimPanel.ToolpathContextMenu.ResetMenu();
        RhinoTrimPanel.SecondaryContextMenu.Reset();
        RhinoTrimPanel.ProgramContextMenu2.Reset();
        RhinoTrimPanel.ItemToolbarPanel.ResetInstance();
        RhinoTrimPanel.ToolbarPanel.ResetInstance();
        RhinoTrimPanel.ToolsButtonPanel.ResetInstance();
        RhinoTrimPanel.ItemContextMenu.ResetInstance();
        RhinoTrimPanel.EmptyContextMenu2.ResetInstance();
        RhinoTrimPanel.SpareContextMenu.ResetInstance();
        RhinoTrimPanel.RFrameToolbarPanel.ResetInstance();
        RhinoTrimPanel.RFramesButtonPanel.ResetInstance();
        RhinoTrimPanel.RFrameActionPanel.ResetInstance();
        RhinoTrimPanel.RFrameContextMenu.ResetInstance();
        RhinoTrimPanel.RFramesContextMenu.ResetInstance();
        RhinoTrimPanel.RFrameContextMenu2.ResetInstance();
        RhinoTrimPanel.MachineActionsPanel.ResetInstance();
        RhinoTrimPanel.MachinePanel.ResetInstance();
        RhinoTrimPanel.CompactMachineActionsPanel.ResetInstance();
        RhinoTrimPanel.MachineMenu.ResetInstance();
        RhinoTrimPanel.MachineContextMenu.ResetInstance();
        RhinoTrimPanel.CompactMachinesMenu.ResetInstance();
    }

    /// <summary>
    /// Clearing SelectedItems first deselects the old items and sets the kind to None. That path
    /// does not read _selectedItem, so SelectedItem can be cleared afterwards. Each collection then
    /// gets its clear or reset call, and the main panel is refreshed if present.
    /// </summary>
    internal void ClearSelection()
    {
        GridTreeItem[] selectedItems = null;
        GridTreeItem selectedItem = null;
        SelectedItems = selectedItems;
        SelectedItem = selectedItem;

        // Like the sync calls in SelectedItems, these go through the static properties, so they
        // act on the most recently constructed document's collections.
        Programs.ClearPrograms();
        Toolpaths.ClearAll();
        Tools.ClearAll();
        RFrames.ClearFrames();
        Machines.ResetMachines();

        RhinoTrimPanel.Instance?.RefreshData();
    }

    /// <summary>
    /// Members take the values 0 to 16 in declaration order. Because None is 0, an unset
    /// _buttonBarType reads as None.
    /// </summary>
    private enum SelectionKind
    {
        None,
        ProgramListItem,
        ProgramItem,
        ProgramItems,
        ToolpathListItem,
        ToolpathItem,
        ToolpathSegment,
        MixedToolpathItems,
        ToolListItem,
        ToolItem,
        ToolItems,
        RFrameListItem,
        RFrameItem,
        RFrameItems,
        MachineListItem,
        MachineItem,
        MachineItems,
    }
}
