/*
 * Adds a Rhino options page whose content is a SettingsPanel2 built around a new RenderSettings
 * object. Activation and apply return true, and cancel does nothing, so these overrides neither
 * save nor revert anything.
 */
using RhinoTrim.UI;

namespace RhinoTrim.UI
{
    using Rhino.UI;

    public class DocumentPropertiesPage : OptionsDialogPage
    {
        RenderSettings renderSettings;
        SettingsPanel2 panel;

        public DocumentPropertiesPage() : base(StringTable.gyy(60054))
        {
            renderSettings = new RenderSettings();
            panel = new SettingsPanel2(renderSettings);
        }

        public override bool OnActivate(bool active) => true;

        public override bool OnApply() => true;

        public override void OnCancel()
        {
        }

        public override object PageControl => panel;
    }
}
