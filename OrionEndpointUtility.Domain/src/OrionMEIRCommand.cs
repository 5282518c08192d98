using System;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
	/// <summary>
	///  This class is a helper class used to encapsulate an IR action based on an IOrionMeIRCommunications
	///  instance.
	/// </summary>
	public class OrionMEIRCommand : IRCommand
	{
		/// <summary>
		/// Initializes a new instance of type <see cref="OrionMEIRCommand"/>.
		/// </summary>
		/// <param name="executeAction">The action to execute when the command is executed.</param>
		public OrionMEIRCommand(Action<IOrionMeIRCommunications> executeAction) 
			: base(suspendedCommunications => executeAction(new OrionMeIRCommunications(suspendedCommunications)))
		{ }
	}
}
