/*
 * A modal dialog that lists work items in a MenuListBox. Process's text, enabled state and the
 * title flow one way from a WorkItemsDialogViewModel. Process is raised from the menu item, and
 * from the list's ItemSelected only while the menu item is enabled. Handlers read
 * SelectedWorkItemIndex to find the chosen row. The item list arrives separately through
 * WorkItemDataSource, and Refresh redraws the cached rows.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.View;
using System.Collections.Concurrent;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// Use this dialog to show the work items and process the selected one.
    /// </summary>
    public partial class WorkItemsForm : BaseForm, IWorkItemsForm
    {


        /// <summary>
        /// Key for the Process handlers in Events; the accessors and both raisers share it.
        /// </summary>
        const string processEventKey = "WorkItemsDialog.Process";


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemsForm"/> class.
        /// </summary>
        public WorkItemsForm()
        {
            InitializeComponent();

            menuItem2.Text = global::CalvaVo.FieldSoftware.RouteReading.Domain.Properties.Resources.Close;

            // DataSourceUpdateMode.Never makes these bindings one-way, from the view model to the
            // form.
            DataBindings.Add(new Binding(CoreSoftwareUtilities.GetPropertyName<WorkItemsForm>(x => x.ProcessEnable), dataContext, CoreSoftwareUtilities.GetPropertyName<WorkItemsDialogViewModel>(d => d.ProcessEnable), true, DataSourceUpdateMode.Never));
            DataBindings.Add(new Binding(CoreSoftwareUtilities.GetPropertyName<WorkItemsForm>(x => x.ProcessText), dataContext, CoreSoftwareUtilities.GetPropertyName<WorkItemsDialogViewModel>(d => d.ProcessText), true, DataSourceUpdateMode.Never));

            DataBindings.Add(new Binding(CoreSoftwareUtilities.GetPropertyName<WorkItemsForm>(x => x.Title), dataContext, CoreSoftwareUtilities.GetPropertyName<WorkItemsDialogViewModel>(d => d.Title), true, DataSourceUpdateMode.Never));

            workItemlistbox.Focus();
            workItemlistbox.ItemSelected += new EventHandler<FieldSoftware.EventArgs<int>>(OnItemSelected);
            workItemlistbox.DefaultItemRenderer = new WorkItemMenuRenderer();
        }
        #endregion

        #region IWorkItemsForm Members

        public bool ProcessEnable
        {
            get { return miProcess.Enabled; }
            set { miProcess.Enabled = value; }
        }

        public string ProcessText
        {
            get { return miProcess.Text; }
            set { miProcess.Text = value; }
        }

        public string Title
        {
            get
            {
                return batteryTitleBar.Text;
            }
            set
            {
                batteryTitleBar.Text = value;
            }
        }

        /// <summary>
        /// Closing ends the dialog with Cancel.
        /// </summary>
        private void OnExitClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// This path gates on miProcess.Enabled, so selecting a row does nothing while Process is
        /// disabled. EventArgs.Empty is passed because the index is not forwarded; handlers use
        /// SelectedWorkItemIndex instead.
        /// </summary>
        private void OnItemSelected(object sender, FieldSoftware.EventArgs<int> e)
        {
            if (miProcess.Enabled)
            {
                Events.CallThreadedEvent(processEventKey, sender, EventArgs.Empty);
            }
        }

        private void OnProcessClick(object sender, EventArgs e)
        {
            Events.CallThreadedEvent(processEventKey, sender, e);
        }


        /// <summary>
        /// Only the binding source is set here; list rows come through WorkItemDataSource.
        /// </summary>
        public object DataContext
        {
            set
            {
                dataContext.DataSource = value;
            }
        }

        public int SelectedWorkItemIndex
        {
            get
            {
                return workItemlistbox.SelectedIndex;
            }
        }

        public object WorkItemDataSource
        {
            set
            {
                // The assignment is wrapped in InvokeIfRequired so the setter can be called from
                // off the form's thread.
                InvokeIfRequired(() => {   workItemlistbox.DataSource = value; });
            }
        }

        public void Display()
        {
            ShowDialog();
        }

        /// <summary>
        /// Implemented explicitly, so it does not clash with Control.Refresh. It redraws rows from
        /// their current item data.
        /// </summary>
        void IWorkItemsForm.Refresh()
        {
            workItemlistbox.UpdateCachedRendering();
        }

        public event EventHandler Process
        {
            add { Events.AddHandler(processEventKey, value); }
            remove { Events.RemoveHandler(processEventKey, value); }
        }
        /// <summary>
        /// Forwarded directly to the list box's SelectedIndexChanged.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add { workItemlistbox.SelectedIndexChanged += value; }
            remove { workItemlistbox.SelectedIndexChanged -= value; }
        }
        #endregion
    }
}
