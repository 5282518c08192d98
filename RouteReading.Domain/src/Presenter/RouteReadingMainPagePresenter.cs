/*
 * Builds the main menu. It has a route-reading entry, a data-transfer entry followed by route file
 * management, an optional quick-read entry, and a settings entry that also sets the host title,
 * the exit text and two more items. Route details come from the default database when its file
 * exists. Any exception while reading it turns the entry into a corrupted-database message and
 * disables it. Labels depend on whether beacon support is enabled, on the stored device name and
 * on the last stored transfer event.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class RouteReadingMainPagePresenter : Shell.Presenter.MenuSelectionPagePresenter
    {
        /// <summary>
        /// Assigned only inside the database-reading block. It stays null when no database file
        /// exists or when reading fails before that assignment.
        /// </summary>
        private ITextDialogDisplayer textDialogDisplayer;

        public RouteReadingMainPagePresenter(
            Shell.View.IMenuSelectionPage view,
            IMediator mediator,
            ISelectionDialogDisplayer selectionDialogDisplayer,
            ITextDialogDisplayer textDialogDisplayer,
            Settings settings,
            IRouteReadingDataServiceFactory databaseFactory,
            RouteReadingSettings routeReadingSettings
            )
            : base(view, mediator, selectionDialogDisplayer, textDialogDisplayer, settings)
        {
            string readRouteMenuDescription = Resources.Read_Route;
            var readRouteMenuValue = Resources.No_route_loaded;
            var databaseLocation = databaseFactory.DefaultDatabaseLocation();

            // The entry starts enabled only if the file exists, and the catch below disables it
            // again if reading the contents fails.
            bool routeReadEnabled = databaseLocation.Exists;
            if (databaseLocation.Exists)
            {
                try
                {
                    var dataService = databaseFactory.CreateDataService(databaseLocation.FullName);
                    var routes = dataService.GetRoutes().OrderBy(item => item.Name).ToList();

                    this.textDialogDisplayer = textDialogDisplayer;

                    var metaData = dataService.GetMetaData();
                    // Service id is chosen as StartServiceId, then FirstServiceId, then 1. For
                    // example, if StartServiceId gives no number but FirstServiceId is 7, service
                    // 7 supplies the active route name.
                    var firstService = dataService.GetService(metaData["StartServiceId"].ToInt32() ?? metaData["FirstServiceId"].ToInt32() ?? 1);

                    readRouteMenuDescription += string.Format(Resources.Active_Route, firstService.Route.Name);
                    // The format receives four arguments: route names in alphabetical order joined
                    // by commas, a newline, the summed completed services of all routes, and the
                    // total service count.
                    readRouteMenuValue = string.Format(Resources.Routes,
                        routes.Select(item => item.Name).DelimitStrings(", "),
                        Environment.NewLine,
                        routes.Sum(item => item.CompelteServices),
                        dataService.GetServiceCount());
                }
                catch (Exception)
                {
                    // Any exception from opening or querying the database lands here. It replaces
                    // both texts and disables the entry.
                    readRouteMenuDescription = Resources.Read_Route_Database_Corrupted;
                    readRouteMenuValue = Resources.Reset_handheld;
                    routeReadEnabled = false;
                }
            }

            var settingsMenuDescription = Resources.Settings;
            // Without beacon support the settings label gets a limited-functionality suffix. The
            // device name is appended only when beacon support is on and a name is set.
            if (!routeReadingSettings.IsBeaconEnabled())
            {
                settingsMenuDescription += Resources.Limited_Functionality;
            }
            else if (!string.IsNullOrEmpty(routeReadingSettings.DeviceName))
            {
                settingsMenuDescription += " - " + routeReadingSettings.DeviceName;
            }

            string loadUnloadMainTitle = null;
            string loadUnloadMainDescription = null;
            if (routeReadingSettings.IsBeaconEnabled())
            {
                loadUnloadMainTitle = Resources.Data_Synchronization;
                loadUnloadMainDescription = Resources.Load_Unload_Main_Default_Description_BEACON_Sync;
            }
            else
            {
                loadUnloadMainTitle = Resources.Load_Unload;
                loadUnloadMainDescription = Resources.Load_Unload_Main_Default_Description;
            }

            // A stored last transfer event replaces the default description in either mode.
            if (!string.IsNullOrEmpty(routeReadingSettings.LastTranferEvent))
            {
                loadUnloadMainDescription = routeReadingSettings.LastTranferEvent;
            }

            var mainMenu = AddMenu(readRouteMenuDescription, readRouteMenuValue, routeReadEnabled, () => mediator.Publish(new Shell.Messages.ChangePage("Read Route")));
            // Route File Management is added with only a title and description, with no action
            // attached.
            mainMenu.AddMenu(loadUnloadMainTitle, loadUnloadMainDescription, () => mediator.Publish(new Shell.Messages.ChangePage("Data Synchronization")))
                .AddMenu("Route File Management", routeReadingSettings.IsBeaconEnabled() ? Resources.Unarchive_previously_synchronized_data : Resources.Unarchive_previously_loaded_data);

            if (settings.DeviceSettings.Count > 0)
            {
                // The quick-read entry appears only when some configured device has Type equal to
                // Touch.
                if (settings.DeviceSettings.Any(item => item["Type"] == "Touch"))
                {
                    AddMenu("Versa Probe Quick Read", Resources.Collect_quick_reads_from_versa_probe);
                }
            }

            AddMenu(settingsMenuDescription, Resources.Configure_Application_Settings, () => mediator.Publish(new Shell.Messages.ChangePage("RouteReadingSettings")))
                .ExitOnRight()
                .ConfigureMenuHost(host =>
                {
                    // The page title is formatted with the product version of the assembly running
                    // this code.
                    host.Title = string.Format(Resources.Main_Page_Title, Assembly.GetExecutingAssembly().GetProductVersion());
                    host.RightText = Resources.Exit;
                    host.AddMenu("View Trademarks")
                        .AddMenu("View License");
                });
        }
    }
}
