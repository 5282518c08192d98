/*
 * Contract for the cellular IR programming page. The presenter pushes state through the write-only
 * DataContext and can reset the swipe timer or focus the read button. It reacts to the read,
 * reset, ping, mode and viewing events the page raises.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionCellualrIRProgrammingPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        void ResetSwipeTimer();
        void SetReadButtonFocus();
        event EventHandler ChangeMode;
        event EventHandler ForceRead;
        event EventHandler Read;
        event EventHandler Reset;
        event EventHandler StartPing;
        event EventHandler ViewIndicators;
        event EventHandler ViewModemProperties;
    }
}
