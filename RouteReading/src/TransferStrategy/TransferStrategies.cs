using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Properties;
using Ionic.Zip;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    /// <summary>
    /// A transfer that brings a route into the handheld's database.
    /// </summary>
    public interface ILoadStrategy : ITransferStrategy
    {
    }

    /// <summary>
    /// A transfer that writes the handheld's database out.
    /// </summary>
    public interface IUnloadStrategy : ITransferStrategy
    {
    }

    /// <summary>
    /// A row that can do nothing, only tell why (no stick, a stick not set up).
    /// </summary>
    public class EmptyTransferStrategy : ILoadStrategy, IUnloadStrategy
    {
        private readonly string text;
        private readonly bool available;

        public EmptyTransferStrategy(string text, bool available)
        {
            this.text = text;
            this.available = available;
        }

        public void CleanUp()
        {
        }

        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
        }

        public TransferSummary GetSummary()
        {
            return new TransferSummary { Text = text, IsAvailable = available };
        }
    }

    /// <summary>
    /// Loads a route database file (*.sdf) as it is: it becomes the handheld's database (unloaded
    /// again as a database), and the source files are deleted.
    /// </summary>
    public class DirectDatabaseLoadStrategy : ILoadStrategy
    {
        private readonly IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        private readonly DirectoryInfo directory;

        public DirectDatabaseLoadStrategy(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, DirectoryInfo directory)
        {
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.directory = directory;
        }

        private FileInfo Source()
        {
            return directory.Exists ? directory.GetFiles().FirstOrDefault(item => item.Name.EndsWith(".sdf", StringComparison.OrdinalIgnoreCase)) : null;
        }

        public void CleanUp()
        {
        }

        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            reporter.Style = ProgressStyle.Marquee;
            reporter.ProgressText = Resources.Copying_database_file;
            var source = Source();
            var target = routeReadingDataServiceFactory.DefaultDatabaseLocation();
            routeReadingDataServiceFactory.ReleaseDataService(target.FullName);
            Directory.CreateDirectory(target.DirectoryName);
            source.CopyTo(target.FullName, true);
            try
            {
                var dataService = routeReadingDataServiceFactory.CreateDataService(target.FullName);
                if (dataService == null)
                    throw new ApplicationException(Resources.Unable_to_load_new_database);
                // Records which unload format applies to this data, as the other loads do.
                dataService.AddMetaData("UnloadStrategy", "DirectDatabase", true);
            }
            catch (Exception ex)
            {
                if (ex is ApplicationException)
                    throw;
                throw new ApplicationException(Resources.Unable_to_load_new_database, ex);
            }
            directory.GetFiles().ForEach(item => item.Delete());
        }

        public TransferSummary GetSummary()
        {
            var summary = new TransferSummary { StrategyName = "(SDF)", IconName = "Load_SDF.png" };
            var source = Source();
            if (summary.IsAvailable = source != null)
            {
                try
                {
                    using (var dataService = routeReadingDataServiceFactory.CreateDataService(source.FullName, false))
                    {
                        summary.StrategyName = string.Format("(SDF v{0})", dataService.Version);
                        summary.Text = string.Format(Resources.Services_N, dataService.GetServiceCount());
                    }
                }
                catch (Exception)
                {
                    summary.IsAvailable = false;
                    summary.Text = Resources.Corrupted_route_files_detected;
                }
            }
            else
            {
                summary.Text = Resources.No_route_files_detected;
            }
            return summary;
        }
    }

    /// <summary>
    /// After the unload it wraps, keeps the database and the files written in an archive, from
    /// which the database can be restored.
    /// </summary>
    public class ArchivingUnloadStrategy : IUnloadStrategy
    {
        private readonly IUnloadStrategy unloadStrategy;
        private readonly ArchiveManager archiveManager;

        public ArchivingUnloadStrategy(IUnloadStrategy unloadStrategy, ArchiveManager archiveManager)
        {
            this.unloadStrategy = unloadStrategy;
            this.archiveManager = archiveManager;
        }

        public void CleanUp()
        {
            unloadStrategy.CleanUp();
        }

        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            var summary = unloadStrategy.GetSummary();
            unloadStrategy.Execute(reporter, errorAggregator);
            archiveManager.Archive(summary.StrategyName + " " + summary.Text);
        }

        public TransferSummary GetSummary()
        {
            return unloadStrategy.GetSummary();
        }
    }

    /// <summary>
    /// The archives of unloads: in the folder Archive beside the database, each a zip holding the
    /// database as it was unloaded with the files it was loaded from, and a .meta file of three
    /// lines (the time, what was unloaded, the routes) that names it in the list.
    /// </summary>
    public class ArchiveManager
    {
        private readonly IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        private readonly RouteReadingSettings settings;

        public ArchiveManager(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, RouteReadingSettings settings)
        {
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.settings = settings;
        }

        public DirectoryInfo ArchiveLocation
        {
            get { return new DirectoryInfo(Path.Combine(routeReadingDataServiceFactory.DefaultDatabaseLocation().DirectoryName, "Archive")); }
        }

        public bool HasArchives
        {
            get
            {
                var location = ArchiveLocation;
                return location.Exists && location.GetFiles("*.zip").Any(item => File.Exists(Path.ChangeExtension(item.FullName, ".meta")));
            }
        }

        /// <summary>
        /// Archives the database as it is now.
        /// </summary>
        public FileInfo Archive(string description)
        {
            var database = routeReadingDataServiceFactory.DefaultDatabaseLocation();
            var dataService = routeReadingDataServiceFactory.CreateDataService(database.FullName);
            var routes = dataService.GetRoutes().Select(item => item.Name).ToList();
            routeReadingDataServiceFactory.ReleaseDataService(database.FullName);
            var location = ArchiveLocation;
            location.Create();
            var now = DateTime.Now;
            var name = Path.Combine(location.FullName, now.ToString("yyyyMMddHHmmss"));
            // With the files the route was loaded from, which Clear Collected Data deletes (a UDC
            // unload reads its header there).
            var loaded = new DirectoryInfo(Path.Combine(database.DirectoryName, "Load File Source"));
            using (var zip = new ZipFile())
            {
                zip.AddFile(database.FullName, string.Empty);
                if (loaded.Exists)
                    zip.AddDirectory(loaded.FullName, loaded.Name);
                zip.Save(name + ".zip");
            }
            File.WriteAllLines(name + ".meta", new[] { now.ToString("g"), description, string.Join(", ", routes.ToArray()) });
            return new FileInfo(name + ".zip");
        }

        /// <summary>
        /// Replaces the database (and the files it was loaded from) with those kept in the archive
        /// of that name.
        /// </summary>
        public void Unarchive(string zipName)
        {
            var database = routeReadingDataServiceFactory.DefaultDatabaseLocation();
            using (var zip = ZipFile.Read(Path.Combine(ArchiveLocation.FullName, zipName)))
            {
                var entry = zip.Entries.First(item => item.FileName.EndsWith(".sdf", StringComparison.OrdinalIgnoreCase));
                if (database.Exists)
                    routeReadingDataServiceFactory.Delete(database.FullName);
                Directory.CreateDirectory(database.DirectoryName);
                using (var output = File.Create(database.FullName))
                    entry.Extract(output);
                foreach (var loaded in zip.Entries.Where(item => item.FileName.StartsWith("Load File Source/") && !item.IsDirectory))
                    loaded.Extract(database.DirectoryName, ExtractExistingFileAction.OverwriteSilently);
            }
        }
    }
}
