/*
 * Drives a valve details page. The three buttons ask for a move to position 0, 72 or 78, and the
 * model's ActuationMethod decides whether the move goes over the IR head or through the ORION ME
 * RF transceiver. The IR path runs inside one IRCommand: it polls the position, then reloads
 * serial number, status and battery from the valve. The RF path blocks on a ManualResetEvent while
 * OnPacketReceived steps the RFActuationModel through a status, command and confirm sequence, and
 * OnTimeout ends it after a minute without progress. Both paths write into the
 * ValveDetailsViewModel the view is bound to, and Attach and RefreshMenu build the host menu,
 * including IR storage-mode commands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Model;
using CalvaVo.FieldSoftware.ESeriesProgrammer.View;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.MeRFCommands;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Properties;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Presenter
{
    public class ESeriesSOVDetailsPagePresenter : BasePresenter, IPagePresenter
    {
        private IESeriesSOVDetailsPage view;
        private ValveDetailsViewModel model;
        /// <summary>
        /// Wrapped in the constructor so that every progress form is created on the view's thread.
        /// </summary>
        private Func<IProgressReporterForm> reporterFactory;
        private ITextDialogDisplayer textDialogDisplayer;
        /// <summary>
        /// Looked up by name each time: "IR Head" for IR work and storage mode, "ORION ME" for RF
        /// actuation.
        /// </summary>
        private Func<string, IDeviceManager> deviceManager;
        /// <summary>
        /// Maps the model's ActuationMethod to the routine that moves the valve; both IR methods
        /// share ActuateIR, and any method not listed here makes the lookup in ActuationCommand
        /// throw KeyNotFoundException.
        /// </summary>
        private Dictionary<ActuationMethod, Action<IProgressReporterForm, int>> actuationMethods;
        /// <summary>
        /// Replaced on every RF actuation and shared between ActuateRF, the packet callback and the
        /// timeout callback.
        /// </summary>
        private RFActuationModel actuateModel;
        IMenuHost host;

        public ESeriesSOVDetailsPagePresenter(IESeriesSOVDetailsPage view, ValveDetailsViewModel model, Func<IProgressReporterForm> reporterFactory, ITextDialogDisplayer textDialogDisplayer, Func<string, IDeviceManager> deviceManager)
        {
            this.view = view;
            this.model = model;
            this.textDialogDisplayer = textDialogDisplayer;
            this.deviceManager = deviceManager;
            // Marshals creation of the form through view.Invoke and blocks on the signal until the
            // delegate has run, so callers receive a form built on the UI thread.
            this.reporterFactory = () =>
            {
                IProgressReporterForm reporter = null;
                ManualResetEvent signal = new ManualResetEvent(false);
                view.Invoke(() =>
                {
                    reporter = reporterFactory();
                    signal.Set();
                });
                signal.WaitOne();
                return reporter;
            };
            
            // EndpointIR and ValveIR both go over the IR head; only EndpointRF uses the
            // transceiver path.
            actuationMethods = new Dictionary<ActuationMethod, Action<IProgressReporterForm, int>>();
            actuationMethods.Add(ActuationMethod.EndpointIR, ActuateIR);
            actuationMethods.Add(ActuationMethod.ValveIR, ActuateIR);
            actuationMethods.Add(ActuationMethod.EndpointRF, ActuateRF);            

            // The model raises its change notifications through the view, and the view binds to
            // the model, so later model writes update the page.
            model.Synchronizer = view;
            view.DataContext = model;
            view.ChangeCulture(Resources.Culture);
            view.ButtonOpen += OnButtonOpenClick;
            view.ButtonPartial += OnButtonPartialClick;
            view.ButtonClose += OnButtonCloseClick;
            SetActuationButtons();
        }

        /// <summary>
        /// Enables all three buttons and then disables the one matching the current position band:
        /// for example PositionValue 0 turns off Open, 78 turns off Close, and 72 turns off
        /// Partial.
        /// </summary>
        public void SetActuationButtons()
        {
            model.ButtonOpenEnabled = true;
            model.ButtonPartialEnabled = true;
            model.ButtonCloseEnabled = true;

            // Values up to 4 count as open and 75 or more as closed; anything in between counts as
            // partial.
            if (model.PositionValue <= 4)
                model.ButtonOpenEnabled = false;
            else if(model.PositionValue >= 75)
                model.ButtonCloseEnabled = false;
            else
                model.ButtonPartialEnabled = false;

            
        }

        public void OnButtonOpenClick(object sender, EventArgs e)
        {
            ActuationCommand(0, Resources.Open);
        }

        public void OnButtonPartialClick(object sender, EventArgs e)
        {
            ActuationCommand(72, Resources.Partial);
        }

        public void OnButtonCloseClick(object sender, EventArgs e)
        {
            ActuationCommand(78, Resources.Close);
        }

        /// <summary>
        /// Opens a marquee progress form, runs the actuation routine synchronously so the form
        /// fills with messages, and then swaps the spinner for a Close menu item once the routine
        /// returns.
        /// </summary>
        public void ActuationCommand(int position, string textPosition)
        {

            IProgressReporterForm reporter = reporterFactory();
            reporter.Style = ProgressStyle.Marquee;
            reporter.Title = Resources.Actuating_Valve + " " + textPosition;
            reporter.Display();

            // Blocks until the chosen routine finishes: the IR command completes, or the RF wait
            // handle is set by a reply or by the one-minute timeout.
            actuationMethods[model.ActuationMethod](reporter, position);

            reporter.ProgressDisplayVisible = false;
            reporter.AddMenu(Resources.Close, () => reporter.Close());
        }

        /// <summary>
        /// Runs the entire exchange inside one IRCommand. The command body can run more than once,
        /// and every run after the first logs a retry warning. success is captured by the lambda
        /// and read only after Execute returns.
        /// </summary>
        private void ActuateIR(IProgressReporterForm reporter, int position)
        {
            var first = true;
            var success = false;
            reporter.Add(new Error(ErrorType.Information, Resources.Actuating_Valve_over_IR));
            deviceManager("IR Head").Execute(textDialogDisplayer, view, new IRCommand(irComs =>
            {
                if (first)
                    first = false;
                else
                    reporter.Add(new Error(ErrorType.Warning, Resources.Retrying_communication));
                irComs.WakeupSender = new OrionMeWakeUpSender();
                irComs.WakeupDelay = 500;
                // The response to 0x1F is read as the current position byte and compared directly
                // with the requested position.
                var currentPosition = irComs.GetMeResponse(0x1F).ReadByte();
                // If the valve already reports the target position, the command body returns
                // early, success stays false, and the failure message below is also added.
                if (currentPosition == position)
                {
                    reporter.Add(new Error(ErrorType.Failure, Resources.Valve_already_at_position + " " + model.Position));
                    return;
                }

                // The request carries a 0x00 byte followed by the target position; the single byte
                // of the reply is read and discarded.
                irComs.GetMeResponse(0x20, request =>
                {
                    request.WriteByte(0x00).WriteByte((byte)position);
                }).ReadByte();

                reporter.Add(new Error(ErrorType.Information, Resources.Confirming_valve_movement));

                Stopwatch stopwatch = Stopwatch.StartNew();
                // Polls once per second for up to 60 seconds. A poll that times out or throws
                // ApplicationException is ignored, so the last known position stays in use and the
                // loop keeps going until the deadline.
                while(currentPosition != position && stopwatch.ElapsedMilliseconds < 60000)
                {
                    Thread.Sleep(1000);
                    try
                    {
                        currentPosition = irComs.GetMeResponse(0x1F).ReadByte();
                    }
                    catch(TimeoutException) { }
                    catch(ApplicationException) { }
                }

                // success reflects the last polled position, while PositionValue ends up as the
                // requested position until the firmware-specific reads below overwrite it.
                model.LastMovementTime = DateTime.UtcNow;
                model.PositionValue = currentPosition;
                model.Status = Resources.OK;
                success = currentPosition == position;
                model.PositionValue = position;

                // The byte at offset 2 of the 0x01 reply selects how the remaining details are
                // read; only values 4 and 0 are handled.
                var streamFirm = new LittleEndianStream(irComs.GetMeResponse(0x01));
                var firmwareType = streamFirm.Seek(2).ReadByte();
                if (firmwareType == 4)
                {
                    model.SerialNumber = irComs.GetMeResponse(0x05).ReadLittleEndianUInt32().ToString();
                    model.PositionValue = irComs.GetMeResponse(0x1F).ReadByte();

                    var packed = irComs.GetMeResponse(0x13).ReadLittleEndianUInt16();
                    model.AssignStatus(packed, null);
                    model.LastMovementTime = null;
                    // Battery percentage comes from the reply to 0x32 against a budget of 480; for
                    // example, a value of 120 gives (480 - 120) / 480 * 100 = 75, and values below
                    // zero are capped at 100.
                    model.BatteryLevel = Math.Min(100, (int)(((120*4) - irComs.GetMeResponse(0x32).ReadLittleEndianUInt16()) / (double)(120*4) * 100));
                }
                else if (firmwareType == 0)
                {
                    model.SerialNumber = irComs.GetMeResponse(0x38).ReadLittleEndianUInt32().ToString();
                    // For this firmware one 0x39 reply supplies position (offset 5), battery word,
                    // packed status, status byte and, after seeking 4 further, the movement time.
                    var stream = new LittleEndianStream(irComs.GetMeResponse(0x39));
                    model.PositionValue = stream.Seek(5, SeekOrigin.Begin).ReadByte();
                    model.BatteryLevel = Math.Min(100, (int)(((120 * 4) - stream.ReadUInt16()) / (double)(120 * 4) * 100));
                    var packed = stream.ReadUInt16();
                    var status = stream.ReadByte();
                    model.AssignStatus(packed, status);
                    model.LastMovementTime = OrionMeTime.ToOrionMeTime(stream.Seek(4).ReadUInt32()).ToLocalTime();
                }
                else
                {
                    reporter.Add(new Error(ErrorType.Failure, Resources.Unknown_device_detected));
                }
                // Re-derives button states from the PositionValue written above.
                SetActuationButtons();
            }));
            if (success)
            {
                reporter.Add(new Error(ErrorType.Information, Resources.Valve_actuation_success));
            }
            else
            {
                reporter.Add(new Error(ErrorType.Failure, Resources.Valve_actuation_failed));
            }
        }

        /// <summary>
        /// Sets up the shared actuateModel, connects to ORION ME if needed, hands this presenter to
        /// the device manager, and then blocks until the packet or timeout callback sets Wait.
        /// After that it logs the outcome and tears down the timer and callback registration.
        /// </summary>
        private void ActuateRF(IProgressReporterForm reporter, int position)
        {
            actuateModel = new RFActuationModel();
            // Convert.ToUInt32 throws if EndpointSerialNumber is not a valid unsigned number,
            // before any device work starts.
            actuateModel.SerialNumber = Convert.ToUInt32(model.EndpointSerialNumber);
            actuateModel.Reporter = reporter;

            IDeviceManager deviceManager = this.deviceManager("ORION ME");

            reporter.Add(new Error(ErrorType.Information, Resources.Actuate_the_valve_through_ORION_ME_RF));

            // A single connection attempt is made; the second IsConnected check decides between
            // actuation and the failure message.
            if (!deviceManager.IsConnected)
            {
                model.Status = Resources.Connecting_to_ORION_ME;
                deviceManager.TryConnecting("ORION ME", textDialogDisplayer, view);
            }

            if (deviceManager.IsConnected)
            {
                actuateModel.ToPosition = position;
                actuateModel.Status = ActuationStatus.GetInitialStatus;

                // Execute(ITransceiverProtocol) below starts the one-minute timer and registers
                // OnPacketReceived with the protocol.
                deviceManager.Execute(this);

                reporter.Add(new Error(ErrorType.Information, Resources.Waiting_for_endpoint_communication));
                model.Status = Resources.Waiting_for_endpoint_communication;

                // Only OnTimeout and OnPacketReceived set this handle, on success, on failure or
                // when the valve is already at the target.
                actuateModel.Wait = new ManualResetEvent(false);
                actuateModel.Wait.WaitOne();

                if (actuateModel.Status == ActuationStatus.Success)
                {
                    reporter.Add(new Error(ErrorType.Information, Resources.Valve_actuation_success));
                }
                else
                {
                    reporter.Add(new Error(ErrorType.Failure, Resources.Valve_actuation_failed));
                }
                // Disposing the timer and removing the callback stop further timeouts or packets
                // from touching an actuateModel whose wait has already finished.
                if (actuateModel.SlidingTimeout != null)
                {
                    actuateModel.SlidingTimeout.Dispose();
                    actuateModel.SlidingTimeout = null;
                }
                if (actuateModel.Protocol != null)
                {
                    if (actuateModel.Callback != null)
                    {
                        actuateModel.Protocol.RemoveCallback(actuateModel.Callback);
                        actuateModel.Callback = null;
                    }
                    actuateModel.Protocol = null;
                }
            }
            else
            {
                reporter.Add(new Error(ErrorType.Failure, Resources.Unable_to_connect_to_ORION_ME));
            }
        }

        /// <summary>
        /// After a Yes answer, reads 0x1B, sends 0x1C with a 0x00 argument, reads 0x1B twice more,
        /// stores the last value as OperatingMode, and rebuilds the menu so its storage-mode label
        /// follows.
        /// </summary>
        public void StorageModeOn()
        {
            var result = textDialogDisplayer.ShowOn(view, "Are you sure you want the valve to enter storage mode?", "Enter Storage Mode", TextDialogButtons.YesNo);

            if (result == TextDialogResult.Yes)
            {
                deviceManager("IR Head").Execute(textDialogDisplayer, view, new IRCommand(irComs =>
                {
                    irComs.WakeupSender = new OrionMeWakeUpSender();
                    irComs.WakeupDelay = 500;
                    irComs.GetMeResponse(0x1B).ReadByte();
                    irComs.GetMeResponse(0x1C, request =>
                    {
                        request.WriteByte(0x00);
                    }).ReadByte();
                    irComs.GetMeResponse(0x1B).ReadByte();
                    model.Status = "Storage Mode";
                    // OperatingMode drives the storage-mode menu label in RefreshMenu and Attach.
                    model.OperatingMode = (uint)irComs.GetMeResponse(0x1B).ReadByte();
                    RefreshMenu();
                }));
            }

        }

        /// <summary>
        /// Same sequence as StorageModeOn but with a 0x06 argument, and it reloads the packed
        /// status from 0x13 instead of setting a fixed status text.
        /// </summary>
        public void StorageModeOff()
        {
            var result = textDialogDisplayer.ShowOn(view, "Are you sure you want activate the valve?", "Activate Valve", TextDialogButtons.YesNo);

            if (result == TextDialogResult.Yes)
            {
                deviceManager("IR Head").Execute(textDialogDisplayer, view, new IRCommand(irComs =>
                {
                    irComs.WakeupSender = new OrionMeWakeUpSender();
                    irComs.WakeupDelay = 500;
                    irComs.GetMeResponse(0x1B).ReadByte();
                    irComs.GetMeResponse(0x1C, request =>
                    {
                        request.WriteByte(0x06);
                    }).ReadByte();
                    irComs.GetMeResponse(0x1B).ReadByte();

                    //Sov status
                    var packed = irComs.GetMeResponse(0x13).ReadLittleEndianUInt16();
                    model.AssignStatus(packed, null);

                    // Reading the mode back before RefreshMenu lets the rebuilt menu show the
                    // label for the new mode.
                    model.OperatingMode = (uint)irComs.GetMeResponse(0x1B).ReadByte();
                    RefreshMenu();
                }));
            }

        }

        #region Transceiver

        /// <summary>
        /// Called with the transceiver protocol; it arms a single-shot 60-second timer and keeps
        /// the registration handle so ActuateRF can remove it afterwards.
        /// </summary>
        public void Execute(ITransceiverProtocol protocol)
        {
            actuateModel.SlidingTimeout = new Timer(OnTimeout, null, 1000*60, Timeout.Infinite);
            actuateModel.Protocol = protocol;
            actuateModel.Callback = protocol.RegisterCallback(OnPacketReceived);
        }

        /// <summary>
        /// Runs on a timer thread when no progress resets the timer within a minute; marking Failed
        /// and releasing Wait lets ActuateRF report failure and return.
        /// </summary>
        private void OnTimeout(object state)
        {
            actuateModel.Status = ActuationStatus.Failed;
            actuateModel.Wait.Set();
        }

        /// <summary>
        /// State machine driven by packets whose Source equals the endpoint serial. A mobile
        /// message in GetInitialStatus moves to PendingInitialStatus and requests status. A reply
        /// there either ends the run as Failed (already at target) or sends the position and moves
        /// to ActuationSent. The next reply moves to CheckPosition and requests status again, and
        /// CheckPosition ends in Success once the target position is reported.
        /// </summary>
        protected void OnPacketReceived(ParsedTransceiverReceivedPacket packet)
        {
            uint serialNumber = actuateModel.SerialNumber;
            ITransceiverProtocol protocol = actuateModel.Protocol;
            IProgressReporterForm reporter = actuateModel.Reporter;
            int toPosition = actuateModel.ToPosition;
            ValveRequestCommand command = new ValveRequestCommand(protocol);

            // Packets from any other source, and packet types not tested here, are ignored, so
            // traffic from other endpoints neither advances the state nor resets the timeout.
            if (packet is MobileMessageReceivedPacket && packet.Source == serialNumber)
            {
                if (actuateModel.Status == ActuationStatus.GetInitialStatus)
                {
                    actuateModel.Status = ActuationStatus.PendingInitialStatus;
                    actuateModel.SlidingTimeout.Change(60000, Timeout.Infinite);

                    reporter.Add(new Error(ErrorType.Information, Resources.Waiting_for_valve_status));
                    command.GetStatusAsync(serialNumber);
                }
                else if (actuateModel.Status == ActuationStatus.CheckPosition)
                {
                    command.GetStatusAsync(serialNumber);
                }
            }
            else if (packet is ValveReplyResponsePacket && packet.Source == serialNumber)
            {
                var valveReply = packet as ValveReplyResponsePacket;
                var currentPosition = valveReply.ValvePosition;

                // Only COMM replies refresh the page model; any reply can still advance the state
                // machine below.
                if (valveReply.ResponseId == ValveMessageType.COMM)
                {
                    model.SerialNumber = valveReply.ValveSerialNumber.ToString();
                    model.PositionValue = valveReply.ValvePosition;
                    model.AssignStatus(valveReply.ValveStatus, valveReply.EndpointValveStatus);
                    model.LastMovementTime = valveReply.ValveMovementTime.ToLocalTime();
                    // Uses the same 480-based battery formula as the IR path, with the stroke
                    // count as input.
                    model.BatteryLevel = Math.Min(100, (int)(((120*4) - valveReply.ValveStrokeCount) / (double)(120*4) * 100));
                    SetActuationButtons();
                }

                if (actuateModel.Status == ActuationStatus.PendingInitialStatus)
                {
                    // The position comes from the status just received, so a valve already at the
                    // target ends the run without a set-position command.
                    if (valveReply.ValvePosition == toPosition)
                    {
                        reporter.Add(new Error(ErrorType.Failure, Resources.Valve_already_at_position + " " + currentPosition));
                        actuateModel.Status = ActuationStatus.Failed;
                        actuateModel.Wait.Set();
                        return;
                    }
                    else
                    {
                        reporter.Add(new Error(ErrorType.Information, Resources.Sending_actuaton_command));
                        actuateModel.Status = ActuationStatus.ActuationSent;
                        actuateModel.SlidingTimeout.Change(60000, Timeout.Infinite);
                        
                        command.SetPositionAsync(serialNumber, valveReply.ValveSerialNumber, (byte)toPosition);
                    }
                }
                else if (actuateModel.Status == ActuationStatus.ActuationSent)
                {
                    // The reply that follows the set-position command only triggers a fresh status
                    // request; the position is checked on the reply after that.
                    reporter.Add(new Error(ErrorType.Information, Resources.Confirming_valve_movement));
                    actuateModel.Status = ActuationStatus.CheckPosition;
                    actuateModel.SlidingTimeout.Change(60000, Timeout.Infinite);
                    
                    command.GetStatusAsync(serialNumber);
                }
                else if (actuateModel.Status == ActuationStatus.CheckPosition)
                {
                    if (valveReply.ValvePosition == toPosition)
                    {
                        actuateModel.Status = ActuationStatus.Success;
                        actuateModel.Wait.Set();
                        return;
                    }
                    else if (valveReply.ValvePosition != actuateModel.LastPosition)
                    {
                        // Each change of position restarts the 60-second window, so a valve that
                        // keeps moving is not timed out, while one stuck short of the target fails
                        // a minute after its last change.
                        actuateModel.LastPosition = valveReply.ValvePosition;
                        actuateModel.SlidingTimeout.Change(60000, Timeout.Infinite);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Clears the host menu and rebuilds it. Unlike Attach, it always includes the storage-mode
        /// item whatever the firmware type, and then re-attaches the view.
        /// </summary>
        public void RefreshMenu()
        {
            host.ClearMenus();
            host.LeftText = Resources.Menu;
            host.RightText = Resources.Back;
            host.Title = Resources.ResourceManager.GetEnumString(model.ActuationMethod, Resources.Culture) + " " + Resources.Valve_Actuation;

            // The label names the command that switches the current mode; ConfigureMenu binds each
            // label to StorageModeOn or StorageModeOff.
            var storageMode = model.OperatingMode == 0 ? "Storage Mode Off" : "Storage Mode On";
            var actuationMethod = model.ActuationMethod == ActuationMethod.EndpointRF ? Resources.IR_Valve_Actuation : Resources.RF_Valve_Actuation;
            var detectionMethod = model.ActuationMethod == ActuationMethod.EndpointRF ? "IR Detection" : "RF Detection";

            host.ConfigureMenu("Storage Mode On", StorageModeOn);
            host.ConfigureMenu("Storage Mode Off", StorageModeOff);

            // detectionMethod and actuationMethod offer the opposite transport: IR entries when
            // the current method is EndpointRF, RF entries otherwise.
            host.AddMenu(detectionMethod, actuationMethod)
            .AddMenu(storageMode)
            .AddMenu(Resources.Hardware_Settings)
            .AddMenuSeperator()
            .AddMenu(Resources.Exit);

            ((IParentPresenter)host).Attach(view);
        }

        /// <summary>
        /// Keeps the host for RefreshMenu and DisposeManaged. It builds the same menu as
        /// RefreshMenu but adds the storage-mode item only when FirmwareType is 4.
        /// </summary>
        public void Attach(IMenuHost host)
        {
            this.host = host;
            host.LeftText = Resources.Menu;
            host.RightText = Resources.Back;
            host.Title = Resources.ResourceManager.GetEnumString(model.ActuationMethod, Resources.Culture) + " " + Resources.Valve_Actuation;

            var storageMode = model.OperatingMode == 0 ? "Storage Mode Off" : "Storage Mode On";
            var actuationMethod = model.ActuationMethod == ActuationMethod.EndpointRF ? Resources.IR_Valve_Actuation : Resources.RF_Valve_Actuation;
            var detectionMethod = model.ActuationMethod == ActuationMethod.EndpointRF ? "IR Detection" : "RF Detection";

            host.ConfigureMenu("Storage Mode On", StorageModeOn);
            host.ConfigureMenu("Storage Mode Off", StorageModeOff);

             host.AddMenu(detectionMethod, actuationMethod);
             if (model.FirmwareType == 4)
             {
                 host.AddMenu(storageMode);
             }
                        
             host.AddMenu(Resources.Hardware_Settings)
            .AddMenuSeperator()
            .AddMenu(Resources.Exit);
            
            ((IParentPresenter)host).Attach(view);
        }

        override protected void DisposeManaged()
        {
            // Swapping in NullSynchronizer stops later model changes, such as those from callbacks
            // still running, from reaching the disposed view.
            if (model != null)
                model.Synchronizer = NullSynchronizer.Instance;
            if (host != null)
            {
                host.UnconfigureMenu("Storage Mode On");
                host.UnconfigureMenu("Storage Mode Off");
                host.ClearMenus();
                host = null;
            }

            if (view != null)
            {
                // Unbinds the view from the live model and unsubscribes the button handlers before
                // the view is removed and disposed.
                view.DataContext = typeof(ValveDetailsViewModel);
                view.ButtonOpen -= OnButtonOpenClick;
                view.ButtonPartial -= OnButtonPartialClick;
                view.ButtonClose -= OnButtonCloseClick;
                view.Remove();
                view.SafeDispose();
                view = null;
            }
        }
    }
}
