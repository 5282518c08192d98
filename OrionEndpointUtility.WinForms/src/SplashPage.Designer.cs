namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    partial class SplashPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashPage));
            this.miExit = new System.Windows.Forms.MenuItem();
            this.miContinue = new System.Windows.Forms.MenuItem();
            this.lblVersion = new System.Windows.Forms.Label();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblUser = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.btnViewTrademarks = new System.Windows.Forms.Button();
            this.btnViewSoftwareLicense = new System.Windows.Forms.Button();
            this.btnLanguage = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            // 
            // miExit
            // 
            resources.ApplyResources(this.miExit, "miExit");
            // 
            // miContinue
            // 
            resources.ApplyResources(this.miContinue, "miContinue");
            // 
            // lblVersion
            // 
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Version", true));
            this.lblVersion.Name = "lblVersion";
            // 
            // bsDataContext
            // 
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.SplashPageViewModel);
            // 
            // lblCopyright
            // 
            resources.ApplyResources(this.lblCopyright, "lblCopyright");
            this.lblCopyright.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Copyright", true));
            this.lblCopyright.Name = "lblCopyright";
            // 
            // lblUser
            // 
            resources.ApplyResources(this.lblUser, "lblUser");
            this.lblUser.Name = "lblUser";
            // 
            // txtUser
            // 
            resources.ApplyResources(this.txtUser, "txtUser");
            this.txtUser.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Pin", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtUser.Name = "txtUser";
            this.txtUser.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnPinAccept);
            this.txtUser.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnPinKeyPress);
            // 
            // btnViewTrademarks
            // 
            resources.ApplyResources(this.btnViewTrademarks, "btnViewTrademarks");
            this.btnViewTrademarks.Name = "btnViewTrademarks";
            // 
            // btnViewSoftwareLicense
            // 
            resources.ApplyResources(this.btnViewSoftwareLicense, "btnViewSoftwareLicense");
            this.btnViewSoftwareLicense.Name = "btnViewSoftwareLicense";
            // 
            // btnLanguage
            // 
            resources.ApplyResources(this.btnLanguage, "btnLanguage");
            this.btnLanguage.Name = "btnLanguage";
            // 
            // SplashPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnLanguage);
            this.Controls.Add(this.btnViewSoftwareLicense);
            this.Controls.Add(this.btnViewTrademarks);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblVersion);
            this.Name = "SplashPage";
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.MenuItem miExit;
        private System.Windows.Forms.MenuItem miContinue;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.Button btnViewTrademarks;
        private System.Windows.Forms.Button btnViewSoftwareLicense;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Button btnLanguage;
    }
}
