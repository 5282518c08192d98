/*
 * Forwards the raw data stream of each GPS packet from a device to a handler supplied by the
 * caller. The constructor passes a command to the device manager, and that command's callback
 * stores the GPS communication object and subscribes to its packet event. Dispose removes the
 * subscription.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    using System;
    using System.IO;
    using CalvaVo.FieldSoftware.Communications;

    public class GpsCommunicationsDeviceDapator
        : IDisposable
    {
        private IGpsCommunication coms;
        private Action<Stream> handlePacket;

        public GpsCommunicationsDeviceDapator(IDeviceManager device, Action<Stream> handlePacket)
        {
            this.handlePacket = handlePacket;
            // The field and the subscription are set only when the device manager invokes this
            // callback, so coms stays null until then.
            device.Execute(new DeviceCommand<IGpsCommunication>(coms =>
                {
                    this.coms = coms;
                    coms.PacketReceived += OnPacketReceived;
                }));
        }

        private void OnPacketReceived(object sender, EventArgs<NmeaFramingPacket> e)
        {
            this.handlePacket(e.Value.RawData);
        }

        ~GpsCommunicationsDeviceDapator()
        {
            Dispose(false);
        }

        protected bool Disposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                // The finalizer passes false, so the event handler is removed only when Dispose is
                // called explicitly.
                if (disposing && (coms != null))
                {
                    coms.PacketReceived -= OnPacketReceived;
                    coms = null;
                }
                // This is set even when coms was null, so any later Dispose call does nothing.
                Disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
