/*
 * Keeps a window of up to 150 pending services around the current service and sends their work
 * items to the transceiver as a static queue. InitalizeQueue must run first: it loads the pending
 * items grouped per service and builds the first window. GoToService rebuilds the window when the
 * current service reaches a trigger point or when the window runs low. ServiceUpdated drops a
 * service once all its assigned items are completed.
 */
using CalvaVo.FieldSoftware.Orion;
using System;
using System.Linq;
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.RouteReading
{
    public class WorkItemProcessQueue : IWorkItemProcessQueue
    {
        private const int QueueLength = 150;

        private ITransceiverProtocol communication;
        private Dictionary<int, ListWorkItem> workItemQueue;
        private Service currentService;
        private IList<ListWorkItem> listOfWorkItems;
        /// <summary>
        /// These are the sequence numbers at which GoToService rebuilds the window. Null means that
        /// side of the window already reaches the end of the list.
        /// </summary>
        private int? lowPoint;
        private int? highPoint;
        private object locker;

        public WorkItemProcessQueue(ITransceiverProtocol communication)
        {
            this.communication = communication;
            this.workItemQueue = new Dictionary<int, ListWorkItem>();
            this.locker = new object();
        }

        private void StructureQueue()
        {
            // With no pending services, the window, the trigger points and the transceiver queue
            // stay as they were.
            if (this.listOfWorkItems.Count == 0) { return; }
            // Each side is sorted nearest-first from the current service, so Take keeps the
            // closest services on each side.
            var aboveService = (from item in this.listOfWorkItems where item.SequenceNumber <= this.currentService.SequenceNumber select item).OrderByDescending(item => item.SequenceNumber).ToList();
            var belowService = (from item in this.listOfWorkItems where item.SequenceNumber > this.currentService.SequenceNumber select item).OrderBy(item => item.SequenceNumber).ToList();

            IList<ListWorkItem> itemsToSurround = null;

            if (aboveService.Count + belowService.Count > QueueLength)
            {
                int middlePoint = 50;
                int upperQueue = middlePoint * 2;
                if (aboveService.Count < middlePoint)
                {
                    // Example: 30 items above and 500 below give an offset of 120. The window
                    // keeps all 30 plus the next 120, and the high point is belowService[60].
                    var offset = QueueLength - (aboveService.Count);
                    itemsToSurround = aboveService.Concat(belowService.Take(offset)).ToList();
                    this.lowPoint = null;
                    this.highPoint = belowService[offset / 2].SequenceNumber;
                }
                else if (belowService.Count < upperQueue)
                {
                    var offset = QueueLength - (belowService.Count);
                    itemsToSurround = (belowService.Concat(aboveService.Take(offset))).ToList();
                    this.lowPoint = aboveService[offset / 2].SequenceNumber;
                    this.highPoint = null;
                }
                else
                {
                    // Otherwise the window keeps 50 back and 100 ahead, and the trigger points sit
                    // halfway into each side: aboveService[25] and belowService[50].
                    itemsToSurround = aboveService.Take(middlePoint).Concat(belowService.Take(upperQueue)).ToList();
                    this.lowPoint = aboveService[middlePoint / 2].SequenceNumber;
                    this.highPoint = belowService[upperQueue / 2].SequenceNumber;
                }
            }
            else
            {
                itemsToSurround = aboveService.Concat(belowService).ToList();
                this.lowPoint = null;
                this.highPoint = null;
            }

            if (itemsToSurround.Count > 0)
            {
                // Keys are unique because InitalizeQueue groups items by ServiceId.
                this.workItemQueue = itemsToSurround.ToDictionary(item => item.ServiceID);
                var command = new StaticQueueCommand(this.communication);
                command.Queue(0, itemsToSurround.Select(item =>
                                                        {
                                                            var se = new StaticQueueEntry(item.AmrSerialNumber.ToUInt32().Value);
                                                            // OrderBy on a bool puts false first, so the
                                                            // interval-history item populates the entry last.
                                                            foreach (var wi in item.WorkItems.OrderBy(x => x.Id == WorkItem.IntervalHistoryId))
                                                            {
                                                                wi.Populate(se);
                                                            }
                                                            return se;
                                                        }).ToList());
            }
        }

        public void GoToService(Service service)
        {
            // The check uses reference equality and runs outside the lock; passing the same
            // Service object again does nothing.
            if (this.currentService == service) { return; }
            lock (this.locker)
            {
                this.currentService = service;

                // A rebuild happens when the service reaches a trigger point, or when fewer than
                // 75 services are queued while more are pending.
                if ((this.lowPoint.HasValue && service.SequenceNumber <= this.lowPoint) ||
                    (this.highPoint.HasValue && service.SequenceNumber >= this.highPoint) ||
                    (this.workItemQueue.Count < this.listOfWorkItems.Count && this.workItemQueue.Count < QueueLength / 2))
                {
                    this.StructureQueue();
                }
            }
        }

        public void InitalizeQueue(IRouteReadingDataService dataService, Service currentService)
        {
            this.currentService = currentService;
            // Only assigned, uncompleted items are kept, one ListWorkItem per service. The
            // sequence number and serial come from each group's first item, and a missing sequence
            // number becomes 0.
            this.listOfWorkItems = (from item in dataService.GetWorkItems()
                            where item.IsAssigned.GetValueOrDefault() && !item.CompletedOn.HasValue
                            group item by item.ServiceId into item
                            select new ListWorkItem(item.FirstOrDefault().SequenceNumber.GetValueOrDefault(), item.FirstOrDefault().ServiceId, item.FirstOrDefault().AmrSerialNumber, item.ToList())).OrderBy(item => item.SequenceNumber).ToList();
            this.StructureQueue();
        }

        public void ServiceUpdated(Service service)
        {
            lock (this.locker)
            {
                // A service is removed only if it is in the current window and every assigned item
                // has a completion time; unassigned items are ignored.
                if (this.workItemQueue.ContainsKey(service.Id) && service.WorkItems.Where(item => item.IsAssigned.GetValueOrDefault()).All(item => item.CompletedOn.HasValue))
                {
                    var workItem = this.workItemQueue[service.Id];
                    this.workItemQueue.Remove(service.Id);
                    this.listOfWorkItems.Remove(workItem);
                    // The same refill rule as GoToService applies here.
                    if (this.workItemQueue.Count < this.listOfWorkItems.Count && this.workItemQueue.Count < QueueLength / 2)
                    {
                        this.StructureQueue();
                    }
                }
            }
        }

        public void ManualUpdate()
        {
            lock (this.locker)
            {
                this.StructureQueue();
            }
        }
    }
}
