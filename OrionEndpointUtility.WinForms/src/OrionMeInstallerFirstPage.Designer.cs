namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionMeInstallerFirstPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Label lblStep;
        private System.Windows.Forms.Label lblInstructions;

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
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.lblStep = new System.Windows.Forms.Label();
            this.lblInstructions = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).BeginInit();
            this.SuspendLayout();

            // bsDataContext
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionMeInstallerViewModel);

            // lblStep
            this.lblStep.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblStep.Location = new System.Drawing.Point(8, 16);
            this.lblStep.Name = "lblStep";
            this.lblStep.Size = new System.Drawing.Size(304, 60);
            this.lblStep.Text = "Place the IR head on the endpoint, then press Initial Read.";

            // lblInstructions
            this.lblInstructions.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Instructions", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblInstructions.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblInstructions.Location = new System.Drawing.Point(8, 88);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(304, 120);

            // OrionMeInstallerFirstPage
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblStep);
            this.Controls.Add(this.lblInstructions);
            this.Name = "OrionMeInstallerFirstPage";
            this.Size = new System.Drawing.Size(320, 316);
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).EndInit();
            this.ResumeLayout(false);
        }
    }
}
