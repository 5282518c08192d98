/*
 * Form contract for choosing a route. It raises Select, SelectionChanged and ToggleMarkAsComplete,
 * all with plain event args.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface ISelectRouteForm : IView, IDisposable, ISynchronizer
    {
        void Close();

        void Display();

        object DataContext { set; }

        event EventHandler Select;

        event EventHandler SelectionChanged;

        event EventHandler ToggleMarkAsComplete;
    }
}
