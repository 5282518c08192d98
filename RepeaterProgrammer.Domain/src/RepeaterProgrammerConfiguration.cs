/*
 * Registers the repeater programmer's pages and devices with the IoC container. Menu presenters,
 * setup steps, listen and transmit pages are registered under names, and several menu captions
 * repeat those names. An IOrionRepeater factory opens a serial connection described by the
 * configured "ORION CE Repeater" device. The same device-manager type is registered under two
 * names. GetRadioFirmwareVerion fills hardware-option descriptions with firmware versions, queried
 * on a thread pool thread and guarded by a static flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.TransceiverCommands;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Presenter;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Properties;
using CalvaVo.FieldSoftware.Communications;
using System.IO.Ports;
using CalvaVo.FieldSoftware.Native;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    /// <summary>
    /// Container configuration; all registrations happen in the constructor.
    /// </summary>
    public class RepeaterProgrammerConfiguration : ConfigurationExpression
    {
        /// <summary>
        /// Shared by every GetRadioFirmwareVerion call. It is set before a query is queued and
        /// cleared in that query's finally block, so later calls skip querying while it is set.
        /// </summary>
        private static bool deviceUpdating = false;

        public RepeaterProgrammerConfiguration()
        {
            // Main menu. "Read/Program", "ORION CE Repeater Listen", "ORION CE Repeater Transmit"
            // and "Settings" are the same strings used as presenter names further down.
            For<IPagePresenter>()
                .Add<MenuSelectionPagePresenter>()
                .Named("Repeater Programmer Main")
                .OnCreation((context,instance) =>
                {
                    return instance
                        .AddMenu("Read/Program", "Read the Repeater and Program.")
						
						.AddMenu("ORION CE Repeater Listen", "Listen for ORION CE Endpoints.")
						
						.AddMenu("ORION CE Repeater Transmit", "Transmit a single serial number.")

                        .AddMenu("Settings", "Configure application settings")
                        .ExitOnRight()
                        .ConfigureMenuHost(host =>
                        {
                            // The title shows the executing assembly's product version.
                            host.Title = "Repeater Programmer " + Assembly.GetExecutingAssembly().GetProductVersion();
                            host.RightText = Resources.Exit;
                            host.AddMenu("View Trademarks")
                                .AddMenu("View License");
                        });
                });

            // Settings page. The "Auto Listen" boolean defined here is the setting
            // RepeaterSetupStep2Presenter reads after programming.
            For<IPagePresenter>()
                .Add<MenuSelectionPagePresenter>()
                .Named("Settings")
                .OnCreation((instance) =>
                {
                    return instance
                        .AddMenu("Hardware Options", "Configure Hardware.")
                        .AddSelectionSetting("Freq.Hopping or Narrow Band", "Endpoint Broadcast Type", "Select Endpoint type.", () =>
                            {
                                // The selectable broadcast types are built as a new list each time
                                // the delegate runs.
                                List<string> outList = new List<string>();
                                outList.Add("Freq.Hopping");
                                outList.Add("Narrow Band");
                                return outList;
                            })
                        .AddBooleanSetting("Auto Listen", "Automatically Listen", "Automatically listen for incoming signals after Programming")
                        .ConfigureMenuHost(host =>
                        {
                            host.Title = "Settings";
                            host.RightText = Resources.Back;
                            host.AddMenu("Read/Program")
								.AddMenu("ORION CE Repeater Listen")
								.AddMenu("ORION CE Repeater Transmit")
								.AddMenuSeperator()
                                .AddMenu("Exit");
                        });
                });

            // Hardware options page. Devices whose Type is "ORION ME" or "ORION CE" get their
            // description from GetRadioFirmwareVerion.
            For<IPagePresenter>()
                .Add<DeviceSettingsPagePresenter>()
                .Named("Hardware Options")
                .OnCreation((DeviceSettingsPagePresenter instance) =>
                {
                    instance
                        .AddTypeFormatter("ORION ME", GetRadioFirmwareVerion)
                        .AddTypeFormatter("ORION CE", GetRadioFirmwareVerion);
                    instance.ConfigureMenuHost(host =>
                        {

                            host.AddMenu("Read/Program")
								.AddMenu("ORION CE Repeater Listen")
								.AddMenu("ORION CE Repeater Transmit")
								.AddMenuSeperator()
                                .AddMenu("Exit");
                        });
                });


            // These pages need no extra setup at creation and are resolved by name only.
            For<IPagePresenter>()
                .Add<AddEditEndpointPresenter>()
                .Named("Add/Edit");

            For<IPagePresenter>()
                .Add<RepeaterSetupStep1Presenter>()
                .Named("Read/Program");

            For<IPagePresenter>()
                .Add<RepeaterSetupStep2Presenter>()
                .Named("Step2");

            For<IPagePresenter>()
                .Add<ListenPresenter>()
                .Named("Repeater Listen");

            For<IPagePresenter>()
                .Add<ListenReadPresenter>() 
                .Named("ORION CE Repeater Listen");

            For<IPagePresenter>()
                .Add<SplashPagePresenter>()
                .Named("ORION Serial Repeater Splash Screen");

            For<IPagePresenter>()
                .Add<TransmitReadPresenter>()
                .Named("ORION CE Repeater Transmit");

            For<IPagePresenter>()
                .Add<TransmitPresenter>()
                .Named("Transmit");

            // The first device setting with Type "ORION CE Repeater" supplies the port. Such a
            // device must be configured, because the result is indexed without a null check.
            For<IOrionRepeater>().Use<OrionRepeater>(context =>
                {
                    var device = context
                        .GetInstance<Settings>()
                        .DeviceSettings
                        .FirstOrDefault(item => item.ContainsKey("Type") && String.Equals(item["Type"], "ORION CE Repeater") );

                    string port = device["Port"];
                    // The link runs at 57600 baud with 8 data bits, even parity, one stop bit, and
                    // 1500 ms read and write timeouts.
                    SerialPort serialPort = new SerialPort(port, 57600);
                    if (serialPort.IsOpen) serialPort.Close();
                    serialPort.DataBits = 8;
                    serialPort.Parity = Parity.Even;
                    serialPort.StopBits = StopBits.One;
                    serialPort.ReadTimeout = 1500;
                    serialPort.WriteTimeout = 1500;
                    return new OrionRepeater(new SerialPortRawCommunications(serialPort));
                });

            // Both names resolve to OrionRepeaterDeviceManager. "OrionRepeater" is the name the
            // step 2 presenter asks its factory for.
            For<IDeviceManager>().Add<OrionRepeaterDeviceManager>().Named("OrionRepeater");
            For<IDeviceManager>().Add<OrionRepeaterDeviceManager>().Named("ORION CE Repeater");
            
        }


        /// <summary>
        /// Sets item.Description for one device row. It is cleared when no query applies, set to a
        /// querying message while the background query runs, and replaced by the version text or an
        /// "unable" message when the query ends.
        /// </summary>
        private static void GetRadioFirmwareVerion(DeviceMenuModel item, DeviceSettingsPagePresenter pres)
        {
            var deviceManger = Container.Instance.GetInstance<IDeviceManager>(item.Device["Type"]);
            var deviceType = item.Device["Type"];
            var port = item.Device["Port"];

            // A query runs only on Ranger3 hardware, and an ORION CE device must be on COM7. For
            // example, ORION CE on COM3 gets an empty description, while ORION ME on any port is
            // queried.
            if ((!SafeNativeMethods.IsRanger3()) || (SafeNativeMethods.IsRanger3() && deviceType == "ORION CE" && port != "COM7"))
            {
                item.Description = string.Empty;
                return;
            }

            // While another query is running, this row keeps its current description and is not
            // queried.
            if (!deviceUpdating)
            {
                deviceUpdating = true;
                item.Description = Resources.Querying_Version;
                ThreadPool.QueueUserWorkItem( (state) =>
                    {
                        try
                        {
                            // Any existing connection is dropped first, so each query starts from
                            // a fresh Connect.
                            if (deviceManger.IsConnected)
                                deviceManger.Disconnect();
                            deviceManger.Connect();

                            string versionText = null;

                            // If Connect leaves the device disconnected, versionText stays null
                            // and later becomes the "unable" message.
                            if (deviceManger.IsConnected)
                            {
                                deviceManger.Execute(new TransceiverCommand( (protocol) =>
                                    {
                                        var versionCommand = new TransceiverVersionCommand(protocol);
                                        var version = versionCommand.GetVersion();

                                        // MajorVersion is shown as a character rather than a
                                        // number. For example, a major value of 65 and a minor of
                                        // 3 produce "A.3".
                                        versionText = ((char)version.MajorVersion + "." + version.MinorVersion.ToString());

                                        // Only an ORION ME device on COM4 also reports the RF
                                        // version, giving text such as "A.3, B.1".
                                        if(deviceType == "ORION ME" && port == "COM4")
                                        {
                                            version = versionCommand.GetRFVersion();
                                            versionText += ", " + ((char)version.MajorVersion + "." + version.MinorVersion.ToString());
                                        }
                                    }));
                            }

                            // A disposed presenter is left untouched, so a late result is simply
                            // dropped.
                            if (!pres.Disposed)
                            {
                                item.Description = versionText ?? Resources.Unable_to_determine_version;
                                pres.Refersh();
                            }
                        }
                        catch
                        {
                            // On any exception, the description falls back to the "unable"
                            // message.
                            if (!pres.Disposed)
                            {
                                item.Description = Resources.Unable_to_determine_version;
                                pres.Refersh();
                            }
                        }
                        finally
                        {
                            // Always disconnects and clears the flag, so the next call can start a
                            // new query.
                            if (deviceManger.IsConnected)
                                deviceManger.Disconnect();
                            deviceUpdating = false;
                        }
                    });
            }
        }

    }


}
