using System;
using System.Threading;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    public static class ISynchronizerExtensions
    {
        /// <summary>
        /// Blocks the caller until the action has run through the synchronizer. If the action
        /// throws, Set is still reached and the wait ends.
        /// </summary>
        public static void InvokeSynchronous(this ISynchronizer synchronizer, Action action) 
        {
            var waitHandle = new ManualResetEvent(false);
            synchronizer.Invoke(new Action(() => 
            {
                try
                {
                    action();
                }
                finally
                {
                    waitHandle.Set();
                }
            })); 
            // Calling this from the thread the synchronizer dispatches to can deadlock if Invoke
            // queues the action instead of running it inline.
            waitHandle.WaitOne();
        }
    }
}
