/*
 * Child view contract for a load/unload page. It shows a transfer summary source, takes a
 * write-only SelectedIndex, and reports ItemSelected with an int.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface ILoadUnloadPage : IChildView, IDisposable, IView, ISynchronizer
    {
        void Invalidate();
        
        object TransferSummaryDataSource { set; }

        int SelectedIndex { set; }

        event EventHandler<EventArgs<int>> ItemSelected;

    }
}
