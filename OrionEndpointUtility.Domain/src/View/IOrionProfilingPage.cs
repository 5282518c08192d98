/*
 * Contract for the profiling page. The presenter sets DataContext and DaysDataSource, and handles
 * communication, unit, interval, read resolution and clear-endpoint events.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionProfilingPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        object DaysDataSource { set; }
        event EventHandler ToggleCommunication;
        event EventHandler ToggleUnit;
        event EventHandler ChangeInterval;
        event EventHandler ChangeReadResolution;
        event EventHandler ClearEndpoint;
    }
}
