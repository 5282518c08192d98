/*
 * Runs an IR-connected firmware upgrade of a cellular LTE endpoint as a fixed chain of steps. The
 * steps share one FirmwareUpdateState and one error list, and each step returns false once that
 * list holds a fatal error or the task is canceled. The chain reads the endpoint's identity, picks
 * a firmware file by product code, and soft-resets the device while waiting for the modem to leave
 * its initializing state. It then bootloads the file and, if the endpoint comes back with serial
 * "0" or uninitialized, restores factory calibration from a manufacturing CSV keyed by the radio's
 * unique identifier. Finally it publishes an UpdateCompleted message.
 */
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Messages;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Resources;
using System.Diagnostics;
using System.IO;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    public class OrionCellularLTEUpgradeEndpointFirmwareIRTask : BaseIREndpiontUpdater
    {
        /// <summary>
        /// Device link used by every step; its calls run inside SuppressTimeoutTwice or
        /// SetProperty, or are made directly by Bootload and the network power poll.
        /// </summary>
        readonly IOrionCellularV5IRCommunications communications;
        private readonly IMediator mediator;
        private readonly IIdentity identity;
        private readonly BootloaderFileLoader bootloaderFileLoader;
        /// <summary>
        /// Used only by LookupConfiguration, to find the MfgConfig folder beside the running
        /// executable when the shared application-data copy is absent.
        /// </summary>
        private Assembly entryAssembly;

        public OrionCellularLTEUpgradeEndpointFirmwareIRTask(IOrionCellularV5IRCommunications communications, IMediator mediator, IIdentity identity, BootloaderFileLoader bootloaderFileLoader, Assembly entryAssembly)
        {
            this.communications = communications;
            this.mediator = mediator;
            this.identity = identity;
            this.bootloaderFileLoader = bootloaderFileLoader;
            this.entryAssembly = entryAssembly;

            // Steps are registered in order: the firmware choice needs ProductCode from the load
            // step, and the restore step needs the firmware already applied.
            Steps.Add(LoadEndpointData);
            Steps.Add(DetermineFirmwareUpdate);
            Steps.Add(ResetDevice);
            Steps.Add(PreformFirmwareUpgrade);
            Steps.Add(RestoreConfig);
            Steps.Add(SuccessProcessing);
        } 

        private bool LoadEndpointData(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            reporter.ProgressText = Resources.Loading_Endpoint_Data;

            SuppressTimeoutTwice(
                reporter, 
                errors,
                Resources.Retrying_loading_endpoint_data,
                Resources.Unable_to_communicate_with_endpoint_Align_IR_head_with_end_point_LED_andretry,
                () => 
                {
                    // These reads fill the state that later steps use: ProductCode chooses the
                    // firmware and FirmwareVersionText decides whether an update is needed.
                    state.SerialNumber = communications.GetSerialNumber(Unit.Unit1);
                    state.ExtendedStatus = communications.GetExtendedStatus(Unit.Unit1);
                    state.FirmwareVersionText = communications.GetFirmwareVersion();
                    state.ProductCode = communications.GetProductCode();
                    state.RadioMode = communications.GetOperatingMode();
                    state.RadioStatus = Resources.ResourceManager.GetEnumString(state.RadioMode, Resources.Culture);
                    state.Unit1StartingReading = communications.GetCurrentReading(Unit.Unit1);
                    // The serial number is converted to an unsigned integer so ToShortName can
                    // format the extended status; the resulting line is recorded as Info, not as a
                    // failure.
                    errors.Add(new Error(ErrorType.Info, String.Format(Resources.Found_Endpoint_S_N_updated_to, state.SerialNumber, state.ExtendedStatus.ToShortName(state.SerialNumber.ToUInt32().Value), state.FirmwareVersionText)));
                });

            // The error list is shared across all steps, so a fatal entry from any earlier point
            // also stops the chain here.
            return errors.Any(error => error.Type == ErrorType.Fatal) == false && !Canceled;
        }

        private bool DetermineFirmwareUpdate(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            reporter.ProgressText = Resources.Determining_Firmware_Update_to_Apply;
            
            var result = true;
            // A null result means the package has nothing for this product code, which ends the
            // chain with a fatal error.
            state.FirmwareFile = bootloaderFileLoader.DetermineUpdate(state.ProductCode);

            if(state.FirmwareFile == null)
            {
                errors.Add(new Error(ErrorType.Fatal, Resources.Firmware_package_does_not_contain_an_update_for_endpoint_Unable_to_update));
                result = false;
            }
            else
            {
                var packageRevision = state.FirmwareFile.Revision;
                // Only the last dot-separated segment of the endpoint's version is compared with
                // the package revision. For example, "v1.2.7" becomes "1.2.7", whose segments give
                // 7, so a package revision of 7 or less means no update. An unparsable last
                // segment counts as 0.
                var versionSegments = state.FirmwareVersionText.Replace("v", string.Empty).Replace("V", string.Empty).Split('.');
                if (packageRevision <= versionSegments.Select(verSeg => (verSeg.ToInt32())).LastOrDefault().GetValueOrDefault())
                {
                    errors.Add(new Error(ErrorType.Info, $"{Resources.No_update_required_Endpoint_already_has_version} {state.FirmwareFile.Get<string>("FirmwareVersion")}"));
                    // An up-to-date endpoint returns false with only an Info message, so the chain
                    // stops without a fatal error.
                    result = false;
                }
            }

            return (result && !Canceled);
        }

        private bool ResetDevice(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            reporter.ProgressText = Resources.Resetting_device;
            
            SuppressTimeoutTwice(
                reporter,
                errors,
                Resources.Retrying_device_reset,
                Resources.Unable_to_communicate_with_endpoint_Align_IR_head_with_end_point_LED_andretry,
                () => 
                {
                    // Any response other than Normal is treated as a refusal, and the power
                    // polling below is then skipped.
                    if (communications.SoftReset() != SetResponse.Normal)
                    {
                        errors.Add(new Error(ErrorType.Fatal, Resources.Device_refused_reset_request));
                    }

                });

            const long WAIT_TIME = 120000; // 2 minutes
            if (!errors.Any(error => error.Type == ErrorType.Fatal) && !Canceled)
            {
                reporter.ProgressText = Resources.Communicating_with_server;
                // A fixed 15-second pause comes before the first status query, giving the reset
                // device time before polling begins.
                System.Threading.Thread.Sleep(15000);

                Stopwatch watch = Stopwatch.StartNew();
                bool initializing = true;
                // Polls once a second for up to 120000 ms until the modem reports a status other
                // than Initializng.
                while (initializing && watch.ElapsedMilliseconds < WAIT_TIME)
                {
                    try
                    {
                        var powerStatus = communications.GetNetworkPowerStatus();
                        initializing = powerStatus == ModemPowerStatus.Initializng;
                    }
                    catch (TimeoutException)
                    {
                        // A timed-out query is logged as a Warning and polling goes on, so one
                        // slow session can add several warnings.
                        errors.Add(new Error(ErrorType.Warning, Resources.Unable_to_get_network_power_status));
                    }
                    
                    System.Threading.Thread.Sleep(1000);
                }
                watch.Stop();

                // Running out the full two minutes is judged by elapsed time and recorded as
                // fatal, which stops the chain before bootloading.
                if(watch.ElapsedMilliseconds >= WAIT_TIME)
                {
                    errors.Add(new Error(ErrorType.Fatal, Resources.Unable_to_verify_completion_of_network_session));
                }
            }

            return (!errors.Any(error => error.Type == ErrorType.Fatal) && !Canceled);
        }

        private bool PreformFirmwareUpgrade(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            // Bootload reports its own failures into the shared error list, so the fatal check
            // below covers the transfer itself.
            communications.Bootload(state.FirmwareFile, reporter, errors);

            if(errors.Any(item => item.Type == ErrorType.Fatal) == false && !Canceled)
            {
                SuppressTimeoutTwice(
                    reporter,
                    errors,
                    Resources.Retrying_loading_endpoint_data,
                    Resources.Unable_to_communicate_with_endpoint_Align_IR_head_with_end_point_LED_andretry,
                    () =>
                    {
                        state.RadioMode = communications.GetOperatingMode();
                        state.RadioStatus = Resources.ResourceManager.GetEnumString(state.RadioMode, Resources.Culture);
                        errors.Add(new Error(ErrorType.Info, String.Format(Resources.Endpoint_radio_is_0, state.RadioStatus)));

                        // The endpoint clock is set to the tool's current UTC time; a refusal is
                        // only a Warning and does not stop the upgrade.
                        if (communications.SetCurrentTime(DateTime.UtcNow) != SetResponse.Normal)
                        {
                            errors.Add(new Error(ErrorType.Warning, Resources.Unable_to_update_time_on_endpoint));
                        }
                    });
            }

            return (!errors.Any(item => item.Type == ErrorType.Fatal) && !Canceled);
        }

        private bool RestoreConfig(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            // Progress becomes indeterminate because the restore work below has no measurable
            // percentage.
            reporter.Style = ProgressStyle.Indeterminate;

            SuppressTimeoutTwice(
               reporter,
               errors,
               Resources.Retrying_loading_endpoint_data,
               Resources.Unable_to_communicate_with_endpoint_Align_IR_head_with_end_point_LED_andretry,
               () =>
               {
                   // Identity is re-read after the bootload, this time including the LTE unique
                   // identifier, which is the key for the manufacturing lookup.
                   state.SerialNumber = communications.GetSerialNumber(Unit.Unit1);
                   state.ExtendedStatus = communications.GetExtendedStatus(Unit.Unit1);
                   state.FirmwareVersionText = communications.GetFirmwareVersion();
                   state.ProductCode = communications.GetProductCode();
                   state.LTEUniqueIdentifier = communications.GetUniqueIdentifier(); 
                   state.RadioMode = communications.GetOperatingMode();
                   state.RadioStatus = Resources.ResourceManager.GetEnumString(state.RadioMode, Resources.Culture);
                   state.Unit1StartingReading = communications.GetCurrentReading(Unit.Unit1);
                   
               });

            if (!errors.Any(error => error.Type == ErrorType.Fatal) && !Canceled)
            {
                 // open mfg CSV file and look it up the unique identifier of teh lte radio
                 if (state.SerialNumber == "0" || state.RadioMode == OperatingMode.Uninitialized)
                 {
                     reporter.ProgressText = "Restoring Config";
                     // Returns null together with a fatal error when the file or the row is
                     // missing, and the check below keeps that null from being used.
                     LTEEndpointConfigurationRecord config = LookupConfiguration(state.LTEUniqueIdentifier, errors);

                     if (!errors.Any(error => error.Type == ErrorType.Fatal))
                     {
                         SuppressTimeoutTwice(
                             reporter,
                             errors,
                             "Retrying resotring config",
                             Resources.Unable_to_communicate_with_endpoint_Align_IR_head_with_end_point_LED_andretry,
                             () =>
                             {
                                 // Each SetProperty call records its own fatal error and does not
                                 // throw, so all six settings are attempted even when an earlier
                                 // one fails.
                                 SetProperty(
                                     () =>
                                     {
                                         var setReturn = communications.SetSerialNumber(config.SerialNumber.ToUInt32().Value);
                                         if (setReturn == SetResponse.Normal)
                                         {
                                             // update serial number on this tool
                                             state.SerialNumber = config.SerialNumber;
                                         }

                                         return setReturn; 
                                     },
                                     errors,
                                     "serial number");
                                 SetProperty(() => communications.SetPrimaryBatteryCalibration(config.PrimaryBatteryOffset), errors, "primary battery calibration");
                                 SetProperty(() => communications.SetSecondaryBatteryCalibration(config.SecondaryBatteryOffset), errors, "secondary battery calibration");
                                 SetProperty(() => communications.SetTemperatureCalibration(config.TemperatureOffset), errors, "temperature calibration");
                                 SetProperty(() => communications.SetRadioFrequencyCalibration(config.FrequencyOffset), errors, "radio frequency calibration");
                                 SetProperty(() => communications.SetHardwareVersion(config.HardwareVersoin), errors, "hardware version");
                                 // Operating mode is set last, switching the endpoint to Enabled
                                 // only after the serial number and calibrations have been
                                 // written.
                                 SetProperty(() => communications.SetOperatingMode(OperatingMode.Enabled), errors, "operating mode");

                             });
                     }
                 }
            }

            return (!errors.Any(error => error.Type == ErrorType.Fatal) && !Canceled);
        }

        /// <summary>
        /// Turns any non-Normal response into a fatal "Error: Unable to set &lt;property&gt;"
        /// entry, with the property label naming what failed.
        /// </summary>
        private void SetProperty(Func<SetResponse> action, IList<Error> errors, string property)
        {
            var response = action.Invoke();
            if (response != SetResponse.Normal)
            {
                errors.Add(new Error(ErrorType.Fatal, $"Error: Unable to set {property}"));
            }
        }

        private bool SuccessProcessing(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            // Always returns true. It reports the package's FirmwareVersion value as the new
            // version and publishes the result for other parts of the application to handle.
            errors.Add(new Error(ErrorType.Info, String.Format(Resources.Endpoint_SN_0_updated_to_1, state.SerialNumber, state.FirmwareFile.Get<string>("FirmwareVersion"))));
            var message = new UpdateCompleted
            {
                CsvData = state.ImportData,
                EndPointSerialNumber = state.SerialNumber,
                EndingFirmawareVersion = state.FirmwareFile.Get<string>("FirmwareVersion"),
                StartingFirmwareVersion = state.FirmwareVersionText,
                UpdateMethod = "IR",
                UserID = identity.Name
            };

            mediator.Publish(message);

            return true;
        }

        /// <summary>
        /// The identifier must hold at least one byte, because its first byte chooses the file. For
        /// bytes 3A 01 ..., the file is "3A.csv" and the key is "3A-01-...".
        /// </summary>
        private LTEEndpointConfigurationRecord LookupConfiguration(byte[] uniqueIdentifier, IList<Error> errors)
        {
            string fileName = uniqueIdentifier[0].ToString("X2") + ".csv";
            string uniqueID = BitConverter.ToString(uniqueIdentifier);

            // The first place searched is MfgConfig under the common application-data folder for
            // the company.
            FileInfo mfgConfigFile = FileInfoExtensions.EnsureFileLocation(
              Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
              AssemblyExtensions.GetCompany(),
              "MfgConfig",
              fileName);
            if (mfgConfigFile.Exists == false)
            {
                // non-standard install, base it off the location of the process
                string fileLocation = entryAssembly.GetName().CodeBase;
                // CodeBase is a URI, so it goes through Uri.LocalPath to get a plain file path
                // whose directory can be searched.
                FileInfo executable = new FileInfo(new Uri(fileLocation).LocalPath);
                string path = executable.DirectoryName;
                mfgConfigFile = FileInfoExtensions.EnsureFileLocation(path, "MfgConfig", fileName);
            }

            if (mfgConfigFile.Exists == false)
            {
                errors.Add(new Error(ErrorType.Fatal, "Unable to find manfacturing configuration file."));
                return null;
            }

            // Rows are keyed by the same BitConverter.ToString format as uniqueID. The match
            // therefore depends on byte values, not on how the hex is written in the CSV.
            Dictionary<string, LTEEndpointConfigurationRecord> mfgConfigurations = new Dictionary<string, LTEEndpointConfigurationRecord>();
            using (StreamReader fileReader = new StreamReader(mfgConfigFile.FullName))
            {
                bool firstLine = true;
                while (!fileReader.EndOfStream)
                {
                    string line = fileReader.ReadLine();
                    if (firstLine == true)
                    {
                        // skip header row
                        firstLine = false;
                        continue;
                    }

                    LTEEndpointConfigurationRecord row = new LTEEndpointConfigurationRecord(line);
                    // A repeated identifier overwrites the earlier row, so the last matching line
                    // in the file wins.
                    mfgConfigurations[BitConverter.ToString(row.UniqueIdentifier)] = row;
                }
            }

            LTEEndpointConfigurationRecord config = null;
            if (mfgConfigurations.ContainsKey(uniqueID))
                config = mfgConfigurations[uniqueID];
            else
                errors.Add(new Error(ErrorType.Fatal, "Unable to location manfacturing configuration. Could not restore configuration"));

            return config;
        }

        /// <summary>
        /// Parses one manufacturing CSV line by column position. Column 0 is not read, and a line
        /// with fewer than seven columns fails on indexing.
        /// </summary>
        private class LTEEndpointConfigurationRecord
        {
            public LTEEndpointConfigurationRecord(string line)
            {
                string[] tokens = line.Split(',');

                this.SerialNumber = tokens[1].NullableTrim();
                this.UniqueIdentifier = tokens[2].FromHexString();
                // Battery offsets are scaled by 1000 and temperature by 10, then cast to short,
                // which drops any fraction. For example, "0.125" gives 125, and "1.57" for
                // temperature gives 15.
                this.PrimaryBatteryOffset = (short)(tokens[3].ToDouble() * 1000);
                this.SecondaryBatteryOffset = (short)(tokens[4].ToDouble() * 1000);
                this.TemperatureOffset = (short)(tokens[5].ToDouble() * 10);
                this.HardwareVersoin = tokens[6].NullableTrim();
                // The frequency offset is fixed at 6 for every row and is not read from the line.
                this.FrequencyOffset = 6;
            }

            public byte[] UniqueIdentifier { get; set; }

            public string SerialNumber { get; set; }

            public Int16 PrimaryBatteryOffset { get; set; }

            public Int16 SecondaryBatteryOffset { get; set; }

            public Int16 TemperatureOffset { get; set; }

            public string HardwareVersoin { get; set; }

            public SByte FrequencyOffset { get; set; }
        }
    }
}
