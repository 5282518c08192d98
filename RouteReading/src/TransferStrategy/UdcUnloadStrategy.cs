/*
 * Builds a fixed-layout binary unload file named udc.dat, plus a comment.txt side file, from a
 * route-reading database, and optionally writes interval history CSV files. Execute reads the
 * 364-byte header of the udc.dat kept in the application-data "Load File Source" folder and copies
 * it unchanged into a temporary file. From that header it sets the route-name flags, which then
 * shape every service record. Each service is appended as one record, its completed work items are
 * dispatched to processors by Id, and the temporary files are then moved into the output directory
 * with setup code files copied alongside. CleanUp relies on the temporary paths and the deletion
 * flag that Execute sets, so it is meant to run after Execute.
 */
namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using CalvaVo.FieldSoftware.Collections;
    using CalvaVo.FieldSoftware.Model;
    using CalvaVo.FieldSoftware.Orion;
    using CalvaVo.FieldSoftware.RouteReading.Model;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// The unloaded strategy to create a UDC.DAT file that the EDGE unloader will
    /// accept.
    /// </summary>
    public class UdcUnloadStrategy : IUnloadStrategy
    {
        /// <summary>
        /// Creates the data service for the database file, both in Execute and in GetSummary.
        /// </summary>
        private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;

        private ITextDialogDisplayer textDialogDisplayer;

        /// <summary>
        /// Output directory; Execute may empty it before writing, and CleanUp may empty it
        /// afterwards.
        /// </summary>
        private DirectoryInfo directory;

        private FileInfo databaseFile;

        private IEnumerable<GasDriveCircle> gasDriveCircles;

        private IEnumerable<TestCircle> testCircles;

        /// <summary>
        /// Temporary path, named by a GUID, for the udc.dat records; it stays null until Execute
        /// runs, which is why CleanUp checks for null.
        /// </summary>
        private FileInfo tempFile;

        /// <summary>
        /// Temporary comment file that WriteExtendedComment appends to and Execute moves to
        /// comment.txt.
        /// </summary>
        private FileInfo tempCommentFile;

        /// <summary>
        /// Maps a work item Id to its processor; only the interval history Id is registered, and
        /// the factory passed in yields a do-nothing action for any other Id.
        /// </summary>
        private LazyDictionary<int, Action<WorkItem, Service>> workItemProcessors;

        private RouteReadingSettings settings;

        /// <summary>
        /// Set true at the start of Execute and false only when the user declines to overwrite;
        /// while it is true, CleanUp deletes every file in the output directory.
        /// </summary>
        private bool existingFileDeleted;

        /// <summary>Initializes a new instance of the <see cref="UdcUnloadStrategy" /> class.</summary>
        /// <param name="routeReadingDataServiceFactory">An implementation to create a route reading data service.</param>
        /// <param name="textDialogDisplayer">An implementation to display a message box.</param>
        /// <param name="directory">The directory to place the resulting unloads.</param>
        /// <param name="gasDriveCircles">Gas drive readings code descriptions.</param>
        /// <param name="testCircles">Test readings code descriptions.</param>
        /// <param name="settings">The route reading settings.</param>
        public UdcUnloadStrategy(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, ITextDialogDisplayer textDialogDisplayer, DirectoryInfo directory, IEnumerable<GasDriveCircle> gasDriveCircles, IEnumerable<TestCircle> testCircles, RouteReadingSettings settings)
            : this(routeReadingDataServiceFactory, textDialogDisplayer, directory, routeReadingDataServiceFactory.DefaultDatabaseLocation(), gasDriveCircles, testCircles, settings)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UdcUnloadStrategy" /> class.</summary>
        /// <param name="routeReadingDataServiceFactory">An implementation to create a route reading data service.</param>
        /// <param name="textDialogDisplayer">An implementation to display a message box.</param>
        /// <param name="directory">The directory to place the resulting unloads.</param>
        /// <param name="databaseFile">The location of the database to unload.</param>
        /// <param name="gasDriveCircles">Gas drive readings code descriptions.</param>
        /// <param name="testCircles">Test readings code descriptions.</param>
        /// <param name="settings">The route reading settings.</param>
        public UdcUnloadStrategy(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, ITextDialogDisplayer textDialogDisplayer, DirectoryInfo directory, FileInfo databaseFile, IEnumerable<GasDriveCircle> gasDriveCircles, IEnumerable<TestCircle> testCircles, RouteReadingSettings settings)
        {
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.textDialogDisplayer = textDialogDisplayer;
            this.directory = directory;
            this.databaseFile = databaseFile;
            this.gasDriveCircles = gasDriveCircles;
            this.testCircles = testCircles;
            this.settings = settings;
            this.workItemProcessors = new LazyDictionary<int, Action<WorkItem, Service>>(key => (wi, srv) => { });
            // Registers the only real processor, so the interval history Id is the only work item
            // kind that produces output.
            this.workItemProcessors.Add(WorkItem.IntervalHistoryId, WriteIntervalHistoryFile);
        }

        /// <summary>
        /// Gets a value indicating whether the route is string instead of integer.
        /// </summary>
        protected bool HasStringRouteName { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the route name has a split
        /// back in the name.
        /// </summary>
        protected bool HasSplitRouteName { get; private set; }

        /// <summary>Maps the read method.</summary>
        /// <param name="expectedTechnology">The expected technology.</param>
        /// <returns>The mapped short value.</returns>
        private short MapReadMethod(AmrTechnologyType expectedTechnology)
        {
            // Maps technologies to the read-method codes written as a little-endian short in each
            // record; any technology without a case, such as one added later, gives -1.
            switch (expectedTechnology)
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
        /// Appends one fixed-width comment line: account id (20), service type byte, a zero byte,
        /// date (8), comment text (140) and a newline (2). It is only called when the comment text
        /// is non-empty, and the date is read with .Value, so the date must be set as well.
        /// </summary>
        private void WriteExtendedComment(Service service)
        {
            using (var stream = new FileStream(tempCommentFile.FullName, FileMode.Append))
            {
                stream.WriteString(service.AccountId, 20, ' ', null, Encoding.Unicode);
                stream.WriteByte((byte)(service.ServiceTypeId ?? 0));
                stream.WriteByte(0);
                // Builds the date as a four-digit year followed by a two-digit month and a
                // two-digit day, all zero-padded, so month 4 becomes "04".
                stream.WriteString(
                    string.Format(
                        "{0:0000}{1:00}{2:00}",
                        service.ExtendedCommentFromReaderDateTime.Value.Year,
                        service.ExtendedCommentFromReaderDateTime.Value.Month,
                        service.ExtendedCommentFromReaderDateTime.Value.Day),
                    8,
                    ' ',
                    null,
                    Encoding.Unicode);
                stream.WriteString(service.ExtendedCommentFromReader, 140, ' ', null, Encoding.Unicode);
                stream.WriteString(Environment.NewLine, 2, ' ', null, Encoding.Unicode);
                stream.Close();
            }
        }

        /// <summary>Writes an interval history file.</summary>
        /// <param name="workItem">The currently processing work item.</param>
        /// <param name="service">The currently processing service.</param>
        private void WriteIntervalHistoryFile(WorkItem workItem, Service service)
        {
            // Without an extended status or a mobile configuration there is no endpoint type or
            // interval, so no history file is written.
            if (service.ExtendedStatus == null)
            {
                return;
            }

            if (service.MobileConfiguration == null)
                return;

            var output = new LegacyCSVProfileOutputer();
            // Falls back to the current UTC time when the work item has no completion time.
            output.CapturedOn = (workItem.CompletedOn == null ? DateTime.UtcNow : workItem.CompletedOn.Value);
            output.Interval = (service.MobileConfiguration != null ? service.MobileConfiguration.Interval.ToString() : string.Empty);
            output.PressureFactor = 1;
            // Orders the blocks by BlockNumber and stamps each with the configured interval before
            // formatting, which changes the service's own history items; the formatted blocks are
            // then flattened into one list of reads.
            output.Readings = service.HistoricalIntervalData
                .OrderBy(item => item.BlockNumber)
                .Select(item =>
                {
                    item.ProfileInterval = (int)service.MobileConfiguration.Interval;
                    return item;
                })
                .FormatHistoryBlocks(service.ExtendedStatus)
                .SelectMany(item => item.Reads)
                .ToList();
            output.ReadResolutionCode = service.ResolutionId.ToString();
            output.SerialNumber = service.AmrSerialNumber;
            output.Status = service.ExtendedStatus;
            output.UserPin = service.LoggedBy;

            // Gas endpoints look the resolution up by ID in the gas drive descriptions, and other
            // endpoints look it up by Code in the test descriptions; when nothing matches, the
            // description is null.
            if (service.ExtendedStatus.EndpointType.IsGas())
            {
                output.ReadResolutionDescription = this.gasDriveCircles
                .Where(item => item.ID == service.ResolutionId)
                .Select(item => item.Description)
                .FirstOrDefault();
            }
            else
            {
                output.ReadResolutionDescription = this.testCircles
                .Where(item => item.Code == service.ResolutionId)
                .Select(item => item.Description)
                .FirstOrDefault();
            }
            // Writes the profile into the output directory, in the old or new CSV layout as the
            // setting chooses.
            output.Save(settings.ProfileUseOldCsvFormat, new string[] { directory.FullName });
        }

        /// <inheritdoc />
        public void CleanUp()
        {
            if (this.tempFile != null && this.tempFile.Exists)
            {
                this.tempFile.Delete();
            }

            if (this.tempCommentFile != null && this.tempCommentFile.Exists)
            {
                this.tempCommentFile.Delete();
            }

            // Empties the output directory unless Execute stopped because the user declined to
            // overwrite, which keeps the user's earlier unload files in that case.
            if (this.directory.Exists && existingFileDeleted)
            {
                this.directory
                    .GetFiles()
                    .ForEach(item => item.Delete());
            }
        }

        /// <inheritdoc />
        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            // Both output paths sit in the chosen directory; the temporary files are moved onto
            // these names at the end.
            var udcDataFile = FileInfoExtensions.EnsureFileLocation(directory.FullName, "udc.dat");
            var commentDataFile = FileInfoExtensions.EnsureFileLocation(directory.FullName, "comment.txt");

            // GUID names keep concurrent or leftover temporary files from clashing.
            this.tempFile = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            this.tempCommentFile = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));

            // Folder kept from the load, holding the source udc.dat whose header is reused and the
            // code text files copied at the end.
            var backup = new DirectoryInfo(PathExtensions.CombinePaths(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AssemblyExtensions.GetCompany(), AssemblyExtensions.GetTitle(), "Load File Source"));
         
            existingFileDeleted = true;

            if (udcDataFile.Exists)
            {
                // On Yes, every file in the output folder is deleted, not just udc.dat; on No, the
                // unload is aborted by the exception.
                if (this.textDialogDisplayer.Show(Properties.Resources.Are_you_sure_you_want_to_overwrite_the_existing_unload_files, Properties.Resources.Overwrite_Unload_Files, TextDialogButtons.YesNo) == TextDialogResult.Yes)
                {
                    udcDataFile.Directory.GetFiles()
                    .ForEach(item => item.Delete());
                }
                else
                {
                    existingFileDeleted = false;
                    throw new ApplicationException(Properties.Resources.Existing_unload_file_detected_Please_relocate_the_files_to_avoid_data_loss);
                }
            }

            // Creates the comment file empty so the MoveTo below succeeds even when no service has
            // a comment.
            using (var commentFileOutput = this.tempCommentFile.Create())
            {
                commentFileOutput.Close();
            }

            reporter.ProgressText = Properties.Resources.Writing_Accounts;
            var database = this.routeReadingDataServiceFactory.CreateDataService(this.databaseFile.FullName);
            database.GetMetaData();

            reporter.Progress = 0;
            // The maximum counts all services, so with partial unload enabled the progress can
            // stop short of it.
            reporter.MaxProgress = database.GetServiceCount();
            reporter.Style = ProgressStyle.Continuous;

            var metaBytes = new byte[364];
            // Opening with FileMode.Open throws if the source udc.dat is missing from the backup
            // folder, which stops the unload.
            using (var stream = new FileStream(Path.Combine(backup.FullName, "udc.dat"), FileMode.Open))
            {
                stream.Read(metaBytes, 0, metaBytes.Length);
                stream.Close();
            }

            using (var tempOutput = tempFile.Open(FileMode.Create))
            {
                var metaStream = new MemoryStream(metaBytes);
                // The header begins with a little-endian flag word; bit 0x100 marks text route
                // names instead of numeric ones.
                var flags = metaStream.ReadLittleEndianUInt16();
                this.HasStringRouteName = (flags & 256) == 256;
                // Skips 320 bytes past the flag word to reach the header's route name field.
                metaStream.Seek(320, SeekOrigin.Current);
                var headerRouteName = metaStream.ReadUnicodeString(10);
                // A route is split when the name holds two dots in a row; for example "AB.."
                // matches at index 3, whose previous character is also a dot.
                this.HasSplitRouteName = headerRouteName
                    .ToCharArray()
                    .Where((c, i) => (c == ('.') && i >= 1 && headerRouteName[i - 1] == c))
                    .Any();

                // Copies the header verbatim so the output keeps the source's layout flags.
                tempOutput.Write(metaBytes, 0, metaBytes.Length);

                // Without partial unload every service is written; with it, only completed
                // services not marked archived are written, and a null archive flag counts as not
                // archived.
                foreach (var service in database.GetServices().Where(item => !this.settings.PartialLoadUnload || (this.settings.PartialLoadUnload && item.IsCompleted() && !item.IsArchived.GetValueOrDefault())))
                {
                    // The account field is normally the sequence number; for a split numeric route
                    // it is the route name without its last 4 characters, for example "1230045"
                    // gives "123".
                    var account = service.SequenceNumber.ToString();
                    if (HasSplitRouteName && !HasStringRouteName && service.Route.Name.Length > 4)
                    {
                        account = service.Route.Name.Substring(0, service.Route.Name.Length - 4);
                    }

                    tempOutput.WriteString(account, 4, ' ', Encoding.Unicode);

                    int displayFields = 0;
                    // Writes exactly five 20-wide display fields, keeping extras out and padding
                    // missing ones, so every record keeps the same size.
                    foreach (var display in service.DispayFields.Take(5))
                    {
                        tempOutput.WriteString(display.Value, 20, ' ', Encoding.Unicode);
                        displayFields += 1;
                    }

                    while (displayFields < 5)
                    {
                        tempOutput.WriteString(string.Empty, 20, ' ', Encoding.Unicode);
                        displayFields += 1;
                    }

                    tempOutput.WriteString(service.AccountId, 20, ' ', Encoding.Unicode);
                    tempOutput.WriteString(service.AmrSerialNumber, 20, ' ', Encoding.Unicode);
                    // A null service type is written as 0.
                    tempOutput.WriteByte((byte)(service.ServiceTypeId ?? 0));
                    tempOutput.WriteByte(0);

                    if (HasStringRouteName)
                    {
                        tempOutput.WriteString(service.Route.Name, 8, ' ', Encoding.Unicode);
                    }
                    else
                    {
                        // For a split numeric route, the last 4 characters are parsed as the route
                        // number, e.g. "1230045" gives "0045". A value that does not parse to a
                        // UInt16 is written as 0.
                        var routeValue = (HasSplitRouteName && service.Route.Name.Length > 4) ? service.Route.Name.Substring(service.Route.Name.Length - 4) : service.Route.Name;
                        tempOutput.WriteLittleEndian(routeValue.ToUInt16() ?? 0);
                    }

                    tempOutput.WriteLittleEndian(this.MapReadMethod(service.ExpectedReadTechnology));

                    int codeIndex = 0;
                    // Up to three information codes are written as Id + 1, so 0 can mean an empty
                    // slot; for example Id 0 is written as 1.
                    foreach (var infoCode in service.Codes.Where(item => item.Type == MessageCodeType.Information).Take(3))
                    {
                        tempOutput.WriteByte((byte)(infoCode.Id + 1));
                        codeIndex += 1;
                    }

                    while (codeIndex < 3)
                    {
                        tempOutput.WriteByte(0);
                        codeIndex += 1;
                    }

                    // Only the first alert and the first maintenance code are kept, using the same
                    // Id + 1 encoding, with 0 when there is none.
                    var alertCode = service.Codes.Where(item => item.Type == MessageCodeType.Alert).FirstOrDefault();
                    tempOutput.WriteByte(alertCode != null ? (byte)(alertCode.Id + 1) : (byte)0);

                    var maintenanceCode = service.Codes.Where(item => item.Type == MessageCodeType.Maintenance).FirstOrDefault();
                    tempOutput.WriteByte(maintenanceCode != null ? (byte)(maintenanceCode.Id + 1) : (byte)0);

                    // Write padding.
                    tempOutput.WriteByte(0);
                    tempOutput.WriteString(string.Empty, 15, ' ', Encoding.Unicode);
                    tempOutput.AddPadding(0, 4);

                    // Null limits are written as 0.
                    tempOutput.WriteDouble(service.RawReadingHighLimit ?? 0);
                    tempOutput.WriteDouble(service.RawReadingLowLimit ?? 0);
                    tempOutput.WriteString(service.PreviousRead.ToString(), 15, ' ', Encoding.Unicode);
                    tempOutput.WriteByte(0);
                    tempOutput.WriteByte(0);
                    tempOutput.WriteByte((byte)' ');
                    tempOutput.WriteByte(0);
                    tempOutput.WriteByte((byte)' ');
                    tempOutput.WriteByte(0);
                    tempOutput.WriteByte((byte)' ');
                    tempOutput.WriteByte(0);

                    // A reading whose conversion gives null is written as 0.
                    tempOutput.WriteDouble(service.Reading.ToDouble() ?? 0);
                    if (service.ReadingCapturedOn != null)
                    {
                        // Seconds between the local capture time and the 1970 reference in the
                        // code; the absolute value keeps earlier times positive, and a missing
                        // time leaves four zero bytes.
                        var readingTime = (service.ReadingCapturedOn.Value.ToLocalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0));
                        tempOutput.WriteLittleEndian((UInt32)Math.Abs(readingTime.TotalSeconds));
                    }
                    else
                    {
                        tempOutput.AddPadding(0, 4);
                    }

                    byte commentByte = 0;
                    // Bit 0x01 is set only when there is a comment to the reader and the pop-up
                    // was processed.
                    if (!string.IsNullOrEmpty(service.ExtendedCommentToReader) && service.HasProcessedPopUpMessage == true)
                    {
                        commentByte |= 0x01;
                    }

                    tempOutput.WriteByte(commentByte);

                    byte commentException = 0;
                    // Bit 0x01 marks an encoder error and bit 0x02 marks it as processed, so a
                    // processed encoder error gives 0x03.
                    if (service.HasEncoderErrorException())
                    {
                        commentException |= 0x01;
                        if (service.ExceptionProcessed == true)
                        {
                            commentException |= 0x02;
                        }
                    }

                    tempOutput.WriteByte(commentException);

                    byte tamperByte = 0;
                    // Bit 0x01 marks a tamper and bit 0x04 marks it as processed, so a processed
                    // tamper gives 0x05.
                    if (service.HasTamperException())
                    {
                        tamperByte |= 0x01;
                        if (service.ExceptionProcessed == true)
                        {
                            tamperByte |= 0x04;
                        }
                    }

                    tempOutput.WriteByte(tamperByte);

                    byte leakByte = 0;
                    // These bits apply only when a reading exists: 0x02 for a reading, 0x04 for a
                    // manual capture, and 0x20 for a leak, so a manual reading with a leak gives
                    // 0x26.
                    if (!string.IsNullOrEmpty(service.Reading))
                    {
                        leakByte |= 0x02;
                        if (service.CapturedReadTechnology == AmrTechnologyType.Manual && service.CapturedReadTechnology != null)
                        {
                            leakByte |= 0x04;
                        }

                        if (service.HasLeak == true)
                        {
                            leakByte |= 0x20;
                        }
                    }

                    tempOutput.WriteByte(leakByte);

                    // UserPin String 5
                    tempOutput.WriteString(service.LoggedBy, 5, ' ', Encoding.Unicode);

                    // Reading Status
                    tempOutput.WriteByte(service.ReadingStatus != null ? service.ReadingStatus.ToArray()[0]: (byte)0);

                    // The resolution id is cast to a single byte, and null becomes 0.
                    var readingCode = service.ResolutionId ?? 0;
                    tempOutput.WriteByte((byte)readingCode);

                    // A length of 0 marks that the comment was appended to the comment file, and
                    // -1 marks no comment.
                    if (!string.IsNullOrEmpty(service.ExtendedCommentFromReader))
                    {
                        // Two bytes for length.
                        tempOutput.WriteLittleEndian((short)0);
                        WriteExtendedComment(service);
                    }
                    else
                    {
                        tempOutput.WriteLittleEndian((short)-1);
                    }

                    // Write padding.
                    tempOutput.WriteByte(0);
                    tempOutput.AddPadding(0, 7);

                    // Only completed work items are dispatched; the no-op default skips kinds
                    // without a processor.
                    service.WorkItems
                        .Where(item => item.CompletedOn.HasValue)
                        .ForEach(item =>
                        {
                            // Processors run while the record is being written, so interval
                            // history files are produced in service order.
                            this.workItemProcessors[item.Id](item, service);
                        });

                    reporter.Progress += 1;
                }

                // The temporary file is closed before the move below.
                tempOutput.Close();
            }

            reporter.ProgressText = Properties.Resources.Writing_Temporary_File_to_Output;
            // The temporary files become the final udc.dat and comment.txt only after every record
            // has been written.
            tempFile.MoveTo(udcDataFile.FullName);
            tempCommentFile.MoveTo(commentDataFile.FullName);

            // copy other texts from backup folder
            if (backup.Exists)
            {
                var files = backup.GetFiles();
                // The setup code files are copied only when present (the setup file's name in any
                // case, as the load finds it). CopyTo without overwrite throws if a file of that
                // name already exists in the output directory.
                FileInfo item = files.FirstOrDefault(i => string.Equals("rasetup.txt", i.Name, StringComparison.OrdinalIgnoreCase));
                if (item != null)
                    item.CopyTo(PathExtensions.CombinePaths(this.directory.FullName, item.Name));

                // Unlike rasetup.txt, this name and the two that follow must match exactly,
                // including case.
                item = files.FirstOrDefault(i => string.Equals("trcode.txt", i.Name));
                if (item != null)
                    item.CopyTo(PathExtensions.CombinePaths(this.directory.FullName, item.Name));

                item = files.FirstOrDefault(i => string.Equals("rdcode.txt", i.Name));
                if (item != null)
                    item.CopyTo(PathExtensions.CombinePaths(this.directory.FullName, item.Name));

                item = files.FirstOrDefault(i => string.Equals("cmtcode.txt", i.Name)); // special comment codes
                if (item != null)
                    item.CopyTo(PathExtensions.CombinePaths(this.directory.FullName, item.Name));
            }
        }

        /// <summary>
        /// Reports whether an unload is possible: the output directory must exist and a data
        /// service must be created; the catch turns any failure while creating it or counting
        /// services into an "unavailable" summary instead of an exception.
        /// </summary>
        public TransferSummary GetSummary()
        {
            var summary = new TransferSummary();
            summary.StrategyName = "(UDC.DAT)";
            if (directory.Exists)
            {
                try
                {
                    var database = this.routeReadingDataServiceFactory.CreateDataService(this.databaseFile.FullName);

                    if (database != null)
                    {
                        summary.IsAvailable = true;
                        summary.IconName = "Unload_UDC.png";
                        summary.Text = string.Format(Properties.Resources.Services_N, database.GetServiceCount());
                    }
                    else
                    {
                        summary.IsAvailable = false;
                        summary.Text = Properties.Resources.No_database_loaded;
                    }
                }
                catch
                {
                    summary.IsAvailable = false;
                    summary.Text = Properties.Resources.Database_unavailable;
                }
            }
            else
            {
                summary.IsAvailable = false;
                summary.Text = Properties.Resources.Output_directory_unavailable;
            }

            return summary;
        }
    }
}
