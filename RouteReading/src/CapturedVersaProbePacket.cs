/*
 * Turns a touch-read probe packet into a captured reading on a route service. The constructor
 * keeps the packet, the identity and the sound player, and derives the serial number from the
 * packet. UpdateService acts only when the service has no reading yet. It copies the reading,
 * time, logger and status flags onto the service, then persists them in one ExecuteUpdate on the
 * Service row. It then adjusts the route status counters, and also the route completion counters
 * if the service has just become complete, and plays a sound last.
 */
namespace CalvaVo.FieldSoftware.RouteReading
{
    using CalvaVo.FieldSoftware.Orion;
    using CalvaVo.FieldSoftware.SoundPlayer;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;

    public class CapturedVersaProbePacket : CapturedPacket
    {
        private VersaProbePacket packet;
        private IIdentity identity;
        private ISoundPlayer soundPlayer;

        public CapturedVersaProbePacket(VersaProbePacket packet, IIdentity identity, ISoundPlayer soundPlayer)
            : base(null, null)
        {
            this.packet = packet;
            this.identity = identity;
            this.soundPlayer = soundPlayer;

            // Leading zeros are stripped so the serial number compares without padding, e.g.
            // "00012345" becomes "12345".
            this.SerialNumber = packet.SerialNumber.TrimStart('0');
            this.Technology = AmrTechnologyType.Touch;
        }

        public override bool UpdateService(Service service, IRouteReadingDataService dataService)
        {
            var updated = false;
            // A service that already has a reading is left untouched and false is returned, so the
            // same packet captured again never overwrites an earlier reading.
            if (string.IsNullOrEmpty(service.Reading))
            {
                // Taken before any field changes so the check after the update can tell whether
                // this capture is what completed the service.
                var wasCompleted = service.IsCompleted();

                service.CapturedReading = this.packet.Reading;
                service.CapturedReadTechnology = this.Technology;
                service.LoggedBy = this.identity.Name;
                service.Reading = this.packet.Reading;
                service.ReadingCapturedOn = this.packet.ReadingDateTime;

                // Builds a one-byte flag set: tamper sets one flag, and an encoder error sets two
                // (weak magnet and no movement); with neither, the byte stays 0.
                byte status = 0;
                if (this.packet.Tamper)
                {
                    status |= (byte)EndpointTypeCE01Status.Orion_CE_80000001_Tamper;
                }

                if (this.packet.EncoderError)
                {
                    status |= (byte)EndpointTypeCE01Status.Orion_CE_80000001_Weak_Magnet;
                    status |= (byte)EndpointTypeCE01Status.Orion_CE_80000001_No_Movement_Detected;
                }

                var ceStatus = new CeStatus(EndpointType.Orion_CE_80000001, new byte[] { status });
                ceStatus.UpdateFromSerialNumber(80000001);
                service.ReadingStatus = ceStatus;

                // The stored status is padded with zeros to at least three bytes, e.g. a one-byte
                // array [s] becomes [s, 0, 0]; longer arrays are written unchanged.
                var readingStatus = service.ReadingStatus.ToArray();
                if (readingStatus.Length < 3)
                {
                    var oldBytes = readingStatus;
                    readingStatus = new byte[3];
                    Array.Copy(oldBytes, readingStatus, oldBytes.Length);
                }

                // Lists only the indicators that are set, so the route status counters are
                // adjusted just for those.
                List<StatusIndicator> changedStatusIndicators = new List<StatusIndicator>();

                service.HasEncoderError = this.packet.EncoderError;
                service.HasTamper = this.packet.Tamper;

                if (service.HasEncoderError == true)
                {
                    changedStatusIndicators.Add(StatusIndicator.EncoderError);
                }

                if (service.HasTamper == true)
                {
                    changedStatusIndicators.Add(StatusIndicator.Tamper);
                }

                List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
                // The values list goes to ClearSkipped before the reading columns are added, so
                // anything it puts in the list is written in the same single update.
                dataService.ClearSkipped(service, values);
                values.Add(new KeyValuePair<string, object>("CapturedReading", service.CapturedReading));
                values.Add(new KeyValuePair<string, object>("CapturedReadTechnology", service.CapturedReadTechnology));
                values.Add(new KeyValuePair<string, object>("LoggedBy", service.LoggedBy));
                values.Add(new KeyValuePair<string, object>("HasEncoderError", service.HasEncoderError.GetValueOrDefault()));
                values.Add(new KeyValuePair<string, object>("HasTamper", service.HasTamper.GetValueOrDefault()));
                values.Add(new KeyValuePair<string, object>("Reading", service.Reading));
                values.Add(new KeyValuePair<string, object>("ReadingCapturedOn", service.ReadingCapturedOn));
                values.Add(new KeyValuePair<string, object>("ReadingStatus", readingStatus));

                dataService.ExecuteUpdate("Service", service.Id, values.ToArray());

                dataService.UpdateRouteStatusCounters(
                    false,
                    service.ReadingStatus,
                    service.Route,
                    changedStatusIndicators);

                // The route completion counters change only on the move from incomplete to
                // complete, so a service that was already complete is not counted twice.
                if (service.IsCompleted() && !wasCompleted)
                {
                    dataService.UpdateRouteCounters(service, true);
                }

                this.soundPlayer.Play("ReadCaptured.wav");
                updated = true;
            }

            return updated;
        }
    }
}
