/*
 * Drives the first ORION ME installer page, where the left soft key runs an initial IR read and
 * the right one goes back. The constructor points the shared model's synchronizer at the view and
 * subscribes to both keys. Attach must then run, because the key handler uses the host it stores.
 * The read runs on a thread-pool thread through the nested InitialReadManager, whose overrides
 * fill the model's EndpointData and cellular flags and set SwitchPage. The worker checks
 * SwitchPage to publish a page change. DisposeManaged undoes the subscriptions and resets the
 * synchronizer.
 */
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Presenter;
using System;
using System.Resources;
using System.Threading;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using System.Linq;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    public class OrionMeInstallerFirstPagePresenter : BasePresenter, IPagePresenter
    {
        private GasDriveCircleLoader gasDriveCircles;
        /// <summary>
        /// Null until Attach runs; the left-key handler uses it, so Attach must come before any key
        /// press.
        /// </summary>
        private IMenuHost host;
        private IDeviceManager irDeviceManager;
        private IMediator mediator;
        private OrionMeInstallerViewModel model;
        private EndpointUtilitySettings settings;
        private ITextDialogDisplayer textDialogDisplayer;
        private IOrionMeInstallerFirstPage view;

        public OrionMeInstallerFirstPagePresenter(GasDriveCircleLoader gasDriveCircles, IDeviceManager irDeviceManager, IMediator mediator, OrionMeInstallerViewModel model, EndpointUtilitySettings settings, IOrionMeInstallerFirstPage view, ITextDialogDisplayer textDialogDisplayer)
        {
            this.gasDriveCircles = gasDriveCircles;
            this.model = model;
            this.mediator = mediator;
            this.view = view;
            this.settings = settings;
            this.textDialogDisplayer = textDialogDisplayer;
            this.irDeviceManager = irDeviceManager;
            view.ChangeCulture(Properties.Resources.Culture);
            model.InitiatedDirectly = false;
            model.Instructions = String.Empty;
            // The view doubles as the model's ISynchronizer, and the same view is passed to the
            // read manager as its synchronizer.
            model.Synchronizer = view;
            (mediator).Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
            (mediator).Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
        }

        /// <summary>
        /// Sets Cancel on the message and turns off both soft keys and editing before the read
        /// starts. They come back on only after the worker's Read call returns.
        /// </summary>
        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            msg.Cancel = true;

            host.LeftEnabled = false;
            host.RightEnabled = false;
            model.EditEnable = false;
                
            // The read runs on a thread-pool thread, and the host and model are updated from that
            // thread. The empty onError action means this page adds no error handling of its own.
            ThreadPool.QueueUserWorkItem(state =>
            {
                var manager = new InitialReadManager(textDialogDisplayer, irDeviceManager, this, gasDriveCircles);
                manager.Read(view, () => { });

                host.LeftEnabled = true;
                host.RightEnabled = true;
                model.EditEnable = true;

                // SwitchPage is true only when one of the manager's Read overrides finished; the
                // target page is picked by its name string.
                if (manager.SwitchPage)
                {
                    (mediator).Publish<ChangePage>(new ChangePage("ORION ME Installation Second Page"));
                }
            });
        }
        
        private void OnRightSoftKeyPressed(RightSoftKeyPressed e)
        {
            (mediator).Publish<BackPage>(new BackPage());
        }
        
        /// <summary>
        /// Each block checks for null and then clears its field, so a second call does nothing. The
        /// synchronizer is switched to NullSynchronizer before the model is dropped, so the model
        /// stops pointing at the view that is removed and disposed.
        /// </summary>
        protected override void DisposeManaged()
        {
             if (mediator != null)
                {
                    (mediator).Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
                    (mediator).Unsubscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
                    mediator = null;
                }
                if (model != null)
                {
                    model.Synchronizer = NullSynchronizer.Instance;
                    model = null;
                }
                if (view != null)
                {
                    view.Remove();
                    ObjectExtensions.SafeDispose(view);
                    view = null;
                }
        }

        /// <summary>
        /// Binds the view to the shared model and sets up the host: the left key reads Initial
        /// Read, the right key Back, both are enabled, and the host then shows the view.
        /// </summary>
        public void Attach(IMenuHost host)
        {
            this.host = host;
            
            view.DataContext = model;
            this.host.Title = Properties.Resources.Network_Communication_Test;
            this.host.LeftText = Properties.Resources.Initial_Read;
            this.host.RightEnabled = true;
            this.host.RightText = Properties.Resources.Back;
            this.host.LeftEnabled = true;
            this.host.Attach(view);
        }

        /// <summary>
        /// Keeps a reference to the outer presenter so its overrides can write that presenter's
        /// private model.
        /// </summary>
        private class InitialReadManager : IRDetectionManager
        {
            private System.Collections.Generic.IEnumerable<GasDriveCircle> gasDriveCircles;
            private OrionMeInstallerFirstPagePresenter pres;

            public InitialReadManager(ITextDialogDisplayer textDialogDisplayer, IDeviceManager deviceManager, OrionMeInstallerFirstPagePresenter pres, System.Collections.Generic.IEnumerable<GasDriveCircle> gasDriveCircles)
            : base(textDialogDisplayer, deviceManager)
            {
                this.pres = pres;
                this.gasDriveCircles = gasDriveCircles;
            }

            public bool SwitchPage { get; private set; }

            /// <summary>
            /// Builds display data for one unit of an ME endpoint from its extended status, serial
            /// number, current reading and operating mode. Gas endpoints take their digit layout
            /// and pressure factor from the drive circle whose ID matches the status's index. Other
            /// endpoints use the estimated dials, no sub-count digits and a factor of 1.
            /// </summary>
            private InstallerEndpointDisplayViewModel SetData(IOrionMeIRCommunications coms, Unit unit)
            {
                var data = new InstallerEndpointDisplayViewModel();
                data.Unit = unit;
                var status = coms.GetExtendedStatus(unit);
                var serialNumber = coms.GetSerialNumber(unit);
                data.Status = status;
                data.ReadingReadOnly = status.EndpointType.RequiresForceRead();
                data.Reading = coms.GetCurrentReading(unit);
                data.SerialNumber = serialNumber.ToString();
                data.Type = "ME " + status.ToShortName(serialNumber);
                data.ClearReadingChanges();
                if (status is GasExtendedStatus)
                {
                    data.DriveCircleVisible = true;
                    var gasStatus = (GasExtendedStatus)status;
                    // FirstOrDefault gives null when no drive circle has that ID, and then the
                    // drive-circle text, digit counts and factor stay unset.
                    data.DriveCircleValue = gasDriveCircles.FirstOrDefault(item => item.ID == gasStatus.DriveCircleIndex);
                    if (data.DriveCircleValue != null)
                    {
                        data.DriveCircle = data.DriveCircleValue.ToString();
                        data.ReadingDigits = data.DriveCircleValue.DialsQuantity;
                        data.ReadingSubcountDigits = data.DriveCircleValue.SubcountDigitsQuantity;
                        // Both rollovers are cast to float, so this is not integer division: for
                        // example 10000 over 1000 gives 10.0, and 1000 over 10000 gives 0.1.
                        data.PressureFactor = (float)data.DriveCircleValue.Rollover / (float)gasStatus.Rollover;
                    }
                }
                else
                {
                    data.DriveCircleVisible = false;
                    data.ReadingDigits = status.EstimatedDials;
                    data.ReadingSubcountDigits = 0;
                    data.PressureFactor = 1.0f;
                }
                // The mode is kept both as the enum value and as a localized string in the
                // resources' culture.
                var mode = data.OperationalModeValue = coms.GetOperatingMode();
                data.OperationalMode = Properties.Resources.ResourceManager.GetEnumString(mode, Properties.Resources.Culture);
                pres.model.IsCellular = false;
                return data;
            }

            /// <summary>
            /// Clears SwitchPage and both cellular flags before each read, so values from an
            /// earlier read cannot carry over if this one throws.
            /// </summary>
            public override void Read(ISynchronizer synchronizer, Action onError)
            {
                SwitchPage = false;
                pres.model.IsCellular = pres.model.IsCellularV5 = false;
                base.Read(synchronizer, onError);
            }

            /// <summary>
            /// CE endpoints are refused on this page with NotSupportedException.
            /// </summary>
            public override void ReadCE(IOrionCeIRCommunications communications)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Reads only the first unit, with no drive circle, the estimated dials and a factor of
            /// 1, and hides the gateway-listening and set-properties options. The serial string is
            /// converted to an unsigned integer to build the short type name.
            /// </summary>
            public override void ReadCellular(IOrionCellularIRCommunications communications)
            {
                var data = new InstallerEndpointDisplayViewModel();

                data.Unit = Unit.First;
                var status = communications.GetExtendedStatus(Unit.First);
                data.Status = status;
                data.SerialNumber = communications.GetSerialNumber(Unit.First);
                data.ReadingReadOnly = status.EndpointType.RequiresForceRead();
                data.Type = "Cellular " + status.ToShortName(data.SerialNumber.ToUInt32().Value);

                data.Reading = communications.GetCurrentReading(Unit.First);
                data.ClearReadingChanges();

                data.DriveCircleVisible = false;
                data.ReadingDigits = status.EstimatedDials;
                data.ReadingSubcountDigits = 0;
                data.PressureFactor = 1.0f;

                var mode = communications.GetOperatingMode();
                data.OperationalMode = Properties.Resources.ResourceManager.GetEnumString(mode, Properties.Resources.Culture);

                data.ListenForGatewaysVisible = false;
                data.SetPropertiesVisible = false;

                pres.model.EndpointData = data;
                pres.model.IsCellular = true;

                SwitchPage = true;
            }

            /// <summary>
            /// Same steps as ReadCellular but with an LTE label, and it sets IsCellularV5 instead
            /// of IsCellular.
            /// </summary>
            public override void ReadCellularV5(IOrionCellularV5IRCommunications communications, bool changePage)
            {
                var data = new InstallerEndpointDisplayViewModel();

                data.Unit = Unit.First;
                var status = communications.GetExtendedStatus(Unit.First);
                data.Status = status;
                data.SerialNumber = communications.GetSerialNumber(Unit.First);
                data.ReadingReadOnly = status.EndpointType.RequiresForceRead();
                data.Type = "Cellular LTE " + status.ToShortName(data.SerialNumber.ToUInt32().Value);

                data.Reading = communications.GetCurrentReading(Unit.First);
                data.ClearReadingChanges();

                data.DriveCircleVisible = false;
                data.ReadingDigits = status.EstimatedDials;
                data.ReadingSubcountDigits = 0;
                data.PressureFactor = 1.0f;

                var mode = communications.GetOperatingMode();
                data.OperationalMode = Properties.Resources.ResourceManager.GetEnumString(mode, Properties.Resources.Culture);

                data.ListenForGatewaysVisible = false;
                data.SetPropertiesVisible = false;

                pres.model.EndpointData = data;
                // The changePage argument is ignored and the page always switches.
                pres.model.IsCellularV5 = true;

                SwitchPage = true;
            }

            /// <summary>
            /// Accepts firmware of unknown type, or type A version 2.12 or 2.13. Type A 2.14, for
            /// example, is refused with an IRDetectionException carrying the ME-required message.
            /// </summary>
            public override void ReadME(IOrionMeIRCommunications coms)
            {
                var version = coms.GetFirmwareVersion();
                if (version.Type == FirmwareType.Unknown || (version.Type == FirmwareType.A && version.Major == 2 && version.Minor == 12) || (version.Type == FirmwareType.A && version.Major == 2 && version.Minor == 13))
                {
                    var status = coms.GetExtendedStatus(Unit.First);
                    pres.model.EndpointData = SetData(coms, Unit.First);
                    pres.model.EndpointVersion = version;
                    // For a dual endpoint, the second unit's data is built as well and chained
                    // from the first one through Next.
                    if (status.IsDual)
                    {
                        pres.model.EndpointData.Next = SetData(coms, Unit.Second);
                    }
                    SwitchPage = true;
                }
                else
                {
                    throw new IRDetectionException(Properties.Resources.SE_ME_endpoint_required_message);
                }
            }
        }
    }
}
