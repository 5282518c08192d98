/*
 * Forwards the raw data of each packet received by a transceiver protocol to a handler supplied by
 * the caller. The constructor sends the device manager a command whose callback registers a
 * forwarding callback with the protocol. Dispose removes that callback.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    using System;

    public class TranscieverProtocolDeviceAdaptor
        : IDisposable
    {
        private Orion.ITransceiverProtocol transceiverProtocol;
        private ICallback packetHandler;

        public TranscieverProtocolDeviceAdaptor(IDeviceManager device, Action<System.IO.Stream> handlePacket)
        {
            device.Execute(new DeviceCommand<Orion.ITransceiverProtocol>(
                protocol =>
                {
                    transceiverProtocol = protocol;
                    // The handle returned here is kept because RemoveCallback needs the same
                    // handle to unregister the callback.
                    packetHandler = transceiverProtocol.RegisterCallback(
                        packet => handlePacket(packet.RawPacket.RawData));
                }));
        }

        ~TranscieverProtocolDeviceAdaptor()
        {
            Dispose(false);
        }

        protected bool Disposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                // Both the protocol and the handle must have been set by the device callback, and
                // the finalizer path skips removal.
                if (disposing
                    && transceiverProtocol != null
                    && packetHandler != null)
                {
                    transceiverProtocol.RemoveCallback(packetHandler);
                    packetHandler = null;
                    transceiverProtocol = null;

                }
                // This is set even when nothing was registered, so a repeated Dispose call does
                // nothing.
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
