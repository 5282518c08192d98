/*
 * Lets the user pick serial number, delay time, transmit time and channel with buttons, and shows
 * the delay and transmit counts and a status from a TransmitViewModel. Besides the designer's
 * bindings, the constructor binds three page properties to the model, and each button click is
 * handed out as an event.
 */
using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    public partial class TransmitPage : BaseUserControl, ITransmitPage
    {
        public TransmitPage()
        {
            InitializeComponent();
            this.DataBindings.Add(new Binding("Transmitting", dataContext, "Transmitting", false, DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new Binding("ChannelVisible", dataContext, "ChannelVisible", false, DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new Binding("DoneButtonVisible", dataContext, "DoneButtonVisible", false, DataSourceUpdateMode.OnPropertyChanged));
        }

        /// <summary>
        /// Reads true only when both the label and the button are shown.
        /// </summary>
        public bool ChannelVisible {
            get { return (lblChannel.Visible && btnChannel.Visible); }
            set { lblChannel.Visible = btnChannel.Visible = value; }
        }

        public bool DoneButtonVisible {
            get { return btnDone.Visible;  }
            set { btnDone.Visible = value; }
        }

        /// <summary>
        /// Setting true disables all five buttons, Done included, and shows the two count labels;
        /// false reverses both. The getter is true when any one button is disabled, so disabling a
        /// single button elsewhere also reads as transmitting.
        /// </summary>
        public bool Transmitting
        {
            get { return (!btnChannel.Enabled || !btnDelayTime.Enabled || !btnDone.Enabled || !btnSerialNumber.Enabled || !btnTranmitTime.Enabled); }

            set
            {
                btnChannel.Enabled = btnDelayTime.Enabled = btnDone.Enabled = btnSerialNumber.Enabled = btnTranmitTime.Enabled = !value;
                lblDelayTimeValue.Visible = lblTransmitTimeValue.Visible = value;
            }
        }

        /// <summary>
        /// Unlike ListenPage there is no cast, so any object is accepted as the binding source.
        /// </summary>
        public object DataContext {
            set {
                dataContext.DataSource = value;
            }
        }

        public event EventHandler Done {
            add { btnDone.Click += value; }
            remove { btnDone.Click -= value; }
        }

        public event EventHandler SelectDelayTime {
            add { btnDelayTime.Click += value; }
            remove { btnDelayTime.Click -= value; }
        }

        public event EventHandler SelectTransmitTime {
            add { btnTranmitTime.Click += value; }
            remove { btnTranmitTime.Click -= value; }
        }

        public event EventHandler SelectSerialNumber {
            add { btnSerialNumber.Click += value; }
            remove { btnSerialNumber.Click -= value; }
        }

        public event EventHandler SelectChannel
        {
            add { btnChannel.Click += value; }
            remove { btnChannel.Click -= value; }
        }
    }
}
