/*
 * Sends a one-byte version request to the transceiver and waits up to two seconds for the matching
 * reply. A temporary callback on the protocol keeps only version packets whose type equals the
 * request, stores the packet and signals a wait handle. The callback is removed whether or not a
 * reply came. The reply body's second and third bytes give the major and minor version.
 */
using System;
using System.Threading;

namespace CalvaVo.FieldSoftware.Orion.TransceiverCommands
{
    /// <summary>
    /// Asks the transceiver for its firmware version ('V') or its RF firmware version ('R'); the
    /// reply, or null when none arrives within Timeout.
    /// </summary>
    public class TransceiverVersionCommand
    {
        public const int Timeout = 2000;

        private readonly ITransceiverProtocol protocol;

        public TransceiverVersionCommand(ITransceiverProtocol protocol)
        {
            this.protocol = protocol;
        }

        public TransceiverFirmwareVersionReceivedPacket GetVersion()
        {
            return Request((byte)'V');
        }

        public TransceiverFirmwareVersionReceivedPacket GetRFVersion()
        {
            return Request((byte)'R');
        }

        private TransceiverFirmwareVersionReceivedPacket Request(byte command)
        {
            TransceiverFirmwareVersionReceivedPacket version = null;
            using (var received = new ManualResetEvent(false))
            {
                // The callback is registered before sending, so a quick reply is not missed.
                var callback = protocol.RegisterCallback(packet =>
                {
                    var reply = packet as TransceiverFirmwareVersionReceivedPacket;
                    if (reply != null && reply.PacketType == command)
                    {
                        version = reply;
                        received.Set();
                    }
                });
                try
                {
                    protocol.Send(new[] { command });
                    // The wait's result is ignored: version simply stays null when the two seconds
                    // pass.
                    received.WaitOne(Timeout);
                }
                finally
                {
                    protocol.RemoveCallback(callback);
                }
            }
            return version;
        }
    }

    /// <summary>
    /// MajorVersion is an ASCII letter ('H' ORION ME, 'C' ORION CE), MinorVersion a number.
    /// </summary>
    public class TransceiverFirmwareVersionReceivedPacket : ParsedTransceiverReceivedPacket
    {
        /// <summary>
        /// Parse builds this only for bodies of at least three bytes, so indexes 1 and 2 exist;
        /// source is 0 for the transceiver's own reply.
        /// </summary>
        public TransceiverFirmwareVersionReceivedPacket(byte[] body) : base(body[0], 0, body)
        {
            MajorVersion = body[1];
            MinorVersion = body[2];
        }

        public byte MajorVersion { get; private set; }
        public byte MinorVersion { get; private set; }
    }
}
