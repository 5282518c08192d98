/*
 * Child view contract for quick reads. It has a grid data source, a write-only wait cursor flag,
 * and Save and Clear events.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IVersaProbeQuickReadPage : IChildView, IDisposable, IView, ISynchronizer
    {
        bool WaitCursor { set; }

        object GridDataSource { set; }

        event EventHandler Save;

        event EventHandler Clear;
    }
}
