/*
 * Sets up and runs the route reading application and supplies its first-run defaults. Main
 * registers the two default assigners, configures the container, host title, menus and a time
 * verification start page, then runs the application. When the module is connected, Connect sets
 * the language and runs each assigner only while its stored flag is unset, saving after each one.
 * It also registers resource strings and embedded sounds and images. The device defaults probe a
 * transceiver on COM7 to choose the radio entry. Disconnect disposes the shared cache.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Resources;
using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.TransceiverCommands;
using CalvaVo.FieldSoftware.RouteReading.Handheld.Properties;
using CalvaVo.FieldSoftware.RouteReading.Services;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Native;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading
{
	class Program : IModule
	{
		[MTAThread]
		static void Main(string[] args)
		{
			Settings.DefaultAssignments.Add("Hardware Setting", AssignDefaultDeviceSettings);
			Settings.DefaultAssignments.Add("Route Reading Setting", AssignDefaultRouteReadingSettings);

			new ModuleApplication("RouteReading")
				.Configure(configExp =>
						   {
							   configExp.For<ResourceManager>().Use(() => Resources.ResourceManager);
							   // Time verification is the start page; moving past it opens
							   // RouteReadingMain and asks the memory stick watcher to identify
							   // the inserted stick.
							   configExp.For<IPagePresenter>().Add<TimeVerificationPagePresenter>().Named("Time Verification")
								   .OnCreation((context, instance) => 
									   instance.NextPage("RouteReadingMain")
									   .OnNextPage(()=>context.GetInstance<IMemoryStickWatcher>().IdentifyMemoryStick()));
							   // Program is registered as an IModule under this name so the
							   // container can create it; Connect and Disconnect are its IModule
							   // members.
							   configExp.For<IModule>().Add<Program>().Named("RouteReadingModule");
						   })
				.Setup(host =>
						{
							host.ApplicationTitle = Resources.ORION_Field_Application;
							// This is the same page the time verification page hands off to.
							host.DefaultPage = "RouteReadingMain";
							host.ConfigureMenu("View Trademarks", () => TextDialog.ShowOn(Container.Instance.GetInstance<IView>(), Resources.Trademark_Text, Resources.Trademarks));
							// The using block disposes the license presenter once Display returns.
							host.ConfigureMenu("View License", () => { using (var presenter = Container.Instance.GetInstance<LicensePresenter>()) presenter.Display(); });
						})
				.StartPage("Time Verification").Run(args, Assembly.GetCallingAssembly());
		}

		public void Connect(IContainer container)
		{
			// Keeps this assembly's Resources culture in step whenever the global culture changes.
			GlobalResources.OnCultureChangedActions.Add(value => Resources.Culture = value);

			var settings = container.GetInstance<Settings>();

			var routeReadingSettings = container.GetInstance<RouteReadingSettings>();
			// The language is set up before any defaults are written.
			routeReadingSettings.SetupLanguage();

			// A missing or unreadable flag counts as false, so defaults are written on first
			// start. The assigner stores the flag itself, so later starts skip this block.
			bool RRDefaultsAssigned = settings["RouteReadingDefaultsAssigned"].ToBoolean() ?? false;
			if (!RRDefaultsAssigned)
			{
				AssignDefaultRouteReadingSettings(settings);
				settings.Save();
			}

			// Device defaults probe hardware, so this runs only while the device flag is unset.
			bool DefaultsAssigned = settings["DeviceDefaultsAssigned"].ToBoolean() ?? false;
			if(!DefaultsAssigned)
			{
				AssignDefaultDeviceSettings(settings);
				settings.Save();
			}


			GlobalResources.RegisterResourceStrings(Resources.ResourceManager,
				"Load_Unload", "Quick_Read", "Read_Route", "Route_File_Management", "Settings", "Unarchive_Previous_Unload",
				"Route_Processing_Options", "Clear_Collected_data", "Route Reading Options", "Hardware Options", "High_Low_Options", "Data_Synchronization",
				"Hardware_Settings", "Data_Transfer_Options", "Versa_Probe_Quick_Read", "Reading_Entry_Directions",
				"Comment_Display_Options", "Display_Field_Options", "View_License", "View_Trademarks", "ORION_Quick_Read_All", "Unarchive_Previous_Unload","Search", "Exit", "Auto _Transfer_On_Dock");

			// The sound and image files are registered as resource streams of this executing
			// assembly.
			GlobalResources.RegisterResourceStreams(Assembly.GetExecutingAssembly(),
			"EncoderErrorEncountered.wav", "HighReadEncountered.wav", "LowReadEncountered.wav", "NoUsageEncountered.wav", "ReadCaptured.wav", "ReverseFlowEncountered.wav", "TamperEncountered.wav",
			"AllRoutesComplete.png", "Bookmark.png", "CoverRemoval.png", "EncoderEmptyPipe.png", "EncoderError.png", "EncoderLowBattery.png", "EncoderLowTemperature.png", "EncoderProgrammed.png", "EncoderRemoval.png", "EncoderTemperature.png", "EndpointLowBattery.png", "EndpointProgrammed.png", "EndpointTamper.png", "FromReaderMessage.png", "HighRead.png", "Leak.png", "LowRead.png", "MagneticTamper.png", "NoUsage.png", "ReverseFlow.png", "RouteComplete.png", "SensorError.png", "Skipped.png", "ToReaderMessage.png", "AddSign.png", "AddSignPressed.png", "BlueCheck.png",
			"NoServices_Unload.XML.png", "NoServices_Unload.UDC.png", "Error.png", "ErrorCross.png", "failed.png", "GenericError.png", "GreenCheck.png", "GreenCheckIR.png", "GreenCheckPF.png", "GreenCheckIRPF.png", "Information.png", "OrionCeDown.png", "OrionCeUp.png", "OrionMeDown.png", "OrionMeUp.png", "pending.png", "success.png", "TouchDown.png", "TouchUp.png", "ValidationError.png", "Warning.png", "Load_XML.png", "Unload_XML.png", "Load_UDC.png", "Unload_UDC.png", "Load_FTP.png", "Unload_FTP.png", "Combined_FTP.png");
		}

		public void Disconnect()
		{
			// Releases the shared cache held by the container when the module disconnects.
			Container.Instance.GetInstance<Cache<CacheKey, object>>().SafeDispose();
		}

		private static void AssignDefaultRouteReadingSettings(Settings settings)
		{
			// Every value is stored as a string. The flag is set first and read back by Connect on
			// the next start.
			settings["RouteReadingDefaultsAssigned"] = true.ToString();
			settings["ShowAlerts"] = true.ToString();
			settings["QuickKeyTapCount"] = 2.ToString();
			settings["DisplayFieldFontSize"] = 9.ToString();
			settings["RouteStartMode"] = 0.ToString();
			settings["Skipped"] = 0.ToString();

			settings["BEACON.Url"] = "https://reads.service.example/";
			settings["TransferMethod"] = 1.ToString();
			settings["DisplayRouteCompleteDialog"] = true.ToString();

			// Eight entries are added under VisibleDisplayFields in this order.
			var visibleFieldsList = new SettingsList(settings, "VisibleDisplayFields");
			visibleFieldsList.Add("Display Field 1");
			visibleFieldsList.Add("Display Field 2");
			visibleFieldsList.Add("Display Field 3");
			visibleFieldsList.Add("Display Field 4");
			visibleFieldsList.Add("Display Field 5");
			visibleFieldsList.Add("Technology Type");
			visibleFieldsList.Add("Service Type");
			visibleFieldsList.Add("Overall Progress");

			// Update comes after all the adds. The caller saves the settings afterwards, as
			// Connect does.
			visibleFieldsList.Update();
		}

		private static void AssignDefaultDeviceSettings(Settings settings)
		{
			// The IR head is always added on COM1. GPS on COM2 is added only on a Ranger3.
			settings.DeviceSettings.Add(CreateDeviceSetting("IR Head", "COM1"));

			if (SafeNativeMethods.IsRanger3())
			{
				settings.DeviceSettings.Add(CreateDeviceSetting("GPS", "COM2"));
			}

			IRawCommunications coms = null;
			ITransceiverProtocol protocol = null;
			try
			{
				// Opens COM7 at 115200 baud, 8 data bits, no parity, one stop bit, to ask the
				// transceiver for its version.
				coms = new SerialPortRawCommunications(new SerialPort("COM7", 115200, Parity.None, 8, StopBits.One));
				protocol = new TransceiverProtocol(coms);
				var versionCmd = new TransceiverVersionCommand(protocol);
				var versionPacket = versionCmd.GetVersion();
				// No reply on a device other than a Ranger3 gives ORION CE. A major version of 'H'
				// or 'h' gives ORION ME, and 'C' or 'c' gives ORION CE. No reply on a Ranger3, or
				// any other letter, adds no COM7 entry. For example, a reply of 'h' adds ORION ME.
				if(versionPacket == null && !SafeNativeMethods.IsRanger3())
					settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
				else if (versionPacket != null && (versionPacket.MajorVersion == (byte)'H' || versionPacket.MajorVersion == (byte)'h'))
					settings.DeviceSettings.Add(CreateDeviceSetting("ORION ME", "COM7"));
				else if (versionPacket != null && (versionPacket.MajorVersion == (byte)'C' || versionPacket.MajorVersion == (byte)'c'))
					settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
			}
			catch (Exception)
			{
				// Any exception while opening or querying the port falls back to ORION CE.
				settings.DeviceSettings.Add(CreateDeviceSetting("ORION CE", "COM7"));
			}
			finally
			{
				// The protocol is released before the communications object it was built on.
				protocol.SafeDispose();
				coms.SafeDispose();
			}

			// The flag is set only after the device entries have been added.
			settings["DeviceDefaultsAssigned"] = true.ToString();
		}

		private static IDictionary<string, string> CreateDeviceSetting(string type, string port)
		{
			// The factory maps any key to an empty string.
			var setting = new LazyDictionary<string, string>(key => string.Empty);
			// The keys are localized resource strings, not fixed names.
			setting[Resources.Type] = type;
			setting[Resources.Port] = port;

			return setting;
		}
	}
}
