namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using CalvaVo.FieldSoftware.View;
    using OrionEndpointUtility;

    /// <summary>
    /// Implements a class that presents a GPS information input form.
    /// </summary>
    public partial class GpsInputDialog : BaseForm, IGpsInputDialog
    {
        /// <summary>
        /// Specifies the key used to locate the program event.
        /// </summary>
        private string programKey = "GPSInputDialog.Program";

        /// <summary>
        /// Initializes a new instance of the <see cref="GpsInputDialog"/> class.
        /// </summary>
        public GpsInputDialog()
        {
            this.InitializeComponent();
            // Bound with DataSourceUpdateMode.Never, so the title only flows from the view model
            // to the title bar and is never written back.
            this.batteryTitleBar1.DataBindings.Add("Text", this.bsDataContext, "Title", true, DataSourceUpdateMode.Never);

            // The check box is bound through CheckState rather than Checked, so Format and Parse
            // below convert between the model's bool and CheckState.
            Binding bind = new Binding("CheckState", this.bsDataContext, "ManualEntry", true, DataSourceUpdateMode.OnPropertyChanged);
            bind.Format += (sender, e) =>
            {
                // A null or non-bool ManualEntry is shown as unchecked rather than raising a cast
                // error.
                e.Value = (e.Value as bool? ?? false) ? CheckState.Checked : CheckState.Unchecked;
            };
            bind.Parse += (sender, e) =>
                {
                    e.Value = (CheckState)e.Value == CheckState.Checked;
                };
            this.cbManualEntry.DataBindings.Add(bind);

            // Coordinates are displayed with six decimal places; OnPropertyChanged pushes each
            // edit to the model as it is typed.
            Binding bLongitude = new Binding("Text", this.bsDataContext, "Longitude", true, DataSourceUpdateMode.OnPropertyChanged, null, "F6");
            // AllowNullable is attached so that an emptied text box can parse back to the nullable
            // property.
            bLongitude.Parse += new ConvertEventHandler(ViewHelper.AllowNullable);
            this.txtLongitude.DataBindings.Add(bLongitude);
            this.txtLongitude.KeyPress += new KeyPressEventHandler(ViewHelper.OnlyAllowDigits);

            Binding bLatitude = new Binding("Text", this.bsDataContext, "Latitude", true, DataSourceUpdateMode.OnPropertyChanged, null, "F6");
            bLatitude.Parse += new ConvertEventHandler(ViewHelper.AllowNullable);
            this.txtLatitude.DataBindings.Add(bLatitude);
            this.txtLatitude.KeyPress += new KeyPressEventHandler(ViewHelper.OnlyAllowDigits);

            // The dialog's own ProgramEnabled property is bound, which in turn enables or disables
            // the Program menu item.
            this.DataBindings.Add("ProgramEnabled", this.bsDataContext, "ProgramEnabled", true, DataSourceUpdateMode.Never);
        }

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the Program menu entry is enabled.
        /// </summary>
        /// <value>true if the Program menu item is enabled, otherwise false.</value>
        public bool ProgramEnabled
        {
            get { return this.btnProgram.Enabled; }
            set { this.btnProgram.Enabled = value; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Occurs when the the Cancel input menu entry is selected.
        /// </summary>
        /// <param name="sender">The event originator.</param>
        /// <param name="e">Contains the event data.</param>
        private void OnCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Occurs when the Program input menu entry is selected.
        /// </summary>
        /// <param name="sender">The event originator.</param>
        /// <param name="e">Contains the event data.</param>
        private void OnProgramClick(object sender, EventArgs e)
        {
            // The Program handlers are stored in the Events list under programKey and raised
            // through CallThreadedEvent rather than as a plain Click.
            this.Events.CallThreadedEvent(this.programKey, sender, e);
        }

        #endregion

        #region IGpsInputDialogView Members

        /// <summary>
        /// Gets or sets the data context for this view.
        /// </summary>
        /// <value>The data context for this view.</value>
        public object DataContext
        {
            // The view model is only assigned through the binding source, so all bindings set up
            // in the constructor refresh from this one object.
            set
            {
                this.bsDataContext.DataSource = value;
            }
        }

        /// <summary>
        /// Occurs when the LockIn menu item is selected.
        /// </summary>
        public event EventHandler LockIn
        {
            // LockIn is forwarded straight to the button's Click event, so subscribers receive the
            // button as sender.
            add
            {
                this.btnLockInGps.Click += value;
            }

            remove
            {
                this.btnLockInGps.Click -= value;
            }
        }

        /// <summary>
        /// Occurs when the Program menu item is selected.
        /// </summary>
        public event EventHandler Program
        {
            add { this.Events.AddHandler(this.programKey, value); }
            remove { this.Events.RemoveHandler(this.programKey, value); }
        }

        /// <summary>
        /// Closes this view.
        /// </summary>
        void IGpsInputDialog.Close()
        {
            // Close may be called from the threaded Program handler, so it is marshalled to the UI
            // thread when required.
            this.InvokeIfRequired(() =>
            {
                this.Close();
            });
        }

        #endregion

        #region IView Members

        /// <summary>
        /// Displays this view.
        /// </summary>
        public void Display()
        {
            // Display blocks until DialogResult is set or the dialog is closed.
            this.ShowDialog();
        }

        /// <summary>
        /// Changes the components culture.
        /// </summary>
        /// <param name="resources">The resources being used.</param>
        /// <param name="culture">The new culture for resources.</param>
        protected override void ChangeComponentsCulture(System.ComponentModel.ComponentResourceManager resources, System.Globalization.CultureInfo culture)
        {
            // Only the two menu items are re-localized when the culture changes.
            resources.ApplyResources(this.btnProgram, "btnProgram", culture);
            resources.ApplyResources(this.menuItem2, "menuItem2", culture);
        }
        #endregion
    }
}
