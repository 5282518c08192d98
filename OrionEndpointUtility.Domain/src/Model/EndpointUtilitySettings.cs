/*
 * Wraps a shared key-value settings store in typed properties: stored text is parsed again on each
 * read, and setters store the value's ToString text. The default circle properties keep only a
 * code or ID in the store and resolve it against the circle lists given to the constructor. The
 * GPS message flag, last page and standalone flag live only in memory and never touch the store.
 * Save persists the store and reports a failure through a dialog instead of an exception.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using CalvaVo.FieldSoftware.View;
    using CalvaVo.FieldSoftware.Model;

    /// <summary>
    /// Typed access to stored settings; a missing or unparsable boolean reads as false, and setters
    /// store values as text.
    /// </summary>
    public class EndpointUtilitySettings : SynchronizedBaseEntity
    {
        /// <summary>
        /// The shared store; every setting-backed property reads and writes it through its string
        /// indexer, so nothing is cached here.
        /// </summary>
        private Settings settings;

        /// <summary>
        /// Lookup list used only by DefaultGasDriveCircle, matched by ID.
        /// </summary>
        private IEnumerable<GasDriveCircle> gasDriceCircles;

        /// <summary>
        /// Shared by both default test circle properties, which match by Code against the same
        /// list.
        /// </summary>
        private IEnumerable<TestCircle> testCircles;

        public EndpointUtilitySettings(Settings settings, IEnumerable<GasDriveCircle> gasDriceCircles, IEnumerable<TestCircle> testCircles)
        {
            this.settings = settings;
            this.gasDriceCircles = gasDriceCircles;
            this.testCircles = testCircles;
            // Held only in memory, so it starts false for each new instance.
            this.GpsNotConfiguredMessageShownOnce = false;
        }

        public bool AddHeader
        {
            get
            {
                // bool.ToString stores "True" or "False"; a null parse result becomes false
                // through GetValueOrDefault.
                return this.settings["UseIRProgrammingFileHeader"].ToBoolean().GetValueOrDefault();
            }

            set
            {
                this.settings["UseIRProgrammingFileHeader"] = value.ToString();
            }
        }

        /// <summary>
        /// The stored code is matched against the known test circles, so a code with no matching
        /// circle gives null rather than an error.
        /// </summary>
        public TestCircle DefaultADETestCircle
        {
            get
            {
                int? code = this.settings["DefaultENCTestCircleCode"].ToInt32();
                return code == null
                           ? null
                           : this.testCircles.FirstOrDefault(item => item.Code == code);
            }

            set
            {
                // The value must not be null, because its Code is read to build the stored text.
                this.settings["DefaultENCTestCircleCode"] = value.Code.ToString();
            }
        }

        public GasDriveCircle DefaultGasDriveCircle
        {
            get
            {
                // A stored "7" parses to 7 and picks the first circle whose ID is 7; no match, or
                // no stored ID, gives null.
                int? id = this.settings["DefaultGasDriveCircleId"].ToInt32();
                return id == null
                           ? null
                           : this.gasDriceCircles.FirstOrDefault(item => item.ID == id);
            }

            set
            {
                // The value must not be null, because its ID is read to build the stored text.
                this.settings["DefaultGasDriveCircleId"] = value.ID.ToString();
            }
        }

        public TestCircle DefaultRTRTestCircle
        {
            get
            {
                // Uses its own key, so the RTR default can differ from the ADE default while both
                // search testCircles.
                int? code = this.settings["DefaultRTRTestCircleCode"].ToInt32();
                return code == null
                           ? null
                           : this.testCircles.FirstOrDefault(item => item.Code == code);
            }

            set
            {
                this.settings["DefaultRTRTestCircleCode"] = value.Code.ToString();
            }
        }

        public SettingsDictionaryList DeviceSettings
        {
            get
            {
                return this.settings.DeviceSettings;
            }
        }

        public bool EngineeringMode
        {
            get
            {
                return this.settings["EngineeringMode"].ToBoolean().GetValueOrDefault();
            }
            set
            {
                this.settings["EngineeringMode"] = value.ToString();
            }
        }

        /// <summary>
        /// Not backed by the store, so it is lost when this instance goes away.
        /// </summary>
        public bool GpsNotConfiguredMessageShownOnce { get; set; }

        public string LastIRProgrammingPage { get; set; }

        public bool ProfileUseOldCsvFormat
        {
            get
            {
                return this.settings["ProfileUseOldCsvFormat"].ToBoolean().GetValueOrDefault();
            }
            set
            {
                this.settings["ProfileUseOldCsvFormat"] = value.ToString();
            }
        }

        public string SelectedLanguage
        {
            get
            {
                return this.settings["SelectedLanguage"];
            }
            set
            {
                this.settings["SelectedLanguage"] = value;
            }
        }

        /// <summary>
        /// Memory only, like GpsNotConfiguredMessageShownOnce; it is never saved.
        /// </summary>
        public bool StartedStandalone { get; set; }

        public bool FlushToReadingDeviceHandler
        {
            get
            {
                // Read-only here, so it can change only through the store key.
                return this.settings["ReadingDeviceHandler.Enabled"].ToBoolean().GetValueOrDefault();
            }
        }

        /// <summary>
        /// Null when forwarding is off; a missing port falls back to 5005, while the address has to
        /// parse or IPAddress.Parse throws.
        /// </summary>
        public IPEndPoint ReadingDeviceHandlerEndpoint
        {
            get
            {
                if (!this.FlushToReadingDeviceHandler)
                    return null;
                
                IPAddress address = IPAddress.Parse(this.settings["ReadingDeviceHandler.IPAddress"]);
                int? port = this.settings["ReadingDeviceHandler.Port"].ToInt32();
                return new IPEndPoint(address, port ?? 5005);
            }
        }

        public bool VerifyActivationThroughIR
        {
            get
            {
                return this.settings["VerifyActivationThroughIR"].ToBoolean().GetValueOrDefault();
            }
        }

        public ushort? LTERegistrationTimeout
        {
            get
            {
                // The nullable result is returned as is, with no default applied, so callers
                // choose their own fallback.
                return this.settings["LTE.NetworkRegistrationTimeout"].ToUInt16();
            }
        }

        /// <summary>
        /// Returns false after showing the error on the given synchronizer instead of letting the
        /// exception escape.
        /// </summary>
        public bool Save(ISynchronizer synchronizer)
        {
            // Stays false unless the store's Save returns without throwing.
            bool returnValue = false;
            try
            {
                this.settings.Save();
                returnValue = true;
            }
            catch (Exception ex)
            {
                // The dialog displayer is resolved from the container only when a failure occurs;
                // the format arguments are a newline, the message and the stack trace.
                IocContainer.Container.Instance
                    .GetInstance<ITextDialogDisplayer>()
                    .ShowOn(synchronizer,
                            string.Format(Properties.Resources.An_unexpected_error_was_encountered_saving_the_settings,
                                          Environment.NewLine,
                                          ex.Message,
                                          ex.StackTrace),
                            Properties.Resources.Unexpected_Error_Encountered,
                            TextDialogButtons.Ok);
            }

            return returnValue;
        }

        /// <summary>
        /// An empty or unset language falls back to the current UI culture; an unknown culture name
        /// makes the CultureInfo constructor throw.
        /// </summary>
        public void SetupLanguage()
        {
            // A name such as "de-DE" gives that culture; call this after SelectedLanguage holds
            // the wanted value.
            GlobalResources.Culture = string.IsNullOrEmpty(this.SelectedLanguage)
                                               ? CultureInfo.CurrentUICulture
                                               : new CultureInfo(this.SelectedLanguage);
        }
    }
}
