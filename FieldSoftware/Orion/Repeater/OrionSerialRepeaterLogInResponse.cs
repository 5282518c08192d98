namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// The repeater's 10-byte answer to a wake-up: the command letter, major, minor and build version as
    /// ASCII digits, the serial number (4 bytes, little-endian), CR LF.
    /// </summary>
    public class OrionSerialRepeaterLogInResponse
    {
        public OrionSerialRepeaterLogInResponse(byte[] bytes)
        {
            MajorVersion = bytes[1];
            MinorVersion = bytes[2];
            FirmwareBuild = bytes[3];
            SerialNumber = OrionSerialRepeaterEntry.ReadUInt32(bytes, 4);
        }

        public byte MajorVersion { get; private set; }

        public byte MinorVersion { get; private set; }

        public byte FirmwareBuild { get; private set; }

        public uint SerialNumber { get; private set; }
    }
}
