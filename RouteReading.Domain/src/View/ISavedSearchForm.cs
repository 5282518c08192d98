/*
 * Form contract for saved searches. Display returns a bool, SelectedItemIndex can be read or set,
 * and Delete carries an int.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface ISavedSearchForm : IView, IDisposable, ISynchronizer
    {
        void Close();

        bool Display();

        void Invalidate();

        int SelectedItemIndex { get; set; }

        object DataContext { set; }

        event EventHandler<EventArgs<int>> Delete;
    }
}
