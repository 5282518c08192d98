/*
 * Runs RouteReading against two local servers that start once for the test class: an FTP server
 * and a Python script serving the BEACON HTTP API. TransferServers starts both on free loopback
 * ports and waits until each accepts TCP connections. It offers Post for calls to the script and
 * kills both processes on dispose. TransferTests points the program at those ports through
 * /setting arguments and drives the Data Synchronization page by pressing Enter on its first row.
 * Each test then checks what reached the server folders and what the program saved to
 * Settings.xml, with its own config folder set through environment variables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Presenter;
using CalvaVo.FieldSoftware.RouteReading.TransferStrategy;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.View;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// The FTP server (Debian's pyftpdlib, user reader / secret) and the BEACON stand-in
    /// (stubs/beacon/beacon.py) on 127.0.0.1, each with a folder of its own.
    /// </summary>
    public class TransferServers : IDisposable
    {
        /// <summary>
        /// Each server gets a new folder of its own. Ftp is the FTP root, where tests use Load and
        /// Unload; Beacon is the script's data folder, holding keys.json, Routes and Received.
        /// </summary>
        public readonly string Ftp = TestDirectory.Create(), Beacon = TestDirectory.Create();
        public readonly int FtpPort = TestDirectory.FreePort(), BeaconPort = TestDirectory.FreePort();
        private readonly List<Process> servers = new List<Process>();

        public TransferServers()
        {
            // The pyftpdlib flags bind to loopback on FtpPort, allow writes with -w, and serve Ftp
            // as the root. The user name and password must match the FTP.UserName and FTP.Password
            // settings that Run passes.
            Start("-m pyftpdlib -i 127.0.0.1 -p " + FtpPort + " -w -u reader -P secret -d \"" + Ftp + "\"", FtpPort);
            // The script takes its data folder and port as plain arguments; the path is quoted in
            // case it holds spaces.
            Start("\"" + Path.Combine(TestDirectory.Repository(), "stubs", "beacon", "beacon.py") + "\" \"" + Beacon + "\" " + BeaconPort, BeaconPort);
        }

        /// <summary>
        /// Polls the port every 200 ms and returns on the first connection that succeeds. If
        /// nothing listens within 20 s, the loop ends without an error, and the first test that
        /// needs the server fails instead.
        /// </summary>
        private void Start(string arguments, int port)
        {
            // In a folder that stands: other tests leave the process in one they removed.
            servers.Add(Process.Start(new ProcessStartInfo("/usr/bin/python3", arguments) { UseShellExecute = false, WorkingDirectory = Ftp }));
            for (var timer = Stopwatch.StartNew(); timer.Elapsed < TimeSpan.FromSeconds(20); Thread.Sleep(200))
            {
                try
                {
                    // A SocketException here only means the server is not listening yet, so the
                    // loop sleeps and tries again.
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                }
            }
        }

        /// <summary>
        /// WebClient.UploadString sends the JSON as a POST body to the beacon port and returns the
        /// response body.
        /// </summary>
        public string Post(string path, string json)
        {
            using (var client = new WebClient())
                return client.UploadString("http://127.0.0.1:" + BeaconPort + path, json);
        }

        public void Dispose()
        {
            // Only processes that are still running are killed, and each kill is awaited, so the
            // ports and folders are free once the fixture is gone.
            foreach (var server in servers.Where(server => !server.HasExited))
            {
                server.Kill();
                server.WaitForExit();
            }
        }
    }

    /// <summary>
    /// RR5 and RR17: RouteReading started by its Main on Data Synchronization with the transfer
    /// method set, against the FTP server and the BEACON stand-in.
    /// </summary>
    [Collection("Devices")]
    public class TransferTests : IClassFixture<TransferServers>
    {
        private readonly DeviceStandIns devices;
        private readonly TransferServers servers;
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a new config folder.
        /// </summary>
        private readonly string config = TestDirectory.Create();

        public TransferTests(DeviceStandIns devices, TransferServers servers)
        {
            this.devices = devices;
            this.servers = servers;
            Environment.CurrentDirectory = devices.Directory;
            // The config and mutex folders both point at the per-test folder, which is why the RR5
            // Beacon test finds its .meta file under config.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Environment.SetEnvironmentVariable("COREDLL_MUTEX_DIR", config);
            // The FTP fixture is shared by every test in the class, so Unload is removed here;
            // otherwise a RecUnload.xml left by an earlier test could satisfy a later assertion.
            if (Directory.Exists(Path.Combine(servers.Ftp, "Unload")))
                Directory.Delete(Path.Combine(servers.Ftp, "Unload"), true);
        }

        private void Run(Action<ProgramRun> steps, params string[] settings)
        {
            // DefaultAssignments is static and outlives each run, so the entry is removed before
            // every start.
            Settings.DefaultAssignments.Remove("Route Reading Setting");
            // Each item becomes /setting:"Key:Value", and test settings come after the defaults.
            // For example, "TransferMethod:2" is passed as /setting:"TransferMethod:2". IMR.Port
            // gets a fresh free port on every run.
            var args = new[] { "RouteReadingDefaultsAssigned:True", "IMR.Port:" + TestDirectory.FreePort(), "BEACON.Url:http://127.0.0.1:" + servers.BeaconPort + "/",
                "FTP.Address:ftp://127.0.0.1:" + servers.FtpPort + "/", "FTP.UserName:reader", "FTP.Password:secret" }.Concat(settings)
                .Select(item => "/setting:\"" + item + "\"").Concat(new[] { "-page", "RouteReadingMain,Data Synchronization" });
            ProgramRun.Start("RouteReading.exe", devices.Directory, new string[0], steps, args.ToArray());
        }

        private Settings Saved
        {
            // The file is read again on every access, so WaitFor conditions see what the program
            // has written most recently.
            get { return new Settings(devices.PathOf("Settings.xml")); }
        }

        private static void Put(string sample, string folder)
        {
            Directory.CreateDirectory(folder);
            // Copies every file from Data/<sample> beside the test binaries into the folder,
            // overwriting any file with the same name.
            foreach (var file in new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", sample)).GetFiles())
                file.CopyTo(Path.Combine(folder, file.Name), true);
        }

        private static TransferSummary Summary(ProgramRun app)
        {
            var rows = ProgramRun.Find<ListBox>(app.Find<MenuListBox>(list => list.Visible), list => true).Items;
            // Returns null while the list is empty or its first row is not a transfer summary, for
            // example while the main page is showing.
            return rows.Count > 0 && rows[0] is TransferSummaryViewModel ? ((TransferSummaryViewModel)rows[0]).Summary : null;
        }

        private static string MainRow(ProgramRun app)
        {
            var rows = ProgramRun.Find<ListBox>(app.Find<MenuListBox>(list => list.Visible), list => true).Items;
            // Joins the first row's title and description, so a check such as Contains("R100") can
            // match either part.
            return rows.Count > 0 && rows[0] is DetailedMenuModel ? ((DetailedMenuModel)rows[0]).Title + " " + ((DetailedMenuModel)rows[0]).Description : null;
        }

        /// <summary>
        /// Opens Data Synchronization's first row as Enter does once it is available.
        /// </summary>
        private static void Transfer(ProgramRun app, string rowText)
        {
            // Navigates only when needed, so calling Transfer while already on the page keeps the
            // current page.
            if (app.Shell.CurrentPage != "Data Synchronization")
                app.Shell.Navigate("Data Synchronization", true);
            // Waits until the first row is enabled and reads the expected text, such as "FTP
            // Load", before acting on it.
            app.WaitFor(() => Summary(app) != null && Summary(app).IsAvailable && Summary(app).Text == rowText);
            var list = app.Find<MenuListBox>(box => box.Visible);
            list.SelectedIndex = 0;
            // OnKeyDown is protected on Control, so it is called by reflection on the inner
            // ListBox. Selecting index 0 first makes the Enter press act on the first row.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ProgramRun.Find<ListBox>(list, box => true), new object[] { new KeyEventArgs(System.Windows.Forms.Keys.Enter) });
            app.Pump();
        }

        /// <summary>
        /// Waits for the program to get back to its main page with the route; a transfer that
        /// stopped there tells the lines its progress window shows.
        /// </summary>
        private static void WaitForMain(ProgramRun app, Func<string, bool> row)
        {
            try
            {
                // A missing row becomes "" so that predicates such as Contains never receive null.
                app.WaitFor(() => app.Shell.CurrentPage == "RouteReadingMain" && row(MainRow(app) ?? ""));
            }
            catch (TimeoutException exception)
            {
                // Rethrows with every open progress window as "caption: line, line", separated by
                // " / ", and keeps the timeout as the inner exception.
                throw new TimeoutException(string.Join(" / ", Application.OpenForms.OfType<ProgressReporterForm>().Select(form => form.Text + ": " + string.Join(", ", ProgramRun.Find<ListBox>(form, list => true).Items.Cast<object>()))), exception);
            }
        }

        private static int Accounts(string file)
        {
            // n occurrences of the tag split the text into n + 1 pieces. For example, 3 account
            // records give 4 pieces, so the method returns 3.
            return File.ReadAllText(file).Split(new[] { "<AccountRecord>" }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void RR5_FtpLoadsTheRouteFromTheServerAndUnloadsToIt()
        {
            // With TransferMethod 2 the page offers separate "FTP Load" and "FTP Unload" rows.
            Put("XmlV1", Path.Combine(servers.Ftp, "Load"));
            Run(app =>
            {
                Transfer(app, "FTP Load");
                WaitForMain(app, row => row.Contains("R100"));
                // Loading empties the server's Load folder.
                Assert.Empty(Directory.GetFiles(Path.Combine(servers.Ftp, "Load")));
                // The progress windows already open are noted, so the wait below only looks at
                // windows opened by the unload.
                var before = Application.OpenForms.OfType<ProgressReporterForm>().ToList();
                Transfer(app, "FTP Unload");
                app.WaitFor(() => (Saved["LastTranferEvent"] ?? "").StartsWith("Unloaded "));
                app.WaitFor(() => !Application.OpenForms.OfType<ProgressReporterForm>().Except(before).Any(form => form.Visible));
            }, "TransferMethod:2");
            // This check runs after the program has exited and expects the three accounts of the
            // loaded route in the uploaded file.
            Assert.Equal(3, Accounts(Path.Combine(servers.Ftp, "Unload", "RecUnload.xml")));
        }

        [Fact]
        public void RR5_CombinedFtpThroughAutoWifiUnloadsThenLoadsInOneGo()
        {
            Put("XmlV1", Path.Combine(servers.Ftp, "Load"));
            Run(app =>
            {
                // The first combined transfer has nothing to unload yet and loads the XmlV1 route,
                // R100.
                Transfer(app, "FTP Load/Unload");
                WaitForMain(app, row => row.Contains("R100"));
                // A second route is put in place, so the next transfer must unload R100 and then
                // load the new route, shown as "0 of 3".
                Put("XmlV3", Path.Combine(servers.Ftp, "Load"));
                Transfer(app, "FTP Load/Unload");
                WaitForMain(app, row => row.Contains("0 of 3") && !row.Contains("R100"));
                Assert.Empty(Directory.GetFiles(Path.Combine(servers.Ftp, "Load")));
            }, "TransferMethod:3", "AutoStartWifiOnDataTransfer:True");
            Assert.Equal(3, Accounts(Path.Combine(servers.Ftp, "Unload", "RecUnload.xml")));
            // The last saved event being a load shows the unload ran before the load in the same
            // transfer.
            Assert.StartsWith("Loaded ", Saved["LastTranferEvent"]);
        }

        [Fact]
        public void RR17_PairingShowsTheCodeAndStoresTheKeysOnceApproved()
        {
            string code = null;
            Run(app =>
            {
                app.Shell.Navigate("Configure Data Synchronization", true);
                // Waits until keys.json holds an unapproved entry and the shell shows its short
                // code, then approves that code at the server.
                app.WaitFor(() => (code = Codes().FirstOrDefault()) != null && ProgramRun.Shows(app.Shell, code));
                servers.Post("/approve", "{\"shortCode\": \"" + code + "\"}");
                app.WaitFor(() => Saved["BEACON.SecretKey"] != null);
                app.WaitFor(() => ProgramRun.Shows(app.Shell, "Device Successfully Configured"));
            });
            // keys.json is keyed by access key, so the pending entry's property name is the access
            // key the program should have saved.
            var pending = BeaconKeys().Properties().Single(key => key.Value["shortCode"].Value<string>() == code).Name;
            var saved = Saved;
            Assert.Equal(pending, saved["BEACON.AccessKey"]);
            Assert.Equal(BeaconKeys()[pending]["secretKey"].Value<string>(), saved["BEACON.SecretKey"]);
            Assert.Null(saved["BEACON.PendingAccessKey"]);
            Assert.True(new RouteReadingSettings(saved).BEACONFeaturesEnable);
            Assert.Equal(TransferMethod.DataSynchronization, new RouteReadingSettings(saved).TransferMethod);
        }

        private JObject BeaconKeys()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(servers.Beacon, "keys.json")));
        }

        private IEnumerable<string> Codes()
        {
            // Yields nothing until keys.json exists. An entry whose secretKey is null has not been
            // approved yet.
            return File.Exists(Path.Combine(servers.Beacon, "keys.json")) ? BeaconKeys().Properties().Where(key => key.Value["secretKey"].Type == JTokenType.Null).Select(key => key.Value["shortCode"].Value<string>()) : new string[0];
        }

        /// <summary>
        /// A handheld paired through BEACONDeviceAPI, approved at the stand-in: its keys as settings.
        /// </summary>
        private string[] Paired()
        {
            // Pairs without the program: asks for a code, approves it at the server, then fetches
            // the secret key.
            var api = new BEACONDeviceAPI("http://127.0.0.1:" + servers.BeaconPort);
            var key = api.GetAcessCode("0123");
            servers.Post("/approve", "{\"shortCode\": \"" + key.ShortCode + "\"}");
            // Later code relies on this order: index 2 holds the access key and index 3 the secret
            // key.
            return new[] { "BEACON.FeaturesEnable:True", "TransferMethod:4", "BEACON.AccessKey:" + key.Value, "BEACON.SecretKey:" + api.GetSecretKey(key.Value) };
        }

        [Fact]
        public void RR5_BeaconSyncLoadsTheRouteItServesAndSendsItTheReadings()
        {
            var paired = Paired();
            Put("XmlV3", Path.Combine(servers.Beacon, "Routes"));
            Run(app =>
            {
                // The first transfer loads the route from Routes, and the second sends its
                // readings, leaving "No route".
                Transfer(app, "Synchronization required");
                WaitForMain(app, row => row.Contains("0 of 3"));
                Transfer(app, "Synchronization required");
                WaitForMain(app, row => row.Contains("No route"));
            }, paired);
            // Strips the setting prefix to get the access key, which names the folder holding this
            // device's uploads.
            var received = Path.Combine(servers.Beacon, "Received", paired[2].Substring("BEACON.AccessKey:".Length));
            Assert.Equal(new[] { "RecUnload.xml" }, Directory.GetFiles(received).Select(Path.GetFileName));
            Assert.Contains("accountId", File.ReadAllText(Path.Combine(received, "RecUnload.xml")));
            Assert.StartsWith("Synched ", Saved["LastTranferEvent"]);
            // Exactly one .meta file must exist under the config folder, and its second line must
            // end with the service count.
            Assert.EndsWith("Services: 3", File.ReadAllLines(Directory.GetFiles(config, "*.meta", SearchOption.AllDirectories).Single())[1]);
            Assert.Empty(Directory.GetFiles(Path.Combine(servers.Beacon, "Routes")));
        }

        [Fact]
        public void TransferErrors_WrongBeaconKeysAreRefused_AnFtpServerNotRunningGivesTheConnectionError()
        {
            var paired = Paired();
            // Appending "0" to the secret key makes the server refuse it, so the summary is
            // unavailable and reads "No internet access".
            paired[3] += "0";
            Run(app =>
            {
                app.WaitFor(() => Summary(app) != null && Summary(app).Text == "No internet access");
                Assert.False(Summary(app).IsAvailable);

                // The change goes to the running program's Settings, which switches it to FTP at a
                // free port where nothing listens.
                app.Container.GetInstance<Settings>()["TransferMethod"] = "2";
                app.Container.GetInstance<Settings>()["FTP.Address"] = "ftp://127.0.0.1:" + TestDirectory.FreePort() + "/";
                // Leaving the page makes Transfer navigate back to it, so the summary is built
                // again after the settings change.
                app.Shell.Navigate("RouteReadingMain", true);
                Transfer(app, "FTP Load");
                Form progress = null;
                app.WaitFor(() => (progress = Application.OpenForms.OfType<ProgressReporterForm>().FirstOrDefault(form => ProgramRun.Find<ListBox>(form, list => true).Items.Count > 0)) != null);
                Assert.StartsWith("Error occured during connection", (string)ProgramRun.Find<ListBox>(progress, list => true).Items[0]);
                // Either caption is accepted for the button that closes the progress window.
                ProgramRun.Find<Button>(progress, button => button.Text == "Ok" || button.Text == "OK").PerformClick();
                app.WaitFor(() => !Application.OpenForms.Cast<Form>().Contains(progress));
                Assert.Equal("Data Synchronization", app.Shell.CurrentPage);
            }, paired);
            // A transfer that failed saves no transfer event.
            Assert.Null(Saved["LastTranferEvent"]);
        }
    }
}
