/*
 * Builds a display model for an advanced IR dialog from an already-read programming page model.
 * The constructor copies the title, firmware, meter type, GPS and time into fields once, so later
 * changes on the page model do not reach this object. Two properties are computed from others:
 * FlowStudySaveEnabled from the actions switch, and FlowRateResultsVisible from the flow study
 * result. Their setters raise change notices for the computed property so bound views refresh it.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
	using System;
	using Orion;
	using Resx = Properties.Resources;


	public class OrionMEIRAdvancedDialogViewModel : SynchronizedBaseEntity
	{
		private bool actionsEnabled;
        private string batteryStatus;
        private string dateTimeStatus;
        private FlowRateResults flowStudyResult;
        private bool flowStudySaveEnabled;
        private string firmwareVersion;
        private string gpsLocation;
        private string meterType;
        private string title;
		

		/// <summary>
		/// Each value is pulled by a string key from the page model and formatted once;
		/// BatteryStatus is not filled here and stays null until set.
		/// </summary>
		public OrionMEIRAdvancedDialogViewModel(OrionIRProgrammingPageViewModel irViewModel)
		{
			IRViewModel = irViewModel;
			actionsEnabled = true;
			title = string.Format(Resx.ORION_ME_ADV_IR_SN, irViewModel.SerialNumber);
			firmwareVersion = irViewModel.Get<FirmwareVersion>("FirmwareVersion").ToString();
			// The serial number must convert to a uint here; ToShortName uses it only for RTR
			// endpoints, where a value above 99999999 yields "NUP" rather than "RTR".
			meterType = irViewModel.Get<Status>("ExtendedStatus").ToShortName(irViewModel.SerialNumber.ToUInt32().Value);
			gpsLocation = irViewModel.Get<GPSCoordinates>("GPSLocation").ToString();
			// ToLocalTime leaves a Local-kind value as is and treats an Unspecified one as UTC;
			// ToString then formats with the current culture.
			dateTimeStatus = irViewModel.Get<DateTime>("CurrentTime").ToLocalTime().ToString();
		}


        #region Public Properties

        public bool ActionsEnabled
        {
            get
            {
                return actionsEnabled;
            }

            set
            {
                this.Set(ref actionsEnabled, value, "ActionsEnabled");
				// FlowStudySaveEnabled is computed from this flag, so its change notice is raised
				// too.
				OnPropertyChanged("FlowStudySaveEnabled");
            }
        }

        public string BatteryStatus
        {
            get
            {
                return batteryStatus;
            }

            set
            {
                this.Set(ref batteryStatus, value, "BatteryStatus");
            }
        }

        public string DateTimeStatus
        {
            get
            {
                return dateTimeStatus;
            }

            set
            {
                this.Set(ref dateTimeStatus, value, "DateTimeStatus");
            }
        }

        public FlowRateResults FlowStudyResult
        {
            get
            {
                return this.flowStudyResult;
            }

            set
            {
                this.Set(ref this.flowStudyResult, value, "FlowStudyResult");
                // The visibility flag has no setter of its own, so its notice is raised whenever
                // the result changes.
                OnPropertyChanged("FlowRateResultsVisible");
            }
        }

        public bool FlowStudySaveEnabled
        {
            get
            {
                // A stored true still reads as false while actions are disabled; for example
                // stored true with ActionsEnabled false returns false.
                return actionsEnabled && this.flowStudySaveEnabled;
            }

            set
            {
                this.Set(ref this.flowStudySaveEnabled, value, "FlowStudySaveEnabled");
            }
        }

        /// <summary>
        /// Computed from FlowStudyResult, and raised when that result changes.
        /// </summary>
        public bool FlowRateResultsVisible
        {
            get
            {
                // Hidden both when no result has been set and when the result reports IsEmpty.
                return this.FlowStudyResult != null && !this.FlowStudyResult.IsEmpty;
            }
        }


        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }

            set
            {
                this.Set(ref firmwareVersion, value, "FirmwareVersion");
            }
        }

        public string GpsLocation
        {
            get
            {
                return gpsLocation;
            }

            set
            {
                this.Set(ref gpsLocation, value, "GpsLocation");
            }
        }

        /// <summary>
        /// The source page model, set by the constructor; a plain auto-property that raises no
        /// change notice.
        /// </summary>
        public OrionIRProgrammingPageViewModel IRViewModel
        {
            get;
            set;
        }

        public string MeterType
        {
            get
            {
                return meterType;
            }

            set
            {
                this.Set(ref meterType, value, "MeterType");
            }
        }

        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                this.Set(ref this.title, value, "Title");
            }
        }

        #endregion Public Properties
    }
}
