using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    partial class TransmitPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private BindingSource dataContext;
        private Label lblDelayTime;
        private Label lblTitle;
        private Label lblTransmitTime;
        private Label lblTransmitTimeValue;
        private Label lblDelayTimeValue;
        private Label lblStatus;
        private Button btnDone;
        private Label lblSerialnumber;
        private Label lblChannel;
        private Button btnSerialNumber;
        private Button btnDelayTime;
        private Button btnTranmitTime;
        private Button btnChannel;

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
            this.lblDelayTime = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblTransmitTime = new System.Windows.Forms.Label();
            this.dataContext = new System.Windows.Forms.BindingSource(this.components);
            this.lblTransmitTimeValue = new System.Windows.Forms.Label();
            this.lblDelayTimeValue = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnDone = new System.Windows.Forms.Button();
            this.lblSerialnumber = new System.Windows.Forms.Label();
            this.lblChannel = new System.Windows.Forms.Label();
            this.btnSerialNumber = new System.Windows.Forms.Button();
            this.btnDelayTime = new System.Windows.Forms.Button();
            this.btnTranmitTime = new System.Windows.Forms.Button();
            this.btnChannel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataContext)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDelayTime
            // 
            this.lblDelayTime.Location = new System.Drawing.Point(3, 60);
            this.lblDelayTime.Name = "lblDelayTime";
            this.lblDelayTime.Size = new System.Drawing.Size(102, 24);
            this.lblDelayTime.Text = "Delay Time";
            this.lblDelayTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTitle
            // 
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(320, 24);
            this.lblTitle.Text = "Transmit";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblTransmitTime
            // 
            this.lblTransmitTime.Location = new System.Drawing.Point(3, 89);
            this.lblTransmitTime.Name = "lblTransmitTime";
            this.lblTransmitTime.Size = new System.Drawing.Size(102, 24);
            this.lblTransmitTime.Text = "Transmit Time";
            this.lblTransmitTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // dataContext
            // 
            this.dataContext.DataSource = typeof(Model.TransmitViewModel);
            // 
            // lblTransmitTimeValue
            // 
            this.lblTransmitTimeValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "TransmitSeconds", true));
            this.lblTransmitTimeValue.Location = new System.Drawing.Point(206, 86);
            this.lblTransmitTimeValue.Name = "lblTransmitTimeValue";
            this.lblTransmitTimeValue.Size = new System.Drawing.Size(74, 24);
            this.lblTransmitTimeValue.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblDelayTimeValue
            // 
            this.lblDelayTimeValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "DelaySeconds", true));
            this.lblDelayTimeValue.Location = new System.Drawing.Point(206, 57);
            this.lblDelayTimeValue.Name = "lblDelayTimeValue";
            this.lblDelayTimeValue.Size = new System.Drawing.Size(74, 24);
            this.lblDelayTimeValue.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblStatus
            // 
            this.lblStatus.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "Status", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lblStatus.Location = new System.Drawing.Point(3, 146);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(197, 20);
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btnDone
            // 
            this.btnDone.Location = new System.Drawing.Point(242, 158);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(72, 24);
            this.btnDone.TabIndex = 13;
            this.btnDone.Text = "Done";
            // 
            // lblSerialnumber
            // 
            this.lblSerialnumber.Location = new System.Drawing.Point(3, 30);
            this.lblSerialnumber.Name = "lblSerialnumber";
            this.lblSerialnumber.Size = new System.Drawing.Size(102, 24);
            this.lblSerialnumber.Text = "Serial Number";
            this.lblSerialnumber.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblChannel
            // 
            this.lblChannel.Location = new System.Drawing.Point(3, 119);
            this.lblChannel.Name = "lblChannel";
            this.lblChannel.Size = new System.Drawing.Size(102, 24);
            this.lblChannel.Text = "Channel";
            this.lblChannel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnSerialNumber
            // 
            this.btnSerialNumber.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "SerialNumber", true));
            this.btnSerialNumber.Location = new System.Drawing.Point(110, 27);
            this.btnSerialNumber.Name = "btnSerialNumber";
            this.btnSerialNumber.Size = new System.Drawing.Size(90, 24);
            this.btnSerialNumber.TabIndex = 39;
            this.btnSerialNumber.Text = "00000000";
            // 
            // btnDelayTime
            // 
            this.btnDelayTime.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "DelaySecondsSelected", true));
            this.btnDelayTime.Location = new System.Drawing.Point(110, 57);
            this.btnDelayTime.Name = "btnDelayTime";
            this.btnDelayTime.Size = new System.Drawing.Size(90, 24);
            this.btnDelayTime.TabIndex = 40;
            this.btnDelayTime.Text = "00";
            // 
            // btnTranmitTime
            // 
            this.btnTranmitTime.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "TransmitSecondsSelected", true));
            this.btnTranmitTime.Location = new System.Drawing.Point(110, 86);
            this.btnTranmitTime.Name = "btnTranmitTime";
            this.btnTranmitTime.Size = new System.Drawing.Size(90, 24);
            this.btnTranmitTime.TabIndex = 41;
            this.btnTranmitTime.Text = "00";
            // 
            // btnChannel
            // 
            this.btnChannel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "ChannelSelected", true));
            this.btnChannel.Location = new System.Drawing.Point(110, 116);
            this.btnChannel.Name = "btnChannel";
            this.btnChannel.Size = new System.Drawing.Size(90, 24);
            this.btnChannel.TabIndex = 42;
            this.btnChannel.Text = "000.00 MHz";
            // 
            // TransmitPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnChannel);
            this.Controls.Add(this.btnTranmitTime);
            this.Controls.Add(this.btnDelayTime);
            this.Controls.Add(this.btnSerialNumber);
            this.Controls.Add(this.lblChannel);
            this.Controls.Add(this.lblSerialnumber);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblTransmitTimeValue);
            this.Controls.Add(this.lblDelayTimeValue);
            this.Controls.Add(this.lblTransmitTime);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblDelayTime);
            this.Name = "TransmitPage";
            this.Size = new System.Drawing.Size(320, 188);
            ((System.ComponentModel.ISupportInitialize)(this.dataContext)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
