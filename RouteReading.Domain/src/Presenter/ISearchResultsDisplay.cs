/*
 * Contract for a disposable component that displays a list of service search results.
 */
using System;
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public interface ISearchResultsDisplay : IDisposable
    {
        void Display(IList<ServiceSearchResult> list);
    }
}
