using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// The ORION ME endpoints' replies to the requests a route's work items make, heard by the
    /// transceiver as 'E' source(uint32) 'O' request data... (see OrionMeRFCommunications):
    ///   0x40 firmware version: type major minor
    ///   0x46 extended status: endpoint type, status bytes
    ///   0x49 GPS: latitude, longitude (int32, millionths of a degree; 0x7FFFFFFF none)
    ///   0x50 flow rate study started: acknowledgement byte
    ///   0x51 flow rate results: count, the rates (uint16)
    ///   0x81 mobile configuration: see MobileConfiguration
    ///   0x5B / 0x82 interval / daily history block: block number (uint16), then the block's data
    ///        (see HistoryBlock.ReadAll)
    /// </summary>
    public static class OrionReplyPackets
    {
        public static ParsedTransceiverReceivedPacket Parse(ParsedTransceiverReceivedPacket packet)
        {
            var body = packet.Body;
            if (body.Length < 7 || body[5] != OrionMeRFCommunications.OrionClass)
                return packet;
            var data = body.Skip(7).ToArray();
            switch (body[6])
            {
                case 0x40: return data.Length >= 3 ? new FirmwareVersionReceivedPacket(packet, data) : packet;
                case 0x46: return data.Length >= 1 ? new ExtendedStatusReceivedPacket(packet, data) : packet;
                case 0x49: return data.Length >= 8 ? new GPSCoordinatesReceivePacket(packet, data) : packet;
                case 0x50: return data.Length >= 1 ? new CommandAcknowledgeReceivedPacket(packet, data) : packet;
                case 0x51: return data.Length >= 1 ? new FlowRateResultsReceivedPacket(packet, data) : packet;
                case 0x81: return data.Length >= 5 ? new MobileConfigurationReceivedPacket(packet, data) : packet;
                case 0x5B: return data.Length >= 2 ? new IntervalHistoryReceivedPacket(packet, data) : packet;
                case 0x82: return data.Length >= 2 ? new DailyHistoryReceivedPacket(packet, data) : packet;
            }
            return packet;
        }
    }

    public class FirmwareVersionReceivedPacket : ParsedTransceiverReceivedPacket
    {
        public FirmwareVersionReceivedPacket(ParsedTransceiverReceivedPacket packet, byte[] data) : base(packet.PacketType, packet.Source, packet.Body)
        {
            Version = new FirmwareVersion(data);
        }

        public FirmwareVersion Version { get; private set; }
    }

    public class CommandAcknowledgeReceivedPacket : ParsedTransceiverReceivedPacket
    {
        public CommandAcknowledgeReceivedPacket(ParsedTransceiverReceivedPacket packet, byte[] data) : base(packet.PacketType, packet.Source, packet.Body)
        {
            Response = (AcknowledgementResponse)data[0];
        }

        public AcknowledgementResponse Response { get; private set; }
    }

    public class FlowRateResultsReceivedPacket : ParsedTransceiverReceivedPacket
    {
        public FlowRateResultsReceivedPacket(ParsedTransceiverReceivedPacket packet, byte[] data) : base(packet.PacketType, packet.Source, packet.Body)
        {
            Results = new FlowRateResults { Captured = DateTime.UtcNow }.AddRates(data);
        }

        public FlowRateResults Results { get; private set; }
    }

    public class GPSCoordinatesReceivePacket : ParsedTransceiverReceivedPacket
    {
        public GPSCoordinatesReceivePacket(ParsedTransceiverReceivedPacket packet, byte[] data) : base(packet.PacketType, packet.Source, packet.Body)
        {
            int latitude = BitConverter.ToInt32(data, 0), longitude = BitConverter.ToInt32(data, 4);
            Coordinates = new GPSCoordinates(latitude == 0x7FFFFFFF ? (double?)null : latitude / 1000000.0, longitude == 0x7FFFFFFF ? (double?)null : longitude / 1000000.0);
        }

        public GPSCoordinates Coordinates { get; private set; }
    }

    public abstract class HistoryReceivedPacket : ParsedTransceiverReceivedPacket
    {
        protected HistoryReceivedPacket(ParsedTransceiverReceivedPacket packet, byte[] data, HistoryBlockType blockType) : base(packet.PacketType, packet.Source, packet.Body)
        {
            Block = HistoryBlock.FromData(blockType, BitConverter.ToUInt16(data, 0), data.Skip(2).ToArray());
        }

        public HistoryBlock Block { get; private set; }
    }

    public class IntervalHistoryReceivedPacket : HistoryReceivedPacket
    {
        public IntervalHistoryReceivedPacket(ParsedTransceiverReceivedPacket packet, byte[] data) : base(packet, data, HistoryBlockType.Interval)
        {
        }
    }

    public class DailyHistoryReceivedPacket : HistoryReceivedPacket
    {
        public DailyHistoryReceivedPacket(ParsedTransceiverReceivedPacket packet, byte[] data) : base(packet, data, HistoryBlockType.Daily)
        {
        }
    }

    public enum HistoryBlockType
    {
        Interval = 0,
        Daily = 1,
    }

    public enum FlowRatePacketSize
    {
        Single = 12,
    }

    /// <summary>
    /// A flow rate study's results as they are kept (FlowRateResults.ToArray): start (ORION ME time, uint32), then
    /// intervals, minimum, maximum and total (uint16), then end (ORION ME time, uint32; 0 while
    /// the study runs) when given.
    /// </summary>
    public class RFSingleFlowRateResultParser
    {
        public RFSingleFlowRateResultParser(byte[] data)
        {
            Data = data ?? new byte[0];
        }

        public byte[] Data { get; private set; }
    }

    /// <summary>
    /// The transceiver's static queue: the endpoints whose work items it asks for by itself as it
    /// hears them. Sent as 'Q' start(uint16) count then per endpoint: serial(uint32), request
    /// count, requests, history start (ORION ME time, uint32; 0 none).
    /// </summary>
    public class StaticQueueCommand
    {
        private readonly ITransceiverProtocol protocol;

        public StaticQueueCommand(ITransceiverProtocol protocol)
        {
            this.protocol = protocol;
        }

        public void Queue(int start, IList<StaticQueueEntry> entries)
        {
            var message = new MemoryStream();
            message.WriteByte((byte)'Q');
            message.WriteLittleEndian((ushort)start);
            message.WriteByte((byte)entries.Count);
            foreach (var entry in entries)
            {
                message.WriteLittleEndian(entry.SerialNumber);
                message.WriteByte((byte)entry.Requests.Count);
                foreach (var request in entry.Requests)
                    message.WriteByte(request);
                message.WriteLittleEndian(entry.HistoryStart.HasValue ? OrionCellularTime.FormatOrionCellularTime(entry.HistoryStart.Value) : 0u);
            }
            protocol.Send(message.ToArray());
        }
    }

    public class StaticQueueEntry
    {
        public StaticQueueEntry(uint serialNumber)
        {
            SerialNumber = serialNumber;
            Requests = new List<byte>();
        }

        public uint SerialNumber { get; private set; }
        public IList<byte> Requests { get; private set; }
        public DateTime? HistoryStart { get; set; }
    }

    /// <summary>
    /// The ORION ME transceiver's channel setup before it listens: 'C' (the transceiver answers
    /// 'C' 0 when done).
    /// </summary>
    public class TransceiverCommunications
    {
        private readonly ITransceiverProtocol protocol;

        public TransceiverCommunications(ITransceiverProtocol protocol)
        {
            this.protocol = protocol;
        }

        public void SetupChannels()
        {
            using (var answered = new System.Threading.ManualResetEvent(false))
            {
                var callback = protocol.RegisterCallback(packet =>
                {
                    if (packet.PacketType == (byte)'C')
                        answered.Set();
                });
                try
                {
                    protocol.Send(new[] { (byte)'C' });
                    if (!answered.WaitOne(3000))
                        throw new TimeoutException("The transceiver did not set up its channels.");
                }
                finally
                {
                    protocol.RemoveCallback(callback);
                }
            }
        }
    }

    /// <summary>
    /// A reading from a VersaProbe touch probe.
    /// </summary>
    public class VersaProbePacket
    {
        public string SerialNumber { get; set; }
        public string Reading { get; set; }
        public DateTime ReadingDateTime { get; set; }
        public bool Tamper { get; set; }
        public bool EncoderError { get; set; }
    }

    public interface IVersaProbeCommunications
    {
        event EventHandler<EventArgs<VersaProbePacket>> PacketReceived;
    }

    /// <summary>
    /// The status byte of an ORION CE endpoint read through a probe (serial number 80000001).
    /// </summary>
    [Flags]
    public enum EndpointTypeCE01Status : byte
    {
        Orion_CE_80000001_Tamper = 0x01,
        Orion_CE_80000001_Weak_Magnet = 0x20,
        Orion_CE_80000001_No_Movement_Detected = 0x40,
    }

    /// <summary>
    /// The meter size and type byte of an ELCD status; the Accubar meters read three of the
    /// encoder bits otherwise.
    /// </summary>
    public enum MeterSizeAndType : byte
    {
        ELCD_1IPF_Accubar = 0xA1,
        ELCD_1_75IPF_Accubar = 0xA2,
        ELCD_2IPF_Accubar = 0xA3,
        ELCD_3IPF_Accubar = 0xA4,
        ELCD_4IPF_Accubar = 0xA5,
    }
}
