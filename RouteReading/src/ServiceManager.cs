/*
 * Coordinates route reading over a loaded route database. It opens the data service, starts a
 * communication connector for each active device, walks the route's services forward or backward,
 * and applies incoming meter packets to the matching service. Initialize must run first, and its
 * progress steps must run in order: the first step creates the data service, fills the device and
 * connector lists, and appends the remaining steps. Connector events ReadingReceived and
 * StateChanged are re-raised as ServiceUpdated, UnknownReadingReceived and AmrStateChanged, and
 * each service a packet updates is also passed to the work item queue. A two-minute timer asks
 * that queue to rebuild itself, and Dispose stops the timer and connectors and lets the device
 * sleep again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RouteReading.CapturedPackets;
using CalvaVo.FieldSoftware.RouteReading.CommunicationConnectors;
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// Owns the connectors it creates and the timer, so a consumer must call Dispose to unhook and
    /// release them and to undo the sleep suppression set when the first service loads.
    /// </summary>
    public class ServiceManager : IServiceManager, IDisposable
    {
        private IRouteReadingDataServiceFactory _routeReadingDataServiceFactory;
        private IContainer _container;
        private Service _currentService;
        /// <summary>
        /// Devices whose technology the route allows, filtered from the configurations passed to
        /// Initialize; stays null until the database step of Initialize succeeds.
        /// </summary>
        private IList<DeviceConfiguration> _activeDevices;
        /// <summary>
        /// Created by the first Initialize step, and null before that or when creation failed.
        /// Navigation, Current's setter and packet handling all dereference it, so none of them may
        /// run before that step.
        /// </summary>
        private IRouteReadingDataService _dataService;
        /// <summary>
        /// Every connector created during Initialize, each subscribed to OnReadingReceived and
        /// OnStateChanged; Dispose walks this list to unsubscribe and dispose them.
        /// </summary>
        private IList<ICommunicationConnector> _communicationConnectors;
        /// <summary>
        /// Maps a communication technology to the function that builds its connector; looking up an
        /// unregistered technology runs the default function, which throws instead of returning a
        /// factory.
        /// </summary>
        private LazyDictionary<AmrTechnologyType, Func<DeviceConfiguration, ICommunicationConnector>> _connectorFactory;
        /// <summary>
        /// Starts as a NullWorkItemProcessQueue so the timer, Current's setter and packet handling
        /// can always call it, and is replaced only when the OrionMe work item step of Initialize
        /// succeeds.
        /// </summary>
        private IWorkItemProcessQueue _workItemProcessQueue;
        private IEnumerable<GasDriveCircle> _GasDriveCircles;
        private RouteReadingSettings _settings;
        /// <summary>
        /// Fires RestructureWorkItemQueue every 120000 ms (two minutes); applied packets push the
        /// next firing back by a full period.
        /// </summary>
        private Timer resetQueueTimer;

        public ServiceManager(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, IContainer container, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
        {
            _routeReadingDataServiceFactory = routeReadingDataServiceFactory;

            _container = container;

            // The lambda given to LazyDictionary is the fallback for keys that were never added,
            // and it throws an ApplicationException naming the technology. Initialize catches that
            // exception and shows it as a warning for that device.
            _connectorFactory =
                new LazyDictionary<AmrTechnologyType, Func<DeviceConfiguration, ICommunicationConnector>>(key =>
                                                                                                              {
                                                                                                                  // Default function in the case a communication technology
                                                                                                                  // connector factory does not contain a function for the
                                                                                                                  // requested key.
                                                                                                                  throw new ApplicationException(string.Format(Properties.Resources.Communication_connector_undefined_for_technology, key.ToString()));
                                                                                                              });

            // Register all known communication technology connector factories here.
            _connectorFactory.Add(AmrTechnologyType.OrionMe, CreateTransceiverProtocolConnector);
            // OrionMe and OrionCe share the same transceiver connector builder, while Touch
            // devices get a VersaProbe connector.
            _connectorFactory.Add(AmrTechnologyType.OrionCe, CreateTransceiverProtocolConnector);
            _connectorFactory.Add(AmrTechnologyType.Touch, CreateVerseProbeConnector);

            // True means forward: Next follows NextServiceId and Previous follows
            // PreviousServiceId, and false swaps the two.
            Direction = true;

            BoundaryConfirmationsEnabled = true;

            // Until Initialize installs a real queue, calls such as ManualUpdate, GoToService and
            // ServiceUpdated go to this placeholder.
            _workItemProcessQueue = new NullWorkItemProcessQueue();

            _GasDriveCircles = gasDriveCircles;

            _settings = settings;

            // The timer starts immediately with a two-minute due time and period, so it can fire
            // before Initialize has run and then only reaches the placeholder queue.
            resetQueueTimer = new Timer(RestructureWorkItemQueue, null, 120000, 120000);
        }

        /// <summary>
        /// Runs only when Dispose was not called. It passes false, so it only marks the object
        /// disposed and does not touch the timer, connectors or sleep state.
        /// </summary>
        ~ServiceManager()
        {
            Dispose(false);
        }

        protected bool Disposed { get; private set; }

        /// <summary>
        /// Resolves the cache, mediator, identity and sound player from the container on each call,
        /// and hands the connector the gas drive circles and settings given to this manager.
        /// </summary>
        private ICommunicationConnector CreateTransceiverProtocolConnector(DeviceConfiguration configuration)
        {
            return new TransceiverProtocolConnector(configuration, _container.GetInstance<Cache<CacheKey, object>>(), _container.GetInstance<IMediator>(), _container.GetInstance<IIdentity>(), _container.GetInstance<ISoundPlayer>(), _GasDriveCircles, _settings);
        }

        private ICommunicationConnector CreateVerseProbeConnector(DeviceConfiguration configuration)
        {
            return new VersaProbeConnector(configuration, _container.GetInstance<Func<IVersaProbeCommunications>>(), _container.GetInstance<IIdentity>(), _container.GetInstance<ISoundPlayer>());
        }

        /// <summary>
        /// Guarded by Disposed, so repeated calls do nothing. The timer is released first so no
        /// further queue rebuild is scheduled. Each connector's handlers are removed before it is
        /// disposed so it can no longer call back into this manager, and EnableSleep reverses the
        /// DisableSleep from the last Initialize step.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    if (resetQueueTimer != null)
                    {
                        resetQueueTimer.Dispose();
                        resetQueueTimer = null;
                    }
                    if (_communicationConnectors != null)
                    {
                        foreach (var connector in _communicationConnectors)
                        {
                            connector.ReadingReceived -= OnReadingReceived;
                            connector.StateChanged -= OnStateChanged;
                            connector.Dispose();
                        }
                        _communicationConnectors = null;
                    }
                    PowerManipulation.EnableSleep();
                }
                Disposed = true;
            }
        }

        /// <summary>
        /// Takes the neighbouring service id from the current service. When that id is null (the
        /// route end in that direction), it either wraps to wrappedServiceId or stays put. Example:
        /// Next with Direction true on a service whose NextServiceId is null raises WrapingForward;
        /// if no handler cancels, it moves to FirstServiceId, or 1 when that metadata is missing.
        /// </summary>
        private Service Move(Func<Service, int?> getSteppedServiceId, Func<int?> wrappedServiceId, ServiceBoundary boundary)
        {
            var serviceId = getSteppedServiceId(Current);

            // Short-circuit: with confirmations disabled, OnBoundaryChanged is never called, so no
            // BoundaryChanged event is raised and the move always wraps.
            if (!serviceId.HasValue && (!BoundaryConfirmationsEnabled || OnBoundaryChanged(boundary)))
            {
                serviceId = wrappedServiceId();
            }

            // When no id was found (route end with a cancelled wrap), Current is assigned to
            // itself. The setter's inequality check then skips all of its side effects.
            Current = serviceId.HasValue ? _dataService.GetService(serviceId.Value) : Current;

            return Current;
        }

        /// <summary>
        /// Determines if movement from the current service should continue or
        /// if the user is attempting to navigate past the beginning or the end
        /// of the loaded route. Raises the BoundaryChanged event so
        /// subscribers can prompt the user if desired.
        /// </summary>
        /// <param name="boundary">ServiceBoundary that was encountered for the attempted navigation.</param>
        /// <returns>True if navigation should continue; otherwise false.</returns>
        private bool OnBoundaryChanged(ServiceBoundary boundary)
        {
            var boundaryChangeArgs = new BoundaryChangedEventArgs(boundary);

            // Copies the delegate to a local so a handler unsubscribing between the null check and
            // the call cannot cause a null invocation.
            var boundaryChanged = BoundaryChanged;
            if (boundaryChanged != null)
                boundaryChanged(this, boundaryChangeArgs);

            // The result is the negation of Cancel after all handlers have run; with no
            // subscribers it reflects the event args' own Cancel value.
            return !boundaryChangeArgs.Cancel;
        }

        /// <summary>
        /// Runs when a connector reports a packet. The packet is matched to a service by technology
        /// and serial number. Packets for a service whose capturing is suppressed (for example
        /// while ClearReading runs) are dropped silently, and packets matching no service are
        /// forwarded unchanged as UnknownReadingReceived.
        /// </summary>
        private void OnReadingReceived(object sender, EventArgs<CapturedPacket> e)
        {
            var capturedReading = e.Value;

            var currentService = _dataService.FindService(capturedReading.Technology, capturedReading.SerialNumber);

            if (currentService != null)
            {
                if (!currentService.SuppressPacketCapturing)
                {
                    // UpdateService decides whether the packet changed the service; only when it
                    // returns true is the timer reset, the queue told and ServiceUpdated raised.
                    if (capturedReading.UpdateService(currentService, _dataService))
                    {
                        // Compares exact runtime types, so only these two packet classes (not
                        // subclasses) leave the timer alone. Any other applied packet postpones
                        // the next queue rebuild to two minutes from now.
                        if (capturedReading.GetType() != typeof(CapturedMobileMessagePacket) && capturedReading.GetType() != typeof(CapturedVersaProbePacket))
                            resetQueueTimer.Change(120000, 120000);
                        _workItemProcessQueue.ServiceUpdated(currentService);
                        var serviceUpdated = ServiceUpdated;
                        if (serviceUpdated != null)
                            serviceUpdated(this, new EventArgs<Service>(currentService));
                    }
                }
            }
            else
            {
                var unknownReading = UnknownReadingReceived;
                if (unknownReading != null)
                {
                    unknownReading(this, e);
                }
            }
        }

        /// <summary>
        /// Passes the connector's own sender through rather than this manager, so subscribers see
        /// which connector changed state.
        /// </summary>
        private void OnStateChanged(object sender, EventArgs<DeviceConfiguration> e)
        {
            var amrStateChanged = AmrStateChanged;
            if (amrStateChanged != null)
                amrStateChanged(sender, e);
        }

        /// <summary>
        /// Invoked by the timer on a thread-pool thread with a null state, and public so it can
        /// also be triggered directly. Any exception from ManualUpdate is swallowed so it cannot
        /// escape the timer callback.
        /// </summary>
        public void RestructureWorkItemQueue(object stateInfo)
        {
            try
            {
                _workItemProcessQueue.ManualUpdate();
            }
            catch
            {
                // Addresses the following typical exception according to CE team...<"Missing the database connection. You can only add entities to a service in the database.">
            }
        }

        #region IServiceManager members

        public event EventHandler<EventArgs<DeviceConfiguration>> AmrStateChanged;
        public event EventHandler<BoundaryChangedEventArgs> BoundaryChanged;

        /// <summary>
        /// Null until Initialize's database step has filtered the device configurations.
        /// </summary>
        public IEnumerable<DeviceConfiguration> ActiveDevices
        {
            get { return _activeDevices; }
        }

        public bool BoundaryConfirmationsEnabled { get; set; }

        public Service Current
        {
            get
            {
                return _currentService;
            }
            // The value must not be null, since its Id is read. Each change records the new
            // service as StartServiceId, so the next Initialize resumes there. The route boundary
            // event is raised for information only: its result is ignored, so handlers cannot
            // cancel a route change.
            set
            {
                if (_currentService != value)
                {
                    var oldValue = _currentService;
                    _currentService = value;

                    // The third argument tells AddMetaData whether StartServiceId already holds a
                    // non-empty value.
                    _dataService.AddMetaData("StartServiceId", value.Id.ToString(), !string.IsNullOrEmpty(_dataService.GetMetaData()["StartServiceId"]));

                    if (oldValue != null && oldValue.RouteId != value.RouteId)
                        // Raise RouteChanged Event
                        OnBoundaryChanged(ServiceBoundary.Route);

                    _workItemProcessQueue.GoToService(value);

                }
            }
        }

        public event EventHandler<EventArgs<Service>> ServiceUpdated;

        /// <summary>
        /// Provides the consumer with the ability to access the IRouteReadingDataService that was utilized
        /// when initializing the manger.
        /// </summary>
        public IRouteReadingDataService DataService
        {
            get { return _dataService; }
        }

        /// <summary>
        /// Read by Next and Previous on every call, so flipping it swaps their meaning immediately
        /// without any reload.
        /// </summary>
        public bool Direction { get; set; }

        public event EventHandler<EventArgs<CapturedPacket>> UnknownReadingReceived;

        /// <summary>
        /// Removes a captured reading from a service both in memory and in the database. Packet
        /// capture for the service is suppressed for the duration, so a packet arriving mid-clear
        /// cannot repopulate half-cleared fields. The alarm flags are written as NULL to the
        /// database, but they are set to false in memory only at the end.
        /// </summary>
        public void ClearReading(Service service)
        {
            service.SuppressPacketCapturing = true;

            // Read before the fields are cleared, because afterwards IsCompleted would see the
            // emptied service. Route counters are only taken back when the service had counted as
            // completed (read and its assigned work items done).
            var processed = service.IsCompleted(_GasDriveCircles, _settings) != null;

            service.CapturedReading = null;
            service.CapturedReadTechnology = null;
            service.IgnoreEncoderError = null;
            service.DailyReading = null;
            service.LoggedBy = null;
            service.Reading = null;
            service.ReadingCapturedOn = null;
            service.ReadingStatus = null;
            service.ExceptionProcessed = null;
            service.ExtendedStatus = null;
            service.FirmwareVersion = null;
            service.FlowRateResults = null;
            service.CapturedLatitude = null;
            service.CapturedLongitude = null;
            service.GpsCaptureMethod = null;
            service.MobileConfiguration = null;
            service.IsEndpointTimeSynchronized = null;
            service.FlowRateStudyStartedOn = null;

            // ClearSkipped receives the list first and may add its own column changes, so all of
            // them are written together by the single ExecuteUpdate below.
            var serviceChanges = new List<KeyValuePair<string, object>>();

            _dataService.ClearSkipped(service, serviceChanges);

            serviceChanges.Add(new KeyValuePair<string, object>("CapturedReading", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("CapturedReadTechnology", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("IgnoreEncoderError", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("DailyReading", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("LoggedBy", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("Reading", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("ReadingCapturedOn", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("ReadingStatus", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("ExceptionProcessed", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("ExtendedStatus", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasTamper", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasEncoderError", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasLeak", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasNoUsage", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasLowBattery", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasReverseFlow", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasEncoderEndOfLife", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasEseriesLowTemp", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasEncoderProgramAlarm", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasEncoderRemoval", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasEseriesSensorError", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasEncoderTemperature", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasProgramming", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasEseriesEmptyPipe", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("HasCoverRemoval", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("FirmwareVersion", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("FlowRateResults", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("CapturedLatitude", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("CapturedLongitude", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("GpsCaptureMethod", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("MobileConfiguration", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("IsEndpointTimeSynchronized", DBNull.Value));
            serviceChanges.Add(new KeyValuePair<string, object>("FlowRateStudyStartedOn", DBNull.Value));

            _dataService.ExecuteUpdate("Service", service.Id, serviceChanges.ToArray());

            // Historical data is deleted only when either collection has entries, which saves a
            // database statement for services that never had any.
            if (service.HistoricalIntervalData.Any() || service.HistoricalDailyData.Any())
            {
                service.HistoricalDailyData = new List<HistoryBlock>();
                service.HistoricalIntervalData = new List<HistoryBlock>();
                _dataService.ExecuteNonQuery("delete HistoricalData where ServiceId = @ServiceId", new KeyValuePair<string, object>("@ServiceId", service.Id));
            }

            // Unassigned work items are deleted in one statement and dropped from the in-memory
            // list. Assigned ones are kept but marked not completed again, so they count as open
            // work.
            if (service.WorkItems.Any())
            {
                _dataService.ExecuteNonQuery("delete WorkItem where ServiceId = @ServiceId and (IsAssigned is null or IsAssigned = 0)", new KeyValuePair<string, object>("@ServiceId", service.Id));

                // Iterates over a copy because removing from service.WorkItems while enumerating
                // it directly would throw.
                foreach (var workItem in service.WorkItems.ToList())
                {
                    if (workItem.IsAssigned.GetValueOrDefault())
                    {
                        workItem.CompletedOn = null;
                        _dataService.ExecuteNonQuery("UPDATE WorkItem SET CompletedOn = @CompletedOn WHERE Id = @id AND ServiceId = @ServiceId", new KeyValuePair<string, object>("@CompletedOn", DBNull.Value)
                                                                                                                                                    , new KeyValuePair<string, object>("@Id", workItem.Id)
                                                                                                                                                    , new KeyValuePair<string, object>("@ServiceId", workItem.ServiceId));
                    }
                    else
                    {
                        service.WorkItems.Remove(workItem);
                    }
                }
            }

            // Route counters are taken back only if the service had counted as completed, as
            // captured in processed before any field was cleared.
            if (processed)
            {
                _dataService.UpdateRouteCounters(service, false);
            }
            // Runs before the alarm flags below are reset, so the indicator counter update still
            // sees the flags the service had.
            _dataService.DecrementRouteIndicatorCounters(service);

            service.HasTamper = false;
            service.HasEncoderError = false;
            service.HasLeak = false;
            service.HasNoUsage = false;
            service.HasLowBattery = false;
            service.HasReverseFlow = false;
            service.HasEncoderEndOfLife = false;
            service.HasEseriesLowTemp = false;
            service.HasEncoderProgramAlarm = false;
            service.HasEncoderRemoval = false;
            service.HasEseriesSensorError = false;
            service.HasEncoderTemperature = false;
            service.HasProgramming = false;
            service.HasEseriesEmptyPipe = false;
            service.HasCoverRemoval = false;
            // Capture resumes only after every field, row and counter has been cleared.
            service.SuppressPacketCapturing = false;
        }

        /// <summary>
        /// Returns progress steps that the caller executes in order. Only the database step is in
        /// the list at first; when it succeeds, its action appends the connector steps, the
        /// optional work item step and the first-service step to the same list. The caller
        /// therefore has to pick up items added while a step runs. If the database step fails, the
        /// list stays at one step, marked blocking.
        /// </summary>
        public IList<RenderedProgressStep> Initialize(IEnumerable<DeviceConfiguration> deviceConfigurations)
        {
            var taskList = new List<RenderedProgressStep>();
            taskList.Add(new RenderedProgressStep(Properties.Resources.Opening_Database, string.Empty, startDatabaseTask =>
                       {
                           try
                           {
                               // Any exception while opening the default database location marks
                               // the step as blocking, shows the message and stack trace, and adds
                               // no further steps.
                               _dataService = _routeReadingDataServiceFactory.CreateDataService(_routeReadingDataServiceFactory.DefaultDatabaseLocation().FullName);
                           }
                           catch (Exception ex)
                           {
                               startDatabaseTask.Text = ex.Message + Environment.NewLine + ex.StackTrace;
                               startDatabaseTask.IconName = "GenericError.png";
                               startDatabaseTask.ErrorType = ErrorType.Blocking;
                               return;
                           }

                           if (_dataService == null)
                           {
                               startDatabaseTask.Text = Properties.Resources.No_route_loaded_You_must_load_a_route_before_capturing_readings;
                               startDatabaseTask.IconName = "GenericError.png";
                               startDatabaseTask.ErrorType = ErrorType.Blocking;
                           }
                           else
                           {
                               var serviceMetaData = _dataService.GetMetaData();

                               // Resume order: the recorded StartServiceId, else FirstServiceId,
                               // else service id 1, whenever an entry yields no number.
                               var startService = _dataService.GetService(serviceMetaData["StartServiceId"].ToInt32() ?? serviceMetaData["FirstServiceId"].ToInt32() ?? 1);

                               startDatabaseTask.IconName = "success.png";

                               // The route's technologies form a bit mask, and a missing entry
                               // becomes 0.
                               var amrTechnologies = (AmrTechnologyType)(serviceMetaData["AmrTechnologies"].ToInt32() ?? 0);

                               // A device is active only when every bit of its technology is set
                               // in the route mask, so a mask of 0 excludes every device whose
                               // technology has any bit set.
                               _activeDevices = deviceConfigurations.Where(item => (amrTechnologies & item.CommunicationTechnology) == item.CommunicationTechnology).ToList();

                               var versaProbe =
                                   _activeDevices.FirstOrDefault(item => item.CommunicationTechnology == AmrTechnologyType.Touch);
                               var transceiver =
                                   _activeDevices.FirstOrDefault(item => item.CommunicationTechnology == AmrTechnologyType.OrionCe);

                               // A VersaProbe and an OrionCe transceiver both on COM1 cannot both
                               // connect. The start service decides: if it expects a Touch read,
                               // the transceiver stays off; otherwise the probe stays off. Either
                               // way the device remains active and its step reports success.
                               if (versaProbe != null && versaProbe.PortName == "COM1" && transceiver != null && transceiver.PortName == "COM1")
                               {
                                   if (startService.ExpectedReadTechnology == AmrTechnologyType.Touch)
                                   {
                                       transceiver.ShouldConnect = false;
                                   }
                                   else
                                   {
                                       versaProbe.ShouldConnect = false;
                                   }
                               }

                               _communicationConnectors = new List<ICommunicationConnector>();

                               // Builds one step per active device, ordered by descending
                               // technology value. The query is deferred and only produces steps
                               // when ForEach enumerates it, and each step creates its connector
                               // only when that step runs.
                               var connectors = from item in _activeDevices
                                                orderby item.CommunicationTechnology descending
                                                select new RenderedProgressStep(
                                                    Properties.Resources.Starting + item.CommunicationTechnology.ToString(),
                                                    string.Empty,
                                                    technologyTask =>
                                                    {
                                                        ICommunicationConnector connector = null;
                                                        try
                                                        {
                                                            // An unregistered technology throws from the
                                                            // factory's default function and lands in the
                                                            // ApplicationException handler as a warning.
                                                            connector = _connectorFactory[item.CommunicationTechnology](item);
                                                            connector.ReadingReceived += OnReadingReceived;
                                                            connector.StateChanged += OnStateChanged;
                                                            // The connector is kept and stays subscribed even
                                                            // when its device fails to come alive, so a later
                                                            // Dispose still releases it.
                                                            _communicationConnectors.Add(connector);
                                                            // A device that was deliberately not connected
                                                            // counts as success; only a device that should
                                                            // connect but is not alive gets the Unable to start
                                                            // warning.
                                                            if (item.IsAlive || !item.ShouldConnect)
                                                            {
                                                                technologyTask.IconName = "success.png";
                                                            }
                                                            else
                                                            {
                                                                technologyTask.Text = Properties.Resources.Unable_to_start;
                                                                technologyTask.IconName = "warning.png";
                                                                technologyTask.ErrorType = ErrorType.Warning;
                                                            }
                                                        }
                                                        catch (ApplicationException ex)
                                                        {
                                                            technologyTask.Text = ex.Message;
                                                            technologyTask.IconName = "warning.png";
                                                            technologyTask.ErrorType = ErrorType.Warning;
                                                            if (connector != null)
                                                                connector.SafeDispose();
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            technologyTask.Text = ex.Message + Environment.NewLine + ex.StackTrace;
                                                            technologyTask.IconName = "warning.png";
                                                            technologyTask.ErrorType = ErrorType.Warning;
                                                            if (connector != null)
                                                                connector.SafeDispose();
                                                        }
                                                    });

                               connectors.ForEach(taskList.Add);

                               // The work item step is added only when the route includes OrionMe
                               // and at least one supplied configuration is OrionMe, checking all
                               // passed configurations rather than only the active ones.
                               if ((amrTechnologies & AmrTechnologyType.OrionMe) == AmrTechnologyType.OrionMe)
                               {
                                   if (deviceConfigurations.Any(item => item.CommunicationTechnology == AmrTechnologyType.OrionMe))
                                   {
                                       taskList.Add(new RenderedProgressStep(Properties.Resources.Initializing_Work_Items, string.Empty, workItemsTask =>
                                       {
                                           var cache = _container.GetInstance<Cache<CacheKey, object>>();
                                           // Needs an ITransceiverProtocol cached under the
                                           // OrionMe name. Without one, the step warns and the
                                           // placeholder queue stays in place.
                                           if (cache.ContainsEntry<ITransceiverProtocol>(AmrTechnologyType.OrionMe.ToString()))
                                           {
                                               try
                                               {
                                                   // The field is replaced before InitalizeQueue runs,
                                                   // so if initialization throws, the new, partly
                                                   // initialized queue stays in use while the step is
                                                   // reported as blocking.
                                                   _workItemProcessQueue =
                                                       new WorkItemProcessQueue(
                                                           cache.Get<ITransceiverProtocol>(AmrTechnologyType.OrionMe.ToString()));
                                                   _workItemProcessQueue.InitalizeQueue(_dataService, startService);
                                                   workItemsTask.IconName = "success.png";
                                               }
                                               catch (ApplicationException ex)
                                               {
                                                   workItemsTask.Text = ex.Message;
                                                   workItemsTask.IconName = "GenericError.png";
                                                   workItemsTask.ErrorType = ErrorType.Blocking;
                                               }
                                               catch (Exception ex)
                                               {
                                                   workItemsTask.Text = ex.Message + Environment.NewLine + ex.StackTrace;
                                                   workItemsTask.IconName = "GenericError.png";
                                                   workItemsTask.ErrorType = ErrorType.Blocking;
                                               }
                                           }
                                           else
                                           {
                                               workItemsTask.Text = Properties.Resources.ORION_Migratable_is_not_started;
                                               workItemsTask.IconName = "warning.png";
                                               workItemsTask.ErrorType = ErrorType.Warning;
                                           }
                                       }));
                                   }
                               }

                               // Runs last. Setting Current records the start service and moves
                               // the work item queue to it, and sleep is disabled until Dispose
                               // re-enables it.
                               taskList.Add(new RenderedProgressStep(Properties.Resources.Loading_First_Service, string.Empty, loadFirstServiceTask =>
                               {
                                   Current = startService;
                                   PowerManipulation.DisableSleep();
                                   loadFirstServiceTask.IconName = "success.png";
                               }));

                           }
                       }));
            return taskList;
        }

        /// <summary>
        /// With Direction false this moves along PreviousServiceId and wraps to LastServiceId, or
        /// to the data service's id seed when that metadata is missing.
        /// </summary>
        public Service Next()
        {
            if (Direction)
            {
                return Move(srv => srv.NextServiceId,
                            () => _dataService.GetMetaData()["FirstServiceId"].ToInt32() ?? 1,
                            ServiceBoundary.WrapingForward);
            }
            else
            {
                return Move(srv => srv.PreviousServiceId,
                            () => _dataService.GetMetaData()["LastServiceId"].ToInt32() ?? _dataService.GetServiceIdSeed(),
                            ServiceBoundary.WrapingBackward);
            }
        }

        /// <summary>
        /// Mirror of Next: with Direction true it steps back and wraps to the last service, and
        /// with Direction false it steps forward and wraps to FirstServiceId or 1.
        /// </summary>
        public Service Previous()
        {
            if (Direction)
            {
                return Move(srv => srv.PreviousServiceId,
                            () => _dataService.GetMetaData()["LastServiceId"].ToInt32() ?? _dataService.GetServiceIdSeed(),
                            ServiceBoundary.WrapingBackward);
            }
            else
            {
                return Move(srv => srv.NextServiceId,
                            () => _dataService.GetMetaData()["FirstServiceId"].ToInt32() ?? 1,
                            ServiceBoundary.WrapingForward);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is suppressed to keep it from running
            // Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
