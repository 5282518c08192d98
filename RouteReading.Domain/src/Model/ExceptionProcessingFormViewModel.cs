/*
 * Holds the state of a form for handling an exceptional read on one service. The constructor turns
 * the service's nullable previous read and raw-reading limits into display strings, and sets the
 * title and current read. The visibility flags, read-only flag, accepted flag and trouble code are
 * left at their defaults for the caller to set. Every property except RevertManualEntryData goes
 * through the base class's Set.
 */
using System;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    /// <summary>
    /// View model for exception processing of a read: thresholds, tamper state, trouble code and
    /// the choice to accept the previous read.
    /// </summary>
    public class ExceptionProcessingFormViewModel : SynchronizedBaseEntity
    {
        private bool acceptPreviousReadEnabled;
        private Service currentService;
        private bool isReadingReadOnly;
        private string previousReading;
        private bool previousReadingAccepted;
        private string read;
        private string signalTamperText;
        private bool tamperConditionVisible;
        private string thresholdHigh;
        private string thresholdLow;
        private string thresholdPrevious;
        private bool thresholdPreviousVisible;
        private bool thresholdsVisible;
        private string title;
        /// <summary>
        /// Null until a trouble code is chosen, since the constructor never assigns it.
        /// </summary>
        private LookupItem troubleCode;

        /// <summary>
        /// The service's previous read and limits, as the form shows them.
        /// </summary>
        public ExceptionProcessingFormViewModel(Service service)
        {
            // The service is dereferenced at once, so a null service throws here. Assigning
            // through the properties rather than the fields sends each value through Set.
            CurrentService = service;
            // A missing previous read becomes an empty string rather than null; a previous read of
            // 1234 becomes "1234".
            PreviousReading = service.PreviousRead.HasValue ? service.PreviousRead.Value.ToString() : string.Empty;
            // Uses the same test as the line above, so accepting the previous read is enabled
            // exactly when PreviousReading is non-empty.
            AcceptPreviousReadEnabled = service.PreviousRead.HasValue;
            // A missing high or low limit becomes an empty string, so that threshold shows blank.
            ThresholdHigh = service.RawReadingHighLimit.HasValue ? service.RawReadingHighLimit.Value.ToString() : string.Empty;
            ThresholdLow = service.RawReadingLowLimit.HasValue ? service.RawReadingLowLimit.Value.ToString() : string.Empty;
            // Copies the already converted PreviousReading, so this must stay after it is set;
            // moved earlier, it would copy null.
            ThresholdPrevious = PreviousReading;
            Title = service.AccountId;
            // IsReadingReadOnly, PreviousReadingAccepted, TamperConditionVisible,
            // ThresholdsVisible and ThresholdPreviousVisible all start false here.
            Read = service.Reading;
        }

        public bool AcceptPreviousReadEnabled
        {
            get
            {
                return this.acceptPreviousReadEnabled;
            }

            set
            {
                this.Set(ref this.acceptPreviousReadEnabled, value);
            }
        }

        public Service CurrentService
        {
            get
            {
                return this.currentService;
            }

            set
            {
                this.Set(ref this.currentService, value);
            }
        }

        public bool IsReadingReadOnly
        {
            get
            {
                return this.isReadingReadOnly;
            }

            set 
            {
                this.Set(ref this.isReadingReadOnly, value);                
            }
        }

        public string PreviousReading
        {
            get
            {
                return this.previousReading;
            }

            set
            {
                this.Set(ref this.previousReading, value);
            }
        }

        public bool PreviousReadingAccepted
        {
            get
            {
                return this.previousReadingAccepted;
            }
            set
            {
                this.Set(ref this.previousReadingAccepted, value);
            }
        }

        public string Read
        {
            get
            {
                return this.read;
            }

            set
            {
                // Passes the property name as a string, as SignalTamperText does, so keep the
                // string matching if the property is renamed.
                this.Set(ref this.read, value, "Read");
            }
        }

        /// <summary>
        /// A plain property with no change notification; the caller supplies the action that undoes
        /// a manual entry.
        /// </summary>
        public Action RevertManualEntryData { get; set; }

        public string SignalTamperText
        {
            get
            {
                return this.signalTamperText;
            }

            set
            {
                this.Set(ref this.signalTamperText, value, "SignalTamperText");
            }
        }

        public bool TamperConditionVisible
        {
            get
            {
                return this.tamperConditionVisible;
            }

            set
            {
                this.Set(ref this.tamperConditionVisible, value);
            }
        }

        public string ThresholdHigh
        {
            get
            {
                return this.thresholdHigh;
            }

            set
            {
                this.Set(ref this.thresholdHigh, value);
            }
        }

        public string ThresholdLow
        {
            get
            {
                return this.thresholdLow;
            }

            set
            {
                this.Set(ref this.thresholdLow, value);
            }
        }

        public string ThresholdPrevious
        {
            get
            {
                return this.thresholdPrevious;
            }
            set
            {
                this.Set(ref this.thresholdPrevious, value);
            }
        }

        public bool ThresholdPreviousVisible
        {
            get
            {
                return this.thresholdPreviousVisible;
            }

            set
            {
                this.Set(ref this.thresholdPreviousVisible, value);
            }
        }

        public bool ThresholdsVisible
        {
            get
            {
                return this.thresholdsVisible;
            }

            set
            {
                this.Set(ref this.thresholdsVisible, value);
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.Set(ref this.title, value);
            }
        }

        public LookupItem TroubleCode
        {
            get
            {
                return this.troubleCode;
            }

            set
            {
                this.Set(ref this.troubleCode, value);
            }
        }
    }
}
