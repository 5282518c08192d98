/*
 * Holds the plain data the route-reading code passes around, with no logic beyond defaults and
 * ToString. A Service keeps what the route file gave for one account next to what the reader later
 * captured, and points to its Route both by RouteId and by reference. Services link to their
 * neighbours only through nullable ids, and Route keeps its first and last service as ids too.
 * DeviceConfiguration, the event args and the search types carry state between callers, and
 * nothing here keeps any of these values in step with each other.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// One account's service on a route: what the route file gave (account, meter, endpoint,
    /// limits, codes, display fields, work items) and what the reader captured. Services of a
    /// route are chained by NextServiceId and PreviousServiceId.
    /// </summary>
    public class Service
    {
        /// <summary>
        /// The five collections start as empty lists, so code can add to a new Service without a
        /// null check. The setters are public, though, so a caller can still replace any of them
        /// with null.
        /// </summary>
        public Service()
        {
            Codes = new List<MessageCode>();
            DispayFields = new List<DisplayField>();
            WorkItems = new List<WorkItem>();
            HistoricalIntervalData = new List<HistoryBlock>();
            HistoricalDailyData = new List<HistoryBlock>();
        }

        public int Id { get; set; }
        /// <summary>
        /// RouteId and Route are set on their own; nothing here makes the id match the referenced
        /// Route's Id.
        /// </summary>
        public int? RouteId { get; set; }
        public Route Route { get; set; }
        public int? SequenceNumber { get; set; }
        /// <summary>
        /// Both links are nullable ints rather than Service references, so a service can have no
        /// neighbour on either side. Nothing here checks that A's NextServiceId and B's
        /// PreviousServiceId point back at each other.
        /// </summary>
        public int? NextServiceId { get; set; }
        public int? PreviousServiceId { get; set; }
        public string AccountId { get; set; }
        public int? ServiceTypeId { get; set; }
        public string ReadCenterIdentifier { get; set; }

        public string AmrSerialNumber { get; set; }
        /// <summary>
        /// Stored apart from AmrSerialNumber; nothing in this class derives one from the other.
        /// </summary>
        public string NormalizedAmrSerialNumber { get; set; }
        public string MeterSerialNumber { get; set; }
        public int? MeterType { get; set; }
        /// <summary>
        /// The expected technology is not nullable, so it always has a value (the enum's default if
        /// never set). The captured one is nullable, so a service never read can be told apart from
        /// one read with any technology.
        /// </summary>
        public AmrTechnologyType ExpectedReadTechnology { get; set; }
        public AmrTechnologyType? CapturedReadTechnology { get; set; }

        /// <summary>
        /// Three reading strings are kept side by side; nothing here relates CapturedReading,
        /// Reading and DailyReading.
        /// </summary>
        public string CapturedReading { get; set; }
        public string Reading { get; set; }
        public string DailyReading { get; set; }
        public DateTime? ReadingCapturedOn { get; set; }
        public Status ReadingStatus { get; set; }
        public Status ExtendedStatus { get; set; }
        public string LoggedBy { get; set; }

        /// <summary>
        /// Both limits are nullable and set on their own, so either may be missing, and nothing
        /// here checks that the low limit is below the high one.
        /// </summary>
        public double? RawReadingHighLimit { get; set; }
        public double? RawReadingLowLimit { get; set; }
        public double? PreviousRead { get; set; }
        public double? GasPressureFactor { get; set; }
        public int? GasPressureFactorId { get; set; }
        public int? ResolutionId { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        /// <summary>
        /// The coordinates taken at capture are kept apart from the file's Latitude and Longitude,
        /// so capture does not overwrite the planned position.
        /// </summary>
        public double? CapturedLatitude { get; set; }
        public double? CapturedLongitude { get; set; }
        public string GpsCaptureMethod { get; set; }

        public FirmwareVersion FirmwareVersion { get; set; }
        public FlowRateResults FlowRateResults { get; set; }
        public DateTime? FlowRateStudyStartedOn { get; set; }
        public MobileConfiguration MobileConfiguration { get; set; }
        public bool? IsEndpointTimeSynchronized { get; set; }

        public IList<MessageCode> Codes { get; set; }
        public IList<DisplayField> DispayFields { get; set; }
        public IList<WorkItem> WorkItems { get; set; }
        public IList<HistoryBlock> HistoricalIntervalData { get; set; }
        public IList<HistoryBlock> HistoricalDailyData { get; set; }
        /// <summary>
        /// These expected counts are stored apart from the two history lists; nothing here compares
        /// them with the lists' lengths.
        /// </summary>
        public int? ExpectedIntervalBlockCount { get; set; }
        public int? ExpectedDailyBlockCount { get; set; }

        /// <summary>
        /// Each alarm flag is nullable, so it has three states: true, false, or null when never
        /// set.
        /// </summary>
        public bool? HasTamper { get; set; }
        public bool? HasEncoderError { get; set; }
        public bool? HasLeak { get; set; }
        public bool? HasNoUsage { get; set; }
        public bool? HasLowBattery { get; set; }
        public bool? HasReverseFlow { get; set; }
        public bool? HasEncoderEndOfLife { get; set; }
        public bool? HasEseriesLowTemp { get; set; }
        public bool? HasEncoderProgramAlarm { get; set; }
        public bool? HasEncoderRemoval { get; set; }
        public bool? HasEseriesSensorError { get; set; }
        public bool? HasEncoderTemperature { get; set; }
        public bool? HasProgramming { get; set; }
        public bool? HasEseriesEmptyPipe { get; set; }
        public bool? HasCoverRemoval { get; set; }
        public bool? HasMagneticTamper { get; set; }
        public bool? HasExceedingMaxFlow { get; set; }

        /// <summary>
        /// Like the alarm flags, these state flags start as null rather than false.
        /// </summary>
        public bool? IsSkipped { get; set; }
        public int? SkippedCode { get; set; }
        public int? SkippedCodeType { get; set; }
        public bool? IsBookmarked { get; set; }
        public bool? IsArchived { get; set; }
        public bool? IgnoreEncoderError { get; set; }
        public bool? ExceptionProcessed { get; set; }
        public bool? HasProcessedPopUpMessage { get; set; }

        /// <summary>
        /// While set, readings that arrive for the service are not applied (it is being cleared).
        /// </summary>
        public bool SuppressPacketCapturing { get; set; }

        public string ExtendedCommentToReader { get; set; }
        public string ExtendedCommentFromReader { get; set; }
        public DateTime? ExtendedCommentFromReaderDateTime { get; set; }
    }

    /// <summary>
    /// A route of the loaded file, its first and last service and its counters.
    /// </summary>
    public class Route
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime? LoadedOn { get; set; }
        /// <summary>
        /// The first and last service are nullable ints, not Service objects, and nothing here ties
        /// them to the services' own chain links.
        /// </summary>
        public int? FirstService { get; set; }
        public int? LastService { get; set; }
        /// <summary>
        /// The counters are plain ints that start at zero, and nothing in this class updates them.
        /// </summary>
        public int TotalServices { get; set; }
        public int CompelteServices { get; set; }
        public int ArchiveServices { get; set; }
        public bool? MarkedAsComplete { get; set; }

        public int TotalTampers { get; set; }
        public int MagneticTampers { get; set; }
        public int EndpointTampers { get; set; }
        public int EncoderErrors { get; set; }
        public int Leaks { get; set; }
        public int NoUsages { get; set; }
        public int EndpointLowBatterys { get; set; }
        public int ReverseFlows { get; set; }
        public int EncoderEndOfLifes { get; set; }
        public int EseriesLowTemps { get; set; }
        public int EncoderProgramAlarms { get; set; }
        public int EncoderRemovals { get; set; }
        public int EseriesSensorErrors { get; set; }
        public int EncoderTemperatures { get; set; }
        public int EndpointProgrammeds { get; set; }
        public int EseriesEmptyPipes { get; set; }
        public int CoverRemovals { get; set; }
        public int ExceedingMaxFlows { get; set; }

        /// <summary>
        /// Returns Name as it is, so a route whose Name was never set gives null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A labelled value shown for a service (the label is one of the file's display field labels).
    /// </summary>
    public class DisplayField
    {
        public int ServiceId { get; set; }
        public int LabelId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A device the route is read with: its technology and port, whether it answers, and how to
    /// open and close it (set by the connector that uses it).
    /// </summary>
    public class DeviceConfiguration
    {
        /// <summary>
        /// ShouldConnect starts true, while IsAlive and IsBeingUsed start false. Open and Close
        /// stay null until a connector assigns them, so callers must check before invoking them.
        /// </summary>
        public DeviceConfiguration()
        {
            ShouldConnect = true;
        }

        public AmrTechnologyType CommunicationTechnology { get; set; }
        public string PortName { get; set; }
        public bool IsAlive { get; set; }
        public bool IsBeingUsed { get; set; }
        public bool ShouldConnect { get; set; }
        public Action Open { get; set; }
        public Action Close { get; set; }
    }

    /// <summary>
    /// Boundary is fixed when the args are built, because its setter is private. Cancel starts
    /// false and can be set by any handler.
    /// </summary>
    public class BoundaryChangedEventArgs : EventArgs
    {
        public BoundaryChangedEventArgs(ServiceBoundary boundary)
        {
            Boundary = boundary;
        }

        public ServiceBoundary Boundary { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// One search criterion: what to search by (a code type, "Route", a display field label or a
    /// state), the chosen option (a code, a route, or how the text matches) and the text.
    /// </summary>
    public class ServiceSearchCriteria
    {
        public string SearchBy { get; set; }
        /// <summary>
        /// Both values are typed as object, so a reader of a criterion must cast them to whatever
        /// type the SearchBy or Selection in use implies.
        /// </summary>
        public object SearchByValue { get; set; }
        public string Selection { get; set; }
        public object SelectionValue { get; set; }
        public string Text { get; set; }
    }

    public class ServiceSearchResult
    {
        public int Id { get; set; }
        public string ServiceTitle { get; set; }
        public bool IsComplete { get; set; }
        public ReadingStatusModel StatusIndicators { get; set; }
        /// <summary>
        /// The result carries the display values both as a list and as five separate fields, and
        /// nothing here keeps the two in step.
        /// </summary>
        public IList<string> DisplayFields { get; set; }
        public string DisplayField1 { get; set; }
        public string DisplayField2 { get; set; }
        public string DisplayField3 { get; set; }
        public string DisplayField4 { get; set; }
        public string DisplayField5 { get; set; }
    }
}
