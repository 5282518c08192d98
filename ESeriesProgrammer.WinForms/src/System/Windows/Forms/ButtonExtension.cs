/*
 * Sets the Win32 multiline style on a button's native window, using GetWindowLong and
 * SetWindowLong imported from coredll.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
    public static class ButtonExtension
    {
        private const int BS_MULTILINE = 0x2000;
        private const int GWL_STYLE = -16;

        [DllImport("coredll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("coredll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(
                           IntPtr hWnd, int nIndex, int dwNewLong);

        public static void MakeMultiline(this Button b)
        {
            IntPtr hWnd = b.Handle;
            int style = GetWindowLong(hWnd, GWL_STYLE);
            // OR-ing keeps every existing style bit, and reading b.Handle above forces the native
            // window to be created first.
            SetWindowLong(hWnd, GWL_STYLE, style | BS_MULTILINE);
        } 
    }
}
