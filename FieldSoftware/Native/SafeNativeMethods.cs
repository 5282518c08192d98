/*
 * Adds to the partial SafeNativeMethods class a model check that reads the device's OEM
 * information string through SystemParametersInfo and looks for the Ranger 3 name in it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CalvaVo.FieldSoftware.Native
{
    public static partial class SafeNativeMethods
    {
        private const uint SPI_GETOEMINFO = 258;

        [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni);

        /// <summary>
        /// Whether the handheld is a Ranger 3, from the device's OEM information.
        /// </summary>
        public static bool IsRanger3()
        {
            var oemInfo = new StringBuilder(128);
            // The builder's 128-character capacity is passed as the buffer size; a failed call
            // gives false instead of throwing.
            if (!SystemParametersInfo(SPI_GETOEMINFO, (uint)oemInfo.Capacity, oemInfo, 0))
                return false;
            // Spaces are removed first, so "Ranger 3" and "Ranger3" both match, in any case.
            var text = oemInfo.ToString().Replace(" ", string.Empty);
            return text.IndexOf("Ranger3", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
