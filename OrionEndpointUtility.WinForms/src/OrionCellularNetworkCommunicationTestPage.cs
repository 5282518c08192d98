using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    /// <summary>
    /// Shows the instructions of the cellular network test and the status lines the endpoint sends
    /// while it contacts the network.
    /// </summary>
    public partial class OrionCellularNetworkCommunicationTestPage : BaseUserControl, IOrionCellularNetworkCommunicationTestPage
    {
        public OrionCellularNetworkCommunicationTestPage()
        {
            this.InitializeComponent();
        }

        public object DataContext
        {
            set { this.bsDataContext.DataSource = value; }
        }

        /// <summary>
        /// Empties the status lines; called from the test's worker thread.
        /// </summary>
        public void ClearText()
        {
            this.InvokeIfRequired(() => this.txtOutput.Text = string.Empty);
        }

        /// <summary>
        /// Adds a status line; a null (nothing received) adds none.
        /// </summary>
        public void WriteLine(string text)
        {
            if (text == null)
                return;
            this.InvokeIfRequired(() => this.txtOutput.AppendText(text + Environment.NewLine));
        }
    }
}
