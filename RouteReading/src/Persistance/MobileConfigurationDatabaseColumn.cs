using System.Linq;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Orion;

// ReSharper disable CheckNamespace
namespace CalvaVo.FieldSoftware.RouteReading.Persistance
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// A mobile configuration column for the database.
    /// </summary>
    public class MobileConfigurationDatabaseColumn : BlobDatabaseColumn<Service>
    {
        /// <summary>
        /// Initializes a new instance of the MobileConfigurationDatabaseColumn class.
        /// </summary>
        public MobileConfigurationDatabaseColumn()
            : base("MobileConfiguration", 10)
        {
            Get = GetMobileConfiguration;
            Set = SetMobileConfiguration;
        }

        /// <summary>
        /// Extracts the MobileConfiguration from the Service.
        /// </summary>
        /// <param name="service">The service object being stored in memory.</param>
        private byte[] GetMobileConfiguration(Service service)
        {
            // A missing configuration is stored as null.
            if (service.MobileConfiguration != null)
            {
                return service.MobileConfiguration.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Updates the MobileConfiguration in the Service.
        /// </summary>
        /// <param name="service">The service object being stored in memory.</param>
        /// <param name="data">The value to copy into the Service object.</param>
        private void SetMobileConfiguration(Service service, byte[] data)
        {
            // A new MobileConfiguration is always built from the stored bytes, including when they
            // are null.
            service.MobileConfiguration = new MobileConfiguration(data);
        }
    }
}
