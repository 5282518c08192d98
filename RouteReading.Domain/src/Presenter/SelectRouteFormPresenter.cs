/*
 * Lets the user pick a route from the data service's list and, when settings allow, toggle a
 * route's marked-as-complete flag. The constructor fills a SelectRouteFormViewModel with the
 * routes and wires three view events. Each handler uses model.SelectedIndex to find the route in
 * model.RouteDataSource. Display shows the view and then returns model.Selected, which only
 * OnSelect assigns. Toggling asks for confirmation, updates the in-memory route and action
 * buttons, then writes the flag through the data service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class SelectRouteFormPresenter : BasePresenter
    {
        #region Class Global Members

        private ISelectRouteForm view;
        private IRouteReadingDataService dataService;
        private ITextDialogDisplayer textDialogDisplayer;
        private SelectRouteFormViewModel model;

        #endregion

        #region Constructor

        /// <summary>
        /// Routes are read once, here. ActionVisible comes from settings.CanMarkRoutesComplete, and
        /// the view is set as the model's Synchronizer before it becomes the view's DataContext.
        /// </summary>
        public SelectRouteFormPresenter(ISelectRouteForm view, IRouteReadingDataService dataService, ITextDialogDisplayer textDialogDisplayer, RouteReadingSettings settings)
        {
            this.view = view;
            this.dataService = dataService;
            this.textDialogDisplayer = textDialogDisplayer;

            model = new SelectRouteFormViewModel(dataService.GetRoutes());
            model.ActionVisible = settings.CanMarkRoutesComplete; 
            model.Synchronizer = view;

            this.view.DataContext = model;

            view.Select += OnSelect;
            view.SelectionChanged += OnSelectionChanged;
            view.ToggleMarkAsComplete += OnToggleMarkAsComplete;			
        }

        # endregion

        #region Public Methods

        /// <summary>
        /// Displays a form to the user, allowing them to select a
        /// route from a list.
        /// </summary>
        /// <returns>The selected route or null if none selected.</returns>
        public Route Display()
        {
            // model.Selected is read right after view.Display returns. It holds a route only if
            // OnSelect ran with a row selected before that point.
            view.Display();

            return model.Selected;
        }

        #endregion

        #region Private Event Handlers

        private void OnSelect(object sender, System.EventArgs e)
        {
            // With no row selected, Selected keeps its previous value, but the view still closes.
            if (model.SelectedIndex != -1)
            {
                model.Selected = model.RouteDataSource[model.SelectedIndex];
            }

            view.Close();
        }

        private void OnSelectionChanged(object sender, System.EventArgs e)
        {
            // -1 means no row is selected; the action buttons are left as they are.
            if (model.SelectedIndex == -1)
            {
                return;
            }

            // SelectedIndex indexes RouteDataSource directly, so the view's rows and this list
            // must stay in the same order.
            var selectedRoute = model.RouteDataSource[model.SelectedIndex];

            model.UpdateActionButtons(selectedRoute);
        }

        private void OnToggleMarkAsComplete(object sender, System.EventArgs e)
        {
            if (model.SelectedIndex == -1)
            {
                return;
            }

            var selectedRoute = model.RouteDataSource[model.SelectedIndex];

            var route = selectedRoute;

            // A null MarkedAsComplete counts as false: the mark confirmation is shown, and Yes
            // sets the flag to true. A true flag shows the removal text instead, and Yes sets it
            // to false.
            if (textDialogDisplayer.ShowOn(view,
                route.MarkedAsComplete.GetValueOrDefault() ? Resources.Remove_Mark_As_Complete_Confirmation_Text : Resources.Mark_As_Complete_Confirmation_Text,
                route.MarkedAsComplete.GetValueOrDefault() ? Resources.Remove_Mark_As_Complete_Confirmation_Caption : Resources.Mark_As_Complete_Confirmation_Caption,
                TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                route.MarkedAsComplete = !route.MarkedAsComplete.GetValueOrDefault();
                model.UpdateActionButtons(selectedRoute);

                // The route object and the buttons are changed before ExecuteUpdate runs, so they
                // stay toggled if the update throws. The call passes "Route", the route's Id and a
                // MarkedAsComplete key/value pair.
                dataService.ExecuteUpdate("Route", route.Id, new KeyValuePair<string, object>("MarkedAsComplete", route.MarkedAsComplete));
            }
        }

        # endregion

        #region Protected Methods

        /// <summary>
        /// Unhooks Select and ToggleMarkAsComplete, then disposes and drops the view and drops the
        /// data service. The null checks make a repeated call skip these steps.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (view != null)
            {
                view.Select -= OnSelect;
                view.ToggleMarkAsComplete -= OnToggleMarkAsComplete;

                view.SafeDispose();
                view = null;
            }

            if (dataService != null)
            {
                dataService = null;
            }
        }
        #endregion
    }
}
