/*
 * Named stages of an actuation, ending in the Failed or Success outcomes.
 */
using CalvaVo.FieldSoftware.ESeriesProgrammer.Properties;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Model
{
	public enum ActuationStatus
	{
		GetInitialStatus,

		PendingInitialStatus,

		PendingStatus,

		ActuationSent,

		CheckPosition,

		Failed,

		Success
	}
}
