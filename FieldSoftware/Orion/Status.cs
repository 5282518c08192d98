/*
 * Decodes and keeps an endpoint's status bytes. Status copies the bytes into a zero-padded array
 * whose minimum length each subclass sets, and the subclasses read fixed offsets in it. Create
 * picks the subclass from the endpoint type. ToArray and Parse convert to and from the kept form,
 * which puts the endpoint type after the first status byte. CeStatus reads a single status byte
 * with its own bit layout instead of the 64-bit indicator word. EndpointTypeExtensions sorts
 * endpoint types into gas, cellular and encoder groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// An endpoint's (extended) status as it sends it: the endpoint type, then the status bytes,
    /// little-endian (kept, ToArray, as the first status byte, the endpoint type, the rest):
    ///   [0-7] indicator bits (StatusIndicator)  [8] dials  [9] flags (bit 0: dual)
    ///   gas   [10] drive circle index  [11-14] rollover  [15-16] counter numerator
    ///         [17-18] counter denominator  [19] meter direction
    ///   ELCD  [10] meter size and type  [11] unit of measure  [12] encoder error (0xFF: unknown)
    /// Bytes an endpoint leaves out read as 0.
    /// </summary>
    public class Status
    {
        /// <summary>
        /// Offsets into data, which holds the status bytes without the endpoint type; bytes 0 to 7
        /// form the 64-bit indicator word read by HasIndicator and SetIndicator.
        /// </summary>
        protected const int DialsIndex = 8;
        protected const int FlagsIndex = 9;
        protected const int SpecificIndex = 10;

        private readonly byte[] data;

        /// <summary>
        /// MinimumLength is virtual and is read here in the base constructor, which still calls the
        /// subclass override. Each override returns a constant, so a GasExtendedStatus built from
        /// 12 bytes gets a 20-byte array with bytes 12 to 19 zero. A null data fails at
        /// data.Length.
        /// </summary>
        public Status(EndpointType endpointType, byte[] data)
        {
            EndpointType = endpointType;
            this.data = new byte[Math.Max(data.Length, MinimumLength)];
            Array.Copy(data, this.data, data.Length);
        }

        /// <summary>
        /// At least 10, so the 8-byte indicator word and the dials and flags bytes can always be
        /// read, even from an empty array.
        /// </summary>
        protected virtual int MinimumLength
        {
            get { return SpecificIndex; }
        }

        public EndpointType EndpointType { get; protected set; }

        /// <summary>
        /// The status of an endpoint of this type, as the class of its kind.
        /// </summary>
        public static Status Create(EndpointType endpointType, byte[] data)
        {
            // Gas types are tested first, so a gas type goes to GasExtendedStatus whatever the
            // switch below lists; any type not listed falls through to MeStatus.
            if (endpointType.IsGas())
                return new GasExtendedStatus(endpointType, data);
            switch (endpointType)
            {
                case EndpointType.RTR:
                case EndpointType.RTRDiagnostic:
                    return new RTRStatus(endpointType, data);
                case EndpointType.ELCD:
                case EndpointType.ELCDTDiagnostic:
                    return new ELCDExtendedStatus(endpointType, data);
                case EndpointType.AmcoAde:
                case EndpointType.ModbusAde:
                case EndpointType.AmhersAde:
                    return new ADEExtendedStatus(endpointType, data);
            }
            return new MeStatus(endpointType, data);
        }

        /// <summary>
        /// A status kept as ToArray gives it: one byte is an ORION CE status, more the first
        /// status byte, the endpoint type and the rest.
        /// </summary>
        public static Status Parse(byte[] data)
        {
            // One byte is the form CeStatus.ToArray gives, and it comes back as a plain CeStatus
            // of type Ce. Otherwise byte 1 is the endpoint type and is cut out, so [s0, T, s1, s2]
            // becomes type T with status bytes [s0, s1, s2]. An empty array fails reading data[1].
            if (data.Length == 1)
                return new CeStatus(EndpointType.Ce, data);
            return Create((EndpointType)data[1], new[] { data[0] }.Concat(data.Skip(2)).ToArray());
        }

        public virtual bool Tamper
        {
            get { return HasIndicator(StatusIndicator.Tamper); }
            set { SetIndicator(StatusIndicator.Tamper, value); }
        }

        public bool NoUsage
        {
            // Goes through GetIndicators rather than HasIndicator, so a CeStatus, which overrides
            // GetIndicators, answers from its own bit 0x02.
            get { return GetIndicators().Contains(StatusIndicator.NoUsage); }
        }

        public bool IsDual
        {
            get { return (data[FlagsIndex] & 0x01) != 0; }
        }

        public virtual int EstimatedDials
        {
            // A dials byte of 0, which is also what padding gives when the endpoint leaves it out,
            // counts as 6 dials.
            get { return data[DialsIndex] == 0 ? 6 : data[DialsIndex]; }
        }

        public uint EstimatedRollover
        {
            // Computed in double and cast, so 6 dials give 10^6 = 1000000.
            get { return (uint)Math.Pow(10, EstimatedDials); }
        }

        public virtual IEnumerable<StatusIndicator> GetIndicators()
        {
            // Reads bytes 0 to 7 as one 64-bit word and lets Indicators split it into members.
            return Indicators((StatusIndicator)BitConverter.ToUInt64(data, 0));
        }

        /// <summary>
        /// The indicators whose bits are set, each value once (an alias is not given twice).
        /// </summary>
        public static IEnumerable<StatusIndicator> Indicators(StatusIndicator bits)
        {
            // Enum.GetValues lists each name, so two names sharing a value give that value twice,
            // and Distinct keeps one. A member is included when any of its bits is set; a member
            // whose value is 0 is never included.
            return Enum.GetValues(typeof(StatusIndicator)).Cast<StatusIndicator>().Distinct().Where(indicator => (bits & indicator) != 0);
        }

        public string GetEndpointTypeString(uint serialNumber)
        {
            return EndpointType.ToString();
        }

        /// <summary>
        /// Moves the endpoint type in after the first status byte, the form Parse reverses. The
        /// constructor's padding is included, so a plain Status gives at least 11 bytes.
        /// </summary>
        public virtual byte[] ToArray()
        {
            return new[] { data[0], (byte)EndpointType }.Concat(data.Skip(1)).ToArray();
        }

        /// <summary>
        /// The status bytes as the endpoint takes them (after its type).
        /// </summary>
        internal byte[] Data
        {
            // A copy, so a caller changing the returned array cannot change this status.
            get { return (byte[])data.Clone(); }
        }

        protected bool HasIndicator(StatusIndicator indicator)
        {
            // True when any bit of the given indicator is set in the word.
            return (BitConverter.ToUInt64(data, 0) & (ulong)indicator) != 0;
        }

        public void SetIndicator(StatusIndicator indicator, bool value)
        {
            // Reads the whole 8-byte word, changes the bits, then writes all 8 bytes back. Bytes
            // from 8 on are left as they were.
            var bits = BitConverter.ToUInt64(data, 0);
            bits = value ? bits | (ulong)indicator : bits & ~(ulong)indicator;
            Array.Copy(BitConverter.GetBytes(bits), data, 8);
        }

        protected byte this[int index]
        {
            // Indexes the padded array, so an index past its end throws as any array access would.
            get { return data[index]; }
            set { data[index] = value; }
        }

        protected uint ReadUInt32(int index)
        {
            return BitConverter.ToUInt32(data, index);
        }

        protected ushort ReadUInt16(int index)
        {
            return BitConverter.ToUInt16(data, index);
        }

        protected void Write(int index, byte[] value)
        {
            // Fails if the value runs past the array's end. The subclass setters write only inside
            // their own MinimumLength.
            Array.Copy(value, 0, data, index, value.Length);
        }
    }

    public class RTRStatus : Status
    {
        public RTRStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }

        public bool Leak
        {
            get { return HasIndicator(StatusIndicator.Leak); }
        }
    }

    public class MeStatus : Status
    {
        public MeStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }

        public bool Programmed
        {
            get { return HasIndicator(StatusIndicator.Program); }
        }

        public bool LowBattery
        {
            get { return HasIndicator(StatusIndicator.LowBattery); }
        }
    }

    public class ADEStatus : Status
    {
        public ADEStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }

        public bool Leak
        {
            get { return HasIndicator(StatusIndicator.Leak); }
        }

        public bool ReverseFlow
        {
            get { return HasIndicator(StatusIndicator.ReverseFlow); }
        }

        public bool EncoderError
        {
            get { return HasIndicator(StatusIndicator.EncoderError); }
        }
    }

    public class GasStatus : Status
    {
        public GasStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }

        public bool CoveralRemoval
        {
            get { return HasIndicator(StatusIndicator.CoverRemoval); }
            set { SetIndicator(StatusIndicator.CoverRemoval, value); }
        }

        public bool ReverseFlow
        {
            get { return HasIndicator(StatusIndicator.ReverseFlow); }
        }
    }

    public class GasExtendedStatus : GasStatus
    {
        public GasExtendedStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }

        protected override int MinimumLength
        {
            // Covers bytes 10 to 19, up to the meter direction at SpecificIndex + 9.
            get { return SpecificIndex + 10; }
        }

        public byte DriveCircleIndex
        {
            get { return this[SpecificIndex]; }
            set { this[SpecificIndex] = value; }
        }

        public uint Rollover
        {
            // Bytes 11 to 14; the setter writes back the same four bytes.
            get { return ReadUInt32(SpecificIndex + 1); }
            set { Write(SpecificIndex + 1, BitConverter.GetBytes(value)); }
        }

        public ushort CounterNumerator
        {
            // Bytes 15 to 16; CounterDenominator follows at 17 to 18.
            get { return ReadUInt16(SpecificIndex + 5); }
            set { Write(SpecificIndex + 5, BitConverter.GetBytes(value)); }
        }

        public ushort CounterDenominator
        {
            get { return ReadUInt16(SpecificIndex + 7); }
            set { Write(SpecificIndex + 7, BitConverter.GetBytes(value)); }
        }

        public MeterDirection MeterDirection
        {
            get { return (MeterDirection)this[SpecificIndex + 9]; }
            set { this[SpecificIndex + 9] = (byte)value; }
        }
    }

    public class ELCDStatus : Status
    {
        public ELCDStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }

        protected override int MinimumLength
        {
            // Covers bytes 10 to 12, up to the encoder error byte at SpecificIndex + 2.
            get { return SpecificIndex + 3; }
        }

        public bool? EncoderError
        {
            // 0xFF reads as unknown (null), 0 as no error, and any other value as an error. A byte
            // the endpoint left out is padding 0, so it reads as false, not null.
            get { return this[SpecificIndex + 2] == 0xFF ? (bool?)null : this[SpecificIndex + 2] != 0; }
        }

        public bool BadEncoder
        {
            // An unknown encoder state (null) counts as no bad encoder.
            get { return EncoderError == true; }
        }

        public bool Leak
        {
            get { return HasIndicator(StatusIndicator.Leak); }
        }

        public bool ReverseFlow
        {
            get { return HasIndicator(StatusIndicator.ReverseFlow); }
        }
    }

    public class ELCDExtendedStatus : ELCDStatus
    {
        public ELCDExtendedStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }

        public int? Dials
        {
            // Unlike EstimatedDials, a dials byte of 0 gives null here instead of 6.
            get { return this[DialsIndex] == 0 ? (int?)null : this[DialsIndex]; }
        }

        public MeterSizeAndType MeterSizeAndType
        {
            get { return (MeterSizeAndType)this[SpecificIndex]; }
        }

        /// <summary>
        /// Each of these tests one named bit of the 64-bit indicator word, not a byte of the
        /// ELCD-specific area.
        /// </summary>
        public bool EncoderEndOfLife { get { return HasIndicator(StatusIndicator.EseriEOL); } }
        public bool EncoderProgrammed { get { return HasIndicator(StatusIndicator.EseriPA); } }
        public bool EncoderRemoval { get { return HasIndicator(StatusIndicator.E2_Re); } }
        public bool EncoderTamper { get { return HasIndicator(StatusIndicator.MagTmp); } }
        public bool EncoderTemperature { get { return HasIndicator(StatusIndicator.E3); } }

        public byte UnitOfMeasure
        {
            // Byte 11, passed on as the raw byte without decoding.
            get { return this[SpecificIndex + 1]; }
        }
    }

    public class ADEExtendedStatus : ADEStatus
    {
        public ADEExtendedStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }

        public int? Dials
        {
            // As in ELCDExtendedStatus, a dials byte of 0 gives null.
            get { return this[DialsIndex] == 0 ? (int?)null : this[DialsIndex]; }
        }
    }

    public class CellularExtendedStatus : Status
    {
        public CellularExtendedStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }
    }

    /// <summary>
    /// An ORION CE endpoint's status: [0] status bits (0x01 tamper, 0x02 no usage, 0x04 low
    /// battery, 0x08 leak, 0x10 reverse flow); a gas endpoint adds [1-4] rollover, [5-6] counter
    /// numerator, [7-8] counter denominator.
    /// </summary>
    public class CeStatus : Status
    {
        /// <summary>
        /// Indexed by bit position in status byte 0, from bit 0 (0x01) Tamper to bit 4 (0x10)
        /// ReverseFlow; GetIndicators relies on this order.
        /// </summary>
        private static readonly StatusIndicator[] Bits = { StatusIndicator.Tamper, StatusIndicator.NoUsage, StatusIndicator.LowBattery, StatusIndicator.LeakDetected, StatusIndicator.ReverseFlow };

        public CeStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }

        public static CeStatus Create(EndpointType endpointType, byte[] data)
        {
            // Gas types get CeGasStatus so that the rollover and counter bytes can be read.
            return endpointType.IsGas() ? new CeGasStatus(endpointType, data) : new CeStatus(endpointType, data);
        }

        /// <summary>
        /// Stays 0 until UpdateFromSerialNumber is called.
        /// </summary>
        public uint SerialNumber { get; private set; }

        public override int EstimatedDials
        {
            get { return 6; }
        }

        public override bool Tamper
        {
            get { return (this[0] & (byte)EndpointTypeCE01Status.Orion_CE_80000001_Tamper) != 0; }
            // Sets or clears only bit 0x01 of byte 0 and leaves the other bits as they were.
            set { this[0] = (byte)(value ? this[0] | (byte)EndpointTypeCE01Status.Orion_CE_80000001_Tamper : this[0] & ~(byte)EndpointTypeCE01Status.Orion_CE_80000001_Tamper); }
        }

        /// <summary>
        /// The status byte, as it is kept and unloaded.
        /// </summary>
        public override byte[] ToArray()
        {
            // Only byte 0 is returned, and a one-byte array is exactly what Status.Parse takes as
            // a CE status.
            return new[] { this[0] };
        }

        /// <summary>
        /// Takes the serial number that the endpoint answered along with this status.
        /// </summary>
        public void UpdateFromSerialNumber(uint serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public bool Leak
        {
            get { return (this[0] & 0x08) != 0; }
        }

        public bool ReverseFlow
        {
            get { return (this[0] & 0x10) != 0; }
        }

        /// <summary>
        /// The encoder's weak magnet or no movement bit.
        /// </summary>
        public bool EncoderError
        {
            // The mask is 0x20 | 0x40 = 0x60, so either bit alone counts as an error.
            get { return (this[0] & (byte)(EndpointTypeCE01Status.Orion_CE_80000001_Weak_Magnet | EndpointTypeCE01Status.Orion_CE_80000001_No_Movement_Detected)) != 0; }
        }

        public override IEnumerable<StatusIndicator> GetIndicators()
        {
            for (var bit = 0; bit < Bits.Length; bit++)
            {
                // Tests only bits 0 to 4 of byte 0. For example, 0x09 yields Tamper and
                // LeakDetected, while higher bits such as the encoder bits 0x20 and 0x40 yield
                // nothing.
                if ((this[0] & (1 << bit)) != 0)
                    yield return Bits[bit];
            }
        }
    }

    public class CeGasStatus : CeStatus
    {
        public CeGasStatus(EndpointType endpointType, byte[] data) : base(endpointType, data)
        {
        }

        public uint Rollover
        {
            // Bytes 1 to 4. Padding to 10 bytes means a short status reads 0 here instead of
            // failing. ToArray keeps only byte 0, so these values are not part of the kept form.
            get { return ReadUInt32(1); }
        }

        public ushort CounterNumerator
        {
            get { return ReadUInt16(5); }
        }

        public ushort CounterDenominator
        {
            get { return ReadUInt16(7); }
        }
    }

    public static class EndpointTypeExtensions
    {
        public static bool IsCellular(this Status status)
        {
            // Takes a Status, not an EndpointType, and tests the type it carries.
            switch (status.EndpointType)
            {
                case EndpointType.CellularAde:
                case EndpointType.CellularRtr:
                case EndpointType.CellularElect:
                case EndpointType.CellularGas:
                case EndpointType.ORIONCellular:
                case EndpointType.OrionCellularV5:
                    return true;
            }
            return false;
        }

        public static bool IsGas(this EndpointType endpointType)
        {
            switch (endpointType)
            {
                case EndpointType.Gas:
                case EndpointType.GasIAttachment:
                case EndpointType.GasRAttachment:
                case EndpointType.GasRAttachmentDiagnostic:
                case EndpointType.GasITAttachmentR:
                case EndpointType.AmcoGas:
                case EndpointType.AmcoPulseGas:
                case EndpointType.CellularGas:
                case EndpointType.ModbusGas:
                case EndpointType.AmhersGas:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Encoders report the register's own reading, which the endpoint cannot be given.
        /// </summary>
        public static bool CanEditReading(this EndpointType endpointType)
        {
            // A type is editable exactly when RequiresForceRead is false for it.
            return !RequiresForceRead(endpointType);
        }

        public static bool RequiresForceRead(this EndpointType endpointType)
        {
            // The encoder types, whose readings come from the register itself.
            switch (endpointType)
            {
                case EndpointType.ENCT3:
                case EndpointType.ENCTDiagnostic:
                case EndpointType.ELCD:
                case EndpointType.ELCDTDiagnostic:
                case EndpointType.HighResolutionEncoder:
                case EndpointType.HighResolutionEncoderDiagnostic:
                case EndpointType.AmcoAde:
                case EndpointType.ModbusAde:
                case EndpointType.AmhersAde:
                case EndpointType.CellularAde:
                case EndpointType.EspEncoder:
                case EndpointType.MXUEncoder:
                case EndpointType.PlatformEncoder:
                    return true;
            }
            return false;
        }
    }
}
