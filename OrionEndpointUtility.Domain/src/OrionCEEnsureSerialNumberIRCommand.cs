/*
 * Builds an IR command for CE endpoints that reads the serial number again and runs the success
 * action only when it equals the expected one. On a mismatch it shows an OK dialog through the
 * synchronizer instead.
 */
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    public class OrionCEEnsureSerialNumberIRCommand : OrionCEIRCommand
    {
        public OrionCEEnsureSerialNumberIRCommand(uint serialNumber, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer, Action<IOrionCeIRCommunications> successAction) :
            base (irComs =>
        {
            var serialMismatch = false;
            // The status is read first because its endpoint type is passed in to read the serial
            // number.
            var status = irComs.GetStatus();               
            var newSerialNumber = irComs.GetSerialNumber(status.EndpointType);

            if (serialNumber == newSerialNumber)
            {               
                successAction(irComs);
            }
            else
            {
                serialMismatch = true;
            }

            if (serialMismatch)
            {
                // The dialog goes out through ShowOn with the synchronizer, not directly from the
                // thread running the command.
                textDialogDisplayer.ShowOn(synchronizer, Resources.Serial_number_does_not_match_initial_reading, Resources.Serial_Number_Mismatch, TextDialogButtons.Ok);
            }
        })
        { }
    }
}
