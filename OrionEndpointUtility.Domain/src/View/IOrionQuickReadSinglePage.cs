/*
 * Contract for the quick read-single page: bound through DataContext and a readings source, with
 * serial number focus, start/stop, reset, unit and advanced events.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionQuickReadSinglePage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        object ReadingsDataSource { set; }
        void FocusSerialNumber();
        event EventHandler Reset;
        event EventHandler Start;
        event EventHandler Stop;
        event EventHandler ToggleUnit;
        event EventHandler ViewAdvanced;
    }
}
