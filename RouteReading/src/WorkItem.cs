using System;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// A task the route file asks for on a service's endpoint, by id: 0/1/4/5/7/8/20 the read of
    /// the technology, 21 interval history, 26 firmware version, 27 daily history, 28 extended
    /// status, and the ids below for the other ORION ME requests. IsAssigned marks the ones the
    /// file gave (the transceiver queue gets those); CompletedOn is set when the answer arrives.
    /// </summary>
    public class WorkItem
    {
        public const int IntervalHistoryId = 21;
        public const int MobileConfigurationId = 22;
        public const int GPSLocationId = 23;
        public const int FlowRateStudyResultsId = 24;
        public const int StartFlowRateStudyId = 25;
        public const int FirmwareVersionId = 26;
        public const int DailyHistoryId = 27;
        public const int ExtendedStatusId = 28;

        public WorkItem()
        {
        }

        protected WorkItem(int id, string amrSerialNumber, bool isAssigned)
        {
            Id = id;
            AmrSerialNumber = amrSerialNumber;
            IsAssigned = isAssigned;
        }

        public int Id { get; set; }
        public int ServiceId { get; set; }
        public string AmrSerialNumber { get; set; }
        public int? SequenceNumber { get; set; }
        public bool? IsAssigned { get; set; }
        public DateTime? CompletedOn { get; set; }

        /// <summary>
        /// The work item of the class its id stands for (a plain one for the read ids).
        /// </summary>
        public static WorkItem Create(int id)
        {
            switch (id)
            {
                case IntervalHistoryId: return new HistoricalIntervalDataWorkItem(null, false);
                case DailyHistoryId: return new HistoricalDailyDataWorkItem(null, false);
                case FirmwareVersionId: return new FirmwareVersionWorkItem(null, false);
                case ExtendedStatusId: return new ExtendedStatusWorkItem(null, false);
                case MobileConfigurationId: return new MobileConfigurationWorkItem(null, false);
                case GPSLocationId: return new GPSLocationWorkItem(null, false);
                case FlowRateStudyResultsId: return new FlowRateStudyResultsWorkItem(null, false);
                case StartFlowRateStudyId: return new StartFlowRateStudyWorkItem(null, false);
                default: return new WorkItem { Id = id };
            }
        }

        /// <summary>
        /// Adds this item's request to the endpoint's entry of the transceiver's static queue.
        /// </summary>
        public virtual void Populate(StaticQueueEntry entry)
        {
            entry.Requests.Add((byte)Id);
        }
    }

    /// <summary>
    /// A history work item: the window start the file asks for and the blocks expected.
    /// </summary>
    public abstract class PeriodWrokItem : WorkItem
    {
        protected PeriodWrokItem(int id, string amrSerialNumber, bool isAssigned)
            : base(id, amrSerialNumber, isAssigned)
        {
        }

        public DateTime? CaptureWindowStart { get; set; }

        public int ExpectedBlocks { get; set; }

        public override void Populate(StaticQueueEntry entry)
        {
            base.Populate(entry);
            entry.HistoryStart = CaptureWindowStart;
        }
    }

    public class HistoricalIntervalDataWorkItem : PeriodWrokItem
    {
        public HistoricalIntervalDataWorkItem(string amrSerialNumber, bool isAssigned) : base(IntervalHistoryId, amrSerialNumber, isAssigned) { }
    }

    public class HistoricalDailyDataWorkItem : PeriodWrokItem
    {
        public HistoricalDailyDataWorkItem(string amrSerialNumber, bool isAssigned) : base(DailyHistoryId, amrSerialNumber, isAssigned) { }
    }

    public class ExtendedStatusWorkItem : WorkItem
    {
        public ExtendedStatusWorkItem(string amrSerialNumber, bool isAssigned) : base(ExtendedStatusId, amrSerialNumber, isAssigned) { }
    }

    public class FirmwareVersionWorkItem : WorkItem
    {
        public FirmwareVersionWorkItem(string amrSerialNumber, bool isAssigned) : base(FirmwareVersionId, amrSerialNumber, isAssigned) { }
    }

    public class MobileConfigurationWorkItem : WorkItem
    {
        public MobileConfigurationWorkItem(string amrSerialNumber, bool isAssigned) : base(MobileConfigurationId, amrSerialNumber, isAssigned) { }
    }

    public class GPSLocationWorkItem : WorkItem
    {
        public GPSLocationWorkItem(string amrSerialNumber, bool isAssigned) : base(GPSLocationId, amrSerialNumber, isAssigned) { }
    }

    public class FlowRateStudyResultsWorkItem : WorkItem
    {
        public FlowRateStudyResultsWorkItem(string amrSerialNumber, bool isAssigned) : base(FlowRateStudyResultsId, amrSerialNumber, isAssigned) { }
    }

    public class StartFlowRateStudyWorkItem : WorkItem
    {
        public StartFlowRateStudyWorkItem(string amrSerialNumber, bool isAssigned) : base(StartFlowRateStudyId, amrSerialNumber, isAssigned) { }
    }
}
