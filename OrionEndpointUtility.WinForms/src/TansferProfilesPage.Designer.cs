namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    partial class TansferProfilesPage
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TansferProfilesPage));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblNumber = new System.Windows.Forms.Label();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnArchived = new System.Windows.Forms.Button();
            this.transferFileListView = new CalvaVo.FieldSoftware.View.MenuListBox();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel1.Controls.Add(this.lblNumber);
            this.panel1.Controls.Add(this.btnSelectAll);
            this.panel1.Controls.Add(this.btnArchived);
            this.panel1.Name = "panel1";
            // 
            // lblNumber
            // 
            resources.ApplyResources(this.lblNumber, "lblNumber");
            this.lblNumber.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lblNumber.Name = "lblNumber";
            // 
            // btnSelectAll
            // 
            resources.ApplyResources(this.btnSelectAll, "btnSelectAll");
            this.btnSelectAll.BackColor = System.Drawing.SystemColors.ControlLight;
            this.btnSelectAll.Name = "btnSelectAll";
            // 
            // btnArchived
            // 
            resources.ApplyResources(this.btnArchived, "btnArchived");
            this.btnArchived.BackColor = System.Drawing.SystemColors.ControlLight;
            this.btnArchived.Name = "btnArchived";
            // 
            // transferFileListView
            // 
            resources.ApplyResources(this.transferFileListView, "transferFileListView");
            this.transferFileListView.ItemFont = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.transferFileListView.MaxSelections = 10;
            this.transferFileListView.MultiSelect = true;
            this.transferFileListView.Name = "transferFileListView";
            // 
            // bsDataContext
            // 
            this.bsDataContext.DataMember = "AAAA";
            // 
            // TansferProfilesPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.transferFileListView);
            this.Controls.Add(this.panel1);
            this.Name = "TansferProfilesPage";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private CalvaVo.FieldSoftware.View.MenuListBox transferFileListView;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.Button btnArchived;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Label lblNumber;
    }
}
