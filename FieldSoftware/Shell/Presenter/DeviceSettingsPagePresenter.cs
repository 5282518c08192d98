/*
 * Device rows of the settings are edited through two pages. The list presenter builds a
 * DeviceMenuModel per row and lets a registered formatter fill its description. On edit it puts
 * the chosen model in the shared cache and publishes a ChangePage to "Add Device". The add
 * presenter takes that model out of the cache when present and copies its values. On the left soft
 * key it writes the copy in place of the original row, or appends it, saves the settings and goes
 * back one page. Removing asks for confirmation and saves at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Shell.Model
{
    /// <summary>
    /// A device row of the settings as the device pages list it.
    /// </summary>
    public class DeviceMenuModel : DetailedMenuModel
    {
        /// <summary>
        /// The title is "Type (Port)", e.g. Type "Probe" and Port "COM3" show "Probe (COM3)". The
        /// description starts empty for a formatter to fill, and the row has no action of its own.
        /// </summary>
        public DeviceMenuModel(IDictionary<string, string> device)
            : base(null, device["Type"] + " (" + device["Port"] + ")", string.Empty)
        {
            Device = device;
        }

        /// <summary>
        /// This is the settings row object itself, so Remove and AddDevicePresenter.Save can find
        /// it in the settings list.
        /// </summary>
        public IDictionary<string, string> Device { get; private set; }
    }
}

namespace CalvaVo.FieldSoftware.Shell.Presenter
{
    /// <summary>
    /// Lists the device rows of the settings; the menu adds, edits and removes them. A type
    /// formatter fills the description of each row of its type.
    /// </summary>
    public class DeviceSettingsPagePresenter : BasePresenter, IPagePresenter
    {
        private readonly IMenuSelectionPage view;
        private readonly IMediator mediator;
        private readonly Settings settings;
        private readonly ITextDialogDisplayer textDialogDisplayer;
        private readonly Cache<CacheKey, object> cache;
        /// <summary>
        /// One formatter per device type; a later AddTypeFormatter for the same type replaces the
        /// earlier one.
        /// </summary>
        private readonly Dictionary<string, Action<DeviceMenuModel, DeviceSettingsPagePresenter>> formatters = new Dictionary<string, Action<DeviceMenuModel, DeviceSettingsPagePresenter>>();
        /// <summary>
        /// These run on each Attach after the standard entries and separator, so they can add
        /// further menu entries.
        /// </summary>
        private readonly List<Action<IMenuHost>> hostActions = new List<Action<IMenuHost>>();
        private List<DeviceMenuModel> items;
        private IMenuHost host;

        public DeviceSettingsPagePresenter(IMenuSelectionPage view, IMediator mediator, Settings settings, ITextDialogDisplayer textDialogDisplayer, Cache<CacheKey, object> cache)
        {
            this.view = view;
            this.mediator = mediator;
            this.settings = settings;
            this.textDialogDisplayer = textDialogDisplayer;
            this.cache = cache;
            view.ItemSelected += OnItemSelected;
        }

        public DeviceSettingsPagePresenter AddTypeFormatter(string type, Action<DeviceMenuModel, DeviceSettingsPagePresenter> formatter)
        {
            formatters[type] = formatter;
            return this;
        }

        public DeviceSettingsPagePresenter ConfigureMenuHost(Action<IMenuHost> action)
        {
            hostActions.Add(action);
            return this;
        }

        public void Attach(IMenuHost host)
        {
            this.host = host;
            host.Title = "Hardware Settings";
            host.LeftText = "Menu";
            host.RightText = "Back";
            host.LeftEnabled = host.RightEnabled = true;
            // Edit and Remove act on the row selected when the menu entry runs, not when Attach
            // runs.
            host.ConfigureMenu("Edit Device", () => Edit(view.SelectedMenuIndex));
            host.ConfigureMenu("Remove Device", () => Remove(view.SelectedMenuIndex));
            // Add Device has no configured action, so it shows the page of that name, which starts
            // a new row when the cache holds no DeviceMenuModel.
            host.AddMenu("Add Device", "Add").AddMenu("Edit Device", "Edit").AddMenu("Remove Device", "Remove").AddMenuSeperator();
            foreach (var action in hostActions)
                action(host);

            // Rows are rebuilt from the settings on each Attach, and formatters run before Refersh
            // so their descriptions are shown.
            items = settings.DeviceSettings.Select(device => new DeviceMenuModel(device)).ToList();
            foreach (var item in items)
            {
                Action<DeviceMenuModel, DeviceSettingsPagePresenter> formatter;
                if (formatters.TryGetValue(item.Device["Type"], out formatter))
                    formatter(item, this);
            }
            Refersh();
            host.Attach(view);
        }

        /// <summary>
        /// Shows the rows again, e.g. after a formatter changed a description.
        /// </summary>
        public void Refersh()
        {
            // Before the first Attach there are no rows and nothing is shown.
            if (items != null)
                view.MenuDataSource = items.Cast<DetailedMenuModel>().ToList();
        }

        private void OnItemSelected(object sender, EventArgs<int> e)
        {
            Edit(e.Value);
        }

        public void Edit(int index)
        {
            // Attach must have run first, since it sets items. An index of -1 or past the end does
            // nothing.
            if (index < 0 || index >= items.Count)
                return;
            // The cache hands the model to AddDevicePresenter, which removes it when it reads it.
            cache.Set(items[index]);
            mediator.Publish(new ChangePage("Add Device"));
        }

        public void Remove(int index)
        {
            if (index < 0 || index >= items.Count)
                return;
            var item = items[index];
            // Any answer but Yes leaves the settings untouched.
            if (textDialogDisplayer.ShowOn(view, "Remove " + item.Title + "?", "Hardware Settings", TextDialogButtons.YesNo) != TextDialogResult.Yes)
                return;
            // The settings are changed and saved before the list, so the view refreshes only after
            // the removal is stored.
            settings.DeviceSettings.Remove(item.Device);
            settings.Save();
            items.Remove(item);
            Refersh();
        }

        protected override void DisposeManaged()
        {
            view.ItemSelected -= OnItemSelected;
            // host is null if the page was never attached, and then there are no menus to undo.
            if (host != null)
            {
                host.UnconfigureMenu("Edit Device");
                host.UnconfigureMenu("Remove Device");
                host.ClearMenus();
            }
            view.Remove();
            view.SafeDispose();
        }
    }

    /// <summary>
    /// Adds a device row, or edits the one the device list handed on: its type (one of the
    /// program's device managers) and its port.
    /// </summary>
    public class AddDevicePresenter : BasePresenter, IPagePresenter
    {
        /// <summary>
        /// COM1 to COM9; the first is the port of a new row.
        /// </summary>
        private static readonly string[] Ports = Enumerable.Range(1, 9).Select(item => "COM" + item).ToArray();
        private readonly IMenuSelectionPage view;
        private readonly IMediator mediator;
        private readonly Settings settings;
        private readonly ISelectionDialogDisplayer selectionDialogDisplayer;
        /// <summary>
        /// The row being edited or added, built with a factory that gives an empty string for a
        /// key.
        /// </summary>
        private readonly IDictionary<string, string> device;
        /// <summary>
        /// The settings row being edited, or null for a new row; Save uses it to find where to
        /// write.
        /// </summary>
        private readonly IDictionary<string, string> original;
        private readonly List<string> types;
        private readonly DetailedMenuModel typeItem;
        private readonly DetailedMenuModel portItem;

        public AddDevicePresenter(IMenuSelectionPage view, IMediator mediator, Settings settings, ISelectionDialogDisplayer selectionDialogDisplayer, IContainer container, Cache<CacheKey, object> cache)
        {
            this.view = view;
            this.mediator = mediator;
            this.settings = settings;
            this.selectionDialogDisplayer = selectionDialogDisplayer;
            // The type choices are the names of the registered device managers, sorted; with none,
            // a new row gets an empty Type.
            types = container.Model.Get(typeof(IDeviceManager)).Keys.OrderBy(item => item).ToList();

            device = new LazyDictionary<string, string>(key => string.Empty);
            if (cache.ContainsEntry<DeviceMenuModel>())
            {
                original = cache.Get<DeviceMenuModel>().Device;
                // Values are copied, so Cancel leaves the settings row unchanged and only Save
                // replaces it.
                foreach (var pair in original)
                    device[pair.Key] = pair.Value;
                // Removed so that a later Add Device page starts a new row instead of editing this
                // one again.
                cache.Remove<DeviceMenuModel>();
            }
            else
            {
                device["Type"] = types.FirstOrDefault() ?? string.Empty;
                device["Port"] = Ports[0];
            }

            typeItem = new DetailedMenuModel(() => Choose("Type", types), "Type", device["Type"]);
            portItem = new DetailedMenuModel(() => Choose("Port", Ports), "Port", device["Port"]);
            view.ItemSelected += OnItemSelected;
            mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
        }

        public void Attach(IMenuHost host)
        {
            host.Title = original != null ? "Edit Device" : "Add Device";
            host.LeftText = "Save";
            host.RightText = "Cancel";
            host.LeftEnabled = host.RightEnabled = true;
            view.MenuDataSource = new List<DetailedMenuModel> { typeItem, portItem };
            host.Attach(view);
        }

        private void Choose(string key, IEnumerable<string> values)
        {
            var value = selectionDialogDisplayer.Select(view, key, values, device[key]);
            // A null result keeps the old value.
            if (value == null)
                return;
            device[key] = value;
            // Both descriptions are reset from the dictionary, whichever key changed.
            typeItem.Description = device["Type"];
            portItem.Description = device["Port"];
            view.Invalidate();
        }

        /// <summary>
        /// Row 0 is the type; every other index opens the port choice.
        /// </summary>
        private void OnItemSelected(object sender, EventArgs<int> e)
        {
            (e.Value == 0 ? typeItem : portItem).Action();
        }

        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed message)
        {
            // Cancel stops the shell's own left-key action, so only this save and one page back
            // happen.
            message.Cancel = true;
            Save();
            mediator.Publish(new BackPage());
        }

        /// <summary>
        /// Writes the row into the settings (in place of the row edited) and saves them.
        /// </summary>
        public void Save()
        {
            var rows = settings.DeviceSettings;
            var index = original != null ? rows.IndexOf(original) : -1;
            // Example: editing the second of three rows gives index 1 and the copy replaces it
            // there; a new row, or an original no longer in the list, gives -1 and is appended.
            if (index >= 0)
                rows[index] = device;
            else
                rows.Add(device);
            settings.Save();
        }

        protected override void DisposeManaged()
        {
            view.ItemSelected -= OnItemSelected;
            // Without this, a later left soft key press on another page would still save this row.
            mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
            view.Remove();
            view.SafeDispose();
        }
    }
}
