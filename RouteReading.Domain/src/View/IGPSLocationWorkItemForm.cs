/*
 * Form contract for a GPS location work item: Display shows it, and CaptureGps and StoreGps report
 * the two user actions.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IGPSLocationWorkItemForm : IView, IDisposable, ISynchronizer
    {
        void Display();

        object DataContext { set; }

        event EventHandler CaptureGps;

        event EventHandler StoreGps;
    }
}
