/*
 * Numbered modes; the IR presenter treats an OperatingMode of 0 as storage.
 */
using CalvaVo.FieldSoftware.ESeriesProgrammer.Properties;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Model
{
	public enum OperatingModes
	{
		StorageMode = 0,

		EngineerMode = 1,
	}

}
