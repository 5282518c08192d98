/*
 * Shows an endpoint's settings in a modal form whose title and controls are bound to a view model
 * through one BindingSource. The DataContext setter replaces the design-time model type with the
 * live instance. Close simply closes the form. The sync button's click is not exposed as its own
 * event. Its handlers are stored in the form's Events list under syncClockKey and raised through
 * CallThreadedEvent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// The endpoint's configuration: its profile interval, whether its clock is in step, and the
    /// action that sets its clock.
    /// </summary>
    public class EndpointInformationWorkItemForm : BaseForm, IEndpointInformationWorkItemForm
    {
        /// <summary>
        /// The one key used both to store SyncClock handlers and to raise them; both uses must stay
        /// in step.
        /// </summary>
        private const string syncClockKey = "EndpointInformationWorkItemForm.SyncClock";
        private readonly BindingSource bsDataContext = new BindingSource();
        private readonly Label lblInterval = new Label { Dock = DockStyle.Top, Height = 24 };
        /// <summary>
        /// Disabled, so the box only shows the model's state and the user cannot tick it; its
        /// binding is also one-way.
        /// </summary>
        private readonly CheckBox cbSynchronized = new CheckBox { Dock = DockStyle.Top, Height = 24, Enabled = false };
        private readonly Button btnSyncClock = new Button { Dock = DockStyle.Top, Height = 30 };
        private readonly Button btnClose = new Button { Dock = DockStyle.Bottom, Height = 30 };

        public EndpointInformationWorkItemForm()
        {
            ClientSize = new Size(320, 200);
            StartPosition = FormStartPosition.CenterScreen;
            bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.EndpointInformationWorkItemFormViewModel);
            cbSynchronized.Text = Resources.Endpoint_Configuration;
            btnSyncClock.Text = Resources.Confirm_Clock_Sync_Caption;
            btnClose.Text = Resources.Close;
            // Bound on the form itself, so the window caption follows the model's Title.
            DataBindings.Add(new Binding("Text", bsDataContext, "Title", true, DataSourceUpdateMode.Never));
            lblInterval.DataBindings.Add(new Binding("Text", bsDataContext, "ProfileInteval", true, DataSourceUpdateMode.Never));
            cbSynchronized.DataBindings.Add(new Binding("Checked", bsDataContext, "EndpointTimeSynchronized", true, DataSourceUpdateMode.Never));
            // The model's ActionsEnabled alone decides whether the sync can be started.
            btnSyncClock.DataBindings.Add(new Binding("Enabled", bsDataContext, "ActionsEnabled", true, DataSourceUpdateMode.Never));
            btnClose.Click += (sender, e) => Close();
            // The clock is set over the radio, whose answers reach this window: off its thread.
            btnSyncClock.Click += (sender, e) => Events.CallThreadedEvent(syncClockKey, sender, e);
            // Top strips dock from the last added: lblInterval on top, then the checkbox, then the
            // sync button, with btnClose taking the bottom.
            Controls.Add(btnSyncClock);
            Controls.Add(cbSynchronized);
            Controls.Add(lblInterval);
            Controls.Add(btnClose);
        }

        public object DataContext
        {
            set { InvokeIfRequired(() => bsDataContext.DataSource = value); }
        }

        public void Display()
        {
            // Blocks until the form is closed; its result is ignored.
            ShowDialog();
        }

        /// <summary>
        /// SyncClock handlers live in the Events list rather than on the button, so they run only
        /// through the CallThreadedEvent call in the button's click handler.
        /// </summary>
        public event EventHandler SyncClock { add { Events.AddHandler(syncClockKey, value); } remove { Events.RemoveHandler(syncClockKey, value); } }
    }
}
