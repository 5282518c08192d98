namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionQuickReadSinglePage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Label lblSerialNumberCaption;
        private System.Windows.Forms.TextBox txtSerialNumber;
        private System.Windows.Forms.Label lblUnit;
        private System.Windows.Forms.Button btnUnit;
        private System.Windows.Forms.Panel pCe;
        private System.Windows.Forms.Label lblCe;
        private System.Windows.Forms.Panel pMe;
        private System.Windows.Forms.Label lblMe;
        private System.Windows.Forms.Label lblMeterType;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblCountCaption;
        private System.Windows.Forms.Label lblTotalCaption;
        private System.Windows.Forms.Label lblDeltaTimeCaption;
        private System.Windows.Forms.Label lblDurationCaption;
        private System.Windows.Forms.Label lblSignalStrengthCaption;
        private System.Windows.Forms.Label lblCount;
        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.Label lblDeltaTime;
        private System.Windows.Forms.Label lblDuration;
        private System.Windows.Forms.Label lblSignalStrength;
        private System.Windows.Forms.DataGrid dgReadings;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Button btnAdvanced;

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
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.lblSerialNumberCaption = new System.Windows.Forms.Label();
            this.txtSerialNumber = new System.Windows.Forms.TextBox();
            this.lblUnit = new System.Windows.Forms.Label();
            this.btnUnit = new System.Windows.Forms.Button();
            this.pCe = new System.Windows.Forms.Panel();
            this.lblCe = new System.Windows.Forms.Label();
            this.pMe = new System.Windows.Forms.Panel();
            this.lblMe = new System.Windows.Forms.Label();
            this.lblMeterType = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblCountCaption = new System.Windows.Forms.Label();
            this.lblTotalCaption = new System.Windows.Forms.Label();
            this.lblDeltaTimeCaption = new System.Windows.Forms.Label();
            this.lblDurationCaption = new System.Windows.Forms.Label();
            this.lblSignalStrengthCaption = new System.Windows.Forms.Label();
            this.lblCount = new System.Windows.Forms.Label();
            this.lblTotal = new System.Windows.Forms.Label();
            this.lblDeltaTime = new System.Windows.Forms.Label();
            this.lblDuration = new System.Windows.Forms.Label();
            this.lblSignalStrength = new System.Windows.Forms.Label();
            this.dgReadings = new System.Windows.Forms.DataGrid();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnAdvanced = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).BeginInit();
            this.SuspendLayout();

            // bsDataContext
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionQuickReadSinglePageViewModel);

            // lblSerialNumberCaption
            this.lblSerialNumberCaption.Location = new System.Drawing.Point(4, 7);
            this.lblSerialNumberCaption.Name = "lblSerialNumberCaption";
            this.lblSerialNumberCaption.Size = new System.Drawing.Size(36, 20);
            this.lblSerialNumberCaption.Text = "S/N:";

            // txtSerialNumber
            this.txtSerialNumber.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ButtonsEnable", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.txtSerialNumber.Location = new System.Drawing.Point(42, 4);
            this.txtSerialNumber.MaxLength = 10;
            this.txtSerialNumber.Name = "txtSerialNumber";
            this.txtSerialNumber.Size = new System.Drawing.Size(110, 24);

            // lblUnit
            this.lblUnit.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "UnitText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblUnit.Location = new System.Drawing.Point(158, 7);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(72, 20);

            // btnUnit
            this.btnUnit.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ButtonsEnable", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnUnit.Location = new System.Drawing.Point(234, 4);
            this.btnUnit.Name = "btnUnit";
            this.btnUnit.Size = new System.Drawing.Size(82, 26);
            this.btnUnit.Text = "Unit";
            this.btnUnit.Visible = false;

            // pCe
            this.pCe.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pCe.DataBindings.Add(new System.Windows.Forms.Binding("BackColor", this.bsDataContext, "CeIndicatorColor", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.pCe.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bsDataContext, "IsCeConfigured", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.pCe.Location = new System.Drawing.Point(4, 34);
            this.pCe.Name = "pCe";
            this.pCe.Size = new System.Drawing.Size(18, 18);

            // lblCe
            this.lblCe.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bsDataContext, "IsCeConfigured", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblCe.Location = new System.Drawing.Point(24, 35);
            this.lblCe.Name = "lblCe";
            this.lblCe.Size = new System.Drawing.Size(30, 18);
            this.lblCe.Text = "CE";

            // pMe
            this.pMe.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pMe.DataBindings.Add(new System.Windows.Forms.Binding("BackColor", this.bsDataContext, "MeIndicatorColor", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.pMe.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bsDataContext, "IsMeConfigured", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.pMe.Location = new System.Drawing.Point(58, 34);
            this.pMe.Name = "pMe";
            this.pMe.Size = new System.Drawing.Size(18, 18);

            // lblMe
            this.lblMe.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bsDataContext, "IsMeConfigured", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblMe.Location = new System.Drawing.Point(78, 35);
            this.lblMe.Name = "lblMe";
            this.lblMe.Size = new System.Drawing.Size(30, 18);
            this.lblMe.Text = "ME";

            // lblMeterType
            this.lblMeterType.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "MeterType", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblMeterType.Location = new System.Drawing.Point(112, 35);
            this.lblMeterType.Name = "lblMeterType";
            this.lblMeterType.Size = new System.Drawing.Size(204, 18);

            // lblStatus
            this.lblStatus.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "StatusText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblStatus.Location = new System.Drawing.Point(4, 56);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(312, 32);

            // lblCountCaption
            this.lblCountCaption.Location = new System.Drawing.Point(4, 90);
            this.lblCountCaption.Name = "lblCountCaption";
            this.lblCountCaption.Size = new System.Drawing.Size(62, 18);
            this.lblCountCaption.Text = "Count";

            // lblTotalCaption
            this.lblTotalCaption.Location = new System.Drawing.Point(66, 90);
            this.lblTotalCaption.Name = "lblTotalCaption";
            this.lblTotalCaption.Size = new System.Drawing.Size(62, 18);
            this.lblTotalCaption.Text = "Total";

            // lblDeltaTimeCaption
            this.lblDeltaTimeCaption.Location = new System.Drawing.Point(128, 90);
            this.lblDeltaTimeCaption.Name = "lblDeltaTimeCaption";
            this.lblDeltaTimeCaption.Size = new System.Drawing.Size(62, 18);
            this.lblDeltaTimeCaption.Text = "ΔT (s)";

            // lblDurationCaption
            this.lblDurationCaption.Location = new System.Drawing.Point(190, 90);
            this.lblDurationCaption.Name = "lblDurationCaption";
            this.lblDurationCaption.Size = new System.Drawing.Size(62, 18);
            this.lblDurationCaption.Text = "Time (s)";

            // lblSignalStrengthCaption
            this.lblSignalStrengthCaption.Location = new System.Drawing.Point(252, 90);
            this.lblSignalStrengthCaption.Name = "lblSignalStrengthCaption";
            this.lblSignalStrengthCaption.Size = new System.Drawing.Size(64, 18);
            this.lblSignalStrengthCaption.Text = "RSSI %";

            // lblCount
            this.lblCount.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "SpecificMobileMessageCount", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblCount.Location = new System.Drawing.Point(4, 108);
            this.lblCount.Name = "lblCount";
            this.lblCount.Size = new System.Drawing.Size(62, 18);

            // lblTotal
            this.lblTotal.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "TotalMobileMessageCount", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblTotal.Location = new System.Drawing.Point(66, 108);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(62, 18);

            // lblDeltaTime
            this.lblDeltaTime.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DeltaTime", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblDeltaTime.Location = new System.Drawing.Point(128, 108);
            this.lblDeltaTime.Name = "lblDeltaTime";
            this.lblDeltaTime.Size = new System.Drawing.Size(62, 18);

            // lblDuration
            this.lblDuration.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Durration", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblDuration.Location = new System.Drawing.Point(190, 108);
            this.lblDuration.Name = "lblDuration";
            this.lblDuration.Size = new System.Drawing.Size(62, 18);

            // lblSignalStrength
            this.lblSignalStrength.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "SignalStrength", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblSignalStrength.Location = new System.Drawing.Point(252, 108);
            this.lblSignalStrength.Name = "lblSignalStrength";
            this.lblSignalStrength.Size = new System.Drawing.Size(64, 18);

            // dgReadings
            this.dgReadings.CaptionVisible = false;
            this.dgReadings.Location = new System.Drawing.Point(4, 130);
            this.dgReadings.Name = "dgReadings";
            this.dgReadings.ReadOnly = true;
            this.dgReadings.RowHeadersVisible = false;
            this.dgReadings.Size = new System.Drawing.Size(312, 146);
            // Tab from the serial number goes on to Start: Mono's DataGrid fails to take the focus while it is empty.
            this.dgReadings.TabStop = false;

            // btnStart
            this.btnStart.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ButtonsEnable", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnStart.Location = new System.Drawing.Point(4, 282);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(74, 30);
            this.btnStart.Text = "Start";
            this.btnStart.Click += new System.EventHandler(this.OnStartClick);

            // btnStop
            this.btnStop.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ButtonsEnable", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnStop.Location = new System.Drawing.Point(4, 282);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(74, 30);
            this.btnStop.Text = "Stop";
            this.btnStop.Visible = false;
            this.btnStop.Click += new System.EventHandler(this.OnStopClick);

            // btnReset
            this.btnReset.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ButtonsEnable", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnReset.Location = new System.Drawing.Point(82, 282);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(74, 30);
            this.btnReset.Text = "Reset";

            // btnAdvanced
            this.btnAdvanced.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "AdvancedEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnAdvanced.Location = new System.Drawing.Point(236, 282);
            this.btnAdvanced.Name = "btnAdvanced";
            this.btnAdvanced.Size = new System.Drawing.Size(80, 30);
            this.btnAdvanced.Text = "Advanced";
            this.btnAdvanced.Visible = false;

            // OrionQuickReadSinglePage
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblSerialNumberCaption);
            this.Controls.Add(this.txtSerialNumber);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.btnUnit);
            this.Controls.Add(this.pCe);
            this.Controls.Add(this.lblCe);
            this.Controls.Add(this.pMe);
            this.Controls.Add(this.lblMe);
            this.Controls.Add(this.lblMeterType);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblCountCaption);
            this.Controls.Add(this.lblTotalCaption);
            this.Controls.Add(this.lblDeltaTimeCaption);
            this.Controls.Add(this.lblDurationCaption);
            this.Controls.Add(this.lblSignalStrengthCaption);
            this.Controls.Add(this.lblCount);
            this.Controls.Add(this.lblTotal);
            this.Controls.Add(this.lblDeltaTime);
            this.Controls.Add(this.lblDuration);
            this.Controls.Add(this.lblSignalStrength);
            this.Controls.Add(this.dgReadings);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.btnAdvanced);
            this.Name = "OrionQuickReadSinglePage";
            this.Size = new System.Drawing.Size(320, 316);
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).EndInit();
            this.ResumeLayout(false);
        }
    }
}
