using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// An ORION ME endpoint's mobile configuration; as bytes: [0-3] the endpoint's previous time
    /// (ORION ME time, 0 none), [4] profile interval, [5-6] mobile schedule start, [7] backup
    /// time, [8] transmit interval, [9] power level (missing bytes read as 0).
    /// </summary>
    public class MobileConfiguration
    {
        public MobileConfiguration()
        {
        }

        public MobileConfiguration(byte[] data)
        {
            data = data ?? new byte[0];
            if (data.Length < 10)
                Array.Resize(ref data, 10);
            var seconds = BitConverter.ToUInt32(data, 0);
            EndpointPreviousDateTime = seconds == 0 ? (DateTime?)null : OrionMeTime.ToOrionMeTime(seconds);
            Interval = data[4];
            MobileScheduleStart = BitConverter.ToUInt16(data, 5);
            MobileBackupTime = data[7];
            MobileInterval = data[8];
            MobilePowerLevel = data[9];
        }

        private DateTime? endpointPreviousDateTime;
        private bool made;

        /// <summary>
        /// The endpoint's time. The first one given is the time the configuration was made with
        /// (as read); one given after it is a time to set the endpoint's clock to (TimeSet).
        /// </summary>
        public DateTime? EndpointPreviousDateTime
        {
            get { return endpointPreviousDateTime; }
            set
            {
                TimeSet = made;
                made = true;
                endpointPreviousDateTime = value;
            }
        }

        internal bool TimeSet { get; private set; }
        public byte Interval { get; set; }
        public ushort MobileScheduleStart { get; set; }
        public byte MobileBackupTime { get; set; }
        public byte MobileInterval { get; set; }
        public byte MobilePowerLevel { get; set; }

        public byte[] ToArray()
        {
            var data = new byte[10];
            if (EndpointPreviousDateTime.HasValue)
                BitConverter.GetBytes(OrionCellularTime.FormatOrionCellularTime(EndpointPreviousDateTime.Value)).CopyTo(data, 0);
            data[4] = Interval;
            BitConverter.GetBytes(MobileScheduleStart).CopyTo(data, 5);
            data[7] = MobileBackupTime;
            data[8] = MobileInterval;
            data[9] = MobilePowerLevel;
            return data;
        }
    }

    /// <summary>
    /// A gateway's answer to an endpoint's ping.
    /// </summary>
    public class NetworkPingDetail
    {
        public NetworkPingDetail(uint gatewaySerialNumber, DateTime packetReceived)
        {
            GatewaySerialNumber = gatewaySerialNumber;
            PacketReceived = packetReceived;
        }

        public bool IsBroadcast { get; set; }
        public uint GatewaySerialNumber { get; private set; }
        public byte GatewayRSSI { get; set; }
        public byte GatewayChannel { get; set; }
        public byte UnusedByte1 { get; set; }
        public byte UnusedByte2 { get; set; }
        public byte EndpointRSSI { get; set; }
        public DateTime PacketReceived { get; private set; }
    }

    public interface IOrionMeRFCommunications
    {
        MobileConfiguration GetMobileConfiguration(uint serialNumber);
        MobileConfiguration SetMobileConfiguration(uint serialNumber, MobileConfiguration configuration);
        Status GetExtendedStatus(uint serialNumber);
        FirmwareVersion GetVersion(uint serialNumber);
        FlowRateResults GetFlowRateStudyResults(uint serialNumber);
        GPSCoordinates GetGPSCoordinates(uint serialNumber);
        AcknowledgementResponse? StartFlowRateStudy(uint serialNumber);
        IList<HistoryBlock> GetIntervalHistory(uint serialNumber, int days, ushort interval, IProgressReporter reporter);
        IList<HistoryBlock> GetDailyHistory(uint serialNumber, int days, IProgressReporter reporter);
        ITransceiverProtocol Protocol { get; }
        IEnumerable<uint> Ping(uint serialNumber);
        IEnumerable<uint> TargetedPing(uint serialNumber, uint gatewaySerialNumber, int count, bool broadcast);
    }

    /// <summary>
    /// Requests to an ORION ME endpoint over the radio transceiver: 'T' dest(uint32) 'O' request
    /// [payload]; the endpoint answers 'E' source(uint32) 'O' request [payload] while it listens
    /// (right after its mobile message). Requests use the ME IR message types and payloads (see
    /// OrionMeIRCommunications); 0x80 ping [uint32 gateway, 0xFFFFFFFF every one][count][broadcast]
    /// → [n] n × uint32 gateway, one for each answer to each of the count pings; 0x81 mobile
    /// configuration; 0x82 daily history, as the interval history (0x5B). A history answer
    /// starts with the block number asked for (uint16), so that a listener can tell its blocks
    /// apart. No answer in 5 s gives null.
    /// </summary>
    public class OrionMeRFCommunications : IOrionMeRFCommunications
    {
        public const byte OrionClass = (byte)'O';
        private readonly ITransceiverProtocol protocol;

        public OrionMeRFCommunications(ITransceiverProtocol protocol)
        {
            this.protocol = protocol;
        }

        public MobileConfiguration GetMobileConfiguration(uint serialNumber)
        {
            var data = Request(serialNumber, 0x81, 5);
            if (data == null)
                return null;
            var seconds = BitConverter.ToUInt32(data, 0);
            return new MobileConfiguration { EndpointPreviousDateTime = seconds == 0 ? (DateTime?)null : OrionMeTime.ToOrionMeTime(seconds), Interval = data[4] };
        }

        /// <summary>
        /// Sets the endpoint's clock to the configuration's time (0x4C) when one was set after it
        /// was read, then the profile interval; the endpoint's configuration read back after it
        /// took the changes, null when it did not.
        /// </summary>
        public MobileConfiguration SetMobileConfiguration(uint serialNumber, MobileConfiguration configuration)
        {
            var time = configuration.EndpointPreviousDateTime;
            var data = time.HasValue && configuration.TimeSet ? Request(serialNumber, 0x4C, 1, BitConverter.GetBytes(OrionCellularTime.FormatOrionCellularTime(time.Value))) : new[] { (byte)SetResponse.Success };
            if (data != null && (SetResponse)data[0] == SetResponse.Success)
                data = Request(serialNumber, 0x56, 1, configuration.Interval);
            return data == null || (SetResponse)data[0] != SetResponse.Success ? null : GetMobileConfiguration(serialNumber);
        }

        public Status GetExtendedStatus(uint serialNumber)
        {
            var data = Request(serialNumber, 0x46, 1, (byte)Unit.A);
            return data == null ? null : Status.Create((EndpointType)data[0], data.Skip(1).ToArray());
        }

        public FirmwareVersion GetVersion(uint serialNumber)
        {
            var data = Request(serialNumber, 0x40, 3);
            return data == null ? null : new FirmwareVersion((FirmwareType)data[0], data[1], data[2]);
        }

        public FlowRateResults GetFlowRateStudyResults(uint serialNumber)
        {
            var data = Request(serialNumber, 0x51, 1, (byte)Unit.A);
            if (data == null)
                return null;
            return new FlowRateResults { SerialNumber = serialNumber, Captured = DateTime.UtcNow }.AddRates(data);
        }

        public GPSCoordinates GetGPSCoordinates(uint serialNumber)
        {
            var data = Request(serialNumber, 0x49, 8);
            if (data == null)
                return null;
            int latitude = BitConverter.ToInt32(data, 0), longitude = BitConverter.ToInt32(data, 4);
            return new GPSCoordinates(latitude == 0x7FFFFFFF ? (double?)null : latitude / 1000000.0, longitude == 0x7FFFFFFF ? (double?)null : longitude / 1000000.0);
        }

        public AcknowledgementResponse? StartFlowRateStudy(uint serialNumber)
        {
            var data = Request(serialNumber, 0x50, 1);
            return data == null ? (AcknowledgementResponse?)null : (AcknowledgementResponse)data[0];
        }

        public ITransceiverProtocol Protocol
        {
            get { return protocol; }
        }

        public IList<HistoryBlock> GetIntervalHistory(uint serialNumber, int days, ushort interval, IProgressReporter reporter)
        {
            return GetHistory(serialNumber, 0x5B, days, interval, reporter);
        }

        /// <summary>
        /// The daily history: the blocks of request 0x82, laid out as the interval history's.
        /// </summary>
        public IList<HistoryBlock> GetDailyHistory(uint serialNumber, int days, IProgressReporter reporter)
        {
            return GetHistory(serialNumber, 0x82, days, 1440, reporter);
        }

        private IList<HistoryBlock> GetHistory(uint serialNumber, byte request, int days, ushort interval, IProgressReporter reporter)
        {
            return HistoryBlock.ReadAll(days, interval, reporter, index =>
            {
                var data = Request(serialNumber, request, 3, new[] { (byte)Unit.A, (byte)index, (byte)(index >> 8) });
                return data == null ? null : data.Skip(2).ToArray();
            });
        }

        public IEnumerable<uint> Ping(uint serialNumber)
        {
            return TargetedPing(serialNumber, uint.MaxValue, 1, true);
        }

        public IEnumerable<uint> TargetedPing(uint serialNumber, uint gatewaySerialNumber, int count, bool broadcast)
        {
            var data = Request(serialNumber, 0x80, 1, BitConverter.GetBytes(gatewaySerialNumber).Concat(new[] { (byte)count, (byte)(broadcast ? 1 : 0) }).ToArray());
            if (data == null)
                return null;
            var gateways = new List<uint>();
            for (var i = 0; i < data[0] && 5 + i * 4 <= data.Length; i++)
                gateways.Add(BitConverter.ToUInt32(data, 1 + i * 4));
            return gateways;
        }

        private byte[] Request(uint serialNumber, byte request, int minimumLength, params byte[] payload)
        {
            byte[] reply = null;
            using (var answered = new ManualResetEvent(false))
            {
                var callback = protocol.RegisterCallback(packet =>
                {
                    var body = packet.Body;
                    if (packet.PacketType == (byte)'E' && packet.Source == serialNumber && body.Length >= 7 && body[5] == OrionClass && body[6] == request)
                    {
                        reply = body.Skip(7).ToArray();
                        answered.Set();
                    }
                });
                try
                {
                    var message = new MemoryStream();
                    message.WriteByte((byte)'T');
                    message.Write(BitConverter.GetBytes(serialNumber), 0, 4);
                    message.WriteByte(OrionClass);
                    message.WriteByte(request);
                    message.Write(payload, 0, payload.Length);
                    protocol.Send(message.ToArray());
                    answered.WaitOne(5000);
                }
                finally
                {
                    protocol.RemoveCallback(callback);
                }
            }
            return reply != null && reply.Length >= minimumLength ? reply : null;
        }
    }
}
