/*
 * Shows one valve's details on a user control whose labels, progress bar and button states are
 * bound through bsDataContext to the object given to DataContext. Open, Partial and Close clicks
 * are raised through the base class's Events store under string keys, and the public events add
 * handlers under the same keys. The more and less buttons swap the action buttons for extra detail
 * labels and back.
 */
using System;
using System.Collections;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
    public partial class ValveDetailsPage : BaseUserControl, IESeriesSOVDetailsPage
    {      
        /// <summary>
        /// The click handler and the event accessors must use the same key, or subscribers are
        /// never called.
        /// </summary>
        const string openEventKey = "ValveDetailsPage.Open";
        const string partialEventKey = "ValveDetailsPage.Partial";
        const string closeEventKey = "ValveDetailsPage.Close";

        public ValveDetailsPage()
        {            
            InitializeComponent();
            // These bind properties of the control itself, so the view model drives the setters
            // below; BatteryLevel feeds BatteryTextColor as well as the progress bar.
            this.DataBindings.Add(new System.Windows.Forms.Binding("LastMovementTimeVisible", this.bsDataContext, "LastMovementTimeVisible", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new System.Windows.Forms.Binding("BatteryTextColor", this.bsDataContext, "BatteryLevel", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new System.Windows.Forms.Binding("OperatingModeVisible", this.bsDataContext, "OperatingModeVisible", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            // The extra detail labels and the less button start hidden until btnMore_Click shows
            // them.
            btnBack.Visible = false;
            labelEndpointSN.Visible = false;
            labelEndpointSNValue.Visible = false;
            labelOperatingMode.Visible = false;
            labelFirmwareType.Visible = false;
            labelOperatingModeValue.Visible = false;
            labelFirmwareTypeValue.Visible = false;
        }

        /// <summary>
        /// Read only when More is clicked, so a change while the extra labels are shown applies on
        /// the next click.
        /// </summary>
        public bool OperatingModeVisible { get; set; } 

        public bool LastMovementTimeVisible 
        { 
            get { return labelValveMoveTime.Visible; }
            set
            {
                labelValveMoveTime.Visible = labelValveMoveTimeValue.Visible = value;  
            }
        }

        /// <summary>
        /// Level 80 colors the percentage label ActiveCaption, 10 colors it Highlight, and 50 hides
        /// it; at exactly 25 or 75 no branch runs and the label keeps its previous state.
        /// </summary>
        public int BatteryTextColor
        {
            get { return progressBar1.Value; }
            set 
            {
                if (value > 75)
                {
                    labelBatteryPercentage.BackColor = System.Drawing.SystemColors.ActiveCaption;
                    labelBatteryPercentage.Visible = true;
                }
                if (value < 25)
                {
                    labelBatteryPercentage.BackColor = System.Drawing.SystemColors.Highlight;
                    labelBatteryPercentage.Visible = true;
                }
                if (value < 75 && value > 25)
                {
                    labelBatteryPercentage.Visible = false;
                }
            }
        }                     

        public void OnButtonOpenClick(object sender, EventArgs e)
        {
            Events.CallThreadedEvent(openEventKey, sender, e);
        }

        public void OnButtonPartialClick(object sender, EventArgs e)
        {
            Events.CallThreadedEvent(partialEventKey, sender, e);
        }

        public void OnButtonCloseClick(object sender, EventArgs e)
        {
            Events.CallThreadedEvent(closeEventKey, sender, e);
        }

        /// <summary>
        /// Sets all three action buttons to one value; the designer's Enabled bindings also set
        /// these buttons from the view model.
        /// </summary>
        public bool ActionsEnabled
        {
            set
            {
                this.InvokeIfRequired(() => btnOpen.Enabled = value);
                this.InvokeIfRequired(() => btnPartial.Enabled = value);
                this.InvokeIfRequired(() => btnClose.Enabled = value);
            }
        }

        #region IESeriesSOVDetailsPage Members

        public event EventHandler ButtonOpen
        {
            add { Events.AddHandler(openEventKey, value); }
            remove { Events.RemoveHandler(openEventKey, value); }
        }

        public event EventHandler ButtonPartial
        {
            add { Events.AddHandler(partialEventKey, value); }
            remove { Events.RemoveHandler(partialEventKey, value); }
        }
        public event EventHandler ButtonClose
        {
            add { Events.AddHandler(closeEventKey, value); }
            remove { Events.RemoveHandler(closeEventKey, value); }
        }

        /// <summary>
        /// A new object rebinds every binding on bsDataContext, the designer's and the
        /// constructor's, to that object.
        /// </summary>
        public object DataContext
        {
            set { this.bsDataContext.DataSource = value; }
        }           

        #endregion

        /// <summary>
        /// Each Focus call moves focus, so it ends on the last button able to take it, normally
        /// btnClose since btnPartial starts hidden.
        /// </summary>
        public override void Add(IList controls)
        {
            base.Add(controls);
            btnOpen.Focus();
            btnPartial.Focus();
            btnClose.Focus();
        }

        /// <summary>
        /// Open and Close are hidden because the less button sits in Open's area; the
        /// operating-mode labels follow OperatingModeVisible.
        /// </summary>
        private void btnMore_Click(object sender, EventArgs e)
        {
            btnOpen.Visible = false;
            btnClose.Visible = false;
            btnBack.Visible = true;
            btnMore.Visible = false;
            labelEndpointSN.Visible = true;
            labelEndpointSNValue.Visible = true;
            labelOperatingMode.Visible = OperatingModeVisible;
            labelFirmwareType.Visible = true;
            labelOperatingModeValue.Visible = OperatingModeVisible;
            labelFirmwareTypeValue.Visible = true;
        }

        /// <summary>
        /// Restores the constructor's layout; btnPartial is not touched here.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            btnOpen.Visible = true;
            btnClose.Visible = true;
            btnBack.Visible = false;
            btnMore.Visible = true;
            labelEndpointSN.Visible = false;
            labelEndpointSNValue.Visible = false;
            labelOperatingMode.Visible = false;
            labelFirmwareType.Visible = false;
            labelOperatingModeValue.Visible = false;
            labelFirmwareTypeValue.Visible = false;
        }
    }
}
