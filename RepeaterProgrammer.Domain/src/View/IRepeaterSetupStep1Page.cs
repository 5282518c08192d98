/*
 * The setup page's view contract; the presenter only sets its data context.
 */
using System;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    public interface IRepeaterSetupStep1Page : CalvaVo.FieldSoftware.View.IChildView
    {
        // property the presenter sets
        Object DataContext { set; }

    }
}
