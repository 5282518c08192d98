/*
 * Holds the state behind a listen screen for a serial repeater: the chosen channel, countdown
 * text, title, and the visibility or enabled flags for the channel, timer, add and next controls.
 * It also holds a list of transmitters and the selected entry. Each of these bindable properties
 * stores its value through the base class Set, passing its own name. A handful of plain option
 * flags sit alongside them and call nothing when changed.
 */
using System.ComponentModel;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Model
{
    public class ListenViewModel : SynchronizedBaseEntity
    {
        #region Fields

        private string selectedChannel;
        private bool channelVisible;
        private bool listening;
        private bool timerVisible;
        private string timeRemaining;
        private string title;
        private bool addButtonVisible;
        private bool nextButtonVisible;
        private bool addButtonEnabled;
        private OrionSerialRepeaterTransmitterListDataModel transmitterListSelectedItem;
        private BindingList<OrionSerialRepeaterTransmitterListDataModel> transmitters;

        #endregion

        /// <summary>
        /// Starts with every option flag off and an empty title suffix. FrequencyHoppingRead is
        /// left at its default of false, and all bindable fields stay null or false until assigned.
        /// </summary>
        public ListenViewModel()
        {
            this.ShowListenButton = false;
            this.AutoStart = false;
            this.ExtraTitleText = string.Empty;
            this.ShowNextButtonAfterListen = false;

            // Assigned through the property rather than the field, so the new empty list goes
            // through Set. A BindingList also raises ListChanged on each add or remove, so entries
            // can change without replacing the list.
            this.Transmitters = new BindingList<OrionSerialRepeaterTransmitterListDataModel>();
        }

        /// <summary>
        /// The auto-properties from here to FrequencyHoppingRead bypass Set, so changing them
        /// raises no change notification from this class.
        /// </summary>
        public bool ShowNextButtonAfterListen { get; set; }

        public bool AutoStart { get; set; }

        public string ExtraTitleText { get; set; }

        public bool ShowListenButton { get; set; }

        public bool FrequencyHoppingRead { get; set; }

        public BindingList<OrionSerialRepeaterTransmitterListDataModel> Transmitters 
        {
            get { return transmitters; }
            // Each setter passes its own property name to Set as a literal string, so renaming a
            // property means updating that string as well.
            set { this.Set(ref transmitters, value, "Transmitters"); }
        }

        public OrionSerialRepeaterTransmitterListDataModel TransmitterListSelectedItem
        {
            get { return transmitterListSelectedItem; }
            set { this.Set(ref transmitterListSelectedItem, value, "TransmitterListSelectedItem"); }
        }

        public string SelectedChannel
        {
            get { return selectedChannel; }
            set { this.Set(ref selectedChannel, value, "SelectedChannel"); }
        }

        public bool ChannelVisible 
        {
            get { return channelVisible; }
            set { this.Set(ref channelVisible, value, "ChannelVisible"); }
        }

        /// <summary>
        /// Held as already formatted text rather than a number, so whatever drives the countdown
        /// must format the value before assigning it.
        /// </summary>
        public string TimeRemaining 
        {
            get { return timeRemaining; }
            set { this.Set(ref timeRemaining, value, "TimeRemaining"); }
        }

        public bool Listening
        {
            get { return listening; }
            set { this.Set(ref listening, value, "Listening"); }
        }

        public bool TimerVisible 
        {
            get { return timerVisible; }
            set { this.Set(ref timerVisible, value, "TimerVisible"); }
        }

        public string Title
        {
            get { return title; }
            set { this.Set(ref title, value, "Title"); }
        }
        
        public bool AddButtonVisible
        {
            get { return addButtonVisible; }
            set { this.Set(ref addButtonVisible, value, "AddButtonVisible"); }
        }

        public bool NextButtonVisible
        {
            get { return nextButtonVisible; }
            set { this.Set(ref nextButtonVisible, value, "NextButtonVisible"); }
        }

        public bool AddButtonEnabled 
        {
            get { return addButtonEnabled; }
            set { this.Set(ref addButtonEnabled, value, "AddButtonEnabled"); }
        }
    }
}
