namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    partial class OrionMeEnhancedNetworkInstallerThridPage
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrionMeEnhancedNetworkInstallerThridPage));
            this.lblInstructions1 = new System.Windows.Forms.Label();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblLocalTime = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer();
            this.lbGatewaysHeard = new CalvaVo.FieldSoftware.View.MenuListBox();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            // 
            // lblInstructions1
            // 
            resources.ApplyResources(this.lblInstructions1, "lblInstructions1");
            this.lblInstructions1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Instructions", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblInstructions1.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblInstructions1.Name = "lblInstructions1";
            // 
            // bsDataContext
            // 
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionMeInstallerViewModel);
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "ProgressText", true));
            this.lblStatus.Name = "lblStatus";
            // 
            // lblLocalTime
            // 
            resources.ApplyResources(this.lblLocalTime, "lblLocalTime");
            this.lblLocalTime.Name = "lblLocalTime";
            // 
            // lbGatewaysHeard
            // 
            resources.ApplyResources(this.lbGatewaysHeard, "lbGatewaysHeard");
            this.lbGatewaysHeard.ItemFont = new System.Drawing.Font("Tahoma", 12F);
            this.lbGatewaysHeard.MaxSelections = 10;
            this.lbGatewaysHeard.MultiSelect = false;
            this.lbGatewaysHeard.Name = "lbGatewaysHeard";
            // 
            // OrionMeEnhancedNetworkInstallerThridPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lbGatewaysHeard);
            this.Controls.Add(this.lblLocalTime);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblInstructions1);
            this.Name = "OrionMeEnhancedNetworkInstallerThridPage";
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblInstructions1;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Label lblLocalTime;
        private System.Windows.Forms.Timer timer1;
        private CalvaVo.FieldSoftware.View.MenuListBox lbGatewaysHeard;


    }
}
