/*
 * Runs the IR programming page for an ORION Cellular V5 endpoint by turning view button events
 * into IR commands. Each command goes through ExecuteIRCommand, which disables the page and host
 * buttons, hands the action to the device manager wrapped in a serial-number check, and re-enables
 * them when Execute returns. On success, handlers update the shared model's property bag
 * (OperatingMode, ExtendedStatus), log a programming event and usually re-read the endpoint.
 * Attach must run before any handler fires, because the handlers use host and host is null until
 * then.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    using System;
    using System.IO;
    using System.Security.Principal;
    using System.Threading;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
    using CalvaVo.FieldSoftware.Orion;
    using CalvaVo.FieldSoftware.Orion.Presenter;
    using CalvaVo.FieldSoftware.Presenter;
    using CalvaVo.FieldSoftware.Shell.Messages;
    using CalvaVo.FieldSoftware.Shell.Presenter;
    using CalvaVo.FieldSoftware.View;

    public class OrionCellularV5IRProgrammingPagePresenter : BasePresenter, IPagePresenter
    {
        /// <summary>
        /// Assigned only in Attach and set to null in DisposeManaged, so every handler that touches
        /// it needs Attach to have run and the presenter not to be disposed.
        /// </summary>
        private IMenuHost host;

        private IOrionIRProgrammingPage view;

        /// <summary>
        /// Shared with the view as its DataContext; values under the keys "OperatingMode",
        /// "SerialNumber" and "ExtendedStatus" are read and written through Get/Set.
        /// </summary>
        private OrionIRProgrammingPageViewModel model;

        private IRReadManager readManager;

        private IMediator mediator;

        private EndpointUtilitySettings settings;

        private IDeviceManager deviceManager;

        /// <summary>
        /// Each call yields a new editor presenter, which OnViewExtendedStatus disposes when the
        /// editor returns.
        /// </summary>
        private Func<ExtendedStatusFormPresenter> extendedStatusFormPresenterFactory;

        private ITextDialogDisplayer textDialogDisplayer;

        /// <summary>
        /// Prepared by OnListen before it switches to the single quick read page.
        /// </summary>
        private OrionQuickReadSinglePageViewModel quickReadSingleModel;

        private IIdentity identity;

        private Func<OrionCellularV5AdvancedIrPresenter> advancedPresneter;

        public OrionCellularV5IRProgrammingPagePresenter(IOrionIRProgrammingPage view, OrionIRProgrammingPageViewModel model, IMediator mediator, IRReadManager readManager, EndpointUtilitySettings settings, IDeviceManager deviceManager, Func<ExtendedStatusFormPresenter> extendedStatusFormPresenterFactory, ITextDialogDisplayer textDialogDisplayer, OrionQuickReadSinglePageViewModel quickReadSingleModel, IIdentity identity, Func<OrionCellularV5AdvancedIrPresenter> advancedPresneter)
            : base()
        {
            this.view = view;
            this.model = model;
            this.mediator = mediator;
            this.readManager = readManager;
            this.settings = settings;
            this.deviceManager = deviceManager;
            this.extendedStatusFormPresenterFactory = extendedStatusFormPresenterFactory;
            this.textDialogDisplayer = textDialogDisplayer;
            this.identity = identity;
            this.quickReadSingleModel = quickReadSingleModel;
            this.advancedPresneter = advancedPresneter;
            this.view.ChangeCulture(Resources.Culture);
            readManager.ChangeDefault(1);
            // The view synchronizes model change notifications until DisposeManaged swaps in
            // NullSynchronizer.
            model.Synchronizer = view;
            view.DataContext = model;
            view.ViewExtendedStatus += new EventHandler(OnViewExtendedStatus);
            view.Listen += new EventHandler(OnListen);
            view.Pause += new EventHandler(OnPause);
            view.Program += new EventHandler(OnProgram);
            view.Read += new EventHandler(OnRead);
            view.Start += new EventHandler(OnStart);
            view.Stop += new EventHandler(OnStop);
            view.Advanced += new EventHandler(view_Advanced);
            mediator.Subscribe<RightSoftKeyPressed>(this.OnRightSoftKeyPressed);
        }

        private void view_Advanced(object sender, EventArgs e)
        {
            // The advanced presenter is disposed as soon as Display returns.
            using (var pres = advancedPresneter())
            {
                pres.Display(model);
            }
        }

        private void OnRightSoftKeyPressed(RightSoftKeyPressed e)
        {
            // The right soft key always navigates back, whatever the page state.
            mediator.Publish(new BackPage(0));
        }

        private void OnPause(object sender, EventArgs e)
        {
            // The model is updated and the event logged only when the endpoint accepted the mode
            // change; a refusal leaves the displayed and stored mode as they were.
            if (this.SetOperatingMode(OperatingMode.Disabled))
            {
                model.OperationalMode = Resources.ResourceManager.GetEnumString(OperatingMode.Disabled, Resources.Culture);
                model.LogProgrammingEvent("Radio PAUSE", identity, settings);
                model.Set("OperatingMode", OperatingMode.Disabled);
            }
        }

        private void OnProgram(object sender, EventArgs e)
        {
            this.model.Title = Resources.ORION_LTE_IR_Programming_In_Progress;
            // On success the action runs the programming steps; the second delegate is passed on
            // as the error callback and sets the error title.
            this.ExecuteIRCommand(coms =>
                {
                    // The status is read and cleared first; in the non-force-read branch this
                    // cleared status is what gets written back.
                    Status status = coms.GetExtendedStatus(model.Unit);
                    status.Clear();
                    if (status.EndpointType.RequiresForceRead())
                    {
                        coms.ForceRead(model.Unit);
                    }
                    else
                    {
                        // A null Reading is sent as the default value of its type.
                        coms.SetCurrentReading(model.Unit, model.Reading.GetValueOrDefault());
                        if (coms.SetExtendedStatus(status, model.Unit) != SetResponse.Success)
                        {
                            // Throwing ends the action before the log entry, the wait and the
                            // re-read.
                            throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                        }
                    }

                    model.LogProgrammingEvent("Reading Change", identity, settings);
                    // Blocks the calling thread for three seconds (3000 ms) before the endpoint is
                    // re-read.
                    Thread.Sleep(3000);
                    readManager.ReadCellularV5(coms, false);
                    // The host title is refreshed after the re-read, so it shows whatever title
                    // the model holds at that point.
                    host.Title = model.Title;
                },
                () =>  model.Title = Resources.ORION_LTE_IR_Program_Error);
        }

        private void OnRead(object sender, EventArgs e)
        {
            this.model.ActionsEnabled = false;
            this.model.ReadEnable = false;
            this.host.RightEnabled = false;
            this.host.LeftEnabled = false;
            // The delegate restores the read button, gives it focus and sets the read error title;
            // ActionsEnabled is not restored here.
            readManager.Read(view, delegate
                                      {
                                          this.model.ReadEnable = true;
                                          this.view.SetReadButtonFocus();
                                          this.model.Title = Resources.ORION_IR_Read_Error;
                                      });

            // The read can end with this presenter disposed, and then host is null; checking
            // Disposed keeps the re-enable from dereferencing it.
            if (!this.Disposed)
            {
                this.host.RightEnabled = true;
                this.host.LeftEnabled = true;
            }
        }

        private void OnStart(object sender, EventArgs e)
        {
            // Captured before the change so that the page switch or dialog below happens only on a
            // real transition into Sync; pressing Start while already in Sync does neither.
            OperatingMode previousOperatingMode = model.Get<OperatingMode>("OperatingMode");
            if (this.SetOperatingMode(OperatingMode.Sync))
            {
                model.OperationalMode = Resources.ResourceManager.GetEnumString(OperatingMode.Sync, Resources.Culture);
                model.LogProgrammingEvent("Radio START", identity, settings);
                model.Set("OperatingMode", OperatingMode.Sync);
                if (previousOperatingMode != OperatingMode.Sync)
                {
                    // The setting chooses between the startup verification page and a plain
                    // confirmation dialog.
                    if (settings.VerifyActivationThroughIR)
                    {
                        this.mediator.Publish(new ChangePage("ORION Cellular V5 Startup"));
                    }
                    else
                    {
                        this.textDialogDisplayer.ShowOn(view, Resources.Network_communication_has_started_dialog_text, Resources.Network_Communication_Started, TextDialogButtons.OK);
                    }
                }
            }
        }

        private void OnStop(object sender, EventArgs e)
        {
            // The mode changes only when the user answers Yes; No leaves the endpoint untouched.
            if (this.textDialogDisplayer.ShowOn(view, Resources.Stopping_the_endpoint_suspends_data_profiling, Resources.Profile_Data_Warning, TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                if (this.SetOperatingMode(OperatingMode.QuickStop))
                {
                    model.OperationalMode = Resources.ResourceManager.GetEnumString(OperatingMode.QuickStop, Resources.Culture);
                    model.LogProgrammingEvent("Radio STOP", identity, settings);
                    model.Set("OperatingMode", OperatingMode.QuickStop);
                }
            }
        }

        private bool SetOperatingMode(OperatingMode mode)
        {
            // Assigned inside the closure; it stays false if the action never runs or fails before
            // the response is checked.
            bool success = false;
            this.ExecuteIRCommand(
                coms =>
                    {
                        if (mode == OperatingMode.Sync)
                        {
                            // Only when entering Sync: sends the registration timeout from
                            // settings (60 when unset) and sets the endpoint clock to the current
                            // UTC time.
                            coms.SetNetworkRegistrationTimeout(settings.LTERegistrationTimeout ?? 60);
                            coms.SetCurrentTime(DateTime.UtcNow);
                        }

                        success = coms.SetOperatingMode(mode) == SetResponse.Success;
                        if (!success)
                        {
                            throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                        }
                        
                        // Disabled and QuickStop are followed by a re-read and a title refresh;
                        // Sync skips the re-read here.
                        if (mode != OperatingMode.Sync)
                        {
                            readManager.ReadCellularV5(coms, false);
                            host.Title = model.Title;
                        }
                    });

            return success;
        }

        private void WriteLog(TextWriter writer, string line)
        {
            // Writes the line as given, adding no newline, and skips it when HasValue is false.
            if (StringExtensions.HasValue(line))
            {
                writer.Write(line);
            }
        }

        private void ExecuteIRCommand(Action<IOrionCellularV5IRCommunications> action)
        {
            // Same as the two-argument overload, with an error callback that does nothing.
            this.ExecuteIRCommand(action, () => { });
        }
        private void ExecuteIRCommand(Action<IOrionCellularV5IRCommunications> action, Action onError)
        {
            // Page and host controls stay disabled while Execute runs and come back after it
            // returns, on both success and handled failure.
            this.model.ActionsEnabled = false;
            this.model.ReadEnable = false;
            this.host.RightEnabled = false;
            this.host.LeftEnabled = false;
            deviceManager.Execute(
                textDialogDisplayer,
                view,
                new OrionCellularV5EnsureSerialNumberIRCommand(model.Get<uint>("SerialNumber"), model.Unit, textDialogDisplayer, view, action),
                onError);
            this.model.ActionsEnabled = true;
            this.model.ReadEnable = true;
            this.host.RightEnabled = true;
            this.host.LeftEnabled = true;
        }

        private void OnViewExtendedStatus(object sender, EventArgs e)
        {
            using (ExtendedStatusFormPresenter pres = this.extendedStatusFormPresenterFactory())
            {
                var devStatus = model.Get<Status>("ExtendedStatus");
                // The callback runs each time the user saves in the editor; pres.Close is called
                // only after the endpoint accepts the write.
                pres.Editor(model.Get<uint>("SerialNumber"), model.Get<Status>("ExtendedStatus"), state =>
                    {
                        bool success = false;
                        ExecuteIRCommand(coms =>
                        {
                            // A fresh status is read from the endpoint and the edited state is
                            // applied on top of it, so the cached model copy is not what gets
                            // written.
                            var newStatus = coms.GetExtendedStatus(model.Unit);
                            state.AssignValues(newStatus);
                            success = coms.SetExtendedStatus(newStatus, model.Unit) == SetResponse.Success;
                            if (success)
                            {
                                // The model is updated only after the endpoint accepts the write;
                                // a refusal throws and the cached status stays as before.
                                model.Set("ExtendedStatus", newStatus);
                            }
                            else
                            {
                                throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                            }
                        });
                        if (success)
                        {
                            pres.Close();
                        }
                    });
            }
        }

        private void OnListen(object sender, EventArgs e)
        {
            // The single quick read model is reset and pointed at this endpoint's serial number
            // before the page switch, so that page starts communicating with clean readings and
            // zero counts.
            this.quickReadSingleModel.ShouldStartCommunications = true;
            this.quickReadSingleModel.ClearReadings();
            this.quickReadSingleModel.ZeroOutCounts();
            this.quickReadSingleModel.SerialNumber = model.Get<uint>("SerialNumber");
            this.mediator.Publish(new ChangePage("ORION Quick Read-Single"));
        }

        public void Attach(IMenuHost host)
        {
            this.host = host;
            host.RightText = Resources.Back;
            host.RightEnabled = true;
            host.LeftEnabled = true;
            host.LeftText = Resources.Menu;
            host.Title = model.Title;
            // The firmware updater entry is added only in engineering mode, before the separator
            // and Exit.
            host.AddMenu("ORION Quick Read-All").AddMenu("ORION Quick Read-Single").AddMenu("ORION Profile Extraction").AddMenu("ORION Network Communication Test").AddMenu("Settings");
            if (this.settings.EngineeringMode)
            {
                host.AddMenu("ORION IR Firmware Updater");
            }

            host.AddMenuSeperator().AddMenu("Exit");
            // The view is attached last, after the title, buttons and menus are set.
            host.Attach(view);
        }

        /// <summary>
        /// Clean up managed resources.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (view != null)
            {
                view.ViewExtendedStatus -= new EventHandler(OnViewExtendedStatus);
                view.Listen -= new EventHandler(OnListen);
                view.Pause -= new EventHandler(OnPause);
                view.Program -= new EventHandler(OnProgram);
                view.Read -= new EventHandler(OnRead);
                view.Start -= new EventHandler(OnStart);
                view.Stop -= new EventHandler(OnStop);
                view.Remove();
                view.SafeDispose();
                view = null;
            }

            if (mediator != null)
            {
                // Unsubscribed so that a later right soft key press no longer reaches this
                // disposed presenter.
                this.mediator.Unsubscribe<RightSoftKeyPressed>(this.OnRightSoftKeyPressed);
                mediator = null;
            }

            if (model != null)
            {
                // Detaches the view from the model so later model changes are not marshalled to
                // the disposed view.
                this.model.Synchronizer = NullSynchronizer.Instance;
                model = null;
            }

            if (host != null)
            {
                host.ClearMenus();
                host = null;
            }

            if (deviceManager != null)
            {
                // The presenter disposes the device manager it was given, so that instance cannot
                // be reused after this page is disposed.
                this.deviceManager.SafeDispose();
                this.deviceManager = null;
            }
        }
    }
}
