/*
 * Shows the gateways heard, a bound status line and instructions, and a local clock that a
 * one-second timer refreshes while the control lives.
 */
using System;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionMeEnhancedNetworkInstallerThridPage : BaseUserControl, IOrionMeEnhancedNetworkInstallerThridPage
    {
        public OrionMeEnhancedNetworkInstallerThridPage()
        {
            InitializeComponent();

            // The list renders the GatewaysHeard member of whatever object is set as DataContext,
            // drawing each item with GatewayHeardMenuItemRenderer.
            lbGatewaysHeard.DataMember = "GatewaysHeard";
            lbGatewaysHeard.DataSource = bsDataContext;

            lbGatewaysHeard.DefaultItemRenderer = new GatewayHeardMenuItemRenderer();
            DataBindings.Add(new Binding("ProgressTextVisible", bsDataContext, "ProgressTextVisible", true, DataSourceUpdateMode.OnPropertyChanged));

            lblLocalTime.Text = DateTime.Now.ToString("d MMMM yyyy hh:mm:ss tt");
            // Registering the timer in components lets the designer's Dispose dispose it along
            // with the control.
            components.Add(timer1, "timer1");

            timer1.Interval = 1000;
            timer1.Tick += new EventHandler((s, e) => InvokeIfRequired(() =>
            {
                // A tick that arrives after disposal must not touch the label.
                if (IsDisposed) return;
                lblLocalTime.Text = DateTime.Now.ToString("d MMMM yyyy hh:mm:ss tt");
            }));
            timer1.Enabled = true;
        }

        public bool ProgressTextVisible
        {
            get { return lblStatus.Visible; }
            set { lblStatus.Visible = value; }
        }

        public object DataContext
        {
            set { bsDataContext.DataSource = value; }
        }
    }
}
