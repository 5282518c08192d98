/*
 * Holds the state of one endpoint firmware update: radio mode and status, serial number, firmware
 * file and version, product code, starting readings and an LTE identifier. Four properties store
 * through the base class's Set, while the rest are plain auto-properties.
 */
using CalvaVo.FieldSoftware.Orion;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class FirmwareUpdateState : SynchronizedBaseEntity
    {
        private string firmwareVersionText;
        private OperatingMode radioMode;
        private string radioStatus;
        private string serialNumber;

        public FirmwareUpdateState()
        {
            // ImportData starts empty, but the string fields start null.
            ImportData = string.Empty;
        }

        #region Properties

        public Status ExtendedStatus { get; set; }

        public BootloaderFile FirmwareFile { get; set; }

        public string FirmwareVersionText
        {
            get
            {
                return firmwareVersionText;
            }

            set
            {
                Set(ref firmwareVersionText, value);
                // FirmwareVersionVisible is computed from firmwareVersionText, so any binding on
                // it must be told it may have changed whenever the text is set.
                OnPropertyChanged(nameof(FirmwareVersionVisible));
            }
        }

        public bool FirmwareVersionVisible
        {
            // True for any nonempty text such as "1.2"; false for null or "".
            get { return !string.IsNullOrEmpty(firmwareVersionText); }
        }

        public string ImportData { get; set; }

        public uint ProductCode { get; set; }

        public FirmwareVersion Version { get; set; }

        public OperatingMode RadioMode
        {
            get
            {
                return radioMode;
            }

            set
            {
                Set(ref radioMode, value);
            }
        }

        public string RadioStatus
        {
            get
            {
                return radioStatus;
            }

            set
            {
                Set(ref radioStatus, value);
            }
        }

        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }

            set
            {
                Set(ref serialNumber, value);
            }
        }

        /// <summary>
        /// Like the other auto-properties, these raise no change notification when set.
        /// </summary>
        public uint Unit1StartingReading { get; set; }

        public uint Unit2StartingReading { get; set; }

        public byte[] LTEUniqueIdentifier { get; set; }

        #endregion Properties
    }
}
