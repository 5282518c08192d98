/*
 * Holds the state of a search form: a list of criteria rows, the chosen saved search and the
 * display mode. Search checks every row, turns the rows into service criteria through
 * TransformCriteriaViewModel, adds to the usage counters in the settings and saves them, then
 * queries the data service. Invalid input, an empty result and any exception are each reported in
 * a dialog through the supplied synchronizer, and the method then returns null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    using Properties = CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
    public class SearchCriteriaFormViewModel : SynchronizedBaseEntity
    {
        private bool addEnabled;

        private List<SearchCriteriaViewModel> criteria;

        private string selectedDisplay;
        private string selectedDisplayText;
        /// <summary>
        /// Holds the resource text Select_Saved while no saved search is chosen; Search compares
        /// against that text to decide whether a saved-search counter is increased.
        /// </summary>
        private string selectedSearch;

        private bool selectSearchVisible;

        public bool IsNew { get; set; }

        public SearchCriteriaFormViewModel()
        {
            addEnabled = true;

            criteria = new List<SearchCriteriaViewModel>();
            SelectedSearch = Properties.Resources.Select_Saved;
            IsNew = true;

            // SelectedDisplay keeps the fixed key "Grid", while SelectedDisplayText carries the
            // localized label shown for it.
            SelectedDisplay = "Grid";
            SelectedDisplayText = Properties.Resources.Grid;
        }

        public bool AddEnabled
        {
            get { return addEnabled; }
            set { Set(ref addEnabled, value, "AddEnabled"); }
        }

        public List<SearchCriteriaViewModel> Criteria
        {
            get { return criteria; }
            set { Set(ref criteria, value, "Criteria"); }
        }

        public bool WasLoadedFromSavedSearch { get; set; }

        public string SelectedDisplay
        {
            get { return selectedDisplay; }
            set { Set(ref selectedDisplay, value, "SelectedDisplay"); }
        }

        public string SelectedDisplayText
        {
            get { return selectedDisplayText; }
            set { Set(ref selectedDisplayText, value, "SelectedDisplayText"); }
        }

        public string SelectedSearch
        {
            get { return selectedSearch; }
            set { Set(ref selectedSearch, value, "SelectedSearch"); }
        }

        public bool SelectSearchVisible
        {
            get { return selectSearchVisible; }
            set { Set(ref selectSearchVisible, value, "SelectSearchVisible"); }
        }

        /// <summary>
        /// Builds one ServiceSearchCriteria per row, in row order, copying the row's five fields
        /// into it.
        /// </summary>
        public List<ServiceSearchCriteria> TransformCriteriaViewModel()
        {
            return Criteria.Select(item => new ServiceSearchCriteria()
                                           {
                                               SearchBy = item.SearchBy,
                                               SearchByValue = item.SearchByValue,
                                               Selection = item.Selection,
                                               SelectionValue = item.SelectionValue,
                                               Text = item.Text
                                           }).ToList();
        }

        public IList<ServiceSearchResult> Search(IRouteReadingDataService dataService, RouteReadingSettings settings, CalvaVo.FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer)
        {
            IList<ServiceSearchResult> serviceMatches = null;

            if (Criteria.Count > 0)
            {
                // ToList makes ValidateCriteria run on every row before All is checked, so every
                // invalid row gets its red marking. Calling All directly on the projection would
                // stop at the first invalid row and leave later rows unmarked.
                var validationResults = Criteria.Select(item => ValidateCriteria(item)).ToList();

                if (validationResults.All(item => item == true))
                {
                    try
                    {
                        var serviceSearchCriterias = TransformCriteriaViewModel();
                        // Each criterion adds one to the counter for its SearchBy value, so two
                        // rows with the same SearchBy add two.
                        foreach (var serviceSearchCriteria in serviceSearchCriterias)
                        {
                            settings.SearchByCounts[serviceSearchCriteria.SearchBy] = settings.SearchByCounts[serviceSearchCriteria.SearchBy] + 1;
                        }

                        // No saved-search counter is increased while SelectedSearch still holds
                        // the Select_Saved placeholder text.
                        if (!string.Equals(SelectedSearch, Properties.Resources.Select_Saved))
                        {
                            settings.SavedSearchCounts[SelectedSearch] = settings.SavedSearchCounts[SelectedSearch] + 1;
                        }

                        // The counters are saved before the query runs, so they count attempts
                        // even when the search finds nothing or throws.
                        settings.Save();

                        serviceMatches = dataService.Search(serviceSearchCriterias);

                        if (serviceMatches == null || serviceMatches.Count == 0)
                        {
                            // An empty result is turned into null, so the caller has one value
                            // meaning no results, the same value it gets for invalid input or an
                            // error.
                            serviceMatches = null;
                            // Each row's text is joined with a new line plus an indented dash, so
                            // two rows give two indented "- " lines. The same delimiter is also
                            // passed as a format argument.
                            var delim = System.Environment.NewLine + "    - ";
                            textDialogDisplayer.ShowOn(synchronizer, string.Format(Properties.Resources.No_services_found, delim,
                                                                                   Criteria.Select(item => item.ToString()).DelimitStrings(delim)),
                                                       Properties.Resources.No_Service_Found);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The new line, the message and the stack trace go into the error
                        // resource's format. Whichever step threw, serviceMatches is null at this
                        // point, so the method returns null.
                        textDialogDisplayer.ShowOn(synchronizer, string.Format(Properties.Resources.An_unexpected_error_was_encountered_searching, System.Environment.NewLine, ex.Message, ex.StackTrace), Properties.Resources.Unexpected_Error_Encountered);
                    }
                }
                else
                {
                    textDialogDisplayer.ShowOn(synchronizer, Properties.Resources.Invalid_Search_criteria, Properties.Resources.Invalid_Criteria);
                }
            }
            else
            {
                // An empty criteria list gets the same dialog as invalid rows.
                textDialogDisplayer.ShowOn(synchronizer, Properties.Resources.Invalid_Search_criteria, Properties.Resources.Invalid_Criteria);
            }

            return serviceMatches;
        }

        /// <summary>
        /// Checks one row and colors only its first failing part red: first a SearchBy still equal
        /// to "Select Criteria" (compared case-insensitively), then an empty visible Selection,
        /// then empty visible Text. Hidden fields are not required. This method only sets red and
        /// never restores a color.
        /// </summary>
        private bool ValidateCriteria(SearchCriteriaViewModel item)
        {
            bool orderValidation = true;

            if (string.Equals(item.SearchBy, "Select Criteria", StringComparison.OrdinalIgnoreCase))
            {
                item.SearchByColor = Color.Red;
                orderValidation = false;
            }
            else if (string.IsNullOrEmpty(item.Selection) && item.SelectionVisible)
            {
                item.SelectionColor = Color.Red;
                orderValidation = false;
            }
            else if (string.IsNullOrEmpty(item.Text) && item.TextVisible)
            {
                item.TextColor = Color.Red;
                orderValidation = false;
            }

            return orderValidation;
        }
    }
}
