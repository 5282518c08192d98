namespace CalvaVo.FieldSoftware.RouteReading.View
{
    partial class BeaconPairingPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BeaconPairingPage));
            this.lblAccessCodeValue = new System.Windows.Forms.Label();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.lblAccessCode = new System.Windows.Forms.Label();
            this.lblProcessText = new System.Windows.Forms.Label();
            this.lblFullScreenStatus = new System.Windows.Forms.Label();
            this.pFullScreenStatus = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.pFullScreenStatus.SuspendLayout();
            this.SuspendLayout();
            //
            // lblAccessCodeValue
            //
            resources.ApplyResources(this.lblAccessCodeValue, "lblAccessCodeValue");
            this.lblAccessCodeValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "ShortCode", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblAccessCodeValue.Name = "lblAccessCodeValue";
            //
            // bsDataContext
            //
            this.bsDataContext.DataSource = typeof(Model.BeaconPairingPageModel);
            //
            // lblAccessCode
            //
            resources.ApplyResources(this.lblAccessCode, "lblAccessCode");
            this.lblAccessCode.Name = "lblAccessCode";
            //
            // lblProcessText
            //
            resources.ApplyResources(this.lblProcessText, "lblProcessText");
            this.lblProcessText.BackColor = System.Drawing.Color.Transparent;
            this.lblProcessText.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Status", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblProcessText.Name = "lblProcessText";
            //
            // lblFullScreenStatus
            //
            resources.ApplyResources(this.lblFullScreenStatus, "lblFullScreenStatus");
            this.lblFullScreenStatus.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Status", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblFullScreenStatus.Name = "lblFullScreenStatus";
            //
            // pFullScreenStatus
            //
            resources.ApplyResources(this.pFullScreenStatus, "pFullScreenStatus");
            this.pFullScreenStatus.Controls.Add(this.lblFullScreenStatus);
            this.pFullScreenStatus.Name = "pFullScreenStatus";
            //
            // BeaconPairingPage
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pFullScreenStatus);
            this.Controls.Add(this.lblAccessCodeValue);
            this.Controls.Add(this.lblAccessCode);
            this.Controls.Add(this.lblProcessText);
            this.Name = "BeaconPairingPage";
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.pFullScreenStatus.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblAccessCodeValue;
        private System.Windows.Forms.Label lblAccessCode;
        private System.Windows.Forms.Label lblProcessText;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Label lblFullScreenStatus;
        private System.Windows.Forms.Panel pFullScreenStatus;

    }
}
