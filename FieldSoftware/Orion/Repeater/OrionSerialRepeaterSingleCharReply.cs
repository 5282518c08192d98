namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// A one-byte answer to the repeater's log-in, e.g. 'G' to ask for the stored list.
    /// </summary>
    public class OrionSerialRepeaterSingleCharReply
    {
        public OrionSerialRepeaterSingleCharReply(char reply)
        {
            ByteCommand = new byte[] { (byte)reply };
        }

        public byte[] ByteCommand { get; private set; }
    }
}
