// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: Rhino's user
// interface services for plug-ins: panels, options pages, message boxes, the main Eto window,
// fonts and the Eto helpers. Eto objects and fonts are made only when first asked for.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino.PlugIns;

namespace Rhino.UI
{
    public enum PanelType
    {
        PerDoc = 0,
    }

    public enum ShowPanelReason
    {
        Show = 0,
    }

    public interface IPanel
    {
        void PanelShown(uint documentSerialNumber, ShowPanelReason reason);
        void PanelHidden(uint documentSerialNumber, ShowPanelReason reason);
        void PanelClosing(uint documentSerialNumber, bool onCloseDocument);
    }

    /// <summary>Registered panel types; a panel is created when it is first opened.</summary>
    public static class Panels
    {
        /// <summary>The dock bar a panel opens in when no dock bar is named.</summary>
        static readonly Guid defaultDockBarId = new Guid("5D0B0D2E-8C1F-4A5E-9D7B-3E6F2A1C4B80");
        static readonly Dictionary<Guid, Type> panelTypes = new Dictionary<Guid, Type>();
        // Panels are per document (PanelType.PerDoc): created and shown per document serial number.
        static readonly Dictionary<(Guid, uint), object> panels = new Dictionary<(Guid, uint), object>();
        static readonly Dictionary<(Guid, uint), Guid> dockBars = new Dictionary<(Guid, uint), Guid>();

        static (Guid, uint) Key(Guid panelId, RhinoDoc doc = null) => (panelId, (doc ?? RhinoDoc.ActiveDoc)?.RuntimeSerialNumber ?? 0);

        /// <summary>Registers a panel class under the id of its GuidAttribute.</summary>
        public static void RegisterPanel(PlugIn plugin, Type type, string caption, System.Drawing.Icon icon, PanelType panelType)
        {
            panelTypes[type.GUID] = type;
        }

        public static Guid OpenPanel(Guid dockBarId, Guid panelId)
        {
            return OpenPanel(dockBarId, panelId, true);
        }

        /// <summary>
        /// Shows the panel in the dock bar (a new id or Guid.Empty means the default one); the
        /// first time, creates it from its registered type (with the active document's serial
        /// number when it has such a constructor). Returns the dock bar's id.
        /// </summary>
        public static Guid OpenPanel(Guid dockBarId, Guid panelId, bool makeSelectedPanel)
        {
            if (!panelTypes.TryGetValue(panelId, out Type type))
                return Guid.Empty;
            var serialNumber = RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;
            if (!panels.TryGetValue(Key(panelId), out object panel))
            {
                panel = type.GetConstructor(new[] { typeof(uint) }) != null
                    ? Activator.CreateInstance(type, serialNumber)
                    : Activator.CreateInstance(type);
                panels[Key(panelId)] = panel;
            }
            if (dockBarId == Guid.Empty)
                dockBarId = defaultDockBarId;
            var wasVisible = dockBars.ContainsKey(Key(panelId));
            dockBars[Key(panelId)] = dockBarId;
            if (!wasVisible)
                (panel as IPanel)?.PanelShown(serialNumber, ShowPanelReason.Show);
            return dockBarId;
        }

        public static bool IsPanelVisible(Guid panelId)
        {
            return dockBars.ContainsKey(Key(panelId));
        }

        /// <summary>The dock bar that shows the panel; Guid.Empty when it is not shown.</summary>
        public static Guid PanelDockBar(Guid panelId)
        {
            return dockBars.TryGetValue(Key(panelId), out Guid dockBarId) ? dockBarId : Guid.Empty;
        }

        /// <summary>The created panel of type T, or null when it has not been opened.</summary>
        public static T GetPanel<T>(RhinoDoc rhinoDoc) where T : class
        {
            return panels.TryGetValue(Key(typeof(T).GUID, rhinoDoc), out object panel) ? panel as T : null;
        }
    }

    public abstract class OptionsDialogPage
    {
        protected OptionsDialogPage(string englishPageTitle)
        {
        }

        /// <summary>The page's Eto control.</summary>
        public virtual object PageControl => null;

        public virtual bool OnActivate(bool active) => true;

        public virtual bool OnApply() => true;

        public virtual void OnCancel()
        {
        }
    }

    public enum ShowMessageResult
    {
        OK = 1,
    }

    public static class Dialogs
    {
        /// <summary>Writes the message out; the user is taken to have clicked OK.</summary>
        public static ShowMessageResult ShowMessage(string message, string title)
        {
            Console.WriteLine($"{title}: {message}");
            return ShowMessageResult.OK;
        }
    }

    public static class RhinoEtoApp
    {
        static Window mainWindow;

        /// <summary>Rhino's main window, an Eto Form made when first asked for.</summary>
        public static Window MainWindow => mainWindow ?? (mainWindow = new Form { Title = "Rhino" });
    }

    /// <summary>The fonts of Rhino's dialogs (System.Drawing fonts, as in Rhino for Windows).</summary>
    public static class Fonts
    {
        static System.Drawing.Font headingFont;
        static System.Drawing.Font normalFont;

        /// <summary>1.2 times the size of NormalFont.</summary>
        public static System.Drawing.Font HeadingFont => headingFont ?? (headingFont = new System.Drawing.Font(NormalFont.FontFamily, NormalFont.Size * 1.2f));

        public static System.Drawing.Font NormalFont => normalFont ?? (normalFont = System.Drawing.SystemFonts.MessageBoxFont);
    }

    public static class EtoExtensions
    {
        /// <summary>Shows the dialog modally over the owner.</summary>
        public static void ShowSemiModal(this Dialog dialog, RhinoDoc document, Window parent)
        {
            dialog.ShowModal(parent);
        }

        public static T ShowSemiModal<T>(this Dialog<T> dialog, RhinoDoc document, Window parent)
        {
            return dialog.ShowModal(parent);
        }

        public static Eto.Drawing.Color ToEto(this System.Drawing.Color color)
        {
            return Eto.Drawing.Color.FromArgb(color.R, color.G, color.B, color.A);
        }
    }
}

namespace Rhino.UI.Forms
{
    // The plug-in imports this namespace but uses none of its types; this type only makes the
    // namespace exist.
    internal static class NamespaceMarker
    {
    }
}
