/*
 * Holds the state of a quick-read screen: a running table of readings, the latest reading's
 * details and counters, indicator colours, and the visibility and enabled flags of its controls.
 * Each property stores its value through the base Set helper under its own name. Two reset methods
 * leave the counters in different states: ClearReadings empties the details and the table and sets
 * the counters to null, while ZeroOutCounts sets only the four counters to zero. The constructor
 * fixes the table's columns, so rows added later must use those names.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    using System.Data;
    using System.Drawing;

    using CalvaVo.FieldSoftware.Model;

    public class OrionQuickReadSinglePageViewModel : SynchronizedBaseEntity
    {
        private bool advancedEnabled;

        private bool advancedVisible;

        private bool buttonsEnable;

        private Color ceIndicatorColor;

        /// <summary>
        /// Nullable counters such as this one and durration separate no value (null) from a
        /// measured zero; ClearReadings and ZeroOutCounts put them in those two states.
        /// </summary>
        private int? deltaTime;
        private int? durration;

        private bool isCeConfigured;

        private bool isMeConfigured;

        private Color meIndicatorColor;

        private string meterType;

        private float pressureFactor;

        /// <summary>
        /// Created with its columns in the constructor; the property setter can replace the whole
        /// table, in which case the replacement must carry its own columns.
        /// </summary>
        private DataTable readings;

        private GasDriveCircle selectedDriveCircle;

        private uint? serialNumber;

        private bool shouldStartCommunications;

        /// <summary>
        /// signalStrength is a plain int, so ClearReadings resets it to 0 rather than to no value.
        /// </summary>
        private int signalStrength;
        private int? specificMobileMessageCount;

        private string statusText;

        private bool startVisible;

        private bool stopVisible;

        private int? totalMobileMessageCount;

        /// <summary>
        /// The numeric unit and its display text are stored separately; setting one does not update
        /// the other.
        /// </summary>
        private int unit;

        private string unitText;

        private bool unitVisible;

        public OrionQuickReadSinglePageViewModel()
        {
            // Columns added by name only get the DataTable default type of string, so values
            // stored in them are converted to and read back as strings.
            this.readings = new DataTable();
            this.readings.Columns.Add( "SerialNumber" );
            this.readings.Columns.Add( "MeterType" );
            this.readings.Columns.Add( "StatusText" );
            this.readings.Columns.Add( "Reading" );
            this.readings.Columns.Add( "RSSI" );
            this.readings.Columns.Add( "Time" );
            // The last column name is the Greek delta symbol followed by T, so code that fills
            // rows by column name must use that exact string.
            this.readings.Columns.Add( "ΔT" );
            // Initial control state: buttons enabled, the start control visible and the stop
            // control hidden (its field keeps the default false), both indicators in the neutral
            // ControlLight colour, and a pressure factor of 1.
            this.buttonsEnable = true;
            this.ceIndicatorColor = SystemColors.ControlLight;
            this.meIndicatorColor = SystemColors.ControlLight;
            this.pressureFactor = 1f;
            this.startVisible = true;
        }

        public bool AdvancedEnabled
        {
            get
            {
                return this.advancedEnabled;
            }
            set
            {
                this.Set( ref this.advancedEnabled, value, "AdvancedEnabled" );
            }
        }

        public bool AdvancedVisible
        {
            get
            {
                return this.advancedVisible;
            }
            set
            {
                this.Set( ref this.advancedVisible, value, "AdvancedVisible" );
            }
        }

        /// <summary>
        /// ButtonsEnable is the one enabled flag that starts true; AdvancedEnabled starts false.
        /// </summary>
        public bool ButtonsEnable
        {
            get
            {
                return this.buttonsEnable;
            }
            set
            {
                this.Set( ref this.buttonsEnable, value, "ButtonsEnable" );
            }
        }

        public Color CeIndicatorColor
        {
            get
            {
                return this.ceIndicatorColor;
            }
            set
            {
                this.Set( ref this.ceIndicatorColor, value, "CeIndicatorColor" );
            }
        }

        public int? DeltaTime
        {
            get
            {
                return this.deltaTime;
            }
            set
            {
                this.Set( ref this.deltaTime, value, "DeltaTime" );
            }
        }

        /// <summary>
        /// Keeps the spelling Durration; the string passed to Set matches it, so renaming the
        /// property means changing both.
        /// </summary>
        public int? Durration
        {
            get
            {
                return this.durration;
            }
            set
            {
                this.Set( ref this.durration, value, "Durration" );
            }
        }

        public bool IsCeConfigured
        {
            get
            {
                return this.isCeConfigured;
            }
            set
            {
                this.Set( ref this.isCeConfigured, value, "IsCeConfigured" );
            }
        }

        public bool IsMeConfigured
        {
            get
            {
                return this.isMeConfigured;
            }
            set
            {
                this.Set( ref this.isMeConfigured, value, "IsMeConfigured" );
            }
        }

        public Color MeIndicatorColor
        {
            get
            {
                return this.meIndicatorColor;
            }
            set
            {
                this.Set( ref this.meIndicatorColor, value, "MeIndicatorColor" );
            }
        }

        public string MeterType
        {
            get
            {
                return this.meterType;
            }
            set
            {
                this.Set( ref this.meterType, value, "MeterType" );
            }
        }

        public float PressureFactor
        {
            get
            {
                return this.pressureFactor;
            }
            set
            {
                this.Set( ref this.pressureFactor, value, "PressureFactor" );
            }
        }

        public DataTable Readings
        {
            get
            {
                return this.readings;
            }
            set
            {
                // Replacing the table goes through this setter; edits to the rows of the current
                // table do not.
                this.Set( ref this.readings, value, "Readings" );
            }
        }

        public GasDriveCircle SelectedDriveCircle
        {
            get
            {
                return this.selectedDriveCircle;
            }
            set
            {
                this.Set( ref this.selectedDriveCircle, value, "SelectedDriveCircle" );
            }
        }

        /// <summary>
        /// Nullable here, so the property can be empty as well as hold a number.
        /// </summary>
        public uint? SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
            set
            {
                this.Set( ref this.serialNumber, value, "SerialNumber" );
            }
        }

        /// <summary>
        /// Only a stored flag; nothing in this class acts on it.
        /// </summary>
        public bool ShouldStartCommunications
        {
            get
            {
                return this.shouldStartCommunications;
            }
            set
            {
                this.Set( ref this.shouldStartCommunications, value, "ShouldStartCommunications" );
            }
        }

        public int SignalStrength
        {
            get
            {
                return this.signalStrength;
            }
            set
            {
                this.Set( ref this.signalStrength, value, "SignalStrength" );
            }
        }

        public int? SpecificMobileMessageCount
        {
            get
            {
                return this.specificMobileMessageCount;
            }
            set
            {
                this.Set( ref this.specificMobileMessageCount, value, "SpecificMobileMessageCount" );
            }
        }

        public string StatusText
        {
            get
            {
                return this.statusText;
            }
            set
            {
                this.Set( ref this.statusText, value, "StatusText" );
            }
        }

        public bool StartVisible
        {
            get
            {
                return this.startVisible;
            }
            set
            {
                this.Set( ref this.startVisible, value, "StartVisible" );
            }
        }

        public bool StopVisible
        {
            get
            {
                return this.stopVisible;
            }
            set
            {
                this.Set( ref this.stopVisible, value, "StopVisible" );
            }
        }

        public int? TotalMobileMessageCount
        {
            get
            {
                return this.totalMobileMessageCount;
            }
            set
            {
                this.Set( ref this.totalMobileMessageCount, value, "TotalMobileMessageCount" );
            }
        }

        public int Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                this.Set( ref this.unit, value, "Unit" );
            }
        }

        public string UnitText
        {
            get
            {
                return this.unitText;
            }
            set
            {
                this.Set( ref this.unitText, value, "UnitText" );
            }
        }

        public bool UnitVisible
        {
            get
            {
                return this.unitVisible;
            }
            set
            {
                this.Set( ref this.unitVisible, value, "UnitVisible" );
            }
        }

        /// <summary>
        /// Counters become null rather than zero, text fields become empty strings rather than
        /// null, and signal strength returns to 0, each through its property setter so every change
        /// is passed to Set.
        /// </summary>
        public void ClearReadings()
        {
            this.DeltaTime = null;
            this.Durration = null;
            this.TotalMobileMessageCount = null;
            this.SpecificMobileMessageCount = null;
            this.MeterType = string.Empty;
            this.StatusText = string.Empty;
            this.SignalStrength = 0;
            // Clear is called on the existing table instead of going through the Readings setter,
            // so the table reference stays the same and only its rows are removed while its
            // columns remain.
            this.Readings.Clear();
        }

        /// <summary>
        /// Only the four nullable counters change, to 0 rather than null; the readings table, meter
        /// type, status text and signal strength keep their values.
        /// </summary>
        public void ZeroOutCounts()
        {
            this.DeltaTime = 0;
            this.Durration = 0;
            this.TotalMobileMessageCount = 0;
            this.SpecificMobileMessageCount = 0;
        }
    }
}
