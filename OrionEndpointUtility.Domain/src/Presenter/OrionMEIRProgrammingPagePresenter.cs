/*
 * Presents the ORION ME IR programming page, where a technician reads an endpoint, writes a new
 * reading and gas drive-circle settings, changes its radio operating mode and edits its extended
 * status. View events are wired in the constructor to handlers. Those handlers route endpoint work
 * through ExecuteIRCommand, which greys out the page and wraps each action in a command tied to
 * the model's serial number and unit. Results are written back into the model, which mirrors its
 * Title to the menu host and logs each programming change. Attach builds the menu, and
 * DisposeManaged detaches the handlers and clears the menus.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    using CalvaVo.FieldSoftware.Model;
    using CalvaVo.FieldSoftware.Orion;
    using CalvaVo.FieldSoftware.Orion.Presenter;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
    using CalvaVo.FieldSoftware.Presenter;
    using CalvaVo.FieldSoftware.Shell.Messages;
    using CalvaVo.FieldSoftware.Shell.Presenter;
    using CalvaVo.FieldSoftware.View;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Resources;
    using System.Security.Principal;
    using System.Threading;

    public class OrionMEIRProgrammingPagePresenter : BasePresenter, IPagePresenter
    {
        private View.IOrionIRProgrammingPage view;
        private OrionIRProgrammingPageViewModel model;
        private IRReadManager readManager;
        private IDeviceManager deviceManager;
        private ITextDialogDisplayer textDialogDisplayer;
        private IIdentity identity;
        private EndpointUtilitySettings settings;
        /// <summary>
        /// Factory for the drive-circle picker; each use creates and disposes a fresh dialog
        /// presenter.
        /// </summary>
        private Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionSelectionDialogPresenter;
        private Func<ExtendedStatusFormPresenter> extendedStatusFormPresenterFactory;
        private OrionQuickReadSinglePageViewModel quickReadSingleModel;
        private Func<OrionMEIRAdvancedDialogPresenter> advancedDialogPresenterFactory;
        /// <summary>
        /// Known drive circles, searched by ID when an endpoint reports its drive-circle index
        /// after an extended-status write.
        /// </summary>
        private IEnumerable<GasDriveCircle> driveCircles;
        private IMediator mediator;
        private IMenuHost host;

        public OrionMEIRProgrammingPagePresenter(View.IOrionIRProgrammingPage view, OrionIRProgrammingPageViewModel model, IRReadManager readManager, IDeviceManager deviceManager, ITextDialogDisplayer textDialogDisplayer, IIdentity identity, EndpointUtilitySettings settings, Func<ExtendedStatusFormPresenter> extendedStatusFormPresenterFactory, OrionQuickReadSinglePageViewModel quickReadSingleModel, IMediator mediator, Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionSelectionDialogPresenter, Func<OrionMEIRAdvancedDialogPresenter> advancedDialogPresenterFactory, IEnumerable<GasDriveCircle> driveCircles)
        {
            this.view = view;
            this.model = model;
            this.readManager = readManager;
            this.deviceManager = deviceManager;
            this.textDialogDisplayer = textDialogDisplayer;
            this.identity = identity;
            this.settings = settings;
            this.extendedStatusFormPresenterFactory = extendedStatusFormPresenterFactory;
            this.quickReadSingleModel = quickReadSingleModel;
            this.mediator = mediator;
            this.gasDriveCircleSelectionSelectionDialogPresenter = gasDriveCircleSelectionSelectionDialogPresenter;
            this.advancedDialogPresenterFactory = advancedDialogPresenterFactory;
            this.driveCircles = driveCircles;
            view.ChangeCulture(Resources.Culture);
            readManager.ChangeDefault(1);
            model.Synchronizer = view;
            view.DataContext = model;
            // Lets Title changes on the model reach the menu host once one is attached.
            model.PropertyChanged += new PropertyChangedEventHandler(this.OnModelPropertyChanged);
            view.Advanced += new EventHandler(this.OnAdvanced);
            view.ChangeDriveCircle += new EventHandler(this.OnChangeDriveCircle);
            view.Listen += new EventHandler(this.OnListen);
            view.NextUnit += new EventHandler(this.OnNextUnit);
            view.Pause += new EventHandler(this.OnPause);
            view.Program += new EventHandler(this.OnProgram);
            view.Read += new EventHandler(this.OnRead);
            view.Start += new EventHandler(this.OnStart);
            view.Stop += new EventHandler(this.OnStop);
            view.ViewExtendedStatus += new EventHandler(this.OnViewExtendedStatus);
        }

        private void ExecuteIRCommand(Action<IOrionMeIRCommunications> action)
        {
            // The variant for callers that need no error handling: the error callback does
            // nothing.
            this.ExecuteIRCommand(action, () => { });
        }

        /// <summary>
        /// Every endpoint command passes through here. The page and soft keys are disabled during
        /// the command and re-enabled afterwards. Callers read flags set inside the action right
        /// after this returns, so they rely on the action having run by then.
        /// </summary>
        private void ExecuteIRCommand(Action<IOrionMeIRCommunications> action, Action onError)
        {
            this.model.ActionsEnabled = false;
            this.model.ReadEnable = false;
            this.host.RightEnabled = false;
            this.host.LeftEnabled = false;
            // The action is wrapped in a command built from the model's serial number and unit.
            // onError is handed to the device manager alongside it.
            this.deviceManager.Execute(this.textDialogDisplayer, this.view, new OrionMEEnsureSerialNumberIRCommand(this.model.Get<uint>("SerialNumber"), this.model.Unit, this.textDialogDisplayer, this.view, action), onError);
            this.model.ActionsEnabled = true;
            this.model.ReadEnable = true;
            this.host.RightEnabled = true;
            this.host.LeftEnabled = true;
        }

        private void OnAdvanced(object sender, EventArgs e)
        {
            using (OrionMEIRAdvancedDialogPresenter presenter = this.advancedDialogPresenterFactory())
            {
                presenter.Display(this.model);
            }
        }

        private void OnChangeDriveCircle(object sender, EventArgs e)
        {
            using (GasDriveCircleSelectionDialogPresenter presenter = this.gasDriveCircleSelectionSelectionDialogPresenter())
            {
                // The model's own drive circle is preferred; the settings default is used only
                // when the model has none.
                GasDriveCircleSelectionDialogViewModel gasDriveCircle = presenter.Display(this.model.Get<GasDriveCircle>("GasDriveCircle") ?? this.settings.DefaultGasDriveCircle, new float?(this.model.PressureFactor), new MeterDirection?(this.model.Get<MeterDirection>("MeterDirection")));
                // A null result means the dialog produced no selection, and the model is left
                // untouched.
                if (gasDriveCircle != null)
                {
                    this.model.AssignGasDriveCircle(gasDriveCircle);
                    this.model.Set<MeterDirection>("MeterDirection", (MeterDirection)gasDriveCircle.MeterDirection);
                }
            }
        }

        private void OnListen(object sender, EventArgs e)
        {
            // Primes the quick-read page for this endpoint: communications start on arrival,
            // readings and counts are zeroed, and only this serial number is targeted.
            this.quickReadSingleModel.ShouldStartCommunications = true;
            this.quickReadSingleModel.ClearReadings();
            this.quickReadSingleModel.ZeroOutCounts();
            this.quickReadSingleModel.SerialNumber = new uint?(this.model.Get<uint>("SerialNumber"));
            this.mediator.Publish<ChangePage>(new ChangePage("ORION Quick Read-Single"));
        }

        private void OnNextUnit(object sender, EventArgs e)
        {
            this.model.ToggleUnitData();
        }

        private void OnPause(object sender, EventArgs e)
        {
            // The model is updated and the event logged only if the endpoint accepted the mode
            // change.
            if (this.SetOperatingMode(OperatingMode.Standby))
            {
                this.model.OperationalMode = Resources.ResourceManager.GetEnumString<OperatingMode>(OperatingMode.Standby, Resources.Culture);
                this.model.LogProgrammingEvent("Radio PAUSE", this.identity, this.settings);
                this.model.Set<OperatingMode>("OperatingMode", OperatingMode.Standby);
            }
        }

        private void OnProgram(object sender, EventArgs e)
        {
            // OnModelPropertyChanged pushes this title to the host. The error callback below
            // replaces it if the command fails.
            this.model.Title = Resources.ORION_ME_IR_Programming_In_Progress;
            this.ExecuteIRCommand(delegate (IOrionMeIRCommunications coms) {
                // A null reading is written as 0.
                coms.SetCurrentReading(this.model.Unit, this.model.Reading ?? 0);
                Status extendedStatus = coms.GetExtendedStatus(this.model.Unit);
                // The status is cleared before use. For gas endpoints the drive-circle fields
                // below are then filled from the model.
                extendedStatus.Clear();
                if (extendedStatus.EndpointType.IsGas())
                {
                    GasExtendedStatus gasExtendedStatus = extendedStatus as GasExtendedStatus;
                    GasDriveCircle circle = this.model.Get<GasDriveCircle>("GasDriveCircle");
                    gasExtendedStatus.DriveCircleIndex = (byte) circle.ID;
                    // Stored rollover is the circle rollover divided by the pressure factor and
                    // truncated, e.g. 10000 / 2 = 5000, or 10000 / 3 = 3333.
                    gasExtendedStatus.Rollover = (uint) (circle.Rollover / this.model.PressureFactor);
                    gasExtendedStatus.CounterNumerator = circle.IndexIncrementCounts;
                    gasExtendedStatus.CounterDenominator = circle.MeterPulsesPerIndexIncrement;
                    gasExtendedStatus.MeterDirection = this.model.Get<MeterDirection>("MeterDirection");
                }
                // Endpoint types that require a force read get a meter-read request and a fixed
                // wait instead of a status write. In that branch the gas fields prepared above are
                // not sent.
                if (extendedStatus.EndpointType.RequiresForceRead())
                {
                    coms.GetForceMeterRead(this.model.Unit);
                    if (extendedStatus.IsDual)
                    {
                        // Dual endpoints are given 10 seconds before the reading is taken, single
                        // ones 5.
                        Thread.Sleep(10000);
                    }
                    else
                    {
                        Thread.Sleep(5000);
                    }
                }
                else if (coms.SetExtendedStatus(extendedStatus, this.model.Unit) != SetResponse.Success)
                {
                    // Throwing aborts the action, so the log entry and re-read below are skipped.
                    throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                }
                this.model.LogProgrammingEvent("Reading Change", this.identity, this.settings);
                // Reads the endpoint back over the same communications, so the page shows what was
                // actually programmed.
                this.readManager.ReadME(coms);
            }, delegate {
                // Runs only when the command fails, and marks the page title as a programming
                // error.
                this.model.Title = Resources.ORION_ME_IR_Program_Error;
            });
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skipped before Attach sets the host, and skipped when the titles already match, so
            // the host is not reassigned with the same text.
            if ((this.host != null) && (string.Equals("Title", e.PropertyName) && !string.Equals(this.host.Title, this.model.Title)))
            {
                this.host.Title = this.model.Title;
            }
        }

        private void OnRead(object sender, EventArgs e)
        {
            this.model.ActionsEnabled = false;
            this.model.ReadEnable = false;
            this.host.RightEnabled = false;
            this.host.LeftEnabled = false;
            // The callback runs on a read error: it restores the Read button, focuses it and shows
            // an error title.
            this.readManager.Read(this.view, delegate {
                this.model.ReadEnable = true;
                this.view.SetReadButtonFocus();
                this.model.Title = Resources.ORION_IR_Read_Error;
            });
            // The read may end with this presenter disposed, in which case the host is null and
            // the keys are left alone.
            if (!base.Disposed)
            {
                this.host.RightEnabled = true;
                this.host.LeftEnabled = true;
            }
        }

        private void OnStart(object sender, EventArgs e)
        {
            if (this.SetOperatingMode(OperatingMode.Normal))
            {
                this.model.OperationalMode = Resources.ResourceManager.GetEnumString<OperatingMode>(OperatingMode.Normal, Resources.Culture);
                this.model.LogProgrammingEvent("Radio START", this.identity, this.settings);
                this.model.Set<OperatingMode>("OperatingMode", OperatingMode.Normal);
            }
        }

        private void OnStop(object sender, EventArgs e)
        {
            // Dual-firmware endpoints skip the data-profiling warning. For the rest, any answer
            // but Yes cancels the stop.
            if ((this.model.Get<FirmwareVersion>("FirmwareVersion").Type == FirmwareType.Dual) || (this.textDialogDisplayer.ShowOn(this.view, Resources.Stopping_the_endpoint_suspends_data_profiling, Resources.Profile_Data_Warning, TextDialogButtons.YesNo) == TextDialogResult.Yes))
            {
                if (this.SetOperatingMode(OperatingMode.Inactive))
                {
                    this.model.OperationalMode = Resources.ResourceManager.GetEnumString<OperatingMode>(OperatingMode.Inactive, Resources.Culture);
                    this.model.LogProgrammingEvent("Radio STOP", this.identity, this.settings);
                    this.model.Set<OperatingMode>("OperatingMode", OperatingMode.Inactive);
                }
            }
        }

        private void OnViewExtendedStatus(object sender, EventArgs e)
        {
            using (ExtendedStatusFormPresenter pres = this.extendedStatusFormPresenterFactory())
            {
                // Before the editor opens, the stored status is aligned with the model's drive
                // circle and meter direction. When no circle is set, only the meter direction is
                // updated.
                Status status = this.model.Get<Status>("ExtendedStatus");
                if (status.EndpointType.IsGas())
                {
                    GasExtendedStatus gasExtendedStatus = status as GasExtendedStatus;
                    GasDriveCircle circle = this.model.Get<GasDriveCircle>("GasDriveCircle");
                    if (circle != null)
                    {
                        gasExtendedStatus.DriveCircleIndex = (byte) circle.ID;
                        gasExtendedStatus.Rollover = (uint) (circle.Rollover / this.model.PressureFactor);
                        gasExtendedStatus.CounterNumerator = circle.IndexIncrementCounts;
                        gasExtendedStatus.CounterDenominator = circle.MeterPulsesPerIndexIncrement;
                    }
                    gasExtendedStatus.MeterDirection = this.model.Get<MeterDirection>("MeterDirection");
                }
                // The callback runs when the editor applies its values. The editor is closed only
                // if the endpoint accepted them, so a refused write leaves it open.
                pres.Editor(this.model.Get<uint>("SerialNumber"), this.model.Get<Status>("ExtendedStatus"), delegate (ISpecificExtendedStatusDisplay state) {
                    bool success = false;
                    this.ExecuteIRCommand(delegate (IOrionMeIRCommunications coms) {
                        // A fresh status is read from the endpoint and overlaid with the editor's
                        // values, rather than the values being written over the cached copy.
                        Status extendedStatus = coms.GetExtendedStatus(this.model.Unit);
                        state.AssignValues(extendedStatus);
                        success = coms.SetExtendedStatus(extendedStatus, this.model.Unit) == SetResponse.Success;
                        if (success)
                        {
                            this.model.Set<Status>("ExtendedStatus", extendedStatus);
                            if (extendedStatus.EndpointType.IsGas())
                            {
                                this.model.LogProgrammingEvent("Reading Change", this.identity, this.settings);
                                GasExtendedStatus gasStatus = extendedStatus as GasExtendedStatus;
                                // The endpoint's drive-circle index is matched against the known
                                // circles. If no circle has that ID, the model's drive-circle
                                // settings are left as they were.
                                GasDriveCircle circle = this.driveCircles.FirstOrDefault<GasDriveCircle>(item => item.ID == gasStatus.DriveCircleIndex);
                                if (circle != null)
                                {
                                    this.model.Set<GasDriveCircle>("GasDriveCircle", circle);
                                    this.model.DriveCircle = circle.Description;
                                    this.model.ReadingSubCounts = circle.SubcountDigitsQuantity;
                                    this.model.ReadingDigits = (int) circle.DialsQuantity;
                                    this.model.ClearDriveCircleChanges();
                                    // This is the inverse of the division in OnProgram: a circle
                                    // rollover of 10000 against an endpoint rollover of 5000 gives
                                    // a pressure factor of 2.
                                    this.model.PressureFactor = ((float) circle.Rollover) / ((float) gasStatus.Rollover);
                                }
                            }
                        }
                        else
                        {
                            // Throwing leaves success false and hands the failure to the device
                            // manager; the error callback for this command does nothing.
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

        private bool SetOperatingMode(OperatingMode mode)
        {
            // Stays false if the action never runs or the endpoint refuses. Callers update the
            // model only on true.
            bool success = false;
            this.ExecuteIRCommand(delegate (IOrionMeIRCommunications coms) {
                success = coms.SetOperatingMode(mode) == SetResponse.Success;
                if (!success)
                {
                    // A refusal is turned into an exception so the device manager reports it, and
                    // false is returned.
                    throw new ApplicationException(Resources.Endpoint_refused_to_execute_command);
                }
            });
            return success;
        }

        public void Attach(IMenuHost host)
        {
            this.host = host;
            host.RightEnabled = true;
            host.RightText = Resources.Back;
            host.LeftEnabled = true;
            host.LeftText = Resources.Menu;
            host.Title = this.model.Title;
            // These entries appear on every attach. The firmware updater entry is added only in
            // engineering mode, before the separator and Exit.
            host.AddMenu("ORION Quick Read-All").AddMenu("ORION Quick Read-Single").AddMenu("ORION Profile Extraction").AddMenu("ORION Network Communication Test").AddMenu("Settings");
            if (this.settings.EngineeringMode)
            {
                host.AddMenu("ORION IR Firmware Updater");
            }
            host.AddMenuSeperator().AddMenu("Exit");
            host.Attach(this.view);
        }

        protected override void DisposeManaged()
        {
            if (this.view != null)
            {
                // Detaches the handlers wired in the constructor before the view is removed and
                // disposed.
                this.view.Listen -= new EventHandler(this.OnListen);
                this.view.NextUnit -= new EventHandler(this.OnNextUnit);
                this.view.Pause -= new EventHandler(this.OnPause);
                this.view.Program -= new EventHandler(this.OnProgram);
                this.view.Read -= new EventHandler(this.OnRead);
                this.view.Start -= new EventHandler(this.OnStart);
                this.view.Stop -= new EventHandler(this.OnStop);
                this.view.ViewExtendedStatus -= new EventHandler(this.OnViewExtendedStatus);
                this.view.Remove();
                this.view.SafeDispose();
                this.view = null;
            }
            if (this.model != null)
            {
                // Stops title mirroring and routes further model notifications to the null
                // synchronizer instead of the disposed view.
                this.model.PropertyChanged -= new PropertyChangedEventHandler(this.OnModelPropertyChanged);
                this.model.Synchronizer = NullSynchronizer.Instance;
                this.model = null;
            }
            if (this.host != null)
            {
                // Removes the menu entries Attach added so the host is clean for the next page.
                this.host.ClearMenus();
                this.host = null;
            }
        }
    }
}
