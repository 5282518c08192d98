/*
 * Runs StartCommMode.exe under mono in a new folder and checks the launcher's three paths. Without
 * a Settings.xml, it writes its defaults. When no mutex exists with the configured application
 * name, it starts ApplicationPath with page arguments. When such a mutex exists, it sends
 * "goto:<page>" over TCP to the configured address and waits for a reply.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Native;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    public class StartCommModeTests
    {
        private static string RunLauncher(string directory)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StartCommMode.exe");
            // Standard error is redirected so that RunLauncher can return it.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { WorkingDirectory = directory, UseShellExecute = false, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                // Fails the test if the launcher is still running after 30 s.
                Assert.True(process.WaitForExit(30000), "StartCommMode did not exit");
                return process.StandardError.ReadToEnd();
            }
        }

        private static Settings LauncherSettings(string directory, string applicationName)
        {
            var settings = new Settings(Path.Combine(directory, "Settings.xml"));
            // The application name is also the mutex name the launcher checks. A new GUID per test
            // means no other run can hold that name.
            settings["SyncPageLauncher.ApplicationName"] = applicationName;
            return settings;
        }

        [Fact]
        public void S1_NotRunning_StartsTheProgramOnTheDataSynchronizationPage()
        {
            var directory = TestDirectory.Create();
            var script = Path.Combine(directory, "RouteReading.sh");
            // The script writes each argument it receives on a separate line of args.txt beside
            // itself.
            File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            var settings = LauncherSettings(directory, "RouteReading-S1-" + Guid.NewGuid().ToString("N"));
            settings["SyncPageLauncher.ApplicationPath"] = script;
            settings["SyncPageLauncher.Page"] = "Data Synchronization";
            settings.Save();

            RunLauncher(directory);

            var argsFile = Path.Combine(directory, "args.txt");
            // Polls for up to 10 s (100 tries of 100 ms), since the started script may finish
            // after the launcher exits.
            for (var i = 0; i < 100 && !File.Exists(argsFile); i++)
                Thread.Sleep(100);
            Assert.Equal(new[] { "/setting:AutoStartDataSync:True", "-page", "RouteReadingMain,Data Synchronization" }, File.ReadAllLines(argsFile));
        }

        [Fact]
        public void S1_FirstRun_WritesTheLauncherDefaults()
        {
            var directory = TestDirectory.Create();

            RunLauncher(directory);

            var settings = new Settings(Path.Combine(directory, "Settings.xml"));
            Assert.Equal("RouteReading", settings["SyncPageLauncher.ApplicationName"]);
            Assert.Equal(Path.Combine("Program Files", "CalvaVo", "RouteReading.exe"), settings["SyncPageLauncher.ApplicationPath"]);
            Assert.Equal("45057", settings["SyncPageLauncher.Port"]);
            Assert.Equal("127.0.0.1", settings["SyncPageLauncher.IPAddress"]);
            Assert.Equal("Data Synchronization", settings["SyncPageLauncher.Page"]);
        }

        [Fact]
        public void S2_Running_SendsGotoAndWaitsForTheReply()
        {
            var directory = TestDirectory.Create();
            var name = "RouteReading-S2-" + Guid.NewGuid().ToString("N");
            var port = TestDirectory.FreePort();
            var settings = LauncherSettings(directory, name);
            settings["SyncPageLauncher.Port"] = port.ToString();
            settings["SyncPageLauncher.IPAddress"] = "127.0.0.1";
            settings["SyncPageLauncher.Page"] = "Data Synchronization";
            settings.Save();

            var received = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // Holding a mutex with the configured name makes the launcher treat the program as
            // already running.
            var mutex = NativeMethods.CreateMutex(IntPtr.Zero, false, name);
            try
            {
                // Every command received is recorded and answered with "done". The launcher must
                // get that reply and exit before the listener is disposed.
                using (new TcpConnectionListener(new IPEndPoint(IPAddress.Loopback, port), coms =>
                    new ASCIIClient(coms, (client, command) => { received.Enqueue(command); client.Send("done"); })))
                {
                    RunLauncher(directory);
                }
            }
            finally
            {
                // The handle is closed in finally so the mutex is released even when the launcher
                // times out.
                NativeMethods.CloseHandle(mutex);
            }

            Assert.Equal(new[] { "goto:Data Synchronization" }, received.ToArray());
        }
    }
}
