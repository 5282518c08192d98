namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    partial class ModemPropertyForm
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

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModemPropertyForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miSave = new System.Windows.Forms.MenuItem();
            this.miBack = new System.Windows.Forms.MenuItem();
            this.modemPropertyListBox = new CalvaVo.FieldSoftware.View.MenuListBox();
            this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.miSave);
            this.mainMenu1.MenuItems.Add(this.miBack);
            // 
            // miSave
            // 
            resources.ApplyResources(this.miSave, "miSave");
            this.miSave.Click += new System.EventHandler(this.OnSaveClick);
            // 
            // miBack
            // 
            resources.ApplyResources(this.miBack, "miBack");
            this.miBack.Click += new System.EventHandler(this.OnBackClick);
            // 
            // modemPropertyListBox
            // 
            resources.ApplyResources(this.modemPropertyListBox, "modemPropertyListBox");
            this.modemPropertyListBox.ItemFont = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.modemPropertyListBox.Name = "modemPropertyListBox";
            this.modemPropertyListBox.ScrollBarWidth = 25;
            this.modemPropertyListBox.SelectedIndex = 0;
            // 
            // batteryTitleBar
            // 
            resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
            this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
            this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar.Name = "batteryTitleBar";
            this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // ModemPropertyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.modemPropertyListBox);
            this.Controls.Add(this.batteryTitleBar);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "ModemPropertyForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.MainMenu mainMenu1;
        private CalvaVo.FieldSoftware.View.MenuListBox modemPropertyListBox;
        private System.Windows.Forms.MenuItem miSave;
        private System.Windows.Forms.MenuItem miBack;
        private CalvaVo.FieldSoftware.View.BatteryTitleBar batteryTitleBar;
    }
}
