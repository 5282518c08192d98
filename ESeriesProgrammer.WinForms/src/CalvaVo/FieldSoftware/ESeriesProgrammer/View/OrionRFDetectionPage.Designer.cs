using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
    partial class OrionRFDetectionPage
    {
        private IContainer components;
        private TextBox tbEndpointSN;
        private Label labelEndpointSN;
        private Label label1;
        private BindingSource bsDataContext;
        private Label label2;
        private Button btnStart;

        protected override void Dispose(bool disposing)
        {
            if (disposing && null != components) components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            components = new Container();
            this.tbEndpointSN = new TextBox();
            this.labelEndpointSN = new Label();
            this.label1 = new Label();
            this.label2 = new Label();
            this.btnStart = new Button();
            this.bsDataContext = new BindingSource(components);
            ((ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            //
            // tbEndpointSN
            //
            this.tbEndpointSN.DataBindings.Add(new Binding("Text", this.bsDataContext, "SerialNumber", true, DataSourceUpdateMode.OnPropertyChanged));
            this.tbEndpointSN.Location = new Point(95, 17);
            this.tbEndpointSN.Name = "tbEndpointSN";
            this.tbEndpointSN.Size = new Size(144, 21);
            this.tbEndpointSN.TabIndex = 2;
            //
            // labelEndpointSN
            //
            this.labelEndpointSN.ForeColor = Color.FromArgb(0,0,0);
            this.labelEndpointSN.Location = new Point(6, 17);
            this.labelEndpointSN.Name = "labelEndpointSN";
            this.labelEndpointSN.Size = new Size(83, 21);
            this.labelEndpointSN.Text = "Endpoint SN:";
            //
            // label1
            //
            this.label1.Location = new Point(0, 125);
            this.label1.Name = "label1";
            this.label1.Size = new Size(320, 56);
            //
            // label2
            //
            this.label2.DataBindings.Add(new Binding("Text", this.bsDataContext, "Status", true, DataSourceUpdateMode.Never));
            this.label2.Location = new Point(6, 41);
            this.label2.Name = "label2";
            this.label2.Size = new Size(311, 20);
            this.label2.TextAlign = ContentAlignment.TopCenter;
            //
            // btnStart
            //
            this.btnStart.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "StartEnabled", true, DataSourceUpdateMode.Never));
            this.btnStart.Location = new Point(245, 17);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(72, 20);
            this.btnStart.TabIndex = 5;
            this.btnStart.Text = "Start ME";
            this.btnStart.Click += OnStartClick;
            //
            // bsDataContext
            //
            this.bsDataContext.DataSource = typeof(Model.RFDetectionPageViewModel);
            //
            // OrionRFDetectionPage
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelEndpointSN);
            this.Controls.Add(this.tbEndpointSN);
            this.Controls.Add(this.label1);
            this.Name = "OrionRFDetectionPage";
            this.Size = new System.Drawing.Size(320, 181);
            ((ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);
            tbEndpointSN.Focus();
        }
        #endregion
    }
}
