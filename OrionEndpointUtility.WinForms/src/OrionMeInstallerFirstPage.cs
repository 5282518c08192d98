using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    /// <summary>
    /// First step of the network communication test: the user places the IR head and starts the
    /// initial read with the left soft key.
    /// </summary>
    public partial class OrionMeInstallerFirstPage : BaseUserControl, IOrionMeInstallerFirstPage
    {
        public OrionMeInstallerFirstPage()
        {
            this.InitializeComponent();
        }

        public object DataContext
        {
            set { this.bsDataContext.DataSource = value; }
        }
    }
}
