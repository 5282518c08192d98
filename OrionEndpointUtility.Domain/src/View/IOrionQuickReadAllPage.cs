/*
 * Contract for the quick read-all page. It takes DataContext and a readings source, and raises
 * Listen with a uint argument. It also raises paging, reset, view switching and CE/ME filter
 * toggle events.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionQuickReadAllPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        object ReadingsDataSource { set; }
        event EventHandler<EventArgs<uint>> Listen;
        event EventHandler Next;
        event EventHandler Previous;
        event EventHandler Reset;
        event EventHandler ToggleOrionCe;
        event EventHandler ToggleOrionMe;
        event EventHandler ViewGrid;
        event EventHandler ViewPagged;
    }
}
