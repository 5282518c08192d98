/*
 * Wraps another unload strategy and then tidies the database it unloaded from. Before the inner
 * unload, it reads route counts to size the progress bar. If the services were not all complete at
 * that point, it walks every service afterwards. That walk archives newly completed ones and
 * relinks the unfinished ones into one Next/Previous chain. It also resets each route's first and
 * last service and saves route counters and metadata. GetSummary reports how many completed
 * services still await archiving.
 */
namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using CalvaVo.FieldSoftware.RouteReading;
    using CalvaVo.FieldSoftware.RouteReading.Properties;

    public class PartialUnloadStrategy : IUnloadStrategy, ITransferStrategy
    {
        private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        private FileInfo databaseFile;
        private IUnloadStrategy unloadStrategy;

        public PartialUnloadStrategy(IUnloadStrategy unloadStrategy, FileInfo databaseFile, IRouteReadingDataServiceFactory routeReadingDataServiceFactory)
        {
            this.unloadStrategy = unloadStrategy;
            this.databaseFile = databaseFile;
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
        }

        public void CleanUp()
        {
            this.unloadStrategy.CleanUp();
        }

        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            var database = this.routeReadingDataServiceFactory.CreateDataService(this.databaseFile.FullName);
            // Counts are taken before the inner unload runs, and the route objects are updated in
            // memory and written back at the end.
            var routes = database.GetRoutes().ToList();
            var initialCompleteServices = routes.Sum(item => item.CompelteServices);
            var initialArchivedServices = routes.Sum(item => item.ArchiveServices);

            // The maximum covers every service plus the completed ones not yet archived, e.g. 100
            // services, 30 complete and 10 archived gives 120.
            reporter.MaxProgress = database.GetServiceCount() + initialCompleteServices - initialArchivedServices;
            reporter.Progress = 0;

            this.unloadStrategy.Execute(reporter, errorAggregator);

            // The rebuild is skipped when every service was already complete by these counts.
            if (initialCompleteServices != routes.Sum(item => item.TotalServices))
            {
                reporter.ProgressText = Resources.Updating_Database;
                // Cleared first so a route with no unfinished service ends with null first and
                // last pointers.
                foreach (var route in routes)
                {
                    route.FirstService = null;
                    route.LastService = null;
                }

                Service lastService = null;
                int? firstServiceId = null;
                int? lastServiceId = null;
                // The chain follows the order GetServices returns, and lastService is not reset
                // between routes, so links run across route boundaries.
                foreach (Service service in database.GetServices())
                {
                    int id = service.Id;
                    var values = new List<KeyValuePair<string, object>>();

                    // Only the in-memory links are reset for every service; for a completed
                    // service, nulls reach the database only when it is archived here.
                    service.NextServiceId = null;
                    service.PreviousServiceId = null;

                    if (service.IsCompleted() && service.IsArchived != true)
                    {
                        service.IsArchived = true;
                        values.Add(new KeyValuePair<string, object>("IsArchived", true));
                        values.Add(new KeyValuePair<string, object>("NextServiceId", null));
                        values.Add(new KeyValuePair<string, object>("PreviousServiceId", null));

                        // Kept in memory and written to the Route row in the loop below.
                        service.Route.ArchiveServices++;
                    }

                    if (!service.IsCompleted())
                    {
                        if (lastService != null)
                        {
                            // The update built here is written to the previous service's row, not
                            // this one. This service's own PreviousServiceId is written when the
                            // next unfinished service arrives, or by the final update after the
                            // loop.
                            // If this service was also just archived, those values are redirected
                            // to lastService; that cannot happen, because this branch runs only
                            // for services that are not complete.
                            id = lastService.Id;

                            lastService.NextServiceId = service.Id;
                            service.PreviousServiceId = lastService.Id;
                            values.Add(new KeyValuePair<string, object>("NextServiceId", lastService.NextServiceId));
                            values.Add(new KeyValuePair<string, object>("PreviousServiceId", lastService.PreviousServiceId));
                        }

                        // The first unfinished service over all routes, unlike the per-route
                        // FirstService below.
                        if (firstServiceId == null)
                        {
                            firstServiceId = service.Id;
                        }

                        if (service.Route.FirstService == null)
                        {
                            service.Route.FirstService = service.Id;
                        }

                        // Overwritten on each unfinished service, so it ends as the last one, both
                        // per route and overall.
                        lastServiceId = service.Route.LastService = service.Id;
                        lastService = service;
                    }

                    // A service with nothing to change gets no update.
                    if (values.Count > 0)
                    {
                        database.ExecuteUpdate("Service", id, values.ToArray());
                    }
                }

                // E.g. with unfinished services A then B, A's row gets Next = B when B is
                // processed, and B's row gets Next = null and Previous = A here.
                if (lastService != null)
                {
                    var values = new List<KeyValuePair<string, object>>();
                    values.Add(new KeyValuePair<string, object>("NextServiceId", lastService.NextServiceId));
                    values.Add(new KeyValuePair<string, object>("PreviousServiceId", lastService.PreviousServiceId));
                    database.ExecuteUpdate("Service", lastService.Id, values.ToArray());
                }

                foreach (var route in routes)
                {
                    var values = new List<KeyValuePair<string, object>>();
                    values.Add(new KeyValuePair<string, object>("FirstService", route.FirstService));
                    values.Add(new KeyValuePair<string, object>("LastService", route.LastService));
                    values.Add(new KeyValuePair<string, object>("ArchiveServices", route.ArchiveServices));
                    database.ExecuteUpdate("Route", route.Id, values.ToArray());
                }

                // With no unfinished service, both IDs are stored as "0".
                database.AddMetaData("FirstServiceId", firstServiceId.GetValueOrDefault().ToString(), true);
                database.AddMetaData("LastServiceId", lastServiceId.GetValueOrDefault().ToString(), true);
                database.AddMetaData("StartServiceId", string.Empty, true);
            }
        }

        /// <summary>
        /// Reads the counts at call time and only when the inner summary is available. For example,
        /// 30 complete and 10 archived gives a count of 20; otherwise the summary is marked
        /// unavailable and its icon name is prefixed with "NoServices_".
        /// </summary>
        public TransferSummary GetSummary()
        {
            var summary = this.unloadStrategy.GetSummary();
            if (summary.IsAvailable)
            {
                var database = this.routeReadingDataServiceFactory.CreateDataService(this.databaseFile.FullName);
                var routes = database.GetRoutes().ToList();
                var initialCompleteServices = routes.Sum(item => item.CompelteServices);
                var initialArchivedServices = routes.Sum(item => item.ArchiveServices);

                if (initialCompleteServices > initialArchivedServices)
                {
                    summary.Text = string.Format(Resources.Services_N, initialCompleteServices - initialArchivedServices);
                }
                else
                {
                    summary.IsAvailable = false;
                    summary.Text = Resources.No_completed_services_found;
                    summary.IconName = "NoServices_" + summary.IconName;
                }
            }

            return summary;
        }
    }
}
