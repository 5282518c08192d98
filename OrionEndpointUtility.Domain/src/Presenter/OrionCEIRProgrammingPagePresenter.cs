/*
 * Drives the ORION CE IR programming page. The constructor binds the view model and hooks each
 * view event to a handler. Attach supplies the menu host that the handlers enable and disable, so
 * it must be called before any of them run. Device operations go through ExecuteIRCommand, which
 * locks the page controls, runs the action through the device manager inside a command tied to the
 * model's serial number, and then unlocks them. Radio start, stop and pause reuse
 * RefreshOperatingMode to re-query and log the mode, and DisposeManaged undoes the hookups and
 * clears the host menus.
 */
using System;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using System.Security.Principal;
using CalvaVo.FieldSoftware.Orion.Presenter;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.View;
using System.Linq;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter {
  public class OrionCEIRProgrammingPagePresenter : BasePresenter, IPagePresenter {
    #region Fields
    /// <summary>
    /// Minutes of high power requested by OnHighPower and shown in its confirmation text.
    /// </summary>
    private const int highPowerDuration = 6;
    private IOrionIRProgrammingPage view;
    private OrionIRProgrammingPageViewModel model;
    private IRReadManager readManager;
    private IDeviceManager deviceManager;
    private IMenuHost host;
    private ITextDialogDisplayer textDialogDisplayer;
    private IIdentity identity;
    private EndpointUtilitySettings settings;
    private OrionQuickReadSinglePageViewModel quickReadSingleModel;
    private Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionSelectionDialogPresenter;
    private IEnumerable<GasDriveCircle> gasDriveCircles;
    private IMediator mediator;
    private ISelectionDialogDisplayer selectionDialogDisplayer;
    #endregion

    public OrionCEIRProgrammingPagePresenter(IOrionIRProgrammingPage view, OrionIRProgrammingPageViewModel model, IRReadManager readManager, IDeviceManager deviceManager, ITextDialogDisplayer textDialogDisplayer, IIdentity identity, EndpointUtilitySettings settings, OrionQuickReadSinglePageViewModel quickReadAllModel, IMediator mediator, IEnumerable<GasDriveCircle> gasDriveCircles, Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionSelectionDialogPresenter, ISelectionDialogDisplayer selectionDialogDisplayer) {
      this.gasDriveCircleSelectionSelectionDialogPresenter = gasDriveCircleSelectionSelectionDialogPresenter;
      this.identity = identity;
      this.deviceManager = deviceManager;
      this.gasDriveCircles = gasDriveCircles;
      this.view = view;
      this.model = model;
      quickReadSingleModel = quickReadAllModel;
      this.mediator = mediator;
      this.readManager = readManager;
      this.settings = settings;
      this.textDialogDisplayer = textDialogDisplayer;
      this.selectionDialogDisplayer = selectionDialogDisplayer;
      view.ChangeCulture(Resources.Culture);
      readManager.ChangeDefault(0);
      model.Synchronizer = view; // Allow the model to push routines onto the view thread
      view.DataContext = model;
      model.PropertyChanged += OnModelPropertyChanged; // Watch for changes
      view.ChangeDriveCircle += OnChangeDriveCircle;
      view.Read += OnRead;
      view.Start += OnStart;
      view.Stop += OnStop;
      view.Pause += OnPause;
      view.Listen += OnListen;
      view.HighPower += OnHighPower;
      view.Program += OnProgram;
      view.QueryDriveCircle += OnQueryDriveCircle;
    }

    #region Command Methods
    private void ExecuteIRCommand(Action<IOrionCeIRCommunications> action) {
      ExecuteIRCommand(action, () => { });
    }
    /// <summary>
    /// The action runs inside an OrionCEEnsureSerialNumberIRCommand built from the model's
    /// SerialNumber, and onError is handed to deviceManager.Execute along with it. Controls are
    /// disabled first so a second command cannot start while this one runs, and they are re-enabled
    /// once Execute returns.
    /// </summary>
    private void ExecuteIRCommand(Action<IOrionCeIRCommunications> action, Action onError) {
      model.ActionsEnabled = false;
      model.ReadEnable = false;
      host.LeftEnabled = false;
      host.RightEnabled = false;

      deviceManager.Execute(textDialogDisplayer, view, new OrionCEEnsureSerialNumberIRCommand(model.Get<uint>("SerialNumber"), textDialogDisplayer, view, action), onError);

      model.ActionsEnabled = true;
      model.ReadEnable = true;
      host.LeftEnabled = true;
      host.RightEnabled = true;
    }
    #endregion

    // Refresh the operational mode with a fresh value
    #region Refresh
    private void RefreshOperatingMode(string actionName, Action<IOrionCeIRCommunications> action) {
      // The mode is read only after the action completes, using the endpoint type from
      // ExtendedStatus. The display string, the raw value under "OperatingMode" and the log entry
      // are all updated inside the command, so a failing action skips them.
      ExecuteIRCommand(coms => {
        action(coms);
        var operatingMode = coms.GetOperatingMode(model.Get<Status>("ExtendedStatus").EndpointType, model.Get<UInt32>("SerialNumber"));
        model.OperationalMode = Resources.ResourceManager.GetEnumString(operatingMode, Resources.Culture);
        model.LogProgrammingEvent(actionName, identity, settings);
        model.Set("OperatingMode", operatingMode);
      });
    }
    #endregion

    #region Tools
    private void OnChangeDriveCircle(object sender, EventArgs e) {
      using (var presenter = gasDriveCircleSelectionSelectionDialogPresenter()) {
        // Falls back to the default circle from settings when the model has none. A null result
        // leaves the model unchanged.
        var result = presenter.Display(model.Get<GasDriveCircle>("GasDriveCircle") ?? settings.DefaultGasDriveCircle, model.PressureFactor);
        if (result != null) {
          model.AssignGasDriveCircle(result);
        }
      }
    }
    // Tell the radio to enter high power mode for the given number of minutes
    public void OnHighPower(object sender, EventArgs e) {
      // success is set only after StartHighPower returns inside the command, so the logging and
      // the confirmation dialog are skipped when the command fails.
      var success = false;
      ExecuteIRCommand(coms => {
        coms.StartHighPower(highPowerDuration);
        success = true;
      });
      if (success) {
        model.LogProgrammingEvent("On HighPower", identity, settings);
        textDialogDisplayer.ShowOn(view, string.Format(Resources.High_Power_Mode_Text, highPowerDuration),
          Resources.High_Power_Mode_Caption, TextDialogButtons.OK);
      }
    }
    // Switch to the single quick read screen to begin listening
    public void OnListen(object sender, EventArgs e) {
      // Resets the single quick-read model and seeds it with this endpoint's serial number before
      // the page change, so that page starts communications with the same device.
      quickReadSingleModel.ShouldStartCommunications = true;
      quickReadSingleModel.ClearReadings();
      quickReadSingleModel.ZeroOutCounts();
      quickReadSingleModel.SerialNumber = model.Get<uint>("SerialNumber");
      mediator.Publish(new ChangePage("ORION Quick Read-Single"));
    }
    #endregion
    private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      // Only Title changes are mirrored, and only while a host is attached; host is null before
      // Attach and after disposal.
      if (host != null) {
        if (string.Equals("Title", e.PropertyName)) {
          if (!string.Equals(host.Title, model.Title)) {
            // Sync model title with the displayed title.
            host.Title = model.Title;
          }
        }
      }
    }

    #region Events
    private void OnPause(object sender, EventArgs e) {
      // Stops and then pauses, the same order as the force-read cycle in OnProgram.
      RefreshOperatingMode("Radio PAUSE", coms => { coms.StopRadio(); coms.PauseRadio(); });
    }
    private void OnProgram(object sender, EventArgs e) {
      model.Title = Resources.ORION_CE_IR_Programming_In_Progress;

      ExecuteIRCommand(coms => {
        var extendedStatus = coms.GetStatus();
        var serialNumber = model.Get<UInt32>("SerialNumber");
        // For any endpoint other than an ESP encoder, the tamper flag is cleared and the first
        // byte of the status bytes is written back.
        if (extendedStatus.EndpointType != EndpointType.EspEncoder) {
          extendedStatus.Tamper = false;
          var data = extendedStatus.ToArray();
          coms.SetStatus(data[0]);
        }

        // A null reading is sent as 0.
        coms.SetReading(model.Reading.GetValueOrDefault(), extendedStatus.EndpointType);

        // Types that need a forced read cycle the radio through stop, pause and start. The
        // displayed mode is refreshed after the pause and again after the start.
        if (extendedStatus.EndpointType.RequiresForceRead()) {
          coms.StopRadio();
          coms.PauseRadio();
          model.OperationalMode = Resources.ResourceManager.GetEnumString(coms.GetOperatingMode(extendedStatus.EndpointType, serialNumber), Resources.Culture);
          coms.StartRadio();
          model.OperationalMode = Resources.ResourceManager.GetEnumString(coms.GetOperatingMode(extendedStatus.EndpointType, serialNumber), Resources.Culture);
        }


        if (extendedStatus.EndpointType.IsGas()) {
          var gasDriveCircle = model.Get<GasDriveCircle>("GasDriveCircle");
          coms.SetReadingRatioDenominator(gasDriveCircle.MeterPulsesPerIndexIncrement);
          coms.SetReadingRatioNumerator(gasDriveCircle.IndexIncrementCounts);
          // The rollover is scaled by the pressure factor: 100000 with a factor of 2 gives 50000,
          // which is then cast to uint.
          coms.SetReadingRollover((uint)(gasDriveCircle.Rollover / model.PressureFactor));
        }
        model.LogProgrammingEvent("Reading Change", identity, settings);
        // Reads the endpoint back on the same connection after programming.
        readManager.ReadCE(coms);
      }, () => {
        // Happens if an exception is generated
        model.Title = Resources.ORION_CE_IR_Program_Error; // Leave it so the user can attempt to program again if appropriate.
      });
    }
    private void OnQueryDriveCircle(object sender, EventArgs e) {
      try {
        var status = model.Get<CeGasStatus>("ExtendedStatus");
        // Candidate circles are those whose counts match the numerator and denominator stored in
        // the endpoint's CeGasStatus. Any failure here lands in the catch below and is shown with
        // its message and stack trace.
        var driveCircles = gasDriveCircles.Where(item => item.IndexIncrementCounts == status.CounterNumerator && item.MeterPulsesPerIndexIncrement == status.CounterDenominator).ToList();
        if (driveCircles.Count == 0) {
          textDialogDisplayer.ShowOn(view, Resources.Unable_to_determine_the_potential_gas_drive_circles_for_your_endpoint, Resources.Possible_Gas_Drive_Circles, TextDialogButtons.OK);
        } else {
          selectionDialogDisplayer.Select(view, Resources.Possible_Gas_Drive_Circles, driveCircles);
        }
      } catch (Exception exception) {
        textDialogDisplayer.ShowOn(view, string.Format(Resources.An_unexpected_error_was_encountered_determine_the_gas_drice_circle, Environment.NewLine, exception.Message, exception.StackTrace),
          Resources.Unexpected_Error_Encountered, TextDialogButtons.OK
        );
      }
    }
    private void OnRead(object sender, EventArgs e) {
      model.ActionsEnabled = false;
      model.ReadEnable = false;
      host.LeftEnabled = false;
      host.RightEnabled = false;
      // The delegate restores the read button and focus and sets the read-error title.
      readManager.Read(view, delegate {
        model.ReadEnable = true;
        view.SetReadButtonFocus();
        model.Title = Resources.ORION_IR_Read_Error;
      });
      // Disposal during the read sets host to null, so the host buttons are re-enabled only while
      // this presenter is still alive.
      if (!Disposed) {
        host.LeftEnabled = true;
        host.RightEnabled = true;
      }
    }
    private void OnStart(object sender, EventArgs e) {
      RefreshOperatingMode("Radio Start", coms => {
        // Set radio mode based upon endpoint type
        if (model.Get<Status>("ExtendedStatus").EndpointType == EndpointType.MXUEncoder) {
          coms.StartRadio();
          coms.StopRadio();
          coms.PauseRadio();
        }
        coms.StartRadio();
      });
    }
    private void OnStop(object sender, EventArgs e) {
      RefreshOperatingMode("Radio STOP", coms => { coms.StopRadio(); });
    }
    #endregion
    public void Attach(IMenuHost host) {
      this.host = host;
      host.RightEnabled = true;
      host.RightText = Resources.Back;
      host.Title = model.Title;
      host.LeftEnabled = true;
      host.LeftText = Resources.Menu;
      // Fixed menu entries come first; the firmware updater is added only in engineering mode, and
      // Exit always follows a separator.
      host.AddMenu("ORION Quick Read-All")
        .AddMenu("ORION Quick Read-Single")
        .AddMenu("ORION Profile Extraction")
        .AddMenu("ORION Network Communication Test")
        .AddMenu("Settings");
      if (settings.EngineeringMode) {
        host.AddMenu("ORION IR Firmware Updater");
      }
      host.AddMenuSeperator()
        .AddMenu("Exit");
      host.Attach(view);
    }

    /// <summary>
    /// Event handlers are detached before the view is removed and disposed. The model's
    /// synchronizer is swapped for NullSynchronizer so later model changes are not pushed onto the
    /// disposed view.
    /// </summary>
    protected override void DisposeManaged() {
      if (view != null) {
        view.ChangeDriveCircle -= OnChangeDriveCircle;
        view.Read -= OnRead;
        view.Start -= OnStart;
        view.Stop -= OnStop;
        view.Pause -= OnPause;
        view.Listen -= OnListen;
        view.HighPower -= OnHighPower;
        view.Program -= OnProgram;
        view.QueryDriveCircle -= OnQueryDriveCircle;
        view.Remove();
        view.SafeDispose();
        view = null;
      }
      if (model != null) {
        model.PropertyChanged -= OnModelPropertyChanged;
        model.Synchronizer = NullSynchronizer.Instance;
        model = null;
      }
      if (host != null) {
        host.ClearMenus();
        host = null;
      }
    }
  }
}
