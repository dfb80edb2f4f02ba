/*
 * Obtains, caches and releases the plugin's license. TryLoadLicense first tries the license cached
 * encrypted in plugin settings. If that fails, it asks a validation service up to three times with
 * a remembered or typed key, and then falls back to an encrypted License.eeb file in the settings
 * directory. LicenseInfo turns each JSON payload into an object and judges it by Rhino major
 * version and expiry. A named mutex and the usingOfflineLicense flag are shared with
 * ReleaseLicense, which disposes the mutex handle that TryLoadLicense created and so relies on a
 * prior call.
 */
using System;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Newtonsoft.Json;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using System.Security.Principal;
using System.Threading;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

internal static class LicenseManager
{
    /// <summary>
    /// Every property has a private setter, so instances come only from a JSON payload through the
    /// dynamic constructor or from the copy built in ToEncryptedString.
    /// </summary>
    internal class LicenseInfo
    {
        string licenseKey;
        LicenseType licenseType;
        DateTime expires;
        string organizationName;
        int rhinoVersion;
        SupportLevel level;
        bool hasSupportPlan;
        string supportKey;

        public string LicenseKey
        {
            get { return licenseKey; }
            private set { licenseKey = value; }
        }

        public LicenseType LicenseType
        {
            get { return licenseType; }
            private set { licenseType = value; }
        }

        public DateTime Expires
        {
            get { return expires; }
            private set { expires = value; }
        }

        public string OrganizationName
        {
            get { return organizationName; }
            private set { organizationName = value; }
        }

        public int RhinoVersion
        {
            get { return rhinoVersion; }
            private set { rhinoVersion = value; }
        }

        public SupportLevel Level
        {
            get { return level; }
            private set { level = value; }
        }

        public bool HasSupportPlan
        {
            get { return hasSupportPlan; }
            private set { hasSupportPlan = value; }
        }

        public string SupportKey
        {
            get { return supportKey; }
            private set { supportKey = value; }
        }

        /// <summary>
        /// Sentinel values used by the object initializer in ToEncryptedString before its fields
        /// are overwritten.
        /// </summary>
        LicenseInfo()
        {
            LicenseKey = null;
            LicenseType = LicenseType.Unset;
            Expires = DateTime.MinValue;
            OrganizationName = null;
            RhinoVersion = -1;
            Level = SupportLevel.Unknown;
            HasSupportPlan = false;
            SupportKey = null;
        }

        /// <summary>
        /// Reads the same field names that ToJson writes, so ToJson output round-trips. Missing
        /// fields fall back to the private constructor's sentinels: -1 casts to Unset or Unknown,
        /// and there is no plan. A null json gives an all-sentinel instance, which Validate rejects
        /// because -1 is below any installed major version.
        /// </summary>
        internal LicenseInfo(dynamic json)
        {
            LicenseKey = (string)json?.License_Key?.ToString();
            LicenseType = (LicenseType)(json?.License_Type ?? -1);
            object expiresText = json?.Expires?.ToString();
            Expires = expiresText != null ? DateTime.Parse(json.Expires.ToString()) : DateTime.MinValue;
            OrganizationName = (string)json?.Organization_Name?.ToString();
            // OS carries the Rhino major version, matching the OS key in ToJson.
            RhinoVersion = json?.OS ?? -1;
            Level = (SupportLevel)(json?.License_Level ?? -1);
            HasSupportPlan = json?.Plan ?? false;
            SupportKey = (string)json?.SupportKey?.ToString();
        }

        /// <summary>
        /// Enums are written as ints and Expires in the round-trip "O" format, so the constructor
        /// can cast and parse them back.
        /// </summary>
        internal string ToJson()
        {
            var details = new
            {
                License_Key = LicenseKey,
                License_Type = (int)LicenseType,
                Expires = Expires.ToString("O"),
                Organization_Name = OrganizationName,
                OS = RhinoVersion,
                License_Level = (int)Level,
                Plan = HasSupportPlan,
                SupportKey
            };
            return JsonConvert.SerializeObject(details);
        }

        internal bool Validate(out string message)
        {
            // Example: an installed version 8.3 gives 8, so a license with RhinoVersion 7 fails
            // while 8 or 9 passes.
            int currentVersion = int.Parse(RhinoApp.Version.ToString().Split('.')[0]);
            if (RhinoVersion < currentVersion)
            {
                message = "This license is not valid for the installed Rhino version.";
                return false;
            }

            if (DateTime.Now > Expires)
            {
                message = "The license has expired.";
                return false;
            }

            message = "";
            return true;
        }

        /// <summary>
        /// The copy's Expires is set to ten days after the current UTC time, not this license's own
        /// expiry, so an offline file read later validates for about ten days after it was written.
        /// </summary>
        internal string ToEncryptedString()
        {
            var copy = new LicenseInfo
            {
                LicenseKey = LicenseKey,
                LicenseType = LicenseType,
                RhinoVersion = RhinoVersion,
                OrganizationName = OrganizationName,
                Level = Level,
                HasSupportPlan = HasSupportPlan,
                SupportKey = SupportKey,
                Expires = DateTime.UtcNow + TimeSpan.FromDays(10)
            };
            return PasswordEncryption.Encrypt(copy.ToJson(), LicenseManager.EncryptionKey);
        }

        internal bool AllowsStandardFeatures()
        {
            // Evaluation licenses pass at any level. Otherwise the enum's numeric order decides,
            // so Professional and Enterprise also allow standard features and Unknown (-1) allows
            // none.
            if (LicenseType == LicenseType.Evaluation)
                return true;
            return Level >= SupportLevel.Standard;
        }

        internal bool AllowsProfessionalFeatures()
        {
            if (LicenseType == LicenseType.Evaluation)
                return true;
            return Level >= SupportLevel.Professional;
        }
    }

    internal enum LicenseType
    {
        Unset = -1,
        Evaluation = 0,
        Release = 1
    }

    /// <summary>
    /// Values are spaced so that the &gt;= comparisons rank tiers, with Unknown below all of them.
    /// </summary>
    internal enum SupportLevel
    {
        Unknown = -1,
        Basic = 100,
        Standard = 200,
        Professional = 300,
        Enterprise = 1000
    }

    static readonly string EncryptionKey;
    static readonly string MutexName;
    static Mutex licenseMutex;
    /// <summary>
    /// Set only when the License.eeb fallback succeeds. ReleaseLicense then returns at once.
    /// </summary>
    static bool usingOfflineLicense;
    private static int CurrentRhinoVersion
    {
        get
        {
            return int.Parse(RhinoApp.Version.ToString().Split('.')?[0] ?? "7");
        }
    }

    /// <summary>
    /// Sends the key as the token, together with the device id and Rhino major version that
    /// identify the installation.
    /// </summary>
    static string ValidationUrl(string token)
    {
        return $@"https://licenses.example/licenses.php?action=validate_license&token={token}&device_id={HostUtils.DeviceId}&rhino={CurrentRhinoVersion}";
    }

    static string DeactivationUrl(string token)
    {
        return $@"https://licenses.example/licenses.php?action=deactivate_license&token={token}&device_id={HostUtils.DeviceId}";
    }

    static LicenseManager()
    {
        EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
        MutexName = "LicenseMutexName";
        usingOfflineLicense = false;
    }

    internal static bool TryLoadLicense(PlugIn plugIn, out LicenseInfo license)
    {
        license = null;
        // When this setting is on, declining the about dialog returns false with license null
        // before any mutex is created.
        if (RhinoTrim.RhinoTrim.AskToLoadPlugIn)
        {
            if (!new AboutDialog().ShowModal())
                return false;
        }
        bool createdNew;
        // createdNew is false when the named mutex already exists, and only then is the
        // settings-cached license tried.
        licenseMutex = new Mutex(true, MutexName, out createdNew);
        if (!createdNew && plugIn.Settings.TryGetString("EncodedLicenseInfo", out string encodedLicense))
        {
            encodedLicense = PasswordEncryption.Decrypt(encodedLicense, EncryptionKey) ?? "";
            dynamic storedLicense = JsonConvert.DeserializeObject(encodedLicense);
            license = new LicenseInfo(storedLicense);
            // A cached license that fails Validate falls through to online validation.
            if (license.Validate(out _))
            {
                GC.KeepAlive(licenseMutex);
                return true;
            }
        }
        // The first handle is dropped here, and a fresh one is taken only after online success.
        licenseMutex.Dispose();
        bool retry = true;
        int attempts = 0;
        while (retry && attempts < 3)
        {
            attempts = attempts + 1;
            retry = false;
            // A remembered key is stored encrypted and is reused on every attempt. Without one,
            // the user types a key, and an empty or cancelled entry leaves the loop.
            string licenseKey = RhinoTrim.RhinoTrim.LastUsedLicenseKey;
            if (licenseKey == null)
                licenseKey = new MaskedInputDialog().ShowModal();
            else
                licenseKey = PasswordEncryption.Decrypt(licenseKey, EncryptionKey);
            if (string.IsNullOrEmpty(licenseKey))
                break;
            // Blocks on the async fetch. A null body becomes "", which deserializes to null, so
            // the LicenseInfo built next holds only sentinel values.
            dynamic response = JsonConvert.DeserializeObject(WebRequests.FetchTextAsync(ValidationUrl(licenseKey)).Result ?? "");
            license = new LicenseInfo(response);
            if (response == null)
            {
                retry = new ConfirmDialog("Unable to retrieve the license information.", false).ShowModal();
            }
            else if ((bool)(response.Error ?? false))
            {
                // The Activations field supplies the service's error text when present. Accepting
                // a retry also drops the stored key.
                retry = new ConfirmDialog((string)(response.Activations ?? "The license could not be activated."), true).ShowModal();
                if (retry)
                {
                    plugIn.Settings.DeleteItem("SupportPlanKey");
                    plugIn.SaveSettings();
                }
            }
            else
            {
                // On success the key is remembered encrypted. A ten-day offline copy is written
                // only for Release licenses whose settings directory exists. The full license is
                // cached for the next startup's mutex check.
                plugIn.Settings.SetString("SupportPlanKey", PasswordEncryption.Encrypt(licenseKey, EncryptionKey));
                if (license.LicenseType == LicenseType.Release && Directory.Exists(plugIn.SettingsDirectory)) {
                    File.WriteAllText(Path.Combine(plugIn.SettingsDirectory, "License.eeb"), license.ToEncryptedString());
                }
                plugIn.Settings.SetString("EncodedLicenseInfo", PasswordEncryption.Encrypt(license.ToJson(), EncryptionKey));
                plugIn.SaveSettings();
                licenseMutex = new Mutex(true, MutexName, out createdNew);
                GC.KeepAlive(licenseMutex);
                return true;
            }
        }
        // Reached when the loop ends without success, whether by break, three attempts or a
        // declined retry.
        string licenseFile = Path.Combine(plugIn.SettingsDirectory, "License.eeb");
        if (File.Exists(licenseFile))
        {
            try
            {
                // Any decrypt, parse or IO exception is caught and ignored, leaving the file in
                // place. Only a file that parses but fails Validate is deleted.
                dynamic fileLicense = JsonConvert.DeserializeObject(PasswordEncryption.Decrypt(File.ReadAllText(licenseFile), EncryptionKey));
                license = new LicenseInfo(fileLicense);
                if (license.Validate(out _))
                {
                    usingOfflineLicense = true;
                    return true;
                }
                else
                {
                    File.Delete(licenseFile);
                }
            }
            catch (Exception)
            {
            }
        }
        license = null;
        return false;
    }

    internal static void ReleaseLicense(PlugIn plugIn)
    {
        if (usingOfflineLicense)
            return;
        // Recreating the mutex after disposing this handle shows whether another handle still
        // holds it. If createdNew is false, the license stays active.
        licenseMutex.Dispose();
        bool createdNew;
        licenseMutex = new Mutex(true, MutexName, out createdNew);
        if (!createdNew)
            return;
        // The license is kept when release on shutdown is off and a key is remembered.
        if (!RhinoTrim.RhinoTrim.ReleaseLicenseOnShutdown && RhinoTrim.RhinoTrim.LastUsedLicenseKey != null)
            return;
        plugIn.Settings.DeleteItem("SupportPlanKey");
        plugIn.SaveSettings();
        // Deactivates the key of the document's current license. A null reply or a true
        // ReleaseLicense field shows the confirmation.
        dynamic response = JsonConvert.DeserializeObject(WebRequests.FetchTextAsync(DeactivationUrl(RhinoTrimDocument.License.LicenseKey)).Result);
        if (response == null || (bool)(response.ReleaseLicense ?? false))
        {
            Dialogs.ShowMessage("The license has been released.", "License");
        }
    }
}
