/*
 * Form contract for showing flow rate study results from a write-only data context.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IFlowRateStudyResultsForm : IView, IDisposable, ISynchronizer
    {
        void Display();

        object DataContext { set; }
    }
}
