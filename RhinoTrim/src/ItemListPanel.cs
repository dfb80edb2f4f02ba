/*
 * Shows a single-select list of ScrollableSection items beside a panel that displays the selected
 * item. Picking a grid row sets SelectedIndex, which calls OnHide on the previous item, puts the
 * new item into the panel and calls OnShow. The grid reads straight from items, so adding to it
 * updates the list.
 */
using System;
using System.Collections.ObjectModel;
using Eto.Drawing;
using Eto.Forms;

class ItemListPanel : Panel
{
	GridView gridview;
	Panel panel;
	/// <summary>
	/// -1 means nothing is selected.
	/// </summary>
	int indexSel = -1;
	internal ObservableCollection<ScrollableSection> items;
	internal int RowHeight
	{
		get { return gridview.RowHeight; }
		set
		{
			if (gridview.RowHeight != value)
			{
				gridview.RowHeight = value;
			}
		}
	}

	public Size GridSize
	{
		get { return gridview.Size; }
		set
		{
			if (gridview.Size != value)
			{
				gridview.Size = value;
			}
		}
	}

	internal Size PanelSize
	{
		get { return panel.Size; }
		set
		{
			if (panel.Size != value)
			{
				panel.Size = value;
			}
		}
	}

	internal int SelectedIndex
	{
		get { return indexSel; }
		set
		{
			int old = indexSel;
			int target = value;

			if (old != target)
			{
				int hideIndex = indexSel;
				indexSel = value;

				// notify hide
				doSelectionChange(hideIndex);
			}
		}
	}

	private void doSelectionChange(int hideIndex)
	{
		try
		{
			// Indexes such as -1 or one past the end throw and are caught here, so there is simply
			// nothing to hide.
			var hide = items?[hideIndex];
			if (hide != null)
			{
				hide.OnHide();
			}
		}
		catch (Exception)
		{
		}

		ScrollableSection tabShow = null;
		try
		{
			tabShow = items?[indexSel];
		}
		catch (Exception)
		{
		}

		// If the new index is invalid, the panel keeps its old content.
		if (tabShow != null)
		{
			panel.Content = tabShow;
			tabShow.OnShow();
		}
	}

	internal ItemListPanel()
	{
		GridColumn column;

		indexSel = -1;

		items = new ObservableCollection<ScrollableSection>();

		Size = new Size(-1, -1);
		panel = new Panel
		{
			Size = new Size(-1, -1)
		};
		gridview = new GridView
		{
			AllowEmptySelection = false,
			AllowMultipleSelection = false,
			ShowHeader = false,
			DataStore = items,
			Size = new Size(125, -1),
			RowHeight = 22
		};
		column = new GridColumn
		{
			AutoSize = true,
			Editable = false,
			DataCell = new ImageTextCell(StringTable.gyy(60065), StringTable.gyy(60095)),
		};
		gridview.Columns.Add(column);
		gridview.SizeChanged +=
		(sender, e) =>
		{
			column.Width = gridview.Width - 4;
		};
		gridview.SelectedRowsChanged +=
		(sender, e) =>
		{
			SelectedIndex = gridview.SelectedRow;
		};
		Content = new TableLayout(
			new TableRow(
				TableLayout.AutoSized(gridview),
				TableLayout.AutoSized(panel)));
	}

	internal void AddItem(ScrollableSection a)
	{
		items.Add(a);
		// The first add moves -1 to 0 and shows that item. Later adds only change the selection if
		// another row was selected.
		SelectedIndex = 0;
	}
}
