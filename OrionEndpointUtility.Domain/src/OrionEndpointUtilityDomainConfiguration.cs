/*
 * Registers this utility's services, view models and pages with the IoC container, and supplies
 * the firmware-version formatter used by the hardware settings page. The constructor binds
 * presenters under page names, and most menu entries reuse those names to move between pages.
 * Constructor parameters are tied to named device managers ("IR Head", "ORION ME", "GPS") and
 * named view-model instances. Menu presenters are filled in by OnCreation callbacks when the
 * container builds them. GetRadioFirmwareVerion reads the version on a thread-pool thread, and a
 * static flag allows only one query at a time.
 */
using System;
using System.Linq;
using System.Threading;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.TransceiverCommands;
using Resources = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources;
namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
  /// <summary>
  /// All registrations are made in the constructor, so creating an instance and handing it to the
  /// container is what makes these pages resolvable.
  /// </summary>
  public class OrionEndpointUtilityDomainConfiguration :
    ConfigurationExpression
  {
    #region Constructors

    public OrionEndpointUtilityDomainConfiguration()
    {
      // Singleton keeps one shared instance, so settings and view-model state survive leaving and
      // re-entering a page.
      this.For<EndpointUtilitySettings>().Use<EndpointUtilitySettings>().Singleton();
      this.For<OrionQuickReadSinglePageViewModel>().Use<OrionQuickReadSinglePageViewModel>().Singleton();
      this.For<OrionQuickReadAllPageViewModel>().Use<OrionQuickReadAllPageViewModel>().Singleton();
      // Three separately named singletons of the same view-model type; presenters pick one with
      // Ctor<OrionIRProgrammingPageViewModel>("model").Use(name), so the CE, ME and Cellular V5
      // pages do not share model state.
      this.For<OrionIRProgrammingPageViewModel>().Add<OrionIRProgrammingPageViewModel>().Named("ORION CE").Singleton();
      this.For<OrionIRProgrammingPageViewModel>().Add<OrionIRProgrammingPageViewModel>().Named("ORION ME").Singleton();
      this.For<OrionIRProgrammingPageViewModel>().Add<OrionIRProgrammingPageViewModel>().Named("ORION Cellular V5").Singleton();
      this.For<OrionMeInstallerViewModel>().Use<OrionMeInstallerViewModel>().Singleton();
      this.For<OrionCellularIRProgrammingViewModel>().Use<OrionCellularIRProgrammingViewModel>().Singleton();

      // The string given to Named is the page key; menu entries such as host.AddMenu("ORION IR
      // Programming") refer to these keys, so renaming one means updating every menu that uses it.
      this.For<IPagePresenter>().Add<SplashPagePresenter>().Named("EndpointUtilitySplash");
      // The string in Ctor<IDeviceManager>("irDeviceManager") must match the presenter's
      // constructor parameter name; Use("IR Head") supplies the device manager registered under
      // that name.
      this.For<IPagePresenter>().Add<EndpointUtilityMainPagePresenter>()
        .Named("EndpointUtilityMain")
        .Ctor<IDeviceManager>("irDeviceManager").Use("IR Head");
      this.For<IPagePresenter>().Add<OrionIRDetectionPagePresenter>().Named("ORION IR Programming");
      this.For<IPagePresenter>().Add<OrionMEIRProgrammingPagePresenter>()
        .Named("ORION ME IR Programming")
        .Ctor<OrionIRProgrammingPageViewModel>("model").Use("ORION ME")
        .Ctor<IDeviceManager>("deviceManager").Use("IR Head");
      this.For<IPagePresenter>().Add<OrionCEIRProgrammingPagePresenter>()
        .Named("ORION CE IR Programming")
        .Ctor<OrionIRProgrammingPageViewModel>("model").Use("ORION CE")
        .Ctor<IDeviceManager>("deviceManager").Use("IR Head");
      this.For<IPagePresenter>().Add<OrionCellularIRProgrammingPagePresenter>()
       .Named("ORION Cellular IR Programming")
       .Ctor<IDeviceManager>("deviceManager").Use("IR Head");
      // Uses the "ORION Cellular V5" model instance registered above, not the CE or ME one.
      this.For<IPagePresenter>().Add<OrionCellularV5IRProgrammingPagePresenter>()
       .Named("ORION Cellular V5 IR Programming")
       .Ctor<IDeviceManager>("deviceManager").Use("IR Head")
       .Ctor<OrionIRProgrammingPageViewModel>("model").Use("ORION Cellular V5");
      this.For<IPagePresenter>().Add<OrionCellularStartupPagePresenter>().Named("ORION Cellular V5 Startup");
      this.For<IPagePresenter>().Add<OrionCellularStatusRetrievalPresenter>()
        .Named("Status Indicators")
        .Ctor<IDeviceManager>("deviceManager").Use("IR Head");

      // The same MenuSelectionPagePresenter type is registered under several names, and each name
      // gets its own items from its OnCreation callback.
      this.For<IPagePresenter>().Add<MenuSelectionPagePresenter>().Named("ORION Profile Extraction")
        .OnCreation(instance =>
        {
          // In AddMenu the first argument is the target page name and the second is the
          // description text shown for it.
          instance.AddMenu("Extract New Profile", Resources.Extract_a_profile_from_an_endpoint).
          AddMenu("Transfer Profiles", Resources.Transfer_profiles_to_memory_stick).
          ConfigureMenuHost(host =>
          {
            host.RightText = Resources.Back;
            host.Title = Resources.ORION_Profile_Extraction;

            // The host menu holds cross-navigation to the top-level pages; AddMenuSeperator places
            // a divider before Exit.
            host.AddMenu("ORION IR Programming")
                 .AddMenu("ORION Quick Read-All")
                 .AddMenu("ORION Quick Read-Single")
                 .AddMenu("ORION Network Communication Test")
                 .AddMenu("Settings")
                 .AddMenuSeperator()
                 .AddMenu("Exit");
          });
        });

      this.For<IPagePresenter>().Add<DeviceSettingsPagePresenter>().Named("Hardware Settings")
        .OnCreation(instance =>
        {
          // The formatter is keyed by device type, so only ORION ME and ORION CE rows get a
          // version description; other device types do not use this method.
          instance.AddTypeFormatter("ORION ME", GetRadioFirmwareVerion)
            .AddTypeFormatter("ORION CE", GetRadioFirmwareVerion)
            .ConfigureMenuHost(host =>
            {
                host.AddMenu("Logging Options").
                AddMenu("Profile Extraction Defaults").
                AddMenuSeperator().
                AddMenu("Exit");
            });
        });

      this.For<IPagePresenter>().Add<TransferProfilesPagePresenter>().Named("Transfer Profiles");
      this.For<IPagePresenter>().Add<AddDevicePresenter>().Named("Add Device");
      this.For<IPagePresenter>().Add<OrionQuickReadAllPagePresenter>().Named("ORION Quick Read-All");
      this.For<IPagePresenter>().Add<OrionQuickReadSinglePagePresenter>().Named("ORION Quick Read-Single");
      this.For<IPagePresenter>().Add<OrionProfilingPagePresenter>().Named("Extract New Profile");

      // The settings hub lists the four settings pages; the three options pages below each link to
      // the other three and to Exit from their host menu.
      this.For<IPagePresenter>().Add<MenuSelectionPagePresenter>().Named("Settings")
        .OnCreation(instance => instance
        .AddMenu("Hardware Settings", Resources.Configure_hardware)
        .AddMenu("Logging Options", Resources.Configure_logging_parameters)
        .AddMenu("Profile Extraction Defaults", Resources.Configure_defaults_for_profile_extraction)
        .AddMenu("Network Communication Options", Resources.Configure_defaults_for_network_communication_verification)
        .ConfigureMenuHost(host =>
    		{
          host.Title = Resources.Settings;
          host.RightText = Resources.Back;
          host.AddMenu("ORION IR Programming")
               .AddMenu("ORION Quick Read-All")
               .AddMenu("ORION Quick Read-Single")
               .AddMenu("ORION Profile Extraction")
               .AddMenu("ORION Network Communication Test")
               .AddMenuSeperator()
               .AddMenu("Exit");
        }));
      this.For<IPagePresenter>().Add<MenuSelectionPagePresenter>()
        .Named("Logging Options")
        .OnCreation(instance => instance
          .AddBooleanSetting("UseIRProgrammingFileHeader", Resources.Include_IR_Logging_Header,
          description: Resources.Output_IR_CSV_log_file_with_field_names_as_header)
          .ConfigureMenuHost(host =>
    		{
            host.Title = Resources.Logging_Options;
            host.RightText = Resources.Back;

            host.AddMenu("Hardware Settings")
                 .AddMenu("Profile Extraction Defaults")
                 .AddMenu("Network Communication Options")
                 .AddMenuSeperator()
                 .AddMenu("Exit");
          }
          ));

      this.For<IPagePresenter>()
          .Add<MenuSelectionPagePresenter>()
          .Named("Profile Extraction Defaults")
          .OnCreation((context, instance) =>
          {
              var testCircles = context.GetInstance<TestCircleLoader>();
              var gasDriveCircles = context.GetInstance<GasDriveCircleLoader>();

              // Each selection setting takes a key, label, description, item source, a parser from
              // the stored value to an item, and a formatter back to the stored string. For
              // example, a stored "12" goes through ToInt32 to 12 and matches the circle whose
              // Code is 12. If nothing matches, FirstOrDefault returns null. The lookup searches
              // the whole loader, not only EncTestCircles or RtrTestCircles.
              instance.AddSelectionSetting<TestCircle>("DefaultENCTestCircleCode", Resources.ENC_Test_Circle, Resources.Select_the_default_test_circle_for_ENC_endpoints,
                () => testCircles.EncTestCircles,
                value => testCircles.FirstOrDefault(item => item.Code == value.ToInt32()),
                value => value.Code.ToString())
                .AddSelectionSetting<TestCircle>("DefaultRTRTestCircleCode", Resources.RTR_Test_Circle, Resources.Select_the_default_test_circle_for_RTR_endpoints,
                () => testCircles.RtrTestCircles,
                value => testCircles.FirstOrDefault(item => item.Code == value.ToInt32()),
                value => value.Code.ToString())
                .AddSelectionSetting<GasDriveCircle>("DefaultGasDriveCircleId", Resources.Gas_Drive_Circle, Resources.Select_the_default_drice_circle_for_gas_endpoints,
                () => gasDriveCircles,
                value => gasDriveCircles.FirstOrDefault(item => item.ID == value.ToInt32()),
                value => value.ID.ToString())
                .AddBooleanSetting("ProfileUseOldCsvFormat",
                Resources.Use_Old_CSV_Format,
                Resources.For_use_with_the_legacy_profile_viewer)
                .ConfigureMenuHost(host =>
                    {
                        host.Title = Resources.Profile_Extraction_Defaults;
                        host.RightText = Resources.Back;

                        host.AddMenu("Hardware Settings")
                            .AddMenu("Logging Options")
                            .AddMenu("Network Communication Options")
                            .AddMenuSeperator()
                            .AddMenu("Exit");
                    });
          });

      this.For<IPagePresenter>().Add<MenuSelectionPagePresenter>()
        .Named("Network Communication Options")
        .OnCreation((context, instance) =>
        {
          instance.AddBooleanSetting("VerifyActivationThroughIR", Resources.Verify_Activation_Via_IR, Resources.Verify_network_activation_through_IR_communication)
          .ConfigureMenuHost(host =>
          {
            host.Title = Resources.Network_Communication_Options;
            host.RightText = Resources.Back;

            host.AddMenu("Hardware Settings")
                 .AddMenu("Logging Options")
                 .AddMenu("Profile Extraction Defaults")
                 .AddMenuSeperator()
                 .AddMenu("Exit");
          });
        });

      // The network test starts on this page; the later installer pages are reached by their own
      // names, and the enhanced-network third page uses the "ORION ME" device manager instead of
      // "IR Head".
      this.For<IPagePresenter>().Add<OrionMeInstallerFirstPagePresenter>().Named("ORION Network Communication Test")
        .Ctor<IDeviceManager>("irDeviceManager").Use("IR Head");
      this.For<IPagePresenter>().Add<OrionMeInstallerSecondPagePresenter>().Named("ORION ME Installation Second Page")
        .Ctor<IDeviceManager>("deviceManager").Use("IR Head");
      this.For<IPagePresenter>().Add<OrionMeEnhancedNetworkInstallerThridPagePresenter>().Named("ORION ME Installation Enhanced Network Install Thrid Page")
        .Ctor<IDeviceManager>("deviceManager").Use("ORION ME");
      this.For<IPagePresenter>().Add<OrionMeNonNetworkInstallerThridPagePresenter>().Named("ORION ME Installation Non Network Install Thrid Page");
      this.For<IPagePresenter>().Add<OrionCellularNetworkCommuncationTestPresenter>().Named("ORION Cellular Network Test")
        .Ctor<IDeviceManager>("deviceManager").Use("IR Head");

      this.For<IPagePresenter>().Add<OrionCellularV5NetworkCommuncationTestPresenter>().Named("ORION Cellular V5 Network Test")
        .Ctor<IDeviceManager>("deviceManager").Use("IR Head");

      // These dialogs are resolved by concrete type. The RF dialog talks through the "ORION ME"
      // manager, and the IR dialogs talk through the IR head.
      this.For<OrionMERFAdvancedDialogPresenter>().Use<OrionMERFAdvancedDialogPresenter>().Ctor<IDeviceManager>("deviceManager").Use("ORION ME");
      this.For<OrionMEIRAdvancedDialogPresenter>().Use<OrionMEIRAdvancedDialogPresenter>().Ctor<IDeviceManager>("deviceManager").Use("IR Head");
      this.For<OrionCellularV5AdvancedIrPresenter>().Use<OrionCellularV5AdvancedIrPresenter>().Ctor<IDeviceManager>("deviceManager").Use("IR Head");
      // Two IDeviceManager parameters are told apart only by parameter name, so each name must
      // match the dialog's constructor.
      this.For<GpsInputDialogPresenter>().Use<GpsInputDialogPresenter>()
        .Ctor<IDeviceManager>("irDeviceManager").Use("IR Head")
        .Ctor<IDeviceManager>("gpsDeviceManager").Use("GPS");
      this.For<IRReadManager>().Use<IRReadManager>().Ctor<IDeviceManager>("deviceManager").Use("IR Head");
      // The activation test talks to the V5 endpoint over the IR head's own link.
      this.For<IOrionCellularV5IRCommunications>().Use(context =>
      {
        // link stays null unless the IRCommand callback has run by the time Execute returns;
        // whatever it holds then is passed to the communications object.
        Communications.ISuspendedCommunications link = null;
        context.GetInstance<IDeviceManager>("IR Head").Execute(new IRCommand(coms => link = coms));
        return new OrionCellularV5IRCommunications(link);
      });
      // Registers the IR firmware updater as a named IEndpointUpdater so callers can pick the
      // transport by the name "IR".
      this.For<IEndpointUpdater>().Add<UpgradeEndpointFirmwareIRTask>().Named("IR");

      // Keeps this assembly's Resources.Culture in step whenever the global culture changes, so
      // the localized strings follow the language switch.
      GlobalResources.OnCultureChangedActions.Add(value => CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources.Culture = value);
      // Registers the listed page names with this assembly's ResourceManager so GlobalResources
      // can look up text for them.
      GlobalResources.RegisterResourceStrings(Resources.ResourceManager, 
        "ORION IR Programming",
        "ORION Quick Read-All",
        "ORION Quick Read-Single",
        "ORION Profile Extraction",
        "ORION ME Installation Second Page",
        "ORION ME Installation Enhanced Network Install Thrid Page",
        "ORION ME Installation Non Network Install Thrid Page",
        "ORION Network Communication Test",
        "ORION Cellular Network Test",
        "Settings",
        "Extract New Profile",
        "Transfer Profiles",
        "Hardware Settings",
        "Logging Options",
        "Profile Extraction Defaults",
        "Exit");
    }
    #endregion
    /// <summary>
    /// Shared by every call. It is set before work is queued and cleared in the worker's finally
    /// block, so while a query is running, further calls leave the row's description unchanged.
    /// </summary>
    static bool deviceUpdating = false;
    /// <summary>
    /// Formatter callback for a device row. It fills item.Description and, once the background
    /// query finishes, asks the presenter to refresh.
    /// </summary>
    static void GetRadioFirmwareVerion(Shell.Model.DeviceMenuModel item, DeviceSettingsPagePresenter pres)
    {
      // The device's Type value doubles as the container name of its device manager, for example
      // "ORION ME".
      var deviceManger = Container.Instance.GetInstance<IDeviceManager>(item.Device["Type"]);
      var deviceType = item.Device["Type"];
      var port = item.Device["Port"];

      // Off Ranger3 the description is cleared. On Ranger3, a CE device is queried only on COM7,
      // while an ME device is queried on any port.
      if (!Native.SafeNativeMethods.IsRanger3() ||
        (Native.SafeNativeMethods.IsRanger3() && deviceType == "ORION CE" && port != "COM7"))
      {
        item.Description = string.Empty;
        return;
      }

      if (!deviceUpdating)
      {
        deviceUpdating = true;

        // Shown right away while the worker thread runs; the worker replaces it with the version
        // or a failure message.
        item.Description = Resources.Querying_Version;

        ThreadPool.QueueUserWorkItem(
          state =>
            {
              try
              {
                // Disconnecting first makes the following Connect start a new session, even if the
                // device was already connected.
                if (deviceManger.IsConnected)
                  deviceManger.Disconnect();

                deviceManger.Connect();

                // Stays null if Connect does not leave the device connected or the command does
                // not set it; the null then produces the unable-to-determine text.
                string versionText = null;

                if (deviceManger.IsConnected)
                {
                  deviceManger.Execute(new TransceiverCommand(protocol =>
                    {
                      var command = new TransceiverVersionCommand(protocol);
                      var firmwareVersion = command.GetVersion();

                      // The major version is cast to a character while the minor version is
                      // printed as a number, so Major 65 and Minor 3 give "A.3".
                      versionText = ((char)firmwareVersion.MajorVersion).ToString() + "." + firmwareVersion.MinorVersion.ToString();

                      // Only an ORION ME on COM4 also reads the RF version and appends it after a
                      // comma, for example "A.3, B.1".
                      if (deviceType == "ORION ME" && port == "COM4")
                      {
                        firmwareVersion = command.GetRFVersion();
                        versionText += ", " + ((char)firmwareVersion.MajorVersion).ToString() + "." + firmwareVersion.MinorVersion.ToString();
                      }
                    }));
                }

                // Skips the update when the page has been disposed while the query ran, so a
                // closed presenter is not refreshed.
                if (!pres.Disposed)
                {
                  item.Description = versionText ?? Resources.Unable_to_determine_version; 
                  pres.Refersh();
                }
              }
              catch
              {
                // Any exception during connect or query ends with the failure text on the row,
                // provided the page is still open.
                if (!pres.Disposed)
                {
                    item.Description = Resources.Unable_to_determine_version;
                  pres.Refersh();
                }
              }
              finally
              {
                // Always runs after success or failure: it releases the connection and clears the
                // flag so the next formatter call can query again.
                if (deviceManger.IsConnected)
                  deviceManger.Disconnect();

                deviceUpdating = false;
              }
            });

      }
    }
  }
}
