namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using CalvaVo.FieldSoftware.Native;
    using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// <see cref="SearchResultsGridForm"/> provides a class in which a form for displaying results from a search containing at most 5 columns is displayed.
    /// </summary>
    public class SearchResultsGridForm : BaseForm, ISearchResultsGridForm
    {  
        /// <summary>
        /// Holds the event key for the selected service event handler.
        /// </summary>
        private const string selectedServiceEventKey = "SearchResultsGridForm.SelectedService";

        /// <summary>
        /// Stores the styles on the DataGrid.
        /// </summary>
        private DataGridTableStyle gridStyle;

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
        /// A menu item that selects a item in the results.
        /// </summary>
        private MenuItem miSelect;

        /// <summary>
        /// A menu item that closes the view.
        /// </summary>
        private MenuItem miClose;

        /// <summary>
        /// <see cref="DataGrid"/> to hold the search results.
        /// </summary>
        private DataGrid results;

        /// <summary>
        /// A <see cref="BindingSource"/> that is used to hold the DataContext.
        /// </summary>
        private BindingSource bsDataContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResultsGridForm"/> class.
        /// </summary>
        public SearchResultsGridForm()
        {
            this.InitializeComponent();
            // Mono's DataGrid takes a data source only once its handle exists.
            this.CreateHandle();
            this.miClose.Text = Resources.Close;
            this.miSelect.Text = Resources.Select;
        }

        /// <summary>
        /// Gets or sets the DataContext.  Typically a <see cref="IList"></see>IList.
        /// </summary>
        public object DataContext
        {
            set
            {
                // The columns' style is the one named as the bound list names itself; Mono's grid
                // takes the new rows and that style only when it is bound anew.
                this.results.DataSource = null;
                this.bsDataContext.DataSource = value;
                this.gridStyle.MappingName = ((ITypedList)this.bsDataContext).GetListName(null);
                this.results.DataSource = this.bsDataContext;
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
        /// Retrieves the column widths currently in the grid.
        /// </summary>
        /// <returns>The column widths indexed by column name.</returns>
        public IDictionary<string, int> GetColumnWidths()
        {
            var widths = new Dictionary<string, int>();

            foreach (DataGridColumnStyle colStyle in this.gridStyle.GridColumnStyles)
            {
                // Widths are keyed by header text, so two columns with the same header keep only
                // the last width.
                widths[colStyle.HeaderText] = colStyle.Width;
            }

            return widths;
        }

        /// <summary>
        /// Sets the column headers and positions for the grid.
        /// </summary>
        /// <param name="displayFields">The name of the display fields.</param>
        /// <param name="widths">The widths for the columns.</param>
        public void SetDisplayFieldLabels(IEnumerable<string> displayFields, IDictionary<string, int> widths)
        {
            // The old styles are cleared first, so a fresh style replaces them; gridStyle must be
            // set before GetColumnWidths is called.
            this.results.TableStyles.Clear();
            this.gridStyle = new DataGridTableStyle();

            int id = 1;
            // Five equal columns share the form width less a 20 margin. For example, a width of
            // 240 gives (240-20)/5 = 44.
            int defaultWidth = (this.Width - 20)/5;

            // This device gets a 40 margin instead. For example, the same 240 width gives 40 per
            // column.
            if (SafeNativeMethods.IsRanger3())
            {
                defaultWidth = (this.Width - 40) / 5;
            }

            // Only the first five fields are shown. Their mapping names are DisplayField1 to
            // DisplayField5 in order, so the bound rows must expose properties with those names.
            foreach (var displayField in displayFields.Take(5))
            {
                    var gridColumn = new DataGridTextBoxColumn();
                    gridColumn.HeaderText = displayField;
                    gridColumn.MappingName = "DisplayField" + id++;
                    // A saved width is used only when it is positive; a missing or zero width
                    // falls back to the default.
                    gridColumn.Width = widths.ContainsKey(displayField) && widths[displayField] > 0
                        ? widths[displayField] : defaultWidth;

                    this.gridStyle.GridColumnStyles.Add(gridColumn);
            }

            this.results.TableStyles.Add(this.gridStyle);
        }

        /// <summary>
        /// Occurs when the grid wants to close.
        /// </summary>
        event EventHandler ISearchResultsGridForm.Close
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
        public event EventHandler<EventArgs<int>> SelectedService
        {
            add
            {
                this.Events.AddHandler(selectedServiceEventKey, value);
            }

            remove
            {
                this.Events.RemoveHandler(selectedServiceEventKey, value);
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="SearchResultsGridForm"/> and optionally releases the managed resources.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchResultsGridForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miSelect = new System.Windows.Forms.MenuItem();
            this.miClose = new System.Windows.Forms.MenuItem();
            this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.results = new System.Windows.Forms.DataGrid();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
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
            resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
            this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
            this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar.Name = "batteryTitleBar";
            this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // bsDataContext
            // 
            this.bsDataContext.AllowNew = false;
            // 
            // results
            // 
            resources.ApplyResources(this.results, "results");
            this.results.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.results.DataSource = this.bsDataContext;
            this.results.Name = "results";
            this.results.RowHeadersVisible = false;
            this.results.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnResultsKeyPress);
            // 
            // SearchResultsGridForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.results);
            this.Controls.Add(this.batteryTitleBar);
            this.Menu = this.mainMenu1;
            this.Name = "SearchResultsGridForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Hides the form.
        /// </summary>
        void ISearchResultsGridForm.Hide()
        {
            this.Hide();
        }

        /// <summary>
        /// Called when the select item is clicked.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event notification.</param>
        private void OnSelectClick(object sender, EventArgs e)
        {
            // CurrentCell is read only when the grid has rows. The sender passed on is the
            // menu item or the grid, not the form.
            if (this.bsDataContext.Count == 0)
            {
                return;
            }

            this.Events.CallEvent(selectedServiceEventKey, sender, new EventArgs<int>(this.results.CurrentCell.RowNumber));
        }

        /// <summary>
        /// Called when the grid receives a key event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The key event.</param>
        private void OnResultsKeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in the grid acts the same as the Select menu item.
            if (e.KeyChar == '\r')
            {
                this.OnSelectClick(sender, EventArgs.Empty);
            }
        }
    }
}
