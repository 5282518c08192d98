using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;

namespace CalvaVo.FieldSoftware.Native
{
    public enum WirelessDeviceType
    {
        Ethernet,
        Bluetooth,
        Phone,
    }

    public enum WirelessDeviceStatus
    {
        Disabled,
        Enabled,
    }

    /// <summary>
    /// A radio of the handheld; ChangePower turns it on or off.
    /// </summary>
    public class WirelessDevice
    {
        internal WirelessDevice(string name, WirelessDeviceType deviceType, WirelessDeviceStatus status)
        {
            Name = name;
            DeviceType = deviceType;
            Status = status;
        }

        public string Name { get; private set; }
        public WirelessDeviceType DeviceType { get; private set; }
        public WirelessDeviceStatus Status { get; private set; }

        /// <summary>
        /// Brings the interface up or down (ip link).
        /// </summary>
        public void ChangePower(bool on)
        {
            using (var process = Process.Start(new ProcessStartInfo("ip", "link set " + Name + (on ? " up" : " down")) { UseShellExecute = false }))
                process.WaitForExit();
            Status = on ? WirelessDeviceStatus.Enabled : WirelessDeviceStatus.Disabled;
        }
    }

    /// <summary>
    /// The handheld's radios: its 802.11 interfaces, as Ethernet-type wireless devices.
    /// </summary>
    public class WirelessDevicePowerManagement : IEnumerable<WirelessDevice>, IDisposable
    {
        private readonly List<WirelessDevice> devices;

        public WirelessDevicePowerManagement()
        {
            devices = NetworkInterface.GetAllNetworkInterfaces()
                .Where(item => item.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                .Select(item => new WirelessDevice(item.Name, WirelessDeviceType.Ethernet, item.OperationalStatus == OperationalStatus.Up ? WirelessDeviceStatus.Enabled : WirelessDeviceStatus.Disabled))
                .ToList();
        }

        public IEnumerator<WirelessDevice> GetEnumerator()
        {
            return devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
