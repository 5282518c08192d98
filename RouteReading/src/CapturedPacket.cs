using System.Collections.Generic;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// A reading or answer a device delivered, for the service its technology and serial number
    /// find; UpdateService applies it to that service and the database, and tells whether it did.
    /// </summary>
    public abstract class CapturedPacket
    {
        protected IEnumerable<GasDriveCircle> gasDriveCircles;
        protected RouteReadingSettings settings;

        protected CapturedPacket(IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
        {
            this.gasDriveCircles = gasDriveCircles;
            this.settings = settings;
        }

        public AmrTechnologyType Technology { get; protected set; }

        public string SerialNumber { get; protected set; }

        public virtual bool UpdateService(Service service, IRouteReadingDataService dataService)
        {
            return false;
        }
    }
}
