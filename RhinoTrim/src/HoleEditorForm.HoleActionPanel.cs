/*
 * Routes hole-editing commands to a hole data context: the button handlers forward each action to
 * the matching selected-hole operation on dataContext, and a context menu offers five such
 * operations on a ToolpathHoleForm. The menu is one shared instance built from a static form that
 * GetInstance assigns before construction. Each item's Click calls that form, and each item's
 * Enabled state is bound to a flag on it.
 */
using Eto.Forms;
using System.Collections.Generic;
using Eto.Drawing;
using Eto;
using Rhino.UI;
using Rhino;

partial class HoleEditorForm : Form
{
    internal partial class HoleActionPanel : Panel
    {
        internal sealed partial class ButtonActionHandlers
        {
            /// <summary>
            /// Each handler is a one-line pass-through, so any check on the current selection
            /// happens in dataContext, not here.
            /// </summary>
            internal void RemoveHoles()
            {
                dataContext.RemoveSelectedHoles();
            }

            internal void SetHolesAxis()
            {
                dataContext.SetSelectedHolesAxis();
            }

            internal void SetHolesDepth()
            {
                dataContext.SetSelectedHolesDepth();
            }

            internal void SetHolesDiameter()
            {
                dataContext.SetSelectedHolesDiameter();
            }

            internal void MoveHoles()
            {
                dataContext.MoveSelectedHoles();
            }

            /// <summary>
            /// Places copies of the selected holes.
            /// </summary>
            internal void CopyHoles()
            {
                dataContext.PlaceSelectedHolesCopies();
            }

            internal void ClearHolesOrientations()
            {
                dataContext.ClearHoleOrientations();
            }
        }
    }
    internal class HoleContextMenu2 : ContextMenu
    {
        /// <summary>
        /// Shared menu that GetInstance returns; it is rebuilt whenever a different form is passed.
        /// </summary>
        static HoleContextMenu2 instance;
        /// <summary>
        /// The form the cached menu was built for. The constructor and every Click handler read it
        /// from here.
        /// </summary>
        static ToolpathHoleForm holeSettings;

        ButtonMenuItem removeHolesItem, setHolesAxisItem, setHolesDepthItem, setHolesDiameterItem, clearOrientationsItem;
        private HoleContextMenu2()
        {
            // DataContext is set first so each BindDataContext below resolves its Enabled flag
            // against holeSettings, which must already be assigned.
            this.DataContext = holeSettings;

            removeHolesItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.gyy(6921));

            removeHolesItem.Click += (s, e) => holeSettings.RemoveSelectedHoles();
            removeHolesItem.BindDataContext(m => m.Enabled, (ToolpathHoleForm dt) => dt.IsRemoveHolesEnabled);

            setHolesAxisItem = WidgetFactory.CreateIconMenuItem(StringTable.gyy(6938), StringTable.gyy(6930));
            setHolesAxisItem.Click += (s, e) => holeSettings.SetSelectedHolesAxis();
            setHolesAxisItem.BindDataContext(m => m.Enabled, (ToolpathHoleForm dt) => dt.IsSetHolesAxisEnabled);

            setHolesDepthItem = WidgetFactory.CreateIconMenuItem(StringTable.gyy(6955), StringTable.gyy(6972));
            setHolesDepthItem.Click += (s, e) => holeSettings.SetSelectedHolesDepth();
            setHolesDepthItem.BindDataContext(m => m.Enabled, (ToolpathHoleForm dt) => dt.IsSetHolesDepthEnabled);

            setHolesDiameterItem = WidgetFactory.CreateIconMenuItem(StringTable.gyy(6966), StringTable.gyy(7114));
            setHolesDiameterItem.Click += (s, e) => holeSettings.SetSelectedHolesDiameter();
            setHolesDiameterItem.BindDataContext(m => m.Enabled, (ToolpathHoleForm dt) => dt.IsSetHolesDiameterEnabled);

            clearOrientationsItem = WidgetFactory.CreateMenuItemWithIconTwo(StringTable.gyy(7135));
            clearOrientationsItem.Click += (s, e) => holeSettings.ClearHoleOrientations();
            clearOrientationsItem.BindDataContext(m => m.Enabled, (ToolpathHoleForm dt) => dt.IsClearHolesOrientationsEnabled);

            // Items appear in the menu in this array's order.
            Items.AddRange(new[] { removeHolesItem, setHolesAxisItem, setHolesDepthItem, setHolesDiameterItem, clearOrientationsItem });
        }

        internal static HoleContextMenu2 GetInstance(ToolpathHoleForm dt)
        {
            // Reference comparison. Passing the same form again returns the cached menu. A
            // different form, such as a second editor, replaces both static fields.
            if (instance == null || (HoleContextMenu2.holeSettings != dt))
            {
                // This is assigned before construction because the constructor reads it as its
                // DataContext.
                HoleContextMenu2.holeSettings = dt;
                instance = new HoleContextMenu2();
            }

            return instance;
        }
    }
}
