using System;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    /// <summary>
    /// Page listing the repeater's transmitters, with events for list edits and listening.
    /// </summary>
    public interface IRepeaterSetupStep2Page : CalvaVo.FieldSoftware.View.IChildView
    {
        // property the presenter sets
        Object DataContext { set; }

        // events for the presenter to create delegates for
        event EventHandler AddTransmitter;
        event EventHandler ClearList;
        event EventHandler EditList;
        event EventHandler Listen;
        event EventHandler DeleteEntry;
    }
}
