/*
 * Form contract for showing progress. The presenter sets data sources, fills the route menu with
 * names, and moves to an index. The form reports a details toggle and a view-services request as
 * ints, and route selection as a string.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IProgressForm : IView, IDisposable, ISynchronizer
    {
        void Close();

        void Display();

        void MoveTo(int index);

        void SetRouteMenu(IList<string> routeNames);

        object DataContext { set; }

        object DisplayFieldDataSource { set; }

        event EventHandler<EventArgs<int>> DetailsToggle;

        event EventHandler<EventArgs<string>> RouteSelected;

        event EventHandler<EventArgs<int>> ViewServices;
    }
}
