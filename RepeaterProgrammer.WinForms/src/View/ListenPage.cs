/*
 * Shows a transmitter list under a top bar that holds Add, a channel button, a time-remaining
 * readout and a hidden Next button, all driven by the model set through DataContext. Designer
 * bindings fill the labels and list, and the constructor binds the page's visibility and enabled
 * properties one way from the model. Clicks and selection changes go out as events, and listeners
 * read SelectedIndex rather than a bound selection.
 */
using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    public partial class ListenPage : BaseUserControl, IListenPage
    {
        public ListenPage()
        {
            InitializeComponent();
            // The designer builds transmittersBindingSource over Transmitters but never attaches
            // it to the list, so the list gets its items here.
            lbList.DataSource = transmittersBindingSource;
            // Mono cannot write an empty selection back and then cancels the list's validation,
            // which stops every click on the page; the presenter takes the selection from
            // SelectedIndexChanged.
            lbList.DataBindings["SelectedItem"].DataSourceUpdateMode = DataSourceUpdateMode.Never;
            lbList.Focus();
            // Each page-level binding uses Never, so these properties only take values from the
            // model and writing them in code sends nothing back.
            this.DataBindings.Add(new Binding("TimerVisible", dataContext, "TimerVisible", false, DataSourceUpdateMode.Never, null));
            this.DataBindings.Add(new Binding("ChannelVisible", dataContext, "ChannelVisible", false, DataSourceUpdateMode.Never, null));
            this.DataBindings.Add(new Binding("AddButtonVisible", dataContext, "AddButtonVisible", false, DataSourceUpdateMode.Never, null));
            this.DataBindings.Add(new Binding("NextButtonVisible", dataContext, "NextButtonVisible", false, DataSourceUpdateMode.Never, null));
            this.DataBindings.Add(new Binding("AddButtonEnabled", dataContext, "AddButtonEnabled", true, DataSourceUpdateMode.Never));
        }

        public bool AddButtonEnabled {
            get { return btnAdd.Enabled; }
            set { btnAdd.Enabled = value; }
        }

        /// <summary>
        /// Timer and channel button share the space at x 69, so showing the timer hides the channel
        /// button and disables Add. A later ChannelVisible or AddButtonEnabled push overrides this,
        /// since they set the same controls.
        /// </summary>
        public bool TimerVisible {
            get { return lblTimeRemaining.Visible; }
            set {
                lblTimeRemaining.Visible = value;
                lblTime.Visible = value;
                btnChannel.Visible = !value;
                btnAdd.Enabled = !value;
            }
        }

        public bool ChannelVisible {
            get { return btnChannel.Visible; }
            set { btnChannel.Visible = value; }
        }

        public bool AddButtonVisible {
            get { return btnAdd.Visible; }
            set { btnAdd.Visible = value; }
        }

        public bool NextButtonVisible {
            get { return btnNext.Visible; }
            set { btnNext.Visible = value; }
        }

        /// <summary>
        /// Any type other than ListenViewModel throws at the cast, and null throws when
        /// Transmitters is read, both after dataContext already holds the value.
        /// </summary>
        public object DataContext {
            set {
                dataContext.DataSource = value;
                // Mono's BindingSource does not follow the DataMember chain to the list.
                lbList.DataSource = ((Model.ListenViewModel)value).Transmitters;
            }
        }

        public event EventHandler AddItem {
            add { btnAdd.Click += value; }
            remove { btnAdd.Click -= value; }
        }

        public event EventHandler Next {
            add { btnNext.Click += value; }
            remove { btnNext.Click -= value; }
        }

        public event EventHandler Channel
        {
            add { btnChannel.Click += value; }
            remove { btnChannel.Click -= value; }
        }

        /// <summary>
        /// Suspensions nest, so each call needs a matching ResumeListboxLayout.
        /// </summary>
        public void SuspendListboxLayout() {
            lbList.SuspendLayout();
        }

        public void ResumeListboxLayout() {
            lbList.ResumeLayout();
        }

        public int SelectedIndex {
            get {return lbList.SelectedIndex;}
        }

        public event EventHandler SelectedIndexChanged {
            add { lbList.SelectedIndexChanged += value; }
            remove { lbList.SelectedIndexChanged -= value; }
        }

        public void SetFocus() {
            InvokeIfRequired(() => {
                this.Focus();
            });
        }
    }
}
