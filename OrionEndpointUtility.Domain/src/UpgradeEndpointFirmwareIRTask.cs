/*
 * Updates endpoint firmware over IR in three ordered steps: open communications, identify the
 * endpoint from its wakeup response, then hand the update to an updater built for that endpoint
 * type. The steps share state through fields. The connect step sets communications, discovery
 * reads it and sets selectedUpdater, and the execute step uses both and then disposes and clears
 * them, so the order cannot change. Enumerable.All stops at the first step returning false, and
 * results reach the caller only through the errors list. Setting Canceled forwards to the selected
 * updater while one exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    public class UpgradeEndpointFirmwareIRTask : IEndpointUpdater
    {
        private Func<ISuspendedCommunications> communicationsFactory;
        private IMediator mediator;
        private IIdentity identity;
        private BootloaderFileLoader bootloaderFileLoader;
        private Assembly entryAssembly;

        private ISuspendedCommunications communications;
        private IEndpointUpdater selectedUpdater;
        private bool canceled;
        private List<Func<FirmwareUpdateState, IProgressReporter, IList<Error>, bool>> steps;

        public UpgradeEndpointFirmwareIRTask(Func<ISuspendedCommunications> communicationsFactory, IMediator mediator, IIdentity identity, BootloaderFileLoader bootloaderFileLoader, Assembly entryAssembly)
        {
            this.communicationsFactory = communicationsFactory;
            this.mediator = mediator;
            this.identity = identity;
            this.bootloaderFileLoader = bootloaderFileLoader;
            this.entryAssembly = entryAssembly;

            steps = new List<Func<FirmwareUpdateState, IProgressReporter, IList<Error>, bool>>();
            steps.Add(ConnectCommunications);
            steps.Add(DiscoverEndpoint);
            steps.Add(ExecuteUpdate);
        }

        private bool ConnectCommunications(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            reporter.ProgressText = Resources.Connecting_IR_Communications;
            reporter.Style = ProgressStyle.Marquee;

            try
            {
                communications = communicationsFactory();
            }
            catch (UnauthorizedAccessException)
            {
                errors.Add(new Error(ErrorType.Error, Resources.Other_Applications_Using_IR_Port));
            }
            catch (IOException)
            {
                errors.Add(new Error(ErrorType.Error, Resources.Unable_to_Open_Communications));
            }
            catch (ApplicationException ex)
            {
                errors.Add(new Error(ErrorType.Error, ex.Message));
            }

            // Fails if any Error entry is in the list, including ones the caller added earlier, or
            // if Canceled was set. Exceptions other than the three caught types pass out of
            // Update.
            return !errors.Any(error => error.Type == ErrorType.Error) && !Canceled;
        }

        private bool DiscoverEndpoint(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            reporter.ProgressText = Resources.Discovering_Endpoint;
            int discoveryTries = 0;
            selectedUpdater = null;
            // Makes up to three discovery attempts, ending early once an updater is chosen or any
            // Error is recorded. If every wakeup fails, attempts 2 and 3 each add a retry warning,
            // and the check after the loop adds the error.
            while (selectedUpdater == null && discoveryTries < 3 && !errors.Any(item => item.Type == ErrorType.Error))
            {
                if (discoveryTries > 0)
                    errors.Add(new Error(ErrorType.Warning, Resources.Retrying_endpoint_discovery));
                communications.WakeupSender = new NullWakeupSender();
                var orionWakeupSender = new AutoSensingWakeupSender();
                // The || runs a second Wakeup only when the first returns false, so up to six
                // wakeups are sent across the three attempts.
                if (orionWakeupSender.Wakeup(communications) || orionWakeupSender.Wakeup(communications))
                {
                    if (orionWakeupSender.Response.MessageType == EndpointApplicationMessageType.OrionConfigurationDevice)
                    {
                        selectedUpdater = new OrionMeUpgradeEndpointFirmwareIRTask(new OrionMeIRCommunications(communications), mediator, identity, bootloaderFileLoader);
                    }
                    else if (orionWakeupSender.Response.MessageType == EndpointApplicationMessageType.OrionBootloaderDevice)
                    {
                        var stream = orionWakeupSender.Response.GetResponseStream();
                        // The first byte of the bootloader response picks the updater: 4 gives the
                        // cellular one, 5 the LTE one that also needs the entry assembly. Any
                        // other value, including -1 when the stream is empty, records an
                        // unknown-endpoint error that ends the loop.
                        int versionByte = stream.ReadByte();

                        if (versionByte == 4)
                        {
                            selectedUpdater = new OrionCellularUpgradeEndpointFirmwareIRTask(new OrionCellularIRCommunications(communications), mediator, identity, bootloaderFileLoader);
                        }
                        else if (versionByte == 5)
                        {
                            selectedUpdater = new OrionCellularLTEUpgradeEndpointFirmwareIRTask(new OrionCellularV5IRCommunications(communications), mediator, identity, bootloaderFileLoader, entryAssembly);
                        }
                        else
                        {
                            errors.Add(new Error(ErrorType.Error, Resources.Unknown_endpont_detected_ensure_you_have_the_latest_update));
                        }

                    }
                    else
                    {
                        errors.Add(new Error(ErrorType.Error, Resources.Unknown_endpont_detected_ensure_you_have_the_latest_update));
                    }
                }

                discoveryTries++;

            }
            // After an unknown-endpoint error, selectedUpdater is still null, so this error is
            // added as well.
            if (selectedUpdater == null)
            {
                errors.Add(new Error(ErrorType.Error, Resources.Unable_to_communicate_with_endpoint_Align_IR_head_with_end_point_LED_andretry));
            }

            bool discovered = !errors.Any(item => item.Type == ErrorType.Error) && !Canceled;
            // A failed discovery ends the run before ExecuteUpdate, so the port is released here
            // instead.
            if (!discovered && communications != null)
                communications.SafeDispose();

            return discovered;
        }

        private bool ExecuteUpdate(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            try
            {
                selectedUpdater.Update(state, reporter, errors);
            }
            finally
            {
                if (communications != null)
                    communications.SafeDispose();

                // Clearing the updater means later Canceled writes are not forwarded, and a repeat
                // Update starts discovery from scratch.
                selectedUpdater = null;
            }

            return !errors.Any(item => item.Type == ErrorType.Error);
        }

        public bool Canceled
        {
            get
            {
                return canceled;
            }

            set
            {
                canceled = value;

                if (selectedUpdater != null)
                    selectedUpdater.Canceled = value;
            }
        }

        public void Update(FirmwareUpdateState state, IProgressReporter reporter, IList<Error> errors)
        {
            Canceled = false;
            // Canceled is reset first so a previous run's cancel does not stop this one; the bool
            // from All is discarded.
            steps.All(item => item(state, reporter, errors));
        }
    }
}
