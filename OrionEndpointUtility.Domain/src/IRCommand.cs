using System;
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
	/// <summary>
	/// This class uses an action that receives a type ISuspendedComunications parameter to allows
	/// the user to execute an arbitraty set of IR actions on the class implementor.
	/// </summary>
	/// <example>
	/// deviceManager.Execute(new IRCommand(coms => {
	/// 		var orionMeIRCommunications = new OrionMeIRCommunications(coms);
	/// 		item.SetFromLeak(orionMeIRCommunications.GetOrionMeLeakData());
	/// }));
	/// </example>
	public class IRCommand
	{
		/// <summary>
		///	The action that is executed with a parameter of type ISuspendedCommunications
		/// as input.
		/// </summary>
		private Action<ISuspendedCommunications> executeAction;
		
		/// <summary>
		/// Initialize a new instance of type <see cref="IRCommand"/>.
		/// </summary>
		/// <param name="executeAction">The action to execute when the command gets executed.
		/// The action receives an ISuspendedCommunications instance as parameter.</param>
		public IRCommand(Action<ISuspendedCommunications> executeAction)
		{
			// No null check is made here; a null action fails only when Execute is called.
			this.executeAction = executeAction;
		}

		/// <summary>
		/// Runs the <see cref="executeAction"/> with the ISuspendedCommunications instance
		/// passed as parameter.
		/// </summary>
		/// <param name="coms">The suspended communications passed to the action.</param>
		public void Execute(ISuspendedCommunications coms)
		{
			// The caller owns coms; this command neither opens nor disposes the link.
			this.executeAction(coms);
		}
	}
}
