using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.View;


namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class SplashPage : BaseUserControl, ISplashPage
    {
        private const string PinKeyPressKey = "Splashpage.PinKeyPressed";
        public SplashPage()
        {
            InitializeComponent();
            // Binds this control's own SelectLanguageVisible to the view model with
            // DataSourceUpdateMode.Never, so the value only flows from the data context to the
            // button and never back.
            DataBindings.Add("SelectLanguageVisible", bsDataContext, "SelectLanguageVisible", true, DataSourceUpdateMode.Never);
        }


        void OnPinAccept(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Marks Enter as handled before raising PinAccept, so subscribers see an already
                // consumed key.
                e.Handled = true;
                Events.CallEvent(PinKeyPressKey, sender, e);
            }
        }

        private void OnPinKeyPress(object sender, KeyPressEventArgs e)
        {
            // Rejects the space character (char 32), so it never reaches the PIN box.
            e.Handled = (e.KeyChar == (char)32);
        }

        public bool SelectLanguageVisible
        {
            get { return btnLanguage.Visible; }
            set { btnLanguage.Visible = value; }
        }

        public object DataContext
        {
            set { bsDataContext.DataSource = value; }
        }


        public event EventHandler ViewLicense
        {   
            add { btnViewSoftwareLicense.Click += value; }
            remove { btnViewSoftwareLicense.Click -= value; }
        }

        public event EventHandler ViewTrademarks
        {
            add { btnViewTrademarks.Click += value; }
            remove { btnViewTrademarks.Click -= value; }
        }

        public event EventHandler SelectLanguage
        {
            add { btnLanguage.Click += value; }
            remove { btnLanguage.Click -= value; }
        }

        public event EventHandler PinAccept
        {
            add { Events.AddHandler(PinKeyPressKey, value); }
            remove { Events.RemoveHandler(PinKeyPressKey, value); }
        }

        public override void Add(System.Collections.IList controls)
        {
            base.Add(controls);
            // The PIN box gets focus only after the base has added the controls.
            txtUser.Focus();
        }

    }
}
