/*
 * Tracks one work item's capture run and the status text a list view shows for it, and also
 * carries the IProgressReporter fields. StartProcessing stores the view-refresh callback, starts a
 * stopwatch, arms a one-shot 16-second Timer and then invokes the Capture delegate with this
 * object. The capturing code is expected to call MarkProcessingUpdate as it progresses. Each timer
 * tick compares elapsed time with the last mark and either re-arms the timer or calls
 * StopProcessing. StopProcessing sets the error status and tears down the timer and stopwatch.
 * Timer callbacks run on a thread-pool thread, so a timeout stop and its refreshView call happen
 * off the caller's thread.
 */
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using System;
using System.Collections.Generic;
using System.Threading;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class WorkItemViewModel : IProgressReporter
    {
        /// <summary>
        /// Set only by StartProcessing, so StopProcessing with updateView true needs
        /// StartProcessing to have run first.
        /// </summary>
        private Action refreshView;
        private System.Diagnostics.Stopwatch waitStopWatch;
        /// <summary>
        /// Stopwatch milliseconds at the last progress mark. It starts at 0, so a run with no marks
        /// times out 16000 ms after it starts.
        /// </summary>
        private long lastProcessingUpdate;

        public WorkItemViewModel(int workItemId, string key, string title, string description, string compatableVersion, Action<WorkItemViewModel> capture)
        {
            Capture = capture;
            CompatableVersion = compatableVersion;
            Description = description;
            Title = title;
            WorkItemId = workItemId;
            Key = key;
            StatusText = string.Empty;
        }

        public Action<WorkItemViewModel> Capture
        {
            get;
            set;
        }

        public string CompatableVersion
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public bool IsAssigned
        {
            get;
            set;
        }

        public bool IsCompleted
        {
            get;
            set;
        }

        public bool IsProcessing
        {
            get;
            set;
        }

        public bool ProcessSuspended
        {
            get;
            set;
        }

        public bool ProgressVisible
        {
            get;
            set;
        }

        public string StatusText
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public Timer WaitTimer
        {
            get;
            set;
        }

        public int WorkItemId
        {
            get;
            set;
        }

        public string Key
        {
            get;
            set;
        }

        public void MarkProcessingUpdate()
        {
            // The stopwatch exists only between StartProcessing and StopProcessing, so this is
            // valid only during a run.
            lastProcessingUpdate = waitStopWatch.ElapsedMilliseconds;
        }

        public void StartProcessing(Action refreshView)
        {
            this.refreshView = refreshView;

            // IsProcessing is set before the timer is armed so the first timeout check sees the
            // run as active.
            IsProcessing = true;
            waitStopWatch = System.Diagnostics.Stopwatch.StartNew();
            StatusText = Resources.In_Process;

            // Create a wait timer that will cancel the process if it stops responding.
            WaitTimer = new Timer(UpdateCaptureTimeout, this, 16000, 0);

            // The view is refreshed to show the In_Process text before Capture runs, because
            // Capture may do its work synchronously on this call.
            refreshView();
            Capture(this);
        }

        public void StopProcessing()
        {
            StopProcessing(true);
        }

        public void StopProcessing(bool updateView)
        {
            ProgressVisible = false;
            IsProcessing = false;
            // Every stop, including the parameterless one used on timeout, leaves
            // Error_Encountered as the status. Only UpdateStatus replaces it with Complete or
            // Assigned.
            StatusText = Resources.Error_Encountered;
            if (updateView)
            {
                refreshView();
            }

            // Dispose of the wait timer.
            WaitTimer.SafeDispose();
            // Clearing the references after disposal means a later MarkProcessingUpdate or timeout
            // check can't touch a stopped run's objects silently; they would fail on null instead.
            WaitTimer = null;
            waitStopWatch.Stop();
            waitStopWatch = null;
        }

        void UpdateCaptureTimeout(object state)
        {
            // Idle time is the time since the last mark. For example, elapsed 20000 with the last
            // mark at 3000 gives 17000.
            var idleTime = (int)(waitStopWatch.ElapsedMilliseconds - lastProcessingUpdate);
            // A completed or already stopped item is not re-armed, so the one-shot timer simply
            // lapses.
            if (!IsCompleted && IsProcessing)
            {
                if (idleTime < 16000 || ProcessSuspended)
                {
                    // Re-arms the timer once: every 1 s while suspended, otherwise after the
                    // remaining 16000 - idleTime ms. With 11000 idle it fires again 5000 ms later and checks again.
                    WaitTimer.Change(ProcessSuspended ? 1000 : 16000 - idleTime, -1);
                }
                else
                {
                    // Reached only when idle time is at least 16000 ms and the process is not
                    // suspended, for example 17000 idle.
                    StopProcessing();
                }
            }
        }

        public void UpdateStatus(WorkItem workItem)
        {
            // Completion wins over assignment. A null IsAssigned counts as false. When the item is
            // neither completed nor assigned, StatusText keeps whatever it held, such as the error
            // text.
            IsCompleted = workItem.CompletedOn.HasValue;
            IsAssigned = workItem.IsAssigned.GetValueOrDefault();
            if (IsCompleted)
            {
                ProgressVisible = false;
                StatusText = Resources.Complete;
            }
            else if (IsAssigned)
            {
                StatusText = Resources.Assigned;
            }
        }

        /// <summary>
        /// These IProgressReporter members are plain auto-properties; nothing in this class reads
        /// them.
        /// </summary>
        public bool Canceled
        {
            get;
            set;
        }

        public int MaxProgress
        {
            get;
            set;
        }

        public int Progress
        {
            get;
            set;
        }

        public string ProgressText
        {
            get;
            set;
        }

        public ProgressStyle Style
        {
            get;
            set;
        }
    }
}
