/*
 * Implements the work-item queue interface with methods that do nothing, for callers that need a
 * queue which never builds or sends entries.
 */
namespace CalvaVo.FieldSoftware.RouteReading
{
    public class NullWorkItemProcessQueue : IWorkItemProcessQueue
    {
        public void InitalizeQueue(IRouteReadingDataService dataService, Service currentService)
        {
        }

        public void GoToService(Service service)
        {
        }

        public void ServiceUpdated(Service service)
        {
        }

        public void ManualUpdate()
        {
        }
    }
}
