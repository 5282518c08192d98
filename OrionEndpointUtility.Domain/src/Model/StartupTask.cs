/*
 * Lists the steps of cellular endpoint startup in order, ending with Completed.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public enum StartupTask
    {
        CheckingEncoder,
        StartingModem,
        Registering,
        SendingData,
        RefreshingData,
        Completed,
    }
}
