using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Native;
using System;
using System.Linq;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace StartCommMode
{
    static class Program
    {
        /// <summary>
        /// Win32 ERROR_ALREADY_EXISTS, set by CreateMutex when a mutex of that name is already
        /// present.
        /// </summary>
        private const int ErrorAlreadyExists = 183;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // The container must be set before Settings is resolved on the next line.
            Container.Instance = new Container(confixExp => confixExp.Registry<FieldSoftwareConfiguration>());
            var settings = Container.Instance.GetInstance<Settings>();
              
            // set some sensible defaults
            if (settings.Keys.Any(item => item.StartsWith("SyncPageLauncher")) == false)
            {
                // Defaults are written only when no key starting with "SyncPageLauncher" exists,
                // so any one saved key stops all of them being restored.
                settings["SyncPageLauncher.ApplicationName"] = "RouteReading";
                settings["SyncPageLauncher.ApplicationPath"] = PathExtensions.CombinePaths("Program Files", "CalvaVo", "RouteReading.exe");
                // If this value cannot be parsed, ToInt32 yields null and the client falls back to
                // 45057.
                settings["SyncPageLauncher.Port"] = 45057.ToString();
                settings["SyncPageLauncher.IPAddress"] = "127.0.0.1";
                settings["SyncPageLauncher.Page"] = "Data Synchronization";
                settings.Save();
            }

            // see if we are running
            if (IsInstanceRunning(settings["SyncPageLauncher.ApplicationName"]) == false)
            {
                // not running, so just launch our app, and let it have the focus
                var process = Process.Start(settings["SyncPageLauncher.ApplicationPath"], 
                                            String.Format(@"/setting:""AutoStartDataSync:True"" -page ""RouteReadingMain,{0}""", settings["SyncPageLauncher.Page"]));
            }
            else
            {
                // already running, so try and switch to the screen
                ASCIIClient asciiClient = null;

                // Any connection or send failure is swallowed, so the launcher exits silently; the
                // wait has no timeout and blocks until a reply arrives.
                try
                {
                    // this will wait for the reply from the running instance
                    var wait = new ManualResetEvent(false);

                    // connect to the TCP server
                    asciiClient = new ASCIIClient(new TcpCommunications(IPAddress.Parse(settings["SyncPageLauncher.IPAddress"]), settings["SyncPageLauncher.Port"].ToInt32() ?? 45057),
                                                  (obj, cmd) => wait.Set());

                    // tell RouteReading which page we wish to navigate to
                    asciiClient.Send("goto:" + settings["SyncPageLauncher.Page"]);

                    // wait for the page to be set
                    wait.WaitOne();
                }
                catch { }
                finally
                {
                    // prolly not necessary, but good nonetheless
                    asciiClient.SafeDispose();
                }
            }
        }

        public static bool IsInstanceRunning(string applicaitonName)
        {
            var instanceIsRunning = false;
            var mutexHandle = NativeMethods.CreateMutex(IntPtr.Zero, false, applicaitonName);

            // CreateMutex still returns a handle when the named mutex already exists, so only the
            // last Win32 error distinguishes "created" from "opened existing".
            instanceIsRunning = Marshal.GetLastWin32Error() == ErrorAlreadyExists;

            // The handle is closed straight away, so this check never keeps the name held; only
            // the running application's own mutex keeps it alive.
            NativeMethods.CloseHandle(mutexHandle);

            return instanceIsRunning;
        }
    }
}
