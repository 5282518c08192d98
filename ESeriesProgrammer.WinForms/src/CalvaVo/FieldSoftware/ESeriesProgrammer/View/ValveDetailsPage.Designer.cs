namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
    partial class ValveDetailsPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Visual Studio Form Designer Code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelValveSN = new System.Windows.Forms.Label();
            this.labelValveSNValue = new System.Windows.Forms.Label();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.labelValveStatus = new System.Windows.Forms.Label();
            this.labelValvePosition = new System.Windows.Forms.Label();
            this.labelValveMoveTime = new System.Windows.Forms.Label();
            this.labelValveStatusValue = new System.Windows.Forms.Label();
            this.labelValvePositionValue = new System.Windows.Forms.Label();
            this.labelValveMoveTimeValue = new System.Windows.Forms.Label();
            this.btnOpen = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btnPartial = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnMore = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.labelOperatingMode = new System.Windows.Forms.Label();
            this.labelFirmwareType = new System.Windows.Forms.Label();
            this.labelOperatingModeValue = new System.Windows.Forms.Label();
            this.labelFirmwareTypeValue = new System.Windows.Forms.Label();
            this.labelBatteryPercentage = new System.Windows.Forms.Label();
            this.labelEndpointSN = new System.Windows.Forms.Label();
            this.labelEndpointSNValue = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            // 
            // labelValveSN
            // 
            this.labelValveSN.Location = new System.Drawing.Point(3, 3);
            this.labelValveSN.Name = "labelValveSN";
            this.labelValveSN.Size = new System.Drawing.Size(137, 19);
            this.labelValveSN.Text = "Valve S/N: ";
            // 
            // labelValveSNValue
            // 
            this.labelValveSNValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "SerialNumber", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.labelValveSNValue.Location = new System.Drawing.Point(146, 3);
            this.labelValveSNValue.Name = "labelValveSNValue";
            this.labelValveSNValue.Size = new System.Drawing.Size(171, 19);
            this.labelValveSNValue.Text = "N/A";
            // 
            // bsDataContext
            // 
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.ESeriesProgrammer.Model.ValveDetailsViewModel);
            // 
            // labelValveStatus
            // 
            this.labelValveStatus.Location = new System.Drawing.Point(3, 41);
            this.labelValveStatus.Name = "labelValveStatus";
            this.labelValveStatus.Size = new System.Drawing.Size(137, 19);
            this.labelValveStatus.Text = "Status:";
            // 
            // labelValvePosition
            // 
            this.labelValvePosition.Location = new System.Drawing.Point(3, 22);
            this.labelValvePosition.Name = "labelValvePosition";
            this.labelValvePosition.Size = new System.Drawing.Size(137, 19);
            this.labelValvePosition.Text = "Position:";
            // 
            // labelValveMoveTime
            // 
            this.labelValveMoveTime.Location = new System.Drawing.Point(3, 95);
            this.labelValveMoveTime.Name = "labelValveMoveTime";
            this.labelValveMoveTime.Size = new System.Drawing.Size(137, 19);
            this.labelValveMoveTime.Text = "Last Movement Time:";
            // 
            // labelValveStatusValue
            // 
            this.labelValveStatusValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext,"Status", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.labelValveStatusValue.Location = new System.Drawing.Point(146, 41);
            this.labelValveStatusValue.Name = "labelValveStatusValue";
            this.labelValveStatusValue.Size = new System.Drawing.Size(171, 35);
            this.labelValveStatusValue.Text = "N/A";
            // 
            // labelValvePositionValue
            // 
            this.labelValvePositionValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Position", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.labelValvePositionValue.Location = new System.Drawing.Point(146, 22);
            this.labelValvePositionValue.Name = "labelValvePositionValue";
            this.labelValvePositionValue.Size = new System.Drawing.Size(171, 19);
            this.labelValvePositionValue.Text = "N/A";
            // 
            // labelValveMoveTimeValue
            // 
            this.labelValveMoveTimeValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext,"LastMovementTime", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged, null, "g"));
            this.labelValveMoveTimeValue.Location = new System.Drawing.Point(146, 95);
            this.labelValveMoveTimeValue.Name = "labelValveMoveTimeValue";
            this.labelValveMoveTimeValue.Size = new System.Drawing.Size(171, 19);
            this.labelValveMoveTimeValue.Text = "N/A";
            // 
            // btnOpen
            // 
            this.btnOpen.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ButtonOpenEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.btnOpen.Location = new System.Drawing.Point(3, 140);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(100, 38);
            this.btnOpen.TabIndex = 10;
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new System.EventHandler(this.OnButtonOpenClick);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(3, 76);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(137, 19);
            this.label3.Text = "Valve Battery:";
            // 
            // progressBar1
            // 
            this.progressBar1.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bsDataContext, "BatteryLevel", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.progressBar1.Location = new System.Drawing.Point(146, 76);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(121, 19);
            // 
            // btnPartial
            // 
            this.btnPartial.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ButtonPartialEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.btnPartial.Location = new System.Drawing.Point(109, 140);
            this.btnPartial.Name = "btnPartial";
            this.btnPartial.Size = new System.Drawing.Size(102, 38);
            this.btnPartial.TabIndex = 11;
            this.btnPartial.Text = "Partial";
            this.btnPartial.Click += new System.EventHandler(this.OnButtonPartialClick);
            this.btnPartial.Visible = false;
            // 
            // btnClose
            // 
            this.btnClose.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ButtonCloseEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.btnClose.Location = new System.Drawing.Point(217, 140);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 38);
            this.btnClose.TabIndex = 12;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.OnButtonCloseClick);
            // 
            // btnMore
            // 
            this.btnMore.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.btnMore.Location = new System.Drawing.Point(273, 76);
            this.btnMore.Name = "btnMore";
            this.btnMore.Size = new System.Drawing.Size(44, 19);
            this.btnMore.TabIndex = 21;
            this.btnMore.Text = "more";
            this.btnMore.Click += new System.EventHandler(this.btnMore_Click);
            // 
            // btnBack
            // 
            this.btnBack.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.btnBack.Location = new System.Drawing.Point(3, 158);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(44, 20);
            this.btnBack.TabIndex = 22;
            this.btnBack.Text = "less";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // labelOperatingMode
            // 
            this.labelOperatingMode.Location = new System.Drawing.Point(3, 114);
            this.labelOperatingMode.Name = "labelOperatingMode";
            this.labelOperatingMode.Size = new System.Drawing.Size(137, 19);
            this.labelOperatingMode.Text = "Operating Mode:";
            // 
            // labelFirmwareType
            // 
            this.labelFirmwareType.Location = new System.Drawing.Point(3, 133);
            this.labelFirmwareType.Name = "labelFirmwareType";
            this.labelFirmwareType.Size = new System.Drawing.Size(137, 19);
            this.labelFirmwareType.Text = "Firmware Type:";
            // 
            // labelOperatingModeValue
            // 
            this.labelOperatingModeValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "OperatingModeText", true));
            this.labelOperatingModeValue.Location = new System.Drawing.Point(146, 114);
            this.labelOperatingModeValue.Name = "labelOperatingModeValue";
            this.labelOperatingModeValue.Size = new System.Drawing.Size(171, 19);
            this.labelOperatingModeValue.Text = "N/A";
            // 
            // labelFirmwareTypeValue
            // 
            this.labelFirmwareTypeValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "FirmwareTypeText", true));
            this.labelFirmwareTypeValue.Location = new System.Drawing.Point(146, 133);
            this.labelFirmwareTypeValue.Name = "labelFirmwareTypeValue";
            this.labelFirmwareTypeValue.Size = new System.Drawing.Size(171, 19);
            this.labelFirmwareTypeValue.Text = "N/A";
            // 
            // labelBatteryPercentage
            // 
            this.labelBatteryPercentage.BackColor = System.Drawing.Color.Transparent;
            this.labelBatteryPercentage.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "BatteryLevelText", true));
            this.labelBatteryPercentage.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labelBatteryPercentage.Location = new System.Drawing.Point(191, 79);
            this.labelBatteryPercentage.Name = "labelBatteryPercentage";
            this.labelBatteryPercentage.Size = new System.Drawing.Size(35, 13);
            this.labelBatteryPercentage.Text = "N/A";
            // 
            // labelEndpointSN
            // 
            this.labelEndpointSN.Location = new System.Drawing.Point(3, 95);
            this.labelEndpointSN.Name = "labelEndpointSN";
            this.labelEndpointSN.Size = new System.Drawing.Size(137, 19);
            this.labelEndpointSN.Text = "Endpoint S/N";
            // 
            // labelEndpointSNValue
            // 
            this.labelEndpointSNValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "EndpointSerialNumber", true));
            this.labelEndpointSNValue.Location = new System.Drawing.Point(146, 95);
            this.labelEndpointSNValue.Name = "labelEndpointSNValue";
            this.labelEndpointSNValue.Size = new System.Drawing.Size(171, 19);
            this.labelEndpointSNValue.Text = "N/A";
            // 
            // ValveDetailsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelEndpointSNValue);
            this.Controls.Add(this.labelEndpointSN);
            this.Controls.Add(this.labelBatteryPercentage);
            this.Controls.Add(this.labelFirmwareTypeValue);
            this.Controls.Add(this.labelOperatingModeValue);
            this.Controls.Add(this.labelFirmwareType);
            this.Controls.Add(this.labelOperatingMode);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnMore);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnPartial);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.labelValveMoveTimeValue);
            this.Controls.Add(this.labelValvePositionValue);
            this.Controls.Add(this.labelValveStatusValue);
            this.Controls.Add(this.labelValveMoveTime);
            this.Controls.Add(this.labelValvePosition);
            this.Controls.Add(this.labelValveStatus);
            this.Controls.Add(this.labelValveSNValue);
            this.Controls.Add(this.labelValveSN);
            this.Name = "ValveDetailsPage";
            this.Size = new System.Drawing.Size(320, 181);
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label labelValveSN;
        private System.Windows.Forms.Label labelValveSNValue;
        private System.Windows.Forms.Label labelValveStatus;
        private System.Windows.Forms.Label labelValvePosition;
        private System.Windows.Forms.Label labelValveMoveTime;
        private System.Windows.Forms.Label labelValveStatusValue;
        private System.Windows.Forms.Label labelValvePositionValue;
        private System.Windows.Forms.Label labelValveMoveTimeValue;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button btnPartial;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnMore;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Label labelOperatingMode;
        private System.Windows.Forms.Label labelFirmwareType;
        private System.Windows.Forms.Label labelOperatingModeValue;
        private System.Windows.Forms.Label labelFirmwareTypeValue;
        private System.Windows.Forms.Label labelBatteryPercentage;
        private System.Windows.Forms.Label labelEndpointSN;
        private System.Windows.Forms.Label labelEndpointSNValue;
    }
}
