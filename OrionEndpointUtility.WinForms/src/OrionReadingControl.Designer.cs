namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionReadingControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox txtSubCounts;
        private System.Windows.Forms.TextBox txtReading;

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
            this.txtSubCounts = new System.Windows.Forms.TextBox();
            this.txtReading = new System.Windows.Forms.TextBox();
            this.SuspendLayout();

            // txtSubCounts
            this.txtSubCounts.ForeColor = System.Drawing.SystemColors.GrayText;
            this.txtSubCounts.Location = new System.Drawing.Point(88, 0);
            this.txtSubCounts.MaxLength = 0;
            this.txtSubCounts.Name = "txtSubCounts";
            this.txtSubCounts.Size = new System.Drawing.Size(32, 21);
            this.txtSubCounts.TabIndex = 56;
            this.txtSubCounts.TextChanged += new System.EventHandler(this.OnTextChanged);
            this.txtSubCounts.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnlyAllowDigits);

            // txtReading
            this.txtReading.Location = new System.Drawing.Point(0, 0);
            this.txtReading.MaxLength = 12;
            this.txtReading.Multiline = true;
            this.txtReading.Name = "txtReading";
            this.txtReading.ReadOnly = true;
            this.txtReading.Size = new System.Drawing.Size(82, 21);
            this.txtReading.TabIndex = 55;
            this.txtReading.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtReading.TextChanged += new System.EventHandler(this.OnTextChanged);
            this.txtReading.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnlyAllowDigits);

            // OrionReadingControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.txtSubCounts);
            this.Controls.Add(this.txtReading);
            this.Name = "OrionReadingControl";
            this.Size = new System.Drawing.Size(120, 21);
            this.ResumeLayout(false);
        }
    }
}
