namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class StatusRetrievalPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.BindingSource bsDataSource;
        private CalvaVo.FieldSoftware.View.MenuListBox StatusListBox;
        private System.Windows.Forms.BindingSource bsStatusIndicatorDataSource;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.Label lblUpdateText;
        private System.Windows.Forms.Panel pProgress;
        private System.Windows.Forms.Label lblProgressText;
        private System.Windows.Forms.ProgressBar pbProgress;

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
            this.bsStatusIndicatorDataSource = new System.Windows.Forms.BindingSource(this.components);
            this.bsDataSource = new System.Windows.Forms.BindingSource(this.components);
            this.StatusListBox = new CalvaVo.FieldSoftware.View.MenuListBox();
            this.lblUpdateText = new System.Windows.Forms.Label();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.pProgress = new System.Windows.Forms.Panel();
            this.lblProgressText = new System.Windows.Forms.Label();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)this.bsStatusIndicatorDataSource).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.bsDataSource).BeginInit();
            this.pProgress.SuspendLayout();
            this.SuspendLayout();

            // bsDataSource
            this.bsDataSource.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.StatusRetrievalDialogViewModel);

            // StatusListBox
            this.StatusListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StatusListBox.ItemFont = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.StatusListBox.Location = new System.Drawing.Point(0, 0);
            this.StatusListBox.Name = "StatusListBox";
            this.StatusListBox.ScrollBarWidth = 25;
            this.StatusListBox.SelectedIndex = 0;
            this.StatusListBox.Size = new System.Drawing.Size(320, 125);

            // lblUpdateText
            this.lblUpdateText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblUpdateText.Location = new System.Drawing.Point(0, 0);
            this.lblUpdateText.Name = "lblUpdateText";
            this.lblUpdateText.Size = new System.Drawing.Size(320, 125);
            this.lblUpdateText.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            // menuItem2
            this.menuItem2.Text = "Back";

            // mainMenu1
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);

            // menuItem1
            this.menuItem1.Text = "Start";

            // pProgress
            this.pProgress.Controls.Add(this.lblProgressText);
            this.pProgress.Controls.Add(this.pbProgress);
            this.pProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pProgress.Location = new System.Drawing.Point(0, 125);
            this.pProgress.Name = "pProgress";
            this.pProgress.Size = new System.Drawing.Size(320, 56);

            // lblProgressText
            this.lblProgressText.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataSource, "ProgressText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblProgressText.Location = new System.Drawing.Point(3, 9);
            this.lblProgressText.Name = "lblProgressText";
            this.lblProgressText.Size = new System.Drawing.Size(314, 20);
            this.lblProgressText.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            // pbProgress
            this.pbProgress.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bsDataSource, "Progress", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.pbProgress.DataBindings.Add(new System.Windows.Forms.Binding("Maximum", this.bsDataSource, "MaxProgress", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.pbProgress.Location = new System.Drawing.Point(3, 33);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(314, 20);

            // StatusRetrievalPage
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblUpdateText);
            this.Controls.Add(this.StatusListBox);
            this.Controls.Add(this.pProgress);
            this.Name = "StatusRetrievalPage";
            this.Size = new System.Drawing.Size(320, 181);
            ((System.ComponentModel.ISupportInitialize)this.bsStatusIndicatorDataSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.bsDataSource).EndInit();
            this.pProgress.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
