namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    partial class OrionIrProgrammingPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrionIrProgrammingPage));
            this.btnRead = new System.Windows.Forms.Button();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.btnProgram = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnPause = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnQueryDriveCircle = new System.Windows.Forms.Button();
            this.btnMeAdvancedIrOptions = new System.Windows.Forms.Button();
            this.lblSN = new System.Windows.Forms.Label();
            this.lblRadioStatus = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.btnHighPower = new System.Windows.Forms.Button();
            this.btnListen = new System.Windows.Forms.Button();
            this.btnUnit = new System.Windows.Forms.Button();
            this.btnStatusAdvanced = new System.Windows.Forms.Button();
            this.lblRadioAndMeterStatus = new System.Windows.Forms.Label();
            this.lblDriveCircleValue = new System.Windows.Forms.Label();
            this.btnDriveCircle = new System.Windows.Forms.Button();
            this.lblRadioState = new System.Windows.Forms.Label();
            this.lblMidnightReading = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pDriveCircle = new System.Windows.Forms.Panel();
            this.lblLastCallin = new System.Windows.Forms.Label();
            this.lblLastCallInValue = new System.Windows.Forms.Label();
            this.midnightReading = new OrionReadingControl();
            this.readingInput = new OrionReadingControl();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.pDriveCircle.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnRead
            // 
            resources.ApplyResources(this.btnRead, "btnRead");
            this.btnRead.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ReadEnable", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnRead.Name = "btnRead";
            this.btnRead.Click += new System.EventHandler(this.OnReadClick);
            // 
            // bsDataContext
            // 
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionIRProgrammingPageViewModel);
            // 
            // btnProgram
            // 
            resources.ApplyResources(this.btnProgram, "btnProgram");
            this.btnProgram.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "ProgramActionText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnProgram.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnProgram.Name = "btnProgram";
            this.btnProgram.Click += new System.EventHandler(this.OnProgramClick);
            // 
            // btnStop
            // 
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnStop.Name = "btnStop";
            this.btnStop.Click += new System.EventHandler(this.OnStopClick);
            // 
            // btnPause
            // 
            resources.ApplyResources(this.btnPause, "btnPause");
            this.btnPause.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnPause.Name = "btnPause";
            this.btnPause.Click += new System.EventHandler(this.OnPauseClick);
            // 
            // btnStart
            // 
            resources.ApplyResources(this.btnStart, "btnStart");
            this.btnStart.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnStart.Name = "btnStart";
            this.btnStart.Click += new System.EventHandler(this.OnStartClick);
            // 
            // btnQueryDriveCircle
            // 
            resources.ApplyResources(this.btnQueryDriveCircle, "btnQueryDriveCircle");
            this.btnQueryDriveCircle.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnQueryDriveCircle.Name = "btnQueryDriveCircle";
            // 
            // btnMeAdvancedIrOptions
            // 
            resources.ApplyResources(this.btnMeAdvancedIrOptions, "btnMeAdvancedIrOptions");
            this.btnMeAdvancedIrOptions.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnMeAdvancedIrOptions.Name = "btnMeAdvancedIrOptions";
            // 
            // lblSN
            // 
            resources.ApplyResources(this.lblSN, "lblSN");
            this.lblSN.Name = "lblSN";
            // 
            // lblRadioStatus
            // 
            resources.ApplyResources(this.lblRadioStatus, "lblRadioStatus");
            this.lblRadioStatus.Name = "lblRadioStatus";
            // 
            // lblSerialNumber
            // 
            resources.ApplyResources(this.lblSerialNumber, "lblSerialNumber");
            this.lblSerialNumber.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "SerialNumber", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblSerialNumber.Name = "lblSerialNumber";
            // 
            // btnHighPower
            // 
            resources.ApplyResources(this.btnHighPower, "btnHighPower");
            this.btnHighPower.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnHighPower.Name = "btnHighPower";
            this.btnHighPower.Click += new System.EventHandler(this.OnCEHighPower);
            // 
            // btnListen
            // 
            resources.ApplyResources(this.btnListen, "btnListen");
            this.btnListen.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnListen.Name = "btnListen";
            // 
            // btnUnit
            // 
            resources.ApplyResources(this.btnUnit, "btnUnit");
            this.btnUnit.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "ToggleUnitText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnUnit.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnUnit.Name = "btnUnit";
            // 
            // btnStatusAdvanced
            // 
            resources.ApplyResources(this.btnStatusAdvanced, "btnStatusAdvanced");
            this.btnStatusAdvanced.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnStatusAdvanced.Name = "btnStatusAdvanced";
            // 
            // lblRadioAndMeterStatus
            // 
            resources.ApplyResources(this.lblRadioAndMeterStatus, "lblRadioAndMeterStatus");
            this.lblRadioAndMeterStatus.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "StatusText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblRadioAndMeterStatus.Name = "lblRadioAndMeterStatus";
            // 
            // lblDriveCircleValue
            // 
            resources.ApplyResources(this.lblDriveCircleValue, "lblDriveCircleValue");
            this.lblDriveCircleValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DriveCircle", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblDriveCircleValue.Name = "lblDriveCircleValue";
            // 
            // btnDriveCircle
            // 
            resources.ApplyResources(this.btnDriveCircle, "btnDriveCircle");
            this.btnDriveCircle.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnDriveCircle.Name = "btnDriveCircle";
            // 
            // lblRadioState
            // 
            resources.ApplyResources(this.lblRadioState, "lblRadioState");
            this.lblRadioState.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "OperationalMode", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblRadioState.Name = "lblRadioState";
            // 
            // lblMidnightReading
            // 
            resources.ApplyResources(this.lblMidnightReading, "lblMidnightReading");
            this.lblMidnightReading.Name = "lblMidnightReading";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // pDriveCircle
            // 
            resources.ApplyResources(this.pDriveCircle, "pDriveCircle");
            this.pDriveCircle.Controls.Add(this.lblDriveCircleValue);
            this.pDriveCircle.Name = "pDriveCircle";
            // 
            // lblLastCallin
            // 
            resources.ApplyResources(this.lblLastCallin, "lblLastCallin");
            this.lblLastCallin.Name = "lblLastCallin";
            // 
            // lblLastCallInValue
            // 
            resources.ApplyResources(this.lblLastCallInValue, "lblLastCallInValue");
            this.lblLastCallInValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "LastCallIn", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblLastCallInValue.Name = "lblLastCallInValue";
            // 
            // midnightReading
            // 
            resources.ApplyResources(this.midnightReading, "midnightReading");
            this.midnightReading.BackColor = System.Drawing.Color.Transparent;
            this.midnightReading.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.midnightReading.DataBindings.Add(new System.Windows.Forms.Binding("PressureFactor", this.bsDataContext, "PressureFactor", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.midnightReading.DataBindings.Add(new System.Windows.Forms.Binding("RawReading", this.bsDataContext, "MidnightReading", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.midnightReading.DataBindings.Add(new System.Windows.Forms.Binding("SubCountDigits", this.bsDataContext, "ReadingSubCounts", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.midnightReading.InputBackColor = System.Drawing.SystemColors.Control;
            this.midnightReading.Name = "midnightReading";
            this.midnightReading.PressureFactor = new decimal(new int[] { 1, 0, 0, 0 });
            this.midnightReading.ReadDigitsAllowed = 12;
            this.midnightReading.SubCountDigits = 0;
            // 
            // readingInput
            // 
            resources.ApplyResources(this.readingInput, "readingInput");
            this.readingInput.BackColor = System.Drawing.SystemColors.ControlLight;
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("PressureFactor", this.bsDataContext, "PressureFactor", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("RawReading", this.bsDataContext, "Reading", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("ReadDigitsAllowed", this.bsDataContext, "ReadingDigits", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("ReadOnly", this.bsDataContext, "ReadingReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.readingInput.DataBindings.Add(new System.Windows.Forms.Binding("SubCountDigits", this.bsDataContext, "ReadingSubCounts", true));
            this.readingInput.InputBackColor = System.Drawing.SystemColors.Control;
            this.readingInput.Name = "readingInput";
            this.readingInput.PressureFactor = new decimal(new int[] { 1, 0, 0, 0 });
            this.readingInput.ReadDigitsAllowed = 12;
            this.readingInput.ReadOnly = false;
            this.readingInput.SubCountDigits = 0;
            // 
            // OrionIrProgrammingPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblLastCallInValue);
            this.Controls.Add(this.lblLastCallin);
            this.Controls.Add(this.pDriveCircle);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.midnightReading);
            this.Controls.Add(this.readingInput);
            this.Controls.Add(this.lblMidnightReading);
            this.Controls.Add(this.lblRadioState);
            this.Controls.Add(this.btnDriveCircle);
            this.Controls.Add(this.lblRadioAndMeterStatus);
            this.Controls.Add(this.btnStatusAdvanced);
            this.Controls.Add(this.btnUnit);
            this.Controls.Add(this.btnListen);
            this.Controls.Add(this.btnHighPower);
            this.Controls.Add(this.lblSerialNumber);
            this.Controls.Add(this.lblRadioStatus);
            this.Controls.Add(this.lblSN);
            this.Controls.Add(this.btnMeAdvancedIrOptions);
            this.Controls.Add(this.btnQueryDriveCircle);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnPause);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnProgram);
            this.Controls.Add(this.btnRead);
            this.Controls.Add(this.label2);
            this.Name = "OrionIrProgrammingPage";
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.pDriveCircle.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnRead;
        private System.Windows.Forms.Button btnProgram;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnPause;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnQueryDriveCircle;
        private System.Windows.Forms.Button btnMeAdvancedIrOptions;
        private System.Windows.Forms.Label lblSN;
        private System.Windows.Forms.Label lblRadioStatus;
        private System.Windows.Forms.Button btnHighPower;
        private System.Windows.Forms.Button btnListen;
        private System.Windows.Forms.Button btnUnit;
        private System.Windows.Forms.Button btnStatusAdvanced;
        private System.Windows.Forms.Label lblRadioAndMeterStatus;
        private System.Windows.Forms.Label lblDriveCircleValue;
        private System.Windows.Forms.Button btnDriveCircle;
        private System.Windows.Forms.Label lblRadioState;
        private System.Windows.Forms.Label lblMidnightReading;
        private OrionReadingControl readingInput;
        private OrionReadingControl midnightReading;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pDriveCircle;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label lblLastCallin;
        private System.Windows.Forms.Label lblLastCallInValue;
    }
}
