/*
 * Runs the endpoint utility end to end against DeviceStandIns and also drives framework classes
 * directly. Each test sets device keys, starts the program through ProgramRun with device rows and
 * optional /setting arguments, then drives its shell, pages and dialogs. It then checks the UI and
 * the keys the devices hold afterwards. Helpers wrap the recurring moves: LogIn, Read, Install,
 * Click, Type and RunFromMainMenu. Answers, Selections and DialogSteps are filled before the
 * action that uses them, so their order is part of each test. The last tests skip the UI and call
 * the packet, CSV, package and IR classes directly on an IR head built by IRHead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.View;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// OrionEndpointUtility started by its Main in the stand-ins' directory: COM1 is the IR head,
    /// COM2 the GPS, COM7 the ORION ME radio.
    /// </summary>
    [Collection("Devices")]
    public class OrionEndpointUtilityTests
    {
        /// <summary>
        /// Each row is type@port. Most runs pass this array as the device settings. O2 passes null
        /// instead and expects the program's first run to write these same three rows, in this
        /// order.
        /// </summary>
        private static readonly string[] Devices = { "IR Head@COM1", "GPS@COM2", "ORION ME@COM7" };
        /// <summary>
        /// The quick log the program appends to. O3_O4 reads its last line after a reading change.
        /// </summary>
        private static readonly string QuickLog = "/Program Files/Northwind Field Applications/ORION Endpoint Utility/LogFiles/QK_LOG.csv";
        /// <summary>
        /// The fix the GPS device gives by default. O5 clears it to force manual entry, then
        /// restores it and expects the endpoint to end up with exactly this location.
        /// </summary>
        private const string Gps = "{\"latitude\": 43.0389, \"longitude\": -87.9065}";
        private readonly DeviceStandIns devices;

        /// <summary>
        /// The DeviceStandIns fixture is shared between the tests of the collection, and the
        /// Collection attribute keeps those tests from running in parallel. So the constructor
        /// writes back every key a test may change, and a test that needs other values overrides
        /// them after this runs.
        /// </summary>
        public OrionEndpointUtilityTests(DeviceStandIns devices)
        {
            this.devices = devices;
            // The device field picks which endpoint answers the IR head. Later tests switch it
            // through the dotted key ir_head.device; IRRules turns corrupt_checksum on.
            devices.Set("ir_head", "{\"device\": \"me_endpoint\", \"corrupt_checksum\": false}");
            devices.Set("transceiver.model", "\"ME\"");
            devices.Set("me_endpoint.reading", "1234567");
            devices.Set("me_endpoint.operating_mode", "1");
            // An empty refuse list lets every write through. Tests put a code in it to make the
            // endpoint refuse one write.
            devices.Set("me_endpoint.refuse", "[]");
            devices.Set("me_endpoint.discovery_mode", "false");
            devices.Set("ce_endpoint.serial", "80005678");
            devices.Set("ce_endpoint.operating_mode", "1");
            devices.Set("me_endpoint.firmware", "{\"type\": 1, \"major\": 2, \"minor\": 12}");
            devices.Set("me_endpoint.status", "{\"endpoint_type\": 2, \"indicators\": 0, \"dials\": 7, \"dual\": false}");
            devices.Set("me_endpoint.profile_interval", "60");
            // Five reads, newest first. O11 expects the oldest, 1234502, to open the third line of
            // the saved profile.
            devices.Set("me_endpoint.interval_history", "[[1234567, 0], [1234550, 0], [1234531, 0], [1234531, 16384], [1234502, 0]]");
            devices.Set("me_endpoint.valve_attached", "true");
            devices.Set("cellular_v5_endpoint.serial", "65012345");
            devices.Set("gps", Gps);
        }

        /// <summary>
        /// rows seeds the device settings (null leaves them to the program's first run), steps runs
        /// against the live program, and args are passed as the program's command line.
        /// </summary>
        private void Run(IEnumerable<string> rows, Action<ProgramRun> steps, params string[] args)
        {
            ProgramRun.Start("OrionEndpointUtility.exe", devices.Directory, rows, steps, args);
        }

        /// <summary>
        /// Past the time check and the splash with the PIN, to the main page.
        /// </summary>
        private static void LogIn(ProgramRun app, string pin)
        {
            // The first left press accepts the time verification page.
            app.Shell.PressLeft();
            app.Pump();
            // The splash has a single text box, so any box matches. The PIN set here decides the
            // menu: emode adds engineering entries that an ordinary PIN such as 1234 does not get.
            app.Find<TextBox>(box => true).Text = pin;
            app.Shell.PressLeft();
            app.Pump();
            // Fails fast if either press did not take, so later steps never run on the wrong page.
            Assert.Equal("EndpointUtilityMain", app.Shell.CurrentPage);
        }

        /// <summary>
        /// Clicks the button once the page's model has enabled it (later: once the window's step
        /// is over, for a button that opens a window of its own).
        /// </summary>
        private static bool Click(ProgramRun app, Control window, string text, bool later = false)
        {
            // Only a visible button with exactly this caption is taken, so a hidden control with
            // the same text is never clicked.
            var found = ProgramRun.Find<Button>(window, button => button.Text == text && button.Visible);
            // WaitFor pumps until the view model has enabled the button; a PerformClick on a
            // disabled button does nothing.
            app.WaitFor(() => found.Enabled);
            // BeginInvoke queues the click so this call returns first. A click that opens a window
            // of its own is sent this way, so the caller is not held until that window closes and
            // DialogSteps can work it meanwhile.
            if (later)
                found.BeginInvoke((Action)found.PerformClick);
            else
                found.PerformClick();
            // Returns true so the call can sit inside the && chains of the DialogSteps conditions.
            return true;
        }

        /// <summary>
        /// Types over the box's text as the message loop hands on a user's keys: each goes to the
        /// key handling of the box and its parents first, then to the box (a character as the
        /// character typed, Backspace as the key pressed).
        /// </summary>
        private static bool Type(ProgramRun app, TextBox box, string keys)
        {
            // Msg is a non-public enum of the WinForms assembly, so its type is fetched by name to
            // build the PostMessage signature.
            var msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            // Looks up the static non-public XplatUI.PostMessage overload that takes a handle, a
            // Msg and two pointers. If the assembly has no such overload, post is null and the
            // first key the box does not consume throws.
            var post = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
            // Focus and SelectAll make the first key replace the whole text, as a user typing over
            // it would.
            box.Focus();
            box.SelectAll();
            foreach (var key in keys)
            {
                // Control characters go as 0x100 (WM_KEYDOWN) and the rest as 0x102 (WM_CHAR),
                // with the character code as WParam. For Backspace that code, 8, is also its
                // virtual key code, so one value serves both messages.
                var message = Message.Create(box.Handle, char.IsControl(key) ? 0x100 : 0x102, (IntPtr)key, IntPtr.Zero);
                // PreProcessMessage lets the key handling of the box and its parents take the key
                // first; only a message they leave is posted to the box.
                if (!box.PreProcessMessage(ref message))
                    post.Invoke(null, new object[] { message.HWnd, Enum.ToObject(msg, message.Msg), message.WParam, message.LParam });
                // Pumping after each key lets the posted message and any binding update run before
                // the next key, so a check right after Type sees the final text and model value.
                app.Pump();
            }
            return true;
        }

        private static bool ProgramGps(Form gps)
        {
            // Program is a menu command of the GPS form, not a button, so it is clicked through
            // the form's menu.
            gps.Menu.MenuItems.Cast<MenuItem>().First(item => item.Text == "Program").PerformClick();
            return true;
        }

        private static string Location(Form advanced)
        {
            // The advanced dialog shows the programmed location in this label. O5 reads it to tell
            // when a Set GPS round has finished.
            return ProgramRun.Find<Label>(advanced, label => label.Name == "lblGpsLocation").Text;
        }

        /// <summary>
        /// The framework's IR head on the stand-in's port, outside the program: a settings file of its
        /// own, without the first-run rows the program's Main leaves to be added.
        /// </summary>
        private Devices.IRHeadDeviceManager IRHead()
        {
            // DefaultAssignments is static, so this removal holds for every Settings built later
            // in the same test process, not just this one.
            Settings.DefaultAssignments.Remove("Hardware Setting");
            // A fresh file name on each call keeps this IR head's settings apart from the
            // program's Settings.xml and from earlier calls.
            var settings = new Settings(devices.PathOf(Guid.NewGuid().ToString("N") + ".xml"));
            // The same COM1 path the program's IR head row uses, so both talk to the same device.
            settings.DeviceSettings.Add(new Dictionary<string, string> { { "Type", "IR Head" }, { "Port", devices.PathOf("COM1") } });
            return new Devices.IRHeadDeviceManager(settings, "IR Head");
        }

        /// <summary>
        /// Queues a button label for the next message box. It returns true so it can go before the
        /// click that raises the box inside a DialogSteps chain.
        /// </summary>
        private static bool Answer(ProgramRun app, string button)
        {
            app.Answers.Enqueue(button);
            return true;
        }

        private static IEnumerable<string> MenuTitles(ProgramRun app)
        {
            // The page's single list holds DetailedMenuModel items, and their titles are the
            // captions the tests look for.
            return app.Find<ListBox>(list => true).Items.Cast<DetailedMenuModel>().Select(item => item.Title);
        }

        /// <summary>
        /// "ORION IR Programming": Read, and the page of the family found.
        /// </summary>
        private static OrionIRProgrammingPageViewModel Read(ProgramRun app, string page, string model)
        {
            app.Shell.Navigate("ORION IR Programming", true);
            app.Pump();
            // Click waits for the read button to be enabled before pressing it.
            Click(app, app.Shell, "Initial IR Read");
            // The page reached names the endpoint family that answered on the head, which is how
            // the caller's expected page is checked.
            app.WaitFor(() => app.Shell.CurrentPage == page);
            // The view model is resolved by the family's name. Callers that only need the page
            // pass null, and O7 resolves its cellular model by type instead.
            return model == null ? null : app.Container.GetInstance<OrionIRProgrammingPageViewModel>(model);
        }

        /// <summary>
        /// "ORION Network Communication Test": Initial Read, then IR Start on step 1 (with or
        /// without network install), and the page that comes next.
        /// </summary>
        private static void Install(ProgramRun app, bool networkInstall, string page)
        {
            app.Shell.Navigate("ORION Network Communication Test", true);
            app.Pump();
            // The first left press does the initial read. Left must be enabled again on the second
            // page before the next press, or that press would be lost.
            app.Shell.PressLeft();
            app.WaitFor(() => app.Shell.CurrentPage == "ORION ME Installation Second Page" && app.Shell.LeftEnabled);
            // NetworkInstall is set on the view model between the two presses, so the second press
            // acts on it.
            app.Container.GetInstance<OrionMeInstallerViewModel>().NetworkInstall = networkInstall;
            app.Shell.PressLeft();
            app.WaitFor(() => app.Shell.CurrentPage == page);
        }

        private static string Icon(ProgramRun app, string step)
        {
            // Step icons carry their image name in Tag. Null means no image was set, as
            // NetworkTestRules expects for a step after a failure.
            return app.Find<PictureBox>(box => box.Name == step).Tag as string;
        }

        /// <summary>
        /// A main-menu action that reports in the progress form: the form, once it offers Close.
        /// </summary>
        private static ProgressReporterForm RunFromMainMenu(ProgramRun app, string title)
        {
            // Going back to the main page first lets the helper be called several times in a row,
            // as O12 does for three endpoints.
            app.Shell.Navigate("EndpointUtilityMain", false);
            app.Pump();
            // The index is looked up by title, so the helper does not rest on which entries the
            // PIN's mode adds to the menu.
            app.Open(app.Find<ListBox>(list => true), MenuTitles(app).ToList().IndexOf(title));
            ProgressReporterForm form = null;
            // form is assigned inside the condition, so the instance that met it is the one
            // returned, not a second lookup.
            app.WaitFor(() => (form = Application.OpenForms.OfType<ProgressReporterForm>().FirstOrDefault(item => ProgramRun.Shows(item, "Close"))) != null);
            return form;
        }

        private static string Messages(ProgressReporterForm form)
        {
            // The progress form enumerates its reported errors. Their messages are joined with |
            // and the form is closed, so the next menu action starts with no progress form open.
            var messages = string.Join("|", form.Select(error => error.Message));
            form.Close();
            return messages;
        }

        [Fact]
        public void O1_SplashPinGivesEngineeringModeAndTheMainMenu()
        {
            // The first run logs in with emode and checks the engineering entries. The second uses
            // an ordinary PIN, checks that one of them is gone, and that the right key exits.
            Run(Devices, app =>
            {
                Assert.Equal("Time Verification", app.Shell.CurrentPage);
                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("EndpointUtilitySplash", app.Shell.CurrentPage);
                // Two OKs are queued up front, one for each box the license and trademark clicks
                // open.
                app.Answers.Enqueue("OK");
                app.Answers.Enqueue("OK");
                Click(app, app.Shell, "View License");
                Click(app, app.Shell, "View Trademarks");
                // Dialogs records each box as title|text, in the order shown.
                Assert.Equal(new[] { "License|License Text", "Trademarks|Trademark Text" }, app.Dialogs);

                app.Find<TextBox>(box => true).Text = "emode";
                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("EndpointUtilityMain", app.Shell.CurrentPage);
                Assert.Contains("ORION IR Firmware Updater", MenuTitles(app));
                Assert.Contains("Leak Counter Reset for x.18", MenuTitles(app));
            });
            Run(Devices, app =>
            {
                LogIn(app, "1234");
                Assert.DoesNotContain("Leak Counter Reset for x.18", MenuTitles(app));
                app.Shell.PressRight();
                Assert.True(app.Exited);
            });
        }

        [Fact]
        public void O2_FirstRunDeviceRowsAndTheSettingsPagesSave()
        {
            // No device rows are given, so the program's first run adds its own, and the file
            // check after the run proves they were saved.
            Run(null, app =>
            {
                app.Shell.Navigate("Hardware Settings", true);
                app.Pump();
                // Waits for an item described as H.12, so the hardware list has loaded its rows
                // before the next page is opened.
                app.WaitFor(() => app.Find<ListBox>(list => true).Items.Cast<DetailedMenuModel>().Any(item => item.Description == "H.12"));

                app.Shell.Navigate("Logging Options", false);
                app.Pump();
                // The Selections entry answers the picker that the first logging item opens.
                // TrueString turns it on, and the file check finds it as
                // UseIRProgrammingFileHeader.
                app.Selections.Enqueue(bool.TrueString);
                app.Open(app.Find<ListBox>(list => true), 0);

                app.Shell.Navigate("Profile Extraction Defaults", false);
                app.Pump();
                // Circle ID 3 is queued for the picker the third item opens. The page then
                // describes it and the setting stores its id as "3".
                app.Selections.Enqueue(app.Container.GetInstance<GasDriveCircleLoader>().First(circle => circle.ID == 3));
                app.Open(app.Find<ListBox>(list => true), 2);
                Assert.Contains("2 Cubic Feet, 4 Dials x100", app.Find<ListBox>(list => true).Items.Cast<DetailedMenuModel>().Select(item => item.Description));
            });
            // Read after the program has ended, from the file it saved, so the checks prove the
            // pages wrote through to disk.
            var settings = new Settings(devices.PathOf("Settings.xml"));
            Assert.Equal(new[] { "IR Head@COM1", "GPS@COM2", "ORION ME@COM7" }, settings.DeviceSettings.Select(row => row["Type"] + "@" + row["Port"]));
            Assert.Equal(bool.TrueString, settings["UseIRProgrammingFileHeader"]);
            Assert.Equal("3", settings["DefaultGasDriveCircleId"]);
        }

        [Fact]
        public void O3_O4_ReadAnMeProgramItsReadingAndRunItsRadio()
        {
            // A gas ME: its drive circle (2) rolls over at 10000, the endpoint at 8000, a pressure factor of 1.25.
            // It reports a leak (indicator bit 4).
            devices.Set("me_endpoint.status", "{\"endpoint_type\": 3, \"indicators\": 16, \"dials\": 4, \"dual\": false, \"drive_circle\": 2, \"rollover\": 8000, \"numerator\": 1, \"denominator\": 100, \"direction\": 0}");
            // Steps: log in, read the ME over IR, change its reading and log it, then run the
            // radio's Pause, Stop and a refused Start.
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                var model = Read(app, "ORION ME IR Programming", "ORION ME");
                Assert.Equal("70001234", model.SerialNumber);
                Assert.Equal(1234567u, model.Reading);

                // ReadOnly is excluded, so only the editable box of that name matches.
                var box = app.Find<TextBox>(item => item.Name == "txtReading" && !item.ReadOnly);
                // Backspace over the selected text empties the box, which the model takes as no
                // reading (null).
                Type(app, box, "\b");
                Assert.Null(model.Reading);
                Type(app, box, "1000");
                Assert.Equal("1000", box.Text);
                Click(app, app.Shell, "Program");
                // The device ends with 800 for the 1000 typed, so the value written is not the
                // typed text itself.
                app.WaitFor(() => devices.Get("me_endpoint.reading") == "800");
                // The last quick log line must show the serial and Reading Change before its other
                // fields are checked, so the waits run in this order.
                app.WaitFor(() => File.ReadAllLines(QuickLog).Last().Contains("70001234,\"Reading Change\""));
                Assert.Contains("\"4321\"", File.ReadAllLines(QuickLog).Last());
                // Tamper, Leak, Reverse Flow and Stuck Meter, each under its header.
                Assert.Contains(",0,1,0,0,\"", File.ReadAllLines(QuickLog).Last());

                // Pause writes mode 2 without a prompt. Stop asks first, is answered Yes and
                // writes 0, and the model's mode text follows.
                Click(app, app.Shell, "Pause");
                app.WaitFor(() => devices.Get("me_endpoint.operating_mode") == "2");
                app.Answers.Enqueue("Yes");
                Click(app, app.Shell, "Stop");
                app.WaitFor(() => devices.Get("me_endpoint.operating_mode") == "0");
                app.WaitFor(() => model.OperationalMode == "Inactive");
                Assert.Contains("Stopping the endpoint suspends data profiling", app.Dialogs.Last());

                // A write the endpoint refuses is told, and changes nothing.
                devices.Set("me_endpoint.refuse", "[69]");
                // No answers the box that follows. Two dialogs in all means exactly one more box
                // came after the Stop warning, and the mode stays at 0.
                app.Answers.Enqueue("No");
                Click(app, app.Shell, "Start");
                app.WaitFor(() => app.Dialogs.Count == 2);
                Assert.Equal("0", devices.Get("me_endpoint.operating_mode"));
            });
        }

        [Fact]
        public void O3_NothingInFrontOfTheIRHeadGivesTheCodesOwnError()
        {
            // No device answers the head, so the read gets no reply.
            devices.Set("ir_head.device", "\"none\"");
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                app.Shell.Navigate("ORION IR Programming", true);
                app.Pump();
                // No answers the realign box, so the read is not retried and the page stays where
                // it was.
                app.Answers.Enqueue("No");
                Click(app, app.Shell, "Initial IR Read");
                app.WaitFor(() => app.Dialogs.Count == 1);
                Assert.Contains("Please realign the IR head with the endpoint LED", app.Dialogs[0]);
                Assert.Equal("ORION IR Programming", app.Shell.CurrentPage);
            });
        }

        [Fact]
        public void O5_AdvancedDialogBatteryFlowStudyClockAndGps()
        {
            // The study file is deleted first, so the check after the run sees only what this run
            // saved.
            var studies = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "RecFlowStudy.xml");
            File.Delete(studies);
            // The study starts unstarted with three rates, the clock runs an hour behind (-3600
            // s), no location is stored and the GPS has no fix.
            devices.Set("me_endpoint.flow_rate_study", "{\"started\": false, \"rates\": [0, 12, 18]}");
            devices.Set("me_endpoint.time_offset", "-3600");
            devices.Set("me_endpoint.location", "null");
            devices.Set("gps", "null");
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                Read(app, "ORION ME IR Programming", "ORION ME");
                // One step a tick: a text dialog that a click brings up is answered between steps.
                app.DialogSteps.Enqueue(dialog => Click(app, dialog, "Battery"));
                // Waits for 87 to show after the Battery click, then queues OK for the box that
                // Start Flow Study raises and clicks it.
                app.DialogSteps.Enqueue(dialog => ProgramRun.Shows(dialog, "87") && Answer(app, "OK") && Click(app, dialog, "Start Flow Study"));
                // Goes on only once the device marks the study started and that first box has been
                // shown.
                app.DialogSteps.Enqueue(dialog => devices.Get("me_endpoint.flow_rate_study.started") == "true" && app.Dialogs.Count == 1 && Click(app, dialog, "Flow Results"));
                // Save is enabled once the results have loaded. Its OK box is the second dialog.
                app.DialogSteps.Enqueue(dialog => ProgramRun.Find<Button>(dialog, button => button.Text == "Save").Enabled && Answer(app, "OK") && Click(app, dialog, "Save"));
                app.DialogSteps.Enqueue(dialog => app.Dialogs.Count == 2 && Click(app, dialog, "Set Date/Time"));
                // Set Date/Time must bring the offset within a minute of zero. Set GPS opens its
                // own window, so it is clicked later.
                app.DialogSteps.Enqueue(dialog => Math.Abs(int.Parse(devices.Get("me_endpoint.time_offset"))) < 60 && Click(app, dialog, "Set GPS", later: true));
                // Typed while the GPS has no fix: a western longitude out of range is refused, then one in range programmed.
                app.DialogSteps.Enqueue(gps =>
                {
                    // Returns false until the GPS window is up.
                    if (!ProgramRun.Shows(gps, "Lock In GPS"))
                        return false;
                    // Control.OnClick is protected, so it is invoked by reflection. A check box's
                    // OnClick toggles it as a user click would and runs its own click handling.
                    typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(ProgramRun.Find<CheckBox>(gps, box => box.Text == "Manual Entry"), new object[] { EventArgs.Empty });
                    app.WaitFor(() => ProgramRun.Find<TextBox>(gps, box => box.Name == "txtLatitude").Enabled);
                    Type(app, ProgramRun.Find<TextBox>(gps, box => box.Name == "txtLatitude"), "44.977753");
                    // -187.9 lies outside -180 to 180, so programming it raises the Invalid GPS
                    // Coordinates box, answered by the OK queued next.
                    Type(app, ProgramRun.Find<TextBox>(gps, box => box.Name == "txtLongitude"), "-187.9");
                    return Answer(app, "OK") && ProgramGps(gps);
                });
                // The third dialog is that refusal. The longitude is then retyped in range and
                // programmed again.
                app.DialogSteps.Enqueue(gps => app.Dialogs.Count == 3 && Type(app, ProgramRun.Find<TextBox>(gps, box => box.Name == "txtLongitude"), "-93.265011") && ProgramGps(gps));
                app.DialogSteps.Enqueue(dialog =>
                {
                    // Returns false while the GPS window is still open or the advanced dialog
                    // shows no location yet.
                    if (ProgramRun.Shows(dialog, "Lock In GPS") || Location(dialog) == string.Empty)
                        return false;
                    Assert.Contains("Invalid GPS Coordinates", app.Dialogs[2]);
                    Assert.Equal("44.977753, -93.265011", Location(dialog));
                    Assert.Equal("{\"latitude\": 44.977753, \"longitude\": -93.265011}", devices.Get("me_endpoint.location"));
                    // The GPS fix is restored so that the next Set GPS can lock in.
                    devices.Set("gps", Gps);
                    return Click(app, dialog, "Set GPS", later: true);
                });
                app.DialogSteps.Enqueue(gps => ProgramRun.Shows(gps, "Lock In GPS") && Click(app, gps, "Lock In GPS"));
                app.DialogSteps.Enqueue(ProgramGps);
                app.DialogSteps.Enqueue(dialog =>
                {
                    if (ProgramRun.Shows(dialog, "Lock In GPS") || Location(dialog) == "44.977753, -93.265011")
                        return false;
                    // The locked fix is shown with six decimals, though the device gave the four
                    // in Gps.
                    Assert.Equal("43.038900, -87.906500", Location(dialog));
                    dialog.Close();
                    return true;
                });
                // Every step is queued before this click, since only the steps work the advanced
                // dialog.
                Click(app, app.Shell, "Advanced");
            });
            // The saved study holds 18, the last rate the device gave.
            Assert.Contains("<unsignedShort>18</unsignedShort>", File.ReadAllText(studies));
            Assert.Equal("{\"latitude\": 43.0389, \"longitude\": -87.9065}", devices.Get("me_endpoint.location"));
        }

        [Fact]
        public void O6_ReadACeProgramItRunItsRadioAndHighPower()
        {
            // The CE answers the head, with reading 45210.
            devices.Set("ir_head.device", "\"ce_endpoint\"");
            devices.Set("ce_endpoint.reading", "45210");
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                var model = Read(app, "ORION CE IR Programming", "ORION CE");
                Assert.Equal("80005678", model.SerialNumber);
                Assert.Equal(45210u, model.Reading);

                // The reading is set on the model directly rather than typed, and the CE device
                // stores it as given.
                model.Reading = 46000;
                Click(app, app.Shell, "Program");
                app.WaitFor(() => devices.Get("ce_endpoint.reading") == "46000");

                Click(app, app.Shell, "Stop");
                app.WaitFor(() => devices.Get("ce_endpoint.operating_mode") == "0");
                Click(app, app.Shell, "Start");
                app.WaitFor(() => devices.Get("ce_endpoint.operating_mode") == "1");

                // OK answers the box High Power shows. The device then records six minutes of high
                // power.
                app.Answers.Enqueue("OK");
                Click(app, app.Shell, "High Power");
                app.WaitFor(() => devices.Get("ce_endpoint.high_power_minutes") == "6");
            });
        }

        [Fact]
        public void O7_CellularReadForceReadModeResetModemPropertiesIndicatorsAndNetworkTest()
        {
            // The modem property files land in this folder, which is checked only after Modem Info
            // has saved one.
            var modemFiles = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ORION");
            devices.Set("ir_head.device", "\"cellular_endpoint\"");
            // Starts in mode 3, with no resets and a network test that has no error line.
            devices.Set("cellular_endpoint.operating_mode", "3");
            devices.Set("cellular_endpoint.resets", "0");
            devices.Set("cellular_endpoint.network_test.error", "null");
            Run(Devices, app =>
            {
                LogIn(app, "emode");
                Read(app, "ORION Cellular IR Programming", null);
                var model = app.Container.GetInstance<OrionCellularIRProgrammingViewModel>();
                Assert.Equal("60012345", model.SerialNumber);
                // LastCallIn is compared as the DateTime's ToString, so the expected text follows
                // the test host's culture.
                Assert.Equal(new DateTime(2024, 5, 26, 8, 30, 12).ToString(), model.LastCallIn);

                Click(app, app.Shell, "Force Read");
                // Force Read is done once the device's last reading differs from 770000000.
                app.WaitFor(() => devices.Get("cellular_endpoint.last_reading") != "770000000");
                // The mode picker is answered with an Inactive item captioned Stop.
                app.Selections.Enqueue(new FieldItem<OperatingMode>(OperatingMode.Inactive, "Stop"));
                Click(app, app.Shell, "Mode");
                app.WaitFor(() => model.OperatingModeValue == OperatingMode.Inactive);
                Assert.Equal("0", devices.Get("cellular_endpoint.operating_mode"));
                Assert.Equal("Inactive", model.OperatingMode);
                Click(app, app.Shell, "Reset");
                app.WaitFor(() => devices.Get("cellular_endpoint.resets") == "1");

                // Counts the property files already there, so the wait below sees one more appear
                // even when earlier runs left files behind.
                var saved = Directory.Exists(modemFiles) ? Directory.GetFiles(modemFiles, "Modem Properties 60012345_*").Length : 0;
                app.DialogSteps.Enqueue(dialog =>
                {
                    // Save is a menu command of the properties dialog. The dialog is closed right
                    // after it, so the Click below can return.
                    dialog.Menu.MenuItems.Cast<MenuItem>().First(item => item.Text == "Save").PerformClick();
                    dialog.Close();
                    return true;
                });
                Click(app, app.Shell, "Modem Info", later: true);
                app.WaitFor(() => Directory.Exists(modemFiles) && Directory.GetFiles(modemFiles, "Modem Properties 60012345_*").Length > saved);
                // Max takes the last file by name, and its Date/Time line is checked as exact
                // text.
                Assert.Contains("Date/Time,24/05/26 08:30:12-20", File.ReadAllLines(Directory.GetFiles(modemFiles, "Modem Properties 60012345_*").Max()));

                Click(app, app.Shell, "Indicators");
                app.WaitFor(() => app.Shell.CurrentPage == "Status Indicators");
                // The first left press runs the retrieval; the caption turning to Re-Run marks the
                // end of the run.
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.LeftText == "Re-Run");
                var alarms = app.Find<ListBox>(list => true).Items.Cast<StatusRetrievalViewModel>().ToList();
                Assert.Equal(new[] { "Leak", "LowBattery" }, alarms.Select(row => row.IndicatorName));
                Assert.All(alarms, row => Assert.StartsWith("Start Time: ", row.DateTimeDescription));
                // The history comes newest first: an alarm stops no earlier than it starts.
                Assert.All(alarms.Select(row => row.DateTimeDescription.Substring(12).Split(new[] { " -Stop Time: " }, StringSplitOptions.None).Select(DateTime.Parse).ToList()), times => Assert.True(times[0] <= times[1]));
                // A history whose reads all show a leak: each re-run lists it again.
                var history = devices.Get("cellular_endpoint.interval_history");
                // The original history is kept in history and put back once the re-runs are done.
                devices.Set("cellular_endpoint.interval_history", "[[456789, 16], [456770, 16]]");
                // The run done (its worker ended) before the next is started.
                var progress = app.Find<Panel>(panel => panel.Name == "pProgress");
                // pProgress hides when a run's worker ends.
                app.WaitFor(() => !progress.Visible);
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.LeftText == "Re-Run" && !progress.Visible);
                // Re-run, Pause, and Continue before the page being read is done: it stays paused
                // (one run at a time) until Continue is pressed again.
                app.Shell.PressLeft();
                // Three presses in a row, Re-Run, Pause and Continue, each given before the run
                // has got far.
                app.Shell.PressLeft();
                app.Shell.PressLeft();
                // Two seconds of pumping would let a resumed run finish. The caption still reading
                // Continue shows the run did not resume.
                var stopped = DateTime.Now.AddSeconds(2);
                app.WaitFor(() => DateTime.Now > stopped);
                Assert.Equal("Continue", app.Shell.LeftText);
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.LeftText == "Re-Run" && !progress.Visible);
                devices.Set("cellular_endpoint.interval_history", history);
                // Only Leak is left, so each run builds the list again from the current history
                // rather than adding to it.
                Assert.Equal(new[] { "Leak" }, app.Find<ListBox>(list => true).Items.Cast<StatusRetrievalViewModel>().Select(row => row.IndicatorName));

                // Right leaves the indicators page, and Ping starts the network test from the
                // programming page.
                app.Shell.PressRight();
                Click(app, app.Shell, "Ping");
                app.WaitFor(() => app.Shell.CurrentPage == "ORION Cellular Network Test");
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.LeftText == "Finish");
                // With no error line set, the test log must end in Success.
                Assert.EndsWith("Success", app.Find<TextBox>(box => true).Text.Trim());
            });
        }

        [Fact]
        public void O8_CellularV5ProgramActivationTestModesAndAdvancedPage()
        {
            // The activation log is deleted first, so its check sees only this run.
            var log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "ActivationLog.txt");
            File.Delete(log);
            devices.Set("ir_head.device", "\"cellular_v5_endpoint\"");
            // Starts in mode 4, with the clock two hours behind and meter mode 1.
            devices.Set("cellular_v5_endpoint.operating_mode", "4");
            devices.Set("cellular_v5_endpoint.time_offset", "-7200");
            devices.Set("cellular_v5_endpoint.meter_mode", "1");
            devices.Set("cellular_v5_endpoint.network_test.error", "null");
            // A V5 basic endpoint: its register type is RTR.
            devices.Set("cellular_v5_endpoint.status.endpoint_type", "62");
            // Set inside a dialog step and checked only after the run has ended.
            var rtr = false;
            Run(Devices, app =>
            {
                LogIn(app, "emode");
                var model = Read(app, "ORION Cellular V5 IR Programming", "ORION Cellular V5");
                Assert.Equal("65012345", model.SerialNumber);
                model.Reading = 3000;
                Click(app, app.Shell, "Program");
                app.WaitFor(() => devices.Get("cellular_v5_endpoint.reading") == "3000");
                // OK answers the Status box, and one dialog in all shows it was raised.
                app.Answers.Enqueue("OK");
                Click(app, app.Shell, "Status");
                app.WaitFor(() => app.Dialogs.Count == 1);

                Click(app, app.Shell, "Start");
                // Finish on the right marks the end of the startup page. The device is left in
                // mode 6 and every step shows the green check.
                app.WaitFor(() => app.Shell.CurrentPage == "ORION Cellular V5 Startup" && app.Shell.RightText == "Finish");
                Assert.Equal("6", devices.Get("cellular_v5_endpoint.operating_mode"));
                // pbRegsitering is the control's name as spelled on the page.
                Assert.All(new[] { "pbEncoderConnectivity", "pbStartingModem", "pbRegsitering", "pbSendingData", "pbRefreshingData" }, step => Assert.Equal("GreenCheck.png", Icon(app, step)));
                Assert.Contains("NETWORK_STATE_SHUT_DOWN", File.ReadAllText(log));
                app.Shell.PressRight();
                app.WaitFor(() => app.Shell.CurrentPage == "ORION Cellular V5 IR Programming");
                // Back on the programming page after activation, the model now has a last call-in.
                Assert.NotNull(model.LastCallIn);

                // On this family Pause writes 4 and Stop, after Yes, writes 7, where the ME used 2
                // and 0.
                Click(app, app.Shell, "Pause");
                app.WaitFor(() => devices.Get("cellular_v5_endpoint.operating_mode") == "4");
                app.Answers.Enqueue("Yes");
                Click(app, app.Shell, "Stop");
                app.WaitFor(() => devices.Get("cellular_v5_endpoint.operating_mode") == "7");

                app.DialogSteps.Enqueue(dialog =>
                {
                    // Records whether RTR is checked when the dialog opens, then sets the date.
                    rtr = ProgramRun.Find<RadioButton>(dialog, button => button.Text == "RTR").Checked;
                    return Click(app, dialog, "Set Date");
                });
                app.DialogSteps.Enqueue(dialog =>
                {
                    // Returns false until Set Date has brought the offset within a minute, then
                    // picks Encoder and sets the register.
                    if (Math.Abs(int.Parse(devices.Get("cellular_v5_endpoint.time_offset"))) > 60)
                        return false;
                    ProgramRun.Find<RadioButton>(dialog, button => button.Text == "Encoder").Checked = true;
                    return Click(app, dialog, "Set Register");
                });
                app.DialogSteps.Enqueue(dialog =>
                {
                    // Returns false until the register change has reached the meter mode.
                    if (devices.Get("cellular_v5_endpoint.meter_mode") != "0")
                        return false;
                    dialog.Close();
                    return true;
                });
                Click(app, app.Shell, "Advanced");
            }, "/setting:VerifyActivationThroughIR:True");
            Assert.True(rtr);
            // Setting the register to Encoder changes the endpoint type from 62 to 69.
            Assert.Equal("69", devices.Get("cellular_v5_endpoint.status.endpoint_type"));
        }

        [Fact]
        public void O9_NetworkInstallPingsTheGatewaysOverTheMeRadioAndLogsEachPing()
        {
            var installLog = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "RecInstallLog.csv");
            File.Delete(installLog);
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                // With network install on, the enhanced third page is reached and the endpoint is
                // put in mode 12.
                Install(app, true, "ORION ME Installation Enhanced Network Install Thrid Page");
                Assert.Equal("12", devices.Get("me_endpoint.operating_mode"));
                app.WaitFor(() => app.Shell.LeftEnabled);
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.LeftText == "Finish" && app.Shell.LeftEnabled);
                // Both gateways are heard, in this order.
                Assert.Equal(new[] { "90001001", "90001002" }, app.Container.GetInstance<OrionMeInstallerViewModel>().GatewaysHeard.Select(gateway => gateway.Text));
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.CurrentPage == "ORION Network Communication Test");
            });
            var rows = File.ReadAllLines(installLog);
            // Thirteen lines. The second starts with the serial and PIN, and the last ends with a
            // row for the second gateway.
            Assert.Equal(13, rows.Length);
            Assert.StartsWith("70001234,4321,", rows[1]);
            Assert.EndsWith(",Not Set,True,90001002,0,0,0,0,0", rows[12]);
        }

        /// <summary>
        /// The installer's page choice rests on the family the IR read finds (a cellular read
        /// before does not decide a later one), and on network install for an ME; a CE is refused.
        /// </summary>
        [Fact]
        public void InstallerRules_TheFamilyReadOverIRChoosesTheNextPage()
        {
            var installLog = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "RecInstallLog.csv");
            File.Delete(installLog);
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                // The family on the head is switched while the program runs. Each Install reads
                // again, so the device present at that moment decides the page.
                devices.Set("ir_head.device", "\"cellular_endpoint\"");
                Install(app, false, "ORION Cellular Network Test");
                devices.Set("ir_head.device", "\"cellular_v5_endpoint\"");
                Install(app, false, "ORION Cellular V5 Network Test");
                devices.Set("ir_head.device", "\"me_endpoint\"");
                // Without network install the ME reaches its non-network third page, and Left
                // returns to the test page.
                Install(app, false, "ORION ME Installation Non Network Install Thrid Page");
                app.WaitFor(() => app.Shell.LeftEnabled);
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.CurrentPage == "ORION Network Communication Test");

                // A CE on the head gets the realign message, answered No, and the page stays put.
                devices.Set("ir_head.device", "\"ce_endpoint\"");
                app.Answers.Enqueue("No");
                app.Shell.PressLeft();
                app.WaitFor(() => app.Dialogs.Count == 1 && app.Shell.LeftEnabled);
                Assert.Contains("Please realign the IR head with the endpoint LED", app.Dialogs[0]);
                Assert.Equal("ORION Network Communication Test", app.Shell.CurrentPage);
            });
            // The last log row is the non-network ME install: serial and PIN, with its trailing
            // fields empty.
            Assert.StartsWith("70001234,4321,", File.ReadAllLines(installLog).Last());
            Assert.EndsWith(",Not Set,,,,,,,,", File.ReadAllLines(installLog).Last());
        }

        /// <summary>
        /// The network tests end on the endpoint's status lines: the v4 test on "Error
        /// Encountered", the V5 activation on an ERROR line in the step it came in.
        /// </summary>
        [Fact]
        public void NetworkTestRules_AnErrorLineEndsTheTestInFailure()
        {
            // Each device is given an error line to emit during its test.
            devices.Set("cellular_endpoint.network_test.error", "{\"after\": 2, \"line\": \"Error Encountered\"}");
            devices.Set("cellular_v5_endpoint.network_test.error", "{\"after\": 3, \"line\": \"+CME ERROR: 30\"}");
            devices.Set("cellular_v5_endpoint.operating_mode", "4");
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                devices.Set("ir_head.device", "\"cellular_endpoint\"");
                Read(app, "ORION Cellular IR Programming", null);
                Click(app, app.Shell, "Ping");
                app.WaitFor(() => app.Shell.CurrentPage == "ORION Cellular Network Test");
                app.Shell.PressLeft();
                // IR GO on the left with Right enabled marks the failed end of the cellular test,
                // and its log ends on the error line.
                app.WaitFor(() => app.Shell.LeftText == "IR GO" && app.Shell.RightEnabled);
                Assert.EndsWith("Error Encountered", app.Find<TextBox>(box => true).Text.Trim());
                Assert.Equal("Ping unsuccessful", app.Container.GetInstance<OrionMeInstallerViewModel>().Instructions);

                devices.Set("ir_head.device", "\"cellular_v5_endpoint\"");
                Read(app, "ORION Cellular V5 IR Programming", null);
                Click(app, app.Shell, "Start");
                app.WaitFor(() => app.Shell.CurrentPage == "ORION Cellular V5 Startup" && app.Shell.RightText == "Finish");
                // Starting the modem passes, registering fails on the error line, and sending data
                // never runs, so its icon has no image.
                Assert.Equal("GreenCheck.png", Icon(app, "pbStartingModem"));
                Assert.Equal("GenericError.png", Icon(app, "pbRegsitering"));
                Assert.Null(Icon(app, "pbSendingData"));
            }, "/setting:VerifyActivationThroughIR:True");
        }

        [Fact]
        public void O10_QuickReadsOverTheMeRadioSavedListenedToAndAskedForMore()
        {
            var studies = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "RecFlowStudy.xml");
            File.Delete(studies);
            // Status indicators of 66, expected in the saved CSV as Reverse Flow and Low Battery.
            devices.Set("me_endpoint.status.indicators", "66");
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                app.Shell.Navigate("ORION Quick Read-All", true);
                app.Pump();
                var all = app.Container.GetInstance<OrionQuickReadAllPageViewModel>();
                // ME starts listening. With Unique checked, two rows mean two endpoints were
                // heard.
                Click(app, app.Shell, "ME");
                app.Find<CheckBox>(box => box.Text == "Unique").Checked = true;
                app.WaitFor(() => all.Readings.Rows.Count == 2);

                app.Answers.Enqueue("OK");
                app.Shell.RunMenu("Save Reads");
                // The Save Reads box names the file after "to the file ", and that file is read
                // back.
                var saved = File.ReadAllLines(app.Dialogs.Single().Split(new[] { "to the file " }, StringSplitOptions.None)[1].Trim());
                var header = saved[0].Split(',').Select(item => item.Trim()).ToList();
                var row = saved.Single(line => line.StartsWith("70001234,")).Split(',');
                // Columns are found by header name, so the check does not rest on column order. A
                // failure prints the whole file.
                Assert.True(row[header.IndexOf("Reverse Flow")] == "True", string.Join("\n", saved));
                Assert.Equal("True", row[header.IndexOf("Low Battery")]);

                Click(app, app.Shell, "Paged");
                // The paged view steps with Next > until 70004444 is shown.
                while (all.DisplayedReading.SerialNumber != 70004444)
                    Click(app, app.Shell, "Next >");
                Click(app, app.Shell, "Listen");
                app.WaitFor(() => app.Shell.CurrentPage == "ORION Quick Read-Single");
                // A gas endpoint: its drive circle (6: one subcount digit, ten times its rollover) comes with its extended status.
                var single = app.Container.GetInstance<OrionQuickReadSinglePageViewModel>();
                // 88123-0 is the gas reading with its subcount digit after the dash.
                app.WaitFor(() => single.Readings.Rows.Cast<System.Data.DataRow>().Any(item => (string)item["Reading"] == "88123-0"));

                // The steps check the firmware (2.12), start a flow study, then load and save its
                // results, each box answered OK.
                app.DialogSteps.Enqueue(dialog => Click(app, dialog, "Firmware"));
                app.DialogSteps.Enqueue(dialog => ProgramRun.Shows(dialog, "2.12") && Answer(app, "OK") && Click(app, dialog, "Start Flow Study"));
                app.DialogSteps.Enqueue(dialog => app.Dialogs.Count == 2 && Click(app, dialog, "Flow Results"));
                app.DialogSteps.Enqueue(dialog => ProgramRun.Find<Button>(dialog, button => button.Text == "Save").Enabled && Answer(app, "OK") && Click(app, dialog, "Save"));
                app.DialogSteps.Enqueue(dialog =>
                {
                    if (app.Dialogs.Count < 3)
                        return false;
                    dialog.Close();
                    return true;
                });
                Click(app, app.Shell, "Advanced", later: true);
                // Waits until every step has run, so the run does not end with the dialog still
                // open.
                app.WaitFor(() => app.DialogSteps.Count == 0);
            });
            Assert.Contains("<SerialNumber>70004444</SerialNumber>", File.ReadAllText(studies));
            // The saved study is for 70004444 and holds 9 among its rates.
            Assert.Contains("<unsignedShort>9</unsignedShort>", File.ReadAllText(studies));
        }

        [Fact]
        public void O11_ProfileOverIRSavedAndTransferredThenOverTheRadioOnANewInterval()
        {
            var profiles = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CalvaVo", "Profiles");
            // The profiles folder is emptied first, so exactly one saved file can be counted.
            foreach (var file in Directory.CreateDirectory(profiles).GetFiles())
                file.Delete();
            // The folder Transfer Profiles copies to. It is created only just before the transfer.
            var stick = "/Hard Disk/CONNECT/Profiles";
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                // The test circle with code 3 is queued for the picker the first left press opens.
                var circle = app.Container.GetInstance<TestCircleLoader>().First(item => item.Code == 3);
                app.Shell.Navigate("Extract New Profile", true);
                app.Pump();
                app.Selections.Enqueue(circle);
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.LeftText == "Get Profile" && app.Shell.LeftEnabled);
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.LeftText == "Save" && app.Shell.LeftEnabled);
                // Waits for 5 to show in the shell before saving.
                app.WaitFor(() => ProgramRun.Shows(app.Shell, "5"));
                app.Answers.Enqueue("OK");
                app.Shell.PressLeft();
                app.WaitFor(() => Directory.GetFiles(profiles).Length == 1 && app.Dialogs.Count == 1);
                var saved = Path.GetFileName(Directory.GetFiles(profiles).Single());
                // The third line of the file starts with the oldest read, 1234502, then an empty
                // field and three False flags.
                Assert.Equal("1234502,,False,False,False", string.Join(",", File.ReadAllLines(Path.Combine(profiles, saved))[2].Split(',').Take(5)));

                app.Shell.Navigate("Transfer Profiles", true);
                app.Pump();
                // Select All and then Left copy each profile to the folder, move it into Archive,
                // and leave the profiles folder empty.
                Click(app, app.Shell, "Select All");
                Directory.CreateDirectory(stick);
                app.Shell.PressLeft();
                app.Pump();
                Assert.True(File.Exists(Path.Combine(stick, saved)));
                Assert.True(File.Exists(Path.Combine(profiles, "Archive", saved)));
                Assert.Empty(Directory.GetFiles(profiles));

                app.Shell.Navigate("Extract New Profile", true);
                app.Pump();
                // The IR mode takes a typed serial. WriteValue pushes it to the model, since the
                // text was set in code and not typed.
                Click(app, app.Shell, "IR");
                var serial = app.Find<TextBox>(box => true);
                serial.Text = "70001234";
                serial.DataBindings["Text"].WriteValue();
                app.Selections.Enqueue(circle);
                app.WaitFor(() => app.Shell.LeftText == "Get Profile" && app.Shell.LeftEnabled);
                app.Shell.PressLeft();
                app.WaitFor(() => app.Shell.LeftText == "Save" && app.Shell.LeftEnabled);
                // Yes, the interval 15 and the circle answer the prompts of Change Interval, in
                // that order.
                app.Answers.Enqueue("Yes");
                app.Selections.Enqueue((int?)15);
                app.Selections.Enqueue(circle);
                // The clock is set two hours off before the change, and the check after it shows
                // the change leaves the clock as it was.
                devices.Set("me_endpoint.time_offset", "-7200");
                Click(app, app.Shell, "Change Interval");
                app.WaitFor(() => devices.Get("me_endpoint.profile_interval") == "15");
                Assert.Equal("-7200", devices.Get("me_endpoint.time_offset"));
                // The history is emptied by the interval change.
                Assert.Equal("[]", devices.Get("me_endpoint.interval_history"));
                // The page reads the endpoint again at its next mobile message, and is ready for its new profile.
                app.WaitFor(() => app.Selections.Count == 0 && app.Shell.LeftText == "Get Profile" && app.Shell.LeftEnabled);
            });
            // Removes from the copy folder the files that were archived, so later runs start
            // without them.
            foreach (var file in Directory.GetFiles(Path.Combine(profiles, "Archive")))
                File.Delete(Path.Combine(stick, Path.GetFileName(file)));
        }

        [Fact]
        public void O12_FirmwareUpgradeOfAnMeACellularAndAnLteRestoredFromItsMfgConfig()
        {
            // MfgConfig beside the test binary holds 3A.csv, whose row supplies the V5's serial
            // and calibration.
            var mfgConfig = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MfgConfig")).FullName;
            File.WriteAllText(Path.Combine(mfgConfig, "3A.csv"), "Date,Serial,Identifier,Battery 1,Battery 2,Temperature,Hardware\n2026-01-05,100023456,3A-04-11-22-33-44,0.0125,-0.003,-1.27,HW2.1\n");
            devices.Set("cellular_endpoint.firmware", "\"V1.2.2\"");
            // The V5 starts with serial 0 in mode 10, so it has to be restored from that config.
            devices.Set("cellular_v5_endpoint.serial", "0");
            devices.Set("cellular_v5_endpoint.firmware", "\"v5.1.20\"");
            devices.Set("cellular_v5_endpoint.operating_mode", "10");
            devices.Set("cellular_v5_endpoint.reset_seconds", "1");
            var messages = new List<string>();
            Run(Devices, app =>
            {
                LogIn(app, "emode");
                // The same menu action runs on each family in turn, switching the device on the
                // head before each.
                foreach (var endpoint in new[] { "me_endpoint", "cellular_endpoint", "cellular_v5_endpoint" })
                {
                    devices.Set("ir_head.device", "\"" + endpoint + "\"");
                    messages.Add(Messages(RunFromMainMenu(app, "ORION IR Firmware Updater")));
                }
            });
            Assert.Contains("Found Endpoint S/N 70001234 updated to 2.13", messages[0]);
            Assert.Equal("{\"type\": 1, \"major\": 2, \"minor\": 13}", devices.Get("me_endpoint.firmware"));
            Assert.Contains("updated to V1.2.3", messages[1]);
            Assert.Equal("\"V1.2.3\"", devices.Get("cellular_endpoint.firmware"));
            Assert.Contains("Endpoint S/N 100023456 updated to v5.1.21", messages[2]);
            Assert.Equal("\"v5.1.21\"", devices.Get("cellular_v5_endpoint.firmware"));
            // The serial and the calibration come from the config row, and the endpoint is left in
            // mode 5.
            Assert.Equal("100023456", devices.Get("cellular_v5_endpoint.serial"));
            Assert.Equal("{\"primary_battery\": 12, \"secondary_battery\": -3, \"temperature\": -12, \"frequency\": 6}", devices.Get("cellular_v5_endpoint.calibration"));
            Assert.Equal("5", devices.Get("cellular_v5_endpoint.operating_mode"));
        }

        [Fact]
        public void O13_LeakCounterResetOnAn18AndRefusedOnAnotherVersion()
        {
            // Firmware 3.18 with a leak count of 3. The reset is accepted and clears the counter.
            devices.Set("me_endpoint.firmware", "{\"type\": 1, \"major\": 3, \"minor\": 18}");
            devices.Set("me_endpoint.leak_counter", "3");
            Run(Devices, app =>
            {
                LogIn(app, "emode");
                Assert.Equal("Counter reset", Messages(RunFromMainMenu(app, "Leak Counter Reset for x.18")));
                Assert.Equal("0", devices.Get("me_endpoint.leak_counter"));

                // Firmware 2.12 is refused with the message, and the counter stays at 3.
                devices.Set("me_endpoint.firmware", "{\"type\": 1, \"major\": 2, \"minor\": 12}");
                devices.Set("me_endpoint.leak_counter", "3");
                Assert.Equal("Leak counter reset can only be applied to versions 2.18 or 3.18", Messages(RunFromMainMenu(app, "Leak Counter Reset for x.18")));
                Assert.Equal("3", devices.Get("me_endpoint.leak_counter"));
            });
        }

        [Fact]
        public void Bridge_RadioPacketsReachTheReadingDeviceHandlerOverUdp()
        {
            // Port 0 lets the system choose a free port, which is passed to the program as a
            // setting.
            using (var handler = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var port = ((IPEndPoint)handler.Client.LocalEndPoint).Port;
                // The receive starts before the program runs, so the first datagram is not missed.
                var received = handler.ReceiveAsync();
                Run(Devices, app =>
                {
                    LogIn(app, "4321");
                    app.Shell.Navigate("ORION Quick Read-All", true);
                    app.Pump();
                    Click(app, app.Shell, "ME");
                    app.WaitFor(() => received.IsCompleted);
                }, "/setting:ReadingDeviceHandler.Enabled:True", "/setting:ReadingDeviceHandler.IPAddress:127.0.0.1", "/setting:ReadingDeviceHandler.Port:" + port);
                // A header of the time, then the transceiver's frames' bodies: an endpoint's mobile message.
                var datagram = received.Result.Buffer;
                // The four-byte time header must fall within the last minute in the cellular time
                // format.
                Assert.InRange(BitConverter.ToUInt32(datagram, 0), OrionCellularTime.FormatOrionCellularTime(DateTime.UtcNow) - 60, OrionCellularTime.FormatOrionCellularTime(DateTime.UtcNow));
                Assert.Equal((byte)'M', datagram[4]);
                // The uint at offset 5 is the serial of one of the two ME endpoints.
                Assert.Contains(BitConverter.ToUInt32(datagram, 5), new uint[] { 70001234, 70004444 });
            }
        }

        /// <summary>
        /// Radio and IR packets as the framework reads them: a mobile message's signed RSSI, missing
        /// midnight reading, UTC time and status kind; an interval history record's status bits above 32.
        /// </summary>
        [Fact]
        public void PacketRules_MobileMessagesAndIntervalHistoryRecords()
        {
            var me = new MobileMessageReceivedPacket(new byte[] { (byte)'M', 0xD2, 0x04, 0, 0, 10, 0, 0, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xB0, 3, 0, 0, 0, 0, 0, 1, 0, 0, 0, 4, 0, 3 });
            Assert.Equal(1234u, me.Source);
            Assert.Equal(-80, me.RSSI);
            Assert.Null(me.MidnightReading);
            Assert.Equal(DateTimeKind.Utc, me.PacketReceived.Kind);
            Assert.Equal(new[] { StatusIndicator.TimeSinceLastRead }, me.Status.GetIndicators().ToArray());
            Assert.Equal(3, ((GasExtendedStatus)me.Status).DriveCircleIndex);
            // A second packet, whose status must read as a CE status with Tamper and ReverseFlow.
            var ce = new MobileMessageReceivedPacket(new byte[] { (byte)'M', 1, 0, 0, 0, 10, 0, 0, 0, 9, 0, 0, 0, 0xC0, 1, 1, 0x11 });
            Assert.IsAssignableFrom<CeStatus>(ce.Status);
            Assert.Equal(new[] { StatusIndicator.Tamper, StatusIndicator.ReverseFlow }, ce.Status.GetIndicators().ToArray());

            // The first read's status value needs more than 32 bits, so it cannot fit a uint.
            devices.Set("me_endpoint.interval_history", "[[1234567, 8589934609], [1234550, 0]]");
            var manager = IRHead();
            IList<HistoryBlock> history = null;
            // The command must report no errors. The history is taken out through the closure.
            Assert.Empty(manager.Execute(new OrionEndpointUtility.OrionMEIRCommand(coms => history = coms.GetIntervalHistory(Unit.A, -1, 60, new OrionProfilingPageViewModel()))));
            // Disconnect releases the port before the next use of the head.
            manager.Disconnect();
            var reads = history.SelectMany(block => block.Reads).ToList();
            Assert.Equal(new uint?[] { 1234567, 1234550 }, reads.Select(read => read.FullReading));
            Assert.Equal(new[] { StatusIndicator.Tamper, StatusIndicator.Leak, StatusIndicator.BatteryRemainingRelativeCapacity }, reads[0].Statuses.ToArray());
        }

        /// <summary>
        /// The profile CSV in both formats, read back as Transfer Profiles reads it: the header row,
        /// reads oldest first with consumption through the rollover, dates as each format writes them.
        /// </summary>
        [Fact]
        public void CsvRules_ProfilesInTheOldAndNewFormatReadBack()
        {
            // Newest first, with an invalid read last. The parser returns only the two valid
            // reads, oldest first.
            var reads = new List<OrionProfileRead>
            {
                new OrionProfileRead { Valid = true, ReadingDate = new DateTime(2026, 3, 2, 1, 0, 0), FullReading = 10, Consumption = 999990u.CalculateConsumption(10, 1000000), Statuses = { StatusIndicator.Leak } },
                new OrionProfileRead { Valid = true, ReadingDate = new DateTime(2026, 3, 2, 0, 0, 0), FullReading = 999990 },
                new OrionProfileRead { Valid = false, ReadingDate = new DateTime(2026, 3, 1, 0, 0, 0) }
            };
            var directory = devices.PathOf("profiles");
            // The same reads are saved and parsed in each format.
            foreach (var oldFormat in new[] { false, true })
            {
                var file = new LegacyCSVProfileOutputer
                {
                    CapturedOn = new DateTime(2026, 3, 2, 2, 0, 0), Interval = "60", PressureFactor = 1.5f, Readings = reads, ReadResolutionCode = "3",
                    ReadResolutionDescription = "RTR - 100 Gallons", SerialNumber = "70001234", Status = new Status(EndpointType.WWM, new byte[0]), UserPin = "4321"
                }.Save(oldFormat, new[] { directory });
                var parsed = new ProfileCSVParser(file);
                Assert.Equal(new[] { "70001234", "60", "WWM", "RTR - 100 Gallons", "4321" }, new[] { parsed.SerialNumber, parsed.LoggingIntervalInMinutes, parsed.TechnologyDesc, parsed.TestCircleDesc, parsed.UserID });
                // The start is the oldest valid read's time: month/day/year with minutes in the
                // old format, year-month-day with seconds in the new.
                Assert.Equal(oldFormat ? "03/02/2026 00:00" : "2026-03-02 00:00:00", parsed.LoggingStartDateTime);
                // Only the new format writes the pressure compensation.
                Assert.Equal(oldFormat ? string.Empty : "1.5", parsed.PressureCompensation);
                Assert.Equal(new[] { 999990, 10 }, parsed.CsvReadingData.Select(read => read.Reading));
                Assert.Equal(new[] { false, true }, parsed.CsvReadingData.Select(read => read.LeakIndicator));
                // 999990 to 10 across the rollover of 1000000 gives 1000000 - 999990 + 10 = 20.
                Assert.Equal(20, parsed.CsvReadingData[1].Consumption);
                Assert.Equal(new DateTime(2026, 3, 2, 1, 0, 0), parsed.CsvReadingData[1].ReadingDateTime);
            }
        }

        /// <summary>
        /// The firmware package beside the program: the image each endpoint gets, and one image
        /// stream read block after block.
        /// </summary>
        [Fact]
        public void PackageRules_TheUpdateChosenForEachEndpoint()
        {
            var loader = new BootloaderFileLoader();
            // An ME at 2.12 gets 2.13 and one at 3.18 gets nothing. Id 0x0600 gets revision 3,
            // 0x0700 gets v5.1.21, and 0x0800 gets nothing.
            var me = loader.DetermineUpdate(new Status(EndpointType.WWM, new byte[0]), new FirmwareVersion(FirmwareType.ME, 2, 12));
            Assert.Equal("2.13", me.Get<string>("FirmwareVersion"));
            Assert.Null(loader.DetermineUpdate(new Status(EndpointType.WWM, new byte[0]), new FirmwareVersion(FirmwareType.ME, 3, 18)));
            Assert.Equal(3, loader.DetermineUpdate(0x0600).Revision);
            Assert.Equal("v5.1.21", loader.DetermineUpdate(0x0700).Get<string>("FirmwareVersion"));
            Assert.Null(loader.DetermineUpdate(0x0800));

            var block = new byte[64];
            // Two reads from the start. The second continues where the first stopped, so block
            // holds image bytes 64 to 127, and the test expects the first of them to be 64.
            me.Data.Seek(0, SeekOrigin.Begin);
            me.Data.Read(block, 0, block.Length);
            me.Data.Read(block, 0, block.Length);
            Assert.Equal(64, block[0]);
        }

        /// <summary>
        /// Firmware blocks on the IR link: a block over 255 bytes goes whole and its image's
        /// checksum holds; a cellular image the endpoint refuses is an error, Fatal for the LTE.
        /// </summary>
        [Fact]
        public void BootloadRules_LongBlocksAndARefusedImage()
        {
            var manager = IRHead();
            // 300 bytes, past 255, with values wrapping 0 to 255 then 0 to 43. Their sum, 32640 +
            // 946 = 33586, is the checksum passed to EnterBootloader.
            var image = Enumerable.Range(0, 300).Select(item => (byte)item).ToArray();
            var responses = new List<SetResponse>();
            Assert.Empty(manager.Execute(new OrionEndpointUtility.OrionMEIRCommand(coms =>
            {
                responses.Add(coms.EnterBootloader(300, 0x5A5A5A5A, 0x020E, (uint)image.Sum(item => item)));
                responses.Add(coms.ProgramBlock(image));
            })));
            manager.Disconnect();
            // Both the entry and the single long block succeed, and the endpoint then reports the
            // new version.
            Assert.Equal(new[] { SetResponse.Success, SetResponse.Success }, responses.ToArray());
            Assert.Equal("{\"type\": 1, \"major\": 2, \"minor\": 14}", devices.Get("me_endpoint.firmware"));

            devices.Set("ir_head.device", "\"cellular_endpoint\"");
            devices.Set("cellular_endpoint.refuse", "[125]");
            var package = new BootloaderFileLoader().DetermineUpdate(0x0600);
            var errors = new List<Error>();
            var reporter = new OrionProfilingPageViewModel();
            Assert.Empty(manager.Execute(new OrionEndpointUtility.DeviceCommand<ISuspendedCommunications>(raw =>
            {
                // Both interfaces' Bootload run on the same object, cellular first and then V5,
                // each adding to errors.
                var coms = new OrionCellularIRCommunications(raw);
                ((IOrionCellularIRCommunications)coms).Bootload(package, reporter, errors);
                ((IOrionCellularV5IRCommunications)coms).Bootload(package, reporter, errors);
            })));
            manager.Disconnect();
            // The refuse list is cleared again so later uses of the device are unaffected.
            devices.Set("cellular_endpoint.refuse", "[]");
            // The refusal is an Error for the cellular call and Fatal for the V5 call, and the
            // cellular firmware is not updated.
            Assert.Equal(new[] { ErrorType.Error, ErrorType.Fatal }, errors.Select(error => error.Type).ToArray());
            Assert.NotEqual("\"V1.2.3\"", devices.Get("cellular_endpoint.firmware"));
        }

        /// <summary>
        /// The IR rules the jobs rest on, through the program's IR command on the framework's IR
        /// head: a refused write is told and changes nothing; a reply with a wrong checksum fails.
        /// </summary>
        [Fact]
        public void IRRules_RefusedWritesAndChecksumErrorsReachTheCaller()
        {
            var manager = IRHead();
            var responses = new List<SetResponse>();
            // One command, run twice: first with its write refused, then with corrupt checksums.
            var write = new OrionEndpointUtility.OrionMEIRCommand(coms => responses.Add(coms.SetCurrentReading(Unit.A, 5)));

            devices.Set("me_endpoint.refuse", "[72]");
            Assert.Empty(manager.Execute(write));
            // The refused write leaves the reading as it was.
            Assert.Equal("1234567", devices.Get("me_endpoint.reading"));
            devices.Set("me_endpoint.refuse", "[]");
            devices.Set("ir_head.corrupt_checksum", "true");
            var checksum = manager.Execute(write);
            manager.Disconnect();

            // responses holds only one entry, the refused write's, which is not Success. The
            // checksum run adds no response and reports its failure through Execute's errors.
            Assert.NotEqual(SetResponse.Success, responses.Single());
            Assert.Contains("checksum", checksum.Single().Message);
        }
    }
}
