using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    /// <summary>
    /// Lists the readings heard by the CE and ME transceivers, as a grid or one reading at a time.
    /// </summary>
    public partial class OrionQuickReadAllPage : BaseUserControl, IOrionQuickReadAllPage
    {
        /// <summary>
        /// Keys into the inherited Events list.
        /// </summary>
        private const string listenEventKey = "OrionQuickReadAllPage.Listen",
            toggleOrionCeEventKey = "OrionQuickReadAllPage.ToggleOrionCe",
            toggleOrionMeEventKey = "OrionQuickReadAllPage.ToggleOrionMe";

        private MobileMessageViewModel displayedReading;
        private bool rawRssiVisible;

        public OrionQuickReadAllPage()
        {
            this.InitializeComponent();
            // The page's own properties take the values that need more than one control, the
            // visibility of the grid and the paged panel and what the panel shows: Mono leaves the
            // bindings of a hidden (not yet created) control, and of a DataGrid, inactive.
            this.DataBindings.Add("ActionsEnabled", this.bsDataContext, "ActionsEnabled", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("DisplayedCount", this.bsDataContext, "DisplayedCount", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("GridVisible", this.bsDataContext, "GridVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("PaggedVisible", this.bsDataContext, "PaggedVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("DisplayedReading", this.bsDataContext, "DisplayedReading", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("RawRssiVisible", this.bsDataContext, "RawRssiVisible", true, DataSourceUpdateMode.Never);
            this.cbUnique.DataBindings.Add("Checked", this.bsDataContext, "UniqueChecked", true, DataSourceUpdateMode.OnPropertyChanged);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the reading shown in the paged view; its later updates are shown too. It is
        /// typed object so that a binding's null (or DBNull) simply means no reading.
        /// </summary>
        public object DisplayedReading
        {
            get { return this.displayedReading; }
            set
            {
                if (this.displayedReading != null)
                    this.displayedReading.PropertyChanged -= this.OnDisplayedReadingChanged;
                this.displayedReading = value as MobileMessageViewModel;
                if (this.displayedReading != null)
                    this.displayedReading.PropertyChanged += this.OnDisplayedReadingChanged;
                this.ShowDisplayedReading();
            }
        }

        public string DisplayedCount
        {
            get { return this.lblCount.Text; }
            set { this.InvokeIfRequired(() => this.lblCount.Text = value); }
        }

        public bool GridVisible
        {
            get { return this.dgReadings.Visible; }
            set { this.InvokeIfRequired(() => this.dgReadings.Visible = value); }
        }

        public bool PaggedVisible
        {
            get { return this.pPaged.Visible; }
            set { this.InvokeIfRequired(() => this.pPaged.Visible = value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the raw RSSI column and value are shown.
        /// </summary>
        public bool RawRssiVisible
        {
            get { return this.rawRssiVisible; }
            set
            {
                this.rawRssiVisible = value;
                this.InvokeIfRequired(() =>
                {
                    this.lblRssi.Visible = value;
                    if (this.dgReadings.TableStyles.Count > 0)
                        this.dgReadings.TableStyles[0].GridColumnStyles["RSSI"].Width = value ? 40 : 0;
                });
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the grid columns named, with the widths given, for the rows of the table.
        /// </summary>
        internal static void SetColumns(DataGrid grid, DataTable table, string[] names, string[] headers, int[] widths)
        {
            var style = new DataGridTableStyle { MappingName = table.TableName, RowHeadersVisible = false };
            for (int i = 0; i < names.Length; i++)
                style.GridColumnStyles.Add(new DataGridTextBoxColumn { MappingName = names[i], HeaderText = headers[i], Width = widths[i] });
            grid.TableStyles.Clear();
            grid.TableStyles.Add(style);
            grid.DataSource = table;
        }

        private void OnDisplayedReadingChanged(object sender, PropertyChangedEventArgs e)
        {
            this.InvokeIfRequired(this.ShowDisplayedReading);
        }

        private void ShowDisplayedReading()
        {
            var reading = this.displayedReading;
            this.InvokeIfRequired(() =>
            {
                // Moving on from no reading at all throws in the model, so paging waits for one.
                this.btnNext.Enabled = this.btnPrevious.Enabled = reading != null;
                this.lblSerialNumber.Text = reading == null ? string.Empty : "S/N: " + reading.SerialNumber;
                this.lblMeterType.Text = reading == null ? string.Empty : reading.MeterType;
                this.lblReading.Text = reading == null ? string.Empty : reading.Reading;
                this.lblStatus.Text = reading == null ? string.Empty : reading.StatusText;
                this.lblSignalStrength.Text = reading == null ? string.Empty : "Signal: " + reading.SignalStrength + "%";
                this.lblRssi.Text = reading == null ? string.Empty : "RSSI: " + reading.RawRSSI;
            });
        }

        private void OnListenClick(object sender, EventArgs e)
        {
            uint serialNumber;
            if (this.pPaged.Visible)
            {
                if (this.displayedReading == null)
                    return;
                serialNumber = this.displayedReading.SerialNumber;
            }
            else
            {
                // The grid shows the table's default view, which follows the header sorting.
                var table = this.dgReadings.DataSource as DataTable;
                int index = this.dgReadings.CurrentRowIndex;
                if (table == null || index < 0 || index >= table.DefaultView.Count
                    || !uint.TryParse(Convert.ToString(table.DefaultView[index]["SerialNumber"]), out serialNumber))
                    return;
            }

            this.Events.CallEvent(listenEventKey, this, new EventArgs<uint>(serialNumber));
        }

        private void OnToggleOrionCeClick(object sender, EventArgs e)
        {
            // Connecting a transceiver takes time and may ask the user, so it runs off the UI
            // thread.
            this.Events.CallThreadedEvent(toggleOrionCeEventKey, sender, e);
        }

        private void OnToggleOrionMeClick(object sender, EventArgs e)
        {
            this.Events.CallThreadedEvent(toggleOrionMeEventKey, sender, e);
        }

        #endregion

        #region IOrionQuickReadAllPage Members

        public object DataContext
        {
            set { this.bsDataContext.DataSource = value; }
        }

        public object ReadingsDataSource
        {
            set
            {
                this.InvokeIfRequired(() =>
                {
                    SetColumns(this.dgReadings, (DataTable)value,
                        new[] { "SerialNumber", "Reading", "MeterType", "StatusText", "RSSI" },
                        new[] { "S/N", "Reading", "Type", "Status", "RSSI" },
                        new[] { 72, 72, 56, 80, this.rawRssiVisible ? 40 : 0 });
                });
            }
        }

        public event EventHandler<EventArgs<uint>> Listen
        {
            add { this.Events.AddHandler(listenEventKey, value); }
            remove { this.Events.RemoveHandler(listenEventKey, value); }
        }

        public event EventHandler Next
        {
            add { this.btnNext.Click += value; }
            remove { this.btnNext.Click -= value; }
        }

        public event EventHandler Previous
        {
            add { this.btnPrevious.Click += value; }
            remove { this.btnPrevious.Click -= value; }
        }

        public event EventHandler Reset
        {
            add { this.btnReset.Click += value; }
            remove { this.btnReset.Click -= value; }
        }

        public event EventHandler ToggleOrionCe
        {
            add { this.Events.AddHandler(toggleOrionCeEventKey, value); }
            remove { this.Events.RemoveHandler(toggleOrionCeEventKey, value); }
        }

        public event EventHandler ToggleOrionMe
        {
            add { this.Events.AddHandler(toggleOrionMeEventKey, value); }
            remove { this.Events.RemoveHandler(toggleOrionMeEventKey, value); }
        }

        public event EventHandler ViewGrid
        {
            add { this.btnGrid.Click += value; }
            remove { this.btnGrid.Click -= value; }
        }

        public event EventHandler ViewPagged
        {
            add { this.btnPaged.Click += value; }
            remove { this.btnPaged.Click -= value; }
        }

        #endregion
    }
}
