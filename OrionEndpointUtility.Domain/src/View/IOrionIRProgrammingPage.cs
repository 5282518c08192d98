/*
 * Contract for the IR programming page. The presenter binds it through the write-only DataContext
 * and moves focus between the Listen and Read buttons. It handles the page's events for reading,
 * programming, listening, start/stop/pause, drive circle, power, next unit and status views.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionIRProgrammingPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        void SetListenButtonFocus();
        void SetReadButtonFocus();
        event EventHandler Advanced;
        event EventHandler ChangeDriveCircle;
        event EventHandler HighPower;
        event EventHandler Listen;
        event EventHandler NextUnit;
        event EventHandler Pause;
        event EventHandler Program;
        event EventHandler QueryDriveCircle;
        event EventHandler Read;
        event EventHandler Start;
        event EventHandler Stop;
        event EventHandler ViewExtendedStatus;
    }
}
