/*
 * Drives the load/unload page. It builds transfer strategies for the configured transfer method,
 * pairs each one with its summary in a view model keyed by list position, and hands these to the
 * view. Selecting an entry runs that strategy with a progress reporter on the calling thread.
 * Afterwards the code either shows the collected messages behind an Ok menu or records the last
 * transfer event, then either rebuilds the list or closes and publishes BackPage(1). Memory stick
 * connection messages rebuild the list, and summary callbacks repaint it. Each rebuild recomputes
 * isLoad from whether a data service exists, and the factories read it. The factories and
 * ProcessTransfer use host, which Attach sets before its first rebuild.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RouteReading;
using CalvaVo.FieldSoftware.RouteReading.Messages;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Services;
using CalvaVo.FieldSoftware.RouteReading.TransferStrategy;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class LoadUnloadPagePresenter : BasePresenter, IPagePresenter
    {
        private ILoadUnloadPage view;
        private IMenuHost host;
        private IMediator mediator;
        private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        private IMemoryStickWatcher memoryStickWatcher;
        private RouteReadingSettings settings;
        private Func<IProgressReporterForm> progressReporterFactory;
        private IContainer container;
        /// <summary>
        /// Keyed by the entry's position in the list shown, which is the index ItemSelected passes.
        /// It is replaced with a new dictionary on every rebuild.
        /// </summary>
        private Dictionary<int, TransferSummaryViewModel> transferStrategies;
        /// <summary>
        /// True when no data service could be created for the default database location.
        /// CreateCombinedFtpStrategies forces it to true.
        /// </summary>
        bool isLoad;
        /// <summary>
        /// Looked up with settings.TransferMethod through the indexer, so only the four methods
        /// registered below have a factory.
        /// </summary>
        private Dictionary<TransferMethod, Func<IEnumerable<ITransferStrategy>>> transferStrategyFactories;

        public LoadUnloadPagePresenter(
            ILoadUnloadPage view,
            IMediator mediator,
            IRouteReadingDataServiceFactory routeReadingDataServiceFactory,
            IMemoryStickWatcher memoryStickWatcher,
            RouteReadingSettings settings,
            IContainer container)
        {
            this.view = view;
            this.mediator = mediator;
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.memoryStickWatcher = memoryStickWatcher;
            this.settings = settings;
            this.container = container;
            this.view.ChangeCulture(Resources.Culture);
            // ProcessTransfer can run on a thread-pool thread through auto start, so the reporter
            // is created inside view.Invoke. Waiting on the handle makes the caller return only
            // after the delegate has assigned progressReporter.
            this.progressReporterFactory = () =>
            {
                IProgressReporterForm progressReporter = null;
                var waitHandle = new ManualResetEvent(false);
                this.view.Invoke((Action) (() =>
                {
                    progressReporter = container.GetInstance<IProgressReporterForm>();
                    waitHandle.Set();
                }));
                waitHandle.WaitOne();
                return progressReporter;
            };
            // Both subscriptions are removed in DisposeManaged.
            view.ItemSelected += OnItemSelected;
            mediator.Subscribe<MemoryStickConnectionChanged>(OnDeviceArrived);
            transferStrategyFactories = new Dictionary<TransferMethod, Func<IEnumerable<ITransferStrategy>>>();
            transferStrategyFactories[TransferMethod.MemoryStick] = CreateMemoryStickStrategies;
            transferStrategyFactories[TransferMethod.Ftp] = CreateFtpStrategies;
            transferStrategyFactories[TransferMethod.FtpCombined] = CreateCombinedFtpStrategies;
            transferStrategyFactories[TransferMethod.DataSynchronization] = CreateBeaconStrategies;
        }

        /// <summary>
        /// Picks the label by priority: beacon first, then load, then unload. With beacon enabled
        /// and isLoad true, it saves Synched followed by the local time.
        /// </summary>
        private void SaveLastTransferEventText()
        {


            string lastTransferEventText = string.Empty;
            if (settings.IsBeaconEnabled())
                lastTransferEventText = Resources.Synched;
            else if (this.isLoad)
                lastTransferEventText = Resources.Loaded;  
            else
                lastTransferEventText = Resources.Unloaded;
            // DateTime.Now.ToString() uses the current culture's format, so the stored text varies
            // with culture.
            settings.LastTranferEvent = lastTransferEventText + " " + DateTime.Now.ToString();
            settings.Save();
        }

        private void OnDeviceArrived(MemoryStickConnectionChanged msg)
        {
            UpdateTransferSummaries();
        }

        private void OnItemSelected(object sender, EventArgs<int> e)
        {
            // The watcher is resumed in the finally block, so it restarts even if the index lookup
            // or the transfer throws.
            memoryStickWatcher.Suspend();

            try
            {
                ProcessTransfer(e.Value);
            }
            finally
            {
                memoryStickWatcher.Resume();
            }
        }

        /// <summary>
        /// Does nothing for an entry whose summary is unavailable or that is already executing.
        /// Executing is set before the work starts, so a second request for the same entry while it
        /// runs is ignored.
        /// </summary>
        private void ProcessTransfer(int index)
        {
            var transferSummaryViewModel = transferStrategies[index];
            if (transferSummaryViewModel.Summary.IsAvailable && !transferSummaryViewModel.Executing)
            {
                transferSummaryViewModel.Executing = true;
                var progressReporter = progressReporterFactory();
                // In beacon or partial load/unload mode, the title is the data synchronization
                // text. Otherwise the title the factory wrote to host gets the participle ending
                // appended.
                progressReporter.Title = settings.IsBeaconEnabled() || settings.PartialLoadUnload ? Resources.Data_Synchronization : host.Title + Resources.Present_Participle_Ending;
                try
                {
                    progressReporter.Display();
                    transferSummaryViewModel.TransferStrategy.Execute(progressReporter, progressReporter);
                }
                catch (ApplicationException ex)
                {
                    progressReporter.Add(new Error(ErrorType.Information, ex.Message));
                }
                catch (Exception ex)
                {
                    progressReporter.Add(new Error(ErrorType.Information, string.Format(Resources.An_unexpected_error_was_encountered, ex.Message)));
                }

                // On cancel, nothing is saved. The rebuild replaces this view model, so its
                // Executing flag left as true has no lasting effect.
                if (progressReporter.Canceled)
                {
                    UpdateTransferSummaries();
                    progressReporter.Close();
                    return;
                }

                // The reporter enumerates the messages collected during the run. When there are
                // any, Executing is cleared only once the user presses Ok, so the entry cannot
                // rerun while the messages are on screen.
                if (progressReporter.Any())
                {
                    progressReporter.ProgressDisplayVisible = false;
                    progressReporter.AddMenu(Resources.Ok, () =>
                    {
                        transferSummaryViewModel.Executing = false;
                        // Any Information message counts as failure. The strategy is cleaned up,
                        // the list is rebuilt, and no last-event text is saved. Messages of other
                        // types alone fall through to the success path.
                        if (progressReporter.Any(error => error.Type == ErrorType.Information) && transferSummaryViewModel != null)
                        {
                            transferSummaryViewModel.TransferStrategy.CleanUp();
                            UpdateTransferSummaries();
                            progressReporter.Close();
                        }
                        else
                        {
                            SaveLastTransferEventText();
                            // On success after a load or with beacon enabled, the reporter closes
                            // and the page goes back one. After a plain unload, the list is
                            // rebuilt and the page stays.
                            if (this.isLoad || settings.IsBeaconEnabled())
                            {
                                if (!isLoad && !settings.IsBeaconEnabled())
                                {
                                    UpdateTransferSummaries();
                                    progressReporter.Close();
                                }
                                else
                                {
                                    if (isLoad || settings.IsBeaconEnabled())
                                    {
                                        progressReporter.Close();
                                        mediator.Publish(new BackPage(1));
                                    }
                                }
                            }
                            else
                            {
                                UpdateTransferSummaries();
                                progressReporter.Close();
                            }
                        }
                    });
                }
                else
                {
                    // Success with no messages: the same outcome choice as the Ok handler, but
                    // beacon is read from settings.BEACONFeaturesEnable instead of
                    // IsBeaconEnabled().
                    transferSummaryViewModel.Executing = false;
                    SaveLastTransferEventText();
                    if(isLoad || settings.BEACONFeaturesEnable)
                    {
                        if (!isLoad && !settings.BEACONFeaturesEnable)
                        {
                            UpdateTransferSummaries();
                            progressReporter.Close();
                        }
                        else
                        {
                            if (isLoad || settings.BEACONFeaturesEnable)
                            {
                                progressReporter.Close();
                                mediator.Publish(new BackPage(1));
                            }
                        }
                    }
                    else
                    {
                        UpdateTransferSummaries();
                        progressReporter.Close();
                    }
                }
            }
        }

        /// <summary>
        /// An iterator, so its body, including the host.Title write, runs only when
        /// UpdateTransferSummaries enumerates it. It yields one strategy.
        /// </summary>
        private IEnumerable<ITransferStrategy> CreateBeaconStrategies()
        {
            host.Title = Resources.Data_Synchronization;
            ITransferStrategy beaconStrat = container.GetInstance<BeaconTransferStrategy>();
            // The wrapper takes the inner strategy, so the Wi-Fi auto start applies around the
            // beacon transfer.
            if (settings.AutoStartWifiOnDataTransfer)
            {
                beaconStrat = new AutoWifiTransferStrategy(beaconStrat);
            }
            yield return beaconStrat; 
        }

        private IEnumerable<ITransferStrategy> CreateFtpStrategies()
        {
            // Partial mode gives Load_Unload, otherwise isLoad chooses Load or Unload. For
            // example, isLoad false with partial off gives Unload.
            host.Title = !isLoad && !settings.PartialLoadUnload ? Resources.Unload : settings.PartialLoadUnload ? Resources.Load_Unload : Resources.Load;
            ITransferStrategy ftpStrat = container.GetInstance<FtpTransferStrategy>();
            if (settings.AutoStartWifiOnDataTransfer)
            {
                ftpStrat = new AutoWifiTransferStrategy(ftpStrat);
            }
            yield return ftpStrat;
        }

        private IEnumerable<ITransferStrategy> CreateCombinedFtpStrategies()
        {
            // Forcing isLoad to true makes a successful run save Loaded (unless beacon is enabled)
            // and navigate back. This holds whether a database exists or not.
            isLoad = true;
            host.Title = Resources.Load_Unload;
            // Resolves the instance registered under the name "Combined" rather than the default
            // FtpTransferStrategy.
            ITransferStrategy ftpStrat = container.GetInstance<FtpTransferStrategy>("Combined");
            if (settings.AutoStartWifiOnDataTransfer)
            {
                ftpStrat = new AutoWifiTransferStrategy(ftpStrat);
            }
            yield return ftpStrat;
        }

        /// <summary>
        /// Not an iterator, so it runs as soon as it is called. When a database exists, the unload
        /// strategy comes first. Load strategies follow when loading or in partial mode.
        /// </summary>
        private IEnumerable<ITransferStrategy> CreateMemoryStickStrategies()
        {
            host.Title = !isLoad && !settings.PartialLoadUnload ? Resources.Unload : settings.PartialLoadUnload ? Resources.Load_Unload : Resources.Load;
            var strategies = new List<ITransferStrategy>();
            if (!isLoad)
                strategies.Add(container.GetInstance<MemoryStickUnloadStrategy>());
            if (isLoad || settings.PartialLoadUnload)
            {
                // The root load directory is always a candidate. When the root exists, each of its
                // immediate subdirectories is a candidate too.
                var loadDirectory = new DirectoryInfo(@"/Hard Disk/Load/");
                var possibleLoads = new List<ITransferStrategy>
                                        {
                                            new MemoryStickLoadStrategy(container, loadDirectory)
                                        };
                if (loadDirectory.Exists)
                {
                    DirectoryInfo[] subDirectories = loadDirectory.GetDirectories();
                    subDirectories.Select(subDir => new MemoryStickLoadStrategy(container, subDir)).ForEach(possibleLoads.Add);
                }
                // Keeps only the candidates whose summary is available. If none are, only the root
                // candidate is kept so the page still lists a load. For example, with the root and
                // two subdirectories where only the second subdirectory has data, just that one
                // remains.
                var loadsWithData = possibleLoads.Where(item => item.GetSummary().IsAvailable);
                if (loadsWithData.Any())
                {
                    possibleLoads = loadsWithData.ToList();
                }
                else if (possibleLoads.Count > 1)
                {
                    possibleLoads = possibleLoads.Take(1).ToList();
                }
                possibleLoads.ForEach(strategies.Add);
            }
            return strategies;
        }

        private void UpdateTransferSummaries()
        {
            if (Disposed)
                return;
            FileInfo databaseLocation = routeReadingDataServiceFactory.DefaultDatabaseLocation();

            IRouteReadingDataService dataService = routeReadingDataServiceFactory.CreateDataService(databaseLocation.FullName);
            // Set before the factory runs because the factories read isLoad to choose titles and
            // strategies.
            isLoad = dataService == null;

            var availableStrategies = new List<ITransferStrategy>();
            transferStrategyFactories[settings.TransferMethod]().ForEach(availableStrategies.Add);
            if (transferStrategies != null)
            {
                // Clearing the old callbacks stops replaced summaries from repainting the view or
                // triggering auto start.
                transferStrategies.Values.ForEach((item) => item.Summary.Updated = null);
            }
            transferStrategies = new Dictionary<int, TransferSummaryViewModel>();

            for (int i = 0; i < availableStrategies.Count; i++)
            {
                ITransferStrategy strategy = availableStrategies[i];
                TransferSummary transferSummary = strategy.GetSummary();
                // The for-loop variable is shared across iterations, so each callback captures its
                // own copy of the index.
                int tempIndex = i;
                // The callback always repaints the view. For the first entry with
                // AutoStartDataSync still set, it clears and saves the flag before queuing
                // ProcessTransfer(0), so the auto start happens once.
                transferSummary.Updated = () =>
                                              {
                                                  if (settings.AutoStartDataSync && tempIndex == 0)
                                                  {
                                                      settings.AutoStartDataSync = false;
                                                      settings.Save();
                                                      ThreadPool.QueueUserWorkItem((state) => ProcessTransfer(0));
                                                  }
                                                  view.Invalidate();
                                              };
                var summaryViewModel = new TransferSummaryViewModel(availableStrategies[i], transferSummary);
                transferStrategies[i] = summaryViewModel;
            }

            view.TransferSummaryDataSource = transferStrategies.Values.ToList();
            // Each registered factory returns at least one strategy: the memory stick factory
            // returns the unload strategy or at least one load. So First below finds an entry.
            view.SelectedIndex = 0;
            // Starts the first entry right away when its summary is already available. Otherwise
            // auto start waits for that summary's Updated callback.
            if (transferStrategies.Values.First().Summary.IsAvailable && settings.AutoStartDataSync)
            {
                settings.AutoStartDataSync = false;
                settings.Save();
                ThreadPool.QueueUserWorkItem((state) => ProcessTransfer(0));
            }
        }

        public void Attach(IMenuHost host)
        {
            // Stored before UpdateTransferSummaries because the factories write host.Title.
            this.host = host;
            host.ConfigureMenu("Settings", () =>
                                                        {
                                                            mediator.Publish(new ChangePage("RouteReadingSettings"));
                                                        });
            host.LeftText = Resources.Menu;
            host.RightText = Resources.Back;
            host.AddMenu("Read Route").AddMenu("Program & Quick Read").AddMenu("Route File Management").AddMenu("Settings").AddMenuSeperator().AddMenu("Exit");
            UpdateTransferSummaries();
            host.Attach(view);
        }

        /// <summary>
        /// Reverses Attach and the constructor: the menu is removed, summary callbacks are cleared
        /// so they stop calling into this presenter, the view is detached and disposed, and the
        /// mediator subscription is dropped. The null checks let a second call skip work already
        /// done.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (host != null)
            {
                host.UnconfigureMenu("Settings");
                host.ClearMenus();
                host = null;
            }
            if (transferStrategies != null)
            {
                foreach (var summaryViewModel in transferStrategies.Values)
                {
                    summaryViewModel.Summary.Updated = null;
                }
                transferStrategies = null;
            }
            if (view != null)
            {
                view.ItemSelected -= OnItemSelected;
                view.Remove();
                view.SafeDispose();
                view = null;
            }
            if (mediator != null)
            {
                mediator.Unsubscribe<MemoryStickConnectionChanged>(OnDeviceArrived);
                mediator = null;
            }
        }

    }
}
