namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.Windows.Forms;
    using CalvaVo.FieldSoftware.View;
    using Properties = CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

    /// <summary>
    /// Form that shows search results; supports By Route and Street with Number.
    /// </summary>
    public partial class SearchResultsPaged : BaseForm, ISearchResultsPagedForm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResultsPaged"/> class.
        /// </summary>
        public SearchResultsPaged()
        {
            this.InitializeComponent();
            // This must follow InitializeComponent, which creates the menu items and applies their
            // resource text. These lines replace that text with the shared domain strings.
            this.miClose.Text = Properties.Resources.Close;
            this.miSelect.Text = Properties.Resources.Select;
        }

        /// <summary>
        /// Sets the data context.
        /// </summary>
        public object DataContext
        {
            // This replaces the designer's type-only source, so the labels and the Enabled state
            // of Next and Previous follow the assigned view model.
            set { this.bsDataContext.DataSource = value; }
        }

        /// <summary>
        /// Sets the title.
        /// </summary>
        public string Title
        {
            set { this.batteryTitleBar.Text = value; }
        }

        /// <summary>
        /// Displays the form.
        /// </summary>
        public void Display()
        {
            this.Show();
        }

        /// <summary>
        /// Raised when [close].
        /// </summary>
        event EventHandler ISearchResultsPagedForm.Close
        {
            // Like the other events, handlers go on the control itself, so the sender they get is
            // the menu item or button, not the form.
            add { this.miClose.Click += value; }
            remove { this.miClose.Click -= value; }
        }

        /// <summary>
        /// Raised when [next].
        /// </summary>
        public event EventHandler Next
        {
            add { this.btnNext.Click += value; }
            remove { this.btnNext.Click -= value; }
        }

        /// <summary>
        /// Raised when [previous].
        /// </summary>
        public event EventHandler Previous
        {
            add { this.btnPrevious.Click += value; }
            remove { this.btnPrevious.Click -= value; }
        }

        /// <summary>
        /// Raised when [selected service].
        /// </summary>
        public event EventHandler SelectedService
        {
            add { this.miSelect.Click += value; }
            remove { this.miSelect.Click -= value; }
        }

        /// <summary>
        /// Hides this instance.
        /// </summary>
        void ISearchResultsPagedForm.Hide()
        {
            // Inside an explicit interface method, this.Hide resolves to Control.Hide, not back to
            // this method.
            this.Hide();
        }
    }
}
