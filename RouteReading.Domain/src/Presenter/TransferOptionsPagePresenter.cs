/*
 * Builds the data-transfer options menu page. The transfer-method choice is offered only when
 * BEACON is not enabled, and it is stored under "TransferMethod" as an integer 1 to 3. A boolean
 * setting turns Wi-Fi auto-start on transfer on or off. The dock auto-transfer setting also saves
 * the change and adds or removes a dock application value in the machine registry. The device-name
 * entry opens a text dialog, saves a non-empty name and updates the menu's shown value.
 */
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;
using System.Collections.Generic;
using System.Linq;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class TransferOptionsPagePresenter : MenuSelectionPagePresenter
    {
        private ITextEntryDialogDisplayer textEntryDialogDisplayer;
        private RouteReadingSettings routeReadingSettings;
        private DetailedMenuWithValueModel changeDeviceNameModel;

        public TransferOptionsPagePresenter(IMenuSelectionPage view, IMediator mediator, ISelectionDialogDisplayer selectionDialogDisplayer, ITextDialogDisplayer textDialogDisplayer, Settings settings, IRouteReadingDataServiceFactory databaseFactory, RouteReadingSettings routeReadingSettings, ITextEntryDialogDisplayer textEntryDialogDisplayer)
            : base(view, mediator, selectionDialogDisplayer, textDialogDisplayer, settings)
        {
            this.textEntryDialogDisplayer = textEntryDialogDisplayer;
            this.routeReadingSettings = routeReadingSettings;

            if (!routeReadingSettings.IsBeaconEnabled())
            {
                // Ids 1, 2 and 3 pair with the resource labels. The setting stores
                // Value.ToString(), and loading parses it back with ToInt32. For example, a stored
                // "2" selects the FTP load/unload item, and an unknown number yields null from
                // FirstOrDefault.
                var transferOptions = new List<FieldItem<int>>();
                transferOptions.Add(new FieldItem<int>(1, Resources.Memory_Stick));
                transferOptions.Add(new FieldItem<int>(2, Resources.FTP_Load_Unload));
                transferOptions.Add(new FieldItem<int>(3, Resources.FTP_Load_Unload_Combined));

                AddSelectionSetting<FieldItem<int>>("TransferMethod", Resources.Transfer_Method, Resources.Select_method_to_transfer_data,
                    () => transferOptions,
                    (value) => transferOptions.FirstOrDefault((item) => item.Value == value.ToInt32()),
                    (value) => value.Value.ToString());
            }

            AddBooleanSetting("AutoStartWifiOnDataTransfer", Resources.Auto_Start_WiFi_On_Transfer, Resources.Automatically_start_WiFi_when_transfering_data);
            // Unlike the Wi-Fi setting, this one passes the current AutoSyncOnDock value and a
            // handler that runs when the user changes it.
            AddBooleanSetting("AutoTransferOnDock", Resources.Auto_Transfer_On_Dock, Resources.Automatically_start_data_transfer_when_docked, routeReadingSettings.AutoSyncOnDock, (action) => 
                {
                    // Change status
                    const string dockPath = @"SOFTWARE\AWC\Dock";
                    // The setting is updated in memory before the registry is touched. Save at the
                    // end persists it.
                    routeReadingSettings.AutoSyncOnDock = action.Value;
                    bool bMatchFound = false;
                    // The key is opened writable because both branches may change its values.
                    var regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(dockPath, true);

                    if (action.Value)
                    {
                        foreach (var subName in regkey.GetSubKeyNames())
                        {
                            if (regkey.OpenSubKey(subName).Name.ToString() == "DockAppName")
                            {
                                bMatchFound = true;
                            }
                        }

                        // On enabling, the DockAppName value is written only when the scan above
                        // flagged no match.
                        if (bMatchFound == false)
                        {
                            regkey.SetValue("DockAppName", @"\Program Files\Fabrikam\StartCommMode.exe");
                        }
                    }
                    else
                    {
                        // Passing false makes DeleteValue skip silently when DockAppName is
                        // absent, so turning the option off twice does not throw.
                        regkey.DeleteValue("DockAppName", false);
                    }

                    routeReadingSettings.Save();
                });

            // The model is kept in a field so ChangeDeviceName can update the displayed name. Its
            // initial value is the name at construction.
            changeDeviceNameModel = new DetailedMenuWithValueModel(ChangeDeviceName, Resources.Handheld_Device_Name, Resources.Change_the_handheld_device_name, routeReadingSettings.DeviceName);
            AddItem(changeDeviceNameModel);

            ConfigureMenuHost((host) =>
            {
                host.Title = Resources.Data_Transfer_Options;
                host.AddMenu("Hardware Options")
                    .AddMenu("Route Reading Options")
                    .AddMenu("Route Processing Options")
                    .AddMenuSeperator()
                    .AddMenu("Exit");
            });
        }

        void ChangeDeviceName()
        {
            // The dialog's Validate rejects an empty entry, and it starts with the current name
            // filled in.
            var name = textEntryDialogDisplayer.ShowOn(view, (textDlg) =>
            {
                textDlg.PasswordMaskEnabled = false;
                textDlg.Text = Resources.Handheld_Name;
                textDlg.Title = Resources.Enter_New_Handheld_Name;
                textDlg.Value = routeReadingSettings.DeviceName; // The initial value in the edit control
                textDlg.Validate = () => !string.IsNullOrEmpty(textDlg.Value);
            });
            // A null or empty result is treated as cancelled, and nothing is saved.
            if (!string.IsNullOrEmpty(name))
            {
                // The chained assignment gives the setting and the menu item the same new name.
                // Invalidate then redraws the page with it.
                changeDeviceNameModel.ValueString = routeReadingSettings.DeviceName = name;
                routeReadingSettings.Save();
                view.Invalidate();
            }
        }
    }
}
