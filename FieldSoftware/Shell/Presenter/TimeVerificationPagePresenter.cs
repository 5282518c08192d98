/*
 * Defines the clock confirmation page and its presenter, plus a small presenter that shows the
 * licence text. The presenter's System.Threading.Timer pushes DateTime.Now to the view every
 * second from a thread-pool thread, which is why the view's Time setter goes through
 * InvokeIfRequired. The left soft key runs the OnNextPage callback and then publishes ChangePage
 * to the page set by NextPage, and the right key publishes ExitApplication; both cancel the
 * shell's own handling. Disposing stops the timer and removes the subscriptions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Shell.View
{
    public interface ITimeVerificationPage : IChildView
    {
        DateTime Time { set; }
    }

    /// <summary>
    /// Shows the handheld's date and time for the user to confirm.
    /// </summary>
    public class TimeVerificationPage : BaseUserControl, ITimeVerificationPage
    {
        private readonly Label question = new Label { Dock = DockStyle.Top, Height = 60, Text = "Please verify that the date and time of the handheld are correct.", TextAlign = ContentAlignment.MiddleCenter };
        private readonly Label time = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold) };

        public TimeVerificationPage()
        {
            // time is added before question because docking handles the last-added control first:
            // the Top label takes its 60 pixels and the Fill label gets the rest.
            Controls.Add(time);
            Controls.Add(question);
        }

        public DateTime Time
        {
            // "D" and "T" are the culture's long date and long time patterns, shown on two lines.
            set { InvokeIfRequired(() => time.Text = value.ToString("D") + Environment.NewLine + value.ToString("T")); }
        }
    }
}

namespace CalvaVo.FieldSoftware.Shell.Presenter
{
    /// <summary>
    /// The first page of every program: the user confirms the clock (left key) and goes on to
    /// the next page, or leaves (right key).
    /// </summary>
    public class TimeVerificationPagePresenter : BasePresenter, IPagePresenter
    {
        private readonly ITimeVerificationPage view;
        private readonly IMediator mediator;
        private readonly System.Threading.Timer timer;
        /// <summary>
        /// Null until NextPage is called; the left key publishes ChangePage with whatever it holds.
        /// </summary>
        private string nextPage;
        /// <summary>
        /// Starts as a no-op so the left key can call it without a null check.
        /// </summary>
        private Action onNextPage = () => { };

        public TimeVerificationPagePresenter(ITimeVerificationPage view, IMediator mediator)
        {
            this.view = view;
            this.mediator = mediator;
            // Due time 0 shows the time at once, then every 1000 ms; the callback runs off the
            // window's thread.
            timer = new System.Threading.Timer(state => view.Time = DateTime.Now, null, 0, 1000);
            mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
            mediator.Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
        }

        public TimeVerificationPagePresenter NextPage(string page)
        {
            nextPage = page;
            return this;
        }

        public TimeVerificationPagePresenter OnNextPage(Action action)
        {
            onNextPage = action;
            return this;
        }

        public void Attach(IMenuHost host)
        {
            host.Title = "Time Verification";
            host.LeftText = "Correct";
            host.RightText = "Exit";
            host.LeftEnabled = host.RightEnabled = true;
            host.Attach(view);
        }

        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed message)
        {
            // Cancel keeps the shell from opening its soft-key menu for this press.
            message.Cancel = true;
            // The callback runs before the page change is published, while this page is still
            // shown.
            onNextPage();
            // false keeps this page out of the back history, so going back never returns to it.
            mediator.Publish(new ChangePage(nextPage, false));
        }

        private void OnRightSoftKeyPressed(RightSoftKeyPressed message)
        {
            message.Cancel = true;
            mediator.Publish(new ExitApplication());
        }

        protected override void DisposeManaged()
        {
            // Disposed first so no new tick reaches the view once it is removed.
            timer.Dispose();
            mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
            mediator.Unsubscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
            view.Remove();
            view.SafeDispose();
        }
    }

    /// <summary>
    /// Shows the licence text: "License_Text" of the program's own resources (the ResourceManager
    /// each program registers), else of the registered strings.
    /// </summary>
    public class LicensePresenter : IDisposable
    {
        private readonly ITextDialogDisplayer textDialogDisplayer;
        private readonly IApplicationShell shell;
        private readonly ResourceManager resources;

        public LicensePresenter(ITextDialogDisplayer textDialogDisplayer, IApplicationShell shell, ResourceManager resources)
        {
            this.textDialogDisplayer = textDialogDisplayer;
            this.shell = shell;
            this.resources = resources;
        }

        public void Display()
        {
            // The program's resources are read in GlobalResources.Culture; a null result falls
            // back to the registered strings, and the dialog title is the registered "License"
            // string.
            textDialogDisplayer.ShowOn(shell, resources.GetString("License_Text", GlobalResources.Culture) ?? GlobalResources.GetString("License_Text"), GlobalResources.GetString("License"));
        }

        public void Dispose()
        {
        }
    }
}
