using System;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    /// <summary>
    /// Transmit page; each Select event lets the presenter choose a value.
    /// </summary>
    public interface ITransmitPage : CalvaVo.FieldSoftware.View.IChildView
    {
        // property the presenter sets
        Object DataContext { set; }

        // events for the presenter to create delegates for
        event EventHandler Done;
        event EventHandler SelectDelayTime;
        event EventHandler SelectTransmitTime;
        event EventHandler SelectSerialNumber;
        event EventHandler SelectChannel;
    }
}
