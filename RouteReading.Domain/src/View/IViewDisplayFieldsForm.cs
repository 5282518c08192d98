/*
 * Form contract for viewing display fields from a write-only data context.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IViewDisplayFieldsForm : IView, IDisposable, ISynchronizer
    {
        void Display();

        object DataContext { set; }
    }
}
