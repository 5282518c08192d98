using System;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
	/// <summary>
	///  This class is a helper class used to encapsulate an IR action based on an IOrionCellularV5IRCommunications
	///  instance.
	/// </summary>
	public class OrionCellularV5IRCommand : IRCommand
	{
		/// <summary>
		/// Initializes a new instance of type <see cref="OrionCellularV5IRCommand"/>.
		/// </summary>
		/// <param name="executeAction">The action to execute when the command is executed.</param>
		public OrionCellularV5IRCommand(Action<IOrionCellularV5IRCommunications> executeAction) 
			: base(suspendedCommunications => executeAction(new OrionCellularV5IRCommunications(suspendedCommunications)))
		{ }
	}
}
