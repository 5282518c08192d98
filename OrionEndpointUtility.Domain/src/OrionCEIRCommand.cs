/*
 * Adapts IRCommand for CE endpoints: each run wraps the raw communications in a new
 * OrionCeIRCommunications before calling the action.
 */
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    public class OrionCEIRCommand : IRCommand
    {
        public OrionCEIRCommand(Action<IOrionCeIRCommunications> executeAction) :
            base(coms => executeAction(new OrionCeIRCommunications(coms)))
        { }
    }
}
