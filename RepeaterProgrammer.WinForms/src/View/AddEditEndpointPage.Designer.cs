using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    partial class AddEditEndpointPage
    {
        private IContainer components;
        private Label lblSerialNumber;
        private TextBox txtSerialNumber;
        private Label lblAlreadyInList;
        private Button btnUseIR;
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
            this.txtSerialNumber = new TextBox();
            this.lblAlreadyInList = new Label();
            this.btnUseIR = new Button();
            this.bsDataContext = new BindingSource(components);
            ((ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            //
            // lblSerialNumber
            //
            this.lblSerialNumber.Location = new Point(8, 14);
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Size = new Size(100, 21);
            this.lblSerialNumber.Text = "Serial Number:";
            //
            // txtSerialNumber
            //
            this.txtSerialNumber.DataBindings.Add(new Binding("Text", this.bsDataContext, "SerialNumber", true, DataSourceUpdateMode.OnPropertyChanged));
            this.txtSerialNumber.Location = new Point(112, 12);
            this.txtSerialNumber.MaxLength = 10;
            this.txtSerialNumber.Name = "txtSerialNumber";
            this.txtSerialNumber.Size = new Size(120, 21);
            this.txtSerialNumber.KeyUp += new KeyEventHandler(this.OnSerialNumberKeyUp);
            //
            // lblAlreadyInList
            //
            this.lblAlreadyInList.ForeColor = Color.Red;
            this.lblAlreadyInList.Location = new Point(112, 38);
            this.lblAlreadyInList.Name = "lblAlreadyInList";
            this.lblAlreadyInList.Size = new Size(160, 21);
            this.lblAlreadyInList.Text = "Already in the list";
            this.lblAlreadyInList.Visible = false;
            //
            // btnUseIR
            //
            this.btnUseIR.Location = new Point(8, 66);
            this.btnUseIR.Name = "btnUseIR";
            this.btnUseIR.Size = new Size(224, 26);
            this.btnUseIR.Text = "Use IR";
            //
            // bsDataContext
            //
            this.bsDataContext.DataSource = typeof(Model.AddEditEndpointViewModel);
            //
            // AddEditEndpointPage
            //
            this.Controls.Add(this.btnUseIR);
            this.Controls.Add(this.lblAlreadyInList);
            this.Controls.Add(this.txtSerialNumber);
            this.Controls.Add(this.lblSerialNumber);
            this.Name = "AddEditEndpointPage";
            ((ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
