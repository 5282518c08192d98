namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    partial class OrionCellularStartupPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrionCellularStartupPage));
            this.lbEncoderConnectivity = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pbEncoderConnectivity = new System.Windows.Forms.PictureBox();
            this.pbStartingModem = new System.Windows.Forms.PictureBox();
            this.pbSendingData = new System.Windows.Forms.PictureBox();
            this.pbRefreshingData = new System.Windows.Forms.PictureBox();
            this.lbRefreshingData = new System.Windows.Forms.Label();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.lbInstructions = new System.Windows.Forms.Label();
            this.pbRegsitering = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            // 
            // lbEncoderConnectivity
            // 
            resources.ApplyResources(this.lbEncoderConnectivity, "lbEncoderConnectivity");
            this.lbEncoderConnectivity.Name = "lbEncoderConnectivity";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // pbEncoderConnectivity
            // 
            resources.ApplyResources(this.pbEncoderConnectivity, "pbEncoderConnectivity");
            this.pbEncoderConnectivity.Name = "pbEncoderConnectivity";
            // 
            // pbStartingModem
            // 
            resources.ApplyResources(this.pbStartingModem, "pbStartingModem");
            this.pbStartingModem.Name = "pbStartingModem";
            // 
            // pbSendingData
            // 
            resources.ApplyResources(this.pbSendingData, "pbSendingData");
            this.pbSendingData.Name = "pbSendingData";
            // 
            // pbRefreshingData
            // 
            resources.ApplyResources(this.pbRefreshingData, "pbRefreshingData");
            this.pbRefreshingData.Name = "pbRefreshingData";
            // 
            // lbRefreshingData
            // 
            resources.ApplyResources(this.lbRefreshingData, "lbRefreshingData");
            this.lbRefreshingData.Name = "lbRefreshingData";
            // 
            // bsDataContext
            // 
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionCellularStartupViewModel);
            // 
            // lbInstructions
            // 
            resources.ApplyResources(this.lbInstructions, "lbInstructions");
            this.lbInstructions.Name = "lbInstructions";
            // 
            // pbRegsitering
            // 
            resources.ApplyResources(this.pbRegsitering, "pbRegsitering");
            this.pbRegsitering.Name = "pbRegsitering";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // OrionCellularStartupPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pbRegsitering);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lbInstructions);
            this.Controls.Add(this.pbRefreshingData);
            this.Controls.Add(this.lbRefreshingData);
            this.Controls.Add(this.pbSendingData);
            this.Controls.Add(this.pbStartingModem);
            this.Controls.Add(this.pbEncoderConnectivity);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lbEncoderConnectivity);
            this.Name = "OrionCellularStartupPage";
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lbEncoderConnectivity;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox pbEncoderConnectivity;
        private System.Windows.Forms.PictureBox pbStartingModem;
        private System.Windows.Forms.PictureBox pbSendingData;
        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.PictureBox pbRefreshingData;
        private System.Windows.Forms.Label lbRefreshingData;
        private System.Windows.Forms.Label lbInstructions;
        private System.Windows.Forms.PictureBox pbRegsitering;
        private System.Windows.Forms.Label label1;
    }
}
