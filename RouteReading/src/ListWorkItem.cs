/*
 * Holds one service's sequence number, ID, AMR serial number and its pending work items;
 * WorkItemProcessQueue orders these by sequence number, keys them by service ID and addresses the
 * transceiver by serial.
 */
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.RouteReading
{
    public class ListWorkItem
    {
        public ListWorkItem(int sequenceNumber, int serviceID, string amrSerialNumber, IList<WorkItem> workitem)
        {
            this.SequenceNumber = sequenceNumber;
            this.ServiceID = serviceID;
            this.AmrSerialNumber = amrSerialNumber;
            this.WorkItems = workitem;
        }

        public int SequenceNumber { get; private set; }
        public int ServiceID { get; private set; }
        public string AmrSerialNumber { get; private set; }
        public IList<WorkItem> WorkItems { get; set; }
    }
}
