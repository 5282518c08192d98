using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    partial class SplashScreenPage
    {
        private IContainer components;
        private Label lblPin;
        private TextBox txtPin;
        private Button btnTrademarks;
        private Button btnLicense;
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
            this.lblPin = new Label();
            this.txtPin = new TextBox();
            this.btnTrademarks = new Button();
            this.btnLicense = new Button();
            this.bsDataContext = new BindingSource(components);
            ((ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            //
            // lblPin
            //
            this.lblPin.Location = new Point(8, 14);
            this.lblPin.Name = "lblPin";
            this.lblPin.Size = new Size(60, 21);
            this.lblPin.Text = "PIN:";
            //
            // txtPin
            //
            this.txtPin.DataBindings.Add(new Binding("Text", this.bsDataContext, "PIN", true, DataSourceUpdateMode.Never));
            this.txtPin.Location = new Point(72, 12);
            this.txtPin.Name = "txtPin";
            this.txtPin.Size = new Size(160, 21);
            this.txtPin.KeyUp += new KeyEventHandler(this.OnPinKeyUp);
            this.txtPin.TextChanged += new System.EventHandler(this.OnPinTextChanged);
            //
            // btnTrademarks
            //
            this.btnTrademarks.Location = new Point(8, 52);
            this.btnTrademarks.Name = "btnTrademarks";
            this.btnTrademarks.Size = new Size(224, 26);
            this.btnTrademarks.Text = "Trademarks";
            //
            // btnLicense
            //
            this.btnLicense.Location = new Point(8, 84);
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.Size = new Size(224, 26);
            this.btnLicense.Text = "License";
            //
            // bsDataContext
            //
            this.bsDataContext.DataSource = typeof(Model.SplashScreenModel);
            //
            // SplashScreenPage
            //
            this.Controls.Add(this.btnLicense);
            this.Controls.Add(this.btnTrademarks);
            this.Controls.Add(this.txtPin);
            this.Controls.Add(this.lblPin);
            this.Name = "SplashScreenPage";
            ((ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
