/*
 * Adapts a delegate to IWorkItemResultDisplay so that a work item result can be shown by any
 * action rather than by a dedicated presenter class.
 */
using System;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class ActionWorkItemResultDisplay : IWorkItemResultDisplay
    {
        public ActionWorkItemResultDisplay(Action<IWorkItemsForm, Service, WorkItemViewModel> action)
        {
            this.action = action;
        }

        public void Display(IWorkItemsForm view, Service service, WorkItemViewModel viewmodel)
        {
            // The delegate is called without a null check, so a null action fails here rather than
            // in the constructor.
            action(view, service, viewmodel);
        }

        public void Dispose()
        {
            //nothing to dispose
        }

        private Action<IWorkItemsForm, Service, WorkItemViewModel> action;
    }
}
