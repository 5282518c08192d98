/*
 * Holds the bindable state of a route-selection form: the list of routes, the selected index, and
 * the label, visibility and enabled state of one action button. The constructor copies the routes
 * into a list and derives the button state from the first route. UpdateActionButtons can be called
 * again later with another route.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using CalvaVo.FieldSoftware.RouteReading.Presenter;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// The view model for <see cref="SelectRouteFormPresenter"/>
    /// </summary>
    public class SelectRouteFormViewModel : SynchronizedBaseEntity
    {
        private bool actionEnabled;
        private string actionText;
        private bool actionVisible;
        private IList<Route> routeDataSource;
        private int selectedIndex;

        public SelectRouteFormViewModel(IEnumerable<Route> routes)
            : base()
        {
            // ToList copies the sequence, so later changes to the caller's collection do not reach
            // this list; a null sequence throws here.
            this.RouteDataSource = routes.ToList();

            // With no routes, first is null and UpdateActionButtons leaves the button fields at
            // their defaults: disabled, with no text.
            var first = this.RouteDataSource.FirstOrDefault();
            this.UpdateActionButtons(first);
        }

        public bool ActionEnabled
        {
            get { return this.actionEnabled; }
            set { this.Set(ref this.actionEnabled, value, "ActionEnabled"); }
        }

        public string ActionText
        {
            get { return this.actionText; }
            set { this.Set(ref this.actionText, value, "ActionText"); }
        }

        public bool ActionVisible
        {
            get { return this.actionVisible; }
            set { this.Set(ref this.actionVisible, value, "ActionVisible"); }
        }

        public IList<Route> RouteDataSource
        {
            get { return this.routeDataSource; }
            set { this.Set(ref this.routeDataSource, value, "RouteDataSource"); }
        }

        /// <summary>
        /// Unlike the other properties, Selected is a plain auto-property that does not go through
        /// Set.
        /// </summary>
        public Route Selected { get; set; }

        public int SelectedIndex
        {
            get { return this.selectedIndex; }
            set { this.Set(ref this.selectedIndex, value, "SelectedIndex"); }
        }

        /// <summary>
        /// Updates the action buttons for the model
        /// </summary>
        /// <param name="route">The route to populate the model witih</param>
        public void UpdateActionButtons(Route route)
        {
            // Set the view model
            if (route != null)
            {
                // The button is enabled while some services remain: 12 total and 9 complete gives
                // true, while 12 and 12 gives false.
                this.ActionEnabled = route.TotalServices != route.CompelteServices;
                // The ?? operator binds tighter than ?:, so a null MarkedAsComplete counts as
                // false and the text offers to mark the route complete.
                this.ActionText = route.MarkedAsComplete ?? false ? Domain.Properties.Resources.Remove_Mark_As_Complete_Button : Domain.Properties.Resources.Mark_As_Complete_Button;
            }
        }
    }
}
