namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    partial class OrionMeInstallerSecondPage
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrionMeInstallerSecondPage));
            this.lblEndpointValue = new System.Windows.Forms.Label();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.bsData = new System.Windows.Forms.BindingSource(this.components);
            this.lblEndpiontType = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.lblReading = new System.Windows.Forms.Label();
            this.lblRadio = new System.Windows.Forms.Label();
            this.lblSerialNumberValue = new System.Windows.Forms.Label();
            this.cbNetworkInstall = new System.Windows.Forms.CheckBox();
            this.lblRadioValue = new System.Windows.Forms.Label();
            this.btnViewStatus = new System.Windows.Forms.Button();
            this.btnToggleUnit = new System.Windows.Forms.Button();
            this.lblDriveCircleValue = new System.Windows.Forms.Label();
            this.btnDriveCircle = new System.Windows.Forms.Button();
            this.pDriveCircle = new System.Windows.Forms.Panel();
            this.readingInput = new CalvaVo.FieldSoftware.OrionEndpointUtility.View.OrionReadingControl();
            this.btnCaptureGPS = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsData)).BeginInit();
            this.pDriveCircle.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblEndpointValue
            // 
            this.lblEndpointValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsData, "Type", true));
            resources.ApplyResources(this.lblEndpointValue, "lblEndpointValue");
            this.lblEndpointValue.Name = "lblEndpointValue";
            // 
            // bsDataContext
            // 
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionMeInstallerViewModel);
            // 
            // bsData
            // 
            this.bsData.DataMember = "EndpointData";
            this.bsData.DataSource = this.bsDataContext;
            // 
            // lblEndpiontType
            // 
            resources.ApplyResources(this.lblEndpiontType, "lblEndpiontType");
            this.lblEndpiontType.Name = "lblEndpiontType";
            // 
            // lblSerialNumber
            // 
            resources.ApplyResources(this.lblSerialNumber, "lblSerialNumber");
            this.lblSerialNumber.Name = "lblSerialNumber";
            // 
            // lblReading
            // 
            resources.ApplyResources(this.lblReading, "lblReading");
            this.lblReading.Name = "lblReading";
            // 
            // lblRadio
            // 
            resources.ApplyResources(this.lblRadio, "lblRadio");
            this.lblRadio.Name = "lblRadio";
            // 
            // lblSerialNumberValue
            // 
            this.lblSerialNumberValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsData, "SerialNumber", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation));
            resources.ApplyResources(this.lblSerialNumberValue, "lblSerialNumberValue");
            this.lblSerialNumberValue.Name = "lblSerialNumberValue";
            // 
            // cbNetworkInstall
            // 
            resources.ApplyResources(this.cbNetworkInstall, "cbNetworkInstall");
            this.cbNetworkInstall.Name = "cbNetworkInstall";
            // 
            // lblRadioValue
            // 
            this.lblRadioValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsData, "OperationalMode", true));
            resources.ApplyResources(this.lblRadioValue, "lblRadioValue");
            this.lblRadioValue.Name = "lblRadioValue";
            // 
            // btnViewStatus
            // 
            this.btnViewStatus.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "EditEnable", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation));
            resources.ApplyResources(this.btnViewStatus, "btnViewStatus");
            this.btnViewStatus.Name = "btnViewStatus";
            // 
            // btnToggleUnit
            // 
            this.btnToggleUnit.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsData, "UnitText", true));
            this.btnToggleUnit.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "EditEnable", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation));
            resources.ApplyResources(this.btnToggleUnit, "btnToggleUnit");
            this.btnToggleUnit.Name = "btnToggleUnit";
            // 
            // lblDriveCircleValue
            // 
            this.lblDriveCircleValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsData, "DriveCircle", true));
            resources.ApplyResources(this.lblDriveCircleValue, "lblDriveCircleValue");
            this.lblDriveCircleValue.Name = "lblDriveCircleValue";
            //
            // btnDriveCircle
            // 
            this.btnDriveCircle.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "EditEnable", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation));
            resources.ApplyResources(this.btnDriveCircle, "btnDriveCircle");
            this.btnDriveCircle.Name = "btnDriveCircle";
            //
            // pDriveCircle
            //
            this.pDriveCircle.Controls.Add(this.lblDriveCircleValue);
            resources.ApplyResources(this.pDriveCircle, "pDriveCircle");
            this.pDriveCircle.Name = "pDriveCircle";
            // 
            // readingInput
            // 
            this.readingInput.BackColor = System.Drawing.SystemColors.ControlLight;
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "EditEnable", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation));
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("PressureFactor", this.bsData, "PressureFactor", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation));
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("RawReading", this.bsData, "Reading", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("ReadDigitsAllowed", this.bsData, "ReadingDigits", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation));
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("ReadOnly", this.bsData, "ReadingReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation));
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("SubCountDigits", this.bsData, "ReadingSubcountDigits", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation));
            resources.ApplyResources(this.readingInput, "readingInput");
            this.readingInput.InputBackColor = System.Drawing.SystemColors.Control;
            this.readingInput.Name = "readingInput";
            this.readingInput.PressureFactor = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.readingInput.ReadDigitsAllowed = 12;
            this.readingInput.ReadOnly = false;
            this.readingInput.SubCountDigits = 0;
            // 
            // btnCaptureGPS
            // 
            this.btnCaptureGPS.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "EditEnable", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation));
            resources.ApplyResources(this.btnCaptureGPS, "btnCaptureGPS");
            this.btnCaptureGPS.Name = "btnCaptureGPS";
            // 
            // OrionMeInstallerSecondPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnViewStatus);
            this.Controls.Add(this.btnCaptureGPS);
            this.Controls.Add(this.readingInput);
            this.Controls.Add(this.pDriveCircle);
            this.Controls.Add(this.btnDriveCircle);
            this.Controls.Add(this.btnToggleUnit);
            this.Controls.Add(this.lblRadioValue);
            this.Controls.Add(this.cbNetworkInstall);
            this.Controls.Add(this.lblSerialNumberValue);
            this.Controls.Add(this.lblRadio);
            this.Controls.Add(this.lblReading);
            this.Controls.Add(this.lblSerialNumber);
            this.Controls.Add(this.lblEndpiontType);
            this.Controls.Add(this.lblEndpointValue);
            this.Name = "OrionMeInstallerSecondPage";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsData)).EndInit();
            this.pDriveCircle.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblEndpointValue;
        private System.Windows.Forms.Label lblEndpiontType;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label lblReading;
        private System.Windows.Forms.Label lblRadio;
        private System.Windows.Forms.Label lblSerialNumberValue;
        private System.Windows.Forms.CheckBox cbNetworkInstall;
        private System.Windows.Forms.Label lblRadioValue;
        private System.Windows.Forms.Button btnViewStatus;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.BindingSource bsData;
        private System.Windows.Forms.Button btnToggleUnit;
        private System.Windows.Forms.Label lblDriveCircleValue;
        private System.Windows.Forms.Button btnDriveCircle;
        private System.Windows.Forms.Panel pDriveCircle;
        private OrionReadingControl readingInput;
        private System.Windows.Forms.Button btnCaptureGPS;
    }
}
