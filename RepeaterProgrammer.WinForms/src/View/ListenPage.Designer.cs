using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    partial class ListenPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button btnAdd;
        private BindingSource dataContext;
        private Label lblTime;
        private Label lblTimeRemaining;
        private Button btnNext;
        private Panel pnlTop;
        private Button btnChannel;
        private ListBox lbList;
        private BindingSource transmittersBindingSource;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lblTime = new System.Windows.Forms.Label();
            this.dataContext = new System.Windows.Forms.BindingSource(this.components);
            this.lblTimeRemaining = new System.Windows.Forms.Label();
            this.btnNext = new System.Windows.Forms.Button();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.btnChannel = new System.Windows.Forms.Button();
            this.transmittersBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.lbList = new System.Windows.Forms.ListBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataContext)).BeginInit();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.transmittersBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(3, 3);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(60, 24);
            this.btnAdd.TabIndex = 0;
            this.btnAdd.Text = "Add";
            // 
            // lblTime
            // 
            this.lblTime.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "TimeRemaining", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblTime.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lblTime.Location = new System.Drawing.Point(227, 3);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(35, 24);
            this.lblTime.Text = "000";
            this.lblTime.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // dataContext
            // 
            this.dataContext.DataSource = typeof(Model.ListenViewModel);
            // 
            // lblTimeRemaining
            // 
            this.lblTimeRemaining.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lblTimeRemaining.Location = new System.Drawing.Point(69, 3);
            this.lblTimeRemaining.Name = "lblTimeRemaining";
            this.lblTimeRemaining.Size = new System.Drawing.Size(144, 24);
            this.lblTimeRemaining.Text = "Time Remaining";
            this.lblTimeRemaining.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(268, 3);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(49, 24);
            this.btnNext.TabIndex = 8;
            this.btnNext.Text = "Next";
            this.btnNext.Visible = false;
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.btnChannel);
            this.pnlTop.Controls.Add(this.btnAdd);
            this.pnlTop.Controls.Add(this.lblTime);
            this.pnlTop.Controls.Add(this.btnNext);
            this.pnlTop.Controls.Add(this.lblTimeRemaining);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(320, 30);
            // 
            // btnChannel
            // 
            this.btnChannel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "SelectedChannel", true));
            this.btnChannel.Location = new System.Drawing.Point(69, 3);
            this.btnChannel.Name = "btnChannel";
            this.btnChannel.Size = new System.Drawing.Size(193, 24);
            this.btnChannel.TabIndex = 11;
            this.btnChannel.Text = "Narrow";
            // 
            // transmittersBindingSource
            // 
            this.transmittersBindingSource.DataMember = "Transmitters";
            this.transmittersBindingSource.DataSource = this.dataContext;
            // 
            // lbList
            // 
            this.lbList.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", this.dataContext, "TransmitterListSelectedItem", true));
            this.lbList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbList.Location = new System.Drawing.Point(0, 30);
            this.lbList.Name = "lbList";
            this.lbList.Size = new System.Drawing.Size(320, 156);
            this.lbList.TabIndex = 3;
            // 
            // ListenPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lbList);
            this.Controls.Add(this.pnlTop);
            this.Name = "ListenPage";
            this.Size = new System.Drawing.Size(320, 188);
            ((System.ComponentModel.ISupportInitialize)(this.dataContext)).EndInit();
            this.pnlTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.transmittersBindingSource)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
