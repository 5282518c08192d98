/*
 * Drives the endpoint's advanced RF dialog: the constructor subscribes to the view's button
 * events, Display builds a fresh view model for one serial number and binds it, and each handler
 * fills one part of that model. Handlers that query the endpoint pass a lambda to AttemptAction,
 * which disables the dialog's actions while the device manager runs an OrionMETransceiverCommand.
 * A lambda that receives a null reply or a failed acknowledgement throws an ApplicationException
 * carrying a resource message. Display must run before any view event fires, because every handler
 * reads the model it creates. DisposeManaged detaches the handlers and separates the model from
 * the view.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    using CalvaVo.FieldSoftware.Orion;
    using CalvaVo.FieldSoftware.Presenter;
    using CalvaVo.FieldSoftware.View;
    using System;
    using OrionEndpointUtility.Properties;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
    using CalvaVo.FieldSoftware.Orion.Presenter;

    /// <summary>
    /// Defines the <see cref="OrionMERFAdvancedDialogPresenter" />.
    /// </summary>
    public class OrionMERFAdvancedDialogPresenter : BasePresenter
    {
        private IOrionMERFAdvancedDialog view;
        private IDeviceManager deviceManager;
        private ITextDialogDisplayer textDialogDisplayer;
        /// <summary>
        /// Called once per viewing of the extended status, so each viewing gets its own presenter,
        /// which is disposed when that viewing ends.
        /// </summary>
        private Func<ExtendedStatusFormPresenter> extendedStatusFormPresenterFactory;

        /// <summary>
        /// Null until Display runs; replaced on each Display call and shared by every handler.
        /// </summary>
        private OrionMERFAdvancedDialogViewModel model;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrionMERFAdvancedDialogPresenter"/> class.
        /// </summary>
        /// <param name="view">The view <see cref="IOrionMERFAdvancedDialog"/>.</param>
        /// <param name="deviceManager">The device manager.</param>
        /// <param name="textDialogDisplayer">The text dialog displayer.</param>
        /// <param name="extendedStatusFormPresenterFactory">The extended status form presenter factory.</param>
        public OrionMERFAdvancedDialogPresenter(IOrionMERFAdvancedDialog view, 
            IDeviceManager deviceManager, 
            ITextDialogDisplayer textDialogDisplayer, 
            Func<ExtendedStatusFormPresenter> extendedStatusFormPresenterFactory) 
        {
            this.view = view;
            this.deviceManager = deviceManager;
            this.textDialogDisplayer = textDialogDisplayer;
            this.extendedStatusFormPresenterFactory = extendedStatusFormPresenterFactory;
            // Applies the resource culture to the view so its text matches the formatted resource
            // strings used below.
            view.ChangeCulture(Resources.Culture);
            view.GetDateTime += this.OnGetDateTime;
            view.GetExtendedStatus += this.OnGetExtendedStatus;
            view.GetFirmwareVersion += this.OnGetFirmwareVersion;
            view.GetFlowRateStudyResults += this.OnGetFlowRateStudyResults;
            view.GetLocation += this.OnGetLocation;
            view.StartFlowRateStudy += this.OnStartFlowRateStudy;
            view.SaveFlowRateStudyResults += this.OnSaveFlowRateStudyResults;
            view.ViewExtendedStatus += this.OnViewExtendedStatus;
        }

        /// <summary>
        /// Shared wrapper for every endpoint query: actions are turned off before the command runs
        /// and back on after Execute returns.
        /// </summary>
        private void AttemptAction(Action<IOrionMeRFCommunications> action)
        {
            this.model.ActionsEnabled = false;
            this.deviceManager.Execute(this.textDialogDisplayer, this.view, new OrionMETransceiverCommand(action));
            this.model.ActionsEnabled = true;
        }

        /// <summary>
        /// The display.
        /// </summary>
        /// <param name="serialNumber">The serial number <see cref="uint"/>.</param>
        public void Display(uint serialNumber) 
        {
            this.model = new OrionMERFAdvancedDialogViewModel();
            this.model.SerialNumber = serialNumber;
            // Serial numbers of nine or more digits mark a V5 endpoint: 100000000 gets the LTE
            // title, 99999999 gets the ME title.
            this.model.IsV5Endpoint = serialNumber > 99999999;
            this.model.Title = model.IsV5Endpoint ? string.Format(Resources.ORION_LTE_ADV_RF_SN, serialNumber) : string.Format(Resources.ORION_ME_ADV_RF_SN, serialNumber);
            // The view becomes the model's synchronizer; DisposeManaged later swaps it out.
            this.model.Synchronizer = view;
            this.view.DataContext = this.model;
            this.view.Display();
        }

        private void OnGetDateTime(object sender, EventArgs e) 
        {
            this.AttemptAction((coms) => 
            {
                // Cleared first so a time from an earlier read is not left showing if this read
                // fails.
                this.model.EndpointTime = null;
                var config = coms.GetMobileConfiguration(this.model.SerialNumber);

                if (config != null)
                {
                    // The endpoint's previous date and time is converted to local time for
                    // display.
                    this.model.EndpointTime = config.EndpointPreviousDateTime.Value.ToLocalTime();    
                }
                else
                {
                    throw new ApplicationException(Resources.Unable_to_communicate_to_endpoint);
                }
            });
        }

        private void OnGetExtendedStatus(object sender, EventArgs e) 
        {
            this.AttemptAction((coms) => 
            {
                // The view button stays hidden unless this read returns a status.
                this.model.ViewExtendedStatusVisible = false;
                this.model.ExtendedStatus = coms.GetExtendedStatus(this.model.SerialNumber);

                if (this.model.ExtendedStatus != null)
                {
                    this.model.ViewExtendedStatusVisible = true;
                    // Opens the extended status form right away, through the view's Invoke, once
                    // the status has been read.
                    this.view.Invoke(() => this.OnViewExtendedStatus(sender, e));
                }
                else
                {
                    throw new ApplicationException(Resources.Unable_to_communicate_to_endpoint);
                }
            });
        }

        private void OnGetFirmwareVersion(object sender, EventArgs e) 
        {
            this.AttemptAction((coms) => 
            {
                // Blanked before the query so a failed read leaves no old version showing.
                this.model.FirmwareVersion = string.Empty;
                var fwVersion = coms.GetVersion(this.model.SerialNumber);
                
                if (fwVersion != null)
                {
                    this.model.FirmwareVersion = fwVersion.ToString();
                }
                else
                {
                    throw new ApplicationException(Resources.Unable_to_communicate_to_endpoint);
                }
            });
        }

        private void OnGetFlowRateStudyResults(object sender, EventArgs e) 
        {
            this.AttemptAction((coms) => 
            {
                this.model.FlowStudyResult = coms.GetFlowRateStudyResults(this.model.SerialNumber);

                if (this.model.FlowStudyResult != null)
                {
                    // Saving becomes possible only after a non-null result has been read.
                    this.model.SaveFlowRateStudyResultsEnabled = true;
                    // The serial number is stamped onto the result so the saved record names its
                    // endpoint.
                    this.model.FlowStudyResult.SerialNumber = this.model.SerialNumber;
                }
                else
                {
                    throw new ApplicationException(Resources.Unable_to_communicate_to_endpoint);
                }
            });
        }

        private void OnGetLocation(object sender, EventArgs e)
        {
            this.AttemptAction((coms) => 
            {
                this.model.Location = string.Empty;
                var GPSCoordinates = coms.GetGPSCoordinates(this.model.SerialNumber);

                if (GPSCoordinates != null)
                {
                    if (GPSCoordinates.IsValid)
                    {
                        // Formats as latitude/longitude, with "?" for a missing part, e.g.
                        // latitude 45.1 and no longitude gives "45.1/?".
                        this.model.Location = string.Format("{0}/{1}", GPSCoordinates.Latitude.HasValue ? GPSCoordinates.Latitude.ToString() : "?", GPSCoordinates.Longitude.HasValue ? GPSCoordinates.Longitude.ToString() : "?");
                    }
                    else
                    {
                        // A reply that is not valid is shown as the not-set text rather than as
                        // coordinates.
                        this.model.Location = Resources.Not_Set;
                    }
                }
                else
                {
                    throw new ApplicationException(Resources.Unable_to_communicate_to_endpoint);
                }
            });
        }

        /// <summary>
        /// Writes a local file instead of talking to the endpoint, so it handles its own enabling
        /// and errors instead of using AttemptAction.
        /// </summary>
        private void OnSaveFlowRateStudyResults(object sender, EventArgs e) 
        {
            this.model.ActionsEnabled = false;

            try
            {
                // The target is RecFlowStudy.xml inside an ORION folder under the user's Documents
                // folder.
                var outputfile = new string[] { Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "RecFlowStudy.xml" }.EnsureFileLocation();
                // Passes the last result read from the endpoint to AppendFile on that location.
                outputfile.AppendFile(this.model.FlowStudyResult);
                // Disabled after a successful save, so the same result cannot be saved again until
                // another one is read.
                this.model.SaveFlowRateStudyResultsEnabled = false;
                this.textDialogDisplayer.ShowOn(this.view, string.Format(Resources.Your_flow_rate_study_data_has_been_saved_to_the_file, outputfile.ToString()), Resources.Success);
            }
            catch (Exception ex)
            { 
                // Any failure is reported with its message and stack trace instead of leaving this
                // handler.
                this.textDialogDisplayer.ShowOn(this.view, string.Format(Resources.An_unexpected_error_was_encountered_saving_your_Flow_Rate_Study, Environment.NewLine, ex.Message, ex.StackTrace), Resources.Unexpected_Error_Encountered);
            }

            // Reached after success and after a caught failure alike, so actions are re-enabled in
            // both cases.
            this.model.ActionsEnabled = true;
        }

        private void OnStartFlowRateStudy(object sender, EventArgs e) 
        {
            this.AttemptAction((coms) => 
            {
                var Response = coms.StartFlowRateStudy(this.model.SerialNumber);

                // Only a Success acknowledgement counts; any other response ends in the
                // unable-to-start error.
                if (Response == AcknowledgementResponse.Success)
                {
                    this.textDialogDisplayer.ShowOn(this.view, Resources.Your_endpoint_has_successfully_begun_its_Flow_Rate_Study, Resources.Success);
                }
                else
                {
                    throw new ApplicationException(Resources.Unable_to_start_flow_rate_study);
                }
            });
        }

        private void OnViewExtendedStatus(object sender, EventArgs e) 
        {
            using (var presenter = this.extendedStatusFormPresenterFactory())
            {
                // Shows the status held in the model, which is null until a successful read.
                presenter.Display(this.model.SerialNumber, this.model.ExtendedStatus);
            }
        }

        #region Base Entity Members

        /// <summary>
        /// The DisposeManaged.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (this.view != null)
            {
                this.view.GetDateTime -= this.OnGetDateTime;
                this.view.GetExtendedStatus -= this.OnGetExtendedStatus;
                this.view.GetFirmwareVersion -= this.OnGetFirmwareVersion;
                this.view.GetFlowRateStudyResults -= this.OnGetFlowRateStudyResults;
                this.view.GetLocation -= this.OnGetLocation;
                this.view.StartFlowRateStudy -= this.OnStartFlowRateStudy;
                this.view.SaveFlowRateStudyResults -= this.OnSaveFlowRateStudyResults;

                // The view's data context is set to the view model's type object in place of the
                // model instance.
                this.view.DataContext = typeof(OrionMERFAdvancedDialogViewModel);

                this.view.SafeDispose();
                this.view = null;
            }

            if (this.model != null)
            {
                // Replaces the view as the model's synchronizer so the model no longer refers to
                // the disposed view.
                this.model.Synchronizer = NullSynchronizer.Instance;
                this.model = null;
            }
        }
        #endregion
    }
}
