/*
 * Holds the bindable values of a historical data summary form: three strings describing the
 * reading interval and the oldest and newest readings, four alarm flags, a title and a quantity.
 * Every setter passes its backing field by reference to the inherited Set, so the base entity
 * decides how the field is stored and what is raised on change.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class HistoricalDataSummaryFormViewModel : SynchronizedBaseEntity
    {
        /// <summary>
        /// The four flags (device error, leak, reverse flow, tamper) start false until a caller
        /// sets them.
        /// </summary>
        public bool DeviceError
        {
            get { return this.deviceError; }
            set { this.Set(ref this.deviceError, value); }
        }

        public string Interval
        {
            get { return this.interval; }
            set { this.Set(ref this.interval, value); }
        }

        public bool Leak
        {
            get { return this.leak; }
            set { this.Set(ref this.leak, value); }
        }

        public string NewestReading
        {
            get { return this.newestReading; }
            set { this.Set(ref this.newestReading, value); }
        }

        public string OldestReading
        {
            get { return this.oldestReading; }
            set { this.Set(ref this.oldestReading, value); }
        }

        public bool ReverseFlow
        {
            get { return this.reverseFlow; }
            set { this.Set(ref this.reverseFlow, value); }
        }

        public bool Tamper
        {
            get { return this.tamper; }
            set { this.Set(ref this.tamper, value); }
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

        /// <summary>
        /// Starts at zero until set.
        /// </summary>
        public int Quantity
        {
            get
            {
                return this.quantity;
            }

            set
            {
                this.Set(ref this.quantity, value);
            }
        }

        /// <summary>
        /// The properties are the only code here that reads or writes these fields. The strings
        /// stay null until assigned.
        /// </summary>
        private bool deviceError;
        private string interval;
        private bool leak;
        private string newestReading;
        private string oldestReading;
        private bool reverseFlow;
        private bool tamper;
        private string title;
        private int quantity;
    }
}
