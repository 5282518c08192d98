/*
 * Drives the E-Series programmer end to end through ProgramRun. Most tests start the executable's
 * Main with device rows written to Settings.xml, then step through its shell by pressing keys,
 * clicking buttons and opening list items. They check pages, dialogs, view-model values and the
 * values the DeviceStandIns fixture holds. xUnit builds a new instance of this class for each
 * test, so the constructor resets the fixture's IR head, transceiver and valve values before every
 * test, and changes one test makes do not carry into the next. The last test calls the IR classes
 * directly, without the program, to see how framing errors come back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Devices;
using CalvaVo.FieldSoftware.ESeriesProgrammer;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Model;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// ESeriesProgrammer started by its Main in the stand-ins' directory: COM1 is the IR head,
    /// COM7 the ORION ME radio.
    /// </summary>
    [Collection("Devices")]
    public class ESeriesProgrammerTests
    {
        /// <summary>
        /// Rows in Type@Port form. ProgramRun.Start splits each one at '@' into a Type and Port
        /// device row, and SavedRows joins them back the same way, so the two can be compared as
        /// plain strings.
        /// </summary>
        private static readonly string[] Devices = { "IR Head@COM1", "ORION ME@COM7" };
        private readonly DeviceStandIns devices;

        public ESeriesProgrammerTests(DeviceStandIns devices)
        {
            this.devices = devices;
            // Each value is JSON text, which is why the model carries its own quotes. These are
            // baseline values that single tests then change, such as the valve position that Close
            // later moves to 78.
            devices.Set("ir_head", "{\"device\": \"valve\", \"corrupt_checksum\": false}");
            devices.Set("transceiver.model", "\"ME\"");
            devices.Set("transceiver.corrupt_checksum", "false");
            devices.Set("valve.position", "0");
            devices.Set("valve.operating_mode", "6");
        }

        /// <summary>
        /// Null rows leave no Settings.xml, so the program takes its first-run path, as E2 needs.
        /// An empty array writes a file already marked as assigned but with no rows, as E8 needs.
        /// </summary>
        private void Run(IEnumerable<string> rows, Action<ProgramRun> steps, params string[] args)
        {
            ProgramRun.Start("ESeriesProgrammer.exe", devices.Directory, rows, steps, args);
        }

        private string[] SavedRows()
        {
            // Reads the Settings.xml the program saved in the fixture directory and turns each
            // device row into Type@Port, in file order; a row with Type IR Head and Port COM4
            // becomes IR Head@COM4.
            return new Settings(devices.PathOf("Settings.xml")).DeviceSettings.Select(row => row["Type"] + "@" + row["Port"]).ToArray();
        }

        [Fact]
        public void E1_TimeCheckThenSplashWithPinLicenseAndTrademarks()
        {
            Run(Devices, app =>
            {
                // Without a -page argument the program opens on the time check, and the left key
                // accepts it.
                Assert.Equal("Time Verification", app.Shell.CurrentPage);
                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("E-Series Ultrasonic Splash", app.Shell.CurrentPage);
                // The splash replaces the time check rather than stacking on it, so there is
                // nothing to go back to.
                Assert.Empty(app.Shell.History);

                // The splash has a single text box, the PIN. The left key stays disabled with two
                // digits and is enabled with three.
                var pin = app.Find<TextBox>(box => true);
                pin.Text = "12";
                Assert.False(app.Shell.LeftEnabled);
                pin.Text = "123";
                Assert.True(app.Shell.LeftEnabled);

                // One queued answer per dialog. ProgramRun's timer clicks the button with the
                // matching text and records each dialog as caption|text, in the order the
                // assertion below expects.
                app.Answers.Enqueue("OK");
                app.Answers.Enqueue("OK");
                app.Find<Button>(button => button.Text == "View License").PerformClick();
                app.Find<Button>(button => button.Text == "View Trademarks").PerformClick();
                Assert.Equal(new[] { "License|License Text", "Trademarks|Trademark Text" }, app.Dialogs);

                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("E-Series Ultrasonic", app.Shell.CurrentPage);

                // Navigating back to the splash once past it must still leave the main page
                // showing.
                app.Shell.Navigate("E-Series Ultrasonic Splash", false);
                app.Pump();
                Assert.Equal("E-Series Ultrasonic", app.Shell.CurrentPage);
            });
        }

        [Fact]
        public void E1_RightKeyOnTheSplashExits()
        {
            Run(Devices, app =>
            {
                // The -page argument opens the splash directly. The right key there makes the
                // program publish its exit message, which is what sets Exited.
                app.Shell.PressRight();
                Assert.True(app.Exited);
            }, "-page", "E-Series Ultrasonic Splash");
        }

        [Fact]
        public void E2_FirstRunProbesTheRadioOnCom7()
        {
            // The steps do nothing; the device rows the program detected on its first run are then
            // read back from Settings.xml.
            Run(null, app => { });
            Assert.Equal(new[] { "IR Head@COM1", "GPS@COM2", "ORION ME@COM7" }, SavedRows());

            // A version reply that fails its checksum is no version: a Ranger 3 gets no radio row.
            devices.Set("transceiver.corrupt_checksum", "true");
            Run(null, app => { });
            Assert.Equal(new[] { "IR Head@COM1", "GPS@COM2" }, SavedRows());

            // Not a Ranger 3 (a setting of the coredll stand-in): no GPS row.
            devices.Set("transceiver.model", "\"CE\"");
            devices.Set("transceiver.corrupt_checksum", "false");
            // Cleared in the finally block, so a failing assertion does not leave later tests
            // running with this handset identity.
            Environment.SetEnvironmentVariable("COREDLL_OEMINFO", "Other Handheld");
            try
            {
                Run(null, app => { });
                Assert.Equal(new[] { "IR Head@COM1", "ORION CE@COM7" }, SavedRows());
            }
            finally
            {
                Environment.SetEnvironmentVariable("COREDLL_OEMINFO", null);
            }
        }

        [Fact]
        public void E3_MainMenuReachesEachPageAndExits()
        {
            Run(Devices, app =>
            {
                // Open below uses these indices, so 2 is Hardware Settings and 3 is Exit.
                var list = app.Find<ListBox>(box => true);
                Assert.Equal(new[] { "IR Detection", "RF Detection", "Hardware Settings", "Exit" }, list.Items.Cast<object>().Select(item => item.ToString()));

                app.Open(list, 2);
                app.Pump();
                Assert.Equal("Hardware Settings", app.Shell.CurrentPage);
                Assert.Contains("IR Valve Actuation", app.Shell.MenuTexts);

                // Right on Hardware Settings goes back to the main page rather than exiting.
                app.Shell.PressRight();
                app.Pump();
                Assert.Equal("E-Series Ultrasonic", app.Shell.CurrentPage);

                // The list is looked up again after the navigation; opening index 3 (Exit) sets
                // Exited through the exit message.
                app.Open(app.Find<ListBox>(box => true), 3);
                Assert.True(app.Exited);
            }, "-page", "E-Series Ultrasonic");
        }

        [Fact]
        public void E4_E6_E7_ReadTheValveOverIRCloseItAndPutItInStorage()
        {
            Run(Devices, app =>
            {
                // The view model comes from the program's own container, so its values can be
                // polled while the program works. WaitFor pumps the window between checks.
                var model = app.Container.GetInstance<ValveDetailsViewModel>();
                // The text is the resource key exactly as shown. The read goes through the IR head
                // on COM1 and ends on Valve Details with the valve's serial.
                app.Find<Button>(button => button.Text == "Initial IR Read Button Text").PerformClick();
                app.WaitFor(() => app.Shell.CurrentPage == "Valve Details");
                Assert.Equal("50012345", model.SerialNumber);
                Assert.Equal("Valve IR Valve Actuation", app.Shell.Title);

                app.Find<Button>(button => button.Text == "Close").PerformClick();
                // Waits for both the model's position and the Open button, so the assertion below
                // sees the value the program wrote to the device.
                app.WaitFor(() => model.PositionValue == 78 && model.ButtonOpenEnabled);
                Assert.Equal("78", devices.Get("valve.position"));

                // Storage mode asks for confirmation first. After Yes, the operating mode goes
                // from 6 to 0 and the menu item changes to Storage Mode Off.
                app.Answers.Enqueue("Yes");
                app.Shell.RunMenu("Storage Mode On");
                app.WaitFor(() => model.OperatingMode == 0);
                Assert.Equal("0", devices.Get("valve.operating_mode"));
                Assert.Contains("Storage Mode Off", app.Shell.MenuTexts);
                // Open and Close follow the closed valve, as after the Close.
                Assert.Equal(new[] { true, false }, new[] { "Open", "Close" }.Select(text => app.Find<Button>(button => button.Text == text).Enabled));

                // Turning storage off brings the operating mode back to 6, the value set in the
                // constructor.
                app.Answers.Enqueue("Yes");
                app.Shell.RunMenu("Storage Mode Off");
                app.WaitFor(() => model.OperatingMode != 0);
                Assert.Equal("6", devices.Get("valve.operating_mode"));
            }, "-page", "IR Detection");
        }

        [Fact]
        public void E5_E6_FindTheEndpointByRadioAndOpenTheValve()
        {
            // Starts with the valve at 78, so the Open below has something to change.
            devices.Set("valve.position", "78");
            Run(Devices, app =>
            {
                var model = app.Container.GetInstance<ValveDetailsViewModel>();
                // Typing the serial is enough to start the search, with no button pressed. The
                // page then changes to Valve Details with EndpointRF as the actuation method.
                app.Find<TextBox>(box => true).Text = "70001234";
                app.WaitFor(() => app.Shell.CurrentPage == "Valve Details");
                Assert.Equal(ActuationMethod.EndpointRF, model.ActuationMethod);
                Assert.Equal(78, model.PositionValue);

                app.Find<Button>(button => button.Text == "Open").PerformClick();
                // Both the device value and the model must reach 0, which shows that the command
                // reached the valve and its new position was read back.
                app.WaitFor(() => devices.Get("valve.position") == "0" && model.PositionValue == 0);
            }, "-page", "RF Detection");
        }

        [Fact]
        public void E8_HardwareSettingsAddsEditsAndRemovesDeviceRows()
        {
            // An empty array writes a Settings.xml with no rows, so the list starts empty and the
            // added device lands at index 0.
            Run(new string[0], app =>
            {
                app.Shell.RunMenu("Add Device");
                app.Pump();
                Assert.Equal("Add Device", app.Shell.CurrentPage);
                // Queued selections answer the two selection dialogs in order: opening field 0
                // picks the type, and opening field 1 picks the port.
                app.Selections.Enqueue("IR Head");
                app.Selections.Enqueue("COM3");
                var fields = app.Find<ListBox>(box => true);
                app.Open(fields, 0);
                app.Open(fields, 1);
                app.Pump();
                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("Hardware Settings", app.Shell.CurrentPage);
                Assert.Equal("IR Head (COM3)", app.Find<ListBox>(box => true).Items[0].ToString());

                app.Find<ListBox>(box => true).SelectedIndex = 0;
                app.Shell.RunMenu("Edit Device");
                app.Pump();
                // Only the port field is opened, so one selection is queued. The saved file then
                // holds the edited row alone, not a second row.
                app.Selections.Enqueue("COM4");
                app.Open(app.Find<ListBox>(box => true), 1);
                app.Pump();
                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal(new[] { "IR Head@COM4" }, SavedRows());

                app.Find<ListBox>(box => true).SelectedIndex = 0;
                // Remove asks first. After Yes, the row is gone and the file holds no device rows.
                app.Answers.Enqueue("Yes");
                app.Shell.RunMenu("Remove Device");
                Assert.Equal("Hardware Settings|Remove IR Head (COM4)?", app.Dialogs.Single());
                Assert.Empty(SavedRows());
            }, "-page", "Hardware Settings");
        }

        /// <summary>
        /// The IR framing through the framework's classes: a device that wakes answers the wake-up
        /// run, a reply with a wrong checksum and a device that stays silent are failures.
        /// </summary>
        [Fact]
        public void IRFramingErrors_ComeBackAsFailures()
        {
            // A separate settings file with a random name keeps this test away from the program's
            // Settings.xml. Its single row points the IR head at the COM1 path in the fixture
            // directory.
            var settings = new Settings(devices.PathOf(Guid.NewGuid().ToString("N") + ".xml"));
            settings.DeviceSettings.Clear();
            settings.DeviceSettings.Add(new LazyDictionary<string, string>(key => string.Empty) { { "Type", "IR Head" }, { "Port", devices.PathOf("COM1") } });
            var manager = new IRHeadDeviceManager(settings, "IR Head");
            var woke = new List<bool>();
            // The command wakes the device itself and records whether it answered, then reads one
            // reply byte. Each Execute call returns the errors it met, and each result is checked
            // below to hold a single entry.
            var read = new IRCommand(coms =>
            {
                woke.Add(new OrionMeWakeUpSender().Wakeup(coms));
                coms.WakeupSender = new OrionMeWakeUpSender();
                coms.WakeupDelay = 500;
                coms.GetMeResponse(0x1F).ReadByte();
            });

            // In the first run the head answers the wake-up but corrupts the reply checksum. In
            // the second run nothing answers, so the wake-up itself reports false.
            devices.Set("ir_head.corrupt_checksum", "true");
            var checksum = manager.Execute(read);
            devices.Set("ir_head", "{\"device\": \"none\"}");
            var silent = manager.Execute(read);
            // Closes the port that the manager opened for the two commands.
            manager.Disconnect();

            Assert.Equal(new[] { true, false }, woke);
            Assert.Equal(ErrorType.Failure, checksum.Single().Type);
            Assert.Contains("checksum", checksum.Single().Message);
            Assert.Equal(ErrorType.Failure, silent.Single().Type);
        }
    }
}
