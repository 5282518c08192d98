/*
 * Wraps each message received while listening to the repeater in a packet object stamped with the
 * time it was created. Three subclasses each hold one parsed Orion packet: a 16-byte listen
 * packet, a 2-byte keep-alive, and a completion packet. Each can be built from a byte array that
 * was already read or from a stream; for the stream case, ReadBytes supplies the fixed length.
 */
using System;
using System.IO;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    public abstract class OrionRepeaterPacket
    {
        public OrionRepeaterPacket()
        {
            // DateTime.Now is local time, so the stamp follows the machine clock and time zone.
            dateTime = DateTime.Now;
        }
        public DateTime dateTime
        {
            get;
            protected set;
        }

        /// <summary>
        /// A single Read may return fewer bytes than asked, so this reads until count bytes have
        /// come or the stream ends; bytes that never came stay 0.
        /// </summary>
        protected static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] bytes = new byte[count];
            int offset = 0;
            while (offset < bytes.Length)
            {
                int n = stream.Read(bytes, offset, bytes.Length - offset);
                // A zero from Read means the stream has ended, so the loop stops instead of
                // spinning; asking for 16 bytes and getting 10 and then 0 returns an array whose
                // last 6 bytes are 0.
                if (n <= 0) break;
                offset += n;
            }
            return bytes;
        }
    }

    public class OrionRepeaterPacketListen : OrionRepeaterPacket
    {
        public OrionRepeaterPacketListen(byte[] bytes)
        {
            Value = new Orion.OrionSerialRepeaterListenPacket(bytes);
        }
        public OrionRepeaterPacketListen(Stream stream)
        {
            Value = new Orion.OrionSerialRepeaterListenPacket(ReadBytes(stream, 16));
        }

        public Orion.OrionSerialRepeaterListenPacket Value
        {
            get;
            private set;
        }
    }

    public class OrionRepeaterPacketListenTime : OrionRepeaterPacket
    {
        public OrionRepeaterPacketListenTime(System.IO.Stream stream)
        {
            Value = new Orion.OrionSerialRepeaterListenKeepAlivePacket(ReadBytes(stream, 2));
        }

        public OrionRepeaterPacketListenTime(byte[] bytes)
        {
            Value = new Orion.OrionSerialRepeaterListenKeepAlivePacket(bytes);
        }

        public Orion.OrionSerialRepeaterListenKeepAlivePacket Value { get; set; }
    }

    public class OrionRepeaterPacketListenComplete : OrionRepeaterPacket
    {
        public OrionRepeaterPacketListenComplete(byte[] bytes)
        {
            Value = new Orion.OrionSerialRepeaterListenCompleteResponsePacket(bytes);
        }

        public OrionRepeaterPacketListenComplete(System.IO.Stream stream)
        {
            // Reads nothing from the stream and hands null to the Orion packet.
            Value = new Orion.OrionSerialRepeaterListenCompleteResponsePacket(null);
        }

        public Orion.OrionSerialRepeaterListenCompleteResponsePacket Value { get; private set; }
    }
}
