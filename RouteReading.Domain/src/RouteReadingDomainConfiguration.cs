/*
 * Registers the domain's setup: a culture-change action keeps the domain resources' culture in
 * step with global culture changes, and RouteReadingSettings is bound as a single shared instance.
 */
using Ioc = CalvaVo.FieldSoftware.IocContainer;
using Domain = CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading
{
  public class RouteReadingDomainConfiguration : Ioc::ConfigurationExpression
  {
    public RouteReadingDomainConfiguration()
    {
      // setup automatic culture change notification for resources.
      GlobalResources.OnCultureChangedActions.Add(delegate(System.Globalization.CultureInfo value)
      {
        Domain::Resources.Culture = value;
      });
      // register settings.
      For<RouteReadingSettings>().Use<RouteReadingSettings>().Singleton();
    }
  }
}
