/*
 * Forwards data from connected devices to a reading-device handler over UDP in batches. Connect
 * registers an adaptor factory per device type and subscribes to connect and disconnect messages.
 * Each adaptor pushes packets through SendData into a shared buffer. FlushWorker sends that
 * buffer, prefixed by a time header, when adding a packet would reach 4096 bytes or when the
 * one-second timer fires. locker guards the device contexts, while flushLocker guards the buffer
 * and the socket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Messages;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.Shell;
using System.Threading;
using CalvaVo;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility {
  public class HandheldBeaconBridge : IModule {
    #region Fields

    private readonly object flushLocker = new object();
    private readonly object locker = new object();
    private IMediator mediator;
    private EndpointUtilitySettings settings;
    #endregion

    #region Methods
    /// <summary>
    /// Maps a device type to its adaptor factory. Types with no registered entry get a factory that
    /// returns null, so no context is kept for them.
    /// </summary>
    private LazyDictionary<string, Func<IDeviceManager, IDisposable>> constructDeviceContext;
    private Dictionary<string, IDisposable> deviceContexts;
    private UdpClient udpClient;
    private MemoryStream buffer;
    private Timer flushTimer;
    private void Flush() {
      lock (flushLocker) {
        if (buffer.Length > 0) { // Don't flush empty buffers
          FlushWorker();
        }
      }
    }
    /// <summary>
    /// Must run under flushLocker, because it reads and clears the shared buffer and creates the
    /// socket lazily. Send errors are swallowed and the buffer is cleared anyway, so a failed batch
    /// is dropped.
    /// </summary>
    private void FlushWorker() {
      var packet = new MemoryStream();
      // Pack the packet header
      packet.WriteLittleEndian(OrionCellularTime.FormatOrionCellularTime(DateTime.UtcNow));
      StreamExtensions.CopyTo(buffer, packet);

      try {
        if (udpClient == null) {
          udpClient = new UdpClient();
        }
        udpClient.Send(packet.ToArray(), (int)packet.Length, settings.ReadingDeviceHandlerEndpoint);
      } catch (Exception) {
      }
      buffer.SetLength(0);
    }
    private void DisconnectDevice(string key) {
      if (deviceContexts.ContainsKey(key)) {
        deviceContexts[key].SafeDispose();
        deviceContexts.Remove(key);
      }
    }
    private void OnDeviceConnected(DeviceConnected msg) {
      if (settings.FlushToReadingDeviceHandler) {
        lock (locker) {
          DisconnectDevice(msg.Type);
          // A second connect of the same type replaces the earlier context, which was disposed
          // just above. The timer is started once, on the first context that is kept.
          var context = constructDeviceContext[msg.Type].Invoke(msg.Device);
          if (context != null) {
            deviceContexts[msg.Type] = context;
            if (flushTimer == null) {
              flushTimer = new Timer(state => Flush(), null, 1000, 1000);
            }
          }
        }
      }
    }
    private void OnDeviceDisconnected(DeviceDisconnected msg) {
      lock (locker) {
        DisconnectDevice(msg.Type);
      }
    }
    private void SendData(Stream packet) {
      lock (flushLocker) {
        // Don't exceed MTU size.
        if (buffer.Length + packet.Length >= 4096) {
          FlushWorker();
        }
        // Unwrap the packet
        packet.Seek(0, SeekOrigin.Begin);
        StreamExtensions.CopyTo(packet, buffer);
      }
    }
    #endregion

    #region IModule Members
    public void Connect(CalvaVo.FieldSoftware.IocContainer.IContainer container) {
      buffer = new MemoryStream();
      mediator = container.GetInstance<IMediator>();
      settings = container.GetInstance<EndpointUtilitySettings>();
      constructDeviceContext = new LazyDictionary<string, Func<IDeviceManager, IDisposable>>((key => device => null));
      constructDeviceContext["ORION ME"] = device => new TranscieverProtocolDeviceAdaptor(device, SendData);
      constructDeviceContext["ORION CE"] = device => new TranscieverProtocolDeviceAdaptor(device, SendData);
      constructDeviceContext["GPS"] = device => new GpsCommunicationsDeviceDapator(device, SendData);

      deviceContexts = new Dictionary<String, IDisposable>();

      mediator.Subscribe<DeviceConnected>(OnDeviceConnected);
      mediator.Subscribe<DeviceDisconnected>(OnDeviceDisconnected);
    }
    public void Disconnect() {
      mediator.Unsubscribe<DeviceConnected>(OnDeviceConnected);
      mediator.Unsubscribe<DeviceDisconnected>(OnDeviceDisconnected);
      if (flushTimer != null) {
        flushTimer.Change(Timeout.Infinite, Timeout.Infinite);
        flushTimer.SafeDispose();
        flushTimer = null;
      }
      deviceContexts.ForEach(item => item.Value.SafeDispose());

      // Sends whatever is still buffered once the timer is stopped and the contexts are disposed.
      Flush();
    }
    #endregion
  }
}
