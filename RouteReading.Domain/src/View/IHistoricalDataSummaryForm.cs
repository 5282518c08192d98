/*
 * Form contract for showing a historical data summary from a write-only data context.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IHistoricalDataSummaryForm : IView, IDisposable, ISynchronizer
    {
        void Display();

        object DataContext { set; }
    }
}
