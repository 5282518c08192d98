/*
 * Starts a module application whose first page, time verification, leads on to the "E-Series
 * Ultrasonic Splash" page, and adds trademark and license menu entries. When the module connects,
 * it reads a flag from the shared settings. If defaults are not yet recorded, it fills in device
 * settings and saves them, so later runs skip the detection. Detection adds an IR head on COM1
 * and, on Ranger3 hardware, GPS on COM2. It then asks COM7 for a transceiver firmware version to
 * choose between ORION ME and ORION CE.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Native;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Properties;
using CalvaVo.FieldSoftware.Orion.TransceiverCommands;
using System.Reflection;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer
{
    class Program : IModule
    {
        [MTAThread]
        static void Main(string[] args)
        {
            // The "Hardware Setting" entry is added before the application is built, so the
            // assignment is in place before any settings work during Run.
            FieldSoftware.Model.Settings.DefaultAssignments.Add("Hardware Setting", AssignDefaultDeviceSettings);
            new ModuleApplication("E-Series Ultrasonic Splash")
                .Configure(configExp =>
                {
                    configExp.For<System.Resources.ResourceManager>()
                        .Use(() => Properties.Resources.ResourceManager);

                    // The page name passed to NextPage must match the application name given to
                    // ModuleApplication for the page flow to continue.
                    configExp.For<IPagePresenter>()
                            .Add<TimeVerificationPagePresenter>().Named("Time Verification")
                            .OnCreation(instance => instance.NextPage("E-Series Ultrasonic Splash"));

                    configExp.For<IModule>()
                        .Add<Program>().Named("ESeries Programmer Module");
                })
                .Setup(host =>
                {
                    host.ApplicationTitle = Resources.E_Series_Utility;

                    host.ConfigureMenu("View Trademarks", () =>
                        IocContainer.Container.Instance.GetInstance<ITextDialogDisplayer>().ShowOn(
                        IocContainer.Container.Instance.GetInstance<IApplicationShell>(), Resources.Trademark_Text, Resources.Trademarks, TextDialogButtons.OK)
                        );

                    host.ConfigureMenu("View License", () =>
                        {
                            // The presenter is disposed as soon as Display returns.
                            using (LicensePresenter licensePresenter = IocContainer.Container.Instance.GetInstance<LicensePresenter>())
                                licensePresenter.Display();
                        });
                    

                })

                .StartPage("Time Verification")
                .Run(args, Assembly.GetCallingAssembly());
        }

    
        /// <summary>
        /// Appends to the device list without clearing it, so each call adds entries again. Results
        /// for COM7: a version starting with H or h gives ME, and C or c gives CE. Any other letter
        /// adds nothing. No reply gives CE, except on Ranger3, where nothing is added. Any
        /// exception gives CE.
        /// </summary>
        private static void AssignDefaultDeviceSettings(FieldSoftware.Model.Settings settings)
        {
            settings.DeviceSettings.Add(CreateDeviceSetting("IR Head", "COM1"));
            if (SafeNativeMethods.IsRanger3())
                settings.DeviceSettings.Add(CreateDeviceSetting("GPS", "COM2"));

            // These are declared outside the try so the finally block can dispose whatever was
            // created before a failure.
            IRawCommunications rc = null;
            ITransceiverProtocol tp = null;
            TransceiverVersionCommand versionCommand = null;

            try
            {
                // Uses 115200 baud, 8 data bits, no parity and one stop bit.
                rc = new SerialPortRawCommunications(new SerialPort("COM7", 115200, Parity.None, 8, StopBits.One)); // try open CE port
                tp = new TransceiverProtocol(rc);
                versionCommand = new TransceiverVersionCommand(tp);
                TransceiverFirmwareVersionReceivedPacket version = versionCommand.GetVersion();
                if (version == null && !SafeNativeMethods.IsRanger3()) // no device detected
                {
                    settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
                }
                else if (version != null)
                {
                    if (version.MajorVersion == 'H' || version.MajorVersion == 'h')
                    {
                        settings.DeviceSettings.Add(CreateDeviceSetting("ORION ME", "COM7"));
                    }
                    else if (version.MajorVersion == 'C' || version.MajorVersion == 'c')
                    {
                        settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
                    }
                }
            }
            catch (Exception)
            {
                // A port that cannot be opened or queried still gets the CE default.
                settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
            }
            finally
            {
                // The protocol is released before the raw communications it was built on.
                tp.SafeDispose();
                rc.SafeDispose();
            }

            // Stored as the string "True", which Connect parses to decide whether to assign
            // defaults again.
            settings["DeviceDefaultsAssigned"] = true.ToString();
        }

        static IDictionary<string, string> CreateDeviceSetting(string type, string port)
        {
            // The factory gives string.Empty for keys that were never set, so readers of other
            // keys get an empty value.
            IDictionary<string, string> dictionary = new LazyDictionary<string, string>(key => string.Empty);
            dictionary["Type"] = type;
            dictionary["Port"] = port;
            return dictionary;
        }

        public void Connect(IContainer container)
        {
            // A missing or unparsable flag becomes false through GetValueOrDefault, which triggers
            // assignment and an immediate save.
            FieldSoftware.Model.Settings settings = container.GetInstance<FieldSoftware.Model.Settings>();

            // Assign defaults if not already assigned
            if (!settings["DeviceDefaultsAssigned"].ToBoolean().GetValueOrDefault())
            {
                AssignDefaultDeviceSettings(settings);
                settings.Save();
            }

            // The culture is set before the image streams are registered.
            GlobalResources.Culture = System.Globalization.CultureInfo.CurrentUICulture;
            GlobalResources.RegisterResourceStreams(Assembly.GetExecutingAssembly(), "GenericError.png", "Information.png", "Warning.png");

        }

        /// <summary>
        /// No resources are held here, because the detection ports are disposed where they are
        /// opened.
        /// </summary>
        public void Disconnect()
        {

        }
    }
}
