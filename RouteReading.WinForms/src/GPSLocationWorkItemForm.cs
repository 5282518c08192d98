namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;
    using CalvaVo.FieldSoftware.View;
    using Properties = CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

    /// <summary>
    /// Form for displaying and updating GPS Location.
    /// </summary>
    public partial class GPSLocationWorkItemForm : BaseForm, IGPSLocationWorkItemForm
    {
        /// <summary>
        /// String constant storing the key for the StoreGps event.
        /// </summary>
        private const string storeGpsKey = "GPSLocationWorkItemForm.StoreGps";

        /// <summary>
        /// Initializes a new instance of the <see cref="GPSLocationWorkItemForm"/> class.
        /// </summary>
        public GPSLocationWorkItemForm()
        {
            this.InitializeComponent();
            // This must follow InitializeComponent, which creates the Ok item. It overrides the
            // item's resource text.
            this.Ok.Text = Properties.Resources.Ok;

            // Bind visibility properties of capture gps button and value labels to datacontext.
            this.DataBindings.Add("CaptureGpsVisible", this.bsDataContext, "CaptureGpsVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("ManualEntryEnabled", this.bsDataContext, "ManualEntryEnabled", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("StoreGpsVisible", this.bsDataContext, "StoreGpsVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("Title", this.bsDataContext, "Title", true, DataSourceUpdateMode.Never);

            // With update mode Never, the checkbox never writes back on its own. The handler below
            // writes the ticked state to ManualEntryEnabled, but only while the checkbox is shown,
            // which StoreGpsVisible controls.
            Binding manualEntryBinding = new Binding("Checked", this.bsDataContext, "ManualEntryEnabled", true, DataSourceUpdateMode.Never);
            this.cbManualEntry.CheckStateChanged += (sender, args) =>
            {
                if (this.cbManualEntry.Visible)
                {
                    manualEntryBinding.WriteValue();
                }
            };

            this.cbManualEntry.DataBindings.Add(manualEntryBinding);
            this.txtLatitude.KeyPress += this.OnlyAllowDigits;
            this.txtLongitude.KeyPress += this.OnlyAllowDigits;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Capture Gps button and value labels are to be shown.
        /// </summary>
        public bool CaptureGpsVisible
        {
            get { return this.btnCapture.Visible; }
            set
            {
                // The capture button and the not-set label take the place of the latitude and
                // longitude value labels. Exactly one of the two sets is visible.
                this.btnCapture.Visible = value;
                this.lblNotSet.Visible = value;
                this.lblLatitude.Visible = !value;
                this.lblLatitudeValue.Visible = !value;
                this.lblLongitude.Visible = !value;
                this.lblLongitudeValue.Visible = !value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the manual entry is to be enabled.
        /// </summary>
        public bool ManualEntryEnabled
        {
            // Both text boxes are always set together, so the latitude box stands for the pair.
            get { return this.txtLatitude.Visible; }
            set
            {
                this.txtLatitude.Visible = value;
                this.txtLongitude.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [store GPS visible].
        /// </summary>
        public bool StoreGpsVisible
        {
            get { return this.btnStore.Visible; }
            set
            {
                // Hiding the checkbox here also stops the constructor's handler from writing its
                // state back.
                this.btnStore.Visible = value;
                this.cbManualEntry.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get { return this.batteryTitleBar.Text; }
            set { this.batteryTitleBar.Text = value; }
        }

        /// <summary>
        /// Validation routine for decimal formatted-lat/long values.
        /// </summary>
        /// <param name="sender">The Sender.</param>
        /// <param name="e">The event args.</param>
        private void OnlyAllowDigits(object sender, KeyPressEventArgs e)
        {
            // Control keys, the current culture's negative sign and its decimal separator pass;
            // any other non-digit is dropped. With '.' as the separator, "-12.5" can be typed but
            // ',' cannot. Each key is checked alone, so the position and count of the sign and
            // separator are not enforced.
            if (!char.IsControl(e.KeyChar) && !NumberFormatInfo.CurrentInfo.NegativeSign.Equals(e.KeyChar.ToString()) && !NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Equals(e.KeyChar.ToString()))
            {
                e.Handled = !char.IsDigit(e.KeyChar);
            }
        }

        /// <summary>
        /// Closes the form upon Ok click.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void OnOkClick(object sender, EventArgs e)
        {
            // Closing ends the ShowDialog call in Display.
            this.Close();
        }

        /// <summary>
        /// Raises the StoreGps event when store button is clicked.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void OnStoreClick(object sender, EventArgs e)
        {
            this.Events.CallThreadedEvent(storeGpsKey, sender, e);
        }

        /// <summary>
        /// Sets the data context.
        /// </summary>
        public object DataContext
        {
            set { this.bsDataContext.DataSource = value; }
        }

        /// <summary>
        /// Displays this instance.
        /// </summary>
        public void Display()
        {
            // This blocks until the form closes, unlike the modeless search results form.
            this.ShowDialog();
        }

        /// <summary>
        /// Raised when [capture GPS].
        /// </summary>
        public event EventHandler CaptureGps
        {
            add { this.btnCapture.Click += value; }
            remove { this.btnCapture.Click -= value; }
        }

        /// <summary>
        /// Raised when [store GPS].
        /// </summary>
        public event EventHandler StoreGps
        {
            // Unlike CaptureGps, these handlers are kept in the form's Events list under
            // storeGpsKey, not on the button. OnStoreClick raises them through that key.
            add { this.Events.AddHandler(storeGpsKey, value); }
            remove { this.Events.RemoveHandler(storeGpsKey, value); }
        }
    }
}
