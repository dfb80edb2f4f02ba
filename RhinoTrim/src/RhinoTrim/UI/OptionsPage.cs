/*
 * Adds a Rhino options page whose content is a SettingsPanel built around a new LicenseSettings
 * object. Activation and apply return true, and cancel does nothing, so these overrides neither
 * save nor revert anything.
 */
using Rhino.UI;
using RhinoTrim.UI;

namespace RhinoTrim.UI
{
    public class OptionsPage : OptionsDialogPage
    {
        LicenseSettings settings;
        SettingsPanel panel;

        public OptionsPage() : base(StringTable.gyy(58400))
        {
            settings = new LicenseSettings();
            panel = new SettingsPanel(settings);
        }

        public override bool OnActivate(bool active)
        {
            return true;
        }

        public override bool OnApply()
        {
            return true;
        }

        public override void OnCancel()
        {
        }

        public override object PageControl => panel;
    }
}
