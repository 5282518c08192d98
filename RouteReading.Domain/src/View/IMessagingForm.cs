/*
 * Form contract for messaging. The presenter sets the title and data context, and can invalidate,
 * resize the panel or close the form. The form raises DeleteAll and Edit with plain args, and
 * EditSpecific and Delete with an int.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IMessagingForm : IView, IDisposable, ISynchronizer
    {
        void Close();

        void Display();

        void Invalidate();

        void ResizePanel();

        string Title { set; }

        object DataContext { set; }

        event EventHandler DeleteAll;

        event EventHandler Edit;

        event EventHandler<EventArgs<int>> EditSpecific;

        event EventHandler<EventArgs<int>> Delete;
    }
}
