/*
 * Builds a page of menu entries through chained Add calls and runs the entry the user picks. Each
 * Add call appends a DetailedMenuModel to one shared list, and Attach hands that same list to the
 * view after setting the soft-key texts and running the host actions in the order they were added.
 * The view's ItemSelected index goes through Choose, which checks it before running the entry's
 * action. Setting entries read and write the Settings object, save it, update their own
 * Description and ask the view to redraw. The right-key subscription acts only after ExitOnRight,
 * when it cancels the shell's back step and publishes ExitApplication.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Shell.Presenter
{
    /// <summary>
    /// A page of menu entries: each opens the page of its name or runs its action when it is
    /// chosen (tap or Enter). The left key opens the host's menu, the right key goes back (or
    /// exits, after ExitOnRight).
    /// </summary>
    public partial class MenuSelectionPagePresenter : BasePresenter, IPagePresenter
    {
        protected readonly IMenuSelectionPage view;
        protected readonly IMediator mediator;
        protected readonly ISelectionDialogDisplayer selectionDialogDisplayer;
        protected readonly ITextDialogDisplayer textDialogDisplayer;
        protected readonly Settings settings;
        /// <summary>
        /// Choose indexes this list with the value carried by the view's ItemSelected event, so
        /// entries keep the order they were added in.
        /// </summary>
        private readonly List<DetailedMenuModel> items = new List<DetailedMenuModel>();
        /// <summary>
        /// Run in Attach after the default texts and enabled flags are set, so each action can
        /// override Menu, Back or Exit and the enabled state.
        /// </summary>
        private readonly List<Action<IMenuHost>> hostActions = new List<Action<IMenuHost>>();
        /// <summary>
        /// Read both by Attach for the right key's text and by OnRightSoftKeyPressed, so
        /// ExitOnRight must be called before Attach for the shown text to match the behaviour.
        /// </summary>
        private bool exitOnRight;

        public MenuSelectionPagePresenter(IMenuSelectionPage view, IMediator mediator, ISelectionDialogDisplayer selectionDialogDisplayer, ITextDialogDisplayer textDialogDisplayer, Settings settings)
        {
            this.view = view;
            this.mediator = mediator;
            this.selectionDialogDisplayer = selectionDialogDisplayer;
            this.textDialogDisplayer = textDialogDisplayer;
            this.settings = settings;
            view.ItemSelected += OnItemSelected;
            // Removed again in DisposeManaged; until then every right soft-key press reaches this
            // presenter.
            mediator.Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
        }

        protected IList<DetailedMenuModel> Items
        {
            get { return items; }
        }

        public MenuSelectionPagePresenter AddMenu(string name, string description)
        {
            // The default action publishes ChangePage with the entry's name, so the name has to
            // match a page presenter the shell can resolve by name.
            return AddMenu(name, description, () => mediator.Publish(new ChangePage(name)));
        }

        public MenuSelectionPagePresenter AddMenu(string name, string description, Action action)
        {
            items.Add(new DetailedMenuModel(action, name, description));
            return this;
        }

        /// <summary>
        /// An entry showing the setting's value; choosing it picks one of the options, which is
        /// stored under the key and saved.
        /// </summary>
        public MenuSelectionPagePresenter AddSelectionSetting(string key, string title, string description, Func<List<string>> options)
        {
            // Declared before it is assigned so the lambda can reach its own entry and update the
            // shown Description.
            DetailedMenuModel item = null;
            item = new DetailedMenuModel(() =>
            {
                // options is called at each choice, so the list may differ between uses; the
                // stored value is passed along with it.
                var selected = selectionDialogDisplayer.Select(view, description, options(), settings[key]);
                // A null result leaves the setting, the saved file and the description as they
                // were.
                if (selected == null)
                    return;
                settings[key] = selected;
                settings.Save();
                item.Description = selected;
                view.Invalidate();
            }, title, settings[key]);
            items.Add(item);
            return this;
        }

        /// <summary>
        /// A True/False setting stored under the key, chosen as a selection setting.
        /// </summary>
        public MenuSelectionPagePresenter AddBooleanSetting(string key, string title, string description)
        {
            return AddSelectionSetting(key, title, description, () => new List<string> { bool.TrueString, bool.FalseString });
        }

        /// <summary>
        /// A setting chosen from items: the setting holds format(item); parse gives the item back.
        /// </summary>
        public MenuSelectionPagePresenter AddSelectionSetting<T>(string key, string title, string description, Func<IEnumerable<T>> options, Func<string, T> parse, Func<T, string> format) where T : class
        {
            DetailedMenuModel item = null;
            // parse gets the raw stored string here and again at each choice, so it must handle
            // whatever the setting holds.
            var current = parse(settings[key]);
            item = new DetailedMenuModel(() =>
            {
                var selected = selectionDialogDisplayer.Select(view, description, options(), parse(settings[key]));
                if (selected == null)
                    return;
                settings[key] = format(selected);
                settings.Save();
                // The description shows ToString of the item while the setting stores format of
                // it, so the two can differ, for example a display name shown and an id stored.
                item.Description = selected.ToString();
                view.Invalidate();
            }, title, current == null ? string.Empty : current.ToString());
            items.Add(item);
            return this;
        }

        public MenuSelectionPagePresenter ExitOnRight()
        {
            exitOnRight = true;
            return this;
        }

        public MenuSelectionPagePresenter ConfigureMenuHost(Action<IMenuHost> action)
        {
            hostActions.Add(action);
            return this;
        }

        public virtual void Attach(IMenuHost host)
        {
            host.LeftText = "Menu";
            host.RightText = exitOnRight ? "Exit" : "Back";
            host.LeftEnabled = host.RightEnabled = true;
            foreach (var action in hostActions)
                action(host);
            view.MenuDataSource = items;
            host.Attach(view);
        }

        private void OnItemSelected(object sender, EventArgs<int> e)
        {
            Choose(e.Value);
        }

        /// <summary>
        /// Runs the entry at the index, when it is enabled.
        /// </summary>
        private void Choose(int index)
        {
            // A disabled entry runs only when ForceAction is set; an out-of-range index or a null
            // action does nothing, e.g. with 3 entries the indexes -1 and 3 are ignored.
            if (index >= 0 && index < items.Count && (items[index].ActionEnabled || items[index].ForceAction) && items[index].Action != null)
                items[index].Action();
        }

        private void OnRightSoftKeyPressed(RightSoftKeyPressed message)
        {
            if (!exitOnRight)
                return;
            // Cancel makes ShellForm.PressRight skip its back step, so the press only exits.
            message.Cancel = true;
            mediator.Publish(new ExitApplication());
        }

        protected override void DisposeManaged()
        {
            // Undoes the constructor's subscriptions so a disposed page stops reacting to the view
            // and the soft keys; the shell disposes the presenter on each navigation.
            view.ItemSelected -= OnItemSelected;
            mediator.Unsubscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
            view.Remove();
            view.SafeDispose();
        }
    }
}
