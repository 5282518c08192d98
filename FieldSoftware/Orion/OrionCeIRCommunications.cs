using System;
using System.IO;
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.Orion
{
    public enum EndpointType : byte
    {
        Ce = 0x01
    }

    /// <summary>
    /// An endpoint's status as read from it; the first byte is the endpoint type.
    /// </summary>
    public class Status
    {
        public Status(EndpointType endpointType, byte[] data)
        {
            EndpointType = endpointType;
            Data = data;
        }

        public EndpointType EndpointType { get; private set; }
        public byte[] Data { get; private set; }
    }

    public class CeStatus : Status
    {
        public CeStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }
    }

    /// <summary>
    /// An ORION CE endpoint in front of the IR head. It speaks the OrionMeIRRequest framing:
    ///   0x10 status        → [endpoint type][status bytes...]
    ///   0x11 serial number, payload [endpoint type] → uint32 serial number
    /// </summary>
    public class OrionCeIRCommunications
    {
        public const byte StatusRequest = 0x10;
        public const byte SerialNumberRequest = 0x11;

        private readonly ISuspendedCommunications communications;

        public OrionCeIRCommunications(ISuspendedCommunications communications)
        {
            this.communications = communications;
        }

        public CeStatus GetStatus()
        {
            var data = Request(StatusRequest, new byte[0]);
            if (data.Length < 1)
                throw new ApplicationException("Short ORION CE status reply.");
            return new CeStatus((EndpointType)data[0], data);
        }

        public uint GetSerialNumber(EndpointType endpointType)
        {
            var data = Request(SerialNumberRequest, new[] { (byte)endpointType });
            if (data.Length < 4)
                throw new ApplicationException("Short ORION CE serial number reply.");
            return BitConverter.ToUInt32(data, 0);
        }

        private byte[] Request(byte messageType, byte[] payload)
        {
            var request = new OrionMeIRRequest(communications) { MessageType = messageType };
            request.GetRequestStream().Write(payload, 0, payload.Length);
            var reply = new MemoryStream();
            var stream = request.GetResponse().GetResponseStream();
            int value;
            while ((value = stream.ReadByte()) != -1)
                reply.WriteByte((byte)value);
            return reply.ToArray();
        }
    }
}
