/*
 * Holds the bindable state for an endpoint install flow. OrionMeInstallerViewModel carries
 * install-wide settings, GPS coordinates, progress text and the gateways heard, and it owns an
 * InstallerEndpointDisplayViewModel with the endpoint's serial number, reading, drive circle and
 * display flags. Most setters go through the inherited Set with the property's name, while
 * IsGpsLocationValid, DriveCircleChanged, ReadingChanged and UnitText are computed on each read.
 * The two change flags compare current values with snapshots that only ClearDriveCircleChanges and
 * ClearReadingChanges take, so callers clear after loading values and read the flags later to
 * detect edits.
 */
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using System.Collections.Generic;
using System.Drawing;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class OrionMeInstallerViewModel : SynchronizedBaseEntity
    {
        #region Fields
        private bool editEnable;
        private InstallerEndpointDisplayViewModel endpointData;
        private IList<GatewayHeardViewModel> gatewaysHeard;
        private string instructions;
        private double? latitude;
        private double? longitude;
        private bool networkInstall;
        private string progressText;
        private bool progressTextVisible;
        #endregion

        #region Constructors
        /// <summary>
        /// New installs start as network installs with an empty, non-null gateway list, so code can
        /// add to GatewaysHeard without a null check.
        /// </summary>
        public OrionMeInstallerViewModel()
        {
            networkInstall = true;
            gatewaysHeard = new List<GatewayHeardViewModel>();
        }
        #endregion

        #region Public Properties
        public bool EditEnable
        {
            get { return editEnable; }
            set { Set(ref editEnable, value, "EditEnable"); }
        }

        public InstallerEndpointDisplayViewModel EndpointData
        {
            get
            {
                return endpointData;
            }
            set
            {
                Set(ref endpointData, value, "EndpointData");
            }
        }

        /// <summary>
        /// EndpointVersion, InitiatedDirectly, IsCellular and IsCellularV5 are plain
        /// auto-properties that do not go through Set, unlike the fields above.
        /// </summary>
        public FirmwareVersion EndpointVersion { get; set; }

        public IList<GatewayHeardViewModel> GatewaysHeard
        {
            get
            {
                return gatewaysHeard;
            }

            set
            {
                Set(ref gatewaysHeard, value, "GatewaysHeard");
            }
        }

        public bool InitiatedDirectly { get; set; }

        public string Instructions
        {
            get
            {
                return instructions;
            }
            set
            {
                Set(ref instructions, value, "Instructions");
            }
        }

        public bool IsCellular { get; set; }
        public bool IsCellularV5 { get; set; }

        /// <summary>
        /// True only when both coordinates have values and fall inside the inclusive ranges -90..90
        /// and -180..180. For example, latitude 45.5 with longitude -200 gives false, and a missing
        /// latitude gives false whatever the longitude is. Setting Latitude or Longitude does not
        /// itself name this property in a change notification.
        /// </summary>
        public bool IsGpsLocationValid
        {
            get
            {
                return latitude.HasValue && latitude <= 90 && latitude >= -90 && longitude.HasValue && longitude <= 180 && longitude >= -180;
            }
        }

        public double? Latitude
        {
            get
            {
                return latitude;
            }

            set
            {
                Set(ref latitude, value, "Latitude");
            }
        }

        public double? Longitude
        {
            get
            {
                return longitude;
            }

            set
            {
                Set(ref longitude, value, "Longitude");
            }
        }

        public bool NetworkInstall
        {
            get
            {
                return networkInstall;
            }
            set
            {
                Set(ref networkInstall, value, "NetworkInstall");
            }
        }

        public string ProgressText
        {
            get
            {
                return progressText;
            }

            set
            {
                Set(ref progressText, value, "ProgressText");
            }
        }

        public bool ProgressTextVisible
        {
            get
            {
                return progressTextVisible;
            }

            set
            {
                Set(ref progressTextVisible, value, "ProgressTextVisible");
            }
        }
        #endregion
    }

    /// <summary>
    /// Per-endpoint display and edit state, including which panels are visible and the values a
    /// user may change. Next links one display model to another of the same type.
    /// </summary>
    public class InstallerEndpointDisplayViewModel : SynchronizedBaseEntity
    {
        #region Fields
        private bool captureGpsVisible;
        private string driveCircle;
        private string driveCirclePrevious;
        private GasDriveCircle driveCircleValue;
        private bool driveCircleVisible;
        private bool listenForGatewaysVisible;
        private MeterDirection meterDirection;
        private InstallerEndpointDisplayViewModel next;
        private string operationalMode;
        private float pressureFactor;
        private uint? reading;
        private int readingDigits;
        private uint? readingPrevious;
        private bool readingReadOnly;
        private int readingSubcountDigits;
        private bool setPropertiesVisible;
        private string serialNumber;
        private Status status;
        private string type;
        private Unit unit;
        private bool unitVisible;

        /// <summary>
        /// Capture GPS starts hidden, the gateway-listening and set-properties panels start
        /// visible, and the pressure factor defaults to 1.0 rather than zero.
        /// </summary>
        public InstallerEndpointDisplayViewModel()
        {
            captureGpsVisible = false;
            listenForGatewaysVisible = true;
            setPropertiesVisible = true;
            pressureFactor = 1.0f;
        }
        #endregion

        #region Public Properties
        public bool CaptureGpsVisible
        {
            get
            {
                return captureGpsVisible;
            }
            set
            {
                Set(ref captureGpsVisible, value, "CaptureGpsVisible");
            }
        }

        public string DriveCircle
        {
            get
            {
                return driveCircle;
            }
            set
            {
                Set(ref driveCircle, value, "DriveCircle");
            }
        }

        /// <summary>
        /// Uses an ordinal string.Equals, so null and empty differ: if driveCirclePrevious is null
        /// and DriveCircleValue is set to null, which stores string.Empty, this reports true.
        /// </summary>
        public bool DriveCircleChanged
        {
            get
            {
                return !string.Equals(driveCircle, driveCirclePrevious);
            }
        }

        public GasDriveCircle DriveCircleValue
        {
            get
            {
                return driveCircleValue;
            }
            // The description is copied into driveCircle directly rather than through the
            // DriveCircle setter, so the two dependent property names are raised by hand
            // afterward. A null value clears the text to string.Empty.
            set
            {
                Set(ref driveCircleValue, value, "DriveCircleValue");
                driveCircle = value != null ? value.Description : string.Empty;
                OnPropertyChanged("DriveCircleChanged");
                OnPropertyChanged("DriveCircle");
            }
        }

        public bool DriveCircleVisible
        {
            get
            {
                return driveCircleVisible;
            }
            set
            {
                Set(ref driveCircleVisible, value, "DriveCircleVisible");
            }
        }

        public bool ListenForGatewaysVisible
        {
            get
            {
                return listenForGatewaysVisible;
            }
            set
            {
                Set(ref listenForGatewaysVisible, value, "ListenForGatewaysVisible");
            }
        }

        public MeterDirection MeterDirection
        {
            get
            {
                return meterDirection;
            }

            set
            {
                Set(ref meterDirection, value, "MeterDirection");
            }
        }

        public InstallerEndpointDisplayViewModel Next
        {
            get
            {
                return next;
            }

            set
            {
                Set(ref next, value, "Next");
            }
        }

        public string OperationalMode
        {
            get
            {
                return operationalMode;
            }
            set
            {
                Set(ref operationalMode, value, "OperationalMode");
            }
        }

        public OperatingMode OperationalModeValue { get; set; }

        public float PressureFactor
        {
            get
            {
                return pressureFactor;
            }
            set
            {
                Set(ref pressureFactor, value, "PressureFactor");
            }
        }

        public uint? Reading
        {
            get
            {
                return reading;
            }
            set
            {
                Set(ref reading, value, "Reading");
            }
        }

        /// <summary>
        /// Compares the nullable reading with the snapshot from ClearReadingChanges. With a
        /// snapshot of null and a reading of 1234 this is true, and it is false again after
        /// ClearReadingChanges. Two nulls compare equal, so an unset reading with no snapshot
        /// counts as unchanged. The setter discards its value.
        /// </summary>
        public bool ReadingChanged
        {
            get
            {
                return !(reading == readingPrevious);
            }
            set { }
        }

        public int ReadingDigits
        {
            get
            {
                return readingDigits;
            }
            set
            {
                Set(ref readingDigits, value, "ReadingDigits");
            }
        }

        public bool ReadingReadOnly
        {
            get
            {
                return readingReadOnly;
            }
            set
            {
                Set(ref readingReadOnly, value, "ReadingReadOnly");
            }
        }

        public int ReadingSubcountDigits
        {
            get
            {
                return readingSubcountDigits;
            }
            set
            {
                Set(ref readingSubcountDigits, value, "ReadingSubcountDigits");
            }
        }

        public bool SetPropertiesVisible
        {
            get
            {
                return setPropertiesVisible;
            }

            set
            {
                Set(ref setPropertiesVisible, value, "SetPropertiesVisible");
            }
        }

        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                Set(ref serialNumber, value, "SerialNumber");
            }
        }

        public Status Status
        {
            get
            {
                return status;
            }
            set
            {
                Set(ref status, value, "Status");
            }
        }

        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                Set(ref type, value, "Type");
            }
        }

        /// <summary>
        /// UnitText is derived from unit, so its name is raised here after each set.
        /// </summary>
        public Unit Unit
        {
            get
            {
                return unit;
            }
            set
            {
                Set(ref unit, value, "Unit");
                OnPropertyChanged("UnitText");
            }
        }

        /// <summary>
        /// Shows the unit one-based: a unit whose byte value is 0 reads "Unit 1", and 2 reads "Unit
        /// 3".
        /// </summary>
        public string UnitText
        {
            get
            {
                return string.Format("Unit {0}", (byte)unit + 1);
            }
        }

        public bool UnitVisible
        {
            get
            {
                return unitVisible;
            }
            set
            {
                Set(ref unitVisible, value, "UnitVisible");
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Takes the snapshot that DriveCircleChanged compares against, then raises that flag so
        /// bound views drop any changed indicator.
        /// </summary>
        public void ClearDriveCircleChanges()
        {
            driveCirclePrevious = driveCircle;
            OnPropertyChanged("DriveCircleChanged");
        }

        /// <summary>
        /// Same as ClearDriveCircleChanges, but for the reading and ReadingChanged.
        /// </summary>
        public void ClearReadingChanges()
        {
            readingPrevious = reading;
            OnPropertyChanged("ReadingChanged");
        }
        #endregion
    }

    /// <summary>
    /// One gateway entry in a list of gateways heard. Pings is initialized to an empty list, and
    /// ToString returns Text so list controls that render items by ToString show that text.
    /// </summary>
    public class GatewayHeardViewModel
    {
        public GatewayHeardViewModel()
        {
            Pings = new List<NetworkPingDetail>();
        }

        public Color Color { get; set; }

        public string Text { get; set; }

        public IList<NetworkPingDetail> Pings { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
