/*
 * Contract for a status retrieval form: main and status indicator contexts are set separately, and
 * Invalidate requests a redraw.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IStatusRetrievalForm : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        object StatusIndicatorDataContext { set; }
        void Invalidate();
    }
}
