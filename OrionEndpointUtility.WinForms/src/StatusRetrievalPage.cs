namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    using System.Windows.Forms;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// Implements a class that presents status retrieval to the user.
    /// </summary>
    public partial class StatusRetrievalPage : BaseUserControl, IStatusRetrievalForm
    {
        public StatusRetrievalPage()
        {
            this.InitializeComponent();
            // The renderer is assigned before the data source so the first items are drawn with
            // it.
            this.StatusListBox.DefaultItemRenderer = new StatusRetrievalMenuRenderer();
            // Clears the selection the designer sets to 0, so no status row starts selected.
            this.StatusListBox.SelectedIndex = -1;
            this.StatusListBox.DataSource = this.bsStatusIndicatorDataSource;
            this.DataBindings.Add("ProgressVisible", this.bsDataSource, "ProgressVisible", true, DataSourceUpdateMode.Never);
            this.DataBindings.Add("UpdateTextVisible", this.bsDataSource, "UpdateTextVisible", true, DataSourceUpdateMode.Never);
            // Unlike the visibility flags, UpdateText uses OnPropertyChanged, so the page's
            // UpdateText property can be written back to the model.
            this.DataBindings.Add("UpdateText", this.bsDataSource, "UpdateText", true, DataSourceUpdateMode.OnPropertyChanged);

            // Forced visible after the bindings are added; the bound UpdateTextVisible value takes
            // over once the data context is assigned.
            this.lblUpdateText.Visible = true;
        }

        #region Properties
        /// <summary>
        /// Gets or sets the text to be display in the update text label.
        /// </summary>
        /// <value>The text to appear in the update text label.</value>
        public string UpdateText
        {
            get
            {
                return this.lblUpdateText.Text;
            }

            set
            {
                this.lblUpdateText.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the UpdateText label is visible.
        /// </summary>
        /// <value>If true the UpdateText label is shown, otherwise it is hidden.</value>
        public bool UpdateTextVisible
        {
            get { return this.lblUpdateText.Visible; }
            set { this.lblUpdateText.Visible = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the progress panel is visible.
        /// </summary>
        /// <value>If true the progress panel is shown, otherwise it is hidden.</value>
        public bool ProgressVisible
        {
            get { return this.pProgress.Visible; }
            set { this.pProgress.Visible = value; }
        }
        #endregion

        #region IView Members

        /// <summary>
        /// Sets the data context for this view.
        /// </summary>
        /// <value>The context to use when binding data to controls of this view.</value>
        public object DataContext
        {
            set
            {
                this.bsDataSource.DataSource = value;
            }
        }

        /// <summary>
        /// Sets the data context used for status indication.
        /// </summary>
        /// <value>The data context used for status indication.</value>
        public object StatusIndicatorDataContext
        {
            set
            {
                // Status indicator data may be assigned from a worker thread, so the binding
                // source is changed on the UI thread.
                this.InvokeIfRequired(() =>
                {
                    this.bsStatusIndicatorDataSource.DataSource = value;
                });
            }
        }
        #endregion

        #region IStatusRetrievalView Members
        /// <summary>
        /// Invalidates the user interface.
        /// </summary>
        void IStatusRetrievalForm.Invalidate()
        {
            // The list box draws from a cached rendering, so status changes show only after this
            // cache is rebuilt.
            this.StatusListBox.UpdateCachedRendering();
        }
        #endregion

        #region IView Members
        /// <summary>
        /// Displays this view.
        /// </summary>
        public void Display()
        {
            this.Show();
        }
        #endregion
    }
}
