using System;

namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// ICommunicationConnector.
    /// </summary>
    public interface ICommunicationConnector : IDisposable
    {
        /// <summary>
        /// Occurs when [reading received].
        /// </summary>
        event EventHandler<EventArgs<CapturedPacket>> ReadingReceived;

        /// <summary>
        /// Occurs when [state changed].
        /// </summary>
        event EventHandler<EventArgs<DeviceConfiguration>> StateChanged;
    }
}
