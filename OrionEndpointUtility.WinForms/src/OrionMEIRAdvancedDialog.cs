using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    /// <summary>
    /// Advanced actions on an ORION ME endpoint over IR: battery fuel gauge, endpoint clock, GPS
    /// location and flow-rate study.
    /// </summary>
    public partial class OrionMEIRAdvancedDialog : BaseForm, IOrionMEIRAdvancedDialog
    {
        /// <summary>
        /// Keys into the inherited Events list.
        /// </summary>
        private const string getBatteryStatusKey = "OrionMEIRAdvancedDialog.GetBatteryStatus",
            getFlowRateStudyKey = "OrionMEIRAdvancedDialog.GetFlowRateStudy",
            makeADEKey = "OrionMEIRAdvancedDialog.MakeADE",
            makeELCDKey = "OrionMEIRAdvancedDialog.MakeELCD",
            saveFlowRateStudyKey = "OrionMEIRAdvancedDialog.SaveFlowRateStudy",
            setDateTimeKey = "OrionMEIRAdvancedDialog.SetDateTime",
            startFlowRateStudyKey = "OrionMEIRAdvancedDialog.StartFlowRateStudy";

        public OrionMEIRAdvancedDialog()
        {
            this.InitializeComponent();
            this.batteryTitleBar.DataBindings.Add("Text", this.bsDataContext, "Title", true, DataSourceUpdateMode.Never);

            // The result text itself is empty while there is no study to show.
            Binding flowStudyResult = new Binding("Text", this.bsDataContext, "FlowStudyResult", true, DataSourceUpdateMode.Never);
            flowStudyResult.Format += OrionRfAdvancedDialog.FormatFlowRateResults;
            this.lblFlowStudyResult.DataBindings.Add(flowStudyResult);

            // Each IR exchange takes time, so these run off the UI thread; Set GPS opens a dialog
            // and stays on it.
            this.RaiseThreaded(this.btnGetBatteryStatus, getBatteryStatusKey);
            this.RaiseThreaded(this.btnGetFlowRateStudy, getFlowRateStudyKey);
            this.RaiseThreaded(this.btnSaveFlowRateStudy, saveFlowRateStudyKey);
            this.RaiseThreaded(this.btnSetDateTime, setDateTimeKey);
            this.RaiseThreaded(this.btnStartFlowRateStudy, startFlowRateStudyKey);
        }

        private void RaiseThreaded(Button button, string key)
        {
            button.Click += (sender, e) => this.Events.CallThreadedEvent(key, sender, e);
        }

        private void OnBackClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #region IOrionMEIRAdvancedDialog Members

        public object DataContext
        {
            set { this.bsDataContext.DataSource = value; }
        }

        /// <summary>
        /// Shows the dialog until the user goes back.
        /// </summary>
        public void Display()
        {
            this.ShowDialog();
        }

        public event EventHandler GetBatteryStatus
        {
            add { this.Events.AddHandler(getBatteryStatusKey, value); }
            remove { this.Events.RemoveHandler(getBatteryStatusKey, value); }
        }

        public event EventHandler GetFlowRateStudy
        {
            add { this.Events.AddHandler(getFlowRateStudyKey, value); }
            remove { this.Events.RemoveHandler(getFlowRateStudyKey, value); }
        }

        /// <summary>
        /// No presenter handles this, so the dialog has no control that raises it.
        /// </summary>
        public event EventHandler MakeADE
        {
            add { this.Events.AddHandler(makeADEKey, value); }
            remove { this.Events.RemoveHandler(makeADEKey, value); }
        }

        /// <summary>
        /// No presenter handles this, so the dialog has no control that raises it.
        /// </summary>
        public event EventHandler MakeELCD
        {
            add { this.Events.AddHandler(makeELCDKey, value); }
            remove { this.Events.RemoveHandler(makeELCDKey, value); }
        }

        public event EventHandler SaveFlowRateStudy
        {
            add { this.Events.AddHandler(saveFlowRateStudyKey, value); }
            remove { this.Events.RemoveHandler(saveFlowRateStudyKey, value); }
        }

        public event EventHandler SetDateTime
        {
            add { this.Events.AddHandler(setDateTimeKey, value); }
            remove { this.Events.RemoveHandler(setDateTimeKey, value); }
        }

        /// <summary>
        /// Raised on the UI thread: its handler shows the GPS input dialog.
        /// </summary>
        public event EventHandler SetGpsLocation
        {
            add { this.btnSetGpsLocation.Click += value; }
            remove { this.btnSetGpsLocation.Click -= value; }
        }

        public event EventHandler StartFlowRateStudy
        {
            add { this.Events.AddHandler(startFlowRateStudyKey, value); }
            remove { this.Events.RemoveHandler(startFlowRateStudyKey, value); }
        }

        #endregion
    }
}
