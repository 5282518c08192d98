/*
 * Runs the RouteReading program in this process and steps through its pages to check what it
 * leaves behind. The base class prepares the shared process state before each run: the current
 * directory, two environment variables and a memory stick folder at the root. It deletes that
 * folder again on Dispose. Each test seeds the stick and calls Run with device rows, page
 * arguments and a delegate of steps. The steps navigate, choose list rows and pre-queue the
 * answers to dialogs and selections. Afterwards the test reads the saved settings file, the stick
 * folders and the archives. The tests share one xunit collection, so xunit runs them one at a time
 * over that common folder and environment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Native;
using CalvaVo.FieldSoftware.RouteReading.TransferStrategy;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// RouteReading started by its Main in the stand-ins' directory, its memory stick the folder
    /// /Hard Disk/, its configuration and named mutex in a folder of the test's own.
    /// </summary>
    public abstract class RouteReadingRun : IDisposable
    {
        /// <summary>
        /// An absolute path at the filesystem root, so every run shares one stick. The constructor
        /// and Dispose both delete it, so a test has no stick unless it calls Insert or Plug.
        /// </summary>
        protected const string Stick = "/Hard Disk/";
        protected readonly DeviceStandIns devices;
        /// <summary>
        /// A new folder for each test instance. It becomes both XDG_CONFIG_HOME and
        /// COREDLL_MUTEX_DIR, so the program's configuration, route database and archives land
        /// here, and the load/unload test counts the zip files under it.
        /// </summary>
        protected readonly string config = TestDirectory.Create();

        protected RouteReadingRun(DeviceStandIns devices)
        {
            this.devices = devices;
            // The other RouteReading tests leave the process in a folder they removed.
            Environment.CurrentDirectory = devices.Directory;
            // Set before Run starts Main, so the program reads it on its first probe of the
            // devices.
            devices.Set("transceiver.model", "\"ME\"");
            // Environment variables are read by the program because Main runs inside this test
            // process, so they must be set before Run.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Environment.SetEnvironmentVariable("COREDLL_MUTEX_DIR", config);
            if (Directory.Exists(Stick))
                Directory.Delete(Stick, true);
        }

        public void Dispose()
        {
            if (Directory.Exists(Stick))
                Directory.Delete(Stick, true);
        }

        /// <summary>
        /// Removes the first-run default entry, appends an IMR.Port setting unless the caller gave
        /// one, then hands everything to ProgramRun.Start. For example, the arguments "-page",
        /// "RouteReadingMain" gain a third, "/setting:\"IMR.Port:N\"", where N is a port found
        /// free.
        /// </summary>
        protected void Run(IEnumerable<string> rows, Action<ProgramRun> steps, params string[] args)
        {
            // Main adds its first-run route reading defaults under this name on every start.
            Settings.DefaultAssignments.Remove("Route Reading Setting");
            // This is a substring test over every argument. The message receiver test passes its
            // own port, which it also wrote into the launcher's settings, so no second IMR.Port is
            // added.
            if (!args.Any(item => item.Contains("IMR.Port")))
                args = args.Concat(new[] { "/setting:\"IMR.Port:" + TestDirectory.FreePort() + "\"" }).ToArray();
            // Rows may be null, as in the first-run test, and is passed on unchanged.
            ProgramRun.Start("RouteReading.exe", devices.Directory, rows, steps, args);
        }

        /// <summary>
        /// This handheld's stick (or another's), the sample files in its Load folder.
        /// </summary>
        protected static void Insert(string sample, string id = null)
        {
            // Load and Unload both exist, so the program sees a stick it has already set up, not
            // one it must initialise.
            Directory.CreateDirectory(Path.Combine(Stick, "Load"));
            Directory.CreateDirectory(Path.Combine(Stick, "Unload"));
            // An empty claim file named by a device id; with no id given it is this handheld's
            // own, so no association or foreign-stick dialog follows.
            File.WriteAllText(Path.Combine(Stick, (id ?? NativeMethods.GetDeviceID()) + ".ID"), string.Empty);
            // With no sample the Load folder stays empty. Otherwise every file of Data/<sample>
            // under the test's base directory is copied in.
            if (sample != null)
                foreach (var file in new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", sample)).GetFiles())
                    file.CopyTo(Path.Combine(Stick, "Load", file.Name));
        }
    }

    /// <summary>
    /// RouteReading's main page and its settings, the IR head on COM1 and the ORION ME radio on
    /// COM7; its route database and archives go under the test's configuration folder.
    /// </summary>
    [Collection("Devices")]
    public class RouteReadingProgramTests : RouteReadingRun
    {
        private static readonly string[] Devices = { "IR Head@COM1", "ORION ME@COM7" };

        public RouteReadingProgramTests(DeviceStandIns devices) : base(devices)
        {
        }

        /// <summary>
        /// Builds a new reader over Settings.xml on each access, so polling it inside WaitFor sees
        /// whatever the program has saved since.
        /// </summary>
        private RouteReadingSettings SavedSettings
        {
            get { return new RouteReadingSettings(new Settings(devices.PathOf("Settings.xml"))); }
        }

        /// <summary>
        /// A stick with the claim file of the id (none for null) and the sample in its Load folder,
        /// put in place at once.
        /// </summary>
        private static void Plug(string id, string sample)
        {
            // The stick is built under a unique name and then moved into place, so the program
            // never sees a half-filled folder.
            var made = "/stick-" + Guid.NewGuid().ToString("N") + "/";
            Directory.CreateDirectory(Path.Combine(made, "Load"));
            if (id != null)
                File.WriteAllText(Path.Combine(made, id + ".ID"), string.Empty);
            if (sample != null)
                foreach (var file in new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", sample)).GetFiles())
                    file.CopyTo(Path.Combine(made, "Load", file.Name));
            // With an id the stick is left with only its claim file. The foreign-stick case later
            // asserts that Load is still absent after the warning.
            if (id != null)
                Directory.Delete(Path.Combine(made, "Load"));
            // A single rename to the stick path, which must not exist yet. The constructor and the
            // removal step in the insertion test make sure of that.
            Directory.Move(made, Stick);
        }

        private static List<object> Rows(ProgramRun app)
        {
            // The visible MenuListBox wraps a ListBox; its Items are the row models of the current
            // page.
            return ProgramRun.Find<ListBox>(app.Find<MenuListBox>(list => list.Visible), list => true).Items.Cast<object>().ToList();
        }

        private static List<DetailedMenuModel> Menu(ProgramRun app)
        {
            return Rows(app).Cast<DetailedMenuModel>().ToList();
        }

        private static TransferSummary Summary(ProgramRun app, int index)
        {
            var rows = Rows(app);
            // Returns null while the list has no row at that index yet, so WaitFor conditions can
            // poll from the start without throwing.
            return rows.Count > index ? ((TransferSummaryViewModel)rows[index]).Summary : null;
        }

        /// <summary>
        /// Chooses the row of the page's list, as Enter does.
        /// </summary>
        private static void Choose(ProgramRun app, int index)
        {
            var list = app.Find<MenuListBox>(box => box.Visible);
            // Waits for the row before selecting it; setting SelectedIndex on an unfilled list
            // would fail.
            app.WaitFor(() => Rows(app).Count > index);
            list.SelectedIndex = index;
            // OnKeyDown is protected, so it is reached through reflection. It is raised on the
            // inner ListBox, the control whose selection was just set.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ProgramRun.Find<ListBox>(list, box => true), new object[] { new KeyEventArgs(Keys.Enter) });
            // Pumping lets the work started by Enter run before the caller checks the result.
            app.Pump();
        }

        private static void Go(ProgramRun app, string page)
        {
            // Navigates to the named page, then pumps so its rows are built before the next step
            // reads them.
            app.Shell.Navigate(page, true);
            app.Pump();
        }

        [Fact]
        public void RR1_RR2_FirstRunDefaultsTimeCheckMainPageLicenseAndExit()
        {
            // The stick carries this handheld's claim file but an empty Load folder, so no stick
            // dialog should appear.
            Insert(null);
            // No device rows are passed, so the device list checked afterwards is the first-run
            // default set.
            Run(null, app =>
            {
                Assert.Equal("Time Verification", app.Shell.CurrentPage);
                // The left key accepts the time check, which leads on to the main page.
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.CurrentPage == "RouteReadingMain");
                Assert.Equal(new[] { "Read Route", "Load/Unload", "Route File Management", "Settings (Limited Functionality)" }, Menu(app).Select(item => item.Title));
                Assert.Equal("No route loaded", Menu(app)[0].Description);
                Assert.False(Menu(app)[0].ActionEnabled);

                // One answer for each of the two dialogs, queued before the menu commands that
                // open them. Dialogs records each as title, a bar, then text.
                app.Answers.Enqueue("OK");
                app.Answers.Enqueue("OK");
                app.Shell.RunMenu("View License");
                app.Shell.RunMenu("View Trademarks");
                app.WaitFor(() => app.Dialogs.Count == 2);
                Assert.Equal("License|License Text", app.Dialogs[0]);
                Assert.StartsWith("Trademarks|", app.Dialogs[1]);
                Assert.DoesNotContain(app.Dialogs, item => item.Contains("Memory Stick"));
                // The right key on the main page ends the program; Exited is read after it.
                app.Shell.PressRight();
                Assert.True(app.Exited);
            });
            // Read after the program has exited, so this is what it saved on the way out.
            var settings = new Settings(devices.PathOf("Settings.xml"));
            // The radio's row is the type its version answer names within the probe's 2 s (ESeries' E2
            // checks the same probe); on a loaded machine the answer may come too late for it.
            Assert.Equal(new[] { "IR Head@COM1", "GPS@COM2", "COM7" }, settings.DeviceSettings.Select(row => row["Type"].StartsWith("ORION ") ? row["Port"] : row["Type"] + "@" + row["Port"]));
            // First-run defaults written by Main, since Run removed the assignment entry
            // beforehand.
            Assert.Equal(2, SavedSettings.QuickKeyTapCount);
            Assert.Equal(TransferMethod.MemoryStick, SavedSettings.TransferMethod);
            Assert.Equal("Overall Progress", settings["VisibleDisplayFields.7"]);
        }

        [Fact]
        public void RR3_LoadFromTheStickShowsTheRouteAndTheUnloadIsWrittenAndArchived()
        {
            Insert("XmlV1");
            Run(Devices, app =>
            {
                // The summary of the stick's Load folder becomes available once the program has
                // read it: three services in this sample.
                app.WaitFor(() => Summary(app, 0) != null && Summary(app, 0).IsAvailable);
                Assert.Equal("Services: 3", Summary(app, 0).Text);
                // Choosing the row loads the route; the main page then names it and enables
                // reading.
                Choose(app, 0);
                app.WaitFor(() => app.Shell.CurrentPage == "RouteReadingMain" && Menu(app)[0].ActionEnabled);
                Assert.Equal("Read Route - Active Route: R100", Menu(app)[0].Title);
                Assert.Contains("0 of 3 Completed", Menu(app)[0].Description);
                Assert.StartsWith("Loaded ", Menu(app)[1].Description);
                // The load moves the files off the stick, leaving Load empty.
                Assert.Empty(Directory.GetFiles(Path.Combine(Stick, "Load")));

                Go(app, "Data Synchronization");
                app.WaitFor(() => Summary(app, 0) != null && Summary(app, 0).IsAvailable);
                // On this page the same first row now runs the unload. The wait needs both the
                // unload file and a saved transfer event starting "Unloaded ".
                Choose(app, 0);
                app.WaitFor(() => File.Exists(Path.Combine(Stick, "Unload", "RecUnload.xml")) && SavedSettings.LastTranferEvent.StartsWith("Unloaded "));
                Assert.Equal("Data Synchronization", app.Shell.CurrentPage);
            }, "-page", "RouteReadingMain,Data Synchronization");
            // Splitting on the record tag yields one more piece than there are tags: three records
            // give four pieces, hence the minus one.
            Assert.Equal(3, File.ReadAllText(Path.Combine(Stick, "Unload", "RecUnload.xml")).Split(new[] { "<AccountRecord>" }, StringSplitOptions.None).Length - 1);
            // Exactly one archive under the configuration folder, made by this run's unload.
            Assert.Single(Directory.GetFiles(config, "*.zip", SearchOption.AllDirectories));
        }

        [Fact]
        public void RR4_StickInsertedIsAssociatedAForeignOneWarnsAndRemovalRefreshesTheRows()
        {
            // No Insert here, so the program starts with no stick present.
            Run(Devices, app =>
            {
                app.WaitFor(() => Summary(app, 0) != null);
                Assert.Equal("No memory stick attached", Summary(app, 0).Text);

                // A stick is inserted as a whole: its folder appears at once.
                app.Answers.Enqueue("Yes");
                Plug(null, "XmlV1");
                // Accepting makes the program write this handheld's claim file and create the
                // Unload folder.
                app.WaitFor(() => File.Exists(Path.Combine(Stick, NativeMethods.GetDeviceID() + ".ID")) && Directory.Exists(Path.Combine(Stick, "Unload")));
                app.WaitFor(() => Summary(app, 0).Text == "Services: 3");
                Assert.Contains("Associate Memory Stick", app.Dialogs[0]);

                // Removing the folder stands for pulling the stick; the summary row must refresh
                // on its own.
                Directory.Delete(Stick, true);
                app.WaitFor(() => Summary(app, 0).Text == "No memory stick attached");

                // Acknowledges the warning raised by a stick claimed by another id.
                app.Answers.Enqueue("OK");
                Plug("0123456789AB", null);
                app.WaitFor(() => app.Dialogs.Count == 2);
                Assert.Contains("Foreign Memory Stick", app.Dialogs[1]);
                // The foreign stick is left as it came: no Load folder is created on it.
                Assert.False(Directory.Exists(Path.Combine(Stick, "Load")));
            }, "-page", "RouteReadingMain,Data Synchronization");
        }

        [Fact]
        public void RR6_S2_MessageReceiverGoesToDataSynchronizationAndSyncs_StartCommModeSendsIt()
        {
            Insert("XmlV3");
            // One port shared by the launcher's settings and the program's IMR.Port argument, so
            // the launcher reaches this run.
            var port = TestDirectory.FreePort();
            var launcher = TestDirectory.Create();
            var launcherSettings = new Settings(Path.Combine(launcher, "Settings.xml"));
            launcherSettings["SyncPageLauncher.ApplicationName"] = "RouteReading";
            launcherSettings["SyncPageLauncher.Port"] = port.ToString();
            launcherSettings["SyncPageLauncher.IPAddress"] = "127.0.0.1";
            launcherSettings["SyncPageLauncher.Page"] = "Data Synchronization";
            launcherSettings.Save();
            Run(Devices, app =>
            {
                var replies = new List<string>();
                // Opening a page straight over the socket is answered "error" and the page does
                // not change.
                using (var client = new ASCIIClient(new TcpCommunications(IPAddress.Loopback, port), (sender, reply) => replies.Add(reply)))
                {
                    client.Send("open:Data Synchronization");
                    app.WaitFor(() => replies.Count == 1);
                    Assert.Equal("error", replies[0]);
                }
                Assert.Equal("RouteReadingMain", app.Shell.CurrentPage);

                // The launcher runs in its own folder, so it reads the settings saved above.
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StartCommMode.exe") + "\"") { WorkingDirectory = launcher, UseShellExecute = false };
                using (var process = Process.Start(start))
                {
                    app.WaitFor(() => process.HasExited);
                    Assert.Equal(0, process.ExitCode);
                }
                app.WaitFor(() => SavedSettings.LastTranferEvent != null);
                Assert.Equal("Data Synchronization", app.Shell.CurrentPage);
                Assert.StartsWith("Loaded ", SavedSettings.LastTranferEvent);
                // The sync triggered through the launcher leaves this flag off.
                Assert.False(SavedSettings.AutoStartDataSync);
            }, "-page", "RouteReadingMain", "/setting:\"IMR.Port:" + port + "\"");
        }

        [Fact]
        public void S1_StartCommModeStartsRouteReadingOnDataSynchronizationWhichSyncsByItself()
        {
            Insert("Udc");
            var directory = TestDirectory.Create();
            var settings = new Settings(Path.Combine(directory, "Settings.xml"));
            settings["SyncPageLauncher.ApplicationName"] = "RouteReading";
            settings["SyncPageLauncher.ApplicationPath"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RouteReading.exe");
            // The launcher's port and the program's IMR.Port are the same value, so the program it
            // starts listens where it sends.
            settings["SyncPageLauncher.Port"] = settings["IMR.Port"] = TestDirectory.FreePort().ToString();
            settings["SyncPageLauncher.IPAddress"] = "127.0.0.1";
            settings["SyncPageLauncher.Page"] = "Data Synchronization";
            // Marks device defaults as already assigned for the program the launcher starts from
            // this folder.
            settings["DeviceDefaultsAssigned"] = bool.TrueString;
            settings.Save();

            using (var launcher = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StartCommMode.exe") + "\"") { WorkingDirectory = directory, UseShellExecute = false }))
                Assert.True(launcher.WaitForExit(30000));
            try
            {
                var timer = Stopwatch.StartNew();
                // The program runs in another process, so its settings file is polled every 500 ms
                // for up to 60 s until a transfer event appears.
                while (new Settings(Path.Combine(directory, "Settings.xml"))["LastTranferEvent"] == null && timer.Elapsed < TimeSpan.FromSeconds(60))
                    Thread.Sleep(500);
                Assert.StartsWith("Loaded ", new Settings(Path.Combine(directory, "Settings.xml"))["LastTranferEvent"]);
                Assert.Empty(Directory.GetFiles(Path.Combine(Stick, "Load")));
            }
            finally
            {
                // The RouteReading that StartCommMode started: the process working in this directory.
                foreach (var process in Directory.GetDirectories("/proc").Where(item => Path.GetFileName(item).All(char.IsDigit)))
                {
                    try
                    {
                        var cwd = new byte[4096];
                        // readlink returns the byte count without a terminator, or -1 on failure;
                        // only a positive length is compared.
                        var length = readlink(Path.Combine(process, "cwd"), cwd, cwd.Length);
                        if (length > 0 && System.Text.Encoding.UTF8.GetString(cwd, 0, length) == directory && File.ReadAllText(Path.Combine(process, "cmdline")).Contains("RouteReading.exe"))
                            Process.GetProcessById(int.Parse(Path.GetFileName(process))).Kill();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        [Fact]
        public void RR7_RouteFileManagementClearsTheDataAndUnarchivesThePreviousUnload()
        {
            Insert("Udc");
            Run(Devices, app =>
            {
                var errors = new List<Error>();
                // Loading and unloading are run directly through the container so there is
                // something to clear and an archive to restore.
                new MemoryStickLoadStrategy(app.Container, new DirectoryInfo(Path.Combine(Stick, "Load"))).Execute(new Reporter(), errors);
                app.Container.GetInstance<MemoryStickUnloadStrategy>().Execute(new Reporter(), errors);
                Assert.Empty(errors);

                Go(app, "Route File Management");
                // Both rows are enabled: an archived unload and a loaded route exist.
                Assert.Equal(new[] { true, true }, Menu(app).Select(item => item.ActionEnabled));
                app.Answers.Enqueue("Yes");
                // The clear asks to confirm, answered Yes from the queue, then disables its row
                // and deletes the database file.
                Choose(app, 1);
                app.WaitFor(() => !Menu(app)[1].ActionEnabled);
                Assert.Contains("Clear Route?", app.Dialogs[0]);
                Assert.False(File.Exists(app.Container.GetInstance<IRouteReadingDataServiceFactory>().DefaultDatabaseLocation().FullName));

                Choose(app, 0);
                app.WaitFor(() => app.Shell.CurrentPage == "Unarchive Previous Unload");
                // Choosing the first archive restores the route with none of its three services
                // completed.
                Choose(app, 0);
                app.WaitFor(() => app.Shell.CurrentPage == "RouteReadingMain");
                Assert.Contains("0 of 3 Completed", Menu(app)[0].Description);
                // Unloaded again: the UDC unload reads the header of the file loaded.
                new DirectoryInfo(Path.Combine(Stick, "Unload")).GetFiles().ToList().ForEach(file => file.Delete());
                app.Container.GetInstance<MemoryStickUnloadStrategy>().Execute(new Reporter(), errors);
                Assert.Empty(errors);
                // The Unload folder was emptied first, so this file shows that the second unload
                // wrote it.
                Assert.True(File.Exists(Path.Combine(Stick, "Unload", "udc.dat")));
            }, "-page", "RouteReadingMain");
        }

        [Fact]
        public void RR16_SettingsPagesAreSavedAndReadBack()
        {
            // Removing the value first means the final check can only pass on a value written by
            // this run.
            using (var dock = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AWC\Dock"))
                dock.DeleteValue("DockAppName", false);
            Run(Devices, app =>
            {
                // Hardware Options' Add offers the registered device managers' names.
                Assert.Contains("Touch", app.Container.Model.Get(typeof(IDeviceManager)).Keys);
                // The first row is present because of the features setting passed in the run's
                // arguments.
                Assert.Equal(new[] { "Enable BEACON AMA Functionality", "Hardware Options", "Route Reading Options", "Route Processing Options", "Data Transfer Options", "Select Language" }, Menu(app).Select(item => item.Title));

                Go(app, "Route Reading Options");
                // Each selection is queued before the Choose whose picker consumes it; value 1
                // becomes QuickKeyTapCount 1.
                app.Selections.Enqueue(new FieldItem<int>(1, "Single Tap"));
                Choose(app, 2);
                Go(app, "Comment Display Options");
                app.Selections.Enqueue(bool.TrueString);
                Choose(app, 0);

                // High/Low Options is behind the password (none set: an empty one).
                Go(app, "Route Processing Options");
                // Each dialog step gets the dialog and returns true once it has handled it. Here
                // it clicks OK with the password field left as it is.
                app.DialogSteps.Enqueue(dialog =>
                {
                    ProgramRun.Find<Button>(dialog, button => button.Text == "OK").PerformClick();
                    return true;
                });
                Choose(app, 0);
                app.WaitFor(() => app.Shell.CurrentPage == "High/Low Options");
                // Value 2 is saved as RequiresRetryEntry.
                app.Selections.Enqueue(new FieldItem<int>(2, "Requires Reentry"));
                Choose(app, 4);

                Go(app, "Data Transfer Options");
                app.Selections.Enqueue(bool.TrueString);
                Choose(app, 2);
                // Fills the name dialog. The wait that follows checks that the row shows the new
                // value before the run moves on.
                app.DialogSteps.Enqueue(dialog =>
                {
                    ProgramRun.Find<TextBox>(dialog, box => true).Text = "Truck 7";
                    ProgramRun.Find<Button>(dialog, button => button.Text == "OK").PerformClick();
                    return true;
                });
                Choose(app, 3);
                app.WaitFor(() => Menu(app)[3] is DetailedMenuWithValueModel && ((DetailedMenuWithValueModel)Menu(app)[3]).ValueString == "Truck 7");

                Go(app, "Display Field Font Size");
                // The fourth size row is chosen; it is read back as a font size of 10.
                Choose(app, 3);
                Go(app, "Reading Entry Directions");
                app.Selections.Enqueue(new FieldItem<string>("Right To Left", "Right To Left"));
                // The second row takes this direction, saved at index 2 of TextEntryDirections.
                Choose(app, 1);

                Go(app, "Configure Test Circles");
                app.Selections.Enqueue(bool.TrueString);
                Choose(app, 0);
            }, "-page", "RouteReadingSettings", "/setting:\"BEACON.FeaturesEnable:True\"");

            // Read after the run ended, so each value is what the settings pages saved.
            var saved = SavedSettings;
            Assert.Equal(1, saved.QuickKeyTapCount);
            Assert.True(saved.ShowAlertCode);
            Assert.Equal(ManualEntryExceptionProcessing.RequiresRetryEntry, saved.ManualEntryExceptionProcessing);
            Assert.True(saved.AutoSyncOnDock);
            Assert.Equal("Truck 7", saved.DeviceName);
            Assert.Equal(10, saved.DisplayFieldFontSize);
            Assert.Equal("Right To Left", saved.TextEntryDirections[2]);
            var settings = new Settings(devices.PathOf("Settings.xml"));
            Assert.True(new TestCircleLoader(settings).Loaded.First().Active);
            // The dock value is present again, so the run wrote it after the test deleted it.
            using (var dock = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\AWC\Dock"))
                Assert.Equal(@"\Program Files\Fabrikam\StartCommMode.exe", dock.GetValue("DockAppName"));
        }

        /// <summary>
        /// POSIX readlink from the C library, used to read each process's cwd link under /proc.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);

    }
}
