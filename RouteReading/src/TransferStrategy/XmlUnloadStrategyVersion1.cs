/*
 * Exports route-reading services from a local database into two XML files in an output directory:
 * RecUnload.xml, with one AccountRecord per service grouped under its route, and RecHistory.xml,
 * with interval-history records. Execute writes both to GUID-named files in the system temp folder
 * and then moves them into place, asking before it replaces existing output. WriteService writes
 * each selected service. Completed work items are sent through a table of processors, and
 * WriteIntervalHistory is the only entry added to it. That method depends on the history writer
 * and metadata fields that Execute sets, so it only works during an Execute call. GetSummary and
 * CleanUp can run on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RouteReading.Properties;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    public class XmlUnloadStrategyVersion1 : IUnloadStrategy
    {
        /// <summary>
        /// Delegates to the full constructor, using the factory's default database location as the
        /// database file.
        /// </summary>
        public XmlUnloadStrategyVersion1(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, View.ITextDialogDisplayer textDialogDisplayer, DirectoryInfo directory, Model.RouteReadingSettings settings) :
            this(routeReadingDataServiceFactory, textDialogDisplayer, directory, routeReadingDataServiceFactory.DefaultDatabaseLocation(), settings) { }
        public XmlUnloadStrategyVersion1(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, View.ITextDialogDisplayer textDialogDisplayer, DirectoryInfo directory, FileInfo databaseFile, Model.RouteReadingSettings settings)
        {
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.textDialogDisplayer = textDialogDisplayer;
            this.directory = directory;
            this.databaseFile = databaseFile;
            this.settings = settings;

            // The lambda passed to the constructor gives a processor that does nothing, for any
            // work item id that has no added entry. Completed work items of other kinds are
            // therefore skipped silently in Execute.
            workItemProcessors = new LazyDictionary<int, Action<WorkItem, Service>>(key => (wi, srv) => { });
            workItemProcessors.Add(WorkItem.IntervalHistoryId, WriteIntervalHistory);

            // The fallback transformer prints every status byte as two uppercase hex digits, for
            // example 10 becomes "0A". It applies to any status type that has no entry of its own.
            readingStatusTransformers = new LazyDictionary<Type, Func<Status, string>>(key =>
                    status => status.ToArray()
                        .Select<byte, string>(item => item.ToString("X2"))
                        .DelimitStrings(" "));
            // For CeStatus, the output is always exactly two bytes: the first byte comes from the
            // status, and the second is overwritten with 00 for gas endpoints and 02 for all
            // others. A status shorter than two bytes leaves zeros, and a longer one makes CopyTo
            // throw.
            readingStatusTransformers.Add(typeof(CeStatus), status =>
            {
                var data = new byte[2];
                status.ToArray().CopyTo(data, 0);
                if (status.EndpointType.IsGas())
                {
                    data[1] = 0;
                }
                else
                {
                    data[1] = 2;
                }
                return data
                        .Select<byte, string>(item => item.ToString("X2"))
                        .DelimitStrings(" ");
            });
        }

        /// <summary>
        /// Maps each listed technology to a fixed work item id, and every other technology to -1.
        /// WriteService uses it to build the single WorkItem entry.
        /// </summary>
        public int ToWorkItemId(AmrTechnologyType technology)
        {
            switch (technology)
            {
                case AmrTechnologyType.Manual:
                    return 0;
                case AmrTechnologyType.Touch:
                    return 1;
                case AmrTechnologyType.OrionCe:
                    return 4;
                case AmrTechnologyType.Ramar:
                    return 5;
                case AmrTechnologyType.Datamatic:
                    return 7;
                case AmrTechnologyType.PermalogCe:
                    return 8;
                case AmrTechnologyType.OrionMe:
                    return 20;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Adds nothing to the history file unless both ExtendedStatus and MobileConfiguration are
        /// present. After those checks it marks the file as having data, even if no read turns out
        /// valid, so Execute will keep RecHistory.xml.
        /// </summary>
        private void WriteIntervalHistory(WorkItem workItem, Service service)
        {
            if (service.ExtendedStatus == null)
                return;
            if (service.MobileConfiguration == null)
                return;
            string fileversion = metaData["FileVersion"];
            recHistoryFileHasData = true;

            // Sorts blocks by BlockNumber and sets each block's ProfileInterval to the configured
            // interval. It then formats the blocks against the extended status and flattens them
            // into one list of reads.
            var profiles = service.HistoricalIntervalData
                .OrderBy(item => item.BlockNumber)
                .Select(item => { item.ProfileInterval = (int)service.MobileConfiguration.Interval;return item; })
                .FormatHistoryBlocks(service.ExtendedStatus)
                .SelectMany(item => item.Reads).ToList();

            // Min and Max are null when no read is both valid and has a
            // valid date. They run even when the version check below would skip their output.
            DateTime? startDateTime = profiles.Where(item => item.Valid && item.ReadingDate.IsValid())
                .Select(item => item.ReadingDate).Min();
            DateTime? endDateTime = profiles.Where(item => item.Valid && item.ReadingDate.IsValid())
                .Select(item => item.ReadingDate).Max();

            recHistoryWriter.WriteStartElement("HistoryRecord");
            recHistoryWriter.WriteElementString("TxNumber", service.AmrSerialNumber);
            recHistoryWriter.WriteElementString("Interval", service.MobileConfiguration != null ? service.MobileConfiguration.Interval.ToString() : "60");
            recHistoryWriter.WriteElementString("ResolutionID", service.ResolutionId.ToString());
            recHistoryWriter.WriteElementString("MeterType", service.ExtendedStatus != null ? ((byte)service.ExtendedStatus.EndpointType).ToString() : "0");
            recHistoryWriter.WriteElementString("ReaderID", service.LoggedBy);
            // Start and end dates are written only when the database metadata has a non-empty
            // FileVersion.
            if (!string.IsNullOrEmpty(fileversion))
            {
                recHistoryWriter.WriteElementString("StartDateTime", startDateTime.ToString("s"));
                recHistoryWriter.WriteElementString("EndDateTime", endDateTime.ToString("s"));
            }
            // Lists every valid read in date order. A valid read with an invalid date is still
            // listed here, although it was left out of the start and end dates.
            foreach (var item in profiles.Where(item => item.Valid).OrderBy(item => item.ReadingDate))
            {
                recHistoryWriter.WriteStartElement("History");
                recHistoryWriter.WriteElementString("Reading", item.FullReading.ToString());
                recHistoryWriter.WriteElementString("ReadDateTime", item.ReadingDate.ToString("s"));
                recHistoryWriter.WriteElementString("IndexChange", item.Programming.ToString());
                recHistoryWriter.WriteElementString("DeviceError", item.DeviceError.ToString());
                recHistoryWriter.WriteElementString("Tamper", item.Tamper.ToString());
                recHistoryWriter.WriteElementString("ReverseFlow", item.ReverseFlow.ToString());
                recHistoryWriter.WriteEndElement();
            }
            recHistoryWriter.WriteEndElement();
        }
        /// <summary>
        /// Writes one AccountRecord, with child elements in a fixed order. Null strings become
        /// empty elements, except where a default such as "0" is given.
        /// </summary>
        private void WriteService(XmlWriter writer, Service service)
        {
            writer.WriteStartElement("AccountRecord");

            writer.WriteStartElement("DisplayFieldContents");
            foreach (var displayField in service.DispayFields)
            {
                writer.WriteStartElement("DisplayFieldContent");
                writer.WriteElementString("ID", displayField.LabelId.ToString());
                writer.WriteElementString("Content", displayField.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteElementString("SequenceNumber", service.SequenceNumber.ToString());
            writer.WriteElementString("AccountID", service.AccountId ?? string.Empty);

            writer.WriteElementString("ServiceTypeID", service.ServiceTypeId.ToString());
            writer.WriteElementString("TxNumber", service.AmrSerialNumber ?? string.Empty);
            writer.WriteElementString("MeterNumber", service.MeterSerialNumber ?? string.Empty);

            writer.WriteElementString("MeterType", service.MeterType.ToString());
            writer.WriteElementString("ResolutionID", service.ResolutionId.ToString());
            writer.WriteElementString("GasPressureFactorID", service.GasPressureFactorId.ToString());

            // Uses the id of the first Alert code only, or empty if the service has no Alert code.
            writer.WriteElementString("AlertCodeID", service.Codes.Where(item => item.Type == MessageCodeType.Alert).Select(item => item.Id.ToString()).FirstOrDefault() ?? string.Empty);
            writer.WriteElementString("FirmwareVersion", service.FirmwareVersion == null ? string.Empty : service.FirmwareVersion.ToString());

            writer.WriteElementString("PreviousRead", service.PreviousRead.ToString());

            writer.WriteElementString("HighReadLimit", service.RawReadingHighLimit.ToString());
            writer.WriteElementString("LowReadLimit", service.RawReadingLowLimit.ToString());

            writer.WriteElementString("Latitude", service.Latitude.ToString());
            writer.WriteElementString("Longitude", service.Longitude.ToString());

            writer.WriteStartElement("WorkItems");
            // Write Out Current Read Work Item (Assumes CurrentReadMtu)
            writer.WriteStartElement("WorkItem");
            writer.WriteElementString("ID", ToWorkItemId(service.ExpectedReadTechnology).ToString());
            // IsCompleted().ToString() writes "True" or "False".
            writer.WriteElementString("Completed", service.IsCompleted().ToString());
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Forces CurrentRead to "0" for non-manual captures that have a tamper exception, or
            // an encoder error that is not ignored. An IgnoreEncoderError that is null or false
            // both count as not ignored. Manual captures always keep the reading as entered.
            if (service.CapturedReadTechnology != AmrTechnologyType.Manual && (service.HasTamperException() || (service.HasEncoderErrorException() && (!service.IgnoreEncoderError.HasValue || (service.IgnoreEncoderError.HasValue && service.IgnoreEncoderError.Value != true)))))
            {
                writer.WriteElementString("CurrentRead", "0");
            }
            else
            {
                writer.WriteElementString("CurrentRead", service.Reading ?? string.Empty);
            }


            writer.WriteElementString("CurrentReadDateTime", service.ReadingCapturedOn.ToString("s"));
            writer.WriteElementString("DailyRead", service.DailyReading ?? string.Empty);

            // Add Manual Read Mode (Type = d) XML Tag
            if (service.CapturedReadTechnology == AmrTechnologyType.Manual)//if Read Mode is Manual, change Type from "D" (Default) to "d" (Manual)
                writer.WriteElementString("ReadType", "d");
            else//Else set Type to "D" (Default)
                writer.WriteElementString("ReadType", "D");

            // Add Read Mode XML Tag
            if (string.IsNullOrEmpty(service.Reading))
                writer.WriteElementString("ReadMode", "N");
            else if (service.IsReadingHigh(settings.HighLowInclusive))
                writer.WriteElementString("ReadMode", "H");
            else if (service.IsReadingLow(settings.HighLowInclusive))
                writer.WriteElementString("ReadMode", "L");
            else
                writer.WriteElementString("ReadMode", "R");


            // The transformer is looked up by the status's exact runtime type, so only an object
            // whose type is exactly CeStatus gets the two-byte form.
            if (service.ReadingStatus == null)
                writer.WriteElementString("StatusFlag", "00 00");
            else
                writer.WriteElementString("StatusFlag", readingStatusTransformers[service.ReadingStatus.GetType()](service.ReadingStatus));

            if (service.ExtendedStatus == null)
                writer.WriteElementString("ExtendedStatusBytes", string.Empty);
            else
                writer.WriteElementString("ExtendedStatusBytes", service.ExtendedStatus.ToArray().Select<byte, string>(item => item.ToString("X2")).DelimitStrings(" "));

            writer.WriteElementString("ReaderID", service.LoggedBy ?? string.Empty);

            // Uses the first Maintenance code, or "0" if there is none.
            writer.WriteElementString("TroubleCodeID", service.Codes.Where(item => item.Type == MessageCodeType.Maintenance).Select(item => item.Id.ToString()).FirstOrDefault() ?? "0");
            writer.WriteStartElement("ReaderCodes");
            // Always writes exactly three ID elements: up to three Information codes, padded with
            // "0". For example, one code 17 gives 17, 0, 0.
            var codeCount = 0;
            foreach (var code in service.Codes.Where(item => item.Type == MessageCodeType.Information).Take(3))
            {
                writer.WriteElementString("ID", code.Id.ToString());
                codeCount++;
            }
            for (; codeCount < 3; codeCount++)
            {
                writer.WriteElementString("ID", "0");
            }
            writer.WriteEndElement();

            writer.WriteElementString("ExtendedComment", service.ExtendedCommentFromReader ?? string.Empty);

            writer.WriteEndElement();
        }

        /// <summary>
        /// MoveTo in Execute repoints the temp FileInfo objects to the output paths. The
        /// existingFileDeleted flag is false until Execute first runs, so calling this before
        /// Execute leaves the directory alone.
        /// </summary>
        public void CleanUp()
        {
            if (tempRecUnloadFile != null && tempRecUnloadFile.Exists)
                tempRecUnloadFile.Delete();
            if (tempRecHistoryFile != null && tempRecHistoryFile.Exists)
                tempRecHistoryFile.Delete();
            // This deletes every file in the output directory, including any previously completed
            // export, unless the user declined to overwrite it.
            if (directory.Exists && existingFileDeleted)
                directory.GetFiles().ForEach(item => item.Delete());
        }

        /// <summary>
        /// Lines before the output files are confirmed reset the per-run state. existingFileDeleted
        /// starts as true and becomes false only when the user declines.
        /// </summary>
        public void Execute(IProgressReporter reporter,IList<Error> errorAggregator)
        {
            var fullRecUnloadFile = FileInfoExtensions.EnsureFileLocation(new[] { directory.FullName, "RecUnload.xml" });
            var fullRecHistoryFile = FileInfoExtensions.EnsureFileLocation(new[] { directory.FullName, "RecHistory.xml" });
            // Each run gets fresh GUID names in the system temp folder, so output files are not
            // touched until both writers have finished.
            tempRecUnloadFile = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            tempRecHistoryFile = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            recHistoryFileHasData = false;
            existingFileDeleted = true;
            // A history file left without its unload file is overwritten only after the same
            // question.
            if (fullRecUnloadFile.Exists || fullRecHistoryFile.Exists)
            {
                if (textDialogDisplayer.Show(
                    Resources.Are_you_sure_you_want_to_overwrite_the_existing_unload_files,
                    Resources.Overwrite_Unload_Files, View.TextDialogButtons.YesNo) ==
                    View.TextDialogResult.Yes)
                {
                    // Yes deletes every file in the output directory, not only the two XML files.
                    fullRecUnloadFile.Directory.GetFiles().ForEach(item => item.Delete());
                }
                else
                {
                    existingFileDeleted = false;
                    // Throwing stops the export before any writing. With existingFileDeleted now
                    // false, CleanUp keeps the existing files.
                    throw new ApplicationException(Resources.Existing_unload_file_detected_Please_relocate_the_files_to_avoid_data_loss);
                }
            }
            reporter.ProgressText = Resources.Writing_Accounts;
            var service = routeReadingDataServiceFactory.CreateDataService(databaseFile.FullName);
            // Stored in a field so that WriteIntervalHistory can read FileVersion while the
            // services are being written.
            metaData = service.GetMetaData();
            reporter.Progress = 0;
            // The maximum is the full service count, because Progress advances for every service,
            // including those the partial-unload filter skips.
            reporter.MaxProgress = service.GetServiceCount();
            reporter.Style = ProgressStyle.MarqueeWithPercentage;
            var fileversion = metaData["FileVersion"];
            // Both files are written as UTF-16 (Encoding.Unicode). The history writer is assigned
            // to the field because WriteIntervalHistory, reached through workItemProcessors,
            // writes to it.
            using (var unloadWriter = new XmlTextWriter(tempRecUnloadFile.FullName, System.Text.Encoding.Unicode))
            using (recHistoryWriter = new XmlTextWriter(tempRecHistoryFile.FullName, System.Text.Encoding.Unicode))
            {
                unloadWriter.WriteStartDocument();
                unloadWriter.WriteStartElement("UnloadFile");
                unloadWriter.WriteAttributeString("version", fileversion ?? string.Empty);
                unloadWriter.WriteStartElement("Routes");

                recHistoryWriter.WriteStartDocument();
                recHistoryWriter.WriteStartElement("HistoryRecords");
                recHistoryWriter.WriteAttributeString("version", fileversion ?? string.Empty);

                // One Route element is written per distinct route. Each Route element gets its own
                // local UnloadDateTime at the moment it is written.
                foreach (var group in service.GetServices().GroupBy(item => item.Route))
                {
                    unloadWriter.WriteStartElement("Route");
                    unloadWriter.WriteElementString("Name", group.Key.Name ?? string.Empty);
                    unloadWriter.WriteElementString("UnloadDateTime", DateTime.Now.ToString("s"));
                    unloadWriter.WriteStartElement("AccountRecords");
                    foreach (var item in group)
                    {
                        // When PartialLoadUnload is off, every service is written. When it is on,
                        // only completed services that are not archived are written, and a null
                        // IsArchived counts as not archived.
                        if (!settings.PartialLoadUnload || (item.IsCompleted() && !item.IsArchived.GetValueOrDefault()))
                        {
                            WriteService(unloadWriter, item);
                            // Only work items with a CompletedOn value are dispatched, and only
                            // after their service's AccountRecord has been written.
                            foreach (var workItem in item.WorkItems.Where(wi => wi.CompletedOn.HasValue))
                            {
                                workItemProcessors[workItem.Id].Invoke(workItem, item);
                            }
                        }
                        reporter.Progress++;
                    }
                    // Closes AccountRecords and then Route. The two lines after the loop close
                    // Routes and UnloadFile.
                    unloadWriter.WriteEndElement();
                    unloadWriter.WriteEndElement();
                }

                unloadWriter.WriteEndElement();
                unloadWriter.WriteEndElement();

                // Closes HistoryRecords. HistoryRecord elements were added one by one inside
                // WriteIntervalHistory.
                recHistoryWriter.WriteEndElement();

                unloadWriter.Close();
                recHistoryWriter.Close();
            }
            // Overwrite real unload files
            reporter.ProgressText = Resources.Writing_Temporary_File_to_Output;
            // MoveTo throws if the target file exists. The confirmation step above is what clears
            // both.
            tempRecUnloadFile.MoveTo(fullRecUnloadFile.FullName);
            // RecHistory.xml is moved into place only if at least one service reached
            // WriteIntervalHistory's writing step. Otherwise the temp file is deleted and no
            // history file is produced.
            if (recHistoryFileHasData)
                tempRecHistoryFile.MoveTo(fullRecHistoryFile.FullName);
            else
                tempRecHistoryFile.Delete();
        }


        /// <summary>
        /// Starts as "(XML)". If the data service opens, the name becomes the version form: a
        /// FileVersion of 3 gives "(XML v3)".
        /// </summary>
        public TransferSummary GetSummary()
        {
            var summary = new TransferSummary();
            summary.StrategyName = "(XML)";
            if (directory.Exists)
            {
                try
                {
                    // Any exception while opening the database or reading its metadata or count is
                    // caught, and the strategy is reported as unavailable.
                    var service = routeReadingDataServiceFactory.CreateDataService(databaseFile.FullName);
                    if (service != null)
                    {
                        summary.IsAvailable = true;
                        summary.IconName = "Unload_XML.png";
                        summary.StrategyName = string.Format("(XML v{0})", service.GetMetaData()["FileVersion"]);
                        summary.Text = string.Format(Resources.Services_N, service.GetServiceCount());
                    }
                    else
                    {
                        summary.IsAvailable = false;
                        summary.Text = Resources.No_database_loaded;
                    }
                }
                catch
                {
                    summary.IsAvailable = false;
                    summary.Text = Resources.Database_unavailable;
                }
            }
            else
            {
                summary.IsAvailable = false;
                summary.Text = Resources.Output_directory_unavailable;
            }
            return summary;
        }

        IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        View.ITextDialogDisplayer textDialogDisplayer;
        DirectoryInfo directory;
        FileInfo databaseFile;
        /// <summary>
        /// Set by Execute. It is null until Execute has run.
        /// </summary>
        IDictionary<string, string> metaData;
        /// <summary>
        /// Usable only inside Execute's using block. After that it refers to a closed writer.
        /// </summary>
        XmlTextWriter recHistoryWriter;
        /// <summary>
        /// Set by WriteIntervalHistory. Execute reads it to decide whether to keep or delete the
        /// history file.
        /// </summary>
        bool recHistoryFileHasData;
        /// <summary>
        /// Read by CleanUp to decide whether to delete the files in the output directory.
        /// </summary>
        bool existingFileDeleted;
        FileInfo tempRecUnloadFile;
        FileInfo tempRecHistoryFile;
        /// <summary>
        /// Keyed by work item id. It holds WriteIntervalHistory under IntervalHistoryId, and any
        /// other id gets a processor that does nothing.
        /// </summary>
        LazyDictionary<int, Action<WorkItem, Service>> workItemProcessors;
        Model.RouteReadingSettings settings;
        /// <summary>
        /// Keyed by the exact runtime type of the reading status, with a hex-dump fallback for
        /// types that have no entry.
        /// </summary>
        LazyDictionary<Type, Func<Status, string>> readingStatusTransformers;
    }
}
