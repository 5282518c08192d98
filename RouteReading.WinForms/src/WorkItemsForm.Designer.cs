namespace CalvaVo.FieldSoftware.RouteReading.View
{
    partial class WorkItemsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkItemsForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miProcess = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.workItemlistbox = new CalvaVo.FieldSoftware.View.MenuListBox();
            this.dataContext = new System.Windows.Forms.BindingSource(this.components);
            this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            ((System.ComponentModel.ISupportInitialize)(this.dataContext)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.miProcess);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // miProcess
            // 
            resources.ApplyResources(this.miProcess, "miProcess");
            this.miProcess.Click += new System.EventHandler(this.OnProcessClick);
            // 
            // menuItem2
            // 
            resources.ApplyResources(this.menuItem2, "menuItem2");
            this.menuItem2.Click += new System.EventHandler(this.OnExitClick);
            // 
            // workItemlistbox
            // 
            resources.ApplyResources(this.workItemlistbox, "workItemlistbox");
            this.workItemlistbox.ItemFont = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.workItemlistbox.Name = "workItemlistbox";
            this.workItemlistbox.ScrollBarWidth = 25;
            this.workItemlistbox.SelectedIndex = 0;
            // 
            // dataContext
            // 
            this.dataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.WorkItemsDialogViewModel);
            // 
            // batteryTitleBar
            // 
            this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
            resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
            this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar.Name = "batteryTitleBar";
            this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // WorkItemsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.workItemlistbox);
            this.Controls.Add(this.batteryTitleBar);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "WorkItemsForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.dataContext)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private CalvaVo.FieldSoftware.View.MenuListBox workItemlistbox;
        private CalvaVo.FieldSoftware.View.BatteryTitleBar batteryTitleBar;
        private System.Windows.Forms.MenuItem miProcess;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.BindingSource dataContext;
    }
}
