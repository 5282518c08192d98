namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// IWorkItemProcessQueue.
    /// </summary>
    public interface IWorkItemProcessQueue
    {
        /// <summary>
        /// Initializes the queue.
        /// </summary>
        /// <param name="dataService">The data service.</param>
        /// <param name="currentService">The current service.</param>
        void InitalizeQueue(IRouteReadingDataService dataService, Service currentService);

        /// <summary>
        /// Goes to service.
        /// </summary>
        /// <param name="service">The service.</param>
        void GoToService(Service service);

        /// <summary>
        /// Services the updated.
        /// </summary>
        /// <param name="service">The service.</param>
        void ServiceUpdated(Service service);

        /// <summary>
        /// Manual updates this instance.
        /// </summary>
        void ManualUpdate();
    }
}
