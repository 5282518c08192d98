/*
 * Holds the display state of one account page: the current service, its display fields, the
 * entered read, threshold texts, and the visible and enabled flags for the message, exception and
 * work item controls. Most properties keep a private field and write it through the base class
 * Set. HasDisplayedException, IsDisplayingPopup, RevertManualEntryData and SuppressServiceUpdates
 * are plain auto-properties that skip Set. The constructor stores the drive circles and settings,
 * then fills everything else from the service through UpdateFrom.
 */
using CalvaVo.FieldSoftware.Model;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    using CalvaVo.FieldSoftware;

    public partial class AccountPageViewModel : SynchronizedBaseEntity
    {
        private Service currentService;
        private IEnumerable<DisplayField> displayFieldModels;
        private bool isReadingReadOnly;
        private bool messageButtonVisible;
        private string read;
        private string thresholdHigh;
        private string thresholdLow;
        private string thresholdPrevious;
        private bool thresholdsVisible;
        private bool previousReadVisible;
        private string viewExceptionText;
        private bool viewExceptionVisible;
        private bool viewWorkItemsEnabled;
        private bool viewWorkItemsVisible;
        private Color workItemsButtonColor;
        /// <summary>
        /// Drive circles and settings are kept only in private fields; no property in this class
        /// exposes them.
        /// </summary>
        private IEnumerable<GasDriveCircle> driveCircles;
        private RouteReadingSettings settings;

        public AccountPageViewModel(Service service, IEnumerable<GasDriveCircle> driveCircles, RouteReadingSettings settings)
        {
            // Both fields are assigned before UpdateFrom runs, so they already hold the passed
            // values during that call.
            this.driveCircles = driveCircles;
            this.settings = settings;
            this.UpdateFrom(service);
        }

        public Service CurrentService
        {
            get
            {
                return this.currentService;
            }
            set
            {
                Set(ref this.currentService, value);
            }
        }

        public IEnumerable<DisplayField> DisplayFields
        {
            get
            {
                return this.displayFieldModels;
            }
            set
            {
                Set(ref this.displayFieldModels, value);
            }
        }

        public bool HasDisplayedException { get; set; }

        public bool IsDisplayingPopup { get; set; }

        public bool IsReadingReadOnly
        {
            get
            {
                return this.isReadingReadOnly;
            }
            set
            {
                Set(ref this.isReadingReadOnly, value);
            }
        }

        public bool MessageButtonVisible
        {
            get
            {
                return this.messageButtonVisible;
            }
            set
            {
                Set(ref this.messageButtonVisible, value);
            }
        }

        /// <summary>
        /// Read is held as text exactly as assigned, including an empty or partial entry; this
        /// class does no parsing or range check on it.
        /// </summary>
        public string Read
        {
            get
            {
                return this.read;
            }
            set
            {
                Set(ref this.read, value);                              
            }
        }

        /// <summary>
        /// Null until someone assigns it, because neither the constructor nor any setter here gives
        /// it a value; check for null before invoking it.
        /// </summary>
        public Action RevertManualEntryData { get; set; }

        /// <summary>
        /// A plain flag with no logic in this class; assigning it goes through no Set call, unlike
        /// the backing-field properties.
        /// </summary>
        public bool SuppressServiceUpdates { get; set; }

        /// <summary>
        /// Threshold values are held as strings exactly as assigned; this class neither parses nor
        /// compares them, so ThresholdLow and ThresholdHigh are never checked against each other.
        /// </summary>
        public string ThresholdHigh
        {
            get
            {
                return this.thresholdHigh;
            }
            set
            {
                Set(ref this.thresholdHigh, value);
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
                Set(ref this.thresholdLow, value, "ThresholdHigh");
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
                Set(ref this.thresholdPrevious, value);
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
                Set(ref this.thresholdsVisible, value);
            }
        }

        public bool PreviousReadVisible
        {
            get
            {
                return this.previousReadVisible;
            }
            set
            {
                Set(ref this.previousReadVisible, value);
            }
        }

        /// <summary>
        /// ViewExceptionText and ViewExceptionVisable are separate properties, and neither setter
        /// changes the other, so showing the text needs both to be set.
        /// </summary>
        public string ViewExceptionText
        {
            get
            {
                return this.viewExceptionText;
            }
            set
            {
                Set(ref this.viewExceptionText, value);
            }
        }

        public bool ViewExceptionVisable
        {
            get
            {
                return this.viewExceptionVisible;
            }
            set
            {
                Set(ref this.viewExceptionVisible, value);
            }
        }

        public bool ViewWorkItemsEnabled
        {
            get
            {
                return this.viewWorkItemsEnabled;
            }
            set
            {
                Set(ref this.viewWorkItemsEnabled, value);
            }
        }

        public bool ViewWorkItemsVisible
        {
            get
            {
                return this.viewWorkItemsVisible;
            }
            set
            {
                Set(ref this.viewWorkItemsVisible, value);
            }
        }

        /// <summary>
        /// Color is a value type, so until it is assigned this holds the default, which is
        /// Color.Empty.
        /// </summary>
        public Color WorkItemsButtonColor
        {
            get
            {
                return this.workItemsButtonColor;
            }
            set
            {
                Set(ref this.workItemsButtonColor, value);
            }
        }
    }
}
