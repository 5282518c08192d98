using System;
using System.Threading;

namespace CalvaVo.FieldSoftware.Communications
{
    /// <summary>
    /// Wakes a sleeping device on the other end of a link; false when the device gave no sign.
    /// </summary>
    public interface IWakupSender
    {
        bool Wakeup(IRawCommunications communications);
    }

    /// <summary>
    /// Sends nothing: for devices that never sleep.
    /// </summary>
    public class NullWakeupSender : IWakupSender
    {
        public bool Wakeup(IRawCommunications communications)
        {
            return true;
        }
    }

    /// <summary>
    /// A link to a device that falls asleep when the link is idle (the IR head and what sits in
    /// front of it): a write after an idle spell first runs the WakeupSender, then waits
    /// WakeupDelay milliseconds.
    /// </summary>
    public interface ISuspendedCommunications : IRawCommunications
    {
        IWakupSender WakeupSender { get; set; }
        int WakeupDelay { get; set; }
    }

    public class SuspendedCommunications : ISuspendedCommunications
    {
        /// <summary>
        /// How long the link may stay quiet before the device is taken to be asleep.
        /// </summary>
        public const int IdleMilliseconds = 1000;

        private readonly IRawCommunications communications;
        private DateTime lastActivity = DateTime.MinValue;

        public SuspendedCommunications(IRawCommunications communications)
        {
            this.communications = communications;
            WakeupSender = new NullWakeupSender();
        }

        public IWakupSender WakeupSender { get; set; }
        public int WakeupDelay { get; set; }

        public void Write(byte[] data)
        {
            if ((DateTime.UtcNow - lastActivity).TotalMilliseconds > IdleMilliseconds && WakeupSender != null)
            {
                WakeupSender.Wakeup(communications);
                Thread.Sleep(WakeupDelay);
            }
            communications.Write(data);
            lastActivity = DateTime.UtcNow;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            var read = communications.Read(buffer, offset, count);
            lastActivity = DateTime.UtcNow;
            return read;
        }

        public int ReadByte()
        {
            var value = communications.ReadByte();
            lastActivity = DateTime.UtcNow;
            return value;
        }

        public void Dispose()
        {
            communications.Dispose();
        }
    }
}
