using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using CalvaVo.FieldSoftware.RouteReading.Domain;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
	/// <summary>
    /// A form used to Display the active status indicators.
    /// </summary>
	public partial class StatusIndicatorForm : BaseForm, IStatusIndicatorForm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusIndicatorForm"/> class
        /// </summary>
        public StatusIndicatorForm()
        {
            InitializeComponent();

            // The list exists only after InitializeComponent, so the renderer must be set
            // afterwards.
            this.statusIndicatorList.DefaultItemRenderer = new StatusIndicatorMenuRenderer();
            batteryTitleBar.Text = Resources.Status_Indicators;
			miClose.Text = Resources.Close;
        }

        /// <summary>
        /// Called when [close click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnCloseClick(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Displays the current active indicators.
        /// </summary>
        /// <param name="activeIndicators">The active indicators.</param>
        public void Display(IList<string> activeIndicators)
        {
            // An empty list shows nothing and returns at once. Otherwise this blocks in ShowDialog
            // until closed, and the dialog result is discarded.
            if (activeIndicators.Count > 0)
            {
                statusIndicatorList.DataSource = activeIndicators.Select(item => new StatusIndicatorViewModel(item)).ToList();
                ShowDialog();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // The list takes focus before Load handlers run, so key input goes to it.
            statusIndicatorList.Focus();
            base.OnLoad(e);
        }
    }
}
