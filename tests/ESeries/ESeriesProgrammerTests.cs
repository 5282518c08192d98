using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Devices;
using CalvaVo.FieldSoftware.ESeriesProgrammer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.MeRFCommands;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// The device stand-ins (stubs/devices/start.sh) on ptys in a directory of their own.
    /// </summary>
    public class DeviceStandIns : IDisposable
    {
        public readonly string Directory = TestDirectory.Create();

        public DeviceStandIns()
        {
            Script("start.sh");
        }

        public string Port(string name)
        {
            return Path.Combine(Directory, name);
        }

        /// <summary>
        /// Sets a value of the data file, e.g. Set("valve.position", "0").
        /// </summary>
        public void Set(string key, string json)
        {
            Python("d=json.load(open(f)); o=d\nfor k in sys.argv[2].split('.')[:-1]: o=o[k]\no[sys.argv[2].split('.')[-1]]=json.loads(sys.argv[3]); json.dump(d,open(f,'w'))", key, json);
        }

        public string Get(string key)
        {
            return Python("o=json.load(open(f))\nfor k in sys.argv[2].split('.'): o=o[k]\nprint(json.dumps(o))", key).Trim();
        }

        private string Python(string code, params string[] args)
        {
            var arguments = "-c \"import json,sys; f=sys.argv[1]\n" + code.Replace("\"", "\\\"") + "\" \"" + Port("devices.json") + "\" " + string.Join(" ", args.Select(a => "'" + a + "'"));
            return Run("python3", arguments);
        }

        private void Script(string name)
        {
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
            Run("sh", "\"" + Path.Combine(root, "stubs", "devices", name) + "\" \"" + Directory + "\"");
        }

        private static string Run(string file, string arguments)
        {
            var start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            Script("stop.sh");
        }
    }

    [CollectionDefinition("Devices", DisableParallelization = true)]
    public class DeviceCollection : ICollectionFixture<DeviceStandIns>
    {
    }

    [Collection("Devices")]
    public class DeviceTests
    {
        private const uint EndpointSerialNumber = 70001234;
        private readonly DeviceStandIns devices;

        public DeviceTests(DeviceStandIns devices)
        {
            this.devices = devices;
            devices.Set("ir_head", "{\"device\": \"valve\", \"corrupt_checksum\": false}");
            devices.Set("transceiver.model", "\"ME\"");
            devices.Set("transceiver.corrupt_checksum", "false");
            devices.Set("valve.position", "0");
        }

        private Settings DeviceSettings(string type, string port)
        {
            var settings = new Settings(Path.Combine(devices.Directory, Guid.NewGuid().ToString("N") + ".xml"));
            settings.DeviceSettings.Clear();
            settings.DeviceSettings.Add(new LazyDictionary<string, string>(key => string.Empty) { { "Type", type }, { "Port", devices.Port(port) } });
            return settings;
        }

        private string[] AssignDefaults()
        {
            var settings = new Settings(Path.Combine(devices.Directory, Guid.NewGuid().ToString("N") + ".xml"));
            settings.DeviceSettings.Clear();
            var current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = devices.Directory;
            try
            {
                Type.GetType("CalvaVo.FieldSoftware.ESeriesProgrammer.Program, ESeriesProgrammer")
                    .GetMethod("AssignDefaultDeviceSettings", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { settings });
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            Assert.Equal("True", settings["DeviceDefaultsAssigned"]);
            return settings.DeviceSettings.Select(row => row["Type"] + "@" + row["Port"]).ToArray();
        }

        [Fact]
        public void E2_FirstRunDefaults_ProbeTheTransceiverOnCom7()
        {
            Assert.Equal(new[] { "IR Head@COM1", "GPS@COM2", "ORION ME@COM7" }, AssignDefaults());
            devices.Set("transceiver.model", "\"CE\"");
            Assert.Equal(new[] { "IR Head@COM1", "GPS@COM2", "ORION CE@COM7" }, AssignDefaults());
            devices.Set("transceiver.model", "\"none\"");
            Assert.Equal(new[] { "IR Head@COM1", "GPS@COM2", "ORION CE@COM7" }, AssignDefaults());

            // Not a Ranger 3 (a setting of the coredll stand-in): no GPS row.
            Environment.SetEnvironmentVariable("COREDLL_OEMINFO", "Other Handheld");
            try
            {
                Assert.Equal(new[] { "IR Head@COM1", "ORION CE@COM7" }, AssignDefaults());
            }
            finally
            {
                Environment.SetEnvironmentVariable("COREDLL_OEMINFO", null);
            }
        }

        [Fact]
        public void TransceiverChecksumError_GivesNoVersion_SoTheRadioDefaultsToOrionCe()
        {
            devices.Set("transceiver.corrupt_checksum", "true");
            Assert.Equal("ORION CE@COM7", AssignDefaults().Last());
        }

        [Fact]
        public void E4_E6_IRValve_ReadMoveAndReRead()
        {
            var manager = new IRHeadDeviceManager(DeviceSettings("IR Head", "COM1"), "IR Head");
            int firmwareType = -1, before = -1, after = -1;
            uint serialNumber = 0;
            var errors = manager.Execute(new IRCommand(coms =>
            {
                coms.WakeupSender = new OrionMeWakeUpSender();
                coms.WakeupDelay = 500;
                firmwareType = new LittleEndianStream(coms.GetMeResponse(0x01)).Seek(2).ReadByte();
                serialNumber = new LittleEndianStream(coms.GetMeResponse(0x05)).ReadUInt32();
                before = coms.GetMeResponse(0x1F).ReadByte();
                coms.GetMeResponse(0x20, request => request.WriteByte(0x00).WriteByte(78)).ReadByte();
                var stopwatch = Stopwatch.StartNew();
                while ((after = coms.GetMeResponse(0x1F).ReadByte()) != 78 && stopwatch.ElapsedMilliseconds < 10000)
                    Thread.Sleep(500);
            }));
            manager.Disconnect();

            Assert.Empty(errors);
            Assert.Equal(4, firmwareType);
            Assert.Equal(50012345u, serialNumber);
            Assert.Equal(0, before);
            Assert.Equal(78, after);
            Assert.Equal("78", devices.Get("valve.position"));
        }

        [Fact]
        public void E4_IRValveThroughOrionMeEndpoint_ReadsTheValveRecord()
        {
            devices.Set("ir_head.device", "\"me_endpoint\"");
            devices.Set("valve.position", "72");
            var manager = new IRHeadDeviceManager(DeviceSettings("IR Head", "COM1"), "IR Head");
            int firmwareType = -1, go = -1, position = -1;
            uint endpoint = 0;
            var errors = manager.Execute(new IRCommand(coms =>
            {
                coms.WakeupSender = new OrionMeWakeUpSender();
                coms.WakeupDelay = 500;
                firmwareType = new LittleEndianStream(coms.GetMeResponse(0x01)).Seek(2).ReadByte();
                go = coms.GetMeResponse(0x61).ReadByte();
                position = new LittleEndianStream(coms.GetMeResponse(0x39)).Seek(5, SeekOrigin.Begin).ReadByte();
                endpoint = new LittleEndianStream(coms.GetMeResponse(0x05)).ReadUInt32() - 1;
            }));
            manager.Disconnect();

            Assert.Empty(errors);
            Assert.Equal(new[] { 0, 0, 72 }, new[] { firmwareType, go, position });
            Assert.Equal(EndpointSerialNumber, endpoint);
        }

        [Fact]
        public void IRFramingErrors_ComeBackAsFailures()
        {
            var manager = new IRHeadDeviceManager(DeviceSettings("IR Head", "COM1"), "IR Head");
            var read = new IRCommand(coms =>
            {
                coms.WakeupSender = new OrionMeWakeUpSender();
                coms.WakeupDelay = 500;
                coms.GetMeResponse(0x1F).ReadByte();
            });

            devices.Set("ir_head.corrupt_checksum", "true");
            var checksum = manager.Execute(read);
            devices.Set("ir_head", "{\"device\": \"none\"}");
            var silent = manager.Execute(read);
            manager.Disconnect();

            Assert.Equal(ErrorType.Failure, checksum.Single().Type);
            Assert.Contains("checksum", checksum.Single().Message);
            Assert.Equal(ErrorType.Failure, silent.Single().Type);
        }

        [Fact]
        public void E5_E6_RadioValve_StatusAndPositionChange()
        {
            var manager = new TransceiverDeviceManager(DeviceSettings("ORION ME", "COM7"), "ORION ME");
            var replies = new List<ValveReplyResponsePacket>();
            var received = new AutoResetEvent(false);
            ITransceiverProtocol protocol = null;
            Assert.Empty(manager.Connect());
            Assert.Empty(manager.Execute(new TransceiverCommand(p =>
            {
                protocol = p;
                p.RegisterCallback(packet =>
                {
                    lock (replies)
                    {
                        if (packet is ValveReplyResponsePacket && packet.Source == EndpointSerialNumber)
                            replies.Add((ValveReplyResponsePacket)packet);
                        if (packet is MobileMessageReceivedPacket || packet is ValveReplyResponsePacket)
                            received.Set();
                    }
                });
            })));
            Func<ValveReplyResponsePacket> status = () =>
            {
                lock (replies)
                    replies.Clear();
                new ValveRequestCommand(protocol).GetStatusAsync(EndpointSerialNumber);
                for (var i = 0; i < 20 && replies.Count == 0; i++)
                    received.WaitOne(500);
                lock (replies)
                    return replies.FirstOrDefault();
            };

            var first = status();
            Assert.Equal(ValveMessageType.ValveStatus, first.ResponseId);
            Assert.Equal(ValveMessageType.COMM, first.ResponseId);
            Assert.Equal(0, first.ValvePosition);

            new ValveRequestCommand(protocol).SetPositionAsync(EndpointSerialNumber, first.ValveSerialNumber, 72);
            var stopwatch = Stopwatch.StartNew();
            var position = -1;
            while (position != 72 && stopwatch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(500);
                position = status().ValvePosition;
            }
            manager.Disconnect();

            Assert.Equal(72, position);
            Assert.Equal("72", devices.Get("valve.position"));
        }
    }
}
