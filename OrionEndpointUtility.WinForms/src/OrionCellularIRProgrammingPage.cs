/*
 * Programming page for an Orion cellular endpoint over IR. Its labels and reading control are
 * bound to a view model through bsDataContext, and button clicks reach listeners as the page's
 * events. Two timers drive the magnet icons. After two minutes with no call to ResetSwipeTimer,
 * the red icon appears and the two icons then swap every second, until ResetSwipeTimer hides them
 * both and starts the two-minute wait again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View {
	public class OrionCellularIRProgrammingPage : BaseUserControl, IOrionCellualrIRProgrammingPage {

		#region Construction and Destruction
		public OrionCellularIRProgrammingPage() {
			InitializeComponent();

			// Binds the page's own ResetVisible property to the view model one way, so the model
			// decides whether the reset button is shown.
			DataBindings.Add("ResetVisible", bsDataContext, "ResetVisible", true, DataSourceUpdateMode.Never);

			// The timers are added to the container here so that Dispose also disposes them.
			components.Add(timerMagnetIcons, "timerMagnetIcons");
			timerMagnetIcons.Interval = 1000;
			timerMagnetIcons.Tick += OnTimerMagnetIconsTick;

			components.Add(timerSwipe, "timerSwipe");
			// 120000 ms is the two-minute wait before the magnet icons start.
			timerSwipe.Interval = 120000;
			timerSwipe.Tick += OnTimerSwipeTick;
			// Starts the two-minute wait as soon as the page is built.
			ResetSwipeTimer();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) 
				components.Dispose();

			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// bsDataContext starts with the view model type as its source, so the bindings below can
		/// resolve property names before a model is assigned. Most bindings use
		/// DataSourceUpdateMode.Never and only show model values; orcReading's RawReading writes
		/// back to Reading each time it changes.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrionCellularIRProgrammingPage));
			this.lblSerialNumber = new System.Windows.Forms.Label();
			this.lblSerialNumberValue = new System.Windows.Forms.Label();
			this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
			this.btnRead = new System.Windows.Forms.Button();
			this.lblReading = new System.Windows.Forms.Label();
			this.lblStatusValue = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.lblNetworkTypeValue = new System.Windows.Forms.Label();
			this.lblNetworkType = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lblLastCallIn = new System.Windows.Forms.Label();
			this.btnForceRead = new System.Windows.Forms.Button();
			this.btnViewIndicators = new System.Windows.Forms.Button();
			this.lblFirmwareVersionValue = new System.Windows.Forms.Label();
			this.lblHardwareVersion = new System.Windows.Forms.Label();
			this.lblEncoderReadValue = new System.Windows.Forms.Label();
			this.lblEncoderRead = new System.Windows.Forms.Label();
			this.timerMagnetIcons = new System.Windows.Forms.Timer();
			this.pbRedMagnet = new System.Windows.Forms.PictureBox();
			this.pbYellowMagnet = new System.Windows.Forms.PictureBox();
			this.timerSwipe = new System.Windows.Forms.Timer();
			this.lblHardwareVersionValue = new System.Windows.Forms.Label();
			this.lblFrimwareVersion = new System.Windows.Forms.Label();
			this.btnPing = new System.Windows.Forms.Button();
			this.btnModemInfo = new System.Windows.Forms.Button();
			this.btnMode = new System.Windows.Forms.Button();
			this.lblMode = new System.Windows.Forms.Label();
			this.orcReading = new CalvaVo.FieldSoftware.OrionEndpointUtility.View.OrionReadingControl();
			this.btnReset = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
			this.SuspendLayout();
			// 
			// lblSerialNumber
			// 
			resources.ApplyResources(this.lblSerialNumber, "lblSerialNumber");
			this.lblSerialNumber.Name = "lblSerialNumber";
			// 
			// lblSerialNumberValue
			// 
			resources.ApplyResources(this.lblSerialNumberValue, "lblSerialNumberValue");
			this.lblSerialNumberValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "SerialNumber", true));
			this.lblSerialNumberValue.Name = "lblSerialNumberValue";
			// 
			// bsDataContext
			// 
			this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionCellularIRProgrammingViewModel);
			// 
			// btnRead
			// 
			resources.ApplyResources(this.btnRead, "btnRead");
			this.btnRead.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ReadEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.btnRead.Name = "btnRead";
			this.btnRead.Click += new System.EventHandler(this.OnReadClick);
			// 
			// lblReading
			// 
			resources.ApplyResources(this.lblReading, "lblReading");
			this.lblReading.Name = "lblReading";
			// 
			// lblStatusValue
			// 
			resources.ApplyResources(this.lblStatusValue, "lblStatusValue");
			this.lblStatusValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Status", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.lblStatusValue.Name = "lblStatusValue";
			// 
			// lblStatus
			// 
			resources.ApplyResources(this.lblStatus, "lblStatus");
			this.lblStatus.Name = "lblStatus";
			// 
			// lblNetworkTypeValue
			// 
			resources.ApplyResources(this.lblNetworkTypeValue, "lblNetworkTypeValue");
			this.lblNetworkTypeValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "NetworkType", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.lblNetworkTypeValue.Name = "lblNetworkTypeValue";
			// 
			// lblNetworkType
			// 
			resources.ApplyResources(this.lblNetworkType, "lblNetworkType");
			this.lblNetworkType.Name = "lblNetworkType";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "LastCallIn", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.label1.Name = "label1";
			// 
			// lblLastCallIn
			// 
			resources.ApplyResources(this.lblLastCallIn, "lblLastCallIn");
			this.lblLastCallIn.Name = "lblLastCallIn";
			// 
			// btnForceRead
			// 
			resources.ApplyResources(this.btnForceRead, "btnForceRead");
			this.btnForceRead.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.btnForceRead.Name = "btnForceRead";
			this.btnForceRead.Click += new System.EventHandler(this.OnForceReadClick);
			// 
			// btnViewIndicators
			// 
			resources.ApplyResources(this.btnViewIndicators, "btnViewIndicators");
			this.btnViewIndicators.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.btnViewIndicators.Name = "btnViewIndicators";
			// 
			// lblFirmwareVersionValue
			// 
			resources.ApplyResources(this.lblFirmwareVersionValue, "lblFirmwareVersionValue");
			this.lblFirmwareVersionValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "FirmwareVersion", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.lblFirmwareVersionValue.Name = "lblFirmwareVersionValue";
			// 
			// lblHardwareVersion
			// 
			resources.ApplyResources(this.lblHardwareVersion, "lblHardwareVersion");
			this.lblHardwareVersion.Name = "lblHardwareVersion";
			// 
			// lblEncoderReadValue
			// 
			resources.ApplyResources(this.lblEncoderReadValue, "lblEncoderReadValue");
			this.lblEncoderReadValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "LastEncoderRead", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.lblEncoderReadValue.Name = "lblEncoderReadValue";
			// 
			// lblEncoderRead
			// 
			resources.ApplyResources(this.lblEncoderRead, "lblEncoderRead");
			this.lblEncoderRead.Name = "lblEncoderRead";
			// 
			// pbRedMagnet
			// 
			resources.ApplyResources(this.pbRedMagnet, "pbRedMagnet");
			this.pbRedMagnet.Name = "pbRedMagnet";
			// 
			// pbYellowMagnet
			// 
			resources.ApplyResources(this.pbYellowMagnet, "pbYellowMagnet");
			this.pbYellowMagnet.Name = "pbYellowMagnet";
			// 
			// lblHardwareVersionValue
			// 
			resources.ApplyResources(this.lblHardwareVersionValue, "lblHardwareVersionValue");
			this.lblHardwareVersionValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "HardwareVersion", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.lblHardwareVersionValue.Name = "lblHardwareVersionValue";
			// 
			// lblFrimwareVersion
			// 
			resources.ApplyResources(this.lblFrimwareVersion, "lblFrimwareVersion");
			this.lblFrimwareVersion.Name = "lblFrimwareVersion";
			// 
			// btnPing
			// 
			resources.ApplyResources(this.btnPing, "btnPing");
			this.btnPing.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.btnPing.Name = "btnPing";
			// 
			// btnModemInfo
			// 
			resources.ApplyResources(this.btnModemInfo, "btnModemInfo");
			this.btnModemInfo.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.btnModemInfo.Name = "btnModemInfo";
			// 
			// btnMode
			// 
			resources.ApplyResources(this.btnMode, "btnMode");
			this.btnMode.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.btnMode.Name = "btnMode";
			this.btnMode.Click += new System.EventHandler(this.OnChangeModeClick);
			// 
			// lblMode
			// 
			resources.ApplyResources(this.lblMode, "lblMode");
			this.lblMode.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "OperatingMode", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.lblMode.Name = "lblMode";
			// 
			// orcReading
			// 
			resources.ApplyResources(this.orcReading, "orcReading");
			this.orcReading.BackColor = System.Drawing.SystemColors.ControlLight;
			this.orcReading.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bsDataContext, "ActionsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.orcReading.DataBindings.Add(new System.Windows.Forms.Binding("PressureFactor", this.bsDataContext, "PressureFactor", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.orcReading.DataBindings.Add(new System.Windows.Forms.Binding("RawReading", this.bsDataContext, "Reading", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.orcReading.DataBindings.Add(new System.Windows.Forms.Binding("ReadDigitsAllowed", this.bsDataContext, "ReadingDigits", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.orcReading.DataBindings.Add(new System.Windows.Forms.Binding("ReadOnly", this.bsDataContext, "ReadingReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.orcReading.DataBindings.Add(new System.Windows.Forms.Binding("SubCountDigits", this.bsDataContext, "ReadingSubCounts", true));
			this.orcReading.InputBackColor = System.Drawing.SystemColors.Control;
			this.orcReading.Name = "orcReading";
			this.orcReading.PressureFactor = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.orcReading.ReadDigitsAllowed = 12;
			this.orcReading.ReadOnly = false;
			this.orcReading.SubCountDigits = 0;
			// 
			// btnReset
			// 
			resources.ApplyResources(this.btnReset, "btnReset");
			this.btnReset.Name = "btnReset";
			this.btnReset.Click += new System.EventHandler(this.OnResetClick);
			// 
			// OrionCellularIRProgrammingPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.lblMode);
			this.Controls.Add(this.btnMode);
			this.Controls.Add(this.btnModemInfo);
			this.Controls.Add(this.btnPing);
			this.Controls.Add(this.lblHardwareVersionValue);
			this.Controls.Add(this.lblFrimwareVersion);
			this.Controls.Add(this.pbYellowMagnet);
			this.Controls.Add(this.pbRedMagnet);
			this.Controls.Add(this.orcReading);
			this.Controls.Add(this.lblEncoderReadValue);
			this.Controls.Add(this.lblEncoderRead);
			this.Controls.Add(this.lblFirmwareVersionValue);
			this.Controls.Add(this.lblHardwareVersion);
			this.Controls.Add(this.btnViewIndicators);
			this.Controls.Add(this.btnForceRead);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblLastCallIn);
			this.Controls.Add(this.lblNetworkTypeValue);
			this.Controls.Add(this.lblNetworkType);
			this.Controls.Add(this.lblStatusValue);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.lblReading);
			this.Controls.Add(this.btnRead);
			this.Controls.Add(this.lblSerialNumberValue);
			this.Controls.Add(this.lblSerialNumber);
			this.Name = "OrionCellularIRProgrammingPage";
			((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region Private Instance Fields
		/// <summary>
		/// These are keys into the inherited Events list for the four events whose handlers are
		/// stored there; the other three events attach straight to a button's Click.
		/// </summary>
		private const string changeModeKey = "OrionCellularIRProgrammingPage.ChangeMode";
		private const string readKey = "OrionCellularIRProgrammingPage.Read";
		private const string resetKey = "OrionCellularIRProgrammingPage.Reset";
		private const string forceReadKey = "OrionCellularIRProgrammingPage.ForceRead";
		private IContainer components;
		private System.Windows.Forms.Label lblSerialNumber;
		private System.Windows.Forms.Label lblSerialNumberValue;
		private System.Windows.Forms.Button btnRead;
		private System.Windows.Forms.Label lblReading;
		private System.Windows.Forms.Label lblStatusValue;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblNetworkTypeValue;
		private System.Windows.Forms.Label lblNetworkType;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblLastCallIn;
		private System.Windows.Forms.Button btnForceRead;
		private System.Windows.Forms.Button btnViewIndicators;
		private System.Windows.Forms.BindingSource bsDataContext;
		private System.Windows.Forms.Label lblFirmwareVersionValue;
		private System.Windows.Forms.Label lblHardwareVersion;
		private System.Windows.Forms.Label lblEncoderReadValue;
		private System.Windows.Forms.Label lblEncoderRead;
		private CalvaVo.FieldSoftware.OrionEndpointUtility.View.OrionReadingControl orcReading;
		private System.Windows.Forms.Timer timerMagnetIcons;
		private System.Windows.Forms.PictureBox pbRedMagnet;
		private System.Windows.Forms.PictureBox pbYellowMagnet;
		private System.Windows.Forms.Timer timerSwipe;
		private System.Windows.Forms.Label lblHardwareVersionValue;
		private System.Windows.Forms.Label lblFrimwareVersion;
		private System.Windows.Forms.Button btnPing;
		private System.Windows.Forms.Button btnModemInfo;
		private System.Windows.Forms.Button btnMode;
		private System.Windows.Forms.Label lblMode;
		private System.Windows.Forms.Button btnReset;
		#endregion

		#region IOrionCellularIRProgrammingPage Implementation
		public event EventHandler ChangeMode {
			add { Events.AddHandler(changeModeKey, value); }
			remove { Events.RemoveHandler(changeModeKey, value); }
		}
		
		public event EventHandler ForceRead {
			add { Events.AddHandler(forceReadKey, value); }
			remove { Events.RemoveHandler(forceReadKey, value); }
		}

		public event EventHandler Read {
			add { Events.AddHandler(readKey, value); }
			remove { Events.RemoveHandler(readKey, value); }
		}

		public event EventHandler Reset {
			add { Events.AddHandler(resetKey, value); }
			remove { Events.RemoveHandler(resetKey, value); }
		}

		/// <summary>
		/// Handlers go directly onto the button's Click and receive the button as the sender.
		/// </summary>
		public event EventHandler StartPing {
			add { btnPing.Click += value; }
			remove { btnPing.Click -= value; }
		}
	
		public event EventHandler ViewIndicators {
			add { btnViewIndicators.Click += value; }
			remove { btnViewIndicators.Click -= value; }
		}

		public event EventHandler ViewModemProperties {
			add { btnModemInfo.Click += value; }
			remove { btnModemInfo.Click -= value; }
		}

		/// <summary>
		/// Write-only. Assigning a model replaces the BindingSource's list, which refreshes every
		/// binding set up in InitializeComponent.
		/// </summary>
		public object DataContext {
			set { bsDataContext.DataSource = value; }
		}

		public bool ResetVisible {
			get {
				return btnReset.Visible;
			}
			set {
				btnReset.Visible = value;
			}
		}

		/// <summary>
		/// Stops the one-second swapping, hides both icons and enables the two-minute timer, all
		/// run through InvokeIfRequired.
		/// </summary>
		public void ResetSwipeTimer() {
			InvokeIfRequired(delegate() {
				timerMagnetIcons.Enabled = false;
				pbRedMagnet.Visible = false;
				pbYellowMagnet.Visible = false;
				timerSwipe.Enabled = true;
			});
		}

		/// <summary>
		/// Sets Enabled directly, apart from its ReadEnabled binding, and then gives the button
		/// focus.
		/// </summary>
		public void SetReadButtonFocus() {
			InvokeIfRequired(delegate() {
				btnRead.Enabled = true;
				btnRead.Focus();
			});
		}

		#endregion

		#region Private Instance Methods
		/// <summary>
		/// Each click handler passes the button and the event arguments to the handlers stored
		/// under its key, through CallThreadedEvent.
		/// </summary>
		private void OnChangeModeClick(object sender, System.EventArgs e) {
			Events.CallThreadedEvent(changeModeKey, sender, e);
		}

		private void OnForceReadClick(object sender, System.EventArgs e) {
			Events.CallThreadedEvent(forceReadKey, sender, e);
		}

		private void OnReadClick(object sender, System.EventArgs e) {
			Events.CallThreadedEvent(readKey, sender, e);
		}

		private void OnResetClick(object sender, System.EventArgs e) {
			Events.CallThreadedEvent(resetKey, sender, e);
		}

		/// <summary>
		/// Fires after the two-minute wait: it shows the red icon, starts the one-second swapping
		/// and turns itself off until ResetSwipeTimer enables it again.
		/// </summary>
		private void OnTimerSwipeTick(object sender, System.EventArgs e) {
			InvokeIfRequired(() => {
				timerMagnetIcons.Enabled = true;
				pbRedMagnet.Visible = true;
				timerMagnetIcons.Enabled = true;
				timerSwipe.Enabled = false;
			});
		}

		/// <summary>
		/// Ticks that arrive after disposal return at once and touch no controls.
		/// </summary>
		private void OnTimerMagnetIconsTick(object sender, System.EventArgs e) {
			if (IsDisposed)
				return;

			// Copies yellow's visibility to red and then gives yellow the opposite, so the icons
			// swap each tick: red shown with yellow hidden becomes red hidden with yellow shown,
			// and the next tick swaps them back.
			bool showRedMagnet = pbRedMagnet.Visible = pbYellowMagnet.Visible;
			pbYellowMagnet.Visible = !showRedMagnet;
		}
		#endregion
	}
}
