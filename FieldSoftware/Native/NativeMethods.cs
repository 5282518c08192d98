/*
 * Declares the Windows CE coredll imports for creating a named mutex and closing its handle; both
 * record the last Win32 error.
 */
using System;
using System.Runtime.InteropServices;

namespace CalvaVo.FieldSoftware.Native
{
    public static class NativeMethods
    {
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, bool bInitialOwner, string lpName);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);
    }
}
