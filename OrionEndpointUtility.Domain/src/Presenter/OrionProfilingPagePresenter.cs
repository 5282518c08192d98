/*
 * Reads interval profile data from ORION endpoints and saves it as a CSV file. The endpoint is
 * reached either through an IR head or through an ORION ME transceiver that listens for RF mobile
 * messages. The left soft key drives a three-step sequence on a thread-pool thread: with no Status
 * it runs IR detection, with a Status but no readRecords it reads data through the action
 * registered for the model's CommunicationMode, and with readRecords it saves and resets. The view
 * model is the shared state: this presenter, the nested RF connector and the nested IR detection
 * manager all write to it, and the view binds to it. Attach must run before any handler that
 * touches host, and DisposeManaged undoes the subscriptions made in the constructor.
 */
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.Presenter;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Shell.Presenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
  public class OrionProfilingPagePresenter : BasePresenter, IPagePresenter, IDisposable
  {
    private IOrionProfilingPage view;

    /// <summary>
    /// Shared view model: the view's DataContext and the nested connector and detection manager all
    /// read and write it, so a field set here shows on screen and steers the next soft-key step.
    /// </summary>
    private OrionProfilingPageViewModel model;

    /// <summary>
    /// Each call creates a fresh gas drive circle dialog presenter, which ChangeReadingResolution
    /// disposes once it has been shown.
    /// </summary>
    private Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionDialogFactory;

    private TestCircleLoader testCircles;

    private IMediator mediator;

    /// <summary>
    /// Returns a device manager for a device name; the names passed in this class are "IR Head" for
    /// IR work and "ORION ME" for the RF transceiver.
    /// </summary>
    private Func<string, IDeviceManager> deviceManager;

    private EndpointUtilitySettings settings;

    private ITextDialogDisplayer textDialogDisplayer;

    private System.Security.Principal.IIdentity identity;

    private ISelectionDialogDisplayer selectionDialogDisplayer;

    /// <summary>
    /// Drive circles that are matched by ID against the DriveCircleIndex of a gas extended status,
    /// before the selection dialog is offered as a fallback.
    /// </summary>
    private IEnumerable<GasDriveCircle> driveCircles;

    private ICursorChanger cursorChanger;

    /// <summary>
    /// Interval-change handlers keyed by extraction mode; each one receives the interval the user
    /// picked in OnChangeInterval.
    /// </summary>
    private LazyDictionary<ProfileExtractionMode, Action<ushort>> changeIntervalActions;

    /// <summary>
    /// Clear-history handlers keyed by extraction mode; OrionMERF has no entry here.
    /// </summary>
    private LazyDictionary<ProfileExtractionMode, Action> clearEndpointActions;

    /// <summary>
    /// Profile read handlers keyed by extraction mode, called from the left soft key once a Status
    /// is known.
    /// </summary>
    private LazyDictionary<ProfileExtractionMode, Action> readDataActions;

    /// <summary>
    /// Maps each status indicator flag to the short code shown in StatusText; UpdateDetailsDisplay
    /// tests every key against the OR of all read statuses.
    /// </summary>
    private Dictionary<StatusIndicator, string> statusToScreenStringMappings;

    /// <summary>
    /// Null until Attach runs, so every member that writes LeftText or RightText depends on Attach
    /// having been called first.
    /// </summary>
    private IMenuHost host;

    /// <summary>
    /// True when any entry in DeviceSettings has "Type" equal to "ORION ME".
    /// </summary>
    private bool isMeConfigured;

    /// <summary>
    /// Owns the RF callback on the ORION ME transceiver; it is created in the constructor, given
    /// the host in Attach and disposed in DisposeManaged.
    /// </summary>
    private ConfiguredCommunicationConnector meConnector;

    /// <summary>
    /// Reads from the last successful extraction; null means there is nothing to save, so the left
    /// soft key reads rather than saves. Every reset path sets it back to null.
    /// </summary>
    private IEnumerable<OrionProfileRead> readRecords;

    /// <summary>
    /// Set while OnToggleUnit changes SerialNumber, so that OnPropertyChanged does not treat the
    /// change as a new RF endpoint and wipe the page.
    /// </summary>
    private bool unitToggling;

    /// <summary>
    /// Builds the mode-keyed action tables, the RF connector and the status code table, then binds
    /// the view and subscribes to view events and soft-key messages. host is not set here.
    /// </summary>
    public OrionProfilingPagePresenter(IOrionProfilingPage view, OrionProfilingPageViewModel model, Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionDialogFactory, TestCircleLoader testCircles, IMediator mediator, Func<string, IDeviceManager> deviceManager, EndpointUtilitySettings settings, ITextDialogDisplayer textDialogDisplayer, System.Security.Principal.IIdentity identity, ISelectionDialogDisplayer selectionDialogDisplayer, IEnumerable<GasDriveCircle> driveCircles, ICursorChanger cursorChanger)
    {
      this.view = view;
      this.gasDriveCircleSelectionDialogFactory = gasDriveCircleSelectionDialogFactory;
      this.testCircles = testCircles;
      this.deviceManager = deviceManager;
      this.mediator = mediator;
      this.settings = settings;
      this.textDialogDisplayer = textDialogDisplayer;
      this.model = model;
      this.identity = identity;
      this.selectionDialogDisplayer = selectionDialogDisplayer;
      this.driveCircles = driveCircles;
      this.cursorChanger = cursorChanger;
      // The factory lambda builds an action that throws NotSupportedException; the four Add calls
      // register the modes this page can read.
      this.readDataActions = new LazyDictionary<ProfileExtractionMode, Action>(key => { return () =>
	      {
		      throw new NotSupportedException();
	      }; });
      this.readDataActions.Add(ProfileExtractionMode.OrionCEIR, new Action(this.ReadDataOrionCeIR));
      this.readDataActions.Add(ProfileExtractionMode.OrionMEIR, new Action(this.ReadDataOrionMeIR));
      this.readDataActions.Add(ProfileExtractionMode.OrionMERF, new Action(this.ReadDataOrionMeRF));
      this.readDataActions.Add(ProfileExtractionMode.OrionCellularIR, new Action(this.ReadDataOrionCellularIR));
      // Same pattern as readDataActions, with the interval passed through as a ushort.
      this.changeIntervalActions = new LazyDictionary<ProfileExtractionMode, Action<ushort>>(key => { return interval => { throw new NotSupportedException(); }; });
      this.changeIntervalActions.Add(ProfileExtractionMode.OrionCEIR, new Action<ushort>(this.ChangeIntervalOrionCeIR));
      this.changeIntervalActions.Add(ProfileExtractionMode.OrionMEIR, new Action<ushort>(this.ChangeIntervalOrionMeIR));
      this.changeIntervalActions.Add(ProfileExtractionMode.OrionMERF, new Action<ushort>(this.ChangeIntervalOrionMeRF));
      this.changeIntervalActions.Add(ProfileExtractionMode.OrionCellularIR, new Action<ushort>(this.ChangeIntervalOrionCellular));
      // Only the three IR modes get a clear action; RF extraction offers no clear, which is also
      // why ReadDataOrionMeRF hides ClearEndpointVisible.
      this.clearEndpointActions = new LazyDictionary<ProfileExtractionMode, Action>(key => { return () => { throw new NotSupportedException(); }; });
      this.clearEndpointActions.Add(ProfileExtractionMode.OrionCEIR, new Action(this.ClearIntervalOrionCeIR));
      this.clearEndpointActions.Add(ProfileExtractionMode.OrionMEIR, new Action(this.ClearIntervalOrionMeIR));
      this.clearEndpointActions.Add(ProfileExtractionMode.OrionCellularIR, new Action(this.ClearIntervalOrionCellular));
      // Exact, case-sensitive match on the "Type" value; entries without a "Type" key are skipped
      // by the ContainsKey test, so the indexer is never reached for them.
      this.isMeConfigured = settings.DeviceSettings.Any(item => item.ContainsKey("Type") && string.Equals(item["Type"], "ORION ME"));
      // After the RF connector receives the extended status, this callback picks the reading
      // resolution and switches the days list to the ME list, which stops at 60 days.
      this.meConnector = new ConfiguredCommunicationConnector(deviceManager("ORION ME"), textDialogDisplayer, CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Device_Type_ORION_ME, this.model, () =>
      {
        this.SetInitialReadingResolution();
        this.view.DaysDataSource = this.CreateDaysDataSourceME();
      });

      // Alarm and EnergyUse both map to "EE", so either flag produces the same code, and both
      // together produce "EE EE".
      this.statusToScreenStringMappings = new Dictionary<StatusIndicator, string>();
      this.statusToScreenStringMappings.Add(StatusIndicator.Alarm, "EE");
      this.statusToScreenStringMappings.Add(StatusIndicator.Clockreset, "CR");
      this.statusToScreenStringMappings.Add(StatusIndicator.CriticalProgramCheckSumError, "E:P");
      this.statusToScreenStringMappings.Add(StatusIndicator.EndOfLifeExceeded, "E:EoL");
      this.statusToScreenStringMappings.Add(StatusIndicator.EnergyUse, "EE");
      this.statusToScreenStringMappings.Add(StatusIndicator.Leak, "E:L");
      this.statusToScreenStringMappings.Add(StatusIndicator.LeakAndTempDiff, "E:LTEMP");
      this.statusToScreenStringMappings.Add(StatusIndicator.MagnetTamper, "E NU");
      this.statusToScreenStringMappings.Add(StatusIndicator.ProgramCheckSumError, "E:PA");
      this.statusToScreenStringMappings.Add(StatusIndicator.Reverse, "E:R");
      this.statusToScreenStringMappings.Add(StatusIndicator.ReversedFlow, "E:REV");
      this.statusToScreenStringMappings.Add(StatusIndicator.SensorError, "E:SE");
      this.statusToScreenStringMappings.Add(StatusIndicator.Tamper, "E:T");
      this.statusToScreenStringMappings.Add(StatusIndicator.Temperature, "E:TEMP");
      this.statusToScreenStringMappings.Add(StatusIndicator.ImmediateRead, "IC");
      this.statusToScreenStringMappings.Add(StatusIndicator.LowBattery, "LK");
      this.statusToScreenStringMappings.Add(StatusIndicator.LowBattery2, "LB");
      this.statusToScreenStringMappings.Add(StatusIndicator.NumberTampers, "NU");
      this.statusToScreenStringMappings.Add(StatusIndicator.Program, "P");
      this.statusToScreenStringMappings.Add(StatusIndicator.FlowDetect, "REV");
      this.statusToScreenStringMappings.Add(StatusIndicator.TimeSinceLastRead, "T");

			this.view.ChangeCulture(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Culture);
      // The view becomes the model's synchronizer, so model updates made from thread-pool threads
      // can be marshalled through it; DisposeManaged swaps in NullSynchronizer.
      this.model.Synchronizer = view;
      this.view.DataContext = model;
      // The CE list, with its longest day range, is the starting days list until a detected
      // endpoint replaces it.
      this.view.DaysDataSource = this.CreateDaysDataSourceCE();
      this.model.PropertyChanged += this.OnPropertyChanged;
      this.view.ChangeInterval += this.OnChangeInterval;
      this.view.ClearEndpoint += this.OnClearEndpoint;
      this.view.ToggleCommunication += this.OnToggleCommunication;
      this.view.ToggleUnit += this.OnToggleUnit;
      this.view.ChangeReadResolution += this.OnChangeReadResolution;
      // Soft-key presses come through the mediator rather than view events; both subscriptions are
      // removed in DisposeManaged.
      this.mediator.Subscribe<LeftSoftKeyPressed>(this.OnLeftSoftKeyPressed);
      this.mediator.Subscribe<RightSoftKeyPressed>(this.OnRightSoftKeyPressed);
    }

    /// <summary>
    /// Day counts offered for cellular endpoints. The "All" entry carries -1 rather than a day
    /// count, and the count is passed on as model.SelectedDays.
    /// </summary>
    private IEnumerable<FieldItem<int>> CreateDaysDataSourceCellular()
    {
      return new List<FieldItem<int>>() { new FieldItem<int>() { DisplayName = "1", Value = 1 }, new FieldItem<int>() { DisplayName = "7", Value = 7 }, new FieldItem<int>() { DisplayName = "14", Value = 14 }, new FieldItem<int>() { DisplayName = "21", Value = 21 }, new FieldItem<int>() { DisplayName = "30", Value = 30 }, new FieldItem<int>() { DisplayName = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.All, Value = -1 } };
    }

    /// <summary>
    /// ME day list: the cellular choices plus 60, then "All" as -1.
    /// </summary>
    private IEnumerable<FieldItem<int>> CreateDaysDataSourceME()
    {
      return new List<FieldItem<int>>() { new FieldItem<int>() { DisplayName = "1", Value = 1 }, new FieldItem<int>() { DisplayName = "7", Value = 7 }, new FieldItem<int>() { DisplayName = "14", Value = 14 }, new FieldItem<int>() { DisplayName = "21", Value = 21 }, new FieldItem<int>() { DisplayName = "30", Value = 30 }, new FieldItem<int>() { DisplayName = "60", Value = 60 }, new FieldItem<int>() { DisplayName = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.All, Value = -1 } };
    }

    /// <summary>
    /// CE day list, running to 365 days, then "All" as -1.
    /// </summary>
    private IEnumerable<FieldItem<int>> CreateDaysDataSourceCE()
    {
      return new List<FieldItem<int>>() { new FieldItem<int>() { DisplayName = "1", Value = 1 }, new FieldItem<int>() { DisplayName = "7", Value = 7 }, new FieldItem<int>() { DisplayName = "14", Value = 14 }, new FieldItem<int>() { DisplayName = "21", Value = 21 }, new FieldItem<int>() { DisplayName = "30", Value = 30 }, new FieldItem<int>() { DisplayName = "60", Value = 60 }, new FieldItem<int>() { DisplayName = "90", Value = 90 }, new FieldItem<int>() { DisplayName = "120", Value = 120 }, new FieldItem<int>() { DisplayName = "180", Value = 180 }, new FieldItem<int>() { DisplayName = "365", Value = 365 }, new FieldItem<int>() { DisplayName = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.All, Value = -1 } };
    }

    /// <summary>
    /// Runs the mode-specific clear through isSuccessful and resets the page to its pre-read state
    /// only when that returns true. A failure raised inside the device command does not reach the
    /// reset or the confirmation dialog.
    /// </summary>
    private void ClearIntervalHistory(Func<bool> isSuccessful)
    {
      if (isSuccessful())
      {
        this.model.DetailsVisible = false;
        this.model.Status = null;
        this.model.MobileConfiguration = null;
        this.readRecords = null;
        this.host.LeftText = Properties.Resources.Initial_Read;
        this.model.ReadResolution = string.Empty;
        this.model.ReadResolutionVisible = false;
        this.model.SelectedDaysVisible = false;
        this.textDialogDisplayer.ShowOn(this.view, Properties.Resources.Endpoint_profile_data_successfully_cleared, CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Profile_Data_Cleared, TextDialogButtons.Ok);
      }
    }

    /// <summary>
    /// Sends the new interval without checking a response, then hides the details and returns the
    /// left key to Initial Read, because the old reads no longer match the endpoint.
    /// </summary>
    private void ChangeIntervalOrionCeIR(ushort interval)
    {
      this.ExecuteCeIRAction(coms =>
      {
        coms.SetProfileInterval(interval);
        this.model.DetailsVisible = false;
        this.model.ChangeIntervalVisible = false;
        this.model.Status = null;
        this.model.MobileConfiguration = null;
        this.readRecords = null;
        this.model.ReadResolution = string.Empty;
        this.model.ReadResolutionVisible = false;
        this.model.SelectedDaysVisible = false;
        this.host.LeftText = Properties.Resources.Initial_Read;
      });
    }

    /// <summary>
    /// The chosen interval is multiplied by 60 before being sent, so 15 becomes 900. The model's
    /// current ProfileTimeSlot is sent with it, and a non-success response raises
    /// ApplicationException instead of resetting the page.
    /// </summary>
    private void ChangeIntervalOrionCellular(ushort interval)
    {
      this.ExecuteCellularIRAction(coms =>
      {
        if (coms.SetProfileTimings(new ProfileTimings() { ProfileInterval = interval * 60u, TimeSlot = this.model.ProfileTimeSlot }) == SetResponse.Success)
        {
          this.model.DetailsVisible = false;
          this.model.ChangeIntervalVisible = false;
          this.model.Status = null;
          this.model.MobileConfiguration = null;
          this.readRecords = null;
          this.model.ReadResolution = string.Empty;
          this.model.ReadResolutionVisible = false;
          this.model.SelectedDaysVisible = false;
          this.host.LeftText = Properties.Resources.Initial_Read;
        }
        else
        {
          throw new ApplicationException(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_change_interval_on_endpoint);
        }
      });
    }

    /// <summary>
    /// The interval is narrowed to a byte; the offered values 5, 15 and 60 all fit, so nothing is
    /// lost for them.
    /// </summary>
    private void ChangeIntervalOrionMeIR(ushort interval)
    {
      this.ExecuteMeIRAction(coms =>
      {
        if (coms.SetProfileInterval((byte)interval) == SetResponse.Success)
        {
          this.model.DetailsVisible = false;
          this.model.ChangeIntervalVisible = false;
          this.model.Status = null;
          this.model.MobileConfiguration = null;
          this.readRecords = null;
          this.model.ReadResolution = string.Empty;
          this.model.ReadResolutionVisible = false;
          this.model.SelectedDaysVisible = false;
          this.host.LeftText = Properties.Resources.Initial_Read;
        }
        else
        {
          throw new ApplicationException(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_change_interval_on_endpoint);
        }
      });
    }

    /// <summary>
    /// Edits the interval on the model's MobileConfiguration and sends it over RF to the endpoint
    /// with the model's SerialNumber. SerialNumber.Value throws when it is null. The page then
    /// waits for the next mobile message, because Status and MobileConfiguration are cleared and
    /// must be fetched again.
    /// </summary>
    private void ChangeIntervalOrionMeRF(ushort interval)
    {
      this.deviceManager("ORION ME").Execute(this.textDialogDisplayer, this.view, new OrionMETransceiverCommand(coms =>
      {
        var config = this.model.MobileConfiguration;
        config.Interval = (byte)interval;
        coms.SetMobileConfiguration(this.model.SerialNumber.Value, config);
        this.model.DetailsVisible = false;
        this.model.ChangeIntervalVisible = false;
        this.model.Status = null;
        this.model.MobileConfiguration = null;
        this.readRecords = null;
        this.host.LeftEnabled = false;
        this.model.ReadResolution = string.Empty;
        this.model.ReadResolutionVisible = false;
        this.model.SelectedDaysVisible = false;
        this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Waiting_for_Mobile_Message;
      }));
    }

    /// <summary>
    /// Picks the read resolution the saved file needs. Gas endpoints use a drive circle: first
    /// matched from the extended status, otherwise chosen in a dialog. Every other type uses a test
    /// circle chosen from a list narrowed by endpoint type. Leaving either dialog without a choice
    /// leaves ReadResolution unchanged.
    /// </summary>
    private void ChangeReadingResolution()
    {
      if (this.model.Status.EndpointType.IsGas())
      {
        GasExtendedStatus gasStatus;
        if ((gasStatus = this.model.Status as GasExtendedStatus) != null)
        {
          // Sets GasDriveCircle to null when no drive circle has the status's DriveCircleIndex as
          // its ID, which sends the flow on to the dialog below.
          this.model.GasDriveCircle = this.driveCircles.FirstOrDefault(item => item.ID == gasStatus.DriveCircleIndex);
        }

        if (this.model.GasDriveCircle == null)
        {
          // This method can run on a thread-pool thread, from the left soft key, so the dialog is
          // shown through view.Invoke. The handle holds this thread until the dialog has closed,
          // so GasDriveCircle is final before it is read below.
          var waitHandle = new ManualResetEvent(false);

					this.cursorChanger.Change("Default");
					this.view.Invoke(() =>
					{
						using (var panel = this.gasDriveCircleSelectionDialogFactory())
						{
							// Opens the dialog with the default drive circle from the settings
							// preselected; a null result means no choice was made.
							var viewModel = panel.Display(this.settings.DefaultGasDriveCircle, 1.0F);
							if (viewModel != null)
							{
								this.model.GasDriveCircle = viewModel.Selected;
							}
						}

						// Signal that the selection dialog is complete
						waitHandle.Set();
					});

					// Wait for the selection dialog to complete
					waitHandle.WaitOne();
        }

        if (this.model.GasDriveCircle != null)
        {
          this.model.ReadResolution = this.model.GasDriveCircle.Description;
        }
      }
      else
      {
        // Defaults to the full test circle set; the branches below narrow it for ADE, RTR and
        // electronic types. Any other type keeps the full set.
        IEnumerable<TestCircle> primaryTestCircles = this.testCircles;

        if (this.model.Status.EndpointType == EndpointType.AmcoAde || this.model.Status.EndpointType == EndpointType.CellularAde)
        {
          // An ADE status with six dials uses the ENC circles. With any other dial count it uses
          // the electronic circles plus an extra "ADE - 4 or 5" entry with Code -1, the code
          // SaveData writes as ReadResolutionCode.
          var adeStatus = this.model.Status as ADEExtendedStatus;
          if (adeStatus != null)
          {
            var electronics = this.testCircles.ElectronicTestCircles;

            // Add is called on the list returned by ElectronicTestCircles, so whether the entry
            // persists between calls depends on whether that property returns a shared list.
            if (adeStatus.Dials != 6)
            {
              electronics.Add(new TestCircle() { Code = -1, Description = "ADE - 4 or 5", Multiplier = 1 });
            }

            primaryTestCircles = adeStatus.Dials != 6 ? electronics : this.testCircles.EncTestCircles;
          }
          else if (this.model.Status is CeStatus)
          {
            // A CE status that is not an ADE extended status is offered the ENC and electronic
            // circles together.
            primaryTestCircles = this.testCircles.EncTestCircles.Concat(this.testCircles.ElectronicTestCircles);
          }
          else
          {
            primaryTestCircles = this.testCircles.EncTestCircles;
          }
        }
        else if (this.model.Status.EndpointType == EndpointType.AmcoRtr || this.model.Status.EndpointType == EndpointType.CellularRtr)
        {
          // RTR endpoints are offered only the RTR circle list.
          primaryTestCircles = this.testCircles.RtrTestCircles;
        }
        else if (this.model.Status.EndpointType == EndpointType.AmcoElect || this.model.Status.EndpointType == EndpointType.CellularElect ||
          this.model.Status.EndpointType == EndpointType.AmcoGas || this.model.Status.EndpointType == EndpointType.CellularGas)
        {
          primaryTestCircles = this.testCircles.ElectronicTestCircles;
        }

				// The preselected entry is DefaultADETestCircle for ADE types and
				// DefaultRTRTestCircle for every other type.
				this.cursorChanger.Change("Default");
        var selected = this.selectionDialogDisplayer.Select<TestCircle>(
          this.view,
          Properties.Resources.Select_Test_Circle,
          primaryTestCircles,
          this.model.Status.EndpointType == EndpointType.AmcoAde || this.model.Status.EndpointType == EndpointType.CellularAde
          ? this.settings.DefaultADETestCircle
          : this.settings.DefaultRTRTestCircle);

        if (selected != null)
        {
          this.model.TestCircle = selected;
          this.model.ReadResolution = this.model.TestCircle.Description;
        }
      }
    }

    /// <summary>
    /// Clears CE history by setting the interval to one more than the current value and then back
    /// again, relying on the fact that changing the interval clears the stored data, as the
    /// confirmation text in OnChangeInterval says. success becomes true only if both calls return
    /// without throwing.
    /// </summary>
    private void ClearIntervalOrionCeIR()
    {
      this.ClearIntervalHistory(() =>
      {
        var success = false;
        this.ExecuteCeIRAction(coms =>
        {
          coms.SetProfileInterval((ushort)(this.model.Interval + 1));
          coms.SetProfileInterval(this.model.Interval);
          success = true;
        });

        return success;
      });
    }

    /// <summary>
    /// The clear targets the model's current Unit. A non-success response throws inside the
    /// command, so the lambda returns false only when the command does not run the action to
    /// completion.
    /// </summary>
    private void ClearIntervalOrionMeIR()
    {
      this.ClearIntervalHistory(() =>
      {
        var success = false;
        this.ExecuteMeIRAction(coms =>
        {
          success = coms.ClearIntervalHistory(this.model.Unit) == SetResponse.Success;
          if (!success)
          {
            throw new ApplicationException(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_clear_endpoint_interval_history);
          }
        });

        return success;
      });
    }

    /// <summary>
    /// Same flow as the ME IR clear, through the cellular IR command, with the model's Unit passed
    /// to the endpoint.
    /// </summary>
    private void ClearIntervalOrionCellular()
    {
      this.ClearIntervalHistory(() =>
      {
        var success = false;
        this.ExecuteCellularIRAction(coms =>
        {
          success = coms.ClearIntervalHistory(this.model.Unit) == SetResponse.Success;
          if (!success)
          {
            throw new ApplicationException(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_clear_endpoint_interval_history);
          }
        });

        return success;
      });
    }

    /// <summary>
    /// Wraps the action in a command that checks the connected endpoint's serial number against the
    /// model's before running it. A null SerialNumber is sent as 0.
    /// </summary>
    private void ExecuteCeIRAction(Action<IOrionCeIRCommunications> successAction)
    {
      this.deviceManager("IR Head").Execute(this.textDialogDisplayer, this.view, new OrionCEEnsureSerialNumberIRCommand(this.model.SerialNumber.GetValueOrDefault(), this.textDialogDisplayer, this.view, successAction));
    }

    /// <summary>
    /// Same as the CE wrapper, but the ME check also carries the model's Unit.
    /// </summary>
    private void ExecuteMeIRAction(Action<IOrionMeIRCommunications> successAction)
    {
      this.deviceManager("IR Head").Execute(this.textDialogDisplayer, this.view, new OrionMEEnsureSerialNumberIRCommand(this.model.SerialNumber.GetValueOrDefault(), this.model.Unit, this.textDialogDisplayer, this.view, successAction));
    }

    /// <summary>
    /// The cellular command takes the serial number as a string, so a null SerialNumber becomes
    /// "0".
    /// </summary>
    private void ExecuteCellularIRAction(Action<IOrionCellularIRCommunications> successAction)
    {
      this.deviceManager("IR Head").Execute(this.textDialogDisplayer, this.view, new OrionCellularEnsureSerialNumberCommand(this.model.SerialNumber.GetValueOrDefault().ToString(), this.model.Unit, this.textDialogDisplayer, this.view, successAction));
    }

    /// <summary>
    /// Maps endpoint types to a register type ID: the gas types give "2", RTR gives "0", ADE and
    /// electronic types give "1", and any other type gives "4".
    /// </summary>
    private string GetRegisterTypeID(Status status)
    {
      switch (status.EndpointType)
      {
        case EndpointType.AmcoGas:
        case EndpointType.AmcoPulseGas:
        case EndpointType.AmhersGas:
        case EndpointType.CellularGas:
        case EndpointType.ModbusGas:
          return "2";
        case EndpointType.AmcoRtr:
        case EndpointType.CellularRtr:
          return "0";
        case EndpointType.AmcoAde:
        case EndpointType.AmcoAlexander:
        case EndpointType.AmcoElect:
        case EndpointType.AmhersAde:
        case EndpointType.CellularAde:
        case EndpointType.CellularElect:
        case EndpointType.ModbusAde:
        case EndpointType.ModbusAlexander:
          return "1";
        default:
          return "4";
      }
    }

    /// <summary>
    /// Text label for the same grouping as GetRegisterTypeID: "GAS", "RTR", "ADE" or "Unknown".
    /// </summary>
    private string GetRegisterTypeDescription(Status status)
    {
      switch (status.EndpointType)
      {
        case EndpointType.AmcoGas:
        case EndpointType.AmcoPulseGas:
        case EndpointType.AmhersGas:
        case EndpointType.CellularGas:
        case EndpointType.ModbusGas:
          return "GAS";
        case EndpointType.AmcoRtr:
        case EndpointType.CellularRtr:
          return "RTR";
        case EndpointType.AmcoAde:
        case EndpointType.AmcoAlexander:
        case EndpointType.AmcoElect:
        case EndpointType.AmhersAde:
        case EndpointType.CellularAde:
        case EndpointType.CellularElect:
        case EndpointType.ModbusAde:
        case EndpointType.ModbusAlexander:
          return "ADE";
        default:
          return "Unknown";
      }
    }

    /// <summary>
    /// The rollover comes from the test circle's Rollover when that is set, otherwise from the
    /// status's EstimatedRollover. An electronic test circle on a CE status overrides both, so a CE
    /// endpoint with an "Electronic" circle always gets 10000000.
    /// </summary>
    private uint GetRollover()
    {
      var rollover = this.model.TestCircle != null ? (this.model.TestCircle.Rollover ?? this.model.Status.EstimatedRollover) : this.model.Status.EstimatedRollover;
      if (this.model.TestCircle != null && this.model.TestCircle.Type == "Electronic" && this.model.Status is CeStatus)
      {
        rollover = 10000000;
      }

      return rollover;
    }

    /// <summary>
    /// Disables both soft keys and the actions while IR detection runs, then turns them all back on
    /// whatever the outcome. The read-resolution and days selectors are shown only when detection
    /// did not report failure.
    /// </summary>
    private void InitialIRRead()
    {
      this.model.ActionsEnabled = false;
      this.host.LeftEnabled = false;
      this.host.RightEnabled = false;
      this.model.Status = null;
      this.model.ProgressTextVisible = true;
      this.model.ProgressText = Properties.Resources.Waiting_for_Serial_Number;

      var success = true;
      // The detection manager fills the model through the overrides below; the callback passed to
      // Read clears success when it runs.
      new ProfilingIRDetectionManager(this.textDialogDisplayer, this.deviceManager("IR Head"), this).Read(this.view, () => { success = false; });

      this.model.ReadResolutionVisible = success;
      this.model.SelectedDaysVisible = success;

      this.model.ProgressText = string.Empty;
      this.model.ProgressTextVisible = false;
      this.host.LeftEnabled = true;
      this.host.RightEnabled = true;
      this.model.ActionsEnabled = true;
    }

    /// <summary>
    /// Asks for confirmation first, because a new interval erases the stored data. It then offers
    /// the intervals, with 5 included only in engineering mode, and hands the choice to the handler
    /// for the current CommunicationMode.
    /// </summary>
    private void OnChangeInterval(object sender, EventArgs e)
    {
      if (this.textDialogDisplayer.ShowOn(this.view, Properties.Resources.Changing_the_interval_on_an_endpoint_permanetly_clears_the_stored_interval_data, CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Are_You_Sure, TextDialogButtons.YesNo) == TextDialogResult.Yes)
      {
        var list = new List<int?>();
        // The leading null entry is what the selection returns as null, and a null selection means
        // no interval is sent.
        list.Add(null);
        if (this.settings.EngineeringMode)
        {
          list.Add(5);
        }

        list.Add(15);
        list.Add(60);
        var selected = this.selectionDialogDisplayer.Select<int?>(this.view, Properties.Resources.Select_An_Interval, list);
        if (selected != null)
        {
          // In a mode with no registered entry, this call throws NotSupportedException.
          this.changeIntervalActions[this.model.CommunicationMode]((ushort)selected.Value);
        }
      }
    }

    private void OnChangeReadResolution(object sender, EventArgs e)
    {
      this.ChangeReadingResolution();
    }

    /// <summary>
    /// After a Yes, the clear handler for the current mode runs; in OrionMERF, which has no entry,
    /// it throws NotSupportedException.
    /// </summary>
    private void OnClearEndpoint(object sender, EventArgs e)
    {
      if (this.textDialogDisplayer.ShowOn(this.view, Properties.Resources.This_operation_will_clear_the_stored_endpoint_interval_data, CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Are_You_Sure, TextDialogButtons.YesNo) == TextDialogResult.Yes)
      {
        this.clearEndpointActions[this.model.CommunicationMode]();
      }
    }

    /// <summary>
    /// Work runs on a thread-pool thread so that device I/O and the blocking dialog waits do not
    /// stall the caller. Which step runs is chosen from model.Status and readRecords, and the later
    /// steps restore the controls whatever branch ran.
    /// </summary>
    private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
    {
      ThreadPool.QueueUserWorkItem(state =>
      {
        this.model.ToggleCommunicationEnabled = false;
        this.host.LeftEnabled = false;
        this.model.DetailsVisible = false;
        this.model.ActionsEnabled = false;
        this.model.SerialNumberReadOnly = true;
        // No Status yet means nothing has been detected, so this press starts IR detection and the
        // right key stays disabled throughout.
        if (this.model.Status == null)
        {
          this.host.RightEnabled = false;
          this.InitialIRRead();
        }
        else if (this.readRecords != null)
        {
          // Reads are already held, so this press saves them; SaveData re-enables the keys itself.
          this.host.RightEnabled = false;
          this.SaveData();
        }
        else
        {
          // During a read the right key becomes Cancel, which OnRightSoftKeyPressed turns into
          // model.Canceled; the read methods check that flag when no data comes back.
          this.host.RightText = Properties.Resources.Cancel;
          this.host.RightEnabled = true;
          this.readDataActions[this.model.CommunicationMode]();
          this.host.LeftEnabled = true;
        }

        // The serial number stays editable only in RF mode, where the user types the endpoint to
        // listen for.
        this.model.SerialNumberReadOnly = this.model.CommunicationMode != ProfileExtractionMode.OrionMERF;

        // Restores the right key to Back after any branch, including one that set it to Cancel.
        this.host.RightText = Properties.Resources.Back;
        this.model.ToggleCommunicationEnabled = true;
        this.model.ActionsEnabled = true;
      });
    }

    /// <summary>
    /// In RF mode, a new serial number means a different endpoint. Everything tied to the old one
    /// is wiped and the page goes back to waiting for a mobile message, unless the change came from
    /// OnToggleUnit.
    /// </summary>
    private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (this.model.CommunicationMode == ProfileExtractionMode.OrionMERF && e.PropertyName == "SerialNumber")
      {
        if (!this.unitToggling)
        {
          this.readRecords = null;
          this.model.DetailsVisible = false;
          this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Waiting_for_Mobile_Message;
          this.model.ProgressTextVisible = true;
          this.model.MobileConfiguration = null;
          this.model.Status = null;
          this.host.LeftEnabled = false;
          this.model.ReadResolution = string.Empty;
          this.model.GasDriveCircle = null;
          this.model.TestCircle = null;
          this.model.ReadResolutionVisible = false;
          this.model.SelectedDaysVisible = false;
          this.model.EndpointType = string.Empty;
          this.model.ReadResolution = string.Empty;
        }
      }
      else if (e.PropertyName == "SelectedDays")
      {
        // Changing the day count invalidates reads already shown. In RF mode the Status and mobile
        // configuration are also dropped, so the next mobile message fetches them again.
        if (this.model.DetailsVisible)
        {
          this.readRecords = null;
          this.model.DetailsVisible = false;
          if (this.model.CommunicationMode == ProfileExtractionMode.OrionMERF)
          {
            this.model.ProgressTextVisible = true;
            this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Waiting_for_Mobile_Message;
            this.model.MobileConfiguration = null;
            this.model.Status = null;
            this.host.LeftEnabled = false;
            this.model.ReadResolutionVisible = false;
            this.model.SelectedDaysVisible = false;
          }
        }
      }
    }

    /// <summary>
    /// Right key presses are intercepted only while it reads Cancel. msg.Cancel is set so the press
    /// is consumed instead of acting as Back.
    /// </summary>
    private void OnRightSoftKeyPressed(RightSoftKeyPressed msg)
    {
      if (string.Equals(this.host.RightText, Properties.Resources.Cancel))
      {
        this.model.Canceled = true;
        msg.Cancel = true;
      }
    }

    /// <summary>
    /// Switches between IR and RF. Any reads and Status are dropped first, because they belong to
    /// the previous connection.
    /// </summary>
    private void OnToggleCommunication(object sender, EventArgs e)
    {
      this.model.DetailsVisible = false;
      this.model.Status = null;
      this.model.MobileConfiguration = null;
      this.readRecords = null;
      // Moving to RF sets the mode before connecting, so a failed connection has to go back
      // through SetIRMode.
      if (this.model.CommunicationMode != ProfileExtractionMode.OrionMERF)
      {
        this.model.CommunicationMode = ProfileExtractionMode.OrionMERF;
        this.host.LeftEnabled = false;
        this.model.ReadResolution = string.Empty;
        this.model.GasDriveCircle = null;
        this.model.TestCircle = null;
        this.model.ReadResolutionVisible = false;
        this.model.SelectedDaysVisible = false;
        this.host.LeftText = Properties.Resources.Get_Profile;
        this.model.SerialNumberReadOnly = false;
        // On a successful connection the page waits for a mobile message and the toggle shows
        // "RF"; a failed connection puts the page back into IR mode.
        this.meConnector.Connect(this.view, () => 
        {
          this.model.ProgressTextVisible = true; 
          this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Waiting_for_Mobile_Message;
          this.model.ToggleCommunicationText = "RF";
        }, () =>
        {
          this.SetIRMode();
        });
      }
      else
      {
        this.SetIRMode();
      }
    }

    /// <summary>
    /// Switches between units A and B of a dual endpoint. The serial number moves with the unit:
    /// 40000000 on A becomes 40000001 on B, and back again.
    /// </summary>
    private void OnToggleUnit(object sender, EventArgs e)
    {
      // Keeps OnPropertyChanged from treating the SerialNumber changes below as a newly typed RF
      // endpoint.
      this.unitToggling = true;
      var wasUnitA = this.model.Unit == Unit.A;
      this.model.Unit = wasUnitA ? Unit.B : Unit.A;

      // Adjust serial number
      if (wasUnitA)
      {
        this.model.SerialNumber += 1;
      }
      else
      {
        this.model.SerialNumber -= 1;
      }

      // Refresh screen
      if (this.readRecords != null)
      {
        // Reads taken for the other unit are dropped so they cannot be saved under the new serial
        // number.
        this.readRecords = null;
        this.model.DetailsVisible = false;
      }

      this.unitToggling = false;
    }

    /// <summary>
    /// Shows progress and runs the profile read through the serial-checked CE command. The model is
    /// passed in as the progress and cancel sink. On success the details are shown; otherwise
    /// ProgressText says whether the user canceled or the read failed.
    /// </summary>
    private void ReadDataOrionCeIR()
    {
      IEnumerable<OrionProfileRead> data = null;
      this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Reading_Data;
      this.model.ProgressTextVisible = true;
      this.model.Progress = 0;
      this.model.ProgressVisible = true;
      this.ExecuteCeIRAction(coms =>
      {
        this.model.Progress = 0;
        // SelectedDays can be -1 for "All", and the rollover from GetRollover is narrowed to int.
        data = coms.GetProfileReads(this.model.SelectedDays, this.model.Interval, (int)this.GetRollover(), this.model);
        // A null result that is not a cancel is raised as an error inside the command rather than
        // handled here.
        if (data == null && !this.model.Canceled)
        {
          throw new ApplicationException(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_extract_data_from_endpoint);
        }
      });

      if (data != null)
      {
        this.model.ChangeIntervalVisible = true;
        this.model.ClearEndpointVisible = true;
        this.model.ProgressTextVisible = false;
        this.model.ProgressVisible = false;
        this.readRecords = data;
        this.UpdateDetailsDisplay();
      }
      else if (this.model.Canceled)
      {
        this.model.ProgressText = Properties.Resources.Extraction_Canceled;
      }
      else
      {
        this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_extract_data_from_endpoint;
      }
    }

    /// <summary>
    /// Same flow as the CE read, but the ME endpoint returns raw history blocks for the model's
    /// Unit.
    /// </summary>
    private void ReadDataOrionMeIR()
    {
      IList<HistoryBlock> data = null;
      this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Reading_Data;
      this.model.ProgressTextVisible = true;
      this.model.Progress = 0;
      this.model.ProgressVisible = true;
      this.ExecuteMeIRAction(coms =>
      {
        this.model.Progress = 0;
        data = coms.GetIntervalHistory(this.model.Unit, this.model.SelectedDays, this.model.Interval, this.model);
        if (data == null && !this.model.Canceled)
        {
          throw new ApplicationException(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_extract_data_from_endpoint);
        }
      });

      if (data != null)
      {
        this.model.ChangeIntervalVisible = true;
        this.model.ClearEndpointVisible = true;
        this.model.ProgressTextVisible = false;
        this.model.ProgressVisible = false;
        // The history blocks are formatted against the current Status and flattened into one list
        // of reads, which UpdateDetailsDisplay and SaveData both use.
        this.readRecords = data.FormatHistoryBlocks(this.model.Status).SelectMany(item => item.Reads).ToList();
        this.UpdateDetailsDisplay();
      }
      else if (this.model.Canceled)
      {
        this.model.ProgressText = Properties.Resources.Extraction_Canceled;
      }
      else
      {
        this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_extract_data_from_endpoint;
      }
    }

    /// <summary>
    /// Same flow again, through the cellular IR command.
    /// </summary>
    private void ReadDataOrionCellularIR()
    {
      IEnumerable<OrionCellularProfileRead> data = null;
      this.model.ProgressText = Properties.Resources.Reading_Data;
      this.model.ProgressTextVisible = true;
      this.model.Progress = 0;
      this.model.ProgressVisible = true;
      this.ExecuteCellularIRAction(coms =>
      {
        this.model.Progress = 0;
        // The cellular history is always requested for Unit.A, whatever the model's Unit.
        data = coms.GetIntervalHistory(Unit.A, this.model.SelectedDays, this.model.Interval, this.model);
        if (data == null && !this.model.Canceled)
        {
          throw new ApplicationException(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_extract_data_from_endpoint);
        }
      });

      if (data != null)
      {
        this.model.ChangeIntervalVisible = true;
        this.model.ClearEndpointVisible = true;
        this.model.ProgressTextVisible = false;
        this.model.ProgressVisible = false;
        // OfType drops any element that is not an OrionProfileRead, so the list holds only reads
        // the shared display and save code can take.
        this.readRecords = data.OfType<OrionProfileRead>().ToList();
        this.UpdateDetailsDisplay();
      }
      else if (this.model.Canceled)
      {
        this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Extraction_Canceled;
      }
      else
      {
        this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_extract_data_from_endpoint;
      }
    }

    /// <summary>
    /// RF variant: the history is fetched over the ORION ME transceiver for the typed SerialNumber,
    /// which must not be null at this point.
    /// </summary>
    private void ReadDataOrionMeRF()
    {
      IList<HistoryBlock> data = null;
      this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Reading_Data;
      this.model.ProgressTextVisible = true;
      this.model.Progress = 0;
      this.model.ProgressVisible = true;
      this.deviceManager("ORION ME").Execute(this.textDialogDisplayer, this.view, new OrionMETransceiverCommand(coms =>
      {
        this.model.Progress = 0;
        data = coms.GetIntervalHistory(this.model.SerialNumber.Value, this.model.SelectedDays, this.model.Interval, this.model);
        if (data == null && !this.model.Canceled)
        {
          throw new ApplicationException(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_extract_data_from_endpoint);
        }
      }));

      if (data != null)
      {
        this.model.ChangeIntervalVisible = true;
        // RF mode has no clear action, so the Clear Endpoint control stays hidden even after a
        // successful read.
        this.model.ClearEndpointVisible = false;
        this.model.ProgressTextVisible = false;
        this.model.ProgressVisible = false;
        this.readRecords = data.FormatHistoryBlocks(this.model.Status).SelectMany(item => item.Reads).ToList();
        this.UpdateDetailsDisplay();
      }
      else if (this.model.Canceled)
      {
        this.model.ProgressText = Properties.Resources.Extraction_Canceled;
      }
      else
      {
        this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Unable_to_extract_data_from_endpoint;
      }
    }

    /// <summary>
    /// Writes the held reads to a CSV file through LegacyCSVProfileOutputer, reports the file path
    /// and resets the page for the next endpoint. Gas endpoints need a GasDriveCircle and all
    /// others a TestCircle, since one of them supplies the resolution code and description.
    /// </summary>
    private void SaveData()
    {
      this.cursorChanger.Change("WaitCursor");
      try
      {
        var profileOutputer = new LegacyCSVProfileOutputer()
          {
            CapturedOn = DateTime.UtcNow,
            Interval = this.model.Interval.ToString(),
            PressureFactor = this.model.PressureFactor,
            Readings = this.readRecords,
            ReadResolutionCode = this.model.Status.EndpointType.IsGas() ? this.model.GasDriveCircle.ID.ToString() : this.model.TestCircle.Code.ToString(),
            SerialNumber = this.model.SerialNumber.ToString(),
            Status = this.model.Status,
            UserPin = this.identity.Name,
            ReadResolutionDescription = this.model.Status.EndpointType.IsGas() ? this.model.GasDriveCircle.Description : this.model.TestCircle.Description
          };

				// Files go under the user's documents in CalvaVo\Profiles, where Transfer Profiles lists them.
				var csvDirectory = new[]
				{
					Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
					"CalvaVo",
					"Profiles"
				};
				// ProfileUseOldCsvFormat picks the file layout; the returned file's FullName is
				// shown to the user.
				var file = profileOutputer.Save(this.settings.ProfileUseOldCsvFormat, csvDirectory);
        this.cursorChanger.Change("Default");
        this.textDialogDisplayer.ShowOn(this.view, string.Format(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Your_profile_interval_data_has_been_saved_to_the_file, file.FullName), Properties.Resources.Interval_Data_Saved, TextDialogButtons.Ok);
        // The reset clears SerialNumber too, and in RF mode that change also passes through
        // OnPropertyChanged.
        this.model.DetailsVisible = false;
        this.model.Status = null;
        this.model.MobileConfiguration = null;
        this.readRecords = null;
        this.model.SerialNumber = null;
        this.model.ReadResolution = string.Empty;
        this.model.GasDriveCircle = null;
        this.model.TestCircle = null;
        this.model.ReadResolutionVisible = false;
        this.model.SelectedDaysVisible = false;
        this.host.RightEnabled = true;
        this.model.EndpointType = string.Empty;
        // In RF mode the next endpoint is announced by a mobile message, so Get Profile stays
        // disabled until one arrives. IR mode goes straight back to Initial Read.
        if (this.model.CommunicationMode == ProfileExtractionMode.OrionMERF)
        {
          this.host.LeftEnabled = false;
          this.host.LeftText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Get_Profile;
          this.model.ProgressTextVisible = true;
          this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Waiting_for_Mobile_Message;
        }
        else
        {
          this.host.LeftEnabled = true;
          this.host.LeftText = Properties.Resources.Initial_Read;
        }
      }
      catch (Exception exception)
      {
        // On failure the reads are kept and both keys are re-enabled, so pressing the left key
        // tries the save again.
        this.cursorChanger.Change("Default");
        this.host.RightEnabled = true;
        this.host.LeftEnabled = true;
        // The message, a newline and the stack trace are passed as the format arguments of the
        // error text.
        this.textDialogDisplayer.ShowOn(this.view, string.Format(CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.An_unexpected_error_was_encountered_saving_your_profile_data, Environment.NewLine, exception.Message, exception.StackTrace), Properties.Resources.Unexpected_Error_Encountered, TextDialogButtons.Ok);
      }
    }

    /// <summary>
    /// Chooses the resolution without asking where possible. For an AmcoElect status the test
    /// circle code is derived from meter size, unit of measure and dials. Other types, and codes
    /// with no matching circle, fall back to ChangeReadingResolution, which prompts the user.
    /// </summary>
    private void SetInitialReadingResolution()
    {
      if (this.model.Status.EndpointType == EndpointType.AmcoElect)
      {
        var electric = this.model.Status as ELCDExtendedStatus;
        int? dials = electric.Dials;
        var code = ReadResolutionCalculator.DetermineTestCircleCode(electric.EndpointType, (int)electric.MeterSizeAndType, (int)electric.UnitOfMeasure, dials);

        // A code with no matching circle leaves TestCircle null, which sends the flow to the
        // prompt below.
        this.model.TestCircle = this.testCircles.FirstOrDefault(item => item.Code == code);
        if (this.model.TestCircle != null)
        {
          this.model.ReadResolution = this.model.TestCircle.Description;
        }
        else
        {
          this.ChangeReadingResolution();
        }
      }
      else
      {
        this.ChangeReadingResolution();
      }
    }

    /// <summary>
    /// Puts the page into ME-over-IR mode: the serial number is cleared and read-only, since
    /// detection will fill it, and the left key offers Initial Read.
    /// </summary>
    private void SetIRMode()
    {
      this.model.SerialNumberReadOnly = true;
      this.model.SerialNumber = null;
      this.host.LeftText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Initial_Read;
      this.host.LeftEnabled = true;
      this.host.RightEnabled = true;
      this.model.ReadResolution = string.Empty;
      this.model.GasDriveCircle = null;
      this.model.TestCircle = null;
      this.model.ReadResolutionVisible = false;
      this.model.SelectedDaysVisible = false;
      this.model.ToggleCommunicationText = "IR";
      this.model.CommunicationMode = ProfileExtractionMode.OrionMEIR;
      this.model.ProgressTextVisible = false;
      this.model.EndpointType = string.Empty;
    }

    /// <summary>
    /// Fills the details panel from readRecords. Valid reads are taken in date order, missing
    /// consumption is filled from the previous full reading, the count and oldest date are
    /// recorded, and the status codes of every flag seen are shown.
    /// </summary>
    private void UpdateDetailsDisplay()
    {
      this.host.LeftText = Properties.Resources.Save;
      this.model.DetailsVisible = true;
      uint quantity = 0;
      uint? lastRead = null;
      DateTime? oldest = null;
      DateTime? newest = null;
      StatusIndicator flags = 0;
      // Invalid reads are skipped completely: they are not counted, their flags are not collected,
      // and they do not serve as the previous reading.
      foreach (var item in this.readRecords.Where(item => item.Valid).OrderBy(item => item.ReadingDate))
      {
        // The flags of every valid read are ORed together, so StatusText shows each condition seen
        // in any read, not per read.
        item.Statuses.ForEach(status => flags |= status);
        quantity++;
        // Consumption is filled from the gap to the previous valid read's FullReading, using the
        // status's EstimatedRollover for wraparound. The first read has no previous one and keeps
        // a null consumption.
        if (item.Consumption == null)
        {
          if (lastRead != null)
          {
            item.Consumption = lastRead.Value.CalculateConsumption(item.FullReading.Value, this.model.Status.EstimatedRollover);
          }
        }

        // Recorded even when the read already had a consumption value, so the next read measures
        // from this one.
        lastRead = item.FullReading;

        // Capture oldest
        if (item.ReadingDate.IsValid())
        {
          // Only reads whose dates pass IsValid count toward the oldest and newest dates.
          if (oldest == null || item.ReadingDate < oldest)
          {
            oldest = item.ReadingDate;
          }

          // Capture newest
          if (newest == null || item.ReadingDate > newest)
          {
            newest = item.ReadingDate;
          }
        }
      }

      // OldestReading is null when no valid read had a valid date.
      this.model.OldestReading = oldest.ToLocalTime();
      this.model.Quantity = quantity;
      // A mapping is shown only when all of its key's bits are set in flags; for example, flags of
      // Leak and Tamper give "E:L E:T", in the dictionary's enumeration order.
      this.model.StatusText = this.statusToScreenStringMappings.Where(item => (flags & item.Key) == item.Key).Select(item => item.Value).DelimitStrings(" ");
      this.model.DetailsVisible = true;
    }

    /// <summary>
    /// Tears down in order: the RF connector first, so packets stop writing to the model, then the
    /// host menus, the view events and the view itself. The model is unhooked last and given
    /// NullSynchronizer, and the mediator subscriptions are removed.
    /// </summary>
    protected override void DisposeManaged()
    {
      if (this.meConnector != null)
      {
        this.meConnector.SafeDispose();
        this.meConnector = null;
      }

      if (this.host != null)
      {
        this.host.ClearMenus();
        this.host = null;
      }

      if (this.view != null)
      {
        this.view.ChangeInterval -= this.OnChangeInterval;
        this.view.ClearEndpoint -= this.OnClearEndpoint;
        this.view.ToggleCommunication -= this.OnToggleCommunication;
        this.view.ToggleUnit -= this.OnToggleUnit;
        this.view.ChangeReadResolution -= this.OnChangeReadResolution;
        this.view.Remove();
        this.view = null;
      }

      if (this.model != null)
      {
        this.model.PropertyChanged -= this.OnPropertyChanged;
        // Replaces the view as synchronizer, so later model changes do not reach the removed view.
        this.model.Synchronizer = NullSynchronizer.Instance;
        this.model = null;
      }

      if (this.mediator != null)
      {
        this.mediator.Unsubscribe<LeftSoftKeyPressed>(this.OnLeftSoftKeyPressed);
        this.mediator.Unsubscribe<RightSoftKeyPressed>(this.OnRightSoftKeyPressed);
      }
    }

    /// <summary>
    /// Takes over the menu host, sets the title and soft keys, hands the host to the RF connector
    /// and starts the page in IR mode. host must be assigned before SetIRMode, which writes to it.
    /// </summary>
    public void Attach(IMenuHost host)
    {
      this.host = host;
      this.host.Title = Properties.Resources.ORION_Profile_Extraction;
      this.host.RightText = Properties.Resources.Back;
      this.host.RightEnabled = true;
      this.host.LeftEnabled = true;
      this.model.ReadResolutionVisible = false;
      this.model.SelectedDaysVisible = false;
      this.meConnector.Host = this.host;
      this.SetIRMode();
      host.Attach(this.view);
    }

    /// <summary>
    /// Connects to the ORION ME transceiver and reacts to packets. A mobile message from the typed
    /// serial number starts a mobile configuration fetch, which leads to an extended status fetch,
    /// and that ends by enabling Get Profile. The two capturing flags keep each fetch from being
    /// started twice while one is in flight.
    /// </summary>
    private class ConfiguredCommunicationConnector : IDisposable
    {
      private IDeviceManager deviceManager;

      private ITextDialogDisplayer textDialogDisplayer;

      private string deviceName;

      /// <summary>
      /// Set by Execute when the device manager hands over the transceiver protocol; Dispose uses
      /// it to remove the callback.
      /// </summary>
      private ITransceiverProtocol protocol;

      private ICallback callback;

      private OrionProfilingPageViewModel model;

      /// <summary>
      /// True while a mobile configuration fetch is queued or running. Packets seen meanwhile do
      /// not start another fetch.
      /// </summary>
      private bool capturingMobileConfig;

      /// <summary>
      /// True while an extended status fetch is queued or running. It is cleared on success or
      /// through the failure callback passed to the command.
      /// </summary>
      private bool capturingExtStatus;

      /// <summary>
      /// Runs after an extended status for the current serial number arrives; the presenter uses it
      /// to pick the read resolution and the ME days list.
      /// </summary>
      private Action actionAfterExtendedStatus;

      public ConfiguredCommunicationConnector(IDeviceManager deviceManager, ITextDialogDisplayer textDialogDisplayer, string deviceName, OrionProfilingPageViewModel model, Action actionAfterExtendedStatus)
      {
        this.deviceManager = deviceManager;
        this.textDialogDisplayer = textDialogDisplayer;
        this.deviceName = deviceName;
        this.model = model;
        this.actionAfterExtendedStatus = actionAfterExtendedStatus;
      }

      /// <summary>
      /// The finalizer calls Dispose(false), which only marks the object disposed. The callback is
      /// removed only through Dispose().
      /// </summary>
      ~ConfiguredCommunicationConnector()
      {
        this.Dispose(false);
      }

      /// <summary>
      /// Must be set before any extended status arrives, because ExtendedStatusDownloaded writes
      /// the left key through it; Attach assigns it.
      /// </summary>
      public IMenuHost Host { get; set;	}

      protected bool Disposed { get; private set; }

      /// <summary>
      /// The callback is registered only on the first successful connect, while protocol and
      /// callback are both null. The connected and not-connected actions run through the
      /// synchronizer.
      /// </summary>
      public void Connect(ISynchronizer synchronizer, Action actionIfConnected, Action actionIfNotConnected)
      {
        if (this.deviceManager.TryConnecting(this.deviceName, this.textDialogDisplayer, synchronizer))
        {
          if (this.protocol == null && this.callback == null)
          {
            this.deviceManager.Execute(this);
          }

          synchronizer.Invoke(actionIfConnected);
        }
        else
        {
          synchronizer.Invoke(actionIfNotConnected);
        }
      }

      /// <summary>
      /// Keeps the protocol and registers OnPacketReceived with it; the handle it returns is what
      /// Dispose removes.
      /// </summary>
      public void Execute(ITransceiverProtocol protocol)
      {
        this.protocol = protocol;
        this.callback = protocol.RegisterCallback(this.OnPacketReceived);
      }

      /// <summary>
      /// Applies the status only if the typed serial number still matches the packet's source, so a
      /// late reply for an endpoint the user has since replaced is ignored.
      /// </summary>
      private void ExtendedStatusDownloaded(ExtendedStatusReceivedPacket packet)
      {
        if (this.model.SerialNumber == packet.Source)
        {
          this.model.EndpointType = "ME " + StatusExtensions.ToShortName(packet.Status, packet.Source);
          this.model.Status = packet.Status;
          this.capturingExtStatus = false;
          this.model.ProgressTextVisible = false;
          this.Host.LeftText = Properties.Resources.Get_Profile;
          this.Host.LeftEnabled = true;
          this.model.ReadResolutionVisible = true;
          this.model.SelectedDaysVisible = true;
          if (this.actionAfterExtendedStatus != null)
          {
            this.actionAfterExtendedStatus();
            // Resets the cursor through the container's ICursorChanger, since this class holds no
            // reference to the presenter's cursorChanger.
            IocContainer.Container.Instance.GetInstance<ICursorChanger>().Change("Default");
          }
        }
      }

      /// <summary>
      /// A mobile configuration for the current serial number stores its interval and
      /// configuration, then starts the extended status fetch if none is held or in flight.
      /// </summary>
      private void MobileConfigDownloaded(MobileConfigurationReceivedPacket packet)
      {
        if (this.model.SerialNumber == packet.Source)
        {
          this.model.Interval = packet.MobileConfiguration.Interval;
          this.model.MobileConfiguration = packet.MobileConfiguration;
          if (this.model.Status == null && !this.capturingExtStatus)
          {
            this.capturingExtStatus = true;
            this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Getting_Extended_Status;
            ThreadPool.QueueUserWorkItem(state => new Orion.MeRFCommands.ExtendedStatusCommand(this.protocol).Get(this.model.SerialNumber.Value, this.ExtendedStatusDownloaded, () => { this.capturingExtStatus = false; }));
          }
        }

        // Cleared whether or not the packet matched, so the next mobile message can start a new
        // fetch.
        this.capturingMobileConfig = false;
      }

      /// <summary>
      /// Only mobile messages are handled. Each branch requires the source to equal the typed
      /// serial number, and SerialNumber.Value throws if no serial number is set.
      /// </summary>
      private void OnPacketReceived(Orion.ParsedTransceiverReceivedPacket packet)
      {
        if (packet is MobileMessageReceivedPacket)
        {
          var mobilePacket = (MobileMessageReceivedPacket)packet;
          // A source above 99999999 gets the "does not support RF extraction" message, and no
          // fetch is started for it.
          if (mobilePacket.Source == this.model.SerialNumber.Value && mobilePacket.Source > 99999999)
          {
            this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.ORION_Cellular_LTE_does_not_support_RF_extraction;
          }
          else if (mobilePacket.Source == this.model.SerialNumber.Value && this.model.MobileConfiguration == null && !this.capturingMobileConfig)
          {
            // The flag is set before the fetch is queued, so messages that arrive while the
            // thread-pool item waits do not queue a second one.
            this.capturingMobileConfig = true;
            this.model.ProgressText = Properties.Resources.Getting_Mobile_Config;
            ThreadPool.QueueUserWorkItem(state => new Orion.MeRFCommands.MobileConfigurationCommand(this.protocol).Get(this.model.SerialNumber.Value, this.MobileConfigDownloaded, () => { this.capturingMobileConfig = false; }));
          }
          else if (mobilePacket.Source == this.model.SerialNumber.Value && this.model.MobileConfiguration != null && this.model.Status == null && !this.capturingExtStatus)
          {
            // Covers the case where the configuration is held but the status was lost, for example
            // after SelectedDays changed, so the next mobile message only refetches the status.
            this.capturingExtStatus = true;
            this.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Getting_Extended_Status;
            ThreadPool.QueueUserWorkItem(state => new Orion.MeRFCommands.ExtendedStatusCommand(this.protocol).Get(this.model.SerialNumber.Value, this.ExtendedStatusDownloaded, () => { this.capturingExtStatus = false; }));
          }
        }
      }

      /// <summary>
      /// Standard dispose pattern. The callback is removed only when disposing and only if both
      /// protocol and callback are set; Disposed makes repeat calls do nothing.
      /// </summary>
      private void Dispose(bool disposing)
      {
        if (!this.Disposed)
        {
          if (disposing)
          {
            if (this.protocol != null && this.callback != null)
            {
              this.protocol.RemoveCallback(this.callback);
              this.callback = null;
              this.protocol = null;
            }
          }

          this.Disposed = true;
        }
      }

      public void Dispose()
      {
        this.Dispose(true);
        GC.SuppressFinalize(this);
      }
    }

    /// <summary>
    /// IR detection variant for this page. The CE and ME overrides load Status, SerialNumber,
    /// Interval and mode into the presenter's model and enable Get Profile. The cellular overrides
    /// refuse profile extraction.
    /// </summary>
    private class ProfilingIRDetectionManager : IRDetectionManager
    {
      private OrionProfilingPagePresenter presenter;

      public ProfilingIRDetectionManager(ITextDialogDisplayer textDisplayer, IDeviceManager deviceManager, OrionProfilingPagePresenter presenter)
        : base(textDisplayer, deviceManager)
      {
        this.presenter = presenter;
      }

      /// <summary>
      /// Throws IRDetectionException with the "doesn't support profile extraction" message for
      /// cellular endpoints.
      /// </summary>
      public override void ReadCellular(IOrionCellularIRCommunications coms)
      {
        throw new IRDetectionException(Properties.Resources.Endpoint_doesnt_support_profile_extraction);
      }

      /// <summary>
      /// A CE endpoint without profiling ability gets an explanation dialog, and
      /// StopIRDetectionException ends detection.
      /// </summary>
      public override void ReadCE(IOrionCeIRCommunications coms)
      {
        if (!coms.GetProfilingAbility())
        {
          this.presenter.textDialogDisplayer.ShowOn(this.presenter.view, Properties.Resources.CE_GEN2_Profile_Extraction_not_Supported_Text, Properties.Resources.Profile_Extraction_Not_Supported, TextDialogButtons.Ok);
          throw new StopIRDetectionException();
        }

        // Status is read first because GetSerialNumber needs its EndpointType.
        this.presenter.model.Status = coms.GetStatus();
        this.presenter.model.SerialNumber = coms.GetSerialNumber(this.presenter.model.Status.EndpointType);
        this.presenter.model.EndpointType = "CE " + StatusExtensions.ToShortName(this.presenter.model.Status, this.presenter.model.SerialNumber.Value);
        this.presenter.model.Interval = coms.GetProfileInterval();
        this.presenter.model.CommunicationMode = ProfileExtractionMode.OrionCEIR;
        // This assignment replaces the "CE " value set above, so the model keeps
        // GetEndpointTypeString's result.
        this.presenter.model.EndpointType = this.presenter.model.Status.GetEndpointTypeString(this.presenter.model.SerialNumber.Value);
        // Runs after Status and SerialNumber are set, because resolution selection reads Status
        // and can open a dialog.
        this.presenter.SetInitialReadingResolution();
        this.presenter.view.DaysDataSource = this.presenter.CreateDaysDataSourceCE();
        this.presenter.model.UnitVisible = false;
        this.presenter.model.DetailsVisible = false;
        this.presenter.host.LeftEnabled = true;
        this.presenter.model.ReadResolutionVisible = true;
        this.presenter.model.SelectedDaysVisible = true;
        this.presenter.host.LeftText = Properties.Resources.Get_Profile;
        this.presenter.model.ClearEndpointVisible = true;
        this.presenter.model.ChangeIntervalVisible = true;
      }

      /// <summary>
      /// Reads the serial number for the model's current Unit, then stops with a dialog if the
      /// firmware is CE and data profile mode is off. Otherwise it loads the extended status and
      /// interval and enables Get Profile.
      /// </summary>
      public override void ReadME(IOrionMeIRCommunications coms)
      {
        var unit = this.presenter.model.Unit;
        this.presenter.model.SerialNumber = coms.GetSerialNumber(unit);
        var firmware = coms.GetFirmwareVersion();
        if (firmware.Type == FirmwareType.CE && !coms.GetDataProfileMode())
        {
          this.presenter.textDialogDisplayer.ShowOn(this.presenter.view, Properties.Resources.CE_GEN2_Profile_Extraction_not_Supported_Text, Properties.Resources.Profile_Extraction_Not_Supported, TextDialogButtons.Ok);
          throw new StopIRDetectionException();
        }

        this.presenter.model.ProgressText = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Waiting_for_Extended_Status;
        this.presenter.model.Status = coms.GetExtendedStatus(unit);
        // The endpoint type prefix follows the firmware type: "ME " for ME firmware and "CE "
        // otherwise.
        this.presenter.model.EndpointType = (firmware.Type == FirmwareType.ME ? "ME " : "CE ") + StatusExtensions.ToShortName(this.presenter.model.Status, this.presenter.model.SerialNumber.Value);
        this.presenter.model.Interval = coms.GetProfileInterval();
        this.presenter.model.CommunicationMode = ProfileExtractionMode.OrionMEIR;
        this.presenter.SetInitialReadingResolution();
        // ME firmware gets the list that stops at 60 days; any other firmware gets the CE list
        // that runs to 365.
        this.presenter.view.DaysDataSource = firmware.Type == FirmwareType.ME ? this.presenter.CreateDaysDataSourceME() : this.presenter.CreateDaysDataSourceCE();
        // The unit toggle is shown only for dual endpoints, where OnToggleUnit moves between A and
        // B.
        this.presenter.model.UnitVisible = this.presenter.model.Status.IsDual;
        this.presenter.model.ProgressText = string.Empty;
        this.presenter.model.ProgressTextVisible = false;
        this.presenter.host.LeftText = Properties.Resources.Get_Profile;
        this.presenter.host.LeftEnabled = true;
        this.presenter.model.ReadResolutionVisible = true;
        this.presenter.model.SelectedDaysVisible = true;
      }

      /// <summary>
      /// Cellular V5 endpoints are refused in the same way as the other cellular endpoints.
      /// </summary>
      public override void ReadCellularV5(IOrionCellularV5IRCommunications communications, bool changePage)
      {
        throw new IRDetectionException(Properties.Resources.Endpoint_doesnt_support_profile_extraction);
      }
    }
  }
}
