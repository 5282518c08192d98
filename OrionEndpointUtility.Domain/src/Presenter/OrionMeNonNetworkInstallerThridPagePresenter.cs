/*
 * Drives the last page of a non-network install: it reuses the quick-read page to talk to the
 * endpoint whose serial number is held in the shared installer model, enables Finish once a
 * reading arrives, and on Finish appends one CSV row to an install log before navigating back. The
 * constructor subscribes to the left soft key through the mediator, and DisposeManaged removes
 * that subscription. Finish runs its file write inside a try, reports any failure in a dialog, and
 * then restores the buttons and changes page whether or not the write succeeded.
 */
using CalvaVo.FieldSoftware.Orion.Presenter;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Principal;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    public class OrionMeNonNetworkInstallerThridPagePresenter : OrionQuickReadSinglePagePresenter
    {
        private IMediator mediator;
        private OrionMeInstallerViewModel installerModel;
        private IIdentity identidy;
        private ITextDialogDisplayer textDialogDisplayer;
        private ICursorChanger cursorChanger;

        /// <summary>
        /// EndpointData in the installer model must already be set, since its serial number is read
        /// here to pick the endpoint to talk to. Readings are cleared so only readings from this
        /// page are shown.
        /// </summary>
        public OrionMeNonNetworkInstallerThridPagePresenter(IOrionQuickReadSinglePage view, OrionQuickReadSinglePageViewModel model,
                        Func<string, IDeviceManager> deviceManagerFactory, Model.EndpointUtilitySettings settings, ITextDialogDisplayer textDialogDisplayer,
                        Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionFactory, IEnumerable<FieldSoftware.Model.GasDriveCircle> gasDriveCircles,
						Func<OrionMERFAdvancedDialogPresenter> advancedDialogFactory,
                        OrionMeInstallerViewModel installerModel, IMediator mediator, IIdentity identidy, ICursorChanger cursorChanger)
            : base(view, model, deviceManagerFactory, settings, textDialogDisplayer, gasDriveCircleSelectionFactory, gasDriveCircles, advancedDialogFactory)
        {
            this.mediator = mediator;
            this.installerModel = installerModel;
            this.identidy = identidy;
            this.textDialogDisplayer = textDialogDisplayer;
            this.cursorChanger = cursorChanger;
            model.SerialNumber = installerModel.EndpointData.SerialNumber.ToUInt32().Value;
            model.ShouldStartCommunications = true;
            model.ClearReadings();
            mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
        }

        /// <summary>
        /// Handles Finish. Canceling the event keeps the default soft-key action from running. All
        /// buttons are disabled while the row is written and enabled again before navigating.
        /// </summary>
        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed e)
        {
            e.Cancel = true;
            host.LeftEnabled = false;
            host.RightEnabled = false;
            model.ButtonsEnable = false;
            try
            {
                string header = "Endpoint Serial Number,Inserller PIN,Installation Time,Reading,Raw Status," +
                                    "GPS Location,Is Broadcast,Gateway Serial Number,Gateway RSSI, Gateway Channel,Ping Unused 1,Ping Unused 2,Endpoint RSSI";
                // The log lives under the user's Documents in an ORION folder. The file's
                // existence is checked before the writer opens it, because opening in append mode
                // creates the file, and the header is written only on that first creation.
                var fileInfo = FileInfoExtensions.EnsureFileLocation(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "RecInstallLog.csv");
                bool addHeader = !fileInfo.Exists;
                using (var file = new StreamWriter(fileInfo.FullName, true))
                {
                    if (addHeader)
                    {
                        file.WriteLine(header);
                    }
                    // Column order must match the header. The installer PIN column holds the
                    // current identity's name, and the time is UTC, written in the current
                    // culture's format.
                    file.Write(installerModel.EndpointData.SerialNumber);
                    file.Write(",");

                    //user
                    file.Write(identidy.Name);
                    file.Write(",");

                    file.Write(DateTime.UtcNow);
                    file.Write(",");

                    //reading
                    file.Write(installerModel.EndpointData.Reading.Value);
                    file.Write(",");
                    // BitConverter.ToString writes the status bytes as dash-separated hex pairs,
                    // for example "01-A0", so they contain no commas that would split the CSV
                    // column.
                    file.Write(BitConverter.ToString(installerModel.EndpointData.Status.ToArray()));
                    file.Write(",");

                    // Coordinates use the invariant culture with six decimals and a slash, for
                    // example "45.500000/-93.250000", so a comma decimal separator cannot break
                    // the CSV. Invalid or missing coordinates log "Not Set".
                    file.Write(installerModel.IsGpsLocationValid ? string.Format(CultureInfo.InvariantCulture, "{0:F6}/{1:F6}", installerModel.Latitude.Value, installerModel.Longitude.Value)
                                                                 : "Not Set");
                    file.Write(",");

                    //not broadcast
                    file.Write(",");

                    //no gateway SN
                    file.Write(",");
                    //gateway RSSI
                    file.Write(",");
                    //gateway channel
                    file.Write(",");
                    //no ping
                    file.Write(",");
                    //no ping
                    file.Write(",");
                    //nothing was heard so there is no RSSI
                    file.Write(",");

                    file.WriteLine();
                }
            }
            catch(Exception ex)
            {
                cursorChanger.Change("Default");
                // The dialog text includes the exception message and stack trace, separated by
                // newlines passed into the resource format string.
                textDialogDisplayer.ShowOn(view,
                           string.Format(Properties.Resources.An_unexpected_error_was_encountered_saving_your_installation_data,
                                         Environment.NewLine, ex.Message, ex.StackTrace),
                           Properties.Resources.Unexpected_Error_Encountered,
                           TextDialogButtons.Ok);
            }
            finally
            {
                cursorChanger.Change("Default");
            }
            // These run after the try, so the page is left and the buttons restored even when the
            // row could not be saved.
            host.LeftEnabled = true;
            host.RightEnabled = true;
            model.ButtonsEnable = true;
            //getting back to the main page
            mediator.Publish(new ClearBackHistory(2));
            mediator.Publish(new ChangePage("ORION Network Communication Test", false));
        }

        /// <summary>
        /// Finish starts disabled in ConfigureHost and becomes available only once the base page
        /// has added a reading.
        /// </summary>
        protected override void AddReading(MobileMessageViewModel packet)
        {
            base.AddReading(packet);
            host.LeftEnabled = true;
        }

        protected override void ConfigureHost(IMenuHost host)
        {
            host.Title = Properties.Resources.Network_Communication_Test_Step_2;
            host.RightText = Properties.Resources.Back;
            host.RightEnabled = true;
            host.LeftText = Properties.Resources.Finish;
            host.LeftEnabled = false;
        }

        /// <summary>
        /// Setting mediator to null makes a second dispose skip the unsubscribe.
        /// </summary>
        protected override void DisposeManaged()
        {
            if(mediator != null)
            {
                mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
                mediator = null;
            }
            base.DisposeManaged();
        }
    }
}
