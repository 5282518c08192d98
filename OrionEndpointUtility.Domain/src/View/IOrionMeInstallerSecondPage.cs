/*
 * Contract for the second installer page: bound through DataContext, raising CaptureGPS,
 * ChangeDriveCircle, ToggleUnit and ViewStatus.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionMeInstallerSecondPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        event EventHandler CaptureGPS;
        event EventHandler ChangeDriveCircle;
        event EventHandler ToggleUnit;
        event EventHandler ViewStatus;
    }
}
