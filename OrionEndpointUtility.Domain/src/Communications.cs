/*
 * Two IR commands adapt the raw IR channel. One wraps it in cellular communications before running
 * its action. The other first reads the device's serial number and runs its success action only
 * when that number equals the expected one, or else shows a mismatch dialog through the given
 * synchronizer.
 */
using System;
using System.Net.Sockets;
using CalvaVo;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Messages;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
	/// <summary>
	/// Wraps the raw IR channel in cellular communications before the action runs.
	/// </summary>
	public class OrionCellularIRCommand : IRCommand {
		/// <summary>
		/// Each run builds a new cellular wrapper around the raw communications passed in by the
		/// base command.
		/// </summary>
		public OrionCellularIRCommand(Action<IOrionCellularIRCommunications> executeAction)
			: base(communications => executeAction(new OrionCellularIRCommunications(communications)))
		{ }
	}

	public class OrionCellularEnsureSerialNumberCommand : OrionCellularIRCommand {
		public OrionCellularEnsureSerialNumberCommand(string serialNumber, Unit unit, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer, Action<IOrionCellularIRCommunications> successAction )
			: base(irComs => {
				var serialError = false;
				// String == compares ordinally, so any difference in case or whitespace counts as
				// a mismatch.
				var serialNumberFromIRDevice = irComs.GetSerialNumber(unit);
				if (serialNumber == serialNumberFromIRDevice) {
					successAction(irComs);
				} else {
					serialError = true;
				}
				if (serialError) {
					// successAction has been skipped by this point, so nothing is done to a device
					// with a different serial number.
					textDialogDisplayer.ShowOn(synchronizer, Resources.Serial_number_does_not_match_initial_reading,
						Resources.Serial_Number_Mismatch, TextDialogButtons.OK);
				}
			})
		{}
	}
}
