/*
 * Builds the utility's main menu on top of MenuSelectionPagePresenter by registering named entries
 * with descriptions, some with actions. The IR Programming entry has a resume action that reopens
 * the last IR programming page. In engineering mode the firmware package is read once in the
 * constructor to label a firmware updater entry, and a leak counter reset entry is added. Both of
 * those actions get a new progress reporter from the factory and do their blocking work on a
 * thread-pool thread. They report results into that reporter and finish by hiding the progress
 * display and adding a Close menu entry.
 */
using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    public class EndpointUtilityMainPagePresenter : MenuSelectionPagePresenter
    {
        private Func<IProgressReporterForm> progressReporterFactory;
        /// <summary>
        /// Given a string key and returning an updater; the firmware action asks it for "IR".
        /// </summary>
        private Func<string, IEndpointUpdater> endpointUpdater;
        private IDeviceManager irDeviceManager;
        private ITextDialogDisplayer textDialogDisplayer;

        public EndpointUtilityMainPagePresenter(
            IMenuSelectionPage view,
            IMediator mediator,
            ISelectionDialogDisplayer selectionDialogDisplayer,
            ITextDialogDisplayer textDialogDisplayer,
            Settings settings,
            EndpointUtilitySettings oeuSettings,
            Func<IProgressReporterForm> progressReporterFactory,
            Func<string, IEndpointUpdater> endpointUpdater,
            BootloaderFileLoader firmwarePackageLoader,
            IDeviceManager irDeviceManager)
            : base(view, mediator, selectionDialogDisplayer, textDialogDisplayer, settings)
        {
            this.progressReporterFactory = progressReporterFactory;
            this.endpointUpdater = endpointUpdater;
            this.irDeviceManager = irDeviceManager;
            this.textDialogDisplayer = textDialogDisplayer;

            // applyText below shows Exit instead of Back in the same standalone case, so the two
            // stay consistent.
            if (oeuSettings.StartedStandalone)
            {
                base.ExitOnRight();
            }

            string name = "ORION IR Programming";
            string description = Resources.Program_endpoint_parameters_through_IR;
            // When no last IR programming page is stored (null), it falls back to the IR
            // programming page name itself.
            Action resume = () => { mediator.Publish(new ChangePage(oeuSettings.LastIRProgrammingPage ?? "ORION IR Programming")); };
            base.AddMenu(name, description, resume);
            base.AddMenu("ORION Quick Read-All", Resources.Listen_for_nearby_endpoints_over_the_radio)
                .AddMenu("ORION Quick Read-Single", Resources.Listen_to_specific_endpoints_over_the_radio)
                .AddMenu("ORION Profile Extraction", Resources.Extract_profile_history_from_an_endpoint)
                .AddMenu("ORION Network Communication Test", Resources.Verify_communication_with_the_network)
                .AddMenu("Settings", Resources.Configure_application_settings);

            if (oeuSettings.EngineeringMode)
            {
                var files = firmwarePackageLoader.LoadPackage();
                // Keeps Applications files, groups them by MajorVersion and gives each group as
                // "major.highestMinor", joined with ", ". For example, files 2.17, 2.18 and 3.5
                // give "2.18, 3.5".
                var allVersions = files.Where(item => item.Type == BootloaderFileType.Applications)
                    .GroupBy(item => item.Get<Byte>("MajorVersion"))
                    .Select(item => string.Concat(item.Key, ".", item.Max(child => child.Get<Byte>("MinorVersion")))).ToList()
                        .DelimitStrings(", ");

                // Highest Revision among Firmware files whose ProductCode is 0x0600, shown in the
                // updater entry's description.
                var irRevision = files.Where(item => item.Type == BootloaderFileType.Firmware).Where(item => item.Get<uint>("ProductCode") == 0x0600).Max(item => item.Revision);
                // irRevision and allVersions are passed to the resource format string in that
                // order.
                this.AddMenu(Resources.ORION_IR_Firmware_Updater, String.Format(Resources.ORION_Cellular_ORION_Fixed, irRevision, allVersions), UpdateORIONFirmware);
                this.AddMenu("Leak Counter Reset for x.18", "Resets leaks counter", LeakCorrection);
            }

            Action<IMenuHost> applyText = (host) =>
            {
                host.RightText = oeuSettings.StartedStandalone ? Resources.Exit : Resources.Back;
                host.Title = String.Format(Resources.ORION_Endpoint_Utility, AssemblyExtensions.GetProductVersion());
            };

            base.ConfigureMenuHost(applyText);
        }

        /// <summary>
        /// Each call builds a fresh reporter, so choosing Update after a run closes the old
        /// reporter and calls this method again to start a full new run.
        /// </summary>
        private void UpdateORIONFirmware()
        {
            var progressReporter = progressReporterFactory();
            progressReporter.Title = Resources.ORION_IR_Firmware_Updater;

            // The local Updater runs on a pool thread, so Display and the blocking update do not
            // run on the caller's thread.
            ThreadPool.QueueUserWorkItem(Updater);

            void Updater(object state)
            {
                progressReporter.Display();
                // The same reporter is passed as both the progress sink and the error list, so
                // errors the updater adds appear in the reporter. Update returns before the
                // progress display is hidden and the menu entries are added.
                endpointUpdater("IR").Update(new FirmwareUpdateState(), progressReporter, progressReporter);
                progressReporter.ProgressDisplayVisible = false;

                progressReporter.AddMenu("Update", () =>
                {
                    progressReporter.Close();
                    UpdateORIONFirmware();
                });

                progressReporter.AddMenu("Close", () => progressReporter.Close());
            }
        }

        /// <summary>
        /// Resets the leak counter over IR, but only on firmware 2.18 or 3.18, and reports the
        /// outcome in a progress reporter.
        /// </summary>
        private void LeakCorrection()
        {
            var progressReporter = progressReporterFactory();
            progressReporter.Title = "Leak Counter Reset for x.18";
            // The style is indeterminate because this operation reports no step counts.
            progressReporter.Style = ProgressStyle.Indeterminate;

            ThreadPool.QueueUserWorkItem(Updater);

            void Updater(object state)
            {
                progressReporter.Display();
                // Execute is given the command to run on the IR connection and a callback for when
                // communication fails. Both paths end by hiding progress and adding a Close entry.
                irDeviceManager.Execute(textDialogDisplayer, view,
                new IRCommand(raw =>
                {
                    var endpoint = new OrionMeIRCommunications(raw);
                    var version = endpoint.GetFirmwareVersion();
                    // Both the major check and the minor check must pass; either mismatch adds the
                    // same critical message and sends nothing to the endpoint.
                    if (version.Major == 2 || version.Major == 3)
                    {
                        if (version.Minor == 18)
                        {
                            var request = new OrionMeIRRequest(raw);
                            // The request is message type 116, with a payload of the ushort 0x19A2
                            // written little-endian followed by two 0x00 padding bytes, four bytes
                            // in all.
                            request.MessageType = 116;
                            var stream = request.GetRequestStream();
                            stream.WriteLittleEndian((ushort)0x19A2);
                            stream.AddPadding(0x00, 2);

                            // Only the first byte of the response is read, and it is cast to
                            // SetResponse. Any value other than Success is reported as a failure.
                            SetResponse response = (SetResponse)request.GetResponse().GetResponseStream().ReadByte();

                            if (response == SetResponse.Success)
                                progressReporter.Add(new Error(ErrorType.Informational, "Counter reset"));
                            else
                                progressReporter.Add(new Error(ErrorType.Critical, "Unable to set endpoint memory"));
                        }
                        else
                            progressReporter.Add(new Error(ErrorType.Critical, "Leak counter reset can only be applied to versions 2.18 or 3.18"));
                    }
                    else
                        progressReporter.Add(new Error(ErrorType.Critical, "Leak counter reset can only be applied to versions 2.18 or 3.18"));

                    // Runs after every branch above, so the user always gets a Close entry once
                    // the version check or write has finished.
                    progressReporter.ProgressDisplayVisible = false;

                    progressReporter.AddMenu("Close", () => progressReporter.Close());
                }),
                () =>
                {
                    // This is the path for when the endpoint cannot be reached. It leaves the
                    // reporter in the same end state as the command path, with a critical message
                    // added.
                    progressReporter.ProgressDisplayVisible = false;
                    progressReporter.Add(new Error(ErrorType.Critical, "Unable to communication with endpoint"));
                    progressReporter.AddMenu("Close", () => progressReporter.Close());
                });
            }
        }    
    }
}
