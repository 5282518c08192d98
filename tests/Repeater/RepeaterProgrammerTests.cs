using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using CalvaVo.FieldSoftware.Communications;
using Xunit;
#if REPEATER_PROGRAMMER
using Button = System.Windows.Forms.Button;
using ListBox = System.Windows.Forms.ListBox;
using TextBox = System.Windows.Forms.TextBox;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RepeaterProgrammer;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Model;
using CalvaVo.FieldSoftware.Shell.Presenter;
#endif

namespace CalvaVo.FieldSoftware.Tests
{
    public class CommandExecutorTests
    {
        private class Command
        {
            public object Received;

            public void Execute(string text)
            {
                throw new InvalidOperationException(text);
            }

            public void Execute(Stream stream)
            {
                Received = stream;
            }
        }

        [Fact]
        public void ExecuteCommand_CallsTheExecuteThatTakesTheDevice_AndPassesItsErrorOn()
        {
            var command = new Command();
            var stream = new MemoryStream();

            new CommandExecutor().ExecuteCommand(command, new KeyValuePair<Type, object>(typeof(MemoryStream), stream));

            Assert.Same(stream, command.Received);
            Assert.Throws<InvalidOperationException>(() => new CommandExecutor().ExecuteCommand(command, new KeyValuePair<Type, object>(typeof(string), "no")));
        }
    }

#if REPEATER_PROGRAMMER
    /// <summary>
    /// OrionRepeater against the repeater stand-in (stubs/devices/repeater.py) on a pty. SerialPort on a
    /// pty needs stubs/ptyserial/libptyserial.so in LD_PRELOAD of the test process.
    /// </summary>
    public class OrionRepeaterTests
    {
        private const string Endpoints = "\"in_range\": [{\"serial\": 70001234, \"every\": 1}, {\"serial\": 70105555, \"every\": 1}]";

        private static List<uint> Serials(RepeaterDataModel data)
        {
            return data.Transmitters.Select(item => item.Transmitter.SerialNumber).ToList();
        }

        [Fact]
        public void R4_ProgramThenRead_ShowsTheProgrammedListAndMode()
        {
            using (var repeater = new RepeaterStandIn("\"mode\": \"C\", \"slots\": [{\"serial\": 70001234, \"hours\": 3}]"))
            {
                using (var coms = repeater.Open())
                    Assert.True(coms.SetState(new List<uint> { 70000001, 70000002, 70000003 }, false));

                RepeaterDataModel data;
                using (var coms = repeater.Open())
                    data = coms.ReadState();

                Assert.Equal(new List<uint> { 70000001, 70000002, 70000003 }, Serials(data));
                Assert.False(data.IsFrequencyHopping);
                Assert.Equal("41000123", data.RepeaterSerialNumber);
                Assert.Equal("1.0.3", data.RepeaterFirmwareVersion);
            }
        }

        [Fact]
        public void SetState_SendsTwelveSlotsAtMost_AndPadsAShorterListSoOldEntriesGo()
        {
            using (var repeater = new RepeaterStandIn("\"mode\": \"N\""))
            {
                var fourteen = Enumerable.Range(1, 14).Select(i => (uint)(70000000 + i)).ToList();
                using (var coms = repeater.Open())
                    coms.SetState(fourteen, true);
                using (var coms = repeater.Open())
                    Assert.Equal(fourteen.Take(12).ToList(), Serials(coms.ReadState()));

                using (var coms = repeater.Open())
                    coms.SetState(new List<uint> { 70000020, 70000021 }, true);
                using (var coms = repeater.Open())
                {
                    var data = coms.ReadState();
                    Assert.Equal(new List<uint> { 70000020, 70000021 }, Serials(data));
                    Assert.True(data.IsFrequencyHopping);
                }
            }
        }

        [Fact]
        public void R5_Listen_ReportsHeardEndpointsAndTimeLeft_UntilStopped()
        {
            using (var repeater = new RepeaterStandIn("\"mode\": \"N\", " + Endpoints))
            using (var coms = repeater.Open())
            {
                var packets = new List<OrionRepeaterPacket>();
                var stopper = new Timer(e => coms.ListenStop(), null, 3000, Timeout.Infinite);
                coms.Listen(packets.Add, 12);
                stopper.Dispose();

                var heard = packets.OfType<OrionRepeaterPacketListen>().Select(p => p.Value.TransmitterInfo.SerialNumber).Distinct().OrderBy(s => s);
                Assert.Equal(new uint[] { 70001234, 70105555 }, heard);
                Assert.Equal(12, packets.OfType<OrionRepeaterPacketListenTime>().First().Value.TimeLeft);
                Assert.IsType<OrionRepeaterPacketListenComplete>(packets.Last());
            }
        }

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

            new OrionRepeater(new ScriptedCommunications(bytes)).Listen(packets.Add, 0);

            Assert.Equal(new[] { typeof(OrionRepeaterPacketListenTime), typeof(OrionRepeaterPacketListen), typeof(OrionRepeaterPacketListenComplete) }, packets.Select(p => p.GetType()));
            Assert.Equal(7, ((OrionRepeaterPacketListenTime)packets[0]).Value.TimeLeft);
            Assert.Equal(70105555u, ((OrionRepeaterPacketListen)packets[1]).Value.TransmitterInfo.SerialNumber);
        }

        [Fact]
        public void R6_Transmit_StartsTheEndpointInTheGivenSlot()
        {
            using (var repeater = new RepeaterStandIn("\"slots\": [{\"serial\": 70001234}, {\"serial\": 70004321}]"))
            {
                using (var coms = repeater.Open())
                    coms.Transmit(0, 5, 0x20, 1);
                for (int i = 0; i < 20 && !File.ReadAllText(repeater.DataFile).Contains("last_transmit"); i++)
                    Thread.Sleep(100);

                Assert.Contains("\"last_transmit\": {\n    \"serial\": 70004321,\n    \"channel\": 32", File.ReadAllText(repeater.DataFile));
            }
        }

        /// <summary>
        /// Hands out the given bytes, then times out as a quiet port does.
        /// </summary>
        private class ScriptedCommunications : IRawCommunications
        {
            private readonly Queue<byte> bytes;

            public ScriptedCommunications(IEnumerable<byte> bytes)
            {
                this.bytes = new Queue<byte>(bytes);
            }

            public void Write(byte[] data)
            {
            }

            public int Read(byte[] buffer, int offset, int count)
            {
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
                Read(buffer, 0, 1);
                return buffer[0];
            }

            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// RepeaterProgrammer's pages in the shell, on the repeater stand-in.
    /// </summary>
    [Collection("Shell")]
    public class RepeaterProgrammerShellTests
    {
        private static ShellHarness Start(RepeaterStandIn repeater)
        {
            var app = new ShellHarness(configExp => configExp.For<IPagePresenter>().Add<TimeVerificationPagePresenter>().Named("Time Verification")
                .OnCreation((context, instance) => instance.NextPage("ORION Serial Repeater Splash Screen")), "CalvaVo.FieldSoftware.RepeaterProgrammer", "CalvaVo.FieldSoftware.RepeaterProgrammer.WinForms");
            if (repeater != null)
                app.Settings.DeviceSettings.Add(new Dictionary<string, string> { { "Type", "ORION CE Repeater" }, { "Port", repeater.Port } });
            return app;
        }

        private static void WaitFor(ShellHarness app, string page)
        {
            for (int i = 0; i < 100 && app.Shell.CurrentPage != page; i++)
            {
                Thread.Sleep(100);
                app.Pump();
            }
            Assert.Equal(page, app.Shell.CurrentPage);
        }

        [Fact]
        public void R1_TimeCheckThenSplashPinThenMainMenu()
        {
            using (var app = Start(null))
            {
                app.Shell.Navigate("Time Verification", false);
                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("ORION Serial Repeater Splash Screen", app.Shell.CurrentPage);
                app.Find<TextBox>(box => true).Text = "12345678";
                Assert.False(app.Shell.LeftEnabled);
                app.Find<TextBox>(box => true).Text = "1234";
                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("Repeater Programmer Main", app.Shell.CurrentPage);
                Assert.Equal("1234", app.Container.GetInstance<SplashScreenModel>().Name);
            }
        }

        [Fact]
        public void R2_R3_R4_ReadAddOnlyValidSerialsProgramAndLog()
        {
            var directory = Environment.CurrentDirectory;
            using (var repeater = new RepeaterStandIn("\"mode\": \"N\", \"slots\": [{\"serial\": 70001234, \"hours\": 3}]"))
            using (var app = Start(repeater))
            {
                Environment.CurrentDirectory = Path.GetDirectoryName(repeater.DataFile);
                try
                {
                    app.Container.Inject(new SplashScreenModel { PIN = "4321" });
                    app.Shell.Navigate("Read/Program", false);
                    app.Shell.PressLeft();
                    WaitFor(app, "Step2");
                    Assert.Equal(1, app.Find<ListBox>(box => true).Items.Count);

                    app.Find<Button>(button => button.Text == "Add").PerformClick();
                    app.Pump();
                    var serial = app.Find<TextBox>(box => true);
                    foreach (var refused in new[] { "69999999", "70001234", "x" })
                    {
                        serial.Text = refused;
                        Assert.False(app.Shell.LeftEnabled);
                    }
                    serial.Text = "70009999";
                    Assert.True(app.Shell.LeftEnabled);
                    app.Shell.PressLeft();
                    WaitFor(app, "Step2");
                    Assert.Equal(2, app.Find<ListBox>(box => true).Items.Count);

                    app.Shell.PressLeft();
                    WaitFor(app, "Repeater Programmer Main");
                    Assert.Contains("\"serial\": 70009999", File.ReadAllText(repeater.DataFile));
                    var log = File.ReadAllText("\\ORIONSerialRepeaterProgrammer.txt");
                    Assert.Matches(@"^\d{8} \d\d:\d\d:\d\d 41000123 4321     Narrow Band 70001234      70009999      ", log);
                }
                finally
                {
                    Environment.CurrentDirectory = directory;
                }
            }
        }

        [Fact]
        public void R3_AThirteenthEndpointIsRefused()
        {
            using (var app = Start(null))
            {
                var setup = new RepeaterSetupViewModel();
                for (uint i = 0; i < 12; i++)
                    setup.AddTransmitter(70000000 + i);
                app.Container.Inject(setup);
                app.Shell.Navigate("Step2", false);
                app.Find<Button>(button => button.Text == "Add").PerformClick();
                app.Pump();
                Assert.Equal("Step2", app.Shell.CurrentPage);
                Assert.Equal(new[] { "List is full" }, app.Dialogs.Captions);
            }
        }

        private static void PumpFor(ShellHarness app, int milliseconds)
        {
            for (int i = 0; i < milliseconds / 100; i++)
            {
                Thread.Sleep(100);
                app.Pump();
            }
        }

        [Fact]
        public void R5_ListenFromStep2_ListsHeardSerials_StopEndsIt_AndOneIsAdded()
        {
            using (var repeater = new RepeaterStandIn("\"mode\": \"C\", \"slots\": [{\"serial\": 70001234}], \"in_range\": [{\"serial\": 70001234, \"every\": 1}, {\"serial\": 70105555, \"every\": 1}]"))
            using (var app = Start(repeater))
            {
                app.Shell.Navigate("Read/Program", false);
                app.Shell.PressLeft();
                WaitFor(app, "Step2");
                app.Find<Button>(button => button.Text == "Listen").PerformClick();
                PumpFor(app, 3000);
                Assert.Equal("Stop", app.Shell.LeftText);
                app.Shell.PressLeft();
                PumpFor(app, 2500);
                Assert.Equal("Start", app.Shell.LeftText);
                Assert.Contains("listen stopped by the host", repeater.Log);

                var heard = app.Find<ListBox>(box => true);
                Assert.Equal(2, heard.Items.Count);
                heard.SelectedIndex = heard.Items.Cast<OrionSerialRepeaterTransmitterListDataModel>().ToList().FindIndex(item => item.SerialNumber == 70105555);
                app.Find<Button>(button => button.Text == "Add").PerformClick();
                Assert.Equal(new uint[] { 70001234, 70105555 }, app.Container.GetInstance<RepeaterSetupViewModel>().TransmitterList.Select(item => item.SerialNumber));
            }
        }

        [Fact]
        public void R6_TransmitFromTheMenuPage_StartsTheChosenEndpointOnTheRepeater()
        {
            using (var repeater = new RepeaterStandIn("\"mode\": \"N\", \"slots\": [{\"serial\": 70001234}, {\"serial\": 70004321}]"))
            using (var app = Start(repeater))
            {
                app.Shell.Navigate("ORION CE Repeater Transmit", false);
                app.Shell.PressLeft();
                WaitFor(app, "Transmit");
                app.Dialogs.Selections.Enqueue("70004321");
                app.Find<Button>(button => button.Name == "btnSerialNumber").PerformClick();
                app.Shell.PressLeft();
                for (int i = 0; i < 30 && app.Shell.LeftText != "Stop"; i++)
                    PumpFor(app, 100);

                Assert.Contains("\"last_transmit\": {\n    \"serial\": 70004321,\n    \"channel\": 12,\n    \"delay\": 0,\n    \"time\": 30", File.ReadAllText(repeater.DataFile));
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
        private readonly string port;
        private readonly System.Text.StringBuilder log = new System.Text.StringBuilder();

        public RepeaterStandIn(string data)
        {
            var directory = TestDirectory.Create();
            DataFile = Path.Combine(directory, "repeater.json");
            File.WriteAllText(DataFile, "{\"serial\": 41000123, \"firmware\": \"1.0.3\", " + data + "}");
            port = Path.Combine(directory, "COM8");
            var script = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(script, "stubs/devices/repeater.py")))
                script = Path.GetDirectoryName(script.TrimEnd('/'));
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(script, "stubs/devices/repeater.py") + "\" \"" + DataFile + "\" --link \"" + port + "\"") { UseShellExecute = false, RedirectStandardError = true });
            process.ErrorDataReceived += (sender, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            for (int i = 0; i < 50 && !File.Exists(port); i++)
                Thread.Sleep(100);
        }

        public string DataFile { get; private set; }

        /// <summary>
        /// What the stand-in has logged so far.
        /// </summary>
        public string Log
        {
            get { lock (log) return log.ToString(); }
        }

        public string Port
        {
            get { return port; }
        }

        /// <summary>
        /// The port as RepeaterProgrammerConfiguration opens it.
        /// </summary>
        public OrionRepeater Open()
        {
            var serialPort = new SerialPort(port, 57600) { DataBits = 8, Parity = Parity.Even, StopBits = StopBits.One, ReadTimeout = 1500, WriteTimeout = 1500 };
            return new OrionRepeater(new SerialPortRawCommunications(serialPort));
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }
#endif
}
