/*
 * Two work item displays for the endpoint form. The presenter builds a fresh view model from a
 * Service in Display, binds it to the view and answers the view's SyncClock event. After the user
 * confirms, it stamps the current UTC time into the service's mobile configuration, sends that
 * configuration to the endpoint, and, when a configuration comes back, stores it and persists the
 * sync state. OnSyncClock uses the model that Display creates, so Display must run first. The
 * blocking wrapper builds a display from a factory, runs it on the view's thread, waits for it to
 * finish and rethrows any failure on the calling thread.
 */
using System;
using System.Threading;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class EndpointInformationWorkItemFormPresenter : CalvaVo.FieldSoftware.Presenter.BasePresenter, IWorkItemResultDisplay
    {
        private IEndpointInformationWorkItemForm view;

        private IOrionMeRFCommunications communications;

        private IRouteReadingDataService dataService;

        private ITextDialogDisplayer textDialogDisplayer;

        private EndpointInformationWorkItemFormViewModel model;

        public EndpointInformationWorkItemFormPresenter(IEndpointInformationWorkItemForm view, IOrionMeRFCommunications communications, IRouteReadingDataService dataService, ITextDialogDisplayer textDialogDisplayer)
        {
            this.view = view;
            this.communications = communications;
            this.dataService = dataService;
            this.textDialogDisplayer = textDialogDisplayer;

            // This handler is removed again in DisposeManaged.
            this.view.SyncClock += this.OnSyncClock;
        }

        public void OnSyncClock(object sender, EventArgs e)
        {
            // Actions stay disabled during the dialog and the radio exchange. The line at the end
            // of the method enables them again whether the user answered No or no configuration
            // came back.
            this.model.ActionsEnabled = false;
            if (this.textDialogDisplayer.ShowOn(this.view, Resources.Confirm_Clock_Sync_Text, Resources.Confirm_Clock_Sync_Caption, TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                this.model.CurrentService.MobileConfiguration.EndpointPreviousDateTime = DateTime.UtcNow;
                var result = this.communications.SetMobileConfiguration(this.model.CurrentService.AmrSerialNumber.ToUInt32().Value, this.model.CurrentService.MobileConfiguration);

                // A null result leaves the model and the stored service unchanged.
                if (result != null)
                {
                    this.model.CurrentService.MobileConfiguration = result;
                    // Worked example: a returned time 2 minutes before now gives 2 < 5, so the
                    // service counts as synchronized; at 6 minutes it does not. A missing time
                    // defaults to DateTime.MinValue and fails the test.
                    this.model.CurrentService.IsEndpointTimeSynchronized = Math.Abs((result.EndpointPreviousDateTime.GetValueOrDefault() - DateTime.UtcNow).TotalMinutes) < 5;
                    this.model.EndpointTimeSynchronized = this.model.CurrentService.IsEndpointTimeSynchronized.GetValueOrDefault();
                    // Writes only these two columns of the service row, chosen by Id. The
                    // configuration is stored in its ToArray form.
                    this.dataService.ExecuteUpdate(
                        nameof(Service), 
                        this.model.CurrentService.Id, 
                        new System.Collections.Generic.KeyValuePair<string, object>(nameof(Service.MobileConfiguration), this.model.CurrentService.MobileConfiguration.ToArray()),
                        new System.Collections.Generic.KeyValuePair<string, object>(nameof(Service.IsEndpointTimeSynchronized), this.model.CurrentService.IsEndpointTimeSynchronized));
                }
            }

            this.model.ActionsEnabled = true;
        }

        public void Display(IWorkItemsForm view, Service service, WorkItemViewModel viewmodel)
        {
            // Each call starts a new model, so nothing from an earlier service carries over.
            this.model = new EndpointInformationWorkItemFormViewModel();
            this.model.Title = Resources.Endpoint_Configuration;
            this.model.CurrentService = service;
            this.model.ProfileInteval = service.MobileConfiguration.Interval.ToString();
            this.model.EndpointTimeSynchronized = service.IsEndpointTimeSynchronized.GetValueOrDefault();
            this.model.Synchronizer = this.view;

            this.view.DataContext = this.model;

            this.view.Display();
        }

        /// <summary>
        /// The null check makes a second disposal do nothing.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (this.view != null)
            {
                this.view.SyncClock -= this.OnSyncClock;
                this.view.SafeDispose();
                this.view = null;
            }
        }
    }

    public class BlockingWorkItemResultDisplay : IWorkItemResultDisplay, IDisposable
    {
        private Func<IWorkItemResultDisplay> toExecute;
        
        public BlockingWorkItemResultDisplay(Func<IWorkItemResultDisplay> toExecute)
        {
            this.toExecute = toExecute;
        }

        public void Display(IWorkItemsForm view, Service service, WorkItemViewModel viewmodel)
        {
            // The handle is set in the finally block, so the WaitOne below returns even when the
            // factory or Display throws.
            var waitHandle = new ManualResetEvent(false);
            Exception encountered = null;
            view.Invoke(() =>
            {
                try
                {
                    // The created display is disposed right after its Display returns, still on
                    // the view's thread.
                    using (IWorkItemResultDisplay display = this.toExecute.Invoke())
                    {
                        display.Display(view, service, viewmodel);
                    }
                }
                catch (Exception ex)
                {
                    encountered = ex;
                }
                finally
                {
                    waitHandle.Set();
                }
            });

            // Blocks the calling thread until the work on the view's thread has finished.
            waitHandle.WaitOne();

            if (encountered != null) 
            {
                // Rethrows the captured exception on the caller's thread.
                throw encountered;
            }
        }

        /// <summary>
        /// Holds nothing to release, because each display is disposed inside Display.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
