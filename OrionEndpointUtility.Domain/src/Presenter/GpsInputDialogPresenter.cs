/*
 * Drives a GPS capture dialog and sends the chosen coordinates to an endpoint. The constructor
 * binds a view model to the view and tries to connect the GPS device. If that works, it listens
 * for location fixes; if not, it puts the model into manual entry. Fixes fill the coordinates
 * until the user locks them in or switches to manual, and changing ManualEntry clears any lock.
 * Program checks the coordinate ranges, then writes the location through the IR device manager.
 * Display returns whatever coordinates the model holds once the view's Display call returns.
 */
using System.ComponentModel;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter {
	public class GpsInputDialogPresenter : BasePresenter {
		#region Fields

		public GpsInputDialogPresenter(IGpsInputDialog view, IDeviceManager gpsDeviceManager, IDeviceManager irDeviceManager, ITextDialogDisplayer textDialogDisplayer) {
			this.view = view;
			this.gpsDeviceManager = gpsDeviceManager;
			this.irDeviceManager = irDeviceManager;
			this.textDialogDisplayer = textDialogDisplayer;

			view.ChangeCulture(Resources.Culture);

			this.model = new GpsInputDialogViewModel();
			this.model.Title = Resources.Capture_GPS;
			// The view acts as the model's synchronizer; DisposeManaged swaps it for
			// NullSynchronizer so the model no longer points at the disposed view.
			this.model.Synchronizer = this.view;

			view.DataContext = this.model;

			if (gpsDeviceManager.TryConnecting(Resources.Device_Type_GPS,  textDialogDisplayer, view)) {
				model.StatusText = Resources.Acquiring_GPS;

				// The subscription below dereferences gpsCommunications, so it relies on this
				// delegate having assigned it by the time Execute returns.
				gpsDeviceManager.Execute(new DeviceCommand<IGpsCommunication>(coms => {
					gpsCommunications = coms;
				}));

				gpsCommunications.LocationChanged += OnLocationChanged;
			}
			else {
				// Without a GPS device the dialog starts in manual mode: Lock In is off, and
				// editing and programming are on from the start.
				model.StatusText = Resources.Manual_Entry_Required;
				model.LockInEnabled = false;
				model.ManualEntry = true;
				model.EditEnabled = true;
				model.ProgramEnabled = true;
			}

			// These handlers are attached only after the initial state is set, so the ManualEntry
			// assignment above does not raise OnModelPropertyChanged.
			this.model.PropertyChanged += OnModelPropertyChanged;
			view.LockIn += OnLockIn;
			view.Program += OnProgram;
		}

		#endregion

		#region Methods

		public GPSCoordinates Display() {
			view.Display();

			// A missing coordinate gives null; no range check happens here, only in OnProgram.
			if (model.Latitude == null || model.Longitude == null) {
				return null;
			}

			return new GPSCoordinates(model.Latitude, model.Longitude);
		}

		#endregion

		#region Event Handlers

		private void OnLocationChanged(object sender, EventArgs<GpsLocation> e) {
			// Fixes overwrite the coordinates only in GPS mode and before lock-in, so after
			// OnLockIn later fixes are ignored.
			if( !model.ManualEntry && !model.ValueLockedIn) {
				model.Latitude = e.Value.Latitude;
				model.Longitude = e.Value.Longitude;
				model.LockInEnabled = true;
				model.StatusText = Resources.GPS_Acquired;
				model.ProgramEnabled = true;
			}
		}

		private void OnLockIn(object sender, System.EventArgs e) {
			model.ValueLockedIn = true;
			model.LockInEnabled = false;
			model.StatusText = Resources.GPS_Locked_In;
		}

		/// <summary>
		/// Changing ManualEntry either way drops any lock and disables Lock In. When it is turned
		/// off, Program stays disabled until the next fix re-enables it in OnLocationChanged.
		/// </summary>
		private void OnModelPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ManualEntry") {
				model.EditEnabled = model.ManualEntry;
				model.ProgramEnabled = model.ManualEntry;
				model.LockInEnabled = false;
				model.ValueLockedIn = false;
			}
		}

		private void OnProgram(object sender, System.EventArgs e) {
			// Bounds are inclusive: longitude 180 and latitude -90 pass, while longitude 200 falls
			// through to the error message.
			if (model.Longitude != null && model.Latitude != null && 
			    (model.Longitude >= -180 && model.Longitude <= 180) &&
			    (model.Latitude >= -90 && model.Latitude <= 90)) {
				// The view closes only on an Ok response; any other response throws inside the
				// command, leaving the dialog open.
				irDeviceManager.Execute(textDialogDisplayer, view, new OrionMEIRCommand((coms) => {

					if( coms.SetLocation(new GPSCoordinates (model.Latitude, model.Longitude)) == SetResponse.Ok) {
						view.Close();
					}
					else {
						throw new System.ApplicationException( Resources.Endpoint_refused_to_execute_command);
					}
				}));
			} else {
				textDialogDisplayer.ShowOn (view, Resources.Invalid_GPS_corridinates_entry__Longitude_must_have_a_value_between__180_and_180__Latitude_must_have_a_value_between__90_and_90_, Resources.Invalid_GPS_Coordinates, TextDialogButtons.Ok);
			}
		}

		#endregion

		/// <summary>
		/// View events are unhooked before the view is disposed, and the GPS LocationChanged
		/// handler is removed so later fixes no longer reach this presenter.
		/// </summary>
		protected override void DisposeManaged() {
			if( this.view != null) {
				this.view.LockIn -= OnLockIn;
				this.view.Program -= OnProgram;
				this.view.SafeDispose();
				this.view = null;
			}

			if( this.model != null) {
				this.model.PropertyChanged -= OnModelPropertyChanged;
				this.model.Synchronizer = NullSynchronizer.Instance;
				this.model = null;
			}

			if( this.gpsCommunications != null) {
				this.gpsCommunications.LocationChanged -= OnLocationChanged;
				this.gpsCommunications = null;
			}
		}

		#region Variables

		private IGpsInputDialog view;
		private IDeviceManager gpsDeviceManager;
		private IDeviceManager irDeviceManager;
		private ITextDialogDisplayer textDialogDisplayer;
		private IGpsCommunication gpsCommunications;
		private GpsInputDialogViewModel model;

		#endregion
	}
}
