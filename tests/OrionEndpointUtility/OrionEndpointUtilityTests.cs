using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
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
        private static readonly string[] Devices = { "IR Head@COM1", "GPS@COM2", "ORION ME@COM7" };
        private static readonly string QuickLog = "/Program Files/Northwind Field Applications/ORION Endpoint Utility/LogFiles/QK_LOG.csv";
        private readonly DeviceStandIns devices;

        public OrionEndpointUtilityTests(DeviceStandIns devices)
        {
            this.devices = devices;
            devices.Set("ir_head", "{\"device\": \"me_endpoint\", \"corrupt_checksum\": false}");
            devices.Set("transceiver.model", "\"ME\"");
            devices.Set("me_endpoint.reading", "1234567");
            devices.Set("me_endpoint.operating_mode", "1");
            devices.Set("me_endpoint.refuse", "[]");
            devices.Set("ce_endpoint.serial", "80005678");
            devices.Set("ce_endpoint.operating_mode", "1");
        }

        private void Run(IEnumerable<string> rows, Action<ProgramRun> steps, params string[] args)
        {
            ProgramRun.Start("OrionEndpointUtility.exe", devices.Directory, rows, steps, args);
        }

        /// <summary>
        /// Past the time check and the splash with the PIN, to the main page.
        /// </summary>
        private static void LogIn(ProgramRun app, string pin)
        {
            app.Shell.PressLeft();
            app.Pump();
            app.Find<TextBox>(box => true).Text = pin;
            app.Shell.PressLeft();
            app.Pump();
            Assert.Equal("EndpointUtilityMain", app.Shell.CurrentPage);
        }

        /// <summary>
        /// Clicks the button once the page's model has enabled it (later: once the window's step
        /// is over, for a button that opens a window of its own).
        /// </summary>
        private static bool Click(ProgramRun app, Control window, string text, bool later = false)
        {
            var found = ProgramRun.Find<Button>(window, button => button.Text == text && button.Visible);
            app.WaitFor(() => found.Enabled);
            if (later)
                found.BeginInvoke((Action)found.PerformClick);
            else
                found.PerformClick();
            return true;
        }

        private static bool Answer(ProgramRun app, string button)
        {
            app.Answers.Enqueue(button);
            return true;
        }

        private static IEnumerable<string> MenuTitles(ProgramRun app)
        {
            return app.Find<ListBox>(list => true).Items.Cast<DetailedMenuModel>().Select(item => item.Title);
        }

        /// <summary>
        /// "ORION IR Programming": Read, and the page of the family found.
        /// </summary>
        private static OrionIRProgrammingPageViewModel Read(ProgramRun app, string page, string model)
        {
            app.Shell.Navigate("ORION IR Programming", true);
            app.Pump();
            Click(app, app.Shell, "Initial IR Read");
            app.WaitFor(() => app.Shell.CurrentPage == page);
            return app.Container.GetInstance<OrionIRProgrammingPageViewModel>(model);
        }

        [Fact]
        public void O1_SplashPinGivesEngineeringModeAndTheMainMenu()
        {
            Run(Devices, app =>
            {
                Assert.Equal("Time Verification", app.Shell.CurrentPage);
                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("EndpointUtilitySplash", app.Shell.CurrentPage);
                app.Answers.Enqueue("OK");
                app.Answers.Enqueue("OK");
                Click(app, app.Shell, "View License");
                Click(app, app.Shell, "View Trademarks");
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
            Run(null, app =>
            {
                app.Shell.Navigate("Hardware Settings", true);
                app.Pump();
                app.WaitFor(() => app.Find<ListBox>(list => true).Items.Cast<DetailedMenuModel>().Any(item => item.Description == "H.12"));

                app.Shell.Navigate("Logging Options", false);
                app.Pump();
                app.Selections.Enqueue(bool.TrueString);
                app.Open(app.Find<ListBox>(list => true), 0);

                app.Shell.Navigate("Profile Extraction Defaults", false);
                app.Pump();
                app.Selections.Enqueue(app.Container.GetInstance<GasDriveCircleLoader>().First(circle => circle.ID == 3));
                app.Open(app.Find<ListBox>(list => true), 2);
                Assert.Contains("2 Cubic Feet, 4 Dials x100", app.Find<ListBox>(list => true).Items.Cast<DetailedMenuModel>().Select(item => item.Description));
            });
            var settings = new Settings(devices.Port("Settings.xml"));
            Assert.Equal(new[] { "IR Head@COM1", "GPS@COM2", "ORION ME@COM7" }, settings.DeviceSettings.Select(row => row["Type"] + "@" + row["Port"]));
            Assert.Equal(bool.TrueString, settings["UseIRProgrammingFileHeader"]);
            Assert.Equal("3", settings["DefaultGasDriveCircleId"]);
        }

        [Fact]
        public void O3_O4_ReadAnMeProgramItsReadingAndRunItsRadio()
        {
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                var model = Read(app, "ORION ME IR Programming", "ORION ME");
                Assert.Equal("70001234", model.SerialNumber);
                Assert.Equal(1234567u, model.Reading);

                model.Reading = 2000000;
                Click(app, app.Shell, "Program");
                app.WaitFor(() => devices.Get("me_endpoint.reading") == "2000000");
                Assert.Contains("70001234,\"Reading Change\"", File.ReadAllLines(QuickLog).Last());
                Assert.Contains("\"4321\"", File.ReadAllLines(QuickLog).Last());

                Click(app, app.Shell, "Pause");
                app.WaitFor(() => devices.Get("me_endpoint.operating_mode") == "2");
                app.Answers.Enqueue("Yes");
                Click(app, app.Shell, "Stop");
                app.WaitFor(() => devices.Get("me_endpoint.operating_mode") == "0");
                app.WaitFor(() => model.OperationalMode == "Inactive");
                Assert.Contains("Stopping the endpoint suspends data profiling", app.Dialogs.Last());

                // A write the endpoint refuses is told, and changes nothing.
                devices.Set("me_endpoint.refuse", "[69]");
                app.Answers.Enqueue("No");
                Click(app, app.Shell, "Start");
                app.WaitFor(() => app.Dialogs.Count == 2);
                Assert.Equal("0", devices.Get("me_endpoint.operating_mode"));
            });
        }

        [Fact]
        public void O3_NothingInFrontOfTheIRHeadGivesTheCodesOwnError()
        {
            devices.Set("ir_head.device", "\"none\"");
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                app.Shell.Navigate("ORION IR Programming", true);
                app.Pump();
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
            var studies = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "RecFlowStudy.xml");
            File.Delete(studies);
            devices.Set("me_endpoint.flow_rate_study", "{\"started\": false, \"rates\": [0, 12, 18]}");
            devices.Set("me_endpoint.time_offset", "-3600");
            devices.Set("me_endpoint.location", "null");
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                Read(app, "ORION ME IR Programming", "ORION ME");
                // One step a tick: a text dialog that a click brings up is answered between steps.
                app.DialogSteps.Enqueue(dialog => Click(app, dialog, "Battery"));
                app.DialogSteps.Enqueue(dialog => ProgramRun.Shows(dialog, "87") && Answer(app, "OK") && Click(app, dialog, "Start Flow Study"));
                app.DialogSteps.Enqueue(dialog => devices.Get("me_endpoint.flow_rate_study.started") == "true" && app.Dialogs.Count == 1 && Click(app, dialog, "Flow Results"));
                app.DialogSteps.Enqueue(dialog => ProgramRun.Find<Button>(dialog, button => button.Text == "Save").Enabled && Answer(app, "OK") && Click(app, dialog, "Save"));
                app.DialogSteps.Enqueue(dialog => app.Dialogs.Count == 2 && Click(app, dialog, "Set Date/Time"));
                app.DialogSteps.Enqueue(dialog => Math.Abs(int.Parse(devices.Get("me_endpoint.time_offset"))) < 60 && Click(app, dialog, "Set GPS", later: true));
                app.DialogSteps.Enqueue(gps => ProgramRun.Shows(gps, "Lock In GPS") && Click(app, gps, "Lock In GPS"));
                app.DialogSteps.Enqueue(gps =>
                {
                    gps.Menu.MenuItems.Cast<MenuItem>().First(item => item.Text == "Program").PerformClick();
                    return true;
                });
                app.DialogSteps.Enqueue(dialog =>
                {
                    if (ProgramRun.Shows(dialog, "Lock In GPS"))
                        return false;
                    dialog.Close();
                    return true;
                });
                Click(app, app.Shell, "Advanced");
            });
            Assert.Contains("<unsignedShort>18</unsignedShort>", File.ReadAllText(studies));
            Assert.Equal("{\"latitude\": 43.0389, \"longitude\": -87.9065}", devices.Get("me_endpoint.location"));
        }

        [Fact]
        public void O6_ReadACeProgramItRunItsRadioAndHighPower()
        {
            devices.Set("ir_head.device", "\"ce_endpoint\"");
            devices.Set("ce_endpoint.reading", "45210");
            Run(Devices, app =>
            {
                LogIn(app, "4321");
                var model = Read(app, "ORION CE IR Programming", "ORION CE");
                Assert.Equal("80005678", model.SerialNumber);
                Assert.Equal(45210u, model.Reading);

                model.Reading = 46000;
                Click(app, app.Shell, "Program");
                app.WaitFor(() => devices.Get("ce_endpoint.reading") == "46000");

                Click(app, app.Shell, "Stop");
                app.WaitFor(() => devices.Get("ce_endpoint.operating_mode") == "0");
                Click(app, app.Shell, "Start");
                app.WaitFor(() => devices.Get("ce_endpoint.operating_mode") == "1");

                app.Answers.Enqueue("OK");
                Click(app, app.Shell, "High Power");
                app.WaitFor(() => devices.Get("ce_endpoint.high_power_minutes") == "6");
            });
        }

        /// <summary>
        /// The IR rules the jobs rest on, through the program's IR command on the framework's IR
        /// head: a refused write is told and changes nothing; a reply with a wrong checksum fails.
        /// </summary>
        [Fact]
        public void IRRules_RefusedWritesAndChecksumErrorsReachTheCaller()
        {
            var settings = new Settings(devices.Port(Guid.NewGuid().ToString("N") + ".xml"));
            settings.DeviceSettings.Add(new Dictionary<string, string> { { "Type", "IR Head" }, { "Port", devices.Port("COM1") } });
            var manager = new Devices.IRHeadDeviceManager(settings, "IR Head");
            var responses = new List<SetResponse>();
            var write = new OrionEndpointUtility.OrionMEIRCommand(coms => responses.Add(coms.SetCurrentReading(Unit.A, 5)));

            devices.Set("me_endpoint.refuse", "[72]");
            Assert.Empty(manager.Execute(write));
            Assert.Equal("1234567", devices.Get("me_endpoint.reading"));
            devices.Set("me_endpoint.refuse", "[]");
            devices.Set("ir_head.corrupt_checksum", "true");
            var checksum = manager.Execute(write);
            manager.Disconnect();

            Assert.NotEqual(SetResponse.Success, responses.Single());
            Assert.Contains("checksum", checksum.Single().Message);
        }
    }
}
