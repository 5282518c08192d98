/*
 * Binds the splash page's labels and PIN box to whatever object is set as its DataContext, and
 * surfaces the buttons and the Enter key in the PIN box as events for a presenter. The button
 * events attach straight to the buttons' Click events. PinAccept handlers are kept in the
 * control's event list under a private key and raised from the key-up handler.
 */
using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
    public partial class SplashPage : BaseUserControl, ISplashPage
    {
        private const string PinKeyPressKey = "SplashPage.PinKeyPressed";

        public SplashPage()
        {
            InitializeComponent();
            // Binds one way, with update mode Never: the view model's SelectLanguageVisible shows
            // or hides the language button, and the button's state never flows back.
            DataBindings.Add("SelectLanguageVisible", bsDataContext, "SelectLanguageVisible", true, DataSourceUpdateMode.Never);
        }

        private void OnPinAccept(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                Events.CallEvent(PinKeyPressKey, sender, e);
            }
        }

        private void OnPinKeyPress(object sender, KeyPressEventArgs e)
        {
            // Marks a key press of character 32, a space, as handled, so spaces never reach the
            // PIN box.
            e.Handled = (e.KeyChar == (char)32);
        }

        public bool SelectLanguageVisible
        {
            get { return btnLanguage.Visible; }
            set { btnLanguage.Visible = value; }
        }

        public object DataContext
        {
            // Replacing the binding source's data source moves every binding on it, the designer's
            // and the one added in the constructor, onto the new object.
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
            txtUser.Focus();
        }
    }
}
