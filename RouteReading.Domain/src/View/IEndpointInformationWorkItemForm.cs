/*
 * Form contract for endpoint information work items: it is shown with Display, given a data
 * context, and raises SyncClock.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IEndpointInformationWorkItemForm : IView, IDisposable, ISynchronizer
    {
        void Display();

        object DataContext { set; }

        event EventHandler SyncClock;
    }
}
