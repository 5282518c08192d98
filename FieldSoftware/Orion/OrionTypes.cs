using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// An ORION ME endpoint's firmware: its family and version.
    /// </summary>
    public class FirmwareVersion
    {
        public FirmwareVersion(FirmwareType type, byte major, byte minor)
        {
            Type = type;
            Major = major;
            Minor = minor;
        }

        /// <summary>
        /// The version as bytes: type, major, minor (missing bytes read as 0).
        /// </summary>
        public FirmwareVersion(byte[] data)
            : this(data != null && data.Length > 0 ? (FirmwareType)data[0] : 0, data != null && data.Length > 1 ? data[1] : (byte)0, data != null && data.Length > 2 ? data[2] : (byte)0)
        {
        }

        public FirmwareVersion()
        {
        }

        public FirmwareType Type { get; set; }
        public byte Major { get; set; }
        public byte Minor { get; set; }

        public byte[] ToArray()
        {
            return new[] { (byte)Type, Major, Minor };
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Major, Minor);
        }
    }

    /// <summary>
    /// A position in degrees; either part may be unknown.
    /// </summary>
    public class GPSCoordinates
    {
        public GPSCoordinates(double? latitude, double? longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double? Latitude { get; private set; }
        public double? Longitude { get; private set; }

        public bool IsValid
        {
            get { return Latitude.HasValue && Longitude.HasValue; }
        }

        public override string ToString()
        {
            return IsValid ? string.Format(CultureInfo.InvariantCulture, "{0:0.000000}, {1:0.000000}", Latitude, Longitude) : string.Empty;
        }
    }

    /// <summary>
    /// The flow rates an endpoint measured in a flow-rate study, one a minute.
    /// </summary>
    public class FlowRateResults
    {
        public FlowRateResults()
        {
            Rates = new List<ushort>();
        }

        /// <summary>
        /// The results as they are kept (see RFSingleFlowRateResultParser).
        /// </summary>
        public FlowRateResults(RFSingleFlowRateResultParser parser)
            : this()
        {
            var data = parser.Data;
            if (data.Length < (int)FlowRatePacketSize.Single)
                Array.Resize(ref data, (int)FlowRatePacketSize.Single);
            StartTime = OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(data, 0));
            Intervals = BitConverter.ToUInt16(data, 4);
            MinimumRead = BitConverter.ToUInt16(data, 6);
            MaximumRead = BitConverter.ToUInt16(data, 8);
            TotalRead = BitConverter.ToUInt16(data, 10);
            if (data.Length >= (int)FlowRatePacketSize.Single + 4 && BitConverter.ToUInt32(data, 12) != 0)
                EndTime = OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(data, 12));
        }

        public uint SerialNumber { get; set; }
        public DateTime Captured { get; set; }
        public List<ushort> Rates { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public ushort Intervals { get; set; }
        public ushort MinimumRead { get; set; }
        public ushort MaximumRead { get; set; }
        public ushort TotalRead { get; set; }

        /// <summary>
        /// Takes the rates of an endpoint's answer (count, then the uint16 rates): the intervals
        /// are their count, the minimum, maximum and total theirs.
        /// </summary>
        public FlowRateResults AddRates(byte[] data)
        {
            for (var i = 0; i < data[0] && 3 + i * 2 <= data.Length; i++)
                Rates.Add(BitConverter.ToUInt16(data, 1 + i * 2));
            Intervals = (ushort)Rates.Count;
            MinimumRead = Rates.Count == 0 ? (ushort)0 : Rates.Min();
            MaximumRead = Rates.Count == 0 ? (ushort)0 : Rates.Max();
            TotalRead = (ushort)Rates.Sum(item => item);
            return this;
        }

        public bool IsDone
        {
            get { return EndTime.HasValue; }
        }

        public bool IsEmpty
        {
            get { return Rates.Count == 0 && Intervals == 0; }
        }

        public byte[] ToArray()
        {
            var data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(OrionCellularTime.FormatOrionCellularTime(StartTime)));
            data.AddRange(BitConverter.GetBytes(Intervals));
            data.AddRange(BitConverter.GetBytes(MinimumRead));
            data.AddRange(BitConverter.GetBytes(MaximumRead));
            data.AddRange(BitConverter.GetBytes(TotalRead));
            return data.ToArray();
        }

        public override string ToString()
        {
            return IsEmpty ? string.Empty : string.Format(CultureInfo.InvariantCulture, "{0} rates, max {1}, min {2}", Rates.Count, Rates.Max(), Rates.Min());
        }
    }

    /// <summary>
    /// One interval read of an endpoint's profile.
    /// </summary>
    public class OrionProfileRead
    {
        public OrionProfileRead()
        {
            Statuses = new List<StatusIndicator>();
        }

        public bool Valid { get; set; }
        public DateTime? ReadingDate { get; set; }
        public List<StatusIndicator> Statuses { get; set; }
        public uint? Consumption { get; set; }
        public uint? FullReading { get; set; }

        public bool Tamper { get { return Statuses.Contains(StatusIndicator.Tamper); } }
        public bool ReverseFlow { get { return Statuses.Contains(StatusIndicator.ReverseFlow); } }
        public bool Leak { get { return Statuses.Contains(StatusIndicator.Leak); } }
        public bool Programming { get { return Statuses.Contains(StatusIndicator.Program); } }
        public bool DeviceError { get { return !FullReading.HasValue || Statuses.Contains(StatusIndicator.EndpointError); } }

        /// <summary>
        /// Reports count reads of those expected: the days' worth at the interval (minutes), or,
        /// for all of them (negative days), as many as came so far.
        /// </summary>
        internal static void ReportProgress(IProgressReporter reporter, int days, ushort interval, int count)
        {
            reporter.MaxProgress = Math.Max(days < 0 ? 0 : days * 1440 / Math.Max(1, (int)interval), count);
            reporter.Progress = count;
        }

        /// <summary>
        /// The reads with each one's consumption since the read before it (reads newest first).
        /// </summary>
        internal static IList<OrionProfileRead> WithConsumption(IList<OrionProfileRead> reads, uint rollover)
        {
            for (var i = 0; i + 1 < reads.Count; i++)
                reads[i].Consumption = reads[i + 1].FullReading.Value.CalculateConsumption(reads[i].FullReading.Value, rollover);
            return reads;
        }
    }

    /// <summary>
    /// ORION cellular times: seconds since 2000-01-01 00:00:00 UTC, as ORION ME times.
    /// </summary>
    public static class OrionCellularTime
    {
        public static uint FormatOrionCellularTime(DateTime time)
        {
            return (uint)(time.ToUniversalTime() - OrionMeTime.Epoch).TotalSeconds;
        }
    }

    public static class ConsumptionExtensions
    {
        /// <summary>
        /// The usage from this reading to a later one, through the register's rollover.
        /// </summary>
        public static uint CalculateConsumption(this uint previous, uint current, uint rollover)
        {
            return current >= previous ? current - previous : rollover - previous + current;
        }
    }
}
