/*
 * Runs the single-endpoint quick read page. It watches the configured CE and ME radio devices and
 * shows only the readings whose serial number matches the one entered in the model. Each device
 * type gets a connector. A device type missing from the settings gets the do-nothing base
 * connector, so the presenter can call both connectors without checking for null. Start and Stop
 * connect and disconnect both connectors and run a one-second heartbeat timer. Each matching
 * reading is passed to AddReading on the view's thread and inserted at the top of the readings
 * table. Gas readings are formatted with a drive circle, taken from ME extended status or picked
 * in a dialog. Disposal unhooks the view and model and disposes the connectors and timers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.MeRFCommands;
using CalvaVo.FieldSoftware.Orion.Presenter;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using System.Collections.Generic;
using System.Linq;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    /// <summary>
    /// Every event handler writes through the shared model. Readings come in from the device
    /// callbacks and heartbeat ticks come from a timer thread, so the UI-facing work is marshalled
    /// through view.Invoke.
    /// </summary>
    public class OrionQuickReadSinglePagePresenter : BasePresenter, IPagePresenter
    {
        protected IOrionQuickReadSinglePage view;
        protected OrionQuickReadSinglePageViewModel model;
        private Func<string, IDeviceManager> deviceManagerFactory;
        private EndpointUtilitySettings settings;
        private ITextDialogDisplayer textDialogDisplayer;
        private Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionFactory;
        private IEnumerable<GasDriveCircle> gasDriveCircles;
        private Func<OrionMERFAdvancedDialogPresenter> advancedDialogFactory;

        /// <summary>
        /// Serial number of the last gas reading for which drive-circle assignment ran. A repeat of
        /// the same serial with a circle already chosen skips reassignment.
        /// </summary>
        private uint? lastReadingSerialNumber;
        /// <summary>
        /// Created by OnStart and dropped by OnStop or disposal. It calls OnCountUpTimerTick every
        /// second on a thread-pool thread.
        /// </summary>
        private Timer heartBeatTimer;

        protected IMenuHost host;
        /// <summary>
        /// Receive time of the previous added reading. When it is null, the next row shows "-" in
        /// its ΔT column.
        /// </summary>
        private DateTime? lastPacketReceived;
        /// <summary>
        /// Guards the readings table and lastPacketReceived, which both AddReading and OnReset
        /// touch.
        /// </summary>
        private object readingsLocker;
        
        private CommunicationConnector ceConnector;
        private CommunicationConnector meConnector;

        public OrionQuickReadSinglePagePresenter(IOrionQuickReadSinglePage view, OrionQuickReadSinglePageViewModel model, Func<string, IDeviceManager> deviceManagerFactory, EndpointUtilitySettings settings, ITextDialogDisplayer textDialogDisplayer, Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionFactory, IEnumerable<GasDriveCircle> gasDriveCircles, Func<OrionMERFAdvancedDialogPresenter> advancedDialogFactory)
        {
            this.view = view;
            this.model = model;
            this.deviceManagerFactory = deviceManagerFactory;
            this.settings = settings;
            this.textDialogDisplayer = textDialogDisplayer;
            this.gasDriveCircleSelectionFactory = gasDriveCircleSelectionFactory;
            this.gasDriveCircles = gasDriveCircles;
            this.advancedDialogFactory = advancedDialogFactory;
            readingsLocker = new object();

            // A device type counts as configured when any settings entry has a "Type" value that
            // exactly equals the device string. string.Equals here is ordinal and case-sensitive.
            model.IsCeConfigured = settings.DeviceSettings.Any(item => (item.ContainsKey("Type") && string.Equals(item["Type"], "ORION CE")));
            model.IsMeConfigured = settings.DeviceSettings.Any(item => (item.ContainsKey("Type") && string.Equals(item["Type"], "ORION ME")));

            // Both configured connectors send readings to OnReadingReceived. Each one writes its
            // own indicator colour: green when packets arrive, red after 35 seconds of silence.
            ceConnector = model.IsCeConfigured
                          ? new ConfiguredCommunicationConnector(deviceManagerFactory("ORION CE"), textDialogDisplayer, Resources.Device_Type_ORION_CE, OnReadingReceived, value => model.CeIndicatorColor = value)
                          : new CommunicationConnector()
                          ;
            meConnector = model.IsMeConfigured
                          ? new ConfiguredCommunicationConnector(deviceManagerFactory("ORION ME"), textDialogDisplayer, Resources.Device_Type_ORION_ME, OnReadingReceived, value => model.MeIndicatorColor = value)
                          : new CommunicationConnector()
                          ;

            // Communication starts here either because the model asked for it, or because a device
            // manager already reports a connection while a serial number is set.
            if (model.ShouldStartCommunications || ((meConnector.IsConnected || ceConnector.IsConnected) && model.SerialNumber.HasValue))
            {
                if (model.ShouldStartCommunications)
                {
                    // Counts are zeroed only for a fresh requested start. The flag is cleared so a
                    // later presenter on the same model does not zero them again.
                    model.ZeroOutCounts();
                    model.ShouldStartCommunications = false;
                }

                OnStart(this, EventArgs.Empty);
            }

            view.ChangeCulture(Resources.Culture);
            // The cast throws if the view does not implement ISynchronizer.
            model.Synchronizer = (ISynchronizer)view;

            view.DataContext = model;
            view.ReadingsDataSource = model.Readings;
            model.PropertyChanged += OnModelPropertyChanged;
            view.Reset += OnReset;
            view.Start += OnStart;
            view.Stop += OnStop;
            view.ToggleUnit += OnToggleUnit;
            view.ViewAdvanced += OnViewAdvanced;
        }

        /// <summary>
        /// Marshals onto the view's thread and does nothing after disposal. ΔT shows only the
        /// seconds part of the gap: 10:00:01.20 then 10:00:03.45 gives 2.25 s, shown as "2.25". A
        /// 61.5 s gap shows as "1.50". Math.Abs keeps out-of-order timestamps from throwing on a
        /// negative tick count.
        /// </summary>
        protected virtual void AddReading(MobileMessageViewModel packet)
        {
            view.Invoke(() =>
            {
                if (!Disposed)
                {
                    lock (readingsLocker)
                    {
                        var received = packet.Recieved;
                        var deltaT = "-";
                        if (lastPacketReceived.HasValue)
                        {
                            var timeSpan = received - lastPacketReceived.Value;
                            var date = new DateTime(Math.Abs(timeSpan.Ticks));
                            deltaT = date.ToString("s.ff");
                        }
                        model.SignalStrength = packet.SignalStrength;
                        model.StatusText = packet.StatusText;
                        lastPacketReceived = received;
                        // Restarting DeltaTime makes the heartbeat count the seconds since this
                        // reading.
                        model.DeltaTime = 0;
                        model.MeterType = packet.MeterType;
                        model.SpecificMobileMessageCount = (model.SpecificMobileMessageCount + 1);

                        var dataRow = model.Readings.NewRow();
                        // "hh" is the 12-hour clock, so 13:05:09 shows as 01:05:09.
                        dataRow["Time"] = received.ToString("hh:mm:ss");
                        dataRow["ΔT"] = deltaT;
                        packet.AssignDataRow(dataRow);
                        // Inserting at index 0 keeps the newest reading at the top of the table.
                        model.Readings.Rows.InsertAt(dataRow, 0);
                    }
                    System.Media.SystemSounds.Beep.Play();
                }
            });
        }

        /// <summary>
        /// ME readings first ask the ME connector for extended status. The reply arrives later on a
        /// thread-pool thread. If the unconfigured base connector handles the request, no reply
        /// comes and no circle gets chosen. All other readings go straight to the selection dialog.
        /// </summary>
        public virtual void AssignGasDriveCircle(MobileMessageViewModel viewModel)
        {
            if (viewModel is OrionMeMobileMessageViewModel)
            {
                meConnector.GetExtendedStatus(viewModel.SerialNumber, packet =>
                {
                    // The circle is filled from the status only if nothing has set it since the
                    // request.
                    if (model.SelectedDriveCircle == null)
                    {
                        var gasStatus = packet.Status as GasExtendedStatus;
                        if (gasStatus != null)
                        {
                            model.SelectedDriveCircle = gasDriveCircles.FirstOrDefault(item => (item.ID == gasStatus.DriveCircleIndex));
                            if (model.SelectedDriveCircle != null)
                            {
                                // The pressure factor is the circle's rollover divided by the
                                // device's rollover. For example, 10000 / 1000 gives 10. Float
                                // division avoids integer truncation.
                                model.PressureFactor = ((float) model.SelectedDriveCircle.Rollover) / ((float) gasStatus.Rollover);
                            }
                        }
                    }

                    // The dialog opens when the status was not gas or its index matched no known
                    // circle.
                    if (model.SelectedDriveCircle == null)
                    {
                        SelectGasDriveCircle();
                    }
                });
            }
            else
            {
                SelectGasDriveCircle();
            }
             
        }

        /// <summary>
        /// Builds the page's title, soft keys and menu. The firmware updater entry appears only in
        /// engineering mode.
        /// </summary>
        protected virtual void ConfigureHost(IMenuHost host)
        {
            host.Title = Resources.ORION_Quick_Read_Single;
            host.RightText = Resources.Back;
            host.RightEnabled = true;

            host.LeftText = Resources.Menu;
            host.LeftEnabled = true;
            host.AddMenu("ORION IR Programming")
                .AddMenu("ORION Quick Read-All")
                .AddMenu("ORION Profile Extraction")
                .AddMenu("ORION Network Communication Test")
                .AddMenu("Settings");

            if (settings.EngineeringMode)
            {
                host.AddMenu("ORION IR Firmware Updater");
            }

            host.AddMenuSeperator()
                .AddMenu("Exit");
        }

        /// <summary>
        /// Runs on a timer thread. The model check matters because disposal sets the model to null
        /// while a tick may still be queued.
        /// </summary>
        private void OnCountUpTimerTick(object state)
        {
            if (!Disposed && model != null)
            {
                model.DeltaTime = (model.DeltaTime + 1);
                model.Durration = (model.Durration + 1);
            }
        }

        /// <summary>
        /// Receives readings from both connectors. TotalMobileMessageCount counts every packet.
        /// Everything else runs only for packets whose serial number matches the model's non-null
        /// serial.
        /// </summary>
        private void OnReadingReceived(MobileMessageReceivedPacket packet, CommunicationConnector connector)
        {
            MobileMessageViewModel viewModel = null; 

            // CeStatus or any subclass makes a CE view model. Every other status is treated as ME,
            // so viewModel is never null below.
            if (typeof(CeStatus).IsAssignableFrom(packet.Status.GetType()))
            {
                viewModel = new OrionCeMobileMessageViewModel(packet, settings.EngineeringMode);
            }
            else
            {
                viewModel = new OrionMeMobileMessageViewModel(packet, settings.EngineeringMode);
            }

            if (viewModel != null)
            {
                // A null total stays null, so counting starts only once the count holds a number.
                model.TotalMobileMessageCount = ((model.TotalMobileMessageCount == null) ? (int?)null : (model.TotalMobileMessageCount + 1));
                if (viewModel.SerialNumber == model.SerialNumber && model.SerialNumber != null)
                {
                    // Advanced is offered only for ME endpoints that are not cellular.
                    model.AdvancedVisible = ((viewModel is OrionMeMobileMessageViewModel) && !packet.Status.IsCellular());
                    model.UnitVisible = packet.Status.IsDual;
                    // The view model's unit is zero-based, so the model stores 1 or 2.
                    model.Unit = (int)viewModel.Unit + 1;
                    model.UnitText = (viewModel.IsDual) ? string.Format(Resources.Unit_Num, model.Unit) : string.Empty;
                    if (viewModel.IsGas)
                    {
                        // Circle assignment runs again when no circle is chosen or the serial
                        // differs from the last gas reading.
                        if (model.SelectedDriveCircle != null && lastReadingSerialNumber == viewModel.SerialNumber)
                        {
                            //do nothing
                        }
                        else
                        {
                            model.SelectedDriveCircle = null;
                            AssignGasDriveCircle(viewModel);
                            lastReadingSerialNumber = viewModel.SerialNumber;
                        }
                    }
                    
                    // The ME circle lookup finishes later on another thread, so a reading that
                    // arrives before then is added without formatting.
                    if (viewModel.IsGas && model.SelectedDriveCircle != null)
                    {
                        viewModel.FormatReading(model.SelectedDriveCircle, model.PressureFactor);
                    }

                    AddReading(viewModel);
                }
            }
        }

        /// <summary>
        /// A new serial number hides Advanced, clears the table, and reconnects any configured
        /// device that is not connected.
        /// </summary>
        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SerialNumber")
            {
                model.AdvancedVisible = false;
                model.AdvancedEnabled = model.SerialNumber.HasValue;
                OnReset(this, e);
                if ((model.IsCeConfigured && !ceConnector.IsConnected) || (model.IsMeConfigured && !meConnector.IsConnected))
                {
                    OnStart(this, e);
                }
            }
        }

        /// <summary>
        /// Readings are always cleared. Counts and the ΔT baseline reset only while a device is
        /// connected.
        /// </summary>
        private void OnReset(object sender, EventArgs e)
        {
            view.Invoke(()=>
            {
                lock(readingsLocker)
                {
                    model.ClearReadings();
                    if (ceConnector.IsConnected || meConnector.IsConnected)
                    {
                        model.ZeroOutCounts();
                        lastPacketReceived = null;
                    }
                }
            });
        }

        /// <summary>
        /// Buttons stay disabled while connecting, because Connect may block or show dialogs. If
        /// either device connects, the heartbeat is replaced with a fresh one. Otherwise the
        /// Start/Stop state is restored.
        /// </summary>
        private void OnStart(object sender, EventArgs e)
        {
            model.ButtonsEnable = false;
            model.StartVisible = false;
            model.AdvancedEnabled = false;
            model.StopVisible = true;
            ceConnector.Connect(view);
            meConnector.Connect(view);
            if (ceConnector.IsConnected || meConnector.IsConnected)
            {
                model.AdvancedEnabled = true;
                model.StopVisible = true;
                lastPacketReceived = null;
                // Disposing the old timer first keeps two heartbeats from double-counting after a
                // second Start.
                heartBeatTimer.SafeDispose();
                heartBeatTimer = new Timer(OnCountUpTimerTick, null, 1000, 1000);
            }
            else
            {
                model.StartVisible = true;
                model.StopVisible = false;
                model.AdvancedEnabled = false;
            }
            model.ButtonsEnable = true;
        }

        /// <summary>
        /// The heartbeat stops before the connectors disconnect, so no ticks arrive after Stop.
        /// </summary>
        private void OnStop(object sender, EventArgs e)
        {
            model.ButtonsEnable = false;
            heartBeatTimer.SafeDispose();
            heartBeatTimer = null;
            ceConnector.Disconnect();
            meConnector.Disconnect();
            model.StartVisible = true;
            model.StopVisible = false;
            model.AdvancedEnabled = false;
            model.ButtonsEnable = true;
        }

        /// <summary>
        /// A dual endpoint's second unit uses the serial one above the first: 5000 becomes 5001,
        /// and toggling back gives 5000. Setting SerialNumber fires OnModelPropertyChanged, which
        /// clears the readings. A null serial stays null.
        /// </summary>
        private void OnToggleUnit(object sender, EventArgs e)
        {
            if (model.Unit == 1)
            {
                model.UnitText = Resources.Unit_2;
                model.SerialNumber = (model.SerialNumber + 1);
                model.Unit = 2;
            }
            else
            {
                model.UnitText = Resources.Unit_1;
                model.SerialNumber = (model.SerialNumber - 1);
                model.Unit = 1;
            }
        }

        /// <summary>
        /// The Advanced button is enabled only while a serial number is set, since Value throws on
        /// null. The dialog is disposed when Display returns.
        /// </summary>
        private void OnViewAdvanced(object sender, EventArgs e)
        {
            using (var advancedPresenter = advancedDialogFactory())
            {
                advancedPresenter.Display(model.SerialNumber.Value);
            }
        }

        /// <summary>
        /// The dialog opens with the current circle and factor. A null result keeps both unchanged.
        /// Any exception is shown to the user instead of being raised to the caller.
        /// </summary>
        private void SelectGasDriveCircle()
        {
            try
            {
                using (var presenter = gasDriveCircleSelectionFactory())
                {
                    var result = presenter.Display(model.SelectedDriveCircle, model.PressureFactor);
                    if (result != null)
                    {
                        model.SelectedDriveCircle = result.Selected;
                        model.PressureFactor = result.PressureFactor;
                    }
                }
            }
            catch (Exception ex)
            {
                textDialogDisplayer.ShowOn(view,
                    string.Format(Resources.An_unexpected_error_was_encountered_changing_the_gas_drice_circle, Environment.NewLine, ex.Message, ex.StackTrace),
                    Resources.Unexpected_Error_Encountered, TextDialogButtons.Ok);
            }
        }

        #region IPagePresenter Members

        /// <summary>
        /// The menus are configured before the view is attached, and focus goes to the serial
        /// number entry.
        /// </summary>
        public void Attach(IMenuHost host)
        {
            this.host = host;
            ConfigureHost(host);
            host.Attach(view);
            view.FocusSerialNumber();
        }

        #endregion

        /// <summary>
        /// Tears down in order: menus, connectors (callbacks and watchdog timers), heartbeat, view
        /// events and view, then the model. The model gets NullSynchronizer in place of the removed
        /// view.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (host != null)
            {
                host.ClearMenus();
                host = null;
            }

            if (ceConnector != null)
            {
                ceConnector.SafeDispose();
                ceConnector = null;
            }

            if (meConnector != null)
            {
                meConnector.SafeDispose();
                meConnector = null;
            }

            if (heartBeatTimer != null)
            {
                heartBeatTimer.SafeDispose();
                heartBeatTimer = null;
            }

            if (view != null)
            {
                view.Reset -= OnReset;
                view.Start -= OnStart;
                view.Stop -= OnStop;
                view.ToggleUnit -= OnToggleUnit;
                view.ViewAdvanced -= OnViewAdvanced;
                view.Remove();
                view = null;
            }

            if (model != null)
            {
                model.PropertyChanged -= OnModelPropertyChanged;
                model.Synchronizer = NullSynchronizer.Instance;
                model = null;
            }
        }

        /// <summary>
        /// Base connector used when a device type is not configured. It never reports a connection,
        /// and Connect, Disconnect and GetExtendedStatus do nothing. It also holds the dispose
        /// pattern for the subclass.
        /// </summary>
        private class CommunicationConnector : IDisposable
        {
            ~CommunicationConnector()
            {
            }


            protected bool Disposed { get; private set; }

            public virtual bool IsConnected
            {
                get { return false; }
            }

            public virtual void Connect(ISynchronizer synchronizer)
            {
            }

            public virtual void Disconnect()
            {
            }

            /// <summary>
            /// The Disposed flag makes cleanup run once. Managed cleanup runs only from Dispose,
            /// not from the finalizer.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!Disposed)
                {
                    if (disposing)
                    {
                        DisposeManaged();
                    }
                    DisposedNative();
                    Disposed = true;
                }
            }

            protected virtual void DisposeManaged()
            {
            }

            protected virtual void DisposedNative()
            {
            }

            public virtual void GetExtendedStatus(uint serialNumber, System.Action<ExtendedStatusReceivedPacket> callback)
            {
            }


            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
                // Finalization is suppressed because cleanup has already run.
                GC.SuppressFinalize(this);
            }

            #endregion
        }

        /// <summary>
        /// Wraps one device manager. Each packet turns the indicator green and restarts a 35-second
        /// one-shot watchdog, which turns it red if no packet comes in time. Mobile-message packets
        /// go on to the presenter's action.
        /// </summary>
        private class ConfiguredCommunicationConnector : CommunicationConnector
        {
            private IDeviceManager deviceManager;
            private ITextDialogDisplayer textDialogDisplayer;
            private string deviceName;
            private Action<MobileMessageReceivedPacket, CommunicationConnector> action;
            private Action<Color> setColor;
            private ITransceiverProtocol protocol;
            private ICallback callback;
            private Timer timer;

            public ConfiguredCommunicationConnector(IDeviceManager deviceManager, ITextDialogDisplayer textDialogDisplayer, string deviceName, Action<MobileMessageReceivedPacket, CommunicationConnector> action, Action<Color> setColor)
            {
                this.deviceManager = deviceManager;
                this.textDialogDisplayer = textDialogDisplayer;
                this.deviceName = deviceName;
                this.action = action;
                this.setColor = setColor;
            }

            /// <summary>
            /// Keeps the protocol and its callback registration. DisposeManaged removes both, and
            /// clearing them lets the next Connect register again.
            /// </summary>
            public void Execute(ITransceiverProtocol protocol)
            {
                this.protocol = protocol;
                this.callback = protocol.RegisterCallback(OnPacketReceived);
            }

            private void OnDisconnect(object state)
            {
                setColor(Color.Red);
            }

            private void OnPacketReceived(ParsedTransceiverReceivedPacket packet)
            {
                setColor(Color.Green);
                // With an infinite period the timer fires only once, so each packet pushes the red
                // indicator another 35 seconds away.
                timer.Change(35000, Timeout.Infinite);

                var mobilePacket = packet as MobileMessageReceivedPacket;
                if (mobilePacket != null)
                {
                    action(mobilePacket, this);
                }
            }

            public override bool IsConnected
            {
                get { return deviceManager.IsConnected; }
            }

            public override void Connect(ISynchronizer synchronizer)
            {
                if (deviceManager.TryConnecting(deviceName, textDialogDisplayer, synchronizer))
                {
                    // A connect while a protocol is still held skips setup, so the callback is
                    // registered only once.
                    if (protocol == null && callback == null)
                    {
                        setColor(Color.Green);
                        timer = new Timer(OnDisconnect, null, 35000, Timeout.Infinite);
                        deviceManager.Execute(this);
                    }
                }
            }

            /// <summary>
            /// Removing the callback and watchdog first means a later Connect sets them up again.
            /// The indicator colour is left as it was.
            /// </summary>
            public override void Disconnect()
            {
                DisposeManaged();
                deviceManager.Disconnect();
            }

            protected override void DisposeManaged()
            {
                if (protocol != null && callback != null)
                {
                    protocol.RemoveCallback(callback);
                    protocol = null;
                    callback = null;
                }

                if (timer != null)
                {
                    timer.SafeDispose();
                    timer = null;
                }
            }

            /// <summary>
            /// The command is queued on the thread pool, so the caller never waits. The callback
            /// runs off the UI thread, and the last argument is an empty action.
            /// </summary>
            public override void GetExtendedStatus(uint serialNumber, Action<ExtendedStatusReceivedPacket> callback)
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    new ExtendedStatusCommand(protocol).Get(serialNumber, callback, () => { return; });
                });
            }
        }
    }
}
