namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// A transmitter heard while listening, with the number of its messages heard so far.
    /// </summary>
    public class OrionSerialRepeaterTransmitterListDataModel : OrionSerialRepeaterTransmitterInfoDataModel
    {
        public OrionSerialRepeaterTransmitterListDataModel(OrionSerialRepeaterTransmitterInfoDataModel info)
        {
            SerialNumber = info.SerialNumber;
            Timeout = info.Timeout;
            Count = 1;
        }

        public int Count { get; set; }
    }
}
