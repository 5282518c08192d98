/*
 * Holds the bindable state of a cellular endpoint's IR programming screen: identity and version
 * strings, the reading with its digit layout and pressure factor, status texts, the operating
 * mode, and flags for enabling actions, reading and reset. Nearly every property stores into its
 * backing field through the base class's Set. ModemProperties and OperatingModeValue are plain
 * auto-properties that do not.
 */
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class OrionCellularIRProgrammingViewModel : SynchronizedBaseEntity
    {
        private bool actionsEnabled;
        public bool ActionsEnabled 
        {
            get { return actionsEnabled; }
            set { Set(ref actionsEnabled, value); }
        }

        private bool readingReadOnly;
        public bool ReadingReadOnly
        {
            get { return readingReadOnly; }
            set { Set(ref readingReadOnly, value); }
        }

        /// <summary>
        /// Together with ReadingSubCounts this gives the digit layout of the reading; both are
        /// plain integers with no range check here.
        /// </summary>
        private int readingDigits;
        public int ReadingDigits
        {
            get { return readingDigits; }
            set { Set(ref readingDigits, value); }
        }

        private int readingSubCounts;
        public int ReadingSubCounts
        {
            get { return readingSubCounts; }
            set { Set(ref readingSubCounts, value); }
        }

        /// <summary>
        /// A float ratio; the installer presenter in this program uses 1.0 when no drive-circle
        /// scaling applies.
        /// </summary>
        private float pressureFactor;
        public float PressureFactor
        {
            get { return pressureFactor; }
            set { Set(ref pressureFactor, value); }
        }

        private string serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
            set { Set(ref serialNumber, value); }
        }

        private string firmwareVersion;
        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { Set(ref firmwareVersion, value); }
        }

        private string hardwareVersion;
        public string HardwareVersion
        {
            get { return hardwareVersion; }
            set { Set(ref hardwareVersion, value); }
        }

        /// <summary>
        /// Null stands for no reading; as an unsigned value it covers 0 to 4294967295 and cannot
        /// hold a negative count.
        /// </summary>
        private uint? reading;
        public uint? Reading
        {
            get { return reading; }
            set { Set(ref reading, value); }
        }

        private string status;
        public string Status
        {
            get { return status; }
            set { Set(ref status, value); }
        }

        private string networkType;

        public string NetworkType
        {
            get { return networkType; }
            set { Set(ref networkType, value); }
        }

        private string lastCallIn;

        public string LastCallIn
        {
            get { return lastCallIn; }
            set { Set(ref lastCallIn, value); }
        }

        private string lastEncoderRead;

        public string LastEncoderRead
        {
            get { return lastEncoderRead; }
            set { Set(ref lastEncoderRead, value); }
        }

        private bool readEnabled;

        public bool ReadEnabled
        {
            get { return readEnabled; }
            set { Set(ref readEnabled, value); }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        /// <summary>
        /// An auto-property, so assigning a new dictionary or changing its entries does not go
        /// through Set.
        /// </summary>
        public IDictionary<string, string> ModemProperties { get; set; }

        private string operatingMode;
        public string OperatingMode
        {
            get { return operatingMode; }
            set { Set(ref operatingMode, value); }
        }

        /// <summary>
        /// The enum counterpart of the OperatingMode text; the two are set separately, and nothing
        /// in this class keeps them in step.
        /// </summary>
        public OperatingMode OperatingModeValue { get; set; }

        private bool resetVisible;
        public bool ResetVisible
        {
            get { return resetVisible; }
            set { Set(ref resetVisible, value); }
        }
    }
}
