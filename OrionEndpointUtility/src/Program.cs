/*
 * Starts the ORION endpoint utility as a standalone module application and sets up its device
 * defaults. Main registers the default-settings routine, wires the container with the start page
 * and the two modules, adds the trademark and license menus, then runs from the time verification
 * page. When the host connects this module, Connect fills in device settings once, by probing the
 * transceiver on COM7, and registers the image resources the pages use. Disconnect disposes the
 * shared cache.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO.Ports;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Native;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.TransceiverCommands;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;
using System.Collections;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility 
{
	internal class Program : IModule
	{
		[MTAThread]
		private static void Main(string[] args)
		{
            // Registered before the application is built, so the settings layer can call this
            // routine whenever it assigns defaults for this key.
            Settings.DefaultAssignments.Add("Hardware Setting", AssignDefaultDeviceSettings);
			new ModuleApplication("ORIONEndpointUtility")
                .Configure(configExp =>
                                   {
                                       configExp.For<System.Resources.ResourceManager>().Use(() => Properties.Resources.ResourceManager);
                                       // After time verification the shell moves on to the splash
                                       // page; the same name is passed to StartPage below, so both
                                       // must match.
                                       configExp.For<IPagePresenter>().Add<TimeVerificationPagePresenter>().Named("Time Verification")
                                           .OnCreation(instance => instance.NextPage("EndpointUtilitySplash"));
                                       configExp.For<IModule>().Add<Program>().Named("EndpointUtilityModule");
                                       configExp.For<IModule>().Add<HandheldBeaconBridge>().Named("HandheldBeaconBridge");
                                   })
			    .Setup(host =>
			               {
			                   host.ConfigureMenu("View Trademarks", () =>
			                                                             {
			                                                                 Container.Instance.GetInstance<ITextDialogDisplayer>().ShowOn(Container.Instance.GetInstance<
			                                                                                                                                   IApplicationShell>(), Properties.Resources.Trademark_Text,
			                                                                                                                               Properties.Resources.Trademarks);
			                                                             });
			                   host.ConfigureMenu("View License", () =>
			                                                          {
			                                                              
                                                                          // The presenter is disposed as soon as the license
                                                                          // display call returns.
                                                                          using(var licensePresenter = Container.Instance.GetInstance<LicensePresenter>())
			                                                              {
			                                                                  licensePresenter.Display();
			                                                              }
			                                                          });
							  })
				.StartPage("Time Verification")
				.Run(args, Assembly.GetCallingAssembly());
		}

		/// <summary>
		/// Builds the default device list: the IR head always, GPS on COM2 only on a Ranger3, and
		/// an ORION entry chosen from the transceiver's reply on COM7, then sets the flag that
		/// Connect checks.
		/// </summary>
		private static void AssignDefaultDeviceSettings(Settings settings)
		{
			settings.DeviceSettings.Add(CreateDeviceSetting("IR Head", "COM1"));

			if (SafeNativeMethods.IsRanger3())
			{
			    settings.DeviceSettings.Add(CreateDeviceSetting("GPS", "COM2"));
			}

		    IRawCommunications communications = null;
			ITransceiverProtocol protocol = null;
			try
			{
				// Opens COM7 at 115200 baud, 8 data bits, no parity, one stop bit.
				communications = new SerialPortRawCommunications(new SerialPort("COM7", 115200, Parity.None, 8, StopBits.One));
				protocol = new TransceiverProtocol(communications);
				var versionCommand = new TransceiverVersionCommand(protocol);
				var version = versionCommand.GetVersion();
				// A null version adds the CE entry only when the device is not a Ranger3; on a
				// Ranger3 no ORION entry is added.
				if (version == null && !SafeNativeMethods.IsRanger3())
				    settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
                else if (version != null)
				{
				    // Each major version is checked in two forms; a version matching neither pair
				    // adds no ORION entry.
				    if (version.MajorVersion == 0x48 || version.MajorVersion == 0x68)
				        settings.DeviceSettings.Add(CreateDeviceSetting("ORION ME", "COM7"));
				    else if (version.MajorVersion == 0x43 || version.MajorVersion == 0x63)
		                settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
				}			    
			}
			catch (Exception)
			{
				// Any failure while opening the port or querying the version falls back to the CE
				// entry.
				settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
			}
			finally
			{
			    // The protocol is disposed before the communications object it was built on.
			    protocol.SafeDispose();
				communications.SafeDispose();
			}
			// Stored as the text of true, which Connect reads back with ToBoolean.
			settings["DeviceDefaultsAssigned"] = true.ToString();
		}

		private static IDictionary<string, string> CreateDeviceSetting(string type, string port)
		{
			// The lazy dictionary's factory yields an empty string for any key it is asked to
			// supply, so lookups of keys other than Type and Port give that value.
			var setting = new LazyDictionary<string, string>(key => string.Empty) {{"Type", type}, {"Port", port}};
		    return setting;
		}

		public void Connect(IContainer container)
		{
			container.GetInstance<EndpointUtilitySettings>().SetupLanguage();
			container.GetInstance<EndpointUtilitySettings>().StartedStandalone = true;
			var settings = container.GetInstance<Settings>();
			// The value is a nullable bool; a missing or unparsable flag counts as not assigned.
			var defaultsAssigned = settings["DeviceDefaultsAssigned"].ToBoolean();
			// Defaults are probed and saved once; later starts skip the serial probe while the
			// saved flag reads true.
			if (defaultsAssigned == null || !(bool) defaultsAssigned)
			{
				AssignDefaultDeviceSettings(settings);
				settings.Save();
			}
			// Registers the named images from this assembly's resources so pages can load them by
			// file name.
			GlobalResources.RegisterResourceStreams(Assembly.GetExecutingAssembly(),
													"AllRoutesComplete.png",
													"Bookmark.png",
													"CoverRemoval.png",
													"EncoderEmptyPipe.png",
													"EncoderError.png",
													"EncoderLowBattery.png",
													"EncoderLowTemperature.png",
													"EncoderProgrammed.png",
													"EncoderRemoval.png",
													"EncoderTemperature.png",
													"EndpointLowBattery.png",
													"EndpointProgrammed.png",
													"EndpointTamper.png",
													"HighRead.png",
													"Leak.png",
													"LowRead.png",
													"MagneticTamper.png",
													"NoUsage.png",
													"ReverseFlow.png",
													"RouteComplete.png",
													"SensorError.png",
													"Skipped.png",
													"ToReaderMessage.png",
													"GenericError.png",
													"Information.png",
													"Warning.png",
													"GreenCheck.png",
													"Hourglass.png");
		}

		public void Disconnect()
		{
			// Frees the application-wide cache when the host unloads this module.
			Container.Instance.GetInstance<Cache<CacheKey, object>>().SafeDispose();
		}
	}
}
