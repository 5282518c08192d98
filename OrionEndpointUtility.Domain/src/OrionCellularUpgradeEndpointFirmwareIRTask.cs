using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Messages;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
	/// <summary>
	/// Orion Cellular Upgrader that preforms endpoint upgrade using IR
	/// </summary>
	public class OrionCellularUpgradeEndpointFirmwareIRTask : BaseIREndpiontUpdater
	{
		private IOrionCellularIRCommunications communications;
		private IMediator mediator;
		private System.Security.Principal.IIdentity identity;
		private BootloaderFileLoader bootloaderFileLoader;

		/// <summary>
		/// Initializes a new instance of the OrionCellularUpgradeEndpointFirmwareIRTask class.
		/// </summary>
		public OrionCellularUpgradeEndpointFirmwareIRTask(
			IOrionCellularIRCommunications communications, 
			IMediator mediator, 
			System.Security.Principal.IIdentity identity, 
			BootloaderFileLoader bootloaderFileLoader)
		{
			this.communications = communications;
			this.mediator = mediator;
			this.identity = identity;
			this.bootloaderFileLoader = bootloaderFileLoader;

			// There is no separate bootload or validation step here; the endpoint's own bootloader
			// handles the whole transfer inside PreformFirmwareUpgrade.
			this.Steps.Add(this.LoadEndpointData);
			this.Steps.Add(this.DetermineFirmwareUpdate);
			this.Steps.Add(this.PreformFirmwareUpgrade);
			this.Steps.Add(this.SuccessProcessing);
		}

		/// <summary>
		/// Loads the endpoint data step using the state, reporter, and errors list. 
		/// Determines if the endpoint is valid and ready to update based on type and firmware version
		/// </summary>
		private bool LoadEndpointData(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
		{
			// setup ui element
			reporter.ProgressText = Resources.Loading_Endpoint_Data;
			this.SuppressTimeoutTwice(
				reporter, 
				errors, 
				Resources.Retrying_loading_endpoint_data, 
				Resources.Unable_to_communicate_with_endpoint_Align_IR_head_with_end_point_LED_andretry, () =>
			{
				state.SerialNumber = this.communications.GetSerialNumber();
				state.ExtendedStatus = this.communications.GetExtendedStatus();
				state.FirmwareVersionText = this.communications.GetFirmwareVersion();
				state.ProductCode = this.communications.GetProductCode();
				state.RadioMode = this.communications.GetOperatingMode();
				state.RadioStatus = Resources.ResourceManager.GetEnumString(state.RadioMode, Resources.Culture);
				state.Unit1StartingReading = this.communications.GetCurrentReading();
				if (state.ExtendedStatus.IsDual)
				{
					state.Unit2StartingReading = this.communications.GetCurrentReading(Unit.Unit2);
				}

				// The endpoint type here is passed as the second format argument and the full
				// version text as the third.
				errors.Add(new Error(
		ErrorType.Suppressed,
		string.Format(
			Resources.Found_Endpoint_S_N_updated_to,
			state.SerialNumber,
			Resources.ResourceManager.GetEnumString(state.ExtendedStatus.EndpointType, Resources.Culture),
			state.FirmwareVersionText)
	));

			});

			return !errors.Any(error => error.Type == ErrorType.Error) && !this.Canceled;
		}

		/// <summary>
		/// Determines if a firmware update is possible, adds error to list if not
		/// </summary>
		private bool DetermineFirmwareUpdate(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
		{
			// check to see if we have and firmware packages that are compatable with the endpoint
			reporter.ProgressText = Resources.Determining_Firmware_Update_to_Apply;

			var updateValid = true;

			// For cellular endpoints the package is chosen by product code alone, not by status
			// and version.
			state.FirmwareFile = this.bootloaderFileLoader.DetermineUpdate(state.ProductCode);
			if (state.FirmwareFile == null)
			{
				errors.Add(new Error(ErrorType.Error, Resources.Firmware_package_does_not_contain_an_update_for_endpoint_Unable_to_update));
				updateValid = false;
			}
			else
			{
				int packageVer = state.FirmwareFile.Revision;
				// The letters v and V are stripped and only the last dot-separated segment is
				// compared with the package Revision; for example, "V1.2.35" gives 35.
				var versionText = state.FirmwareVersionText.Replace("v", string.Empty).Replace("V", string.Empty).Split('.');
				// A segment that does not convert to a number gives null, which becomes 0, so any
				// package revision above 0 counts as newer.
				int endpointVersion = versionText.Select(verSeg => verSeg.ToInt32()).LastOrDefault() ?? 0;
				// Equal or lower revisions are skipped, and unlike the ME task no completion
				// record is published.
				if (packageVer <= endpointVersion)
				{
					errors.Add(new Error(ErrorType.Suppressed, string.Format("{0} {1}", Resources.No_update_required_Endpoint_already_has_version, state.FirmwareFile.Get<string>("FirmwareVersion"))));
					updateValid = false;
				}			
			}

			return updateValid && !this.Canceled;
		}

		/// <summary>
		/// Performs the actual firmware upgrade, preforms by sending each blocks from the package to the endpoint
		/// </summary>
		private bool PreformFirmwareUpgrade(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
		{
			// for cellular, use native bootloader
			this.communications.Bootload(state.FirmwareFile, reporter, errors);

			return !errors.Any(error => error.Type == ErrorType.Error) && !this.Canceled;
		}

		private bool SuccessProcessing(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
		{
			// Unlike the ME task this step has no validation before it, so the reported version is
			// the package's FirmwareVersion, not a value read back from the endpoint.
			errors.Add(new Error(ErrorType.Suppressed, string.Format(Resources.Found_Endpoint_SN_0_updated_to_1, state.SerialNumber, state.FirmwareFile.Get<string>("FirmwareVersion"))));

			// fire off update completed message
			var message = new UpdateCompleted
			{
				CsvData = state.ImportData,
				EndPointSerialNumber = state.SerialNumber,
				EndingFirmawareVersion = state.FirmwareFile.Get<string>("FirmwareVersion"),
				StartingFirmwareVersion = state.FirmwareVersionText,
				UpdateMethod = "IR",
				UserID = this.identity.Name
			};

			this.mediator.Publish(message);

			return true;
		}
	}
}
