/*
 * Handles choosing a drill or tap operation in an options panel and lets other code refresh the
 * hole tree from outside the view. CurveOptionsPanel copies a combo box's selected key into the
 * operation box. Its nested OperationRules maps operations to and from string-table labels and
 * sorts them with small predicates, and one instance is shared through Default. HoleSettingsView
 * keeps a static current instance, and its static refresh methods act on it only while it is set:
 * one rebinds the grid to the model's root node, the other only redraws.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using RhinoTrim.Models;

partial class HoleEditorForm : Form
{
    #region -- Operation --
    partial class CurveOptionsPanel : ScrollableSection
    {
        #region -- Functions --
        /// <summary>
        /// The sender must be a ComboBox; any other sender makes the cast yield null and the key
        /// read throws.
        /// </summary>
        private void OnOperationChanged(object obj, EventArgs o)
        {
            string key = (obj as ComboBox).SelectedKey;
            // Copies the selected key rather than the display text, so the operation box receives the
            // key string.
            operationComboBox.Text = key;
        }
        #endregion // -- Functions --

        internal sealed class OperationRules
        {
            public static Func<bool, bool> NegateFlag;
            public static Func<DrillTapOperation, string> OperationLabelSelector;
            public static Func<string, DrillTapOperation> LabelOperationSelector;
            public static Func<DrillTapOperation, bool> DrillOrPeckFilter;
            public static Func<DrillTapOperation, bool> NotCounterSinkFilter;
            public static Func<bool, string> FlagLabelSelector;
            public static Func<DrillTapOperation, bool> PeckDrillFilter;
            public static Func<DrillTapOperation, bool> CounterSinkFilter;
            public static Func<double, double> AngleClamp;
            public static Func<DrillTapOperation, bool> TapFilter;

            /// <summary>
            /// Shared instance, so callers can use the rule methods without creating their own.
            /// </summary>
            public static readonly OperationRules Default = new OperationRules();

            internal bool Negate(bool value)
            {
                return !value;
            }

            internal string GetOperationLabel(DrillTapOperation operation)
            {
                // Any value not listed, including an undefined enum value, falls to the Drill
                // label.
                switch (operation)
                {
                    case DrillTapOperation.Drill:
                        return StringTable.gyy(6029);
                    case DrillTapOperation.PeckDrill:
                        return StringTable.gyy(6027);
                    case DrillTapOperation.CounterSink:
                        return StringTable.gyy(6045);
                    case DrillTapOperation.Ream:
                        return StringTable.gyy(6033);
                    case DrillTapOperation.Tap:
                        return StringTable.gyy(6062);
                    default:
                        return StringTable.gyy(6029);
                }
            }

            /// <summary>
            /// Compares the label against each table string in turn and returns the first match, so
            /// a label matching several entries takes the earliest operation. Text that matches
            /// none, such as an empty string, yields Drill.
            /// </summary>
            internal DrillTapOperation ParseOperation(string label)
            {
                if (label == StringTable.gyy(6058))
                    return DrillTapOperation.Drill;
                if (label == StringTable.gyy(6048))
                    return DrillTapOperation.PeckDrill;
                if (label == StringTable.gyy(6074))
                    return DrillTapOperation.CounterSink;
                if (label == StringTable.gyy(5198))
                    return DrillTapOperation.Ream;
                if (label == StringTable.gyy(5195))
                    return DrillTapOperation.Tap;
                return DrillTapOperation.Drill;
            }

            internal bool IsDrillOrPeck(DrillTapOperation operation)
            {
                // Only Tap and CounterSink are excluded, so Drill, PeckDrill, Ream and any
                // unlisted value all return true.
                return operation != DrillTapOperation.Tap && operation != DrillTapOperation.CounterSink;
            }

            internal bool IsNotCounterSink(DrillTapOperation operation)
            {
                return operation != DrillTapOperation.CounterSink;
            }

            internal string GetFlagLabel(bool value)
            {
                // False selects one table string and true selects the other; there is no third
                // case.
                if (!value)
                {
                    return StringTable.gyy(5191);
                }
                return StringTable.gyy(5215);
            }

            internal bool IsPeckDrill(DrillTapOperation operation)
            {
                return operation == DrillTapOperation.PeckDrill;
            }

            internal bool IsCounterSink(DrillTapOperation operation)
            {
                return operation == DrillTapOperation.CounterSink;
            }

            internal double ClampAngle(double angle)
            {
                // Only the upper bound is enforced: 400 becomes 360, while -10 and 90 pass through
                // unchanged.
                return Math.Min(angle, 360d);
            }

            internal bool IsTap(DrillTapOperation operation)
            {
                return operation == DrillTapOperation.Tap;
            }
        }
    }
    #endregion // -- Operation --



    partial class HoleSettingsView : ScrollableSection
    {
        /// <summary>
        /// Static, so only one view at a time can be reached through Instance; setting a new view
        /// replaces the previous one.
        /// </summary>
        private static HoleSettingsView instance;
        private ToolpathHoleForm holeModel;
        private PointF? dragStart;
        private bool isDragging;
        private Panel itemButtonBar;
        private Panel treeButtonBar;
        private TreeGridView holeGrid;
        private GridColumn nameColumn;
        private Button pickHolesButton;
        private Button clearAllHolesButton;
        private CheckBox singleHoleDepthCheck;
        private NumericMaskedTextBox<double> holeDepthBox;
        private CheckBox singleHoleAxisCheck;
        private Label holeAxisLabel;
        private ImageView pickHoleAxisButton;
        private CheckBox singleHoleDiameterCheck;
        private NumericMaskedTextBox<double> holeDiameterBox;

        #region -- Instance --
        /// <summary>
        /// Will be null if no instance is active.
        /// </summary>
        internal static HoleSettingsView Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// Reloads the entire tree.
        /// </summary>
        internal static void RefreshDataStore()
        {
            // Does nothing when no view is set, so it is harmless to call when no view is open.
            if (Instance != null)
            {
                // Assigning a new store makes the grid rebuild from the model's current root node,
                // so it picks up nodes that were added or removed. The cast throws if RootNode
                // does not implement ITreeGridStore<ITreeGridItem>.
                Instance.holeGrid.DataStore = (ITreeGridStore<ITreeGridItem>)Instance.holeModel.RootNode;
            }
        }

        /// <summary>
        /// Reloads just the UI, not the backing data.
        /// </summary>
        internal static void ReloadTree()
        {
            if (Instance != null)
            {
                // Keeps the existing store and only redraws its items, so it suits edits to items
                // already in the tree but not a replaced root node.
                Instance.holeGrid.ReloadData();
            }
        }
        #endregion // -- Instance --
    }
}
