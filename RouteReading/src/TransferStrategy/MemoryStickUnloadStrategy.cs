/*
 * Decides on each call which unload strategy to delegate to, by checking for a "/Hard Disk/"
 * directory and for a ".ID" file on it that names this device. WrapStrategy builds a new delegate
 * every time, so CleanUp, Execute and GetSummary each detect the stick again and can see different
 * states if it is swapped between calls. A missing stick, an unreadable one or one with no ID file
 * gets an EmptyTransferStrategy with an explanatory message. A recognised stick unloads through an
 * archiving strategy, and a stick from another device adds a confirmation step. Only the
 * constructor fields are shared between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Native;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    public class MemoryStickUnloadStrategy : IUnloadStrategy
    {
        private ITextDialogDisplayer textDialogDisplayer;
        private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        private RouteReadingSettings settings;
        private FileBasedTransferStrategyIdentifier strategyIdentifier;
        /// <summary>
        /// Unload folder on the stick; it is passed to the identifier whenever a data-bearing
        /// strategy is built.
        /// </summary>
        private DirectoryInfo directory;

        #region Constructors
        public MemoryStickUnloadStrategy(ITextDialogDisplayer textDialogDisplayer, IRouteReadingDataServiceFactory routeReadingDataServiceFactory,
            IEnumerable<GasDriveCircle> gasDriveCircles, IEnumerable<TestCircle> testCircles, RouteReadingSettings settings, FileBasedTransferStrategyIdentifier strategyIdentifier)
        {
            this.textDialogDisplayer = textDialogDisplayer;
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.settings = settings;
            this.strategyIdentifier = strategyIdentifier;
            this.textDialogDisplayer = textDialogDisplayer;
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            directory = new DirectoryInfo("/Hard Disk/Unload/");
        }
        #endregion

        private IUnloadStrategy WrapStrategy()
        {
            IUnloadStrategy strategy = null;

            var hardDrive = new DirectoryInfo("/Hard Disk/");
            if (hardDrive.Exists) {
                // Memory stick detected
                try {
                    // A stick belongs to this device when it holds a file named after
                    // NativeMethods.GetDeviceID() plus ".ID"; an ID of "X7" expects "X7.ID".
                    var deviceIdFilename = NativeMethods.GetDeviceID() + ".ID";
                    // Only the first file whose extension is exactly ".ID" (ordinal,
                    // case-sensitive) is compared, and a stick with no such file is reported as
                    // uninitialized.
                    var memoryStickDeviceId = hardDrive.GetFiles().FirstOrDefault(item => string.Equals(item.Extension, ".ID"));
                    if (memoryStickDeviceId == null) {
                        strategy = new EmptyTransferStrategy(Properties.Resources.Uninitialized_memory_stick_attached, false);
                    } else if (!string.Equals(memoryStickDeviceId.Name, deviceIdFilename)) {
                        // A stick stamped by another device unloads through the same archiving
                        // path, but the wrapper first asks for confirmation through the text
                        // dialog displayer.
                        strategy = new ForeignMemoryStickTransferStrategy(new ArchivingUnloadStrategy(
                            strategyIdentifier.DetermineUnloadStrategy(directory)()
                            , new ArchiveManager(routeReadingDataServiceFactory, settings))
                            , textDialogDisplayer
                            , Properties.Resources.Unload_Foreign_Memory_Stick
                            , Properties.Resources.Are_you_sure_you_want_to_load_the_accounts_from_the_foreign_memory_stick);
                    } else {
                        strategy = new ArchivingUnloadStrategy(
                            strategyIdentifier.DetermineUnloadStrategy(directory)()
                            , new ArchiveManager(routeReadingDataServiceFactory, settings));
                    }
                } catch (IOException) {
                    // An IOException while listing the stick or reading the device ID gives the
                    // same "no memory stick" result as a missing directory, so callers never see
                    // the exception.
                    strategy = new EmptyTransferStrategy(Properties.Resources.No_memory_stick_attached, false);
                }
            } else {
                strategy = new EmptyTransferStrategy(Properties.Resources.No_memory_stick_attached, false);
            }

            return strategy;
        }

        public void CleanUp()
        {
            WrapStrategy().CleanUp();
        }

        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            WrapStrategy().Execute(reporter, errorAggregator);
        }

        public TransferSummary GetSummary()
        {
            var summary = WrapStrategy().GetSummary();
            // Prefixes the Memory_Stick resource text. A blank inner name leaves just that text,
            // while an inner name of "(UDC.DAT)" gives the prefix, a space and "(UDC.DAT)".
            summary.StrategyName = string.IsNullOrEmpty(summary.StrategyName) ? Properties.Resources.Memory_Stick : string.Format("{0} {1}", Properties.Resources.Memory_Stick, summary.StrategyName);
            return summary;
        }
    }
}
