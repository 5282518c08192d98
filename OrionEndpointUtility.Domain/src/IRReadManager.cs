/*
 * Turns an infrared read of an Orion endpoint into a filled-in page view model and then moves to
 * the matching programming page. Each Read override gets a communications object for one endpoint
 * family from the IRDetectionManager base. It queries the endpoint one value at a time and writes
 * both display properties and keyed values into a view model. It then calls ChangePage, which
 * records the page in settings and publishes a ChangePage message through the mediator;
 * ReadCellularV5 skips this step when told to. Cellular reads fill the injected cellular view
 * model, while V5, CE and ME reads get a view model from the factory by key. For gas endpoints,
 * the drive circle comes from the injected list or from a selection dialog run through
 * Synchronizer before the page is shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Resources;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.Presenter;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    /// <summary>
    /// A manager for IR Read
    /// </summary>
    public class IRReadManager : IRDetectionManager
    {
        #region Private Fields

        /// <summary>
        /// The mediator.
        /// </summary>
        private IMediator mediator;

        /// <summary>
        /// The menu host.
        /// </summary>
        private IMenuHost menuHost;

        /// <summary>
        /// Create view model from key
        /// </summary>
        private Func<string, OrionIRProgrammingPageViewModel> viewModelFactory;

        /// <summary>
        /// The gas drive circles.
        /// </summary>
        private IEnumerable<GasDriveCircle> gasDriveCircles;

        /// <summary>
        /// The gas drive circle selection dialog.
        /// </summary>
        private Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionFactory;

        /// <summary>
        /// The endpoint utility settings.
        /// </summary>
        private EndpointUtilitySettings settings;

        /// <summary>
        /// The cellular view model object.
        /// </summary>
        private OrionCellularIRProgrammingViewModel cellViewModel;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IRReadManager"/> class.
        /// </summary>
        /// <param name="textDisplayer">The text displayer.</param>
        /// <param name="deviceManager">The device manager.</param>
        /// <param name="mediator">The mediator.</param>
        /// <param name="menuHost">The menu host.</param>
        /// <param name="viewModelFactory">The view model.</param>
        /// <param name="gasDriveCircles">The gas drive circles.</param>
        /// <param name="gasDriveCircleSelectionFactory">The gas drive circle selection Dialog.</param>
        /// <param name="settings">The endpoint utility settings.</param>
        /// <param name="cellViewModel">The orion cellular IR view model object.</param>
        public IRReadManager(ITextDialogDisplayer textDisplayer, IDeviceManager deviceManager, IMediator mediator, IMenuHost menuHost, Func<string, OrionIRProgrammingPageViewModel> viewModelFactory, IEnumerable<GasDriveCircle> gasDriveCircles, Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionFactory, EndpointUtilitySettings settings, OrionCellularIRProgrammingViewModel cellViewModel)
            : base(textDisplayer, deviceManager)
        {
            // Dependencies are stored as given. The settings object is shared: ChangePage writes
            // the last page back into it, and reads consult EngineeringMode and
            // DefaultGasDriveCircle.
            this.mediator = mediator;
            this.menuHost = menuHost;
            this.viewModelFactory = viewModelFactory;
            // ReadME searches this sequence by ID on every read; it is not copied into a lookup.
            this.gasDriveCircles = gasDriveCircles;
            this.gasDriveCircleSelectionFactory = gasDriveCircleSelectionFactory;
            this.settings = settings;
            // ReadCellular fills only this one injected view model, while the other reads get
            // theirs from viewModelFactory.
            this.cellViewModel = cellViewModel;
        }
        #region Private Methods

        /// <summary>
        /// Changes the view.
        /// </summary>
        /// <param name="name">The view name.</param>
        private void ChangePage(string name)
        {
            // Comparing page names means a repeat read while already on the page neither
            // republishes the message nor rewrites the saved page.
            if (this.menuHost.CurrentPage != name)
            {
                // The page is saved to settings before the message is published, so the setting is
                // already updated when subscribers handle the change.
                this.settings.LastIRProgrammingPage = name;
                this.mediator.Publish(new ChangePage(name, false));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Reads the cellular.
        /// </summary>
        /// <param name="communications">The communications.</param>
        public override void ReadCellular(IOrionCellularIRCommunications communications)
        {
            // All endpoint queries run before any view model property is written, so a failing
            // query leaves the view model untouched by this read.
            uint currentReading = communications.GetCurrentReading(Unit.A);
            string serialNumber = communications.GetSerialNumber(Unit.A);
            string firmwareVersion = communications.GetFirmwareVersion();
            EncoderConfiguration config = communications.GetEncoderConfiguration(Unit.A);
            string hardwareVersion = communications.GetHardwareVersion();
            CellularExtendedStatus status = communications.GetExtendedStatus(Unit.A);
            NetworkType networkType = communications.GetNetworkType();
            IDictionary<string, string> modemProperties = communications.GetModemProperties();
            OperatingMode currentMode = communications.GetOperatingMode();

            cellViewModel.ModemProperties = modemProperties;
            // The modem properties must contain a "Date/Time" entry, since the dictionary indexer
            // fails on a missing key.
            cellViewModel.LastCallIn = modemProperties["Date/Time"].Trim();
            // If stripping or parsing throws, the exception is swallowed and LastCallIn keeps the
            // text it held at that moment: either the trimmed raw value or the part before the
            // first '-'.
            try
            {
                // Everything from the first '-' onward is dropped, so "abc-def" becomes "abc"
                // before parsing.
                int index = cellViewModel.LastCallIn.IndexOf('-');
                if (index != -1)
                {
                    cellViewModel.LastCallIn = cellViewModel.LastCallIn.Substring(0, index);
                }

                // The exact format takes a two-digit year and unpadded month, day, hour, minute
                // and second; the parsed value is then re-rendered with the current culture's
                // default format.
                cellViewModel.LastCallIn = DateTime.ParseExact(cellViewModel.LastCallIn, "yy/M/d H:m:s", CultureInfo.InvariantCulture).ToString();
            }
            catch
            {
            }
            
            // Enum values are shown as localized text looked up through GetEnumString with the
            // resource culture, while OperatingModeValue below keeps the raw enum.
            cellViewModel.NetworkType = Resources.ResourceManager.GetEnumString(networkType, Resources.Culture);
            cellViewModel.Status = status.FormatShortStatus();
            // The encoder's last reading time is converted to local time before it is formatted.
            cellViewModel.LastEncoderRead = config.LastReading.ToLocalTime().ToString();
            cellViewModel.HardwareVersion = hardwareVersion;
            cellViewModel.FirmwareVersion = firmwareVersion;
            cellViewModel.Reading = currentReading;
            cellViewModel.ReadingDigits = status.EstimatedDials;
            // Cellular readings are always read-only here, unlike the other reads, which ask the
            // endpoint type through CanEditReading.
            cellViewModel.ReadingReadOnly = true;
            // Zero subcount digits together with a pressure factor of 1 show the reading unscaled.
            cellViewModel.ReadingSubCounts = 0;
            cellViewModel.PressureFactor = 1.0f;
            cellViewModel.SerialNumber = serialNumber;
            cellViewModel.OperatingMode = Resources.ResourceManager.GetEnumString(currentMode, Resources.Culture);
            cellViewModel.OperatingModeValue = currentMode;

            // The reset action is offered only when the utility runs in engineering mode.
            cellViewModel.ResetVisible = settings.EngineeringMode;              
            cellViewModel.ActionsEnabled = true;
            cellViewModel.ReadEnabled = true;
            // The serial string must convert to a number, because .Value is read from the ToUInt32
            // result to build the short name in the title.
            cellViewModel.Title = string.Format(Resources.ORION_Cellular_IR, new object[] { status.ToShortName(serialNumber.ToUInt32().Value) });
            // The page name must match the name the menu host reports as CurrentPage, or
            // ChangePage will republish on every read.
            this.ChangePage("ORION Cellular IR Programming");
        }

        /// <summary>
        /// Reads the cellular version v5.
        /// </summary>
        /// <param name="communications">The communications.</param>
        /// <param name="changePage">if set to <c>true</c> [change page].</param>
        public override void ReadCellularV5(IOrionCellularV5IRCommunications communications, bool changePage)
        {
            // The view model is fetched before any query, but it is written only after all seven
            // endpoint values have been read.
            var vm = this.viewModelFactory("ORION Cellular V5");

            string serialNumber = communications.GetSerialNumber(Unit.A);
            string firmwareVersion = communications.GetFirmwareVersion();
            uint currentReading = communications.GetCurrentReading(Unit.A);
            OperatingMode mode = communications.GetOperatingMode();
            Status status = communications.GetExtendedStatus(Unit.A);
            DateTime currentTime = communications.GetCurrentTime();
            DateTime? lastCommunicationTime = communications.GetLastCommunicationTime();

            // Set stores raw values under string keys for later use, separate from the formatted
            // display properties set alongside them.
            vm.Set("CurrentTime", currentTime);
            vm.Set("LastCommunicationTime", lastCommunicationTime);
            // The "SerialNumber" key holds the numeric conversion, while the SerialNumber property
            // keeps the raw string.
            vm.Set("SerialNumber", serialNumber.ToUInt32());
            vm.SerialNumber = serialNumber;
            vm.Set("FirmwareVersion", firmwareVersion);
            // Set<uint> returns the value it stores, so Reading and the "CurrentReading" key
            // always hold the same number.
            vm.Reading = vm.Set<uint>("CurrentReading", currentReading);
            vm.OperationalMode = Resources.ResourceManager.GetEnumString(mode, Resources.Culture);
            vm.Set("OperatingMode", mode);
            vm.Set("ExtendedStatus", status);
            vm.StatusText = status.FormatShortStatus();
            // Whether the reading is editable and whether the action is Program or Force Read both
            // depend only on the endpoint type reported in the status.
            vm.ReadingReadOnly = !status.EndpointType.CanEditReading();
            vm.ProgramActionText = status.EndpointType.RequiresForceRead() ? Resources.Force_Read : Resources.Program;

            // When the endpoint reports no last communication time, LastCallIn is not written and
            // keeps whatever the view model already held.
            if (lastCommunicationTime != null)
            {
                vm.LastCallIn = lastCommunicationTime.ToLocalTime().ToString();
            }

            vm.LastCallInVisible = true;
            vm.Unit = Unit.A;
            vm.AdvancedVisible = true;
            vm.QueryDriveCircleVisible = false;
            vm.HighPowerVisible = false;
            vm.StatusButtonVisible = true;
            vm.ToggleUnitVisible = false;
            vm.MidnightReadingVisible = false;

            vm.PressureFactor = 1.0f;
            vm.ReadingDigits = status.EstimatedDials;
            vm.ReadingSubCounts = 0;

            vm.ActionsEnabled = true;
            vm.ReadEnable = true;
            // Reading changes are cleared after every field is set, so the values just loaded
            // count as the baseline rather than as user edits.
            vm.ClearReadingChanges();
            vm.Title = string.Format(Resources.ORION_LTE_IR_MeterType, new object[] { status.ToShortName(serialNumber.ToUInt32().Value) });

            // Passing false refreshes the view model without navigating, for example when the V5
            // page is already being managed by the caller.
            if (changePage)
            {
                this.ChangePage("ORION Cellular V5 IR Programming");
            }
        }

        /// <summary>
        /// Reads the CE.
        /// </summary>
        /// <param name="communications">The communications.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The view object is not created in this method so it should not be disposed.")]
        public override void ReadCE(IOrionCeIRCommunications communications)
        {
            var vm = viewModelFactory("ORION CE");
            CeStatus status = communications.GetStatus();
            uint serialNumber = communications.GetSerialNumber(status.EndpointType);
            // The serial stored by an earlier read must be captured here, before it is overwritten
            // below; it decides whether the gas drive circle prompt appears.
            uint previousSerialNumber = vm.Get<uint>("SerialNumber");
            // The status is updated from the serial before GetReading and GetOperatingMode,
            // because both calls take status.EndpointType.
            status.UpdateFromSerialNumber(serialNumber);
            uint currentReading = communications.GetReading(status.EndpointType);
            OperatingMode currentMode = communications.GetOperatingMode(status.EndpointType, serialNumber);

            vm.Set("ExtendedStatus", status);
            vm.SerialNumber = vm.Set<uint>("SerialNumber", serialNumber).ToString();
            vm.Reading = vm.Set<uint>("CurrentReading", currentReading);
            vm.OperationalMode = Resources.ResourceManager.GetEnumString(currentMode, Resources.Culture);
            vm.Set("OperatingMode", currentMode);
            vm.StatusText = status.FormatShortStatus();
            vm.ReadingReadOnly = !status.EndpointType.CanEditReading();
            vm.ProgramActionText = status.EndpointType.RequiresForceRead() ? Resources.Force_Read : Resources.Program;
            // High power is offered only for serials at or above 80000000, so 80000000 shows it
            // and 79999999 hides it.
            vm.HighPowerVisible = serialNumber >= 80000000u;
            vm.ReadingChanged = false;
            vm.ToggleUnitVisible = false;
            // The chained assignment gives both drive circle flags the same value, which is true
            // only for gas endpoints.
            vm.QueryDriveCircleVisible = vm.DriveCircleVisible = status.EndpointType.IsGas();
            vm.MidnightReadingVisible = false;
            vm.StatusButtonVisible = false;

            if (status.EndpointType.IsGas())
            {
                // Gas endpoints carry counter registers, which are saved as strings under the
                // Original* keys so later edits can be compared with what the endpoint held.
                var gasStatus = status as CeGasStatus;
                vm.Set("OriginalRollover", gasStatus.Rollover.ToString());
                vm.Set("OriginalIndexIncrement", gasStatus.CounterNumerator.ToString());
                vm.Set("OriginalPulsesPerIndexIncrement", gasStatus.CounterDenominator.ToString());

                // The user is prompted only when the serial differs from the one stored before, so
                // re-reading the same gas endpoint keeps the earlier choice.
                if (previousSerialNumber != serialNumber)
                {
                    // prompt user and overwrite program registers with selection
                    Synchronizer.InvokeSynchronous(() =>
                    {
                        // Synchronizer.InvokeSynchronous blocks until the delegate finishes, so
                        // the selection is assigned before the change flags are cleared below. The
                        // dialog is disposed once the choice is made.
                        using (var dialog = gasDriveCircleSelectionFactory())
                        {
                            // The settings default is offered as the starting selection.
                            var selection = dialog.Display(settings.DefaultGasDriveCircle);
                            vm.AssignGasDriveCircle(selection);
                        }
                    });
                }
            }
            else
            {
                // Non-gas CE endpoints use the dial count estimated from the status, with no
                // subcounts and no pressure scaling.
                vm.PressureFactor = 1.0f;
                vm.ReadingDigits = status.EstimatedDials;
                vm.ReadingSubCounts = 0;
            }

            vm.LastCallInVisible = false;
            vm.ActionsEnabled = true;
            vm.ReadEnable = true;
            // Both change sets are cleared after any dialog selection, so an assigned drive circle
            // becomes part of the baseline.
            vm.ClearReadingChanges();
            vm.ClearDriveCircleChanges();
            vm.Title = string.Format(Resources.ORION_CE_IR_MeterType, new object[] { status.ToShortName(serialNumber) });
            this.ChangePage("ORION CE IR Programming");
        }

        /// <summary>
        /// Reads the ME.
        /// </summary>
        /// <param name="communications">The communications.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The view object is not created in this method so it should not be disposed.")]
        public override void ReadME(IOrionMeIRCommunications communications)
        {
            // The firmware version decides which layout is filled; unsupported versions fall
            // through to the exception at the end.
            var version = communications.GetFirmwareVersion();

            // 2.1 or 2.12/2.13+
            if (version.Type == FirmwareType.Type_2_0 || (version.Type == FirmwareType.Type_2_12_up && version.Major == 2 && version.Minor == 12) || (version.Type == FirmwareType.Type_2_12_up && version.Major == 2 && version.Minor == 13))
            {
                // Reached for Type_2_0 of any version, or for Type_2_12_up at exactly 2.12 or
                // 2.13. A Type_2_12_up endpoint at 2.14 skips this block and, since it is not
                // Type_2_17_2_18_non_SPR, ends at the exception.
                var vm = this.viewModelFactory("ORION ME");

                vm.Set("FirmwareVersion", version);
                uint serialNumber = communications.GetSerialNumber(vm.Unit);
                // vm.Unit carries over from the previous read. If the serial read on that unit
                // differs from the stored serial, a different endpoint is attached, so the unit
                // resets to A and the serial is read again; for example, a prior read left on unit
                // B switches back to A.
                if (serialNumber != vm.Get<uint>("SerialNumber"))
                {
                    vm.Unit = Unit.A;
                    serialNumber = communications.GetSerialNumber(vm.Unit);
                }

                // Every later query uses the unit chosen above, so the display shows the unit that
                // was selected.
                uint midnightReading = communications.GetMobileTimeSyncedReading(vm.Unit);
                uint currentReading = communications.GetCurrentReading(vm.Unit);
                OperatingMode mode = communications.GetOperatingMode();
                Status status = communications.GetExtendedStatus(vm.Unit);
                vm.Set("GPSLocation", communications.GetLocation());
                vm.Set("CurrentTime", communications.GetCurrentTime());
                // For dual endpoints, the other unit's values are stored under "Other." keys so
                // the page can switch units without another read.
                if (status.IsDual)
                {
                    vm.Set("Other.SerialNumber", communications.GetSerialNumber(vm.OtherUnit));
                    vm.Set("Other.CurrentReading", communications.GetCurrentReading(vm.OtherUnit));
                    vm.Set("Other.MidnightReading", communications.GetMobileTimeSyncedReading(vm.OtherUnit));
                    vm.Set("Other.ExtendedStatus", communications.GetExtendedStatus(vm.OtherUnit));
                }

                vm.SerialNumber = vm.Set("SerialNumber", serialNumber).ToString();
                vm.Set("FirmwareVersion", version);
                vm.MidnightReading = vm.Set("MidnightReading", midnightReading);
                vm.MidnightReadingVisible = true;
                vm.Reading = vm.Set<uint>("CurrentReading", currentReading);
                vm.OperationalMode = Resources.ResourceManager.GetEnumString(mode, Resources.Culture);
                vm.Set("OperatingMode", mode);
                vm.Set("ExtendedStatus", status);
                vm.StatusText = status.FormatShortStatus();
                vm.ReadingReadOnly = !status.EndpointType.CanEditReading();
                vm.ProgramActionText = status.EndpointType.RequiresForceRead() ? Resources.Force_Read : Resources.Program;
                vm.AdvancedVisible = true;
                vm.QueryDriveCircleVisible = false;
                vm.HighPowerVisible = false;
                vm.StatusButtonVisible = true;
                // Unit toggling is shown only for dual endpoints, matching the "Other." values
                // stored above.
                vm.ToggleUnitVisible = status.IsDual;

                // The assignment inside the condition both sets DriveCircleVisible and chooses the
                // gas or non-gas path.
                if (vm.DriveCircleVisible = status.EndpointType.IsGas())
                {
                    var gasStatus = status as GasExtendedStatus;
                    // The drive circle is matched by ID against the index stored in the endpoint;
                    // FirstOrDefault yields null when no entry matches.
                    var gasDriveCircle = gasDriveCircles.FirstOrDefault(item => item.ID == gasStatus.DriveCircleIndex);
                    vm.Set("OriginalRollover", gasStatus.Rollover.ToString());
                    vm.Set("OriginalIndexIncrement", gasStatus.CounterNumerator.ToString());
                    vm.Set("OriginalPulsesPerIndexIncrement", gasStatus.CounterDenominator.ToString());
                    vm.Set("MeterDirection", gasStatus.MeterDirection);
                    if (gasDriveCircle == null)
                    {
                        // prompt user and overwrite program registers with selection
                        Synchronizer.InvokeSynchronous(() =>
                        {
                            using (var dialog = gasDriveCircleSelectionFactory())
                            {
                                // The dialog starts at clockwise, whatever direction was just
                                // stored under "MeterDirection". DriveCirclePrevious is emptied,
                                // and this path does not call ClearDriveCircleChanges.
                                var selection = dialog.Display(settings.DefaultGasDriveCircle, meterDirection: MeterDirection.Clockwise);
                                vm.AssignGasDriveCircle(selection);
                                vm.DriveCirclePrevious = string.Empty;
                            }
                        });
                    }
                    else
                    {
                        vm.Set("GasDriveCircle", gasDriveCircle);
                        vm.DriveCircle = gasDriveCircle.Description;
                        // Display digits and subcounts come from the matched drive circle instead
                        // of the status estimate.
                        vm.ReadingSubCounts = gasDriveCircle.SubcountDigitsQuantity;
                        vm.ReadingDigits = gasDriveCircle.DialsQuantity;
                        vm.ClearDriveCircleChanges();
                        // Both rollovers are cast to float before dividing, so ratios below one
                        // survive. For example, a circle rollover of 1000 over an endpoint
                        // rollover of 100 gives 10.0, and 100 over 1000 gives 0.1.
                        vm.PressureFactor = (float)gasDriveCircle.Rollover / (float)gasStatus.Rollover;
                    }
                }
                else
                {
                    // Non-gas ME endpoints are shown unscaled with the estimated dial count, and
                    // any drive circle changes are cleared.
                    vm.PressureFactor = 1.0f;
                    vm.ReadingDigits = status.EstimatedDials;
                    vm.ReadingSubCounts = 0;
                    vm.ClearDriveCircleChanges();
                }

                vm.LastCallInVisible = false;
                vm.ActionsEnabled = true;
                vm.ReadEnable = true;
                vm.ClearReadingChanges();
                vm.Title = string.Format(Resources.ORION_ME_IR_MeterType, new object[] { status.ToShortName(serialNumber) });
                this.ChangePage("ORION ME IR Programming");
                // Returning here keeps this branch from reaching the second firmware check and the
                // exception after it.
                return;
            }

            // 2.17 / 2.18 non-SPR
            if (version.Type == FirmwareType.Type_2_17_2_18_non_SPR)
            {
                var vm = this.viewModelFactory("ORION ME");

                // This firmware family is always read on unit A, with no serial comparison, no
                // midnight reading and no dual-unit values.
                vm.Unit = Unit.A;
                uint serialNumber = communications.GetSerialNumber(vm.Unit);
                uint currentReading = communications.GetCurrentReading(vm.Unit);
                OperatingMode mode = communications.GetOperatingMode();
                Status status = communications.GetExtendedStatus(vm.Unit);

                vm.SerialNumber = vm.Set("SerialNumber", serialNumber).ToString();
                vm.Set("FirmwareVersion", version);
                vm.Reading = vm.Set<uint>("CurrentReading", currentReading);
                vm.OperationalMode = Resources.ResourceManager.GetEnumString(mode, Resources.Culture);
                vm.Set("OperatingMode", mode);
                vm.Set("ExtendedStatus", status);
                vm.StatusText = status.FormatShortStatus();
                vm.ReadingReadOnly = !status.EndpointType.CanEditReading();
                vm.ProgramActionText = status.EndpointType.RequiresForceRead() ? Resources.Force_Read : Resources.Program;
                vm.QueryDriveCircleVisible = false;
                vm.HighPowerVisible = false;
                // Advanced, midnight reading and status button are hidden for this firmware,
                // unlike the 2.1 to 2.13 branch.
                vm.AdvancedVisible = false;
                vm.MidnightReadingVisible = false;
                vm.StatusButtonVisible = false;

                // The gas handling repeats the first branch: a drive circle is matched by ID, or
                // the user is prompted when no match exists.
                if (vm.DriveCircleVisible = status.EndpointType.IsGas())
                {
                    var gasStatus = status as GasExtendedStatus;
                    var gasDriveCircle = gasDriveCircles.FirstOrDefault(item => item.ID == gasStatus.DriveCircleIndex);
                    vm.Set("OriginalRollover", gasStatus.Rollover.ToString());
                    vm.Set("OriginalIndexIncrement", gasStatus.CounterNumerator.ToString());
                    vm.Set("OriginalPulsesPerIndexIncrement", gasStatus.CounterDenominator.ToString());
                    vm.Set("MeterDirection", gasStatus.MeterDirection);
                    if (gasDriveCircle == null)
                    {
                        // prompt user and overwrite program registers with selection
                        Synchronizer.InvokeSynchronous(() =>
                        {
                            using (var dialog = gasDriveCircleSelectionFactory())
                            {
                                var selection = dialog.Display(settings.DefaultGasDriveCircle, meterDirection: MeterDirection.Clockwise);
                                vm.AssignGasDriveCircle(selection);
                                vm.DriveCirclePrevious = string.Empty;
                            }
                        });
                    }
                    else
                    {
                        vm.Set("GasDriveCircle", gasDriveCircle);
                        vm.DriveCircle = gasDriveCircle.Description;
                        vm.ReadingSubCounts = gasDriveCircle.SubcountDigitsQuantity;
                        vm.ReadingDigits = gasDriveCircle.DialsQuantity;
                        vm.ClearDriveCircleChanges();
                        // This uses the same float ratio as the first branch: the drive circle
                        // rollover divided by the endpoint rollover.
                        vm.PressureFactor = (float)gasDriveCircle.Rollover / (float)gasStatus.Rollover;
                    }
                }
                else
                {
                    vm.PressureFactor = 1.0f;
                    vm.ReadingDigits = status.EstimatedDials;
                    vm.ReadingSubCounts = 0;
                    vm.ClearDriveCircleChanges();
                }

                vm.LastCallInVisible = false;
                vm.ActionsEnabled = true;
                vm.ReadEnable = true;
                vm.ClearReadingChanges();
                vm.Title = string.Format(Resources.ORION_CE_IR_MeterType, new object[] { status.ToShortName(serialNumber) });
                // Both supported firmware families land on the same ME programming page.
                this.ChangePage("ORION ME IR Programming");
                return;
            }

            // Any other firmware type raises IRDetectionException before any view model is fetched
            // or written.
            throw new IRDetectionException(Resources.Unsupported_Endpoint_Discovered_Message);
        }
    }
}
