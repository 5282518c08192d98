namespace CalvaVo.FieldSoftware.RouteReading.Model.Db
{
    // The rows the UDC load builds, as the data service stores them: the same entities under the
    // names of the database's tables.

    public class Service : RouteReading.Service
    {
    }

    public class Route : RouteReading.Route
    {
    }

    public class LookupItem : RouteReading.LookupItem
    {
    }

    public class DisplayField : RouteReading.DisplayField
    {
    }
}
