namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
    partial class OrionIRDetectionPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnRead = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // btnRead
            //
            this.btnRead.Location = new System.Drawing.Point(3, 56);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(314, 66);
            this.btnRead.TabIndex = 1;
            this.btnRead.Text = "btnRead";
            this.btnRead.Click += new System.EventHandler(this.OnReadClick);
            //
            // label1
            //
            this.label1.Location = new System.Drawing.Point(0, 125);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(320, 56);
            //
            // OrionIRDetectionPage
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnRead);
            this.Name = "OrionIRDetectionPage";
            this.Size = new System.Drawing.Size(320, 181);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnRead;
        private System.Windows.Forms.Label label1;
    }
}
