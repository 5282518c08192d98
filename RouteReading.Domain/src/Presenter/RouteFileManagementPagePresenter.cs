/*
 * Builds the route file management menu page with two entries: one opens the unarchive page and
 * one clears the collected route data. The labels and enabled states depend on whether beacon mode
 * is on and whether archives exist, and both are read once when the presenter is built. The
 * presenter also hooks a Settings command into the shared menu host. It keeps that host so the
 * command can be removed on disposal.
 */
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.TransferStrategy;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;
using System;
using System.IO;
using System.Reflection;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class RouteFileManagementPagePresenter : MenuSelectionPagePresenter
    {
        public RouteFileManagementPagePresenter(IMenuSelectionPage view, IMediator mediator, ISelectionDialogDisplayer selectionDialogDispalyer, ITextDialogDisplayer textDialogDisplayer, 
                                                Settings settings, IRouteReadingDataServiceFactory factory, 
                                                ArchiveManager archiveManager, RouteReadingSettings rrSettings) : base(view, mediator, selectionDialogDispalyer, textDialogDisplayer, settings)
        {
            FileInfo databaseLocation = factory.DefaultDatabaseLocation();
            // Declared before the lambda is built so the lambda can refer to its own menu item and
            // update that item's enabled state after it runs.
            DetailedMenuModel clearMenu = null;

            clearMenu = new DetailedMenuModel(() =>
            {
                // Nothing is removed unless the user answers Yes. In that case the database at the
                // path captured at construction is removed first, then the Load File Source
                // transfer folder with its contents, and finally the last-transfer record is
                // cleared and saved.
                var result = textDialogDisplayer.ShowOn(view, string.Format(Resources.Are_you_sure_Want_to_Delete_Current_Route), Resources.Clear_Route_, TextDialogButtons.YesNo);

                if (result == TextDialogResult.Yes)
                {
                    factory.Delete(databaseLocation.FullName);

                    DirectoryInfo transferDir = DirectoryInfoExtensions.EnsureDirectoryLocation(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AssemblyExtensions.GetCompany(), AssemblyExtensions.GetTitle(), "Load File Source" });
                    if (transferDir.Exists)
                        transferDir.Delete(true);

                    rrSettings.LastTranferEvent = null;
                    rrSettings.Save();
                }

                // Asks the factory for the location again rather than reusing the captured
                // FileInfo, so the item's enabled state reflects whether the file exists after
                // either answer. The view is then redrawn to show the change.
                clearMenu.ActionEnabled = factory.DefaultDatabaseLocation().Exists;

                view.Invalidate();
            }, Resources.Clear_Collected_Data, Resources.Delete_currently_loaded_reading_assignments, databaseLocation.Exists);

            string unarchivePreviousUnloadText = Resources.Load_previously_unloaded_routes;

            // Beacon mode words the entry as synchronized data rather than unloaded routes. Having
            // no archives overrides either text and disables the entry.
            if (rrSettings.IsBeaconEnabled())
                unarchivePreviousUnloadText = Resources.Load_previously_synchronized_data;

            bool isUnarchivePreviousUnloadEnabled = true;
            if (!archiveManager.HasArchives)
            {
                unarchivePreviousUnloadText = Resources.No_archive_available;
                isUnarchivePreviousUnloadEnabled = false;
            }

            string unarchivePreviousMenuText = rrSettings.IsBeaconEnabled() ? Resources.Unarchive_Previous_Sync : Resources.Unarchive_Previous_Unload;
            AddMenu(unarchivePreviousMenuText, unarchivePreviousUnloadText, isUnarchivePreviousUnloadEnabled, () => mediator.Publish(new ChangePage("Unarchive Previous Unload")));
            AddItem(clearMenu);

            ConfigureMenuHost(delegate (IMenuHost host)
            {
                // Kept so DisposeManaged can unconfigure the Settings command on this same host.
                this.host = host;
                host.Title = Resources.Route_File_Management;

                host.RightText = Resources.Back;

                host.ConfigureMenu("Settings", () => mediator.Publish(new ChangePage("RouteReadingSettings")));

                host.AddMenu("Read Route")
                    .AddMenu("Data Synchronization")
                    .AddMenu("Program & Quick Read")
                    .AddMenu("Settings")
                    .AddMenuSeperator()
                    .AddMenu("Exit");
            });
        }

        protected override void DisposeManaged()
        {
            base.DisposeManaged();

            if (host != null)
            {
                host.UnconfigureMenu("Settings");
                // Cleared so a repeated dispose does not unconfigure the host a second time.
                host = null;
            }
        }

        IMenuHost host;
    }
}
