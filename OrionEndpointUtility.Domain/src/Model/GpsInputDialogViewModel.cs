/*
 * Holds the bindable state of a GPS entry dialog: a pair of nullable coordinates, a status line, a
 * title and five boolean switches. Each value lives in a private field and is exposed through a
 * property whose setter passes the field by reference, the new value and the property's name to
 * the inherited Set. The name string in each setter equals the name of its property, so renaming a
 * property means changing its string as well. No property reads or changes another, so any rules
 * about which switches go together are kept by whatever code sets them.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
	public class GpsInputDialogViewModel : SynchronizedBaseEntity
	{
        #region Private Fields

        private bool editEnabled;
        /// <summary>
        /// Nullable, so an absent coordinate is kept distinct from 0.0, which is itself a valid
        /// latitude.
        /// </summary>
        private double? latitude;
        private bool lockInEnabled;
        /// <summary>
        /// Nullable for the same reason as latitude; each coordinate can be null on its own,
        /// independent of the other.
        /// </summary>
        private double? longitude;
        private bool manualEntry;
        private bool programEnabled;
        private string statusText;
        private string title;
        private bool valueLockedIn;

        #endregion Private Fields

        #region Public Properties

        public bool EditEnabled
        {
            get
            {
                return this.editEnabled;
            }

            set
            {
                this.Set(ref this.editEnabled, value, "EditEnabled");
            }
        }

        public double? Latitude
        {
            get
            {
                return this.latitude;
            }

            set
            {
                this.Set(ref this.latitude, value, "Latitude");
            }
        }

        public bool LockInEnabled
        {
            get
            {
                return this.lockInEnabled;
            }

            set
            {
                this.Set(ref this.lockInEnabled, value, "LockInEnabled");
            }
        }

        public double? Longitude
        {
            get
            {
                return this.longitude;
            }

            set
            {
                this.Set(ref this.longitude, value, "Longitude");
            }
        }

        public bool ManualEntry
        {
            get
            {
                return this.manualEntry;
            }

            set
            {
                this.Set(ref this.manualEntry, value, "ManualEntry");
            }
        }

        public bool ProgramEnabled
        {
            get
            {
                return this.programEnabled;
            }

            set
            {
                this.Set(ref this.programEnabled, value, "ProgramEnabled");
            }
        }

        public string StatusText
        {
            get
            {
                return this.statusText;
            }

            set
            {
                this.Set(ref this.statusText, value, "StatusText");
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
                this.Set(ref this.title, value, "Title");
            }
        }

        public bool ValueLockedIn
        {
            get
            {
                return this.valueLockedIn;
            }

            set
            {
                this.Set(ref this.valueLockedIn, value, "ValueLockedIn");
            }
        }

        #endregion Public Properties
	}
}
