/*
 * Wraps another load strategy with database file handling. Before the inner load runs, it either
 * copies the existing database to Backup.sdf in partial load/unload mode or creates a new database
 * when none exists. After the load, the backup is deleted unless a warning was reported. CleanUp
 * undoes a load: it runs the inner cleanup, deletes the database file and, in partial mode,
 * restores the file from the backup.
 */
using CalvaVo.FieldSoftware.RouteReading.Model;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using CalvaVo.FieldSoftware.RouteReading.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    public class CreateDatabaseLoadStrategy : ILoadStrategy
    {
        private ILoadStrategy loadStrategy;
        private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        private RouteReadingSettings settings;

        public CreateDatabaseLoadStrategy(ILoadStrategy loadStrategy, IRouteReadingDataServiceFactory routeReadingDataServiceFactory, RouteReadingSettings settings)
        {
            this.loadStrategy = loadStrategy;
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.settings = settings;
        }

        public void CleanUp()
        {
            this.loadStrategy.CleanUp();
            var fileInfo = this.routeReadingDataServiceFactory.DefaultDatabaseLocation();
            if (fileInfo.Exists)
            {
                this.routeReadingDataServiceFactory.Delete(fileInfo.FullName);
            }

            var backupFile = new FileInfo(Path.Combine(fileInfo.DirectoryName, "Backup.sdf"));
            // Without partial mode, or without a backup, cleanup leaves no database file behind.
            if (this.settings.PartialLoadUnload && backupFile.Exists)
            {
                backupFile.CopyTo(fileInfo.FullName, true);
            }
        }

        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            reporter.Style = ProgressStyle.Marquee;
            var fileInfo = this.routeReadingDataServiceFactory.DefaultDatabaseLocation();

            // If the file exists but partial mode is off, neither branch runs and the inner load
            // uses the existing database as is.
            if (this.settings.PartialLoadUnload && fileInfo.Exists)
            {
                reporter.ProgressText = Resources.Backing_up_Database;
                // A data service is opened and released on the file before it is copied; the copy
                // overwrites any earlier backup.
                this.routeReadingDataServiceFactory.CreateDataService(fileInfo.FullName);
                this.routeReadingDataServiceFactory.ReleaseDataService(fileInfo.FullName);
                fileInfo.CopyTo(Path.Combine(fileInfo.DirectoryName, "Backup.sdf"), true);
            }
            else if (!fileInfo.Exists)
            {
                reporter.ProgressText = Resources.Creating_Database;
                this.routeReadingDataServiceFactory.CreateDatabase(fileInfo.FullName);
            }

            this.loadStrategy.Execute(reporter, errorAggregator);

            // Only Warning-type errors keep the backup, so CleanUp can restore it after such a
            // load. Errors of other types do not keep it.
            if (!errorAggregator.Any(item => item.Type == ErrorType.Warning))
            {
                var backup = new FileInfo(Path.Combine(fileInfo.DirectoryName, "Backup.sdf"));
                if (backup.Exists)
                {
                    backup.Delete();
                }
            }
        }

        public TransferSummary GetSummary()
        {
            return this.loadStrategy.GetSummary();
        }
    }
}
