/*
 * Keeps a route's services, routes, lookups, work items, history and metadata in one SQL CE
 * database over a single open connection. Every command on that connection runs under one lock,
 * and after Dispose it throws ObjectDisposedException instead. Readers are copied into lists
 * before the lock is released. The Service table is described by a list of column mappings whose
 * order fixes both the CREATE TABLE order and the ordinals used to read and insert. Subclasses
 * supply the four version-specific mappings, and version 2 also rewrites updates into its own
 * columns. Services fetched one at a time and the routes are cached as shared instances until
 * disposal, and a bulk Insert clears the service cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Text;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Data;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RouteReading.Persistance
{
    /// <summary>
    /// The route database (SQL CE) of one schema version: the tables Service, Route, DisplayField,
    /// WorkItem, HistoricalData, MetaData and the lookups (ServiceType, DisplayFieldLabel,
    /// AlertCode, InformationCode, MaintenanceCode). The versions differ in how a service's
    /// status, firmware version, mobile configuration and flow rate results are kept.
    /// </summary>
    public abstract class SqlCeRouteReadingDataService : IRouteReadingDataService
    {
        /// <summary>
        /// The only table names GetLookup and Insert(lookupName, …) accept, because the name is
        /// concatenated into the SQL text. CreateSchema gives each one the same two columns, Id and
        /// Value.
        /// </summary>
        public static readonly string[] LookupNames = { "ServiceType", "DisplayFieldLabel", "AlertCode", "InformationCode", "MaintenanceCode" };

        /// <summary>
        /// One connection serves every call. It is opened in the constructor if needed and disposed
        /// only by Dispose.
        /// </summary>
        private readonly SqlCeConnection connection;
        /// <summary>
        /// Serializes every command on the connection and guards the routes and serviceInstances
        /// caches. Monitor locks are re-entrant, so nested Locked or Query calls on the same
        /// thread, as in GetService → Complete → Query, do not deadlock.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// The factory passes a connection it has already opened. One that is not open is opened
        /// here, so the service can always issue commands right away.
        /// </summary>
        protected SqlCeRouteReadingDataService(SqlCeConnection connection, string fileName, int version)
        {
            this.connection = connection;
            FileName = fileName;
            Version = version;
            if (connection.State != ConnectionState.Open)
                connection.Open();
        }

        public string FileName { get; private set; }

        public int Version { get; private set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// The Service table's columns in table order.
        /// </summary>
        protected abstract IList<DatabaseColumn<Service>> ServiceColumns { get; }

        /// <summary>
        /// The columns every version keeps alike, around the version's own ones.
        /// </summary>
        protected static IList<DatabaseColumn<Service>> BuildServiceColumns(DatabaseColumn<Service> readingStatus, DatabaseColumn<Service> firmwareVersion, DatabaseColumn<Service> flowRateResults, DatabaseColumn<Service> mobileConfiguration)
        {
            // The order of this list is the Service table's column order when CreateSchema builds
            // it, and the ordinal order used by SELECT and by Insert's direct table records. A
            // version's own mappings sit at fixed places, so versions differ only in those four
            // slots. Moving an entry changes the layout of new files and how Insert lines up with
            // an existing table.
            var columns = new List<DatabaseColumn<Service>>
            {
                Int("Id", false, s => s.Id, (s, v) => s.Id = v.GetValueOrDefault()),
                Int("RouteId", true, s => s.RouteId, (s, v) => s.RouteId = v),
                Int("SequenceNumber", true, s => s.SequenceNumber, (s, v) => s.SequenceNumber = v),
                Int("NextServiceId", true, s => s.NextServiceId, (s, v) => s.NextServiceId = v),
                Int("PreviousServiceId", true, s => s.PreviousServiceId, (s, v) => s.PreviousServiceId = v),
                Text("AccountId", 50, s => s.AccountId, (s, v) => s.AccountId = v),
                Int("ServiceTypeId", true, s => s.ServiceTypeId, (s, v) => s.ServiceTypeId = v),
                Text("ReadCenterIdentifier", 255, s => s.ReadCenterIdentifier, (s, v) => s.ReadCenterIdentifier = v),
                Text("AmrSerialNumber", 50, s => s.AmrSerialNumber, (s, v) => s.AmrSerialNumber = v),
                Text("NormalizedAmrSerialNumber", 50, s => s.NormalizedAmrSerialNumber, (s, v) => s.NormalizedAmrSerialNumber = v),
                Text("MeterSerialNumber", 50, s => s.MeterSerialNumber, (s, v) => s.MeterSerialNumber = v),
                Int("MeterType", true, s => s.MeterType, (s, v) => s.MeterType = v),
                Int("ExpectedReadTechnology", true, s => (int)s.ExpectedReadTechnology, (s, v) => s.ExpectedReadTechnology = (AmrTechnologyType)v.GetValueOrDefault()),
                Int("CapturedReadTechnology", true, s => (int?)s.CapturedReadTechnology, (s, v) => s.CapturedReadTechnology = (AmrTechnologyType?)v),
                Text("CapturedReading", 50, s => s.CapturedReading, (s, v) => s.CapturedReading = v),
                Text("Reading", 50, s => s.Reading, (s, v) => s.Reading = v),
                Text("DailyReading", 50, s => s.DailyReading, (s, v) => s.DailyReading = v),
                Date("ReadingCapturedOn", s => s.ReadingCapturedOn, (s, v) => s.ReadingCapturedOn = v),
                // After the technology and the serial number: the status is read by them.
                readingStatus,
                new ExtendedStatusDatabaseColumn(),
                Text("LoggedBy", 50, s => s.LoggedBy, (s, v) => s.LoggedBy = v),
                Real("RawReadingHighLimit", s => s.RawReadingHighLimit, (s, v) => s.RawReadingHighLimit = v),
                Real("RawReadingLowLimit", s => s.RawReadingLowLimit, (s, v) => s.RawReadingLowLimit = v),
                Real("PreviousRead", s => s.PreviousRead, (s, v) => s.PreviousRead = v),
                Real("GasPressureFactor", s => s.GasPressureFactor, (s, v) => s.GasPressureFactor = v),
                Int("GasPressureFactorId", true, s => s.GasPressureFactorId, (s, v) => s.GasPressureFactorId = v),
                Int("ResolutionId", true, s => s.ResolutionId, (s, v) => s.ResolutionId = v),
                Real("Latitude", s => s.Latitude, (s, v) => s.Latitude = v),
                Real("Longitude", s => s.Longitude, (s, v) => s.Longitude = v),
                Real("CapturedLatitude", s => s.CapturedLatitude, (s, v) => s.CapturedLatitude = v),
                Real("CapturedLongitude", s => s.CapturedLongitude, (s, v) => s.CapturedLongitude = v),
                Text("GpsCaptureMethod", 50, s => s.GpsCaptureMethod, (s, v) => s.GpsCaptureMethod = v),
                firmwareVersion,
                flowRateResults,
                Date("FlowRateStudyStartedOn", s => s.FlowRateStudyStartedOn, (s, v) => s.FlowRateStudyStartedOn = v),
                mobileConfiguration,
                Flag("IsEndpointTimeSynchronized", s => s.IsEndpointTimeSynchronized, (s, v) => s.IsEndpointTimeSynchronized = v),
                Flag("HasTamper", s => s.HasTamper, (s, v) => s.HasTamper = v),
                Flag("HasEncoderError", s => s.HasEncoderError, (s, v) => s.HasEncoderError = v),
                Flag("HasLeak", s => s.HasLeak, (s, v) => s.HasLeak = v),
                Flag("HasNoUsage", s => s.HasNoUsage, (s, v) => s.HasNoUsage = v),
                Flag("HasLowBattery", s => s.HasLowBattery, (s, v) => s.HasLowBattery = v),
                Flag("HasReverseFlow", s => s.HasReverseFlow, (s, v) => s.HasReverseFlow = v),
                Flag("HasEncoderEndOfLife", s => s.HasEncoderEndOfLife, (s, v) => s.HasEncoderEndOfLife = v),
                Flag("HasEseriesLowTemp", s => s.HasEseriesLowTemp, (s, v) => s.HasEseriesLowTemp = v),
                Flag("HasEncoderProgramAlarm", s => s.HasEncoderProgramAlarm, (s, v) => s.HasEncoderProgramAlarm = v),
                Flag("HasEncoderRemoval", s => s.HasEncoderRemoval, (s, v) => s.HasEncoderRemoval = v),
                Flag("HasEseriesSensorError", s => s.HasEseriesSensorError, (s, v) => s.HasEseriesSensorError = v),
                Flag("HasEncoderTemperature", s => s.HasEncoderTemperature, (s, v) => s.HasEncoderTemperature = v),
                Flag("HasProgramming", s => s.HasProgramming, (s, v) => s.HasProgramming = v),
                Flag("HasEseriesEmptyPipe", s => s.HasEseriesEmptyPipe, (s, v) => s.HasEseriesEmptyPipe = v),
                Flag("HasCoverRemoval", s => s.HasCoverRemoval, (s, v) => s.HasCoverRemoval = v),
                Flag("HasMagneticTamper", s => s.HasMagneticTamper, (s, v) => s.HasMagneticTamper = v),
                Flag("HasExceedingMaxFlow", s => s.HasExceedingMaxFlow, (s, v) => s.HasExceedingMaxFlow = v),
                Flag("IsSkipped", s => s.IsSkipped, (s, v) => s.IsSkipped = v),
                Int("SkippedCode", true, s => s.SkippedCode, (s, v) => s.SkippedCode = v),
                Int("SkippedCodeType", true, s => s.SkippedCodeType, (s, v) => s.SkippedCodeType = v),
                Flag("IsBookmarked", s => s.IsBookmarked, (s, v) => s.IsBookmarked = v),
                Flag("IsArchived", s => s.IsArchived, (s, v) => s.IsArchived = v),
                Flag("IgnoreEncoderError", s => s.IgnoreEncoderError, (s, v) => s.IgnoreEncoderError = v),
                Flag("ExceptionProcessed", s => s.ExceptionProcessed, (s, v) => s.ExceptionProcessed = v),
                Flag("HasProcessedPopUpMessage", s => s.HasProcessedPopUpMessage, (s, v) => s.HasProcessedPopUpMessage = v),
                Text("ExtendedCommentToReader", 255, s => s.ExtendedCommentToReader, (s, v) => s.ExtendedCommentToReader = v),
                Text("ExtendedCommentFromReader", 255, s => s.ExtendedCommentFromReader, (s, v) => s.ExtendedCommentFromReader = v),
                Date("ExtendedCommentFromReaderDateTime", s => s.ExtendedCommentFromReaderDateTime, (s, v) => s.ExtendedCommentFromReaderDateTime = v),
                new CodesDatabaseColumn(),
            };
            return columns;
        }

        /// <summary>
        /// Only Int lets the caller choose nullability. Id is the one non-null column, and its
        /// setter turns a null into 0 through GetValueOrDefault. Real, Flag and Date columns are
        /// always nullable.
        /// </summary>
        private static DatabaseColumn<Service> Int(string name, bool nullable, Func<Service, object> get, Action<Service, int?> set)
        {
            return new SimpleDatabaseColumn<Service, int?>(name, "int", nullable, get, set);
        }

        private static DatabaseColumn<Service> Real(string name, Func<Service, object> get, Action<Service, double?> set)
        {
            return new SimpleDatabaseColumn<Service, double?>(name, "float", true, get, set);
        }

        private static DatabaseColumn<Service> Flag(string name, Func<Service, object> get, Action<Service, bool?> set)
        {
            return new SimpleDatabaseColumn<Service, bool?>(name, "bit", true, get, set);
        }

        private static DatabaseColumn<Service> Date(string name, Func<Service, object> get, Action<Service, DateTime?> set)
        {
            return new SimpleDatabaseColumn<Service, DateTime?>(name, "datetime", true, get, set);
        }

        /// <summary>
        /// Text columns carry their maximum length into the StringDatabaseColumn, which writes it
        /// into the CREATE TABLE part.
        /// </summary>
        private static DatabaseColumn<Service> Text(string name, int length, Func<Service, object> get, Action<Service, string> set)
        {
            return new StringDatabaseColumn<Service>(name, length, get, set);
        }

        /// <summary>
        /// Creates the tables of a version on an open, empty database and records the version.
        /// </summary>
        protected static void CreateSchema(SqlCeConnection connection, IList<DatabaseColumn<Service>> serviceColumns, int version)
        {
            // Mappings with OrdinalCount 0 add nothing to the table. Each column part is followed
            // by ", " so that the primary key constraint appended after the loop closes the list
            // without a dangling comma.
            var service = new StringBuilder("CREATE TABLE Service (");
            foreach (var column in serviceColumns.Where(item => item.OrdinalCount > 0))
            {
                column.AppendCreateStatement(service);
                service.Append(", ");
            }
            service.Append("CONSTRAINT PK_Service PRIMARY KEY (Id))");
            // The Route table's counter columns come from RouteCounters, each an int defaulting to
            // 0. ReadRoutes reads exactly these names back, in this order, after the nine fixed
            // columns.
            var statements = new List<string>
            {
                service.ToString(),
                "CREATE TABLE Route (Id int not null, Name nvarchar(50) null, LoadedOn datetime null, FirstService int null, LastService int null, TotalServices int not null default 0, CompelteServices int not null default 0, ArchiveServices int not null default 0, MarkedAsComplete bit null, " +
                string.Join(", ", RouteCounters.Select(item => item + " int not null default 0")) + ", CONSTRAINT PK_Route PRIMARY KEY (Id))",
                "CREATE TABLE DisplayField (ServiceId int not null, LabelId int not null, Name nvarchar(50) null, Value nvarchar(50) null)",
                "CREATE TABLE WorkItem (Id int not null, ServiceId int not null, AmrSerialNumber nvarchar(50) null, SequenceNumber int null, IsAssigned bit null, CompletedOn datetime null, CaptureWindowStart datetime null, ExpectedBlocks int null)",
                "CREATE TABLE HistoricalData (ServiceId int not null, BlockType int not null, BlockNumber int not null, Data image null)",
                "CREATE TABLE MetaData (Name nvarchar(255) not null, Value nvarchar(255) null)",
                "CREATE INDEX IX_Service_Amr ON Service (NormalizedAmrSerialNumber)",
                "CREATE INDEX IX_DisplayField_Service ON DisplayField (ServiceId)",
                "CREATE INDEX IX_WorkItem_Service ON WorkItem (ServiceId)",
            };
            // Each lookup table gets Id and Value columns. They are created after the indexes
            // because the statements simply run in list order, and every table an index refers to
            // is already earlier in the list.
            statements.AddRange(LookupNames.Select(item => "CREATE TABLE " + item + " (Id int not null, Value nvarchar(50) null)"));
            foreach (var statement in statements)
                new SqlCeCommand(statement, connection).ExecuteNonQuery();
            // This Version row is what the factory reads to choose which data service class opens
            // the file later. Without it the file cannot be reopened.
            connection.CreateCommand("INSERT INTO MetaData (Name, Value) VALUES (@Name, @Value)",
                new[] { new KeyValuePair<string, object>("@Name", "Version"), new KeyValuePair<string, object>("@Value", version.ToString()) }).ExecuteNonQuery();
        }

        /// <summary>
        /// Each name is both a Route column and an int property of Route. ReadRoutes sets the
        /// property through reflection, so a new counter needs both the column here and a property
        /// of the same name.
        /// </summary>
        private static readonly string[] RouteCounters =
        {
            "TotalTampers", "MagneticTampers", "EndpointTampers", "EncoderErrors", "Leaks", "NoUsages", "EndpointLowBatterys",
            "ReverseFlows", "EncoderEndOfLifes", "EseriesLowTemps", "EncoderProgramAlarms", "EncoderRemovals", "EseriesSensorErrors",
            "EncoderTemperatures", "EndpointProgrammeds", "EseriesEmptyPipes", "CoverRemovals", "ExceedingMaxFlows",
        };

        #region Commands

        /// <summary>
        /// A null parameter list becomes an empty array because the extension method enumerates it
        /// to add parameters.
        /// </summary>
        private SqlCeCommand Command(string text, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            return connection.CreateCommand(text, parameters ?? new KeyValuePair<string, object>[0]);
        }

        /// <summary>
        /// Every database access funnels through here, so commands never overlap on the shared
        /// connection. After Dispose the check throws ObjectDisposedException with the file name
        /// instead of touching the closed connection.
        /// </summary>
        private T Locked<T>(Func<T> action)
        {
            lock (locker)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(FileName);
                return action();
            }
        }

        private void Locked(Action action)
        {
            // Adapts an action to the value-returning overload by returning a dummy 0, so both
            // forms share the same lock and disposal check.
            Locked(() => { action(); return 0; });
        }

        /// <summary>
        /// The reader is drained into a list inside the lock, so it is closed before another thread
        /// can use the connection. Callers get a finished list, not a live reader, even if they
        /// enumerate it later.
        /// </summary>
        private IEnumerable<T> Query<T>(string text, Func<IDataReader, T> read, params KeyValuePair<string, object>[] parameters)
        {
            return Locked(() =>
            {
                var result = new List<T>();
                using (var reader = Command(text, parameters).ExecuteReader())
                    while (reader.Read())
                        result.Add(read(reader));
                return result;
            });
        }

        private static KeyValuePair<string, object> P(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }

        /// <summary>
        /// A DBNull reads as null. Otherwise the boxed value is unboxed, so T must be the exact
        /// type the provider returns: an int column read as int works, but reading it as long would
        /// throw InvalidCastException.
        /// </summary>
        private static T? Nullable<T>(IDataReader reader, int ordinal) where T : struct
        {
            return reader.IsDBNull(ordinal) ? (T?)null : (T)reader.GetValue(ordinal);
        }

        #endregion

        #region MetaData

        public void AddMetaData(string name, string value)
        {
            AddMetaData(name, value, false);
        }

        /// <summary>
        /// Adds the entry, or with update changes the one there (adding it when there is none).
        /// </summary>
        public void AddMetaData(string name, string value, bool update)
        {
            // With update, the UPDATE runs first and the INSERT follows only when no row was
            // changed. Without update the row is always inserted, even when the name is already
            // there, and GetMetaData then lets the later row win.
            Locked(() =>
            {
                var changed = update ? Command("UPDATE MetaData SET Value = @Value WHERE Name = @Name", new[] { P("@Name", name), P("@Value", value) }).ExecuteNonQuery() : 0;
                if (changed == 0)
                    Command("INSERT INTO MetaData (Name, Value) VALUES (@Name, @Value)", new[] { P("@Name", name), P("@Value", value) }).ExecuteNonQuery();
            });
        }

        /// <summary>
        /// The entries by name (the latest added wins); a name not there reads as null.
        /// </summary>
        public IDictionary<string, string> GetMetaData()
        {
            // Rows come in rowid order and each assignment overwrites the last. If "Version" was
            // added as "3" and later as "4", the dictionary holds "4".
            var result = new LazyDictionary<string, string>(key => null);
            foreach (var pair in Query("SELECT Name, Value FROM MetaData ORDER BY rowid", r => P(r.GetString(0), r.IsDBNull(1) ? null : r.GetString(1))))
                result[pair.Key] = (string)pair.Value;
            return result;
        }

        #endregion

        #region Commands given by the callers

        public void ExecuteNonQuery(string commandText, params KeyValuePair<string, object>[] parameters)
        {
            // The text is run as given, under the shared lock; only the values travel as
            // parameters.
            Locked(() => Command(commandText, parameters).ExecuteNonQuery());
        }

        /// <summary>
        /// Sets the given columns of the row with the id; a column named twice takes the last value.
        /// </summary>
        public void ExecuteUpdate(string tableName, int id, params KeyValuePair<string, object>[] parameters)
        {
            // Columns are first rewritten by the version's TranslateUpdate and then deduplicated
            // by name, ignoring case. An earlier entry is dropped, so ("Reading", "1") followed by
            // ("reading", "2") leaves a single ("reading", "2").
            var values = new List<KeyValuePair<string, object>>();
            foreach (var parameter in TranslateUpdate(tableName, parameters))
            {
                values.RemoveAll(item => string.Equals(item.Key, parameter.Key, StringComparison.OrdinalIgnoreCase));
                values.Add(parameter);
            }
            // With nothing left to set, no statement runs; an UPDATE with an empty SET list would
            // not be valid SQL.
            if (values.Count == 0)
                return;
            // Table and column names become part of the SQL text, and values become @v0, @v1 and
            // so on. Updating Reading and IsSkipped on id 7 gives "UPDATE Service SET Reading =
            // @v0, IsSkipped = @v1 WHERE Id = @Id".
            var text = "UPDATE " + tableName + " SET " + string.Join(", ", values.Select((item, i) => item.Key + " = @v" + i)) + " WHERE Id = @Id";
            // Enum values are stored as their int value, because the columns that hold them are
            // int columns.
            var arguments = values.Select((item, i) => P("@v" + i, item.Value is Enum ? Convert.ToInt32(item.Value) : item.Value)).Concat(new[] { P("@Id", id) });
            Locked(() => Command(text, arguments).ExecuteNonQuery());
        }

        /// <summary>
        /// The update's columns as this version keeps them.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, object>> TranslateUpdate(string tableName, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            // Versions 3 and 4 keep the callers' columns as they are; only version 2 overrides
            // this.
            return parameters;
        }

        public void ExecuteDelete(string tableName, params KeyValuePair<string, object>[] args)
        {
            // Each argument adds an ANDed equality test on its column. With no arguments the
            // statement has no WHERE clause and deletes every row of the table.
            var text = "DELETE FROM " + tableName + (args.Length == 0 ? string.Empty : " WHERE " + string.Join(" AND ", args.Select((item, i) => item.Key + " = @a" + i)));
            Locked(() => Command(text, args.Select((item, i) => P("@a" + i, item.Value))).ExecuteNonQuery());
        }

        #endregion

        #region Services

        /// <summary>
        /// Gives each mapping the ordinal where its values start in the result. The ordinal
        /// advances by OrdinalCount, so the codes mapping takes five positions: if it starts at 60,
        /// the next mapping starts at 65. Mappings with OrdinalCount 0 are skipped here just as in
        /// the SELECT list, which keeps the two aligned.
        /// </summary>
        private IList<DatabaseColumnInfo<Service>> ColumnInfos(IEnumerable<DatabaseColumn<Service>> columns)
        {
            var result = new List<DatabaseColumnInfo<Service>>();
            var ordinal = 0;
            foreach (var column in columns.Where(item => item.OrdinalCount > 0))
            {
                result.Add(new DatabaseColumnInfo<Service>(column, ordinal));
                ordinal += column.OrdinalCount;
            }
            return result;
        }

        /// <summary>
        /// The where text is appended as given, and rows always come back ordered by Id.
        /// </summary>
        private IList<Service> SelectServices(IEnumerable<DatabaseColumn<Service>> columns, string where, params KeyValuePair<string, object>[] parameters)
        {
            var infos = ColumnInfos(columns);
            var select = new StringBuilder("SELECT ");
            select.Append(string.Join(", ", infos.Select(info =>
            {
                var part = new StringBuilder();
                info.Column.AppendSelectStatement(part);
                return part.ToString();
            })));
            select.Append(" FROM Service ").Append(where).Append(" ORDER BY Id");
            // Each row makes a fresh Service, and every mapping fills its own members from the
            // ordinals that ColumnInfos assigned to it.
            return Query(select.ToString(), reader =>
            {
                var service = new Service();
                foreach (var info in infos)
                    info.Column.Select(service, reader, info.Ordinal);
                return service;
            }, parameters).ToList();
        }

        /// <summary>
        /// The services with their route, display fields, work items and history.
        /// </summary>
        private IList<Service> Complete(IList<Service> services, bool all)
        {
            // Routes come from the shared cache, so every completed service points at the same
            // Route instances. Only a single service outside the all mode narrows the related
            // reads to its id. Any other count, including zero, reads the whole tables and groups
            // the rows in memory by ServiceId.
            var routes = GetRoutes().ToDictionary(item => item.Id);
            var filter = all || services.Count != 1 ? string.Empty : " WHERE ServiceId = @ServiceId";
            var parameters = filter.Length == 0 ? new KeyValuePair<string, object>[0] : new[] { P("@ServiceId", services[0].Id) };
            // A lookup gives an empty sequence for a missing key, so a service with no display
            // fields, work items or history ends up with empty lists rather than null.
            var displayFields = Query("SELECT ServiceId, LabelId, Name, Value FROM DisplayField" + filter + " ORDER BY rowid",
                r => new DisplayField { ServiceId = r.GetInt32(0), LabelId = r.GetInt32(1), Name = r.IsDBNull(2) ? null : r.GetString(2), Value = r.IsDBNull(3) ? null : r.GetString(3) }, parameters)
                .ToLookup(item => item.ServiceId);
            var workItems = ReadWorkItems(filter, parameters).ToLookup(item => item.ServiceId);
            // Blocks come in BlockNumber order and a null Data reads as an empty array. The
            // interval and daily lists are split below by block type.
            var history = Query("SELECT ServiceId, BlockType, BlockNumber, Data FROM HistoricalData" + filter + " ORDER BY BlockNumber",
                r => new KeyValuePair<int, HistoryBlock>(r.GetInt32(0), HistoryBlock.FromData((HistoryBlockType)r.GetInt32(1), r.GetInt32(2), r.IsDBNull(3) ? new byte[0] : (byte[])r.GetValue(3))), parameters)
                .ToLookup(item => item.Key, item => item.Value);
            foreach (var service in services)
            {
                Route route;
                // A RouteId with no matching route leaves Route as it is.
                if (service.RouteId.HasValue && routes.TryGetValue(service.RouteId.Value, out route))
                    service.Route = route;
                service.DispayFields = displayFields[service.Id].ToList();
                service.WorkItems = workItems[service.Id].ToList();
                service.HistoricalIntervalData = history[service.Id].Where(item => item.BlockType == HistoryBlockType.Interval).ToList();
                service.HistoricalDailyData = history[service.Id].Where(item => item.BlockType == HistoryBlockType.Daily).ToList();
            }
            return services;
        }

        /// <summary>
        /// The service, one instance for as long as the data service is open (as its Route): the
        /// callers compare services by reference and change the instance along with the database.
        /// </summary>
        public Service GetService(int id)
        {
            // The lookup and the read happen under the lock, so two threads asking for the same id
            // get one instance. An id that is not found returns null and is not cached, so a later
            // call can still find it after a load.
            lock (locker)
            {
                Service service;
                if (!serviceInstances.TryGetValue(id, out service) && (service = Complete(SelectServices(ServiceColumns, "WHERE Id = @Id", P("@Id", id)), false).FirstOrDefault()) != null)
                    serviceInstances[id] = service;
                return service;
            }
        }

        private readonly Dictionary<int, Service> serviceInstances = new Dictionary<int, Service>();

        /// <summary>
        /// Every service, archived ones too, in the order they were loaded; a route's services share
        /// one Route.
        /// </summary>
        public IEnumerable<Service> GetServices()
        {
            // These are new instances on each call, not the cached ones GetService hands out. They
            // still share the cached Route instances.
            return Complete(SelectServices(ServiceColumns, string.Empty), true);
        }

        /// <summary>
        /// Every service with only the named columns (and the id) read.
        /// </summary>
        public IEnumerable<Service> GetPartialServices(params string[] columns)
        {
            // The columns are matched by mapping name, ignoring case, and Id is always read. The
            // results are not completed, so Route, display fields, work items and history stay
            // unset.
            return SelectServices(ServiceColumns.Where(item => item.Name == "Id" || columns.Contains(item.Name, StringComparer.OrdinalIgnoreCase)), string.Empty);
        }

        /// <summary>
        /// The service not archived whose endpoint (leading zeros aside) and expected technology match.
        /// </summary>
        public Service FindService(AmrTechnologyType technology, string amrSerialNumber)
        {
            // Leading zeros are trimmed to match NormalizedAmrSerialNumber, so "000123" searches
            // for "123", and a null serial searches for the empty string. A null IsArchived counts
            // as not archived. When several services match, the lowest Id wins, and it comes
            // through GetService, so the instance is the shared one.
            var ids = Query("SELECT Id FROM Service WHERE NormalizedAmrSerialNumber = @Serial AND ExpectedReadTechnology = @Technology AND (IsArchived IS NULL OR IsArchived = 0) ORDER BY Id",
                r => r.GetInt32(0), P("@Serial", (amrSerialNumber ?? string.Empty).TrimStart('0')), P("@Technology", (int)technology)).ToList();
            return ids.Count == 0 ? null : GetService(ids[0]);
        }

        public int GetServiceCount()
        {
            return Locked(() => Convert.ToInt32(Command("SELECT COUNT(*) FROM Service", null).ExecuteScalar()));
        }

        /// <summary>
        /// The highest service id (0 with none): the ids a load gives follow it.
        /// </summary>
        public int GetServiceIdSeed()
        {
            // COALESCE turns the NULL that MAX gives on an empty table into 0.
            return Locked(() => Convert.ToInt32(Command("SELECT COALESCE(MAX(Id), 0) FROM Service", null).ExecuteScalar()));
        }

        /// <summary>
        /// Inserts the services as they are enumerated (an account whose checks added a Fatal error
        /// is left out), each with its display fields and work items, chained after the services
        /// already there; adds their routes and sets the routes' first, last and total services and
        /// the metadata FirstServiceId, LastServiceId and AmrTechnologies.
        /// </summary>
        public void Insert(IEnumerable<Service> services, IProgressReporter reporter, IList<Error> errorAggregator)
        {
            // Metadata is read before the lock, and GetRoutes fills the routes cache, which the
            // loop below uses directly through the field. Without that call the cache could still
            // be null when the first service with a route arrives.
            var meta = GetMetaData();
            GetRoutes();
            var newRoutes = new List<Route>();
            // AmrTechnologies holds the technologies seen so far as an int of combined flags. A
            // missing entry starts from 0, and each stored service ORs its expected technology in.
            var technologies = (AmrTechnologyType)(meta["AmrTechnologies"].ToInt32() ?? 0);
            // The chain continues from the previous load's last service, so a second load links on
            // to the first.
            var lastId = meta["LastServiceId"].ToInt32();
            var firstId = meta["FirstServiceId"].ToInt32();
            var infos = ColumnInfos(ServiceColumns);
            Locked(() =>
            {
                // Cached services may no longer match the database once NextServiceId links
                // change, so GetService will read them again.
                serviceInstances.Clear();
                // Records go straight into the Service table, and values are set by ordinal. This
                // works only because ColumnInfos gives ordinals in the same order CreateSchema
                // used for the table's columns.
                var resultSet = new SqlCeCommand("Service", connection) { CommandType = CommandType.TableDirect }.ExecuteResultSet(ResultSetOptions.Updatable);
                // Checking the services while enumerating them may add errors. When the count of
                // Fatal errors changes between iterations, the service just produced is skipped,
                // and progress moves by 3 to match the three steps a stored service would have
                // taken.
                var fatal = errorAggregator.Count(item => item.Type == ErrorType.Fatal);
                foreach (var service in services)
                {
                    var fatalNow = errorAggregator.Count(item => item.Type == ErrorType.Fatal);
                    if (fatalNow != fatal)
                    {
                        fatal = fatalNow;
                        reporter.Progress += 3;
                        continue;
                    }

                    // A route id already known but arriving as another instance is replaced by the
                    // known instance, so all its services share one Route. An unknown route is
                    // cached, recorded as new, and inserted with only its name and load time,
                    // which defaults to now. Its totals are written after the loop.
                    var route = service.Route;
                    if (route != null)
                    {
                        Route known;
                        if (routes.TryGetValue(route.Id, out known) && known != route)
                            route = service.Route = known;
                        else if (known == null)
                        {
                            routes[route.Id] = route;
                            newRoutes.Add(route);
                            Command("INSERT INTO Route (Id, Name, LoadedOn) VALUES (@Id, @Name, @LoadedOn)", new[] { P("@Id", route.Id), P("@Name", route.Name), P("@LoadedOn", route.LoadedOn ?? DateTime.Now) }).ExecuteNonQuery();
                        }
                        service.RouteId = route.Id;
                        // FirstService is taken only from the route's first service, while
                        // LastService and TotalServices follow every service added to it.
                        route.FirstService = route.FirstService ?? service.Id;
                        route.LastService = service.Id;
                        route.TotalServices++;
                    }

                    // Services are chained in the order enumerated. With an existing last id of
                    // 10, inserting 11 and then 12 sets 11.Previous=10 and 10.Next=11, then
                    // 12.Previous=11 and 11.Next=12. The Next links are written by the UPDATE
                    // below, not on the objects in memory.
                    service.PreviousServiceId = lastId;
                    service.NextServiceId = null;
                    var record = resultSet.CreateRecord();
                    foreach (var info in infos)
                        info.Column.Insert(service, record, info.Ordinal);
                    resultSet.Insert(record);
                    reporter.Progress++;

                    // Display fields are inserted in list order, which the rowid ordering in
                    // Complete relies on to read them back in the same order.
                    foreach (var field in service.DispayFields)
                        Command("INSERT INTO DisplayField (ServiceId, LabelId, Name, Value) VALUES (@ServiceId, @LabelId, @Name, @Value)",
                            new[] { P("@ServiceId", service.Id), P("@LabelId", field.LabelId), P("@Name", field.Name), P("@Value", field.Value) }).ExecuteNonQuery();
                    foreach (var workItem in service.WorkItems)
                    {
                        // Work items take the service's id, and its sequence number and serial
                        // number unless they already have their own.
                        workItem.ServiceId = service.Id;
                        workItem.SequenceNumber = workItem.SequenceNumber ?? service.SequenceNumber;
                        workItem.AmrSerialNumber = workItem.AmrSerialNumber ?? service.AmrSerialNumber;
                        // The lock-free helper is used because this loop already holds the lock.
                        InsertWorkItem(workItem);
                    }
                    reporter.Progress++;

                    if (lastId.HasValue)
                        Command("UPDATE Service SET NextServiceId = @Next WHERE Id = @Id", new[] { P("@Next", service.Id), P("@Id", lastId.Value) }).ExecuteNonQuery();
                    firstId = firstId ?? service.Id;
                    lastId = service.Id;
                    technologies |= service.ExpectedReadTechnology;
                    reporter.Progress++;
                }
            });

            // Only routes added by this call have their first, last and total services written,
            // through ExecuteUpdate, which takes the lock itself.
            foreach (var route in newRoutes)
                ExecuteUpdate("Route", route.Id, P("FirstService", route.FirstService), P("LastService", route.LastService), P("TotalServices", route.TotalServices));
            // lastId always has a value whenever firstId does, since both are set together in the
            // loop. Each entry is updated when it already existed and inserted otherwise.
            if (firstId.HasValue)
            {
                AddMetaData("FirstServiceId", firstId.Value.ToString(), meta.ContainsKey("FirstServiceId"));
                AddMetaData("LastServiceId", lastId.Value.ToString(), meta.ContainsKey("LastServiceId"));
            }
            // The technologies are written even when no service was stored, in which case the
            // previous value is written again.
            AddMetaData("AmrTechnologies", ((int)technologies).ToString(), meta.ContainsKey("AmrTechnologies"));
        }

        #endregion

        #region Routes and lookups

        /// <summary>
        /// The routes, one instance each for as long as the data service is open (a service's
        /// Route is the same instance): their counters are kept in memory and written as values.
        /// </summary>
        public IEnumerable<Route> GetRoutes()
        {
            // Routes are read from the database once and then served from the cache. Each call
            // returns a new list sorted by Id, but the Route instances inside it stay the same.
            lock (locker)
            {
                if (routes == null)
                    routes = ReadRoutes().ToDictionary(item => item.Id);
                return routes.Values.OrderBy(item => item.Id).ToList();
            }
        }

        private Dictionary<int, Route> routes;

        private IEnumerable<Route> ReadRoutes()
        {
            // Nine fixed columns come first, then the counters, so counter i is at ordinal 9 + i.
            var columns = new[] { "Id", "Name", "LoadedOn", "FirstService", "LastService", "TotalServices", "CompelteServices", "ArchiveServices", "MarkedAsComplete" }.Concat(RouteCounters).ToArray();
            return Query("SELECT " + string.Join(", ", columns) + " FROM Route ORDER BY Id", r =>
            {
                var route = new Route
                {
                    Id = r.GetInt32(0),
                    Name = r.IsDBNull(1) ? null : r.GetString(1),
                    LoadedOn = Nullable<DateTime>(r, 2),
                    FirstService = Nullable<int>(r, 3),
                    LastService = Nullable<int>(r, 4),
                    TotalServices = r.GetInt32(5),
                    CompelteServices = r.GetInt32(6),
                    ArchiveServices = r.GetInt32(7),
                    MarkedAsComplete = Nullable<bool>(r, 8),
                };
                // GetProperty must find each counter on Route with an int type. A name without a
                // matching property makes GetProperty return null, and the SetValue call on it
                // then fails.
                for (var i = 0; i < RouteCounters.Length; i++)
                    typeof(Route).GetProperty(RouteCounters[i]).SetValue(route, r.GetInt32(9 + i), null);
                return route;
            }).ToList();
        }

        public IEnumerable<LookupItem> GetLookup(string lookupName)
        {
            // The name is checked against LookupNames before it is placed into the SQL text.
            if (!LookupNames.Contains(lookupName))
                throw new ArgumentException("No lookup is named " + lookupName, "lookupName");
            return Query("SELECT Id, Value FROM " + lookupName + " ORDER BY rowid", r => new LookupItem { Id = r.GetInt32(0), Value = r.IsDBNull(1) ? null : r.GetString(1) }).ToList();
        }

        public void Insert(string lookupName, IEnumerable<LookupItem> items)
        {
            if (!LookupNames.Contains(lookupName))
                throw new ArgumentException("No lookup is named " + lookupName, "lookupName");
            // Each item is its own locked command, with no surrounding transaction. A failure
            // partway leaves the items already inserted in the table.
            foreach (var item in items)
                Locked(() => Command("INSERT INTO " + lookupName + " (Id, Value) VALUES (@Id, @Value)", new[] { P("@Id", item.Id), P("@Value", item.Value) }).ExecuteNonQuery());
        }

        #endregion

        #region Work items and history

        /// <summary>
        /// The type of item built from the id decides whether the capture window and expected block
        /// count are read. A null ExpectedBlocks reads as 0.
        /// </summary>
        private IEnumerable<WorkItem> ReadWorkItems(string where, params KeyValuePair<string, object>[] parameters)
        {
            return Query("SELECT Id, ServiceId, AmrSerialNumber, SequenceNumber, IsAssigned, CompletedOn, CaptureWindowStart, ExpectedBlocks FROM WorkItem" + where + " ORDER BY rowid", r =>
            {
                var item = WorkItem.Create(r.GetInt32(0));
                item.ServiceId = r.GetInt32(1);
                item.AmrSerialNumber = r.IsDBNull(2) ? null : r.GetString(2);
                item.SequenceNumber = Nullable<int>(r, 3);
                item.IsAssigned = Nullable<bool>(r, 4);
                item.CompletedOn = Nullable<DateTime>(r, 5);
                var period = item as PeriodWrokItem;
                if (period != null)
                {
                    period.CaptureWindowStart = Nullable<DateTime>(r, 6);
                    period.ExpectedBlocks = Nullable<int>(r, 7) ?? 0;
                }
                return item;
            }, parameters);
        }

        public int GetWorkItemCount()
        {
            return Locked(() => Convert.ToInt32(Command("SELECT COUNT(*) FROM WorkItem", null).ExecuteScalar()));
        }

        public IEnumerable<WorkItem> GetWorkItems()
        {
            return ReadWorkItems(string.Empty).ToList();
        }

        public IEnumerable<WorkItem> GetWorkItems(int serviceId)
        {
            return ReadWorkItems(" WHERE ServiceId = @ServiceId", P("@ServiceId", serviceId)).ToList();
        }

        /// <summary>
        /// Takes the lock and then uses the helper, which does not lock on its own, so the bulk
        /// Insert can call the helper within its existing lock.
        /// </summary>
        public void Insert(WorkItem workItem)
        {
            Locked(() => InsertWorkItem(workItem));
        }

        private void InsertWorkItem(WorkItem workItem)
        {
            var period = workItem as PeriodWrokItem;
            // Items that are not PeriodWrokItem store null for the capture window and expected
            // blocks. A PeriodWrokItem always stores its ExpectedBlocks, since that member cannot
            // be null.
            Command("INSERT INTO WorkItem (Id, ServiceId, AmrSerialNumber, SequenceNumber, IsAssigned, CompletedOn, CaptureWindowStart, ExpectedBlocks) VALUES (@Id, @ServiceId, @AmrSerialNumber, @SequenceNumber, @IsAssigned, @CompletedOn, @CaptureWindowStart, @ExpectedBlocks)",
                new[]
                {
                    P("@Id", workItem.Id), P("@ServiceId", workItem.ServiceId), P("@AmrSerialNumber", workItem.AmrSerialNumber), P("@SequenceNumber", workItem.SequenceNumber),
                    P("@IsAssigned", workItem.IsAssigned), P("@CompletedOn", workItem.CompletedOn),
                    P("@CaptureWindowStart", period == null ? null : period.CaptureWindowStart), P("@ExpectedBlocks", period == null ? null : (int?)period.ExpectedBlocks),
                }).ExecuteNonQuery();
        }

        public IEnumerable<HistoryBlock> GetHistiricalData(int serviceId)
        {
            // Same row mapping as in Complete: a null Data becomes an empty array and blocks come
            // in BlockNumber order.
            return Query("SELECT BlockType, BlockNumber, Data FROM HistoricalData WHERE ServiceId = @ServiceId ORDER BY BlockNumber",
                r => HistoryBlock.FromData((HistoryBlockType)r.GetInt32(0), r.GetInt32(1), r.IsDBNull(2) ? new byte[0] : (byte[])r.GetValue(2)),
                P("@ServiceId", serviceId)).ToList();
        }

        #endregion

        #region Search

        /// <summary>
        /// Maps the bits of a numeric exception selection to status tests. With a mask of
        /// 0x00010010, only the EncoderError and EndpointLowBattery entries are checked, and either
        /// one holding is a match.
        /// </summary>
        private static readonly Dictionary<int, Func<ReadingStatusModel, bool>> ExceptionMasks = new Dictionary<int, Func<ReadingStatusModel, bool>>
        {
            { 0x00000002, item => item.CoverRemoval },
            { 0x00000010, item => item.EncoderError },
            { 0x00010000, item => item.EndpointLowBattery },
            { 0x00080000, item => item.EndpointProgrammed },
            { 0x00200000, item => item.EndpointTamper || item.MagneticTamper },
            { 0x00008000, item => item.Leak },
            { 0x00040000, item => item.NoUsage },
            { 0x00100000, item => item.ReverseFlow },
        };

        // Progress's rows ask by the status indicator they count.
        private static readonly Dictionary<StatusIndicator, Func<ReadingStatusModel, bool>> IndicatorMatches = new Dictionary<StatusIndicator, Func<ReadingStatusModel, bool>>
        {
            { StatusIndicator.CoverRemoval, item => item.CoverRemoval },
            { StatusIndicator.AEE, item => item.EncoderError },
            { StatusIndicator.EndpointEndOfLife, item => item.EndpointLowBattery },
            { StatusIndicator.EndpointProgrammingError, item => item.EndpointProgrammed },
            { StatusIndicator.EndpointTamper, item => item.EndpointTamper },
            { StatusIndicator.MagneticTamper, item => item.MagneticTamper },
            { StatusIndicator.InvalidMeterMagnet, item => item.EncoderRemoval },
            { StatusIndicator.BackCover, item => item.EncoderTemperature },
            { StatusIndicator.LowTemperature, item => item.EncoderLowTemperature },
            { StatusIndicator.RLY, item => item.EncoderLowBattery },
            { StatusIndicator.NoFlow, item => item.NoUsage },
            { StatusIndicator.ReverseFlow, item => item.ReverseFlow },
            { StatusIndicator.Leak, item => item.Leak },
            { StatusIndicator.PiggyBackError, item => item.EncoderProgrammed },
            { StatusIndicator.SensorError, item => item.EncoderSensorError },
            { StatusIndicator.SensorEmptyPipe, item => item.EncoderEmptyPipe },
        };

        private static bool Matches(Service service, ServiceSearchCriteria criteria)
        {
            // A criterion with a known SearchBy word is decided by its case. Any other SearchBy
            // goes to the display field search when SearchByValue is set, and to the message code
            // search otherwise.
            var selection = criteria.SelectionValue == null ? null : criteria.SelectionValue.ToString();
            switch (criteria.SearchBy)
            {
                case "Route":
                    // The route is compared by the text of its id, so a selection of 12 or "12"
                    // both match route 12.
                    return service.Route != null && service.Route.Id.ToString() == selection;
                case "Bookmarked":
                    // A null flag counts as not bookmarked; the same applies to IsSkipped below.
                    return service.IsBookmarked == true;
                case "Skipped":
                    return service.IsSkipped == true;
                case "Unread":
                    return !service.IsCompleted();
                case "Exception":
                    var status = new ReadingStatusModel(service.ReadingStatus);
                    // A StatusIndicator selection can combine flags. Leak | ReverseFlow tests both
                    // entries, and the service matches if either status holds.
                    if (criteria.SelectionValue is StatusIndicator)
                        return IndicatorMatches.Any(item => ((StatusIndicator)criteria.SelectionValue & item.Key) != 0 && item.Value(status));
                    // A selection that yields no number falls back to int.MaxValue, which matches
                    // a service with any of the exception statuses. Any other number tests only
                    // the entries whose bits it shares.
                    var mask = selection.ToInt32() ?? int.MaxValue;
                    return mask == int.MaxValue ? ExceptionMasks.Values.Any(item => item(status)) : ExceptionMasks.Any(item => (item.Key & mask) != 0 && item.Value(status));
            }

            if (criteria.SearchByValue != null)
            {
                // The label id is compared as text. A null Text becomes empty, which every
                // non-null value starts with, ends with and contains. "Ends With" trims trailing
                // spaces from the value first, and all three tests ignore case.
                var text = criteria.Text ?? string.Empty;
                return service.DispayFields.Where(item => item.LabelId.ToString() == criteria.SearchByValue.ToString() && item.Value != null).Any(item =>
                    selection == "Starts With" ? item.Value.StartsWith(text, StringComparison.OrdinalIgnoreCase)
                    : selection == "Ends With" ? item.Value.TrimEnd().EndsWith(text, StringComparison.OrdinalIgnoreCase)
                    : item.Value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            var searchBy = criteria.SearchBy ?? string.Empty;
            // The SearchBy wording picks the code type: Information or Reader gives information
            // codes, Maintenance or Trouble gives maintenance codes, and anything else gives alert
            // codes. The code's id is then compared as text with the selection.
            var type = searchBy.Contains("Information") || searchBy.Contains("Reader") ? MessageCodeType.Information
                : searchBy.Contains("Maintenance") || searchBy.Contains("Trouble") ? MessageCodeType.Maintenance
                : MessageCodeType.Alert;
            return service.Codes.Any(item => item.Type == type && item.Id.ToString() == selection);
        }

        /// <summary>
        /// The services that meet every criterion.
        /// </summary>
        public IList<ServiceSearchResult> Search(IEnumerable<ServiceSearchCriteria> criteria)
        {
            // The criteria are enumerated only once. An empty list makes All true, so every
            // service is returned. Each call reads and completes every service.
            var all = criteria.ToList();
            return GetServices().Where(service => all.All(item => Matches(service, item))).Select(service =>
            {
                // Five nulls are appended so that fields[0] to fields[4] exist even when a service
                // has fewer than five display fields; only the first five reach DisplayField1 to
                // DisplayField5.
                var fields = service.DispayFields.Select(item => item.Value).Concat(Enumerable.Repeat<string>(null, 5)).ToList();
                return new ServiceSearchResult
                {
                    Id = service.Id,
                    ServiceTitle = service.AccountId,
                    IsComplete = service.IsCompleted(),
                    StatusIndicators = new ReadingStatusModel(service.ReadingStatus),
                    DisplayFields = service.DispayFields.Select(item => item.Value).ToList(),
                    DisplayField1 = fields[0],
                    DisplayField2 = fields[1],
                    DisplayField3 = fields[2],
                    DisplayField4 = fields[3],
                    DisplayField5 = fields[4],
                };
            }).ToList();
        }

        #endregion

        /// <summary>
        /// A second call does nothing. Holding the lock means disposal waits for any running
        /// command. Afterwards Locked throws instead of using the closed connection.
        /// </summary>
        public void Dispose()
        {
            lock (locker)
            {
                if (IsDisposed)
                    return;
                IsDisposed = true;
                connection.Dispose();
            }
        }
    }

    /// <summary>
    /// A service's extended status: its bytes as Status.ToArray gives them.
    /// </summary>
    public class ExtendedStatusDatabaseColumn : BlobDatabaseColumn<Service>
    {
        /// <summary>
        /// The column is at most 64 bytes. A null status is stored as a database null, and the base
        /// mapping leaves ExtendedStatus unchanged when it reads one.
        /// </summary>
        public ExtendedStatusDatabaseColumn()
            : base("ExtendedStatus", 64)
        {
            Get = service => service.ExtendedStatus == null ? null : service.ExtendedStatus.ToArray();
            Set = (service, data) => service.ExtendedStatus = Status.Parse(data);
        }
    }

    /// <summary>
    /// A service's codes in five columns: its alert code, three information codes and a
    /// maintenance code.
    /// </summary>
    public class CodesDatabaseColumn : DatabaseColumn<Service>
    {
        /// <summary>
        /// Parallel arrays: index i pairs a column name with the code type it holds, and the order
        /// fixes which ordinal each one takes.
        /// </summary>
        private static readonly string[] Names = { "AlertCodeId", "InformationCodeId1", "InformationCodeId2", "InformationCodeId3", "MaintenanceCodeId1" };
        private static readonly MessageCodeType[] Types = { MessageCodeType.Alert, MessageCodeType.Information, MessageCodeType.Information, MessageCodeType.Information, MessageCodeType.Maintenance };

        public CodesDatabaseColumn()
            : base("Codes")
        {
            // One mapping spans five result ordinals, which ColumnInfos uses to advance the
            // ordinal of the next mapping.
            OrdinalCount = Names.Length;
        }

        public override void AppendCreateStatement(StringBuilder builder)
        {
            // Five nullable int columns, so a service can store fewer codes than the table has
            // slots.
            builder.Append(string.Join(", ", Names.Select(item => item + " int null")));
        }

        public override void AppendSelectStatement(StringBuilder builder)
        {
            builder.Append(string.Join(", ", Names));
        }

        /// <summary>
        /// Only the first alert, the first three information codes and the first maintenance code
        /// are kept; extra codes are dropped. Codes [Information 4, Alert 9, Information 5] set
        /// AlertCodeId 9, InformationCodeId1 4 and InformationCodeId2 5, and leave the other two
        /// slots unset.
        /// </summary>
        public override void Insert(Service obj, SqlCeUpdatableRecord record, int ordinal)
        {
            var alert = obj.Codes.Where(item => item.Type == MessageCodeType.Alert).Take(1);
            var information = obj.Codes.Where(item => item.Type == MessageCodeType.Information).Take(3).ToList();
            var maintenance = obj.Codes.Where(item => item.Type == MessageCodeType.Maintenance).Take(1);
            foreach (var code in alert)
                record.SetValue(ordinal, code.Id);
            for (var i = 0; i < information.Count; i++)
                record.SetValue(ordinal + 1 + i, information[i].Id);
            foreach (var code in maintenance)
                record.SetValue(ordinal + 4, code.Id);
        }

        public override void Select(Service obj, IDataReader reader, int ordinal)
        {
            // Codes is rebuilt from the non-null columns in column order: alert, then information
            // one to three, then maintenance.
            obj.Codes = new List<MessageCode>();
            for (var i = 0; i < Names.Length; i++)
            {
                if (!reader.IsDBNull(ordinal + i))
                    obj.Codes.Add(new MessageCode(reader.GetInt32(ordinal + i), Types[i]));
            }
        }
    }

    /// <summary>
    /// Schema version 2: a status as two int columns, the firmware version as text, the mobile
    /// configuration and flow rate results over several columns.
    /// </summary>
    public class SqlCeRouteReadingDataServiceVersion2 : SqlCeRouteReadingDataService
    {
        /// <summary>
        /// One static mapping list is shared by every version 2 instance and by Create, so the
        /// tables built and the tables read always agree.
        /// </summary>
        private static readonly IList<DatabaseColumn<Service>> Columns = BuildServiceColumns(new ReadingStatusDatabaseColumnVersion2(), new FirmwareVersionDatabaseColumnVersion2(), new FlowRateResultsDatabaseMappingVersion2(), new MobileConfigurationDatabaseColumnVersion2());

        public SqlCeRouteReadingDataServiceVersion2(SqlCeConnection connection, string fileName)
            : base(connection, fileName, 2)
        {
        }

        protected override IList<DatabaseColumn<Service>> ServiceColumns
        {
            get { return Columns; }
        }

        public static void Create(SqlCeConnection connection)
        {
            // Builds a version 2 schema and records "2" in MetaData.
            CreateSchema(connection, Columns, 2);
        }

        /// <summary>
        /// The byte forms the callers give for the status, firmware version, mobile configuration
        /// and flow rate results, spread over this version's columns.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, object>> TranslateUpdate(string tableName, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            // Only updates to the Service table are rewritten. A value that is not a byte array
            // counts as none and becomes database nulls, and keys this method does not handle pass
            // through unchanged.
            foreach (var parameter in parameters)
            {
                var data = parameter.Value as byte[];
                var none = data == null;
                if (tableName != "Service")
                    yield return parameter;
                else if (parameter.Key == "ReadingStatus")
                {
                    // The first status byte and, when present, the second are stored as ints. The
                    // bytes {0x05, 0x02} give ReadingStatusByte 5 and ReadingMeterType 2, while a
                    // one-byte array leaves ReadingMeterType null.
                    yield return new KeyValuePair<string, object>("ReadingStatusByte", none ? (object)DBNull.Value : (int)data[0]);
                    yield return new KeyValuePair<string, object>("ReadingMeterType", none || data.Length < 2 ? (object)DBNull.Value : (int)data[1]);
                }
                else if (parameter.Key == "FirmwareVersion")
                {
                    var version = none ? null : new FirmwareVersion(data);
                    // Stored as "Major.Minor type". Major 3, minor 12 and type OrionCe give "3.12
                    // ORION CE". Any type other than OrionCe or OrionSe is written as "ORION SE
                    // TEST".
                    yield return new KeyValuePair<string, object>("AmrFirmwareVersion", version == null ? (object)DBNull.Value : string.Format("{0}.{1} {2}", version.Major, version.Minor, version.Type == FirmwareType.OrionCe ? "ORION CE" : version.Type == FirmwareType.OrionSe ? "ORION SE" : "ORION SE TEST"));
                }
                else if (parameter.Key == "MobileConfiguration")
                {
                    var configuration = none ? null : new MobileConfiguration(data);
                    var names = new[] { "EndpointPreviousDateTime", "ProfileInterval", "Start", "BackupTime", "TransmitInterval", "PowerLevel" };
                    // The configuration is spread over six prefixed columns in the order of names.
                    // A missing configuration yields six nulls, and each one becomes DBNull.
                    var values = configuration == null ? new object[6] : new object[] { configuration.EndpointPreviousDateTime, (int)configuration.Interval, (int)configuration.MobileScheduleStart, (int)configuration.MobileBackupTime, (int)configuration.MobileInterval, (int)configuration.MobilePowerLevel };
                    for (var i = 0; i < names.Length; i++)
                        yield return new KeyValuePair<string, object>("MobileRfConfiguration_" + names[i], values[i] ?? DBNull.Value);
                }
                else if (parameter.Key == "FlowRateResults")
                {
                    var results = none ? null : new FlowRateResults(new RFSingleFlowRateResultParser(data));
                    var names = new[] { "StartDateTime", "IntervalCount", "Minimum", "Maximum", "Total" };
                    // The flow rate results go into five FlowRateStudy_ columns in the order of
                    // names, and missing results yield five DBNulls.
                    var values = results == null ? new object[5] : new object[] { results.StartTime, (int)results.Intervals, (int)results.MinimumRead, (int)results.MaximumRead, (int)results.TotalRead };
                    for (var i = 0; i < names.Length; i++)
                        yield return new KeyValuePair<string, object>("FlowRateStudy_" + names[i], values[i] ?? DBNull.Value);
                }
                else
                    yield return parameter;
            }
        }
    }

    /// <summary>
    /// Schema versions 3 and 4: the status, firmware version, mobile configuration and flow rate
    /// results each as bytes. The two versions keep the same tables.
    /// </summary>
    public class SqlCeRouteReadingDataServiceVersion3and4 : SqlCeRouteReadingDataService
    {
        /// <summary>
        /// The mapping list is static and shared by versions 3 and 4. The two versions differ only
        /// in the number recorded in MetaData.
        /// </summary>
        private static readonly IList<DatabaseColumn<Service>> Columns = BuildServiceColumns(new ReadingStatusDatabaeColumn(), new FirmwareVersionDatabaseColumn(), new FlowRateResultsDatabaseColumn(), new MobileConfigurationDatabaseColumn());

        public SqlCeRouteReadingDataServiceVersion3and4(SqlCeConnection connection, string fileName, int version)
            : base(connection, fileName, version)
        {
        }

        protected override IList<DatabaseColumn<Service>> ServiceColumns
        {
            get { return Columns; }
        }

        public static void Create(SqlCeConnection connection)
        {
            // With no version given, the schema is recorded as version 4. The factory registers
            // this overload for 4 and uses the two-argument overload for 3.
            CreateSchema(connection, Columns, 4);
        }

        public static void Create(SqlCeConnection connection, int version)
        {
            // Builds the same tables and records the given version number.
            CreateSchema(connection, Columns, version);
        }
    }

    /// <summary>
    /// Fixes the version number at 3 for both the schema it creates and the service it opens.
    /// </summary>
    public class SqlCeRouteReadingDataServiceVersion3 : SqlCeRouteReadingDataServiceVersion3and4
    {
        public SqlCeRouteReadingDataServiceVersion3(SqlCeConnection connection, string fileName)
            : base(connection, fileName, 3)
        {
        }

        /// <summary>
        /// Hides the base one-argument Create, so calling it through this class records version 3
        /// instead of 4.
        /// </summary>
        public new static void Create(SqlCeConnection connection)
        {
            Create(connection, 3);
        }
    }
}
