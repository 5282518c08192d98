/*
 * Sends one framed IR request through OrionMeIRRequest and returns the reply's payload as a byte
 * array. The length-checked overload and Join serve the CE and ME endpoint classes, which build
 * little-endian payloads by joining BitConverter byte arrays.
 */
using System;
using System.IO;
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// One request and its reply's payload over the OrionMeIRRequest framing, with the
    /// little-endian fields the IR endpoints use.
    /// </summary>
    internal static class OrionIRExchange
    {
        public static byte[] Request(ISuspendedCommunications communications, byte messageType, params byte[] payload)
        {
            var request = new OrionMeIRRequest(communications) { MessageType = messageType };
            request.GetRequestStream().Write(payload, 0, payload.Length);
            var reply = new MemoryStream();
            var stream = request.GetResponse().GetResponseStream();
            int value;
            // Copies the response stream byte by byte until ReadByte returns -1 at its end.
            while ((value = stream.ReadByte()) != -1)
                reply.WriteByte((byte)value);
            return reply.ToArray();
        }

        public static byte[] Request(ISuspendedCommunications communications, byte messageType, int minimumLength, params byte[] payload)
        {
            var reply = Request(communications, messageType, payload);
            // Callers read fixed fields within minimumLength bytes, so a shorter reply becomes an
            // ApplicationException here instead of an out-of-range read later.
            if (reply.Length < minimumLength)
                throw new ApplicationException(string.Format("Short IR reply to a request of type 0x{0:X2}.", messageType));
            return reply;
        }

        public static byte[] Join(params byte[][] parts)
        {
            var joined = new MemoryStream();
            foreach (var part in parts)
                joined.Write(part, 0, part.Length);
            return joined.ToArray();
        }
    }
}
