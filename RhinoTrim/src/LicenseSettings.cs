/*
 * Exposes plugin-wide preferences and license details as bindable properties for a settings form.
 * Most properties pass straight through to static members of RhinoTrim.RhinoTrim or to
 * RhinoTrimDocument.License. The reset-key enabled flag and the support-key visibility flag live
 * only in this object. The boolean preferences notify only on change, while the location and
 * extension setters notify on every assignment.
 */
using Rhino.Runtime;
using System;

class LicenseSettings : PropertyNotifier
{
    internal bool AskToLoadPlugIn { get { return RhinoTrim.RhinoTrim.AskToLoadPlugIn; } set {
            if (RhinoTrim.RhinoTrim.AskToLoadPlugIn != value)
            {
                RhinoTrim.RhinoTrim.AskToLoadPlugIn = value;
                OnPropertyChanged(nameof(AskToLoadPlugIn));
            }
        } }

    internal bool ReleaseLicenseOnShutdown { get { return RhinoTrim.RhinoTrim.ReleaseLicenseOnShutdown; } set {
            if (RhinoTrim.RhinoTrim.ReleaseLicenseOnShutdown != value)
            {
                RhinoTrim.RhinoTrim.ReleaseLicenseOnShutdown = value;
                OnPropertyChanged(nameof(ReleaseLicenseOnShutdown));
            }
        } }

    /// <summary>
    /// Starts true and is cleared by ResetLicenseKey, so the reset can be offered once per instance
    /// of this object.
    /// </summary>
    bool resetLicenseKey = true;
    internal bool IsResetLicenseKeyEnabled
    {
        get { return resetLicenseKey; }
        set
        {
            if (resetLicenseKey != value)
            {
                resetLicenseKey = value;
                OnPropertyChanged(nameof(IsResetLicenseKeyEnabled));
            }
        }
    }

    /// <summary>
    /// Deletes one stored plugin setting, named by a string-table entry, then saves the plugin
    /// settings so the deletion persists before reset is disabled.
    /// </summary>
    internal void ResetLicenseKey()
    {
        var setting = RhinoTrim.RhinoTrim.Settings;
        var key = StringTable.gyy(36503);
        setting.DeleteItem(key);
        RhinoTrim.RhinoTrim.PlugIn.SaveSettings();
        IsResetLicenseKeyEnabled = false;
    }

    internal bool HasSupportPlan { get { return RhinoTrimDocument.License.HasSupportPlan; } }

    bool showSupportKey;
    /// <summary>
    /// Also notifies SupportKey, because that text switches between plain and masked when this flag
    /// changes.
    /// </summary>
    internal bool ShowSupportKey { get { return showSupportKey; } set {
            if (showSupportKey != value)
            {
                showSupportKey = value;
                OnPropertyChanged(nameof(ShowSupportKey));
                OnPropertyChanged(nameof(SupportKey));
            }
        } }

    /// <summary>
    /// Without a support plan this returns an empty string. When the key is hidden, it returns
    /// asterisks of the same length, and a null key gives a single asterisk. Example: an
    /// 8-character key shows as "********".
    /// </summary>
    internal string SupportKey { get {
            if (HasSupportPlan) {
                if (ShowSupportKey)
                    return RhinoTrimDocument.License.SupportKey;
                else
                    return new String('*', RhinoTrimDocument.License.SupportKey?.Length ?? 1);
            }
            return "";
        } }

    /// <summary>
    /// Notifies even when the value is unchanged, as do the other location, extension and posting
    /// setters below.
    /// </summary>
    internal string DefaultProgramLocation
    {
        get { return RhinoTrim.RhinoTrim.DefaultProgramLocation; }
        set
        {
            RhinoTrim.RhinoTrim.DefaultProgramLocation = value;
            OnPropertyChanged(nameof(DefaultProgramLocation));
        }
    }

    internal string DefaultPostProcessorLocation
    {
        get { return RhinoTrim.RhinoTrim.DefaultPostProcessorLocation; }
        set
        {
            RhinoTrim.RhinoTrim.DefaultPostProcessorLocation = value;
            OnPropertyChanged(nameof(DefaultPostProcessorLocation));
        }
    }

    internal string DefaultToolpathLocation
    {
        get { return RhinoTrim.RhinoTrim.DefaultToolpathLocation; }
        set
        {
            RhinoTrim.RhinoTrim.DefaultToolpathLocation = value;
            OnPropertyChanged(nameof(DefaultToolpathLocation));
        }
    }

    internal string DefaultToolLocation
    {
        get { return RhinoTrim.RhinoTrim.DefaultToolLocation; }
        set
        {
            RhinoTrim.RhinoTrim.DefaultToolLocation = value;
            OnPropertyChanged(nameof(DefaultToolLocation));
        }
    }

    internal string DefaultRFrameLocation
    {
        get { return RhinoTrim.RhinoTrim.DefaultRFrameLocation; }
        set
        {
            RhinoTrim.RhinoTrim.DefaultRFrameLocation = value;
            OnPropertyChanged(nameof(DefaultRFrameLocation));
        }
    }

    internal string DefaultMachineLocation
    {
        get { return RhinoTrim.RhinoTrim.DefaultMachineLocation; }
        set
        {
            RhinoTrim.RhinoTrim.DefaultMachineLocation = value;
            OnPropertyChanged(nameof(DefaultMachineLocation));
        }
    }

    internal string DefaultProgramExtension
    {
        get { return RhinoTrim.RhinoTrim.DefaultProgramExtension; }
        set
        {
            RhinoTrim.RhinoTrim.DefaultProgramExtension = value;
            OnPropertyChanged(nameof(DefaultProgramExtension));
        }
    }

    internal bool OpenProgramAfterPosting
    {
        get { return RhinoTrim.RhinoTrim.OpenProgramAfterPosting; }
        set
        {
            RhinoTrim.RhinoTrim.OpenProgramAfterPosting = value;
            OnPropertyChanged(nameof(OpenProgramAfterPosting));
        }
    }
}
