namespace CalvaVo.FieldSoftware.RouteReading.View
{
    partial class SelectRouteForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectRouteForm));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.miSelect = new System.Windows.Forms.MenuItem();
            this.miClose = new System.Windows.Forms.MenuItem();
            this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnAction = new System.Windows.Forms.Button();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.mlRoutes = new CalvaVo.FieldSoftware.View.MenuListBox();
            this.bsRoutes = new System.Windows.Forms.BindingSource(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsRoutes)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.miSelect);
            this.mainMenu.MenuItems.Add(this.miClose);
            // 
            // miSelect
            // 
            resources.ApplyResources(this.miSelect, "miSelect");
            // 
            // miClose
            // 
            resources.ApplyResources(this.miClose, "miClose");
            this.miClose.Click += new System.EventHandler(this.OnCloseClick);
            // 
            // batteryTitleBar
            // 
            resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
            this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
            this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar.Name = "batteryTitleBar";
            this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.btnAction);
            this.panel1.Name = "panel1";
            // 
            // btnAction
            // 
            resources.ApplyResources(this.btnAction, "btnAction");
            this.btnAction.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "ActionText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnAction.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnAction.Name = "btnAction";
            this.btnAction.Click += new System.EventHandler(this.OnActionClick);
            // 
            // bsDataContext
            // 
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.SelectRouteFormViewModel);
            // 
            // mlRoutes
            // 
            resources.ApplyResources(this.mlRoutes, "mlRoutes");
            this.mlRoutes.DataBindings.Add(new System.Windows.Forms.Binding("SelectedIndex", this.bsDataContext, "SelectedIndex", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.mlRoutes.ItemFont = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Regular);
            this.mlRoutes.Name = "mlRoutes";
            // 
            // bsRoutes
            // 
            this.bsRoutes.DataMember = "RouteDataSource";
            this.bsRoutes.DataSource = this.bsDataContext;
            // 
            // SelectRouteForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.mlRoutes);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.batteryTitleBar);
            this.KeyPreview = true;
            this.Menu = this.mainMenu;
            this.MinimizeBox = false;
            this.Name = "SelectRouteForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsRoutes)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem miSelect;
        private System.Windows.Forms.MenuItem miClose;
        private CalvaVo.FieldSoftware.View.BatteryTitleBar batteryTitleBar;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.BindingSource bsDataContext;
        private CalvaVo.FieldSoftware.View.MenuListBox mlRoutes;
        private System.Windows.Forms.BindingSource bsRoutes;
        private System.Windows.Forms.Button btnAction;
    }
}
