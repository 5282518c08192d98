/*
 * Holds the bindable state of a form that shows or captures the GPS position of one service. The
 * constructor reads the service's stored latitude and longitude once to decide whether the capture
 * control is visible. When both coordinates are present, it also copies them into the text fields.
 * All properties except IsCaptured write through the inherited Set helper, so a presenter changes
 * form state only through these setters. Fields the constructor leaves alone, such as the colors,
 * title, manual-entry and store flags, keep their defaults (Color.Empty, null, false) until
 * something assigns them.
 */
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using System.Drawing;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class GPSLocationWorkitemFormViewModel : SynchronizedBaseEntity
    {
        private bool captureGpsVisible;
        private string captureStatus;
        private Service currentService;
        private string latitude;
        private Color latitudeColor;
        private string longitude;
        private Color longitudeColor;
        private bool manualEntryEnabled;
        private bool storeGpsVisible;
        private string title;

        public GPSLocationWorkitemFormViewModel(Service service)
        {
            currentService = service;
            // Capture stays offered if either coordinate is missing. For example, a latitude with
            // no longitude gives true, and neither text field is filled, so Latitude and Longitude
            // remain null.
            captureGpsVisible = !service.CapturedLatitude.HasValue || !service.CapturedLongitude.HasValue;

            if (!captureGpsVisible)
            {
                // Each coordinate is read only when both have values, so ToString here never
                // yields an empty string from a null nullable.
                latitude = service.CapturedLatitude.ToString();
                longitude = service.CapturedLongitude.ToString();
            }
            // The status starts out as the service's recorded capture method rather than a fixed
            // message.
            captureStatus = service.GpsCaptureMethod;
        }

        public bool CaptureGpsVisible
        {
            get { return captureGpsVisible; }
            set { Set(ref captureGpsVisible, value); }
        }

        public string CaptureStatus
        {
            get { return captureStatus; }
            set { Set(ref captureStatus, value); }
        }

        public Service CurrentService
        {
            get { return currentService; }
            set { Set(ref currentService, value); }
        }

        /// <summary>
        /// A plain auto-property, so unlike the other properties it does not go through Set.
        /// </summary>
        public bool IsCaptured
        {
            get;
            set;
        }

        public string Latitude
        {
            get { return latitude; }
            set { Set(ref latitude, value); }
        }

        public Color LatitudeColor
        {
            get { return latitudeColor; }
            set { Set(ref latitudeColor, value); }
        }

        public string Longitude
        {
            get { return longitude; }
            set { Set(ref longitude, value); }
        }

        public Color LongitudeColor
        {
            get { return longitudeColor; }
            set { Set(ref longitudeColor, value); }
        }

        public bool ManualEntryEnabled
        {
            get { return manualEntryEnabled; }
            set { Set(ref manualEntryEnabled, value); }
        }

        public bool StoreGpsVisible
        {
            get { return storeGpsVisible; }
            set { Set(ref storeGpsVisible, value); }
        }

        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }
    }
}
