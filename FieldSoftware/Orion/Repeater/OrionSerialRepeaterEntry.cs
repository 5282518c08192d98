namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// One used slot of the repeater's list (10 bytes in the Get reply): the serial number (4 bytes,
    /// little-endian), the hours since it was last heard (2 bytes, little-endian), 2 unused bytes, CR LF.
    /// </summary>
    public class OrionSerialRepeaterEntry
    {
        /// <summary>
        /// The serial number of an unused slot.
        /// </summary>
        public const uint EmptySlot = 0xFFFFFFFF;

        public OrionSerialRepeaterEntry(byte[] bytes, int offset)
        {
            Transmitter = new OrionSerialRepeaterTransmitterInfoDataModel
            {
                SerialNumber = ReadUInt32(bytes, offset),
                Timeout = bytes[offset + 4] | (bytes[offset + 5] << 8)
            };
        }

        public OrionSerialRepeaterTransmitterInfoDataModel Transmitter { get; private set; }

        internal static uint ReadUInt32(byte[] bytes, int offset)
        {
            return (uint)(bytes[offset] | (bytes[offset + 1] << 8) | (bytes[offset + 2] << 16) | (bytes[offset + 3] << 24));
        }
    }
}
