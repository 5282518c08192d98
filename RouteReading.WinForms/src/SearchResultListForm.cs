namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// <see cref="SearchResultListForm"/> provides a class to make a form for listing search results.
    /// </summary>
    public class SearchResultListForm : BaseForm, ISearchResultListForm
    {     
        /// <summary>
        /// Holds the event key for the item selected event handler.
        /// </summary>
        private const string itemSelectedKey = "SearchResultListForm.ItemSelected";

        /// <summary>
        /// Holds the logical grouping of <see cref="Component"/> elements.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// A <see cref="MainMenu"/> that holds the select and close menu items.
        /// </summary>
        private MainMenu mainMenu1;
        
        /// <summary>
        /// The <see cref="BatteryTitleBar"/> that holds the title and battery icon.
        /// </summary>
        private BatteryTitleBar batteryTitleBar;

        /// <summary>
        /// A <see cref="MenuListBox"/> that holds the search results.
        /// </summary>
        private MenuListBox searchListView;

        /// <summary>
        /// A menu item that selects a item in the results.
        /// </summary>
        private MenuItem miSelect;

        /// <summary>
        /// A menu item that closes the view.
        /// </summary>
        private MenuItem miClose;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResultListForm"/> class.
        /// </summary>
        public SearchResultListForm()
        {
            this.InitializeComponent();

            this.searchListView.DefaultItemRenderer = new SearchListItemMenuRenderer();
            // Focus is requested before the form is shown, so the list box may not have it yet
            // when the form appears.
            this.searchListView.Focus();

            this.miClose.Text = Resources.Close;
            this.miSelect.Text = Resources.Select;

            // Selecting an item in the list raises ItemSelected with this form as the sender.
            this.searchListView.ItemSelected += this.OnItemSelected;
        }

        /// <summary>
        /// Gets or sets the Data source. 
        /// </summary>
        public object DataSource
        {
            set
            {
                this.searchListView.DataSource = value;
            }
        }

        /// <summary>
        /// Gets or sets the title bar text.
        /// </summary>
        public string Title
        {
            set
            {
                this.batteryTitleBar.Text = value;
            }
        }
        
        /// <summary>
        /// Initializes the state/values of the view.
        /// </summary>
        public void Display()
        {
            this.Show();
        }

        /// <summary>
        /// Occurs when the search list wants to close.
        /// </summary>
        event EventHandler ISearchResultListForm.Close
        {
            add
            {
                this.miClose.Click += value;
            }

            remove
            {
                this.miClose.Click -= value;
            }
        }

        /// <summary>
        /// Occurs when a item has been selected.
        /// </summary>
        public event EventHandler<EventArgs<int>> ItemSelected
        {
            add
            {
                this.Events.AddHandler(itemSelectedKey, value);
            }

            remove
            {
                this.Events.RemoveHandler(itemSelectedKey, value);
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="SearchResultListForm"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><key>true</key> to release both managed and unmanaged resources; <key>false</key> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchResultListForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miSelect = new System.Windows.Forms.MenuItem();
            this.miClose = new System.Windows.Forms.MenuItem();
            this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            this.searchListView = new CalvaVo.FieldSoftware.View.MenuListBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.miSelect);
            this.mainMenu1.MenuItems.Add(this.miClose);
            // 
            // miSelect
            // 
            resources.ApplyResources(this.miSelect, "miSelect");
            this.miSelect.Click += new System.EventHandler(this.OnSelectClick);
            // 
            // miClose
            // 
            resources.ApplyResources(this.miClose, "miClose");
            // 
            // batteryTitleBar
            // 
            this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
            resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
            this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar.Name = "batteryTitleBar";
            this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // searchListView
            // 
            resources.ApplyResources(this.searchListView, "searchListView");
            this.searchListView.ItemFont = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.searchListView.Name = "searchListView";
            this.searchListView.ScrollBarWidth = 25;
            this.searchListView.SelectedIndex = 0;
            this.searchListView.Tag = "s";
            // 
            // SearchResultListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.searchListView);
            this.Controls.Add(this.batteryTitleBar);
            this.Menu = this.mainMenu1;
            this.Name = "SearchResultListForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Hides the form.
        /// </summary>
        void ISearchResultListForm.Hide()
        {
            this.Hide();
        }
        #region private methods

        /// <summary>
        /// Called when a item in the results has been selected.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event notification.</param>
        private void OnItemSelected(object sender, EventArgs<int> e)
        {
            this.Events.CallEvent<EventArgs<int>>(itemSelectedKey, this, e);
        }

        /// <summary>
        /// Called when the select item is clicked.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event notification.</param>
        private void OnSelectClick(object sender, EventArgs e)
        {
            // Select does nothing while there is no selection, which is shown by an index of -1.
            if (this.searchListView.SelectedIndex != -1)
            {
                this.Events.CallEvent<EventArgs<int>>(itemSelectedKey, this, new EventArgs<int>(this.searchListView.SelectedIndex));
            }
        }
        #endregion
    }
}
