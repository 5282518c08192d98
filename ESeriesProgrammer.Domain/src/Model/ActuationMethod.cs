/*
 * Route a valve was read through; IR detection sets ValveIR or EndpointIR.
 */
using CalvaVo.FieldSoftware.ESeriesProgrammer.Properties;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Model
{
	public enum ActuationMethod
	{
		ValveIR,

		EndpointIR,

		EndpointRF
	}
}
