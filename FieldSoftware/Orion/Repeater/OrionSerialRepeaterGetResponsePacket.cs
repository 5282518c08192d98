using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// The repeater's 123-byte answer to 'G': 'G', the mode ('C' frequency hopping, 'N' narrow band),
    /// the slot count (12), then 12 slots of 10 bytes (see OrionSerialRepeaterEntry). Unused slots
    /// (serial number FF FF FF FF) are left out of Entries.
    /// </summary>
    public class OrionSerialRepeaterGetResponsePacket
    {
        private const int SlotSize = 10;

        public OrionSerialRepeaterGetResponsePacket(byte[] bytes)
        {
            FrequencyHopping = bytes[1] == (byte)'C';
            var entries = new List<OrionSerialRepeaterEntry>();
            for (int i = 0; i < bytes[2]; i++)
            {
                var entry = new OrionSerialRepeaterEntry(bytes, 3 + i * SlotSize);
                if (entry.Transmitter.SerialNumber != OrionSerialRepeaterEntry.EmptySlot)
                    entries.Add(entry);
            }
            Entries = entries;
        }

        public IList<OrionSerialRepeaterEntry> Entries { get; private set; }

        public bool FrequencyHopping { get; private set; }
    }
}
