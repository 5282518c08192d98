namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionRfAdvancedDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem miBack;
        private CalvaVo.FieldSoftware.View.BatteryTitleBar batteryTitleBar;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Panel pActions;
        private System.Windows.Forms.Button btnGetDateTime;
        private System.Windows.Forms.Label lblEndpointTime;
        private System.Windows.Forms.Button btnGetExtendedStatus;
        private System.Windows.Forms.Button btnViewExtendedStatus;
        private System.Windows.Forms.Button btnGetFirmwareVersion;
        private System.Windows.Forms.Label lblFirmwareVersion;
        private System.Windows.Forms.Button btnGetLocation;
        private System.Windows.Forms.Label lblLocation;
        private System.Windows.Forms.Panel pFlowStudy;
        private System.Windows.Forms.Button btnStartFlowRateStudy;
        private System.Windows.Forms.Button btnGetFlowRateStudyResults;
        private System.Windows.Forms.Button btnSaveFlowRateStudyResults;
        private System.Windows.Forms.Label lblFlowStudyResult;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miBack = new System.Windows.Forms.MenuItem();
            this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.pActions = new System.Windows.Forms.Panel();
            this.btnGetDateTime = new System.Windows.Forms.Button();
            this.lblEndpointTime = new System.Windows.Forms.Label();
            this.btnGetExtendedStatus = new System.Windows.Forms.Button();
            this.btnViewExtendedStatus = new System.Windows.Forms.Button();
            this.btnGetFirmwareVersion = new System.Windows.Forms.Button();
            this.lblFirmwareVersion = new System.Windows.Forms.Label();
            this.btnGetLocation = new System.Windows.Forms.Button();
            this.lblLocation = new System.Windows.Forms.Label();
            this.pFlowStudy = new System.Windows.Forms.Panel();
            this.btnStartFlowRateStudy = new System.Windows.Forms.Button();
            this.btnGetFlowRateStudyResults = new System.Windows.Forms.Button();
            this.btnSaveFlowRateStudyResults = new System.Windows.Forms.Button();
            this.lblFlowStudyResult = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).BeginInit();
            this.pActions.SuspendLayout();
            this.pFlowStudy.SuspendLayout();
            this.SuspendLayout();

            // mainMenu1
            this.mainMenu1.MenuItems.Add(this.miBack);

            // miBack
            this.miBack.Text = "Back";
            this.miBack.Click += new System.EventHandler(this.OnBackClick);

            // batteryTitleBar
            this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
            this.batteryTitleBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar.Location = new System.Drawing.Point(0, 0);
            this.batteryTitleBar.Name = "batteryTitleBar";
            this.batteryTitleBar.Size = new System.Drawing.Size(320, 24);
            this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;

            // bsDataContext
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionMERFAdvancedDialogViewModel);

            // pActions
            this.pActions.AutoScroll = true;
            this.pActions.Controls.Add(this.btnGetDateTime);
            this.pActions.Controls.Add(this.lblEndpointTime);
            this.pActions.Controls.Add(this.btnGetExtendedStatus);
            this.pActions.Controls.Add(this.btnViewExtendedStatus);
            this.pActions.Controls.Add(this.btnGetFirmwareVersion);
            this.pActions.Controls.Add(this.lblFirmwareVersion);
            this.pActions.Controls.Add(this.btnGetLocation);
            this.pActions.Controls.Add(this.lblLocation);
            this.pActions.Controls.Add(this.pFlowStudy);
            this.pActions.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.pActions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pActions.Location = new System.Drawing.Point(0, 24);
            this.pActions.Name = "pActions";
            this.pActions.Size = new System.Drawing.Size(320, 296);

            // btnGetDateTime
            this.btnGetDateTime.Location = new System.Drawing.Point(4, 4);
            this.btnGetDateTime.Name = "btnGetDateTime";
            this.btnGetDateTime.Size = new System.Drawing.Size(124, 28);
            this.btnGetDateTime.Text = "Date/Time";

            // lblEndpointTime
            this.lblEndpointTime.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "EndpointTime", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblEndpointTime.Location = new System.Drawing.Point(132, 10);
            this.lblEndpointTime.Name = "lblEndpointTime";
            this.lblEndpointTime.Size = new System.Drawing.Size(184, 20);

            // btnGetExtendedStatus
            this.btnGetExtendedStatus.Location = new System.Drawing.Point(4, 36);
            this.btnGetExtendedStatus.Name = "btnGetExtendedStatus";
            this.btnGetExtendedStatus.Size = new System.Drawing.Size(124, 28);
            this.btnGetExtendedStatus.Text = "Extended Status";

            // btnViewExtendedStatus
            this.btnViewExtendedStatus.Location = new System.Drawing.Point(132, 36);
            this.btnViewExtendedStatus.Name = "btnViewExtendedStatus";
            this.btnViewExtendedStatus.Size = new System.Drawing.Size(80, 28);
            this.btnViewExtendedStatus.Text = "View";
            this.btnViewExtendedStatus.Visible = false;

            // btnGetFirmwareVersion
            this.btnGetFirmwareVersion.Location = new System.Drawing.Point(4, 68);
            this.btnGetFirmwareVersion.Name = "btnGetFirmwareVersion";
            this.btnGetFirmwareVersion.Size = new System.Drawing.Size(124, 28);
            this.btnGetFirmwareVersion.Text = "Firmware";

            // lblFirmwareVersion
            this.lblFirmwareVersion.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "FirmwareVersion", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblFirmwareVersion.Location = new System.Drawing.Point(132, 74);
            this.lblFirmwareVersion.Name = "lblFirmwareVersion";
            this.lblFirmwareVersion.Size = new System.Drawing.Size(184, 20);

            // btnGetLocation
            this.btnGetLocation.Location = new System.Drawing.Point(4, 100);
            this.btnGetLocation.Name = "btnGetLocation";
            this.btnGetLocation.Size = new System.Drawing.Size(124, 28);
            this.btnGetLocation.Text = "GPS Location";

            // lblLocation
            this.lblLocation.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Location", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblLocation.Location = new System.Drawing.Point(132, 106);
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.Size = new System.Drawing.Size(184, 20);

            // pFlowStudy
            this.pFlowStudy.Controls.Add(this.btnStartFlowRateStudy);
            this.pFlowStudy.Controls.Add(this.btnGetFlowRateStudyResults);
            this.pFlowStudy.Controls.Add(this.btnSaveFlowRateStudyResults);
            this.pFlowStudy.Controls.Add(this.lblFlowStudyResult);
            this.pFlowStudy.Location = new System.Drawing.Point(0, 132);
            this.pFlowStudy.Name = "pFlowStudy";
            this.pFlowStudy.Size = new System.Drawing.Size(320, 150);

            // btnStartFlowRateStudy
            this.btnStartFlowRateStudy.Location = new System.Drawing.Point(4, 0);
            this.btnStartFlowRateStudy.Name = "btnStartFlowRateStudy";
            this.btnStartFlowRateStudy.Size = new System.Drawing.Size(124, 28);
            this.btnStartFlowRateStudy.Text = "Start Flow Study";

            // btnGetFlowRateStudyResults
            this.btnGetFlowRateStudyResults.Location = new System.Drawing.Point(4, 32);
            this.btnGetFlowRateStudyResults.Name = "btnGetFlowRateStudyResults";
            this.btnGetFlowRateStudyResults.Size = new System.Drawing.Size(124, 28);
            this.btnGetFlowRateStudyResults.Text = "Flow Results";

            // btnSaveFlowRateStudyResults
            this.btnSaveFlowRateStudyResults.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "SaveFlowRateStudyResultsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnSaveFlowRateStudyResults.Location = new System.Drawing.Point(132, 32);
            this.btnSaveFlowRateStudyResults.Name = "btnSaveFlowRateStudyResults";
            this.btnSaveFlowRateStudyResults.Size = new System.Drawing.Size(80, 28);
            this.btnSaveFlowRateStudyResults.Text = "Save";

            // lblFlowStudyResult
            this.lblFlowStudyResult.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bsDataContext, "FlowRateResultsVisible", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblFlowStudyResult.Location = new System.Drawing.Point(4, 64);
            this.lblFlowStudyResult.Name = "lblFlowStudyResult";
            this.lblFlowStudyResult.Size = new System.Drawing.Size(312, 80);

            // OrionRfAdvancedDialog
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(320, 320);
            this.ControlBox = false;
            this.Controls.Add(this.pActions);
            this.Controls.Add(this.batteryTitleBar);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "OrionRfAdvancedDialog";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).EndInit();
            this.pFlowStudy.ResumeLayout(false);
            this.pActions.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
