/*
 * Entry point and module for the handheld repeater programmer. Main configures a ModuleApplication
 * with the shared resource manager, a time-verification start page that forwards to the splash
 * screen, and this class as a module, then adds trademark and license menu items and runs. When
 * the application connects the module, Connect hooks application exit and, unless the settings
 * already carry the defaults flag, records the device ports, probes COM7 for the transceiver type
 * and saves. Disconnect disposes the container's shared cache.
 */
using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Native;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.TransceiverCommands;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.Messages;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using CalvaVo.FieldSoftware.View;
using System.Reflection;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Properties;

namespace RepeaterProgrammer.Handheld
{
    public class Program : IModule
    {
        [MTAThread]
        static void Main(string[] args) {
            // Registers this routine under "Hardware Setting" so the defaults can be applied when
            // settings are first assigned.
            Settings.DefaultAssignments.Add("Hardware Setting", AssignDefaultDeviceSettings);
            new ModuleApplication("Repeater CE Programmer")
                .Configure(configExp => {
                    configExp.For<System.Resources.ResourceManager>().Use(() => Resources.ResourceManager); 
                    configExp.For<IPagePresenter>()
                        .Add<TimeVerificationPagePresenter>()
                        .Named("Time Verification")
                        .OnCreation((context, instance) => instance.NextPage("ORION Serial Repeater Splash Screen"));
                    // Registering Program as an IModule lets the application call Connect and
                    // Disconnect on it.
                    configExp.For<IModule>().Add<Program>().Named("RepeaterProgrammerModule");
                })
                .Setup(host =>
                {
                    host.ApplicationTitle = "Repeater CE Programmer";
                    host.ConfigureMenu("View Trademarks", () => {
                        Container.Instance.GetInstance<ITextDialogDisplayer>().ShowOn(Container.Instance.GetInstance<IView>(), Resources.Trademark_Text, Resources.Trademarks, TextDialogButtons.Ok);
                    });
                    host.ConfigureMenu("View License", () => {
                        // Each menu use gets its own license presenter, which is disposed once
                        // Display returns.
                        using (var license = Container.Instance.GetInstance<LicensePresenter>())
                            license.Display();
                    });
                })
                .StartPage("Time Verification")
                .Run(args, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Records the IR head on COM1, adds GPS on COM2 only on a Ranger3, then probes COM7 to
        /// choose the transceiver type.
        /// </summary>
        private static void AssignDefaultDeviceSettings(Settings settings) {
            settings.DeviceSettings.Add(CreateDeviceSetting("IR Head", "COM1"));
            if(SafeNativeMethods.IsRanger3()) {
                settings.DeviceSettings.Add(CreateDeviceSetting("GPS", "COM2"));
            }

            // Declared outside the try so the finally block can reach whichever of the two objects
            // was created before a failure.
            IRawCommunications raw = null;
            ITransceiverProtocol transceiver = null;
            try
            {
                // COM7 is opened at 115200 baud with 8 data bits, no parity and one stop bit only
                // to ask the transceiver for its version.
                raw = new SerialPortRawCommunications(new SerialPort("COM7", 115200, Parity.None, 8, StopBits.One));
                transceiver = new TransceiverProtocol(raw);
                var transceiverVersionCommand = new TransceiverVersionCommand(transceiver);
                var version = transceiverVersionCommand.GetVersion();
                // Cases: no reply on a device that is not a Ranger3 gives ORION CE, major version
                // 72 or 104 gives ORION ME, and 67 or 99 gives ORION CE. A Ranger3 with no reply,
                // or any other major version, adds no transceiver entry.
                if(version == null && !SafeNativeMethods.IsRanger3()) {
                    settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
                }
                else if(version != null && (version.MajorVersion == 72 || version.MajorVersion == 104)) {
                    settings.DeviceSettings.Add(CreateDeviceSetting("ORION ME", "COM7"));
                }
                else if(version != null && (version.MajorVersion == 67 || version.MajorVersion == 99)) {
                    settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
                }
            }
            catch(Exception)
            {
                // Any exception during the probe, such as the port failing to open, falls back to
                // ORION CE.
                settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
            }
            finally
            {
                // The protocol is released before the raw port it wraps.
                transceiver.SafeDispose();
                raw.SafeDispose();
            }

            // Set after the probe so that Connect skips it on later starts.
            settings["DeviceDefaultsAssigned"] = Boolean.TrueString;

        }

        /// <summary>
        /// Builds one device entry holding only its Type and Port values.
        /// </summary>
        private static IDictionary<string, string> CreateDeviceSetting(string type, string port) {

            var setting = new LazyDictionary<string, string>(key => String.Empty);
            setting["Type"] = type;
            setting["Port"] = port;
            return setting;

        }

        /// <summary>
        /// Exits the Windows Forms application whenever an ExitApplication message is published,
        /// such as from the splash page's right soft key.
        /// </summary>
        private static void OnExitApplication(ExitApplication args) {
            System.Windows.Forms.Application.Exit();
        }

        public void Connect(IContainer container) {
            // The exit handler is subscribed here rather than in Main because the mediator comes
            // from the container passed to Connect.
            container.GetInstance<IMediator>().Subscribe<ExitApplication>(OnExitApplication);

            var settings = container.GetInstance<Settings>();
            // A missing or unparsable flag reads as false, so the defaults are assigned and saved.
            if(!settings["DeviceDefaultsAssigned"].ToBoolean().GetValueOrDefault()) {
                AssignDefaultDeviceSettings(settings);
                settings.Save();
            }
        }

        public void Disconnect() {
            // The shared cache is disposed when the module disconnects.
            Container.Instance.GetInstance<Cache<CacheKey, object>>().SafeDispose();
        }
    }
}
