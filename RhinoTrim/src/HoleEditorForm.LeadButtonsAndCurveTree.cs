/*
 * The lead buttons pass straight through to toolpathPanel, and the two sync buttons differ only in
 * the flag they pass to SyncLeads. The curve tree panel has a static Instance so that other code
 * can refresh its tree grid without holding a reference, and each static helper does nothing while
 * Instance is null.
 */
using Eto.Forms;
using Eto.Drawing;

partial class HoleEditorForm : Form
{
    partial class LeadSettingsPanel
    {
        void ClearLeadsButtonClick() => toolpathPanel.ClearLeads();
        void SwapLeadInOutButtonClick() => toolpathPanel.SwapLeadInOut();

        void OnSyncLeadsButtonClick() => toolpathPanel.SyncLeads(true);
        void OffSyncLeadsButtonClick() => toolpathPanel.SyncLeads(false);
    }

    partial class CurveTreePanel : ScrollableSection
    {
        PointF? dragStartPoint;
        bool isDragging;
        Panel itemButtonBar;
        Panel treeButtonBar;
        TreeGridView treeGrid;
        GridColumn nameColumn;
        CheckBox driveCenterOfToolCheck;
        CheckBox specifyCurveSideCheck;
        RadioButtonList sideList;
        CheckBox specifyClosedCurveSideCheck;
        RadioButtonList closedSideList;
        CheckBox enforceCutDirectionCheck;
        NumericMaskedTextBox<double> tabLengthBox;
        NumericMaskedTextBox<double> tabHeightBox;
        GroupBox sideOptionsGroup;
        GroupBox tabSizeGroup;
        ProfileToolpathPanel curveModel;

        internal static CurveTreePanel Instance { get; set; }
        /// <summary>
        /// Reassigns DataStore to the model's root node, so the grid is rebuilt from whatever that
        /// root now holds.
        /// </summary>
        internal static void RefreshTree()
        {
            if (!(Instance is null))
                Instance.treeGrid.DataStore = Instance.curveModel.CurvesRootNode;
        }
        /// <summary>
        /// Refreshes the rows against the existing store rather than swapping in a new root.
        /// </summary>
        internal static void ReloadTree()
        {
            if (!(Instance is null))
                Instance.treeGrid.ReloadData();
        }
        /// <summary>
        /// Reloads just the given item instead of the whole grid.
        /// </summary>
        internal static void ReloadChild(ITreeGridItem child)
        {
            if (!(Instance is null))
                Instance.treeGrid.ReloadItem(child);
        }
    }
}
