using System;
using System.IO;

namespace CalvaVo.FieldSoftware.Orion.MeRFCommands
{
    /// <summary>
    /// The valve message types. COMM is the name the valve details page gives the status reply
    /// (the RF detection page calls it ValveStatus): one message, two names.
    /// </summary>
    public enum ValveMessageType : byte
    {
        ValveUpdate = 0x01,
        ValveStatus = 0x02,
        COMM = ValveStatus,
        SetPosition = 0x03
    }

    /// <summary>
    /// Requests to the valve behind an ORION ME endpoint, sent over the air; the replies come
    /// through the protocol's callbacks as ValveReplyResponsePacket. Endpoint message:
    ///   'V', message type, then for SetPosition valve serial(uint32) position.
    /// </summary>
    public class ValveRequestCommand
    {
        public const byte ValveClass = (byte)'V';

        private readonly ITransceiverProtocol protocol;

        public ValveRequestCommand(ITransceiverProtocol protocol)
        {
            this.protocol = protocol;
        }

        public void ForceValveUpdateAsync(uint endpointSerialNumber)
        {
            Send(endpointSerialNumber, ValveMessageType.ValveUpdate, new byte[0]);
        }

        public void GetStatusAsync(uint endpointSerialNumber)
        {
            Send(endpointSerialNumber, ValveMessageType.ValveStatus, new byte[0]);
        }

        public void SetPositionAsync(uint endpointSerialNumber, uint valveSerialNumber, byte position)
        {
            var data = new byte[5];
            BitConverter.GetBytes(valveSerialNumber).CopyTo(data, 0);
            data[4] = position;
            Send(endpointSerialNumber, ValveMessageType.SetPosition, data);
        }

        private void Send(uint endpointSerialNumber, ValveMessageType type, byte[] data)
        {
            var body = new MemoryStream();
            body.WriteByte((byte)'T');
            body.Write(BitConverter.GetBytes(endpointSerialNumber), 0, 4);
            body.WriteByte(ValveClass);
            body.WriteByte((byte)type);
            body.Write(data, 0, data.Length);
            protocol.Send(body.ToArray());
        }
    }

    /// <summary>
    /// A valve reply relayed by its endpoint. Endpoint message:
    ///   'V', message type, valve serial(uint32), position, stroke count(uint16), valve status(uint16),
    ///   endpoint valve status, last movement time(uint32, OrionMeTime)
    /// </summary>
    public class ValveReplyResponsePacket : ParsedTransceiverReceivedPacket
    {
        private ValveReplyResponsePacket(byte[] body) : base(body[0], BitConverter.ToUInt32(body, 1), body)
        {
            ResponseId = (ValveMessageType)body[6];
            ValveSerialNumber = BitConverter.ToUInt32(body, 7);
            ValvePosition = body[11];
            ValveStrokeCount = BitConverter.ToUInt16(body, 12);
            ValveStatus = BitConverter.ToUInt16(body, 14);
            EndpointValveStatus = body[16];
            ValveMovementTime = OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(body, 17));
        }

        public ValveMessageType ResponseId { get; private set; }
        public uint ValveSerialNumber { get; private set; }
        public byte ValvePosition { get; private set; }
        public ushort ValveStrokeCount { get; private set; }
        public ushort ValveStatus { get; private set; }
        public byte EndpointValveStatus { get; private set; }
        public DateTime ValveMovementTime { get; private set; }

        internal static ParsedTransceiverReceivedPacket Parse(byte[] body)
        {
            return body.Length >= 21 ? new ValveReplyResponsePacket(body) : null;
        }
    }
}
