/*
 * Binds a serial number box, a status label and the Start button to a view model through
 * bsDataContext. A click on the Start button raises the Start event through the keyed Events
 * store.
 */
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
    public partial class OrionRFDetectionPage : BaseUserControl, IESeriesOrionRFDetectionPage
    {
        private const string startKey = "OrionRFDetectionPage.Start";
        public OrionRFDetectionPage()
        {
            InitializeComponent();

            // This binds the control's own StartVisible to the data source, after
            // InitializeComponent has created bsDataContext. With Never, values flow only from the
            // model to the button.
            this.DataBindings.Add("StartVisible", bsDataContext, "StartVisible", true, DataSourceUpdateMode.Never);
        }

        public bool StartVisible
        {
            get { return btnStart.Visible; }
            set { btnStart.Visible = value; }
        }

        private void OnStartClick(object sender, System.EventArgs e)
        {
            Events.CallThreadedEvent(startKey, this, e);
        }

        public event System.EventHandler Start
        {
            add { Events.AddHandler(startKey, value); }
            remove { Events.RemoveHandler(startKey, value); }
        }

        public object DataContext
        {
            set { bsDataContext.DataSource = value; }
        }
    }
}
