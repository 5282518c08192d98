using System;
using System.Data;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    /// <summary>
    /// Listens for the readings of one endpoint, entered by serial number.
    /// </summary>
    public partial class OrionQuickReadSinglePage : BaseUserControl, IOrionQuickReadSinglePage
    {
        /// <summary>
        /// Keys into the inherited Events list.
        /// </summary>
        private const string startEventKey = "OrionQuickReadSinglePage.Start",
            stopEventKey = "OrionQuickReadSinglePage.Stop";

        public OrionQuickReadSinglePage()
        {
            this.InitializeComponent();
            // Buttons that start hidden get their visibility through the page's own properties:
            // Mono leaves the bindings of a hidden (not yet created) control inactive.
            this.DataBindings.Add("AdvancedVisible", this.bsDataContext, "AdvancedVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("StartVisible", this.bsDataContext, "StartVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("StopVisible", this.bsDataContext, "StopVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("UnitVisible", this.bsDataContext, "UnitVisible", true, DataSourceUpdateMode.Never);
            // The serial number is committed when the box is left (OnValidation), not on each key:
            // every change of it clears the readings and starts listening anew.
            Binding serialNumber = new Binding("Text", this.bsDataContext, "SerialNumber", true, DataSourceUpdateMode.OnValidation);
            serialNumber.Parse += new ConvertEventHandler(ViewHelper.AllowNullable);
            this.txtSerialNumber.DataBindings.Add(serialNumber);
            this.txtSerialNumber.KeyPress += new KeyPressEventHandler(ViewHelper.OnlyAllowDigits);
        }

        public bool AdvancedVisible
        {
            get { return this.btnAdvanced.Visible; }
            set { this.InvokeIfRequired(() => this.btnAdvanced.Visible = value); }
        }

        public bool StartVisible
        {
            get { return this.btnStart.Visible; }
            set { this.InvokeIfRequired(() => this.btnStart.Visible = value); }
        }

        public bool StopVisible
        {
            get { return this.btnStop.Visible; }
            set { this.InvokeIfRequired(() => this.btnStop.Visible = value); }
        }

        public bool UnitVisible
        {
            get { return this.btnUnit.Visible; }
            set { this.InvokeIfRequired(() => this.btnUnit.Visible = value); }
        }

        private void OnStartClick(object sender, EventArgs e)
        {
            // Connecting the transceivers takes time and may ask the user, so it runs off the UI
            // thread; so does disconnecting.
            this.Events.CallThreadedEvent(startEventKey, sender, e);
        }

        private void OnStopClick(object sender, EventArgs e)
        {
            this.Events.CallThreadedEvent(stopEventKey, sender, e);
        }

        #region IOrionQuickReadSinglePage Members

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
                    OrionQuickReadAllPage.SetColumns(this.dgReadings, (DataTable)value,
                        new[] { "Time", "ΔT", "Reading", "RSSI", "StatusText" },
                        new[] { "Time", "ΔT", "Reading", "RSSI", "Status" },
                        new[] { 60, 40, 76, 36, 96 });
                });
            }
        }

        public void FocusSerialNumber()
        {
            this.InvokeIfRequired(() =>
            {
                this.txtSerialNumber.Focus();
                this.txtSerialNumber.SelectAll();
            });
        }

        public event EventHandler Reset
        {
            add { this.btnReset.Click += value; }
            remove { this.btnReset.Click -= value; }
        }

        public event EventHandler Start
        {
            add { this.Events.AddHandler(startEventKey, value); }
            remove { this.Events.RemoveHandler(startEventKey, value); }
        }

        public event EventHandler Stop
        {
            add { this.Events.AddHandler(stopEventKey, value); }
            remove { this.Events.RemoveHandler(stopEventKey, value); }
        }

        public event EventHandler ToggleUnit
        {
            add { this.btnUnit.Click += value; }
            remove { this.btnUnit.Click -= value; }
        }

        /// <summary>
        /// Raised on the UI thread: its handler shows the advanced dialog.
        /// </summary>
        public event EventHandler ViewAdvanced
        {
            add { this.btnAdvanced.Click += value; }
            remove { this.btnAdvanced.Click -= value; }
        }

        #endregion
    }
}
