using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.View;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionIrProgrammingPage : BaseUserControl, IOrionIRProgrammingPage
    {
        /// <summary>
        /// Keys into the inherited Events list; add/remove and CallThreadedEvent must use the same
        /// string or a handler is never raised.
        /// </summary>
        private const string readEventKey = "OrionIrProgrammingPage.Read",
            startEventKey = "OrionIrProgrammingPage.Start",
            pauseEventKey = "OrionIrProgrammingPage.Pause",
            stopEventKey = "OrionIrProgrammingPage.Stop",
            programEventKey = "OrionIrProgrammingPage.Program",
            ceHighPowerEventKey = "OrionIrProgrammingPage.CEHighPower";

        public OrionIrProgrammingPage()
        {
            this.InitializeComponent();
            // The designer binds Enabled on this control to ActionsEnabled, which can turn it back
            // on; ReadOnly keeps the midnight reading display-only even while the control is
            // enabled.
            this.midnightReading.ReadOnly = true;
            // These bindings target properties of this page itself, so the view model drives
            // visibility and change highlighting through the setters below.
            // DataSourceUpdateMode.Never keeps the page from ever writing back to the model.
            this.DataBindings.Add("AdvancedVisible", this.bsDataContext, "AdvancedVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("DriveCircleChanged", this.bsDataContext, "DriveCircleChanged", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("DriveCircleVisible", this.bsDataContext, "DriveCircleVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("LastCallInVisible", this.bsDataContext, "LastCallInVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("HighPowerVisible", this.bsDataContext, "HighPowerVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("MidnightReadingVisible", this.bsDataContext, "MidnightReadingVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("QueryDriveCircleVisible", this.bsDataContext, "QueryDriveCircleVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("ReadingChanged", this.bsDataContext, "ReadingChanged", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("StatusButtonVisible", this.bsDataContext, "StatusButtonVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("ToggleUnitVisible", this.bsDataContext, "ToggleUnitVisible", true, DataSourceUpdateMode.Never);
        }

        public bool AdvancedVisible
        {
            get { return this.btnMeAdvancedIrOptions.Visible; }
            // Binding updates may arrive from a worker thread, so control changes are marshalled
            // through InvokeIfRequired.
            set { this.InvokeIfRequired(() => this.btnMeAdvancedIrOptions.Visible = value); }
        }
        public bool DriveCircleChanged
        {
            // The coral colour is the only record of the changed state, so the getter and setter
            // must use the same colour; changing one without the other breaks the comparison in
            // the setter.
            get { return this.lblDriveCircleValue.BackColor == Color.Coral; }
            set
            {
                // Compares with the current colour first so repeated binding pushes of the same
                // value do not repaint.
                if (this.DriveCircleChanged != value)
                {
                    // The panel and the label are coloured together so the whole drive circle area
                    // shows the change, not just the text.
                    this.pDriveCircle.BackColor = this.lblDriveCircleValue.BackColor = value ? Color.Coral : SystemColors.ControlLight;
                }
            }
        }
        public bool DriveCircleVisible
        {
            get { return this.btnDriveCircle.Visible; }
            set
            {
                this.InvokeIfRequired(() =>
                {
                    this.btnDriveCircle.Visible = value;
                    this.lblDriveCircleValue.Visible = value;
                    this.pDriveCircle.Visible = value;
                });
            }
        }
        public bool LastCallInVisible
        {
            get { return this.lblLastCallin.Visible; }
            set
            {
                this.InvokeIfRequired(() =>
                {
                    this.lblLastCallin.Visible = value;
                    this.lblLastCallInValue.Visible = value;
                });
            }
        }
        public bool HighPowerVisible
        {
            get { return this.btnHighPower.Visible; }
            set { this.InvokeIfRequired(() => this.btnHighPower.Visible = value); }
        }
        public bool MidnightReadingVisible
        {
            get { return this.lblMidnightReading.Visible; }
            set
            {
                this.InvokeIfRequired(() =>
                {
                    this.lblMidnightReading.Visible = value;
                    this.midnightReading.Visible = value;
                });
            }
        }
        public bool QueryDriveCircleVisible
        {
            get { return this.btnQueryDriveCircle.Visible; }
            set { this.InvokeIfRequired(() => this.btnQueryDriveCircle.Visible = value); }
        }
        public bool ReadingChanged
        {
            // Reads back the input colour rather than a stored flag, the same way
            // DriveCircleChanged does.
            get { return this.readingInput.InputBackColor == Color.Coral; }
            set
            {
                // Unlike the visibility setters, this runs without InvokeIfRequired, so it relies
                // on being set from the UI thread.
                if (this.ReadingChanged != value)
                {
                    this.readingInput.InputBackColor = value ? Color.Coral : SystemColors.ControlLight;
                }
            }
        }
        public bool StatusButtonVisible
        {
            get { return this.btnStatusAdvanced.Visible; }
            set { this.InvokeIfRequired(() => this.btnStatusAdvanced.Visible = value); }
        }
        public bool ToggleUnitVisible
        {
            get { return this.btnUnit.Visible; }
            set { this.InvokeIfRequired(() => this.btnUnit.Visible = value); }
        }

        /// <summary>
        /// Raised through CallThreadedEvent so that slow IR work in a handler can run away from the
        /// UI thread; the same applies to the other button handlers here.
        /// </summary>
        private void OnReadClick(object sender, EventArgs e)
        {
            this.Events.CallThreadedEvent(readEventKey, sender, e);
        }

        private void OnStartClick(object sender, EventArgs e)
        {
            this.Events.CallThreadedEvent(startEventKey, sender, e);
        }

        private void OnStopClick(object sender, EventArgs e)
        {
            this.Events.CallThreadedEvent(stopEventKey, sender, e);
        }

        private void OnPauseClick(object sender, EventArgs e)
        {
            this.Events.CallThreadedEvent(pauseEventKey, sender, e);
        }

        private void OnProgramClick(object sender, EventArgs e)
        {
            this.Events.CallThreadedEvent(programEventKey, sender, e);
        }

        private void OnCEHighPower(object sender, EventArgs e)
        {
            this.Events.CallThreadedEvent(ceHighPowerEventKey, sender, e);
        }

        /// <summary>
        /// The button to read register values from a Radio
        /// </summary>
        public event EventHandler Read
        {
            add { this.Events.AddHandler(readEventKey, value); }
            remove { this.Events.RemoveHandler(readEventKey, value); }
        }
        /// <summary>
        /// The button to start listening for endpoints on the IR port
        /// </summary>
        public event EventHandler Start
        {
            add { this.Events.AddHandler(startEventKey, value); }
            remove { this.Events.RemoveHandler(startEventKey, value); }
        }
        /// <summary>
        /// The button to stop listening for endpoints on the IR port.
        /// </summary>
        public event EventHandler Stop
        {
            add { this.Events.AddHandler(stopEventKey, value); }
            remove { this.Events.RemoveHandler(stopEventKey, value); }
        }
        /// <summary>
        /// The button to pause listening for endpoints on the IR port.
        /// </summary>
        public event EventHandler Pause
        {
            add { this.Events.AddHandler(pauseEventKey, value); }
            remove { this.Events.RemoveHandler(pauseEventKey, value); }
        }
        /// <summary>
        /// The button to write configurations to a Radio.
        /// </summary>
        public event EventHandler Program
        {
            add { this.Events.AddHandler(programEventKey, value); }
            remove { this.Events.RemoveHandler(programEventKey, value); }
        }
        /// <summary>
        /// The button to get drive values from a Radio.
        /// </summary>
        public event EventHandler QueryDriveCircle
        {
            add { this.btnQueryDriveCircle.Click += value; }
            remove { this.btnQueryDriveCircle.Click -= value; }
        }
        /// <summary>
        /// The button to view extended IR details from the endpoint.
        /// </summary>
        public event EventHandler ViewExtendedStatus
        {
            add { this.btnStatusAdvanced.Click += value; }
            remove { this.btnStatusAdvanced.Click -= value; }
        }
        /// <summary>
        /// The button to proceed to the next unit.  This will cover both pausing on a match (RTR report) as well as unit ready to program.
        /// </summary>
        public event EventHandler NextUnit
        {
            add { this.btnUnit.Click += value; }
            remove { this.btnUnit.Click -= value; }
        }
        /// <summary>
        /// The button to return to Read/Program listen mode
        /// </summary>
        public event EventHandler Listen
        {
            add { this.btnListen.Click += value; }
            remove { this.btnListen.Click -= value; }
        }
        /// <summary>
        /// The button to open the advanced IR option's menu.
        /// </summary>
        public event EventHandler Advanced
        {
            add { this.btnMeAdvancedIrOptions.Click += value; }
            remove { this.btnMeAdvancedIrOptions.Click -= value; }
        }
        /// <summary>
        /// The button to programmatically change the drive circle value.
        /// </summary>
        public event EventHandler ChangeDriveCircle
        {
            add { this.btnDriveCircle.Click += value; }
            remove { this.btnDriveCircle.Click -= value; }
        }
        /// <summary>
        /// The button to programmatically change the CE High Power event.
        /// </summary>
        public event EventHandler HighPower
        {
            // Goes through OnCEHighPower and the keyed list, so it is raised the same way as Read
            // and Program.
            add { this.Events.AddHandler(ceHighPowerEventKey, value); }
            remove { this.Events.RemoveHandler(ceHighPowerEventKey, value); }
        }

        /// <summary>
        /// Set the DataContext for this class.
        /// </summary>
        public object DataContext
        {
            // Rebinds every designer binding and every binding added in the constructor to the new
            // object; the designer only sets the model type, so values appear once this is
            // assigned.
            set { this.bsDataContext.DataSource = value; }
        }

        /// <summary>
        /// Used to force the listen button to be focused. Used during RTR Bulk programming.
        /// </summary>
        public void SetListenButtonFocus()
        {
            // Enables the button before focusing it, because a disabled control cannot take focus.
            // Enabled is also bound to ActionsEnabled, so a later model update can disable it
            // again.
            this.InvokeIfRequired(() =>
                {
                    this.btnListen.Enabled = true;
                    this.btnListen.Focus();
                });
        }

        /// <summary>
        /// Used to set the Read button to be focused. Used during FusionIR bulk programming.
        /// </summary>
        public void SetReadButtonFocus()
        {
            this.InvokeIfRequired(() =>
            {
                // Enables the button first for the same reason as SetListenButtonFocus; Enabled
                // here is bound to ReadEnable.
                this.btnRead.Enabled = true;
                this.btnRead.Focus();
            });
        }

        /// <summary>
        /// Overrides the base method to always make the read button the starting control.
        /// </summary>
        public override void Add(IList controls)
        {
            // Focus is set after the base method adds the controls, so the read button receives it
            // instead of whatever the base call focused.
            base.Add(controls);
            this.btnRead.Focus();
        }
    }
}
