using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    /// <summary>
    /// Advanced actions on an ORION ME endpoint over the radio: its time, extended status,
    /// firmware version, GPS location and flow-rate study.
    /// </summary>
    public partial class OrionRfAdvancedDialog : BaseForm, IOrionMERFAdvancedDialog
    {
        /// <summary>
        /// Keys into the inherited Events list.
        /// </summary>
        private const string getDateTimeKey = "OrionRfAdvancedDialog.GetDateTime",
            getExtendedStatusKey = "OrionRfAdvancedDialog.GetExtendedStatus",
            getFirmwareVersionKey = "OrionRfAdvancedDialog.GetFirmwareVersion",
            getFlowRateStudyResultsKey = "OrionRfAdvancedDialog.GetFlowRateStudyResults",
            getLocationKey = "OrionRfAdvancedDialog.GetLocation",
            saveFlowRateStudyResultsKey = "OrionRfAdvancedDialog.SaveFlowRateStudyResults",
            startFlowRateStudyKey = "OrionRfAdvancedDialog.StartFlowRateStudy";

        public OrionRfAdvancedDialog()
        {
            this.InitializeComponent();
            this.batteryTitleBar.DataBindings.Add("Text", this.bsDataContext, "Title", true, DataSourceUpdateMode.Never);
            // The View button starts hidden, so it is shown through the dialog's own property: Mono
            // leaves the bindings of a hidden (not yet created) control inactive.
            this.DataBindings.Add("ViewExtendedStatusVisible", this.bsDataContext, "ViewExtendedStatusVisible", true, DataSourceUpdateMode.Never);

            // The flow-rate study is offered for ME endpoints only, not for V5 (LTE) ones.
            Binding flowStudyVisible = new Binding("Visible", this.bsDataContext, "IsV5Endpoint", true, DataSourceUpdateMode.Never);
            flowStudyVisible.Format += (sender, e) => e.Value = !((e.Value as bool?) ?? false);
            this.pFlowStudy.DataBindings.Add(flowStudyVisible);

            Binding flowStudyResult = new Binding("Text", this.bsDataContext, "FlowStudyResult", true, DataSourceUpdateMode.Never);
            flowStudyResult.Format += FormatFlowRateResults;
            this.lblFlowStudyResult.DataBindings.Add(flowStudyResult);

            // Each exchange with the endpoint takes time, so these run off the UI thread.
            this.RaiseThreaded(this.btnGetDateTime, getDateTimeKey);
            this.RaiseThreaded(this.btnGetExtendedStatus, getExtendedStatusKey);
            this.RaiseThreaded(this.btnGetFirmwareVersion, getFirmwareVersionKey);
            this.RaiseThreaded(this.btnGetFlowRateStudyResults, getFlowRateStudyResultsKey);
            this.RaiseThreaded(this.btnGetLocation, getLocationKey);
            this.RaiseThreaded(this.btnSaveFlowRateStudyResults, saveFlowRateStudyResultsKey);
            this.RaiseThreaded(this.btnStartFlowRateStudy, startFlowRateStudyKey);
        }

        public bool ViewExtendedStatusVisible
        {
            get { return this.btnViewExtendedStatus.Visible; }
            set { this.InvokeIfRequired(() => this.btnViewExtendedStatus.Visible = value); }
        }

        /// <summary>
        /// Binding Format handler that shows flow-rate study results as their text; none, or an
        /// empty study, shows nothing.
        /// </summary>
        internal static void FormatFlowRateResults(object sender, ConvertEventArgs e)
        {
            var results = e.Value as FlowRateResults;
            e.Value = results == null || results.IsEmpty ? string.Empty : results.ToString();
        }

        private void RaiseThreaded(Button button, string key)
        {
            button.Click += (sender, e) => this.Events.CallThreadedEvent(key, sender, e);
        }

        private void OnBackClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #region IOrionMERFAdvancedDialog Members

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

        public event EventHandler GetDateTime
        {
            add { this.Events.AddHandler(getDateTimeKey, value); }
            remove { this.Events.RemoveHandler(getDateTimeKey, value); }
        }

        public event EventHandler GetExtendedStatus
        {
            add { this.Events.AddHandler(getExtendedStatusKey, value); }
            remove { this.Events.RemoveHandler(getExtendedStatusKey, value); }
        }

        public event EventHandler GetFirmwareVersion
        {
            add { this.Events.AddHandler(getFirmwareVersionKey, value); }
            remove { this.Events.RemoveHandler(getFirmwareVersionKey, value); }
        }

        public event EventHandler GetFlowRateStudyResults
        {
            add { this.Events.AddHandler(getFlowRateStudyResultsKey, value); }
            remove { this.Events.RemoveHandler(getFlowRateStudyResultsKey, value); }
        }

        public event EventHandler GetLocation
        {
            add { this.Events.AddHandler(getLocationKey, value); }
            remove { this.Events.RemoveHandler(getLocationKey, value); }
        }

        public event EventHandler SaveFlowRateStudyResults
        {
            add { this.Events.AddHandler(saveFlowRateStudyResultsKey, value); }
            remove { this.Events.RemoveHandler(saveFlowRateStudyResultsKey, value); }
        }

        public event EventHandler StartFlowRateStudy
        {
            add { this.Events.AddHandler(startFlowRateStudyKey, value); }
            remove { this.Events.RemoveHandler(startFlowRateStudyKey, value); }
        }

        /// <summary>
        /// Raised on the UI thread: its handler shows the extended status form.
        /// </summary>
        public event EventHandler ViewExtendedStatus
        {
            add { this.btnViewExtendedStatus.Click += value; }
            remove { this.btnViewExtendedStatus.Click -= value; }
        }

        #endregion
    }
}
