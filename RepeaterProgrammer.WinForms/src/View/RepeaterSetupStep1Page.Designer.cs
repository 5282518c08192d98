using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    partial class RepeaterSetupStep1Page
    {
        private IContainer components;
        private Label lblSerialNumber;
        private Label lblSerialNumberValue;
        private Label lblFirmwareVersion;
        private Label lblFirmwareVersionValue;
        private Label lblMessages;
        private BindingSource bsDataContext;

        protected override void Dispose(bool disposing)
        {
            if (disposing && null != components) components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            components = new Container();
            this.lblSerialNumber = new Label();
            this.lblSerialNumberValue = new Label();
            this.lblFirmwareVersion = new Label();
            this.lblFirmwareVersionValue = new Label();
            this.lblMessages = new Label();
            this.bsDataContext = new BindingSource(components);
            ((ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            //
            // lblSerialNumber
            //
            this.lblSerialNumber.Location = new Point(8, 12);
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Size = new Size(110, 21);
            this.lblSerialNumber.Text = "Serial Number:";
            //
            // lblSerialNumberValue
            //
            this.lblSerialNumberValue.DataBindings.Add(new Binding("Text", this.bsDataContext, "SerialNumber", true));
            this.lblSerialNumberValue.Location = new Point(122, 12);
            this.lblSerialNumberValue.Name = "lblSerialNumberValue";
            this.lblSerialNumberValue.Size = new Size(150, 21);
            //
            // lblFirmwareVersion
            //
            this.lblFirmwareVersion.Location = new Point(8, 38);
            this.lblFirmwareVersion.Name = "lblFirmwareVersion";
            this.lblFirmwareVersion.Size = new Size(110, 21);
            this.lblFirmwareVersion.Text = "Firmware:";
            //
            // lblFirmwareVersionValue
            //
            this.lblFirmwareVersionValue.DataBindings.Add(new Binding("Text", this.bsDataContext, "FirmwareVersion", true));
            this.lblFirmwareVersionValue.Location = new Point(122, 38);
            this.lblFirmwareVersionValue.Name = "lblFirmwareVersionValue";
            this.lblFirmwareVersionValue.Size = new Size(150, 21);
            //
            // lblMessages
            //
            this.lblMessages.DataBindings.Add(new Binding("Text", this.bsDataContext, "Messages", true));
            this.lblMessages.Location = new Point(8, 70);
            this.lblMessages.Name = "lblMessages";
            this.lblMessages.Size = new Size(300, 60);
            //
            // bsDataContext
            //
            this.bsDataContext.DataSource = typeof(Model.RepeaterSetupViewModel);
            //
            // RepeaterSetupStep1Page
            //
            this.Controls.Add(this.lblMessages);
            this.Controls.Add(this.lblFirmwareVersionValue);
            this.Controls.Add(this.lblFirmwareVersion);
            this.Controls.Add(this.lblSerialNumberValue);
            this.Controls.Add(this.lblSerialNumber);
            this.Name = "RepeaterSetupStep1Page";
            ((ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
