using System;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    /// <summary>
    /// Opening page, with events for trademark, license and PIN actions.
    /// </summary>
    public interface ISplashPage : CalvaVo.FieldSoftware.View.IChildView
    {
        // property the presenter sets
        Object DataContext { set; }

        // events for the presenter to create delegates for
        event EventHandler TradeMarks;
        event EventHandler License;
        event EventHandler PinAccept;

        // allow the view to set focus after setup
        void SetFocus();
    }
}
