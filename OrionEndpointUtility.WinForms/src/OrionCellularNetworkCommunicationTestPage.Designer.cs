namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionCellularNetworkCommunicationTestPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Label lblInstructions;
        private System.Windows.Forms.TextBox txtOutput;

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
            this.lblInstructions = new System.Windows.Forms.Label();
            this.txtOutput = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).BeginInit();
            this.SuspendLayout();

            // bsDataContext
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionMeInstallerViewModel);

            // lblInstructions
            this.lblInstructions.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Instructions", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblInstructions.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblInstructions.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblInstructions.Location = new System.Drawing.Point(0, 0);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(320, 52);

            // txtOutput
            this.txtOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtOutput.Location = new System.Drawing.Point(0, 52);
            this.txtOutput.Multiline = true;
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.ReadOnly = true;
            this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtOutput.Size = new System.Drawing.Size(320, 264);

            // OrionCellularNetworkCommunicationTestPage
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.txtOutput);
            this.Controls.Add(this.lblInstructions);
            this.Name = "OrionCellularNetworkCommunicationTestPage";
            this.Size = new System.Drawing.Size(320, 316);
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).EndInit();
            this.ResumeLayout(false);
        }
    }
}
