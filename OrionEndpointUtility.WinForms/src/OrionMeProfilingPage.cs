/*
 * Shows one endpoint's profiling page as a WinForms user control, with a serial number box, a days
 * combo box, action buttons, a details panel of values and a progress panel. Every value, enabled
 * state and visibility flag comes from bindings on bsDataContext, which points at the view model
 * once DataContext is set. The visibility flags pass through the page's own properties, each of
 * which forwards to one control. User actions leave the page as events: toggle communication,
 * change interval and clear endpoint are kept in the control's Events list and raised from click
 * handlers through CallThreadedEvent, while toggle unit and read resolution are wired straight to
 * their buttons. InitializeComponent must run before any page binding is added, as the constructor
 * does.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter;
    using CalvaVo.FieldSoftware.View;

    #region XML

    /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage"]/*'/>
    public class OrionMeProfilingPage : BaseUserControl, IOrionProfilingPage
    {
        #region FIELDS

        /// <summary>Key of the read data event.</summary>
        private const string readDataKey = "OrionMeProfilingPage.ReadData";

        /// <summary>Key of the change interval event.</summary>
        private const string changeIntervalKey = "OrionMeProfilingPage.ChangeInterval";

        /// <summary>Key of the clear endpoint event.</summary>
        private const string clearEndpointKey = "OrionMeProfilingPage.ClearEndpoint";

        /// <summary>Key of the toggle communication event.</summary>
        private const string toggleCommunicaitonKey = "OrionMeProfilingPage.ToggleCommunication";

        /// <summary>Key of the prime read event.</summary>
        private const string primeReadKey = "OrionMeProfilingPage.PrimeRead";

        /// <summary>Container of the components.</summary>
        private IContainer components;

        /// <summary>
        /// Bound to SerialNumber with OnValidation, so the view model receives the typed number
        /// only when the box validates, for example on losing focus, and not on each keystroke.
        /// ReadOnly follows SerialNumberReadOnly.
        /// </summary>
        private TextBox txtSerialNumber;
        private Button btnToggleCommunication;
        /// <summary>
        /// label1, label2, label4 and label6 take their text from resources and only their Enabled
        /// state from ValuesEnabled, while label8, label10, label11 and label12 also show
        /// StatusText, Quantity, Interval and OldestReading.
        /// </summary>
        private Label label1;
        private Label label2;
        private Label label4;
        private Label lblSerialNumber;
        private Label label6;
        private Button btnClearEndpoint;
        private Button btnChangeInterval;
        private Label lblDays;
        /// <summary>
        /// SelectedValue is written back to SelectedDays on validation, and Enabled follows
        /// ActionsEnabled; its items arrive through DaysDataSource and bsDaysDataSource.
        /// </summary>
        private ComboBox cbDays;
        private Label label8;
        private Label label10;
        private Label label11;
        private Label label12;
        /// <summary>
        /// Starts out bound to the OrionProfilingPageViewModel type, so the bindings can resolve
        /// their property names before a real object exists. It is created with components, so the
        /// page's Dispose disposes it.
        /// </summary>
        private BindingSource bsDataContext;
        /// <summary>
        /// Holds the eight value labels and the clear-endpoint and change-interval buttons, so
        /// hiding it hides all of them whatever their own Visible values are.
        /// </summary>
        private Panel pDetails;
        private Panel pProgress;
        private Label lblProgressText;
        /// <summary>
        /// A second binding source, kept apart from bsDataContext and used only to fill cbDays.
        /// </summary>
        private BindingSource bsDaysDataSource;
        private Button btnToggleUnit;
        private Label lblTechType;
        private Label lblReadResolutionValue;
        private Button btnReadResolution;
        /// <summary>
        /// Value is bound to Progress and Maximum to MaxProgress. A ProgressBar throws when Value
        /// falls outside Minimum to Maximum, so Progress must stay within that range.
        /// </summary>
        private ProgressBar pbProgress;

        #endregion

        #region CONSTRUCTORS

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.OrionMeProfilingPage"]/*'/>
        public OrionMeProfilingPage()
        {
            // The bindings below need bsDataContext, which InitializeComponent creates. Adding
            // them before that call would bind to a null source.
            this.InitializeComponent();

            // These bind properties of the page itself, so the view model drives the visibility of
            // buttons and panels through the setters below.
            this.DataBindings.Add(new Binding("ChangeIntervalVisible", this.bsDataContext, "ChangeIntervalVisible", true, DataSourceUpdateMode.OnPropertyChanged));
            // Each binding needs a property of exactly this name on both the page and the view
            // model; renaming either side makes the binding fail.
            this.DataBindings.Add(new Binding("ClearEndpointVisible", this.bsDataContext, "ClearEndpointVisible", true, DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new Binding("DetailsVisible", this.bsDataContext, "DetailsVisible", true, DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new Binding("ProgressTextVisible", this.bsDataContext, "ProgressTextVisible", true, DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new Binding("ProgressVisible", this.bsDataContext, "ProgressVisible", true, DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new Binding("UnitVisible", this.bsDataContext, "UnitVisible", true, DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new Binding("ReadResolutionVisible", this.bsDataContext, "ReadResolutionVisible", true, DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new Binding("SelectedDaysVisible", this.bsDataContext, "SelectedDaysVisible", true, DataSourceUpdateMode.OnPropertyChanged));
        }

        #endregion

        #region PROPERTIES
        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.ChangeIntervalVisible"]/*'/>
        public bool ChangeIntervalVisible
        {
            // The getter reads the button's Visible, which WinForms reports as false while
            // pDetails is hidden, even right after this setter was given true.
            get
            {
                return this.btnChangeInterval.Visible;
            }

            set
            {
                this.btnChangeInterval.Visible = value;
            }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.ClearEndpointVisible"]/*'/>
        public bool ClearEndpointVisible
        {
            // As with ChangeIntervalVisible, the button sits in pDetails, so this reads false
            // while DetailsVisible is false.
            get
            {
                return this.btnClearEndpoint.Visible;
            }

            set
            {
                this.btnClearEndpoint.Visible = value;
            }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.DataContext"]/*'/>
        public object DataContext
        {
            // Write-only. Assigning the view model here replaces the design-time type on
            // bsDataContext, and every binding on the page then reads from this object.
            set
            {
                this.bsDataContext.DataSource = value;
            }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.DetailsVisible"]/*'/>
        public bool DetailsVisible
        {
            get
            {
                return this.pDetails.Visible;
            }

            set
            {
                // Hiding the panel hides every value label and both action buttons inside it at
                // once.
                this.pDetails.Visible = value;
            }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.ProgressTextVisible"]/*'/>
        public bool ProgressTextVisible
        {
            get
            {
                return this.lblProgressText.Visible;
            }

            set
            {
                this.lblProgressText.Visible = value;
            }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.ProgressVisible"]/*'/>
        public bool ProgressVisible
        {
            get
            {
                return this.pbProgress.Visible;
            }

            set
            {
                // Only the bar is toggled. pProgress stays shown and lblProgressText is driven
                // separately by ProgressTextVisible, so the text can show without the bar.
                this.pbProgress.Visible = value;
            }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.ReadResolutionVisible"]/*'/>
        public bool ReadResolutionVisible
        {
            get
            {
                return this.btnReadResolution.Visible;
            }

            set
            {
                // lblReadResolutionValue is not tied to this flag and stays visible when the
                // button is hidden.
                this.btnReadResolution.Visible = value;
            }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.SelectedDaysVisible"]/*'/>
        public bool SelectedDaysVisible
        {
            get
            {
                return this.lblDays.Visible;
            }

            set
            {
                // The label and the combo box are shown or hidden together. The getter reads only
                // the label, which stays correct because this setter always sets both.
                this.lblDays.Visible = this.cbDays.Visible = value;
            }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.UnitVisible"]/*'/>
        public bool UnitVisible
        {
            get
            {
                return this.btnToggleUnit.Visible;
            }

            set
            {
                // Hiding the button leaves any ToggleUnit handlers attached; they cannot fire from
                // a user click while it is hidden.
                this.btnToggleUnit.Visible = value;
            }
        }

        #endregion

        #region INTERFACE

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.DaysDataSource"]/*'/>
        public object DaysDataSource
        {
            set
            {
                // The days list may be set from a non-UI thread, so the load is marshalled onto
                // the control's thread before touching the combo box.
                this.InvokeIfRequired(() =>
                {
                    // The new list is captured by the lambda and handed to LoadFieldItemDataSource
                    // together with bsDaysDataSource, so it is read on the UI thread.
                    this.cbDays.LoadFieldItemDataSource(this.bsDaysDataSource, value);
                });
            }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.ToggleCommunication"]/*'/>
        public event EventHandler ToggleCommunication
        {
            // Subscribers are stored in the control's EventHandlerList and not on the button, so
            // the button's Click goes through OnToggleCommunicationClick first. The toggle,
            // change-interval and clear actions are raised through CallThreadedEvent, while
            // ToggleUnit and ChangeReadResolution attach straight to their buttons' Click.
            add { this.Events.AddHandler(OrionMeProfilingPage.toggleCommunicaitonKey, value); }
            // Removal must use the same key as the add; otherwise the handler stays in the list
            // and keeps being raised.
            remove { this.Events.RemoveHandler(OrionMeProfilingPage.toggleCommunicaitonKey, value); }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.ToggleUnit"]/*'/>
        public event EventHandler ToggleUnit
        {
            // Handlers attached here run directly on the UI thread and receive the button as the
            // sender.
            add { this.btnToggleUnit.Click += value; }
            remove { this.btnToggleUnit.Click -= value; }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.ChangeInterval"]/*'/>
        public event EventHandler ChangeInterval
        {
            // Handlers stored under changeIntervalKey are raised by OnChangeIntervalClick when
            // btnChangeInterval is clicked.
            add { this.Events.AddHandler(OrionMeProfilingPage.changeIntervalKey, value); }
            remove { this.Events.RemoveHandler(OrionMeProfilingPage.changeIntervalKey, value); }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.ChangeReadResolution"]/*'/>
        public event EventHandler ChangeReadResolution
        {
            // As with ToggleUnit, handlers go straight onto btnReadResolution.Click. They
            // therefore run on the UI thread with the button as sender, and only while
            // ActionsEnabled keeps the button enabled.
            add { this.btnReadResolution.Click += value; }
            remove { this.btnReadResolution.Click -= value; }
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.Disposed"]/*'/>
        protected override void Dispose(bool disposing)
        {
            // components holds the two BindingSources, so they are disposed with the page. Child
            // controls are disposed by the base call.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.ClearEndpoint"]/*'/>
        public event EventHandler ClearEndpoint
        {
            // Handlers stored under clearEndpointKey are raised by OnClearEndpointClick. The
            // button sits in pDetails and is enabled by ActionsEnabled.
            add { this.Events.AddHandler(OrionMeProfilingPage.clearEndpointKey, value); }
            remove { this.Events.RemoveHandler(OrionMeProfilingPage.clearEndpointKey, value); }
        }

        #endregion

        #region METHODS

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.OnToggleCommunicationClick"]/*'/>
        private void OnToggleCommunicationClick(object sender, EventArgs e)
        {
            // The handlers are fetched under the same key that the ToggleCommunication accessors
            // use. Renaming the constant in only one place would leave the button raising nothing.
            this.Events.CallThreadedEvent(toggleCommunicaitonKey, sender, e);
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.OnChangeIntervalClick"]/*'/>
        private void OnChangeIntervalClick(object sender, EventArgs e)
        {
            // This follows the same pattern as the toggle handler: the sender passed on is
            // btnChangeInterval, and a mismatched key would leave ChangeInterval subscribers never
            // called.
            this.Events.CallThreadedEvent(changeIntervalKey, sender, e);
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.OnClearEndpointClick"]/*'/>
        private void OnClearEndpointClick(object sender, EventArgs e)
        {
            // The key must match the one used by the ClearEndpoint accessors.
            this.Events.CallThreadedEvent(clearEndpointKey, sender, e);
        }

        /// <include file='OrionMeProfilingPage.xml' path='//member[@name="OrionMeProfilingPage.OnlyAllowDigits"]/*'/>
        private void OnlyAllowDigits(object sender, KeyPressEventArgs e)
        {
            // Both comparisons test '\r', so Enter is the only key swallowed here. Other control
            // keys such as Backspace pass through, because the digit check below only runs for
            // non-control characters.
            e.Handled = e.KeyChar == '\r' || e.KeyChar == '\r';

            // Worked cases: '7' is not a control character and is a digit, so Handled ends false
            // and the key is typed. 'a' ends with Handled true and is dropped. Backspace is a
            // control character, so it skips this block and keeps the false set above.
            if (!char.IsControl(e.KeyChar))
            {
                // Overwrites the flag set above, so a printable character is accepted only when it
                // is a digit. Pasted text does not raise KeyPress and is not filtered here.
                e.Handled = !char.IsDigit(e.KeyChar);
            }
        }

        #endregion

        #region DESIGNER

        /// <summary>Creates and lays out the controls of the page.</summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OrionMeProfilingPage));
            this.txtSerialNumber = new TextBox();
            this.bsDataContext = new BindingSource(this.components);
            this.btnToggleCommunication = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label4 = new Label();
            this.lblSerialNumber = new Label();
            this.label6 = new Label();
            this.btnClearEndpoint = new Button();
            this.btnChangeInterval = new Button();
            this.lblDays = new Label();
            this.cbDays = new ComboBox();
            this.label8 = new Label();
            this.label10 = new Label();
            this.label11 = new Label();
            this.label12 = new Label();
            this.pDetails = new Panel();
            this.lblReadResolutionValue = new Label();
            this.btnReadResolution = new Button();
            this.pProgress = new Panel();
            this.lblProgressText = new Label();
            this.pbProgress = new ProgressBar();
            this.bsDaysDataSource = new BindingSource(this.components);
            this.btnToggleUnit = new Button();
            this.lblTechType = new Label();
            ((ISupportInitialize)this.bsDataContext).BeginInit();
            this.pDetails.SuspendLayout();
            this.pProgress.SuspendLayout();
            ((ISupportInitialize)this.bsDaysDataSource).BeginInit();
            this.SuspendLayout();
            //
            // txtSerialNumber
            //
            resources.ApplyResources(this.txtSerialNumber, "txtSerialNumber");
            this.txtSerialNumber.DataBindings.Add(new Binding("Text", this.bsDataContext, "SerialNumber", true, DataSourceUpdateMode.OnValidation));
            this.txtSerialNumber.DataBindings.Add(new Binding("ReadOnly", this.bsDataContext, "SerialNumberReadOnly", true, DataSourceUpdateMode.OnPropertyChanged));
            this.txtSerialNumber.Name = "txtSerialNumber";
            this.txtSerialNumber.KeyPress += new KeyPressEventHandler(this.OnlyAllowDigits);
            //
            // bsDataContext
            //
            this.bsDataContext.DataSource = typeof(OrionProfilingPageViewModel);
            //
            // btnToggleCommunication
            //
            resources.ApplyResources(this.btnToggleCommunication, "btnToggleCommunication");
            this.btnToggleCommunication.DataBindings.Add(new Binding("Text", this.bsDataContext, "ToggleCommunicationText", true, DataSourceUpdateMode.OnPropertyChanged));
            this.btnToggleCommunication.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ToggleCommunicationEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.btnToggleCommunication.Name = "btnToggleCommunication";
            this.btnToggleCommunication.Click += new EventHandler(this.OnToggleCommunicationClick);
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ValuesEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label1.Name = "label1";
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ValuesEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label2.Name = "label2";
            //
            // label4
            //
            resources.ApplyResources(this.label4, "label4");
            this.label4.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ValuesEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label4.Name = "label4";
            //
            // lblSerialNumber
            //
            resources.ApplyResources(this.lblSerialNumber, "lblSerialNumber");
            this.lblSerialNumber.Name = "lblSerialNumber";
            //
            // label6
            //
            resources.ApplyResources(this.label6, "label6");
            this.label6.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ValuesEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label6.Name = "label6";
            //
            // btnClearEndpoint
            //
            resources.ApplyResources(this.btnClearEndpoint, "btnClearEndpoint");
            this.btnClearEndpoint.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.btnClearEndpoint.Name = "btnClearEndpoint";
            this.btnClearEndpoint.Click += new EventHandler(this.OnClearEndpointClick);
            //
            // btnChangeInterval
            //
            resources.ApplyResources(this.btnChangeInterval, "btnChangeInterval");
            this.btnChangeInterval.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.btnChangeInterval.Name = "btnChangeInterval";
            this.btnChangeInterval.Click += new EventHandler(this.OnChangeIntervalClick);
            //
            // lblDays
            //
            resources.ApplyResources(this.lblDays, "lblDays");
            this.lblDays.Name = "lblDays";
            //
            // cbDays
            //
            resources.ApplyResources(this.cbDays, "cbDays");
            this.cbDays.DataBindings.Add(new Binding("SelectedValue", this.bsDataContext, "SelectedDays", true, DataSourceUpdateMode.OnValidation));
            this.cbDays.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.cbDays.Name = "cbDays";
            //
            // label8
            //
            resources.ApplyResources(this.label8, "label8");
            this.label8.DataBindings.Add(new Binding("Text", this.bsDataContext, "StatusText", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label8.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ValuesEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label8.Name = "label8";
            //
            // label10
            //
            resources.ApplyResources(this.label10, "label10");
            this.label10.DataBindings.Add(new Binding("Text", this.bsDataContext, "Quantity", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label10.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ValuesEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label10.Name = "label10";
            //
            // label11
            //
            resources.ApplyResources(this.label11, "label11");
            this.label11.DataBindings.Add(new Binding("Text", this.bsDataContext, "Interval", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label11.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ValuesEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label11.Name = "label11";
            //
            // label12
            //
            resources.ApplyResources(this.label12, "label12");
            this.label12.DataBindings.Add(new Binding("Text", this.bsDataContext, "OldestReading", true));
            this.label12.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ValuesEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.label12.Name = "label12";
            //
            // pDetails
            //
            resources.ApplyResources(this.pDetails, "pDetails");
            this.pDetails.Controls.Add(this.label1);
            this.pDetails.Controls.Add(this.label12);
            this.pDetails.Controls.Add(this.label2);
            this.pDetails.Controls.Add(this.label11);
            this.pDetails.Controls.Add(this.label10);
            this.pDetails.Controls.Add(this.label4);
            this.pDetails.Controls.Add(this.label6);
            this.pDetails.Controls.Add(this.label8);
            this.pDetails.Controls.Add(this.btnClearEndpoint);
            this.pDetails.Controls.Add(this.btnChangeInterval);
            this.pDetails.Name = "pDetails";
            //
            // lblReadResolutionValue
            //
            resources.ApplyResources(this.lblReadResolutionValue, "lblReadResolutionValue");
            this.lblReadResolutionValue.DataBindings.Add(new Binding("Text", this.bsDataContext, "ReadResolution", true, DataSourceUpdateMode.OnPropertyChanged));
            this.lblReadResolutionValue.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ValuesEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.lblReadResolutionValue.Name = "lblReadResolutionValue";
            //
            // btnReadResolution
            //
            resources.ApplyResources(this.btnReadResolution, "btnReadResolution");
            this.btnReadResolution.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.btnReadResolution.Name = "btnReadResolution";
            //
            // pProgress
            //
            resources.ApplyResources(this.pProgress, "pProgress");
            this.pProgress.Controls.Add(this.lblProgressText);
            this.pProgress.Controls.Add(this.pbProgress);
            this.pProgress.Name = "pProgress";
            //
            // lblProgressText
            //
            resources.ApplyResources(this.lblProgressText, "lblProgressText");
            this.lblProgressText.DataBindings.Add(new Binding("Text", this.bsDataContext, "ProgressText", true, DataSourceUpdateMode.OnPropertyChanged));
            this.lblProgressText.Name = "lblProgressText";
            //
            // pbProgress
            //
            resources.ApplyResources(this.pbProgress, "pbProgress");
            this.pbProgress.DataBindings.Add(new Binding("Value", this.bsDataContext, "Progress", true, DataSourceUpdateMode.OnPropertyChanged));
            this.pbProgress.DataBindings.Add(new Binding("Maximum", this.bsDataContext, "MaxProgress", true, DataSourceUpdateMode.OnPropertyChanged));
            this.pbProgress.Name = "pbProgress";
            //
            // btnToggleUnit
            //
            resources.ApplyResources(this.btnToggleUnit, "btnToggleUnit");
            this.btnToggleUnit.DataBindings.Add(new Binding("Text", this.bsDataContext, "UnitText", true, DataSourceUpdateMode.OnPropertyChanged));
            this.btnToggleUnit.DataBindings.Add(new Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            this.btnToggleUnit.Name = "btnToggleUnit";
            //
            // lblTechType
            //
            resources.ApplyResources(this.lblTechType, "lblTechType");
            this.lblTechType.DataBindings.Add(new Binding("Text", this.bsDataContext, "EndpointType", true, DataSourceUpdateMode.OnPropertyChanged));
            this.lblTechType.Name = "lblTechType";
            //
            // OrionMeProfilingPage
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblTechType);
            this.Controls.Add(this.btnToggleUnit);
            this.Controls.Add(this.lblSerialNumber);
            this.Controls.Add(this.btnToggleCommunication);
            this.Controls.Add(this.txtSerialNumber);
            this.Controls.Add(this.lblDays);
            this.Controls.Add(this.cbDays);
            this.Controls.Add(this.lblReadResolutionValue);
            this.Controls.Add(this.btnReadResolution);
            this.Controls.Add(this.pDetails);
            this.Controls.Add(this.pProgress);
            this.Name = "OrionMeProfilingPage";
            ((ISupportInitialize)this.bsDataContext).EndInit();
            this.pDetails.ResumeLayout(false);
            this.pProgress.ResumeLayout(false);
            ((ISupportInitialize)this.bsDaysDataSource).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }

    #endregion
}
