/*
 * Models the handheld's radios for power control. WirelessDevicePowerManagement probes the WLAN1:
 * adapter once, when it is constructed, and lists it as a WirelessDevice with its current state
 * only if the power query succeeds. Callers enumerate that list and call ChangePower, which asks
 * the power manager for full power or off and updates Status only when the call returns zero.
 * Dispose does nothing, so the list lasts as long as the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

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
        /// Powers the adapter fully on (D0) or off (D4).
        /// </summary>
        public void ChangePower(bool on)
        {
            // A return of zero from SetDevicePower counts as success; on any other return Status
            // keeps its old value.
            if (SetDevicePower(Name, PowerName, on ? 0 : 4) == 0)
                Status = on ? WirelessDeviceStatus.Enabled : WirelessDeviceStatus.Disabled;
        }

        /// <summary>
        /// The POWER_NAME flag, passed with the device name to both power calls.
        /// </summary>
        internal const int PowerName = 1;

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern int SetDevicePower(string device, int flags, int state);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetDevicePower(string device, int flags, out int state);
    }

    /// <summary>
    /// The handheld's radios: its wireless adapter (WLAN1), an Ethernet-type wireless device.
    /// </summary>
    public class WirelessDevicePowerManagement : IEnumerable<WirelessDevice>, IDisposable
    {
        private const string Adapter = "WLAN1:";
        private readonly List<WirelessDevice> devices;

        public WirelessDevicePowerManagement()
        {
            int state;
            devices = new List<WirelessDevice>();
            // The adapter is listed only when the query succeeds; state 0 (D0, full power) counts
            // as enabled, and any other power state counts as disabled.
            if (WirelessDevice.GetDevicePower(Adapter, WirelessDevice.PowerName, out state) == 0)
                devices.Add(new WirelessDevice(Adapter, WirelessDeviceType.Ethernet, state == 0 ? WirelessDeviceStatus.Enabled : WirelessDeviceStatus.Disabled));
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
