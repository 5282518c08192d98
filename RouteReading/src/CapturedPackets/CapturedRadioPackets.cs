/*
 * Turns parsed radio packets from ORION endpoints into updates of a route service. Each class
 * wraps one kind of received packet and takes its serial number from the packet's source. In
 * UpdateService it writes the packet's data to the Service object, and to the Service row or
 * HistoricalData, through the data service. The work-item packets then complete their work item
 * and call the shared CapturedStartFlowRateStudyPacket.Completed. That call counts the route and
 * plays a sound only when IsCompleted has just turned from null to a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading.CapturedPackets
{
    /// <summary>
    /// An ORION ME / CE endpoint's mobile message heard by the radio: its reading and status, taken
    /// as the service's reading when the service has none yet.
    /// </summary>
    public class CapturedMobileMessagePacket : CapturedPacket
    {
        private readonly MobileMessageReceivedPacket packet;
        private readonly IIdentity identity;
        private readonly ISoundPlayer soundPlayer;

        public CapturedMobileMessagePacket(ParsedTransceiverReceivedPacket packet, DeviceConfiguration configuration, IIdentity identity, ITransceiverProtocol protocol, ISoundPlayer soundPlayer, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
            : base(gasDriveCircles, settings)
        {
            // The as-cast leaves the field null for any other packet type; UpdateService then
            // returns false, and Technology falls back to the configured one.
            this.packet = packet as MobileMessageReceivedPacket;
            this.identity = identity;
            this.soundPlayer = soundPlayer;
            // A CeStatus in the packet marks an ORION CE endpoint whatever the device is
            // configured for; otherwise the configuration's technology is used.
            Technology = this.packet != null && this.packet.Status is CeStatus ? AmrTechnologyType.OrionCe : configuration.CommunicationTechnology;
            // Reads the constructor parameter rather than the cast field, so the serial number is
            // set even when the cast gave null.
            SerialNumber = packet.Source.ToString();
        }

        public override bool UpdateService(Service service, IRouteReadingDataService dataService)
        {
            // Only a service with no reading yet takes the radio reading; an existing reading is
            // left as it is, and false tells the caller nothing was applied.
            if (packet == null || !string.IsNullOrEmpty(service.Reading))
                return false;
            // Completion and tamper state are captured before any change, so the counter updates
            // below can tell what this packet changed.
            var wasComplete = service.IsCompleted(gasDriveCircles, settings);
            var previousTampered = service.HasTamperException();
            // One list of column/value pairs is handed to ClearSkipped and ApplyStatus and then
            // extended with the reading fields, so a single ExecuteUpdate writes them all to the
            // Service row.
            var changes = new List<KeyValuePair<string, object>>();
            dataService.ClearSkipped(service, changes);
            var indicators = service.ApplyStatus(packet.Status, changes).ToList();
            service.CapturedReading = packet.CurrentReading.ToString();
            service.Reading = service.CapturedReading;
            // A missing midnight reading leaves DailyReading null on the service and writes DBNull
            // to the row.
            service.DailyReading = packet.MidnightReading.HasValue ? packet.MidnightReading.Value.ToString() : null;
            service.CapturedReadTechnology = Technology;
            service.ReadingCapturedOn = packet.PacketReceived.ToUniversalTime();
            service.ReadingStatus = packet.Status;
            service.LoggedBy = identity.Name;
            // OR-ing with the current value means a tamper flag that is already true stays true;
            // this line only ever sets it.
            service.HasTamper = service.HasTamper == true || service.HasTamperException(); // ApplyStatus may have set it (TestTmp)
            service.HasEncoderError = service.HasEncoderErrorException();
            var status = packet.Status.ToArray();
            // The status is stored as exactly three elements: Array.Resize pads a shorter status
            // with default values and cuts a longer one, e.g. a two-element status {a, b} is
            // written as {a, b, 0}.
            Array.Resize(ref status, 3);
            changes.Add(new KeyValuePair<string, object>("CapturedReading", service.CapturedReading));
            changes.Add(new KeyValuePair<string, object>("Reading", service.Reading));
            changes.Add(new KeyValuePair<string, object>("DailyReading", (object)service.DailyReading ?? DBNull.Value));
            changes.Add(new KeyValuePair<string, object>("CapturedReadTechnology", (int)Technology));
            changes.Add(new KeyValuePair<string, object>("ReadingCapturedOn", service.ReadingCapturedOn));
            changes.Add(new KeyValuePair<string, object>("ReadingStatus", status));
            changes.Add(new KeyValuePair<string, object>("LoggedBy", service.LoggedBy));
            // GetValueOrDefault stores a null flag as false.
            changes.Add(new KeyValuePair<string, object>("HasTamper", service.HasTamper.GetValueOrDefault()));
            changes.Add(new KeyValuePair<string, object>("HasEncoderError", service.HasEncoderError.GetValueOrDefault()));
            dataService.ExecuteUpdate("Service", service.Id, changes.ToArray());
            // The route's status counters get the tamper state from before the update and the
            // indicators ApplyStatus returned.
            dataService.UpdateRouteStatusCounters(previousTampered, packet.Status, service.Route, indicators);
            // Route counters move only when the service goes from not completed (null) to
            // completed, so a service that was already complete is not counted twice.
            if (service.IsCompleted(gasDriveCircles, settings) != null && wasComplete == null)
                dataService.UpdateRouteCounters(service, true);
            // Here the sound plays for every applied reading; the work-item packets play it only
            // when the service becomes completed.
            soundPlayer.Play("ReadCaptured.wav");
            return true;
        }
    }

    /// <summary>
    /// The endpoint acknowledged the start of a flow rate study.
    /// </summary>
    public class CapturedStartFlowRateStudyPacket : CapturedPacket
    {
        private readonly ParsedTransceiverReceivedPacket packet;
        private readonly ISoundPlayer soundPlayer;

        public CapturedStartFlowRateStudyPacket(ParsedTransceiverReceivedPacket packet, ISoundPlayer soundPlayer, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
            : base(gasDriveCircles, settings)
        {
            this.packet = packet;
            this.soundPlayer = soundPlayer;
            Technology = AmrTechnologyType.OrionMe;
            SerialNumber = packet.Source.ToString();
        }

        public override bool UpdateService(Service service, IRouteReadingDataService dataService)
        {
            var wasCompleted = service.IsCompleted(gasDriveCircles, settings);
            // The start time is the handheld's UTC clock when the acknowledgement is handled, not
            // a time carried by the packet.
            service.FlowRateStudyStartedOn = DateTime.UtcNow;
            dataService.ExecuteUpdate("Service", service.Id, new KeyValuePair<string, object>("FlowRateStudyStartedOn", service.FlowRateStudyStartedOn));
            dataService.CompleteWorkItem(service, WorkItem.StartFlowRateStudyId);
            Completed(service, dataService, wasCompleted, soundPlayer, gasDriveCircles, settings);
            return true;
        }

        /// <summary>
        /// Shared finish for the work-item packets; wasCompleted is the IsCompleted value taken
        /// before the update. Counters and sound happen only on the change from null to a value: a
        /// service already complete, or still incomplete, gets neither.
        /// </summary>
        internal static void Completed(Service service, IRouteReadingDataService dataService, DateTime? wasCompleted, ISoundPlayer soundPlayer, IEnumerable<GasDriveCircle> circles, RouteReadingSettings settings)
        {
            if (service.IsCompleted(circles, settings) != null && wasCompleted == null)
            {
                dataService.UpdateRouteCounters(service, true);
                soundPlayer.Play("ReadCaptured.wav");
            }
        }
    }

    /// <summary>
    /// Stores the endpoint's flow rate study results on the service and completes the results work
    /// item.
    /// </summary>
    public class CapturedFlowRateResultsPacket : CapturedPacket
    {
        private readonly FlowRateResultsReceivedPacket packet;
        private readonly ISoundPlayer soundPlayer;

        public CapturedFlowRateResultsPacket(ParsedTransceiverReceivedPacket packet, ISoundPlayer soundPlayer, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
            : base(gasDriveCircles, settings)
        {
            this.packet = packet as FlowRateResultsReceivedPacket;
            this.soundPlayer = soundPlayer;
            Technology = AmrTechnologyType.OrionMe;
            SerialNumber = packet.Source.ToString();
        }

        public override bool UpdateService(Service service, IRouteReadingDataService dataService)
        {
            var wasCompleted = service.IsCompleted(gasDriveCircles, settings);
            service.FlowRateResults = packet.Results;
            // The study's start time comes from the start acknowledgement when one was recorded,
            // otherwise from the results' captured time.
            service.FlowRateResults.StartTime = service.FlowRateStudyStartedOn ?? packet.Results.Captured;
            dataService.ExecuteUpdate("Service", service.Id, new KeyValuePair<string, object>("FlowRateResults", service.FlowRateResults.ToArray()));
            dataService.CompleteWorkItem(service, WorkItem.FlowRateStudyResultsId);
            CapturedStartFlowRateStudyPacket.Completed(service, dataService, wasCompleted, soundPlayer, gasDriveCircles, settings);
            return true;
        }
    }

    /// <summary>
    /// Stores the endpoint's reported coordinates as the captured location and completes the GPS
    /// location work item.
    /// </summary>
    public class CapturedGPSLocationPacket : CapturedPacket
    {
        private readonly GPSCoordinatesReceivePacket packet;
        private readonly ISoundPlayer soundPlayer;

        public CapturedGPSLocationPacket(ParsedTransceiverReceivedPacket packet, ISoundPlayer soundPlayer, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
            : base(gasDriveCircles, settings)
        {
            this.packet = packet as GPSCoordinatesReceivePacket;
            this.soundPlayer = soundPlayer;
            Technology = AmrTechnologyType.OrionMe;
            SerialNumber = packet.Source.ToString();
        }

        public override bool UpdateService(Service service, IRouteReadingDataService dataService)
        {
            var wasCompleted = service.IsCompleted(gasDriveCircles, settings);
            service.CapturedLatitude = packet.Coordinates.Latitude;
            service.CapturedLongitude = packet.Coordinates.Longitude;
            // Null coordinates are written to the row as DBNull.
            dataService.ExecuteUpdate("Service", service.Id,
                new KeyValuePair<string, object>("CapturedLatitude", (object)service.CapturedLatitude ?? DBNull.Value),
                new KeyValuePair<string, object>("CapturedLongitude", (object)service.CapturedLongitude ?? DBNull.Value));
            dataService.CompleteWorkItem(service, WorkItem.GPSLocationId);
            CapturedStartFlowRateStudyPacket.Completed(service, dataService, wasCompleted, soundPlayer, gasDriveCircles, settings);
            return true;
        }
    }

    /// <summary>
    /// Stores the endpoint's mobile configuration on the service and completes its work item.
    /// </summary>
    public class CapturedMobileConfigurationPacket : CapturedPacket
    {
        private readonly MobileConfigurationReceivedPacket packet;
        private readonly ISoundPlayer soundPlayer;

        public CapturedMobileConfigurationPacket(ParsedTransceiverReceivedPacket packet, ISoundPlayer soundPlayer, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
            : base(gasDriveCircles, settings)
        {
            this.packet = packet as MobileConfigurationReceivedPacket;
            this.soundPlayer = soundPlayer;
            Technology = AmrTechnologyType.OrionMe;
            SerialNumber = packet.Source.ToString();
        }

        public override bool UpdateService(Service service, IRouteReadingDataService dataService)
        {
            var wasCompleted = service.IsCompleted(gasDriveCircles, settings);
            service.MobileConfiguration = packet.MobileConfiguration;
            dataService.ExecuteUpdate("Service", service.Id, new KeyValuePair<string, object>("MobileConfiguration", service.MobileConfiguration.ToArray()));
            dataService.CompleteWorkItem(service, WorkItem.MobileConfigurationId);
            CapturedStartFlowRateStudyPacket.Completed(service, dataService, wasCompleted, soundPlayer, gasDriveCircles, settings);
            return true;
        }
    }

    /// <summary>
    /// A block of interval history; the blocks are kept in HistoricalData and the work item is
    /// complete once the blocks it expects are in.
    /// </summary>
    public class CapturedHistoricalIntervalDataPacket : CapturedPacket
    {
        private readonly HistoryReceivedPacket packet;
        private readonly ISoundPlayer soundPlayer;

        public CapturedHistoricalIntervalDataPacket(ParsedTransceiverReceivedPacket packet, ISoundPlayer soundPlayer, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
            : base(gasDriveCircles, settings)
        {
            this.packet = packet as HistoryReceivedPacket;
            this.soundPlayer = soundPlayer;
            Technology = AmrTechnologyType.OrionMe;
            SerialNumber = packet.Source.ToString();
        }

        /// <summary>
        /// Blocks and WorkItemId are what the daily subclass overrides; the rest of UpdateService
        /// is shared by both history kinds.
        /// </summary>
        protected virtual IList<HistoryBlock> Blocks(Service service)
        {
            return service.HistoricalIntervalData;
        }

        protected virtual int WorkItemId
        {
            get { return WorkItem.IntervalHistoryId; }
        }

        public override bool UpdateService(Service service, IRouteReadingDataService dataService)
        {
            var block = packet.Block;
            var blocks = Blocks(service);
            // A block number the service already holds is a duplicate: it is dropped with false
            // before anything is stored, completed or counted.
            if (blocks.Any(item => item.BlockNumber == block.BlockNumber))
                return false;
            var wasCompleted = service.IsCompleted(gasDriveCircles, settings);
            blocks.Add(block);
            dataService.ExecuteNonQuery("INSERT INTO HistoricalData (ServiceId, BlockType, BlockNumber, Data) VALUES (@ServiceId, @BlockType, @BlockNumber, @Data)",
                new KeyValuePair<string, object>("@ServiceId", service.Id),
                new KeyValuePair<string, object>("@BlockType", (int)block.BlockType),
                new KeyValuePair<string, object>("@BlockNumber", block.BlockNumber),
                new KeyValuePair<string, object>("@Data", block.Data));
            var workItem = service.WorkItems.OfType<PeriodWrokItem>().FirstOrDefault(item => item.Id == WorkItemId);
            // The work item completes when the service has none with this id, when it expects 0
            // blocks, or when the held blocks reach the expected count. The count includes the
            // block just added: with ExpectedBlocks 4, the first three blocks are only stored, and
            // the fourth makes Count 4 and completes it.
            if (workItem == null || workItem.ExpectedBlocks == 0 || blocks.Count >= workItem.ExpectedBlocks)
            {
                dataService.CompleteWorkItem(service, WorkItemId);
                CapturedStartFlowRateStudyPacket.Completed(service, dataService, wasCompleted, soundPlayer, gasDriveCircles, settings);
            }
            return true;
        }
    }

    /// <summary>
    /// Handles daily history the same way: its blocks go to HistoricalDailyData and complete the
    /// daily history work item.
    /// </summary>
    public class CapturedHistoricalDailyDataPacket : CapturedHistoricalIntervalDataPacket
    {
        public CapturedHistoricalDailyDataPacket(ParsedTransceiverReceivedPacket packet, ISoundPlayer soundPlayer, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
            : base(packet, soundPlayer, gasDriveCircles, settings)
        {
        }

        protected override IList<HistoryBlock> Blocks(Service service)
        {
            return service.HistoricalDailyData;
        }

        protected override int WorkItemId
        {
            get { return WorkItem.DailyHistoryId; }
        }
    }
}
