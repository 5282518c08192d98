using System;
using System.Text;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// A transmitter heard while listening: 16 ASCII hex digits after the 0x02 marker, the first 8 being
    /// its serial number (e.g. "042C2252" is 70001234), the rest the message it sent.
    /// </summary>
    public class OrionSerialRepeaterListenPacket
    {
        public OrionSerialRepeaterListenPacket(byte[] bytes)
        {
            TransmitterInfo = new OrionSerialRepeaterTransmitterInfoDataModel
            {
                SerialNumber = Convert.ToUInt32(Encoding.ASCII.GetString(bytes, 0, 8), 16)
            };
        }

        public OrionSerialRepeaterTransmitterInfoDataModel TransmitterInfo { get; private set; }
    }
}
