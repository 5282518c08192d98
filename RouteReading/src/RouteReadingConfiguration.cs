using CalvaVo.FieldSoftware.Data;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Persistance;
using CalvaVo.FieldSoftware.RouteReading.TransferStrategy;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// Provides configuration setup for the route reading controls.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "IoC configuration setup.")]
    public class RouteReadingConfiguration : ConfigurationExpression
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RouteReadingConfiguration" /> class.
        /// </summary>
        public RouteReadingConfiguration()
        {
            // Registered here so that resource lookups in this module follow the language the user
            // selects at runtime, not only the culture at startup.
            GlobalResources.OnCultureChangedActions.Add(
                delegate(CultureInfo value)
                {
                    // Reset the properties of the resource localization so they expose the correct values
                    // corresponding to the supported languages set by the user.
                    Properties.Resources.Culture = value;
                });

            // The data service is built per request through the factory, which always opens the
            // factory's default database location.
            For<IRouteReadingDataService>().Use(context =>
            {
                var factory = context.GetInstance<IRouteReadingDataServiceFactory>();
                return factory.CreateDataService(factory.DefaultDatabaseLocation().FullName);
            });
            For<IServiceManager>().Use<ServiceManager>();
            For<IWorkItemProcessQueue>().Use<WorkItemProcessQueue>();
            // Settings and the factory are singletons so every consumer shares one instance; the
            // other registrations get a new instance per request.
            For<RouteReadingSettings>().Use<RouteReadingSettings>().Singleton();
            For<IRouteReadingDataServiceFactory>().Use<MobileRouteReadingDataServiceFactory>().Singleton();
            For<FtpTransferStrategy>().Use<FtpTransferStrategy>();
            // Adds a second FTP strategy under the name "Combined" alongside the default one, so
            // callers resolve it by that name.
            For<FtpTransferStrategy>().Add<CombinedFtpTransferStrategy>().Named("Combined");
        }

        #endregion Constructors
    }
}
