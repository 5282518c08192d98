/*
 * Shows a summary of a service's historical profile reads: the count of valid reads, the interval
 * between them, the oldest and newest reading times, and whether any read reports tamper, reverse
 * flow, leak or device error. Display picks interval or daily history from the work item title and
 * stamps each block with its interval. It then flattens the formatted blocks into reads and keeps
 * only the valid ones. Finally it fills a new view model and binds it to the form given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class HistoricalDataSummaryFormPresenter : FieldSoftware.Presenter.BasePresenter, IWorkItemResultDisplay
    {
        public HistoricalDataSummaryFormPresenter(IHistoricalDataSummaryForm view)
        {
            this.view = view;
            this.view.ChangeCulture(Resources.Culture);
        }

        /// <summary>
        /// This is a lazy iterator, so each block is changed only when it is enumerated, which
        /// happens when ToList runs in Display. The blocks changed are the ones held by the
        /// service.
        /// </summary>
        private IEnumerable<HistoryBlock> AssignProfileInterval(IEnumerable<HistoryBlock> blocks, int profileInterval)
        {
            foreach (var block in blocks)
            {
                block.ProfileInterval = profileInterval;
                yield return block;
            }
        }

        public void Display(IWorkItemsForm view, Service service, WorkItemViewModel viewmodel)
        {
            // Contains is case-sensitive, so only a title containing exactly "Interval" selects
            // interval data; any other title gets daily data.
            var isInterval = viewmodel.Title.Contains("Interval");
            var items = isInterval ? service.HistoricalIntervalData : service.HistoricalDailyData;
            var interval = isInterval ? service.MobileConfiguration.Interval : 1440; // 1440 minutes in a day (24 hours * 60 minutes)
            var orionProfileReads = AssignProfileInterval(items, interval)
                .FormatHistoryBlocks(service.ExtendedStatus)
                .SelectMany(item => item.Reads)
                .Where(item => item.Valid)
                .ToList();
            historicalDataSummaryViewModel = new HistoricalDataSummaryFormViewModel();
            historicalDataSummaryViewModel.Title = viewmodel.Title;
            // The custom format prints the number before " Minutes": 15 gives "15 Minutes" and
            // 1440 gives "1440 Minutes". A zero interval gives only " Minutes", because # shows no
            // zero digit.
            historicalDataSummaryViewModel.Interval = interval.ToString("# Minutes");
            historicalDataSummaryViewModel.Quantity = orionProfileReads.Count;
            // Min over nullable dates returns null when no read has a date, including when no
            // reads remain. OldestReading and NewestReading are then left unset.
            var min = orionProfileReads.Where(item => item.ReadingDate.HasValue).Min(item => item.ReadingDate);
            if (min.HasValue)
            {
                historicalDataSummaryViewModel.OldestReading = min.Value.ToLocalTime().ToString();
            }
            var max = orionProfileReads.Where(item => item.ReadingDate.HasValue).Max(item => item.ReadingDate);
            if (max.HasValue)
            {
                historicalDataSummaryViewModel.NewestReading = max.Value.ToLocalTime().ToString();
            }
            // Each flag is true if at least one valid read carries it; with no reads, all four are
            // false.
            historicalDataSummaryViewModel.Tamper = orionProfileReads.Any(item => item.Tamper);
            historicalDataSummaryViewModel.ReverseFlow = orionProfileReads.Any(item => item.ReverseFlow);
            historicalDataSummaryViewModel.Leak = orionProfileReads.Any(item => item.Leak);
            historicalDataSummaryViewModel.DeviceError = orionProfileReads.Any(item => item.DeviceError);
            historicalDataSummaryViewModel.Synchronizer = this.view;
            this.view.DataContext = historicalDataSummaryViewModel;
            this.view.Display();
        }

        /// <summary>
        /// Detaches the view model from the view and disposes the view, nulling both so that a
        /// later call does nothing.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (historicalDataSummaryViewModel != null)
            {
                historicalDataSummaryViewModel.Synchronizer = NullSynchronizer.Instance;
                historicalDataSummaryViewModel = null;
            }
            if (view != null)
            {
                view.SafeDispose();
                view = null;
            }
        }

        private IHistoricalDataSummaryForm view;
        private HistoricalDataSummaryFormViewModel historicalDataSummaryViewModel;
    }
}
