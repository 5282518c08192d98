/*
 * Registers three SQL CE data service versions with the base factory under keys 2, 3 and 4. Each
 * key pairs a class's static Create method with a lambda that builds an instance from a connection
 * and a file name.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Persistance
{
  public class ServerRouteReadingDataServiceFactory:
    RouteReadingDataServiceFactory
  {
    #region public members
    public ServerRouteReadingDataServiceFactory()
      : base()
    {
      RegisterDataService(2, SqlCeRouteReadingDataServiceVersion2.Create,
        (connection, fileName)=> new SqlCeRouteReadingDataServiceVersion2(connection, CleanupDataService(fileName)));

      RegisterDataService(3, SqlCeRouteReadingDataServiceVersion3.Create,
        (connection, fileName)=> new SqlCeRouteReadingDataServiceVersion3(connection, CleanupDataService(fileName)));

      // Key 4 reuses the shared version-3-and-4 class and passes 4 as an extra argument.
      RegisterDataService(4, SqlCeRouteReadingDataServiceVersion3and4.Create,
        (connection, fileName)=> new SqlCeRouteReadingDataServiceVersion3and4(connection, CleanupDataService(fileName), 4));
    }
    #endregion
  }
}
