/*
 * Pairs the device with the BEACON service from a page. Attach sets the soft keys, shows the view
 * and runs PairDevice on a thread pool thread. PairDevice first tries a pending access key left in
 * settings; otherwise it requests a new code for the serial number, shows its short code and polls
 * for the secret key until one arrives or the user cancels. Cancel sets a volatile flag and aborts
 * the current request through the shared token, and DisposeManaged undoes subscriptions, sleep
 * blocking and key states.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Presenter {
    using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
    using CalvaVo.FieldSoftware.RouteReading.Model;
    using CalvaVo.FieldSoftware.RouteReading.View;
    using System;
    using System.Linq;
    using System.Threading;
    using CalvaVo.FieldSoftware;
    using CalvaVo.FieldSoftware.View;
    using CalvaVo.FieldSoftware.Model;
    using CalvaVo.FieldSoftware.Presenter;
    using CalvaVo.FieldSoftware.Native;
    using System.Net;
    using CalvaVo.FieldSoftware.Shell.Messages;
    using CalvaVo.FieldSoftware.Shell.Presenter;

    public class BeaconPairingPagePresenter : BasePresenter, IPagePresenter, IDisposable {
        private const uint ConnectionStatusConnected = 16;

        private IBeaconPairingPage view;
        private IMediator mediator;
        private Settings settings;
        private ITextDialogDisplayer textDialogDisplayer;
        private IMenuHost host;
        private BeaconPairingPageModel model;
        private WebRequestCancelationToken cancelationToken;
        /// <summary>
        /// Written by OnRightSoftKeyPressed and read by PairDevice on a thread pool thread, hence
        /// volatile.
        /// </summary>
        private volatile bool cancelRequested;

        public BeaconPairingPagePresenter(IBeaconPairingPage view, IMediator mediator, Settings settings, ITextDialogDisplayer textDialogDisplayer) {
            this.view = view;
            this.mediator = mediator;
            this.settings = settings;
            this.textDialogDisplayer = textDialogDisplayer;

            this.model = new BeaconPairingPageModel();
            this.model.Synchronizer = this.view;
            this.view.DataContext = this.model;

            this.mediator.Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
            this.mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
        }

        /// <summary>
        /// Runs on the worker thread once a secret key is known: the pending key is dropped, the
        /// feature flag, both keys and the JSON transfer method are written, and Save persists them
        /// before success is shown and Close is enabled.
        /// </summary>
        private void Complete(string accessKey, string secretKey) {
            this.settings.Remove("BEACON.PendingAccessKey");
            this.settings["BEACON.FeaturesEnable"] = bool.TrueString;
            this.settings["BEACON.AccessKey"] = accessKey;
            this.settings["BEACON.SecretKey"] = secretKey;
            this.settings["TransferMethod"] = ((int)WirelessTransferMethod.Json).ToString();
            this.settings.Save();
            this.model.Status = Resources.Device_Successfully_Configured;
            this.model.IsStatusFullScreen = true;
            EnableClose();
        }

        private void EnableClose() {
            this.host.LeftEnabled = true;
            this.host.RightText = string.Empty;
            this.host.RightEnabled = false;
            this.host.LeftText = Resources.Close;
        }

        private void PairDevice() {
            var api = new BEACONDeviceAPI(this.settings["BEACON.Url"]);
            // A new token for each run, kept in a field so OnRightSoftKeyPressed can abort
            // whatever request the token currently holds.
            this.cancelationToken = new WebRequestCancelationToken();
            this.model.IsStatusFullScreen = true;
            this.model.Status = string.Format("{0} {1} {2}", Resources.Obtaining_Access_Code, Environment.NewLine, Resources.Please_Wait);
            var serial = SafeNativeMethods.GetTrimbleSerialNumber();
            try {
                string secretKey = null;

                // A pending key remains from an earlier run that got an access key but never
                // completed; one secret key check decides whether to finish with it or to drop it
                // and request a new code.
                var pendingAccessKey = this.settings["BEACON.PendingAccessKey"];
                if (!string.IsNullOrEmpty(pendingAccessKey)) {
                    // This call uses the overload that makes its own token, so cancelationToken
                    // cannot abort it.
                    secretKey = api.GetSecretKey(pendingAccessKey);
                    if (secretKey != null) {
                        Complete(pendingAccessKey, secretKey);
                        return;
                    }

                    this.settings.Remove("BEACON.PendingAccessKey");
                    this.settings.Save();
                }

                var accessKey = api.GetAcessCode(serial, cancelationToken);
                this.settings["BEACON.PendingAccessKey"] = accessKey.Value;
                if (accessKey != null) {
                    this.model.Status = Resources.Configure_which_user_to_synchronize;
                    this.model.ShortCode = accessKey.ShortCode.ToString();
                    this.model.IsStatusFullScreen = false;

                    // GetSecretKey returns null both while the key is not ready and after a
                    // swallowed WebException, so either case sleeps 2000 ms and tries again; if
                    // the key arrives on the third call, the loop has slept about 4 s.
                    while (secretKey == null && !this.cancelRequested) {
                        secretKey = api.GetSecretKey(accessKey.Value, cancelationToken);
                        if (secretKey == null)
                            Thread.Sleep(2000);
                    }

                    // On cancel the pending access key stays set in settings, so the next run
                    // begins by checking it.
                    if (!this.cancelRequested) {
                        Complete(accessKey.Value, secretKey);
                    }
                    else {
                        this.mediator.Publish<BackPage>(new BackPage());
                    }
                }
                else if (this.cancelRequested) {
                    this.mediator.Publish<BackPage>(new BackPage());
                }
                else {
                    this.model.IsStatusFullScreen = true;
                    this.model.Status = Resources.Unable_to_obtain_a_new_access_code;
                    EnableClose();
                }
            }
            catch (WebException) {
                // Only GetAcessCode lets a WebException out here, because GetSecretKey catches its
                // own; when a cancel aborted that request, the page goes back without showing an
                // error.
                if (this.cancelRequested) {
                    this.mediator.Publish<BackPage>(new BackPage());
                }
                else {
                    this.model.IsStatusFullScreen = true;
                    this.model.Status = Resources.Unable_to_obtain_a_new_access_code;
                    EnableClose();
                }
            }
            catch (Exception ex) {
                this.textDialogDisplayer.ShowOn(this.view, 
                    string.Format(Resources.An_unexpected_error_was_encountered_loading_servicess, Environment.NewLine, ex.Message, ex.StackTrace),
                    Resources.Unexpected_Error_Encountered);
                this.mediator.Publish<BackPage>(new BackPage());
            }
        }

        /// <summary>
        /// Checks the connection list up to three times with no pause, returning true as soon as
        /// any entry reports ConnectionStatusConnected and false after three misses.
        /// </summary>
        public bool VerifyInternetConnection() {
            bool hasInternet = false;
            int counter = 0;
            do {
                hasInternet = SafeNativeMethods.GetConnectionList().Any(item => item.dwConnectionStatus == ConnectionStatusConnected);
                counter++;
            } while (!hasInternet && counter < 3);

            return hasInternet;
        }

        /// <summary>
        /// Right key is Cancel: disabling it stops a second press, and msg.Cancel keeps the host
        /// from its default handling while the worker thread sees the cancel request and goes back.
        /// </summary>
        private void OnRightSoftKeyPressed(RightSoftKeyPressed msg) {
            this.host.RightEnabled = false;
            this.cancelRequested = true;
            // Reads the field once so that the null check and Cancel act on the same token even if
            // PairDevice assigns a new one in between.
            var token = this.cancelationToken;
            if (token != null) {
                token.Cancel();
            }
            msg.Cancel = true;
        }

        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg) {
            this.mediator.Publish<BackPage>(new BackPage());
        }

        public void Attach(IMenuHost host) {
            PowerManipulation.DisableSleep();

            // host is stored before PairDevice is queued, because Complete, EnableClose and the
            // cancel handler all use it.
            this.host = host;

            this.host.LeftEnabled = false;
            this.host.LeftText = string.Empty;
            this.host.RightEnabled = true;
            this.host.RightText = Resources.Cancel;
            this.host.Title = Resources.Configure_Data_Synchronization;

            host.Attach(this.view);

            ThreadPool.QueueUserWorkItem(state => PairDevice());
        }

        /// <summary>
        /// Each block clears its field after cleanup, so a second call skips it; both host keys are
        /// re-enabled so the host is not left with the keys this page disabled.
        /// </summary>
        protected override void DisposeManaged() {
            PowerManipulation.EnableSleep();

            if (this.mediator != null) {
                this.mediator.Unsubscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
                this.mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
                this.mediator = null;
            }

            if (this.model != null) {
                this.model.Synchronizer = NullSynchronizer.Instance;
                this.model = null;
            }

            if (this.view != null) {
                this.view.Remove();
                this.view.SafeDispose();
                this.view = null;
            }

            if (this.host != null) {
                this.host.LeftEnabled = true;
                this.host.RightEnabled = true;
                this.host = null;
            }
        }
    }

    /// <summary>
    /// Binds one WebRequest at a time so another thread can abort it. Reset records the new request
    /// and clears Canceled, while Cancel aborts at most once per recorded request and does nothing
    /// before the first Reset. Aborting makes a pending GetResponse throw a WebException.
    /// </summary>
    public class WebRequestCancelationToken {
        private WebRequest request;

        public void Cancel() {
            if (!this.Canceled && request != null) {
                this.Canceled = true;
                this.request.Abort();
            }
        }

        internal WebRequest Reset(WebRequest request) {
            this.request = request;
            this.Canceled = false;
            return request;
        }

        public bool Canceled { get; private set; }
    }
}
