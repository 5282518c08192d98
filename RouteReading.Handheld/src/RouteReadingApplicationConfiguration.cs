/*
 * Wires the route-reading handheld application into the IoC container. It maps view interfaces to
 * concrete forms and pages, and registers work-item result displays, search-result displays and
 * page presenters under string names. It also builds settings menus whose links to one another use
 * those same names. Six settings pages share MenuSelectionPagePresenter and differ only by name
 * and by the settings their OnCreation callbacks add. The Hardware Options page describes ORION
 * radio entries through a helper that queries firmware on a pool thread and refreshes the
 * presenter when the answer arrives, unless the presenter has been disposed by then.
 */
namespace CalvaVo.FieldSoftware.RouteReading
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using CalvaVo.FieldSoftware.Collections;
    using CalvaVo.FieldSoftware.IocContainer;
    using CalvaVo.FieldSoftware.Model;
    using CalvaVo.FieldSoftware.Native;
    using CalvaVo.FieldSoftware.Orion;
    using CalvaVo.FieldSoftware.Orion.TransceiverCommands;
    using CalvaVo.FieldSoftware.RouteReading.Model;
    using CalvaVo.FieldSoftware.RouteReading.Presenter;
    using CalvaVo.FieldSoftware.RouteReading.View;
    using CalvaVo.FieldSoftware.Shell;
    using CalvaVo.FieldSoftware.Shell.Model;
    using CalvaVo.FieldSoftware.Shell.Presenter;
    using CalvaVo.FieldSoftware.Shell.View;
    using CalvaVo.FieldSoftware.View;

    public class RouteReadingApplicationConfiguration : ConfigurationExpression
    {
        /// <summary>
        /// All registrations are made in this constructor, so creating an instance is what records
        /// them.
        /// </summary>
        public RouteReadingApplicationConfiguration()
        {
            // Both modules go in with Add under IModule and are told apart by name, unlike the
            // single Use mappings for views below.
            this.For<IModule>().Add<InternalMessageReciever>().Named("InternalMessageReceiver");
            this.For<IModule>().Add<RouteReading.Native.MemoryStickWatcher>().Named("MemoryStickWatcher");

            // Each Use line maps one view interface to the concrete page or form the container
            // builds for it.
            this.For<IPinEntryPage>().Use<PinEntryPage>();
            this.For<IAccountPage>().Use<AccountPage>();
            this.For<IBeaconPairingPage>().Use<BeaconPairingPage>();
            this.For<ILoadUnloadPage>().Use<LoadUnloadPage>();
            this.For<ITextEntryDirectionPage>().Use<TextEntryDirectionPage>();
            this.For<IVersaProbeQuickReadPage>().Use<VersaProbeQuickReadView>();
            this.For<IConfigureDisplayFieldsPage>().Use<ConfigureDisplayFieldsPage>();
            this.For<IDisplayFieldFontSizeSelectionPage>().Use<DisplayFieldFontSizeSelectionPage>();

            // Every MenuSelectionPage the container creates gets a renderer for
            // DetailedMenuWithValueModel items attached before it is handed out, so menus holding
            // that model type can draw them.
            this.For<IMenuSelectionPage>().Use<CalvaVo.FieldSoftware.View.MenuSelectionPage>().OnCreation(instance =>
                instance.AddRenderer(typeof(DetailedMenuWithValueModel), new DetailedMenuWithValueModelRenderer()));

            this.For<IEditMessageForm>().Use<EditMessageForm>();
            this.For<IStatusIndicatorForm>().Use<StatusIndicatorForm>();
            this.For<RouteReading.View.ISavedSearchForm>().Use<RouteReading.View.SavedSearchForm>();
            this.For<IExceptionProcessingForm>().Use<ExceptionProcessingForm>();
            this.For<IMessagingForm>().Use<MessagingForm>();
            this.For<ISearchCriteriaForm>().Use<SearchCriteriaForm>();
            this.For<ISelectRouteForm>().Use<SelectRouteForm>();
            this.For<ISearchResultsGridForm>().Use<SearchResultsGridForm>();
            this.For<ISearchResultListForm>().Use<SearchResultListForm>();
            this.For<ISearchResultsPagedForm>().Use<SearchResultsPaged>();
            this.For<IWorkItemsForm>().Use<WorkItemsForm>();

            this.For<CalvaVo.FieldSoftware.View.IExtendedStatusForm>().Use<CalvaVo.FieldSoftware.View.ExtendedStatusForm>();
            this.For<RouteReading.View.IGPSLocationWorkItemForm>().Use<RouteReading.View.GPSLocationWorkItemForm>();
            this.For<IEndpointInformationWorkItemForm>().Use<EndpointInformationWorkItemForm>();
            this.For<RouteReading.View.IGPSLocationWorkItemForm>().Use<RouteReading.View.GPSLocationWorkItemForm>();
            this.For<IFlowRateStudyResultsForm>().Use<FlowRateStudyResultsForm>();
            this.For<IHistoricalDataSummaryForm>().Use<HistoricalDataSummaryForm>();

            this.For<IViewDisplayFieldsForm>().Use<ViewDisplayFieldsForm>();

            this.For<IProgressForm>().Use<ProgressForm>();

            // The route's ORION ME radio (the one its connector opened) for the work items.
            this.For<IOrionMeRFCommunications>().Use(context => new OrionMeRFCommunications(context.GetInstance<Cache<CacheKey, object>>().Get<ITransceiverProtocol>(AmrTechnologyType.OrionMe.ToString())));

            // Each work-item result display is registered under IWorkItemResultDisplay with its
            // own name; some are presenter types, others ActionWorkItemResultDisplay lambdas.
            this.For<IWorkItemResultDisplay>().Use<ExtendedStatusDisplay>().Named("Extended Status");

            // The lambda receives the view, the service and a model. It prepends the resource
            // prefix to the service's firmware version and shows the text in an OK-only dialog on
            // that view, resolving the dialog displayer each time the action runs.
            this.For<IWorkItemResultDisplay>().Add(context => new ActionWorkItemResultDisplay((view, service, model) =>
                    context.GetInstance<ITextDialogDisplayer>().ShowOn(view, Handheld.Properties.Resources.Endpoint_reports_version + service.FirmwareVersion
                        , Handheld.Properties.Resources.Firmware_Version, TextDialogButtons.OK))).Named("Firmware Version");

            // Same pattern as the firmware display; the service's flow rate study start time is
            // converted to local time before it is appended to the message.
            this.For<IWorkItemResultDisplay>().Add(
                context =>
                    new ActionWorkItemResultDisplay(
                        (view, service, model) =>
                            context.GetInstance<ITextDialogDisplayer>().ShowOn(view,
                                Handheld.Properties.Resources.Flow_rate_study_started_on + service.FlowRateStudyStartedOn.Value.ToLocalTime(), Handheld.Properties.Resources.Start_Flow_Rate_Study,
                                TextDialogButtons.OK))).Named("Start Flow Rate Study");

            this.For<IWorkItemResultDisplay>().Use<EndpointInformationWorkItemFormPresenter>().Named("Endpoint Configuration");

            this.For<IWorkItemResultDisplay>().Use<FlowRateStudyResultsFormPresenter>().Named("Flow Rate Study Results");
            this.For<IWorkItemResultDisplay>().Use<GPSLocationWorkItemFormPresenter>().Named("Endpoint Location");

            // Interval and daily historical data both resolve to
            // HistoricalDataSummaryFormPresenter; only the registration name differs.
            this.For<IWorkItemResultDisplay>().Use<HistoricalDataSummaryFormPresenter>().Named("Historical Interval Data");
            this.For<IWorkItemResultDisplay>().Use<HistoricalDataSummaryFormPresenter>().Named("Historical Daily Data");

            // Three layouts for search results, told apart by the names Grid, List and Paged.
            this.For<ISearchResultsDisplay>().Add<SearchResultGridFormPresenter>().Named("Grid");
            this.For<ISearchResultsDisplay>().Add<SearchResultListFormPresenter>().Named("List");
            this.For<ISearchResultsDisplay>().Add<SearchResultPagedFormPresenter>().Named("Paged");

            // Page presenters are registered under display names, and the AddMenu strings in the
            // menu hosts below use these same names. For example, "Route Reading Options" is both
            // a registration name and a menu entry on Hardware Options.
            this.For<IPagePresenter>().Add<RouteReadingMainPagePresenter>().Named("RouteReadingMain");
            this.For<IPagePresenter>().Add<RouteFileManagementPagePresenter>().Named("Route File Management");
            this.For<IPagePresenter>().Add<RouteReadingSettingsPagePresenter>().Named("RouteReadingSettings");
            this.For<IPagePresenter>().Add<BeaconPairingPagePresenter>().Named("Configure Data Synchronization");
            this.For<IPagePresenter>().Add<TransferOptionsPagePresenter>().Named("Data Transfer Options");
            
            // On Hardware Options, device entries of type "ORION ME" or "ORION CE" get their
            // description from GetRadioFirmwareVerion. The menu host adds links to three other
            // options pages, a separator and Exit.
            this.For<IPagePresenter>().Add<DeviceSettingsPagePresenter>().Named("Hardware Options")
                .OnCreation(instance => instance
                    .AddTypeFormatter("ORION ME", GetRadioFirmwareVerion)
                    .AddTypeFormatter("ORION CE", GetRadioFirmwareVerion)
                    .ConfigureMenuHost(host => host.AddMenu("Route Reading Options")
                        .AddMenu("Route Processing Options").AddMenu("Data Transfer Options").AddMenuSeperator().AddMenu("Exit")));

            this.For<IPagePresenter>().Add<MenuSelectionPagePresenter>()
                .Named("Route Reading Options").OnCreation(instance =>
            {
                // Quick key tap counts are stored as 1 or 2. The list is built once per page
                // instance and captured by the selection lambdas below.
                var quickKeyOptions = new List<FieldItem<int>>();
                quickKeyOptions.Add(new FieldItem<int>(1, Handheld.Properties.Resources.Single_Tap));
                quickKeyOptions.Add(new FieldItem<int>(2, Handheld.Properties.Resources.Double_Tap));

                // AddSelectionSetting takes the setting key, a label, a description, an options
                // provider, a mapper from the stored value to an option and a mapper back to text.
                // For example, stored "2" becomes 2 through ToInt32 and selects Double Tap, and
                // choosing Single Tap stores "1". A stored value that matches no option yields
                // FirstOrDefault's default.
                instance.AddMenu("Comment Display Options", Handheld.Properties.Resources.Select_which_comments_will_be_shown_on_the_account_screen)
                        .AddMenu("Display Field Options", Handheld.Properties.Resources.Customize_display_fields_and_sort_order)
                        .AddSelectionSetting("QuickKeyTapCount", Handheld.Properties.Resources.Quick_Keys, "", () => quickKeyOptions,
                                                                                    value => quickKeyOptions.FirstOrDefault(item => item.Value == value.ToInt32()), value => value.Value.ToString())
                        .AddMenu("Reading Entry Directions", Handheld.Properties.Resources.Customize_entry_direction_for_each_service_type)
                        .AddBooleanSetting("ShowIndexReadingForGas", Handheld.Properties.Resources.Show_Gas_Index_Readings, Handheld.Properties.Resources.Display_gas_reading_without_subcounts)
                        .AddBooleanSetting("DisplayRouteCompleteDialog", Handheld.Properties.Resources.Show_Route_Complete_Messages, Handheld.Properties.Resources.Display_an_notification_when_a_route_is_complete)
                        .ConfigureMenuHost(host => 
                        {
                            host.Title = Handheld.Properties.Resources.Route_Reading_Options;
                            host.AddMenu("Hardware Options").AddMenu("Route Processing Options").AddMenu("Data Transfer Options").AddMenuSeperator().AddMenu("Exit");
                        });
            });

            // Four boolean settings, each stored under the key string given first; the menu host
            // links on to the display field and entry direction pages.
            this.For<IPagePresenter>().Add<MenuSelectionPagePresenter>()
                .Named("Comment Display Options").OnCreation(instance =>
                instance.AddBooleanSetting("ShowAlertCode", Handheld.Properties.Resources.Auto_Display_Alert_Code, Handheld.Properties.Resources.Displays_in_popup_when_nagivating_to_account)
                        .AddBooleanSetting("ShowToReaderMessage", Handheld.Properties.Resources.Auto_Display_To_Reader_Message, Handheld.Properties.Resources.Displays_in_popup_when_nagivating_to_account)
                        .AddBooleanSetting("ShowNoUsage", Handheld.Properties.Resources.Display_No_Usage_Alert_Dialog, Handheld.Properties.Resources.Displays_a_popup_when_manual_reading_is_entered_with_no_usage)
                        .AddBooleanSetting("ShowReverseFlow", Handheld.Properties.Resources.Display_Reverse_Flow_AlertDialog, Handheld.Properties.Resources.Displays_a_popup_when_manual_reading_is_entered_with_reverse_flow)
                        .ConfigureMenuHost(host =>
                        {
                            host.Title = Handheld.Properties.Resources.Comment_Display_Options;
                            host.AddMenu("Display Field Options").AddMenu("Reading Entry Directions").AddMenuSeperator().AddMenu("Exit");
                        }));

            this.For<IPagePresenter>().Add<DisplayFieldOptionsPagePresenter>().Named("Display Field Options");
            this.For<IPagePresenter>().Add<DisplayFieldFontSizeSelectionPagePresenter>().Named("Display Field Font Size");
            this.For<IPagePresenter>().Add<TextEntryDirectionPagePresenter>().Named("Reading Entry Directions");
            this.For<IPagePresenter>().Add<ConfigureDisplayFieldsPagePresenter>().Named("Customize Display Fields");

            // This OnCreation also takes the container context, because the circle entries come
            // from a TestCircleLoader resolved when the page is built rather than from a fixed
            // list.
            this.For<IPagePresenter>().Add<MenuSelectionPagePresenter>()
                .Named("Configure Test Circles").OnCreation((context, instance) =>
                {
                    // The loader resolved once here is captured by every toggle callback below, so
                    // saves go through the same loader that supplied Loaded.
                    var testCircles = context.GetInstance<TestCircleLoader>();

                    // One boolean setting is added per loaded circle, and a circle whose Active is
                    // null starts unchecked through GetValueOrDefault. An empty Loaded leaves only
                    // the menu host links.
                    foreach (var testCircle in testCircles.Loaded)
                    {
                        // The loop variable is copied so each toggle callback captures its own
                        // circle. Under older C# rules a foreach variable is shared across
                        // iterations, and every callback would then see the last circle.
                        var circle = testCircle;
                        instance.AddBooleanSetting(testCircle.Description, "", testCircle.Active.GetValueOrDefault(), viewModel =>
                        {
                            // The in-memory circle is updated first, then the same flag is
                            // persisted by Code; GetValueOrDefault turns the nullable into the
                            // plain bool passed to Save.
                            circle.Active = viewModel.Value;
                            testCircles.Save(circle.Code, circle.Active.GetValueOrDefault());
                        });
                    }

                    instance.ConfigureMenuHost(host =>
                    {
                        host.Title = Handheld.Properties.Resources.Configure_Test_Circles;
                        host.AddMenu("Hardware Options").AddMenu("Route Reading Options").AddMenu("Route Processing Options").AddMenuSeperator().AddMenu("Exit");
                    });
                });

            this.For<IPagePresenter>().Add<MenuSelectionPagePresenter>()
                .Named("Configure Gas Drive Circles").OnCreation((context, instance) =>
                {
                    // Same pattern as the test circles, but saves are keyed by ID instead of Code.
                    var gasDriveCircles = context.GetInstance<GasDriveCircleLoader>();

                    foreach (var circle in gasDriveCircles.Loaded)
                    {
                        // A per-iteration copy for the callback. The label and initial value use
                        // circle directly, because they are read at once while the setting is
                        // added.
                        var driveCircle = circle;

                        instance.AddBooleanSetting(circle.Description, "", circle.Active.GetValueOrDefault(), viewModel =>
                        {
                            driveCircle.Active = viewModel.Value;
                            gasDriveCircles.Save(driveCircle.ID, driveCircle.Active.GetValueOrDefault());
                        });
                    }

                    instance.ConfigureMenuHost(host =>
                    {
                        host.Title = Handheld.Properties.Resources.Configure_Gas_Drive_Circles;
                        host.AddMenu("Hardware Options").AddMenu("Route Reading Options")
                            .AddMenu("Route Processing Options").AddMenuSeperator().AddMenu("Exit");
                    });
                });

            this.For<IPagePresenter>().Add<MenuSelectionPagePresenter>()
                .Named("Route Processing Options").OnCreation(instance =>
                {
                    // Skipped-account modes are stored as 0 to 3, from disabled up to requiring a
                    // reader code.
                    var skippedOptions = new List<FieldItem<int>>();
                    skippedOptions.Add(new FieldItem<int>(0, Handheld.Properties.Resources.Disabled));
                    skippedOptions.Add(new FieldItem<int>(1, Handheld.Properties.Resources.Requires_No_Code));
                    skippedOptions.Add(new FieldItem<int>(2, Handheld.Properties.Resources.Requires_Trouble_Code));
                    skippedOptions.Add(new FieldItem<int>(3, Handheld.Properties.Resources.Requires_Reader_Code));

                    // Route start hot key modes: 0 for start of route, 1 for start of file.
                    var routeStartOptions = new List<FieldItem<int>>();
                    routeStartOptions.Add(new FieldItem<int>(0, Handheld.Properties.Resources.Start_of_Route));
                    routeStartOptions.Add(new FieldItem<int>(1, Handheld.Properties.Resources.Start_of_File));



                    // High/Low Options is added through AddMenuPasswordRequired rather than
                    // AddMenu; its name matches the page registered just below.
                    instance.AddMenuPasswordRequired("High/Low Options", Handheld.Properties.Resources.Open_to_coustomize_high_low).AddBooleanSetting("ShowRouteBoundaryAlert", Handheld.Properties.Resources.Route_Boundary_Alerts, Handheld.Properties.Resources.Display_alert_when_navigating_between_routes)
                     .AddBooleanSetting("CanMarkRoutesComplete", Handheld.Properties.Resources.Allow_Manual_Route_Complete, Handheld.Properties.Resources.Allow_route_to_be_marked_as_complete)
                     .AddSelectionSetting("Skipped", Handheld.Properties.Resources.Skipped_Options, Handheld.Properties.Resources.Choose_mode_for_skipped_accounts, () => skippedOptions,
                    value => skippedOptions.FirstOrDefault(item => item.Value == value.ToInt32()), value => value.Value.ToString())
                    .AddSelectionSetting("RouteStartMode", Handheld.Properties.Resources.Route_Start_Options, Handheld.Properties.Resources.Choose_mode_for_route_start_hot_key, () => routeStartOptions,
                    value => routeStartOptions.FirstOrDefault(item => item.Value == value.ToInt32()), value => value.Value.ToString())
                    .ConfigureMenuHost(host =>
                    {
                        host.Title = Handheld.Properties.Resources.Route_Processing_Options;
                        host.AddMenu("Hardware Options").AddMenu("Route Reading Options")
                            .AddMenu("Data Transfer Options").AddMenuSeperator()
                            .AddMenu("Exit");
                    });
                });

            // Unlike the other options pages, this menu host offers only Exit and no links to
            // sibling pages.
            this.For<IPagePresenter>().Add<MenuSelectionPagePresenter>()
                .Named("High/Low Options").OnCreation(instance =>
                {
                    // Manual entry exception actions: 0 accepts the reading, 1 requires
                    // confirmation, 2 requires re-entry.
                    var manualEntryProcessingOptions = new List<FieldItem<int>>();
                    manualEntryProcessingOptions.Add(new FieldItem<int>(0, Handheld.Properties.Resources.Accept_Reading));
                    manualEntryProcessingOptions.Add(new FieldItem<int>(1, Handheld.Properties.Resources.Requires_Confirmation));
                    manualEntryProcessingOptions.Add(new FieldItem<int>(2, Handheld.Properties.Resources.Requires_Reentry));

                    // The selection mapping works as elsewhere, so a stored "1" resolves to
                    // Requires Confirmation.
                    instance.AddBooleanSetting("AdvanceOnHighLow", Handheld.Properties.Resources.Advance_on_High_Low, Handheld.Properties.Resources.Continue_past_accounts_with_high_or_low_reading_in_auto_mode)
                    .AddBooleanSetting("BeepOnHighLow", Handheld.Properties.Resources.Beep_on_High_Low, Handheld.Properties.Resources.Make_audible_beep_when_a_high_or_low_is_encountered)
                    .AddBooleanSetting("ShowHighLowValues", Handheld.Properties.Resources.Show_High_Low_Values, Handheld.Properties.Resources.Allow_the_user_to_view_the_high_low_values)
                    .AddBooleanSetting("HighLowInclusive", Handheld.Properties.Resources.High_Low_Inclusive, Handheld.Properties.Resources.Signal_high_or_low_when_captured_value_equals_limit)            
                    .AddSelectionSetting("ManualEntryExceptionProcessing", Handheld.Properties.Resources.Manual_Entry_Exception_Processing, Handheld.Properties.Resources.Select_required_action_for_manual_read_exception, () => manualEntryProcessingOptions,
                    value => manualEntryProcessingOptions.FirstOrDefault(item => item.Value == value.ToInt32()), value => value.Value.ToString()).AddBooleanSetting("ShowPreviousRead",  Handheld.Properties.Resources.Show_Previous_Read, Handheld.Properties.Resources.Displays_the_most_recent_RDMS_reading);
                        instance.ConfigureMenuHost(host =>
                    {
                        host.Title = Handheld.Properties.Resources.High_Low_Options;
                        host.AddMenu("Exit");
                    });
                });

            // The PIN entry presenter is registered as "Read Route", and the account presenter as
            // "Paged Services".
            this.For<IPagePresenter>().Add<PinEntryPagePresenter>().Named("Read Route");
            this.For<IPagePresenter>().Add<AccountPagePresenter>().Named("Paged Services");
            this.For<IPagePresenter>().Add<LoadUnloadPagePresenter>().Named("Data Synchronization");
            this.For<IPagePresenter>().Add<VersaProbeQuickReadPresenter>().Named("Versa Probe Quick Read");
            
            this.For<IPagePresenter>().Add<UnarchiveRoutePagePresenter>().Named("Unarchive Previous Unload");

            // Registered as a singleton, so every resolution of the search criteria view model
            // gets the same instance and its state.
            this.For<SearchCriteriaFormViewModel>().Use<SearchCriteriaFormViewModel>().Singleton();
        }

        /// <summary>
        /// Type formatter for ORION device menu items. It sets item.Description right away, either
        /// to a querying message or to empty. When it starts a query, the final text arrives later
        /// from a pool thread.
        /// </summary>
        private static void GetRadioFirmwareVerion(DeviceMenuModel item, DeviceSettingsPagePresenter pres )
        {
            // The device manager is resolved from the global container using the device's Type
            // value as the name.
            var deviceManger = Container.Instance.GetInstance<IDeviceManager>(item.Device["Type"]);
            var DeviceType = item.Device["Type"];
            var port = item.Device["Port"];

            // Reduced, the test means: on a Ranger3, query unless the device is an ORION CE on a
            // port other than COM7. ORION ME on COM4 or ORION CE on COM7 is queried, ORION CE on
            // COM5 gets an empty description, and nothing is queried off a Ranger3.
            if (SafeNativeMethods.IsRanger3() && !(SafeNativeMethods.IsRanger3() && DeviceType == "ORION CE" && port != "COM7"))
            {
                // Placeholder text shown until the background query finishes.
                item.Description = Handheld.Properties.Resources.Querying_Version;

                // The query runs on a pool thread, so this method returns at once and connecting
                // to the radio does not hold up the caller.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        // Connects only when needed; if Connect leaves the manager disconnected,
                        // versionText stays null and the fallback text is shown.
                        if (!deviceManger.IsConnected)
                        {
                            deviceManger.Connect();
                        }

                        // versionText is read after Execute returns, so only a value set by then
                        // reaches the description.
                        string versionText = null;
                        if (deviceManger.IsConnected)
                        {
                            //get radio firmware version
                            deviceManger.Execute(new TransceiverCommand(protocol =>
                            {
                                var transceiverVersionCommand = new TransceiverVersionCommand(protocol);

                                TransceiverFirmwareVersionReceivedPacket version =
                                    transceiverVersionCommand.GetVersion();

                                // The major version is cast to char and shown as that character,
                                // the minor as a decimal number; a major of 66 and a minor of 3
                                // give "B.3".
                                versionText = ((char)version.MajorVersion) + "." + version.MinorVersion.ToString();
                                // Only an ORION ME on COM4 also reports the RF version, appended
                                // after a comma, giving text such as "B.3, C.1".
                                if (DeviceType == "ORION ME" && port == "COM4")
                                {
                                    version = transceiverVersionCommand.GetRFVersion();
                                    versionText += ", " + ((char)version.MajorVersion) + "." + version.MinorVersion.ToString();
                                }

                            }));
                        }

                        // The presenter may be closed by the time the query returns; the Disposed
                        // check keeps the callback from updating or refreshing it then.
                        if (!pres.Disposed)
                        {
                            item.Description = (versionText ?? Handheld.Properties.Resources.Unable_to_determine_version);
                            pres.Refersh();
                        }
                    }
                    catch
                    {
                        // Any exception, whether from connecting or from the version commands,
                        // ends in the same fallback text, again only while the presenter is alive.
                        if (!pres.Disposed)
                        {
                            item.Description = Handheld.Properties.Resources.Unable_to_determine_version;
                            pres.Refersh();
                        }
                    }
                });
            }
            else
            {
                // Without a query, the description is set to empty rather than left at an earlier
                // value.
                item.Description = string.Empty;
            }
        }

        /// <summary>
        /// Wraps a delegate so a block of protocol calls can be passed to IDeviceManager.Execute as
        /// a command object; Execute hands the protocol straight to that delegate.
        /// </summary>
        public class TransceiverCommand
        {
            public TransceiverCommand(Action<ITransceiverProtocol> executeAction)
            {
                this.executeAction = executeAction;
            }

            public void Execute(ITransceiverProtocol protocol)
            {
                this.executeAction(protocol);
            }

            /// <summary>
            /// Set once in the constructor; a null delegate would fail only when Execute is called.
            /// </summary>
            private Action<ITransceiverProtocol> executeAction;
        }
    }
}
