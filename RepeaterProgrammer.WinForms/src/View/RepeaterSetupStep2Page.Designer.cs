using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    partial class RepeaterSetupStep2Page
    {
        private IContainer components;
        private Panel pnlTop;
        private Label lblSerialNumber;
        private Label lblFirmwareVersion;
        private Label lblMode;
        private Label lblCount;
        private Label lblMessages;
        private ListBox lbList;
        private Panel pnlButtons;
        private Button btnAdd;
        private Button btnEdit;
        private Button btnDelete;
        private Button btnClear;
        private Button btnListen;
        private BindingSource bsDataContext;

        protected override void Dispose(bool disposing)
        {
            if (disposing && null != components) components.Dispose();
            if (disposing) rendererComponents.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            components = new Container();
            this.pnlTop = new Panel();
            this.lblSerialNumber = new Label();
            this.lblFirmwareVersion = new Label();
            this.lblMode = new Label();
            this.lblCount = new Label();
            this.lblMessages = new Label();
            this.lbList = new ListBox();
            this.pnlButtons = new Panel();
            this.btnAdd = new Button();
            this.btnEdit = new Button();
            this.btnDelete = new Button();
            this.btnClear = new Button();
            this.btnListen = new Button();
            this.bsDataContext = new BindingSource(components);
            ((ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.pnlTop.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            //
            // lblSerialNumber
            //
            this.lblSerialNumber.DataBindings.Add(new Binding("Text", this.bsDataContext, "SerialNumber", true));
            this.lblSerialNumber.Location = new Point(4, 2);
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Size = new Size(150, 18);
            //
            // lblFirmwareVersion
            //
            this.lblFirmwareVersion.DataBindings.Add(new Binding("Text", this.bsDataContext, "FirmwareVersion", true));
            this.lblFirmwareVersion.Location = new Point(160, 2);
            this.lblFirmwareVersion.Name = "lblFirmwareVersion";
            this.lblFirmwareVersion.Size = new Size(150, 18);
            //
            // lblMode
            //
            this.lblMode.Location = new Point(4, 22);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new Size(150, 18);
            //
            // lblCount
            //
            this.lblCount.Location = new Point(160, 22);
            this.lblCount.Name = "lblCount";
            this.lblCount.Size = new Size(150, 18);
            //
            // lblMessages
            //
            this.lblMessages.DataBindings.Add(new Binding("Text", this.bsDataContext, "Messages", true));
            this.lblMessages.Dock = DockStyle.Bottom;
            this.lblMessages.Name = "lblMessages";
            this.lblMessages.Size = new Size(320, 18);
            //
            // pnlTop
            //
            this.pnlTop.Controls.Add(this.lblCount);
            this.pnlTop.Controls.Add(this.lblMode);
            this.pnlTop.Controls.Add(this.lblFirmwareVersion);
            this.pnlTop.Controls.Add(this.lblSerialNumber);
            this.pnlTop.Dock = DockStyle.Top;
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new Size(320, 42);
            //
            // lbList
            //
            this.lbList.Dock = DockStyle.Fill;
            this.lbList.DrawMode = DrawMode.OwnerDrawVariable;
            this.lbList.IntegralHeight = false;
            this.lbList.Name = "lbList";
            this.lbList.MeasureItem += new MeasureItemEventHandler(this.OnMeasureItem);
            this.lbList.DrawItem += new DrawItemEventHandler(this.OnDrawItem);
            this.lbList.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            //
            // btnAdd
            //
            this.btnAdd.Location = new Point(2, 3);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(60, 24);
            this.btnAdd.Text = "Add";
            //
            // btnEdit
            //
            this.btnEdit.Location = new Point(65, 3);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new Size(60, 24);
            this.btnEdit.Text = "Edit";
            //
            // btnDelete
            //
            this.btnDelete.Location = new Point(128, 3);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(60, 24);
            this.btnDelete.Text = "Delete";
            //
            // btnClear
            //
            this.btnClear.Location = new Point(191, 3);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new Size(60, 24);
            this.btnClear.Text = "Clear";
            //
            // btnListen
            //
            this.btnListen.Location = new Point(254, 3);
            this.btnListen.Name = "btnListen";
            this.btnListen.Size = new Size(62, 24);
            this.btnListen.Text = "Listen";
            //
            // pnlButtons
            //
            this.pnlButtons.Controls.Add(this.btnListen);
            this.pnlButtons.Controls.Add(this.btnClear);
            this.pnlButtons.Controls.Add(this.btnDelete);
            this.pnlButtons.Controls.Add(this.btnEdit);
            this.pnlButtons.Controls.Add(this.btnAdd);
            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new Size(320, 30);
            //
            // bsDataContext
            //
            this.bsDataContext.DataSource = typeof(Model.RepeaterSetupViewModel);
            //
            // RepeaterSetupStep2Page
            //
            this.Controls.Add(this.lbList);
            this.Controls.Add(this.lblMessages);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.pnlTop);
            this.Name = "RepeaterSetupStep2Page";
            ((ISupportInitialize)(this.bsDataContext)).EndInit();
            this.pnlTop.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
