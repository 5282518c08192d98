/*
 * Lets a user build a search of up to three criteria rows, run it, and save or reload searches by
 * name. The constructor builds a table that maps each search-by name to an action that configures
 * a row's view model, then loads saved searches, subscribes to the mediator and wires the view's
 * events. Adding, re-picking, reloading and resetting rows all go through that table, so each
 * row's visibility, label and options depend only on its search-by name. Display must run before
 * the user works the form, and DisposeManaged undoes the event wiring and the subscription.
 */
using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.EntityFramework;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RouteReading.Messages;
using Resources = CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Presenter.Forms;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class SearchCriteriaFormPresenter : BasePresenter
    {
        #region Fields

        /// <summary>
        /// Upper bound on criteria rows; AddCriteria and Display compare the row count against it
        /// to set AddEnabled.
        /// </summary>
        private const int MaxCriteria = 3;

        private ISearchCriteriaForm view;
        private IMediator mediator;
        private IRouteReadingDataService dataService;
        private ISelectionDialogDisplayer selectionDialogDisplayer;
        private ITextDialogDisplayer textDialogDisplayer;
        private IContainer container;
        private SearchCriteriaFormViewModel model;
        /// <summary>
        /// Factory rather than an instance, so OnSave gets a dialog from it on each save.
        /// </summary>
        private Func<ITextEntryDialogDisplayer> textEntryDialog;
        private RouteReadingSettings settings;
        /// <summary>
        /// Keys are the search-by names the user can pick, and each value resets a row's fields for
        /// that name. SelectSearchBy lists exactly these keys, and a saved criterion whose name is
        /// not a key is dropped on load.
        /// </summary>
        private Dictionary<string, Action<SearchCriteriaViewModel>> searchByUpdaters;
        /// <summary>
        /// Read from file once in the constructor; OnSave adds to or changes it and writes it back,
        /// and OnSelectSearch hands it to the list presenter.
        /// </summary>
        private SavedSearches savedSearches;
        /// <summary>
        /// Factory for the saved-search list presenter; OnSelectSearch gets one per use and
        /// disposes it with a using block.
        /// </summary>
        private Func<SavedSearchFormPresenter> savedSearchListPrsenter;

        #endregion


        #region Construction

        public SearchCriteriaFormPresenter(ISearchCriteriaForm view, IMediator mediator, IRouteReadingDataService dataService,
            ISelectionDialogDisplayer selectionDialogDisplayer, ITextDialogDisplayer textDialogDisplayer, IContainer container,
            SearchCriteriaFormViewModel model, Func<ITextEntryDialogDisplayer> textEntryDialog, Func<SavedSearchFormPresenter> savedSearchListPrsenter, RouteReadingSettings settings)
        {
            this.view = view;
            this.mediator = mediator;
            this.dataService = dataService;
            this.selectionDialogDisplayer = selectionDialogDisplayer;
            this.savedSearchListPrsenter = savedSearchListPrsenter;
            this.textDialogDisplayer = textDialogDisplayer;
            this.container = container;
            this.model = model;
            this.settings = settings;
            this.textEntryDialog = textEntryDialog;


            //InformationCode
            searchByUpdaters = new Dictionary<string, Action<SearchCriteriaViewModel>>();
            // The information and maintenance keys come from the data service's text for those
            // code types, so the name shown for them depends on the data. Each code row is a value
            // pick from a lookup list, with the previous selection cleared.
            searchByUpdaters.Add(ServiceExtensions.GetText(MessageCodeType.Information, dataService), viewModel =>
            {
                viewModel.SelectionVisible = true;
                viewModel.TextVisible = false;
                viewModel.Selection = null;
                viewModel.SelectionLabel = "Value";
                viewModel.SelectionValue = null;
                viewModel.SearchByValue = null;
                viewModel.SelectionFocus();

                viewModel.SelectionOptions = dataService
                    .GetLookup("InformationCode")
                    .Select(item => new SelectionOption(item.Value, item.Id))
                    .ToList();
            });

            //MaintenanceCode
            searchByUpdaters.Add(ServiceExtensions.GetText(MessageCodeType.Maintenance, dataService), viewModel =>
            {
                viewModel.SelectionVisible = true;
                viewModel.TextVisible = false;
                viewModel.Selection = null;
                viewModel.SelectionLabel = "Value";
                viewModel.SelectionValue = null;
                viewModel.SearchByValue = null;
                viewModel.SelectionFocus();

                viewModel.SelectionOptions = dataService
                    .GetLookup("MaintenanceCode")
                    .Select(item => new SelectionOption(item.Value, item.Id))
                    .ToList();
            });

            //Route
            searchByUpdaters.Add("Route", viewModel =>
            {
                // Route rows offer the routes from the data service, shown by name and keyed by
                // id.
                viewModel.SelectionVisible = true;
                viewModel.SelectionLabel = "Value";
                viewModel.TextVisible = false;
                viewModel.Selection = null;
                viewModel.SelectionValue = null;
                viewModel.SearchByValue = null;
                viewModel.SelectionFocus();

                viewModel.SelectionOptions = dataService
                    .GetRoutes()
                    .Select(item => new SelectionOption(item.Name, item.Id))
                    .ToList();
            });

            //Display Fields
            foreach (var item in dataService.GetLookup("DisplayFieldLabel"))
            {
                // Empty labels and labels already present are skipped because Dictionary.Add
                // throws on a duplicate key. The four names are skipped because they get their own
                // entries below, and adding them here first would make those later Add calls
                // throw.
                if (!string.IsNullOrEmpty(item.Value) && !searchByUpdaters.ContainsKey(item.Value)
                    && item.Value != "Bookmarked" && item.Value != "Skipped" && item.Value != "Unread" && item.Value != "Exception")
                {
                    // Each lambda captures its own label item, so every row stores the id of the
                    // label it was built for in SearchByValue.
                    var displayField = item;

                    searchByUpdaters.Add(displayField.Value, viewModel =>
                    {
                        // A text field row shows both an operator pick and a text box, and it
                        // defaults to the Contains operator. The operator's localized text goes in
                        // Selection and its fixed key in SelectionValue.
                        viewModel.SelectionVisible = true;
                        viewModel.TextVisible = true;
                        viewModel.SelectionLabel = "Operator";
                        viewModel.SearchByValue = displayField.Id;
                        viewModel.TextFocus();
                        viewModel.SelectionOptions = new List<SelectionOption>
                        {
                            new SelectionOption(GetResourceString("Contains"), "Contains"),
                            new SelectionOption(GetResourceString("Starts With"), "Starts With"),
                            new SelectionOption(GetResourceString("Ends With"), "Ends With"),
                        };

                        viewModel.Selection = GetResourceString("Contains");
                        viewModel.SelectionValue = "Contains";
                    });
                }
            }

            //Bookmarked
            searchByUpdaters.Add("Bookmarked", viewModel =>
            {
                // Flag searches need no value, so both inputs are hidden and all value fields
                // cleared.
                viewModel.SelectionVisible = false;
                viewModel.TextVisible = false;
                viewModel.SearchByValue = null;
                viewModel.SelectionValue = null;
                viewModel.Text = string.Empty;
            });

            //Skipped
            searchByUpdaters.Add("Skipped", viewModel =>
            {
                viewModel.SelectionVisible = false;
                viewModel.TextVisible = false;
                viewModel.SearchByValue = null;
                viewModel.SelectionValue = null;
                viewModel.Text = string.Empty;
            });

            //Unread
            searchByUpdaters.Add("Unread", viewModel =>
            {
                viewModel.SelectionVisible = false;
                viewModel.TextVisible = false;
                viewModel.SearchByValue = null;
                viewModel.SelectionValue = null;
                viewModel.Text = string.Empty;
            });

            // Exception
            searchByUpdaters.Add("Exception", viewModel =>
            {
                // Exception rows pick one entry from a fixed list. Each entry pairs a localized
                // label with an integer that becomes the row's SelectionValue, and Any uses
                // int.MaxValue.
                viewModel.SelectionVisible = true;
                viewModel.TextVisible = false;
                viewModel.SearchByValue = null;
                viewModel.Text = string.Empty;
                viewModel.Selection = null;
                viewModel.SelectionLabel = "Value";
                viewModel.SelectionValue = null;
                viewModel.SelectionFocus();

                viewModel.SelectionOptions = new List<SelectionOption>
                {
                    new SelectionOption(Resources.Resources.Any, int.MaxValue),
                    new SelectionOption(Resources.Resources.Cover_Removal, 0x00000002),
                    new SelectionOption(Resources.Resources.Encoder_Error, 0x00000010),
                    new SelectionOption(Resources.Resources.Endpoint_Low_Battery, 0x00010000),
                    new SelectionOption(Resources.Resources.Endpoint_Programmed, 0x00080000),
                    new SelectionOption(Resources.Resources.Endpoint_Tamper, 0x00200000),
                    new SelectionOption(Resources.Resources.Leak, 0x00008000),
                    new SelectionOption(Resources.Resources.No_Usage, 0x00040000),
                    new SelectionOption(Resources.Resources.Reverse_Flow, 0x00100000),
                };
            });

            // The saved-search button is shown only when at least one saved search exists.
            savedSearches = SavedSearches.LoadFromFile();
            this.model.SelectSearchVisible = (savedSearches.Searches.Count > 0);
            mediator.Subscribe<ChangeDisplayedService>(OnChangeDisplayedService);

            view.ChangeCulture(Resources.Resources.Culture);
            view.Add += OnAdd;
            view.Delete += OnDelete;
            view.ExpandSearchBy += OnExpandSearchBy;
            view.ExpandSelection += OnExpandSelection;
            view.ValueTextChanged += OnValueTextChanged;
            view.Reset += OnReset;
            view.Save += OnSave;
            view.Search += OnSearch;
            view.SelectSearch += OnSelectSearch;
            view.SelectView += OnSelectView;
        }

        #endregion


        #region Event Handler

        /// <summary>
        /// Resets the text color of the row at the given index when its value text changes. The
        /// index must be a valid position in model.Criteria.
        /// </summary>
        public void OnValueTextChanged(object sender, EventArgs<int> e)
        {
            var criteria = model.Criteria[e.Value];
            criteria.TextColor = System.Drawing.SystemColors.ControlLight;
        }

        #endregion


        #region Presenter

        /// <summary>
        /// Appends a row for the given search-by name and adds it to the view at the last index.
        /// The indexer throws KeyNotFoundException if the name is not a key in searchByUpdaters, so
        /// callers pass only keys taken from that table or checked against it.
        /// </summary>
        public void AddCriteria(string searchBy)
        {
            var criteria = new SearchCriteriaViewModel();
            model.Criteria.Add(criteria);
            // After this add, a count of 3 turns Add off, while counts of 1 or 2 leave it on.
            model.AddEnabled = model.Criteria.Count < MaxCriteria;

            criteria.SearchByColor = System.Drawing.SystemColors.ControlLight;
            criteria.SearchBy = searchBy;
            criteria.SearchByText = GetResourceString(searchBy);
            criteria.SelectionColor = System.Drawing.SystemColors.ControlLight;
            criteria.TextColor = System.Drawing.SystemColors.ControlLight;

            // The updater runs after the shared color and name fields are set, so it has the final
            // say on visibility, label and options.
            searchByUpdaters[searchBy](criteria);
            view.AddCriteria(criteria, model.Criteria.Count - 1);
        }

        /// <summary>
        /// Gets the form ready before it is shown: it chooses a default display, seeds or rebuilds
        /// the rows, then binds the model to the view.
        /// </summary>
        public void Display()
        {
            if (string.IsNullOrEmpty(model.SelectedDisplay))
            {
                // With no display chosen yet, the first key registered for ISearchResultsDisplay
                // in the container becomes the default.
                model.SelectedDisplay = container.Model.Get(typeof(ISearchResultsDisplay)).Keys.FirstOrDefault();
                model.SelectedDisplayText = GetResourceString(model.SelectedDisplay);
            }

            if (model.IsNew && model.Criteria.Count == 0)
            {
                if (settings.SearchByCounts.Any())
                {
                    // Seeds the form with the most used search-by. For example, counts of Route 5
                    // and Skipped 2 pick Route. OrderByDescending is stable, so of two names with
                    // equal counts the one enumerated first wins.
                    var search = settings.SearchByCounts.OrderByDescending(item => item.Value).First();

                    if (searchByUpdaters.ContainsKey(search.Key))
                    {
                        AddCriteria(search.Key);
                    }
                    else
                    {
                        // The top name is no longer in the table, so the form opens with one empty
                        // row.
                        var criteria = new SearchCriteriaViewModel();
                        model.Criteria.Add(criteria);
                        view.AddCriteria(criteria, 0);
                    }
                }
                else
                {
                    var criteria = new SearchCriteriaViewModel();
                    model.Criteria.Add(criteria);
                    view.AddCriteria(criteria, 0);
                }

                model.IsNew = false;
            }
            else
            {
                // A reopened form (or one whose model a Progress row filled) rebuilds the view
                // rows from the kept model, passing each row's index.
                for (var cindex = 0; cindex < model.Criteria.Count; cindex++)
                {
                    view.AddCriteria(model.Criteria[cindex], cindex);
                }

                model.AddEnabled = model.Criteria.Count < MaxCriteria;
            }

            // Done after both branches because a reopened model may already hold a display name
            // that was never localized in this session.
            model.SelectedDisplayText = GetResourceString(model.SelectedDisplay);
            // The view becomes the model's synchronizer before it becomes the DataContext.
            // DisposeManaged later swaps in NullSynchronizer.
            model.Synchronizer = view;
            view.DataContext = model;
            view.Display();
        }

        #endregion


        #region Privates

        public void OnAdd(object sender, EventArgs e)
        {
            // Passing null means nothing is preselected. If the dialog is cancelled, no row is
            // added.
            var searchBy = SelectSearchBy(null);

            if (!string.IsNullOrEmpty(searchBy))
            {
                AddCriteria(searchBy);
            }
        }

        /// <summary>
        /// Handles a service chosen from the results. When it has not been serviced, its id is
        /// stored under StartServiceId, and the call passes whether that key already exists. The
        /// app then switches to the Read Route page. The form closes in both cases.
        /// </summary>
        private void OnChangeDisplayedService(ChangeDisplayedService msg)
        {
            if (!msg.Serviced)
            {
                dataService.AddMetaData("StartServiceId", msg.ServiceId.ToString(), dataService.GetMetaData().ContainsKey("StartServiceId"));
                mediator.Publish(new ChangePage("Read Route"));
            }
            view.Close();
        }

        /// <summary>
        /// Removes the row from the model and the view at the same index. The count has just gone
        /// down, so Add is turned back on.
        /// </summary>
        private void OnDelete(object sender, EventArgs<int> e)
        {
            model.Criteria.RemoveAt(e.Value);
            view.DeleteCriteria(e.Value);
            model.AddEnabled = true;
        }

        /// <summary>
        /// Lets the user change a row's search-by, with the current name preselected. The updater
        /// resets the old selection, operator or options to the new kind.
        /// </summary>
        private void OnExpandSearchBy(object sender, EventArgs<int> e)
        {
            var criteria = model.Criteria[e.Value];

            var searchBy = SelectSearchBy(criteria.SearchBy);

            if (!string.IsNullOrEmpty(searchBy))
            {
                criteria.SearchByColor = System.Drawing.SystemColors.ControlLight;
                criteria.SearchBy = searchBy;
                criteria.SearchByText = GetResourceString(searchBy);
                criteria.SelectionColor = System.Drawing.SystemColors.ControlLight;
                criteria.TextColor = System.Drawing.SystemColors.ControlLight;

                searchByUpdaters[searchBy](criteria);
            }
        }

        /// <summary>
        /// The current option is found with object.Equals, so boxed integers and strings match by
        /// value. A cancelled dialog leaves the row unchanged.
        /// </summary>
        private void OnExpandSelection(object sender, EventArgs<int> e)
        {
            var criteria = model.Criteria[e.Value];

            var item = selectionDialogDisplayer.Select<SelectionOption>(view, Resources.Resources.Select_Value, criteria.SelectionOptions, criteria.SelectionOptions.FirstOrDefault(option => Equals(option.Value, criteria.SelectionValue)));
            if (item != null)
            {
                criteria.SelectionColor = System.Drawing.SystemColors.ControlLight;
                criteria.Selection = item.Text;
                criteria.SelectionValue = item.Value;
            }
        }

        /// <summary>
        /// Clears every row and the saved-search link, then reseeds just like a new form.
        /// </summary>
        private void OnReset(object sender, EventArgs e)
        {
            model.WasLoadedFromSavedSearch = false;
            model.SelectedSearch = Resources.Resources.Select_Saved;

            // Index 0 is removed each time because the remaining rows shift down. View and model
            // are removed in step so their indexes stay aligned.
            while (model.Criteria.Count > 0)
            {
                view.DeleteCriteria(0);
                model.Criteria.RemoveAt(0);
            }

            // Checks both that counts exist and that the top name is still a key. AddCriteria
            // would throw on a name missing from the table.
            if (settings.SearchByCounts.Any()
                && searchByUpdaters.ContainsKey(settings.SearchByCounts.OrderByDescending(item => item.Value).First().Key))
            {
                var search = settings.SearchByCounts.OrderByDescending(item => item.Value).First();

                AddCriteria(search.Key);
            }
            else
            {
                var criteria = new SearchCriteriaViewModel();
                view.AddCriteria(criteria, model.Criteria.Count);
                model.Criteria.Add(criteria);
                model.AddEnabled = true;
            }
        }

        /// <summary>
        /// Saves the current rows and display under a name the user enters. The name is prefilled
        /// when the form came from a saved search.
        /// </summary>
        private void OnSave(object sender, EventArgs e)
        {
            var name = string.Empty;

            var dialog = textEntryDialog();
            name = dialog.ShowOn(view, Resources.Resources.Search_Name, Resources.Resources.Enter_Search_Name, model.WasLoadedFromSavedSearch ? model.SelectedSearch : string.Empty);
            // An empty name, for example from a cancelled dialog, saves nothing.
            if (!string.IsNullOrEmpty(name))
            {
                // Names match without regard to case, so saving as "route a" over "Route A"
                // replaces that search's view and criteria instead of adding a second entry.
                var search = savedSearches.Searches.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));
                if (search == null)
                {
                    search = new SavedSearch();
                    search.Name = name;
                    savedSearches.Searches.Add(search);
                }

                search.View = model.SelectedDisplay;
                search.Criteria = model.TransformCriteriaViewModel();

                // Writes the whole list back through SavedSearches.Save, with the view passed in.
                savedSearches.Save(view);

                model.SelectSearchVisible = true;
            }
        }

        /// <summary>
        /// The model runs the search and may show messages through the text dialog. A null result
        /// means nothing is displayed. Otherwise the results go to the container's display
        /// registered under SelectedDisplay.
        /// </summary>
        private void OnSearch(object sender, EventArgs e)
        {
            var results = model.Search(dataService, settings, textDialogDisplayer, view);
            if (results != null)
            {
                container.GetInstance<ISearchResultsDisplay>(model.SelectedDisplay).Display(results);
            }
        }

        /// <summary>
        /// Opens the saved-search list only when it has entries. A chosen search replaces all rows
        /// and the selected display.
        /// </summary>
        private void OnSelectSearch(object sender, EventArgs e)
        {
            if (savedSearches.Searches.Count > 0)
            {
                using (var presenter = savedSearchListPrsenter())
                {
                    var search = presenter.Display(savedSearches);
                    if (search != null)
                    {
                        model.WasLoadedFromSavedSearch = true;
                        model.SelectedSearch = (savedSearches.Searches.Count > 0) ? search.Name : Resources.Resources.Select_Search;

                        while (model.Criteria.Count > 0)
                        {
                            view.DeleteCriteria(0);
                            model.Criteria.RemoveAt(0);
                        }

                        // The Join keeps only saved criteria whose SearchBy is still a key, and it
                        // yields rows in the table's order, not the saved order. In the lambda the
                        // first parameter is the table entry and the second is the saved
                        // criterion.
                        model.Criteria = searchByUpdaters
                        .Join(search.Criteria,
                              outer => outer.Key,
                              inner => inner.SearchBy,
                              (inner, outer) =>
                              {
                                  var criteria = new SearchCriteriaViewModel();
                                  criteria.SearchBy = outer.SearchBy;
                                  // The updater runs first to set visibility, labels and options,
                                  // and the saved values written after it replace the values it
                                  // cleared.
                                  inner.Value(criteria);
                                  criteria.SearchByText = GetResourceString(outer.SearchBy);
                                  criteria.SearchByValue = outer.SearchByValue;
                                  criteria.Selection = outer.Selection;
                                  criteria.SelectionValue = outer.SelectionValue;
                                  criteria.Text = outer.Text;

                                  return criteria;
                              }).ToList();

                        for (var cindex = 0; cindex < model.Criteria.Count; cindex++)
                        {
                            view.AddCriteria(model.Criteria[cindex], cindex);
                        }

                        model.SelectedDisplay = search.View;
                        model.SelectedDisplayText = GetResourceString(search.View);
                    }

                    // Recomputed after the list dialog closes, whether or not a search was chosen.
                    model.SelectSearchVisible = (savedSearches.Searches.Count > 0);
                }
            }
        }

        /// <summary>
        /// Offers every display registered for ISearchResultsDisplay under its localized name, with
        /// the current one preselected. A cancelled dialog keeps the current display.
        /// </summary>
        private void OnSelectView(object sender, EventArgs e)
        {
            var views = container.Model.Get(typeof(ISearchResultsDisplay)).Keys.Select(item =>new FieldItem<string>(item, GetResourceString(item))).ToList();
            var display = selectionDialogDisplayer.Select(view, Resources.Resources.Select_View_Type, views, views.FirstOrDefault(item => item.Value == model.SelectedDisplay));

            if (display != null)
            {
                model.SelectedDisplay = display.Value;
                model.SelectedDisplayText = GetResourceString(display.Value);
            }
        }

        /// <summary>
        /// Lists every key in searchByUpdaters by use count, highest first, and then by name. For
        /// example, Route 4, Unread 4 and Skipped 1 appear as Route, Unread, Skipped. Returns the
        /// chosen key, or null when the dialog returns nothing.
        /// </summary>
        private string SelectSearchBy(string initialSelection)
        {
            var searchBys = searchByUpdaters.OrderByDescending(item => settings.SearchByCounts[item.Key]).ThenBy(item => item.Key).Select(item =>
                new FieldItem<string>(item.Key, GetResourceString(item.Key))).ToList();

            var selection = selectionDialogDisplayer.Select(view, Resources.Resources.Search_By, searchBys, searchBys.FirstOrDefault(item => item.Value == initialSelection));
            if (selection != null)
            {
                return selection.Value;
            }

            return null;
        }

        /// <summary>
        /// Looks up the sanitized key in the resources for the current culture. If the lookup gives
        /// null or an empty string, the key itself is returned, so a display field label with no
        /// resource shows as the raw label.
        /// </summary>
        private string GetResourceString(string key)
        {
            var value = Resources.Resources.ResourceManager.GetString(ResourceManagerExtensions.SanitizeResourceKey(key), Resources.Resources.Culture);

            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }

            return key;
        }

        #endregion


        #region BasePresenter

        /// <summary>
        /// Undoes the constructor's wiring so that neither the mediator nor the view keeps calling
        /// this presenter, then disposes the view.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (this.mediator != null)
            {
                this.mediator.Unsubscribe<ChangeDisplayedService>(OnChangeDisplayedService);
            }
            if (this.view != null)
            {
                this.view.Add -= OnAdd;
                this.view.Delete -= OnDelete;
                this.view.ExpandSearchBy -= OnExpandSearchBy;
                this.view.ExpandSelection -= OnExpandSelection;
                this.view.ValueTextChanged -= OnValueTextChanged;
                this.view.Reset -= OnReset;
                this.view.Save -= OnSave;
                this.view.Search -= OnSearch;
                this.view.SelectSearch -= OnSelectSearch;
                this.view.SelectView -= OnSelectView;

                this.view.SafeDispose();
                this.view = null;
            }

            if (this.dataService != null)
            {
                this.dataService = null;
            }
            if (this.model != null)
            {
                // Points the model at NullSynchronizer so later model changes no longer reach the
                // disposed view.
                this.model.Synchronizer = NullSynchronizer.Instance;
                this.model = null;
            }
        }
        #endregion
    }
}
