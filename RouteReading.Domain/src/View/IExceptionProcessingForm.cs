/*
 * Form contract for exception processing. The presenter sets the data context, display fields,
 * font size, and the flags for manual processing and OK enabled. It then listens for trouble code
 * selection, accept-previous and OK.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IExceptionProcessingForm : IView, IDisposable, ISynchronizer
    {
        void Close();

        void Display();

        object DataContext { set; }

        object DisplayFieldDataSource { set; }

        float DisplayFieldFontSize { set; }

        bool ProcessingManualException { get; set; }

        bool OkEnabled { get; set; }

        event EventHandler SelectTroubleCode;

        event EventHandler AcceptPrevious;

        event EventHandler OK;
    }
}
