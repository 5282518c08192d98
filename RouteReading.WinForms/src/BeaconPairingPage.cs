/*
 * Shows a pairing access code and status text bound to whatever model DataContext assigns to
 * bsDataContext, with a model flag toggling a full-screen status panel.
 */
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.SystemServices;
using CalvaVo.FieldSoftware.RouteReading.Domain;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public partial class BeaconPairingPage : BaseUserControl, IBeaconPairingPage
    {

        public BeaconPairingPage()
        {
            InitializeComponent();
            lblAccessCode.Text = Domain.Properties.Resources.Access_Code;


            // Never update mode: the model pushes IsStatusFullScreen into the panel's visibility,
            // but visibility changes are not written back.
            DataBindings.Add(new System.Windows.Forms.Binding("IsStatusFullScreen", bsDataContext, "IsStatusFullScreen", true, System.Windows.Forms.DataSourceUpdateMode.Never));
        }

        public bool IsStatusFullScreen
        {
            get { return pFullScreenStatus.Visible; }
            set { pFullScreenStatus.Visible = value; }
        }
        public object DataContext { set { bsDataContext.DataSource = value; } }
    }
}
