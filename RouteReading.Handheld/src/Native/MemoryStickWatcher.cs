/*
 * Watches the device file system for name changes and reacts to any change whose path contains
 * "Hard Disk": it checks or claims the memory stick, then publishes MemoryStickConnectionChanged
 * through the mediator. The constructor creates a manual-reset event and starts a background
 * thread that waits on both a change-notification handle and that event. It also creates a message
 * window that publishes DeviceChanged. On each wake-up the thread sizes, reads and walks the
 * packed notification records; Suspend and Resume only decide whether matching records trigger
 * work. Dispose clears the run flag before signalling the event so the thread leaves its loop,
 * then closes the event and, on the explicit path, the message window.
 */
using System;
using System.Threading;
using System.Text;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using CalvaVo.FieldSoftware.RouteReading.Messages;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Messages;

namespace CalvaVo.FieldSoftware.RouteReading.Native
{
    public class MemoryStickWatcher : Services.IMemoryStickWatcher
    {
        /// <summary>
        /// Decodes one variable-length record from the buffer filled by CeGetFileNotificationInfo.
        /// The layout is a 32-bit next-entry offset at +0, the action at +4, and the name length in
        /// bytes at +8, followed by the UTF-16 name at +12.
        /// </summary>
        public class FileNotificationInformation
        {
            public FileNotificationInformation(Byte[] data, Int32 offset)
            {
                try
                {
                    NextEntryOffset = BitConverter.ToInt32(data, offset);
                    Action = (FileAction)BitConverter.ToInt32(data, offset + 4);
                    FileNameLength = BitConverter.ToInt32(data, offset + 8);
                    FileName = Encoding.Unicode.GetString(data, offset + 12, FileNameLength);
                }
                catch
                {
                    // If any read runs past the buffer, only the offset is forced to zero. The
                    // walking loop then treats this record as the last one, and FileName stays
                    // null, so the name check skips the record.
                    NextEntryOffset = 0;
                }
            }

            public Int32 NextEntryOffset { get; private set; }
            public FileAction Action { get; private set; }
            public Int32 FileNameLength { get; private set; }
            public String FileName { get; private set; }
        }

        #region Down Level Win32 Interop

        /// <summary>
        /// Flag values that are OR-ed together when the change handle is opened;
        /// FILE_NOTIFY_CHANGE_CEGETINFO is included so that records can be read with
        /// CeGetFileNotificationInfo.
        /// </summary>
        public enum NotifyFilter : uint
        {
            FILE_NOTIFY_CHANGE_FILE_NAME = 0x00000001,
            FILE_NOTIFY_CHANGE_DIR_NAME = 0x00000002,
            FILE_NOTIFY_CHANGE_ATTRIBUTES = 0x00000004,
            FILE_NOTIFY_CHANGE_SIZE = 0x00000008,
            FILE_NOTIFY_CHANGE_LAST_WRITE = 0x00000010,
            FILE_NOTIFY_CHANGE_SECURITY = 0x00000100,
            FILE_NOTIFY_CHANGE_CEGETINFO = 0x80000000
        }

        /// <summary>
        /// Values cast from the second field of each record.
        /// </summary>
        public enum FileAction
        {
            Added = 0x00000001,
            Removed = 0x00000002,
            Modified = 0x00000003,
            RenamedOldName = 0x00000004,
            RenamedNewName = 0x00000005,
            ChangeComplete = 0x00010000,
        }

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool EventModify(IntPtr hEvent, EventState ef);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr FindFirstChangeNotification(string lpPathName, bool bWatchSubtree, NotifyFilter dwNotifyFilter);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool FindNextChangeNotification(IntPtr hChangeHandle);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool FindCloseChangeNotification(IntPtr hChangeHandle);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern int WaitForMultipleObjects(int nCount, IntPtr[] lpHandles, bool fWaitAll, int dwMilliseconds);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// 
        /// <para>If the handle is valid and the function succeeds, it returns TRUE. </para>
        /// <para>If the handle is invalid or if the CE_CHANGE_FILE_NOTIFICATION or CE_CHANGE_DIR_NOTIFICATION flag was not used by the CeGetFileNotificationInfo(...), it returns FALSE. To get extended error information, use the GetLastError function.</para>
        /// <para>Windows CE 3.0 and later: if the function fails, it returns FALSE. </para>
        /// 
        /// <para>Read action like that:</para>
        /// 
        /// <para>if (dwBytesReturned &gt; 0)</para>
        /// <para>{</para>
        /// <para>   CE_FILE_NOTIFICATION_INFORMATION* pfn = (CE_FILE_NOTIFICATION_INFORMATION*)lpBuffer;</para>
        /// <para>   while (TRUE)</para>
        /// <para>   {</para>
        /// <para>      Read action in struct CE_FILE_NOTIFICATION_INFORMATION;</para>
        /// <para>      // For CE_ACTION_MODIFIED, required to do FindFirstFile or GetFileAttributes to get timestamp info</para>
        /// <para>      // For CE_ACTION_DELETED &amp; CE_ACTION_RENAMED_OLD, None of the file attributes are valid</para>
        /// <para>      if (pfn-&gt;dwNextEntryOffset == 0)</para>
        /// <para>         break;</para>
        /// <para>      pfn += pfn-&gt;dwNextEntryOffset;</para>
        /// <para>   }</para>
        /// <para>}</para>
        /// <para>Note that pointer math must be used to get to the next record.</para>
        /// <para>Maximum count of bytes still available for information retrieval, if buffer is too small.</para>
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool CeGetFileNotificationInfo(IntPtr h, uint dwFlags, ref IntPtr lpBuffer, int nBufferLength, ref UInt32 lpBytesReturned, ref UInt32 lpBytesAvailable);

        /// <summary>
        /// Byte-array overload used for the second, filling call; the IntPtr overload above is used
        /// only for the zero-length size query.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool CeGetFileNotificationInfo(IntPtr h, uint dwFlags, [MarshalAs(UnmanagedType.LPArray)] Byte[] lpBuffer, int nBufferLength, ref UInt32 lpBytesReturned, ref UInt32 lpBytesAvailable);

        #endregion

        private IMediator mediator;
        private ITextDialogDisplayer textDialogDisplayer;
        
        /// <summary>
        /// Read by the watcher thread to decide whether a matching record triggers work; written by
        /// Suspend and Resume.
        /// </summary>
        private bool listenForFileNotifications;
        /// <summary>
        /// Cleared by Dispose to stop the watcher loop; it is checked again after every wake so
        /// that a signalled reset event ends the thread.
        /// </summary>
        private bool continueFileNotifications;
        private IntPtr resetEvent;
        private Thread fileNotificationThrad;

        private DeviceNotificationBroadcaster deviceNotificationBroadcaster;

        public MemoryStickWatcher(IMediator mediator, ITextDialogDisplayer textDialogDisplayer)
        {
            this.mediator = mediator;
            this.textDialogDisplayer = textDialogDisplayer;
            listenForFileNotifications = true;
            continueFileNotifications = true;
            // Manual reset with an initial state of not signalled: once Dispose sets it, it stays
            // signalled, so the wait returns at once and the thread cannot miss the stop request.
            resetEvent = CreateEvent(IntPtr.Zero, true, false, GetType().Name);

            // The thread starts inside the constructor, so the event must already exist; as a
            // background thread it does not keep the process alive.
            fileNotificationThrad = new Thread(FileSystemWatcherThread);
            fileNotificationThrad.IsBackground = true;
            fileNotificationThrad.Start();

            deviceNotificationBroadcaster = new DeviceNotificationBroadcaster(this);
        }

        ~MemoryStickWatcher()
        {
            this.Dispose(false);
        }

        protected Boolean Disposed { get; private set; }

        protected virtual void Dispose(Boolean disposing)
        {
            if (!Disposed)
            {
                // The flag must be cleared before the event is set, or the woken thread could pass
                // the check and go on reading records.
                continueFileNotifications = false;
                EventModify(resetEvent, EventState.SET);

                try
                {
                    // Waits at most one second for the thread to leave its loop; any exception
                    // from the join is ignored so disposal continues.
                    fileNotificationThrad.Join(1000);
                }
                catch
                {
                }

                CloseHandle(resetEvent);

                // The message window is released only on the explicit Dispose path, not from the
                // finalizer.
                if (disposing && deviceNotificationBroadcaster != null)
                {
                    deviceNotificationBroadcaster.SafeDispose();
                    deviceNotificationBroadcaster = null;
                }

                Disposed = true;
            }
        }

        /// <summary>
        /// The claim file is "&lt;device ID&gt;.ID" in "/Hard Disk/", e.g. device ID ABC gives
        /// ABC.ID. With no .ID file the user is asked to claim the stick. If an .ID file exists
        /// with another name, a foreign-stick warning is shown. A matching name does nothing.
        /// </summary>
        public void IdentifyMemoryStick()
        {
            var memoryStickDirectory = new DirectoryInfo("/Hard Disk/");
            if (memoryStickDirectory.Exists == true)
            {
                var memoryStickId = NativeMethods.GetDeviceID() + ".ID";
                // Only the first file whose extension compares equal, case-sensitively, to ".ID"
                // is looked at.
                var memoryStickClaimFile = memoryStickDirectory.GetFiles().FirstOrDefault(item => string.Equals(item.Extension, ".ID"));
                if (memoryStickClaimFile == null)
                {
                    var userResponse = textDialogDisplayer.Show(Handheld.Properties.Resources.Associate_memory_stick_message, Handheld.Properties.Resources.Associate_Memory_Stick, TextDialogButtons.YesNo);
                    if (userResponse == TextDialogResult.Yes)
                    {
                        // Waits five seconds after the user agrees and then checks the directory
                        // again, so a stick pulled during the prompt is reported instead of
                        // written to.
                        Thread.Sleep(5000);
                        var zombieCheck = new DirectoryInfo("/Hard Disk/");
                        if (zombieCheck.Exists == false)
                        {
                            textDialogDisplayer.Show(Handheld.Properties.Resources.Memory_Stick_has_been_removed, Handheld.Properties.Resources.Memory_Stick_removed, TextDialogButtons.Ok);
                            return;
                        }

                        // Just make sure we're focused on the device.
                        memoryStickDirectory = zombieCheck;

                        // Disposing the returned stream at once leaves an empty claim file with no
                        // open handle.
                        File.Create(Path.Combine("/Hard Disk", memoryStickId)).Dispose();
                        Directory.CreateDirectory(Path.Combine("/Hard Disk", "Load"));
                        Directory.CreateDirectory(Path.Combine("/Hard Disk", "Unload"));
                    }
                }
                else
                {
                    if (string.Equals(memoryStickClaimFile.Name, memoryStickId) == false)
                    {
                        textDialogDisplayer.Show(Handheld.Properties.Resources.Foreign_memory_stick_detected_message, Handheld.Properties.Resources.Foreign_Memory_Stick, TextDialogButtons.Ok);
                    }
                }
            }
        }

        /// <summary>
        /// Only re-enables the filter below; records that arrived while suspended have already been
        /// read and dropped.
        /// </summary>
        public void Resume()
        {
            listenForFileNotifications = true;
        }

        public void Suspend()
        {
            listenForFileNotifications = false;
        }

        /// <summary>
        /// Runs on the background thread, so IdentifyMemoryStick, its dialogs and the mediator
        /// publish are all called from this thread.
        /// </summary>
        private void FileSystemWatcherThread()
        {
            // Subtree watching over file and directory names, with the CEGETINFO flag so the
            // second call below can return the change records.
            var findChangeNotification = FindFirstChangeNotification(String.Empty, true, NotifyFilter.FILE_NOTIFY_CHANGE_CEGETINFO | NotifyFilter.FILE_NOTIFY_CHANGE_DIR_NAME | NotifyFilter.FILE_NOTIFY_CHANGE_FILE_NAME);
            while (continueFileNotifications == true)
            {
                // Waits without a timeout; index 0 is the change handle, 1 is the reset event set
                // by Dispose.
                var index = WaitForMultipleObjects(2, new[] { findChangeNotification, resetEvent }, false, -1);
                if (index != 0x102) // WAIT_TIMEOUT
                {
                    if (continueFileNotifications == false)
                    {
                        break;
                    }

                    UInt32 bytesReturned = 0;
                    UInt32 bytesAvailable = 0;
                    var deviceBuffer = IntPtr.Zero;
                    // A first call with no buffer only reports in bytesAvailable how many bytes
                    // are waiting.
                    CeGetFileNotificationInfo(findChangeNotification, 0, ref deviceBuffer, 0, ref bytesReturned, ref bytesAvailable);
                    if (bytesAvailable > 0)
                    {
                        var notificationBuffer = new Byte[bytesAvailable];
                        // The second call fills a buffer of exactly that size; the records are
                        // walked only if it succeeds.
                        if (CeGetFileNotificationInfo(findChangeNotification, 0, notificationBuffer, notificationBuffer.Length, ref bytesReturned, ref bytesAvailable))
                        {
                            FileNotificationInformation fileNotification = null;
                            // Example: records at offsets 0 and 40, where the first has
                            // NextEntryOffset 40 and the second has 0. The offset goes 0 → 40 →
                            // 40, and the loop ends after the second record.
                            Int32 currentOffset = 0;
                            Int32 previousOffset = 0;
                            do
                            {
                                previousOffset = currentOffset;
                                fileNotification = new FileNotificationInformation(notificationBuffer, currentOffset);
                                // A record triggers work only while listening and when its name
                                // contains "Hard Disk". Several matching records in one batch each
                                // run the identification and publish again.
                                if (listenForFileNotifications == true && !string.IsNullOrEmpty(fileNotification.FileName) && fileNotification.FileName.Contains("Hard Disk"))
                                {
                                    IdentifyMemoryStick();
                                    mediator.Publish<MemoryStickConnectionChanged>(new MemoryStickConnectionChanged());
                                }

                                currentOffset += fileNotification.NextEntryOffset;
                                // Each record's offset counts from the record itself; zero marks
                                // the last one, which the loop condition stops at.
                                if (currentOffset <= 0)
                                {
                                    break;
                                }
                            }
                            while (previousOffset != currentOffset);
                        }
                    }
                    else
                    {
                        // With nothing to read, the handle is re-armed; if re-arming fails, it is
                        // closed and reopened with the same path and flags.
                        if (!FindNextChangeNotification(findChangeNotification))
                        {
                            FindCloseChangeNotification(findChangeNotification);
                            findChangeNotification = FindFirstChangeNotification(String.Empty, true, NotifyFilter.FILE_NOTIFY_CHANGE_CEGETINFO | NotifyFilter.FILE_NOTIFY_CHANGE_DIR_NAME | NotifyFilter.FILE_NOTIFY_CHANGE_FILE_NAME);
                        }
                    }
                }
            }

            // Reached only after the run flag is cleared, which releases the change handle owned
            // by this thread.
            FindCloseChangeNotification(findChangeNotification);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Registers this instance as the IMemoryStickWatcher service in the container.
        /// </summary>
        public void Connect(IocContainer.IContainer container)
        {
            container.Inject<Services.IMemoryStickWatcher>(this);
        }

        public void Disconnect()
        {
            this.Dispose();
        }

        #region DeviceNotificationBroadcaster

        /// <summary>
        /// A message window created on the constructing thread; only WM_DEVICECHANGE is acted on.
        /// It publishes DeviceChanged for every such message, whatever its parameters.
        /// </summary>
        private class DeviceNotificationBroadcaster : MessageWindow
        {
            private const Int32 WM_DEVICECHANGE = 0x219;

            private MemoryStickWatcher parent;
            public DeviceNotificationBroadcaster(MemoryStickWatcher parent)
            {
                this.parent = parent;
            }

            protected override void WndProc(ref Message msg)
            {
                if (msg.Msg == WM_DEVICECHANGE)
                {
                    parent.mediator.Publish<DeviceChanged>(new DeviceChanged());
                }
            }
        }

        #endregion

        #region Nested Enum

        /// <summary>
        /// Values passed to EventModify; Dispose uses SET to wake the watcher thread.
        /// </summary>
        public enum EventState
        {
            /// <summary>[CE OS] This action is achieved by resetting the event after all the threads in its WFMO queue have been released. If no threads are waiting in the queue, then pulsing an event is equivalent to resetting it.</summary>
            PULSE = 1,
            /// <summary>[CE OS] Resets the event.</summary>
            RESET = 2,
            /// <summary>[CE OS] Sets the event.</summary>
            SET = 3,
        }

        #endregion
    }
}
