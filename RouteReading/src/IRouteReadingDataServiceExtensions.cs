/*
 * Keeps a service's status flags, skip state and work items, and a route's per-indicator counters,
 * in step, changing the in-memory Service or Route object and writing through
 * IRouteReadingDataService. ApplyStatus compares an incoming Status with the service's current
 * ReadingStatus, raises the matching Has* flag for each newly seen indicator through the static
 * updater table, and returns those indicators for UpdateRouteStatusCounters to count on the route.
 * DecrementRouteIndicatorCounters lowers the route counter for each flag a service already has
 * set, and UpdateRouteCounters moves the route's completed-service count by one. Route counters
 * are written as their new absolute values, so the in-memory Route must match the stored row
 * before each call. ApplyStatus and ClearSkipped only collect column changes in the caller's list,
 * and the caller must persist them.
 */
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Orion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvaVo.FieldSoftware.RouteReading
{
    public static class IRouteReadingDataServiceExtensions
    {
        #region Status
        /// <summary>
        /// Maps each indicator to an action that sets one Service flag to true and appends the
        /// matching column/value pair to the change list, which replaces a long switch in
        /// ApplyStatus; the Status argument is passed along but none of the registered actions read
        /// it.
        /// </summary>
        private static LazyDictionary<StatusIndicator, Action<Service, Status, IList<KeyValuePair<string, object>>>> statusIndicatorUpdaters;
        #endregion

        /// <summary>
        /// Runs once, before the class is first used, so the updater table is complete before any
        /// ApplyStatus call.
        /// </summary>
        static IRouteReadingDataServiceExtensions()
        {
            #region Status
            statusIndicatorUpdaters = new LazyDictionary<StatusIndicator, Action<Service, Status, IList<KeyValuePair<string, object>>>>();
            // Indicators with no entry below get a do-nothing updater from OnMissing, so
            // ApplyStatus can index the table with any indicator and simply skip the ones it does
            // not track.
            statusIndicatorUpdaters.OnMissing = key => (srv, status, changes) => { };
            statusIndicatorUpdaters.Add(StatusIndicator.MainFail, (srv, status, changes) => { srv.HasLeak = true; changes.Add(new KeyValuePair<string,object>("HasLeak", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.BatLow, (srv, status, changes) => { srv.HasLowBattery = true; changes.Add(new KeyValuePair<string, object>("HasLowBattery", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.No_FL, (srv, status, changes) => { srv.HasNoUsage = true; changes.Add(new KeyValuePair<string, object>("HasNoUsage", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.ProgMd, (srv, status, changes) => { srv.HasProgramming = true; changes.Add(new KeyValuePair<string, object>("HasProgramming", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.Rev_FL, (srv, status, changes) => { srv.HasReverseFlow = true; changes.Add(new KeyValuePair<string, object>("HasReverseFlow", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.TestTmp, (srv, status, changes) => { srv.HasTamper = true; changes.Add(new KeyValuePair<string, object>("HasTamper", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.EncErr, (srv, status, changes) => { srv.HasEncoderError = true; changes.Add(new KeyValuePair<string, object>("HasEncoderError", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.E2_Re, (srv, status, changes) => { srv.HasEncoderRemoval = true; changes.Add(new KeyValuePair<string, object>("HasEncoderRemoval", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.E3, (srv, status, changes) => { srv.HasEncoderTemperature = true; changes.Add(new KeyValuePair<string, object>("HasEncoderTemperature", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.EseriEOL, (srv, status, changes) => { srv.HasEncoderEndOfLife = true; changes.Add(new KeyValuePair<string, object>("HasEncoderEndOfLife", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.EseriPA, (srv, status, changes) => { srv.HasEncoderProgramAlarm = true; changes.Add(new KeyValuePair<string, object>("HasEncoderProgramAlarm", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.MagTmp, (srv, status, changes) => { srv.HasMagneticTamper = true; changes.Add(new KeyValuePair<string, object>("HasMagneticTamper", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.PipeEmpty, (srv, status, changes) => { srv.HasEseriesEmptyPipe = true; changes.Add(new KeyValuePair<string, object>("HasEseriesEmptyPipe", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.SnsrTmp, (srv, status, changes) => { srv.HasEseriesLowTemp = true; changes.Add(new KeyValuePair<string, object>("HasEseriesLowTemp", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.SnsrErr, (srv, status, changes) => { srv.HasEseriesSensorError = true; changes.Add(new KeyValuePair<string, object>("HasEseriesSensorError", true)); });
            // MagTmp2 sets the same HasMagneticTamper flag as MagTmp, so a status carrying both
            // adds the same change pair twice with the same value.
            statusIndicatorUpdaters.Add(StatusIndicator.MagTmp2, (srv, status, changes) => { srv.HasMagneticTamper = true; changes.Add(new KeyValuePair<string, object>("HasMagneticTamper", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.TestCvrRm, (srv, status, changes) => { srv.HasCoverRemoval = true; changes.Add(new KeyValuePair<string, object>("HasCoverRemoval", true)); });
            statusIndicatorUpdaters.Add(StatusIndicator.MaxFlowExceeded, (srv, status, changes) => { srv.HasExceedingMaxFlow = true; changes.Add(new KeyValuePair<string, object>("HasExceedingMaxFlow", true)); });
            #endregion
        }

        /// <summary>
        /// Moves the route's CompelteServices count up by one when complete is true and down by one
        /// otherwise, then stores the new value; the count stays right only if callers pass true
        /// once when a service becomes complete and false once when it stops being complete.
        /// </summary>
        public static void UpdateRouteCounters(this IRouteReadingDataService dataService, Service service, bool complete)
        {
            var updates = new List<KeyValuePair<string, object>>();
            if (complete)
            {
                service.Route.CompelteServices += 1;
            }
            else
            {
                service.Route.CompelteServices -= 1;
            }

            // The stored value is the adjusted in-memory total, not a delta, so a Route object
            // that is out of date overwrites the stored count.
            updates.Add(new KeyValuePair<string, object>("CompelteServices", service.Route.CompelteServices));

            dataService.ExecuteUpdate("Route", service.Route.Id, updates.ToArray());
        }

        /// <summary>
        /// For each indicator flag that equals true on the service, lowers the matching route
        /// counter by one and records its new value. The flags themselves are left as they are. A
        /// flag counts only when it equals true, so false and unset flags are skipped.
        /// </summary>
        public static void DecrementRouteIndicatorCounters(this IRouteReadingDataService dataService, Service service)
        {
            var updates = new List<KeyValuePair<string, object>>();
            // TotalTampers is lowered only through HasTamper here, no matter which other flags are
            // set.
            if (service.HasTamper == true)
            {
                service.Route.TotalTampers -= 1;
                updates.Add(new KeyValuePair<string, object>("TotalTampers", service.Route.TotalTampers));
            }
            if (service.HasEncoderError == true)
            {
                service.Route.EncoderErrors -= 1;
                updates.Add(new KeyValuePair<string, object>("EncoderErrors", service.Route.EncoderErrors));
            }
            if (service.HasLeak == true)
            {
                service.Route.Leaks -= 1;
                updates.Add(new KeyValuePair<string, object>("Leaks", service.Route.Leaks));
            }
            if (service.HasNoUsage == true)
            {
                service.Route.NoUsages -= 1;
                updates.Add(new KeyValuePair<string, object>("NoUsages", service.Route.NoUsages));
            }
            if (service.HasLowBattery == true)
            {
                service.Route.EndpointLowBatterys -= 1;
                updates.Add(new KeyValuePair<string, object>("EndpointLowBatterys", service.Route.EndpointLowBatterys));
            }
            if (service.HasReverseFlow == true)
            {
                service.Route.ReverseFlows -= 1;
                updates.Add(new KeyValuePair<string, object>("ReverseFlows", service.Route.ReverseFlows));
            }
            if (service.HasEncoderEndOfLife == true)
            {
                service.Route.EncoderEndOfLifes -= 1;
                updates.Add(new KeyValuePair<string, object>("EncoderEndOfLifes", service.Route.EncoderEndOfLifes));
            }
            if (service.HasEseriesLowTemp == true)
            {
                service.Route.EseriesLowTemps -= 1;
                updates.Add(new KeyValuePair<string, object>("EseriesLowTemps", service.Route.EseriesLowTemps));
            }
            if (service.HasEncoderProgramAlarm == true)
            {
                service.Route.EncoderProgramAlarms -= 1;
                updates.Add(new KeyValuePair<string, object>("EncoderProgramAlarms", service.Route.EncoderProgramAlarms));
            }
            if (service.HasEncoderRemoval == true)
            {
                service.Route.EncoderRemovals -= 1;
                updates.Add(new KeyValuePair<string, object>("EncoderRemovals", service.Route.EncoderRemovals));
            }
            if (service.HasEseriesSensorError == true)
            {
                service.Route.EseriesSensorErrors -= 1;
                updates.Add(new KeyValuePair<string, object>("EseriesSensorErrors", service.Route.EseriesSensorErrors));
            }
            if (service.HasEncoderTemperature == true)
            {
                service.Route.EncoderTemperatures -= 1;
                updates.Add(new KeyValuePair<string, object>("EncoderTemperatures", service.Route.EncoderTemperatures));
            }
            if (service.HasProgramming == true)
            {
                service.Route.EndpointProgrammeds -= 1;
                updates.Add(new KeyValuePair<string, object>("EndpointProgrammeds", service.Route.EndpointProgrammeds));
            }
            if (service.HasEseriesEmptyPipe == true)
            {
                service.Route.EseriesEmptyPipes -= 1;
                updates.Add(new KeyValuePair<string, object>("EseriesEmptyPipes", service.Route.EseriesEmptyPipes));
            }
            if (service.HasCoverRemoval == true)
            {
                service.Route.CoverRemovals -= 1;
                updates.Add(new KeyValuePair<string, object>("CoverRemovals", service.Route.CoverRemovals));
            }
            if (service.HasExceedingMaxFlow == true)
            {
                service.Route.ExceedingMaxFlows -= 1;
                updates.Add(new KeyValuePair<string, object>("ExceedingMaxFlows", service.Route.ExceedingMaxFlows));
            }
            
            // Skips the data call entirely when the service had no flags set, so a clean service
            // costs no write.
            if (updates.Any())
            {
                dataService.ExecuteUpdate("Route", service.Route.Id, updates.ToArray());
            }
        }

        /// <summary>
        /// Returns the indicators in status that the service's current ReadingStatus does not
        /// already carry, or all of them when there is no current status, after raising the flag
        /// for each. Because the comparison is against ReadingStatus, call this before the
        /// service's ReadingStatus is replaced with the new status.
        /// </summary>
        public static IEnumerable<StatusIndicator> ApplyStatus(this Service service, Status status, IList<KeyValuePair<string, object>> changes)
        {
            IEnumerable<StatusIndicator> statusesToApply = null;
            if (service.ReadingStatus != null)
            {
                // Except is a set difference that also drops duplicates. For example, a new status
                // with MainFail and BatLow against a reading status with BatLow yields only
                // MainFail, which sets HasLeak and adds ("HasLeak", true).
                statusesToApply = status.GetIndicators().Except(service.ReadingStatus.GetIndicators());
            }
            else
            {
                statusesToApply = status.GetIndicators();
            }

            foreach (var indicator in statusesToApply)
            {
                // Flags are only ever set to true here, and an indicator missing from the new
                // status does not clear its flag.
                statusIndicatorUpdaters[indicator](service, status, changes);
            }

            // The returned sequence is meant for UpdateRouteStatusCounters, so each route counter
            // rises only for indicators that are new to this service.
            return statusesToApply;
        }

        /// <summary>
        /// Adds one to the route counter for each indicator in the given set and writes all changed
        /// values in a single update. hadTamper makes TotalTampers rise at most once per call: it
        /// is passed as true when the service is already counted as tampered, and is set to true
        /// after the first tamper-type indicator.
        /// </summary>
        public static void UpdateRouteStatusCounters(this IRouteReadingDataService dataService, bool hadTamper, Status status, Route route, IEnumerable<StatusIndicator> indicators)
        {
            var updates = new List<KeyValuePair<string, object>>();
            // Tamper-type indicators are MagTmp2, TestTmp, MagTmp and E2_Re. With hadTamper false
            // and the indicators TestTmp and MagTmp, EndpointTampers and MagneticTampers each rise
            // by one but TotalTampers rises only once.
            if (indicators.Contains(StatusIndicator.MagTmp2))
            {
                route.MagneticTampers += 1;
                updates.Add(new KeyValuePair<string, object>("MagneticTampers", route.MagneticTampers));

                if (hadTamper == false)
                {
                    route.TotalTampers += 1;
                    updates.Add(new KeyValuePair<string, object>("TotalTampers", route.TotalTampers));
                    hadTamper = true;
                }
            }

            if (indicators.Contains(StatusIndicator.TestTmp))
            {
                route.EndpointTampers += 1;
                updates.Add(new KeyValuePair<string, object>("EndpointTampers", route.EndpointTampers));

                if (hadTamper == false)
                {
                    route.TotalTampers += 1;
                    updates.Add(new KeyValuePair<string, object>("TotalTampers", route.TotalTampers));
                    hadTamper = true;
                }
            }

            // If both MagTmp2 and MagTmp are present, MagneticTampers rises by two in the same
            // call.
            if (indicators.Contains(StatusIndicator.MagTmp))
            {
                route.MagneticTampers += 1;
                updates.Add(new KeyValuePair<string, object>("MagneticTampers", route.MagneticTampers));

                if (hadTamper == false)
                {
                    route.TotalTampers += 1;
                    updates.Add(new KeyValuePair<string, object>("TotalTampers", route.TotalTampers));
                    hadTamper = true;
                }
            }

            if (indicators.Contains(StatusIndicator.EncErr))
            {
                route.EncoderErrors += 1;
                updates.Add(new KeyValuePair<string, object>("EncoderErrors", route.EncoderErrors));
            }

            if (indicators.Contains(StatusIndicator.MainFail))
            {
                route.Leaks += 1;
                updates.Add(new KeyValuePair<string, object>("leaks", route.Leaks));
            }

            if (indicators.Contains(StatusIndicator.No_FL))
            {
                route.NoUsages += 1;
                updates.Add(new KeyValuePair<string, object>("NoUsages", route.NoUsages));
            }

            if (indicators.Contains(StatusIndicator.BatLow))
            {
                route.EndpointLowBatterys += 1;
                updates.Add(new KeyValuePair<string, object>("EndpointLowBatterys", route.EndpointLowBatterys));
            }

            if (indicators.Contains(StatusIndicator.Rev_FL))
            {
                route.ReverseFlows += 1;
                updates.Add(new KeyValuePair<string, object>("ReverseFlows", route.ReverseFlows));
            }

            if (indicators.Contains(StatusIndicator.EseriEOL))
            {
                route.EncoderEndOfLifes += 1;
                updates.Add(new KeyValuePair<string, object>("EncoderEndOfLifes", route.EncoderEndOfLifes));
            }

            if (indicators.Contains(StatusIndicator.SnsrTmp))
            {
                route.EseriesLowTemps += 1;
                updates.Add(new KeyValuePair<string, object>("EseriesLowTemps", route.EseriesLowTemps));
            }

            if (indicators.Contains(StatusIndicator.EseriPA))
            {
                route.EncoderProgramAlarms += 1;
                updates.Add(new KeyValuePair<string, object>("EncoderProgramAlarms", route.EncoderProgramAlarms));
            }

            if (indicators.Contains(StatusIndicator.E2_Re))
            {
                route.EncoderRemovals += 1;
                updates.Add(new KeyValuePair<string, object>("EncoderRemovals", route.EncoderRemovals));

                if (hadTamper == false)
                {
                    route.TotalTampers += 1;
                    updates.Add(new KeyValuePair<string, object>("TotalTampers", route.TotalTampers));
                    hadTamper = true;
                }
            }

            if (indicators.Contains(StatusIndicator.SnsrErr))
            {
                route.EseriesSensorErrors += 1;
                updates.Add(new KeyValuePair<string, object>("EseriesSensorErrors", route.EseriesSensorErrors));
            }

            if (indicators.Contains(StatusIndicator.E3))
            {
                route.EncoderTemperatures += 1;
                updates.Add(new KeyValuePair<string, object>("EncoderTemperatures", route.EncoderTemperatures));
            }

            if (indicators.Contains(StatusIndicator.ProgMd))
            {
                route.EndpointProgrammeds += 1;
                updates.Add(new KeyValuePair<string, object>("EndpointProgrammeds", route.EndpointProgrammeds));
            }

            if (indicators.Contains(StatusIndicator.PipeEmpty))
            {
                route.EseriesEmptyPipes += 1;
                updates.Add(new KeyValuePair<string, object>("EseriesEmptyPipes", route.EseriesEmptyPipes));
            }

            if (indicators.Contains(StatusIndicator.TestCvrRm))
            {
                route.CoverRemovals += 1;
                updates.Add(new KeyValuePair<string, object>("CoverRemovals", route.CoverRemovals));
            }

            if (indicators.Contains(StatusIndicator.MaxFlowExceeded))
            {
                route.ExceedingMaxFlows += 1;
                updates.Add(new KeyValuePair<string, object>("ExceedingMaxFlows", route.ExceedingMaxFlows));
            }

            // Only routes whose counters changed are written; an empty indicator set causes no
            // data call.
            if (updates.Count > 0)
            {
                dataService.ExecuteUpdate("Route", route.Id, updates.ToArray());
            }
        }

        /// <summary>
        /// Marks the service's work item with this id as completed at the current UTC time. It
        /// inserts a new row when the service's in-memory WorkItems has no item with that id, and
        /// otherwise updates the existing row.
        /// </summary>
        public static void CompleteWorkItem(this IRouteReadingDataService dataService, Service service, int workItemId) 
        {
            WorkItem toAddWorkItem = service.WorkItems.FirstOrDefault(item => item.Id == workItemId);
            if (toAddWorkItem == null)
            {
                // The new item is added to service.WorkItems before the insert, so a second call
                // with the same id takes the update branch instead of inserting again.
                toAddWorkItem = WorkItem.Create(workItemId);
                toAddWorkItem.AmrSerialNumber = service.AmrSerialNumber;
                toAddWorkItem.ServiceId = service.Id;
                toAddWorkItem.CompletedOn = DateTime.UtcNow;
                service.WorkItems.Add(toAddWorkItem);
                dataService.Insert(toAddWorkItem);
            }
            else
            {
                // A repeat call restamps CompletedOn with the latest time and does not keep the
                // first completion time.
                toAddWorkItem.CompletedOn = DateTime.UtcNow;
                // The update is keyed on both Id and ServiceId, so it only changes the row that
                // belongs to this service.
                dataService.ExecuteNonQuery("UPDATE WorkItem SET CompletedOn = @CompletedOn WHERE Id = @id AND ServiceId = @ServiceId", new KeyValuePair<string, object>("@CompletedOn", toAddWorkItem.CompletedOn), new KeyValuePair<string, object>("@Id", toAddWorkItem.Id), new KeyValuePair<string, object>("@ServiceId", toAddWorkItem.ServiceId));
            }
        }

        /// <summary>
        /// Does nothing unless IsSkipped is true. Otherwise it clears the skip flag and the
        /// recorded skip code on the service, removes that code from service.Codes, and appends
        /// every column change to the caller's list for a later write.
        /// </summary>
        public static void ClearSkipped(this IRouteReadingDataService dataService, Service service, IList<KeyValuePair<string, object>> changes)
        {
            if (service.IsSkipped == true)
            {
                service.IsSkipped = false;
                changes.Add(new KeyValuePair<string, object>("IsSkipped", false));
                if (service.SkippedCodeType != null && service.SkippedCode != null)
                {
                    // The skip code is matched on both its numeric type and its id, because ids
                    // alone may repeat across code types.
                    var skippedCode = service.Codes.FirstOrDefault(item => (int)item.Type == service.SkippedCodeType && item.Id == service.SkippedCode);
                    service.Codes.Remove(skippedCode);
                    if (skippedCode != null && skippedCode.Type == MessageCodeType.Maintenance)
                    {
                        // A removed maintenance code frees the single MaintenanceCodeId1 column,
                        // which is nulled.
                        changes.Add(new KeyValuePair<string, object>("MaintenanceCodeId1", DBNull.Value));
                    }
                    else if (skippedCode != null && skippedCode.Type == MessageCodeType.Information)
                    {
                        // The three InformationCodeId columns are rebuilt from the information
                        // codes that remain, in list order, so removing one shifts the later codes
                        // up into its slot.
                        var skippedInformationCodes = service.Codes.Where(item => item.Type == MessageCodeType.Information).ToList();
                        var codeIndex = 0;
                        var slot = 0;
                        for (; codeIndex < skippedInformationCodes.Count; codeIndex++)
                        {
                            // At most three codes are written; if four remain, the fourth gets no
                            // column.
                            if (slot >= 3) { break; }
                            var skippedInfo = skippedInformationCodes[codeIndex];
                            
                            // The prefix increment makes the first slot written
                            // InformationCodeId1. For example, with two remaining codes A and B,
                            // slots 1 and 2 get A.Id and B.Id.
                            changes.Add(new KeyValuePair<string, object>("InformationCodeId" + ++slot, skippedInfo.Id));
                        }
                        // Nulls every slot above the last one filled, so in the two-code example
                        // InformationCodeId3 becomes DBNull and the column no longer holds the
                        // removed code.
                        for (; slot < 3; )
                        {
                            changes.Add(new KeyValuePair<string, object>("InformationCodeId" + ++slot, DBNull.Value));
                        }
                    }
                }
                // The skip code fields are cleared whenever the service was skipped, even when
                // either of them was null and no code was removed.
                service.SkippedCodeType = null;
                changes.Add(new KeyValuePair<string, object>("SkippedCodeType", DBNull.Value));
                service.SkippedCode = null;
                changes.Add(new KeyValuePair<string, object>("SkippedCode", DBNull.Value));
            }

        }

        /// <summary>
        /// Calls the three-argument AddMetaData overload, passing true as the last argument when
        /// metaData already holds a non-empty value for key; metaData itself is only read, not
        /// updated.
        /// </summary>
        public static void AddMetaData(this IRouteReadingDataService dataService, IDictionary<string, string> metaData, string key, string value)
        {
            // The ContainsKey check runs first, so the indexer is never read for a missing key,
            // which would otherwise throw on a standard dictionary.
            dataService.AddMetaData(key, value, metaData.ContainsKey(key) && !string.IsNullOrEmpty(metaData[key]));
        }
    }
}
