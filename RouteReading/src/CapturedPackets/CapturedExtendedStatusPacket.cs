using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading.CapturedPackets
{
    /// <summary>
    /// CapturedExtendedStatusPacket.
    /// </summary>
    public class CapturedExtendedStatusPacket : CapturedPacket
    {
        /// <summary>
        /// The packet.
        /// </summary>
        private ExtendedStatusReceivedPacket packet;

        /// <summary>
        /// The sound player.
        /// </summary>
        private ISoundPlayer soundPlayer;

        /// <summary>
        /// Initializes a new instance of the <see cref="CapturedExtendedStatusPacket" /> class.
        /// </summary>
        /// <param name="packet">The packet.</param>
        /// <param name="soundPlayer">The sound player.</param>
        /// <param name="gasDriveCircles">The gas drive circles.</param>
        /// <param name="settings">The settings.</param>
        public CapturedExtendedStatusPacket(ParsedTransceiverReceivedPacket packet, ISoundPlayer soundPlayer, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
            : base(gasDriveCircles, settings)
        {
            // The 'as' cast yields null for any other packet type, and UpdateService would then
            // fail when it reads Status; callers must pass an ExtendedStatusReceivedPacket.
            this.packet = packet as ExtendedStatusReceivedPacket;
            this.soundPlayer = soundPlayer;
            Technology = AmrTechnologyType.OrionMe;
            // SerialNumber comes from the packet source and, together with Technology OrionMe, is
            // what the service is matched on.
            this.SerialNumber = packet.Source.ToString();
        }

        /// <summary>
        /// Update the service.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="dataService">The data service.</param>
        /// <returns>A value indicating whether the service program should stop for a skip exception.</returns>
        public override bool UpdateService(Service service, IRouteReadingDataService dataService)
        {
            var result = false;
            // Only the first extended status for a service is applied; later packets leave it
            // unchanged and return false.
            if (service.ExtendedStatus == null)
            {
                // Completion and tamper state are captured before the status is stored, so the
                // route counters can be moved by the change rather than counted twice.
                var wasComplete = service.IsCompleted(this.gasDriveCircles, this.settings);
                var previousTampered = service.HasTamperException();
                service.ExtendedStatus = this.packet.Status;
                // These flags are recomputed after ExtendedStatus is set, since both checks read
                // the new status.
                service.HasTamper = service.HasTamperException();
                service.HasEncoderError = service.HasEncoderErrorException();

                var data = new List<KeyValuePair<string, object>>();
                var statusIndicators = IRouteReadingDataServiceExtensions.ApplyStatus(service, service.ExtendedStatus, data);

                // The raw status goes into the same single update as the indicator columns that
                // ApplyStatus added to data.
                data.Add(new KeyValuePair<string, object>("ExtendedStatus", service.ExtendedStatus.ToArray()));
                dataService.ExecuteUpdate("Service", service.Id, data.ToArray());

                dataService.UpdateRouteStatusCounters(previousTampered, service.ExtendedStatus, service.Route, statusIndicators);
                dataService.CompleteWorkItem(service, WorkItem.ExtendedStatusId);
                // Route counters advance and the sound plays only on a not-complete to complete
                // transition; a service that was already complete is not counted again.
                if (service.IsCompleted(this.gasDriveCircles, this.settings) != null && wasComplete == null)
                {
                    dataService.UpdateRouteCounters(service, true);
                    this.soundPlayer.Play("ReadCaptured.wav");
                }

                result = true;
            }

            return result;
        }
    }
}
