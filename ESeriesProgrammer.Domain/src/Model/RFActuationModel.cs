/*
 * Stores the state of one RF actuation request as plain get/set properties: the target serial
 * number, the requested and last seen positions, a status, the protocol, callback and progress
 * reporter it uses, and a timer and wait handle.
 */
using System.Threading;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Model
{
    public class RFActuationModel
    {
        public RFActuationModel()
        {
        }

        /// <summary>
        /// This class only holds the timer and the wait handle; nothing here starts, resets or
        /// disposes them.
        /// </summary>
        public Timer SlidingTimeout
        {
            get;
            set;
        }

        public ManualResetEvent Wait
        {
            get;
            set;
        }

        public uint SerialNumber
        {
            get;
            set;
        }

        public int ToPosition
        {
            get;
            set;
        }

        public int LastPosition
        {
            get;
            set;
        }

        public ActuationStatus Status
        {
            get;
            set;
        }

        public CalvaVo.FieldSoftware.Orion.ITransceiverProtocol Protocol
        {
            get;
            set;
        }

        public ICallback Callback
        {
            get;
            set;
        }

        public IProgressReporterForm Reporter
        {
            get;
            set;
        }
    }
}
