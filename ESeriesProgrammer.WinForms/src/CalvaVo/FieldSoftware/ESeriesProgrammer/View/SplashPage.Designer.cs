using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
    partial class SplashPage
    {
        private IContainer components;
        private Label lblVersion;
        private Label lblCopyright;
        private Label lblUser;
        private TextBox txtUser;
        private Button btnViewTrademarks;
        private Button btnViewSoftwareLicense;
        private Button btnLanguage;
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
            this.lblVersion = new Label();
            this.lblCopyright = new Label();
            this.lblUser = new Label();
            this.txtUser = new TextBox();
            this.btnViewTrademarks = new Button();
            this.btnViewSoftwareLicense = new Button();
            this.btnLanguage = new Button();
            this.bsDataContext = new BindingSource(components);
            ((ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            //
            // lblVersion
            //
            this.lblVersion.DataBindings.Add(new Binding("Text", this.bsDataContext, "Version", true));
            this.lblVersion.Location = new Point(8, 10);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(300, 20);
            //
            // lblCopyright
            //
            this.lblCopyright.DataBindings.Add(new Binding("Text", this.bsDataContext, "Copyright", true));
            this.lblCopyright.Location = new Point(8, 34);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new Size(300, 34);
            //
            // lblUser
            //
            this.lblUser.Location = new Point(8, 78);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new Size(60, 21);
            this.lblUser.Text = "PIN:";
            //
            // txtUser
            //
            this.txtUser.DataBindings.Add(new Binding("Text", this.bsDataContext, "Pin", true, DataSourceUpdateMode.OnPropertyChanged));
            this.txtUser.Location = new Point(72, 76);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new Size(160, 21);
            this.txtUser.KeyUp += new KeyEventHandler(this.OnPinAccept);
            this.txtUser.KeyPress += new KeyPressEventHandler(this.OnPinKeyPress);
            //
            // btnViewSoftwareLicense
            //
            this.btnViewSoftwareLicense.Location = new Point(8, 116);
            this.btnViewSoftwareLicense.Name = "btnViewSoftwareLicense";
            this.btnViewSoftwareLicense.Size = new Size(224, 26);
            this.btnViewSoftwareLicense.Text = "View License";
            //
            // btnViewTrademarks
            //
            this.btnViewTrademarks.Location = new Point(8, 148);
            this.btnViewTrademarks.Name = "btnViewTrademarks";
            this.btnViewTrademarks.Size = new Size(224, 26);
            this.btnViewTrademarks.Text = "View Trademarks";
            //
            // btnLanguage
            //
            this.btnLanguage.Location = new Point(8, 180);
            this.btnLanguage.Name = "btnLanguage";
            this.btnLanguage.Size = new Size(224, 26);
            this.btnLanguage.Text = "Language";
            //
            // bsDataContext
            //
            this.bsDataContext.DataSource = typeof(Model.SplashPageViewModel);
            //
            // SplashPage
            //
            this.Controls.Add(this.btnLanguage);
            this.Controls.Add(this.btnViewTrademarks);
            this.Controls.Add(this.btnViewSoftwareLicense);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblVersion);
            this.Name = "SplashPage";
            ((ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
