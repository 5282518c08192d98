/*
 * Keeps details read from a repeater, namely firmware version, serial number, frequency hopping
 * flag and status messages, plus an editable list of transmitter entries with a selected one.
 * Scalar properties store through the base class Set. List edits go through ClearList, RemoveEntry
 * and the AddTransmitter overloads, which change the list in place and then call OnPropertyChanged
 * for TransmitterList, because a plain List raises no change events of its own. The string and
 * number AddTransmitter overloads skip serial numbers already present and hand off to the overload
 * that appends an entry.
 */
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Model
{
    public class RepeaterSetupViewModel : SynchronizedBaseEntity
    {
        #region Fields

        private bool frequencyHoppingRead;
        private string firmwareVersion;
        private string serialNumber;
        private string listCount;
        private List<OrionSerialRepeaterTransmitterInfoDataModel> transmitterList;
        private OrionSerialRepeaterTransmitterInfoDataModel selectedTransmitter;
        private string messages;

        #endregion

        public RepeaterSetupViewModel()
        {
            // Must be created before Clear runs, because ClearList calls Clear on this list and
            // would fail on null.
            this.transmitterList = new List<OrionSerialRepeaterTransmitterInfoDataModel>();

            Clear();
        }

        public bool FrequencyHoppingRead
        {
            get { return frequencyHoppingRead; }
            set { this.Set(ref frequencyHoppingRead, value, "FrequencyHoppingRead"); }
        }

        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { this.Set(ref firmwareVersion, value, "FirmwareVersion"); }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { this.Set(ref serialNumber, value, "SerialNumber"); }
        }

        public string Messages
        {
            get { return messages; }
            set { this.Set(ref messages, value, "Messages"); }
        }

        public List<OrionSerialRepeaterTransmitterInfoDataModel> TransmitterList
        {
            get { return transmitterList; }
            set { this.Set(ref transmitterList, value, "TransmitterList"); }
        }

        public OrionSerialRepeaterTransmitterInfoDataModel SelectedTransmitter 
        {
            get { return selectedTransmitter; }
            set { this.Set(ref selectedTransmitter, value, "SelectedTransmitter"); }
        }

        /// <summary>
        /// Resets the firmware version and list count fields directly, without notification, then
        /// empties the list and blanks Messages through its property so those two do notify.
        /// SerialNumber, FrequencyHoppingRead and SelectedTransmitter keep their values.
        /// </summary>
        public void Clear()
        {
            firmwareVersion = string.Empty;
            listCount = string.Empty;
            this.ClearList();

            this.Messages = string.Empty;
        }

        /// <summary>
        /// Empties the current list object in place; if TransmitterList was replaced through its
        /// setter, the new list is the one cleared.
        /// </summary>
        public void ClearList()
        {
            transmitterList.Clear();
            this.OnPropertyChanged("TransmitterList");
        }

        public void RemoveEntry(OrionSerialRepeaterTransmitterInfoDataModel item)
        {
            // List.Remove drops only the first entry equal to item and does nothing if none
            // matches, yet TransmitterList is reported as changed either way.
            transmitterList.Remove(item);
            this.OnPropertyChanged("TransmitterList");
        }

        public bool AddTransmitter (string sn)
        {
            // uint.Parse throws on null, non-numeric text, negative values or anything above
            // 4294967295, so callers must validate or catch. Leading zeros are accepted, so "0042"
            // matches an existing entry with serial 42 and returns false.
            var serialNumber = uint.Parse (sn);
            if(transmitterList.FirstOrDefault(item => item.SerialNumber == serialNumber) != null) 
                return false;

            return AddTransmitter(serialNumber);
        }

        public bool AddTransmitter (uint serialNumber)
        {
            var exist = transmitterList.FirstOrDefault(item => item.SerialNumber == serialNumber);
            if (exist != null)
                return false;

            return AddTransmitter (new OrionSerialRepeaterTransmitterInfoDataModel { SerialNumber = serialNumber });
        }

        /// <summary>
        /// Appends with no duplicate check and always returns true, so callers that need unique
        /// serials should use the string or uint overloads.
        /// </summary>
        public bool AddTransmitter(OrionSerialRepeaterTransmitterInfoDataModel transmitter)
        {
            this.transmitterList.Add(transmitter);
            this.OnPropertyChanged("TransmitterList");

            return true;
        }
    }
}
