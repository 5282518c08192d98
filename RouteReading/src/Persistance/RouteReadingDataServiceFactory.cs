using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using CalvaVo.FieldSoftware.Data;

namespace CalvaVo.FieldSoftware.RouteReading.Persistance
{
    /// <summary>
    /// Creates and opens route databases (SQL CE files) by schema version: each version has a way
    /// to create its tables and a way to open a data service on them. A file's version is its
    /// MetaData entry "Version". Open data services are kept per file until released.
    /// </summary>
    public class RouteReadingDataServiceFactory : IRouteReadingDataServiceFactory
    {
        private readonly Dictionary<int, KeyValuePair<Action<SqlCeConnection>, Func<SqlCeConnection, string, IRouteReadingDataService>>> versions =
            new Dictionary<int, KeyValuePair<Action<SqlCeConnection>, Func<SqlCeConnection, string, IRouteReadingDataService>>>();
        private readonly Dictionary<string, IRouteReadingDataService> dataServices = new Dictionary<string, IRouteReadingDataService>();

        protected void RegisterDataService(int version, Action<SqlCeConnection> create, Func<SqlCeConnection, string, IRouteReadingDataService> open)
        {
            versions[version] = new KeyValuePair<Action<SqlCeConnection>, Func<SqlCeConnection, string, IRouteReadingDataService>>(create, open);
        }

        /// <summary>
        /// The file name a data service is kept under (its full path).
        /// </summary>
        protected string CleanupDataService(string fileName)
        {
            return Path.GetFullPath(fileName);
        }

        private static string ConnectionString(string fileName)
        {
            return "Data Source=" + Path.GetFullPath(fileName);
        }

        public void CreateDatabase(string fileName)
        {
            CreateDatabase(fileName, versions.Keys.Max());
        }

        public void CreateDatabase(string fileName, int version)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            new SqlCeEngine(ConnectionString(fileName)).CreateDatabase();
            using (var connection = new SqlCeConnection(ConnectionString(fileName)))
            {
                connection.Open();
                versions[version].Key(connection);
            }
        }

        public IRouteReadingDataService CreateDataService(string fileName)
        {
            return CreateDataService(fileName, true);
        }

        /// <summary>
        /// A data service on the file, of the file's version; null when there is no such file.
        /// With cache, the one open on the file is given, or the new one is kept.
        /// </summary>
        public IRouteReadingDataService CreateDataService(string fileName, bool cache)
        {
            var name = CleanupDataService(fileName);
            lock (dataServices)
            {
                IRouteReadingDataService dataService;
                if (cache && dataServices.TryGetValue(name, out dataService))
                {
                    var open = dataService as SqlCeRouteReadingDataService;
                    if (open == null || !open.IsDisposed)
                        return dataService;
                    dataServices.Remove(name);
                }

                if (!File.Exists(name))
                    return null;
                var connection = new SqlCeConnection(ConnectionString(name));
                connection.Open();
                var version = connection.CreateCommand("SELECT Value FROM MetaData WHERE Name = @Name", new[] { new KeyValuePair<string, object>("@Name", "Version") }).ExecuteScalar();
                var number = version == null || version == DBNull.Value ? (int?)null : version.ToString().ToInt32();
                if (!number.HasValue || !versions.ContainsKey(number.Value))
                {
                    connection.Dispose();
                    throw new SqlCeException("Unknown route database version " + version + ": " + name);
                }
                dataService = versions[number.Value].Value(connection, name);
                if (cache)
                    dataServices[name] = dataService;
                return dataService;
            }
        }

        /// <summary>
        /// The route database: RouteReading.sdf in the program's application data folder.
        /// </summary>
        public virtual FileInfo DefaultDatabaseLocation()
        {
            return new FileInfo(PathExtensions.CombinePaths(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AssemblyExtensions.GetCompany(), AssemblyExtensions.GetTitle(), "RouteReading.sdf"));
        }

        public void Delete(string fileName)
        {
            ReleaseDataService(fileName);
            File.Delete(fileName);
        }

        /// <summary>
        /// Closes the data service kept on the file (its file is then free to copy or replace).
        /// </summary>
        public void ReleaseDataService(string filename)
        {
            IRouteReadingDataService dataService;
            lock (dataServices)
            {
                var name = CleanupDataService(filename);
                if (!dataServices.TryGetValue(name, out dataService))
                    return;
                dataServices.Remove(name);
            }
            dataService.Dispose();
        }
    }

    /// <summary>
    /// The handheld's factory: schema versions 2, 3 and 4 (new databases are version 4).
    /// </summary>
    public class MobileRouteReadingDataServiceFactory : RouteReadingDataServiceFactory
    {
        public MobileRouteReadingDataServiceFactory()
        {
            RegisterDataService(2, SqlCeRouteReadingDataServiceVersion2.Create,
                (connection, fileName) => new SqlCeRouteReadingDataServiceVersion2(connection, CleanupDataService(fileName)));
            RegisterDataService(3, connection => SqlCeRouteReadingDataServiceVersion3and4.Create(connection, 3),
                (connection, fileName) => new SqlCeRouteReadingDataServiceVersion3and4(connection, CleanupDataService(fileName), 3));
            RegisterDataService(4, SqlCeRouteReadingDataServiceVersion3and4.Create,
                (connection, fileName) => new SqlCeRouteReadingDataServiceVersion3and4(connection, CleanupDataService(fileName), 4));
        }
    }
}
