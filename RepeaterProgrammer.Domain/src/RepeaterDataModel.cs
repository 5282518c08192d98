using System.Collections.Generic;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    /// <summary>
    /// What a read of the repeater found: its firmware version, serial number, the endpoints it repeats
    /// and whether they hop frequencies.
    /// </summary>
    public class RepeaterDataModel
    {
        public RepeaterDataModel(string firmwareVersion, string serialNumber, IEnumerable<OrionSerialRepeaterEntry> transmitters, bool frequencyHopping)
        {
            RepeaterFirmwareVersion = firmwareVersion;
            RepeaterSerialNumber = serialNumber;
            Transmitters = transmitters;
            IsFrequencyHopping = frequencyHopping;
        }

        public string RepeaterFirmwareVersion { get; private set; }

        public string RepeaterSerialNumber { get; private set; }

        public IEnumerable<OrionSerialRepeaterEntry> Transmitters { get; private set; }

        public bool IsFrequencyHopping { get; private set; }
    }
}
