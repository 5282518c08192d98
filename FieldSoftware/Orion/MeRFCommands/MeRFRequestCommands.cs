/*
 * Defines a blocking one-shot radio request to an ORION ME endpoint and the two replies built on
 * it. Get registers a protocol callback, sends a 'T' frame with the serial number, the ORION
 * class, the request code and unit A, then waits up to five seconds for a matching 'E' reply. The
 * callback is removed in every case before onReply or onFail runs on the caller's thread.
 * Subclasses supply the request code, the minimum data length and Create, which turns the data
 * after the seven-byte header into a packet.
 */
using System;
using System.Linq;
using System.Threading;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// An ORION ME endpoint's extended status, answered over the radio.
    /// </summary>
    public class ExtendedStatusReceivedPacket : ParsedTransceiverReceivedPacket
    {
        public ExtendedStatusReceivedPacket(ParsedTransceiverReceivedPacket packet, byte[] data) : base(packet.PacketType, packet.Source, packet.Body)
        {
            // The first data byte selects the endpoint type, and the remaining bytes are that
            // type's status.
            Status = Status.Create((EndpointType)data[0], data.Skip(1).ToArray());
        }

        public Status Status { get; private set; }
    }

    public class MobileConfigurationReceivedPacket : ParsedTransceiverReceivedPacket
    {
        public MobileConfigurationReceivedPacket(ParsedTransceiverReceivedPacket packet, byte[] data) : base(packet.PacketType, packet.Source, packet.Body)
        {
            var seconds = BitConverter.ToUInt32(data, 0);
            // A stored time of zero seconds becomes null instead of being converted; byte 4 is the
            // interval.
            MobileConfiguration = new MobileConfiguration { EndpointPreviousDateTime = seconds == 0 ? (DateTime?)null : OrionMeTime.ToOrionMeTime(seconds), Interval = data[4] };
        }

        public MobileConfiguration MobileConfiguration { get; private set; }
    }
}

namespace CalvaVo.FieldSoftware.Orion.MeRFCommands
{
    /// <summary>
    /// Asks an ORION ME endpoint over the radio for one reply ('T' dest 'O' request, answered by
    /// 'E' source 'O' request data); onReply gets it, onFail runs when none came in 5 s.
    /// </summary>
    public abstract class MeRFRequestCommand<TPacket>
    {
        private readonly ITransceiverProtocol protocol;
        private readonly byte request;
        private readonly int minimumLength;

        protected MeRFRequestCommand(ITransceiverProtocol protocol, byte request, int minimumLength)
        {
            this.protocol = protocol;
            this.request = request;
            this.minimumLength = minimumLength;
        }

        protected abstract TPacket Create(ParsedTransceiverReceivedPacket packet, byte[] data);

        public void Get(uint serialNumber, Action<TPacket> onReply, Action onFail)
        {
            var reply = default(TPacket);
            var replied = false;
            using (var answered = new ManualResetEvent(false))
            {
                var callback = protocol.RegisterCallback(packet =>
                {
                    var body = packet.Body;
                    // The class is at byte 5, the request at byte 6 and the data from byte 7. A
                    // reply from another endpoint, for another request, or shorter than the header
                    // plus minimumLength is ignored.
                    if (packet.PacketType == (byte)'E' && packet.Source == serialNumber && body.Length >= 7 + minimumLength && body[5] == OrionMeRFCommunications.OrionClass && body[6] == request)
                    {
                        reply = Create(packet, body.Skip(7).ToArray());
                        replied = true;
                        answered.Set();
                    }
                });
                try
                {
                    protocol.Send(new[] { (byte)'T' }.Concat(BitConverter.GetBytes(serialNumber)).Concat(new[] { OrionMeRFCommunications.OrionClass, request, (byte)Unit.A }).ToArray());
                    // A timeout is not an error here: replied stays false, and onFail runs after
                    // cleanup.
                    answered.WaitOne(5000);
                }
                finally
                {
                    // The callback is removed in finally, so a late reply cannot reach the event
                    // after the using block disposes it.
                    protocol.RemoveCallback(callback);
                }
            }
            if (replied)
                onReply(reply);
            else
                onFail();
        }
    }

    public class ExtendedStatusCommand : MeRFRequestCommand<ExtendedStatusReceivedPacket>
    {
        /// <summary>
        /// Request 0x46 needs at least the one endpoint-type byte.
        /// </summary>
        public ExtendedStatusCommand(ITransceiverProtocol protocol) : base(protocol, 0x46, 1)
        {
        }

        protected override ExtendedStatusReceivedPacket Create(ParsedTransceiverReceivedPacket packet, byte[] data)
        {
            return new ExtendedStatusReceivedPacket(packet, data);
        }
    }

    public class MobileConfigurationCommand : MeRFRequestCommand<MobileConfigurationReceivedPacket>
    {
        /// <summary>
        /// Request 0x81 needs five data bytes: a uint32 time and the interval byte.
        /// </summary>
        public MobileConfigurationCommand(ITransceiverProtocol protocol) : base(protocol, 0x81, 5)
        {
        }

        protected override MobileConfigurationReceivedPacket Create(ParsedTransceiverReceivedPacket packet, byte[] data)
        {
            return new MobileConfigurationReceivedPacket(packet, data);
        }
    }
}
