/*
 * Child view contract for PIN entry, with a stepped progress source, a data context and an event
 * for the enter button.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IPinEntryPage : IChildView, IDisposable, IView, ISynchronizer
    {
        void Invalidate();

        object SteppedProgressDataSource { set; }

        object DataContext { set; }

        event EventHandler EnterButtonPressesd;
    }
}
