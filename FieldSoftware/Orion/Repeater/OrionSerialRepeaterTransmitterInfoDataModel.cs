namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// A transmitter (endpoint) the repeater repeats or has heard.
    /// </summary>
    public class OrionSerialRepeaterTransmitterInfoDataModel
    {
        public uint SerialNumber { get; set; }

        /// <summary>
        /// Hours since the repeater last heard it.
        /// </summary>
        public int Timeout { get; set; }

        public override string ToString()
        {
            return SerialNumber.ToString();
        }
    }
}
