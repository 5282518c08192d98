namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionMEIRAdvancedDialog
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
        private System.Windows.Forms.Label lblFirmwareCaption;
        private System.Windows.Forms.Label lblFirmwareVersion;
        private System.Windows.Forms.Label lblMeterTypeCaption;
        private System.Windows.Forms.Label lblMeterType;
        private System.Windows.Forms.Button btnSetDateTime;
        private System.Windows.Forms.Label lblDateTimeStatus;
        private System.Windows.Forms.Button btnSetGpsLocation;
        private System.Windows.Forms.Label lblGpsLocation;
        private System.Windows.Forms.Button btnGetBatteryStatus;
        private System.Windows.Forms.Label lblBatteryStatus;
        private System.Windows.Forms.Button btnStartFlowRateStudy;
        private System.Windows.Forms.Button btnGetFlowRateStudy;
        private System.Windows.Forms.Button btnSaveFlowRateStudy;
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
            this.lblFirmwareCaption = new System.Windows.Forms.Label();
            this.lblFirmwareVersion = new System.Windows.Forms.Label();
            this.lblMeterTypeCaption = new System.Windows.Forms.Label();
            this.lblMeterType = new System.Windows.Forms.Label();
            this.btnSetDateTime = new System.Windows.Forms.Button();
            this.lblDateTimeStatus = new System.Windows.Forms.Label();
            this.btnSetGpsLocation = new System.Windows.Forms.Button();
            this.lblGpsLocation = new System.Windows.Forms.Label();
            this.btnGetBatteryStatus = new System.Windows.Forms.Button();
            this.lblBatteryStatus = new System.Windows.Forms.Label();
            this.btnStartFlowRateStudy = new System.Windows.Forms.Button();
            this.btnGetFlowRateStudy = new System.Windows.Forms.Button();
            this.btnSaveFlowRateStudy = new System.Windows.Forms.Button();
            this.lblFlowStudyResult = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).BeginInit();
            this.pActions.SuspendLayout();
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
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionMEIRAdvancedDialogViewModel);

            // pActions
            this.pActions.AutoScroll = true;
            this.pActions.Controls.Add(this.lblFirmwareCaption);
            this.pActions.Controls.Add(this.lblFirmwareVersion);
            this.pActions.Controls.Add(this.lblMeterTypeCaption);
            this.pActions.Controls.Add(this.lblMeterType);
            this.pActions.Controls.Add(this.btnSetDateTime);
            this.pActions.Controls.Add(this.lblDateTimeStatus);
            this.pActions.Controls.Add(this.btnSetGpsLocation);
            this.pActions.Controls.Add(this.lblGpsLocation);
            this.pActions.Controls.Add(this.btnGetBatteryStatus);
            this.pActions.Controls.Add(this.lblBatteryStatus);
            this.pActions.Controls.Add(this.btnStartFlowRateStudy);
            this.pActions.Controls.Add(this.btnGetFlowRateStudy);
            this.pActions.Controls.Add(this.btnSaveFlowRateStudy);
            this.pActions.Controls.Add(this.lblFlowStudyResult);
            this.pActions.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.pActions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pActions.Location = new System.Drawing.Point(0, 24);
            this.pActions.Name = "pActions";
            this.pActions.Size = new System.Drawing.Size(320, 296);

            // lblFirmwareCaption
            this.lblFirmwareCaption.Location = new System.Drawing.Point(4, 6);
            this.lblFirmwareCaption.Name = "lblFirmwareCaption";
            this.lblFirmwareCaption.Size = new System.Drawing.Size(90, 20);
            this.lblFirmwareCaption.Text = "Firmware:";

            // lblFirmwareVersion
            this.lblFirmwareVersion.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "FirmwareVersion", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblFirmwareVersion.Location = new System.Drawing.Point(98, 6);
            this.lblFirmwareVersion.Name = "lblFirmwareVersion";
            this.lblFirmwareVersion.Size = new System.Drawing.Size(218, 20);

            // lblMeterTypeCaption
            this.lblMeterTypeCaption.Location = new System.Drawing.Point(4, 28);
            this.lblMeterTypeCaption.Name = "lblMeterTypeCaption";
            this.lblMeterTypeCaption.Size = new System.Drawing.Size(90, 20);
            this.lblMeterTypeCaption.Text = "Meter Type:";

            // lblMeterType
            this.lblMeterType.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "MeterType", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblMeterType.Location = new System.Drawing.Point(98, 28);
            this.lblMeterType.Name = "lblMeterType";
            this.lblMeterType.Size = new System.Drawing.Size(218, 20);

            // btnSetDateTime
            this.btnSetDateTime.Location = new System.Drawing.Point(4, 52);
            this.btnSetDateTime.Name = "btnSetDateTime";
            this.btnSetDateTime.Size = new System.Drawing.Size(124, 28);
            this.btnSetDateTime.Text = "Set Date/Time";

            // lblDateTimeStatus
            this.lblDateTimeStatus.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DateTimeStatus", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblDateTimeStatus.Location = new System.Drawing.Point(132, 52);
            this.lblDateTimeStatus.Name = "lblDateTimeStatus";
            this.lblDateTimeStatus.Size = new System.Drawing.Size(184, 28);

            // btnSetGpsLocation
            this.btnSetGpsLocation.Location = new System.Drawing.Point(4, 84);
            this.btnSetGpsLocation.Name = "btnSetGpsLocation";
            this.btnSetGpsLocation.Size = new System.Drawing.Size(124, 28);
            this.btnSetGpsLocation.Text = "Set GPS";

            // lblGpsLocation
            this.lblGpsLocation.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "GpsLocation", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblGpsLocation.Location = new System.Drawing.Point(132, 84);
            this.lblGpsLocation.Name = "lblGpsLocation";
            this.lblGpsLocation.Size = new System.Drawing.Size(184, 28);

            // btnGetBatteryStatus
            this.btnGetBatteryStatus.Location = new System.Drawing.Point(4, 116);
            this.btnGetBatteryStatus.Name = "btnGetBatteryStatus";
            this.btnGetBatteryStatus.Size = new System.Drawing.Size(124, 28);
            this.btnGetBatteryStatus.Text = "Battery";

            // lblBatteryStatus
            this.lblBatteryStatus.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "BatteryStatus", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblBatteryStatus.Location = new System.Drawing.Point(132, 122);
            this.lblBatteryStatus.Name = "lblBatteryStatus";
            this.lblBatteryStatus.Size = new System.Drawing.Size(184, 20);

            // btnStartFlowRateStudy
            this.btnStartFlowRateStudy.Location = new System.Drawing.Point(4, 148);
            this.btnStartFlowRateStudy.Name = "btnStartFlowRateStudy";
            this.btnStartFlowRateStudy.Size = new System.Drawing.Size(124, 28);
            this.btnStartFlowRateStudy.Text = "Start Flow Study";

            // btnGetFlowRateStudy
            this.btnGetFlowRateStudy.Location = new System.Drawing.Point(4, 180);
            this.btnGetFlowRateStudy.Name = "btnGetFlowRateStudy";
            this.btnGetFlowRateStudy.Size = new System.Drawing.Size(124, 28);
            this.btnGetFlowRateStudy.Text = "Flow Results";

            // btnSaveFlowRateStudy
            this.btnSaveFlowRateStudy.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "FlowStudySaveEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnSaveFlowRateStudy.Location = new System.Drawing.Point(132, 180);
            this.btnSaveFlowRateStudy.Name = "btnSaveFlowRateStudy";
            this.btnSaveFlowRateStudy.Size = new System.Drawing.Size(80, 28);
            this.btnSaveFlowRateStudy.Text = "Save";

            // lblFlowStudyResult
            this.lblFlowStudyResult.Location = new System.Drawing.Point(4, 212);
            this.lblFlowStudyResult.Name = "lblFlowStudyResult";
            this.lblFlowStudyResult.Size = new System.Drawing.Size(312, 80);

            // OrionMEIRAdvancedDialog
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(320, 320);
            this.ControlBox = false;
            this.Controls.Add(this.pActions);
            this.Controls.Add(this.batteryTitleBar);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "OrionMEIRAdvancedDialog";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).EndInit();
            this.pActions.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
