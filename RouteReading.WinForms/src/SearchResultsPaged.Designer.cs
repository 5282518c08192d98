namespace CalvaVo.FieldSoftware.RouteReading.View
{
    partial class SearchResultsPaged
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchResultsPaged));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miSelect = new System.Windows.Forms.MenuItem();
            this.miClose = new System.Windows.Forms.MenuItem();
            this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            this.lblDisplayField1 = new System.Windows.Forms.Label();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.lblDisplayField2 = new System.Windows.Forms.Label();
            this.lblDisplayField3 = new System.Windows.Forms.Label();
            this.lblDisplayField4 = new System.Windows.Forms.Label();
            this.lblDisplayField5 = new System.Windows.Forms.Label();
            this.lblDisplayFieldValue5 = new System.Windows.Forms.Label();
            this.lblDisplayFieldValue4 = new System.Windows.Forms.Label();
            this.lblDisplayFieldValue3 = new System.Windows.Forms.Label();
            this.lblDisplayFieldValue2 = new System.Windows.Forms.Label();
            this.lblDisplayFieldValue1 = new System.Windows.Forms.Label();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.miSelect);
            this.mainMenu1.MenuItems.Add(this.miClose);
            // 
            // miSelect
            // 
            resources.ApplyResources(this.miSelect, "miSelect");
            // 
            // miClose
            // 
            resources.ApplyResources(this.miClose, "miClose");
            // 
            // batteryTitleBar
            // 
            resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
            this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
            this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar.Name = "batteryTitleBar";
            this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblDisplayField1
            // 
            resources.ApplyResources(this.lblDisplayField1, "lblDisplayField1");
            this.lblDisplayField1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DisplayField1", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblDisplayField1.Name = "lblDisplayField1";
            // 
            // bsDataContext
            // 
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.ServiceSearchResultPagedViewModel);
            // 
            // lblDisplayField2
            // 
            resources.ApplyResources(this.lblDisplayField2, "lblDisplayField2");
            this.lblDisplayField2.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DisplayField2", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblDisplayField2.Name = "lblDisplayField2";
            // 
            // lblDisplayField3
            // 
            resources.ApplyResources(this.lblDisplayField3, "lblDisplayField3");
            this.lblDisplayField3.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DisplayField3", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblDisplayField3.Name = "lblDisplayField3";
            // 
            // lblDisplayField4
            // 
            resources.ApplyResources(this.lblDisplayField4, "lblDisplayField4");
            this.lblDisplayField4.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DisplayField4", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblDisplayField4.Name = "lblDisplayField4";
            // 
            // lblDisplayField5
            // 
            resources.ApplyResources(this.lblDisplayField5, "lblDisplayField5");
            this.lblDisplayField5.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DisplayField5", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblDisplayField5.Name = "lblDisplayField5";
            // 
            // lblDisplayFieldValue5
            // 
            resources.ApplyResources(this.lblDisplayFieldValue5, "lblDisplayFieldValue5");
            this.lblDisplayFieldValue5.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DisplayFieldValue5", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblDisplayFieldValue5.Name = "lblDisplayFieldValue5";
            // 
            // lblDisplayFieldValue4
            // 
            resources.ApplyResources(this.lblDisplayFieldValue4, "lblDisplayFieldValue4");
            this.lblDisplayFieldValue4.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DisplayFieldValue4", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblDisplayFieldValue4.Name = "lblDisplayFieldValue4";
            // 
            // lblDisplayFieldValue3
            // 
            resources.ApplyResources(this.lblDisplayFieldValue3, "lblDisplayFieldValue3");
            this.lblDisplayFieldValue3.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DisplayFieldValue3", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblDisplayFieldValue3.Name = "lblDisplayFieldValue3";
            // 
            // lblDisplayFieldValue2
            // 
            resources.ApplyResources(this.lblDisplayFieldValue2, "lblDisplayFieldValue2");
            this.lblDisplayFieldValue2.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DisplayFieldValue2", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblDisplayFieldValue2.Name = "lblDisplayFieldValue2";
            // 
            // lblDisplayFieldValue1
            // 
            resources.ApplyResources(this.lblDisplayFieldValue1, "lblDisplayFieldValue1");
            this.lblDisplayFieldValue1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "DisplayFieldValue1", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblDisplayFieldValue1.Name = "lblDisplayFieldValue1";
            // 
            // btnPrevious
            // 
            resources.ApplyResources(this.btnPrevious, "btnPrevious");
            this.btnPrevious.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "PreviousEnabled", true));
            this.btnPrevious.Name = "btnPrevious";
            // 
            // btnNext
            // 
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "NextEnabled", true));
            this.btnNext.Name = "btnNext";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.btnPrevious);
            this.panel1.Controls.Add(this.btnNext);
            this.panel1.Name = "panel1";
            // 
            // SearchResultsPaged
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblDisplayFieldValue5);
            this.Controls.Add(this.lblDisplayFieldValue4);
            this.Controls.Add(this.lblDisplayFieldValue3);
            this.Controls.Add(this.lblDisplayFieldValue2);
            this.Controls.Add(this.lblDisplayFieldValue1);
            this.Controls.Add(this.lblDisplayField5);
            this.Controls.Add(this.lblDisplayField4);
            this.Controls.Add(this.lblDisplayField3);
            this.Controls.Add(this.lblDisplayField2);
            this.Controls.Add(this.lblDisplayField1);
            this.Controls.Add(this.batteryTitleBar);
            this.Menu = this.mainMenu1;
            this.Name = "SearchResultsPaged";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem miSelect;
        private System.Windows.Forms.MenuItem miClose;
        private CalvaVo.FieldSoftware.View.BatteryTitleBar batteryTitleBar;
        private System.Windows.Forms.Label lblDisplayField1;
        private System.Windows.Forms.Label lblDisplayField2;
        private System.Windows.Forms.Label lblDisplayField3;
        private System.Windows.Forms.Label lblDisplayField4;
        private System.Windows.Forms.Label lblDisplayField5;
        private System.Windows.Forms.Label lblDisplayFieldValue5;
        private System.Windows.Forms.Label lblDisplayFieldValue4;
        private System.Windows.Forms.Label lblDisplayFieldValue3;
        private System.Windows.Forms.Label lblDisplayFieldValue2;
        private System.Windows.Forms.Label lblDisplayFieldValue1;
        private System.Windows.Forms.Button btnPrevious;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Panel panel1;
    }
}
