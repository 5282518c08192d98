/*
 * Reads the handheld's device id from the Windows CE kernel and turns it into a hexadecimal
 * string. GetDeviceID fills a 256-byte buffer through KernelIoControl and raises the kernel's last
 * error as a Win32Exception when the call fails. It then appends the preset id bytes and then the
 * platform id bytes, each found at the offset and length that the buffer itself reports.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace CalvaVo.FieldSoftware.RouteReading.Native
{
    public static class NativeMethods
    {
        private const uint IOCTL_HAL_GET_DEVICEID = 0x01010054;

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool KernelIoControl(uint dwIoControlCode, IntPtr lpInBuf, uint nInBufSize, byte[] lpOutBuf, uint nOutBufSize, ref uint lpBytesReturned);

        /// <summary>
        /// The handheld's unique id (the HAL's DEVICE_ID: its preset and platform ids) in
        /// hexadecimal; a memory stick is this handheld's when it holds "&lt;id&gt;.ID".
        /// </summary>
        public static string GetDeviceID()
        {
            var buffer = new byte[256];
            // The first four bytes must hold the buffer's own size (256) before the call, as the
            // DEVICE_ID layout expects.
            BitConverter.GetBytes(buffer.Length).CopyTo(buffer, 0);
            uint returned = 0;
            if (!KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, buffer, (uint)buffer.Length, ref returned))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            // These offsets count from the start of the buffer. Each id byte becomes two uppercase
            // hex digits, so the bytes 0x0A and 0x3F append "0A3F".
            var presetOffset = BitConverter.ToInt32(buffer, 4);
            var presetBytes = BitConverter.ToInt32(buffer, 8);
            var platformOffset = BitConverter.ToInt32(buffer, 12);
            var platformBytes = BitConverter.ToInt32(buffer, 16);
            var id = new StringBuilder();
            for (var i = 0; i < presetBytes; i++)
                id.Append(buffer[presetOffset + i].ToString("X2"));
            for (var i = 0; i < platformBytes; i++)
                id.Append(buffer[platformOffset + i].ToString("X2"));
            return id.ToString();
        }
    }
}
