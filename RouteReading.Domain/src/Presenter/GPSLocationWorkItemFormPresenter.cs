/*
 * Drives a work item form that records a service's GPS position, either from a GPS device taken
 * from the cache or typed in by hand. Display must run first because it builds the view model that
 * every event handler reads. Capturing connects to the device or falls back to manual entry, and
 * location events then fill in the coordinates. Storing validates the coordinates, writes them and
 * the capture method to the Service record, and locks the form. DisposeManaged unhooks every
 * subscription made here.
 */
using System.ComponentModel;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Presenter;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class GPSLocationWorkItemFormPresenter : BasePresenter, CalvaVo.FieldSoftware.RouteReading.Presenter.IWorkItemResultDisplay
    {
        public GPSLocationWorkItemFormPresenter(IGPSLocationWorkItemForm view, Cache<CacheKey, object> cache, IRouteReadingDataService dataService, ITextDialogDisplayer textDialogDisplayer)
        {
            this.view = view;
            this.cache = cache;
            this.dataService = dataService;
            this.textDialogDisplayer = textDialogDisplayer;
            view.CaptureGps += OnCaptureGps;
            view.StoreGps += OnStoreGps;
        }

        /// <summary>
        /// Any exception from the cache is shown in an error dialog and leaves gpsCommunications
        /// unchanged. On a first attempt it therefore stays null, and the form switches to manual
        /// entry.
        /// </summary>
        private void ConnectGps()
        {
            //connect to gps device
            try
            {
                gpsCommunications = cache.Get<IGpsCommunication>();
            }
            catch (System.Exception ex)
            {
                textDialogDisplayer.ShowOn(view, string.Format(Resources.Connect_GPS_Error_Message, System.Environment.NewLine, ex.Message, ex.StackTrace), Resources.Error_Encountered);
            }
            
            if (gpsCommunications != null)
            {
                // The status stays at acquiring until the first location event arrives.
                gpsCommunications.LocationChanged += OnGpsLocationChanged;
                model.CaptureStatus = Resources.Acquiring_Position;
            }
            else
            {
                model.CaptureStatus = Resources.Manual_Entry;
                model.ManualEntryEnabled = true;
            }
           
        }

        private void OnCaptureGps(object sender, System.EventArgs e)
        {
            ConnectGps();
            model.CaptureGpsVisible = false;
            model.StoreGpsVisible = true;
        }

        private void OnGpsLocationChanged(object sender, FieldSoftware.EventArgs<GpsLocation> e)
        {
            // Device fixes are ignored while manual entry is on, so they cannot overwrite typed
            // values.
            if (!model.ManualEntryEnabled)
            {
                model.CaptureStatus = Resources.Position_Captured;
                model.Latitude = e.Value.Latitude.ToString();
                model.Longitude = e.Value.Longitude.ToString();
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Toggling manual entry before a position is stored clears the coordinates and resets
            // the status.
            if (e.PropertyName == "ManualEntryEnabled" && !model.IsCaptured)
            {
                model.Latitude = string.Empty;
                model.Longitude = string.Empty;
                model.CaptureStatus = model.ManualEntryEnabled ? Resources.Manual_Entry : Resources.Acquiring_Position;
                // Switching back to GPS connects only if no device was obtained earlier, which
                // avoids subscribing to LocationChanged twice.
                if (!model.ManualEntryEnabled && gpsCommunications == null) 
                { 
                    ConnectGps(); 
                }
            }
        }

        private void OnStoreGps(object sender, System.EventArgs e)
        {
            var lat = model.Latitude.ToDouble();
            var lon = model.Longitude.ToDouble();
            // Example: latitude 91.5 fails the -90..90 check and its box turns red, while
            // longitude -120 passes the -180..180 check and keeps the window color. Nothing is
            // stored unless both pass.
            var latValid = lat.HasValue && lat <= 90.0 && lat >= -90.0; //industry standard
            model.LatitudeColor = latValid ? System.Drawing.SystemColors.Window : System.Drawing.Color.Red;
            var lonValid = lon.HasValue && lon <= 180.0 && lon >= -180.0; //industry standard
            model.LongitudeColor = lonValid ? System.Drawing.SystemColors.Window : System.Drawing.Color.Red;

            if(latValid && lonValid)
            {
                var service = model.CurrentService;
                service.CapturedLatitude = lat;
                service.CapturedLongitude = lon;
                service.GpsCaptureMethod = model.ManualEntryEnabled ? "Manual" : "Handheld";
                // Persists the three fields by column name on this service's Id in the Service
                // table.
                dataService.ExecuteUpdate("Service", service.Id, new System.Collections.Generic.KeyValuePair<string, object>("CapturedLatitude", service.CapturedLatitude), new System.Collections.Generic.KeyValuePair<string, object>("CapturedLongitude", service.CapturedLongitude), new System.Collections.Generic.KeyValuePair<string, object>("GpsCaptureMethod", service.GpsCaptureMethod));
                // IsCaptured is set before ManualEntryEnabled is cleared. If that change raises
                // PropertyChanged, OnModelPropertyChanged then skips clearing the coordinates and
                // reconnecting.
                model.IsCaptured = true;
                model.CaptureStatus = service.GpsCaptureMethod;
                model.StoreGpsVisible = false;
                model.ManualEntryEnabled = false;
                model.CaptureGpsVisible = false;
                // The parsed numbers are written back in double form, so trailing zeros such as
                // those in 45.50 are dropped.
                model.Latitude = lat.ToString();
                model.Longitude = lon.ToString();
            }
        }

        public void Display(IWorkItemsForm view, Service service, WorkItemViewModel viewmodel)
        {
            // A new model is built on each call and bound as the view's DataContext before the
            // view is shown.
            model = new GPSLocationWorkitemFormViewModel(service);
            model.Title = viewmodel.Title;
            model.PropertyChanged += OnModelPropertyChanged;          
            model.Synchronizer = this.view;
            this.view.DataContext = model;
            this.view.Display();
        }

        /// <summary>
        /// Releases the device event first, then the model's subscription and synchronizer, then
        /// the view's events and the view itself. Each is nulled, so a second call does nothing.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (gpsCommunications != null)
            {
                gpsCommunications.LocationChanged -= OnGpsLocationChanged;
                gpsCommunications = null;
            }
            if (model != null)
            {
                model.PropertyChanged -= OnModelPropertyChanged;
                model.Synchronizer = NullSynchronizer.Instance;
                model = null;
            }

            if (view != null)
            {
                view.CaptureGps -= OnCaptureGps;
                view.StoreGps -= OnStoreGps;
                view.SafeDispose();
                view = null;
            }
        }

        private Cache<CacheKey, object> cache;
        private IGPSLocationWorkItemForm view;
        private IRouteReadingDataService dataService;
        private ITextDialogDisplayer textDialogDisplayer;
        private GPSLocationWorkitemFormViewModel model;
        private IGpsCommunication gpsCommunications;
    }
}
