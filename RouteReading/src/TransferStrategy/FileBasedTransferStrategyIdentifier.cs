/*
 * Chooses how a transfer directory is loaded and how the current database is unloaded. Load
 * strategies form an ordered list of file-name tests. The first entry with any matching file in
 * the directory wins. The XML and UDC loads are wrapped in CreateDatabaseLoadStrategy, while .sdf
 * loads are not. The unload strategy is picked by the "UnloadStrategy" metadata value in the
 * default database and, when PartialLoadUnload is set, wrapped in PartialUnloadStrategy. Both
 * methods return factories, so the strategies are built only when the caller invokes them.
 */
namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    using CalvaVo.FieldSoftware.Model;
    using CalvaVo.FieldSoftware.RouteReading.Model;
    using CalvaVo.FieldSoftware.View;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class FileBasedTransferStrategyIdentifier
    {
        private IRouteReadingDataServiceFactory dataServiceFactory;
        private RouteReadingSettings settings;
        /// <summary>
        /// List order is priority: a directory holding both RecLoad.xml and a .sdf file uses the
        /// XmlLoadStrategyVersion1 entry, because it comes first.
        /// </summary>
        private List<StrategyInfo> loadStrategies;
        /// <summary>
        /// Keys must match the value stored under the "UnloadStrategy" metadata; any other value
        /// makes the dictionary indexer throw KeyNotFoundException when the factory runs.
        /// </summary>
        private Dictionary<string, Func<DirectoryInfo, IUnloadStrategy>> unloadStrategies;

        public FileBasedTransferStrategyIdentifier(
            IRouteReadingDataServiceFactory dataServiceFactory,
            RouteReadingSettings settings,
            ITextDialogDisplayer textDialogDisplayer,
            IEnumerable<GasDriveCircle> gasDriveCircles,
            IEnumerable<TestCircle> testCircles)
        {
            this.settings = settings;
            this.dataServiceFactory = dataServiceFactory;

            this.loadStrategies = new List<StrategyInfo>();
            // RecLoad.xml and udc.dat must match the whole name, while RcaLoad is a prefix; all
            // tests ignore case.
            this.loadStrategies.Add(new StrategyInfo(file => string.Equals(file.Name, "RecLoad.xml", StringComparison.OrdinalIgnoreCase), directory => this.WrapCreateDatabase(() => new XmlLoadStrategyVersion1(dataServiceFactory, directory, settings))));
            this.loadStrategies.Add(new StrategyInfo(file => file.Name.StartsWith("RcaLoad", StringComparison.OrdinalIgnoreCase), directory => this.WrapCreateDatabase(() => new XmlLoadStrategyVersion3(dataServiceFactory, directory, settings))));
            this.loadStrategies.Add(new StrategyInfo(file => string.Equals(file.Name, "udc.dat", StringComparison.OrdinalIgnoreCase), directory => this.WrapCreateDatabase(() => new UdcLoadStrategy(dataServiceFactory, directory, settings))));
            // Unlike the three entries above, this one is not wrapped in
            // CreateDatabaseLoadStrategy.
            this.loadStrategies.Add(new StrategyInfo(file => file.Name.EndsWith(".sdf", StringComparison.OrdinalIgnoreCase), directory => () => new DirectDatabaseLoadStrategy(dataServiceFactory, directory)));

            this.unloadStrategies = new Dictionary<string, Func<DirectoryInfo, IUnloadStrategy>>();
            this.unloadStrategies.Add("XmlVersion1", directory => new XmlUnloadStrategyVersion1(dataServiceFactory, textDialogDisplayer, directory, settings));
            this.unloadStrategies.Add("XmlVersion3", directory => new XmlUnloadStrategyVersion3(dataServiceFactory, textDialogDisplayer, directory, settings));
            this.unloadStrategies.Add("Udc", directory => new UdcUnloadStrategy(dataServiceFactory, textDialogDisplayer, directory, gasDriveCircles, testCircles, settings));
            this.unloadStrategies.Add("DirectDatabase", directory => new DirectDatabaseUnloadStrategy(dataServiceFactory, textDialogDisplayer, directory));
        }

        /// <summary>
        /// Each call of the returned factory builds a new inner strategy and a new wrapper around
        /// it.
        /// </summary>
        private Func<ILoadStrategy> WrapCreateDatabase(Func<ILoadStrategy> creator)
        {
            return () => new CreateDatabaseLoadStrategy(creator(), this.dataServiceFactory, this.settings);
        }

        private class StrategyInfo
        {
            public StrategyInfo(Func<FileInfo, bool> isMatch, Func<DirectoryInfo, Func<ILoadStrategy>> create)
            {
                this.IsMatch = isMatch;
                this.Create = create;
            }

            public Func<DirectoryInfo, Func<ILoadStrategy>> Create { get; private set; }

            public Func<FileInfo, bool> IsMatch { get; private set; }
        }

        public Func<ILoadStrategy> DetermineLoadStrategy(DirectoryInfo directory)
        {
            // GetFiles without a pattern lists only files directly in this directory, not in
            // subdirectories.
            var files = directory.GetFiles();
            // The outer search runs over strategies, so the list order decides the winner, not the
            // order of the files.
            var match = this.loadStrategies.FirstOrDefault(strat => files.Any(file => strat.IsMatch(file)));
            if (match != null)
            {
                return match.Create(directory);
            }
            else
            {
                // Null means no known file was found, and callers must handle it.
                return null;
            }
        }

        public Func<IUnloadStrategy> DetermineUnloadStrategy(DirectoryInfo directory)
        {
            // The data service is created now, but its metadata and the PartialLoadUnload setting
            // are read only when the returned factory runs. The directory is passed only to the
            // strategy constructor; the database comes from the default location.
            IRouteReadingDataService database = this.dataServiceFactory.CreateDataService(this.dataServiceFactory.DefaultDatabaseLocation().FullName);
            return () =>
            {
                var strat = this.unloadStrategies[database.GetMetaData()["UnloadStrategy"]](directory);
                if (this.settings.PartialLoadUnload)
                {
                    strat = new PartialUnloadStrategy(strat, this.dataServiceFactory.DefaultDatabaseLocation(), this.dataServiceFactory);
                }

                return strat;
            };
        }
    }
}
