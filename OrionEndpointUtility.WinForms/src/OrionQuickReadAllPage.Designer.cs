namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionQuickReadAllPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.BindingSource bsDataContext;
        private System.Windows.Forms.Button btnToggleCe;
        private System.Windows.Forms.Button btnToggleMe;
        private System.Windows.Forms.CheckBox cbUnique;
        private System.Windows.Forms.Button btnGrid;
        private System.Windows.Forms.Button btnPaged;
        private System.Windows.Forms.DataGrid dgReadings;
        private System.Windows.Forms.Panel pPaged;
        private System.Windows.Forms.Label lblCount;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label lblMeterType;
        private System.Windows.Forms.Label lblReading;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblSignalStrength;
        private System.Windows.Forms.Label lblRssi;
        private System.Windows.Forms.Button btnPrevious;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnListen;
        private System.Windows.Forms.Button btnReset;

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
            this.btnToggleCe = new System.Windows.Forms.Button();
            this.btnToggleMe = new System.Windows.Forms.Button();
            this.cbUnique = new System.Windows.Forms.CheckBox();
            this.btnGrid = new System.Windows.Forms.Button();
            this.btnPaged = new System.Windows.Forms.Button();
            this.dgReadings = new System.Windows.Forms.DataGrid();
            this.pPaged = new System.Windows.Forms.Panel();
            this.lblCount = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.lblMeterType = new System.Windows.Forms.Label();
            this.lblReading = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblSignalStrength = new System.Windows.Forms.Label();
            this.lblRssi = new System.Windows.Forms.Label();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnListen = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).BeginInit();
            this.pPaged.SuspendLayout();
            this.SuspendLayout();

            // bsDataContext
            this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionQuickReadAllPageViewModel);

            // btnToggleCe
            this.btnToggleCe.DataBindings.Add(new System.Windows.Forms.Binding("BackColor", this.bsDataContext, "ToggleCeColor", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnToggleCe.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "CanTurnOnRadios", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnToggleCe.Location = new System.Drawing.Point(4, 4);
            this.btnToggleCe.Name = "btnToggleCe";
            this.btnToggleCe.Size = new System.Drawing.Size(56, 26);
            this.btnToggleCe.Text = "CE";
            this.btnToggleCe.Click += new System.EventHandler(this.OnToggleOrionCeClick);

            // btnToggleMe
            this.btnToggleMe.DataBindings.Add(new System.Windows.Forms.Binding("BackColor", this.bsDataContext, "ToggleMeColor", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnToggleMe.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "CanTurnOnRadios", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnToggleMe.Location = new System.Drawing.Point(64, 4);
            this.btnToggleMe.Name = "btnToggleMe";
            this.btnToggleMe.Size = new System.Drawing.Size(56, 26);
            this.btnToggleMe.Text = "ME";
            this.btnToggleMe.Click += new System.EventHandler(this.OnToggleOrionMeClick);

            // cbUnique
            this.cbUnique.Location = new System.Drawing.Point(126, 6);
            this.cbUnique.Name = "cbUnique";
            this.cbUnique.Size = new System.Drawing.Size(72, 22);
            this.cbUnique.Text = "Unique";

            // btnGrid
            this.btnGrid.Location = new System.Drawing.Point(204, 4);
            this.btnGrid.Name = "btnGrid";
            this.btnGrid.Size = new System.Drawing.Size(54, 26);
            this.btnGrid.Text = "Grid";

            // btnPaged
            this.btnPaged.Location = new System.Drawing.Point(262, 4);
            this.btnPaged.Name = "btnPaged";
            this.btnPaged.Size = new System.Drawing.Size(54, 26);
            this.btnPaged.Text = "Paged";

            // dgReadings
            this.dgReadings.CaptionVisible = false;
            this.dgReadings.Location = new System.Drawing.Point(4, 34);
            this.dgReadings.Name = "dgReadings";
            this.dgReadings.ReadOnly = true;
            this.dgReadings.RowHeadersVisible = false;
            this.dgReadings.Size = new System.Drawing.Size(312, 242);

            // pPaged
            this.pPaged.Controls.Add(this.lblCount);
            this.pPaged.Controls.Add(this.lblSerialNumber);
            this.pPaged.Controls.Add(this.lblMeterType);
            this.pPaged.Controls.Add(this.lblReading);
            this.pPaged.Controls.Add(this.lblStatus);
            this.pPaged.Controls.Add(this.lblSignalStrength);
            this.pPaged.Controls.Add(this.lblRssi);
            this.pPaged.Controls.Add(this.btnPrevious);
            this.pPaged.Controls.Add(this.btnNext);
            this.pPaged.Location = new System.Drawing.Point(4, 34);
            this.pPaged.Name = "pPaged";
            this.pPaged.Size = new System.Drawing.Size(312, 242);
            this.pPaged.Visible = false;

            // lblCount
            this.lblCount.Location = new System.Drawing.Point(0, 0);
            this.lblCount.Name = "lblCount";
            this.lblCount.Size = new System.Drawing.Size(312, 20);
            this.lblCount.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            // lblSerialNumber
            this.lblSerialNumber.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblSerialNumber.Location = new System.Drawing.Point(0, 24);
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Size = new System.Drawing.Size(312, 20);

            // lblMeterType
            this.lblMeterType.Location = new System.Drawing.Point(0, 46);
            this.lblMeterType.Name = "lblMeterType";
            this.lblMeterType.Size = new System.Drawing.Size(312, 20);

            // lblReading
            this.lblReading.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.lblReading.Location = new System.Drawing.Point(0, 68);
            this.lblReading.Name = "lblReading";
            this.lblReading.Size = new System.Drawing.Size(312, 26);

            // lblStatus
            this.lblStatus.Location = new System.Drawing.Point(0, 98);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(312, 60);

            // lblSignalStrength
            this.lblSignalStrength.Location = new System.Drawing.Point(0, 160);
            this.lblSignalStrength.Name = "lblSignalStrength";
            this.lblSignalStrength.Size = new System.Drawing.Size(150, 20);

            // lblRssi
            this.lblRssi.Location = new System.Drawing.Point(160, 160);
            this.lblRssi.Name = "lblRssi";
            this.lblRssi.Size = new System.Drawing.Size(152, 20);
            this.lblRssi.Visible = false;

            // btnPrevious
            this.btnPrevious.Enabled = false;
            this.btnPrevious.Location = new System.Drawing.Point(0, 210);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(100, 28);
            this.btnPrevious.Text = "< Prev";

            // btnNext
            this.btnNext.Enabled = false;
            this.btnNext.Location = new System.Drawing.Point(212, 210);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(100, 28);
            this.btnNext.Text = "Next >";

            // btnListen
            this.btnListen.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bsDataContext, "ListenVisible", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.btnListen.Location = new System.Drawing.Point(4, 282);
            this.btnListen.Name = "btnListen";
            this.btnListen.Size = new System.Drawing.Size(100, 30);
            this.btnListen.Text = "Listen";
            this.btnListen.Click += new System.EventHandler(this.OnListenClick);

            // btnReset
            this.btnReset.Location = new System.Drawing.Point(216, 282);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(100, 30);
            this.btnReset.Text = "Reset";

            // OrionQuickReadAllPage
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnToggleCe);
            this.Controls.Add(this.btnToggleMe);
            this.Controls.Add(this.cbUnique);
            this.Controls.Add(this.btnGrid);
            this.Controls.Add(this.btnPaged);
            this.Controls.Add(this.dgReadings);
            this.Controls.Add(this.pPaged);
            this.Controls.Add(this.btnListen);
            this.Controls.Add(this.btnReset);
            this.Name = "OrionQuickReadAllPage";
            this.Size = new System.Drawing.Size(320, 316);
            ((System.ComponentModel.ISupportInitialize)this.bsDataContext).EndInit();
            this.pPaged.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
