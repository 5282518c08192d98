/*
 * Finds which IR protocol an endpoint answers to by trying detection routines in order inside one
 * device command, then moves the routine that worked to the front so the next Read tries it first.
 * The CE routine wraps the link for the CE hook. The Orion routine wakes the endpoint and picks
 * the ME, cellular or cellular V5 hook from the reply. Those hooks are empty virtual methods here,
 * so the reading itself comes from overrides in a derived class.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.View;
using ApplicationException = System.ApplicationException;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    public class IRDetectionManager
    {
        /// <summary>
        /// Try order, with index 0 tried first; it starts as CE then Orion, and reordering never
        /// drops an entry.
        /// </summary>
        private IList<Action<ISuspendedCommunications>> detectionFunctions;
        ITextDialogDisplayer textDisplayer;
        IDeviceManager deviceManager;

        public IRDetectionManager(ITextDialogDisplayer textDisplayer,
            IDeviceManager deviceManager)
        {
            this.textDisplayer = textDisplayer;
            this.deviceManager = deviceManager;
            detectionFunctions = new List<Action<ISuspendedCommunications>>();
            detectionFunctions.Add(ReadCE);
            detectionFunctions.Add(ReadOrion);
        }

        /// <summary>
        /// Synchronizer passed to the latest Read.
        /// </summary>
        protected ISynchronizer Synchronizer { get; private set; }

        /// <summary>
        /// An out-of-range index is ignored. With [CE, Orion], ChangeDefault(1) gives [Orion, CE].
        /// </summary>
        public void ChangeDefault(int index)
        {
            if (index < 0 || index >= detectionFunctions.Count)
            {
                return;
            }

            var funct = detectionFunctions[index];
            detectionFunctions.Remove(funct);
            detectionFunctions.Insert(0, funct);
        }

        public virtual void Read(ISynchronizer synchronizer, Action onError)
        {
            Synchronizer = synchronizer;
            // Both are captured by the command body and read again after Execute: next stays true
            // unless a routine returned normally, and executedIndex then names that routine.
            int executedIndex = 0;
            var next = true;

            deviceManager.Execute(
                    textDisplayer, 
                    synchronizer,
                    new IRCommand(coms => {
                        executedIndex = 0;
                        Exception exception = null;
                            // The two detection exceptions end the search at once; any other
                            // exception, such as ReadOrion's TimeoutException or
                            // ApplicationException, moves on to the next routine.
                            while (executedIndex < detectionFunctions.Count && next && exception == null)
                            {
                                try
                                {
                                    detectionFunctions[executedIndex].Invoke(coms);
                                    next = false;
                                }
                                catch (IRDetectionException e)
                                {
                                    exception = e;
                                }
                                catch (StopIRDetectionException e)
                                {
                                    exception = e;
                                }
                                catch(Exception)
                                {
                                    executedIndex++;
                                }
                            }

                            // When no routine succeeded, a StopIRDetectionException is swallowed
                            // and an IRDetectionException is rethrown; if every routine failed
                            // some other way, a realign-and-retry ApplicationException is thrown.
                            if (next)
                            {
                                if (exception == null || !typeof(StopIRDetectionException).IsAssignableFrom(exception.GetType()))
                                {
                                    throw exception == null ? new ApplicationException(Resources.An_unexpected_error_was_encountered_during_IR_communications__Please_realign_the_IR_head_with_the_endpoint_LED_and_retry) : exception;
                                }
                            }
                        }));
            
            // Example: CE throws a TimeoutException and Orion returns, so executedIndex is 1 and
            // the list becomes [Orion, CE]. With no success, onError runs if one was given.
            if (next)
            {
                if (onError != null)
                {
                    onError();
                }
            }
            else
            {
                //Was successful.  Reorder list to put most successful command at the beginning
                var func = detectionFunctions[executedIndex];
                detectionFunctions.RemoveAt(executedIndex);
                detectionFunctions.Insert(0, func);
            }
        }

        void ReadCE(ISuspendedCommunications suspendedCommunications)
        {
            ReadCE(new OrionCeIRCommunications(suspendedCommunications));
        }

        /// <summary>
        /// Empty here; a derived class overrides these hooks, and a hook that returns normally
        /// counts as a successful detection.
        /// </summary>
        public virtual void ReadCE(IOrionCeIRCommunications communications)
        {
        }

        public virtual void ReadCellular(IOrionCellularIRCommunications communications)
        {
        }

        public virtual void ReadCellularV5(IOrionCellularV5IRCommunications communications, bool changePage)
        {
        }
        
        /// <summary>
        /// The second Wakeup call is made only if the first returns false. An ME reply goes to
        /// ReadME. An ORION reply goes by its first response byte: 0x04 to ReadCellular and 0x05 to
        /// ReadCellularV5 with changePage set. Anything else throws.
        /// </summary>
        void ReadOrion(ISuspendedCommunications suspendedCommunications)
        {
            //Attempt 2 times because sometimes the first is ignored
            suspendedCommunications.WakeupSender = new NullWakeupSender();
            var autoSensingWakeup = new AutoSensingWakeupSender();
            if (autoSensingWakeup.Wakeup(suspendedCommunications) || autoSensingWakeup.Wakeup(suspendedCommunications))
            {
                if (autoSensingWakeup.Response.MessageType == CalvaVo.FieldSoftware.Orion.OrionMessageType.ME)
                {
                    ReadME(new OrionMeIRCommunications(suspendedCommunications));
                }
                else if (autoSensingWakeup.Response.MessageType == CalvaVo.FieldSoftware.Orion.OrionMessageType.ORION)
                {
                    int id = autoSensingWakeup.Response.GetResponseStream().ReadByte();
                    if (id == 0x04)
                    {
                        ReadCellular(new OrionCellularIRCommunications(suspendedCommunications));
                    }
                    else if (id == 0x05)
                    {
                        ReadCellularV5(new OrionCellularV5IRCommunications(suspendedCommunications), true);
                    }
                    else
                    {
                        throw new ApplicationException(Resources.Unkonwn_wakeup_message_received);
                    }
                }
                else
                {
                    throw new ApplicationException(Resources.Unkonwn_wakeup_message_received);
                }
            }
            else
            {
                // Both wakeups failed; Read counts this as an ordinary failure and tries the next
                // routine.
                throw new TimeoutException();
            }
        }

        public virtual void ReadME(IOrionMeIRCommunications communications)
        {
        }
    }
}
