/*
 * TransceiverCommand holds an action and runs it against whatever ITransceiverProtocol Execute
 * receives. OrionMETransceiverCommand adapts an action that expects IOrionMeRFCommunications by
 * wrapping that protocol in a new OrionMeRFCommunications on every Execute call.
 */
using System;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    public class TransceiverCommand
    {
        private Action<ITransceiverProtocol> executeAction;

        public TransceiverCommand(Action<ITransceiverProtocol> executeAction)
        {
            this.executeAction = executeAction;
        }

        public void Execute(ITransceiverProtocol protocol)
        {
            executeAction.Invoke(protocol);
        }
    }

    public class OrionMETransceiverCommand : TransceiverCommand
    {
        public OrionMETransceiverCommand(Action<IOrionMeRFCommunications> executeAction)
            : base((protocol) =>
        {
            executeAction.Invoke(new OrionMeRFCommunications(protocol));
        })
        {
        }
    }
}
