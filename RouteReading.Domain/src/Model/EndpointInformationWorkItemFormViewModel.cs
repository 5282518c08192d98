/*
 * Holds the state of an endpoint information form: the service shown, its title, a profile
 * interval as text, whether endpoint time is synchronized and whether actions are enabled, with
 * every setter going through the base class's Set.
 */
using CalvaVo.FieldSoftware.RouteReading;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    /// <summary>
    /// View model for the endpoint information work item. Actions start enabled.
    /// </summary>
    public class EndpointInformationWorkItemFormViewModel : SynchronizedBaseEntity
    {
        private bool actionsEnabled;
        private Service currentService;
        private bool endpointTimeSynchronized;
        private string profileInteval;
        private string title;

        public EndpointInformationWorkItemFormViewModel()
        {
            // The other fields keep their defaults, so EndpointTimeSynchronized starts false and
            // CurrentService, ProfileInteval and Title stay null until assigned.
            this.actionsEnabled = true;
        }

        public bool ActionsEnabled
        {
            get
            {
                return this.actionsEnabled;
            }

            set
            {
                this.Set(ref this.actionsEnabled, value);
            }
        }

        public Service CurrentService
        {
            get
            {
                return this.currentService;
            }

            set
            {
                this.Set(ref this.currentService, value);
            }
        }

        public bool EndpointTimeSynchronized
        {
            get
            {
                return this.endpointTimeSynchronized;
            }

            set
            {
                this.Set(ref this.endpointTimeSynchronized, value);
            }
        }

        public string ProfileInteval
        {
            get
            {
                return this.profileInteval;
            }

            set
            {
                // Only this setter passes the property name as a string, so keep it in step with
                // the property if either is renamed.
                this.Set(ref this.profileInteval, value, "ProfileInteval");
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.Set(ref this.title, value);
            }
        }
    }
}
