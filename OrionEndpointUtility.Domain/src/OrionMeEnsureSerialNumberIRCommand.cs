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
	/// <example>
	/// deviceManager.Execute(new OrionMEEnsureSerialNumberIRCommand(item.SerialNumber, item.Unit, _textDialogDisplayer, _synchronizer, coms => {
	/// 		item.SetFromLeak(coms.GetOrionMeLeakData());
	/// }));
	/// </example>
	public class OrionMEEnsureSerialNumberIRCommand : OrionMEIRCommand
	{
		/// <summary>
		/// Initializes a new instance of type <see cref="OrionMEEnsureSerialNumberIRCommand"/>.
		/// </summary>
		/// <param name="serialNumber">The serial number to verify for.</param>
		/// <param name="unit">The unit to compare the serial number to.</param>
		/// <param name="textDialogDisplayer">The text dialog displayer to display the message when the serial number it's different.</param>
		/// <param name="synchronizer">The synchronizer to display the message.</param>
		/// <param name="successAction">The action to perform when the serial number matches.</param>
		public OrionMEEnsureSerialNumberIRCommand(uint serialNumber, Unit unit, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer, Action<IOrionMeIRCommunications> successAction)
			: base((irComs) => {
			bool notFound = false;
			// The serial number is read in the given unit and compared as a number, so the action
			// runs only against the same device.
			uint serialNumberFromIRDevice = irComs.GetSerialNumber(unit);
			if (serialNumber == serialNumberFromIRDevice)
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
