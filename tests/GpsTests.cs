using System;
using System.Collections.Concurrent;
using System.IO;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Devices;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    [Collection("Devices")]
    public class GpsTests
    {
        private readonly DeviceStandIns devices;

        public GpsTests(DeviceStandIns devices)
        {
            this.devices = devices;
        }

        private class GpsCommand
        {
            private readonly Action<IGpsCommunication> action;

            public GpsCommand(Action<IGpsCommunication> action)
            {
                this.action = action;
            }

            public void Execute(IGpsCommunication coms)
            {
                action(coms);
            }
        }

        [Fact]
        public void GpsDevice_ReportsThePositionOfTheReceiversSentences()
        {
            // The position of the stand-ins' data file (stubs/devices/devices.json).
            var settings = new Settings(Path.Combine(devices.Directory, Guid.NewGuid().ToString("N") + ".xml"));
            settings.DeviceSettings.Clear();
            settings.DeviceSettings.Add(new LazyDictionary<string, string>(key => string.Empty) { { "Type", "GPS" }, { "Port", devices.Port("COM2") } });
            var container = new Container(configuration =>
            {
                configuration.Include(new DeviceConfiguration());
                configuration.For<Settings>().Use(() => settings);
            });
            var manager = container.GetInstance<IDeviceManager>("GPS");
            var locations = new BlockingCollection<GpsLocation>();
            var sentences = new BlockingCollection<string>();

            var errors = manager.Execute(new GpsCommand(coms =>
            {
                coms.LocationChanged += (sender, e) => locations.Add(e.Value);
                coms.PacketReceived += (sender, e) => sentences.Add(new StreamReader(e.Value.RawData).ReadToEnd());
            }));
            GpsLocation location;
            var fixedPosition = locations.TryTake(out location, 5000);
            manager.Disconnect();

            Assert.Empty(errors);
            Assert.True(fixedPosition);
            Assert.Equal(43.0389, location.Latitude, 4);
            Assert.Equal(-87.9065, location.Longitude, 4);
            Assert.StartsWith("$GP", sentences.Take());
        }
    }
}
