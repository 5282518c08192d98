/*
 * Chooses a load strategy from the current state of a memory stick mounted at "/Hard Disk/" and
 * forwards each call to it. CreateStrategy needs the mount, a file with the ".ID" extension on it
 * and the load directory; it then asks the identifier for a creation method. If the ID file's name
 * differs from this device's ID, the created strategy is wrapped so the user must confirm a
 * foreign stick. The failing cases checked here yield an EmptyTransferStrategy with a message.
 * CleanUp, Execute and GetSummary each call CreateStrategy anew, so they can reach different
 * strategies if the stick changes between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Native;
using CalvaVo.FieldSoftware.RouteReading.Properties;
using CalvaVo.FieldSoftware.View;

// ReSharper disable once CheckNamespace
namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    public class MemoryStickLoadStrategy : ILoadStrategy
    {
        private readonly IContainer container;
        private readonly DirectoryInfo loadDirectory;
        private readonly RouteReadingSettings settings;
        private readonly DirectoryInfo hardDiskDirectory;
        private readonly FileBasedTransferStrategyIdentifier identifier;

        public MemoryStickLoadStrategy(IContainer container, DirectoryInfo loadDirectory)
        {
            this.container = container;
            this.loadDirectory = loadDirectory;
            hardDiskDirectory = new DirectoryInfo("/Hard Disk/");
            settings = container.GetInstance<RouteReadingSettings>();
            identifier = container.GetInstance<FileBasedTransferStrategyIdentifier>();
        }

        private ILoadStrategy CreateStrategy()
        {
            ILoadStrategy result = null;
            // Refresh discards cached state so Exists reflects whether the stick is mounted right
            // now.
            hardDiskDirectory.Refresh();
            if (hardDiskDirectory.Exists)
            {
                try
                {
                    string expectedRandomFileName = NativeMethods.GetDeviceID() + ".ID";
                    // The extension match is ordinal and case-sensitive, so a file ending in ".id"
                    // is not found, and only the first match is used.
                    FileInfo firstMemoryStickFile = hardDiskDirectory.GetFiles().FirstOrDefault(item => string.Equals(item.Extension, ".ID"));
                    if (firstMemoryStickFile == null)
                    {
                        result = new EmptyTransferStrategy(Resources.Uninitialized_memory_stick_attached, false);
                    }
                    else
                    {
                        loadDirectory.Refresh();
                        if (loadDirectory.Exists)
                        {
                            Func<ILoadStrategy> creationMethod = identifier.DetermineLoadStrategy(loadDirectory);
                            if (creationMethod != null)
                            {
                                result = creationMethod();
                                // For example, a device ID of "ABC" expects "ABC.ID"; a stick
                                // holding "XYZ.ID" gets the confirmation wrapper.
                                if (!string.Equals(firstMemoryStickFile.Name, expectedRandomFileName))
                                {
                                    result = new ForeignMemoryStickTransferStrategy(result, container.GetInstance<ITextDialogDisplayer>(), Resources.Load_Foreign_Memory_Stick, Resources.Are_you_sure_you_want_to_load_the_accounts_from_the_foreign_memory_stick);
                                }
                            }
                        }
                    }
                    // Reached when the load directory is missing or the identifier recognises no
                    // strategy in it.
                    if (result == null)
                    {
                        result = new EmptyTransferStrategy(Resources.No_memory_stick_attached, false);
                    }
                }
                catch (IOException)
                {
                    // An IOException while the stick is read, for example if it is pulled out, is
                    // treated as no stick attached.
                    result = new EmptyTransferStrategy(Resources.No_memory_stick_attached, false);
                }
            }
            else
            {
                result = new EmptyTransferStrategy(Resources.No_memory_stick_attached, false);
            }
            return result;
        }

        public void CleanUp()
        {
            // A new strategy is built here, so the strategy cleaned up is not the same instance
            // that Execute ran.
            CreateStrategy().CleanUp();
        }

        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            CreateStrategy().Execute(reporter, errorAggregator);
        }

        /// <summary>
        /// Gets a string suitable for showing on a dialog,
        /// when starting up this file based transfer.
        /// </summary>
        public TransferSummary GetSummary()
        {
            TransferSummary result = CreateStrategy().GetSummary();
            result.StrategyName = string.IsNullOrEmpty(result.StrategyName) ? Resources.Memory_Stick : Resources.Memory_Stick + result.StrategyName;
            // A load directory with any name other than "Load", for example "Reload", has "
            // (Reload)" added to the summary text.
            if (!string.Equals(loadDirectory.Name, "Load", StringComparison.OrdinalIgnoreCase))
            {
                result.StrategyName = result.StrategyName;
                result.Text += string.IsNullOrEmpty(loadDirectory.Name) ? "" : " (" + loadDirectory.Name + ")";
            }
            return result;
        }
    }
}
