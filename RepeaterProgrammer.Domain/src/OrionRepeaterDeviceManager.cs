/*
 * Gives a command object a repeater connection for the length of one call. Execute connects by
 * fetching an IOrionRepeater from the cache, then passes the command and that connection to the
 * executor, keyed by the IOrionRepeater type. In its finally block it disconnects, which removes
 * the cache entry and disposes the connection. Failures are returned to the caller as a list of
 * ConnectionError entries rather than thrown.
 */
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Communications;
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    public class OrionRepeaterDeviceManager : IDeviceManager
    {
        private Cache<CacheKey, object> cache;
        private CommandExecutor executor;
        private IOrionRepeater communications;
        public OrionRepeaterDeviceManager(Cache<CacheKey, object> cache, CommandExecutor executor)
        {
            this.cache = cache;
            this.executor = executor;
        }

        public IList<Error> Connect()
        {
            try
            {
                this.communications = cache.Get<IOrionRepeater>();
            }
            catch (Exception e)
            {
                List<Error> errors = new List<Error>();
                errors.Add(new Error(ErrorType.ConnectionError, e.Message));
                return errors;
            }
            // Null, not an empty list, signals success; Execute tests for null to decide whether
            // to go on.
            return null;
        }

        public void Disconnect()
        {
            cache.Remove<IOrionRepeater>();
            this.communications.SafeDispose();
            this.communications = null;
        }

        public IList<Error> Execute(object command)
        {
            List<Error> errors = new List<Error>();
            try
            {
                IList<Error> connectErrors = this.Connect();
                if (connectErrors != null)
                {
                    errors.AddRange(connectErrors);
                    return errors;
                }
                this.executor.ExecuteCommand(command, new KeyValuePair<Type, object>(typeof(IOrionRepeater), this.communications));
            }
            catch (Exception e)
            {
                errors.Add(new Error(ErrorType.ConnectionError, e.Message));
            }
            finally
            {
                // Runs even when Connect failed or the command threw, so the cache entry is
                // removed and the connection dropped on every path.
                this.Disconnect();
            }
            return errors;
        }

        public bool IsConnected
        {
            // Reports true whatever the connection state is.
            get { return true; }
        }
    }
}
