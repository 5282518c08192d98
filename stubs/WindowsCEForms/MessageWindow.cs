// Stand-in for Microsoft.WindowsCE.Forms.MessageWindow and Message (.NET Compact Framework): a
// window that only receives messages. Here it is a hidden WinForms control's window, made on the
// creating thread; each message sent or posted to Hwnd reaches WndProc.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        public IntPtr Result;

        public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            return new Message { HWnd = hWnd, Msg = msg, WParam = wparam, LParam = lparam };
        }
    }

    public class MessageWindow : IDisposable
    {
        private readonly Receiver receiver;

        public MessageWindow()
        {
            receiver = new Receiver(this);
            var handle = receiver.Handle;
        }

        public IntPtr Hwnd
        {
            get { return receiver.Handle; }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public void Dispose()
        {
            receiver.Dispose();
        }

        private class Receiver : Control
        {
            private readonly MessageWindow owner;

            public Receiver(MessageWindow owner)
            {
                this.owner = owner;
                Visible = false;
            }

            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                var message = Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
                owner.WndProc(ref message);
                m.Result = message.Result;
                base.WndProc(ref m);
            }
        }
    }
}
