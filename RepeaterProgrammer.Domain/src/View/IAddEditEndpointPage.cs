using System;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    /// <summary>
    /// Page for adding or editing an endpoint.
    /// </summary>
    public interface IAddEditEndpointPage : CalvaVo.FieldSoftware.View.IChildView
    {
        // property the presenter sets
        Object DataContext { set; }

        // events for the presenter to create delegates for
        event EventHandler UseIR;
        event EventHandler Done;

        // allow the view to set focus after setup
        void SetFocus();
    }
}
