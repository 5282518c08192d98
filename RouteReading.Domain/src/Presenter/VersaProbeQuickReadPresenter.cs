/*
 * Shows live readings from a VersaProbe device. Attach sets up the host menu, binds the model to
 * the grid, attaches the view and starts the connection. Pressing the left soft key, which is
 * labelled Reset, calls StartComs again. StartComs runs on the thread pool under comsLock: with no
 * connection it opens one through the factory and subscribes to packets, and with a live one it
 * tears it down and queues a fresh start. Each packet beeps and adds a grid row on the view's
 * thread. Save writes the rows as CSV and Clear empties the model. Disposal detaches every handler
 * and disposes the view and the connection.
 */
using System;
using System.Data;
using System.IO;
using System.Media;
using System.Threading;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class VersaProbeQuickReadPresenter : BasePresenter, IPagePresenter
    {
        private IVersaProbeQuickReadPage view;

        private VersaProbeQuickReadPageViewModel model;

        private Func<IVersaProbeCommunications> comsFacory;

        private IVersaProbeCommunications coms;

        /// <summary>
        /// Serializes connection work items so only one of them opens or resets coms at a time.
        /// </summary>
        private readonly object comsLock = new object();

        private IMediator mediator;

        private ITextDialogDisplayer textDialogDisplayer;

        private IMenuHost host;

        public VersaProbeQuickReadPresenter(IVersaProbeQuickReadPage view, IMediator mediator, Func<IVersaProbeCommunications> comsFacory, ITextDialogDisplayer textDialogDisplayer)
        {
            this.view = view;
            this.model = new VersaProbeQuickReadPageViewModel();
            this.comsFacory = comsFacory;
            this.mediator = mediator;
            this.coms = null;
            this.textDialogDisplayer = textDialogDisplayer;

            this.view.Clear += this.OnClear;
            this.view.Save += this.OnSave;

            // This mediator subscription is removed in DisposeManaged.
            this.mediator.Subscribe<LeftSoftKeyPressed>(this.OnLeftSoftKeyPressed);
        }        

        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg) 
        {
            this.StartComs();
        }

        private void OnSave(object sender, EventArgs e)
        {
            this.view.Invoke(() => 
            {
                // The file goes into an ORION folder under My Documents. The local time is in
                // sortable form, with colons replaced by hyphens because Windows file names cannot
                // contain colons.
                var logFile = FileInfoExtensions.EnsureFileLocation(new[]
                {
                    System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.MyDocuments),
                    @"ORION",
                    string.Format(Resources.Versa_Probe_Quick_Read, DateTime.Now.ToString("s").Replace(':', '-'))
                });

                using (StreamWriter writer = new StreamWriter(logFile.FullName))
                {
                    // The header order matches the first four columns of each row. Values are
                    // written with ToString and no quoting.
                    writer.WriteLine("Serial Number,Reading,Status,Date Time");

                    foreach (DataRow row in this.model.Rows)
                    {
                        writer.WriteLine(row[0].ToString() + "," + row[1].ToString() + "," + row[2].ToString() + "," + row[3].ToString());
                    }
                }
            });            
        }

        private void OnClear(object sender, EventArgs e) 
        {
            this.model.Clear();
        }

        private void PacketReceived(object sender, EventArgs<VersaProbePacket> e)
        {
            // Both the beep and the row change run through the view's Invoke, which keeps the
            // model change on the view's thread.
            this.view.Invoke(() => {
                SystemSounds.Beep.Play();
                this.model.AddRow(e.Value);
            });
        }

        private void StartComs() 
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                lock (this.comsLock)
                {
                    // The view may have been disposed before this queued item runs. In that case
                    // nothing is opened.
                    var view = this.view;
                    if (view == null)
                    {
                        return;
                    }

                    try
                    {
                        if (this.coms == null)
                        {
                            view.WaitCursor = true;
                            this.coms = this.comsFacory();
                            this.coms.PacketReceived += this.PacketReceived;

                            // The page may have been disposed while the connection was opening.
                            if (this.view == null)
                            {
                                // The exchange ensures that only one of this block and
                                // DisposeManaged disposes the connection.
                                var orphan = Interlocked.Exchange(ref this.coms, null);
                                if (orphan != null)
                                {
                                    orphan.PacketReceived -= this.PacketReceived;
                                    orphan.SafeDispose();
                                }
                            }
                        }
                        else 
                        {
                            // Reset path. The recursive call only queues a new work item. That
                            // item waits for this one to release comsLock, then sees coms as null
                            // and opens a fresh connection.
                            this.coms.PacketReceived -= this.PacketReceived;
                            this.coms.SafeDispose();
                            this.coms = null;
                            this.StartComs();
                        }
                    }
                    catch (global::System.IO.IOException)
                    {
                        // IO and timeout failures show a fixed connection message. Any other
                        // exception shows its own message. The dialog is shown from the pool
                        // thread while the lock is held.
                        this.textDialogDisplayer.Show(
                            Resources.Unable_to_connect_to_Versa_Probe_Ensure_that_connection_is_established,
                            Resources.Versa_Probe_Connection_Error,
                            TextDialogButtons.OK);
                    }
                    catch (TimeoutException)
                    {
                        this.textDialogDisplayer.Show(
                            Resources.Unable_to_connect_to_Versa_Probe_Ensure_that_connection_is_established,
                            Resources.Versa_Probe_Connection_Error,
                            TextDialogButtons.OK);
                    }
                    catch (Exception ex)
                    {
                        this.textDialogDisplayer.Show(
                            ex.Message,
                            Resources.Versa_Probe_Connection_Error,
                            TextDialogButtons.OK);
                    }

                    // The cursor is reset only if the page has not been disposed in the meantime.
                    if (this.view != null)
                    {
                        view.WaitCursor = false;
                    }
                }
            });
        }

        /// <summary>
        /// Left is labelled Reset, and its key press restarts the connection through the mediator
        /// handler.
        /// </summary>
        public void Attach(IMenuHost host)
        {
            this.host = host;
            this.host.Title = Resources.Versa_Probe_Quick;
            this.host.LeftText = Resources.Reset;
            this.host.LeftEnabled = true;
            this.host.RightText = Resources.Back;
            this.host.RightEnabled = true;
            
            this.view.GridDataSource = this.model;            

            this.host.Attach(this.view);

            this.StartComs();
        }

        protected override void DisposeManaged()
        {
            if (this.view != null)
            {
                this.view.Clear -= this.OnClear;
                this.view.Save -= this.OnSave;                

                this.view.SafeDispose();
                this.view = null;
            }

            if (this.comsFacory != null) 
            {
                this.comsFacory = null;
            }

            // Takes the connection atomically, so a work item that is still opening one cannot
            // dispose it a second time.
            var liveComs = Interlocked.Exchange(ref this.coms, null);
            if (liveComs != null) 
            {
                liveComs.PacketReceived -= this.PacketReceived;
                liveComs.SafeDispose();
            }

            if (this.mediator != null) 
            {
                this.mediator.Unsubscribe<LeftSoftKeyPressed>(this.OnLeftSoftKeyPressed);
            }
        }
    }
}
