/*
 * Holds the add/edit endpoint form's state: the typed serial number, whether it passed validation,
 * and whether it duplicates a listed transmitter. Each property writes through Set, and the
 * presenter re-validates on every PropertyChanged event.
 */
using CalvaVo.FieldSoftware.Presenter;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Model
{
    public class AddEditEndpointViewModel : SynchronizedBaseEntity
    {
        private string serialNumber;
        private bool snAccepted;
        private bool showAlreadyInList;

        public AddEditEndpointViewModel()
        {
        }

        public bool EditMode { get; set; }

        public string SerialNumber
        {
            get { return serialNumber; } 
            set { Set(ref serialNumber, value); }
        }

        public bool SnAccepted
        {
            get { return snAccepted; } 
            set { Set(ref snAccepted, value); }
        }

        public bool ShowAlreadyInList
        {
            get { return showAlreadyInList; }
            set { Set(ref showAlreadyInList, value); }
        }
    }
}
