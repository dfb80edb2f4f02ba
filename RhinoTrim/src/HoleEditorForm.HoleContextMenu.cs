/*
 * Builds the hole editor's right-click menu and its row of icon buttons. Each entry is wired to a
 * hole operation on a ToolpathHoleForm model and is enabled or disabled by a boolean property on
 * that model. Both widgets come from a static GetInstance that keeps one cached widget per model
 * and builds a new one whenever a different model is passed. Click and action delegates are
 * created once and stored in static fields, so every rebuilt widget reuses the same delegate
 * objects. Menu handlers look up the model in the static cache when clicked, so GetInstance must
 * run before any click reaches them.
 */
using System;
using Eto.Forms;

internal partial class HoleEditorForm : Form
{
	internal partial class HoleContextMenu : ContextMenu
	{
		/// <summary>
		/// The constructor takes its model from the static cachedModel rather than from a
		/// parameter, so it relies on GetInstance assigning that field before it runs.
		/// </summary>
		private HoleContextMenu()
		{
			// Setting DataContext here gives every BindDataContext call below the model whose
			// flags drive each item's Enabled state.
			base.DataContext = HoleEditorForm.HoleContextMenu.cachedModel;
			// The remove item uses a different factory call, with one string, while the other
			// seven items each get two strings.
			this.removeHoleMenuItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.gyy(5552));
			// The ?? creates the handler delegate only on the first menu build and stores it.
			// Later builds attach that stored delegate, so all menus share one delegate per
			// action.
			this.removeHoleMenuItem.Click += ContextMenuHandlers.RemoveHoleClickHandler ?? (ContextMenuHandlers.RemoveHoleClickHandler = new EventHandler<EventArgs>(ContextMenuHandlers.Instance.OnRemoveHoleClick));
			// In OneWay mode the item's Enabled follows IsRemoveHoleEnabled as the model changes,
			// and nothing flows back to the model.
			this.removeHoleMenuItem.BindDataContext(item => item.Enabled, (ToolpathHoleForm model) => model.IsRemoveHoleEnabled, DualBindingMode.OneWay, false, false);
			this.setAxisItem = WidgetFactory.CreateIconMenuItem(StringTable.gyy(6720), StringTable.gyy(6744));
			this.setAxisItem.Click += ContextMenuHandlers.SetHoleAxisClickHandler ?? (ContextMenuHandlers.SetHoleAxisClickHandler = new EventHandler<EventArgs>(ContextMenuHandlers.Instance.OnSetHoleAxisClick));
			this.setAxisItem.BindDataContext(item => item.Enabled, (ToolpathHoleForm model) => model.IsSetHoleAxisEnabled, DualBindingMode.OneWay, false, false);
			this.setDepthItem = WidgetFactory.CreateIconMenuItem(StringTable.gyy(6737), StringTable.gyy(6762));
			this.setDepthItem.Click += ContextMenuHandlers.SetHoleDepthClickHandler ?? (ContextMenuHandlers.SetHoleDepthClickHandler = new EventHandler<EventArgs>(ContextMenuHandlers.Instance.OnSetHoleDepthClick));
			this.setDepthItem.BindDataContext(item => item.Enabled, (ToolpathHoleForm model) => model.IsSetHoleDepthEnabled, DualBindingMode.OneWay, false, false);
			this.setDiameterItem = WidgetFactory.CreateIconMenuItem(StringTable.gyy(6780), StringTable.gyy(6768));
			this.setDiameterItem.Click += ContextMenuHandlers.SetHoleDiameterClickHandler ?? (ContextMenuHandlers.SetHoleDiameterClickHandler = new EventHandler<EventArgs>(ContextMenuHandlers.Instance.OnSetHoleDiameterClick));
			this.setDiameterItem.BindDataContext(item => item.Enabled, (ToolpathHoleForm model) => model.IsSetHoleDiameterEnabled, DualBindingMode.OneWay, false, false);
			this.setHoleTopMenuItem = WidgetFactory.CreateIconMenuItem(StringTable.gyy(6661), StringTable.gyy(6684));
			this.setHoleTopMenuItem.Click += ContextMenuHandlers.SetHoleTopClickHandler ?? (ContextMenuHandlers.SetHoleTopClickHandler = new EventHandler<EventArgs>(ContextMenuHandlers.Instance.OnSetHoleTopClick));
			this.setHoleTopMenuItem.BindDataContext(item => item.Enabled, (ToolpathHoleForm model) => model.IsSetHoleTopEnabled, DualBindingMode.OneWay, false, false);
			this.moveHoleMenuItem = WidgetFactory.CreateIconMenuItem(StringTable.gyy(6676), StringTable.gyy(6673));
			this.moveHoleMenuItem.Click += ContextMenuHandlers.MoveHoleClickHandler ?? (ContextMenuHandlers.MoveHoleClickHandler = new EventHandler<EventArgs>(ContextMenuHandlers.Instance.OnMoveHoleClick));
			this.moveHoleMenuItem.BindDataContext(item => item.Enabled, (ToolpathHoleForm model) => model.IsMoveHoleEnabled, DualBindingMode.OneWay, false, false);
			this.copyHoleMenuItem = WidgetFactory.CreateIconMenuItem(StringTable.gyy(6702), StringTable.gyy(6688));
			this.copyHoleMenuItem.Click += ContextMenuHandlers.CopyHoleClickHandler ?? (ContextMenuHandlers.CopyHoleClickHandler = new EventHandler<EventArgs>(ContextMenuHandlers.Instance.OnCopyHoleClick));
			this.copyHoleMenuItem.BindDataContext(item => item.Enabled, (ToolpathHoleForm model) => model.IsCopyHoleEnabled, DualBindingMode.OneWay, false, false);
			this.setOrientationItem = WidgetFactory.CreateIconMenuItem(StringTable.gyy(6717), StringTable.gyy(6860));
			this.setOrientationItem.Click += ContextMenuHandlers.SetOrientationClickHandler ?? (ContextMenuHandlers.SetOrientationClickHandler = new EventHandler<EventArgs>(ContextMenuHandlers.Instance.OnSetOrientationClick));
			this.setOrientationItem.BindDataContext(item => item.Enabled, (ToolpathHoleForm model) => model.IsSetOrientationEnabled, DualBindingMode.OneWay, false, false);
			// The menu shows its items in this array's order, with remove first and orientation
			// last.
			base.Items.AddRange(new ButtonMenuItem[]
			{
				this.removeHoleMenuItem,
				this.setAxisItem,
				this.setDepthItem,
				this.setDiameterItem,
				this.setHoleTopMenuItem,
				this.moveHoleMenuItem,
				this.copyHoleMenuItem,
				this.setOrientationItem
			});
		}

		/// <summary>
		/// Returns the cached menu when it was built for this same model; otherwise it records the
		/// model and builds a new menu. For example, two calls with model A build one menu, and a
		/// later call with model B replaces the cached A menu with a new one.
		/// </summary>
		internal static HoleEditorForm.HoleContextMenu GetInstance(ToolpathHoleForm model)
		{
			while (HoleEditorForm.HoleContextMenu.cachedMenu == null || HoleEditorForm.HoleContextMenu.cachedModel != model)
			{
				// This must come before the constructor call, because the constructor reads
				// cachedModel to set its DataContext.
				HoleEditorForm.HoleContextMenu.cachedModel = model;
				HoleEditorForm.HoleContextMenu.cachedMenu = new HoleEditorForm.HoleContextMenu();
			}
			return HoleEditorForm.HoleContextMenu.cachedMenu;
		}

		/// <summary>
		/// One shared instance holds the click targets. Each method ignores its sender and event
		/// args and forwards to the matching operation on cachedModel.
		/// </summary>
		[Serializable]
		internal sealed class ContextMenuHandlers
		{
			/// <summary>
			/// Instance is the object that every cached click delegate below is bound to.
			/// </summary>
			public static readonly HoleEditorForm.HoleContextMenu.ContextMenuHandlers Instance = new HoleEditorForm.HoleContextMenu.ContextMenuHandlers();

			/// <summary>
			/// These fields stay null until the first menu is built, and the ?? expressions in the
			/// constructor fill them.
			/// </summary>
			public static EventHandler<EventArgs> RemoveHoleClickHandler;

			public static EventHandler<EventArgs> SetHoleAxisClickHandler;

			public static EventHandler<EventArgs> SetHoleDepthClickHandler;

			public static EventHandler<EventArgs> SetHoleDiameterClickHandler;

			public static EventHandler<EventArgs> SetHoleTopClickHandler;

			public static EventHandler<EventArgs> MoveHoleClickHandler;

			public static EventHandler<EventArgs> CopyHoleClickHandler;

			public static EventHandler<EventArgs> SetOrientationClickHandler;

			/// <summary>
			/// Reads cachedModel at click time, not at construction. It therefore acts on the model
			/// from the most recent GetInstance call, which is the model the current menu was built
			/// for.
			/// </summary>
			internal void OnRemoveHoleClick(object sender, EventArgs e)
			{
				HoleEditorForm.HoleContextMenu.cachedModel.RemoveSelectedHole();
			}

			internal void OnSetHoleAxisClick(object sender, EventArgs e)
			{
				HoleEditorForm.HoleContextMenu.cachedModel.SetSelectedHoleAxis();
			}

			internal void OnSetHoleDepthClick(object sender, EventArgs e)
			{
				HoleEditorForm.HoleContextMenu.cachedModel.SetSelectedHoleDepth();
			}

			internal void OnSetHoleDiameterClick(object sender, EventArgs e)
			{
				HoleEditorForm.HoleContextMenu.cachedModel.SetSelectedHolesDiameter();
			}

			internal void OnSetHoleTopClick(object sender, EventArgs e)
			{
				HoleEditorForm.HoleContextMenu.cachedModel.SetSelectedHoleTop();
			}

			internal void OnMoveHoleClick(object sender, EventArgs e)
			{
				HoleEditorForm.HoleContextMenu.cachedModel.MoveSelectedHole();
			}

			internal void OnCopyHoleClick(object sender, EventArgs e)
			{
				// The copy item forwards to PlaceSelectedHoleCopies.
				HoleEditorForm.HoleContextMenu.cachedModel.PlaceSelectedHoleCopies();
			}

			internal void OnSetOrientationClick(object sender, EventArgs e)
			{
				HoleEditorForm.HoleContextMenu.cachedModel.SetSelectedHoleOrientation();
			}
		}
	}

	internal partial class HoleActionPanel : Panel
	{
		/// <summary>
		/// instance and dataContext form a cache pair, following the same pattern as cachedMenu and
		/// cachedModel in HoleContextMenu.
		/// </summary>
		private static HoleEditorForm.HoleActionPanel instance;

		private static ToolpathHoleForm dataContext;

		private ImageView removeHolesButton;

		private ImageView setHolesAxisButton;

		private ImageView setHolesDepthButton;

		private ImageView setHolesDiameterButton;

		private ImageView moveHolesButton;

		private ImageView copyHolesButton;

		private ImageView clearHolesOrientationsButton;

		/// <summary>
		/// Each button receives its action delegate, created once via ?? into a
		/// ButtonActionHandlers static field. Each also receives a last argument of
		/// ColumnWidthOffset minus 4, the same for all seven; for example, an offset of 30 gives
		/// 26.
		/// </summary>
		private HoleActionPanel()
		{
			// Remove and clear-orientations use CreateIconButtonTwo with one string, copy uses
			// CreateIconButtonThree, and the other four use the three-string constructor.
			this.removeHolesButton = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.gyy(6876), ButtonActionHandlers.RemoveHolesAction ?? (ButtonActionHandlers.RemoveHolesAction = new Action(ButtonActionHandlers.Instance.RemoveHoles)), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			// Buttons bind to the plural flags such as IsRemoveHolesEnabled, which are separate
			// from the singular flags the context menu items use.
			this.removeHolesButton.BindDataContext(button => button.Enabled, (ToolpathHoleForm model) => model.IsRemoveHolesEnabled, DualBindingMode.OneWay, false, false);
			this.setHolesAxisButton = new WidgetFactory.IconButton(StringTable.gyy(6892), StringTable.gyy(6884), StringTable.gyy(6901), ButtonActionHandlers.SetHolesAxisAction ?? (ButtonActionHandlers.SetHolesAxisAction = new Action(ButtonActionHandlers.Instance.SetHolesAxis)), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			this.setHolesAxisButton.BindDataContext(button => button.Enabled, (ToolpathHoleForm model) => model.IsSetHolesAxisEnabled, DualBindingMode.OneWay, false, false);
			this.setHolesDepthButton = new WidgetFactory.IconButton(StringTable.gyy(6798), StringTable.gyy(6791), StringTable.gyy(6801), ButtonActionHandlers.SetHolesDepthAction ?? (ButtonActionHandlers.SetHolesDepthAction = new Action(ButtonActionHandlers.Instance.SetHolesDepth)), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			this.setHolesDepthButton.BindDataContext(button => button.Enabled, (ToolpathHoleForm model) => model.IsSetHolesDepthEnabled, DualBindingMode.OneWay, false, false);
			this.setHolesDiameterButton = new WidgetFactory.IconButton(StringTable.gyy(6827), StringTable.gyy(6847), StringTable.gyy(6980), ButtonActionHandlers.SetHolesDiameterAction ?? (ButtonActionHandlers.SetHolesDiameterAction = new Action(ButtonActionHandlers.Instance.SetHolesDiameter)), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			this.setHolesDiameterButton.BindDataContext(button => button.Enabled, (ToolpathHoleForm model) => model.IsSetHolesDiameterEnabled, DualBindingMode.OneWay, false, false);
			this.moveHolesButton = new WidgetFactory.IconButton(StringTable.gyy(7001), StringTable.gyy(6998), StringTable.gyy(7012), ButtonActionHandlers.MoveHolesAction ?? (ButtonActionHandlers.MoveHolesAction = new Action(ButtonActionHandlers.Instance.MoveHoles)), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			this.moveHolesButton.BindDataContext(button => button.Enabled, (ToolpathHoleForm model) => model.IsMoveHolesEnabled, DualBindingMode.OneWay, false, false);
			this.copyHolesButton = WidgetFactory.IconButton.CreateIconButtonThree(StringTable.gyy(7009), ButtonActionHandlers.CopyHolesAction ?? (ButtonActionHandlers.CopyHolesAction = new Action(ButtonActionHandlers.Instance.CopyHoles)), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			this.copyHolesButton.BindDataContext(button => button.Enabled, (ToolpathHoleForm model) => model.IsCopyHolesEnabled, DualBindingMode.OneWay, false, false);
			this.clearHolesOrientationsButton = WidgetFactory.IconButton.CreateIconButtonTwo(StringTable.gyy(7038), ButtonActionHandlers.ClearHolesOrientationsAction ?? (ButtonActionHandlers.ClearHolesOrientationsAction = new Action(ButtonActionHandlers.Instance.ClearHolesOrientations)), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			this.clearHolesOrientationsButton.BindDataContext(button => button.Enabled, (ToolpathHoleForm model) => model.IsClearHolesOrientationsEnabled, DualBindingMode.OneWay, false, false);
			// The buttons sit in one horizontal row with spacing 3, centred vertically, in the
			// order listed.
			base.Content = new StackLayout
			{
				Spacing = 3,
				Orientation = Orientation.Horizontal,
				VerticalContentAlignment = VerticalAlignment.Center,
				Items =
				{
					this.removeHolesButton,
					this.setHolesAxisButton,
					this.setHolesDepthButton,
					this.setHolesDiameterButton,
					this.moveHolesButton,
					this.copyHolesButton,
					this.clearHolesOrientationsButton,
					null
				}
			};
		}

		/// <summary>
		/// Uses the same caching as HoleContextMenu.GetInstance: it reuses the panel while the
		/// model is unchanged and otherwise records the model and builds a new panel.
		/// </summary>
		internal static HoleEditorForm.HoleActionPanel GetInstance(ToolpathHoleForm model)
		{
			while (HoleEditorForm.HoleActionPanel.instance == null || HoleEditorForm.HoleActionPanel.dataContext != model)
			{
				// Assigned before the new panel is built, in the same order as the context menu's
				// cache update.
				HoleEditorForm.HoleActionPanel.dataContext = model;
				HoleEditorForm.HoleActionPanel.instance = new HoleEditorForm.HoleActionPanel();
			}
			return HoleEditorForm.HoleActionPanel.instance;
		}

		[Serializable]
		internal sealed partial class ButtonActionHandlers
		{
			/// <summary>
			/// These hold delegates bound to Instance. Each is created on the first panel build and
			/// reused by every later panel.
			/// </summary>
			public static Action RemoveHolesAction;

			public static Action SetHolesAxisAction;

			public static Action SetHolesDepthAction;

			public static Action SetHolesDiameterAction;

			public static Action MoveHolesAction;

			public static Action CopyHolesAction;

			public static Action ClearHolesOrientationsAction;

			/// <summary>
			/// Instance is the single target object for every cached Action above.
			/// </summary>
			public static readonly HoleEditorForm.HoleActionPanel.ButtonActionHandlers Instance = new HoleEditorForm.HoleActionPanel.ButtonActionHandlers();
		}
	}
}
