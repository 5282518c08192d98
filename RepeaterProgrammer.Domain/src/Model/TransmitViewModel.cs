/*
 * Holds the state of a transmit screen for data binding. Every property but ExtraTitleText writes
 * its backing field through the base Set, while ExtraTitleText is a plain auto-property. The
 * numeric fields start at zero, the text fields and flags at their defaults, and the transmitter
 * list is created empty by the constructor.
 */
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Model
{
    public class TransmitViewModel : SynchronizedBaseEntity
    {
        int delaySeconds = 0;
        public int DelaySeconds
        {
            get { return delaySeconds; }
            set { Set(ref delaySeconds, value); }
        }

        int transmitSeconds = 0;
        public int TransmitSeconds
        {
            get { return transmitSeconds; }
            set { Set(ref transmitSeconds, value); }
        }

        int delaySecondsSelected = 0;
        public int DelaySecondsSelected
        {
            get { return delaySecondsSelected; }
            set { Set(ref delaySecondsSelected, value); }
        }


        int transmitSecondsSelected = 0;
        public int TransmitSecondsSelected
        {
            get { return transmitSecondsSelected; }
            set { Set(ref transmitSecondsSelected, value); }
        }

        string status;
        public string Status
        {
            get { return status; }
            set { Set(ref status, value); }
        }


        bool transmitting;
        public bool Transmitting
        {
            get { return transmitting; }
            set { Set(ref transmitting, value); }
        }

        /// <summary>
        /// Starts as an empty list from the constructor, so readers get a list rather than null
        /// until a setter replaces it.
        /// </summary>
        List<uint> transmitters;

        public List<uint> Transmitters
        {
            get { return transmitters; }
            // Only replacing the whole list passes through Set; adding or removing items on the
            // existing list never reaches this setter.
            set { Set(ref transmitters, value); }
        }

        string channelSelected;
        public string ChannelSelected
        {
            get { return channelSelected; }
            set { Set(ref channelSelected, value); }
        }

        string serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
            set { Set(ref serialNumber, value); }
        }

        bool channelVisible;
        public bool ChannelVisible
        {
            get { return channelVisible; }
            set { Set(ref channelVisible, value); }
        }

        bool doneButtonVisible;
        public bool DoneButtonVisible
        {
            get { return doneButtonVisible; }
            set { Set(ref doneButtonVisible, value); }
        }

        public TransmitViewModel()
        {
            this.transmitters = new List<uint>();
        }

        public string ExtraTitleText { get; set; }
    }
}
