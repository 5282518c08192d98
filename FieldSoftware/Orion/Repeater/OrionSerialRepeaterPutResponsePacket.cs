namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// The repeater's 4-byte answer to 'P': the mode it took ('C' frequency hopping, 'N' narrow band),
    /// the number of slots it expects, CR LF.
    /// </summary>
    public class OrionSerialRepeaterPutResponsePacket
    {
        public OrionSerialRepeaterPutResponsePacket(byte[] bytes)
        {
            FrequencyHopping = bytes[0] == (byte)'C';
            SlotsUsed = bytes[1];
        }

        public bool FrequencyHopping { get; private set; }

        public int SlotsUsed { get; private set; }
    }
}
