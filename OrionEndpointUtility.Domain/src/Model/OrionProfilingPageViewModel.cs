/*
 * Bindable page state for Orion profiling: each property stores a backing field and announces
 * changes through the base Set helper, so a bound view refreshes on assignment. The same object
 * also implements IProgressReporter, which lets a long-running operation drive its progress bar,
 * text and style directly. UnitText is derived from Unit, so the Unit setter raises a second
 * change for it. ProfileTimeSlot and Canceled are plain auto-properties and raise no change
 * notification.
 */
using System;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class OrionProfilingPageViewModel : SynchronizedBaseEntity, IProgressReporter
    {
        /// <summary>
        /// Backing fields for the bindable properties; write them through the property setters,
        /// since assigning a field directly skips the change notification.
        /// </summary>
        private bool actionsEnabled;
        private bool changeIntervalVisible = false;
        private bool clearEndpointVisible = false;
        private ProfileExtractionMode communicationMode;
        private bool detailsVisible = false;
        private string endpointType;
        private GasDriveCircle gasDriveCircle;
        /// <summary>
        /// Interval is a ushort, so values above 65535 cannot be stored here.
        /// </summary>
        private ushort interval;
        private int maxProgress;
        private MobileConfiguration mobileConfiguration;
        private DateTime? oldestReading;
        private float pressureFactor;
        private int progress;
        private string progressText;
        private bool progressTextVisible;
        private bool progressVisible;
        private uint quantity;
        private string readResolution;
        private bool readResolutionVisible;
        private int selectedDays;
        private bool selectedDaysVisible;
        /// <summary>
        /// Nullable, so an absent serial number is kept apart from a serial number of zero.
        /// </summary>
        private uint? serialNumber;
        private bool serialNumberReadOnly;
        private Status status;
        private string statusText;
        private ProgressStyle style;
        private TestCircle testCircle;
        private bool toggleCommunicationEnabled;
        private string toggleCommunicationText;
        /// <summary>
        /// default(Unit) is the enum's zero value, so before Unit is assigned, UnitText shows unit
        /// number 1.
        /// </summary>
        private Unit unit = default(CalvaVo.FieldSoftware.Orion.Unit);
        private bool unitVisible = false;
        private bool valuesEnabled;

        /// <summary>
        /// Starts with actions, values and the communication toggle enabled, a 30-day selection,
        /// and every visibility flag false. The remaining fields keep their type defaults, such as
        /// zero progress and null texts.
        /// </summary>
        public OrionProfilingPageViewModel()
        {
            actionsEnabled = true;
            toggleCommunicationEnabled = true;
            valuesEnabled = true;
            selectedDays = 30;
        }

        public bool ActionsEnabled
        {
            get
            {
                return actionsEnabled;
            }

            set
            {
                // The string passed to Set is the name reported in the change notification. It has
                // to equal the property name or bound controls will not refresh, so renaming a
                // property means updating this string too.
                Set(ref actionsEnabled, value, "ActionsEnabled");
            }
        }

        public bool ChangeIntervalVisible
        {
            get
            {
                return changeIntervalVisible;
            }

            set
            {
                Set(ref changeIntervalVisible, value, "ChangeIntervalVisible");
            }
        }

        public bool ClearEndpointVisible
        {
            get
            {
                return clearEndpointVisible;
            }

            set
            {
                Set(ref clearEndpointVisible, value, "ClearEndpointVisible");
            }
        }

        public ProfileExtractionMode CommunicationMode
        {
            get
            {
                return communicationMode;
            }

            set
            {
                // CommunicationMode raises only its own notification and has no link to
                // ToggleCommunicationText, which callers set separately.
                Set(ref communicationMode, value, "CommunicationMode");
            }
        }

        public bool DetailsVisible
        {
            get
            {
                return detailsVisible;
            }

            set
            {
                Set(ref detailsVisible, value, "DetailsVisible");
            }
        }

        public string EndpointType
        {
            get
            {
                return endpointType;
            }

            set
            {
                Set(ref endpointType, value, "EndpointType");
            }
        }

        public GasDriveCircle GasDriveCircle
        {
            get
            {
                return gasDriveCircle;
            }

            set
            {
                Set(ref gasDriveCircle, value, "GasDriveCircle");
            }
        }

        public ushort Interval
        {
            get
            {
                return interval;
            }

            set
            {
                Set(ref interval, value, "Interval");
            }
        }

        public MobileConfiguration MobileConfiguration
        {
            get
            {
                return mobileConfiguration;
            }

            set
            {
                Set(ref mobileConfiguration, value, "MobileConfiguration");
            }
        }

        /// <summary>
        /// Null means no oldest reading is held; no sentinel date stands in for it.
        /// </summary>
        public DateTime? OldestReading
        {
            get
            {
                return oldestReading;
            }

            set
            {
                Set(ref oldestReading, value, "OldestReading");
            }
        }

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

        /// <summary>
        /// Unlike its neighbours, this has no backing field or Set call, so a view bound to it does
        /// not see later changes.
        /// </summary>
        public uint ProfileTimeSlot { get; set; }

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

        public bool ProgressVisible
        {
            get
            {
                return progressVisible;
            }

            set
            {
                Set(ref progressVisible, value, "ProgressVisible");
            }
        }

        public uint Quantity
        {
            get
            {
                return quantity;
            }

            set
            {
                Set(ref quantity, value, "Quantity");
            }
        }

        public string ReadResolution
        {
            get
            {
                return readResolution;
            }

            set
            {
                Set(ref readResolution, value, "ReadResolution");
            }
        }

        public bool ReadResolutionVisible
        {
            get
            {
                return readResolutionVisible;
            }

            set
            {
                Set(ref readResolutionVisible, value, "ReadResolutionVisible");
            }
        }

        /// <summary>
        /// Defaults to 30 from the constructor, and the setter does no range check.
        /// </summary>
        public int SelectedDays
        {
            get
            {
                return selectedDays;
            }

            set
            {
                Set(ref selectedDays, value, "SelectedDays");
            }
        }

        public bool SelectedDaysVisible
        {
            get
            {
                return selectedDaysVisible;
            }

            set
            {
                Set(ref selectedDaysVisible, value, "SelectedDaysVisible");
            }
        }

        public uint? SerialNumber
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

        public bool SerialNumberReadOnly
        {
            get
            {
                return serialNumberReadOnly;
            }

            set
            {
                Set(ref serialNumberReadOnly, value, "SerialNumberReadOnly");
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
                // Status and StatusText are stored separately; assigning one does not update the
                // other.
                Set(ref status, value, "Status");
            }
        }

        public string StatusText
        {
            get
            {
                return statusText;
            }

            set
            {
                Set(ref statusText, value, "StatusText");
            }
        }

        public TestCircle TestCircle
        {
            get
            {
                return testCircle;
            }

            set
            {
                Set(ref testCircle, value, "TestCircle");
            }
        }

        public bool ToggleCommunicationEnabled
        {
            get
            {
                return toggleCommunicationEnabled;
            }

            set
            {
                Set(ref toggleCommunicationEnabled, value, "ToggleCommunicationEnabled");
            }
        }

        public string ToggleCommunicationText
        {
            get
            {
                return toggleCommunicationText;
            }

            set
            {
                Set(ref toggleCommunicationText, value, "ToggleCommunicationText");
            }
        }

        public Unit Unit
        {
            get
            {
                return unit;
            }

            set
            {
                Set(ref unit, value, "Unit");
                // UnitText has no setter of its own, so it is announced here whenever Unit is
                // assigned. Without this call, a view would keep showing the old unit number.
                OnPropertyChanged("UnitText");
            }
        }

        public string UnitText
        {
            get
            {
                // The unit number shown is one-based: the enum is cast to byte and incremented, so
                // a Unit with underlying value 0 gives "1" and value 2 gives "3", inserted into
                // the Unit_Num resource format.
                return String.Format(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unit_Num, ((byte)(Unit) + 1).ToString());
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

        public bool ValuesEnabled
        {
            get
            {
                return valuesEnabled;
            }

            set
            {
                Set(ref valuesEnabled, value, "ValuesEnabled");
            }
        }

        // IProgressReporter implementation

        public bool Canceled { get; set; }

        /// <summary>
        /// Canceled above is a plain auto-property and raises no change notification. MaxProgress,
        /// Progress, ProgressText and Style below do raise notifications, so a bound progress
        /// display follows each write an operation makes through IProgressReporter.
        /// </summary>
        public int MaxProgress
        {
            get
            {
                return maxProgress;
            }

            set
            {
                Set(ref maxProgress, value, "MaxProgress");
            }
        }

        /// <summary>
        /// Progress is not clamped against MaxProgress; the two are stored independently.
        /// </summary>
        public int Progress
        {
            get
            {
                return progress;
            }

            set
            {
                Set(ref progress, value, "Progress");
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

        /// <summary>
        /// When this object is the reporter given to the IR firmware task, the task's connect step
        /// sets this to Marquee while the port opens.
        /// </summary>
        public ProgressStyle Style
        {
            get
            {
                return style;
            }

            set
            {
                Set(ref style, value, "Style");
            }
        }
    }
}
