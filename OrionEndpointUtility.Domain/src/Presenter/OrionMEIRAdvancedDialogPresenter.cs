/*
 * Drives an advanced infrared dialog that reads battery status and flow-rate study results from an
 * endpoint, starts a flow-rate study, sets the endpoint clock and sets a GPS location. Display
 * must run before any button handler, because it creates the model that every handler reads and
 * writes. Each endpoint action is a callback handed to ExecuteIRCommand, which runs it through the
 * device manager and disables the dialog's actions meanwhile. Results are written back into the
 * shared IR page view model and into display strings on this dialog's model.
 */
using System;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    public class OrionMEIRAdvancedDialogPresenter : BasePresenter
    {
        private IOrionMEIRAdvancedDialog view;
        private IDeviceManager deviceManager;
        private ITextDialogDisplayer textDialogDisplayer;
        /// <summary>
        /// Called once per GPS request, so each request gets a fresh GPS presenter that is disposed
        /// as soon as that request ends.
        /// </summary>
        private Func<GpsInputDialogPresenter> gpsInputPresenterFactory;
        /// <summary>
        /// Stays null until Display runs, and is set back to null on dispose.
        /// </summary>
        private OrionMEIRAdvancedDialogViewModel model;

        public OrionMEIRAdvancedDialogPresenter(
            IOrionMEIRAdvancedDialog view,
            IDeviceManager deviceManager,
            ITextDialogDisplayer textDialogDisplayer,
            Func<GpsInputDialogPresenter> gpsInputPresenterFactory
            )
        {
            this.view = view;
            this.deviceManager = deviceManager;
            this.textDialogDisplayer = textDialogDisplayer;
            this.gpsInputPresenterFactory = gpsInputPresenterFactory;

            view.ChangeCulture(Resources.Culture);

            view.GetBatteryStatus += OnGetBatteryStatus;
            view.GetFlowRateStudy += OnGetFlowRateStudy;
            view.SaveFlowRateStudy += OnSaveFlowRateStudyResults;
            view.SetDateTime += OnSetDateTime;
            view.SetGpsLocation += OnSetGpsLocation;
            view.StartFlowRateStudy += OnStartFlowRateStudy;
        }

        /// <summary>
        /// Runs one endpoint action inside an OrionMEEnsureSerialNumberIRCommand. That command is
        /// built from the serial number and unit held by the IR page view model, so the model must
        /// already be set. ActionsEnabled is cleared before the device manager call and set again
        /// after it returns.
        /// </summary>
        private void ExecuteIRCommand(Action<IOrionMeIRCommunications> comms)
        {
            model.ActionsEnabled = false;
            deviceManager.Execute(
                textDialogDisplayer,
                view,
               new OrionMEEnsureSerialNumberIRCommand(
                  model.IRViewModel.Get<uint>("SerialNumber"),
                  model.IRViewModel.Unit,
                  textDialogDisplayer,
                  view,
                  comms));
            model.ActionsEnabled = true;
        }

        private void OnGetBatteryStatus(object sender, EventArgs e)
        {
            ExecuteIRCommand(
              new Action<IOrionMeIRCommunications>((coms) =>
              {
                  model.BatteryStatus = coms.GetBatteryFuelGauge().ToString();
              }));
        }

        private void OnGetFlowRateStudy(object sender, EventArgs e)
        {
            ExecuteIRCommand(
              new Action<IOrionMeIRCommunications>((coms) =>
              {
                  // The read is scoped to the unit currently held by the IR page view model.
                  model.FlowStudyResult = coms.GetFlowRateStudy(model.IRViewModel.Unit);
                  // Save is offered only when the study returned data, so an empty result cannot
                  // be written to the file.
                  model.FlowStudySaveEnabled = !model.FlowStudyResult.IsEmpty;
              }));
        }

        private void OnSaveFlowRateStudyResults(object sender, EventArgs e)
        {
            model.ActionsEnabled = false;
            try
            {
                // Builds the target as Documents\ORION\RecFlowStudy.xml under the user's documents
                // folder, and the result is added to that file through AppendFile.
                var path = FileInfoExtensions.EnsureFileLocation(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "RecFlowStudy.xml");
                path.AppendFile(model.FlowStudyResult);
                // Save is switched off after a write, so the same result cannot be saved twice
                // unless a new study is read.
                model.FlowStudySaveEnabled = false;
                textDialogDisplayer.ShowOn(view, String.Format(Resources.Your_flow_rate_study_data_has_been_saved_to_the_file, path), Resources.Success, TextDialogButtons.OK);
            }
            catch (Exception ex)
            {
                // Any failure in building the path or writing the file is caught here. The user
                // sees the exception message and the stack trace instead of the dialog closing.
                textDialogDisplayer.ShowOn(
                  view,
                  String.Format(Resources.An_unexpected_error_was_encountered_saving_your_Flow_Rate_Study, Environment.NewLine, ex.Message, ex.StackTrace),
                  Resources.Unexpected_Error_Encountered,
                  TextDialogButtons.OK);
            }
            model.ActionsEnabled = true;
        }

        private void OnSetDateTime(object sender, EventArgs e)
        {
            ExecuteIRCommand(
              new Action<IOrionMeIRCommunications>((coms) =>
              {
                  // The clock is sent in UTC. A refusal throws, so nothing below runs and the
                  // model keeps its old time.
                  if (coms.SetCurrentTime(DateTime.UtcNow) != SetResponse.Success)
                  {
                      throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                  }
                  // The time is read back from the endpoint rather than reusing the value sent, so
                  // the page shows the clock the endpoint actually holds.
                  var newTime = coms.GetCurrentTime();
                  model.IRViewModel.Set<DateTime>("CurrentTime", newTime);
                  model.DateTimeStatus = newTime.ToLocalTime().ToString();
              }));
        }

        private void OnSetGpsLocation(object sender, EventArgs e)
        {
            // The using block disposes the GPS presenter even if Display throws.
            using (var presenter = this.gpsInputPresenterFactory())
            {
                var result = presenter.Display();
                // A null result leaves both the stored location and its display text unchanged.
                if (result != null)
                {
                    model.IRViewModel.Set<GPSCoordinates>("GPSLocation", result);
                    model.GpsLocation = result.ToString();
                }
            }
        }

        private void OnStartFlowRateStudy(object sender, EventArgs e)
        {
            // Starts false, and only the callback can set it to true, so the success dialog
            // appears only when the endpoint answered Success.
            var success = false;
            ExecuteIRCommand(
              new Action<IOrionMeIRCommunications>((coms) =>
              {
                  // Assigns the comparison result to success and tests it in one step. For
                  // example, a refused start sets success to false and then throws.
                  if (!(success = coms.StartFlowRateStudy() == SetResponse.Success))
                  {
                      throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                  }
              }));

            if (success)
            {
                textDialogDisplayer.ShowOn(view, Resources.Your_endpoint_has_successfully_begun_its_Flow_Rate_Study, Resources.Success, TextDialogButtons.OK);
            }
        }

        public void Display(OrionIRProgrammingPageViewModel irViewModel)
        {
            // Each Display call makes a new model around the given IR page view model, so no state
            // from an earlier showing carries over.
            model = new OrionMEIRAdvancedDialogViewModel(irViewModel);
            model.Synchronizer = view;
            view.DataContext = model;
            view.Display();
        }

        protected override void DisposeManaged()
        {
            if (model != null)
            {
                // Swaps in the null synchronizer before the model is released, so the model stops
                // routing updates through the view that is about to be disposed.
                model.Synchronizer = NullSynchronizer.Instance;
                model = null;
            }
            if (view != null)
            {
                view.GetBatteryStatus -= OnGetBatteryStatus;
                view.GetFlowRateStudy -= OnGetFlowRateStudy;
                view.SaveFlowRateStudy -= OnSaveFlowRateStudyResults;
                view.SetDateTime -= OnSetDateTime;
                view.StartFlowRateStudy -= OnStartFlowRateStudy;
                view.SafeDispose();
                view = null;
            }
        }
    }
}
