using System;
using Res = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    /// <summary>
    /// Implements a view for Modem Property List Page
    /// </summary>
    public partial class ModemPropertyForm : BaseForm, IModemPropertyForm
    {
        /// <summary>
        /// Name of the Save event
        /// </summary>
        private const string saveEventKey = "ModemPropertyForm.Save";

        /// <summary>
        /// Initializes a new instance of the ModemPropertyForm class
        /// </summary>
        public ModemPropertyForm()
        {
            InitializeComponent();
            // The renderer must be set before any data source is given, so items are measured and
            // drawn with the modem property layout.
            modemPropertyListBox.DefaultItemRenderer = new MenuItemRenderers.ModemPropertyMenuRenderer();
        }

        /// <summary>
        /// Sets the data context for the form
        /// </summary>
        public object DataContext
        {
            set
            {
                modemPropertyListBox.DataSource = value;
            }
        }

        /// <summary>
        /// Sets the header title for the form.
        /// </summary>
        public string Title
        {
            set
            {
                // Title and SaveEnabled may be set from worker threads, so both marshal to the UI
                // thread.
                InvokeIfRequired(() => batteryTitleBar.Text = value);
            }  
        }

        /// <summary>
        /// Sets whether the Save user option is enabled
        /// </summary>
        public bool SaveEnabled
        {
            set
            {
                InvokeIfRequired(() => miSave.Enabled = value);
            }
        }

        /// <summary>
        /// Displays the form modally
        /// </summary>
        public void Display()
        {
            // Blocks until Back sets DialogResult or the form is otherwise closed.
            ShowDialog();
        }

        /// <summary>
        /// Gets an event that fires if the user clicks the save option
        /// </summary>
        public event EventHandler Save
        {
            add
            {
                Events.AddHandler(saveEventKey, value);
            }

            remove
            {
                Events.RemoveHandler(saveEventKey, value);
            }
        }

        /// <summary>
        /// Click event handler for miBack
        /// </summary>
        /// <param name="sender"><see cref="miBack"/></param>
        /// <param name="e">Event data</param>
        private void OnBackClick(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it and returns Cancel from ShowDialog.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Click event handler for miSave
        /// </summary>
        /// <param name="sender"><see cref="miSave"/></param>
        /// <param name="e">Event data</param>
        private void OnSaveClick(object sender, EventArgs e)
        {
            // Save handlers run on a worker thread and do not close the form; closing is left to
            // them.
            Events.CallThreadedEvent(saveEventKey, sender, e);
        }

        /// <summary>
        /// Handle the load event for the form
        /// </summary>
        /// <param name="e">Event data</param>
        protected override void OnLoad(EventArgs e)
        {
            // Focus is taken before the base load so the list, not the menu, receives the first
            // key presses.
            modemPropertyListBox.Focus();
            base.OnLoad(e);
        }

        protected override void ChangeComponentsCulture(System.ComponentModel.ComponentResourceManager resources, System.Globalization.CultureInfo culture)
        {
            // Only the menu items are re-localised here when the culture changes.
            resources.ApplyResources(this.miBack, "miBack", culture);
            resources.ApplyResources(this.miSave, "miSave", culture);
        }
    }
}
