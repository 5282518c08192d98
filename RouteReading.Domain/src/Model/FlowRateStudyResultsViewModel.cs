/*
 * Turns a FlowRateResults snapshot into display strings and exposes them as properties whose
 * setters go through the base class's Set. The constructor assigns the backing fields directly
 * rather than through the setters. The one exception is NotStartedVisible, which uses its setter.
 */
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class FlowRateStudyResultsViewModel : SynchronizedBaseEntity
    {
        private string intervals;
        private string maximumRead;
        private string minimumRead;
        private bool notStartedVisible;
        private string startTime;
        /// <summary>
        /// Title is never set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        private string title;
        private string totalRead;
        private string endTime;

        public FlowRateStudyResultsViewModel(FlowRateResults results)
        {
            this.intervals = results.Intervals.ToString();
            this.maximumRead = results.MaximumRead.ToString();
            this.minimumRead = results.MinimumRead.ToString();
            // Start and end times are converted to local time first, then formatted with the
            // current culture's default pattern.
            this.startTime = results.StartTime.ToLocalTime().ToString();
            this.totalRead = results.TotalRead.ToString();
            this.endTime = results.EndTime.ToLocalTime().ToString();

            // Empty results show the not-started indicator, but the numeric and time strings above
            // are still filled from whatever the empty results hold.
            NotStartedVisible = results.IsEmpty;
        }

        public string EndTime
        {
            get { return endTime; }
            // Each setter passes its property name as a string literal, which has to be changed by
            // hand if the property is renamed.
            set { Set(ref endTime, value, "EndTime"); }
        }

        public string Intervals
        {
            get { return intervals; }
            set { Set(ref intervals, value, "Intervals"); }
        }

        public string MaximumRead
        {
            get { return maximumRead; }
            set { Set(ref maximumRead, value, "MaximumRead"); }
        }

        public string MinimumRead
        {
            get { return minimumRead; }
            set { Set(ref minimumRead, value, "MinimumRead"); }
        }

        public bool NotStartedVisible
        {
            get { return notStartedVisible; }
            set { Set(ref notStartedVisible, value, "NotStartedVisible"); }
        }

        public string StartTime
        {
            get { return startTime; }
            set { Set(ref startTime, value, "StartTime"); }
        }

        public string Title
        {
            get { return title; }
            set { Set(ref title, value, "Title"); }
        }

        public string TotalRead
        {
            get { return totalRead; }
            set { Set(ref totalRead, value, "TotalRead"); }
        }
    }
}
