/*
 * Drives the repeater programmer through ProgramRun against a python3 script that plays the
 * repeater on a pty linked as COM8. Results are checked in the pages, the dialogs, the script's
 * JSON data file, the script's log and the program's log file. Each repeater test builds its own
 * RepeaterStandIn from a JSON fragment holding the mode and endpoint slots, and disposes it to
 * kill the script. One test uses DeviceStandIns instead, to check saved settings and the radio's
 * firmware version. The last test drives OrionRepeater.Listen directly over a scripted byte queue,
 * with no program or port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RepeaterProgrammer;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Model;
using CalvaVo.FieldSoftware.Shell.Model;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// RepeaterProgrammer started by its Main in the repeater stand-in's directory, the repeater
    /// on COM8.
    /// </summary>
    public class RepeaterProgrammerTests
    {
        /// <summary>
        /// Each Run writes this single row, so the program talks to the repeater on COM8.
        /// </summary>
        private static readonly string[] Devices = { "ORION CE Repeater@COM8" };

        private static void Run(RepeaterStandIn repeater, Action<ProgramRun> steps, params string[] args)
        {
            ProgramRun.Start("RepeaterProgrammer.exe", repeater.Directory, Devices, steps, args);
        }

        /// <summary>
        /// Sleeps and pumps in 100 ms steps so the program can handle replies and timers. The count
        /// rounds down: 2500 gives 25 steps, 100 gives one, and anything under 100 gives none.
        /// </summary>
        private static void PumpFor(ProgramRun app, int milliseconds)
        {
            for (int i = 0; i < milliseconds / 100; i++)
            {
                Thread.Sleep(100);
                app.Pump();
            }
        }

        [Fact]
        public void R1_R2_R3_R4_LogInReadAddOnlyValidSerialsProgramAndLog()
        {
            // The fragment goes into the repeater's JSON file; here it holds one slot with serial
            // 70001234.
            using (var repeater = new RepeaterStandIn("\"mode\": \"N\", \"slots\": [{\"serial\": 70001234, \"hours\": 3}]"))
            {
                Run(repeater, app =>
                {
                    // Left passes the time check. On the splash, 12345678 leaves Left disabled
                    // while the PIN 4321 is accepted, and that PIN later appears in the log line.
                    app.Shell.PressLeft();
                    app.Pump();
                    Assert.Equal("ORION Serial Repeater Splash Screen", app.Shell.CurrentPage);
                    app.Find<TextBox>(box => true).Text = "12345678";
                    Assert.False(app.Shell.LeftEnabled);
                    app.Find<TextBox>(box => true).Text = "4321";
                    app.Shell.PressLeft();
                    app.Pump();
                    Assert.Equal("Repeater Programmer Main", app.Shell.CurrentPage);

                    // Item 0 opens Read/Program. Left there reads the repeater and moves to Step2,
                    // whose list shows the one slot that was read.
                    app.Open(app.Find<ListBox>(box => true), 0);
                    app.Pump();
                    Assert.Equal("Read/Program", app.Shell.CurrentPage);
                    app.Shell.PressLeft();
                    app.WaitFor(() => app.Shell.CurrentPage == "Step2");
                    Assert.Single(app.Find<ListBox>(box => true).Items);

                    app.Find<Button>(button => button.Text == "Add").PerformClick();
                    app.Pump();
                    var serial = app.Find<TextBox>(box => true);
                    // 69999999, the serial already in the list and a non-number each leave Left
                    // disabled; 70009999 is new and enables it.
                    foreach (var refused in new[] { "69999999", "70001234", "x" })
                    {
                        serial.Text = refused;
                        Assert.False(app.Shell.LeftEnabled);
                    }
                    serial.Text = "70009999";
                    Assert.True(app.Shell.LeftEnabled);
                    app.Shell.PressLeft();
                    app.WaitFor(() => app.Shell.CurrentPage == "Step2");
                    Assert.Equal(2, app.Find<ListBox>(box => true).Items.Count);

                    // Left on Step2 programs the repeater and returns to the main page. The data
                    // file and the log are checked after the run has ended.
                    app.Shell.PressLeft();
                    app.WaitFor(() => app.Shell.CurrentPage == "Repeater Programmer Main");
                });
                Assert.Contains("\"serial\": 70009999", File.ReadAllText(repeater.DataFile));
                var log = File.ReadAllText(repeater.Directory + "/\\ORIONSerialRepeaterProgrammer.txt");
                // The line starts with eight digits and a time, then the repeater serial from its
                // data file, the PIN, Narrow Band for mode N, and the two endpoint serials, each
                // padded with spaces.
                Assert.Matches(@"^\d{8} \d\d:\d\d:\d\d 41000123 4321     Narrow Band 70001234      70009999      ", log);
            }
        }

        [Fact]
        public void R3_AThirteenthEndpointIsRefused()
        {
            // Builds twelve slots with serials 70000001 to 70000012, so the list is already full.
            var twelve = string.Join(", ", Enumerable.Range(1, 12).Select(i => "{\"serial\": " + (70000000 + i) + "}"));
            using (var repeater = new RepeaterStandIn("\"mode\": \"N\", \"slots\": [" + twelve + "]"))
            {
                Run(repeater, app =>
                {
                    app.Shell.PressLeft();
                    app.WaitFor(() => app.Shell.CurrentPage == "Step2");
                    // Add on a full list shows a dialog instead of the serial page. The queued OK
                    // closes it, and the page stays at Step2.
                    app.Answers.Enqueue("OK");
                    app.Find<Button>(button => button.Text == "Add").PerformClick();
                    app.Pump();
                    Assert.Equal("Step2", app.Shell.CurrentPage);
                    Assert.Equal("List is full|The ORION Serial Repeater may be programmed with up to 12 endpoints. Your list is full", app.Dialogs.Single());
                }, "-page", "Read/Program");
            }
        }

        [Fact]
        public void R5_ListenFromStep2_ListsHeardSerials_StopEndsIt_AndOneIsAdded()
        {
            // Two endpoints are heard every second, and one of them is already in the slots; after
            // listening, the heard list shows both.
            using (var repeater = new RepeaterStandIn("\"mode\": \"C\", \"slots\": [{\"serial\": 70001234}], \"in_range\": [{\"serial\": 70001234, \"every\": 1}, {\"serial\": 70105555, \"every\": 1}]"))
            {
                Run(repeater, app =>
                {
                    app.Shell.PressLeft();
                    app.WaitFor(() => app.Shell.CurrentPage == "Step2");
                    app.Find<Button>(button => button.Text == "Listen").PerformClick();
                    // About three seconds of pumping lets packets arrive, and Left reads Stop
                    // while listening. Pressing it ends the listen, which the script's log
                    // confirms.
                    PumpFor(app, 3000);
                    Assert.Equal("Stop", app.Shell.LeftText);
                    app.Shell.PressLeft();
                    PumpFor(app, 2500);
                    Assert.Equal("Start", app.Shell.LeftText);
                    Assert.Contains("listen stopped by the host", repeater.Log);

                    var heard = app.Find<ListBox>(box => true);
                    Assert.Equal(2, heard.Items.Count);
                    // The heard list's order is not relied on: the index of 70105555 is looked up
                    // first, and Add appends it after the existing slot.
                    heard.SelectedIndex = heard.Items.Cast<OrionSerialRepeaterTransmitterListDataModel>().ToList().FindIndex(item => item.SerialNumber == 70105555);
                    app.Find<Button>(button => button.Text == "Add").PerformClick();
                    Assert.Equal(new uint[] { 70001234, 70105555 }, app.Container.GetInstance<RepeaterSetupViewModel>().TransmitterList.Select(item => item.SerialNumber));
                }, "-page", "Read/Program");
            }
        }

        [Fact]
        public void R6_TransmitFromTheMenuPage_StartsTheChosenEndpointOnTheRepeater()
        {
            using (var repeater = new RepeaterStandIn("\"mode\": \"N\", \"slots\": [{\"serial\": 70001234}, {\"serial\": 70004321}]"))
            {
                Run(repeater, app =>
                {
                    app.Shell.PressLeft();
                    app.WaitFor(() => app.Shell.CurrentPage == "Transmit");
                    // Answers the selection dialog that btnSerialNumber opens. Left then starts
                    // the transmit, and the loop pumps for up to about three seconds until the key
                    // reads Stop.
                    app.Selections.Enqueue("70004321");
                    app.Find<Button>(button => button.Name == "btnSerialNumber").PerformClick();
                    app.Shell.PressLeft();
                    for (int i = 0; i < 30 && app.Shell.LeftText != "Stop"; i++)
                        PumpFor(app, 100);
                }, "-page", "ORION CE Repeater Transmit");
                // The script writes the request it got into the data file: the chosen serial with
                // channel 12, delay 0 and time 30, in its four-space indented JSON layout.
                Assert.Contains("\"last_transmit\": {\n    \"serial\": 70004321,\n    \"channel\": 12,\n    \"delay\": 0,\n    \"time\": 30", File.ReadAllText(repeater.DataFile));
            }
        }

        [Fact]
        public void R7_SettingsAreSavedAndHardwareOptionsShowTheRadiosFirmwareVersion()
        {
            // Uses DeviceStandIns with a radio row on COM7 instead of the repeater script, since
            // this test only needs the settings and the firmware version.
            using (var devices = new DeviceStandIns())
            {
                ProgramRun.Start("RepeaterProgrammer.exe", devices.Directory, new[] { "ORION ME@COM7" }, app =>
                {
                    app.Shell.Navigate("Settings", true);
                    app.Pump();
                    // Items 1 and 2 each take one queued selection, the band and then Auto Listen.
                    // Item 0 then opens Hardware Options, whose single entry must come to read
                    // H.12.
                    var list = app.Find<ListBox>(box => box.Visible);
                    app.Selections.Enqueue("Narrow Band");
                    app.Open(list, 1);
                    app.Selections.Enqueue(bool.TrueString);
                    app.Open(list, 2);
                    app.Open(list, 0);
                    app.WaitFor(() => app.Shell.CurrentPage == "Hardware Options");
                    app.WaitFor(() => app.Find<ListBox>(box => box.Visible).Items.Cast<DetailedMenuModel>().Single().Description == "H.12");
                }, "-page", "Repeater Programmer Main");
                // Read back after the run, so these show the choices were written to Settings.xml
                // and not only shown.
                var settings = new Settings(devices.PathOf("Settings.xml"));
                Assert.Equal("Narrow Band", settings["Freq.Hopping or Narrow Band"]);
                Assert.Equal(bool.TrueString, settings["Auto Listen"]);
            }
        }

        /// <summary>
        /// Listen framing: after a bad byte the last byte of the broken packet is taken as the next
        /// packet's marker.
        /// </summary>
        [Fact]
        public void Listen_OnABadByte_TakesTheLastByteOfTheBrokenPacketAsTheNextMarker()
        {
            var bytes = new List<byte> { (byte)'L', (byte)'1', (byte)'0', (byte)'3', 0xBB, 0x9C, 0x71, 0x02, 0x0D, 0x0A };
            bytes.Add(0x02);
            bytes.AddRange(System.Text.Encoding.ASCII.GetBytes("042C2252\0\0\0\0\0\0\0"));
            bytes.AddRange(new byte[] { 0x01, 0x07, 0x00 });
            bytes.Add(0x02);
            bytes.AddRange(System.Text.Encoding.ASCII.GetBytes("042DB9D300000C41"));
            bytes.Add(0x04);
            var packets = new List<OrionRepeaterPacket>();

            // Every packet Listen parses is passed to packets.Add in order, so the three types
            // asserted below are also the order they arrived in. Listen stops once the queue is
            // empty.
            new OrionRepeater(new ScriptedCommunications(bytes)).Listen(packets.Add, 0);

            Assert.Equal(new[] { typeof(OrionRepeaterPacketListenTime), typeof(OrionRepeaterPacketListen), typeof(OrionRepeaterPacketListenComplete) }, packets.Select(p => p.GetType()));
            Assert.Equal(7, ((OrionRepeaterPacketListenTime)packets[0]).Value.TimeLeft);
            Assert.Equal(70105555u, ((OrionRepeaterPacketListen)packets[1]).Value.TransmitterInfo.SerialNumber);
        }

        /// <summary>
        /// Hands out the given bytes, then times out as a quiet port does.
        /// </summary>
        private class ScriptedCommunications : IRawCommunications
        {
            private readonly Queue<byte> bytes;

            public ScriptedCommunications(IEnumerable<byte> bytes)
            {
                // The bytes are copied into a queue once; each Read then consumes them from the
                // front.
                this.bytes = new Queue<byte>(bytes);
            }

            /// <summary>
            /// Writes are dropped; the queued replies do not depend on what Listen sends.
            /// </summary>
            public void Write(byte[] data)
            {
            }

            public int Read(byte[] buffer, int offset, int count)
            {
                // Throws only when nothing is left. A larger read near the end returns fewer
                // bytes: count 4 with 2 queued returns 2.
                if (bytes.Count == 0)
                    throw new TimeoutException();
                int read = 0;
                for (; read < count && bytes.Count > 0; read++)
                    buffer[offset + read] = bytes.Dequeue();
                return read;
            }

            public int ReadByte()
            {
                var buffer = new byte[1];
                // Goes through Read, so an empty queue throws here too instead of returning -1.
                Read(buffer, 0, 1);
                return buffer[0];
            }

            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// Runs stubs/devices/repeater.py (serial 41000123, firmware 1.0.3) on a pty linked as COM8 in a
    /// fresh directory.
    /// </summary>
    internal class RepeaterStandIn : IDisposable
    {
        private readonly Process process;
        private readonly System.Text.StringBuilder log = new System.Text.StringBuilder();

        public RepeaterStandIn(string data)
        {
            // Each instance gets its own directory, so the data file, the COM8 link, the program's
            // Settings.xml and its log do not collide between tests.
            Directory = TestDirectory.Create();
            DataFile = Path.Combine(Directory, "repeater.json");
            // The fragment is placed after serial and firmware inside the outer object, so it must
            // be comma-separated members without braces.
            File.WriteAllText(DataFile, "{\"serial\": 41000123, \"firmware\": \"1.0.3\", " + data + "}");
            var port = Path.Combine(Directory, "COM8");
            var script = Path.Combine(TestDirectory.Repository(), "stubs/devices/repeater.py");
            process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" \"" + DataFile + "\" --link \"" + port + "\"") { UseShellExecute = false, RedirectStandardError = true });
            // The handler runs on another thread, so it appends under the same lock that Log reads
            // under.
            process.ErrorDataReceived += (sender, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            // Waits up to five seconds, in 100 ms steps, for the script to create the COM8 link.
            // If the link never appears, the constructor returns anyway, without an error.
            for (int i = 0; i < 50 && !File.Exists(port); i++)
                Thread.Sleep(100);
        }

        public string Directory { get; private set; }

        public string DataFile { get; private set; }

        /// <summary>
        /// What the stand-in has logged so far.
        /// </summary>
        public string Log
        {
            get { lock (log) return log.ToString(); }
        }

        public void Dispose()
        {
            // Kills the script and waits for it to exit before releasing the process handle.
            process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }
}
