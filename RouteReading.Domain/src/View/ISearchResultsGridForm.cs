/*
 * Form contract for a grid of search results with adjustable columns.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface ISearchResultsGridForm : IView, IDisposable, ISynchronizer
    {
        void Display();

        /// <summary>
        /// Returns widths keyed by string. This is the same dictionary shape SetDisplayFieldLabels
        /// takes alongside the label names, so widths read back can be passed in again.
        /// </summary>
        IDictionary<string, int> GetColumnWidths();

        void Hide();

        string Title { set; }

        void SetDisplayFieldLabels(IEnumerable<string> displayFields, IDictionary<string, int> widths);

        object DataContext { set; }

        event EventHandler Close;

        event EventHandler<EventArgs<int>> SelectedService;
    }
}
