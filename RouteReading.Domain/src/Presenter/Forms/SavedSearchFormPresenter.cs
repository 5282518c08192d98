/*
 * Shows saved searches in a form, most-used first and then by name, and returns the one the user
 * picks. Display must run before any delete, because it fills the sorted list and the collection
 * reference that the delete handler uses. A confirmed delete removes the entry from both, saves,
 * and either closes the form or redraws it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter.Forms
{
    public class SavedSearchFormPresenter : CalvaVo.FieldSoftware.Presenter.BasePresenter
    {
        private ISavedSearchForm view;
        private ITextDialogDisplayer textDialogDisplayer;
        private RouteReadingSettings settings;
        private SavedSearches savedSearches;
        private IList<SavedSearch> savedSearchesList;

        public SavedSearchFormPresenter(ISavedSearchForm view, ITextDialogDisplayer textDialogDisplayer, RouteReadingSettings settings)
        {
            this.view = view;
            this.textDialogDisplayer = textDialogDisplayer;
            this.settings = settings;

            view.Delete += OnDelete;
        }

        private void OnDelete(object sender, EventArgs<int> e)
        {
            if (this.textDialogDisplayer.ShowOn(view, string.Format(Resources.Are_you_sure_you_want_to_delete_saved_search, savedSearchesList[e.Value].ToString()), Resources.Confirm_Deletetion, TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                // The sorted list and the stored collection are in different orders. The stored
                // index is therefore found by comparing each stored Name with the selected entry's
                // ToString text.
                var itemIndex = savedSearches.Searches.FindIndex(item => item.Name == savedSearchesList[e.Value].ToString());

                // Removal from the sorted list happens after the lookup above, because that lookup
                // still reads the selected entry by position.
                savedSearchesList.RemoveAt(e.Value);
                savedSearches.Searches.RemoveAt(itemIndex);

                savedSearches.Save(view);

                // Deleting the last search closes the form. Otherwise the view is redrawn over the
                // shortened list it already holds.
                if (savedSearches.Searches.Count == 0)
                {
                    view.Close();
                }
                else
                {
                    view.Invalidate();
                }
            }
        }

        public SavedSearch Display(SavedSearches savedSearches)
        {
            this.savedSearches = savedSearches;
            // Highest use count comes first, and ties fall back to alphabetical order. For
            // example, searches B and A both with 3 uses come out as A then B.
            this.savedSearchesList = this.savedSearches.Searches.OrderByDescending(item => this.settings.SavedSearchCounts[item.Name]).ThenBy(item => item.Name).ToList();
            view.DataContext = this.savedSearchesList;

            if (!view.Display())
            {
                return null;
            }

            // SelectedItemIndex refers to the sorted list, the same list given to the view as its
            // data context.
            return savedSearchesList[view.SelectedItemIndex];
        }

        protected override void DisposeManaged()
        {
            if (view != null)
            {
                // The handler is unhooked before disposal so the view no longer calls back into
                // this presenter.
                view.Delete -= OnDelete;
                this.view.SafeDispose();
                view = null;
            }
        }
    }
}
