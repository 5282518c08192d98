namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// Wakes the serial repeater for one command: the command letter, then CR LF. The repeater answers
    /// with a 10-byte OrionSerialRepeaterLogInResponse.
    /// </summary>
    public class OrionSerialRepeaterWakeUpPacket
    {
        public OrionSerialRepeaterWakeUpPacket(char command)
        {
            ByteCommand = new byte[] { (byte)command, 0x0D, 0x0A };
        }

        public byte[] ByteCommand { get; private set; }
    }
}
