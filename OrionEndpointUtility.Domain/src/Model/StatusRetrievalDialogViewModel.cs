namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    using System;
    using System.Collections.Generic;
    using CalvaVo.FieldSoftware.Orion;

    /// <summary>
    /// Dialog Background thread status interface
    /// </summary>
    public class StatusRetrievalDialogViewModel : SynchronizedBaseEntity, IProgressReporter
    {
        /// <summary>
        /// progress visible
        /// </summary>
        private bool progressVisible;

        /// <summary>
        /// Backing field for ProgressText
        /// </summary>
        private string progressText;

        /// <summary>
        /// Title for the dialog/view
        /// </summary>
        private string title;

        /// <summary>
        /// Progress representation
        /// </summary>
        private int progress;

        /// <summary>
        /// Maximum progress interger
        /// </summary>
        private int maxProgress;

        /// <summary>
        /// Progress style... continious or discrete
        /// </summary>
        private ProgressStyle style;

        /// <summary>
        /// Update status text
        /// </summary>
        private string updateText;

        /// <summary>
        /// Whether the update status text is visible
        /// </summary>
        private bool updateTextVisible;

        /// <summary>
        /// Collection of status indicators
        /// </summary>
        private IList<StatusRetrievalViewModel> statusIndicators;

        /// <summary>
        /// Initializes a new instance of the StatusRetrievalDialogViewModel class.
        /// </summary>
        public StatusRetrievalDialogViewModel()
        {
            // Initial state: update text shown and progress hidden until a retrieval starts.
            this.Title = "Status Retrieval";
            this.UpdateTextVisible = true;
            this.UpdateText = "Press start to get the status indicators.";
            this.ProgressVisible = false;
            // Pre-seeds one null entry per StatusIndicator value, so every indicator is present as
            // a key before any is downloaded; a later Add with the same key would throw.
            this.StatusDownLoadModels = new Dictionary<StatusIndicator, StatusRetrievalViewModel>();
            
            // The BatteryRemainingRelativeCapacity argument only selects the enum type; all its
            // values are enumerated, not just this one.
            foreach (Enum i in EnumExtensions.GetEnumValues(StatusIndicator.BatteryRemainingRelativeCapacity))
            {
                this.StatusDownLoadModels.Add((StatusIndicator)i, null);
            }
        }

        /// <summary>
        /// Gets or sets the current state of the download
        /// </summary>
        public int CurrentDownloadIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the progress bar should be visible
        /// </summary>
        public bool ProgressVisible
        {
            get
            {
                return this.progressVisible;
            }

            set
            {
                // Set raises a change notification named "ProgressVisible"; the name must match
                // the property for bound views to update.
                this.Set(ref this.progressVisible, value, "ProgressVisible");
            }
        }

        /// <summary>
        /// Gets the status download models.
        /// </summary>
        /// <value>
        /// The status download models.
        /// </value>
        public Dictionary<StatusIndicator, StatusRetrievalViewModel> StatusDownLoadModels { get; private set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.Set(ref this.title, value, "Title");
            }
        }

        /// <summary>
        /// Gets or sets the status indicators.
        /// </summary>
        /// <value>
        /// The status indicators.
        /// </value>
        public IList<StatusRetrievalViewModel> StatusIndicators
        {
            get
            {
                return this.statusIndicators;
            }

            set
            {
                // Replacing the list notifies; changes made inside an existing list do not pass
                // through this setter.
                this.Set(ref this.statusIndicators, value, "StatusIndicators");
            }
        }

        /// <summary>
        /// Gets or sets the update text.
        /// </summary>
        /// <value>
        /// The update text.
        /// </value>
        public string UpdateText
        {
            get
            {
                return this.updateText;
            }

            set
            {
                this.Set(ref this.updateText, value, "UpdateText");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [update text visible].
        /// </summary>
        /// <value>
        /// <c>true</c> if [update text visible]; otherwise, <c>false</c>.
        /// </value>
        public bool UpdateTextVisible
        {
            get
            {
                return this.updateTextVisible;
            }

            set
            {
                this.Set(ref this.updateTextVisible, value, "UpdateTextVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the operation was canceled.
        /// </summary>
        /// <value><c>true</c> when canceled, otherwise <c>false</c>.</value>
        /// <remarks>
        /// Consumers of this interface should check this value between invocations of long running operations
        /// and avoid such operations when this value is true
        /// </remarks>
        public bool Canceled { get; set; }

        /// <summary>
        /// Gets or sets the maximum progress.
        /// </summary>
        /// <value>The maximum progress.</value>
        public int MaxProgress
        {
            get
            {
                return this.maxProgress;
            }

            set
            {
                this.Set(ref this.maxProgress, value, "MaxProgress");
            }
        }

        /// <summary>Gets or sets the progress.</summary>
        /// <value>The progress.</value>
        public int Progress
        {
            get
            {
                return this.progress;
            }

            set
            {
                this.Set(ref this.progress, value, "Progress");
            }
        }

        /// <summary>Gets or sets the progress text.</summary>
        /// <value>The progress text.</value>
        public string ProgressText
        {
            get
            {
                return this.progressText;
            }

            set
            {
                this.Set(ref this.progressText, value, "ProgressText");
            }
        }

        /// <summary>Gets or sets the style.</summary>
        /// <value>The style.</value>
        public ProgressStyle Style
        {
            get
            {
                return this.style;
            }

            set
            {
                this.Set(ref this.style, value, "Style");
            }
        }
    }
}
