/*
 * Runs the second step of the ORION cellular network communication test: it forces an endpoint
 * over IR to contact the network and streams the endpoint's status lines into the view until
 * success, an error line, cancellation or a 60-second limit. Soft-key messages from the mediator
 * drive a small state machine built on the executing and isFinished flags. Ping sets the flags,
 * relabels the keys and hands this presenter to the device manager on a thread-pool thread.
 * Execute reads the status stream, and the key labels are then set from the outcome. Attach must
 * run before any key press, because the handlers and Ping use the host.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    using CalvaVo.FieldSoftware.Communications;
    using CalvaVo.FieldSoftware.Orion;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
    using CalvaVo.FieldSoftware.Presenter;
    using CalvaVo.FieldSoftware.Shell;
    using CalvaVo.FieldSoftware.Shell.Messages;
    using CalvaVo.FieldSoftware.Shell.Presenter;
    using CalvaVo.FieldSoftware.View;
    using System;
    using System.Diagnostics;
    using System.Security.Principal;
    using System.Threading;

    public class OrionCellularNetworkCommuncationTestPresenter : BasePresenter, IPagePresenter
    {
        private View.IOrionCellularNetworkCommunicationTestPage view;
        private OrionMeInstallerViewModel model;
        private IIdentity identity;
        private IDeviceManager deviceManager;
        private IMediator mediator;
        private ITextDialogDisplayer textDialogDisplayer;
        private ICursorChanger cursorChanger;
        private IMenuHost host;
        /// <summary>
        /// Set only when a received line equals the success text. It picks the left/right key
        /// behaviour and the labels after a run.
        /// </summary>
        private bool isFinished;
        /// <summary>
        /// True while a run is in progress. Clearing it from the left (Cancel) key makes the
        /// receive loop stop at its next check.
        /// </summary>
        private bool executing;
        /// <summary>
        /// Measures one run for the 60-second limit. It is reused across runs instead of being
        /// recreated.
        /// </summary>
        private Stopwatch timer;

        public OrionCellularNetworkCommuncationTestPresenter(View.IOrionCellularNetworkCommunicationTestPage view, OrionMeInstallerViewModel model, IIdentity identity, IDeviceManager deviceManager, IMediator mediator, ITextDialogDisplayer textDialogDisplayer, ICursorChanger cursorChanger)
        {
            this.view = view;
            this.model = model;
            this.identity = identity;
            this.deviceManager = deviceManager;
            this.mediator = mediator;
            this.textDialogDisplayer = textDialogDisplayer;
            this.cursorChanger = cursorChanger;
            view.ChangeCulture(Resources.Culture);
            model.Instructions = Resources.Please_place_your_endpoint_into_position;
            // The view is the model's synchronizer, so model changes are marshalled through it
            // until dispose swaps in the null synchronizer.
            model.Synchronizer = view;
            view.DataContext = model;
            mediator.Subscribe<LeftSoftKeyPressed>(new Action<LeftSoftKeyPressed>(this.OnLeftSoftKeyPressed));
            mediator.Subscribe<RightSoftKeyPressed>(new Action<RightSoftKeyPressed>(this.OnRightSoftKeyPressed));
        }

        public void Execute(ISuspendedCommunications coms)
        {
            // Restart from zero on every run. Otherwise a re-run would inherit elapsed time and
            // could hit the 60000 ms limit at once.
            if (this.timer == null)
            {
                this.timer = Stopwatch.StartNew();
            }
            else
            {
                this.timer.Reset();
                this.timer.Start();
            }
            OrionCellularIRCommunications communications = new OrionCellularIRCommunications(coms);
            // Guards against a different endpoint being in front of the IR port than the one first
            // read. On a mismatch only a dialog is shown and nothing is transmitted.
            if (!string.Equals(this.model.EndpointData.SerialNumber, communications.GetSerialNumber(this.model.EndpointData.Unit)))
            {
                this.textDialogDisplayer.ShowOn(this.view, Resources.Serial_number_does_not_match_initial_reading, Resources.Serial_Number_Mismatch, TextDialogButtons.OK);
            }
            else
            {
                // A null receiver from the first attempt gets exactly one retry. If both attempts
                // return null, the loop is skipped and the run ends unfinished.
                StringStatusReceiver receiver = communications.ForceNetworkTransmit() ?? communications.ForceNetworkTransmit();
                this.view.ClearText();
                bool errorEncountered = false;
                if (receiver != null)
                {
                    // Ends on cancel, after 60000 ms (60 s), on the success line or on the error
                    // line, whichever comes first.
                    while (this.executing && ((this.timer.ElapsedMilliseconds < 60000L) && (!this.isFinished && !errorEncountered)))
                    {
                        try
                        {
                            // An exception from Receive is swallowed and leaves both flags
                            // unchanged. Polling then continues until cancel or the time limit.
                            string line = receiver.Receive();
                            this.view.WriteLine(line);
                            this.isFinished = line.Equals(Resources.Success);
                            errorEncountered = line.Equals(Resources.Error_Encountered);
                        }
                        catch
                        {
                        }
                    }
                }
                // Clears the running state so the next left-key press is not treated as a cancel.
                this.executing = false;
                this.timer.Stop();
            }
        }

        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed e)
        {
            e.Cancel = true;
            // During a run, Ping has relabelled this key Cancel. Pressing it stops the loop and
            // disables the key until the background work re-enables it.
            if (this.executing)
            {
                this.executing = false;
                this.host.LeftEnabled = false;
            }
            else if (!this.isFinished)
            {
                // Not yet successful, so the key, labelled IR GO, starts or retries the test.
                this.Ping();
            }
            else if (this.model.InitiatedDirectly)
            {
                // The key now reads Finish. When the test was opened directly, finishing just goes
                // back one page.
                this.mediator.Publish<BackPage>(new BackPage());
            }
            else
            {
                // Otherwise the two earlier pages are dropped from the back history and the flow
                // restarts at the first test page, with false passed to ChangePage.
                this.mediator.Publish<ClearBackHistory>(new ClearBackHistory(2));
                this.mediator.Publish<ChangePage>(new ChangePage("ORION Network Communication Test", false));
            }
        }

        private void OnRightSoftKeyPressed(RightSoftKeyPressed e)
        {
            e.Cancel = true;
            if (this.isFinished)
            {
                this.Ping();
            }
            else
            {
                this.mediator.Publish<BackPage>(new BackPage());
            }
        }

        private void Ping()
        {
            // Relabel before the work is queued so the left key acts as Cancel while the
            // background run executes.
            this.host.LeftText = Resources.Cancel;
            this.host.RightEnabled = false;
            this.executing = true;
            this.isFinished = false;
            this.model.Instructions = Resources.Please_wait_while_endpoint_contact_the_network;
            // Runs on a pool thread so the UI stays responsive. The key labels below are set once
            // deviceManager.Execute returns.
            ThreadPool.QueueUserWorkItem(delegate (object state) {
                this.deviceManager.Execute(this.textDialogDisplayer, this.view, this);
                // Success turns the keys into Finish/Re-Run; failure or cancel turns them into IR
                // GO/Back.
                this.model.Instructions = this.isFinished ? Resources.Ping_completed : Resources.Ping_unsuccessful;
                this.host.LeftText = this.isFinished ? Resources.Finish : Resources.IR_GO;
                this.host.RightText = this.isFinished ? Resources.Re_Run : Resources.Back;
                this.host.RightEnabled = true;
                this.host.LeftEnabled = true;
            });
        }

        public void Attach(IMenuHost host)
        {
            // The host is kept for Ping and the key handlers, which dereference it without a null
            // check.
            this.host = host;
            host.Title = Resources.Network_Communication_Test_Step_2;
            host.LeftText = Resources.IR_GO;
            host.LeftEnabled = true;
            host.RightText = Resources.Back;
            host.RightEnabled = true;
            host.Attach(this.view);
        }

        protected override void DisposeManaged()
        {
            if (this.model != null)
            {
                // Stops model notifications from reaching the view that is disposed below.
                this.model.Synchronizer = NullSynchronizer.Instance;
                this.model = null;
            }
            if (this.mediator != null)
            {
                // New delegates over the same instance methods compare equal to the subscribed
                // ones, so this removes the original subscriptions.
                this.mediator.Unsubscribe<LeftSoftKeyPressed>(new Action<LeftSoftKeyPressed>(this.OnLeftSoftKeyPressed));
                this.mediator.Unsubscribe<RightSoftKeyPressed>(new Action<RightSoftKeyPressed>(this.OnRightSoftKeyPressed));
                this.mediator = null;
            }
            if (this.host != null)
            {
                this.host = null;
            }
            if (this.view != null)
            {
                this.view.Remove();
                this.view.SafeDispose();
                this.view = null;
            }
        }
    }
}
