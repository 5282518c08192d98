/*
 * Wraps a delegate so that protocol work can be passed around and run later: Execute invokes the
 * stored action with the given protocol, and if the action is null, Execute throws.
 */
using System;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer
{
    public class TransceiverCommand
    {
        private Action<CalvaVo.FieldSoftware.Orion.ITransceiverProtocol> executeAction;

        public TransceiverCommand(Action<CalvaVo.FieldSoftware.Orion.ITransceiverProtocol> executeAction)
        {
            this.executeAction = executeAction;
        }

        public void Execute(CalvaVo.FieldSoftware.Orion.ITransceiverProtocol protocol)
        {
            executeAction.Invoke(protocol);
        }
    }
}
