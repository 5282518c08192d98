/*
 * Shows a dialog with a title bar, a list of display fields and a menu of route names, and turns
 * the user's actions into events. Data comes in through DataContext, whose Title is bound to the
 * title bar, and through DisplayFieldDataSource, which fills the list. Choosing an entry raises
 * DetailsToggle, double-clicking raises ViewServices, and clicking a route raises RouteSelected.
 * These handlers are stored in the base Events list under string keys. The route submenu stays
 * empty until SetRouteMenu is called.
 */
namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
    using CalvaVo.FieldSoftware.View;

    public class ProgressForm : BaseForm, IProgressForm, IDisposable
    {
        /// <summary>
        /// Each key names one handler list in base.Events, so an event's add and remove accessors
        /// and its CallEvent call must use the same key or its handlers never run.
        /// </summary>
        private const string detailsToggleKey = "ProgressForm.DetailsToggle";
        private const string routeSelectedKey = "ProgressForm.RouteSelected";
        private const string viewServicesKey = "ProgressForm.ViewServices";

        #region Fields
    
        private System.ComponentModel.IContainer components;
        private BatteryTitleBar batteryTitleBar;
        private BindingSource dataContext;
        private MenuItem miRoutes;
        private MenuItem miClose;
        private MainMenu mainMenu1;
        private MenuListBox displayFieldListBox1;
    
        #endregion Fields
    
        #region Constructors
    
        public ProgressForm()
        {
            InitializeComponent();

            miRoutes.Text = Resources.Menu;
            miClose.Text = Resources.Back;

	        displayFieldListBox1.DefaultItemRenderer = new ProgressPageMenuRenderer();

            // The form's Title follows the bound object's Title, so setting DataContext to a view
            // model changes the text on the title bar.
            DataBindings.Add(new Binding("Title", dataContext, "Title", true));

            // ItemSelected is passed on as DetailsToggle with the same arguments, and DoubleClick
            // is turned into ViewServices.
            displayFieldListBox1.ItemSelected += OnEntrySelected;
            displayFieldListBox1.DoubleClick += OnEntryDoubleClick;
        }
    
        #endregion Constructors
    
        #region Properties

        public string Title
        {
           get { return batteryTitleBar.Text; }
            set { batteryTitleBar.Text = value; }
        }

        public event EventHandler<EventArgs<int>> DetailsToggle
        {
            add { base.Events.AddHandler(detailsToggleKey, value); }
            remove { base.Events.RemoveHandler(detailsToggleKey, value); }
        }

        public event EventHandler<EventArgs<string>> RouteSelected
        {
            add { base.Events.AddHandler(routeSelectedKey, value); }
            remove { base.Events.RemoveHandler(routeSelectedKey, value); }
        }

        public event EventHandler<EventArgs<int>> ViewServices
        {
            add { base.Events.AddHandler(viewServicesKey, value); }
            remove { base.Events.RemoveHandler(viewServicesKey, value); }
        }

        public object DataContext
        {
            set { dataContext.DataSource = value; }
        }

        public object DisplayFieldDataSource
        {
            set { 
                InvokeIfRequired(()=> 
                { 
                    displayFieldListBox1.DataSource = value; 
                }); 
            }
        }
    
        #endregion Properties
    
        #region Methods

        // Public Methods
    
        public void Display()
        {
            // ShowDialog blocks until the form closes, either from miClose or from
            // IProgressForm.Close.
            ShowDialog();
        }

        public void MoveTo(int index)
        {
            displayFieldListBox1.ScrollToTop(index);
        }

        public void SetRouteMenu(System.Collections.Generic.IList<string> routeNames)
        {
            // Clearing first means a second call replaces the route list instead of adding to it.
            this.miRoutes.MenuItems.Clear();

            foreach (var routeName in routeNames)
            {
                var item = new MenuItem();
                item.Text = routeName;
                // All route items share one handler, which reads the route name back from the
                // clicked item's Text, so two items with the same name raise the same event.
                item.Click += OnMenuItemClick;

                this.miRoutes.MenuItems.Add(item);
            }
        }

        // Protected Methods

        protected override void ChangeComponentsCulture(
            System.ComponentModel.ComponentResourceManager resources, 
            System.Globalization.CultureInfo culture)
        {
            // Only the two menu items are localized again here, and the resource values replace
            // the Text set in the constructor.
            resources.ApplyResources(miRoutes, "miRoutes", culture);
            resources.ApplyResources(miClose, "miClose", culture);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The BindingSource was created with this container, so disposing the container
                // also disposes it.
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        // Private Methods
    
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
            this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            this.dataContext = new System.Windows.Forms.BindingSource(this.components);
            this.miRoutes = new System.Windows.Forms.MenuItem();
            this.miClose = new System.Windows.Forms.MenuItem();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.displayFieldListBox1 = new CalvaVo.FieldSoftware.View.MenuListBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataContext)).BeginInit();
            this.SuspendLayout();
            // 
            // batteryTitleBar
            // 
            resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
            this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
            this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar.Name = "batteryTitleBar";
            this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // dataContext
            // 
            this.dataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.ProgressFormViewModel);
            // 
            // miRoutes
            // 
            resources.ApplyResources(this.miRoutes, "miRoutes");
            // 
            // miClose
            // 
            resources.ApplyResources(this.miClose, "miClose");
            this.miClose.Click += new System.EventHandler(this.OnCloseClick);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.miRoutes);
            this.mainMenu1.MenuItems.Add(this.miClose);
            // 
            // displayFieldListBox1
            // 
            resources.ApplyResources(this.displayFieldListBox1, "displayFieldListBox1");
            this.displayFieldListBox1.ItemFont = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.displayFieldListBox1.Name = "displayFieldListBox1";
            this.displayFieldListBox1.ScrollBarWidth = 25;
            this.displayFieldListBox1.SelectedIndex = 0;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.displayFieldListBox1);
            this.Controls.Add(this.batteryTitleBar);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.dataContext)).EndInit();
            this.ResumeLayout(false);
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OnEntryDoubleClick(object sender, EventArgs e)
        {
            // DoubleClick carries no index, so the list's current SelectedIndex is sent; with the
            // third entry selected, subscribers get 2.
            this.Events.CallEvent(viewServicesKey, this, new EventArgs<int>(displayFieldListBox1.SelectedIndex));
        }

        private void OnEntrySelected(object sender, EventArgs<int> e)
        {
            this.Events.CallEvent(detailsToggleKey, this, e);
        }

        private void OnMenuItemClick(object sender, EventArgs e)
        {
            // A sender that is not a MenuItem raises nothing.
            var item = sender as MenuItem;
            if (item != null)
            {
                this.Events.CallEvent(routeSelectedKey, this, new EventArgs<string>(item.Text));
            }
        }

        void IDisposable.Dispose()
        {
            // This runs only when the form is disposed through an IDisposable reference, and it
            // unhooks the route items before the base disposal.
            foreach (MenuItem menu in this.miRoutes.MenuItems)
            {
                menu.Click -= OnMenuItemClick;
            }

            base.Dispose();
        }

        void IProgressForm.Close()
        {
            // This forwards to Form.Close, which closes the dialog and lets Display return.
            this.Close();
        }

        #endregion Methods
    }
}
