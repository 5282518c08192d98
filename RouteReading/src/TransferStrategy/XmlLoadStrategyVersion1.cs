/*
 * Imports a route-reading load package into the database. Execute copies every file in the source
 * directory to a per-user application data folder, streams recload.xml from that copy into the
 * database through the data service, applies SetConfig.xml to the settings, and then deletes the
 * source files. Lookup sections become LookupItem sequences, while Routes are walked route by
 * route and account record by account record into Service objects. Record elements are dispatched
 * by name through serviceMapActions, and work item IDs through workItemProcessors. Execute seeds
 * the id counters and duplicate-tracking collections that the lazily enumerated mapping methods
 * read and update. GetSummary only inspects the source directory to report whether a load file is
 * there and how many services it holds.
 */
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Properties;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
  public class XmlLoadStrategyVersion1 : ILoadStrategy, ITransferStrategy
  {
    /// <summary>
    /// Source folder of the load package: GetSummary looks for recload.xml here, and Execute copies
    /// from it and empties it once the load has finished.
    /// </summary>
    private DirectoryInfo directory;
    private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
    /// <summary>
    /// Database the data service is created for; the shorter constructor fills it from the
    /// factory's default location.
    /// </summary>
    private FileInfo databaseFile;
    /// <summary>
    /// Receives the values read from SetConfig.xml and is saved once they are applied.
    /// </summary>
    private RouteReadingSettings settings;
    /// <summary>
    /// Maps an account record child element name to the action that stores its value on the
    /// Service; the factory lambda builds an action with an empty body.
    /// </summary>
    private LazyDictionary<string, Action<XmlReader, Service>> serviceMapActions = new LazyDictionary<string, Action<XmlReader, Service>>(key => (reader, service) => { });
    /// <summary>
    /// Last service id issued. Execute seeds it from the data service, and each account record
    /// pre-increments it, so the first new service gets seed + 1.
    /// </summary>
    private int serviceIdSeed;
    /// <summary>
    /// Last route id issued, seeded with the count of stored routes: with 3 routes already stored,
    /// the loaded routes get ids 4, 5 and so on.
    /// </summary>
    private int routeIdSeed;
    /// <summary>
    /// Account ids with their service type ids, seeded from stored services and passed to
    /// PopulateLoadErrors with each new service.
    /// </summary>
    private MultiDictionary<string, int> uniqueAccountServices;
    /// <summary>
    /// Transmitter serial numbers with their read technology, seeded from stored services and
    /// passed to PopulateLoadErrors.
    /// </summary>
    private MultiDictionary<string, AmrTechnologyType> uniqueTransmitters;
    /// <summary>
    /// Route names already taken, stored or loaded earlier in this run; a repeat aborts the load.
    /// </summary>
    private IDictionary<string, Route> uniqueRoutes;
    /// <summary>
    /// Service types collected while MapServiceTypes is enumerated, then used by
    /// PopulateLoadErrors.
    /// </summary>
    private List<LookupItem> serviceTypes;
    /// <summary>
    /// Display field label text by label id. Execute creates it with a factory that returns an
    /// empty string, and MapDisplayFieldLabels fills it as its sequence is enumerated.
    /// </summary>
    private IDictionary<int, string> displayFieldLabels;
    /// <summary>
    /// Maps a work item id to its effect on the Service: technology ids only set
    /// ExpectedReadTechnology, and the named WorkItem ids add a work item.
    /// </summary>
    private LazyDictionary<int, Action<XmlReader, Service>> workItemProcessors = new LazyDictionary<int, Action<XmlReader, Service>>(key => (service, xmlReader) => {});

    /// <summary>
    /// Chains to the main constructor with the factory's default database location.
    /// </summary>
    public XmlLoadStrategyVersion1(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, DirectoryInfo directory,
      RouteReadingSettings settings) : this(routeReadingDataServiceFactory, directory, routeReadingDataServiceFactory.DefaultDatabaseLocation(), settings)
    {
    }

    public XmlLoadStrategyVersion1(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, DirectoryInfo directory,
      FileInfo databaseFile, RouteReadingSettings settings)
    {
      this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
      this.directory = directory;
      this.databaseFile = databaseFile;
      this.settings = settings;

      serviceMapActions.Add("DisplayFieldContents", AddDisplayFields);
      // An absent or non-numeric sequence number falls back to the service's Id, which is assigned
      // before any of its elements are read.
      serviceMapActions.Add("SequenceNumber", (reader, service) => { service.SequenceNumber = reader.ReadElementInt() ?? service.Id; });
      serviceMapActions.Add("AccountID", (reader, service) => { service.AccountId = reader.ReadElementString().Truncate(50); });
      serviceMapActions.Add("ServiceTypeID", (reader, service) => { service.ServiceTypeId = reader.ReadElementInt(); });
      serviceMapActions.Add("TxNumber", (reader, service) =>
      {
        service.AmrSerialNumber = reader.ReadElementString().Truncate(50);
        // Leading zeros are stripped for the normalized form, so "000123" becomes "123" and a
        // serial made only of zeros becomes empty.
        service.NormalizedAmrSerialNumber = service.AmrSerialNumber.TrimStart('0');
      });
      serviceMapActions.Add("MeterNumber", (reader, service) => { service.MeterSerialNumber = reader.ReadElementString().Truncate(50); });
      serviceMapActions.Add("MeterType", (reader, service) => { service.MeterType = reader.ReadElementInt(); });
      serviceMapActions.Add("ResolutionID", (reader, service) => { service.ResolutionId = reader.ReadElementInt(); });
      serviceMapActions.Add("GasPressureFactorID", (reader, service) => { service.GasPressureFactorId = reader.ReadElementInt(); });
      serviceMapActions.Add("AlertCodeID", (reader, service) =>
        {
          var code = reader.ReadElementInt();
          // Only a present, non-zero alert code adds a MessageCode; a 0 or an empty element adds
          // nothing.
          if (code != null && (code != 0 || code == null))
          {
            service.Codes.Add(new MessageCode(code.Value, MessageCodeType.Alert));
          }
        });

      serviceMapActions.Add("PreviousRead", (reader, service) => { service.PreviousRead = reader.ReadElementDouble(); });
      serviceMapActions.Add("HighReadLimit", (reader, service) => { service.RawReadingHighLimit = reader.ReadElementDouble(); });
      serviceMapActions.Add("LowReadLimit", (reader, service) => { service.RawReadingLowLimit = reader.ReadElementDouble(); });
      serviceMapActions.Add("Latitude", (reader, service) => { service.Latitude = reader.ReadElementDouble(); });
      serviceMapActions.Add("Longitude", (reader, service) => { service.Longitude = reader.ReadElementDouble(); });
      serviceMapActions.Add("WorkItems", AddWorkItems);
      serviceMapActions.Add("ExtendedComment", (reader, service) => { service.ExtendedCommentToReader = reader.ReadElementString().Truncate(255); });
      
      // When several technology work items appear, the one processed last decides
      // ExpectedReadTechnology. With none, it stays Manual, as set when the service is created.
      workItemProcessors.Add(0, (reader, service) => { service.ExpectedReadTechnology = AmrTechnologyType.Manual; });
      workItemProcessors.Add(1, (reader, service) => { service.ExpectedReadTechnology = AmrTechnologyType.Touch; });
      workItemProcessors.Add(4, (reader, service) => { service.ExpectedReadTechnology = AmrTechnologyType.OrionCe; });
      workItemProcessors.Add(5, (reader, service) => { service.ExpectedReadTechnology = AmrTechnologyType.Ramar; });
      workItemProcessors.Add(7, (reader, service) => { service.ExpectedReadTechnology = AmrTechnologyType.Datamatic; });
      workItemProcessors.Add(8, (reader, service) => { service.ExpectedReadTechnology = AmrTechnologyType.PermalogCe; });
      workItemProcessors.Add(20, (reader, service) => { service.ExpectedReadTechnology = AmrTechnologyType.OrionMe; });
      // Work items copy the service's AmrSerialNumber at the moment the ID is read, so TxNumber
      // must come before WorkItems in the account record for the item to carry it.
      workItemProcessors.Add(WorkItem.IntervalHistoryId, (reader, service) => { AddPeriodWorkItem(reader, service, new HistoricalIntervalDataWorkItem(service.AmrSerialNumber, true)); });
      workItemProcessors.Add(WorkItem.FirmwareVersionId, (reader, service) => { service.WorkItems.Add(new FirmwareVersionWorkItem(service.AmrSerialNumber, true)); });
      workItemProcessors.Add(WorkItem.DailyHistoryId, (reader, service) => { AddPeriodWorkItem(reader, service, new HistoricalDailyDataWorkItem(service.AmrSerialNumber, true)); });
      workItemProcessors.Add(WorkItem.ExtendedStatusId, (reader, service) => { service.WorkItems.Add(new ExtendedStatusWorkItem(service.AmrSerialNumber, true)); });
    }
    
    /// <summary>
    /// For each DisplayFieldContent child, builds a DisplayField tied to the service by its Id,
    /// takes the label id from ID and the value from Content, and appends it to the service.
    /// </summary>
    private void AddDisplayFields(XmlReader reader, Service service)
    {
      reader.ProcessChildren("DisplayFieldContent", (parent, subtree) =>
        {
          var displayField = new DisplayField();
          displayField.ServiceId = service.Id;
          
          while (subtree.Read())
          {
            if (subtree.NodeType == XmlNodeType.Element)
            {
              if (string.Equals(subtree.Name, "ID"))
              {
                displayField.LabelId = reader.ReadElementInt().GetValueOrDefault();
                // The name resolves through displayFieldLabels, so it is only filled if the
                // DisplayFields section came before Routes in the file; an unknown id gives the
                // factory's empty string.
                displayField.Name = displayFieldLabels[displayField.LabelId];
              }
              else if (string.Equals(subtree.Name, "Content"))
              {
                displayField.Value = reader.ReadElementString().Truncate(50);
              }
            }
          }

          service.DispayFields.Add(displayField);
        });
    }

    /// <summary>
    /// Adds the item at once, then reads to the end of the reader it is given, taking the capture
    /// window start from HistStartDateTime or StartDateTime through EnsureUtc; if both appear, the
    /// later one wins.
    /// </summary>
    private void AddPeriodWorkItem(XmlReader reader, Service service, PeriodWrokItem workItem)
    {
      service.WorkItems.Add(workItem);
      
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.Element)
        {
          if (string.Equals(reader.Name, "HistStartDateTime") || string.Equals(reader.Name, "StartDateTime"))
          {
            workItem.CaptureWindowStart = reader.ReadElementDateTime().EnsureUtc();
          }
        }
      }
    }

    /// <summary>
    /// Walks each WorkItem child, and for every ID element with a numeric value runs the matching
    /// processor on the same subtree, so that period items can read the date elements that follow.
    /// </summary>
    private void AddWorkItems(XmlReader reader, Service service)
    {
      reader.ProcessChildren("WorkItem", (parent, subtree) =>
        {
          while (subtree.Read())
          {
            if (subtree.NodeType == XmlNodeType.Element && string.Equals(subtree.Name, "ID"))
            {
              var workItemId = reader.ReadElementInt();
              if (workItemId != null)
              {
                workItemProcessors[workItemId.Value](subtree, service);
              }
            }
          }
        });
    }

    /// <summary>
    /// Builds one route with the next route id, records its name, and yields a Service for each
    /// AccountRecord under AccountRecords; as an iterator, none of this runs until the caller
    /// enumerates it.
    /// </summary>
    private IEnumerable<Service> ProcessRouteElement(XmlReader routeSubTree, IList<Error> errors)
    {
      Route route = new Route();
      route.Id = ++routeIdSeed;
      
      // Total Records element will be present but is not reliable in terms of being able to trust the number of route elements.
      while (routeSubTree.Read())
      {
        if (routeSubTree.NodeType == XmlNodeType.Element)
        {
          if (string.Equals(routeSubTree.Name, "Name"))
          {
            route.Name = routeSubTree.ReadElementString().NullableTrim().Truncate(50);
            if (uniqueRoutes.ContainsKey(route.Name))
            {
              // The trimmed name is checked against both stored routes and routes loaded earlier
              // from the same file; a duplicate stops the whole load.
              throw new ApplicationException(string.Format("Duplicate route {0} found", route.Name));
            }

            uniqueRoutes.Add(route.Name, route);
          }
          else if (string.Equals(routeSubTree.Name, "LoadDateTime"))
          {
            route.LoadedOn = routeSubTree.ReadElementDateTime();
          }
          else if (string.Equals(routeSubTree.Name, "AccountRecords"))
          {
            var services = routeSubTree.ProcessChildren("AccountRecord", (parent, serviceSubTree) =>
              {
                var service = new Service();
                // All services of a route reference the same Route object, so a Name or
                // LoadDateTime that appears after AccountRecords still ends up on it.
                service.Route = route;
                service.Id = ++serviceIdSeed;
                service.ExpectedReadTechnology = AmrTechnologyType.Manual;

                while (serviceSubTree.Read())
                {
                  if (serviceSubTree.NodeType == XmlNodeType.Element)
                  {
                    // Each child element is dispatched by its exact name.
                    serviceMapActions[serviceSubTree.Name](serviceSubTree, service);
                  }
                }

                // Validation runs after all elements are read, using the service types and
                // duplicate-tracking collections gathered so far. Findings go into errors, and the
                // service is returned either way.
                service.PopulateLoadErrors(errors, serviceTypes, uniqueAccountServices, uniqueTransmitters);
                
                return service;
              });

            foreach (var service in services)
            {
              yield return service;
            }
          }
        }
      }
    }

    /// <summary>
    /// Records each label in displayFieldLabels as it passes through, so the dictionary is only
    /// filled as far as the caller enumerates.
    /// </summary>
    private IEnumerable<LookupItem> MapDisplayFieldLabels(XmlReader reader)
    {
      foreach (var item in MapLookupItems(reader, "DisplayField"))
      {
        displayFieldLabels[item.Id] = item.Value;

        yield return item;
      }
    }

    /// <summary>
    /// Turns each childNodeName child into a LookupItem from its ID and Description elements. ID is
    /// read with .Value, so a missing ID throws InvalidOperationException.
    /// </summary>
    private IEnumerable<LookupItem> MapLookupItems(XmlReader reader, string childNodeName)
    {
      return reader.ProcessChildren(childNodeName, (parent, subtree) =>
        {
          var item = new LookupItem();

          while (subtree.Read())
          {
            if (subtree.NodeType == XmlNodeType.Element)
            {
              if (string.Equals(reader.Name, "ID"))
              {
                item.Id = reader.ReadElementInt().Value;
              }
              else if (string.Equals(reader.Name, "Description"))
              {
                item.Value = reader.ReadElementString().Truncate(50);
              }
            }
          }

          return item;
        });
    }

    /// <summary>
    /// Produces services across every Route child, each route's records being built on demand by
    /// ProcessRouteElement.
    /// </summary>
    public IEnumerable<Service> MapServices(XmlReader reader, IList<Error> errors)
    {
      // This has become convoluted. There are two levels of iteration required. The first through routes and then through account records.
      return reader.ProcessChildren("Route", (parent, routeSubTree) => ProcessRouteElement(routeSubTree, errors));
    }

    /// <summary>
    /// Adds each service type to serviceTypes while yielding it; that list only exists once Execute
    /// has created it.
    /// </summary>
    public IEnumerable<LookupItem> MapServiceTypes(XmlReader reader)
    {
      foreach (var item in MapLookupItems(reader, "ServiceType"))
      {
        serviceTypes.Add(item);

        yield return item;
      }
    }

    /// <summary>
    /// Nothing to release: Execute opens and closes its streams inside using blocks.
    /// </summary>
    public void CleanUp()
    {
    }

    public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
    {
      reporter.ProgressText = Resources.Copying_Files_Local;
      reporter.Style = ProgressStyle.Marquee;

      // The folder is named from the assembly's company and title. Every later read uses this copy
      // rather than the source directory.
      var internalDirectory = new DirectoryInfo(PathExtensions.CombinePaths(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AssemblyExtensions.GetCompany(), AssemblyExtensions.GetTitle(), "Load File Source"));
      if (!internalDirectory.Exists)
      {
        internalDirectory.Create();
      }

      foreach (FileInfo itemInfo in directory.GetFiles())
      {
        // Files with the same name are overwritten, so the copy matches the latest package.
        itemInfo.CopyTo(System.IO.Path.Combine(internalDirectory.FullName, itemInfo.Name), true);
      }

      var routeReadingDataService = routeReadingDataServiceFactory.CreateDataService(databaseFile.FullName);

      uniqueRoutes = new Dictionary<string, Route>();
      uniqueAccountServices = new MultiDictionary<string, int>();
      uniqueTransmitters = new MultiDictionary<string, AmrTechnologyType>();
      // New service and route ids continue after those already stored in the database.
      serviceIdSeed = routeReadingDataService.GetServiceIdSeed();

      var routes = routeReadingDataService.GetRoutes();
      routeIdSeed = routes.Count();
      // Stored route names become the duplicate set; ToDictionary throws if two stored routes
      // share a name.
      uniqueRoutes = routes.ToDictionary(item => item.Name);

      var services = routeReadingDataService.GetServices();
      foreach (var service in services)
      {
        if (service.ServiceTypeId != null)
        {
          // Only services with a service type are tracked per account, while every service is
          // tracked by its transmitter serial number.
          uniqueAccountServices.AddValue(service.AccountId, service.ServiceTypeId.Value);
        }

        uniqueTransmitters.AddValue(service.AmrSerialNumber, service.ExpectedReadTechnology);
      }

      serviceTypes = new List<LookupItem>();
      displayFieldLabels = new LazyDictionary<int, string>(key => string.Empty);

      reporter.Progress = 0;
      reporter.Style = ProgressStyle.Progress;

      // First throws InvalidOperationException when no copied file is named recload.xml, compared
      // case-insensitively.
      using (var recloadXmlStream = new FileStream(internalDirectory.GetFiles().First(item => string.Equals(item.Name, "recload.xml", StringComparison.OrdinalIgnoreCase)).FullName, FileMode.Open))
      using (var reader = XmlReader.Create(recloadXmlStream))
      {
        routeReadingDataService.AddMetaData("UnloadStrategy", "XmlVersion1");
        reader.MoveToContent();

        // The top level element will be DocumentElement
        routeReadingDataService.AddMetaData("FileVersion", reader.GetAttribute("version").Truncate(255));

        // The mapping methods read this same reader as Insert enumerates them, so the section
        // order in the file matters: ServiceTypes and DisplayFields must come before Routes for
        // the service mapping to see them.
        while (reader.Read())
        {
          if (reader.NodeType == XmlNodeType.Element)
          {
            if (string.Equals(reader.Name, "ServiceTypes"))
            {
              reporter.ProgressText = Resources.Loading_Service_Types;
              routeReadingDataService.Insert("ServiceType", MapServiceTypes(reader));
            }
            else if (string.Equals(reader.Name, "DisplayFields"))
            {
              reporter.ProgressText = Resources.Loading_Display_Field_Labels;
              routeReadingDataService.Insert("DisplayFieldLabel", MapDisplayFieldLabels(reader));
            }
            else if (string.Equals(reader.Name, "AlertCodes"))
            {
              reporter.ProgressText = Resources.Loading_Alert_Codes;
              routeReadingDataService.Insert("AlertCode", MapLookupItems(reader, "AlertCode"));
            }
            else if (string.Equals(reader.Name, "ReaderCodes"))
            {
              reporter.ProgressText = Resources.Loading_Information_Codes;
              routeReadingDataService.Insert("InformationCode", MapLookupItems(reader, "ReaderCode"));
            }
            else if (string.Equals(reader.Name, "TroubleCodes"))
            {
              reporter.ProgressText = Resources.Loading_Maintenance_Codes;
              routeReadingDataService.Insert("MaintenanceCode", MapLookupItems(reader, "TroubleCode"));
            }
            else if (string.Equals(reader.Name, "TotalRecords"))
            {
              // 3 is 1 per services directory(Orion/Touch)
              // Account Data + 1 per service(Orion/Touch) Account Data
              reporter.MaxProgress = reader.ReadElementInt().GetValueOrDefault() * 3;
            }
            else if (string.Equals(reader.Name, "Routes"))
            {
              reporter.ProgressText = Resources.Loading_Accounts;
              // errorAggregator is filled by PopulateLoadErrors during mapping and is also handed
              // to Insert.
              routeReadingDataService.Insert(MapServices(reader, errorAggregator), reporter, errorAggregator);
            }
          }
        }

        reader.Close();
        recloadXmlStream.Close();
      }

      // Get from setconfig.xml
      var settingsFile = new FileInfo(System.IO.Path.Combine(internalDirectory.FullName, "SetConfig.xml"));
      if (settingsFile.Exists)
      {
        using (var settingsXmlStream = new FileStream(settingsFile.FullName, FileMode.Open))
        using (var reader = XmlReader.Create(settingsXmlStream))
        {
          // Unmatched nodes are skipped with Read so the loop keeps moving toward EOF; matched
          // elements rely on their ReadElement call to advance.
          reader.Read();
          while (!reader.EOF)
          {
            if (reader.NodeType == XmlNodeType.Element)
            {
              if (string.Equals(reader.Name, "ShowComment"))
              {
                settings.ShowAlertCode = reader.ReadElementBoolean().GetValueOrDefault();
              }
              else if (string.Equals(reader.Name, "HighLowRekey"))
              {
                // A HighLowRekey of 0 or no value gives RequiresConfirmation; any other number,
                // such as 1, requires a retry entry.
                settings.ManualEntryExceptionProcessing = reader.ReadElementInt().GetValueOrDefault() == 0 ? ManualEntryExceptionProcessing.RequiresConfirmation : ManualEntryExceptionProcessing.RequiresRetryEntry;
              }
              else if (string.Equals(reader.Name, "Password"))
              {
                settings.Password = reader.ReadElementString();
              }
              else if (string.Equals(reader.Name, "AdvanceOnHighLow"))
              {
                settings.AdvanceOnHighLow = reader.ReadElementBoolean().GetValueOrDefault();
              }
              else if (string.Equals(reader.Name, "BeepOnHighLow"))
              {
                settings.BeepOnHighLow = reader.ReadElementBoolean().GetValueOrDefault();
              }
              else if (string.Equals(reader.Name, "ShowHighLow"))
              {
                settings.ShowHighLowValues = reader.ReadElementBoolean().GetValueOrDefault();
              }
              else if (string.Equals(reader.Name, "ShowPrevRead"))
              {
                settings.ShowPreviousRead = reader.ReadElementBoolean().GetValueOrDefault();
              }
              else if (string.Equals(reader.Name, "HighLowFail"))
              {
                settings.HighLowInclusive = reader.ReadElementBoolean().GetValueOrDefault();
              }
              else
              {
                reader.Read();
              }
            }
            else
            {
              reader.Read();
            }
          }

          reader.Close();
          settingsXmlStream.Close();
        }

        // Settings are saved, and the copied SetConfig.xml deleted, only when that file exists;
        // otherwise the current settings are left as they are.
        settings.Save();
        settingsFile.Delete();
      }

      // Clear the original directory of all the files
      directory.GetFiles().ForEach(item => item.Delete());
    }

    #region ITransfer Strategy

    /// <summary>
    /// Reports whether recload.xml is in the source directory and how many services it holds,
    /// without touching the database; a missing directory counts as no file.
    /// </summary>
    public virtual TransferSummary GetSummary()
    {
      var value = new TransferSummary();
      value.StrategyName = "(XML)";
      value.IconName = "Load_XML.png";

      FileInfo recloadFile = null;
      if (directory.Exists)
      {
        recloadFile = directory.GetFiles().FirstOrDefault(item => string.Equals(item.Name, "recload.xml", StringComparison.OrdinalIgnoreCase));
      }

      if ((value.IsAvailable = recloadFile != null))
      {
        try
        {
          // Get total count of records in recovery file.
          using (var recloadXmlStream = recloadFile.Open(FileMode.Open))
          using (var reader = XmlReader.Create(recloadXmlStream))
          {
            reader.MoveToContent();
            var fileVersion = reader.GetAttribute("version");

            var count = 0;
            var findCount = true;
            // Scanning stops at the first numeric TotalRecords. Files without one are counted by
            // AccountRecord elements, so three records give 3, and a TotalRecords found after some
            // records replaces the running count.
            while (findCount && reader.Read())
            {
              if (reader.NodeType == XmlNodeType.Element)
              {
                if (string.Equals(reader.Name, "TotalRecords"))
                {
                  var parsed = reader.ReadElementInt();
                  if (parsed != null)
                  {
                    count = parsed.Value;
                    findCount = false;
                  }
                }
                else if (string.Equals(reader.Name, "AccountRecord"))
                {
                  // This is a version without a total record element. Just count records instead of reading the value.
                  count++;
                }
              }
            }

            value.Text = string.Format(Resources.Services_N, count);
            if (!string.IsNullOrEmpty(fileVersion))
            {
              // A non-empty version attribute is appended to the strategy name in place of the
              // plain "(XML)".
              value.StrategyName = string.Format("(XML v{0})", fileVersion);
            }

            reader.Close();
            recloadXmlStream.Close();
          }
        }
        catch (Exception)
        {
          // Any failure while opening or reading the file marks the package unavailable and
          // corrupted.
          value.IsAvailable = false;
          value.Text = Resources.Corrupted_route_files_detected;
        }
      }
      else
      {
        value.Text = Resources.No_route_files_detected;
      }

      return value;
    }
    #endregion
  }
}
