/*
 * Builds the action widgets for the toolpath grid: two context menus and two horizontal icon
 * strips, all using the grid in RhinoTrimDocument.Toolpaths as their DataContext. Click handlers
 * call grid methods to transform, delete, duplicate, edit or create a program. One-way bindings
 * tie each widget's Enabled state to a matching grid flag. Each class holds one lazily built
 * static instance: GetInstance creates it on first use, and Reset always replaces it so that later
 * calls get a widget built against the current Toolpaths.
 */
using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace RhinoTrim.UI.Panels;

public partial class RhinoTrimPanel : Panel, Rhino.UI.IPanel
{
	internal partial class SecondaryContextMenu : ContextMenu
	{
		/// <summary>
		/// DataContext is set before the bindings and captures the grid present at construction.
		/// The Click handlers read RhinoTrimDocument.Toolpaths anew on each click, but Enabled
		/// keeps following the captured grid until Reset builds a new menu.
		/// </summary>
		private SecondaryContextMenu()
		{
			base.DataContext = RhinoTrimDocument.Toolpaths;
			primaryItem = WidgetFactory.CreateIconMenuItem(StringTable.GetString(61926), StringTable.GetString(61944));
			primaryItem.Click += delegate
			{
				RhinoTrimDocument.Toolpaths.TransformToolpaths();
			};
			// One-way binding: the grid's IsTransformToolpathsEnabled drives the item, and
			// toggling the item never writes back to the grid.
			primaryItem.BindDataContext(item => item.Enabled, (ToolpathGrid grid) => grid.IsTransformToolpathsEnabled, DualBindingMode.OneWay, false, false);
			deleteItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.GetString(61838));
			deleteItem.Click += delegate
			{
				RhinoTrimDocument.Toolpaths.DeleteSelected();
			};
			deleteItem.BindDataContext(item => item.Enabled, (ToolpathGrid grid) => grid.IsDeleteToolpathsEnabled, DualBindingMode.OneWay, false, false);
			duplicateItem = WidgetFactory.CreateMenuItemWithIconFour(StringTable.GetString(61829));
			duplicateItem.Click += delegate
			{
				RhinoTrimDocument.Toolpaths.DuplicateSelected();
			};
			duplicateItem.BindDataContext(item => item.Enabled, (ToolpathGrid grid) => grid.IsDuplicateToolpathsEnabled, DualBindingMode.OneWay, false, false);
			// Display order is delete, duplicate, transform, which differs from the order the
			// items are built in.
			base.Items.Add(deleteItem);
			base.Items.Add(duplicateItem);
			base.Items.Add(primaryItem);
		}

		/// <summary>
		/// Returns the same menu on every call until Reset runs; the first call builds it.
		/// </summary>
		internal static SecondaryContextMenu GetInstance()
		{
			if (instance == null)
			{
				instance = new SecondaryContextMenu();
			}
			return instance;
		}

		/// <summary>
		/// Always constructs a new menu, even when none existed yet. Anyone still holding the
		/// previous instance keeps its old bindings.
		/// </summary>
		internal static void Reset()
		{
			instance = new SecondaryContextMenu();
		}
	}

	/// <summary>
	/// Icon-button counterpart of SecondaryContextMenu, with the same three actions and the same
	/// enabling flags.
	/// </summary>
	internal class ToolpathButtonPanel : Panel
	{
		private static ToolpathButtonPanel instance;

		private ImageView transformIcon;

		private ImageView deleteIcon;

		private ImageView duplicateIcon;

		private ToolpathButtonPanel()
		{
			// Buttons are four pixels smaller than a panel row. For example, a row height of 24
			// gives buttonSize 20.
			int buttonSize = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;
			base.DataContext = RhinoTrimDocument.Toolpaths;
			// Transform is the only button in this strip made with the three-string IconButton
			// constructor; the other two come from factory methods.
			transformIcon = new WidgetFactory.IconButton(StringTable.GetString(61855), StringTable.GetString(61841), StringTable.GetString(61884), delegate
			{
				RhinoTrimDocument.Toolpaths.TransformToolpaths();
			}, buttonSize);
			transformIcon.BindDataContext(view => view.Enabled, (ToolpathGrid grid) => grid.IsTransformToolpathsEnabled, DualBindingMode.OneWay, false, false);
			deleteIcon = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.GetString(63044), delegate
			{
				RhinoTrimDocument.Toolpaths.DeleteSelected();
			}, buttonSize);
			deleteIcon.BindDataContext(view => view.Enabled, (ToolpathGrid grid) => grid.IsDeleteToolpathsEnabled, DualBindingMode.OneWay, false, false);
			duplicateIcon = WidgetFactory.IconButton.CreateIconButtonThree(StringTable.GetString(63043), delegate
			{
				RhinoTrimDocument.Toolpaths.DuplicateSelected();
			}, buttonSize);
			duplicateIcon.BindDataContext(view => view.Enabled, (ToolpathGrid grid) => grid.IsDuplicateToolpathsEnabled, DualBindingMode.OneWay, false, false);
			// Left-to-right order is delete, duplicate, transform, matching the order of
			// SecondaryContextMenu.
			base.Content = new StackLayout
			{
				Padding = 5,
				Spacing = 5,
				Orientation = Orientation.Horizontal,
				VerticalContentAlignment = VerticalAlignment.Center,
				Items = { deleteIcon, duplicateIcon, transformIcon, null }
			};
		}

		internal static ToolpathButtonPanel GetInstance()
		{
			if (instance == null)
			{
				instance = new ToolpathButtonPanel();
			}
			return instance;
		}

		internal static void Reset()
		{
			instance = new ToolpathButtonPanel();
		}
	}

	/// <summary>
	/// Context menu for the program view. It adds an edit action and a create-program action to
	/// delete and duplicate.
	/// </summary>
	internal class ProgramContextMenu2 : ContextMenu
	{
		private static ProgramContextMenu2 instance;

		private ButtonMenuItem selectItem;

		private ButtonMenuItem deleteItem;

		private ButtonMenuItem duplicateItem;

		private ButtonMenuItem createProgramItem;

		private ProgramContextMenu2()
		{
			base.DataContext = RhinoTrimDocument.Toolpaths;
			// This item gets no Enabled binding, so it stays enabled whatever the grid's state.
			// Clicking it calls EditToolpath.
			selectItem = WidgetFactory.CreateMenuItemWithIconThree(StringTable.GetString(63061));
			selectItem.Click += delegate
			{
				RhinoTrimDocument.Toolpaths.EditToolpath();
			};
			deleteItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.GetString(63082));
			deleteItem.Click += delegate
			{
				RhinoTrimDocument.Toolpaths.DeleteSelected();
			};
			deleteItem.BindDataContext(item => item.Enabled, (ToolpathGrid grid) => grid.IsDeleteToolpathsEnabled, DualBindingMode.OneWay, false, false);
			duplicateItem = WidgetFactory.CreateMenuItemWithIconFour(StringTable.GetString(63101));
			duplicateItem.Click += delegate
			{
				RhinoTrimDocument.Toolpaths.DuplicateSelected();
			};
			duplicateItem.BindDataContext(item => item.Enabled, (ToolpathGrid grid) => grid.IsDuplicateToolpathsEnabled, DualBindingMode.OneWay, false, false);
			// Enabled follows the grid's IsCreateProgramEnabled flag, and the click calls
			// CreateProgram.
			createProgramItem = WidgetFactory.CreateIconMenuItem(StringTable.GetString(63095), StringTable.GetString(62982));
			createProgramItem.Click += delegate
			{
				RhinoTrimDocument.Toolpaths.CreateProgram();
			};
			createProgramItem.BindDataContext(item => item.Enabled, (ToolpathGrid grid) => grid.IsCreateProgramEnabled, DualBindingMode.OneWay, false, false);
			// Items are listed as edit, delete, duplicate, create program.
			base.Items.Add(selectItem);
			base.Items.Add(deleteItem);
			base.Items.Add(duplicateItem);
			base.Items.Add(createProgramItem);
		}

		internal static ProgramContextMenu2 GetInstance()
		{
			if (instance == null)
			{
				instance = new ProgramContextMenu2();
			}
			return instance;
		}

		internal static void Reset()
		{
			// Replaces the cached menu unconditionally, as the other Reset methods do.
			instance = new ProgramContextMenu2();
		}
	}

	/// <summary>
	/// Icon-strip counterpart of ProgramContextMenu2, with the same four actions and the same
	/// enabling rules.
	/// </summary>
	internal class ToolpathToolbar : Panel
	{
		private static ToolpathToolbar instance;

		private ImageView selectIcon;

		private ImageView deleteIcon;

		private ImageView duplicateIcon;

		private ImageView createProgramIcon;

		private ToolpathToolbar()
		{
			// Same sizing rule as ToolpathButtonPanel: row height minus 4.
			int buttonSize = RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight - 4;
			base.DataContext = RhinoTrimDocument.Toolpaths;
			// Like the menu's edit item, this icon has no Enabled binding and is always clickable.
			selectIcon = WidgetFactory.IconButton.CreateIconButtonOne(StringTable.GetString(62997), delegate
			{
				RhinoTrimDocument.Toolpaths.EditToolpath();
			}, buttonSize);
			deleteIcon = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.GetString(63018), delegate
			{
				RhinoTrimDocument.Toolpaths.DeleteSelected();
			}, buttonSize);
			deleteIcon.BindDataContext(view => view.Enabled, (ToolpathGrid grid) => grid.IsDeleteToolpathsEnabled, DualBindingMode.OneWay, false, false);
			duplicateIcon = WidgetFactory.IconButton.CreateIconButtonThree(StringTable.GetString(63028), delegate
			{
				RhinoTrimDocument.Toolpaths.DuplicateSelected();
			}, buttonSize);
			duplicateIcon.BindDataContext(view => view.Enabled, (ToolpathGrid grid) => grid.IsDuplicateToolpathsEnabled, DualBindingMode.OneWay, false, false);
			// Built with the three-string IconButton constructor, unlike the factory-made icons
			// above it. Its Enabled follows IsCreateProgramEnabled.
			createProgramIcon = new WidgetFactory.IconButton(StringTable.GetString(63175), StringTable.GetString(63190), StringTable.GetString(63230), delegate
			{
				RhinoTrimDocument.Toolpaths.CreateProgram();
			}, buttonSize);
			createProgramIcon.BindDataContext(view => view.Enabled, (ToolpathGrid grid) => grid.IsCreateProgramEnabled, DualBindingMode.OneWay, false, false);
			// Icons run edit, delete, duplicate, create program from left to right.
			base.Content = new StackLayout
			{
				Padding = 5,
				Spacing = 5,
				Orientation = Orientation.Horizontal,
				VerticalContentAlignment = VerticalAlignment.Center,
				Items = { selectIcon, deleteIcon, duplicateIcon, createProgramIcon, null }
			};
		}

		internal static ToolpathToolbar GetInstance()
		{
			if (instance == null)
			{
				instance = new ToolpathToolbar();
			}
			return instance;
		}

		internal static void Reset()
		{
			// Constructs a fresh toolbar against the current RhinoTrimDocument.Toolpaths grid.
			instance = new ToolpathToolbar();
		}
	}

	internal partial class EmptyContextMenu2 : ContextMenu
	{
		/// <summary>
		/// Cached instance, following the same lazy-singleton pattern as the other widgets in this
		/// class.
		/// </summary>
		private static EmptyContextMenu2 instance;

		private ButtonMenuItem itemOne;

		/// <summary>
		/// Holds the menu item that is named for deleting all toolpaths.
		/// </summary>
		private ButtonMenuItem deleteAllMenuItem;

		private ButtonMenuItem itemThree;
	}
}
