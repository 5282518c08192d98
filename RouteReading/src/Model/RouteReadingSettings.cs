/*
 * Wraps the framework's string settings store as typed route-reading settings. Flags, numbers and
 * strings read and write their keys directly. The per-name dictionaries read prefixed keys such as
 * "SavedSearchCount.<name>" through a function given at construction, and Save writes them back
 * before saving the store. Flags match "True" ignoring case, numbers are written in the invariant
 * culture, and both fall back to a default when the key gives no value. SetupLanguage and
 * GetDeviceConfigurations use the same store to set the thread's culture and list the reading
 * devices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using CalvaVo.FieldSoftware.Collections;
using FrameworkSettings = CalvaVo.FieldSoftware.Model.Settings;
using CalvaVo.FieldSoftware.Model;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    /// <summary>
    /// Route reading's settings, kept in the program's settings under the keys below (a flag is
    /// "True" or "False", an enum its number).
    /// </summary>
    public class RouteReadingSettings
    {
        private readonly FrameworkSettings settings;

        public RouteReadingSettings(FrameworkSettings settings)
        {
            this.settings = settings;
            // Each dictionary is given a function that reads a key's value from the store under
            // its prefixed name; e.g. SavedSearchCounts["Meters"] reads "SavedSearchCount.Meters",
            // giving 0 when that yields no number.
            TextEntryDirections = new LazyDictionary<int, string>(key => settings["TextEntryDirection." + key]);
            SavedSearchCounts = new LazyDictionary<string, int>(key => settings["SavedSearchCount." + key].ToInt32() ?? 0);
            SearchByCounts = new LazyDictionary<string, int>(key => settings["SearchByCount." + key].ToInt32() ?? 0);
            SearchGridDisplayWidths = new LazyDictionary<string, int>(key => settings["SearchGridDisplayWidth." + key].ToInt32() ?? 0);
            VisibleDisplayFields = new SettingsList(settings, "VisibleDisplayFields");
        }

        private bool Flag(string key, bool missing = false)
        {
            var value = settings[key];
            // A missing key gives the default, and any present value other than "True" in some
            // casing, such as "yes" or "1", reads as false.
            return value == null ? missing : string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        private void SetFlag(string key, bool value)
        {
            // bool.ToString writes "True" or "False", which Flag reads back.
            settings[key] = value.ToString();
        }

        private int Number(string key, int missing)
        {
            return settings[key].ToInt32() ?? missing;
        }

        private void SetNumber(string key, int value)
        {
            // Written with the invariant culture so the stored text does not depend on the current
            // culture.
            settings[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public bool AdvanceOnHighLow { get { return Flag("AdvanceOnHighLow"); } set { SetFlag("AdvanceOnHighLow", value); } }
        public bool AutoStartDataSync { get { return Flag("AutoStartDataSync"); } set { SetFlag("AutoStartDataSync", value); } }
        public bool AutoStartWifiOnDataTransfer { get { return Flag("AutoStartWifiOnDataTransfer"); } set { SetFlag("AutoStartWifiOnDataTransfer", value); } }
        /// <summary>
        /// The property and its key differ: AutoSyncOnDock is stored under "AutoTransferOnDock".
        /// </summary>
        public bool AutoSyncOnDock { get { return Flag("AutoTransferOnDock"); } set { SetFlag("AutoTransferOnDock", value); } }
        public bool BEACONFeaturesEnable { get { return Flag("BEACON.FeaturesEnable"); } set { SetFlag("BEACON.FeaturesEnable", value); } }
        public bool BeepOnHighLow { get { return Flag("BeepOnHighLow"); } set { SetFlag("BeepOnHighLow", value); } }
        public bool CanMarkRoutesComplete { get { return Flag("CanMarkRoutesComplete"); } set { SetFlag("CanMarkRoutesComplete", value); } }
        public bool HighLowInclusive { get { return Flag("HighLowInclusive"); } set { SetFlag("HighLowInclusive", value); } }
        public bool PartialLoadUnload { get { return Flag("PartialLoadUnload"); } set { SetFlag("PartialLoadUnload", value); } }
        public bool ProfileUseOldCsvFormat { get { return Flag("ProfileUseOldCsvFormat"); } set { SetFlag("ProfileUseOldCsvFormat", value); } }
        public bool ShowAlertCode { get { return Flag("ShowAlertCode"); } set { SetFlag("ShowAlertCode", value); } }
        /// <summary>
        /// Unlike the other flags, this one is on when its key is missing.
        /// </summary>
        public bool ShowToReaderMessage { get { return Flag("ShowToReaderMessage", true); } set { SetFlag("ShowToReaderMessage", value); } }
        public bool ShowHighLowValues { get { return Flag("ShowHighLowValues"); } set { SetFlag("ShowHighLowValues", value); } }
        public bool ShowIndexReadingForGas { get { return Flag("ShowIndexReadingForGas"); } set { SetFlag("ShowIndexReadingForGas", value); } }
        public bool ShowNoUsage { get { return Flag("ShowNoUsage"); } set { SetFlag("ShowNoUsage", value); } }
        public bool ShowPreviousRead { get { return Flag("ShowPreviousRead"); } set { SetFlag("ShowPreviousRead", value); } }
        public bool ShowReverseFlow { get { return Flag("ShowReverseFlow"); } set { SetFlag("ShowReverseFlow", value); } }
        public bool ShowRouteBoundaryAlert { get { return Flag("ShowRouteBoundaryAlert"); } set { SetFlag("ShowRouteBoundaryAlert", value); } }

        public ManualEntryExceptionProcessing ManualEntryExceptionProcessing
        {
            get { return (ManualEntryExceptionProcessing)Number("ManualEntryExceptionProcessing", 0); }
            set { SetNumber("ManualEntryExceptionProcessing", (int)value); }
        }

        public NavigationMode NavigationMode
        {
            get { return (NavigationMode)Number("NavigationMode", 0); }
            set { SetNumber("NavigationMode", (int)value); }
        }

        public RouteStartMode RouteStartMode
        {
            get { return (RouteStartMode)Number("RouteStartMode", 0); }
            set { SetNumber("RouteStartMode", (int)value); }
        }

        public SkippedMode SkippedMode
        {
            // SkippedMode is stored under the key "Skipped".
            get { return (SkippedMode)Number("Skipped", 0); }
            set { SetNumber("Skipped", (int)value); }
        }

        public TransferMethod TransferMethod
        {
            // Among the enums only TransferMethod has a non-zero default: MemoryStick when the key
            // gives no number.
            get { return (TransferMethod)Number("TransferMethod", (int)TransferMethod.MemoryStick); }
            set { SetNumber("TransferMethod", (int)value); }
        }

        /// <summary>
        /// Two taps and a font size of 9 are the defaults when these keys give no number.
        /// </summary>
        public int QuickKeyTapCount { get { return Number("QuickKeyTapCount", 2); } set { SetNumber("QuickKeyTapCount", value); } }
        public int DisplayFieldFontSize { get { return Number("DisplayFieldFontSize", 9); } set { SetNumber("DisplayFieldFontSize", value); } }

        /// <summary>
        /// The string settings pass the store's text through as it is, with no default.
        /// </summary>
        public string Password { get { return settings["Password"]; } set { settings["Password"] = value; } }
        public string DeviceName { get { return settings["DeviceName"]; } set { settings["DeviceName"] = value; } }
        public string LastTranferEvent { get { return settings["LastTranferEvent"]; } set { settings["LastTranferEvent"] = value; } }
        public string SelectedLanguage { get { return settings["SelectedLanguage"]; } set { settings["SelectedLanguage"] = value; } }

        /// <summary>
        /// Per service type: the direction readings are typed in ("Left To Right", "Right To Left"),
        /// null when none was chosen.
        /// </summary>
        public IDictionary<int, string> TextEntryDirections { get; private set; }

        public IDictionary<string, int> SavedSearchCounts { get; private set; }

        public IDictionary<string, int> SearchByCounts { get; private set; }

        /// <summary>
        /// The search grid's column widths by display field label (0 for none saved).
        /// </summary>
        public IDictionary<string, int> SearchGridDisplayWidths { get; set; }

        public SettingsList VisibleDisplayFields { get; private set; }

        public void Save()
        {
            // Writes each dictionary entry back under its prefixed key; a null text entry
            // direction is not written, so whatever the store holds for that key remains.
            foreach (var direction in TextEntryDirections.Where(item => item.Value != null))
                settings["TextEntryDirection." + direction.Key] = direction.Value;
            foreach (var count in SavedSearchCounts)
                SetNumber("SavedSearchCount." + count.Key, count.Value);
            foreach (var count in SearchByCounts)
                SetNumber("SearchByCount." + count.Key, count.Value);
            foreach (var width in SearchGridDisplayWidths)
                SetNumber("SearchGridDisplayWidth." + width.Key, width.Value);
            // The visible display fields and the dictionaries are written before settings.Save, so
            // the save includes them.
            VisibleDisplayFields.Update();
            settings.Save();
        }

        /// <summary>
        /// Puts the selected language in force on this thread.
        /// </summary>
        public void SetupLanguage()
        {
            // An empty or missing language leaves the thread's current culture in place.
            if (string.IsNullOrEmpty(SelectedLanguage))
                return;
            // GetCultureInfo throws for a name it does not know, so an unknown stored language
            // fails here.
            var culture = CultureInfo.GetCultureInfo(SelectedLanguage);
            Thread.CurrentThread.CurrentUICulture = culture;
            // Both the thread's UI culture and GlobalResources.Culture are set, so resources
            // looked up either way use the chosen language.
            GlobalResources.Culture = culture;
        }

        /// <summary>
        /// The reading devices of the device rows: "ORION ME", "ORION CE" and "Touch" (the probe).
        /// </summary>
        public IEnumerable<DeviceConfiguration> GetDeviceConfigurations()
        {
            // Device rows whose "Type" is missing or not one of these three names, compared
            // case-sensitively, are left out; e.g. a row with Type "ORION CE" and Port "COM3"
            // gives OrionCe on COM3, and a row with no Port gives a null port name.
            var technologies = new Dictionary<string, AmrTechnologyType>
            {
                { "ORION ME", AmrTechnologyType.OrionMe },
                { "ORION CE", AmrTechnologyType.OrionCe },
                { "Touch", AmrTechnologyType.Touch },
            };
            return settings.DeviceSettings
                .Where(row => row.ContainsKey("Type") && technologies.ContainsKey(row["Type"]))
                .Select(row => new DeviceConfiguration { CommunicationTechnology = technologies[row["Type"]], PortName = row.ContainsKey("Port") ? row["Port"] : null })
                .ToList();
        }
    }

    /// <summary>
    /// How data is exchanged without a memory stick, as BEACON pairing stores it under
    /// "TransferMethod": the BEACON service's JSON interface is the data synchronization method.
    /// </summary>
    public enum WirelessTransferMethod
    {
        /// <summary>
        /// Json has the same value as TransferMethod.DataSynchronization, so the stored
        /// TransferMethod number cast to this enum reads as Json for data synchronization.
        /// </summary>
        Json = TransferMethod.DataSynchronization
    }
}
