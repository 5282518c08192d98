/*
 * States of a startup task: the last four names are aliases sharing the values of Pending, Active,
 * Failure and Complete.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public enum StartupTaskState
    {
        Pending,
        Active,
        Failure,
        Complete,
        NotStarted = Pending,
        Running = Active,
        Error = Failure,
        Success = Complete
    }
}
