/*
 * Lets the user select and reorder curve nodes in a tree grid: a right click selects the node
 * under the pointer, and a primary-button drag moves the selected nodes. Mouse down records the
 * start point, mouse move starts a drag and packs the selected nodes' ids into the drag data, and
 * drop unpacks them and passes them to the curve model with an insert index. The dragStartPoint
 * and isDragging fields are shared across these handlers and are cleared on mouse up. Showing or
 * hiding the panel turns the model's preview conduit on or off and redraws. The options panel part
 * declares only its control fields.
 */
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;

internal partial class HoleEditorForm : Form {
	internal partial class CurveTreePanel : ScrollableSection {
		private void OnTreeMouseDown (object sender, MouseEventArgs e) {
			// Every press resets drag state, so the start point is recorded even when the click is
			// not a drag.
			dragStartPoint = e.Location;
			isDragging = false;
			if (e.Buttons != MouseButtons.Alternate)
				return;
			TreeGridCell cell = treeGrid.GetCellAt(e.Location);
			// The as-cast turns an empty spot or a non-curve row into null, which is passed on
			// as-is.
			curveModel.SelectCurveNode(cell?.Item as ProfileToolpathPanel.CurveTreeItem);
		}

		private void OnTreeMouseMove (object sender, MouseEventArgs e) {
			if (isDragging || e.Buttons != MouseButtons.Primary || !dragStartPoint.HasValue)
				return;
			// The pointer must move at least 4 units before a drag begins: a move of (0,0) to
			// (3,2) is about 3.6 and is ignored.
			if (!(dragStartPoint.Value.Distance(e.Location) >= 4f))
				return;
			object item = treeGrid.GetCellAt(e.Location)?.Item;
			// The drag starts only if the pointer is still over the row where the press began and
			// that row is a CurveNode.
			if (item == null || item != treeGrid.GetCellAt(dragStartPoint.Value)?.Item || !(item is ProfileToolpathPanel.CurveNode))
				return;
			object[] selected = treeGrid.SelectedItems.ToArray();
			// A mixed selection cancels the drag, so only curve ids are ever packed.
			if (!selected.All(x => x is ProfileToolpathPanel.CurveNode))
				return;
			Guid[] ids = selected.Cast<ProfileToolpathPanel.CurveNode>().Select(node => node.Id).ToArray();
			DataObject data = new DataObject();
			data.SetData(DocumentResourceFiles.SerializeGuids(ids), StringTable.gyy(4166));
			treeGrid.DoDragDrop(data, DragEffects.Move);
			// Setting isDragging makes the first check in this method skip further moves until
			// mouse up clears it.
			isDragging = true;
			e.Handled = true;
		}

		private void OnTreeMouseUp (object sender, MouseEventArgs e) {
			dragStartPoint = null;
			isDragging = false;
		}

		private void OnTreeDragOver (object sender, DragEventArgs e) {
			TreeGridViewDragInfo info = treeGrid.GetDragInfo(e);
			object item = treeGrid.GetCellAt(e.Location)?.Item;
			if (item != null && item is ProfileToolpathPanel.CurveNode) {
				e.Effects = DragEffects.Move;
				// Drops are limited to insert positions between rows.
				info.RestrictToInsert();
				return;
			}
			e.Effects = DragEffects.None;
		}

		private void OnTreeDragDrop (object sender, DragEventArgs e) {
			TreeGridViewDragInfo info = treeGrid.GetDragInfo(e);
			if (info == null)
				return;
			object item = info.Item;
			if (item == null || !(item is ProfileToolpathPanel.CurveNode))
				return;
			Guid[] ids = DocumentResourceFiles.DeserializeGuids(e.Data.GetData(StringTable.gyy(4162)));
			// The unpacked ids and the tree's insert index are passed to the model, which does the
			// reordering.
			curveModel.ReorderSelectedCurves(ids, info.InsertIndex);
		}

		internal override void OnHide () {
			// The preview conduit is turned off and the views are redrawn, so its drawing leaves
			// the viewports while the panel is hidden.
			ProfileToolpathPanel.SelectionPreviewConduit conduit = curveModel.CurvePreviewConduit;
			if (conduit != null)
				curveModel.CurvePreviewConduit.Enabled = false;
			RhinoDoc doc = RhinoDoc.ActiveDoc;
			if (doc != null)
				doc.Views.Redraw();
			base.OnHide();
		}

		internal override void OnShow () {
			ProfileToolpathPanel.SelectionPreviewConduit conduit = curveModel.CurvePreviewConduit;
			if (conduit != null)
				curveModel.CurvePreviewConduit.Enabled = true;
			RhinoDoc doc = RhinoDoc.ActiveDoc;
			if (doc != null)
				doc.Views.Redraw();
			base.OnShow();
		}

		#region Helpers
		public static int ColumnWidthOffset = 25;

		private void OnTreeSizeChanged (object sender, EventArgs e) {
			// The name column fills the tree width minus 25, so a tree 300 wide gives a column 275
			// wide.
			nameColumn.Width = treeGrid.Width - 25;
		}
		#endregion
	}

	internal partial class CurveOptionsPanel : ScrollableSection {
		private ComboBox operationComboBox;
		private CheckBox outputCycleCheckBox;
		private CheckBox diameterFilterCheckBox;
		private NumericMaskedTextBox<double> dwellBox;
		private NumericMaskedTextBox<double> clearanceBox;
		private NumericMaskedTextBox<double> startDistanceBox;
		private NumericMaskedTextBox<double> depthBox;
		private CheckBox relativeToHoleDepthCheckBox;
		private Label depthLabel;
		private GroupBox peckGroup;
		private NumericMaskedTextBox<double> peckBox;
		private NumericMaskedTextBox<double> peckReductionFactorBox;
		private NumericMaskedTextBox<double> minimumPeckBox;
		private NumericMaskedTextBox<double> peckRetractDistanceBox;
		private NumericMaskedTextBox<double> peckApproachDistanceBox;
		private NumericMaskedTextBox<int> jBox;
		private GroupBox counterSinkGroup;
		private NumericMaskedTextBox<double> counterSinkDiameterBox;
		private GroupBox tapGroup;
		private CheckBox rigidTappingCheckBox;
		private NumericMaskedTextBox<double> spindleOrientationBox;
		private ToolpathHoleForm optionsModel;
	}
}
