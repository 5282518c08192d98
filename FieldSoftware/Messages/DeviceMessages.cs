namespace CalvaVo.FieldSoftware.Messages
{
    /// <summary>
    /// A device of the named type is open; Device is its manager.
    /// </summary>
    public class DeviceConnected
    {
        public string Type { get; set; }
        public IDeviceManager Device { get; set; }
    }

    public class DeviceDisconnected
    {
        public string Type { get; set; }
    }
}
