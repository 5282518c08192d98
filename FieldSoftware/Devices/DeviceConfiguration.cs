using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;

namespace CalvaVo.FieldSoftware.Devices
{
    /// <summary>
    /// The device managers, one per device type name, each opened on the Port of its
    /// Settings.DeviceSettings row, telling the program's mediator when they open and close; and the
    /// IR head's port for a job that holds it alone (ISuspendedCommunications).
    /// </summary>
    public class DeviceConfiguration : ConfigurationExpression
    {
        public DeviceConfiguration()
        {
            For<IDeviceManager>().Add(context => new IRHeadDeviceManager(context.GetInstance<Settings>(), "IR Head") { Mediator = context.GetInstance<IMediator>() }).Named("IR Head").Singleton();
            For<IDeviceManager>().Add(context => new TransceiverDeviceManager(context.GetInstance<Settings>(), "ORION ME") { Mediator = context.GetInstance<IMediator>() }).Named("ORION ME").Singleton();
            For<IDeviceManager>().Add(context => new TransceiverDeviceManager(context.GetInstance<Settings>(), "ORION CE") { Mediator = context.GetInstance<IMediator>() }).Named("ORION CE").Singleton();
            For<ISuspendedCommunications>().Use(context => ((IRHeadDeviceManager)context.GetInstance<IDeviceManager>("IR Head")).OpenAlone());
            For<IDeviceManager>().Add(context => new GpsDeviceManager(context.GetInstance<Settings>(), "GPS") { Mediator = context.GetInstance<IMediator>() }).Named("GPS").Singleton();
        }
    }
}
