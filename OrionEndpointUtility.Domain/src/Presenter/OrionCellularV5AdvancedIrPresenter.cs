/*
 * Drives the advanced IR page for a V5 cellular endpoint. The constructor binds the view to the
 * page's own view model and listens for the set-date and set-register events. Display copies
 * values from the IR programming page's cache into that model. Each event then runs one IR command
 * through the device manager. Display must run before either event fires, because the commands
 * read the serial number and unit from the stored irViewModel.
 */
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    public class OrionCellularV5AdvancedIrPresenter : BasePresenter
    {
        private IOrionCellularV5AdvancedIrPage view;
        private IDeviceManager deviceManager;
        private ITextDialogDisplayer textDialogDisplayer;
        private OrionCellularV5AdvancedIrViewModel model;
        private EndpointUtilitySettings settings;
        private OrionIRProgrammingPageViewModel irViewModel;

        public OrionCellularV5AdvancedIrPresenter(IOrionCellularV5AdvancedIrPage view, IDeviceManager deviceManager, ITextDialogDisplayer textDialogDisplayer, OrionCellularV5AdvancedIrViewModel model, EndpointUtilitySettings settings)
        {
            this.view = view;
            this.deviceManager = deviceManager;
            this.model = model;
            this.settings = settings;
            this.textDialogDisplayer = textDialogDisplayer;

            // The view synchronizes the model and serves as its binding source. The handlers
            // subscribed here are removed in DisposeManaged.
            model.Synchronizer = view;
            view.DataContext = model;
            view.SetDate += OnViewSetDate;
            view.SetRegister += OnSetRegister;
        }

        /// <summary>
        /// The parameter shadows the field: here model is the IR programming page's view model, and
        /// this.model is this page's own.
        /// </summary>
        public void Display(OrionIRProgrammingPageViewModel model)
        {
            this.irViewModel = model;
            this.model.FirmwareVersion = model.Get<string>("FirmwareVersion");
            this.model.DateTimeValue = model.Get<DateTime>("CurrentTime");
            Status extStatus = model.Get<Status>("ExtendedStatus");
            // A BASIC or V5 basic endpoint type counts as RTR. Every other type, including the V3
            // basic type, leaves this false.
            this.model.RegisterTypeIsRtr = (extStatus.EndpointType == EndpointType.BASIC || extStatus.EndpointType == EndpointType.BASIC_V5);
            this.model.Title = String.Format(Resources.ORION_LTE_ADV_IR_SN, model.SerialNumber);
            this.model.ActionsEnabled = true;
            // The register-type controls are shown only in engineering mode.
            this.model.RegisterTypeVisible = settings.EngineeringMode;
            this.view.Display();
        }

        /// <summary>
        /// Disables the page's actions, then runs an outer IRCommand whose callback runs a second
        /// command carrying the cached serial number, unit and action. Actions are re-enabled once
        /// Execute returns. The outer callback ignores suspendedComs, so action gets its
        /// communications object only through the inner command.
        /// </summary>
        private void ExecuteIRCommand(Action<IOrionCellularV5IRCommunications> action)
        {
            model.ActionsEnabled = false;
            deviceManager.Execute(textDialogDisplayer, view, new IRCommand(suspendedComs =>
            {
                deviceManager.Execute(textDialogDisplayer, view, new OrionCellularV5EnsureSerialNumberIRCommand(irViewModel.Get<uint>("SerialNumber"), irViewModel.Unit, textDialogDisplayer, view, action), () => { });
            }));
            model.ActionsEnabled = true;
        }

        private void OnViewSetDate(object sender, EventArgs e)
        {
            ExecuteIRCommand(coms =>
            {
                // Writes the current UTC time. A refusal throws with the resource message;
                // otherwise the endpoint's time is read back, so the page shows the value the
                // endpoint actually holds.
                if (coms.SetCurrentTime(DateTime.UtcNow) != SetResponse.Ok)
                {
                    throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                }
                else
                {
                    model.DateTimeValue = coms.GetCurrentTime();
                }
            });
        }

        public void OnSetRegister(object sender, EventArgs e)
        {
            ExecuteIRCommand(coms =>
            {
                // The encoder flag selects Encoded; otherwise the meter mode is set to pulse
                // input.
                MeterMode mode = model.RegisterTypeIsEncoder ? MeterMode.Encoded : MeterMode.PulseInput;
                if (coms.SetMeterMode(mode) != SetResponse.Ok)
                {
                    throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                }
            });
        }

        protected override void DisposeManaged()
        {
            // The null check makes a repeated dispose do nothing. Handlers are detached before the
            // view is disposed and released.
            if (view != null)
            {
                view.SetDate -= OnViewSetDate;
                view.SetRegister -= OnSetRegister;
                view.SafeDispose();
                view = null;
            }
        }
    }
}
