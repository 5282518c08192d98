/*
 * Child view contract for choosing text entry direction; ChangeDirection reports the choice as an
 * int.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface ITextEntryDirectionPage : IChildView, IDisposable, IView, ISynchronizer
    {
        void Invalidate();

        object DataContext { set; }

        event EventHandler<EventArgs<int>> ChangeDirection;
    }
}
