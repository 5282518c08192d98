using System;
using System.Collections.Generic;
using System.Threading;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Orion.MeRFCommands;
using CalvaVo.FieldSoftware.Orion.TransceiverCommands;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// The ORION ME / CE radio transceiver on a serial port. Framing (both ways):
    ///   0x7E, length, body..., checksum
    /// length counts the body; the checksum makes the sum of length, body and checksum 0 (mod 256).
    /// A frame with a wrong checksum is dropped. Bodies:
    ///   to the transceiver    'V' firmware version, 'R' RF firmware version,
    ///                         'T' dest(uint32) endpoint message... (sent over the air)
    ///   from the transceiver  'V'/'R' major(ASCII letter) minor, 'M' source(uint32) (an endpoint's
    ///                         mobile message), 'E' source(uint32) endpoint message... (a reply),
    ///                         'D' source(uint32) (an endpoint in discovery mode is ready)
    /// Endpoint messages start with a class byte ('V' = valve, see ValveRequestCommand).
    /// </summary>
    public interface ITransceiverProtocol : IDisposable
    {
        ICallback RegisterCallback(Action<ParsedTransceiverReceivedPacket> callback);
        void RemoveCallback(ICallback callback);
        void Send(byte[] body);
    }

    public class TransceiverProtocol : ITransceiverProtocol
    {
        public const byte FrameStart = 0x7E;

        private readonly IRawCommunications communications;
        private readonly List<Callback> callbacks = new List<Callback>();
        private readonly Thread reader;
        private volatile bool disposed;

        public TransceiverProtocol(IRawCommunications communications)
        {
            this.communications = communications;
            reader = new Thread(Read) { IsBackground = true, Name = "TransceiverProtocol" };
            reader.Start();
        }

        public ICallback RegisterCallback(Action<ParsedTransceiverReceivedPacket> action)
        {
            var callback = new Callback(action);
            lock (callbacks)
                callbacks.Add(callback);
            return callback;
        }

        public void RemoveCallback(ICallback callback)
        {
            lock (callbacks)
                callbacks.Remove(callback as Callback);
        }

        public void Send(byte[] body)
        {
            var frame = new byte[body.Length + 3];
            frame[0] = FrameStart;
            frame[1] = (byte)body.Length;
            Array.Copy(body, 0, frame, 2, body.Length);
            var sum = 0;
            for (var i = 1; i < frame.Length - 1; i++)
                sum += frame[i];
            frame[frame.Length - 1] = (byte)(-sum);
            lock (communications)
                communications.Write(frame);
        }

        private void Read()
        {
            try
            {
                while (!disposed)
                {
                    var body = ReadFrame();
                    if (body == null)
                        continue;
                    var packet = ParsedTransceiverReceivedPacket.Parse(body);
                    if (packet == null)
                        continue;
                    Callback[] current;
                    lock (callbacks)
                        current = callbacks.ToArray();
                    foreach (var callback in current)
                    {
                        try
                        {
                            callback.Action(packet);
                        }
                        catch (Exception)
                        {
                            // One failing listener must not stop the others or the reader.
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The port closed or failed: no more packets.
            }
        }

        /// <summary>
        /// The next frame's body, or null for a frame with a wrong checksum.
        /// </summary>
        private byte[] ReadFrame()
        {
            int value;
            do
            {
                value = ReadByte();
            }
            while (value != FrameStart);
            var length = ReadByte();
            var body = new byte[length];
            var sum = length;
            for (var i = 0; i < length; i++)
                sum += body[i] = (byte)ReadByte();
            sum += ReadByte();
            return (sum & 0xFF) == 0 ? body : null;
        }

        private int ReadByte()
        {
            while (true)
            {
                int value;
                try
                {
                    value = communications.ReadByte();
                }
                catch (TimeoutException)
                {
                    if (disposed)
                        throw;
                    continue;
                }
                if (value == -1 || disposed)
                    throw new ObjectDisposedException("TransceiverProtocol");
                return value;
            }
        }

        public void Dispose()
        {
            disposed = true;
            lock (callbacks)
                callbacks.Clear();
        }

        private class Callback : ICallback
        {
            public readonly Action<ParsedTransceiverReceivedPacket> Action;

            public Callback(Action<ParsedTransceiverReceivedPacket> action)
            {
                Action = action;
            }
        }
    }

    /// <summary>
    /// A packet from the transceiver; Source is the endpoint serial number it came from (0 for the
    /// transceiver's own replies).
    /// </summary>
    public class ParsedTransceiverReceivedPacket
    {
        public ParsedTransceiverReceivedPacket(byte packetType, uint source, byte[] body)
        {
            PacketType = packetType;
            Source = source;
            Body = body;
        }

        public byte PacketType { get; private set; }
        public uint Source { get; private set; }
        public byte[] Body { get; private set; }

        /// <summary>
        /// The packet as the transceiver framed it: its body.
        /// </summary>
        public RawTransceiverPacket RawPacket
        {
            get { return new RawTransceiverPacket(Body); }
        }

        internal static ParsedTransceiverReceivedPacket Parse(byte[] body)
        {
            if (body.Length == 0)
                return null;
            switch ((char)body[0])
            {
                case 'V':
                case 'R':
                    return body.Length >= 3 ? new TransceiverFirmwareVersionReceivedPacket(body) : null;
                case 'M':
                    return body.Length >= 5 ? new MobileMessageReceivedPacket(body) : null;
                case 'D':
                    return body.Length >= 5 ? new DiscoveryModeReadyToStartReceivedPacket(body) : null;
                case 'E':
                    if (body.Length < 6)
                        return null;
                    if (body[5] == ValveRequestCommand.ValveClass)
                        return ValveReplyResponsePacket.Parse(body);
                    return OrionReplyPackets.Parse(new ParsedTransceiverReceivedPacket(body[0], BitConverter.ToUInt32(body, 1), body));
                default:
                    return new ParsedTransceiverReceivedPacket(body[0], 0, body);
            }
        }
    }

    public class RawTransceiverPacket
    {
        private readonly byte[] data;

        public RawTransceiverPacket(byte[] data)
        {
            this.data = data;
        }

        public System.IO.Stream RawData
        {
            get { return new System.IO.MemoryStream(data, false); }
        }
    }

    /// <summary>
    /// An endpoint in discovery mode is ready for its gateway ping: 'D' source(uint32).
    /// </summary>
    public class DiscoveryModeReadyToStartReceivedPacket : ParsedTransceiverReceivedPacket
    {
        public DiscoveryModeReadyToStartReceivedPacket(byte[] body) : base(body[0], BitConverter.ToUInt32(body, 1), body)
        {
        }
    }

    /// <summary>
    /// An endpoint's unsolicited message: it is in range and listens for a moment. After the
    /// source: reading(uint32), midnight reading(uint32, 0xFFFFFFFF none), RSSI (dBm, signed),
    /// endpoint type, kind (0 ORION ME, 1 ORION CE), status bytes (see Status and CeStatus).
    /// PacketReceived is in UTC.
    /// </summary>
    public class MobileMessageReceivedPacket : ParsedTransceiverReceivedPacket
    {
        public MobileMessageReceivedPacket(byte[] body) : base(body[0], BitConverter.ToUInt32(body, 1), body)
        {
            PacketReceived = DateTime.UtcNow;
            if (body.Length < 17)
                return;
            CurrentReading = BitConverter.ToUInt32(body, 5);
            var midnight = BitConverter.ToUInt32(body, 9);
            MidnightReading = midnight == uint.MaxValue ? (uint?)null : midnight;
            RSSI = (sbyte)body[13];
            var status = new byte[body.Length - 16];
            Array.Copy(body, 16, status, 0, status.Length);
            Status = body[15] == 1 ? CeStatus.Create((EndpointType)body[14], status) : Status.Create((EndpointType)body[14], status);
        }

        public Status Status { get; private set; }
        public uint CurrentReading { get; private set; }
        public uint? MidnightReading { get; private set; }
        public int? RSSI { get; private set; }
        public DateTime PacketReceived { get; private set; }
    }
}
