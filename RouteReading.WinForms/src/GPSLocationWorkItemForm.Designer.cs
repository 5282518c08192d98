namespace CalvaVo.FieldSoftware.RouteReading.View
{
    partial class GPSLocationWorkItemForm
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
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GPSLocationWorkItemForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.Ok = new System.Windows.Forms.MenuItem();
            this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            this.lblLongitude = new System.Windows.Forms.Label();
            this.lblLatitude = new System.Windows.Forms.Label();
            this.lblLongitudeValue = new System.Windows.Forms.Label();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.lblLatitudeValue = new System.Windows.Forms.Label();
            this.btnCapture = new System.Windows.Forms.Button();
            this.lblCaptureMethod = new System.Windows.Forms.Label();
            this.btnStore = new System.Windows.Forms.Button();
            this.cbManualEntry = new System.Windows.Forms.CheckBox();
            this.lblNotSet = new System.Windows.Forms.Label();
            this.txtLatitude = new System.Windows.Forms.TextBox();
            this.txtLongitude = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.Ok);
            // 
            // Ok
            // 
            resources.ApplyResources(this.Ok, "Ok");
            this.Ok.Click += new System.EventHandler(this.OnOkClick);
            // 
            // batteryTitleBar
            // 
            this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
            resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
            this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar.Name = "batteryTitleBar";
            this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblLongitude
            // 
            resources.ApplyResources(this.lblLongitude, "lblLongitude");
            this.lblLongitude.ForeColor = System.Drawing.Color.Black;
            this.lblLongitude.Name = "lblLongitude";
            // 
            // lblLatitude
            // 
            resources.ApplyResources(this.lblLatitude, "lblLatitude");
            this.lblLatitude.ForeColor = System.Drawing.Color.Black;
            this.lblLatitude.Name = "lblLatitude";
            // 
            // lblLongitudeValue
            // 
            this.lblLongitudeValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Longitude", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.lblLongitudeValue, "lblLongitudeValue");
            this.lblLongitudeValue.ForeColor = System.Drawing.Color.Black;
            this.lblLongitudeValue.Name = "lblLongitudeValue";
            // 
            // bsDataContext
            // 
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.GPSLocationWorkitemFormViewModel);
            // 
            // lblLatitudeValue
            // 
            this.lblLatitudeValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Latitude", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.lblLatitudeValue, "lblLatitudeValue");
            this.lblLatitudeValue.Name = "lblLatitudeValue";
            // 
            // btnCapture
            // 
            resources.ApplyResources(this.btnCapture, "btnCapture");
            this.btnCapture.Name = "btnCapture";
            // 
            // lblCaptureMethod
            // 
            this.lblCaptureMethod.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "CaptureStatus", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.lblCaptureMethod, "lblCaptureMethod");
            this.lblCaptureMethod.ForeColor = System.Drawing.Color.Black;
            this.lblCaptureMethod.Name = "lblCaptureMethod";
            // 
            // btnStore
            // 
            resources.ApplyResources(this.btnStore, "btnStore");
            this.btnStore.Name = "btnStore";
            this.btnStore.Click += new System.EventHandler(this.OnStoreClick);
            // 
            // cbManualEntry
            // 
            resources.ApplyResources(this.cbManualEntry, "cbManualEntry");
            this.cbManualEntry.Name = "cbManualEntry";
            // 
            // lblNotSet
            // 
            resources.ApplyResources(this.lblNotSet, "lblNotSet");
            this.lblNotSet.Name = "lblNotSet";
            // 
            // txtLatitude
            // 
            this.txtLatitude.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Latitude", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtLatitude.DataBindings.Add(new System.Windows.Forms.Binding("BackColor", this.bsDataContext, "LatitudeColor", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.txtLatitude, "txtLatitude");
            this.txtLatitude.Name = "txtLatitude";
            // 
            // txtLongitude
            // 
            this.txtLongitude.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Longitude", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtLongitude.DataBindings.Add(new System.Windows.Forms.Binding("BackColor", this.bsDataContext, "LongitudeColor", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.txtLongitude, "txtLongitude");
            this.txtLongitude.Name = "txtLongitude";
            // 
            // GPSLocationWorkItemForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.txtLongitude);
            this.Controls.Add(this.txtLatitude);
            this.Controls.Add(this.cbManualEntry);
            this.Controls.Add(this.lblCaptureMethod);
            this.Controls.Add(this.btnCapture);
            this.Controls.Add(this.lblLongitude);
            this.Controls.Add(this.lblLatitude);
            this.Controls.Add(this.lblLongitudeValue);
            this.Controls.Add(this.lblLatitudeValue);
            this.Controls.Add(this.batteryTitleBar);
            this.Controls.Add(this.btnStore);
            this.Controls.Add(this.lblNotSet);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "GPSLocationWorkItemForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private CalvaVo.FieldSoftware.View.BatteryTitleBar batteryTitleBar;
        private System.Windows.Forms.MenuItem Ok;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Label lblLongitude;
        private System.Windows.Forms.Label lblLatitude;
        private System.Windows.Forms.Label lblLongitudeValue;
        private System.Windows.Forms.Label lblLatitudeValue;
        private System.Windows.Forms.Button btnCapture;
        private System.Windows.Forms.Label lblCaptureMethod;
        private System.Windows.Forms.Button btnStore;
        private System.Windows.Forms.CheckBox cbManualEntry;
        private System.Windows.Forms.Label lblNotSet;
        private System.Windows.Forms.TextBox txtLatitude;
        private System.Windows.Forms.TextBox txtLongitude;
    }
}
