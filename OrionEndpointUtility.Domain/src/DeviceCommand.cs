namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    using System;

    /// <summary>
    /// This wraps a delegate that acts on a communications object of type T, so callers can pass
    /// around a device action.
    /// </summary>
    public class DeviceCommand<T>
    {
        /// <summary>
        /// The execute action
        /// </summary>
        private Action<T> executeAction;
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceCommand{T}" /> class.
        /// </summary>
        /// <param name="executeAction">The execute action.</param>
        public DeviceCommand( Action<T> executeAction )
        {
            this.executeAction = executeAction;
        }

        /// <summary>
        /// Executes the specified coms.
        /// </summary>
        /// <param name="coms">The coms.</param>
        public void Execute( T coms )
        {
            // Nothing is checked here: a null delegate throws at this call, and exceptions from
            // the action reach the caller unchanged.
            this.executeAction( coms );
        }
    }
}
