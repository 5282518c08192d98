/*
 * Loads a route from UDC files. Execute copies the source directory into a local application-data
 * folder, fills a route-reading database from those copies, then deletes the source files. It
 * reads the lookup code files and the comment file first, then udc.dat's fixed header, then its
 * fixed-width service records through MapServices, and finally the RASETUP.TXT settings line.
 * MapServices relies on fields Execute prepares (id seeds, stored routes, usages, labels, comments
 * and route-name flags), so it must run after that set-up with the stream at the first record.
 * GetSummary only reads the service count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AssemblyExtensions = System.Reflection.AssemblyExtensions;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RouteReading.Model;
using Db = CalvaVo.FieldSoftware.RouteReading.Model.Db;
using StringExtensions = System.StringExtensions;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
	public class UdcLoadStrategy : ILoadStrategy
	{
		/// <summary>
		/// Uses the factory's default database location.
		/// </summary>
		public UdcLoadStrategy(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, DirectoryInfo directory, RouteReadingSettings settings)
			: this(routeReadingDataServiceFactory, directory, routeReadingDataServiceFactory.DefaultDatabaseLocation(), settings)
		{
		}

		public UdcLoadStrategy(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, DirectoryInfo directory, FileInfo databaseFile, RouteReadingSettings settings)
		{
			this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
			this.directory = directory;
			this.databaseFile = databaseFile;
			this.settings = settings;
		}

		/// <summary>
		/// Set in Execute from bit 0x0100 of the udc.dat version word, so version 0x0102 sets it
		/// and 0x0002 does not. When set, each record carries an 8-character route name instead of
		/// a 16-bit route number.
		/// </summary>
		protected bool HasStringRouteName { get; private set; }

		/// <summary>
		/// True when the header route name holds two dots in a row. MapServices then builds numeric
		/// route names from the record's sequence text plus a four-digit route number.
		/// </summary>
		protected bool HasSplitRouteName { get; private set; }

		/// <summary>
		/// Lazily yields one item per fixed 22-character record (2-character id, 20-character
		/// value) from a UTF-16 file whose records have no separators. The code runs only as Insert
		/// enumerates it, which is also when errors are added.
		/// </summary>
		private IEnumerable<Db.LookupItem> MapLookupItem(string lookupName, string file, IList<Error> errors)
		{
			int lineNumber = 1;
			using (var reader = new StreamReader(file, Encoding.Unicode))
			{
				while (!reader.EndOfStream)
				{
					var item = new Db.LookupItem();
					var idBuffer = new char[2];
					reader.Read(idBuffer, 0, 2);
					var valueBuffer = new char[20];
					reader.Read(valueBuffer, 0, 20);
					// Leading zeros are dropped before parsing, so "07" becomes 7.
					var id = new string(idBuffer).TrimStart('0').Trim().ToInt32();
					var value = new string(valueBuffer).NullableTrim();
					if (id.HasValue && !string.IsNullOrEmpty(value)) {
                        item.Id = id.Value;
                        item.Value = value;
					} else {
                        // The record number counts from 1. After the error is recorded, the item
                        // is still yielded with its default Id and Value.
                        errors.Add(new Error(ErrorType.Fatal, string.Format(Properties.Resources.Invalid_Found, lookupName, lineNumber)));
                    }
                    lineNumber++;
					yield return item;
				}

				reader.Close();
			}
		}

		/// <summary>
		/// Unlisted codes map to Unknown.
		/// </summary>
		private AmrTechnologyType MapReadMethod(ushort readMethod) {
		    switch (readMethod) {
                case 0x0000:
                    return AmrTechnologyType.Manual;
                case 0x0001:
                    return AmrTechnologyType.Touch;
                case 0x0004:
                    return AmrTechnologyType.OrionCe;
                case 0x0005:
                    return AmrTechnologyType.Ramar;
                case 0x0007:
                    return AmrTechnologyType.Datamatic;
                case 0x0008:
                    return AmrTechnologyType.PermalogCe;
                case 0x0014:
                    return AmrTechnologyType.OrionMe;
                default:
                    return AmrTechnologyType.Unknown;
            }
		}

		/// <summary>
		/// Lazily reads numberToRead fixed-width records from the current stream position. At two
		/// bytes per character, as the header offsets imply, a record is 442 bytes with string
		/// route names and 428 with numeric ones. Every read and skip below keeps that alignment,
		/// so changing one shifts all later fields and records.
		/// </summary>
		public IEnumerable<Db.Service> MapServices(FileStream reader, int numberToRead, IList<Error> errors)
		{
			// Creates each route once, on first use of its name, with the next id after
			// routeIdSeed. With three stored routes the first new name gets id 4, and later
			// services with that name share the same object.
			var uniqueRoutes = new Cache<string, Db.Route>(key => new Db.Route { Id = routeIdSeed += 1, Name = key });

			for (var i = 0; i < numberToRead; i++)
			{
				var service = new Db.Service();
				// Pre-increment, so new ids continue after the seed the data service reported.
				service.Id = serviceIdSeed += 1;

				var sequenceBuffer = reader.ReadUnicodeString(4);
				service.SequenceNumber = sequenceBuffer.ToInt32();

				// Values pair by position with the five header labels, numbered 1 to 5.
				for (var displayFieldLabelCt = 1; displayFieldLabelCt <= 5; displayFieldLabelCt++) {
				    var displayField = new Db.DisplayField {
                        LabelId = displayFieldLabelCt,
                        Name = displayFieldLabels[displayFieldLabelCt]
                    };
                    displayField.ServiceId = service.Id;
                    displayField.Value = reader.ReadUnicodeString(20);
                    service.DispayFields.Add(displayField);
				}

				service.AccountId = reader.ReadUnicodeString(20);
				service.AmrSerialNumber = reader.ReadUnicodeString(20);
				// Leading zeros are removed, so serials "000123" and "123" normalize alike.
				service.NormalizedAmrSerialNumber = service.AmrSerialNumber.TrimStart('0');
				service.ServiceTypeId = reader.ReadByte();
				// The key joins the account id with the numeric service type, so "A100" and 2 give
				// "A1002", in the same way as the keys built from the comment file. Accounts
				// without a comment get null.
				service.ExtendedCommentToReader = toReaderComments[service.AccountId + service.ServiceTypeId];
				reader.Seek(1, SeekOrigin.Current);

				string routeName = string.Empty;
                if (HasStringRouteName) {
				    routeName = reader.ReadUnicodeString(8);
				} else {
				    var routeNumber = reader.ReadLittleEndianUInt16();
				    if (HasSplitRouteName && !string.IsNullOrEmpty(sequenceBuffer)) {
				        // Sequence text "12" with route number 7 gives "120007".
				        routeName = $"{sequenceBuffer}{routeNumber:D4}";
				    } else {
				        routeName = routeNumber.ToString();
				    }
				}
				service.Route = uniqueRoutes.Get(routeName);
                // The name is checked against routes already stored in the database, not against
                // routes made by this load, so a record naming an existing route aborts the load
                // with an ApplicationException.
                if (this.uniqueRoutes.ContainsKey(service.Route.Name))
				    throw new ApplicationException(string.Format(Properties.Resources.Duplicate_route, service.Route.Name));

				var readMethod = reader.ReadLittleEndianUInt16();
				service.ExpectedReadTechnology = MapReadMethod(readMethod);

				reader.Seek(3, SeekOrigin.Current);
				var alertCode = reader.ReadByte();
				// A zero alert code means no alert.
				if (alertCode != 0x00)
                    service.Codes.Add(new MessageCode(alertCode, MessageCodeType.Alert));

				reader.Seek(38, SeekOrigin.Current);
				service.RawReadingHighLimit = reader.ReadDouble();
				service.RawReadingLowLimit = reader.ReadDouble();
				var previousReadBuffer = reader.ReadUnicodeString(15);
				service.PreviousRead = previousReadBuffer.ToDouble();

				reader.Seek(24, SeekOrigin.Current);
				var gasPressureBuffer = reader.ReadUnicodeString(5);
                service.GasPressureFactorId = null;
				// Empty pressure text leaves the factor unset.
				if (!string.IsNullOrEmpty(gasPressureBuffer)) {
                    if (!gasPressureBuffer.Contains(".")) {
                        // Text without a decimal point gets one after its first digit, so "1234"
                        // becomes 1.234.
                        gasPressureBuffer = gasPressureBuffer.Substring(0, 1) + "." + gasPressureBuffer.Substring(1);
                    }
                    service.GasPressureFactor = gasPressureBuffer.ToDouble();
                }

                reader.Seek(1, SeekOrigin.Current);
				var resolution = reader.ReadByte();
				// A zero resolution leaves ResolutionId unset.
				if (resolution != 0x00)
				    service.ResolutionId = resolution;

				reader.Seek(10, SeekOrigin.Current);
                
                // Checks the service against the header service types and the stored
                // account/service and transmitter usages, adding any problems to errors.
                ServiceExtensions.PopulateLoadErrors(service, errors, serviceTypes, uniqueAccountServices, uniqueTransmitters);
				yield return service;
			}
        }

		public void CleanUp()
		{
		}

		/// <summary>
		/// The load works from local copies. The source files are deleted only after the data
		/// service is disposed, and only if nothing before that throws.
		/// </summary>
		public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
		{
			reporter.ProgressText = Properties.Resources.Copying_Files_Local;
			reporter.Style = ProgressStyle.Marquee;

			var localDirectory = new DirectoryInfo(PathExtensions.CombinePaths(new[] {
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
				, AssemblyExtensions.GetCompany()
				, AssemblyExtensions.GetTitle()
				, "Load File Source" }));

			if (!localDirectory.Exists) {
				localDirectory.Create();
			}

			foreach (var file in directory.GetFiles()) {
                // Existing local copies are overwritten.
                file.CopyTo(Path.Combine(localDirectory.FullName, file.Name), true);
			}
		    
            var totalServices = default(ushort);
		    using (var dataService = routeReadingDataServiceFactory.CreateDataService(databaseFile.FullName)) {
		        uniqueRoutes = new Dictionary<string, Route>();
                uniqueAccountServices = new MultiDictionary<string, int>();
                uniqueTransmitters = new MultiDictionary<string, AmrTechnologyType>();
		        serviceIdSeed = dataService.GetServiceIdSeed();
		        var routes = dataService.GetRoutes();
		        // The seed is the count of stored routes, not their highest id.
		        routeIdSeed = routes.Count();
		        // ToDictionary throws if two stored routes share a name.
		        uniqueRoutes = routes.ToDictionary(item => item.Name);
                var accountServiceUsages = dataService.GetServices();
                foreach(var usage in accountServiceUsages) {
                    // Services without a service type are left out of the account/service usages
                    // but still count as transmitter usages.
                    if (usage.ServiceTypeId != null)
                        uniqueAccountServices.AddValue(usage.AccountId, usage.ServiceTypeId.Value);
                    uniqueTransmitters.AddValue(usage.AmrSerialNumber, usage.ExpectedReadTechnology);
                }
		        dataService.AddMetaData("UnloadStrategy", "Udc");


				// ** Load maintenance codes from file **
				reporter.ProgressText = Properties.Resources.Loading_Maintenance_Codes;
				// Insert drives the lazy MapLookupItem, so bad records surface as Fatal errors
				// during the insert.
				dataService.Insert("MaintenanceCode",
				                   MapLookupItem("Trouble Code", Path.Combine(localDirectory.FullName, "trcode.txt"), errorAggregator));

				reporter.ProgressText = "Loading Information Codes";
				dataService.Insert("InformationCode",
				                   MapLookupItem("Reader Code", Path.Combine(localDirectory.FullName, "rdcode.txt"), errorAggregator));

				reporter.ProgressText = "Loading Alert Codes";
				dataService.Insert("AlertCode",
				                   MapLookupItem("Alert Code", Path.Combine(localDirectory.FullName, "cmtcode.txt"), errorAggregator));


				// Load extended comments file
                reporter.ProgressText = Properties.Resources.Loading_Extended_Comments_to_Reader;
                toReaderComments = new LazyDictionary<string, string>(item => null);
                using (var toReaderCodeStream = new FileStream(Path.Combine(localDirectory.FullName, "comment.txt"), FileMode.Open)) {
                    // Comment records are 170 characters: the account is in characters 0 to 18,
                    // the service type in 20 and 21, and the comment text runs from 29 to the end.
                    // Trailing NULs and spaces are trimmed from the key parts.
                    while (toReaderCodeStream.NotAtEnd()) {
                        var slice = toReaderCodeStream.ReadUnicodeString(170);
                        if (slice == null) break;

                        var accountId = slice.Substring(0, 19).NullableTrim().TrimEnd('\0');
                        var serviceTypeBuffer = slice.Substring(20, 2).NullableTrim().TrimEnd('\0');
                        toReaderComments[accountId + serviceTypeBuffer] = slice.Substring(29);
                    }
                }


				reporter.ProgressText = Properties.Resources.Loading_Accounts;
				reporter.Progress = 0;
				reporter.Style = ProgressStyle.Continuous;

				// ** Load accounts from file **
				using (var udcReader = new FileStream(Path.Combine(localDirectory.FullName, "udc.dat"), FileMode.Open)) {
					var version = udcReader.ReadLittleEndianUInt16();
					HasStringRouteName = (version & 0x0100) == 0x0100;

				    // The header reads in order: version, 32 skipped bytes, three 10-character
				    // service type names, five 20-character labels, 28 skipped bytes, a
				    // 10-character route name (offset 322), 2 skipped bytes, the service count
				    // (offset 344, where GetSummary reads it) and 18 skipped bytes: the 364 bytes
				    // the unload copies.
				    udcReader.Seek(32, SeekOrigin.Current);


                    // Service type ids 1 to 3 follow the order of the three names in the header.
                    serviceTypes = new List<LookupItem>();
					serviceTypes.Add(new LookupItem { Id = 0x0001, Value = udcReader.ReadUnicodeString(10) });
					serviceTypes.Add(new LookupItem { Id = 0x0002, Value = udcReader.ReadUnicodeString(10) });
					serviceTypes.Add(new LookupItem { Id = 0x0003, Value = udcReader.ReadUnicodeString(10) });
					dataService.Insert("ServiceType", serviceTypes);

					// ** Read display lables **
					displayFieldLabels = new LazyDictionary<int, string>(key => string.Empty);
					var displayFields = new List<Db.LookupItem>();
					for (var i = 1; i <= 5; i++) {
						var item = new Db.LookupItem { Id = i, Value = udcReader.ReadUnicodeString(20) };
						displayFieldLabels[i] = item.Value;
						displayFields.Add(item);
					}
					dataService.Insert("DisplayFieldLabel", displayFields);

					// ** Examine header for route name information
					udcReader.Seek(28, SeekOrigin.Current);
					string headerRouteName = udcReader.ReadUnicodeString(10);
					udcReader.Seek(2, SeekOrigin.Current);

					// Looks for a '.' directly preceded by another '.', so "RT..05" sets the flag
					// and "RT.05" does not.
					HasSplitRouteName = headerRouteName.ToCharArray().Where((c, i) => c == '.' && i >= 1 && headerRouteName[i - 1] == c).Any();
					totalServices = udcReader.ReadLittleEndianUInt16();
					reporter.MaxProgress = totalServices * 3;
					udcReader.Seek(18, SeekOrigin.Current);

					// The stream is at offset 364, the first record, when Insert starts
					// enumerating MapServices.
					dataService.Insert(MapServices(udcReader, totalServices, errorAggregator), reporter, errorAggregator);
					udcReader.Close();
				}

                // Settings come from one comma-separated line that must hold exactly 21 fields.
                // Only some indexes are used, where "0" means off and any other text means on.
                var settingsFile = new FileInfo(Path.Combine(localDirectory.FullName, "RASETUP.TXT"));
                if (settingsFile.Exists) {
                    using (var reader = new StreamReader(settingsFile.FullName, Encoding.Unicode)) {
                        var configContent = reader.ReadLine() ?? string.Empty;
                        var items = configContent.Split(',');
                        // An empty, short or long line records a Fatal error and leaves settings
                        // unsaved, as does a missing file.
                        if (items.Length != 21) {
                            errorAggregator.Add(new Error(ErrorType.Fatal, Properties.Resources.Unable_to_load_settings_from_corrupted_file));
                        } else {
                            settings.ShowAlertCode = !string.Equals(items[0], "0");
                            settings.AdvanceOnHighLow = !string.Equals(items[1], "0");
                            settings.BeepOnHighLow = !string.Equals(items[2], "0");
                            settings.Password = items[4];
                            settings.ShowHighLowValues = !string.Equals(items[10], "0");
                            settings.ShowPreviousRead = !string.Equals(items[12], "0");
                            settings.HighLowInclusive = !string.Equals(items[15], "0");
                            // A field 16 other than "0" accepts manual entries outright; "0"
                            // requires confirmation.
                            settings.ManualEntryExceptionProcessing = !string.Equals(items[16], "0") ? ManualEntryExceptionProcessing.Accept : ManualEntryExceptionProcessing.RequiresConfirmation;
                            settings.Save();
                        }
                    }
                } else {
                    errorAggregator.Add(new Error(ErrorType.Fatal, Properties.Resources.Unable_to_load_setting_file_missing));
                }
            }
		    
            foreach (var file in directory.GetFiles()) {
		        file.Delete();
		    }
		}

		public TransferSummary GetSummary()
		{
			var summary = new TransferSummary();
			summary.StrategyName = "(UDC.DAT)";
			summary.IconName = "Load_UDC.png";

			FileInfo udcFile = null;
			if (directory.Exists) {
				// Matches the name case-insensitively, so "UDC.DAT" also counts.
				udcFile = directory.GetFiles().FirstOrDefault(item => string.Equals(item.Name, "udc.dat", StringComparison.OrdinalIgnoreCase));
			}
			// The assignment inside the condition records whether the file was found.
			if (summary.IsAvailable = udcFile != null) {
				using (var udcReader = udcFile.Open(FileMode.Open)) {
					// A freshly opened stream starts at 0, so this lands on the service count at
					// header offset 344.
					udcReader.Seek(344, SeekOrigin.Current);
					summary.Text = string.Format(Properties.Resources.Services_N, udcReader.ReadLittleEndianUInt16());
					udcReader.Close();
				}
			} else {
				summary.Text = Properties.Resources.No_route_files_detected;
			}

			return summary;
		}

        private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        private DirectoryInfo directory;
        private FileInfo databaseFile;
        private RouteReadingSettings settings;
        private IList<LookupItem> serviceTypes;
        /// <summary>
        /// Stored account/service and transmitter usages, passed to PopulateLoadErrors.
        /// </summary>
        private MultiDictionary<string, int> uniqueAccountServices;
        private MultiDictionary<string, AmrTechnologyType> uniqueTransmitters;
        /// <summary>
        /// Stored routes keyed by name, filled in Execute. MapServices rejects records whose route
        /// name is in here.
        /// </summary>
        private IDictionary<string, Route> uniqueRoutes;
        private IDictionary<int, string> displayFieldLabels;
	    /// <summary>
	    /// The last used service id; MapServices increments it before use.
	    /// </summary>
	    private int serviceIdSeed;
	    /// <summary>
	    /// Comment text keyed by account id plus service type.
	    /// </summary>
	    private LazyDictionary<string, string> toReaderComments;
	    /// <summary>
	    /// Starts at the stored route count; the route cache increments it before use.
	    /// </summary>
	    private int routeIdSeed;
	}
}
