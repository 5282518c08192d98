using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Orion
{
    public interface IOrionMeIRCommunications
    {
        FirmwareVersion GetFirmwareVersion();
        uint GetSerialNumber(Unit unit = Unit.A);
        uint GetCurrentReading(Unit unit = Unit.A);
        uint GetMobileTimeSyncedReading(Unit unit);
        OperatingMode GetOperatingMode();
        Status GetExtendedStatus(Unit unit = Unit.A);
        GPSCoordinates GetLocation();
        DateTime GetCurrentTime();
        SetResponse SetCurrentTime(DateTime time);
        SetResponse SetCurrentReading(Unit unit, uint reading);
        SetResponse SetExtendedStatus(Status status, Unit unit);
        SetResponse GetForceMeterRead(Unit unit);
        SetResponse SetOperatingMode(OperatingMode mode);
        SetResponse SetLocation(GPSCoordinates coordinates);
        SetResponse EnterDiscoveryMode();
        byte GetBatteryFuelGauge();
        SetResponse StartFlowRateStudy();
        FlowRateResults GetFlowRateStudy(Unit unit);
        SetResponse SetProfileInterval(byte minutes);
        byte GetProfileInterval();
        SetResponse ClearIntervalHistory(Unit unit);
        bool GetDataProfileMode();
        IList<HistoryBlock> GetIntervalHistory(Unit unit, int days, ushort interval, IProgressReporter reporter);
        SetResponse EnterBootloader(ushort byteCount, uint password, ushort rawVersion, uint checkSum);
        SetResponse ProgramBlock(byte[] block);
    }

    /// <summary>
    /// An ORION ME endpoint in front of the IR head, over the OrionMeIRRequest framing; each
    /// request after a quiet spell is preceded by the ME wake-up and 500 ms. [unit] is 0 or 1.
    ///   0x40 firmware version        → [type][major][minor]
    ///   0x41 serial [unit]           → uint32      0x42 reading [unit]          → uint32
    ///   0x43 midnight reading [unit] → uint32      0x44 operating mode          → [mode]
    ///   0x46 extended status [unit]  → [endpoint type][status bytes] (see Status)
    ///   0x49 location                → int32 latitude, int32 longitude (millionths of a degree; 0x7FFFFFFF unknown)
    ///   0x4B time                    → uint32 OrionMeTime          0x4F battery fuel gauge → [percent]
    ///   0x51 flow-rate study [unit]  → [count] count × uint16 rates
    ///   0x57 profile interval        → [minutes]                   0x59 data profile mode → [0 / 1]
    ///   0x5B interval history [unit][block uint16] → [count] count × (uint32 OrionMeTime, uint32 reading, uint64 status bits)
    ///   writes, each → [SetResponse]: 0x45 operating mode [mode], 0x47 extended status [unit][type][status],
    ///   0x48 reading [unit][uint32], 0x4A location (as 0x49), 0x4C time [uint32], 0x4D force meter read [unit],
    ///   0x4E discovery mode, 0x50 start flow-rate study, 0x56 profile interval [minutes],
    ///   0x58 clear interval history [unit], 0x5C enter bootloader [uint16 count][uint32 password][uint16 version][uint32 checksum],
    ///   0x5D program block [data]
    /// </summary>
    public class OrionMeIRCommunications : IOrionMeIRCommunications
    {
        private const int UnknownCoordinate = 0x7FFFFFFF;
        private readonly ISuspendedCommunications communications;

        public OrionMeIRCommunications(ISuspendedCommunications communications)
        {
            this.communications = communications;
            communications.WakeupSender = new OrionMeWakeUpSender();
            communications.WakeupDelay = 500;
        }

        public FirmwareVersion GetFirmwareVersion()
        {
            var data = Get(0x40, 3);
            return new FirmwareVersion((FirmwareType)data[0], data[1], data[2]);
        }

        public uint GetSerialNumber(Unit unit = Unit.A)
        {
            return BitConverter.ToUInt32(Get(0x41, 4, (byte)unit), 0);
        }

        public uint GetCurrentReading(Unit unit = Unit.A)
        {
            return BitConverter.ToUInt32(Get(0x42, 4, (byte)unit), 0);
        }

        public uint GetMobileTimeSyncedReading(Unit unit)
        {
            return BitConverter.ToUInt32(Get(0x43, 4, (byte)unit), 0);
        }

        public OperatingMode GetOperatingMode()
        {
            return (OperatingMode)Get(0x44, 1)[0];
        }

        public SetResponse SetOperatingMode(OperatingMode mode)
        {
            return Set(0x45, (byte)mode);
        }

        public Status GetExtendedStatus(Unit unit = Unit.A)
        {
            var data = Get(0x46, 1, (byte)unit);
            var status = new byte[data.Length - 1];
            Array.Copy(data, 1, status, 0, status.Length);
            return Status.Create((EndpointType)data[0], status);
        }

        public SetResponse SetExtendedStatus(Status status, Unit unit)
        {
            return Set(0x47, OrionIRExchange.Join(new[] { (byte)unit, (byte)status.EndpointType }, status.Data));
        }

        public SetResponse SetCurrentReading(Unit unit, uint reading)
        {
            return Set(0x48, OrionIRExchange.Join(new[] { (byte)unit }, BitConverter.GetBytes(reading)));
        }

        public GPSCoordinates GetLocation()
        {
            var data = Get(0x49, 8);
            return new GPSCoordinates(ToDegrees(BitConverter.ToInt32(data, 0)), ToDegrees(BitConverter.ToInt32(data, 4)));
        }

        public SetResponse SetLocation(GPSCoordinates coordinates)
        {
            return Set(0x4A, OrionIRExchange.Join(BitConverter.GetBytes(FromDegrees(coordinates.Latitude)), BitConverter.GetBytes(FromDegrees(coordinates.Longitude))));
        }

        public DateTime GetCurrentTime()
        {
            return OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(Get(0x4B, 4), 0));
        }

        public SetResponse SetCurrentTime(DateTime time)
        {
            return Set(0x4C, BitConverter.GetBytes((uint)(time.ToUniversalTime() - OrionMeTime.Epoch).TotalSeconds));
        }

        public SetResponse GetForceMeterRead(Unit unit)
        {
            return Set(0x4D, (byte)unit);
        }

        public SetResponse EnterDiscoveryMode()
        {
            return Set(0x4E);
        }

        public byte GetBatteryFuelGauge()
        {
            return Get(0x4F, 1)[0];
        }

        public SetResponse StartFlowRateStudy()
        {
            return Set(0x50);
        }

        public FlowRateResults GetFlowRateStudy(Unit unit)
        {
            var data = Get(0x51, 1, (byte)unit);
            return new FlowRateResults { SerialNumber = GetSerialNumber(unit), Captured = DateTime.UtcNow }.AddRates(data);
        }

        public SetResponse SetProfileInterval(byte minutes)
        {
            return Set(0x56, minutes);
        }

        public byte GetProfileInterval()
        {
            return Get(0x57, 1)[0];
        }

        public SetResponse ClearIntervalHistory(Unit unit)
        {
            return Set(0x58, (byte)unit);
        }

        public bool GetDataProfileMode()
        {
            return Get(0x59, 1)[0] != 0;
        }

        /// <summary>
        /// The endpoint's interval history, a block per request (see HistoryBlock.ReadAll).
        /// </summary>
        public IList<HistoryBlock> GetIntervalHistory(Unit unit, int days, ushort interval, IProgressReporter reporter)
        {
            return HistoryBlock.ReadAll(days, interval, reporter, index => Get(0x5B, 1, OrionIRExchange.Join(new[] { (byte)unit }, BitConverter.GetBytes(index))));
        }

        public SetResponse EnterBootloader(ushort byteCount, uint password, ushort rawVersion, uint checkSum)
        {
            return Set(0x5C, OrionIRExchange.Join(BitConverter.GetBytes(byteCount), BitConverter.GetBytes(password), BitConverter.GetBytes(rawVersion), BitConverter.GetBytes(checkSum)));
        }

        public SetResponse ProgramBlock(byte[] block)
        {
            return Set(0x5D, block);
        }

        private byte[] Get(byte messageType, int minimumLength, params byte[] payload)
        {
            return OrionIRExchange.Request(communications, messageType, minimumLength, payload);
        }

        private SetResponse Set(byte messageType, params byte[] payload)
        {
            return (SetResponse)OrionIRExchange.Request(communications, messageType, 1, payload)[0];
        }

        private static double? ToDegrees(int value)
        {
            return value == UnknownCoordinate ? (double?)null : value / 1000000.0;
        }

        private static int FromDegrees(double? value)
        {
            return value.HasValue ? (int)Math.Round(value.Value * 1000000) : UnknownCoordinate;
        }
    }

    /// <summary>
    /// One block of an ORION ME endpoint's interval history: reads at the interval, newest first.
    /// </summary>
    public class HistoryBlock
    {
        private readonly List<OrionProfileRead> reads = new List<OrionProfileRead>();

        public HistoryBlock(ushort interval)
        {
            Interval = interval;
        }

        public ushort Interval { get; private set; }

        public int BlockNumber { get; set; }
        public HistoryBlockType BlockType { get; set; }

        /// <summary>
        /// Minutes between the reads of a block kept as data (a daily block's are a day apart).
        /// </summary>
        public int ProfileInterval { get; set; }

        /// <summary>
        /// The block as an endpoint sends it (see ReadAll); its reads are made by
        /// FormatHistoryBlocks.
        /// </summary>
        public byte[] Data { get; set; }

        public static HistoryBlock FromData(HistoryBlockType blockType, int blockNumber, byte[] data)
        {
            return new HistoryBlock(0) { BlockType = blockType, BlockNumber = blockNumber, Data = data, ProfileInterval = blockType == HistoryBlockType.Daily ? 1440 : 60 };
        }

        internal void ReadData()
        {
            reads.Clear();
            AddReads(Data ?? new byte[0], DateTime.MinValue);
        }

        /// <summary>
        /// The block's reads back to oldest (newest first, so the first older one ends them).
        /// </summary>
        private void AddReads(byte[] data, DateTime oldest)
        {
            for (var i = 0; data.Length > 0 && i < data[0] && 17 + i * 16 <= data.Length; i++)
            {
                var time = OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(data, 1 + i * 16));
                if (time < oldest)
                    break;
                Add(time, BitConverter.ToUInt32(data, 5 + i * 16), (StatusIndicator)BitConverter.ToUInt64(data, 9 + i * 16));
            }
        }

        public IList<OrionProfileRead> Reads
        {
            get { return reads; }
        }

        /// <summary>
        /// The history a block at a time, newest first, back to days before now (all of it when
        /// days is negative). Each block is [count] count × (uint32 OrionMeTime, uint32 reading,
        /// uint64 status bits); a count of 0, or no block (null), ends it.
        /// </summary>
        internal static IList<HistoryBlock> ReadAll(int days, ushort interval, IProgressReporter reporter, Func<ushort, byte[]> getBlock)
        {
            var blocks = new List<HistoryBlock>();
            var oldest = days < 0 ? DateTime.MinValue : DateTime.UtcNow.AddDays(-days);
            for (ushort index = 0; !reporter.Canceled; index++)
            {
                var data = getBlock(index);
                if (data == null || data[0] == 0)
                    break;
                var block = new HistoryBlock(interval);
                block.AddReads(data, oldest);
                if (block.Reads.Count > 0)
                    blocks.Add(block);
                OrionProfileRead.ReportProgress(reporter, days, interval, blocks.Sum(item => item.Reads.Count));
                if (block.Reads.Count < data[0])
                    break;
            }
            return blocks;
        }

        internal void Add(DateTime time, uint reading, StatusIndicator statuses)
        {
            var read = new OrionProfileRead { ReadingDate = time, FullReading = reading, Valid = true };
            read.Statuses.AddRange(Status.Indicators(statuses));
            reads.Add(read);
        }
    }

    public static class HistoryBlockExtensions
    {
        /// <summary>
        /// The blocks with each read's consumption over the status's rollover.
        /// </summary>
        public static IList<HistoryBlock> FormatHistoryBlocks(this IList<HistoryBlock> blocks, Status status)
        {
            var reads = new List<OrionProfileRead>();
            foreach (var block in blocks)
                reads.AddRange(block.Reads);
            OrionProfileRead.WithConsumption(reads, status.EstimatedRollover);
            return blocks;
        }

        /// <summary>
        /// The blocks with the reads of those kept as data made (at their profile interval), and
        /// each read's consumption over the status's rollover.
        /// </summary>
        public static IEnumerable<HistoryBlock> FormatHistoryBlocks(this IEnumerable<HistoryBlock> blocks, Status status)
        {
            var list = blocks.ToList();
            list.ForEach(item => item.ReadData());
            return FormatHistoryBlocks((IList<HistoryBlock>)list, status);
        }
    }
}
