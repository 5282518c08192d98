using System.Linq;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Orion;

// ReSharper disable CheckNamespace
namespace CalvaVo.FieldSoftware.RouteReading.Persistance
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// A firmware version column for the database.
    /// </summary>
    public class FirmwareVersionDatabaseColumn : BlobDatabaseColumn<Service>
    {
        /// <summary>
        /// Initializes a new instance of the FirmwareVersionDatabaseColumn class.
        /// </summary>
        public FirmwareVersionDatabaseColumn()
            : base("FirmwareVersion", 3)
        {
            Get = GetFirmwareVersion;
            Set = SetFirmwareVersion;
        }

        /// <summary>
        /// Extracts the FirmwareVersion from the Service.
        /// </summary>
        /// <param name="service">The service object being stored in memory.</param>
        private byte[] GetFirmwareVersion(Service service)
        {
            // A missing firmware version is stored as null.
            if (service.FirmwareVersion != null)
            {
                return service.FirmwareVersion.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Updates the FirmwareVersion in the Service.
        /// </summary>
        /// <param name="service">The service object being stored in memory.</param>
        /// <param name="data">The value to copy into the Service object.</param>
        private void SetFirmwareVersion(Service service, byte[] data)
        {
            // A new FirmwareVersion is always built from the stored bytes, including when they are
            // null.
            service.FirmwareVersion = new FirmwareVersion(data);
        }
    }
}
