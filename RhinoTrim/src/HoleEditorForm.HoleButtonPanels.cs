/*
 * Lets the user reorder holes in the hole grid by dragging, keeps the grid's column and button bar
 * widths in step with the grid, and builds the button panels and menu fields that pass actions to
 * a ToolpathHoleForm model. A drag starts on mouse move once the pointer has travelled far enough
 * from where the press began. The selected row indices travel as raw bytes in the drag data. On
 * drop they are unpacked and handed to the model's ReorderHoles. Each panel is cached per model,
 * and its button actions read the static cached model when clicked.
 */
using System;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;
using IconButton = WidgetFactory.IconButton;

partial class HoleEditorForm : Form
{
	internal partial class HoleSettingsView : ScrollableSection
	{
		/// <summary>
		/// Saves the press point so the move handler can measure drag distance; with the alternate
		/// button it also selects the hole under the pointer, passing null when there is no cell or
		/// the item is not a HoleTreeItem.
		/// </summary>
		void OnTreeMouseDown(object sender, MouseEventArgs e)
		{
			dragStart = e.Location;
			isDragging = false;
			if (e.Buttons == MouseButtons.Alternate)
				holeModel.SelectHole(holeGrid.GetCellAt(e.Location)?.Item as ToolpathHoleForm.HoleTreeItem);
		}
		void OnTreeMouseMove(object sender, MouseEventArgs e)
		{
			if (!isDragging)
				switch (e.Buttons)
				{
				case MouseButtons.Primary:
					// A drag starts only if a press point exists, the pointer has moved at least 4
					// units, and it is still over the same item. For example, start (10,10) and
					// now (13,13) is about 4.24 away, so a drag begins if still on that row.
					if (dragStart is PointF start && start.Distance(e.Location) >= 4 && holeGrid.GetCellAt(e.Location)?.Item is object item && item == holeGrid.GetCellAt(dragStart.Value)?.Item)
					{
						var dataObject = new DataObject();
						var indices = holeGrid.SelectedRows.ToArray();
						// Each index is a 4-byte int, so three selected rows give 12 bytes;
						// BlockCopy copies them in the platform's byte order.
						var dataBytes = new byte[indices.Length * 4];
						Buffer.BlockCopy(indices, 0, dataBytes, 0, dataBytes.Length);
						dataObject.SetData(dataBytes, StringTable.gyy(5367));
						holeGrid.DoDragDrop(dataObject, DragEffects.Move);
						// Marks the drag as started so later moves in the same press start no
						// second drag until mouse up clears the flag.
						isDragging = true;
						e.Handled = true;
					}
					break;
				}
		}
		void OnTreeMouseUp(object sender, MouseEventArgs e)
		{
			// Clearing the start point stops a move made without a fresh press from starting a
			// drag.
			dragStart = null;
			isDragging = false;
		}
		void OnTreeDragOver(object sender, DragEventArgs e)
		{
			// Both loops run at most once and work as guards: the move effect is offered only when
			// the grid gives drag info and an item lies under the pointer, and drops are limited
			// to insert positions between rows.
			var tgvdrag = holeGrid.GetDragInfo(e);
			while (tgvdrag != null)
			{
				var item = holeGrid.GetCellAt(e.Location)?.Item;
				while (item != null)
				{
					e.Effects = DragEffects.Move;
					tgvdrag.RestrictToInsert();
					break;
				}
				break;
			}
		}
		void OnTreeDragDrop(object sender, DragEventArgs e)
        {
			var tgvdrag = holeGrid.GetDragInfo(e);
			while (tgvdrag != null)
            {
				if (tgvdrag.Item is object item)
				{
					// If no byte array is stored under this key, the handler leaves without
					// reordering.
					var bytes = e.Data.GetData(StringTable.gyy(5260)) as byte[];
					if (bytes == null)
						break;
					// Unpacks 4 bytes per index; 12 bytes give three indices, read at offsets 0, 4
					// and 8.
					var indices = new int[bytes.Length / 4];
					var n = 0;
					while (n < bytes.Length)
                    {
						indices[n / 4] = BitConverter.ToInt32(bytes, n);
						n += 4;
                    }
					// The model gets the dragged row indices and the grid's insert position.
					holeModel.ReorderHoles(indices, tgvdrag.InsertIndex);
				}
				break;
			}
        }
		/// <summary>
		/// Width kept free for the scrollbar; ClearHolesPanel also sizes its pick button from it
		/// (25 - 4 = 21).
		/// </summary>
		internal static int ScrollbarWidth = 25;
		void OnGridSizeChanged(object sender, EventArgs e)
		{
			// For example, a grid 300 wide gives the column and button bar 275.
			nameColumn.Width = holeGrid.Width - ScrollbarWidth;
			itemButtonBar.Width = holeGrid.Width - ScrollbarWidth;
		}
		void OnPickHolesClicked(object sender, EventArgs e) => holeModel.PickHoles();
		void OnClearAllHolesClicked(object sender, EventArgs e) => holeModel.ClearAllHoles();
		void PickHoleAxis() => holeModel.PickHoleAxis();
	}

	internal class ClearHolesPanel : Panel
	{
		/// <summary>
		/// A single panel is shared, stored with the model it was built for.
		/// </summary>
		static ClearHolesPanel cachedPanel;
		static ToolpathHoleForm cachedModel;
		internal static ClearHolesPanel GetInstance(ToolpathHoleForm model)
		{
			// A new panel is built only for a null cache or a different model; a repeat call with
			// the same model returns the existing panel.
			if (cachedPanel == null || cachedModel != model)
			{
				cachedModel = model;
				cachedPanel = new ClearHolesPanel();
			}
			return cachedPanel;
		}
		ImageView pickHolesButton;
		ImageView clearAllHolesButton;
		ClearHolesPanel()
		{
			pickHolesButton = IconButton.CreateIconButtonOne(StringTable.gyy(5291), () => cachedModel.PickHoles(), HoleEditorForm.HoleSettingsView.ScrollbarWidth - 4);
			clearAllHolesButton = IconButton.CreateIconButtonTwo(StringTable.gyy(5304), () => cachedModel.ClearAllHoles(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			// Enabled follows IsClearHolesEnabled of whatever ToolpathHoleForm is the data
			// context; this panel does not set one itself.
			clearAllHolesButton.BindDataContext(
				(ImageView m) => m.Enabled,
				(ToolpathHoleForm m) => m.IsClearHolesEnabled
				);
			// The trailing null takes up the spare space, so the buttons stay packed at the top.
			Content = new StackLayout()
			{
				Spacing = 3,
				Orientation = Orientation.Vertical,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				Items = { pickHolesButton, clearAllHolesButton, null }
			};
		}
	}

	internal class HoleButtonPanel : Panel
	{
		static HoleEditorForm.HoleButtonPanel cachedPanel;
		static ToolpathHoleForm cachedModel;
		/// <summary>
		/// Same per-model caching as ClearHolesPanel.
		/// </summary>
		internal static HoleEditorForm.HoleButtonPanel GetInstance(ToolpathHoleForm model)
		{
			if (cachedPanel == null || cachedModel != model)
			{
				cachedModel = model;
				cachedPanel = new HoleButtonPanel();
			}
			return cachedPanel;
		}
		ImageView removeHoleButton;
		ImageView setAxisButton;
		ImageView setDepthButton;
		ImageView setDiameterButton;
		ImageView setTopButton;
		ImageView moveHoleButton;
		ImageView copyHoleButton;
		ImageView setOrientationButton;
		HoleButtonPanel()
		{
			// Each button calls one action on the selected hole and binds Enabled to that action's
			// model flag; all are sized from ColumnWidthOffset minus 4.
			removeHoleButton = IconButton.CreateIconButtonTwo(StringTable.gyy(5448), () => cachedModel.RemoveSelectedHole(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			removeHoleButton.BindDataContext(
				(ImageView m) => m.Enabled,
				(ToolpathHoleForm m) => m.IsRemoveHoleEnabled
				);
			setAxisButton = new IconButton(StringTable.gyy(5464), StringTable.gyy(5456), StringTable.gyy(5473), () => cachedModel.SetSelectedHoleAxis(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			setAxisButton.BindDataContext(
				(ImageView m) => m.Enabled,
				(ToolpathHoleForm m) => m.IsSetHoleAxisEnabled
				);
			setDepthButton = new IconButton(StringTable.gyy(5498), StringTable.gyy(5491), StringTable.gyy(5405), () => cachedModel.SetSelectedHoleDepth(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			setDepthButton.BindDataContext(
				(ImageView m) => m.Enabled,
				(ToolpathHoleForm m) => m.IsSetHoleDepthEnabled
				);
			setDiameterButton = new IconButton(StringTable.gyy(5399), StringTable.gyy(5419), StringTable.gyy(5424), () => cachedModel.SetSelectedHoleDiameter(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			setDiameterButton.BindDataContext(
				(ImageView m) => m.Enabled,
				(ToolpathHoleForm m) => m.IsSetHoleDiameterEnabled
				);
			setTopButton = new IconButton(StringTable.gyy(5573), StringTable.gyy(5596), StringTable.gyy(5612), () => cachedModel.SetSelectedHoleTop(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			setTopButton.BindDataContext(
				(ImageView m) => m.Enabled,
				(ToolpathHoleForm m) => m.IsSetHoleTopEnabled
				);
			moveHoleButton = new IconButton(StringTable.gyy(5604), StringTable.gyy(5601), StringTable.gyy(5623), () => cachedModel.MoveSelectedHole(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			moveHoleButton.BindDataContext(
				(ImageView m) => m.Enabled,
				(ToolpathHoleForm m) => m.IsMoveHoleEnabled
				);
			copyHoleButton = IconButton.CreateIconButtonThree(StringTable.gyy(5516), () => cachedModel.PlaceSelectedHoleCopies(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			copyHoleButton.BindDataContext(
				(ImageView m) => m.Enabled,
				(ToolpathHoleForm m) => m.IsCopyHoleEnabled
				);
			setOrientationButton = new IconButton(StringTable.gyy(5513), StringTable.gyy(5528), StringTable.gyy(5536), () => cachedModel.SetSelectedHoleOrientation(), HoleEditorForm.CurveTreePanel.ColumnWidthOffset - 4);
			setOrientationButton.BindDataContext(
				(ImageView m) => m.Enabled,
				(ToolpathHoleForm m) => m.IsSetOrientationEnabled
				);
			// Horizontal row; the trailing null keeps the buttons packed to the left.
			Content = new StackLayout()
			{
				Spacing = 3,
				Orientation = Orientation.Horizontal,
				VerticalContentAlignment = VerticalAlignment.Center,
				Items = { removeHoleButton, setAxisButton, setDepthButton, setDiameterButton, setTopButton, moveHoleButton, copyHoleButton, setOrientationButton, null }
			};
		}
	}

	internal partial class HoleContextMenu : ContextMenu
	{
		/// <summary>
		/// Cached menu and model, like the button panels, plus one item per hole action.
		/// </summary>
		static HoleEditorForm.HoleContextMenu cachedMenu;
		static ToolpathHoleForm cachedModel;
		ButtonMenuItem removeHoleMenuItem;
		ButtonMenuItem setAxisItem;
		ButtonMenuItem setDepthItem;
		ButtonMenuItem setDiameterItem;
		ButtonMenuItem setHoleTopMenuItem;
		ButtonMenuItem moveHoleMenuItem;
		ButtonMenuItem copyHoleMenuItem;
		ButtonMenuItem setOrientationItem;
	}
}
