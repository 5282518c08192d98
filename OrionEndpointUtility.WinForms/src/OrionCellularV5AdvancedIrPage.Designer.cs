namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionCellularV5AdvancedIrPage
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
        private System.Windows.Forms.Button btnSetDate;
        private System.Windows.Forms.Label lblDateTime;
        private System.Windows.Forms.Panel pRegisterType;
        private System.Windows.Forms.Label lblRegisterType;
        private System.Windows.Forms.RadioButton rbRtr;
        private System.Windows.Forms.RadioButton rbEncoder;
        private System.Windows.Forms.Button btnSetRegister;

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
            this.btnSetDate = new System.Windows.Forms.Button();
            this.lblDateTime = new System.Windows.Forms.Label();
            this.pRegisterType = new System.Windows.Forms.Panel();
            this.lblRegisterType = new System.Windows.Forms.Label();
            this.rbRtr = new System.Windows.Forms.RadioButton();
            this.rbEncoder = new System.Windows.Forms.RadioButton();
            this.btnSetRegister = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).BeginInit();
            this.pActions.SuspendLayout();
            this.pRegisterType.SuspendLayout();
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
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionCellularV5AdvancedIrViewModel);

            // pActions
            this.pActions.Controls.Add(this.lblFirmwareCaption);
            this.pActions.Controls.Add(this.lblFirmwareVersion);
            this.pActions.Controls.Add(this.btnSetDate);
            this.pActions.Controls.Add(this.lblDateTime);
            this.pActions.Controls.Add(this.pRegisterType);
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

            // btnSetDate
            this.btnSetDate.Location = new System.Drawing.Point(4, 30);
            this.btnSetDate.Name = "btnSetDate";
            this.btnSetDate.Size = new System.Drawing.Size(124, 28);
            this.btnSetDate.Text = "Set Date";
            this.btnSetDate.Click += new System.EventHandler(this.OnSetDateClick);

            // lblDateTime
            this.lblDateTime.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DateTimeValue", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblDateTime.Location = new System.Drawing.Point(132, 30);
            this.lblDateTime.Name = "lblDateTime";
            this.lblDateTime.Size = new System.Drawing.Size(184, 28);

            // pRegisterType
            this.pRegisterType.Controls.Add(this.lblRegisterType);
            this.pRegisterType.Controls.Add(this.rbRtr);
            this.pRegisterType.Controls.Add(this.rbEncoder);
            this.pRegisterType.Controls.Add(this.btnSetRegister);
            this.pRegisterType.Location = new System.Drawing.Point(0, 66);
            this.pRegisterType.Name = "pRegisterType";
            this.pRegisterType.Size = new System.Drawing.Size(320, 84);
            this.pRegisterType.Visible = false;

            // lblRegisterType
            this.lblRegisterType.Location = new System.Drawing.Point(4, 0);
            this.lblRegisterType.Name = "lblRegisterType";
            this.lblRegisterType.Size = new System.Drawing.Size(312, 20);
            this.lblRegisterType.Text = "Register Type:";

            // rbRtr
            this.rbRtr.Location = new System.Drawing.Point(4, 22);
            this.rbRtr.Name = "rbRtr";
            this.rbRtr.Size = new System.Drawing.Size(90, 22);
            this.rbRtr.Text = "RTR";

            // rbEncoder
            this.rbEncoder.Location = new System.Drawing.Point(100, 22);
            this.rbEncoder.Name = "rbEncoder";
            this.rbEncoder.Size = new System.Drawing.Size(100, 22);
            this.rbEncoder.Text = "Encoder";

            // btnSetRegister
            this.btnSetRegister.Location = new System.Drawing.Point(4, 50);
            this.btnSetRegister.Name = "btnSetRegister";
            this.btnSetRegister.Size = new System.Drawing.Size(124, 28);
            this.btnSetRegister.Text = "Set Register";
            this.btnSetRegister.Click += new System.EventHandler(this.OnSetRegisterClick);

            // OrionCellularV5AdvancedIrPage
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(320, 320);
            this.ControlBox = false;
            this.Controls.Add(this.pActions);
            this.Controls.Add(this.batteryTitleBar);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "OrionCellularV5AdvancedIrPage";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).EndInit();
            this.pRegisterType.ResumeLayout(false);
            this.pActions.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
