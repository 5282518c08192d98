/*
 * Shows a PIN box and trademark and license buttons, bound to a SplashScreenModel. The PIN binding
 * never writes back, so OnPinTextChanged is the only path from the box to the model's PIN.
 * TradeMarks and License pass handlers straight to the button clicks, while PinAccept handlers are
 * kept in the control's Events list and raised when Enter is released in the PIN box.
 */
using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    public partial class SplashScreenPage : BaseUserControl, ISplashPage
    {
        /// <summary>
        /// The same key must be used to add, remove and raise the PinAccept handlers, or they are
        /// never found.
        /// </summary>
        private const string PinAcceptKey = "SplashScreenPage.PinAccept";

        public SplashScreenPage()
        {
            InitializeComponent();
        }

        private void OnPinKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                Events.CallEvent(PinAcceptKey, sender, e);
            }
        }

        /// <summary>
        /// Typing sets the PIN; Mono's binding would also write the text back when it first shows
        /// the model, before the presenter is attached, so only a real change is written.
        /// </summary>
        private void OnPinTextChanged(object sender, EventArgs e)
        {
            var model = bsDataContext.DataSource as Model.SplashScreenModel;
            // A null PIN counts as empty, so an empty box over a null PIN writes nothing; text
            // "12" over PIN "1" writes "12".
            if (model != null && (model.PIN ?? string.Empty) != txtPin.Text)
                model.PIN = txtPin.Text;
        }

        public object DataContext
        {
            // A source other than a SplashScreenModel leaves typed text unwritten, since
            // OnPinTextChanged's cast then gives null.
            set { bsDataContext.DataSource = value; }
        }

        public event EventHandler TradeMarks
        {
            add { btnTrademarks.Click += value; }
            remove { btnTrademarks.Click -= value; }
        }

        public event EventHandler License
        {
            add { btnLicense.Click += value; }
            remove { btnLicense.Click -= value; }
        }

        public event EventHandler PinAccept
        {
            add { Events.AddHandler(PinAcceptKey, value); }
            remove { Events.RemoveHandler(PinAcceptKey, value); }
        }

        public void SetFocus()
        {
            InvokeIfRequired(() => txtPin.Focus());
        }
    }
}
