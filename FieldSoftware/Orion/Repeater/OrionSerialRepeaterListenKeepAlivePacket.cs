namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// Sent about once a second while listening, after the 0x01 marker: the seconds left (2 bytes,
    /// little-endian).
    /// </summary>
    public class OrionSerialRepeaterListenKeepAlivePacket
    {
        public OrionSerialRepeaterListenKeepAlivePacket(byte[] bytes)
        {
            TimeLeft = bytes[0] | (bytes[1] << 8);
        }

        public int TimeLeft { get; private set; }
    }
}
