/*
 * Wraps IOrionMeRFCommunications requests for work items in three shapes. Some are fire-and-forget
 * calls queued on the thread pool, some pass their single answer to a callback, and the history
 * reads hand each block to a callback as it is enumerated. Two static helpers count the 24-read
 * history blocks that cover a number of days, either at a profile interval or at one read a day.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// The ORION ME radio requests as RouteReading's work items make them: the "Async" ones are
    /// sent from a pool thread and their answers are heard as packets by the transceiver's
    /// listeners; the others hand their answer to the callback.
    /// </summary>
    public static class OrionMeRFWorkItemExtensions
    {
        /// <summary>
        /// Queues the request and returns at once; the value the request returns is discarded, so
        /// the caller gets nothing back from the work item itself.
        /// </summary>
        public static void GetExtendedStatusAsync(this IOrionMeRFCommunications communications, uint serialNumber)
        {
            ThreadPool.QueueUserWorkItem(state => communications.GetExtendedStatus(serialNumber));
        }

        public static void GetVersionAsync(this IOrionMeRFCommunications communications, uint serialNumber)
        {
            ThreadPool.QueueUserWorkItem(state => communications.GetVersion(serialNumber));
        }

        public static void GetFlowRateStudyResultsAsync(this IOrionMeRFCommunications communications, uint serialNumber)
        {
            ThreadPool.QueueUserWorkItem(state => communications.GetFlowRateStudyResults(serialNumber));
        }

        public static void GetGPSCoordinatesAsync(this IOrionMeRFCommunications communications, uint serialNumber)
        {
            ThreadPool.QueueUserWorkItem(state => communications.GetGPSCoordinates(serialNumber));
        }

        public static void GetMobileConfigurationAsync(this IOrionMeRFCommunications communications, uint serialNumber)
        {
            ThreadPool.QueueUserWorkItem(state => communications.GetMobileConfiguration(serialNumber));
        }

        public static void StartFlowRateStudyAsync(this IOrionMeRFCommunications communications, uint serialNumber)
        {
            ThreadPool.QueueUserWorkItem(state => communications.StartFlowRateStudy(serialNumber));
        }

        /// <summary>
        /// Runs on the caller's thread: the request completes first, and answered is then called
        /// once with its result.
        /// </summary>
        public static void GetMobileConfiguration(this IOrionMeRFCommunications communications, uint serialNumber, Action<MobileConfiguration> answered)
        {
            answered(communications.GetMobileConfiguration(serialNumber));
        }

        public static void GetExtendedStatus(this IOrionMeRFCommunications communications, uint serialNumber, Action<Status> answered)
        {
            answered(communications.GetExtendedStatus(serialNumber));
        }

        public static void GetFlowRateStudyResults(this IOrionMeRFCommunications communications, uint serialNumber, Action<FlowRateResults> answered)
        {
            answered(communications.GetFlowRateStudyResults(serialNumber));
        }

        /// <summary>
        /// Each block goes to received as the enumeration yields it, in that order; a fresh
        /// ProgressCount takes the progress, which nothing here reads.
        /// </summary>
        public static void GetIntervalHistory(this IOrionMeRFCommunications communications, uint serialNumber, int days, ushort interval, Action<HistoryBlock> received)
        {
            foreach (var block in communications.GetIntervalHistory(serialNumber, days, interval, new ProgressCount()))
                received(block);
        }

        public static void GetDailyHistory(this IOrionMeRFCommunications communications, uint serialNumber, int days, Action<HistoryBlock> received)
        {
            foreach (var block in communications.GetDailyHistory(serialNumber, days, new ProgressCount()))
                received(block);
        }

        /// <summary>
        /// Only stores the values set on it; Canceled starts false, and nothing in this class
        /// changes it.
        /// </summary>
        private class ProgressCount : IProgressReporter
        {
            public string ProgressText { get; set; }
            public ProgressStyle Style { get; set; }
            public int MaxProgress { get; set; }
            public int Progress { get; set; }
            public bool Canceled { get; set; }
        }
    }

    /// <summary>
    /// The number of history blocks that hold the days asked for: a block holds 24 reads, at the
    /// endpoint's profile interval (minutes) or one a day.
    /// </summary>
    public static class IntervalHistoryCommand
    {
        public const int ReadsPerBlock = 24;

        public static int CalculateBlocksToGet(int days, ushort interval)
        {
            // There are 1440 minutes in a day, divided by the interval; an interval of 0 is
            // treated as 1 minute rather than dividing by zero. For example, 7 days at 15 minutes
            // is 10080 / 15 = 672 reads.
            var reads = days * 1440 / Math.Max((int)interval, 1);
            // Rounds up to whole blocks: (672 + 23) / 24 = 28, and 0 days gives 0 blocks.
            return (reads + ReadsPerBlock - 1) / ReadsPerBlock;
        }
    }

    public static class DailyHistoryCommand
    {
        /// <summary>
        /// One read a day means days reads, rounded up to blocks of 24: 30 days gives (30 + 23) /
        /// 24 = 2.
        /// </summary>
        public static int CalculateBlocksToGet(int days)
        {
            return (days + IntervalHistoryCommand.ReadsPerBlock - 1) / IntervalHistoryCommand.ReadsPerBlock;
        }
    }
}
