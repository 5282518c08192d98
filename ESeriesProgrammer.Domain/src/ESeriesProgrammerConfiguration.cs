/*
 * Registers this module's view models and page presenters with the container, and wires a
 * firmware-version formatter into the hardware settings page. When that page is created, ORION ME
 * and ORION CE entries get GetRadioFirmwareVerion. That method sets a placeholder description,
 * queries the transceiver on a thread-pool thread, then writes the result back and asks the
 * presenter to refresh. The presenter's Disposed flag is checked before each write-back, so a
 * closed page is not updated.
 */
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Model;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Presenter;
using CalvaVo.FieldSoftware.Native;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.TransceiverCommands;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Properties;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Shell.Presenter;
using System.Threading;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer
{
  public class ESeriesProgrammerConfiguration : ConfigurationExpression
  {
    private static object deviceUpdaterLocker = new object();

    public ESeriesProgrammerConfiguration()
    {
        // add culture changed action to update this module's resources on culture changed
        GlobalResources.OnCultureChangedActions.Add((value) =>
        {
            // Setting the resource culture makes later lookups such as Resources.Querying_Version
            // use the newly selected language.
            Resources.Culture = value;
        });

        //Register the ViewModel
        For<ValveDetailsViewModel>().Use<ValveDetailsViewModel>().Singleton(); //Singelton so it can be shared across multiple pages
        For<RFDetectionPageViewModel>().Use<RFDetectionPageViewModel>().Singleton(); //Singelton so it can be shared across multiple pages
        
        //Register the Presenters. 
        For<IPagePresenter>().Add<SplashPagePresenter>().Named("E-Series Ultrasonic Splash");
        For<IPagePresenter>().Add<ESeriesSOVMainPagePresenter>().Named("E-Series Ultrasonic");
        For<IPagePresenter>().Add <ESeriesOrionIRDetectionPagePresenter>().Named("IR Detection");
        For<IPagePresenter>().Add<ESeriesOrionRFDetectionPagePresenter>().Named("RF Detection");
        For<IPagePresenter>().Add<ESeriesSOVDetailsPagePresenter>().Named("Valve Details");
        // The menu names "IR Detection" and "RF Detection" below are the same strings as the names
        // given to the detection presenters above.
        For<IPagePresenter>().Add<DeviceSettingsPagePresenter>().Named("Hardware Settings").OnCreation(instance =>
        {
            instance.AddTypeFormatter("ORION ME", GetRadioFirmwareVerion)
                .AddTypeFormatter("ORION CE", GetRadioFirmwareVerion)
                .ConfigureMenuHost(host =>
                {
                    host.AddMenu("IR Detection", Resources.IR_Valve_Actuation)
                        .AddMenu("RF Detection", Resources.RF_Valve_Actuation)
                        .AddMenuSeperator()
                        .AddMenu("Exit");
                });
        });
    }

    /// <summary>
    /// Fills item.Description asynchronously; the call itself returns as soon as the work is
    /// queued.
    /// </summary>
    private static void GetRadioFirmwareVerion(DeviceMenuModel item, DeviceSettingsPagePresenter pres)
    {
        var deviceManger = Container.Instance.GetInstance<IDeviceManager>(item.Device["Type"]);

        string DeviceType = item.Device["Type"];
        string port = item.Device["Port"];

        // Only Ranger3 hardware is queried, and on it an ORION CE device only on COM7; every other
        // case clears the description and stops.
        if (!SafeNativeMethods.IsRanger3() ||
            (SafeNativeMethods.IsRanger3() && DeviceType == "ORION CE" && port != "COM7"))
        {
          // do not search for version number
          item.Description = string.Empty;
          return;
        }

        // The shared static lock serializes setting the placeholder text and queuing the work item
        // across calls.
        lock (deviceUpdaterLocker)
        {
            item.Description = Resources.Querying_Version;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    if (!deviceManger.IsConnected)
                        deviceManger.Connect();

                    string versionText = null;

                    if (deviceManger.IsConnected)
                    {
                        deviceManger.Execute(new TransceiverCommand((protocol) =>
                        {
                            TransceiverVersionCommand command = new TransceiverVersionCommand(protocol);
                            TransceiverFirmwareVersionReceivedPacket version = command.GetVersion();

                            // The major version is cast to a character, so MajorVersion 65 and
                            // MinorVersion 3 give "A.3".
                            versionText = string.Concat((char)version.MajorVersion, ".", version.MinorVersion);

                            // An ORION ME on COM4 also reports its RF version, appended after a
                            // comma, e.g. "A.3, B.1".
                            if (DeviceType == "ORION ME" && port == "COM4")
                            {
                                version = command.GetRFVersion();
                                versionText += string.Concat(", ", (char)version.MajorVersion, ".", version.MinorVersion);
                            }
                        }));
                    }

                    if (!pres.Disposed)
                    {
                        // versionText stays null when the device could not be connected, which
                        // shows the unable-to-determine text.
                        item.Description = versionText ?? Resources.Unable_to_determine_version;
                        pres.Refersh();
                    }

                }
                catch
                {
                    // Any exception from connecting or running the command lands here and shows
                    // the same fallback text.
                    if (!pres.Disposed)
                    {
                        item.Description = Resources.Unable_to_determine_version;
                        pres.Refersh();
                    }
                }
            });
        }
    }
  }
}
