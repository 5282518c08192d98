using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Orion
{
    public interface IOrionCeIRCommunications
    {
        CeStatus GetStatus();
        uint GetSerialNumber(EndpointType endpointType);
        uint GetReading(EndpointType endpointType);
        OperatingMode GetOperatingMode(EndpointType endpointType, uint serialNumber);
        void SetStatus(byte status);
        void SetReading(uint reading, EndpointType endpointType);
        void StartRadio();
        void StopRadio();
        void PauseRadio();
        void StartHighPower(int minutes);
        void SetReadingRatioNumerator(ushort counts);
        void SetReadingRatioDenominator(ushort pulses);
        void SetReadingRollover(uint rollover);
        void SetProfileInterval(ushort minutes);
        ushort GetProfileInterval();
        bool GetProfilingAbility();
        IEnumerable<OrionProfileRead> GetProfileReads(int days, ushort interval, int rollover, IProgressReporter reporter);
    }

    /// <summary>
    /// An ORION CE endpoint in front of the IR head. It speaks the OrionMeIRRequest framing:
    ///   0x10 status                            → [endpoint type][status bytes...]
    ///   0x11 serial number [endpoint type]     → uint32
    ///   0x12 reading [endpoint type]           → uint32
    ///   0x13 operating mode [type][serial u32] → [mode]
    ///   0x14 set status [status byte], 0x15 set reading [uint32][type], 0x16 start radio,
    ///   0x17 stop radio, 0x18 pause radio, 0x19 high power [minutes], 0x1A counter numerator
    ///   [uint16], 0x1B counter denominator [uint16], 0x1C rollover [uint32],
    ///   0x1D set profile interval [uint16]     → each [SetResponse]
    ///   0x1E profile interval                  → uint16 minutes
    ///   0x21 profiling ability                 → [0 / 1]
    ///   0x20 profile reads [offset uint16]     → [count] count × (uint32 UTC time (OrionMeTime), uint32 reading)
    /// A write that the endpoint refuses throws.
    /// </summary>
    public class OrionCeIRCommunications : IOrionCeIRCommunications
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
            var data = OrionIRExchange.Request(communications, StatusRequest, 1);
            var status = new byte[data.Length - 1];
            Array.Copy(data, 1, status, 0, status.Length);
            return CeStatus.Create((EndpointType)data[0], status);
        }

        public uint GetSerialNumber(EndpointType endpointType)
        {
            return BitConverter.ToUInt32(OrionIRExchange.Request(communications, SerialNumberRequest, 4, (byte)endpointType), 0);
        }

        public uint GetReading(EndpointType endpointType)
        {
            return BitConverter.ToUInt32(OrionIRExchange.Request(communications, 0x12, 4, (byte)endpointType), 0);
        }

        public OperatingMode GetOperatingMode(EndpointType endpointType, uint serialNumber)
        {
            return (OperatingMode)OrionIRExchange.Request(communications, 0x13, 1, OrionIRExchange.Join(new[] { (byte)endpointType }, BitConverter.GetBytes(serialNumber)))[0];
        }

        public void SetStatus(byte status)
        {
            Set(0x14, status);
        }

        public void SetReading(uint reading, EndpointType endpointType)
        {
            Set(0x15, OrionIRExchange.Join(BitConverter.GetBytes(reading), new[] { (byte)endpointType }));
        }

        public void StartRadio()
        {
            Set(0x16);
        }

        public void StopRadio()
        {
            Set(0x17);
        }

        public void PauseRadio()
        {
            Set(0x18);
        }

        public void StartHighPower(int minutes)
        {
            Set(0x19, (byte)minutes);
        }

        public void SetReadingRatioNumerator(ushort counts)
        {
            Set(0x1A, BitConverter.GetBytes(counts));
        }

        public void SetReadingRatioDenominator(ushort pulses)
        {
            Set(0x1B, BitConverter.GetBytes(pulses));
        }

        public void SetReadingRollover(uint rollover)
        {
            Set(0x1C, BitConverter.GetBytes(rollover));
        }

        public void SetProfileInterval(ushort minutes)
        {
            Set(0x1D, BitConverter.GetBytes(minutes));
        }

        public ushort GetProfileInterval()
        {
            return BitConverter.ToUInt16(OrionIRExchange.Request(communications, 0x1E, 2), 0);
        }

        public bool GetProfilingAbility()
        {
            return OrionIRExchange.Request(communications, 0x21, 1)[0] != 0;
        }

        /// <summary>
        /// The endpoint's profile, newest first, back to days before now (all of it when days is
        /// negative); each read's consumption is the difference to the read before it, over the rollover.
        /// </summary>
        public IEnumerable<OrionProfileRead> GetProfileReads(int days, ushort interval, int rollover, IProgressReporter reporter)
        {
            var reads = new List<OrionProfileRead>();
            var oldest = days < 0 ? DateTime.MinValue : DateTime.UtcNow.AddDays(-days);
            ushort offset = 0;
            while (!reporter.Canceled)
            {
                var data = OrionIRExchange.Request(communications, 0x20, 1, BitConverter.GetBytes(offset));
                if (data[0] == 0)
                    break;
                for (var i = 0; i < data[0] && 1 + i * 8 + 8 <= data.Length; i++)
                {
                    var read = new OrionProfileRead
                    {
                        ReadingDate = OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(data, 1 + i * 8)),
                        FullReading = BitConverter.ToUInt32(data, 5 + i * 8),
                        Valid = true
                    };
                    if (read.ReadingDate < oldest)
                        return OrionProfileRead.WithConsumption(reads, (uint)rollover);
                    reads.Add(read);
                }
                offset += data[0];
                OrionProfileRead.ReportProgress(reporter, days, interval, reads.Count);
            }
            return OrionProfileRead.WithConsumption(reads, (uint)rollover);
        }

        private void Set(byte messageType, params byte[] payload)
        {
            var response = (SetResponse)OrionIRExchange.Request(communications, messageType, 1, payload)[0];
            if (response != SetResponse.Success)
                throw new ApplicationException(string.Format("The endpoint refused the command (0x{0:X2}).", (byte)response));
        }
    }
}
