/*
 * Drives the RF detection page: it connects to the device manager and then walks a valve through a
 * forced refresh and a status read before opening the details page. Attach builds the menu and
 * queues OnStart on the thread pool; the Start button runs the same path again. Execute registers
 * OnPacketReceived with the protocol. Packet handling keeps a step field: a mobile message from
 * the entered endpoint triggers a forced valve update, and the update reply triggers a status
 * request. A 30-second one-shot timer reports a timeout. A status reply fills the shared
 * ValveDetailsViewModel and publishes a page change. Editing the serial number resets the step and
 * stops the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.MeRFCommands;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Presenter
{
    public class ESeriesOrionRFDetectionPagePresenter : BasePresenter, IPagePresenter
    {
        private IMenuHost host;
        private View.IESeriesOrionRFDetectionPage view;
        private IMediator mediator;
        private Model.ValveDetailsViewModel detailModel;
        private IDeviceManager deviceManager;
        private Model.RFDetectionPageViewModel viewModel;
        private ITransceiverProtocol protocol;
        private ICallback callback;
        private ITextDialogDisplayer textDialogDisplayer;
        private ValveDetectionStep status;
        private Timer statusTimeout;

        public ESeriesOrionRFDetectionPagePresenter(View.IESeriesOrionRFDetectionPage view, IMediator mediator, Model.ValveDetailsViewModel detailModel, ITextDialogDisplayer textDialogDisplayer, Func<string, IDeviceManager> deviceManagerFactory, Model.RFDetectionPageViewModel viewModel)
        {
            this.view = view;
            this.mediator = mediator;
            this.detailModel = detailModel;
            this.textDialogDisplayer = textDialogDisplayer;

            // The device manager is obtained from the factory by the "ORION ME" key; the same name
            // is passed again when connecting.
            this.deviceManager = deviceManagerFactory("ORION ME");

            this.viewModel = viewModel;
            // Start stays disabled until OnStart has tried to connect; Attach queues that attempt
            // on its own.
            this.viewModel.StartEnabled = false;
            this.viewModel.StartVisible = true;
            this.viewModel.Synchronizer = view;
            this.view.DataContext = this.viewModel;

            // Watches for serial number edits so a new endpoint restarts detection from
            // InitialLoad.
            viewModel.PropertyChanged += OnViewModelPropertyChanged;

            view.ChangeCulture(Properties.Resources.Culture);
            view.Start += OnStart;
        }

        public void Execute(ITransceiverProtocol protocol)
        {
            this.protocol = protocol;
            // The returned callback handle is kept so DisposeManaged can unregister it.
            this.callback = protocol.RegisterCallback(OnPacketReceived);
        }

        protected void OnPacketReceived(ParsedTransceiverReceivedPacket packet)
        {
            // The result is nullable; when it is null, no packet source matches it and every
            // packet is ignored.
            var endpointSerialNumber = viewModel.SerialNumber.ToUInt32();

            if (packet is MobileMessageReceivedPacket && packet.Source == endpointSerialNumber && endpointSerialNumber != null)
            {
                // First message from the endpoint: this starts the 30-second timer and requests a
                // forced valve update. The step moves to RefreshPending before the request is
                // sent.
                if (status == ValveDetectionStep.InitialLoad)
                {
                    viewModel.Status = "Waiting for valve refresh";
                    ResetTimeout();
                    status = ValveDetectionStep.RefreshPending;
                    new ValveRequestCommand(protocol).ForceValveUpdateAsync(endpointSerialNumber.Value);
                    return;
                }

                // A further endpoint message while the refresh is pending asks for status again,
                // without restarting the timer.
                if (status == ValveDetectionStep.RefreshPending)
                {
                    viewModel.Status = Properties.Resources.Waiting_for_valve_status;
                    new ValveRequestCommand(protocol).GetStatusAsync(endpointSerialNumber.Value);
                    return;
                }

                return;
            }

            if (packet is ValveReplyResponsePacket && packet.Source == endpointSerialNumber && endpointSerialNumber != null)
            {
                var valvePacket = packet as ValveReplyResponsePacket;

                // The forced update has been acknowledged, so the timer restarts for the status
                // request that follows.
                if (status == ValveDetectionStep.RefreshPending && valvePacket.ResponseId == ValveMessageType.ValveUpdate)
                {
                    viewModel.Status = Properties.Resources.Waiting_for_valve_status;
                    ResetTimeout();
                    new ValveRequestCommand(protocol).GetStatusAsync(endpointSerialNumber.Value);
                    return;
                }

                // A status reply is accepted in any step and ends detection.
                if (valvePacket.ResponseId == ValveMessageType.ValveStatus)
                {
                    StopTimeout();
                    detailModel.EndpointSerialNumber = endpointSerialNumber.ToString();
                    detailModel.SerialNumber = valvePacket.ValveSerialNumber.ToString();
                    detailModel.PositionValue = valvePacket.ValvePosition;
                    detailModel.AssignStatus(valvePacket.ValveStatus, valvePacket.EndpointValveStatus);
                    detailModel.LastMovementTime = valvePacket.ValveMovementTime.ToLocalTime();
                    // The stroke count is scaled against 480, capped at 100 and truncated. For
                    // example, 120 strokes gives 360 / 480 = 0.75, so 75; 0 strokes gives 100.
                    // Only the upper bound is capped, so counts above 480 give a negative level.
                    detailModel.BatteryLevel = (int)Math.Min(100, (480 - valvePacket.ValveStrokeCount) / 480.0 * 100);
                    detailModel.ActuationMethod = Model.ActuationMethod.EndpointRF;
                    // RF-detected valves get firmware type 0, which FirmwareTypeText shows as
                    // "Endpoint", and the operating mode row is hidden.
                    detailModel.FirmwareType = 0;
                    detailModel.OperatingModeVisible = false;

                    mediator.Publish(new Shell.Messages.ChangePage("Valve Details", false));
                }
            }
        }

        private void OnStart(object sender, EventArgs e)
        {
            // Disabling Start first keeps the button from being pressed again while the connection
            // attempt runs on this thread.
            this.viewModel.StartEnabled = false;
            OnStart(null);
        }

        /// <summary>
        /// Tries to connect only when not yet connected, then checks the connection again because
        /// TryConnecting may fail. Start is shown and enabled only when no connection exists, so
        /// the user can retry.
        /// </summary>
        private void OnStart(object state)
        {
            if (!this.deviceManager.IsConnected)
            {
                this.viewModel.Status = Properties.Resources.Connecting_to_ORION_ME;
                this.deviceManager.TryConnecting("ORION ME", this.textDialogDisplayer, this.view);
            }

            if (this.deviceManager.IsConnected)
            {
                this.deviceManager.Execute(this);
                this.viewModel.Status = Properties.Resources.Waiting_for_endpoint_communication;
            }
            else
            {
                this.viewModel.Status = Properties.Resources.Unable_to_connect_to_ORION_ME;
            }

            this.viewModel.StartVisible = !this.deviceManager.IsConnected;
            this.viewModel.StartEnabled = !this.deviceManager.IsConnected;
        }

        /// <summary>
        /// Only the message changes; the detection step stays as it was, so a later packet can
        /// still continue the sequence.
        /// </summary>
        private void OnTimeout(object state)
        {
            this.viewModel.Status = Properties.Resources.Unable_to_communicate_with_endpoint;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SerialNumber")
            {
                // A new serial number discards any earlier progress and any pending timeout.
                status = ValveDetectionStep.InitialLoad;
                viewModel.Status = Properties.Resources.Waiting_for_endpoint_communication;
                StopTimeout();
            }
        }

        private void StopTimeout()
        {
            if (statusTimeout != null)
            {
                // The timer is disposed and the field cleared, so the next ResetTimeout creates a
                // fresh timer.
                statusTimeout.SafeDispose();
                statusTimeout = null;
            }
        }

        private void ResetTimeout()
        {
            if (statusTimeout == null)
            {
                // A period of -1 makes this a one-shot timer; Change on an existing timer restarts
                // the 30-second countdown.
                statusTimeout = new Timer(OnTimeout, null, (int)TimeSpan.FromSeconds(30).TotalMilliseconds, -1);
            }
            else
            {
                statusTimeout.Change((int)TimeSpan.FromSeconds(30).TotalMilliseconds, -1);
            }
        }

        public void Attach(IMenuHost host)
        {
            this.host = host;
            host.LeftText = Properties.Resources.Menu;
            host.RightText = Properties.Resources.Back;
            host.Title = Properties.Resources.RF_Valve_Actuation;

            host.AddMenu("RF Detection", Properties.Resources.RF_Valve_Actuation)
                .AddMenu(Properties.Resources.Hardware_Settings)
                .AddMenuSeperator()
                .AddMenu(Properties.Resources.Exit);
            host.Attach(this.view);

            // Connecting runs on a pool thread so attaching the page does not block on the device.
            ThreadPool.QueueUserWorkItem(OnStart);
        }

        protected override void DisposeManaged()
        {
            // The timer is stopped first so no new timeout is queued against a page that is being
            // torn down.
            StopTimeout();

            if (this.protocol != null)
            {
                if (callback != null)
                {
                    protocol.RemoveCallback(callback);
                    callback = null;
                }

                protocol = null;
            }

            if (this.host != null)
            {
                this.host.ClearMenus();
                this.host = null;
            }

            if (this.view != null)
            {
                this.view.Start -= OnStart;
                view.Remove();
                this.view.SafeDispose();
                this.view = null;
            }
        }

        /// <summary>
        /// Only InitialLoad and RefreshPending are assigned by the shown code.
        /// </summary>
        private enum ValveDetectionStep
        {
            InitialLoad,
            RefreshPending,
            StatusPending,
            Completed
        }
    }
}
