/*
 * Hosts one page presenter at a time in the main window and routes soft keys and navigation
 * through the mediator. Navigation messages can be published from any thread and are posted to the
 * window's thread with BeginInvoke; Navigate then disposes the current presenter, resets the
 * title, keys and menu, resolves the next presenter by page name and lets it Attach itself. A
 * soft-key press is first published as a message, and only when no subscriber cancels it does the
 * window open its menu (left) or go back a page (right). The back history is a list used as a
 * stack of page names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Shell
{
    /// <summary>
    /// The main window: a title bar, one page at a time, and the left and right soft keys (F1 and
    /// F2). It navigates by page name on the mediator's messages and keeps the back history.
    /// </summary>
    public partial class ShellForm : BaseForm, IApplicationShell, IApplicationHost, IMenuHost, ICursorChanger
    {
        private readonly IContainer container;
        private readonly IMediator mediator;
        private readonly Label title = new Label { Dock = DockStyle.Top, Height = 26, BackColor = Color.Navy, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold) };
        private readonly Panel content = new Panel { Dock = DockStyle.Fill };
        private readonly Button left = new Button { Dock = DockStyle.Left, Width = 120 };
        private readonly Button right = new Button { Dock = DockStyle.Right, Width = 120 };
        /// <summary>
        /// Not docked: PressLeft sizes it, places it above the key row and brings it to the front.
        /// </summary>
        private readonly ListBox menu = new ListBox { Visible = false, Width = 180, IntegralHeight = true };
        /// <summary>
        /// Kept parallel to menu.Items: index i names the entry shown at i, and null marks a
        /// separator.
        /// </summary>
        private readonly List<string> menuNames = new List<string>();
        /// <summary>
        /// Checked by RunMenu before navigating; Navigate clears the menu entries but not these
        /// actions, so they last across pages.
        /// </summary>
        private readonly Dictionary<string, Action> configuredMenus = new Dictionary<string, Action>();
        /// <summary>
        /// The last entry is the most recent page; Back takes from the end.
        /// </summary>
        private readonly List<string> history = new List<string>();
        private IPagePresenter currentPresenter;

        public ShellForm(IContainer container, IMediator mediator)
        {
            this.container = container;
            this.mediator = mediator;
            ClientSize = new Size(320, 372);
            StartPosition = FormStartPosition.CenterScreen;
            var keys = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            keys.Controls.Add(left);
            keys.Controls.Add(right);
            Controls.Add(content);
            Controls.Add(title);
            Controls.Add(keys);
            Controls.Add(menu);
            menu.Click += (sender, e) => ChooseMenu();
            menu.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    ChooseMenu();
                else if (e.KeyCode == Keys.Escape)
                    menu.Visible = false;
            };
            left.Click += (sender, e) => PressLeft();
            right.Click += (sender, e) => PressRight();
            KeyDown += OnShellKeyDown;
            Application.Idle += OnIdle;
            // Creating the handle now lets BeginInvoke work before the window is shown, since the
            // subscriptions below depend on it.
            CreateHandle();

            // Choosing "Exit" runs this action instead of looking for a page of that name.
            ConfigureMenu("Exit", () => mediator.Publish(new ExitApplication()));
            // BeginInvoke queues the change, so a page publishing ChangePage from its own handler
            // is disposed only after that handler returns.
            mediator.Subscribe<ChangePage>(message => BeginInvoke((Action)(() => Navigate(message.PageName, message.IncludeBreadcrumb))));
            mediator.Subscribe<BackPage>(message => BeginInvoke((Action)(() => Back(message.Count))));
            mediator.Subscribe<ClearBackHistory>(message => BeginInvoke((Action)(() => ClearHistory(message))));
            mediator.Subscribe<ExitApplication>(message => BeginInvoke((Action)Close));
        }

        public string ApplicationTitle
        {
            get { return Text; }
            set { InvokeIfRequired(() => Text = value); }
        }

        public string DefaultPage { get; set; }

        public string CurrentPage { get; private set; }

        public IList<string> History
        {
            get { return history; }
        }

        public string Title
        {
            get { return title.Text; }
            set { InvokeIfRequired(() => title.Text = value); }
        }

        public string LeftText
        {
            get { return left.Text; }
            set { InvokeIfRequired(() => left.Text = value); }
        }

        public string RightText
        {
            get { return right.Text; }
            set { InvokeIfRequired(() => right.Text = value); }
        }

        public bool LeftEnabled
        {
            get { return left.Enabled; }
            set { InvokeIfRequired(() => left.Enabled = value); }
        }

        public bool RightEnabled
        {
            get { return right.Enabled; }
            set { InvokeIfRequired(() => right.Enabled = value); }
        }

        public IMenuHost AddMenu(string name)
        {
            return AddMenu(name, name);
        }

        public IMenuHost AddMenu(string name, string text)
        {
            InvokeIfRequired(() =>
            {
                // Name and text are added together to keep the two lists aligned.
                menuNames.Add(name);
                menu.Items.Add(text);
            });
            return this;
        }

        public IMenuHost AddMenuSeperator()
        {
            InvokeIfRequired(() =>
            {
                // The null name makes ChooseMenu ignore the separator.
                menuNames.Add(null);
                menu.Items.Add("--------");
            });
            return this;
        }

        public void ConfigureMenu(string name, Action action)
        {
            // A later call with the same name replaces the earlier action.
            configuredMenus[name] = action;
        }

        public void UnconfigureMenu(string name)
        {
            configuredMenus.Remove(name);
        }

        public void ClearMenus()
        {
            InvokeIfRequired(() =>
            {
                menuNames.Clear();
                menu.Items.Clear();
                menu.Visible = false;
            });
        }

        public IEnumerable<string> MenuTexts
        {
            get { return menu.Items.Cast<string>(); }
        }

        /// <summary>
        /// Runs the action configured for the menu name, or else shows the page of that name.
        /// </summary>
        public void RunMenu(string name)
        {
            Action action;
            if (configuredMenus.TryGetValue(name, out action))
                action();
            else
                mediator.Publish(new ChangePage(name));
        }

        public void Attach(IView view)
        {
            InvokeIfRequired(() =>
            {
                var control = view as BaseUserControl;
                if (control != null)
                {
                    // Only BaseUserControl views are shown; any other view leaves the content as
                    // it was.
                    content.Controls.Clear();
                    control.Dock = DockStyle.Fill;
                    control.Add(content.Controls);
                }
            });
        }

        /// <summary>
        /// Mono sends keys only to the control it holds as focused; one left on a removed page or
        /// on a closed dialog takes F1 and F2 with it, and Mono does not focus a form itself, so
        /// the page gets the focus once no other form shows.
        /// </summary>
        private void OnIdle(object sender, EventArgs e)
        {
            // Acts only while the window is enabled, lacks focus, shows a page, and every other
            // open form is hidden.
            if (Enabled && !ContainsFocus && content.Controls.Count > 0 && Application.OpenForms.Cast<Form>().All(form => form == this || !form.Visible))
                content.Controls[0].Focus();
        }

        public void Change(string cursor)
        {
            // Only the string "WaitCursor" selects the wait cursor; any other value restores the
            // default.
            InvokeIfRequired(() => Cursor.Current = cursor == "WaitCursor" ? Cursors.WaitCursor : Cursors.Default);
        }

        public void PressLeft()
        {
            var message = new LeftSoftKeyPressed();
            mediator.Publish(message);
            // No menu opens when a subscriber cancels the press or the page added no entries; a
            // second press hides an open menu.
            if (message.Cancel || menuNames.Count == 0)
                return;
            menu.Visible = !menu.Visible;
            if (menu.Visible)
            {
                // Fits every item plus 4 pixels, e.g. 3 items of 16 pixels give 52, and ends at
                // the top of the key row.
                menu.Height = menu.ItemHeight * menu.Items.Count + 4;
                menu.Location = new Point(0, ClientSize.Height - left.Height - menu.Height);
                menu.BringToFront();
                // The first item is selected and focused so Enter works at once.
                menu.SelectedIndex = 0;
                menu.Focus();
            }
        }

        /// <summary>
        /// Closes the soft-key menu and runs its selected entry.
        /// </summary>
        private void ChooseMenu()
        {
            var index = menu.SelectedIndex;
            menu.Visible = false;
            // No selection or a separator just closes the menu.
            if (index >= 0 && menuNames[index] != null)
                RunMenu(menuNames[index]);
        }

        public void PressRight()
        {
            var message = new RightSoftKeyPressed();
            mediator.Publish(message);
            if (!message.Cancel)
                Back(1);
        }

        private void OnShellKeyDown(object sender, KeyEventArgs e)
        {
            // F1 and F2 act only while the matching button is enabled, as a tap would.
            if (e.KeyCode == Keys.F1 && left.Enabled)
                PressLeft();
            else if (e.KeyCode == Keys.F2 && right.Enabled)
                PressRight();
        }

        /// <summary>
        /// Shows the page; with includeBreadcrumb the page on screen goes into the back history.
        /// </summary>
        public void Navigate(string name, bool includeBreadcrumb)
        {
            if (currentPresenter != null)
            {
                // The page being left is recorded only when a page was shown and the caller asks
                // for it, so the first page is never recorded.
                if (includeBreadcrumb && CurrentPage != null)
                    history.Add(CurrentPage);
                // Disposed before the next presenter is resolved, so the old page's subscriptions
                // are gone before the new page subscribes.
                currentPresenter.Dispose();
                currentPresenter = null;
            }

            ClearMenus();
            content.Controls.Clear();
            // Reset before Attach so each page shows only the texts and key states it sets.
            Title = LeftText = RightText = string.Empty;
            LeftEnabled = RightEnabled = true;
            CurrentPage = name;
            currentPresenter = container.GetInstance<IPagePresenter>(name);
            currentPresenter.Attach(this);
        }

        /// <summary>
        /// Goes back count pages; with no history it goes to the default page, if any.
        /// </summary>
        public void Back(int count)
        {
            string page = null;
            // Takes up to count entries from the end and keeps the last one taken; e.g. history A,
            // B, C with count 2 removes C then B, shows B and leaves A.
            for (var i = 0; i < count && history.Count > 0; i++)
            {
                page = history[history.Count - 1];
                history.RemoveAt(history.Count - 1);
            }

            // With nothing taken it falls back to DefaultPage unless that page is already shown;
            // otherwise nothing changes.
            if (page == null && DefaultPage != null && CurrentPage != DefaultPage)
                page = DefaultPage;
            // false keeps the page being left out of the history, so going back does not add to
            // it.
            if (page != null)
                Navigate(page, false);
        }

        private void ClearHistory(ClearBackHistory message)
        {
            // A page name removes every occurrence of it; otherwise the last Count entries go,
            // e.g. Count 5 on 3 entries starts at Math.Max(0, -2) = 0 and removes Math.Min(5, 3) =
            // 3.
            if (message.PageName != null)
                history.RemoveAll(item => item == message.PageName);
            else
                history.RemoveRange(Math.Max(0, history.Count - message.Count), Math.Min(message.Count, history.Count));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Application.Idle is static, so the handler is removed to stop it calling into the
            // closed window.
            Application.Idle -= OnIdle;
            // Disposing the last page releases its subscriptions and its view.
            if (currentPresenter != null)
                currentPresenter.Dispose();
            currentPresenter = null;
            base.OnFormClosed(e);
        }
    }
}
