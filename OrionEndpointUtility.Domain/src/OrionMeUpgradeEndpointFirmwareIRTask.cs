using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Messages;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Shell;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
	/// <summary>
	/// Specific implementation for upgrading V1 and V2 radio/meles Endpoints via IR
	/// </summary>
	public class OrionMeUpgradeEndpointFirmwareIRTask : BaseIREndpiontUpdater
	{
		private IMediator mediator;
		private System.Security.Principal.IIdentity identity;
		private BootloaderFileLoader packageLoader;
		private IOrionMeIRCommunications connectedComs;

		public OrionMeUpgradeEndpointFirmwareIRTask(IOrionMeIRCommunications connectedComs, IMediator mediator, System.Security.Principal.IIdentity identity, BootloaderFileLoader packageLoader)
		{
			this.connectedComs = connectedComs;
			this.mediator = mediator;
			this.identity = identity;
			this.packageLoader = packageLoader;

			// Steps run in the order added, so the endpoint's status and version are read before a
			// package is chosen, and bootload starts before any block is sent.
			Steps.Add(LoadingEndpointData);
			Steps.Add(DetermineFirmwareUpdate);
			Steps.Add(StartBootload);
			Steps.Add(PreformFirmwareUpgrade);
			Steps.Add(ValidateFimwareUpgrade);
			Steps.Add(SuccessProcessing);
		}

		/// <summary>
		/// Loads the endpoint data step using the state, reporter, and errors list. 
		/// Determines if the endpoint is valid and ready to update based on type and firmware version
		/// </summary>
		private bool LoadingEndpointData(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
		{
			// setup ui element
			reporter.ProgressText = Resources.Loading_Endpoint_Data;

			// Retries the reads once after a timeout before logging the alignment error, so a
			// briefly misaligned IR head does not fail the whole update.
			SuppressTimeoutTwice(reporter, errors, Resources.Retrying_loading_endpoint_data, Resources.Unable_to_communicate_with_endpoint_Align_IR_head_with_endpoint_LED_and_retry, () =>
			{
				state.SerialNumber = connectedComs.GetSerialNumber().ToString();
				state.ExtendedStatus = connectedComs.GetExtendedStatus();
				state.Version = connectedComs.GetFirmwareVersion();
				// The text shows the endpoint type and only major.minor, so a version reading 2.12
				// is displayed as "<type> 2.12".
				state.FirmwareVersionText = string.Format("{0} {1}.{2}", Resources.ResourceManager.GetEnumString(state.ExtendedStatus.EndpointType, Resources.Culture), state.Version.Major, state.Version.Minor);
				state.RadioMode = connectedComs.GetOperatingMode();
				state.RadioStatus = Resources.ResourceManager.GetEnumString(state.RadioMode, Resources.Culture);
				state.Unit1StartingReading = connectedComs.GetCurrentReading();
				// The second unit's reading is read only for dual endpoints, so
				// Unit2StartingReading stays unset on single units and is later restored only when
				// IsDual holds.
				if (state.ExtendedStatus.IsDual)
				{
					state.Unit2StartingReading = connectedComs.GetCurrentReading(Unit.Unit2);
				}

				// if we are firmware var 0 or 2.12 for LTE then we are supported to be udpated by IR
				if (state.Version.Type == FirmwareType.OrignalProductVersion || (state.Version.Major == 2 && state.Version.Minor == 12))
				{
					// A Suppressed entry is recorded but does not fail the step, since the return
					// value checks only ErrorType.Error entries.
					errors.Add(new Error(
						ErrorType.Suppressed, 
						string.Format("Found Endpoint S/N: {0} Type: {1} FW: {2}.{3}", 
							state.SerialNumber, 
							Resources.ResourceManager.GetEnumString(state.ExtendedStatus.EndpointType, Resources.Culture), 
							state.Version.Major, 
							state.Version.Minor)
					));
				}
				else
				{
					// if not reject invalid endpoint
					errors.Add(new Error(
						ErrorType.Error, 
						string.Format("{0} {1}", 
							Resources.Unable_to_update_unknown_endpoint_found, 
							string.Format(Resources.Found_Endpoint_S_N_updated_to, 
								state.SerialNumber, 
								state.Version.Major, 
								state.Version.Minor))
					));
				}
			});

			// Any Error-type entry, including one added by an earlier step, stops the task here.
			return !errors.Any(error => error.Type == ErrorType.Error) && !Canceled;
		}

		/// <summary>
		/// Determines if a firmware update is possible, adds error to list if not
		/// </summary>
		private bool DetermineFirmwareUpdate(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
		{
			reporter.ProgressText = Resources.Determining_Firmware_Update_to_Apply;
			var updateValid = true;

			// check to see if we have and firmware packages that are compatable with the endpoint
			state.FirmwareFile = this.packageLoader.DetermineUpdate(state.ExtendedStatus, state.Version);
			// A null package means no update exists for this status and version; the step returns
			// false so bootload never starts.
			if (state.FirmwareFile == null)
			{
				errors.Add(new Error(ErrorType.Error, Resources.Firmware_package_does_not_contain_an_update_for_endpoint_Unable_to_update));
				updateValid = false;
			}
			// if we have a package, check to see if it is newer then the currently installed firmware version.  if the current version is greater then or equal to then the package, no need to update
			else if (state.Version.Major == state.FirmwareFile.Get<byte>("MajorVersion") &&
				state.Version.Minor >= state.FirmwareFile.Get<byte>("MinorVersion"))
			{
				reporter.ProgressText = Resources.Ensuring_Clock_Synchronization;
				SuppressTimeoutTwice(reporter, errors, Resources.Retrying_clock_synchronization, Resources.Unable_verify_endpoint_clock_is_synchronized, () =>
				{
					// A year of 2000 is taken to mean the endpoint clock is unset, so the clock is
					// set to UTC now and the radio is turned on.
					if (connectedComs.GetCurrentTime().Year == 2000)
					{
						connectedComs.SetCurrentTime(DateTime.UtcNow);
						connectedComs.SetOperatingMode(OperatingMode.RadioModeOn);
						errors.Add(new Error(ErrorType.Status, Resources.Endpoint_radio_started_and_clock_synchronized));

						// O56, O56.5, I210+ also needs to be reprogrammed when out of sync
						if (state.ExtendedStatus.EndpointType == EndpointType.PlatformEncoder ||
							state.ExtendedStatus.EndpointType == EndpointType.Colligo ||
							state.ExtendedStatus.EndpointType == EndpointType.ORIONMe ||
							state.ExtendedStatus.EndpointType == EndpointType.ORIONpro ||
							state.ExtendedStatus.EndpointType == EndpointType.ORIONCellular ||
							(int)state.ExtendedStatus.EndpointType == -1 || // O56
							(int)state.ExtendedStatus.EndpointType == -3)   // O56.5
						{
							// This Error entry is added even though the step is about to stop with
							// no update, so the technician is told to reprogram the reading.
							errors.Add(new Error(ErrorType.Error, Resources.Use_the_ORION_Endpoint_Utility_to_reprogram_the_endpoints_reading_with_the_odometer));
						}
					}
				});

				errors.Add(new Error(ErrorType.Suppressed, string.Format("{0} {1}.{2}", Resources.No_update_required_Endpoint_already_has_version, state.FirmwareFile.Get<byte>("MajorVersion"), state.FirmwareFile.Get<byte>("MinorVersion"))));
				// SuccessProcessing is called directly here because returning false ends the run
				// before the step list reaches it; the completion record is still published with
				// the package version as the ending version.
				this.SuccessProcessing(state, reporter, errors);
				updateValid = false;
			}

			// Returns false on both paths, whether no package exists or no update is needed.
			return updateValid && !Canceled;
		}

		/// <summary>
		/// Attempts to put the radio endpoint in bootload mode
		/// </summary>
		private bool StartBootload(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
		{
			// starting with bootloader
			reporter.ProgressText = Resources.Starting_Update;
			SuppressTimeoutTwice(reporter, errors, Resources.Retrying_update, Resources.Unable_to_start_update_Align_IR_head_with_endpoint_LED_and_retry, () =>
			{
				var package = state.FirmwareFile;
				// ByteCount, Password, RawVersion and CheckSum from the package are passed as they
				// stand; any response other than NoError throws so the retry wrapper treats it as
				// a failure.
				if (connectedComs.EnterBootloader(package.Get<ushort>("ByteCount"), package.Get<uint>("Password"), package.Get<ushort>("RawVersion"), package.Get<uint>("CheckSum")) != SetResponse.NoError)
				{
					throw new ApplicationException();
				}
			});

			return !errors.Any(error => error.Type == ErrorType.Error) && !Canceled;
		}

		/// <summary>
		/// Performs the actual firmware upgrade, preforms by sending each blocks from the package to the endpoint
		/// </summary>
		private bool PreformFirmwareUpgrade(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
		{
			// setup for upgrade
			var package = state.FirmwareFile;
			package.Data.Seek(0, System.IO.SeekOrigin.Begin);

			var blocks = new List<byte[]>();
			// Block size comes from the package; ByteCount is split into that many whole blocks.
			var blockLength = package.Get<uint>("DataBlocksize");
			// Rounded up so a partial final block is still sent; for example, 1000 bytes in
			// 64-byte blocks gives 15.625, so 16 blocks.
			reporter.MaxProgress = (int)Math.Ceiling(package.Get<ushort>("ByteCount") / (double)blockLength);
			for (int blockIndex = 0; blockIndex < reporter.MaxProgress; ++blockIndex)
			{
				// Each block has the full block length; when the stream ends early the rest of the
				// final block stays zero.
				var block = new byte[blockLength];
				package.Data.Read(block, 0, block.Length);
				blocks.Add(block);
			}

			// programming
			reporter.Style = ProgressStyle.Block;
			var programBlockIndex = 0;
			// Stops sending as soon as any Error entry exists, so a block that fails all its
			// retries ends the upload with no further blocks sent.
			while (programBlockIndex < blocks.Count && (!errors.Any(error => error.Type == ErrorType.Error) && !Canceled))
			{
				reporter.ProgressText = string.Format("{0} {1} of {2}", Resources.Loading_Firmware_Block, programBlockIndex, reporter.MaxProgress);
				// Each block gets up to 3 attempts before its failure message is logged.
				SuppressTimeout(reporter, errors, string.Format("{0} {1} of {2}", Resources.Retrying_block, programBlockIndex, reporter.MaxProgress), string.Format("{0} {1}  {2}", Resources.Failed_to_load_firmware_block, programBlockIndex, Resources.Unable_to_communicate_with_endpoint_Align_IR_head_with_endpoint_LED_and_retry), () =>
				{
					if (connectedComs.ProgramBlock(blocks[programBlockIndex]) == SetResponse.NoError)
					{
						// Progress shows the zero-based index, so the bar reaches MaxProgress - 1
						// after the last block.
						reporter.Progress = programBlockIndex;
					}
					else
					{
						throw new ApplicationException();
					}
				}, 3);
				++programBlockIndex;
			}

			return !errors.Any(error => error.Type == ErrorType.Error) && !Canceled;
		}

		/// <summary>
		/// Validates the firmware upgrade, pings the endpoint and verifies it has updated
		/// </summary>
		private bool ValidateFimwareUpgrade(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
		{
			var success = false;
			reporter.Style = ProgressStyle.Marquee;
			reporter.ProgressText = Resources.Validating_Update;
			// Waits before the first query so the endpoint can restart on the new firmware;
			// CommercialELS hardware waits a further 4 seconds, or 9 seconds when dual.
			Thread.Sleep(1000);

			if (state.FirmwareFile.Get<HardwareType>("HardwareType") == HardwareType.CommercialELS)
			{
				if (state.ExtendedStatus.IsDual)
				{
					Thread.Sleep(9000);
				}
				else
				{
					Thread.Sleep(4000);
				}
			}

			SuppressTimeoutTwice(reporter, errors, Resources.Retrying_Validation, Resources.Validation_timeout_failure_Align_IR_head_with_endpoint_LED_and_retry, () =>
			{
				// A year of 2000 after reboot means the clock was lost; the clock, radio mode and
				// the readings taken before the update are restored.
				if (connectedComs.GetCurrentTime().Year == 2000)
				{
					connectedComs.SetCurrentTime(DateTime.UtcNow);
					connectedComs.SetOperatingMode(OperatingMode.RadioModeOn);
					errors.Add(new Error(ErrorType.Status, Resources.Endpoint_radio_started_and_clock_synchronized));

					connectedComs.SetCurrentReading(Unit.Unit1, state.Unit1StartingReading);
					if (state.ExtendedStatus.IsDual)
					{
						connectedComs.SetCurrentReading(Unit.Unit2, state.Unit2StartingReading);
					}

					// O56, O56.5, I210+ also needs to be reprogrammed when out of sync
					if (state.ExtendedStatus.EndpointType == EndpointType.PlatformEncoder ||
						state.ExtendedStatus.EndpointType == EndpointType.Colligo ||
						state.ExtendedStatus.EndpointType == EndpointType.ORIONMe ||
						state.ExtendedStatus.EndpointType == EndpointType.ORIONpro ||
						state.ExtendedStatus.EndpointType == EndpointType.ORIONCellular ||
						(int)state.ExtendedStatus.EndpointType == -1 || // O56
						(int)state.ExtendedStatus.EndpointType == -3)   // O56.5
					{
						errors.Add(new Error(ErrorType.Error, Resources.Use_the_ORION_Endpoint_Utility_to_reprogram_the_endpoints_reading_with_the_odometer));
					}
				}
				// verify the radio mode is back to what it should be and reset it if necessary
				else if (connectedComs.GetOperatingMode() != state.RadioMode)
				{
					// Otherwise the radio mode read before the update is put back if the endpoint
					// now reports a different one.
					connectedComs.SetOperatingMode(state.RadioMode);
				}

				state.RadioStatus = Resources.ResourceManager.GetEnumString(state.RadioMode, Resources.Culture);

				// verify the firmware was updated sucessfully
				var versionCheck = connectedComs.GetFirmwareVersion();
				// Success requires both the major and minor version to match the package exactly.
				if (state.FirmwareFile.Get<byte>("MajorVersion") != versionCheck.Major ||
					state.FirmwareFile.Get<byte>("MinorVersion") != versionCheck.Minor)
				{
					errors.Add(new Error(ErrorType.Error, string.Format("{0} {1} {2} {3} {4}", Resources.Validation_failure_unable_to_update_endpoint_Endpoint_is_reporting_version, versionCheck.Major, ".", versionCheck.Minor, Resources.Align_IR_head_with_endpoint_LED_and_retry)));
				}
				else
				{
					success = true;
					errors.Add(new Error(ErrorType.Suppressed, string.Format(Resources.Found_Endpoint_S_N_updated_to, state.SerialNumber, versionCheck.Major, versionCheck.Minor)));

					// CommercialELS packages with minor version 14 or higher also log the
					// high-resolution warning.
					if (state.FirmwareFile.Get<HardwareType>("HardwareType") == HardwareType.CommercialELS && state.FirmwareFile.Get<byte>("MinorVersion") >= 14)
					{
						errors.Add(new Error(ErrorType.Suppressed, Resources.High_resolution_update_warning));
					}
				}
			});

			// Only an exact version match sets success, so a timeout that uses up both retries
			// also returns false.
			return success && !Canceled;
		}

		private bool SuccessProcessing(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
		{
			// fire off update completed message
			var message = new UpdateCompleted
			{
				CsvData = state.ImportData,
				EndingFirmawareVersion = string.Concat(state.FirmwareFile.Get<byte>("MajorVersion"), ".", state.FirmwareFile.Get<byte>("MinorVersion")),
				EndPointSerialNumber = state.SerialNumber,
				UpdateMethod = "IR",
				UserID = this.identity.Name,
				StartingFirmwareVersion = string.Concat(state.Version.Major, ".", state.Version.Minor)
			};

			this.mediator.Publish(message);

			return true;
		}
	}
}
