/*
 * Form contract for paged search results. Next and Previous step through pages, SelectedService
 * carries plain args, and Hide and Close are separate.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface ISearchResultsPagedForm : IView, IDisposable, ISynchronizer
    {
        void Display();

        void Hide();

        string Title { set; }

        object DataContext { set; }

        event EventHandler Close;

        event EventHandler Next;

        event EventHandler Previous;

        event EventHandler SelectedService;
    }
}
