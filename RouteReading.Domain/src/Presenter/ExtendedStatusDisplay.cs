/*
 * Lets the extended-status form presenter act as a work item result display.
 */
using System;
using CalvaVo.FieldSoftware.Orion.Presenter;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class ExtendedStatusDisplay : ExtendedStatusFormPresenter, IWorkItemResultDisplay
    {
        public ExtendedStatusDisplay(IExtendedStatusForm view, Func<string, ISpecificExtendedStatusDisplay> statusCreators)
            : base(view, statusCreators)
        {
        }

        /// <summary>
        /// The form and view model are ignored; only the service's extended status is shown, keyed
        /// by its serial number as a uint.
        /// </summary>
        public void Display(IWorkItemsForm view, Service service, WorkItemViewModel viewmodel)
        {
            Display(service.AmrSerialNumber.ToUInt32().Value, service.ExtendedStatus);
        }
    }
}
