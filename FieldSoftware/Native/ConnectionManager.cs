using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace CalvaVo.FieldSoftware.Native
{
    /// <summary>
    /// One connection as the connection manager reports it (CONNMGR_CONNECTION_DETAILED_STATUS):
    /// 0x10 connected, 0x20 disconnected.
    /// </summary>
    public class ConnectionDetailedStatus
    {
        public string szDescription;
        public uint dwConnectionStatus;
    }

    public static partial class SafeNativeMethods
    {
        private const uint IOCTL_HAL_GET_DEVICEID = 0x01010054;

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool KernelIoControl(uint dwIoControlCode, IntPtr lpInBuf, uint nInBufSize, byte[] lpOutBuf, uint nOutBufSize, ref uint lpBytesReturned);

        /// <summary>
        /// The handheld's connections: here the machine's network interfaces other than loopback.
        /// </summary>
        public static IList<ConnectionDetailedStatus> GetConnectionList()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(item => item.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(item => new ConnectionDetailedStatus { szDescription = item.Name, dwConnectionStatus = item.OperationalStatus == OperationalStatus.Up ? 0x10u : 0x20u })
                .ToList();
        }

        /// <summary>
        /// The handheld's serial number: the preset part of its device id (HAL DEVICE_ID), in
        /// hexadecimal.
        /// </summary>
        public static string GetTrimbleSerialNumber()
        {
            var buffer = new byte[256];
            BitConverter.GetBytes(buffer.Length).CopyTo(buffer, 0);
            uint returned = 0;
            if (!KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, buffer, (uint)buffer.Length, ref returned))
                return string.Empty;
            var offset = BitConverter.ToInt32(buffer, 4);
            var length = BitConverter.ToInt32(buffer, 8);
            return string.Concat(buffer.Skip(offset).Take(length).Select(item => item.ToString("X2")));
        }
    }
}
