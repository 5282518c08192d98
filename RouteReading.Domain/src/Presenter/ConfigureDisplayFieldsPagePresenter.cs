/*
 * Drives a page where the user chooses which display fields are visible and in what order, saving
 * every change to the route-reading settings. The constructor builds a catalog of available
 * fields, keyed "Display Field N", from the default database's DisplayFieldLabel lookup. If that
 * yields nothing, it uses generic names instead. Attach must run before any add, delete or move
 * handler fires, because it creates the selections list they all edit. It also switches the view's
 * DataContext from the catalog to that list. Each edit updates the list, moves the view's selected
 * index, invalidates the view and then calls Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Presenter;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class ConfigureDisplayFieldsPagePresenter : BasePresenter, IPagePresenter
    {
        private IConfigureDisplayFieldsPage view;
        private RouteReadingSettings settings;
        private ISelectionDialogDisplayer selectionDialogDisplayer;
        private ITextDialogDisplayer      textDialogDisplayer;

        /// <summary>
        /// Catalog of addable fields keyed "Display Field 1", "Display Field 2", and so on; filled
        /// once in the constructor.
        /// </summary>
        private Dictionary<string, FieldItem<string>> databaseDisplayFields;
        /// <summary>
        /// Ordered names of the visible fields shown in the view; stays null until Attach copies
        /// them from settings.
        /// </summary>
        private List<string> selections;

        private IMenuHost host;

        public ConfigureDisplayFieldsPagePresenter(IConfigureDisplayFieldsPage view, RouteReadingSettings settings, ISelectionDialogDisplayer selectionDialogDisplayer
            , IRouteReadingDataServiceFactory dataServiceFactory, ITextDialogDisplayer textDialogDisplayer)
        {
            this.view = view;
            this.settings = settings;
            this.selectionDialogDisplayer = selectionDialogDisplayer;
            this.textDialogDisplayer = textDialogDisplayer;

            this.view.AddKeyHandler(KeyHandlerType.Control, () => OnAddField(this, System.EventArgs.Empty), 'A', 'a');
            this.view.AddKeyHandler(KeyHandlerType.Control, () => OnUp(this, System.EventArgs.Empty), 'U', 'u');
            this.view.AddKeyHandler(KeyHandlerType.Control, () => OnDown(this, System.EventArgs.Empty), 'D', 'd');

            this.view.AddField += OnAddField;
            this.view.Delete += OnDelete;
            this.view.Down += OnDown;
            this.view.Up += OnUp;

            databaseDisplayFields = new Dictionary<string,FieldItem<string>>();

            // The database is only opened when the file exists, and any exception while reading it
            // is swallowed so the generic fallback below can still apply.
            FileInfo info = dataServiceFactory.DefaultDatabaseLocation();
            if (info.Exists)
            {
                try
                {
                    IRouteReadingDataService db = dataServiceFactory.CreateDataService(info.FullName);

                    // Keys are numbered from 1 in lookup order, so each key is distinct and the
                    // first label is stored under "Display Field 1".
                    int i = 1;
                    foreach (LookupItem item in db.GetLookup("DisplayFieldLabel"))
                    {
                        string name = "Display Field " + i++;
                        databaseDisplayFields[name] = new FieldItem<string>(name, item.Value); 
                    }

                }
                catch
                {
                }
            }

            // This runs when there is no database file, reading it failed before any item was
            // added, or the lookup was empty.
            if (databaseDisplayFields.Count == 0)
            {
                // For example, with BEACON features enabled this creates thirteen entries,
                // "Display Field 1" to "Display Field 13", each using its own key as its value.
                int count = this.settings.BEACONFeaturesEnable ? 13 : 5;
                for (int i = 1; i <= count; i++)
                {
                    string name = "Display Field " + i;
                    databaseDisplayFields[name] = new FieldItem<string>(name, name); 
                }
            }

            this.view.DataContext = databaseDisplayFields;
        }

        private void OnDelete(object sender, EventArgs<int> e)
        {
            int selectedIndex = e.Value;
            // The index check comes first, so with no selected row (-1) neither the list is
            // indexed nor the confirmation dialog shown.
            if (selectedIndex >= 0 && textDialogDisplayer.ShowOn(view, string.Format(Resources.Are_you_sure_you_want_to_delete, "display field", selections[selectedIndex])
                , Resources.Confirm_Deletetion, TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                if (selectedIndex >= 0)
                {
                    selections.RemoveAt(selectedIndex);

                    // Selection moves to the row above the deleted one, clamped at zero; deleting
                    // row 3 selects row 2, and deleting row 0 keeps row 0.
                    view.SelectedIndex = Math.Max(0, selectedIndex - 1);
                    view.Invlidate();
                    Save();
                }
            }
        }

        private void OnAddField(object sender, System.EventArgs e)
        {
            // Candidates are the catalog entries plus the static selections for these settings.
            // GroupJoin keeps only those whose DisplayName has no match in VisibleDisplayFields,
            // so fields already shown are not offered again.
            List<FieldItem<string>> lookup = databaseDisplayFields.Values.Concat(DisplayFieldTransformer.GetStaticSelections(settings))
                .GroupJoin(settings.VisibleDisplayFields, outer => outer.DisplayName, inner => inner, (outer, inner) => new { Inner = inner, Outer = outer })
                .Where(item => item.Inner.Count() == 0)
                .Select(item => item.Outer).ToList();

            // When every candidate is already visible, no dialog appears and nothing changes.
            if (lookup.Count > 0)
            {
                // Candidates are shown sorted by DisplayName with nothing preselected; a null
                // result means the user cancelled.
                FieldItem<string> selection = selectionDialogDisplayer.Select(Resources.Add_Additional_Display_Field, lookup.OrderBy(item => item.DisplayName), (FieldItem<string>)null);
                if (selection != null)
                {
                    selections.Add(selection.DisplayName);

                    view.SelectedIndex = selections.Count - 1;
                    view.Invlidate();

                    Save();
                }
            }
        }

        private void OnDown(object sender, System.EventArgs e)
        {
            int index = view.SelectedIndex;
            // With three selections, index 2 is already last and nothing happens, while index 1
            // swaps with index 2 and the selection follows it.
            if (index > -1 && index + 1 < selections.Count)
            {
                string selection = selections[index];
                selections.RemoveAt(index);
                selections.Insert(index + 1, selection);

                view.SelectedIndex = index + 1;

                view.Invlidate();

                Save();
            }
        }

        private void OnUp(object sender, System.EventArgs e)
        {
            int index = view.SelectedIndex;
            // Index 0 is already at the top and cannot move up; -1 (no selection) also fails this
            // check.
            if (index > 0 && index < selections.Count)
            {
                string selection = selections[index];
                selections.RemoveAt(index);
                selections.Insert(index - 1, selection);

                view.SelectedIndex = index - 1;

                view.Invlidate();

                Save();
            }
        }

        /// <summary>
        /// Overwrites the stored list with the whole current order rather than applying the single
        /// change, then persists the settings.
        /// </summary>
        private void Save()
        {
            settings.VisibleDisplayFields.Clear();
            selections.ForEach(settings.VisibleDisplayFields.Add);

            settings.VisibleDisplayFields.Update();
            settings.Save();
        }

        /// <summary>
        /// Unhooks the view events the constructor subscribed, removes and disposes the view, and
        /// clears the host's menus; nulling both fields makes a second call do nothing.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (view != null)
            {
                view.AddField -= OnAddField;
                view.Delete -= OnDelete;
                view.Down -= OnDown;
                view.Up -= OnUp;

                view.Remove();
                view.SafeDispose();
                view = null;
            }

            if (host != null)
            {
                host.ClearMenus();
                host = null;
            }
        }

        /// <summary>
        /// Stored names that are catalog keys are replaced by that entry's DisplayName, so the list
        /// holds the same form of name that OnAddField adds and compares against settings.
        /// </summary>
        public void Attach(IMenuHost host)
        {
            this.host = host;
            this.host.Title = Resources.Customize_Display_Fields;

            // load the current fields
            selections = settings.VisibleDisplayFields.ToList();
            for (int i = 0; i < selections.Count; i++)
            {
                string selection = selections[i];
                if (databaseDisplayFields.ContainsKey(selection))
                {
                    selections[i] = databaseDisplayFields[selection].DisplayName;
                }
            }

            // Replaces the catalog the constructor assigned, so from here on the view lists the
            // current selections.
            view.DataContext = selections;

            this.host.AddMenu("Exit");
            
            // Title and menu are set before the view is handed to the host.
            host.Attach(view);

        }
    }
}
