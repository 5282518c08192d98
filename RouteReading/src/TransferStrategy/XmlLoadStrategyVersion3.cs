/*
 * Loads a version-3 XML route file into the route-reading database, and reports whether such a
 * file is waiting to be loaded. Execute copies the source folder's files to a per-user folder and
 * seeds ids and duplicate-check sets from the database. It then walks the XML once, sending lookup
 * sections, route names and accounts to the data service. Each account is built by looking up
 * every child element's name in serviceMapActions, and work-item elements are looked up in
 * workItemProcessors. Names found in neither table fall back to a do-nothing action. GetSummary
 * only reads as far as the account total.
 */
namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Xml;
	using CalvaVo.FieldSoftware.Collections;
	using CalvaVo.FieldSoftware.RouteReading.Model;
	using CalvaVo.FieldSoftware.RouteReading.Properties;
	using CalvaVo.FieldSoftware.RouteReading;
	using Ionic.Zip;

	public class XmlLoadStrategyVersion3 : ILoadStrategy
	{
		private DirectoryInfo directory;
		private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
		private FileInfo databaseFile;
		private RouteReadingSettings settings;
		/// <summary>
		/// Last service id used; Execute seeds it from the database and each account takes the next
		/// value.
		/// </summary>
		private int serviceIdSeed;
		private int routeIdSeed;
		/// <summary>
		/// Every value is 1, so this works as a set of the read-center identifiers already stored.
		/// </summary>
		private Dictionary<string, int> uniqueAccountServices;
		/// <summary>
		/// Maps each stored AMR serial number to the read technologies already seen for it; used
		/// for duplicate checks on new accounts.
		/// </summary>
		private MultiDictionary<string, AmrTechnologyType> uniqueTransmitters;
		/// <summary>
		/// Filled from the routes already stored; the "route" action rejects an account whose route
		/// name is in it.
		/// </summary>
		private Dictionary<string, Route> uniqueRoutes;

		private List<LookupItem> serviceTypes;
		private IDictionary<int, string> displayFieldLabels;
		/// <summary>
		/// Route names declared in the file's routes section; the fallback factory set in Execute
		/// gives names not declared there one shared "Missing Route".
		/// </summary>
		private LazyDictionary<string, Route> routes;
		private LazyDictionary<string, Action<XmlReader, Service>> serviceMapActions;
		private LazyDictionary<string, Action<XmlReader, Service>> workItemProcessors;

		/// <summary>
		/// Uses the factory's default database location as the target database.
		/// </summary>
		public XmlLoadStrategyVersion3(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, DirectoryInfo directory, RouteReadingSettings settings)
			: this(routeReadingDataServiceFactory, directory, routeReadingDataServiceFactory.DefaultDatabaseLocation(), settings)
		{
		}

		public XmlLoadStrategyVersion3(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, DirectoryInfo directory, FileInfo databaseFile, RouteReadingSettings settings)
		{
			this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
			this.directory = directory;
			this.databaseFile = databaseFile;
			this.settings = settings;
			// Unknown child element names resolve to this empty action, so unexpected account
			// elements are ignored rather than failing the load.
			serviceMapActions = new LazyDictionary<string, Action<XmlReader, Service>>((key) =>
			{
				return (reader, service) =>
				{
				};
			}
			);
			serviceMapActions.Add("location", (reader, service) =>
			{
				service.Latitude = reader.GetAttribute("latitude").ToDouble();
				service.Longitude = reader.GetAttribute("longitude").ToDouble();
			}
			);
			serviceMapActions.Add("route", (reader, service) =>
			{
				// The route section has to come before accounts in the file, or every account gets
				// the shared missing route.
				service.Route = routes[reader.GetAttribute("name")];
				// Throws ApplicationException, ending the load, when the account's route name
				// matches a route already stored in the database.
				if (uniqueRoutes.ContainsKey(service.Route.Name))
				{
					throw new System.ApplicationException(string.Format("Duplicate route {0} found", service.Route.Name));
				}
			}
			);
			serviceMapActions.Add("endpoint", (reader, service) =>
			{
				service.AmrSerialNumber = reader.GetAttribute("serialNumber");
				// Strips leading zeros for matching, e.g. "000123" becomes "123".
				service.NormalizedAmrSerialNumber = service.AmrSerialNumber.TrimStart('0');
			}
			);
			serviceMapActions.Add("meter", (reader, service) =>
			{
				service.MeterSerialNumber = reader.GetAttribute("serialNumber");
				service.ResolutionId = reader.GetAttribute("readResolutionCode").ToInt32();
			}
			);
			serviceMapActions.Add("gasService", (reader, service) =>
			{
				// Both this and "meter" set ResolutionId, so whichever element comes later in the
				// account wins.
				service.ResolutionId = reader.GetAttribute("gasResolutionId").ToInt32();
				service.GasPressureFactorId = null;
			}
			);
			serviceMapActions.Add("readRestriction", (reader, service) =>
			{
				service.RawReadingLowLimit = reader.GetAttribute("lowReadLimit").ToDouble();
				service.RawReadingHighLimit = reader.GetAttribute("highReadLimit").ToDouble();
			}
			);
			serviceMapActions.Add("displayFields", (reader, service) =>
			{
				reader.ProcessChildren("field", (parent, displayFieldSubTree) =>
				{
					DisplayField item = new DisplayField();
					item.ServiceId = service.Id;
					// A missing id gives label 0, and a label id with no loaded label gets the
					// empty string from the fallback set in Execute.
					item.LabelId = parent.GetAttribute("id").ToInt32() ?? 0;
					item.Name = this.displayFieldLabels[item.LabelId];
					// The description, cut to 50 characters, is preferred over the value
					// attribute.
					item.Value = parent.GetAttribute("description").Truncate(50) ?? reader.GetAttribute("value").Truncate(50);
					service.DispayFields.Add(item);
				}
				);
			}
			);
			serviceMapActions.Add("workItems", (reader, service) =>
			{
				// Reads to the end of the account subtree, so every later element in the account
				// goes through workItemProcessors, not serviceMapActions.
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						workItemProcessors[reader.Name].Invoke(reader, service);
					}
				}
			}
			);
			serviceMapActions.Add("extendedComments", (reader, service) =>
			{
				using (var commentSubTree = reader.ReadSubtree())
				{
					commentSubTree.MoveToContent();
					// Stores the element's text content as the comment.
					service.ExtendedCommentToReader = commentSubTree.ReadElementString();
				}
			}
			);
			// Work-item names not listed below map to this empty action and are skipped.
			workItemProcessors = new LazyDictionary<string, Action<XmlReader, Service>>((key) =>
			{
				return (reader, service) =>
				{
				};
			}
			);
			workItemProcessors.Add("getExtendedStatus", (reader, service) =>
			{
				service.WorkItems.Add(new ExtendedStatusWorkItem(service.AmrSerialNumber, true));
			}
			);
			workItemProcessors.Add("getMobileConfiguration", (reader, service) =>
			{
				service.WorkItems.Add(new MobileConfigurationWorkItem(service.AmrSerialNumber, true));
			}
			);
			workItemProcessors.Add("getFirmwareVersion", (reader, service) =>
			{
				service.WorkItems.Add(new FirmwareVersionWorkItem(service.AmrSerialNumber, true));
			}
			);
			workItemProcessors.Add("getHistoricalReads", (reader, service) =>
			{
				// A period of "interval" in any letter case gives an interval item; any other or
				// missing period gives a daily one.
				PeriodWrokItem workItem = string.Equals(reader.GetAttribute("period"), "interval", StringComparison.OrdinalIgnoreCase) ? new HistoricalIntervalDataWorkItem(service.AmrSerialNumber, true) : (PeriodWrokItem)new HistoricalDailyDataWorkItem(service.AmrSerialNumber, true);
				// The start date is forced to UTC so capture windows compare consistently.
				workItem.CaptureWindowStart = reader.GetAttribute("startDate").ToDateTime().EnsureUtc();
				service.WorkItems.Add(workItem);
			}
			);
			workItemProcessors.Add("getEndpointStoredLocation", (reader, service) =>
			{
				service.WorkItems.Add(new GPSLocationWorkItem(service.AmrSerialNumber, true));
			}
			);
			workItemProcessors.Add("getFlowAnalysis", (reader, service) =>
			{
				service.WorkItems.Add(new FlowRateStudyResultsWorkItem(service.AmrSerialNumber, true));
			}
			);
			workItemProcessors.Add("startFlowAnalysis", (reader, service) =>
			{
				service.WorkItems.Add(new StartFlowRateStudyWorkItem(service.AmrSerialNumber, true));
			}
			);
		}

		/// <summary>
		/// Being an iterator, this records labels only as the sequence is enumerated, which here
		/// happens inside dataService.Insert.
		/// </summary>
		private IEnumerable<LookupItem> MapDisplayFieldLabels(XmlReader reader)
		{
			foreach (var item in MapLookupItems(reader))
			{
				displayFieldLabels[item.Id] = item.Value;
				yield return item;
			}
		}

		/// <summary>
		/// Id defaults to 0 when absent; the text prefers the description attribute, truncated to
		/// 50 characters, over the value attribute.
		/// </summary>
		private IEnumerable<LookupItem> MapLookupItems(XmlReader reader)
		{
			return reader.ProcessChildren("item",
				(parent, subTree) =>
				new LookupItem
					{
						Id = parent.GetAttribute("id").ToInt32() ?? 0,
						Value = parent.GetAttribute("description").Truncate(50) ?? subTree.GetAttribute("value").Truncate(50)
					}
				);
		}

		/// <summary>
		/// Like MapDisplayFieldLabels, fills serviceTypes only while the caller enumerates, so the
		/// list is complete only after Insert consumes it.
		/// </summary>
		private IEnumerable<LookupItem> MapServiceTypes(XmlReader reader)
		{
			foreach (var item in MapLookupItems(reader))
			{
				serviceTypes.Add(item);
				yield return item;
			}
		}

		/// <summary>
		/// Case-insensitive; null, empty and unrecognised values all map to Manual, while "orionme"
		/// maps to OrionMe.
		/// </summary>
		private AmrTechnologyType MapSystemType(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return AmrTechnologyType.Manual;
			}

			switch (value.ToUpper())
			{
				case "DATAMATIC":
					return AmrTechnologyType.Datamatic;

				case "MANUAL":
					return AmrTechnologyType.Manual;

				case "ORIONCE":
					return AmrTechnologyType.OrionCe;

				case "ORIONME":
					return AmrTechnologyType.OrionMe;

				case "PERMALOGCE":
					return AmrTechnologyType.PermalogCe;

				case "RAMAR":
					return AmrTechnologyType.Ramar;

				case "TOUCH":
					return AmrTechnologyType.Touch;

				case "TRACE":
					return AmrTechnologyType.Trace;

				default:
					return AmrTechnologyType.Manual;
			}
		}

		private void ReadSettings(XmlReader reader)
		{
			// The subtree reader is limited to the configurationSetting element, so the loop ends
			// at its closing tag.
			var subTree = reader.ReadSubtree();
			subTree.Read();
			// Recognised elements are consumed by the ReadElement calls; other nodes, including
			// the wrapper element itself, are stepped over with Read so the loop always advances.
			while (!subTree.EOF)
			{
				if (subTree.NodeType == XmlNodeType.Element)
				{
					if (string.Equals(subTree.Name, "showComment"))
					{
						settings.ShowAlertCode = subTree.ReadElementBoolean() ?? false;
					}
					else if (string.Equals(subTree.Name, "highLowRekey"))
					{
						// A value of 0, or none, requires re-entry of the reading; any other
						// number requires confirmation instead.
						settings.ManualEntryExceptionProcessing = (subTree.ReadElementInt() ?? 0) == 0 ? ManualEntryExceptionProcessing.RequiresRetryEntry : ManualEntryExceptionProcessing.RequiresConfirmation;
					}
					else if (string.Equals(subTree.Name, "password"))
					{
						settings.Password = subTree.ReadElementString();
					}
					else if (string.Equals(subTree.Name, "advanceOnHighLow"))
					{
						settings.AdvanceOnHighLow = subTree.ReadElementBoolean() ?? false;
					}
					else if (string.Equals(subTree.Name, "beepOnHighLow"))
					{
						settings.BeepOnHighLow = subTree.ReadElementBoolean() ?? false;
					}
					else if (string.Equals(subTree.Name, "showHighLow"))
					{
						settings.ShowHighLowValues = subTree.ReadElementBoolean() ?? false;
					}
					else if (string.Equals(subTree.Name, "showPrevRead"))
					{
						settings.ShowPreviousRead = subTree.ReadElementBoolean() ?? false;
					}
					else if (string.Equals(subTree.Name, "highLowFail"))
					{
						settings.HighLowInclusive = subTree.ReadElementBoolean() ?? false;
					}
					else
					{
						subTree.Read();
					}
				}
				else
				{
					subTree.Read();
				}
			}
		}

		/// <summary>
		/// Nothing to release; Execute disposes its own stream and reader.
		/// </summary>
		public void CleanUp()
		{
		}

		public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
		{
			reporter.ProgressText = Resources.Copying_Files_Local;
			reporter.Style = ProgressStyle.Marquee;
			// Files are staged under the user's application-data folder, in a company and product
			// subfolder named "Load File Source".
			var targetDirectory = new DirectoryInfo(PathExtensions.CombinePaths(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AssemblyExtensions.GetCompany(), AssemblyExtensions.GetTitle(), "Load File Source" }));
			string loadFileName = null;
			if (!targetDirectory.Exists)
			{
				targetDirectory.Create();
			}
			// The first file found whose name starts with "rcaload" becomes the load file; every
			// file is copied and any existing copy is overwritten.
			foreach (var item in directory.GetFiles())
			{
				if (loadFileName == null && item.Name.StartsWith("rcaload", StringComparison.OrdinalIgnoreCase))
				{
					loadFileName = item.Name;
				}

				item.CopyTo(Path.Combine(targetDirectory.FullName, item.Name), true);
			}
			var dataService = routeReadingDataServiceFactory.CreateDataService(databaseFile.FullName);
			serviceTypes = new List<LookupItem>();
			displayFieldLabels = new LazyDictionary<int, string>(key => string.Empty);
			uniqueRoutes = new Dictionary<string, Route>();
			uniqueAccountServices = new Dictionary<string, int>();
			uniqueTransmitters = new MultiDictionary<string, AmrTechnologyType>();
			serviceIdSeed = dataService.GetServiceIdSeed();
			var existingRoutes = dataService.GetRoutes();
			// New route ids continue from the count of existing routes, e.g. 4 stored routes give
			// the next route id 5.
			routeIdSeed = existingRoutes.Count();
			// ToDictionary throws if two stored routes share a name.
			uniqueRoutes = existingRoutes.ToDictionary(item => item.Name);
			var existingServices = dataService.GetServices();
			// Dictionary.Add throws if two stored services share a ReadCenterIdentifier.
			foreach (var item in existingServices)
			{
				uniqueAccountServices.Add(item.ReadCenterIdentifier, 1);
				uniqueTransmitters.AddValue(item.AmrSerialNumber, item.ExpectedReadTechnology);
			}
			var missingRoute = new Route();
			missingRoute.Name = "Missing Route";
			routes = new LazyDictionary<string, Route>(key => missingRoute);
			// Reads the staged copy, falling back to "rcaload.xml" when no matching name was seen.
			using (var file = new FileStream(Path.Combine(targetDirectory.FullName, loadFileName ?? "rcaload.xml"), FileMode.Open))
			{
				using (var reader = XmlReader.Create(file))
				{
					dataService.AddMetaData("UnloadStrategy", "XmlVersion3");
					reader.MoveToContent();
					// Header attributes are truncated to 255 characters before being stored as
					// metadata.
					dataService.AddMetaData("FileVersion", reader.GetAttribute("version").Truncate(255));
					dataService.AddMetaData("RCAFileIdentifier", reader.GetAttribute("id").Truncate(255));
					// Walks every node of the document; element names are matched
					// case-sensitively, and the helpers consume each section they handle.
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							if (string.Equals(reader.Name, "configurationSetting"))
							{
								ReadSettings(reader);
							}
							else if (string.Equals(reader.Name, "serviceDescriptions"))
							{
								reporter.ProgressText = "Loading Service Types";
								dataService.Insert("ServiceType", MapServiceTypes(reader));
							}
							else if (string.Equals(reader.Name, "displayFields"))
							{
								reporter.ProgressText = Resources.Loading_Display_Field_Labels;
								dataService.Insert("DisplayFieldLabel", MapDisplayFieldLabels(reader));
							}
							else if (string.Equals(reader.Name, "alertCodes"))
							{
								reporter.ProgressText = Resources.Loading_Alert_Codes;
								dataService.Insert("AlertCode", MapLookupItems(reader));
							}
							else if (string.Equals(reader.Name, "informationCodes"))
							{
								reporter.ProgressText = Resources.Loading_Information_Codes;
								dataService.Insert("InformationCode", MapLookupItems(reader));
							}
							else if (string.Equals(reader.Name, "maintenanceCodes"))
							{
								reporter.ProgressText = Resources.Loading_Maintenance_Codes;
								dataService.Insert("MaintenanceCode", MapLookupItems(reader));
							}
							else if (string.Equals(reader.Name, "routes"))
							{
								reader.ProcessChildren("route", (parent, routeSubTree) =>
								{
									var item = new Route();
									// Route ids continue from the seed, so with 4 stored routes
									// the file's first route gets 5.
									item.Id = ++routeIdSeed;
									item.Name = parent.GetAttribute("name").Truncate(50);
									routes[item.Name] = item;
								}
								);
							}
							else if (string.Equals(reader.Name, "accounts"))
							{
								reporter.ProgressText = Resources.Loading_Accounts;
								reporter.Progress = 0;
								// The progress range is three steps per account, e.g. a total of
								// 200 gives 600; a missing total gives 0.
								reporter.MaxProgress = reader.GetAttribute("total").ToInt32().GetValueOrDefault() * 3;
								reporter.Style = ProgressStyle.Normal;
								dataService.Insert(
									reader.ProcessChildren("account",
										(parent, accountSubTree) =>
										{
											var item = new Service();
											// The sequence number follows the id, so accounts keep
											// file order.
											item.Id = ++serviceIdSeed;
											item.SequenceNumber = item.Id;
											item.ExpectedReadTechnology = AmrTechnologyType.Manual;
											item.AccountId = parent.GetAttribute("accountId").Truncate(50);
											item.ServiceTypeId = parent.GetAttribute("service").ToInt32();
											item.ExpectedReadTechnology = MapSystemType(parent.GetAttribute("systemType"));
											item.PreviousRead = parent.GetAttribute("previousRead").ToDouble();
											int? code = parent.GetAttribute("alertCodeID").ToInt32();
											// The alert code is optional; only a parsable value
											// adds a code.
											if (code.HasValue)
											{
												item.Codes.Add(new MessageCode(code.Value, MessageCodeType.Alert));
											}
											item.ReadCenterIdentifier = parent.GetAttribute("id");
											while (accountSubTree.Read())
											{
												if (accountSubTree.NodeType == XmlNodeType.Element)
												{
													// Every child element of the account is dispatched
													// by its name.
													this.serviceMapActions[accountSubTree.Name].Invoke(accountSubTree, item);
												}
											}
											// Runs after all children are mapped, checking the
											// service against the loaded service types and the
											// stored accounts and transmitters.
											item.PopulateLoadProErrors(errorAggregator, this.serviceTypes, this.uniqueAccountServices, this.uniqueTransmitters);
											return item;
										}),
									reporter,
									errorAggregator);
							}
						}
					}
				}
			}
			// Settings read from configurationSetting are persisted only after the whole file
			// loads.
			settings.Save();
			// Source files are deleted only once loading succeeds; the staged copies remain.
			new List<FileInfo>(directory.GetFiles()).ForEach(item => item.Delete());
		}

		public TransferSummary GetSummary()
		{
			TransferSummary result = new TransferSummary();
			result.StrategyName = "(XML)";
			result.IconName = "Load_XML.png";
			FileInfo file = null;
			if (this.directory.Exists)
			{
				// Uses the same first-"rcaload"-file rule as Execute.
				file = this.directory.GetFiles().FirstOrDefault(item => item.Name.StartsWith("rcaload", StringComparison.OrdinalIgnoreCase));
			}
			// Assigns and tests availability in one step: available only when a load file exists.
			if (result.IsAvailable = file != null)
			{
				try
				{
					using (var stream = file.Open(FileMode.Open))
					{
						using (var reader = XmlReader.Create(stream))
						{
							reader.MoveToContent();
							var version = reader.GetAttribute("version");
							int total = 0;
							bool done = true;
							// The loop runs while done is true; reaching the accounts element
							// takes its total, 0 if absent, and stops.
							while (done && reader.Read())
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									if (string.Equals(reader.Name, "accounts"))
									{
										total = reader.GetAttribute("total").ToInt32().GetValueOrDefault();
										done = false;
									}
									else if (string.Equals(reader.Name, "account"))
									{
										// Counts only account elements seen before any accounts
										// element.
										total++;
									}
								}
							}
							result.Text = string.Format(CalvaVo.FieldSoftware.RouteReading.Properties.Resources.Services_N, total);
							if (!string.IsNullOrEmpty(version))
							{
								// A version of "3" gives the name "(XML v3)".
								result.StrategyName = string.Format("(XML v{0})", version);
							}
						}
					}
				}
				catch (Exception)
				{
					result.IsAvailable = false;
					result.Text = Resources.Corrupted_route_files_detected;
				}
			}
			else
			{
				result.Text = Resources.No_route_files_detected;
			}
			return result;
		}
	}
}
