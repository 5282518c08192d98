/*
 * Shows the work items for one service in a form and runs the selected item's capture over an
 * OrionMe radio link when such a device is active. The constructor builds a fixed catalog of
 * items, each tied to a capture delegate. Display filters that catalog by the data file's version,
 * merges it with the service's own work-item records and binds it to the view. Process either
 * shows results for a completed item or starts its capture. The historical capture is a chain of
 * steps that may fetch configuration and status on pool threads, prompt the user, clear old rows
 * and stream blocks while advancing a progress bar. Service updates and history packets refresh
 * progress and button state, and DisposeManaged undoes every subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;

using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.Presenter;
using CalvaVo.FieldSoftware.Orion.MeRFCommands;
using CalvaVo.FieldSoftware.RouteReading.Domain.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain.Presenter;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class WorkItemsFormPresenter : BasePresenter
    {
        /// <summary>
        /// Set to null by DisposeManaged; RefreshView checks for that before touching it.
        /// </summary>
        private IWorkItemsForm view;

        /// <summary>
        /// Invoked only in Display, and only when an active device uses OrionMe technology; its
        /// result is kept in communications.
        /// </summary>
        private Func<IOrionMeRFCommunications> communicationsConnector;
        private Func<string, IWorkItemResultDisplay> workItemResultDisplayFactory;
        private ISelectionDialogDisplayer selectionDialogDisplayer;
        private ITextDialogDisplayer textDialogDisplayer;
        private IRouteReadingDataService dataService;
        private TestCircleLoader testCircles;

        /// <summary>
        /// Stays null when no OrionMe device is active, which makes UpdateButtons show the No_Radio
        /// text and leave unfinished items disabled.
        /// </summary>
        private IOrionMeRFCommunications communications;

        /// <summary>
        /// Created fresh in each Display call from the given service; holds the current service,
        /// the bound work-item list, the chosen day counts and the button state.
        /// </summary>
        private WorkItemsDialogViewModel model;

        private IServiceManager serviceManager;

        /// <summary>
        /// Keyed by work-item id and filled once in the constructor. Display reuses these same
        /// view-model instances, so their state carries over between Display calls on this
        /// presenter.
        /// </summary>
        private Dictionary<int, WorkItemViewModel> workItems;
        /// <summary>
        /// Registered at most once, guarded by a null check, and removed in DisposeManaged.
        /// </summary>
        private ICallback progressMonitor;
        /// <summary>
        /// Set by Display. MonitorProgress updates a pair only when its work-item record, an
        /// assigned and uncompleted one, was found.
        /// </summary>
        private WorkItemViewModel intervalViewModel;
        private PeriodWrokItem intervalWorkItem;
        private WorkItemViewModel dailyViewModel;
        private PeriodWrokItem dailyWorkItem;

        /// <summary>
        /// Creates a disposable dialog, used only when a gas endpoint's drive circle index matches
        /// no known circle.
        /// </summary>
        private Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionDialogFactory;
        /// <summary>
        /// Matched by ID against the DriveCircleIndex reported by a gas endpoint.
        /// </summary>
        private IEnumerable<GasDriveCircle> gasDriveCircles;
        private ICursorChanger cursorChanger;

        /// <summary>
        /// Stores the collaborators, builds the catalog and subscribes to the view's events. Those
        /// subscriptions are removed again in DisposeManaged. The serviceManager, communications
        /// and model fields stay unset until Display runs.
        /// </summary>
        public WorkItemsFormPresenter(IWorkItemsForm view, Func<IOrionMeRFCommunications> communicationsConnector, Func<string, IWorkItemResultDisplay> workItemResultDisplayFactory, ISelectionDialogDisplayer selectionDialogDisplayer, ITextDialogDisplayer textDialogDisplayer, IRouteReadingDataService dataService, TestCircleLoader testCircles, Func<GasDriveCircleSelectionDialogPresenter> gasDriveCircleSelectionDialogFactory, IEnumerable<GasDriveCircle> gasDriveCircles, ICursorChanger cursorChanger)
        {
            this.view = view;

            this.communicationsConnector = communicationsConnector;
            this.workItemResultDisplayFactory = workItemResultDisplayFactory;
            this.selectionDialogDisplayer = selectionDialogDisplayer;
            this.textDialogDisplayer = textDialogDisplayer;
            this.dataService = dataService;
            this.testCircles = testCircles;

            this.workItems = new Dictionary<int, WorkItemViewModel>();
            // Dictionary.Add throws on a duplicate key, so the catalog ids must all differ. Each
            // entry is marked compatible from version "0.0".
            this.workItems.Add(WorkItem.ExtendedStatusId, new WorkItemViewModel(WorkItem.ExtendedStatusId, "Extended Status", Resources.Extended_Status, Resources.Capture_the_detailed_status_from_the_endpoint, "0.0", CaptureExtendedStatus));
            this.workItems.Add(WorkItem.FirmwareVersionId, new WorkItemViewModel(WorkItem.FirmwareVersionId, "Firmware Version", Resources.Firmware_Version, Resources.Capture_the_firmware_version_of_the_endpoint, "0.0", CaptureFirmawareVersion));
            // The lambda fixes the block type to Interval; the same three-step chain also handles
            // Daily when given that type.
            this.workItems.Add(WorkItem.IntervalHistoryId, new WorkItemViewModel(WorkItem.IntervalHistoryId, "Historical Interval Data", Resources.Historical_Interval_Data, Resources.Capture_historical_interval_data_from_the_endpoint, "0.0", (viewModel) => CaptureHistoricalDataStep1(viewModel, HistoryBlockType.Interval)));

            view.Process += OnProcess;
            view.SelectionChanged += OnSelectionChanged;

            this.gasDriveCircleSelectionDialogFactory = gasDriveCircleSelectionDialogFactory;
            this.gasDriveCircles = gasDriveCircles;

            this.cursorChanger = cursorChanger;
        }

        /// <summary>
        /// Sends the request asynchronously, using the serial number held by the model, and returns
        /// without waiting for a reply.
        /// </summary>
        private void CaptureExtendedStatus(WorkItemViewModel viewModel)
        {
            communications.GetExtendedStatusAsync(model.ServiceAmrSerialNumber);
        }

        private void CaptureFirmawareVersion(WorkItemViewModel viewModel)
        {
            communications.GetVersionAsync(model.ServiceAmrSerialNumber);
        }

        /// <summary>
        /// Requires the current service's serial number to convert to an unsigned 32-bit value.
        /// </summary>
        private void CaptureFlowRateResults(WorkItemViewModel viewModel)
        {
            communications.GetFlowRateStudyResultsAsync(model.CurrentService.AmrSerialNumber.ToUInt32().Value);
        }

        private void CaptureGPSLocation(WorkItemViewModel viewModel)
        {
            communications.GetGPSCoordinatesAsync(model.CurrentService.AmrSerialNumber.ToUInt32().Value);
        }

        /// <summary>
        /// First step of the history chain: makes sure a mobile configuration exists. It uses the
        /// service's cached copy, or else fetches one on a pool thread, whose callback continues to
        /// step 2; a failure in that fetch stops the item.
        /// </summary>
        private void CaptureHistoricalDataStep1(WorkItemViewModel viewModel, HistoryBlockType blockType)
        {
            if (model.CurrentService.MobileConfiguration == null)
            {
                ExecuteThreadedTask(viewModel, () => communications.GetMobileConfiguration(model.ServiceAmrSerialNumber, mobileConfig => CaptureHistoricalDataStep2(viewModel, mobileConfig, blockType)));
            }
            else
            {
                CaptureHistoricalDataStep2(viewModel, model.CurrentService.MobileConfiguration, blockType);
            }
        }

        /// <summary>
        /// Second step: asks how many days to collect. Choices are 1 to 60 days, plus 255, labelled
        /// All, with 30 preselected.
        /// </summary>
        private void CaptureHistoricalDataStep2(WorkItemViewModel viewModel, MobileConfiguration mobileConfiguration, HistoryBlockType blockType)
        {
            var days = new List<FieldItem<UInt16>>();
            days.Add(new FieldItem<UInt16>(1, "1"));
            days.Add(new FieldItem<UInt16>(7, "7"));
            days.Add(new FieldItem<UInt16>(14, "14"));
            days.Add(new FieldItem<UInt16>(21, "21"));
            days.Add(new FieldItem<UInt16>(30, "30"));
            days.Add(new FieldItem<UInt16>(60, "60"));
            days.Add(new FieldItem<UInt16>(255, "All"));

            // The modal prompt is bracketed with processing-update marks, and ProcessSuspended is
            // true for as long as the user has the dialog open.
            viewModel.MarkProcessingUpdate();
            viewModel.ProcessSuspended = true;
            var daysToGet = selectionDialogDisplayer.Select(view, Resources.Select_Days_to_Collect, days, days.FirstOrDefault(item => item.Value == 30));
            viewModel.MarkProcessingUpdate();
            viewModel.ProcessSuspended = false;
            // A null selection means the user cancelled, so the item stops and the chain ends
            // here.
            if (daysToGet == null)
            {
                viewModel.StopProcessing();
                return;
            }

            // The count is stored per block type because step 3 reads it back for both the block
            // calculation and the request.
            if (blockType == HistoryBlockType.Interval)
            {
                model.IntervalDaysToGet = daysToGet.Value;
            }
            else if (blockType == HistoryBlockType.Daily)
            {
                model.DailyDaysToGet = daysToGet.Value;
            }

            // Same cache-or-fetch pattern as step 1, this time for the extended status.
            if (model.CurrentService.ExtendedStatus == null)
            {
                ExecuteThreadedTask(viewModel, () => communications.GetExtendedStatus(model.ServiceAmrSerialNumber, status => CaptureHistoricalDataStep3(viewModel, status, blockType)));
            }
            else
            {
                CaptureHistoricalDataStep3(viewModel, model.CurrentService.ExtendedStatus, blockType);
            }
        }

        /// <summary>
        /// Third step: settles the service's resolution id, from a drive circle for gas endpoints
        /// or a test circle for the others. It then clears stored history, sizes the progress bar
        /// and requests the blocks on a pool thread.
        /// </summary>
        private void CaptureHistoricalDataStep3(WorkItemViewModel viewModel, Status extendedStatus, HistoryBlockType blockType)
        {
            viewModel.MarkProcessingUpdate();
            /*
             * Gas ERTs don't have test circles so we need to convert the Riva encoded drive circle ID number into a rollover
             */
            if (extendedStatus.EndpointType.IsGas())
            {
                GasDriveCircle gasDriveCircle = null;

                GasExtendedStatus gasStatus = extendedStatus as GasExtendedStatus;
                if (gasStatus != null)
                {
                    // A matching circle is used without asking the user.
                    GasDriveCircle found = gasDriveCircles.FirstOrDefault(item => item.ID == gasStatus.DriveCircleIndex);
                    if (found != null)
                    {
                        gasDriveCircle = found;
                    }
                    else
                    {
                        // The dialog runs through view.Invoke while this thread blocks on the
                        // event. Set is called only after the using block, so the dialog is
                        // disposed before the chain resumes.
                        var waitHandle = new ManualResetEvent(false);
                        cursorChanger.Change("Default");
                        view.Invoke(() =>
                            {
                                using (GasDriveCircleSelectionDialogPresenter driveCircleDialog = gasDriveCircleSelectionDialogFactory())
                                {
                                    var selection = driveCircleDialog.Display(null, 1f, null, false);
                                    if (selection != null)
                                    {
                                        gasDriveCircle = selection.Selected;
                                        gasStatus.DriveCircleIndex = (Byte)gasDriveCircle.ID;
                                        // The rollover is scaled by the pressure factor and
                                        // truncated: a rollover of 999 with factor 1.5 gives
                                        // 1498.5, stored as 1498.
                                        gasStatus.Rollover = (UInt32)((float)gasDriveCircle.Rollover * selection.PressureFactor);
                                    }
                                }
                                waitHandle.Set();
                            });
                        waitHandle.WaitOne();
                    }

                    // Reached only for a GasExtendedStatus. A gas status of another type skips
                    // this block and keeps whatever ResolutionId the service already has.
                    if (gasDriveCircle == null)
                    {
                        viewModel.StopProcessing();
                        return;
                    }
                    model.CurrentService.ResolutionId = gasDriveCircle.ID;
                }
            }
            else
            {
                // Prompts only when no resolution id is set, or when the id matches no code in the
                // full test-circle set.
                if (model.CurrentService.ResolutionId == null || testCircles.Any(item => item.Code == model.CurrentService.ResolutionId) == false)
                {
                    // Endpoint types not named below are offered the full test-circle set.
                    IEnumerable<TestCircle> testCircleCollection = testCircles;
                    if (extendedStatus.EndpointType == EndpointType.ADE || extendedStatus.EndpointType == EndpointType.ADEP)
                    {
                        ADEExtendedStatus status = (ADEExtendedStatus)extendedStatus;
                        // ADE endpoints with other than 6 dials get the electronic list plus an
                        // extra entry with code -1; 6-dial units get the encoder list.
                        IList<TestCircle> ade45TestCircles = testCircles.ElectronicTestCircles;
                        if (status.Dials != 6)
                        {
                            ade45TestCircles.Add(new TestCircle { Code = -1, Description = "ADE - 4 or 5", Multiplier = 1 });
                        }

                        testCircleCollection = status.Dials != 6 ? ade45TestCircles : testCircles.EncTestCircles;
                    }
                    else if (extendedStatus.EndpointType == EndpointType.RTR || extendedStatus.EndpointType == EndpointType.RTRP)
                    {
                        testCircleCollection = testCircles.RtrTestCircles;
                    }
                    else if(extendedStatus.EndpointType == EndpointType.ERT_ENCODER || extendedStatus.EndpointType == EndpointType.ERT_ENCODERP || extendedStatus.EndpointType == EndpointType.ERT_R900Sim || extendedStatus.EndpointType == EndpointType.ERT_R900SIMP)
                    {
                        testCircleCollection = testCircles.ElectronicTestCircles;
                    }

                    // The Select call blocks while the user chooses, and ProcessSuspended is true
                    // meanwhile.
                    viewModel.ProcessSuspended = true;
                    var testCircle = selectionDialogDisplayer.Select(view, Resources.Select_Test_Circle_Caption, testCircleCollection, null);
                    viewModel.ProcessSuspended = false;
                    if (testCircle != null)
                    {
                        model.CurrentService.ResolutionId = testCircle.Code;

                        // Writes the chosen code to the ResolutionId column of the Service record.
                        dataService.ExecuteUpdate("Service", model.CurrentService.Id, new KeyValuePair<String, Object>("ResolutionId", model.CurrentService.ResolutionId));
                    }
                    else
                    {
                        viewModel.StopProcessing();
                        return;
                    }
                }
            }

            // Clear the HistoryData tables before running
            dataService.ExecuteNonQuery("delete from HistoricalData where ServiceId = @ServiceId and BlockType = @BlockType", new KeyValuePair<String, object>("@ServiceId", model.CurrentService.Id), new KeyValuePair<string, object>("@BlockType", (Int32)blockType));
            // MaxProgress is the block count plus one, and the same figure is saved as the
            // expected count. If CalculateBlocksToGet returns 10, progress runs from 0 to 11. The
            // interval comes from the service's stored mobile configuration.
            if (blockType == HistoryBlockType.Interval)
            {
                model.CurrentService.HistoricalIntervalData = new List<HistoryBlock>();
                viewModel.MaxProgress = IntervalHistoryCommand.CalculateBlocksToGet(model.IntervalDaysToGet, (UInt16)model.CurrentService.MobileConfiguration.Interval) + 1;
                model.CurrentService.ExpectedIntervalBlockCount = viewModel.MaxProgress;

            }
            else if (blockType == HistoryBlockType.Daily)
            {
                model.CurrentService.HistoricalDailyData = new List<HistoryBlock>();
                viewModel.MaxProgress = DailyHistoryCommand.CalculateBlocksToGet(model.DailyDaysToGet) + 1;
                model.CurrentService.ExpectedDailyBlockCount = viewModel.MaxProgress;
            }
            // The bar restarts from zero, because the old rows and lists were just cleared.
            viewModel.ProgressVisible = true;
            viewModel.Progress = 0;
            RefreshView();

            // Called once per received block. It does nothing once the item has stopped; otherwise
            // it adds one and hides the bar when Progress reaches MaxProgress.
            Action<HistoryBlock> updateAction = (block) =>
            {
                if (viewModel.IsProcessing == false)
                {
                    return;
                }
                viewModel.MarkProcessingUpdate();
                viewModel.Progress = viewModel.Progress + 1;
                viewModel.ProgressVisible = viewModel.Progress < viewModel.MaxProgress;
                RefreshView();
            };

            // An exception thrown while fetching stops the item rather than escaping the pool
            // thread.
            ExecuteThreadedTask(viewModel, () =>
            {
                if (blockType == HistoryBlockType.Interval)
                {
                    communications.GetIntervalHistory(model.ServiceAmrSerialNumber, model.IntervalDaysToGet, (UInt16)model.CurrentService.MobileConfiguration.Interval, updateAction);
                }
                else if (blockType == HistoryBlockType.Daily)
                {
                    communications.GetDailyHistory(model.ServiceAmrSerialNumber, model.DailyDaysToGet, updateAction);
                }
            });
        }

        /// <summary>
        /// Sends the request asynchronously and returns without waiting; the serial number must
        /// convert to an unsigned 32-bit value.
        /// </summary>
        private void CaptureMobileConfiguration(WorkItemViewModel viewModel)
        {
            communications.GetMobileConfigurationAsync(model.CurrentService.AmrSerialNumber.ToUInt32().Value);
        }

        /// <summary>
        /// Reads the current study results first. Only a study that is neither done nor empty needs
        /// a Yes/No confirmation before a new one is started; any other result starts one right
        /// away.
        /// </summary>
        private void CaptureStartFlowRateStudy(WorkItemViewModel viewModel)
        {
            communications.GetFlowRateStudyResults(model.CurrentService.AmrSerialNumber.ToUInt32().Value, result =>
            {
                viewModel.MarkProcessingUpdate();
                UInt32 amrSerialNumber = model.CurrentService.AmrSerialNumber.ToUInt32().Value;
                // Does it need to confirm that the user wants to overwrite
                if (result.IsDone == false && result.IsEmpty == false)
                {
                    viewModel.ProcessSuspended = true;
                    var confirmResult = textDialogDisplayer.ShowOn(view, Resources.Confirm_Start_Flow_Rate_Study_Text, Resources.Confirm_Start_Flow_Rate_Study_Caption, TextDialogButtons.YesNo);
                    viewModel.MarkProcessingUpdate();
                    viewModel.ProcessSuspended = false;
                    if (confirmResult == TextDialogResult.Yes)
                    {
                        communications.StartFlowRateStudyAsync(amrSerialNumber);
                    }
                    else
                    {
                        viewModel.StopProcessing();
                    }
                }
                else
                {
                    communications.StartFlowRateStudyAsync(amrSerialNumber);
                }
            });
        }

        /// <summary>
        /// Splits both strings on dots, turning unparsable parts into 0 and null into "0.0". It
        /// returns true when the value's first part is at least the minimum's first part, else when
        /// its second part is at least the minimum's second. For example, min "2.5" and value "1.6"
        /// gives 1 &lt; 2, then 6 &gt;= 5, so true. A string with no dot can reach the second
        /// comparison only by failing the first, and it then needs a second part.
        /// </summary>
        private bool CompareVersionString(string min, string value)
        {
            var minParts = (min ?? "0.0").Split('.').Select(item => item.ToInt32() ?? 0).ToArray();
            var valuesParts = (value ?? "0.0").Split('.').Select(item => item.ToInt32() ?? 0).ToArray();

            if (valuesParts[0] >= minParts[0])
            {
                return true;
            }
            if (valuesParts[1] >= minParts[1])
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Binds the form to a service. It subscribes to service updates, opens the radio link when
        /// an OrionMe device is active and builds the model's list. Items pass the version filter,
        /// then GroupJoin pairs each one with the service's record of the same id; the first match
        /// updates its status, and unmatched items keep their current state.
        /// </summary>
        public void Display(Service service, IServiceManager serviceManager)
        {
            this.serviceManager = serviceManager;
            serviceManager.ServiceUpdated += OnServiceUpdated;

            if (serviceManager.ActiveDevices.Any(item => item.CommunicationTechnology == AmrTechnologyType.OrionMe))
            {
                this.communications = this.communicationsConnector();
            }

            var version = serviceManager.DataService.GetMetaData()["FileVersion"];
            this.model = new WorkItemsDialogViewModel(service);
            this.model.WorkItems = this.workItems.Where(item => CompareVersionString(item.Value.CompatableVersion, version)).GroupJoin(service.WorkItems, outer => outer.Key, inner => inner.Id, (outer, inners) => 
            {
                var viewModel = outer.Value;
                var model = inners.FirstOrDefault();
                if (model != null)
                {
                    viewModel.UpdateStatus(model);
                }
                return viewModel;
            }).ToList();

            // When the service has an assigned interval item that is not yet completed, progress
            // resumes from the number of stored blocks against ExpectedBlocks. A protocol callback
            // is then registered to follow later packets.
            intervalViewModel = this.model.WorkItems.FirstOrDefault(item => item.WorkItemId == WorkItem.IntervalHistoryId);
            intervalWorkItem = service.WorkItems.FirstOrDefault(item => item.Id == WorkItem.IntervalHistoryId && item.IsAssigned == true && item.CompletedOn.HasValue == false) as PeriodWrokItem;
            if (intervalWorkItem != null && intervalViewModel != null)
            {
                intervalViewModel.MaxProgress = intervalWorkItem.ExpectedBlocks;
                intervalViewModel.Progress = service.HistoricalIntervalData.Count;
                intervalViewModel.ProgressVisible = true;

                if (progressMonitor == null && communications != null)
                {
                    progressMonitor = communications.Protocol.RegisterCallback(MonitorProgress);
                }
            }

            dailyViewModel = this.model.WorkItems.FirstOrDefault(item => item.WorkItemId == WorkItem.DailyHistoryId);
            dailyWorkItem = service.WorkItems.FirstOrDefault(item => item.Id == WorkItem.DailyHistoryId && item.IsAssigned == true && item.CompletedOn.HasValue == false) as PeriodWrokItem;
            if (dailyWorkItem != null && dailyViewModel != null)
            {
                dailyViewModel.MaxProgress = dailyWorkItem.ExpectedBlocks;
                dailyViewModel.Progress = service.HistoricalDailyData.Count;
                dailyViewModel.ProgressVisible = true;

                if (progressMonitor == null && communications != null)
                {
                    progressMonitor = communications.Protocol.RegisterCallback(MonitorProgress);
                }
            }

            // Must come after the model is built, because UpdateButtons reads model.WorkItems.
            UpdateButtons();

            this.model.Synchronizer = view;
            this.view.DataContext = this.model;
            this.view.WorkItemDataSource = this.model.WorkItems;
            this.view.Display();
        }

        /// <summary>
        /// Queues the action on the thread pool. Any exception is swallowed and stops the item's
        /// processing, and continuation callbacks run inside the action keep that protection.
        /// </summary>
        private void ExecuteThreadedTask(WorkItemViewModel viewModel, Action action)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    action();
                }
                catch
                {
                    viewModel.StopProcessing();
                }
            });
        }

        /// <summary>
        /// Handles only history packets whose source matches the current service's serial number.
        /// Progress is set to the count of stored blocks, not incremented, so repeated packets
        /// cannot push it past the real total.
        /// </summary>
        private void MonitorProgress(ParsedTransceiverReceivedPacket packet)
        {
            if (intervalWorkItem != null
                && packet.Source == model.CurrentService.AmrSerialNumber.ToUInt32()
                && packet is IntervalHistoryReceivedPacket)
            {
                intervalViewModel.Progress = model.CurrentService.HistoricalIntervalData.Count;
                intervalViewModel.ProgressVisible = intervalViewModel.Progress < intervalViewModel.MaxProgress;
                RefreshView();
            }

            if (dailyWorkItem != null
                && packet.Source == model.CurrentService.AmrSerialNumber.ToUInt32()
                && packet is DailyHistoryReceivedPacket)
            {
                dailyViewModel.Progress = model.CurrentService.HistoricalDailyData.Count;
                dailyViewModel.ProgressVisible = dailyViewModel.Progress < dailyViewModel.MaxProgress;
                RefreshView();
            }
        }

        private void OnProcess(object sender, EventArgs e)
        {
            try
            {
                // The selected index addresses model.WorkItems directly, so the view's rows must
                // keep the order of the list bound in Display.
                var viewModel = model.WorkItems[view.SelectedWorkItemIndex];
                if (viewModel.IsCompleted)
                {
                    // A completed item opens a blocking result display chosen by the item's key;
                    // an unfinished one starts processing, with RefreshView as its refresh
                    // callback.
                    using (var display = new BlockingWorkItemResultDisplay(() => workItemResultDisplayFactory(viewModel.Key)))
                    {
                        display.Display(view, model.CurrentService, viewModel);
                    }
                }
                else
                {
                    viewModel.StartProcessing(RefreshView);
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user with its message and stack trace instead of
                // propagating out of the event handler.
                textDialogDisplayer.ShowOn(view, String.Format(Resources.Work_Item_Process_Error_Message, Environment.NewLine, ex.Message, ex.StackTrace), Resources.Unexpected_Error_Encountered, TextDialogButtons.Ok);
            }
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Ignores updates for other services. For the current one it replaces the model's service
        /// and updates each view model that has a record with the same id; an inner Join leaves
        /// items without a record untouched.
        /// </summary>
        private void OnServiceUpdated(object sender, EventArgs<Service> e)
        {
            var service = e.Value;
            if (service.Id == model.CurrentService.Id)
            {
                model.CurrentService = service;
                var joined = model.WorkItems.Join(service.WorkItems, outer => outer.WorkItemId, inner => inner.Id,
                    (outter, inner) => new { Model = inner, ViewModel = outter });
                foreach (var item in joined)
                {
                    item.ViewModel.UpdateStatus(item.Model);
                }

                RefreshView();
            }
        }

        /// <summary>
        /// Skips the work once DisposeManaged has cleared the view.
        /// </summary>
        private void RefreshView()
        {
            if (view != null)
            {
                UpdateButtons();
                view.Refresh();
            }
        }

        /// <summary>
        /// Sets the Process button state for the selected item.
        /// </summary>
        private void UpdateButtons()
        {
            var viewModel = model.WorkItems[view.SelectedWorkItemIndex];
            // A completed item is always enabled and shows View. An unfinished item is enabled
            // only if it is unassigned, idle and a radio link exists, so an assigned but
            // incomplete item stays disabled even with a radio.
            model.ProcessEnable = viewModel.IsCompleted || (viewModel.IsAssigned == false && viewModel.IsProcessing == false && communications != null);
            if (viewModel.IsCompleted)
            {
                model.ProcessText = Resources.View;
            }
            else if (communications != null)
            {
                model.ProcessText = Resources.Collect;
            }
            else
            {
                model.ProcessText = Resources.No_Radio;
            }
        }

        /// <summary>
        /// Tears down in order: the protocol callback, then any item still processing, then the
        /// view's handlers and the view itself, and finally the service subscription. The
        /// communications field is cleared only in the branch where a callback was registered.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (communications != null && progressMonitor != null)
            {
                communications.Protocol.RemoveCallback(progressMonitor);
                progressMonitor = null;
                communications = null;
            }
            if (model != null && this.model.WorkItems != null && this.model.WorkItems.Count > 0)
            {
                foreach (var item in this.model.WorkItems.Where(wi => wi.IsProcessing))
                {
                    item.StopProcessing();
                }
                this.model = null;
            }
            if (view != null)
            {
                view.Process -= OnProcess;
                view.SelectionChanged -= OnSelectionChanged;
                view.SafeDispose();
                view = null;
            }
            if (serviceManager != null)
            {
                serviceManager.ServiceUpdated -= OnServiceUpdated;
                serviceManager = null;
            }
        }
    }
}
