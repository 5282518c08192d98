using System;
using System.IO;
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// One ORION ME IR request and its reply. Framing (both ways, payload little-endian):
    ///   request  0x5A, message type, payload length, payload..., checksum
    ///   reply    0xA5, message type, payload length, payload..., checksum
    ///   wake-up  a run of 0x55, answered by one byte (see OrionMeWakeUpSender)
    /// A payload of 255 bytes or more (a firmware block) has the length byte 0xFF, then its length
    /// as uint16.
    /// The checksum makes the sum of every byte of the frame 0 (mod 256). Bytes before the reply's
    /// 0xA5 are skipped. A reply of another type or with a wrong checksum throws
    /// ApplicationException; no reply within the link's read timeout throws TimeoutException.
    /// </summary>
    public class OrionMeIRRequest
    {
        public const byte RequestStart = 0x5A;
        public const byte ReplyStart = 0xA5;
        private const int MaxSkippedBytes = 64;

        private readonly ISuspendedCommunications communications;
        private readonly MemoryStream requestStream = new MemoryStream();

        public OrionMeIRRequest(ISuspendedCommunications communications)
        {
            this.communications = communications;
        }

        public byte MessageType { get; set; }

        /// <summary>
        /// The request's payload; write it before GetResponse.
        /// </summary>
        public Stream GetRequestStream()
        {
            return requestStream;
        }

        public OrionMeIRResponse GetResponse()
        {
            var payload = requestStream.ToArray();
            var header = payload.Length < 0xFF ? new byte[] { RequestStart, MessageType, (byte)payload.Length }
                : new byte[] { RequestStart, MessageType, 0xFF, (byte)payload.Length, (byte)(payload.Length >> 8) };
            var frame = new byte[header.Length + payload.Length + 1];
            header.CopyTo(frame, 0);
            payload.CopyTo(frame, header.Length);
            frame[frame.Length - 1] = Checksum(frame, frame.Length - 1);
            communications.Write(frame);

            var skipped = 0;
            int value;
            while ((value = ReadByte()) != ReplyStart)
            {
                if (++skipped > MaxSkippedBytes)
                    throw new ApplicationException("Unexpected data from the IR head.");
            }
            var type = ReadByte();
            var length = ReadByte();
            var start = 3;
            var reply = new byte[5];
            if (length == 0xFF)
            {
                reply[3] = (byte)ReadByte();
                reply[4] = (byte)ReadByte();
                length = BitConverter.ToUInt16(reply, 3);
                start = 5;
            }
            Array.Resize(ref reply, start + length + 1);
            reply[0] = ReplyStart;
            reply[1] = (byte)type;
            reply[2] = start == 3 ? (byte)length : (byte)0xFF;
            for (var i = start; i < reply.Length; i++)
                reply[i] = (byte)ReadByte();
            if (Checksum(reply, reply.Length - 1) != reply[reply.Length - 1])
                throw new ApplicationException("IR reply checksum mismatch.");
            if (type != MessageType)
                throw new ApplicationException(string.Format("IR reply of type 0x{0:X2} to a request of type 0x{1:X2}.", type, MessageType));

            var data = new byte[length];
            Array.Copy(reply, start, data, 0, length);
            return new OrionMeIRResponse(MessageType, data);
        }

        private int ReadByte()
        {
            var value = communications.ReadByte();
            if (value == -1)
                throw new ApplicationException("The IR link closed.");
            return value;
        }

        internal static byte Checksum(byte[] frame, int count)
        {
            var sum = 0;
            for (var i = 0; i < count; i++)
                sum += frame[i];
            return (byte)(-sum);
        }
    }

    public class OrionMeIRResponse
    {
        private readonly byte[] data;

        public OrionMeIRResponse(byte messageType, byte[] data)
        {
            MessageType = messageType;
            this.data = data;
        }

        public byte MessageType { get; private set; }

        public Stream GetResponseStream()
        {
            return new MemoryStream(data, false);
        }
    }

    /// <summary>
    /// Wakes an ORION ME (and what answers like one) in front of the IR head: a run of 0x55 bytes,
    /// which the woken device answers with one byte before any request. False when no byte comes
    /// within the link's read timeout.
    /// </summary>
    public class OrionMeWakeUpSender : IWakupSender
    {
        public bool Wakeup(IRawCommunications communications)
        {
            var preamble = new byte[32];
            for (var i = 0; i < preamble.Length; i++)
                preamble[i] = 0x55;
            communications.Write(preamble);
            try
            {
                return communications.ReadByte() != -1;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// ORION ME times: seconds since 2000-01-01 00:00:00 UTC.
    /// </summary>
    public static class OrionMeTime
    {
        public static readonly DateTime Epoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime ToOrionMeTime(uint seconds)
        {
            return Epoch.AddSeconds(seconds);
        }
    }
}
