using System;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
	/// <summary>
	/// This class is a helper class that uses an action that verifies that the IR item's serial number matches
	/// the passed parameters before performing a generic action.
	/// </summary>
	public class OrionCellularV5EnsureSerialNumberIRCommand : OrionCellularV5IRCommand
	{
		/// <summary>
		/// Initializes a new instance of type <see cref="OrionCellularV5EnsureSerialNumberIRCommand"/>.
		/// </summary>
		/// <param name="serialNumber">The serial number to verify for.</param>
		/// <param name="unit">The unit to compare the serial number to.</param>
		/// <param name="textDialogDisplayer">The text dialog displayer to display the message when the serial number it's different.</param>
		/// <param name="synchronizer">The synchronizer to display the message.</param>
		/// <param name="successAction">The action to perform when the serial number matches.</param>
		public OrionCellularV5EnsureSerialNumberIRCommand(uint serialNumber, Unit unit, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer, Action<IOrionCellularV5IRCommunications> successAction)
			: base((irComs) => {
			bool notFound = false;
			string serialNumberFromIRDevice = irComs.GetSerialNumber(unit);
			// The device reports the serial number as text, so the expected number is compared as
			// its decimal string; a padded or formatted value counts as a mismatch.
			if (serialNumber.ToString() == serialNumberFromIRDevice)
			{
				successAction(irComs);
			}
			else
			{
				// On mismatch successAction is never run and the user is told the device differs
				// from the first reading.
				notFound = true;
			} 
			if (notFound)
			{
				textDialogDisplayer.ShowOn(synchronizer, Resources.Serial_number_does_not_match_initial_reading, Resources.Serial_Number_Mismatch);
			}
		})
		{}
	}
}
