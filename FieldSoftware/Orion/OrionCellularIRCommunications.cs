/*
 * Wraps the IR requests of ORION cellular endpoints: two interfaces for the two endpoint
 * generations, one class that implements both, a receiver for network-test status lines, and a V5
 * subclass. Every request goes through the private Get and Set helpers to OrionIRExchange.Request
 * on the one communications channel, which is the only state the objects keep. Get asks for a
 * minimum reply length, and Set reads the reply's first byte as a SetResponse. Interval history is
 * fetched page by page, and a bootload sends numbered 64-byte blocks followed by an end message. A
 * StringStatusReceiver is handed out only after the endpoint accepts a transmit or listener
 * request, and it then polls for status lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// Implemented by StringStatusReceiver, which is returned only when the endpoint accepted
    /// request 0x67 or 0x68.
    /// </summary>
    public interface IStatusStringReceiver
    {
        /// <summary>
        /// The endpoint's next status line; null when it sent none in time.
        /// </summary>
        string Receive();
    }

    /// <summary>
    /// Filled by GetEncoderConfiguration from the unit's last reading time, which arrives as
    /// OrionMeTime seconds.
    /// </summary>
    public class EncoderConfiguration
    {
        public DateTime LastReading { get; set; }
    }

    /// <summary>
    /// SetProfileTimings sends both values as uint32, interval first and then slot.
    /// </summary>
    public class ProfileTimings
    {
        public uint ProfileInterval { get; set; }
        public uint TimeSlot { get; set; }
    }

    /// <summary>
    /// Reads from GetIntervalHistory; unlike the CE profile reads, their Statuses are filled from
    /// each record's status bits.
    /// </summary>
    public class OrionCellularProfileRead : OrionProfileRead
    {
    }

    /// <summary>
    /// GetExtendedStatus and ForceNetworkTransmit have different return types here than in the V5
    /// interface, so the class implements one of each explicitly.
    /// </summary>
    public interface IOrionCellularIRCommunications
    {
        string GetSerialNumber(Unit unit = Unit.A);
        uint GetCurrentReading(Unit unit = Unit.A);
        string GetFirmwareVersion();
        string GetHardwareVersion();
        EncoderConfiguration GetEncoderConfiguration(Unit unit);
        CellularExtendedStatus GetExtendedStatus(Unit unit = Unit.A);
        NetworkType GetNetworkType();
        IDictionary<string, string> GetModemProperties();
        OperatingMode GetOperatingMode();
        SetResponse SetOperatingMode(OperatingMode mode);
        SetResponse ForceRead(Unit unit);
        SetResponse Reset();
        uint GetProductCode();
        void Bootload(BootloaderFile file, IProgressReporter reporter, IList<Error> errors);
        StringStatusReceiver ForceNetworkTransmit();
        IEnumerable<OrionCellularProfileRead> GetIntervalHistory(Unit unit, int days, ushort interval, IProgressReporter reporter);
        SetResponse ClearIntervalHistory(Unit unit);
        SetResponse SetProfileTimings(ProfileTimings timings);
    }

    /// <summary>
    /// Bootload called through this interface records its failures as ErrorType.Fatal; Dispose in
    /// the implementing class does nothing.
    /// </summary>
    public interface IOrionCellularV5IRCommunications : IDisposable
    {
        string GetSerialNumber(Unit unit);
        string GetFirmwareVersion();
        uint GetCurrentReading(Unit unit);
        OperatingMode GetOperatingMode();
        Status GetExtendedStatus(Unit unit);
        DateTime GetCurrentTime();
        DateTime? GetLastCommunicationTime();
        SetResponse SetCurrentReading(Unit unit, uint reading);
        SetResponse SetExtendedStatus(Status status, Unit unit);
        SetResponse ForceRead(Unit unit);
        SetResponse SetOperatingMode(OperatingMode mode);
        SetResponse SetNetworkRegistrationTimeout(ushort seconds);
        SetResponse SetCurrentTime(DateTime time);
        SetResponse SetMeterMode(MeterMode mode);
        IStatusStringReceiver GetNetworkTestListener();
        IStatusStringReceiver ForceNetworkTransmit();
        SetResponse SetNetworkPowerStatus(ModemPowerStatus status);
        ModemPowerStatus GetNetworkPowerStatus();
        uint GetProductCode();
        byte[] GetUniqueIdentifier();
        SetResponse SoftReset();
        void Bootload(BootloaderFile file, IProgressReporter reporter, IList<Error> errors);
        SetResponse SetSerialNumber(uint serialNumber);
        SetResponse SetPrimaryBatteryCalibration(short offset);
        SetResponse SetSecondaryBatteryCalibration(short offset);
        SetResponse SetTemperatureCalibration(short offset);
        SetResponse SetRadioFrequencyCalibration(sbyte offset);
        SetResponse SetHardwareVersion(string version);
        IEnumerable<OrionCellularProfileRead> GetIntervalHistory(Unit unit, int days, ushort interval, IProgressReporter reporter);
        SetResponse ClearIntervalHistory(Unit unit);
        SetResponse SetProfileTimings(ProfileTimings timings);
    }

    /// <summary>
    /// The requests an ORION cellular endpoint shares with the ME over the OrionMeIRRequest
    /// framing, with texts as ASCII:
    ///   0x41 serial [unit] → uint32, 0x42 reading [unit] → uint32, 0x44 mode, 0x45 set mode [mode],
    ///   0x46 extended status [unit], 0x47 set extended status [unit][type][status], 0x48 set reading [unit][uint32],
    ///   0x4B time, 0x4C set time, 0x4D force read [unit], 0x58 clear history [unit],
    ///   0x60 firmware version → text, 0x61 hardware version → text, 0x62 last reading time [unit] → uint32,
    ///   0x63 network type → [type], 0x64 modem properties → text "key=value" lines, 0x65 reset,
    ///   0x66 product code → uint32, 0x67 force network transmit, 0x68 network test listener,
    ///   0x69 next status line → text (empty: none yet), 0x6A registration timeout [uint16],
    ///   0x6B meter mode [mode], 0x6C set modem power [status], 0x6D modem power → [status],
    ///   0x6E unique identifier → bytes, 0x6F soft reset, 0x70 serial [uint32], 0x71/0x72 battery
    ///   calibration [int16], 0x73 temperature calibration [int16], 0x75 frequency calibration [sbyte],
    ///   0x76 hardware version [text], 0x77 last communication time → uint32 (0: never),
    ///   0x78 profile timings [uint32 interval][uint32 slot], 0x79 interval history [unit][uint16 offset]
    ///   → [count] count × (uint32 time, uint32 reading, uint32 status bits), 0x7A bootloader block [uint16 index][data],
    ///   0x7D bootloader end [uint32 length][uint32 byte sum][version text] (the endpoint restarts on the new firmware)
    /// </summary>
    public class OrionCellularIRCommunications : IOrionCellularIRCommunications, IOrionCellularV5IRCommunications
    {
        /// <summary>
        /// The only field; every request and reply goes through it.
        /// </summary>
        private readonly ISuspendedCommunications communications;

        public OrionCellularIRCommunications(ISuspendedCommunications communications)
        {
            this.communications = communications;
        }

        /// <summary>
        /// The uint32 is returned as decimal text; for example, reply bytes 39 30 00 00 give
        /// "12345" on a little-endian host.
        /// </summary>
        public string GetSerialNumber(Unit unit = Unit.A) { return BitConverter.ToUInt32(Get(0x41, 4, (byte)unit), 0).ToString(); }
        public uint GetCurrentReading(Unit unit = Unit.A) { return BitConverter.ToUInt32(Get(0x42, 4, (byte)unit), 0); }
        public string GetFirmwareVersion() { return Text(0x60); }
        public string GetHardwareVersion() { return Text(0x61); }
        public EncoderConfiguration GetEncoderConfiguration(Unit unit) { return new EncoderConfiguration { LastReading = OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(Get(0x62, 4, (byte)unit), 0)) }; }
        public NetworkType GetNetworkType() { return (NetworkType)Get(0x63, 1)[0]; }
        public OperatingMode GetOperatingMode() { return (OperatingMode)Get(0x44, 1)[0]; }
        public SetResponse SetOperatingMode(OperatingMode mode) { return Set(0x45, (byte)mode); }
        public SetResponse ForceRead(Unit unit) { return Set(0x4D, (byte)unit); }
        public SetResponse Reset() { return Set(0x65); }
        public uint GetProductCode() { return BitConverter.ToUInt32(Get(0x66, 4), 0); }
        public DateTime GetCurrentTime() { return OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(Get(0x4B, 4), 0)); }
        /// <summary>
        /// Sends the time as whole seconds since OrionMeTime.Epoch, after converting it to UTC.
        /// </summary>
        public SetResponse SetCurrentTime(DateTime time) { return Set(0x4C, BitConverter.GetBytes((uint)(time.ToUniversalTime() - OrionMeTime.Epoch).TotalSeconds)); }
        public SetResponse SetCurrentReading(Unit unit, uint reading) { return Set(0x48, OrionIRExchange.Join(new[] { (byte)unit }, BitConverter.GetBytes(reading))); }
        /// <summary>
        /// The payload is the unit, then the endpoint type byte, then the status's raw Data bytes.
        /// </summary>
        public SetResponse SetExtendedStatus(Status status, Unit unit) { return Set(0x47, OrionIRExchange.Join(new[] { (byte)unit, (byte)status.EndpointType }, status.Data)); }
        public SetResponse SetNetworkRegistrationTimeout(ushort seconds) { return Set(0x6A, BitConverter.GetBytes(seconds)); }
        public SetResponse SetMeterMode(MeterMode mode) { return Set(0x6B, (byte)mode); }
        public SetResponse SetNetworkPowerStatus(ModemPowerStatus status) { return Set(0x6C, (byte)status); }
        public ModemPowerStatus GetNetworkPowerStatus() { return (ModemPowerStatus)Get(0x6D, 1)[0]; }
        /// <summary>
        /// Any reply of one or more bytes is returned whole as the identifier.
        /// </summary>
        public byte[] GetUniqueIdentifier() { return Get(0x6E, 1); }
        public SetResponse SoftReset() { return Set(0x6F); }
        public SetResponse SetSerialNumber(uint serialNumber) { return Set(0x70, BitConverter.GetBytes(serialNumber)); }
        public SetResponse SetPrimaryBatteryCalibration(short offset) { return Set(0x71, BitConverter.GetBytes(offset)); }
        public SetResponse SetSecondaryBatteryCalibration(short offset) { return Set(0x72, BitConverter.GetBytes(offset)); }
        public SetResponse SetTemperatureCalibration(short offset) { return Set(0x73, BitConverter.GetBytes(offset)); }
        public SetResponse SetRadioFrequencyCalibration(sbyte offset) { return Set(0x75, (byte)offset); }
        public SetResponse SetHardwareVersion(string version) { return Set(0x76, Encoding.ASCII.GetBytes(version)); }
        public SetResponse ClearIntervalHistory(Unit unit) { return Set(0x58, (byte)unit); }
        public SetResponse SetProfileTimings(ProfileTimings timings) { return Set(0x78, OrionIRExchange.Join(BitConverter.GetBytes(timings.ProfileInterval), BitConverter.GetBytes(timings.TimeSlot))); }

        /// <summary>
        /// Zero means the endpoint has never communicated, so it becomes null rather than the
        /// epoch.
        /// </summary>
        public DateTime? GetLastCommunicationTime()
        {
            var seconds = BitConverter.ToUInt32(Get(0x77, 4), 0);
            return seconds == 0 ? (DateTime?)null : OrionMeTime.ToOrionMeTime(seconds);
        }

        /// <summary>
        /// Both GetExtendedStatus methods read the same reply: its first byte is the endpoint type,
        /// and Tail gives the remaining status bytes.
        /// </summary>
        CellularExtendedStatus IOrionCellularIRCommunications.GetExtendedStatus(Unit unit)
        {
            var data = Get(0x46, 1, (byte)unit);
            return new CellularExtendedStatus((EndpointType)data[0], Tail(data));
        }

        public Status GetExtendedStatus(Unit unit)
        {
            var data = Get(0x46, 1, (byte)unit);
            return Status.Create((EndpointType)data[0], Tail(data));
        }

        /// <summary>
        /// Only lines with '=' after at least one character are kept, split at the first '='; a
        /// repeated key keeps its last value.
        /// </summary>
        public IDictionary<string, string> GetModemProperties()
        {
            var properties = new Dictionary<string, string>();
            foreach (var line in Text(0x64).Split('\n'))
            {
                var separator = line.IndexOf('=');
                if (separator > 0)
                    properties[line.Substring(0, separator)] = line.Substring(separator + 1);
            }
            return properties;
        }

        /// <summary>
        /// Returns null when the endpoint refuses, so callers must check before calling Receive.
        /// </summary>
        public StringStatusReceiver ForceNetworkTransmit()
        {
            return Set(0x67) == SetResponse.Success ? new StringStatusReceiver(this) : null;
        }

        /// <summary>
        /// Explicit because this interface returns IStatusStringReceiver; it returns the same
        /// object or null.
        /// </summary>
        IStatusStringReceiver IOrionCellularV5IRCommunications.ForceNetworkTransmit()
        {
            return ForceNetworkTransmit();
        }

        public IStatusStringReceiver GetNetworkTestListener()
        {
            return Set(0x68) == SetResponse.Success ? new StringStatusReceiver(this) : null;
        }

        /// <summary>
        /// Pages back from offset 0, newest first. Each reply's first byte is its record count, and
        /// the offset advances by that count, so pages of 20 are read at offsets 0, 20, 40 and so
        /// on. Paging stops on an empty page, on cancellation, or at the first read older than days
        /// before now.
        /// </summary>
        public IEnumerable<OrionCellularProfileRead> GetIntervalHistory(Unit unit, int days, ushort interval, IProgressReporter reporter)
        {
            var reads = new List<OrionCellularProfileRead>();
            var oldest = DateTime.UtcNow.AddDays(-days);
            for (ushort offset = 0; !reporter.Canceled; )
            {
                var data = Get(0x79, 1, OrionIRExchange.Join(new[] { (byte)unit }, BitConverter.GetBytes(offset)));
                if (data[0] == 0)
                    break;
                // A record is 12 bytes: time at 1+12i, reading at 5+12i and status at 9+12i. The
                // bound 13+12i ≤ length keeps record i inside the reply; for example, a 241-byte
                // reply holds 20 records.
                for (var i = 0; i < data[0] && 13 + i * 12 <= data.Length; i++)
                {
                    var read = new OrionCellularProfileRead { ReadingDate = OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(data, 1 + i * 12)), FullReading = BitConverter.ToUInt32(data, 5 + i * 12), Valid = true };
                    // Only 32 status bits are sent, so only the indicators in the low 32 bits of
                    // StatusIndicator can appear.
                    var statuses = (StatusIndicator)BitConverter.ToUInt32(data, 9 + i * 12);
                    read.Statuses.AddRange(Status.Indicators(statuses));
                    // Relies on the newest-first order: the first read older than the cutoff ends
                    // the history without being added.
                    if (read.ReadingDate < oldest)
                        return reads;
                    reads.Add(read);
                }
                offset += data[0];
                // Progress counts reads, not pages.
                reporter.Progress = reads.Count;
            }
            return reads;
        }

        /// <summary>
        /// Sends the package's data in blocks of 64 bytes, reporting progress, then its length, byte
        /// sum and FirmwareVersion; a refused block, or an image the endpoint finds wrong, ends the
        /// load with an error (Fatal for the LTE upgrade, which stops at those).
        /// </summary>
        public void Bootload(BootloaderFile file, IProgressReporter reporter, IList<Error> errors)
        {
            Bootload(file, reporter, errors, ErrorType.Error);
        }

        void IOrionCellularV5IRCommunications.Bootload(BootloaderFile file, IProgressReporter reporter, IList<Error> errors)
        {
            Bootload(file, reporter, errors, ErrorType.Fatal);
        }

        /// <summary>
        /// Copies the image from position 0 because file.Data is one stream kept for the file's
        /// life, and an earlier read would leave it at its end.
        /// </summary>
        private void Bootload(BootloaderFile file, IProgressReporter reporter, IList<Error> errors, ErrorType failure)
        {
            var data = new MemoryStream();
            file.Data.Position = 0;
            file.Data.CopyTo(data);
            var bytes = data.ToArray();
            reporter.Style = ProgressStyle.Block;
            // The block count rounds up; for example, 1000 bytes give (1000+63)/64 = 16 blocks,
            // and the last one holds 1000 − 15×64 = 40 bytes.
            reporter.MaxProgress = (bytes.Length + 63) / 64;
            for (ushort index = 0; index * 64 < bytes.Length; index++)
            {
                var block = new byte[Math.Min(64, bytes.Length - index * 64)];
                Array.Copy(bytes, index * 64, block, 0, block.Length);
                // Each block is sent as its uint16 index followed by its data. The first refused
                // block records the error and stops, so no end message is sent.
                if (Set(0x7A, OrionIRExchange.Join(BitConverter.GetBytes(index), block)) != SetResponse.Success)
                {
                    errors.Add(new Error(failure, "The endpoint refused firmware block " + index + "."));
                    return;
                }
                reporter.Progress = index + 1;
            }
            // The plain sum of every byte; for example, bytes 1, 2 and 255 give 258.
            var sum = (uint)bytes.Sum(item => item);
            // Without a FirmwareVersion property, Get<string> returns null and an empty version
            // text is sent.
            if (Set(0x7D, OrionIRExchange.Join(BitConverter.GetBytes(bytes.Length), BitConverter.GetBytes(sum), Encoding.ASCII.GetBytes(file.Get<string>("FirmwareVersion") ?? string.Empty))) != SetResponse.Success)
                errors.Add(new Error(failure, "The endpoint refused the firmware image."));
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// An empty reply means the endpoint has no line yet; null tells Receive to keep polling.
        /// </summary>
        internal string NextStatusLine()
        {
            var line = Text(0x69);
            return line.Length == 0 ? null : line;
        }

        /// <summary>
        /// Drops the endpoint type byte; callers ask Get for at least one byte, so a tail of zero
        /// length is possible, but not a negative one.
        /// </summary>
        private static byte[] Tail(byte[] data)
        {
            var tail = new byte[data.Length - 1];
            Array.Copy(data, 1, tail, 0, tail.Length);
            return tail;
        }

        /// <summary>
        /// Minimum length 0, so an empty reply gives an empty string.
        /// </summary>
        private string Text(byte messageType)
        {
            return Encoding.ASCII.GetString(Get(messageType, 0));
        }

        private byte[] Get(byte messageType, int minimumLength, params byte[] payload)
        {
            return OrionIRExchange.Request(communications, messageType, minimumLength, payload);
        }

        /// <summary>
        /// Unlike OrionCeIRCommunications, a refusal is returned rather than thrown, so callers
        /// compare the result with Success.
        /// </summary>
        private SetResponse Set(byte messageType, params byte[] payload)
        {
            return (SetResponse)OrionIRExchange.Request(communications, messageType, 1, payload)[0];
        }
    }

    /// <summary>
    /// The status lines of a network test, asked for one at a time, for 5 s at most each.
    /// </summary>
    public class StringStatusReceiver : IStatusStringReceiver
    {
        private readonly OrionCellularIRCommunications communications;

        internal StringStatusReceiver(OrionCellularIRCommunications communications)
        {
            this.communications = communications;
        }

        /// <summary>
        /// Polls every 250 ms and returns the first line, or null once about 5 s have passed; the
        /// last poll can start just before the limit.
        /// </summary>
        public string Receive()
        {
            var started = DateTime.UtcNow;
            string line;
            while ((line = communications.NextStatusLine()) == null && (DateTime.UtcNow - started).TotalSeconds < 5)
                System.Threading.Thread.Sleep(250);
            return line;
        }
    }

    /// <summary>
    /// An ORION Cellular V5 (LTE) endpoint: the cellular requests.
    /// </summary>
    public class OrionCellularV5IRCommunications : OrionCellularIRCommunications
    {
        /// <summary>
        /// Adds nothing: V5 endpoints use the same requests, and through
        /// IOrionCellularV5IRCommunications a failed bootload is reported as Fatal.
        /// </summary>
        public OrionCellularV5IRCommunications(ISuspendedCommunications communications) : base(communications)
        {
        }
    }
}
