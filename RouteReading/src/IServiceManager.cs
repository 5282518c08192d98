using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.RouteReading
{
    using System;

    /// <summary>
    /// Service Manager.
    /// </summary>
    public interface IServiceManager : IDisposable
    {
        /// <summary>
        /// Occurs when [AMR state changed].
        /// </summary>
        event EventHandler<EventArgs<DeviceConfiguration>> AmrStateChanged;

        /// <summary>
        /// Occurs when [boundary changed].
        /// </summary>
        event EventHandler<BoundaryChangedEventArgs> BoundaryChanged;

        /// <summary>
        /// Occurs when [service updated].
        /// </summary>
        event EventHandler<EventArgs<Service>> ServiceUpdated;

        /// <summary>
        /// Occurs when [unknown reading received].
        /// </summary>
        event EventHandler<EventArgs<CapturedPacket>> UnknownReadingReceived;

        /// <summary>
        /// Gets the active devices.
        /// </summary>
        /// <value>The active devices.</value>
        IEnumerable<DeviceConfiguration> ActiveDevices { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [boundary confirmations enabled].
        /// </summary>
        /// <value><c>true</c> if [boundary confirmations enabled]; otherwise, <c>false</c>.</value>
        bool BoundaryConfirmationsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the current.
        /// </summary>
        /// <value>The current.</value>
        Service Current { get; set; }

        /// <summary>
        /// Gets the data service.
        /// </summary>
        /// <value>The data service.</value>
        IRouteReadingDataService DataService { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IServiceManager"/> is direction.
        /// </summary>
        /// <value><c>true</c> if direction; otherwise, <c>false</c>.</value>
        bool Direction { get; set; }

        /// <summary>
        /// Clears the reading.
        /// </summary>
        /// <param name="service">The service.</param>
        void ClearReading(Service service);

        /// <summary>
        /// Initializes the specified device configurations.
        /// </summary>
        /// <param name="deviceConfigurations">The device configurations.</param>
        /// <returns>The result of the operation.</returns>
        IList<RenderedProgressStep> Initialize(IEnumerable<DeviceConfiguration> deviceConfigurations);

        /// <summary>
        /// Nexts this instance.
        /// </summary>
        /// <returns>The result of the operation.</returns>
        Service Next();

        /// <summary>
        /// Previouses this instance.
        /// </summary>
        /// <returns>The result of the operation.</returns>
        Service Previous();
    }
}
