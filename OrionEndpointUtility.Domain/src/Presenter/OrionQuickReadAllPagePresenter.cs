/*
 * Drives the quick-read-all page by routing view events to the shared page model: paging through
 * and clearing readings, switching between grid and paged display, handing a serial number to the
 * single-read page, and toggling two radio links. Each link (CE and ME) is run by a nested
 * CommunicationToggler that connects through a device manager and registers a packet callback. The
 * callback turns mobile messages into reading models added to the page model and shows link health
 * as a color, with a 35-second one-shot timer turning it red when packets stop. Attach must run
 * before the page is usable, since it sets up the host menus and binds the view. DisposeManaged
 * undoes the event wiring, disposes both togglers and detaches the view; the Save Reads menu
 * writes the readings to a timestamped CSV file.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    using CalvaVo.FieldSoftware.Messages;
    using CalvaVo.FieldSoftware.Model;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
    using CalvaVo.FieldSoftware.Orion;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
    using CalvaVo.FieldSoftware.Presenter;
    using CalvaVo.FieldSoftware.Shell.Messages;
    using CalvaVo.FieldSoftware.Shell.Presenter;
    using CalvaVo.FieldSoftware.View;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Threading;

    public class OrionQuickReadAllPagePresenter : BasePresenter, IPagePresenter
    {
        protected IOrionQuickReadAllPage view;

        protected IMenuHost host;

        protected IMediator mediator;

        protected OrionQuickReadAllPageViewModel model;

        private EndpointUtilitySettings settings;

        private Settings rawSettings;

        private ITextDialogDisplayer textDialogDisplayer;

        private OrionQuickReadSinglePageViewModel quickReadSingleViewModel;

        private bool isStandAlone;

        private CommunicationToggler orionCeToggler;

        private CommunicationToggler orionMeToggler;

        /// <summary>
        /// The device-manager factory is asked for "ORION CE" and "ORION ME". Each toggler writes
        /// its link color into its own model property and adds readings through model.AddReading.
        /// Because a toggler starts listening at once if its device is already connected, the model
        /// must be ready before these lines run.
        /// </summary>
        public OrionQuickReadAllPagePresenter(IOrionQuickReadAllPage view, IMediator mediator, OrionQuickReadAllPageViewModel model, EndpointUtilitySettings settings, Settings rawSettings, ITextDialogDisplayer textDialogDisplayer, Func<string, IDeviceManager> deviceMangers, OrionQuickReadSinglePageViewModel quickReadSingleViewModel)
        {
            this.view = view;
            this.mediator = mediator;
            this.model = model;
            this.settings = settings;
            this.rawSettings = rawSettings;
            this.textDialogDisplayer = textDialogDisplayer;
            this.quickReadSingleViewModel = quickReadSingleViewModel;
            this.orionCeToggler = new CommunicationToggler(deviceMangers("ORION CE"),(color)=>this.model.ToggleCeColor=color ,this.model.AddReading, textDialogDisplayer, settings, CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Device_Type_ORION_CE);
            this.orionMeToggler = new CommunicationToggler(deviceMangers("ORION ME"), (color) => this.model.ToggleMeColor=color, this.model.AddReading, textDialogDisplayer, settings, CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Device_Type_ORION_ME);

            view.ChangeCulture(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Culture);
            view.Listen += this.OnListen;
            view.Next += this.OnNext;
            view.Previous += this.OnPrevious;
            view.Reset += this.OnReset;
            view.ToggleOrionCe += this.OnToggleOrionCe;
            view.ToggleOrionMe += this.OnToggleOrionMe;
            view.ViewGrid += this.OnViewGrid;
            view.ViewPagged += this.OnViewPagged;
        }

        /// <summary>
        /// In standalone mode this does nothing. Otherwise it prepares the single-read model
        /// (advanced and unit sections hidden, serial number from the event, old readings cleared,
        /// communications flagged to start) before publishing the page change, so the new page
        /// finds its state already set.
        /// </summary>
        private void OnListen(object sender, EventArgs<uint> e)
        {
            if (!this.isStandAlone)
            {
                this.quickReadSingleViewModel.AdvancedVisible = false;
                this.quickReadSingleViewModel.UnitVisible = false;
                this.quickReadSingleViewModel.SerialNumber = e.Value;
                this.quickReadSingleViewModel.ShouldStartCommunications = true;
                this.quickReadSingleViewModel.ClearReadings();
                this.mediator.Publish(new ChangePage("ORION Quick Read-Single"));
            }
        }

        private void OnNext(object sender, EventArgs e)
        {
            this.model.NextReading();
        }

        private void OnPrevious(object sender, EventArgs e)
        {
            this.model.PreviousReading();
        }

        /// <summary>
        /// Subscribed in Attach. When UniqueChecked changes, the model's Readings may be a
        /// different collection, so the grid is rebound to whatever Readings now returns.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UniqueChecked")
            {
                this.view.ReadingsDataSource = this.model.Readings;
            }
        }

        private void OnReset(object sender, EventArgs e)
        {
            this.model.ClearReadings();
        }

        /// <summary>
        /// Subscribed only in standalone mode, where the left soft key is labelled Back.
        /// </summary>
        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            this.mediator.Publish(new BackPage());
        }

        private void OnToggleOrionCe(object sender, EventArgs e)
        {
            this.orionCeToggler.Toggle(this.view);            
        }

        private void OnToggleOrionMe(object sender, EventArgs e)
        {
            this.orionMeToggler.Toggle(this.view);
        }

        /// <summary>
        /// Owns one radio link: it tracks connection through the device manager, holds the protocol
        /// callback while listening, and runs a one-shot timer that marks the link red if no packet
        /// arrives for 35 seconds. setColor, action and the timer callback can run on non-UI
        /// threads.
        /// </summary>
        private class CommunicationToggler:IDisposable
        {
            private IDeviceManager deviceManager;
            private Action<Color> setColor;
            private Action<MobileMessageViewModel> action;
            private ITextDialogDisplayer textDialogDisplayer;
            private EndpointUtilitySettings settings;
            private ICallback callback;
            private ITransceiverProtocol protocol;
            private string deviceName;
            private Timer timer;
            public CommunicationToggler(IDeviceManager deviceManager, Action<Color> setColor, Action<MobileMessageViewModel> action, ITextDialogDisplayer textDialogDisplayer, EndpointUtilitySettings settings, string deviceName) 
            {
                this.deviceManager = deviceManager;
                this.setColor = setColor;
                this.action = action;
                this.textDialogDisplayer = textDialogDisplayer;
                this.settings = settings;
                this.deviceName = deviceName;
                // If the device is already connected, listening starts immediately with a green
                // indicator; otherwise the indicator shows the neutral control color until Toggle
                // connects.
                if (deviceManager.IsConnected)
                {
                    setColor(Color.Green);
                    // A period of -1 makes this timer fire only once, 35000 ms after creation,
                    // unless OnPacketReceived pushes it back.
                    this.timer = new Timer(new TimerCallback(OnDisconnect),null,35000,-1);
                    // Passes this toggler to the device manager; the protocol later arrives
                    // through Execute, which registers the packet callback.
                    deviceManager.Execute(this);
                }
                else
                    setColor(System.Drawing.SystemColors.Control);
            }

            ~CommunicationToggler()
            {
                this.Dispose(false);
            }

            protected bool Disposed { get; private set; }

            /// <summary>
            /// The Disposed flag makes repeated calls no-ops. The finalizer path (disposing false)
            /// skips the callback and timer cleanup, because those objects may already be
            /// finalized.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!this.Disposed)
                {
                    if (disposing)
                    {
                        if (this.protocol != null && this.callback != null)
                        {
                            this.protocol.RemoveCallback(this.callback);
                            this.protocol = null;
                            this.callback = null;
                        }
                        if (this.timer != null)
                        {
                            this.timer.SafeDispose();
                            this.timer = null;
                        }
                    }
                    this.Disposed = true;
                }
            }

            /// <summary>
            /// Keeps the protocol so the callback can be removed later in Toggle or Dispose.
            /// </summary>
            public void Execute(ITransceiverProtocol protocol)
            {
                this.protocol = protocol;
                this.callback = protocol.RegisterCallback(this.OnPacketReceived);
            }

            private void OnDisconnect(Object state)
            {
                setColor(Color.Red);
            }

            /// <summary>
            /// Runs for every packet, not only mobile messages. A packet of any kind resets the
            /// indicator to green and restarts the 35-second countdown. For example, a packet at 10
            /// s moves the red change from 35 s to 45 s.
            /// </summary>
            private void OnPacketReceived(ParsedTransceiverReceivedPacket packet)
            {
                if (packet is MobileMessageReceivedPacket)
                {
                    MobileMessageReceivedPacket mobilePacket = (MobileMessageReceivedPacket)packet;
                    MobileMessageViewModel mobileModel = null;
                    // A status whose type is CeStatus, or derives from it, produces a CE reading
                    // model; any other status type produces an ME reading model.
                    if (typeof(CeStatus).IsAssignableFrom(mobilePacket.Status.GetType()))
                        mobileModel = new OrionCeMobileMessageViewModel(mobilePacket,this.settings.EngineeringMode);
                    else
                        mobileModel = new OrionMeMobileMessageViewModel(mobilePacket,this.settings.EngineeringMode);
                    this.action(mobileModel);
                }
                setColor(Color.Green);
                // The field is read once into a local because Toggle or Dispose on another thread
                // may set it to null between the check and the Change call.
                Timer timer = this.timer;
                if (timer != null)
                    timer.Change(35000, -1);
            }

            private object threadLock = new object();
            /// <summary>
            /// The lock keeps two toggles from interleaving a disconnect with a connect.
            /// </summary>
            public void Toggle(ISynchronizer synchrnoizer)
            {
                lock (threadLock)
                {
                    if (this.deviceManager.IsConnected)
                    {
                        // The timer is stopped before disconnecting so it cannot later paint a
                        // disconnected link red.
                        if (this.timer != null)
                        {
                            this.timer.SafeDispose();
                            this.timer = null;
                        }
                        this.setColor(System.Drawing.SystemColors.Control);
                        this.deviceManager.Disconnect();

                        if (this.protocol != null && this.callback != null)
                        {
                            this.protocol.RemoveCallback(this.callback);
                            this.protocol = null;
                            this.callback = null;
                        }
                    }
                    else if (this.deviceManager.TryConnecting(deviceName, this.textDialogDisplayer, synchrnoizer))
                    {
                        this.setColor(System.Drawing.Color.Green);
                        this.timer = new Timer(new TimerCallback(OnDisconnect), null, 35000, -1);
                        this.deviceManager.Execute(this);
                    }
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Bound to the Save Reads menu in Attach. Any exception, including a failure to create the
        /// folder or file, is reported in a dialog with its message and stack trace instead of
        /// being thrown.
        /// </summary>
        private void OnSave()
        {
            try
            {
                DateTime dateTime = DateTime.Now;
                // The file goes under My Documents\ORION and is named from the sortable "s" time
                // format, with colons replaced by hyphens (12:30:05 becomes 12-30-05), since
                // Windows file names can't contain colons. FileMode.Create overwrites a file with
                // the same name.
                FileInfo fileInfo = (new[] { Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", string.Format("Quick Reads {0}.csv",dateTime.ToString("s").Replace(':','-'))}).EnsureFileLocation();
                using(FileStream stream = new FileStream(fileInfo.FullName, FileMode.Create))
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // The header names 13 columns; the rows are written by the model's
                    // WriteReadingsToCsv.
                    writer.WriteLine("S/N, Curr Reading, Midnight Reading, Read UTC Date/Time, RSSI, Via Ir/RF, Tamper, No Usage, Reverse Flow, Meter Type, Cover Removal, Low Battery, Index Changed");
                    this.model.WriteReadingsToCsv(writer);
                    writer.Flush();
                    writer.Close();
                }
                this.textDialogDisplayer.ShowOn(this.view, string.Format(Resources.Your_quick_read_data_has_been_saved_to_the_file, fileInfo.FullName), Resources.Quick_Read_Data_Saved, TextDialogButtons.Ok);

            }
            catch (Exception ex)
            {
                this.textDialogDisplayer.ShowOn(this.view,string.Format(Resources.An_unexpected_error_was_encountered_saving_your_quick_read_data
                                                                        ,Environment.NewLine
                                                                        ,ex.Message
                                                                        ,ex.StackTrace)
                                            ,Resources.Unexpected_Error_Encountered
                                            ,TextDialogButtons.Ok);
            }
        }

        private void OnViewGrid(object sender, EventArgs e)
        {
            this.model.GridVisible = true;
            this.model.PaggedVisible = false;
        }

        private void OnViewPagged(object sender, EventArgs e)
        {
            this.model.PaggedVisible = true;
            this.model.GridVisible = false;
        }

        public void Attach(IMenuHost host)
        {
            this.host = host;
            // A missing or unparsable Page.IsStandAlone setting gives null, and GetValueOrDefault
            // then treats it as false (not standalone).
            this.isStandAlone = this.rawSettings["Page.IsStandAlone"].ToBoolean().GetValueOrDefault();
            
            // Standalone mode hides Listen, disables radio switching, puts Back on the left key
            // and leaves the right key blank and disabled. Otherwise the left key opens the menu
            // and the right key is Back.
            this.model.ListenVisible = !this.isStandAlone;
            this.model.CanTurnOnRadios = !this.isStandAlone;
            this.host.Title = Resources.ORION_Quick_Read_All;
            this.host.RightText = this.isStandAlone ? string.Empty : Resources.Back;
            this.host.RightEnabled = !this.isStandAlone;
            this.host.LeftText = this.isStandAlone ? Resources.Back : Resources.Menu;
            this.host.LeftEnabled = true;
            this.host.ConfigureMenu("Save Reads", this.OnSave);
            if (this.isStandAlone)
            {
                this.mediator.Subscribe<LeftSoftKeyPressed>(this.OnLeftSoftKeyPressed);
            }
            else
            {
                // The Firmware Updater entry is added only in engineering mode, before the
                // separator and Exit.
                this.host.AddMenu("ORION IR Programming")
                         .AddMenu("ORION Quick Read-Single")
                         .AddMenu("ORION Profile Extraction")
                         .AddMenu("ORION Network Communication Test")
                         .AddMenu("Settings")
                         .AddMenu("Save Reads", Resources.Save_Reads);
                if (this.settings.EngineeringMode)
                    this.host.AddMenu("ORION IR Firmware Updater");
                this.host.AddMenuSeperator()
                         .AddMenu("Exit");
            }
            this.model.ActionsEnabled = true;
            this.model.RawRssiVisible = this.settings.EngineeringMode;
            // The view acts as the model's synchronizer so that model changes raised from toggler
            // threads are marshaled through it.
            this.model.Synchronizer = this.view;
            this.view.DataContext = this.model;
            this.view.ReadingsDataSource = this.model.Readings;
            // The view is bound before subscribing so the initial Readings binding is in place
            // when UniqueChecked first changes.
            this.model.PropertyChanged += this.OnModelPropertyChanged;

            host.Attach(view);
        }

        protected override void DisposeManaged()
        {
            // The togglers are disposed first, so their callbacks and timers stop before the view
            // and model they write to are released.
            if (this.orionCeToggler != null)
            {
                this.orionCeToggler.SafeDispose();
                this.orionCeToggler = null;
            }

            if (this.orionMeToggler != null)
            {
                this.orionMeToggler.SafeDispose();
                this.orionMeToggler = null;
            }

            if (this.host != null)
            {
                this.host.UnconfigureMenu("Save Reads");
                this.host.ClearMenus();
                this.host = null;
            }

            if (this.view != null)
            {
                this.view.Listen -= this.OnListen;
                this.view.Next -= this.OnNext;
                this.view.Previous -= this.OnPrevious;
                this.view.Reset -= this.OnReset;
                this.view.ToggleOrionCe -= this.OnToggleOrionCe;
                this.view.ToggleOrionMe -= this.OnToggleOrionMe;
                this.view.ViewGrid -= this.OnViewGrid;
                this.view.ViewPagged -= this.OnViewPagged;
                this.view.Remove();
                this.view = null;
            }
            if (this.model != null)
            {
                this.model.PropertyChanged -= this.OnModelPropertyChanged;
                // The synchronizer is swapped for NullSynchronizer so that any later model update
                // is no longer routed to the removed view.
                this.model.Synchronizer = NullSynchronizer.Instance;
                this.model = null;
            }
            // Mirrors Attach: the LeftSoftKeyPressed subscription exists only in standalone mode.
            if (this.mediator != null && this.isStandAlone)
            {
                this.mediator.Unsubscribe<LeftSoftKeyPressed>(this.OnLeftSoftKeyPressed);
                this.mediator = null;
            }
        }
    }
}
