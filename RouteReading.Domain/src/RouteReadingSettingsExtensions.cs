/*
 * Beacon features count as enabled only when their flag is on and the transfer method is data
 * synchronization.
 */
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading
{
    public static class RouteReadingSettingsExtensions
    {
        public static bool IsBeaconEnabled(this RouteReadingSettings settings)
        {
            return settings.BEACONFeaturesEnable && settings.TransferMethod == TransferMethod.DataSynchronization;
        }
    }
}
