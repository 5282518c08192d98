/*
 * Drives the page where a reader moves through services, enters or clears readings, skips or
 * bookmarks accounts and opens related dialogs. The constructor binds keys, copies the active
 * devices, builds the view model from the service manager's current service and subscribes to
 * service manager, mediator and view events. Attach then adds the menus and title icons, and
 * DisposeManaged undoes both. Navigation steps through serviceManager.Next or Previous and ends in
 * UpdateViewModel, usually behind the discard check. State is shared through model (current
 * service, typed Read, popup flag) and view.ProcessingManualException, which holds an entry back
 * for high/low confirmation. Changes are stored as column/value pairs passed to
 * DataService.ExecuteUpdate.
 */
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Messages;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Native;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Presenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Security;
using System.Security.Principal;
using CalvaVo.FieldSoftware.Model;
using System.Text;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public partial class AccountPagePresenter : BasePresenter, IPagePresenter
    {
        private IAccountPage view;

        /// <summary>
        /// This and the other Func fields are factories: each call creates a fresh dialog
        /// presenter, and the calling handler wraps it in a using block so it is disposed as soon
        /// as its Display call returns.
        /// </summary>
        private Func<EditMessageFormPresenter> editMessagePresenter;

        private Func<ExceptionProcessingFormPresenter> exceptionProcessingPresenter;

        private IIdentity identity;

        private IMediator mediator;

        private Func<MessagingFormPresenter> messageFormPresenter;

        private Func<ProgressFormPresenter> progressFormPresenter;

        private Func<SearchCriteriaFormPresenter> searchCriteriaPresenter;

        private ISelectionDialogDisplayer selectionDialogDisplayer;

        private Func<SelectRouteFormPresenter> selectRouteFormPresenter;

        private IServiceManager serviceManager;

        /// <summary>
        /// Typed settings read by many handlers. NavigationMode, SkippedMode,
        /// ManualEntryExceptionProcessing and the high/low flags choose which branch a handler
        /// takes, and OnChangeNavigationMode writes and saves NavigationMode.
        /// </summary>
        private RouteReadingSettings settings;

        private Func<IStatusIndicatorForm> statusIndicatorList;

        private ITextDialogDisplayer textDialogDisplayer;

        private Func<WorkItemsFormPresenter> workItemPresenter;

        private Func<ViewDisplayFieldsFormPresenter> viewDisplayFieldsPresneter;

        private readonly ISoundPlayer soundPlayer;

        /// <summary>
        /// Untyped key/value settings store; here only the Page.IsStandAlone entry is written,
        /// around the quick-read page change.
        /// </summary>
        private Settings rawSettings;

        private readonly ICursorChanger cursorChanger;

        /// <summary>
        /// Copy of the active device list, taken once in the constructor. UpdateTitleIcons reads
        /// each device's IsBeingUsed and IsAlive from these same objects whenever the AMR state
        /// changes.
        /// </summary>
        private IList<DeviceConfiguration> deviceConfigs;

        private DisplayFieldTransformer displayFieldTransformer;

        private readonly IEnumerable<GasDriveCircle> gasDriveCircles;

        /// <summary>
        /// Menu host received in Attach; it is null before Attach and is set to null again in
        /// DisposeManaged.
        /// </summary>
        private IMenuHost host;

        /// <summary>
        /// View model bound as the view's DataContext. It holds the current service, the typed Read
        /// text and the flags the handlers toggle, such as IsDisplayingPopup and ThresholdsVisible.
        /// </summary>
        private AccountPageViewModel model;

        /// <summary>
        /// First active device whose technology is Touch, or null when no such device is active.
        /// </summary>
        private DeviceConfiguration probeDevice;

        /// <summary>
        /// An active non-Touch device whose PortName equals the probe's. It stays null when there
        /// is no probe or no such device.
        /// </summary>
        private DeviceConfiguration deviceCollidingWithProbe;

        public AccountPagePresenter(IAccountPage view, Cache<CacheKey, object> cache, Func<EditMessageFormPresenter> editMessagePresenter, Func<ExceptionProcessingFormPresenter> exceptionProcessingPresenter, IIdentity identity, IMediator mediator, Func<MessagingFormPresenter> messageFormPresenter, ISelectionDialogDisplayer selectionDialogDisplayer, Func<ProgressFormPresenter> progressFormPresenter, Func<SearchCriteriaFormPresenter> searchCriteriaPresenter, Func<SelectRouteFormPresenter> selectRouteFormPresenter, RouteReadingSettings settings, Settings rawSettings, Func<IStatusIndicatorForm> statusIndicatorList, ITextDialogDisplayer textDialogDisplayer, Func<WorkItemsFormPresenter> workItemPresenter, IEnumerable<GasDriveCircle> gasDriveCircles, IEnumerable<TestCircle> testCircles, Func<ViewDisplayFieldsFormPresenter> viewDisplayFieldsPresneter, ISoundPlayer soundPlayer, ICursorChanger cursorChanger)
        {
            this.view = view;
            this.mediator = mediator;
            this.serviceManager = cache.Get<IServiceManager>();
            this.identity = identity;
            this.exceptionProcessingPresenter = exceptionProcessingPresenter;
            this.gasDriveCircles = gasDriveCircles;
            this.messageFormPresenter = messageFormPresenter;
            this.progressFormPresenter = progressFormPresenter;
            this.searchCriteriaPresenter = searchCriteriaPresenter;
            this.workItemPresenter = workItemPresenter;
            this.settings = settings;
            this.rawSettings = rawSettings;
            this.editMessagePresenter = editMessagePresenter;
            this.statusIndicatorList = statusIndicatorList;
            this.textDialogDisplayer = textDialogDisplayer;
            this.selectRouteFormPresenter = selectRouteFormPresenter;
            this.searchCriteriaPresenter = searchCriteriaPresenter;
            this.viewDisplayFieldsPresneter = viewDisplayFieldsPresneter;
            this.selectionDialogDisplayer = selectionDialogDisplayer;
            this.soundPlayer = soundPlayer;
            this.cursorChanger = cursorChanger;
            // Each command gets a punctuation key whose character depends on whether IsRanger3
            // returns true. It also gets a letter pair registered through the quickKeyTapCount
            // overload, and both bindings run the same handler.
            bool isRanger3 = SafeNativeMethods.IsRanger3();
            int quickKeyTapCount = settings.QuickKeyTapCount;
            view.AddKeyHandler(KeyHandlerType.Alpha, () => ShowComments(MessageCodeType.Information), new char[] { isRanger3 ? ']' : '?' });
            view.AddKeyHandler(KeyHandlerType.Alpha, () => ShowComments(MessageCodeType.Information), quickKeyTapCount, new char[] { 'R', 'r' });
            view.AddKeyHandler(KeyHandlerType.Alpha, () => ShowComments(MessageCodeType.Maintenance), new char[] { isRanger3 ? '>' : ':' });
            view.AddKeyHandler(KeyHandlerType.Alpha, () => ShowComments(MessageCodeType.Maintenance), quickKeyTapCount, new char[] { 'T', 't' });
            view.AddKeyHandler(KeyHandlerType.Alpha, () => ShowComments(null), new char[] { isRanger3 ? '~' : '#' });
            view.AddKeyHandler(KeyHandlerType.Alpha, () => ShowComments(null), quickKeyTapCount, new char[] { 'O', 'o' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnNextService, quickKeyTapCount, new char[] { 'N', 'n' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnPreviousService, quickKeyTapCount, new char[] { 'P', 'p' });
            view.AddKeyHandler(KeyHandlerType.Alpha, () => OnViewStatusIndicators(this, EventArgs.Empty), new char[] { isRanger3 ? '@' : '"' });
            // Clear reading is registered as a Digit handler rather than an Alpha one, bound to
            // three characters and with no tap count.
            view.AddKeyHandler(KeyHandlerType.Digit, OnClearReading, new char[] { 'u', 'Ð', 'Ë' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnSearch, new char[] { isRanger3 ? '<' : ',' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnSearch, quickKeyTapCount, new char[] { 'S', 's' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnBookmarkService, new char[] { isRanger3 ? '*' : '/' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnBookmarkService, quickKeyTapCount, new char[] { 'B', 'b' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnNextUnreadService, new char[] { isRanger3 ? '?' : ';' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnNextUnreadService, quickKeyTapCount, new char[] { 'U', 'u' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnManualReadOverride, new char[] { isRanger3 ? '&' : '@' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnManualReadOverride, quickKeyTapCount, new char[] { 'M', 'm' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnChangeReadingDirection, new char[] { isRanger3 ? '%' : '=' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnChangeReadingDirection, quickKeyTapCount, new char[] { 'D', 'd' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnNextSkippedService, quickKeyTapCount, new char[] { 'W', 'w' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnNextSkippedService, new char[] { isRanger3 ? ':' : '[' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnNextBookmarkedService, quickKeyTapCount, new char[] { 'C', 'c' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnNextBookmarkedService, new char[] { isRanger3 ? '=' : '*' });
            // Opening the settings page goes through the mediator as a ChangePage message rather
            // than through a local handler.
            view.AddKeyHandler(KeyHandlerType.Alpha, () => mediator.Publish(new ChangePage("RouteReadingSettings")), quickKeyTapCount, new char[] { 'K', 'k' });
            view.AddKeyHandler(KeyHandlerType.Alpha, () => mediator.Publish(new ChangePage("RouteReadingSettings")), new char[] { isRanger3 ? '$' : '_' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnViewHighLow, quickKeyTapCount, new char[] { 'H', 'h' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnViewHighLow, new char[] { isRanger3 ? '!' : '\'' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnViewProgress, quickKeyTapCount, new char[] { 'Q', 'q' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnViewProgress, new char[] { isRanger3 ? '[' : '\\' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnChangeNavigationMode, quickKeyTapCount, new char[] { 'A', 'a' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnSkipped, quickKeyTapCount, new char[] { 'Z', 'z' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnSkipped, new char[] { isRanger3 ? '"' : '>' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnRouteStart, quickKeyTapCount, new char[] { 'f', 'F' });
            view.AddKeyHandler(KeyHandlerType.Alpha, OnRouteStart, new char[] { isRanger3 ? ')' : '(' });
            this.displayFieldTransformer = new DisplayFieldTransformer(this.settings, serviceManager.DataService, gasDriveCircles, testCircles);
            this.view.DisplayFieldFontSize = this.settings.DisplayFieldFontSize;
            // ToList copies the active devices, so the probe search and the title icons work on
            // one fixed list.
            deviceConfigs = serviceManager.ActiveDevices.ToList();
            probeDevice = deviceConfigs.FirstOrDefault(item => item.CommunicationTechnology == AmrTechnologyType.Touch);
            if (probeDevice != null)
            {
                // This search queries serviceManager.ActiveDevices again rather than the copied
                // list, and it matches ports by ordinal string equality, under which two null port
                // names also count as equal.
                deviceCollidingWithProbe = serviceManager.ActiveDevices.FirstOrDefault(item => item.CommunicationTechnology != AmrTechnologyType.Touch && String.Equals(item.PortName, probeDevice.PortName));
            }
            // model is read right after this call, so the view model has to be built from the
            // current service before it gets the view as synchronizer and is bound as DataContext.
            UpdateViewModel(serviceManager.Current);
            model.Synchronizer = view;
            view.DataContext = model;
            // The reverse indicator is shown while Direction is false, and
            // OnChangeReadingDirection keeps it in step whenever Direction flips.
            view.ReverseDirectionalIndicatorVisible = !serviceManager.Direction;
            // Each subscription here is removed again in DisposeManaged. A subscription added
            // without a matching removal would keep this presenter reachable from the service
            // manager after disposal.
            serviceManager.AmrStateChanged += OnServiceManagerAmrStateChanged;
            serviceManager.BoundaryChanged += OnServiceManagerBoundaryChanged;
            serviceManager.ServiceUpdated += OnServiceManagerServiceUpdated;
            serviceManager.UnknownReadingReceived += OnServiceManagerUnknownReadingReceived;
            mediator.Subscribe<ChangeDisplayedService>(OnChangeDisplayedService);
            view.ChangeCulture(Resources.Culture);
            view.Next += OnNext;
            view.ManualReadEntered += OnManualReadEntered;
            view.Previous += OnPrevious;
            view.ViewAllDisplayFields += OnViewAllDisplayFields;
            view.ViewCodes += OnViewCodes;
            view.ViewException += OnViewException;
            view.ViewWorkItems += OnViewWorkItems;
            view.ViewStatusIndicators += OnViewStatusIndicators;
        }

        /// <summary>
        /// Runs the forward scan only after the discard check; if the reader declines to drop a
        /// typed reading, nothing moves.
        /// </summary>
        private void MoveNext(Func<Service, bool> predicate)
        {
            VerifyDiscardingEnteredReading(() => MoveNextWithoutDiscaringVerification(predicate));
        }

        /// <summary>
        /// Steps forward at least once and keeps stepping while predicate returns true, so
        /// predicate names the services to pass over. The loop also stops on returning to the
        /// starting service, so when every service matches it ends on the start after a full lap.
        /// Example with the bookmark predicate: IsBookmarked null gives !null = null, then ?? true
        /// = true, so the service is passed; IsBookmarked true gives false, and the scan stops
        /// there.
        /// </summary>
        private void MoveNextWithoutDiscaringVerification(Func<Service, bool> predicate)
        {
            // Boundary confirmations are off for the whole scan and are turned back on only after
            // the view model shows the service that was found.
            serviceManager.BoundaryConfirmationsEnabled = false;
            Service service = model.CurrentService;
            // The wait cursor covers the scan, which may call Next many times; ToggleCursor sends
            // each change through view.Invoke.
            ToggleCursor("WaitCursor");
            do
            {
                service = serviceManager.Next();
            } while (predicate(service) && service != model.CurrentService);
            ToggleCursor("Default");
            UpdateViewModel(service);
            serviceManager.BoundaryConfirmationsEnabled = true;
        }

        /// <summary>
        /// Mirror of MoveNext through serviceManager.Previous with the same stop rules: it steps at
        /// least once, passes over services for which predicate is true, and halts at the starting
        /// service after a full lap.
        /// </summary>
        private void MovePrevious(Func<Service, bool> predicate)
        {
            VerifyDiscardingEnteredReading(() =>
            {
                serviceManager.BoundaryConfirmationsEnabled = false;
                Service service = model.CurrentService;
                ToggleCursor("WaitCursor");
                do
                {
                    service = serviceManager.Previous();
                } while (predicate(service) && service != model.CurrentService);
                ToggleCursor("Default");
                UpdateViewModel(service);
                serviceManager.BoundaryConfirmationsEnabled = true;
            });
        }

        /// <summary>
        /// Toggles the bookmark, reading a null flag as false, so an unset service becomes
        /// bookmarked on the first press. Only the IsBookmarked column is written, and then the
        /// icons are redrawn from the service.
        /// </summary>
        private void OnBookmarkService()
        {
            Service service = model.CurrentService;
            model.CurrentService.IsBookmarked = !service.IsBookmarked.GetValueOrDefault();
            serviceManager.DataService.ExecuteUpdate("Service", model.CurrentService.Id, new[] { new KeyValuePair<string, object>("IsBookmarked", (bool)model.CurrentService.IsBookmarked) });
            UpdateReadIcons(model.CurrentService);
        }

        /// <summary>
        /// Serviced is set before the discard prompt, so the message counts as handled even when
        /// the reader keeps the typed reading and the displayed service does not change.
        /// </summary>
        private void OnChangeDisplayedService(ChangeDisplayedService msg)
        {
            msg.Serviced = true;

            VerifyDiscardingEnteredReading(() =>
            {
                // The service manager's Current is set to the loaded service as well, so the next
                // Next or Previous call starts from the requested service.
                Service service = serviceManager.DataService.GetService(msg.ServiceId);
                UpdateViewModel(service);
                serviceManager.Current = service;
            });
        }

        /// <summary>
        /// Only Manual and Uncompleted swap with each other; any other mode is left as it is, yet
        /// the title is refreshed and the settings saved either way.
        /// </summary>
        private void OnChangeNavigationMode()
        {
            if (settings.NavigationMode == NavigationMode.Manual)
            {
                settings.NavigationMode = NavigationMode.Uncompleted;
            }
            else if (settings.NavigationMode == NavigationMode.Uncompleted)
            {
                settings.NavigationMode = NavigationMode.Manual;
            }
            host.Title = Resources.ResourceManager.GetEnumString(settings.NavigationMode, Resources.Culture);
            settings.Save();
        }

        /// <summary>
        /// Direction flips only on Yes, and the indicator is then set from the new value.
        /// </summary>
        private void OnChangeReadingDirection()
        {
            if (textDialogDisplayer.ShowOn(view, Resources.Are_you_sure_you_want_to_switch_your_reading_direction, Resources.Switch_Reading_Direction, TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                serviceManager.Direction = !serviceManager.Direction;
                view.ReverseDirectionalIndicatorVisible = !serviceManager.Direction;
            }
        }

        /// <summary>
        /// Three outcomes. A held high/low entry or suppressed updates are rolled back with no
        /// prompt. A service with a captured reading or a skip is cleared through the service
        /// manager after a Yes. Otherwise only the typed Read text is emptied. Declining the prompt
        /// changes nothing.
        /// </summary>
        private void OnClearReading()
        {
            if (view.ProcessingManualException || model.SuppressServiceUpdates)
            {
                view.ProcessingManualException = false;
                model.ThresholdsVisible = false;
                model.RevertManualEntryData();
                UpdateViewModel(model.CurrentService);
            }
            else
            {
                // A set CapturedReadTechnology marks a stored reading; IsSkipped is compared with
                // true, so a null flag counts as not skipped.
                if (model.CurrentService.CapturedReadTechnology != null || model.CurrentService.IsSkipped == true)
                {
                    bool confirmed = textDialogDisplayer.ShowOn(view, string.Format(Resources.Are_you_sure_Want_to_Clear_Readings, model.CurrentService.AccountId), Resources.Clear_Reading_, TextDialogButtons.YesNo) == TextDialogResult.Yes;
                    if (confirmed)
                    {
                        model.HasDisplayedException = false;
                        serviceManager.ClearReading(model.CurrentService);
                        UpdateViewModel(model.CurrentService);
                        view.FocusReadingEntry();
                        return;
                    }
                }
                else
                {
                    model.Read = String.Empty;
                    return;
                }
            }
        }

        /// <summary>
        /// Handles a typed reading in one of three ways: a mismatched retry is rolled back, a first
        /// high or low entry is held for confirmation, and anything else is saved with its flags,
        /// counters and advance. A blank or whitespace-only Read is ignored.
        /// </summary>
        private void OnManualReadEntered(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(model.Read.NullableTrim()))
            {
                return;
            }

            // The old reading is kept because in retry-entry mode the held first entry sits in
            // Reading, and the re-entry must equal it. Example: 1500 is flagged high and Read is
            // cleared; the reader types 1550, previousReading 1500 differs, so the mismatch dialog
            // shows and the entry is rolled back. Typing 1500 instead passes and is saved.
            string previousReading = model.CurrentService.Reading;
            // The reading, the logger, the UTC capture time and the Manual technology are set on
            // the service before any check, so the high/low tests below read the new value.
            model.CurrentService.Reading = model.Read;
            model.CurrentService.LoggedBy = identity.Name;
            model.CurrentService.ReadingCapturedOn = DateTime.UtcNow;
            model.CurrentService.CapturedReadTechnology = AmrTechnologyType.Manual;

            // A mismatched re-entry is rolled back and redrawn from the stored service, and
            // nothing is written.
            if (view.ProcessingManualException && settings.ManualEntryExceptionProcessing == ManualEntryExceptionProcessing.RequiresRetryEntry && !String.Equals(previousReading, model.Read))
            {
                textDialogDisplayer.ShowOn(view, Resources.The_reentry_of_the_reading_does_not_match, Resources.Reentry_Mismatch);
                view.ProcessingManualException = false;
                model.ThresholdsVisible = false;
                model.RevertManualEntryData();
                UpdateViewModel(model.CurrentService);
                return;
            }

            // The high/low check runs only on the first pass, when no entry is held, and never in
            // Accept mode. A flagged entry stays on the service but nothing is written, and
            // ProcessingManualException marks it so the next submission skips this test.
            if (!view.ProcessingManualException && settings.ManualEntryExceptionProcessing != ManualEntryExceptionProcessing.Accept && (model.CurrentService.IsReadingHigh(settings.HighLowInclusive) || model.CurrentService.IsReadingLow(settings.HighLowInclusive)))
            {
                view.ProcessingManualException = true;
                UpdateReadIcons(model.CurrentService);
                // The high sound takes precedence; the low sound plays only when the reading is
                // not high.
                if (settings.BeepOnHighLow && model.CurrentService.IsReadingHigh(settings.HighLowInclusive))
                {
                    soundPlayer.Play("HighReadEncountered.wav");
                }
                else if (settings.BeepOnHighLow && model.CurrentService.IsReadingLow(settings.HighLowInclusive))
                {
                    soundPlayer.Play("LowReadEncountered.wav");
                }

                // Only retry-entry mode empties Read, which forces the value to be typed again. In
                // the other non-Accept modes the reader can submit the held entry as it stands,
                // and it is saved on that second pass.
                if (settings.ManualEntryExceptionProcessing == ManualEntryExceptionProcessing.RequiresRetryEntry)
                {
                    model.Read = String.Empty;
                }
                model.ThresholdsVisible = settings.ShowHighLowValues;

                return;
            }

            view.ProcessingManualException = false;
            model.ThresholdsVisible = false;

            // pairs collects Service columns and routePairs collects Route columns, so each table
            // gets a single ExecuteUpdate call.
            List<KeyValuePair<string, object>> pairs = new List<KeyValuePair<string, object>>();
            List<KeyValuePair<string, object>> routePairs = new List<KeyValuePair<string, object>>();

            // ClearSkipped adds its column changes to pairs, so the skip is cleared in the same
            // update as the reading. A skipped service already counts in its route.
            bool wasSkipped = model.CurrentService.IsSkipped == true;
            serviceManager.DataService.ClearSkipped(model.CurrentService, pairs);
            if (settings.ShowNoUsage)
            {
                // No usage means the reading equals the previous threshold numerically. The route
                // counter moves only when the state changes: 1200 against a previous 1200 turns
                // the flag on and adds one, a corrected 1250 turns it off and subtracts one, and a
                // repeated state leaves NoUsages unchanged.
                bool originalHasNoUsage = model.CurrentService.HasNoUsage == true;
                model.CurrentService.HasNoUsage = model.CurrentService.Reading.ToDouble() == model.ThresholdPrevious.ToDouble();
                pairs.Add(new KeyValuePair<string, object>("HasNoUsage", model.CurrentService.HasNoUsage == true));

                if (originalHasNoUsage && model.CurrentService.HasNoUsage == false)
                {
                    model.CurrentService.Route.NoUsages -= 1;
                    routePairs.Add(new KeyValuePair<string, object>("NoUsages", model.CurrentService.Route.NoUsages));
                }
                else if (!originalHasNoUsage && model.CurrentService.HasNoUsage == true)
                {
                    model.CurrentService.Route.NoUsages += 1;
                    routePairs.Add(new KeyValuePair<string, object>("NoUsages", model.CurrentService.Route.NoUsages));
                }

                if (model.CurrentService.HasNoUsage == true)
                {
                    textDialogDisplayer.ShowOn(view, Resources.The_entered_value_is_the_same_as_the_previous_reading, Resources.No_Usage);
                }
            }

            if (settings.ShowReverseFlow)
            {
                // Reverse flow means the reading is numerically below the previous threshold, for
                // example 980 against 1000. As with no usage, ReverseFlows changes only when the
                // flag changes, and the dialog shows whenever the flag ends up set.
                bool originalHasReverseFlow = model.CurrentService.HasReverseFlow == true;
                model.CurrentService.HasReverseFlow = model.CurrentService.Reading.ToDouble() < model.ThresholdPrevious.ToDouble();
                pairs.Add(new KeyValuePair<string, object>("HasReverseFlow", model.CurrentService.HasReverseFlow == true));

                if (originalHasReverseFlow && model.CurrentService.HasReverseFlow == false)
                {
                    model.CurrentService.Route.ReverseFlows -= 1;
                    routePairs.Add(new KeyValuePair<string, object>("ReverseFlows", model.CurrentService.Route.ReverseFlows));
                }
                else if (!originalHasReverseFlow && model.CurrentService.HasReverseFlow == true)
                {
                    model.CurrentService.Route.ReverseFlows += 1;
                    routePairs.Add(new KeyValuePair<string, object>("ReverseFlows", model.CurrentService.Route.ReverseFlows));
                }

                if (model.CurrentService.HasReverseFlow == true)
                {
                    textDialogDisplayer.ShowOn(view, Resources.The_entered_value_is_smaller, Resources.Reverse_Flow);
                }
            }

            // The reading fields are added after any skip and flag columns, and the whole Service
            // row is written in one update.
            pairs.Add(new KeyValuePair<string, object>("Reading", model.CurrentService.Reading));
            pairs.Add(new KeyValuePair<string, object>("LoggedBy", model.CurrentService.LoggedBy));
            pairs.Add(new KeyValuePair<string, object>("ReadingCapturedOn", model.CurrentService.ReadingCapturedOn));
            pairs.Add(new KeyValuePair<string, object>("CapturedReadTechnology", model.CurrentService.CapturedReadTechnology));
            serviceManager.DataService.ExecuteUpdate("Service", model.CurrentService.Id, pairs.ToArray());

            // The Route row is written only when one of its counters actually changed.
            if (routePairs.Any())
            {
                serviceManager.DataService.ExecuteUpdate("Route", model.CurrentService.Route.Id, routePairs.ToArray());
            }

            // An empty IsRead means the service was not read before this entry. The route counters
            // are updated and the sound plays only then, once its assigned work items are done too
            // (else the last of them counts it), and unless its skip counted it already. A skip
            // this reading replaces while work items remain is taken back, for the last of them to
            // count it. Correcting an existing reading does not count the service again.
            bool completed = model.CurrentService.IsCompleted(gasDriveCircles, settings) != null;
            if (String.IsNullOrEmpty(view.IsRead) && completed && !wasSkipped)
            {
                serviceManager.DataService.UpdateRouteCounters(model.CurrentService, true);
                soundPlayer.Play("ReadCaptured.wav");
            }
            else if (wasSkipped && !completed)
            {
                serviceManager.DataService.UpdateRouteCounters(model.CurrentService, false);
            }

            // Manual mode always moves one service on. Other modes scan to the next service for
            // which IsComplete returns false, unless the reading is high or low and
            // AdvanceOnHighLow is off, in which case the page stays put. The scan skips the
            // discard prompt because the entry has just been saved.
            if (settings.NavigationMode == NavigationMode.Manual)
            {
                UpdateViewModel(serviceManager.Next());
            }
            else
            {
                if (settings.AdvanceOnHighLow || (!settings.AdvanceOnHighLow && !model.CurrentService.IsReadingHigh(settings.HighLowInclusive) && !model.CurrentService.IsReadingLow(settings.HighLowInclusive)))
                {
                    MoveNextWithoutDiscaringVerification(IsComplete);
                }
            }
        }

        /// <summary>
        /// Sends the cursor change through view.Invoke; the string names the cursor given to the
        /// changer, as with WaitCursor and Default in the scans.
        /// </summary>
        private void ToggleCursor(string cursor)
        {
            view.Invoke(() => cursorChanger.Change(cursor));
        }

        private void OnNext(object sender, EventArgs e)
        {
            OnNextService();
        }

        private void OnNextBookmarkedService()
        {
            // A service with IsBookmarked null or false is passed over; the scan stops on the
            // first bookmarked service, or back at the start.
            MoveNext(service => !service.IsBookmarked ?? true);
        }

        /// <summary>
        /// In Manual mode this is a single step behind the discard check; in the other modes it
        /// hands off to the unread scan.
        /// </summary>
        private void OnNextService()
        {
            if (settings.NavigationMode == NavigationMode.Manual)
            {
                VerifyDiscardingEnteredReading(() => UpdateViewModel(serviceManager.Next()));
            }
            else
            {
                OnNextUnreadService();
            }
        }

        private void OnNextSkippedService()
        {
            // A null IsSkipped counts as not skipped, so the scan stops only on a service whose
            // skip flag is true.
            MoveNext(service => !service.IsSkipped ?? true);
        }

        /// <summary>
        /// Scans only while some service is incomplete, comparing the total service count with the
        /// sum of CompelteServices over all routes. Example: 120 services with routes at 50 and 70
        /// complete sum to 120, so nothing happens and no full lap is run.
        /// </summary>
        private void OnNextUnreadService()
        {
            if (serviceManager.DataService.GetServiceCount() != serviceManager.DataService.GetRoutes().Sum(item => item.CompelteServices))
            {
                MoveNext(IsComplete);
            }
        }

        private void OnPrevious(object sender, EventArgs e)
        {
            OnPreviousService();
        }

        private void OnPreviousService()
        {
            if (settings.NavigationMode == NavigationMode.Manual)
            {
                VerifyDiscardingEnteredReading(() => UpdateViewModel(serviceManager.Previous()));
            }
            else
            {
                OnPreviousUnreadService();
            }
        }

        /// <summary>
        /// Same completeness guard as OnNextUnreadService, with the scan running backwards.
        /// </summary>
        private void OnPreviousUnreadService()
        {
            if (serviceManager.DataService.GetServiceCount() != serviceManager.DataService.GetRoutes().Sum(item => item.CompelteServices))
            {
                MovePrevious(IsComplete);
            }
        }

        /// <summary>
        /// Page.IsStandAlone is true only while Publish runs; it is reset to false before the
        /// settings are saved, so only false is stored.
        /// </summary>
        private void OnQuickRead()
        {
            rawSettings["Page.IsStandAlone"] = true.ToString();
            mediator.Publish(new ChangePage("ORION Quick Read-All"));
            rawSettings["Page.IsStandAlone"] = false.ToString();
            rawSettings.Save();
        }

        /// <summary>
        /// Jumps to a start point after the discard check. The id defaults to 1, which any other
        /// RouteStartMode keeps. Forward direction picks a first id and backward a last id, with 1
        /// or the service count as fallbacks. Example: StartOfFIle, backward, LastServiceId
        /// converting to null and 340 services gives id 340.
        /// </summary>
        private void OnRouteStart()
        {
            VerifyDiscardingEnteredReading(() =>
            {
                IRouteReadingDataService dataService = serviceManager.DataService;
                int id = 1;
                if (settings.RouteStartMode == RouteStartMode.StartOfFIle)
                {
                    id = serviceManager.Direction
                        ? (dataService.GetMetaData()["FirstServiceId"].ToInt32() ?? 1)
                        : (dataService.GetMetaData()["LastServiceId"].ToInt32() ?? dataService.GetServiceCount());
                }
                else if (settings.RouteStartMode == RouteStartMode.StartOrRoute)
                {
                    // StartOrRoute uses the current service's route, so the jump stays inside that
                    // route.
                    id = serviceManager.Direction
                        ? (model.CurrentService.Route.FirstService ?? 1)
                        : (model.CurrentService.Route.LastService ?? dataService.GetServiceCount());
                }
                serviceManager.Current = dataService.GetService(id);
                UpdateViewModel(serviceManager.Current);
            });
        }

        /// <summary>
        /// The search presenter is created, displayed and disposed here, and this method does
        /// nothing with its outcome.
        /// </summary>
        private void OnSearch()
        {
            using (SearchCriteriaFormPresenter presenter = searchCriteriaPresenter())
            {
                presenter.Display();
            }
        }

        /// <summary>
        /// A null route means nothing was picked. A route without a start id for the current
        /// direction also leaves the position unchanged.
        /// </summary>
        private void OnSelectRoute()
        {
            using (SelectRouteFormPresenter presenter = selectRouteFormPresenter())
            {
                Route route = presenter.Display();

                if (route != null)
                {
                    int? serviceId = serviceManager.Direction ? route.FirstService : route.LastService;
                    if (serviceId != null)
                    {
                        serviceManager.Current = serviceManager.DataService.GetService(serviceId.Value);
                        UpdateViewModel(serviceManager.Current);
                    }
                }
            }
        }

        /// <summary>
        /// A change in device state only redraws the title icons and resets the work item and
        /// message button flags.
        /// </summary>
        private void OnServiceManagerAmrStateChanged(object sender, EventArgs e)
        {
            UpdateTitleIcons();
        }

        /// <summary>
        /// The wrap prompts map the first menu, Last or First, to Yes and Current to No, and only
        /// No sets e.Cancel. Example: moving forward past the last service offers First and
        /// Current, and picking Current cancels the wrap.
        /// </summary>
        private void OnServiceManagerBoundaryChanged(object sender, BoundaryChangedEventArgs e)
        {
            if (e.Boundary == ServiceBoundary.WrapingBackward)
            {
                e.Cancel = textDialogDisplayer.ShowOn(view, Resources.Backwards_Wrapping_Confirmation_Message, Resources.Backwards_Wrapping_Confirmation_Caption, dialog =>
                {
                    dialog.AddMenu(Resources.Last, () => dialog.DialogResult = TextDialogResult.Yes);
                    dialog.AddMenu(Resources.Current, () => dialog.DialogResult = TextDialogResult.No);
                }) == TextDialogResult.No;
            }
            else if (e.Boundary == ServiceBoundary.WrapingForward)
            {
                e.Cancel = textDialogDisplayer.ShowOn(view, Resources.Forwards_Wrapping_Confirmation_Message, Resources.Forwards_Wrapping_Confirmation_Caption, dialog =>
                {
                    dialog.AddMenu(Resources.First, () => dialog.DialogResult = TextDialogResult.Yes);
                    dialog.AddMenu(Resources.Current, () => dialog.DialogResult = TextDialogResult.No);
                }) == TextDialogResult.No;
            }
            else if (e.Boundary == ServiceBoundary.Route)
            {
                // Route boundaries are never cancelled. The alert only informs, appears only when
                // ShowRouteBoundaryAlert is on, and names the current service's route.
                if (settings.ShowRouteBoundaryAlert)
                {
                    textDialogDisplayer.ShowOn(view, String.Format(Resources.Route_Boundary_Alert_Message, serviceManager.Current.Route.Name), Resources.Route_Boundary_Alert_Caption, TextDialogButtons.Ok);
                }
            }
        }

        /// <summary>
        /// Unknown touch readings show one dialog at a time: IsDisplayingPopup is set for the
        /// dialog's lifetime, so packets that arrive while any popup is open are not reported.
        /// Packets from other technologies are ignored.
        /// </summary>
        private void OnServiceManagerUnknownReadingReceived(object sender, CalvaVo.FieldSoftware.EventArgs<CapturedPacket> e)
        {
            CapturedPacket packet = e.Value;
            if (packet.Technology == AmrTechnologyType.Touch && !model.IsDisplayingPopup)
            {
                CapturedVersaProbePacket versaProbePacket = packet as CapturedVersaProbePacket;
                model.IsDisplayingPopup = true;
                textDialogDisplayer.ShowOn(view, string.Format(Resources.No_Service_Found_with_AMRSerialnumber, versaProbePacket.SerialNumber), Resources.Unknown_Touch_Reading_Received);
                model.IsDisplayingPopup = false;
            }
        }

        /// <summary>
        /// Skipping is refused once a reading exists. Otherwise an existing skip can be removed
        /// after confirmation, or a new one added according to SkippedMode. Each branch only fills
        /// pairs, and a cancelled dialog leaves pairs empty, so nothing is written or recounted.
        /// </summary>
        private void OnSkipped()
        {
            if (!String.IsNullOrEmpty(model.CurrentService.Reading))
            {
                textDialogDisplayer.ShowOn(view, Resources.Unable_to_skip_account, Resources.Cannot_Skip_Account);
            }
            else
            {
                Service service = model.CurrentService;
                List<KeyValuePair<string, object>> pairs = new List<KeyValuePair<string, object>>();
                if (model.CurrentService.IsSkipped == true)
                {
                    bool confirmed = textDialogDisplayer.ShowOn(view, Resources.Are_you_sure_you_want_to_remove_skip, Resources.Confirm_Skipped_Removal, TextDialogButtons.YesNo) == TextDialogResult.Yes;
                    if (confirmed)
                    {
                        // ClearSkipped adds its own columns to pairs; LoggedBy is written as
                        // DBNull.Value so the column is stored as a database null.
                        serviceManager.DataService.ClearSkipped(service, pairs);
                        service.LoggedBy = null;
                        pairs.Add(new KeyValuePair<string, object>("LoggedBy", DBNull.Value));
                    }
                }
                else
                {
                    if (settings.SkippedMode != SkippedMode.Off)
                    {
                        if (settings.SkippedMode == SkippedMode.ReaderCode)
                        {
                            LookupItem code = selectionDialogDisplayer.Select(view, Resources.Select_Reader_Codes, serviceManager.DataService.GetLookup("InformationCode"), null);
                            if (code != null)
                            {
                                service.SkippedCode = code.Id;
                                pairs.Add(new KeyValuePair<string, object>("SkippedCode", code.Id));

                                // Only Information codes fill the three InformationCodeId columns,
                                // and when three are present the last is replaced by the new one.
                                // Example: [4, 7, 9] with 12 picked becomes [4, 7, 12]; a single
                                // [4] becomes [4, 12], and the third column is written as DBNull.
                                List<MessageCode> codes = service.Codes.Where(item => item.Type == MessageCodeType.Information).ToList();
                                var newCode = new MessageCode(code.Id, MessageCodeType.Information);
                                if (codes.Count == 3)
                                {
                                    var lastCode = codes.Last();
                                    codes.Remove(lastCode);
                                    service.Codes.Remove(lastCode);
                                }
                                codes.Add(newCode);
                                service.Codes.Add(newCode);

                                // num counts the filled slots, and the while loop pads the rest,
                                // so ids left in unused columns are cleared.
                                int num = 0;
                                for (int index = 0; index < codes.Count && num < 3; index++)
                                {
                                    int id = codes[index].Id;
                                    pairs.Add(new KeyValuePair<string, object>("InformationCodeId" + ++num, id));
                                }
                                while (num < 3)
                                {
                                    pairs.Add(new KeyValuePair<string, object>("InformationCodeId" + ++num, DBNull.Value));
                                }

                                service.SkippedCodeType = (int)MessageCodeType.Information;
                                pairs.Add(new KeyValuePair<string, object>("SkippedCodeType", (int)MessageCodeType.Information));
                                service.LoggedBy = identity.Name;
                                pairs.Add(new KeyValuePair<string, object>("LoggedBy", identity.Name));
                                service.IsSkipped = true;
                                pairs.Add(new KeyValuePair<string, object>("IsSkipped", true));
                            }
                        }
                        else if (settings.SkippedMode == SkippedMode.TroubleCode)
                        {
                            LookupItem trouble = selectionDialogDisplayer.Select(view, Resources.Select_Trouble_Codes, serviceManager.DataService.GetLookup("MaintenanceCode"), null);
                            if (trouble != null)
                            {
                                // Trouble mode keeps one Maintenance code: the first existing one
                                // is removed, and the pick is written to MaintenanceCodeId1 only.
                                MessageCode tc = service.Codes.FirstOrDefault(item => item.Type == MessageCodeType.Maintenance);
                                if (tc != null)
                                {
                                    service.Codes.Remove(tc);
                                }
                                pairs.Add(new KeyValuePair<string, object>("MaintenanceCodeId1", trouble.Id));
                                service.Codes.Add(new MessageCode(trouble.Id, MessageCodeType.Maintenance));

                                service.SkippedCodeType = (int)MessageCodeType.Maintenance;
                                pairs.Add(new KeyValuePair<string, object>("SkippedCodeType", (int)MessageCodeType.Maintenance));
                                service.SkippedCode = trouble.Id;
                                pairs.Add(new KeyValuePair<string, object>("SkippedCode", trouble.Id));
                                service.IsSkipped = true;
                                pairs.Add(new KeyValuePair<string, object>("IsSkipped", true));
                                service.LoggedBy = identity.Name;
                                pairs.Add(new KeyValuePair<string, object>("LoggedBy", identity.Name));
                            }
                        }
                        else
                        {
                            // Plain mode asks with Show rather than ShowOn and records only the
                            // skip flag and the reader.
                            bool skip = textDialogDisplayer.Show(Resources.Are_you_sure_you_want_to_skip_this_account, Resources.Confirm_Skipped_Account, TextDialogButtons.YesNo) == TextDialogResult.Yes;
                            if (skip)
                            {
                                service.IsSkipped = true;
                                pairs.Add(new KeyValuePair<string, object>("IsSkipped", true));
                                service.LoggedBy = identity.Name;
                                pairs.Add(new KeyValuePair<string, object>("LoggedBy", identity.Name));
                            }
                        }
                    }
                    else
                    {
                        textDialogDisplayer.Show(Resources.The_skipped_feature_is_not_active, Resources.Skipped_Disabled);
                    }
                }

                // UpdateRouteCounters gets true after a new skip; after a removal it gets whatever
                // IsSkipped holds once ClearSkipped has run.
                if (pairs.Count > 0)
                {
                    serviceManager.DataService.ExecuteUpdate("Service", service.Id, pairs.ToArray());
                    serviceManager.DataService.UpdateRouteCounters(service, service.IsSkipped == true);
                    UpdateViewModel(service);
                }
            }
        }

        private void OnViewAllDisplayFields(object sender, EventArgs e)
        {
            // The full field list opens only when BEACONFeaturesEnable is set; otherwise a notice
            // explains why it cannot open.
            if (settings.BEACONFeaturesEnable)
            {
                using (ViewDisplayFieldsFormPresenter presenter = viewDisplayFieldsPresneter())
                {
                    presenter.Display(model.CurrentService);
                }
            }
            else
            {
                textDialogDisplayer.ShowOn(view, Resources.To_view_all_display_fields_requires_BEACON_functionality, Resources.BEACON_Functionality_Required);
            }
        }

        private void OnViewCodes(object sender, EventArgs e)
        {
            // IsDisplayingPopup stays set while the codes form is open. The icons are redrawn
            // afterwards because the form receives the current service and may change its codes.
            model.IsDisplayingPopup = true;
            using (MessagingFormPresenter presenter = messageFormPresenter())
            {
                presenter.Display(model.CurrentService);
            }
            UpdateReadIcons(model.CurrentService);
            model.IsDisplayingPopup = false;
        }

        private void OnViewException(object sender, EventArgs e)
        {
            model.IsDisplayingPopup = true;
            using (ExceptionProcessingFormPresenter presenter = exceptionProcessingPresenter())
            {
                presenter.Display(model.CurrentService);
            }
            // After exception processing, Manual mode redraws the same service. Other modes scan
            // to the next service for which IsComplete is false, with no discard prompt, before
            // the popup flag is cleared.
            if (settings.NavigationMode == NavigationMode.Manual)
            {
                UpdateViewModel(model.CurrentService);
            }
            else
            {
                MoveNextWithoutDiscaringVerification(IsComplete);
            }
            model.IsDisplayingPopup = false;
        }

        /// <summary>
        /// Toggles the threshold display; previous-read visibility is set from ShowPreviousRead on
        /// every press rather than flipped.
        /// </summary>
        private void OnViewHighLow()
        {
            if (settings.ShowHighLowValues)
            {
                model.ThresholdsVisible = !model.ThresholdsVisible;
                model.PreviousReadVisible = settings.ShowPreviousRead;
            }
            else
            {
                textDialogDisplayer.ShowOn(view, Resources.Display_of_the_high_and_low_values, Resources.High_Low_Display_Disabled);
            }
        }

        private void OnViewProgress()
        {
            model.IsDisplayingPopup = true;
            using (ProgressFormPresenter presenter = progressFormPresenter())
            {
                presenter.Display();
            }
            model.IsDisplayingPopup = false;
        }

        private void OnViewWorkItems(object sender, EventArgs e)
        {
            // Unlike the other dialogs, the work items form also receives the service manager, and
            // neither a popup flag nor a redraw follows it.
            using (WorkItemsFormPresenter presenter = workItemPresenter())
            {
                presenter.Display(model.CurrentService, serviceManager);
            }
        }

        /// <summary>
        /// Builds the message from the alert codes, matching each to the AlertCode lookup by
        /// GroupJoin so that a code without a lookup row falls back to its numeric id, and then
        /// adds the to-reader comment. With ShowAlertCode off, no alert lines appear.
        /// HasProcessedPopUpMessage is stored before the dialog opens.
        /// </summary>
        private void ShowAlerts(Service service)
        {
            model.IsDisplayingPopup = true;
            StringBuilder message = new StringBuilder();
            IEnumerable<string> alerts = service.Codes.Where(item => item.Type == MessageCodeType.Alert && settings.ShowAlertCode).GroupJoin(serviceManager.DataService.GetLookup("AlertCode"), outer => outer.Id, inner => inner.Id, (code, lookups) => lookups.Select(item => item.Value).FirstOrDefault() ?? code.Id.ToString());
            foreach (string alert in alerts)
            {
                message.Append(Resources.Alert_Code);
                message.AppendLine(alert);
            }
            if (settings.ShowToReaderMessage && !String.IsNullOrEmpty(service.ExtendedCommentToReader))
            {
                message.AppendLine(Resources.To_reader_Comment);
                message.AppendLine(service.ExtendedCommentToReader);
            }
            service.HasProcessedPopUpMessage = true;
            serviceManager.DataService.ExecuteUpdate("Service", service.Id, new[] { new KeyValuePair<string, object>("HasProcessedPopUpMessage", service.HasProcessedPopUpMessage) });
            textDialogDisplayer.ShowOn(view, message.ToString(), Resources.Message_To_Reader);
            model.IsDisplayingPopup = false;
        }

        /// <summary>
        /// type selects the code type the edit form works on, and the keys bound to
        /// ShowComments(null) pass none. The icons are redrawn afterwards from the same service.
        /// </summary>
        private void ShowComments(MessageCodeType? type)
        {
            model.IsDisplayingPopup = true;
            using (EditMessageFormPresenter presenter = editMessagePresenter())
            {
                presenter.Display(model.CurrentService, type);
            }
            UpdateReadIcons(model.CurrentService);
            model.IsDisplayingPopup = false;
        }

        private void UpdateTitleIcons()
        {
            // Inside host.Invalidate the icons are cleared and rebuilt. Each name joins the
            // technology, Up or Down and .png, so a live Touch device in use gives TouchUp.png,
            // and clicking an icon calls that device's Open. Devices not in use get no icon.
            host.Invalidate(() =>
            {
                host.ClearIcons();
                foreach (DeviceConfiguration device in deviceConfigs.Where(item => item.IsBeingUsed))
                {
                    host.AddIcon(device.CommunicationTechnology.ToString() + (device.IsAlive ? "Up" : "Down") + ".png", device.Open);
                }
            });

            var radioDevice = deviceConfigs.FirstOrDefault(item => item.CommunicationTechnology == AmrTechnologyType.OrionMe);
            // Work items are enabled only when the ORION ME radio they are collected over is
            // configured, in use and alive.
            model.ViewWorkItemsEnabled = radioDevice != null && radioDevice.IsBeingUsed && radioDevice.IsAlive;
            model.MessageButtonVisible = true;
        }

        /// <summary>
        /// Guards navigation that would lose a typed reading. The prompt appears when Read is not
        /// read-only and holds non-blank text, or when an entry is held for high/low confirmation.
        /// Because &amp;&amp; binds tighter than ||, a held entry prompts even when Read is
        /// read-only. On Yes, or with nothing to lose, a held entry is rolled back, the action runs
        /// and focus returns to reading entry.
        /// </summary>
        private void VerifyDiscardingEnteredReading(Action action)
        {
            Action tasks = () =>
            {
                if (view.ProcessingManualException)
                {
                    view.ProcessingManualException = false;
                    model.ThresholdsVisible = false;
                    model.RevertManualEntryData();
                }
                action();
                view.FocusReadingEntry();
            };

            if (!model.IsReadingReadOnly && !String.IsNullOrEmpty(model.Read.NullableTrim()) || view.ProcessingManualException)
            {
                bool confirmed = textDialogDisplayer.ShowOn(view, Resources.Discard_Manual_Reading_Confmration_Message, Resources.Discard_Manual_Reading_Confmration_Caption, TextDialogButtons.YesNo) == TextDialogResult.Yes;
                if (confirmed)
                {
                    tasks();
                }
            }
            else
            {
                tasks();
            }
        }

        /// <summary>
        /// ConfigureMenu binds each menu key to a handler, and AddMenu shows it with localized
        /// text; DisposeManaged unconfigures the same five keys. host.Attach(view) runs before the
        /// title icons are drawn.
        /// </summary>
        public void Attach(IMenuHost host)
        {
            this.host = host;
            host.Title = Resources.ResourceManager.GetEnumString(settings.NavigationMode, Resources.Culture);
            host.LeftEnabled = true;
            host.LeftText = Resources.Menu;
            host.RightEnabled = true;
            host.RightText = Resources.Home;
            host.ConfigureMenu("Search", OnSearch);
            host.ConfigureMenu("Clear Reading", OnClearReading);
            host.ConfigureMenu("Select Route", OnSelectRoute);
            host.ConfigureMenu("Progress", OnViewProgress);
            host.ConfigureMenu("Quick Read", OnQuickRead);
            host.AddMenu("Search", Resources.Search);
            host.AddMenu("Clear Reading", Resources.Clear_Reading);
            host.AddMenu("Select Route", Resources.Select_Route);
            host.AddMenu("Progress", Resources.Progress);
            host.AddMenu("Quick Read", Resources.Quick_Read);
            host.Attach(view);
            UpdateTitleIcons();
        }

        /// <summary>
        /// Each block undoes one part of the constructor or of Attach and sets its field to null,
        /// so a second call skips every block.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (mediator != null)
            {
                mediator.Unsubscribe<ChangeDisplayedService>(OnChangeDisplayedService);
                mediator = null;
            }

            if (model != null)
            {
                // The model is pointed at NullSynchronizer so it no longer synchronizes through
                // the view that is disposed below.
                model.Synchronizer = NullSynchronizer.Instance;
                model = null;
            }

            if (serviceManager != null)
            {
                serviceManager.AmrStateChanged -= OnServiceManagerAmrStateChanged;
                serviceManager.BoundaryChanged -= OnServiceManagerBoundaryChanged;
                serviceManager.ServiceUpdated -= OnServiceManagerServiceUpdated;
                serviceManager.UnknownReadingReceived -= OnServiceManagerUnknownReadingReceived;
                serviceManager = null;
            }

            if (view != null)
            {
                view.Next -= OnNext;
                view.ManualReadEntered -= OnManualReadEntered;
                view.Previous -= OnPrevious;
                view.ViewAllDisplayFields -= OnViewAllDisplayFields;
                view.ViewCodes -= OnViewCodes;
                view.ViewException -= OnViewException;
                view.ViewWorkItems -= OnViewWorkItems;
                view.ViewStatusIndicators -= OnViewStatusIndicators;
                view.Remove();
                view.SafeDispose();
                view = null;
            }

            if (host != null)
            {
                host.ClearMenus();
                host.ClearIcons();
                host.UnconfigureMenu("Clear Reading");
                host.UnconfigureMenu("Search");
                host.UnconfigureMenu("Select Route");
                host.UnconfigureMenu("Progress");
                host.UnconfigureMenu("Quick Read");
                host = null;
            }
        }
    }
}
