/*
 * Backs an advanced endpoint dialog with bindable values: identity and status data, an optional
 * flow-rate study result, and flags that gate which actions are available. Two properties are
 * derived rather than stored, so the setters of their inputs also raise the derived names:
 * FlowStudyResult announces FlowRateResultsVisible, and ActionsEnabled announces
 * SaveFlowRateStudyResultsEnabled. Actions start enabled.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    using System;

    using CalvaVo.FieldSoftware.Orion;

    public class OrionMERFAdvancedDialogViewModel
        : SynchronizedBaseEntity
    {
        /// <summary>
        /// Written through IsV5Endpoint on the next line, which passes its name to Set like every
        /// other stored property here.
        /// </summary>
        bool isV5Endpoint;
        public bool IsV5Endpoint { get { return this.isV5Endpoint; } set { this.Set(ref this.isV5Endpoint, value, "IsV5Endpoint"); } }

        private bool actionsEnabled;

        private DateTime? endpointTime;

        private Status extendedStatus;

        private string firmwareVersion;

        private FlowRateResults flowStudyResult;

        private string location;

        private bool saveFlowRateStudyResultsEnabled;

        private uint serialNumber;

        private string title;

        private bool viewExtendedStatusVisible;

        public bool ActionsEnabled
        {
            get
            {
                return this.actionsEnabled;
            }
            set
            {
                // The second notification is needed because SaveFlowRateStudyResultsEnabled is
                // computed from this field.
                this.Set( ref this.actionsEnabled, value, "ActionsEnabled" );
                this.OnPropertyChanged( "SaveFlowRateStudyResultsEnabled" );
            }
        }

        public DateTime? EndpointTime
        {
            get
            {
                return this.endpointTime;
            }
            set
            {
                this.Set( ref this.endpointTime, value, "EndpointTime" );
            }
        }

        public Status ExtendedStatus
        {
            get
            {
                return this.extendedStatus;
            }
            set
            {
                this.Set( ref this.extendedStatus, value, "ExtendedStatus" );
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return this.firmwareVersion;
            }
            set
            {
                this.Set( ref this.firmwareVersion, value, "FirmwareVersion" );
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
                this.Set( ref this.flowStudyResult, value, "FlowStudyResult" );
                // FlowRateResultsVisible has no backing field or setter, so this is the only place
                // in the class where its change is announced.
                this.OnPropertyChanged( "FlowRateResultsVisible" );
            }
        }

        public bool FlowRateResultsVisible
        {
            get
            {
                // The cast to object makes this a reference null check that skips any == operator
                // FlowRateResults may define; a null result or one reporting IsEmpty hides the
                // results.
                return (object)this.flowStudyResult != null && !this.flowStudyResult.IsEmpty;
            }
        }

        public string Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.Set( ref this.location, value, "Location" );
            }
        }

        public bool SaveFlowRateStudyResultsEnabled
        {
            get
            {
                // The stored flag is masked by ActionsEnabled: with
                // saveFlowRateStudyResultsEnabled true and actionsEnabled false this reads false,
                // and it reads true again as soon as actions are re-enabled, without the flag
                // being set again.
                return this.actionsEnabled && this.saveFlowRateStudyResultsEnabled;
            }
            // The setter stores only the requested flag, so a value written here can read back
            // differently while actions are disabled.
            set
            {
                this.Set( ref this.saveFlowRateStudyResultsEnabled, value, "SaveFlowRateStudyResultsEnabled" );
            }
        }

        public uint SerialNumber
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

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.Set( ref this.title, value, "Title" );
            }
        }

        public bool ViewExtendedStatusVisible
        {
            get
            {
                return this.viewExtendedStatusVisible;
            }
            set
            {
                this.Set( ref this.viewExtendedStatusVisible, value, "ViewExtendedStatusVisible" );
            }
        }

        public OrionMERFAdvancedDialogViewModel()
        {
            // Starting enabled means SaveFlowRateStudyResultsEnabled depends only on its own flag
            // until ActionsEnabled is cleared.
            this.actionsEnabled = true;
        }
    }
}
