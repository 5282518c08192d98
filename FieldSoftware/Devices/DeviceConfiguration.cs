using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using System;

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
            For<ISuspendedCommunications>().Use(context => ((SerialDeviceManager)context.GetInstance<IDeviceManager>("IR Head")).OpenAlone<ISuspendedCommunications>());
            For<IDeviceManager>().Add(context => new GpsDeviceManager(context.GetInstance<Settings>(), "GPS") { Mediator = context.GetInstance<IMediator>() }).Named("GPS").Singleton();
            // A route's radios by their technology's name: the device's protocol, opened afresh.
            For<ITransceiverProtocol>().Add(context => Reopen<ITransceiverProtocol>(context.GetInstance<IDeviceManager>("ORION ME"))).Named("OrionMe");
            For<ITransceiverProtocol>().Add(context => Reopen<ITransceiverProtocol>(context.GetInstance<IDeviceManager>("ORION CE"))).Named("OrionCe");
            // The GPS receiver of the "GPS" row, reading while it stays connected.
            For<IGpsCommunication>().Use(context => Reopen<IGpsCommunication>(context.GetInstance<IDeviceManager>("GPS")));
            // The VersaProbe on the Port of the "Touch" row.
            For<IDeviceManager>().Add(context => new VersaProbeDeviceManager(context.GetInstance<Settings>(), "Touch") { Mediator = context.GetInstance<IMediator>() }).Named("Touch").Singleton();
            For<IVersaProbeCommunications>().Use(context => ((SerialDeviceManager)context.GetInstance<IDeviceManager>("Touch")).OpenAlone<IVersaProbeCommunications>());
        }

        private static T Reopen<T>(IDeviceManager device)
        {
            var protocol = default(T);
            device.Disconnect();
            device.Execute(new Opened<T>(item => protocol = item));
            return protocol;
        }

        private class Opened<T>
        {
            private readonly Action<T> opened;

            public Opened(Action<T> opened)
            {
                this.opened = opened;
            }

            public void Execute(T protocol)
            {
                opened(protocol);
            }
        }
    }
}
