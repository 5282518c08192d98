namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class GpsInputDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.MainMenu mainMenu1;
        private CalvaVo.FieldSoftware.View.BatteryTitleBar batteryTitleBar1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.MenuItem btnProgram;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Button btnLockInGps;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cbManualEntry;
        private System.Windows.Forms.TextBox txtLongitude;
        private System.Windows.Forms.TextBox txtLatitude;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Label label4;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GpsInputDialog));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.btnProgram = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.batteryTitleBar1 = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnLockInGps = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.cbManualEntry = new System.Windows.Forms.CheckBox();
            this.txtLongitude = new System.Windows.Forms.TextBox();
            this.txtLatitude = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            // mainMenu1
            this.mainMenu1.MenuItems.Add(this.btnProgram);
            this.mainMenu1.MenuItems.Add(this.menuItem2);

            // btnProgram
            resources.ApplyResources(this.btnProgram, "btnProgram");
            this.btnProgram.Click += new System.EventHandler(this.OnProgramClick);

            // menuItem2
            resources.ApplyResources(this.menuItem2, "menuItem2");
            this.menuItem2.Click += new System.EventHandler(this.OnCancelClick);

            // batteryTitleBar1
            resources.ApplyResources(this.batteryTitleBar1, "batteryTitleBar1");
            this.batteryTitleBar1.BackColor = System.Drawing.Color.MidnightBlue;
            this.batteryTitleBar1.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar1.Name = "batteryTitleBar1";
            this.batteryTitleBar1.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;

            // bsDataContext
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.GpsInputDialogViewModel);

            // panel1
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.btnLockInGps);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.cbManualEntry);
            this.panel1.Controls.Add(this.txtLongitude);
            this.panel1.Controls.Add(this.txtLatitude);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Name = "panel1";

            // label4
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";

            // label3
            resources.ApplyResources(this.label3, "label3");
            this.label3.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "StatusText", true));
            this.label3.Name = "label3";

            // btnLockInGps
            resources.ApplyResources(this.btnLockInGps, "btnLockInGps");
            this.btnLockInGps.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "LockInEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnLockInGps.Name = "btnLockInGps";

            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";

            // cbManualEntry
            resources.ApplyResources(this.cbManualEntry, "cbManualEntry");
            this.cbManualEntry.Name = "cbManualEntry";

            // txtLongitude
            resources.ApplyResources(this.txtLongitude, "txtLongitude");
            this.txtLongitude.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "EditEnabled", true));
            this.txtLongitude.Name = "txtLongitude";

            // txtLatitude
            resources.ApplyResources(this.txtLatitude, "txtLatitude");
            this.txtLatitude.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "EditEnabled", true));
            this.txtLatitude.Name = "txtLatitude";

            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // GpsInputDialog
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.batteryTitleBar1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "GpsInputDialog";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
