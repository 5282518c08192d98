using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Model;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// ESeriesProgrammer's device jobs through its own pages and presenters, on the stand-ins.
    /// </summary>
    [Collection("Devices")]
    public class ESeriesDeviceJobTests
    {
        private readonly DeviceStandIns devices;

        public ESeriesDeviceJobTests(DeviceStandIns devices)
        {
            this.devices = devices;
            devices.Set("ir_head", "{\"device\": \"valve\", \"corrupt_checksum\": false}");
            devices.Set("transceiver.model", "\"ME\"");
            devices.Set("valve.position", "0");
            devices.Set("valve.operating_mode", "6");
        }

        private ShellHarness Start()
        {
            var app = new ShellHarness("CalvaVo.FieldSoftware.ESeriesProgrammer", "CalvaVo.FieldSoftware.ESeriesProgrammer.WinForms", "ESeriesProgrammer");
            foreach (var device in new[] { "IR Head@COM1", "ORION ME@COM7" })
            {
                var parts = device.Split('@');
                app.Settings.DeviceSettings.Add(new LazyDictionary<string, string>(key => string.Empty) { { "Type", parts[0] }, { "Port", devices.Port(parts[1]) } });
            }
            return app;
        }

        private static void WaitFor(ShellHarness app, Func<bool> done)
        {
            var timer = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(timer.Elapsed < TimeSpan.FromSeconds(40), "timed out");
                app.Pump();
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void E4_E6_E7_ReadTheValveOverIRCloseItAndPutItInStorage()
        {
            using (var app = Start())
            {
                var model = app.Container.GetInstance<ValveDetailsViewModel>();
                app.Shell.Navigate("IR Detection", false);
                app.Find<Button>(button => button.Text == "Initial IR Read Button Text").PerformClick();
                WaitFor(app, () => app.Shell.CurrentPage == "Valve Details");
                Assert.Equal("50012345", model.SerialNumber);
                Assert.Equal(ActuationMethod.ValveIR, model.ActuationMethod);

                app.Find<Button>(button => button.Text == "Close").PerformClick();
                WaitFor(app, () => model.PositionValue == 78);
                Assert.Equal("78", devices.Get("valve.position"));

                app.Shell.RunMenu("Storage Mode On");
                WaitFor(app, () => model.OperatingMode == 0);
                Assert.Equal("0", devices.Get("valve.operating_mode"));
                Assert.Contains("Storage Mode Off", app.Shell.MenuTexts);

                app.Shell.RunMenu("Storage Mode Off");
                WaitFor(app, () => model.OperatingMode != 0);
                Assert.Equal("6", devices.Get("valve.operating_mode"));
            }
        }

        [Fact]
        public void E5_E6_FindTheEndpointByRadioAndOpenTheValve()
        {
            devices.Set("valve.position", "78");
            using (var app = Start())
            {
                var model = app.Container.GetInstance<ValveDetailsViewModel>();
                app.Shell.Navigate("RF Detection", false);
                app.Find<TextBox>(box => true).Text = "70001234";
                WaitFor(app, () => app.Shell.CurrentPage == "Valve Details");
                Assert.Equal(ActuationMethod.EndpointRF, model.ActuationMethod);
                Assert.Equal(78, model.PositionValue);

                app.Find<Button>(button => button.Text == "Open").PerformClick();
                WaitFor(app, () => devices.Get("valve.position") == "0" && model.PositionValue == 0);
            }
        }
    }
}
