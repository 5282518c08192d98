namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// The end of a listen (the 0x04 marker, or no answer within the read timeout); it carries no data.
    /// </summary>
    public class OrionSerialRepeaterListenCompleteResponsePacket
    {
        public OrionSerialRepeaterListenCompleteResponsePacket(byte[] bytes)
        {
        }
    }
}
