/*
 * Read-only page that shows a repeater's serial number, firmware version and messages, bound
 * through bsDataContext to whatever DataContext sets.
 */
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    public partial class RepeaterSetupStep1Page : BaseUserControl, IRepeaterSetupStep1Page
    {
        public RepeaterSetupStep1Page()
        {
            InitializeComponent();
        }

        public object DataContext
        {
            set { bsDataContext.DataSource = value; }
        }
    }
}
