/*
 * Contract for a disposable component that shows a work item result, given its form, service and
 * view model.
 */
using System;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public interface IWorkItemResultDisplay : IDisposable
    {
        void Display(IWorkItemsForm view, Service service, WorkItemViewModel viewmodel);
    }
}
