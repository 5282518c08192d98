using System.Collections.Generic;
using System.Data.SqlServerCe;

namespace CalvaVo.FieldSoftware.RouteReading
{
    using System;

    using CalvaVo.FieldSoftware.Orion;

    /// <summary>
    /// Route Reading Data Service extensions.
    /// </summary>
    public interface IRouteReadingDataService : IDisposable
    {
        /// <summary>
        /// Gets the version.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// Adds the meta data.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        void AddMetaData(string name, string value);

        /// <summary>
        /// Adds the meta data.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="update">if set to <c>true</c> [update].</param>
        void AddMetaData(string name, string value, bool update);

        /// <summary>
        /// Executes the non query.
        /// </summary>
        /// <param name="commandText">The command text.</param>
        /// <param name="parameters">The parameters.</param>
        void ExecuteNonQuery(string commandText, params KeyValuePair<string, object>[] parameters);

        /// <summary>
        /// Executes the update.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="id">The id.</param>
        /// <param name="parameters">The parameters.</param>
        void ExecuteUpdate(string tableName, int id, params KeyValuePair<string, object>[] parameters);

        /// <summary>
        /// Executes the delete.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="args">The arguments.</param>
        void ExecuteDelete(string tableName, params KeyValuePair<string, object>[] args);

        /// <summary>
        /// Finds the service.
        /// </summary>
        /// <param name="technology">The technology.</param>
        /// <param name="amrSerialNumber">The amr serial number.</param>
        /// <returns>The result of the operation.</returns>
        Service FindService(AmrTechnologyType technology, string amrSerialNumber);

        /// <summary>
        /// Gets the hostorical data.
        /// </summary>
        /// <param name="serviceId">Identifier for the service and consumer.</param>
        /// <returns>The result of the operation.</returns>
        IEnumerable<HistoryBlock> GetHistiricalData(int serviceId);

        /// <summary>
        /// Gets the lookup.
        /// </summary>
        /// <param name="lookupName">Name of the lookup.</param>
        /// <returns>The result of the operation.</returns>
        IEnumerable<LookupItem> GetLookup(string lookupName);

        /// <summary>
        /// Gets the metadata information.
        /// </summary>
        /// <returns>The meta data.</returns>
        IDictionary<string, string> GetMetaData();

        /// <summary>
        /// Gets the routes.
        /// </summary>
        /// <returns>The result of the operation.</returns>
        IEnumerable<Route> GetRoutes();

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>The result of the operation.</returns>
        Service GetService(int id);

        /// <summary>
        /// Gets the service count.
        /// </summary>
        /// <returns>The service count.</returns>
        int GetServiceCount();

        /// <summary>
        /// Gets the service identifier seed.
        /// </summary>
        /// <returns>The service identifier seed.</returns>
        int GetServiceIdSeed();

        /// <summary>
        /// Gets the services.
        /// </summary>
        /// <returns>The result of the operation.</returns>
        IEnumerable<Service> GetServices();
        
        /// <summary>
        /// Gets the subset of the services.
        /// </summary>
        /// <param name="columns">The column names of the desired subset</param>
        /// <returns>The subset of services</returns>
        IEnumerable<Service> GetPartialServices(params string[] columns); 

        /// <summary>
        /// Gets the work item count.
        /// </summary>
        /// <returns>The work item count.</returns>
        int GetWorkItemCount();

        /// <summary>
        /// Gets the work items.
        /// </summary>
        /// <returns>The work items.</returns>
        IEnumerable<WorkItem> GetWorkItems();

        /// <summary>
        /// Gets the work items.
        /// </summary>
        /// <param name="serviceId">The service identifier.</param>
        /// <returns>The work items.</returns>
        IEnumerable<WorkItem> GetWorkItems(int serviceId);

        /// <summary>
        /// Inserts the specified services.
        /// </summary>
        /// <param name="services">The services.</param>
        /// <param name="reporter">The reporter.</param>
        /// <param name="errorAggregator">The error aggregator.</param>
        void Insert(IEnumerable<Service> services, IProgressReporter reporter, IList<Error> errorAggregator);

        /// <summary>
        /// Inserts the specified name.
        /// </summary>
        /// <param name="lookupName">Name of the lookup.</param>
        /// <param name="items">The items.</param>
        void Insert(string lookupName, IEnumerable<LookupItem> items);

        /// <summary>
        /// Inserts the specified work item.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        void Insert(WorkItem workItem);

        /// <summary>
        /// Searches the specified criteria.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns>The result of the operation.</returns>
        IList<ServiceSearchResult> Search(IEnumerable<ServiceSearchCriteria> criteria);
    }

    /// <summary>
    /// Route Reading Data Service Factory.
    /// </summary>
    public interface IRouteReadingDataServiceFactory
    {
        /// <summary>
        /// Creates the database.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        void CreateDatabase(string fileName);

        /// <summary>
        /// Creates the database.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="version">The version.</param>
        void CreateDatabase(string fileName, int version);

        /// <summary>
        /// Creates the data service.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>Route Reading Data Service.</returns>
        IRouteReadingDataService CreateDataService(string fileName);

        /// <summary>
        /// Creates the data service.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="cache">if set to <c>true</c> [cache].</param>
        /// <returns>Route Reading Data Service.</returns>
        IRouteReadingDataService CreateDataService(string fileName, bool cache);

        /// <summary>
        /// Gets the default database location.
        /// </summary>
        /// <returns>The result of the operation.</returns>
        System.IO.FileInfo DefaultDatabaseLocation();

        /// <summary>
        /// Deletes the specified file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        void Delete(string fileName);

        /// <summary>
        /// Releases the data service.
        /// </summary>
        /// <param name="filename">The filename.</param>
        void ReleaseDataService(string filename);
    }
}
