/*
 * Holds the state of the IR programming page. It pairs bindable page properties with a
 * string-keyed cache of raw endpoint values that other code fills with Set<T> and reads with
 * Get<T>. Paired properties such as Reading and ReadingChanged track edits against a baseline that
 * the Clear*Changes methods reset. ToggleUnitData swaps each cached value with its "Other."
 * counterpart to switch the displayed unit. LogProgrammingEvent reads the cache and the properties
 * to append one CSV row per programming action.
 */
using System.IO;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Shell;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Model;
using System.Security.Principal;
using System.Linq;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class OrionIRProgrammingPageViewModel : SynchronizedBaseEntity
    {
        #region Fields

        private bool advancedVisible;
        private bool actionsEnabled;
        /// <summary>
        /// Holds raw endpoint values by name, such as "ExtendedStatus", "CurrentReading" and
        /// "GasDriveCircle", plus the "Other."-prefixed twins that ToggleUnitData swaps in. Values
        /// are stored boxed, so Get&lt;T&gt; must ask for the exact type that was stored.
        /// </summary>
        private IDictionary<string, object> dataCache;
        private string driveCircle;
        private bool driveCircleVisible;
        private GasDriveCircle gasDriveCircle;
        private bool highPowerVisible;
        private string lastCallIn;
        private bool lastCallInVisible;
        private uint? midnightReading;
        private bool midnightReadingVisible;
        private string operationalMode;
        private float pressureFactor;
        private string programActionText;
        private bool queryDriveCircleVisible;
        private bool readEnable;
        private uint? reading;
        private int readingDigits;
        /// <summary>
        /// Baseline for ReadingChanged; it stays null until ClearReadingChanges copies reading into
        /// it.
        /// </summary>
        private uint? readingPrevious;
        private int readingSubCounts;
        private bool readingReadOnly;
        private string serialNumber;
        private bool statusButtonVisible;
        private string statusText;
        private string title;
        private bool toggleUnitVisible;
        private Unit unit;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Starts with a pressure factor of 1, reading enabled and cubic feet as the unit. Every
        /// other field keeps its default, so Reading and its baseline are both null and
        /// ReadingChanged starts false.
        /// </summary>
        public OrionIRProgrammingPageViewModel()
        {
            dataCache = new Dictionary<string, object>();
            pressureFactor = 1;
            readEnable = true;
            unit = Unit.CubicFeet;
        }

        #endregion Construction

        #region Properties

        public bool AdvancedVisible
        {
            get { return advancedVisible; }
            set
            {
                Set(ref advancedVisible, value);
            }
        }

        public bool ActionsEnabled
        {
            get { return actionsEnabled; }
            set { Set(ref actionsEnabled, value); }
        }

        public string DriveCircle
        {
            get { return driveCircle; }
            set
            {
                Set(ref driveCircle, value);
                // DriveCircleChanged is computed from driveCircle, so it is announced by hand each
                // time DriveCircle is assigned.
                OnPropertyChanged("DriveCircleChanged");
            }
        }

        public bool DriveCircleChanged
        {
            // Ordinal comparison, and two nulls count as equal. The setter does nothing, so
            // assignments to this property are discarded.
            get { return !string.Equals(driveCircle, DriveCirclePrevious); }
            set { }
        }

        /// <summary>
        /// Baseline for DriveCircleChanged, set by ClearDriveCircleChanges or assigned directly;
        /// assigning it raises no notification.
        /// </summary>
        public string DriveCirclePrevious { get; set; }

        public bool DriveCircleVisible
        {
            get { return driveCircleVisible; }
            set { Set(ref driveCircleVisible, value); }
        }

        public GasDriveCircle GasDriveCircle
        {
            get { return gasDriveCircle; }
            set { Set(ref gasDriveCircle, value); }
        }

        public bool HighPowerVisible
        {
            get { return highPowerVisible; }
            set { Set(ref highPowerVisible, value); }
        }

        public string LastCallIn
        {
            get { return lastCallIn; }
            set
            {
                Set(ref lastCallIn, value);
            }
        }

        public bool LastCallInVisible
        {
            get { return lastCallInVisible; }
            set
            {
                Set(ref lastCallInVisible, value);
            }
        }

        public uint? MidnightReading
        {
            get { return midnightReading; }
            set { Set(ref midnightReading, value); }
        }

        public bool MidnightReadingVisible
        {
            get { return midnightReadingVisible; }
            set { Set(ref midnightReadingVisible, value); }
        }

        public string OperationalMode
        {
            get { return operationalMode; }
            set
            {
                Set(ref operationalMode, value);
            }
        }

        public float PressureFactor
        {
            get { return pressureFactor; }
            set { Set(ref pressureFactor, value); }
        }

        public string ProgramActionText
        {
            get { return programActionText; }
            set { Set(ref programActionText, value); }
        }

        public bool QueryDriveCircleVisible
        {
            get { return queryDriveCircleVisible; }
            set { Set(ref queryDriveCircleVisible, value); }
        }

        public bool ReadEnable
        {
            get { return readEnable; }
            set { Set(ref readEnable, value); }
        }

        public uint? Reading
        {
            get { return reading; }
            set
            {
                Set(ref reading, value);
                // Same pattern as DriveCircle: the derived flag has to be announced explicitly.
                OnPropertyChanged("ReadingChanged");
            }
        }

        public bool ReadingChanged
        {
            // Lifted comparison of two uint? values: null against null is unchanged, and null
            // against 0 is changed. Example: after ClearReadingChanges with reading 500, setting
            // Reading to 520 makes this true, and setting it back to 500 makes it false again.
            get { return reading != readingPrevious; }
            set { }
        }

        public int ReadingDigits
        {
            get { return readingDigits; }
            set
            {
                Set(ref readingDigits, value);
            }
        }

        public int ReadingSubCounts
        {
            get { return readingSubCounts; }
            set { Set(ref readingSubCounts, value); }
        }

        public bool ReadingReadOnly
        {
            get { return readingReadOnly; }
            set { Set(ref readingReadOnly, value); }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { Set(ref serialNumber, value); }
        }

        public bool StatusButtonVisible
        {
            get { return statusButtonVisible; }
            set { Set(ref statusButtonVisible, value); }
        }

        public string StatusText
        {
            get { return statusText; }
            set { Set(ref statusText, value); }
        }

        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        public string ToggleUnitText
        {
            get
            {
                // Shows the Unit_1 resource while the unit is CubicFeet and Unit_2 for any other
                // unit; the empty setter discards assignments.
                return unit == Unit.CubicFeet ? Resources.Unit_1 : Resources.Unit_2;
            }
            set { }
        }

        public bool ToggleUnitVisible
        {
            get { return toggleUnitVisible; }
            set { Set(ref toggleUnitVisible, value); }
        }

        public Unit Unit
        {
            get { return unit; }
            set
            {
                Set(ref unit, value);
                // ToggleUnitText derives from unit, so it is announced after each change.
                // OtherUnit also derives from unit but raises no notification of its own.
                OnPropertyChanged("ToggleUnitText");
            }
        }

        public Unit OtherUnit
        {
            // CubicFeet maps to CubicMeter, and every other unit maps back to CubicFeet.
            get { return unit == Unit.CubicFeet ? Unit.CubicMeter : Unit.CubicFeet; }
        }

        #endregion Properties

        #region Public Methods

        public void ClearDriveCircleChanges()
        {
            // Goes through the auto-property, which raises nothing, so the flag is announced on
            // the next line. DriveCircleChanged then reads false until DriveCircle gets a
            // different value.
            DriveCirclePrevious = driveCircle;
            OnPropertyChanged("DriveCircleChanged");
        }

        public void ClearReadingChanges()
        {
            // Writes the field directly, so ReadingChanged is raised by hand and reads false until
            // Reading changes again.
            readingPrevious = reading;
            OnPropertyChanged("ReadingChanged");
        }

        public T Get<T>(string name)
        {
            // A missing name yields default(T): null for reference types such as Status, and 0 for
            // uint. A present entry is cast, which throws InvalidCastException if the stored type
            // differs, for example a boxed uint read as int.
            if (!dataCache.ContainsKey(name))
            {
                return default(T);
            }
            return (T)dataCache[name];
        }

        /// <summary>
        /// Gives the Meter Type column's code. The two BASIC types give 0 and the eight REGISTER
        /// variants give 1. NONE, NOT_INITIALIZED, SEVEN and EIGHT give 2, while BASIC_V3,
        /// REGISTER_V3 and BASIC_V5 give 5, 6 and 7. Any other type writes -1.
        /// </summary>
        private int FormatEndpointTypeForLog(EndpointType type)
        {
            if (type == EndpointType.BASIC || type == EndpointType.BASIC_WITH_RATE_OUTPUT) return 0;
            if (type == EndpointType.REGISTER || type == EndpointType.REGISTER_WITH_RATE_OUTPUT || type == EndpointType.DUPLICATE_REGISTER || type == EndpointType.DUPLICATE_REGISTER_WITH_RATE_OUTPUT || type == EndpointType.SIL2_REGISTER || type == EndpointType.SIL2_REGISTER_WITH_RATE_OUTPUT || type == EndpointType.ENCODER_REGISTER || type == EndpointType.ENCODER_REGISTER_WITH_RATE_OUTPUT) return 1;
            if (type == EndpointType.NONE || type == EndpointType.NOT_INITIALIZED || type == EndpointType.SEVEN || type == EndpointType.EIGHT) return 2;
            if (type == EndpointType.BASIC_V3) return 5;
            if (type == EndpointType.REGISTER_V3) return 6;
            if (type == EndpointType.BASIC_V5) return 7;
            return -1;
        }

        private string FormatRadioStatusForLog(OperatingMode mode)
        {
            // Fixed and mobile modes log as On, sleep as Stopped, wake-on-consumption as Paused,
            // and anything else as Unknown.
            if (mode == OperatingMode.FixedMode || mode == OperatingMode.MobileMode) return "On";
            else if (mode == OperatingMode.SleepMode) return "Stopped";
            else if (mode == OperatingMode.WakeOnComsumption) return "Paused";
            else return "Unknown";
        }

        /// <summary>
        /// Same mapping for the display text held in OperationalMode. The text is compared
        /// case-sensitively with each mode's resource string, so null or an unmatched string logs
        /// as Unknown.
        /// </summary>
        private string FormatRadioStatusForLog(string radioStatus)
        {
            if (string.Equals(radioStatus, Resources.CalvaVo_FieldSoftware_Orion_OperatingMode_MobileMode) || string.Equals(radioStatus, Resources.CalvaVo_FieldSoftware_Orion_OperatingMode_FixedMode)) return "On";
            else if (string.Equals(radioStatus, Resources.CalvaVo_FieldSoftware_Orion_OperatingMode_SleepMode)) return "Stopped";
            else if (string.Equals(radioStatus, Resources.CalvaVo_FieldSoftware_Orion_OperatingMode_WakeOnComsumption)) return "Paused";
            else return "Unknown";
        }

        /// <summary>
        /// Appends one row for the given action to the CSV log. The values before programming come
        /// from the cache and the new values from the bound properties. Any exception ends the
        /// method silently; text already written when it fails is flushed as the writer is
        /// disposed.
        /// </summary>
        public void LogProgrammingEvent(string action, IIdentity identity, EndpointUtilitySettings settings)
        {
            try
            {
                string LOG_HEADER = "S/N,Action Taken,Date/Time of Action,User,Meter Type,Raw ORION Reading,Tamper,Leak,Reverse Flow,Stuck Meter,Radio Status,New Raw ORION Reading,New Radio Status,Original Rollover,Original Index Increment,Original Pulses Per Index Increment,New Drive Circle ID,New Drive Circle Description,New Rollover,New Index Increment,New Pulses Per Index Increment,Pressure Compensation Factor";
                FileInfo file = FileInfoExtensions.EnsureFileLocation("/Program Files", "Northwind Field Applications", "ORION Endpoint Utility", "LogFiles", "QK_LOG.csv");
                // Read before the writer opens, because opening in append mode creates a missing
                // file, and a later check would always find it and never write the header.
                bool exists = file.Exists;
                using (StreamWriter writer = new StreamWriter(file.FullName, true))
                {
                    // The header goes only into a newly created file, and only when the settings
                    // ask for it; a file created with the option off never gets one.
                    if (!exists && settings.AddHeader)
                    {
                        writer.WriteLine(LOG_HEADER);
                    }
                    // Requires a cached ExtendedStatus; without one extStatus is null, the next
                    // line throws and no row is written.
                    Status extStatus = Get<Status>("ExtendedStatus");
                    List<StatusIndicator> statusIndicators = extStatus.GetIndicators().ToList();
                    writer.Write(SerialNumber);
                    // Free-text fields (action, user, both radio statuses, drive circle
                    // description) are wrapped in double quotes so commas inside them stay in one
                    // column. Numbers and the serial number are written bare.
                    writer.Write(",\"");
                    writer.Write(action);
                    writer.Write("\",");
                    // Local time; in a custom format string, "/" and ":" become the current
                    // culture's date and time separators.
                    writer.Write(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                    writer.Write(",\"");
                    writer.Write(identity.Name);
                    writer.Write("\",");
                    writer.Write(FormatEndpointTypeForLog(extStatus.EndpointType));
                    writer.Write(",");
                    // The reading before programming comes from the cache and is 0 if absent; the
                    // new reading is written later from Reading.
                    writer.Write(Get<uint>("CurrentReading"));
                    writer.Write(",");
                    writer.Write(statusIndicators.Contains(StatusIndicator.Tamper) ? "1" : "0");
                    writer.Write(",");
                    // The Leak, Reverse Flow and Stuck Meter flags follow in the order of their
                    // header names; a meter that registers no usage counts as stuck.
                    writer.Write(statusIndicators.Contains(StatusIndicator.Leak) ? "1" : "0");
                    writer.Write(",");
                    writer.Write(statusIndicators.Contains(StatusIndicator.ReverseFlow) ? "1" : "0");
                    writer.Write(",");
                    writer.Write(statusIndicators.Contains(StatusIndicator.NoUsage) ? "1" : "0");
                    writer.Write(",\"");
                    writer.Write(FormatRadioStatusForLog(Get<OperatingMode>("OperatingMode")));
                    writer.Write("\",");
                    // A null Reading writes nothing, which leaves the New Raw ORION Reading column
                    // empty.
                    writer.Write(Reading);
                    writer.Write(",\"");
                    writer.Write(FormatRadioStatusForLog(OperationalMode));
                    writer.Write("\",");
                    // Both branches fill the nine drive-circle columns: either eight separators
                    // between nine values, or eight bare commas giving nine empty fields. Each row
                    // therefore keeps the header's 22 columns.
                    if (DriveCircleVisible)
                    {
                        // Uses the cached GasDriveCircle entry, not the GasDriveCircle property.
                        // The Original* entries are cached strings and come out empty when absent.
                        GasDriveCircle circle = Get<GasDriveCircle>("GasDriveCircle");
                        writer.Write(Get<string>("OriginalRollover"));
                        writer.Write(",");
                        writer.Write(Get<string>("OriginalIndexIncrement"));
                        writer.Write(",");
                        writer.Write(Get<string>("OriginalPulsesPerIndexIncrement"));
                        writer.Write(",");
                        writer.Write(circle.ID);
                        writer.Write(",\"");
                        writer.Write(circle.Description);
                        writer.Write("\",");
                        // New Rollover comes from the cached status, not from the circle.
                        writer.Write(extStatus.EstimatedRollover);
                        writer.Write(",");
                        // The circle's count values are cast to int so that their numeric value is
                        // logged.
                        writer.Write((int)circle.IndexIncrementCounts);
                        writer.Write(",");
                        writer.Write((int)circle.MeterPulsesPerIndexIncrement);
                        writer.Write(",");
                        writer.Write(PressureFactor);
                    }
                    else
                    {
                        writer.Write(",");
                        writer.Write(",");
                        writer.Write(",");
                        writer.Write(",");
                        writer.Write(",");
                        writer.Write(",");
                        writer.Write(",");
                        writer.Write(",");
                    }
                    writer.WriteLine();
                    writer.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Stores or replaces the entry and returns the value, so a caller can assign and cache in
        /// one expression. The entry is stored as T, which is the type Get&lt;T&gt; must later
        /// request.
        /// </summary>
        public T Set<T>(string name, T value)
        {
            dataCache[name] = value;
            return value;
        }

        /// <summary>
        /// Swaps each value with its "Other." entry and loads the swapped-in value into the bound
        /// property, then flips Unit. Example: with CurrentReading 1200 and Other.CurrentReading
        /// 34, afterwards Reading and CurrentReading are 34 and Other.CurrentReading is 1200, and a
        /// second call restores them. The Other.* entries must be filled first, because missing
        /// uint entries read as 0 and a missing status as null.
        /// </summary>
        public void ToggleUnitData()
        {
            uint serial = Get<uint>("Other.SerialNumber");
            Set<uint>("Other.SerialNumber", Get<uint>("SerialNumber"));
            SerialNumber = serial.ToString();
            Set<uint>("SerialNumber", serial);

            uint current = Get<uint>("Other.CurrentReading");
            Set<uint>("Other.CurrentReading", Get<uint>("CurrentReading"));
            // Going through the Reading setter compares the swapped value with the old baseline,
            // so a toggle alone can make ReadingChanged true until ClearReadingChanges runs.
            Reading = current;
            Set<uint>("CurrentReading", current);

            uint midnight = Get<uint>("Other.MidnightReading");
            Set<uint>("Other.MidnightReading", Get<uint>("MidnightReading"));
            MidnightReading = midnight;
            Set<uint>("MidnightReading", midnight);

            Status status = Get<Status>("Other.ExtendedStatus");
            Set<Status>("Other.ExtendedStatus", Get<Status>("ExtendedStatus"));
            StatusText = status.FormatShortStatus();
            Set<Status>("ExtendedStatus", status);

            // Flipped last, which also refreshes ToggleUnitText.
            Unit = OtherUnit;
        }

        #endregion Public Methods
    }
}
