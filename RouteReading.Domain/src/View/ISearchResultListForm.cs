/*
 * Form contract for a list of search results. The presenter sets title and data source, and the
 * form raises Close and ItemSelected with an int.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface ISearchResultListForm : IView, IDisposable, ISynchronizer
    {
        void Display();

        void Hide();

        string Title { set; }

        object DataSource { set; }

        event EventHandler Close;

        event EventHandler<EventArgs<int>> ItemSelected;
    }
}
