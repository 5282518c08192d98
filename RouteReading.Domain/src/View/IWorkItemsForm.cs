/*
 * Form contract for listing work items. SelectedWorkItemIndex is read-only for the presenter, and
 * Process and SelectionChanged carry no index.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IWorkItemsForm : IView, IDisposable, ISynchronizer
    {
        void Display();

        void Refresh();

        int SelectedWorkItemIndex { get; }

        object WorkItemDataSource { set; }

        object DataContext { set; }

        event EventHandler Process;

        event EventHandler SelectionChanged;
    }
}
