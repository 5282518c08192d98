/*
 * Holds the RF detection page's bound state: the serial number entered, the status text, and
 * whether the Start button is enabled and whether it is shown. Each property is a plain field
 * behind a setter that goes through the base class's Set, passing the property's own name.
 */
namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Model
{
    /// <summary>
    /// The RF detection page's fields: the endpoint serial number typed in, the status text and
    /// the Start button's state.
    /// </summary>
    public class RFDetectionPageViewModel : SynchronizedBaseEntity
    {
        private string serialNumber;
        private string status;
        private bool startEnabled;
        private bool startVisible;

        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }

            set
            {
                // The name string passed to Set is the name the change is reported under, so it
                // must stay equal to the property's name if the property is renamed.
                this.Set(ref this.serialNumber, value, "SerialNumber");
            }
        }

        public string Status
        {
            get
            {
                return this.status;
            }

            set
            {
                this.Set(ref this.status, value, "Status");
            }
        }

        public bool StartEnabled
        {
            get
            {
                return this.startEnabled;
            }

            set
            {
                this.Set(ref this.startEnabled, value, "StartEnabled");
            }
        }

        public bool StartVisible
        {
            get
            {
                return this.startVisible;
            }

            set
            {
                this.Set(ref this.startVisible, value, "StartVisible");
            }
        }
    }
}
