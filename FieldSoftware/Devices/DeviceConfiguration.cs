using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;

namespace CalvaVo.FieldSoftware.Devices
{
    /// <summary>
    /// The device managers, one per device type name, each opened on the Port of its
    /// Settings.DeviceSettings row.
    /// </summary>
    public class DeviceConfiguration : ConfigurationExpression
    {
        public DeviceConfiguration()
        {
            For<IDeviceManager>().Add(context => new IRHeadDeviceManager(context.GetInstance<Settings>(), "IR Head")).Named("IR Head").Singleton();
            For<IDeviceManager>().Add(context => new TransceiverDeviceManager(context.GetInstance<Settings>(), "ORION ME")).Named("ORION ME").Singleton();
            For<IDeviceManager>().Add(context => new TransceiverDeviceManager(context.GetInstance<Settings>(), "ORION CE")).Named("ORION CE").Singleton();
            For<IDeviceManager>().Add(context => new GpsDeviceManager(context.GetInstance<Settings>(), "GPS")).Named("GPS").Singleton();
        }
    }
}
