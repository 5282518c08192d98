/*
 * Exports the route reading database as an XML unload file named RecUnload.xml in the output
 * directory. Execute confirms any overwrite, deletes the old files, and streams each selected
 * service as an account element into a GUID-named temp file. It then moves that temp file into
 * place, so the output directory never holds a half-written unload. Each account's work items go
 * through workItemWriters, keyed by runtime type, and each writer goes through WriteWorkItem so
 * every element has the same layout. CleanUp uses the tempUnloadFile and existingFileDeleted state
 * left by Execute. GetSummary only inspects the database and writes nothing.
 */
namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy {
    using CalvaVo.FieldSoftware.Collections;
    using CalvaVo.FieldSoftware.Orion;
    using CalvaVo.FieldSoftware.RouteReading.Model;
    using CalvaVo.FieldSoftware.RouteReading.Properties;
    using CalvaVo.FieldSoftware.View;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public class XmlUnloadStrategyVersion3 : IUnloadStrategy {
        /// <summary>
        /// Namespace URI for the xsi prefix. It is used both to declare that prefix on the root
        /// element and as the namespace of the schemaLocation attribute.
        /// </summary>
        private const string xsins = "http://www.w3.org/2001/XMLSchema-instance";

        private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        private ITextDialogDisplayer textDialogDisplayer;
        private DirectoryInfo directory;
        private FileInfo databaseFile;
        private RouteReadingSettings settings;
        private FileInfo tempUnloadFile;
        /// <summary>
        /// Set by Execute and read by CleanUp. It is false only after the user declines to
        /// overwrite, so CleanUp leaves that user's files alone.
        /// </summary>
        private bool existingFileDeleted;

        /// <summary>
        /// Maps a work item's exact runtime type to the method that writes its XML element.
        /// </summary>
        private LazyDictionary<Type, Action<XmlWriter, Service, WorkItem>> workItemWriters;

        /// <summary>
        /// Uses the factory's default database location, so callers only choose the output
        /// directory.
        /// </summary>
        public XmlUnloadStrategyVersion3(
            IRouteReadingDataServiceFactory routeReadingDataServiceFactory, 
            ITextDialogDisplayer textDialogDisplayer,
            System.IO.DirectoryInfo directory,
            RouteReadingSettings settings) : this(routeReadingDataServiceFactory, textDialogDisplayer, directory, routeReadingDataServiceFactory.DefaultDatabaseLocation(), settings) {
        }

        public XmlUnloadStrategyVersion3(
            IRouteReadingDataServiceFactory routeReadingDataServiceFactory,
            ITextDialogDisplayer textDialogDisplayer,
            DirectoryInfo directory,
            FileInfo databaseFile,
            RouteReadingSettings settings) {
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.textDialogDisplayer = textDialogDisplayer;
            this.directory = directory;
            this.databaseFile = databaseFile;
            this.settings = settings;

            // The factory lambda given to the constructor makes a writer that emits nothing for a
            // key. The entries added below replace it for the supported work item types.
            this.workItemWriters = new LazyDictionary<Type, Action<XmlWriter, Service, WorkItem>>(key => (writer, service, wi) => { });
            this.workItemWriters.Add(typeof(ExtendedStatusWorkItem), WriteWorkItemExtendedStatus);
            this.workItemWriters.Add(typeof(MobileConfigurationWorkItem), WriteWorkItemMobileConfiguration);
            this.workItemWriters.Add(typeof(FirmwareVersionWorkItem), WriteWorkItemFirmwareVersion);
            // Interval and daily history share one writer and differ only in the period label and
            // in which block collection they pass.
            this.workItemWriters.Add(typeof(HistoricalIntervalDataWorkItem), (writer, service, wi) => WriteWorkItemHistoricalReads(writer, service, wi, "interval", service.HistoricalIntervalData));
            this.workItemWriters.Add(typeof(HistoricalDailyDataWorkItem), (writer, service, wi) => WriteWorkItemHistoricalReads(writer, service, wi, "daily", service.HistoricalDailyData));
            this.workItemWriters.Add(typeof(GPSLocationWorkItem), WriteWorkItemGpsLocation);
            this.workItemWriters.Add(typeof(FlowRateStudyResultsWorkItem), WriteWorkItemFlowRateStudyResults);
            this.workItemWriters.Add(typeof(StartFlowRateStudyWorkItem), WriteWorkItemStartFlowRateStudy);
        }

        /// <summary>
        /// Converts the expected read technology into the systemType attribute text. Casing is not
        /// uniform: Manual and Touch are mixed case and the others are upper case. Any unlisted
        /// value becomes "NotSet".
        /// </summary>
        private string MapSystemType(AmrTechnologyType value) {
            switch (value) {
                case AmrTechnologyType.Datamatic: return "DATAMATIC";
                case AmrTechnologyType.Manual: return "Manual";
                case AmrTechnologyType.OrionCe: return "ORIONCE";
                case AmrTechnologyType.OrionMe: return "ORIONME";
                case AmrTechnologyType.PermalogCe: return "PERMALOGCE";
                case AmrTechnologyType.Ramar: return "RAMAR";
                case AmrTechnologyType.Touch: return "Touch";
                case AmrTechnologyType.Trace: return "TRACE";
                default: return "NotSet";
            }
        }

        /// <summary>
        /// Gives every work item element the same layout: open the tag, add attributes, add an
        /// optional completed child, add child content, close. Attributes must be written before
        /// any child element, so writeAttributes runs before the completed element. Either delegate
        /// may be null. A null completedOn leaves out the completed child.
        /// </summary>
        private void WriteWorkItem(XmlWriter writer, string tagName, DateTime? completedOn, Action writeAttributes, Action writeTagContents) {
            writer.WriteStartElement(tagName);

            if (writeAttributes != null) {
                writeAttributes();
            }

            if (completedOn.HasValue) {
                writer.WriteStartElement("completed");
                writer.WriteAttributeString("date", completedOn.ToString("s"));
                writer.WriteEndElement();
            }

            if (writeTagContents != null) {
                writeTagContents();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the current read only when a capture time exists. That capture time is used both
        /// as the completed date and as the read date, so the two always match.
        /// </summary>
        private void WriteWorkItemCurrentRead(XmlWriter writer, Service service) {
            if (service.ReadingCapturedOn.HasValue) {
                WriteWorkItem(writer, "getCurrentRead", service.ReadingCapturedOn, null, () => {
                    writer.WriteStartElement("read");
                    writer.WriteAttributeString("date", service.ReadingCapturedOn.ToString("s"));
                    writer.WriteAttributeString("value", service.Reading);

                    if (service.ReadingStatus != null) {
                        writer.WriteStartElement("status");

                        // The indicators are materialised once so the six Any checks below do not
                        // enumerate GetIndicators six times.
                        List<StatusIndicator> statusIndicatorList = service.ReadingStatus.GetIndicators().ToList();
                        // bool.ToString gives "True"/"False" here. The historical read status
                        // lower-cases its flags instead, so the two formats differ.
                        writer.WriteAttributeString("coverRemoval", statusIndicatorList.Any(item => item == StatusIndicator.CoverRemoval).ToString());
                        writer.WriteAttributeString("leak", statusIndicatorList.Any(item => item == StatusIndicator.Leak).ToString());
                        writer.WriteAttributeString("lowBattery", statusIndicatorList.Any(item => item == StatusIndicator.LowBattery).ToString());
                        writer.WriteAttributeString("noUsage", statusIndicatorList.Any(item => item == StatusIndicator.NoUsage).ToString());
                        writer.WriteAttributeString("reverseFlow", statusIndicatorList.Any(item => item == StatusIndicator.ReverseFlow).ToString());
                        writer.WriteAttributeString("tamper", statusIndicatorList.Any(item => item == StatusIndicator.Tamper).ToString());

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                });
            }
        }

        /// <summary>
        /// Without extended status data the element still appears, holding only its completed
        /// child.
        /// </summary>
        private void WriteWorkItemExtendedStatus(XmlWriter writer, Service service, WorkItem wi) {
            WriteWorkItem(writer, "getExtendedStatus", wi.CompletedOn, null, () => {
                if (service.ExtendedStatus != null) {
                    writer.WriteStartElement("data");
                    foreach (byte b in service.ExtendedStatus.ToArray()) {
                        writer.WriteStartElement("byte");
                        // Each byte becomes two upper-case hex digits; for example, 10 is written
                        // as "0A".
                        writer.WriteAttributeString("value", string.Format("{0:X2}", b));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            });
        }

        /// <summary>
        /// The version is written as an attribute, so when FirmwareVersion is null the element has
        /// no version attribute.
        /// </summary>
        private void WriteWorkItemFirmwareVersion(XmlWriter writer, Service service, WorkItem wi) {
            WriteWorkItem(writer, "getFirmwareVersion", wi.CompletedOn, () => {
                if (service.FirmwareVersion != null) {
                    writer.WriteAttributeString("version", service.FirmwareVersion.ToString());
                }
            }, null);
        }

        /// <summary>
        /// The results child appears only when flow rate results exist; otherwise only the
        /// completed date is written.
        /// </summary>
        private void WriteWorkItemFlowRateStudyResults(XmlWriter writer, Service service, WorkItem wi) {
            WriteWorkItem(writer, "getFlowAnalysis", wi.CompletedOn, null, () => {
                if (service.FlowRateResults != null) {
                    writer.WriteStartElement("results");
                    writer.WriteAttributeString("intervals", service.FlowRateResults.Intervals.ToString());
                    writer.WriteAttributeString("maximum", service.FlowRateResults.MaximumRead.ToString());
                    writer.WriteAttributeString("minimum", service.FlowRateResults.MinimumRead.ToString());
                    writer.WriteAttributeString("total", service.FlowRateResults.TotalRead.ToString());
                    writer.WriteAttributeString("startDate", service.FlowRateResults.StartTime.ToString("s"));
                    writer.WriteEndElement();
                }
            });
        }

        /// <summary>
        /// Coordinates are written only when both latitude and longitude exist. These are the
        /// coordinates captured in the field, not the account location written in Execute.
        /// </summary>
        private void WriteWorkItemGpsLocation(XmlWriter writer, Service service, WorkItem wi) {
            WriteWorkItem(writer, "getEndpointStoredLocation", wi.CompletedOn, () => {
                if (service.CapturedLatitude.HasValue && service.CapturedLongitude.HasValue) {
                    writer.WriteAttributeString("latitude", service.CapturedLatitude.ToString());
                    writer.WriteAttributeString("longitude", service.CapturedLongitude.ToString());
                }
            }, null);
        }

        /// <summary>
        /// Unlike the other writers, this writes no element at all when extended status or mobile
        /// configuration is missing. Both are needed to decode the blocks: the configuration
        /// supplies the interval and the extended status goes to FormatHistoryBlocks.
        /// </summary>
        private void WriteWorkItemHistoricalReads(XmlWriter writer, Service service, WorkItem wi, string period, IEnumerable<HistoryBlock> data) {
            if (service.ExtendedStatus == null) {
                return;
            }

            if (service.MobileConfiguration == null) {
                return;
            }

            // Blocks are sorted by block number before decoding, so reads come out in block order.
            List<OrionProfileRead> readings = data
                .OrderBy(item => item.BlockNumber)
                .Select(item => {
                    // This assigns ProfileInterval on the block objects themselves, so the
                    // service's stored blocks are changed as well.
                    item.ProfileInterval = (int)service.MobileConfiguration.Interval;
                    return item;
                })
                .FormatHistoryBlocks(service.ExtendedStatus)
                .SelectMany(item => item.Reads)
                .ToList();

            // Only valid reads with valid dates set the start and end dates. All reads, invalid
            // ones included, are still written below.
            DateTime? minDate = readings.Where(item => item.Valid && item.ReadingDate.IsValid()).Min(item => item.ReadingDate);
            DateTime? maxDate = readings.Where(item => item.Valid && item.ReadingDate.IsValid()).Max(item => item.ReadingDate);

            WriteWorkItem(writer, "getHistoricalReads", wi.CompletedOn,
                () => {
                    writer.WriteAttributeString("startDate", minDate.ToString("s"));
                    writer.WriteAttributeString("endDate", maxDate.ToString("s"));
                    writer.WriteAttributeString("period", period);
                },
                () => {
                    foreach (OrionProfileRead read in readings) {
                        writer.WriteStartElement("read");
                        writer.WriteAttributeString("date", read.ReadingDate.ToString("s"));
                        writer.WriteAttributeString("value", read.FullReading.ToString());

                        writer.WriteStartElement("status");
                        // Flags are lower-cased, for example "false", unlike the "True"/"False" of
                        // the current read status.
                        writer.WriteAttributeString("reverseFlow", read.ReverseFlow.ToString().ToLower());
                        writer.WriteAttributeString("tamper", read.Tamper.ToString().ToLower());
                        writer.WriteAttributeString("programming", read.Programming.ToString().ToLower());
                        writer.WriteAttributeString("deviceError", read.DeviceError.ToString().ToLower());
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                });
        }

        /// <summary>
        /// The five configuration values are written as attributes only when the configuration
        /// exists; otherwise the element carries only its completed date.
        /// </summary>
        private void WriteWorkItemMobileConfiguration(XmlWriter writer, Service service, WorkItem wi) {
            WriteWorkItem(writer, "getMobileConfiguration", wi.CompletedOn,
                () => {
                    if (service.MobileConfiguration != null) {
                        writer.WriteAttributeString("profileInterval", service.MobileConfiguration.Interval.ToString());
                        writer.WriteAttributeString("mobilePowerLevel", service.MobileConfiguration.MobilePowerLevel.ToString());
                        writer.WriteAttributeString("mobileTransmitInterval", service.MobileConfiguration.MobileInterval.ToString());
                        writer.WriteAttributeString("mobileBackupTime", service.MobileConfiguration.MobileBackupTime.ToString());
                        writer.WriteAttributeString("mobileStart", service.MobileConfiguration.MobileScheduleStart.ToString());
                    }
                },
                null);
        }

        /// <summary>
        /// Marks that a flow study was started. The element holds nothing beyond the optional
        /// completed date.
        /// </summary>
        private void WriteWorkItemStartFlowRateStudy(XmlWriter writer, Service service, WorkItem wi) {
            WriteWorkItem(writer, "startFlowAnalysis", wi.CompletedOn, null, null);
        }

        /// <summary>
        /// Removes the temp file when it is still there, which happens when Execute stopped before
        /// the move.
        /// </summary>
        public void CleanUp() {
            if (tempUnloadFile != null && tempUnloadFile.Exists) {
                tempUnloadFile.Delete();
            }

            // Skipped when the user declined to overwrite the existing unload.
            if (this.directory.Exists && existingFileDeleted) {
                // Deletes every file directly in the output directory, whatever its name,
                // including a RecUnload.xml moved there by Execute.
                this.directory.GetFiles().ForEach(item => item.Delete());
            }
        }

        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator) {
            // EnsureFileLocation builds the target path under the output directory. The XML itself
            // goes to the temp file first.
            FileInfo unloadFile = FileInfoExtensions.EnsureFileLocation(this.directory.FullName, "RecUnload.xml");
            // A GUID name in the system temp folder keeps each run's working file separate from
            // the output directory until the final move.
            this.tempUnloadFile = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));

            // Set before the existence check, so a run with no earlier unload also lets CleanUp
            // clear the directory.
            existingFileDeleted = true;
            if (unloadFile.Exists) {
                TextDialogResult result = this.textDialogDisplayer.Show(Resources.Are_you_sure_you_want_to_overwrite_the_existing_unload_files, Resources.Overwrite_Unload_Files, TextDialogButtons.YesNo);

                if (result == TextDialogResult.Yes) {
                    // "Yes" deletes every file in the directory, not only RecUnload.xml. This also
                    // lets the later MoveTo succeed, since MoveTo fails when the target exists.
                    unloadFile.Directory.GetFiles().ForEach(item => item.Delete());
                } else {
                    existingFileDeleted = false;
                    // The flag is cleared before the throw so that CleanUp, run after the failure,
                    // keeps the files the user chose not to overwrite.
                    throw new ApplicationException(Resources.Existing_unload_file_detected_Please_relocate_the_files_to_avoid_data_loss);
                }
            }
            reporter.ProgressText = Properties.Resources.Writing_Accounts;

            IRouteReadingDataService readingService = this.routeReadingDataServiceFactory.CreateDataService(databaseFile.FullName);
            IDictionary<string, string> metaData = readingService.GetMetaData();

            reporter.Progress = 0;
            // The maximum is the full service count. Progress rises only for accounts actually
            // written, so a partial unload can stop short of it.
            reporter.MaxProgress = readingService.GetServiceCount();
            reporter.Style = ProgressStyle.Default;

            // The writer uses Unicode (UTF-16) encoding. The using block flushes and closes the
            // file before the move below.
            using (XmlTextWriter textWriter = new XmlTextWriter(tempUnloadFile.FullName, Encoding.Unicode)) {
                textWriter.WriteStartDocument();

                textWriter.WriteStartElement("unload");
                // Both metadata keys must exist; a missing key makes the indexer throw before any
                // account is written.
                textWriter.WriteAttributeString("version", metaData["FileVersion"]);
                textWriter.WriteAttributeString("id", metaData["RCAFileIdentifier"]);
                textWriter.WriteAttributeString("xmlns", "xsi", "http://www.w3.org/2000/xmlns/", XmlUnloadStrategyVersion3.xsins);
                textWriter.WriteAttributeString("xsi", "schemaLocation", XmlUnloadStrategyVersion3.xsins, "uri:schemas-calvavo-com./rcamobile.xsd");
                textWriter.WriteAttributeString("xmlns", "uri:schemas-calvavo-com");

                textWriter.WriteStartElement("accounts");
                // With partial unload off, every service is written. With it on, only completed
                // services are written, and a service with a null IsArchived counts as not
                // archived.
                foreach (Service service in readingService.GetServices().Where(item => !settings.PartialLoadUnload || (settings.PartialLoadUnload && item.IsCompleted() && !item.IsArchived.GetValueOrDefault()))) {
                    textWriter.WriteStartElement("account");
                    textWriter.WriteAttributeString("accountId", service.AccountId);
                    textWriter.WriteAttributeString("service", service.ServiceTypeId.ToString());

                    if (!string.IsNullOrEmpty(service.LoggedBy)) {
                        textWriter.WriteAttributeString("reader", service.LoggedBy);
                    }

                    if (service.CapturedReadTechnology.HasValue) {
                        // Any captured technology other than Manual counts as "Interrogated". A
                        // service with no captured technology is "Unread".
                        textWriter.WriteAttributeString("readMethod", service.CapturedReadTechnology == AmrTechnologyType.Manual ? "Manual" : "Interrogated");
                    } else {
                        textWriter.WriteAttributeString("readMethod", "Unread");
                    }

                    // readType: a non-empty reading is "S" when skipped and "N" otherwise. An
                    // empty or null reading is "R" whatever the skip flag says.
                    if (!string.IsNullOrEmpty(service.Reading)) {
                        if (service.IsSkipped.GetValueOrDefault()) {
                            textWriter.WriteAttributeString("readType", "S");
                        } else {
                            textWriter.WriteAttributeString("readType", "N");
                        }
                    } else {
                        textWriter.WriteAttributeString("readType", "R");
                    }

                    // systemType comes from the expected technology, whereas readMethod comes from
                    // the captured one.
                    textWriter.WriteAttributeString("systemType", MapSystemType(service.ExpectedReadTechnology));

                    textWriter.WriteAttributeString("id", service.ReadCenterIdentifier);

                    // The location element needs both coordinates; with only one of them, it is
                    // left out.
                    if (service.Longitude.HasValue && service.Latitude.HasValue) {
                        textWriter.WriteStartElement("location");
                        textWriter.WriteAttributeString("latitude", service.Latitude.ToString());
                        textWriter.WriteAttributeString("longitude", service.Longitude.ToString());
                        textWriter.WriteEndElement();
                    }

                    textWriter.WriteStartElement("workItems");

                    // The current read always comes first, then the work items in list order.
                    WriteWorkItemCurrentRead(textWriter, service);
                    foreach (WorkItem wi in service.WorkItems) {
                        // The lookup uses the exact runtime type, so a subclass of a registered
                        // work item type does not get its base type's writer.
                        this.workItemWriters[wi.GetType()](textWriter, service, wi);
                    }

                    textWriter.WriteEndElement();

                    // Written for every account, including those with no reader comment.
                    textWriter.WriteElementString("extendedComments", service.ExtendedCommentFromReader);

                    // Codes are split by type. A group element is written only when that group has
                    // at least one code, so an empty list adds no element.
                    List<MessageCode> informationCodes = service.Codes.Where(item => item.Type == MessageCodeType.Information).ToList();
                    if (informationCodes.Count > 0) {
                        textWriter.WriteStartElement("informationCodes");
                        foreach (MessageCode code in informationCodes) {
                            textWriter.WriteStartElement("informationCode");
                            textWriter.WriteAttributeString("id", code.Id.ToString());
                            textWriter.WriteEndElement();
                        }
                        textWriter.WriteEndElement();
                    }

                    List<MessageCode> maintenanceCodes = service.Codes.Where(item => item.Type == MessageCodeType.Maintenance).ToList();
                    if (maintenanceCodes.Count > 0) {
                        textWriter.WriteStartElement("maintenanceCodes");
                        foreach (MessageCode code in maintenanceCodes) {
                            textWriter.WriteStartElement("maintenanceCode");
                            textWriter.WriteAttributeString("id", code.Id.ToString());
                            textWriter.WriteEndElement();
                        }
                        textWriter.WriteEndElement();
                    }

                    textWriter.WriteEndElement();

                    reporter.Progress++;
                }
                // These two calls close accounts and then unload, in that order.
                textWriter.WriteEndElement();
                textWriter.WriteEndElement();
            }

            reporter.ProgressText = "Writing Temporary File to Output";
            // Runs only after the writer is disposed, so the file is complete before it replaces
            // the old output.
            tempUnloadFile.MoveTo(unloadFile.FullName);
        }


        /// <summary>
        /// Reports whether the unload can run, without writing anything. StrategyName stays "(XML)"
        /// unless the database opens.
        /// </summary>
        public TransferSummary GetSummary() {
            TransferSummary result = new TransferSummary();
            result.StrategyName = "(XML)";

            if (this.directory.Exists) {
                try {
                    // A data service is created only to read its metadata and service count. For a
                    // file version of 3 the name becomes "(XML v3)".
                    IRouteReadingDataService readingService = this.routeReadingDataServiceFactory.CreateDataService(databaseFile.FullName);
                    if (readingService != null) {
                        result.IsAvailable = true;
                        result.IconName = "Unload_XML.png";
                        result.StrategyName = string.Format("(XML v{0})", readingService.GetMetaData()["FileVersion"]);
                        result.Text = string.Format(Resources.Services_N, readingService.GetServiceCount());
                    } else {
                        result.IsAvailable = false;
                        result.Text = Resources.No_database_loaded;
                    }
                } catch {
                    result.IsAvailable = false;
                    result.Text = Resources.Database_unavailable;
                }
            } else {
                result.IsAvailable = false;
                result.Text = Resources.Output_directory_unavailable;
            }
            return result;

        }
    }
}
