using System;
using System.Linq;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    /// <summary>
    /// Class to allow for the decoupling of a command
    /// from the actual transceiver itself.
    /// </summary>
    public class TransceiverCommand
    {
        /// <summary>
        /// An action delegate that will be run with the provided protocol.
        /// </summary>
        Action<ITransceiverProtocol> executeAction;
        
        /// <summary>
        /// Constructor for the TransceiverCommand class.
        /// </summary>
        public TransceiverCommand(Action<ITransceiverProtocol> executeAction)
        {
            this.executeAction = executeAction;
        }

        /// <summary>
        /// Executes this.executeAction.
        /// </summary>
        public void Execute(ITransceiverProtocol protocol)
        {
            // Runs the stored delegate with the protocol given by the caller.
            this.executeAction(protocol);
        }
    }

    /// <summary>
    /// Class to allow for the decoupling of a command
    /// from the actual Orion Me Transceiver itself.
    /// </summary>
    public class OrionMETransceiverCommand : TransceiverCommand
    {
        /// <summary>
        /// Constructor for the OrionMETransceiverCommand class.
        /// </summary>
        public OrionMETransceiverCommand(Action<IOrionMeRFCommunications> executeAction)
            : base((protocol) =>
            {
                // Each execution wraps the general transceiver protocol in a new
                // OrionMeRFCommunications, so the caller's action works against the Orion ME
                // interface.
                executeAction(new OrionMeRFCommunications(protocol));
            })
        { }
        
    }
}
